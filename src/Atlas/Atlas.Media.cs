using System.Windows.Forms;

namespace PelteMex.Atlas
{
	/// <summary>The media kept in the open project.</summary>
	public partial class Atlas
	{
		partial void ShowMediaViewer()
		{
			using (Dialogs.EmbeddedMediaViewer dlg = new Dialogs.EmbeddedMediaViewer(CurrentWindow.ProjectManager.MediaManager))
				dlg.ShowDialog(this);
		}
	}
}
