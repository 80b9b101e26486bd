using System.Windows.Forms;

namespace PelteMex.Atlas
{
	/// <summary>The records of the open project, and the cleaning of the project files in a folder.</summary>
	public partial class Atlas
	{
		partial void ShowRecordViewer()
		{
			using (Dialogs.DataRecordViewer dlg = new Dialogs.DataRecordViewer(CurrentWindow.ProjectManager))
				dlg.ShowDialog(this);
		}

		partial void CleanProjects()
		{
			using (FolderBrowserDialog folder = new FolderBrowserDialog() { SelectedPath = _appStrings[(int)AppManager.AppString.UserProjectsDir] })
			{
				if (folder.ShowDialog(this) != DialogResult.OK)
					return;
				using (Dialogs.Cleaner_Progress dlg = new Dialogs.Cleaner_Progress(_appMngr, folder.SelectedPath))
					dlg.ShowDialog(this);
			}
		}
	}
}
