/*
 * Exercises uploads through FileSyncCoordinator, the path the Dashboard's Move takes once a file
 * is in the online directory. A test registers the signed-in app with AddAppMngr, gets a manager
 * for the file from AddUploadManager and awaits StartUpload. The manager's status, its Failed
 * flag, its ConversionCompleted event, the store's records and the local files then show the
 * outcome. The last test checks only how a free name is chosen in the online directory.
 */
using System;
using System.IO;
using System.Linq;
using PelteMex.AppManager;
using PelteMex.DesignerCore.Dashboard;
using PelteMex.Services;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>A local activity moved to the online services, as the Dashboard's Move does.</summary>
	[Collection("Started program")]
	public class UploadTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public UploadTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		[Fact]
		public void AMovedActivityIsUploadedConvertedAndRenamedAfterItsNewId()
		{
			AppMngr app = OnlineProgram.SignIn();
			try
			{
				string local = Path.Combine(OnlineProgram.ProjectsFolder, "Picnic.bpf");
				// Seeded random bytes give content that the byte comparisons below can tell apart
				// from any other file.
				var content = new byte[5000];
				new Random(3).NextBytes(content);
				File.WriteAllBytes(local, content);
				ConversionProcessCompletedEventArgs converted = null;

				// What Move does once the user agrees: the file goes into the online folder, then up.
				string moved = DashboardHelper.GenerateUniqueFileName(ServiceSettings.BmoRootOnlineDirectory, "Picnic", ".bpf");
				File.Move(local, moved);
				FileSyncCoordinator.AddAppMngr(app);
				var manager = OnlineProgram.Await(FileSyncCoordinator.AddUploadManager(Path.GetFileName(moved), ServiceSettings.BmoRootOnlineDirectory));
				manager.UserTriggered = true;
				// The handler is attached before StartUpload so that it catches the id the
				// services assign.
				manager.ConversionCompleted += (s, e) => converted = e;
				Assert.Equal(UploadFileProcessStatus.Pending, manager.Status);
				OnlineProgram.Await(FileSyncCoordinator.StartUpload(manager));

				// If the conversion event never fired, converted is still null and this line
				// throws.
				long id = converted.UploadNewActivityID.Value;
				Assert.Equal("Picnic", online.Server.Store.Records.Activities.Single(a => a.Id == id).Name);
				Assert.Equal(content, File.ReadAllBytes(online.Server.Store.ActivityFile(id)));
				// After the upload, the moved file is renamed to its new id, so Picnic.bpf becomes
				// the id plus .bpf. The map file keeps the display name, the in-process folder is
				// left empty and the manager is removed from the coordinator.
				Assert.False(File.Exists(moved));
				Assert.Equal(content, File.ReadAllBytes(Path.Combine(ServiceSettings.BmoRootOnlineDirectory, id + ".bpf")));
				Assert.Equal("Picnic", ServiceHelpers.GetActivityNameFromMapFile(id.ToString()));
				Assert.Empty(Directory.GetFiles(ServiceHelpers.GetInProcessFilePath(), "*", SearchOption.AllDirectories));
				Assert.DoesNotContain(manager, FileSyncCoordinator.UploadManagers);
				Assert.Contains(app.NotificationMngr.GetNotifications(), n => n.Title == "Activity Upload Complete");
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void AnUploadRefusedForAnExpiredTokenIsSentAgainAfterTheRefresh()
		{
			AppMngr app = OnlineProgram.SignIn();
			try
			{
				string file = DashboardHelper.GenerateUniqueFileName(ServiceSettings.BmoRootOnlineDirectory, "Kite", ".bpf");
				var content = new byte[3000];
				new Random(5).NextBytes(content);
				File.WriteAllBytes(file, content);
				FileSyncCoordinator.AddAppMngr(app);
				var manager = OnlineProgram.Await(FileSyncCoordinator.AddUploadManager(Path.GetFileName(file), ServiceSettings.BmoRootOnlineDirectory));
				// The token is spoiled only after the manager is created, so the upload request
				// itself meets the refusal and has to be sent again after the refresh.
				app.SetAccessToken("expired");
				OnlineProgram.Await(FileSyncCoordinator.StartUpload(manager));

				Assert.False(manager.Failed);
				long id = online.Server.Store.Records.Activities.Single(a => a.Name == "Kite").Id;
				Assert.Equal(content, File.ReadAllBytes(online.Server.Store.ActivityFile(id)));
			}
			finally
			{
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void AnUploadTheServicesRefuseFailsAndIsKeptForTheSyncLoopToRetry()
		{
			AppMngr app = OnlineProgram.SignIn();
			string file = Path.Combine(ServiceSettings.BmoRootOnlineDirectory, "777777.bpf");
			File.WriteAllBytes(file, new byte[] { 4, 5 });
			FileSyncCoordinator.AddAppMngr(app);
			// This overload passes an explicit activity id, 777777, and the root as parent; the
			// assertions below expect the services to refuse it.
			var manager = OnlineProgram.Await(FileSyncCoordinator.AddUploadManager("777777.bpf", ServiceSettings.BmoRootOnlineDirectory, 777777, online.Server.Store.Root.Id));
			try
			{
				OnlineProgram.Await(FileSyncCoordinator.StartUpload(manager));

				// A refused upload leaves the manager Failed but still Uploading and still
				// registered, with its file kept, so the sync loop can retry it. The finally block
				// removes it by hand so that later tests do not meet it.
				Assert.True(manager.Failed);
				Assert.Equal(UploadFileProcessStatus.Uploading, manager.Status);
				Assert.Contains(manager, FileSyncCoordinator.UploadManagers);
				Assert.Contains(app.NotificationMngr.GetNotifications(), n => n.Title == "Activity Upload Failed");
				Assert.True(File.Exists(file));
			}
			finally
			{
				FileSyncCoordinator.RemoveUploadManager(manager);
				File.Delete(file);
				OnlineProgram.SignOut();
			}
		}

		[Fact]
		public void AMovedActivityTakesAFreeNameBesideOnesAlreadyOnline()
		{
			string first = Path.Combine(ServiceSettings.BmoRootOnlineDirectory, "Zoo.bpf");
			File.WriteAllBytes(first, new byte[] { 1 });
			File.WriteAllBytes(Path.Combine(ServiceSettings.BmoRootOnlineDirectory, "Zoo(1).bpf"), new byte[] { 1 });

			// Zoo and Zoo(1) are taken, so the count goes on to Zoo(2). A slash, which cannot
			// stand in a file name, becomes an underscore.
			Assert.Equal(Path.Combine(ServiceSettings.BmoRootOnlineDirectory, "Zoo(2).bpf"), DashboardHelper.GenerateUniqueFileName(ServiceSettings.BmoRootOnlineDirectory, "Zoo", ".bpf"));
			Assert.Equal(Path.Combine(ServiceSettings.BmoRootOnlineDirectory, "A_B.bpf"), DashboardHelper.GenerateUniqueFileName(ServiceSettings.BmoRootOnlineDirectory, "A/B", ".bpf"));
		}
	}
}
