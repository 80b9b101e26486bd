/*
 * Checks activity downloads against the fixture's online test server, driven as the Dashboard's
 * dialog drives them. An activity is converted, then transferred into the online directory with
 * the server's time. A command-line edit link makes the started program sign in and pick the
 * activity, and an activity missing online ends its conversion with NotFound. Each test signs out
 * in finally, so the next one starts signed out.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelteMex.Services;
using PelteMex.Stubs.BmoOnline;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>An online activity downloaded, as the Dashboard's download dialog runs it.</summary>
	[Collection("Started program")]
	public class DownloadTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public DownloadTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		/// <summary>The download manager the dialog takes for an online activity, with what it reports.</summary>
		private static DownloadManager Manager(long id, string name, DateTime serverTime, out TaskCompletionSource<ConversionProcessCompletedEventArgs> converted, out TaskCompletionSource<AsyncCompletedEventArgs> transferred)
		{
			FileSyncCoordinator.AddAppMngr(OnlineProgram.App);
			var manager = FileSyncCoordinator.AddDownloadManager(id, name, Path.Combine(ServiceSettings.BmoRootOnlineDirectory, id + ".bpf"), serverTime);
			// The out parameters cannot be captured by the lambdas, so each task source is also
			// held in a local; TrySetResult keeps a repeated event from throwing.
			var conversion = converted = new TaskCompletionSource<ConversionProcessCompletedEventArgs>();
			var transfer = transferred = new TaskCompletionSource<AsyncCompletedEventArgs>();
			manager.ConversionCompleted += (s, e) => conversion.TrySetResult(e);
			manager.TransferCompleted += (s, e) => transfer.TrySetResult(e);
			return manager;
		}

		[Fact]
		public void AnActivityIsConvertedForDownloadThenFetchedWithTheServersTime()
		{
			var store = online.Server.Store;
			var content = new byte[70000];
			// Seed 5 makes the 70,000 random bytes the same on every run.
			new Random(5).NextBytes(content);
			var serverTime = new DateTime(2026, 3, 4, 10, 0, 0);
			long id = store.AddActivity("Garden", store.Root.Id, content, serverTime);
			OnlineProgram.SignIn();
			try
			{
				// The server's time is in its own zone; converted through UTC to local time, it is
				// what the file's write time must equal.
				DateTime localTime = TimeZoneInfo.ConvertTimeToUtc(serverTime, BmoOnlineServer.ServerZone).ToLocalTime();
				var manager = Manager(id, "Garden", localTime, out var converted, out var transferred);

				// The first request finds the activity not yet converted; checking the conversion
				// status then runs the conversion and the transfer, which is awaited through its
				// task.
				Assert.False(OnlineProgram.Await(manager.RequestActivityDownload(CancellationToken.None)).ReadyForDownload);
				OnlineProgram.Await(manager.CheckConversionStatus(CancellationToken.None));
				var result = OnlineProgram.Await(transferred.Task);

				string target = Path.Combine(ServiceSettings.BmoRootOnlineDirectory, id + ".bpf");
				Assert.Null(result.Error);
				Assert.Equal(content, File.ReadAllBytes(target));
				Assert.Equal(localTime, File.GetLastWriteTime(target));
				Assert.Equal("Garden", ServiceHelpers.GetActivityNameFromMapFile(id.ToString()));
				// Once the activity is downloaded, a new request finds it ready.
				Assert.True(OnlineProgram.Await(manager.RequestActivityDownload(CancellationToken.None)).ReadyForDownload);
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void AnEditLinkOnTheCommandLineAsksTheDashboardForThatActivityOfTheSignedInAccount()
		{
			var store = online.Server.Store;
			long id = store.AddActivity("Linked", store.Root.Id, new byte[] { 1 }, DateTime.Now);
			// read while nobody is signed in: the program signs in, and the link takes that account
			Assert.Null(OnlineProgram.App.GetBmoUserID());
			Atlas.Atlas linked = StartedProgram.Open(new[] { "bmo://edit/" + id });
			try
			{
				// Under Mono the Dashboard's online tab stops at its first list (its font, see README), before the download.
				Control count = linked.Dashboard.Controls.Find("activitiesLabel", true)[0];
				OnlineProgram.WaitFor(() => count.Text.StartsWith("Activities ("));

				// The link's activity and the signed-in account's user ID are kept for the
				// download, and the Dashboard is no longer in local mode.
				Assert.Equal(id, linked.AppMngr.DownloadActivityID);
				Assert.Equal(store.Records.BmoUserId, linked.AppMngr.DownloadActivityUserID);
				Assert.False(Atlas.Dashboard.isLocal);
			}
			finally
			{
				StartedProgram.Close(linked);
				Atlas.Dashboard.isLocal = true; // as a new process starts
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void AnActivityDeletedOnlineEndsItsConversionAsNotFound()
		{
			OnlineProgram.SignIn();
			try
			{
				// No activity was added with this id, so the server cannot find it.
				var manager = Manager(888888, "Gone", DateTime.Now, out var converted, out var transferred);

				OnlineProgram.Await(manager.CheckConversionStatus(CancellationToken.None));
				var result = OnlineProgram.Await(converted.Task);

				Assert.True(result.Error);
				Assert.Equal(HttpStatusCode.NotFound, result.ErrorCode);
				// A failed conversion never starts the transfer.
				Assert.False(transferred.Task.IsCompleted);
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}
	}
}
