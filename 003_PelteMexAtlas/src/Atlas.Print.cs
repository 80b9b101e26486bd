using System.Windows.Forms;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>Printing a page, or the pages of a project, with a preview.</summary>
	public partial class Atlas
	{
		partial void ShowPrintSetup(MpsProject project, MpsPage pageRec, bool recurse)
		{
			using (Dialogs.PrintSetup dlg = pageRec != null ? new Dialogs.PrintSetup(_appMngr, pageRec, project) : new Dialogs.PrintSetup(_appMngr, project, recurse))
				dlg.ShowDialog(this);
		}
	}
}
