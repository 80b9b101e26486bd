/*
 * Asks the save page dialog, built on the current window's project context, for a page's name and
 * place, and copies them into data, answering Yes, only on OK.
 */
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;

namespace PelteMex.Atlas
{
	/// <summary>The name and place of a page being saved, or saved as.</summary>
	public partial class Atlas
	{
		partial void ShowPageProperties(Page page, bool saveAs, SavePageData data, ref QueryResult result)
		{
			using (SavePage dlg = new SavePage(CurrentWindow.MainWindow.ProjectContext, page, saveAs))
			{
				// On cancel, data and result keep the values the caller passed in.
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				data.PageName = dlg.PageName;
				data.OverWrite = dlg.OverWrite;
				data.OverPageID = dlg.OverPageID;
				data.ProjectID = dlg.ProjectID;
				result = QueryResult.Yes;
			}
		}
	}
}
