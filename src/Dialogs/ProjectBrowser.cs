using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Browser of the projects, project templates, page templates or gadgets that a project cache
	/// registers for search. A double-click on one picks it.
	/// </summary>
	public class ProjectBrowser : BrowserCtrlBase
	{
		public ProjectBrowser(ProjectFileType projType)
		{
			IsSelectable = true;
			SetSearchType(SearchTypeOf(projType));
		}

		public override TagManager FolderManager
		{
			get { return null; }
		}

		/// <summary>
		/// Page templates come from the template cache, so a page browser searches templates.
		/// </summary>
		private static SearchType SearchTypeOf(ProjectFileType projType)
		{
			switch (projType)
			{
				case ProjectFileType.Gadget:
					return SearchType.Gadget;
				case ProjectFileType.Project:
					return SearchType.Project;
				default:
					return SearchType.ProjectTemplate;
			}
		}
	}
}
