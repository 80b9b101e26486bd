using System.Windows.Forms;
using PelteMex.DesignerCore.Dialogs;

namespace PelteMex.Atlas
{
	/// <summary>The open project published stand-alone, with its product id, address and SKU.</summary>
	public partial class Atlas
	{
		partial void ShowPublishStandalone()
		{
			using (PublishStandalone dlg = new PublishStandalone(CurrentWindow.ProjectManager))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					dlg.Publish(this);
			}
		}
	}
}
