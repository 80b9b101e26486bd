/*
 * Edits a project's variable store in a modal dialog, which is disposed once the dialog closes.
 */
using System.Windows.Forms;
using PelteMex.CoreDialogs;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>The editor of a project's variables.</summary>
	public partial class Atlas
	{
		partial void ShowVariableEditor(MpsVariableStore varStore)
		{
			using (VariableEditor dlg = new VariableEditor(_appMngr, varStore, new AtlasEditorSupplier()))
				dlg.ShowDialog(this);
		}
	}
}
