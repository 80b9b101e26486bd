/*
 * Checks how the online tab builds its folder and activity lists from the fixture's server store
 * and the local online directory. Each test seeds the store, signs in, writes copies into the
 * online directory with OnlineFile, and calls Folders and then OnlineTab. OnlineTab takes the
 * folder list as its input, so the Folders call has to come first. The sign-out in each finally
 * block leaves the shared started program signed out for the next test.
 */
using System;
using System.IO;
using System.Linq;
using PelteMex.Services;
using PelteMex.Stubs.BmoOnline;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>The online folders and activities, as the Dashboard's online tab loads them.</summary>
	[Collection("Started program")]
	public class ListingTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public ListingTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		/// <summary>
		/// Writes a one-byte file at the given path under the online root, creating any missing
		/// folders first. The tests that call it check only names, places and write times.
		/// </summary>
		private string OnlineFile(params string[] path)
		{
			string file = Path.Combine(ServiceSettings.BmoRootOnlineDirectory, Path.Combine(path));
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, new byte[] { 1 });
			return file;
		}

		[Fact]
		public void OnlineFoldersAndActivitiesComeWithTheirLocalPathsAndUtcTimes()
		{
			var store = online.Server.Store;
			long trips = store.AddFolder("Trips", store.Root.Id);
			// The store keeps times in the server's zone, so the expected UTC value below is this
			// time converted from BmoOnlineServer.ServerZone, not from the machine's zone.
			var serverTime = new DateTime(2026, 7, 1, 9, 30, 0);
			long beach = store.AddActivity("Beach", trips, new byte[] { 1 }, serverTime);
			OnlineProgram.SignIn();
			try
			{
				var folders = OnlineProgram.Folders(ServicesStatus.Available);
				var activity = OnlineProgram.OnlineTab(folders, ServicesStatus.Available).Activities.Single(a => a.ID == beach);

				Assert.Contains(folders, f => f.ID == trips && f.Name == "Trips" && f.ParentFolderID == store.Root.Id);
				Assert.Equal("Beach", activity.Name);
				Assert.Equal("Trips", activity.ParentFolderName);
				Assert.Equal(ActivityState.Online, activity.State);
				Assert.Equal(TimeZoneInfo.ConvertTimeToUtc(serverTime, BmoOnlineServer.ServerZone), activity.LastModifiedDateUtc);
				// A local copy is named after its numeric id with the .bpf extension, in a
				// subfolder named after its online parent: an activity with id 5 in Trips maps to
				// the online root, then Trips, then 5.bpf.
				Assert.Equal(Path.Combine(ServiceSettings.BmoRootOnlineDirectory, "Trips", beach + ".bpf"), activity.FullName);
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void ADownloadedCopyIsMarkedByItsTimeAgainstTheOnlineOne()
		{
			var store = online.Server.Store;
			// All three activities get the same online instant, expressed in the server's zone;
			// their local copies differ only in their last-write times around that instant.
			var serverTime = TimeZoneInfo.ConvertTime(new DateTime(2026, 5, 1, 12, 0, 0, DateTimeKind.Utc), BmoOnlineServer.ServerZone);
			long same = store.AddActivity("Same", store.Root.Id, new byte[] { 1 }, serverTime);
			long older = store.AddActivity("Older", store.Root.Id, new byte[] { 1 }, serverTime);
			long newer = store.AddActivity("Newer", store.Root.Id, new byte[] { 1 }, serverTime);
			OnlineProgram.SignIn();
			try
			{
				// The same instant in local time, because SetLastWriteTime takes local time. A
				// copy written exactly then is Downloaded, five minutes earlier means the online
				// one is newer, and five minutes later means the copy was changed locally.
				var onlineTime = new DateTime(2026, 5, 1, 12, 0, 0, DateTimeKind.Utc).ToLocalTime();
				File.SetLastWriteTime(OnlineFile(same + ".bpf"), onlineTime);
				File.SetLastWriteTime(OnlineFile(older + ".bpf"), onlineTime.AddMinutes(-5));
				File.SetLastWriteTime(OnlineFile(newer + ".bpf"), onlineTime.AddMinutes(5));

				var activities = OnlineProgram.OnlineTab(OnlineProgram.Folders(ServicesStatus.Available), ServicesStatus.Available).Activities;

				Assert.Equal(ActivityState.Downloaded, activities.Single(a => a.ID == same).State);
				Assert.Equal(ActivityState.OnlineNewer, activities.Single(a => a.ID == older).State);
				Assert.Equal(ActivityState.LocallyUpdated, activities.Single(a => a.ID == newer).State);
				// For a locally updated copy, LastModifiedDate is the file's own write time, not
				// the online time.
				Assert.Equal(onlineTime.AddMinutes(5), activities.Single(a => a.ID == newer).LastModifiedDate);
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void ACopyDeletedOnlineIsMovedToTheProjectsFolderAndOneMovedOnlineFollowsItsFolder()
		{
			var store = online.Server.Store;
			long garden = store.AddFolder("Garden", store.Root.Id);
			long moved = store.AddActivity("Roses", garden, new byte[] { 1 }, new DateTime(2026, 1, 1));
			// The unique name keeps this test's file in the projects folder apart from any other
			// file there, and the finally block deletes it by this name.
			string deletedName = "Tulips" + Guid.NewGuid().ToString("N");
			OnlineProgram.SignIn();
			try
			{
				string movedCopy = OnlineFile(moved + ".bpf");
				// Id 9999 gets a map file but is not in the store, so its copy counts as deleted
				// online. The Roses copy sits in the root although its online parent is Garden, so
				// it is moved into the Garden subfolder.
				string deletedCopy = OnlineFile("9999.bpf");
				ServiceHelpers.CreateActivityMapFile(9999, deletedName);

				var result = OnlineProgram.OnlineTab(OnlineProgram.Folders(ServicesStatus.Available), ServicesStatus.Available);

				Assert.False(File.Exists(movedCopy));
				Assert.True(File.Exists(Path.Combine(ServiceSettings.BmoRootOnlineDirectory, "Garden", moved + ".bpf")));
				Assert.False(File.Exists(deletedCopy));
				// FilesDeletedOnline reports the map-file name, not the id, and the copy is moved
				// into the projects folder under that name.
				Assert.Equal(new[] { deletedName }, result.FilesDeletedOnline);
				Assert.True(File.Exists(Path.Combine(OnlineProgram.ProjectsFolder, deletedName + ".bpf")));
			}
			finally
			{
				File.Delete(Path.Combine(OnlineProgram.ProjectsFolder, deletedName + ".bpf"));
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void OfflineTheLocalOnlineFolderIsListedWithTheNamesFromTheMapFiles()
		{
			OnlineProgram.SignIn();
			// The draft gets no map file, so it is listed under its file name and with the root
			// folder's service value as its parent, as the last assertion checks.
			string draft = "Draft" + Guid.NewGuid().ToString("N");
			string pondFile = OnlineFile("Lakes", "42.bpf");
			try
			{
				ServiceHelpers.CreateActivityMapFile(42, "Pond");
				OnlineFile(draft + ".bpf");

				// With Unavailable, both lists come from the local online directory. The Lakes
				// subfolder gives Pond its parent name, and the map file gives its display name.
				var activities = OnlineProgram.OnlineTab(OnlineProgram.Folders(ServicesStatus.Unavailable), ServicesStatus.Unavailable).Activities;

				var pond = activities.Single(a => a.ID == 42);
				Assert.Equal("Pond", pond.Name);
				Assert.Equal("Lakes", pond.ParentFolderName);
				Assert.Equal(ActivityState.Downloaded, pond.State);
				Assert.Equal(ServiceSettings.BmoRootFolderServiceValue, activities.Single(a => a.Name == draft).ParentFolderName);
			}
			finally
			{
				// The draft is on no list: the online tab moves it out to the projects folder as deleted online.
				File.Delete(pondFile);
				File.Delete(Path.Combine(OnlineProgram.ProjectsFolder, draft + ".bpf"));
				OnlineProgram.SignOut();
			}
		}
	}
}
