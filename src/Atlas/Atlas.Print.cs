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
			{
				// with nothing to print, OnLoad closes the dialog; Mono raises FormClosed, which disposes it, at once, before
				// ShowDialog goes on with it: that close waits until the dialog is shown
				bool shown = false;
				dlg.Shown += delegate { shown = true; };
				dlg.FormClosing += (sender, e) => { if (!shown) { e.Cancel = true; dlg.BeginInvoke(new MethodInvoker(dlg.Close)); } };
				dlg.ShowDialog(this);
			}
		}
	}
}
