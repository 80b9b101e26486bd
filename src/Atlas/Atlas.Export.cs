using System.Windows.Forms;
using PelteMex.DesignerCore.Dialogs;

namespace PelteMex.Atlas
{
	/// <summary>Part of the open project exported as a project of its own.</summary>
	public partial class Atlas
	{
		partial void ShowSubProjectExporter()
		{
			using (SubProjectExporter dlg = new SubProjectExporter(this, _appMngr, CurrentWindow.ProjectManager))
				dlg.ShowDialog(this);
		}
	}
}
