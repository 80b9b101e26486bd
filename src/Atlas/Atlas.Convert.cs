/*
 * Converts old board files into a new activity under the given project. It picks the boards, lets
 * the converter dialog confirm the list and name the activity, and imports them. It then reports
 * through imported whether a project was made, adding that project to the tree when a tree is
 * shown.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.CoreDialogs;
using PelteMex.TitanConverter;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>Old boards converted into an activity of the open project.</summary>
	public partial class Atlas
	{
		partial void ImportBoards(MpsProject parentProject, MpsProjectTreeNode parentNode, bool importMostRecent, string path, ref bool imported)
		{
			AtlasPort porter = new AtlasPort(parentProject, _appMngr);
			// An explicit path wins; otherwise importMostRecent picks the recent boards instead of
			// the full list. An empty list returns with imported unchanged.
			List<string> boards = !string.IsNullOrEmpty(path) ? new List<string>() { path }
				: importMostRecent ? AtlasPort.GetRecentBoardPathList() : AtlasPort.GetBoardPathList(true);
			if (boards.Count == 0)
				return;
			using (Dialogs.TitanConverterForm form = new Dialogs.TitanConverterForm(porter, boards, this))
			{
				if (form.ShowDialog(this) != DialogResult.OK)
					return;
				// The dialog's BoardPathList is imported, not the boards list, so the user's edits
				// in the dialog apply.
				MpsProject project = porter.Import(form.BoardPathList, null, form.ActivityName);
				imported = project != null;
				if (imported && _projectTree != null)
					_projectTree.AddSubProject(parentProject, project);
			}
		}
	}
}
