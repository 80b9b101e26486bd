/*
 * Follows a symbol-library update from its announcement to its install across two program starts.
 * The test puts a zipped library and two update descriptors into the server's updates directory,
 * then shuts the program down so the next sign-in finds them. It waits for the symbol and software
 * notifications and fires the symbol one to download the update. A second shutdown lets the next
 * start apply the update to the application folder and rewrite SymbolVersionInfo.json.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using PelteMex.AppManager;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>Symbol-library and software updates, as the program looks for them once a user is signed in.</summary>
	[Collection("Started program")]
	public class SymbolUpdateTests : IClassFixture<OnlineServicesFixture>
	{
		private readonly OnlineServicesFixture online;

		public SymbolUpdateTests(OnlineServicesFixture online)
		{
			this.online = online;
		}

		[Fact]
		public void AfterSignInTheUpdatesAreAnnouncedAndTheSymbolUpdateDownloadsAndIsAppliedAtTheNextStart()
		{
			string updates = online.Server.Store.UpdatesDirectory;
			// The unique file name lets the finally block delete exactly the file that the update
			// installs.
			string symbols = "update-" + Guid.NewGuid().ToString("N") + ".txt";
			string packed = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
			File.WriteAllText(Path.Combine(packed, symbols), "new symbols");
			ZipFile.CreateFromDirectory(packed, Path.Combine(updates, "symbols-90.1.zip"));
			// The file field names the zip written above; 90 is the major version expected in
			// SymbolVersionInfo.json once the update is applied.
			File.WriteAllText(Path.Combine(updates, "MSST-3.json"),
				"{\"productID\":7,\"productName\":\"Master Symbols\",\"majorVersion\":90,\"minorVersion\":1,\"majorRevision\":0,\"minorRevision\":0,\"file\":\"symbols-90.1.zip\"}");
			File.WriteAllText(Path.Combine(updates, "BMST.json"),
				"{\"productID\":1,\"productName\":\"Studio\",\"majorVersion\":9,\"minorVersion\":2,\"majorRevision\":0,\"minorRevision\":5,\"file\":\"studio-9.2.zip\"}");
			StartedProgram.Shutdown();
			AppMngr app = OnlineProgram.App;
			// The stock symbol libraries are the machine's shared data: what the update changes there is put back.
			string info = Path.Combine(LWDataManager.ApplicationPath, "SymbolVersionInfo.json");
			string before = File.ReadAllText(info);
			try
			{
				OnlineProgram.SignIn();
				OnlineProgram.WaitFor(() => app.NotificationMngr.GetNotifications().Any(n => n.Type == NotificationType.SymbolUpdate));
				Assert.Contains(app.NotificationMngr.GetNotifications(), n => n.Type == NotificationType.SoftwareUpdate
					&& n.Text.Contains(" 9.2.0.5 ") && n.Text.EndsWith(online.Server.BaseUrl + "updates/files/studio-9.2.zip"));

				// the user clicks the notification
				app.NotificationMngr.GetNotifications().Single(n => n.Type == NotificationType.SymbolUpdate).FireNotificationAction();
				OnlineProgram.WaitFor(() => app.NotificationMngr.GetNotifications().Any(n => n.Title == "Symbol Update Downloaded"));
				// After the download, the symbol notification is removed and only the downloaded
				// notice stays until the restart.
				Assert.DoesNotContain(app.NotificationMngr.GetNotifications(), n => n.Type == NotificationType.SymbolUpdate);

				StartedProgram.Shutdown();
				// Atlas is set again after the shutdown, and by then the update has been applied,
				// as the file checks below show.
				Assert.NotNull(StartedProgram.Atlas);

				Assert.Equal("new symbols", File.ReadAllText(Path.Combine(LWDataManager.ApplicationPath, symbols)));
				Assert.Contains("\"MajorVersion\":90", File.ReadAllText(info));
				Assert.Contains("\"HasUpdateToApply\":false", File.ReadAllText(info));
			}
			finally
			{
				OnlineProgram.SignOut();
				File.Delete(Path.Combine(LWDataManager.ApplicationPath, symbols));
				File.WriteAllText(info, before);
			}
		}
	}
}
