/*
 * Checks that the sync loop moves changes in both directions within a few passes. Hills gets a
 * changed local copy with a current write time while its online version is two hours old, so it
 * must be uploaded. River's local copy is dated three hours back, two hours plus one, while its
 * online version is current, so it must be downloaded. A handler records each sync's id and
 * direction. It is detached in the finally block because the event belongs to the type and would
 * outlive the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PelteMex.Services;
using PelteMex.Stubs.BmoOnline;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>The two-way sync loop the Dashboard starts.</summary>
	[Collection("Started program")]
	public class SyncTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public SyncTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		[Fact]
		public void TheSyncLoopUploadsLocalChangesAndDownloadsOnlineOnes()
		{
			var store = online.Server.Store;
			var past = DateTime.Now.AddHours(-2);
			long hills = store.AddActivity("Hills", store.Root.Id, new byte[] { 1 }, TimeZoneInfo.ConvertTime(past, BmoOnlineServer.ServerZone));
			long river = store.AddActivity("River", store.Root.Id, new byte[] { 7, 7, 7 }, TimeZoneInfo.ConvertTime(DateTime.Now, BmoOnlineServer.ServerZone));
			var started = new List<Tuple<long, FileSyncType>>();
			// The list is locked both when the handler adds to it and when the test reads it
			// below.
			FileMonitorService.FileSyncStarted handler = (id, type) => { lock (started) started.Add(Tuple.Create(id, type)); };
			OnlineProgram.SignIn();
			FileMonitorService.FileSyncStartedEvent += handler;
			try
			{
				string hillsFile = Path.Combine(ServiceSettings.BmoRootOnlineDirectory, hills + ".bpf");
				string riverFile = Path.Combine(ServiceSettings.BmoRootOnlineDirectory, river + ".bpf");
				File.WriteAllBytes(hillsFile, new byte[] { 2, 2 });
				File.WriteAllBytes(riverFile, new byte[] { 6 });
				File.SetLastWriteTime(riverFile, past.AddHours(-1));

				// The loop passes every FileSyncServiceFrequency seconds.
				OnlineProgram.WaitFor(() => File.ReadAllBytes(store.ActivityFile(hills)).Length == 2 && File.ReadAllBytes(riverFile).Length == 3, 3 * ServiceSettings.FileSyncServiceFrequency);

				// The uploaded bytes replace the store's file and the downloaded bytes replace the
				// local copy, so neither side keeps its older content.
				Assert.Equal(new byte[] { 2, 2 }, File.ReadAllBytes(store.ActivityFile(hills)));
				Assert.Equal(new byte[] { 7, 7, 7 }, File.ReadAllBytes(riverFile));
				lock (started)
				{
					Assert.Contains(Tuple.Create(hills, FileSyncType.Upload), started);
					Assert.Contains(Tuple.Create(river, FileSyncType.Download), started);
				}
			}
			finally
			{
				FileMonitorService.FileSyncStartedEvent -= handler;
				OnlineProgram.SignOut();
			}
		}
	}
}
