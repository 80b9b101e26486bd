using System.Windows.Forms;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>The new project or activity dialog.</summary>
	public partial class Atlas
	{
		partial void ShowNewProject(bool fromTemplate, bool isActivity, string seedName, ref NewProjectData data)
		{
			// the templates on disk, those saved in this session too; the dialog adds its one Blank
			_templateCache.Rebuild(false);
			using (Dialogs.NewProject dlg = new Dialogs.NewProject(this, fromTemplate, isActivity, seedName))
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					data = dlg.Result;
			}
		}
	}
}
