using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;
using Peltemex.Evnelia.Licensing.Dialog;
using PelteMex.AppManager;
using PelteMex.AtlasCore.AppManager;
using PelteMex.LWData;
using PelteMex.Services;
using PelteMex.Services.Extensions;
using PelteMex.Services.SymbolUpdateService;

namespace PelteMex.Atlas
{
	/// <summary>
	/// Updates and help. Once a user is signed in, the update service is asked for a newer program and
	/// symbol library, each announced in the notifications. The symbol update downloads from its
	/// notification and goes into the stock symbol libraries (the shared data folder, which the language
	/// data reads) at the next start, before the app core reads them. The Help menu opens the tutorial
	/// videos and asks the licence server for a software update, whose notes it shows.
	/// </summary>
	public partial class Atlas
	{
		private SymbolUpdateManager _symbolUpdates;
		private bool _updatesChecked;

		partial void ApplySymbolUpdate()
		{
			if (LWDataManager.ApplicationPathMngr == null)
			{
				LWDataManager.ApplicationPathMngr = new ApplicationPathMngr();
				LWDataManager.ApplicationPathMngr.InitPaths(_appMngr.BasePath);
			}
			_symbolUpdates = new SymbolUpdateManager(LWDataManager.ApplicationPath, _appMngr);
			_symbolUpdates.Progress = new Progress<SymbolUpdateProgressReport>(SymbolUpdateProgress);
			_symbolUpdates.ApplyDownloadedSymbolUpdate();
		}

		partial void CheckForUpdates()
		{
			if (_updatesChecked || !_appMngr.IsUserLoggedInToSSO())
				return;
			_updatesChecked = true;
			CheckForUpdatesAsync().DoNotWait();
		}

		private async Task CheckForUpdatesAsync()
		{
			SoftwareUpdateResponse software = null;
			try
			{
				software = await Task.Run(() => new RequestSoftwareUpdatedVersion(_appMngr).RequestLatestSoftwareVersion("en-us"));
			}
			catch (Exception)
			{
				// no answer from the update service: nothing to announce
			}
			if (software != null && new Version(software.MajorVersion, software.MinorVersion, software.MajorRevision, software.MinorRevision) > Assembly.GetExecutingAssembly().GetName().Version)
				_appMngr.NotificationMngr.AddNotification(NotificationType.SoftwareUpdate, "Software Update Available", string.Format("{0} {1}.{2}.{3}.{4} is available: {5}",
					_appStrings[(int)AppString.ProductName], software.MajorVersion, software.MinorVersion, software.MajorRevision, software.MinorRevision, software.LatestProductDownloadURL));

			if (await Task.Run(() => _symbolUpdates.CheckForSymbolUpdates()))
				_appMngr.NotificationMngr.AddNotification(NotificationType.SymbolUpdate, "Symbol Update Available",
					"A new version of the symbol library is available. Click here to download it.", delegate { _symbolUpdates.CheckForAndDownloadSymbolUpdates().DoNotWait(); });
		}

		private void SymbolUpdateProgress(SymbolUpdateProgressReport report)
		{
			if (!report.JobFinished)
				return;
			_appMngr.NotificationMngr.RemoveSymbolUpdateNotification();
			if (report.Success)
				_appMngr.NotificationMngr.AddNotification(NotificationType.Information, "Symbol Update Downloaded", "The new symbols are added the next time " + _appStrings[(int)AppString.AppTitle] + " starts.");
			else
				_appMngr.NotificationMngr.AddNotification(NotificationType.Error, "Symbol Update", "The symbol update could not be downloaded.");
		}

		partial void BuildHelpMenu()
		{
			ToolStripMenuItem help = new ToolStripMenuItem("&Help");
			help.DropDownItems.Add("&Tutorial Videos...", null, delegate { using (EvneliaVideos videos = new EvneliaVideos()) videos.ShowDialog(this); });
			help.DropDownItems.Add("Check for &Updates...", null, delegate
			{
				if (!ProductRegistration.IsSoftwareUpdate())
					MessageBox.Show(this, "There is no software update available.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
				else
					using (UpdateAvailable notes = new UpdateAvailable())
						notes.ShowDialog(this);
			});
			_menu.Items.Insert(_menu.Items.IndexOf(_toolsMenu) + 1, help);
		}
	}
}
