using System.Windows.Forms;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>The new project or activity dialog.</summary>
	public partial class Atlas
	{
		partial void ShowNewProject(bool fromTemplate, bool isActivity, string seedName, ref NewProjectData data)
		{
			using (Dialogs.NewProject dlg = new Dialogs.NewProject(this, fromTemplate, isActivity, seedName))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					data = dlg.Result;
			}
		}
	}
}
