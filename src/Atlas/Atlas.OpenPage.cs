using System.Windows.Forms;

namespace PelteMex.Atlas
{
	/// <summary>A page of the open project picked to open in the designer.</summary>
	public partial class Atlas
	{
		partial void ShowOpenPage()
		{
			if (CurrentWindow == null)
				return;
			using (Dialogs.OpenPage dlg = new Dialogs.OpenPage(_appMngr))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK && dlg.PageID >= 0)
					OpenPage(dlg.PageID, true, true);
			}
		}
	}
}
