/*
 * Wires the open project into the main form: it adds the File, Project and Tools menu entries,
 * shows the project tree in a right-hand panel, and carries out the IProjectAtlas requests the
 * tree and menus make. BuildProjectMenus creates the hidden panel. ProjectOpened fills the panel
 * and registers page search and the script console's project, and ProjectClosed undoes each step.
 * Most requests check CurrentWindow first and then work through its MainWindow and root project.
 * Dialogs are reached through partial void methods; C# drops the calls to any of these that has no
 * implementing body, which leaves its menu entry inert.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DataManager;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.WinControls;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>
	/// The open project as the project tree and the menus work on it (IProjectAtlas). The dialogs
	/// it opens stand in the other Atlas.*.cs files.
	/// </summary>
	public partial class Atlas : IProjectAtlas
	{
		/// <summary>
		/// Created once, hidden, in BuildProjectMenus, and holds the tree only while a project is
		/// open.
		/// </summary>
		private Panel _treePanel;
		/// <summary>
		/// Non-null only between ProjectOpened and ProjectClosed; menu handlers test it before
		/// using the tree.
		/// </summary>
		private ProjectTree _projectTree;

		public ProjectTree ProjectTree { get { return _projectTree; } }

		partial void ShowVariableEditor(MpsVariableStore varStore);
		partial void ShowMacrosEditor(MpsFolder folder);
		partial void ShowPrintSetup(MpsProject project, MpsPage pageRec, bool recurse);
		partial void ShowNewProject(bool fromTemplate, bool isActivity, string seedName, ref NewProjectData data);
		partial void ShowProjectProps(MpsProject project);
		/// <summary>
		/// Partial void methods cannot return a value, so the result comes back through the ref
		/// argument.
		/// </summary>
		partial void ImportBoards(MpsProject parentProject, MpsProjectTreeNode parentNode, bool importMostRecent, string path, ref bool imported);
		partial void ShowSubProjectExporter();
		partial void ShowPublishStandalone();
		partial void ShowOpenPage();
		partial void ShowBrowser(string browser);
		partial void ShowMediaViewer();
		partial void ShowRecordViewer();
		partial void CleanProjects();
		partial void GeneratePages();

		/// <summary>
		/// Must run before ProjectOpened, which adds the tree into the _treePanel made here.
		/// </summary>
		partial void BuildProjectMenus()
		{
			_treePanel = new Panel() { Dock = DockStyle.Right, Width = 220, Visible = false };
			Controls.Add(_treePanel);

			// The new page goes to the root project with no afterRecord, so its order is not set,
			// and the page opens in a new tab from the standard (non-template) choice.
			_fileMenu.DropDownItems.Add("New &Page...", null, delegate { if (CurrentWindow != null) _projectTree.AddPageToProject(NewPage(CurrentWindow.ProjectManager.RootProject, null, true, false), CurrentWindow.ProjectManager.RootProject); });
			_fileMenu.DropDownItems.Add("Open Pa&ge...", null, delegate { ShowOpenPage(); });
			_fileMenu.DropDownItems.Add("Save Page As...", null, delegate { if (CurrentWindow != null) CurrentWindow.MainWindow.PageSaveAs(); });
			_fileMenu.DropDownItems.Add("&Print...", null, delegate { if (CurrentWindow != null) PrintProject(CurrentWindow.ProjectManager.RootProject, true); });

			_projectMenu.DropDownItems.Add("&Properties...", null, delegate { ProjectProperties(); });
			_projectMenu.DropDownItems.Add("&Variables...", null, delegate { if (CurrentWindow != null) EditVariables(CurrentWindow.ProjectManager.RootProject.VariableStore); });
			_projectMenu.DropDownItems.Add("&Macros...", null, delegate { if (CurrentWindow != null) EditMacros(CurrentWindow.ProjectManager.RootProject); });
			_projectMenu.DropDownItems.Add(new ToolStripSeparator());
			_projectMenu.DropDownItems.Add("Import P&age...", null, delegate { if (CurrentWindow != null) ImportPage(CurrentWindow.ProjectManager.RootProject); });
			_projectMenu.DropDownItems.Add("E&xport Page...", null, delegate { if (CurrentWindow != null) ExportPage(); });
			_projectMenu.DropDownItems.Add("Import Page &Folders...", null, delegate { if (CurrentWindow != null) ImportPageFolders(CurrentWindow.ProjectManager.RootProject); });
			_projectMenu.DropDownItems.Add("Import from Pro&ject...", null, delegate { if (_projectTree != null) ImportFromProject(RootProjectNode); });
			// An empty path makes ImportBoards take its board list instead of a single file.
			_projectMenu.DropDownItems.Add("&Convert Old Boards...", null, delegate { if (_projectTree != null) ImportFromEvnelia(CurrentWindow.ProjectManager.RootProject, RootProjectNode, false, string.Empty); });
			_projectMenu.DropDownItems.Add(new ToolStripSeparator());
			_projectMenu.DropDownItems.Add("&Export Part of Project...", null, delegate { if (CurrentWindow != null) ShowSubProjectExporter(); });
			_projectMenu.DropDownItems.Add("P&ublish Standalone...", null, delegate { if (CurrentWindow != null) ShowPublishStandalone(); });
			_projectMenu.DropDownItems.Add("&Generate Pages...", null, delegate { if (_projectTree != null) GeneratePages(); });
			_projectMenu.DropDownItems.Add(new ToolStripSeparator());
			_projectMenu.DropDownItems.Add("Me&dia...", null, delegate { if (CurrentWindow != null) ShowMediaViewer(); });
			_projectMenu.DropDownItems.Add("&Records...", null, delegate { if (CurrentWindow != null) ShowRecordViewer(); });
			_toolsMenu.DropDownItems.Add("S&ymbol Browser...", null, delegate { ShowBrowser("Symbol"); });
			_toolsMenu.DropDownItems.Add("D&ictionary Browser...", null, delegate { ShowBrowser("Vocabulary"); });
			_toolsMenu.DropDownItems.Add("&Page Browser...", null, delegate { ShowBrowser("Page"); });
			_toolsMenu.DropDownItems.Add("&Clean Projects...", null, delegate { CleanProjects(); });
			_toolsMenu.DropDownItems.Add("&Settings...", null, delegate { ProjectSetup(false); });

			// the app core's notifications, behind a button at the right of the menu bar
			WinDvToolbar notifications = new WinDvToolbar() { Size = new System.Drawing.Size(28, 24) };
			notifications.Toolbar.Add(new CustomToolbarNotificationButton(this, "Notifications", PelteMex.DesignerCore.Properties.Resources.ok16,
				PelteMex.DesignerCore.Properties.Resources.info16, PelteMex.DesignerCore.Properties.Resources.info16, 24, 24, 16, 16));
			_menu.Items.Add(new ToolStripControlHost(notifications) { Alignment = ToolStripItemAlignment.Right });
		}

		/// <summary>
		/// The tree fills the panel and is populated by UpdateProjectNode before the panel is
		/// shown.
		/// </summary>
		partial void ProjectOpened(AppWindow appWin)
		{
			_projectTree = new ProjectTree(this, appWin.ProjectManager) { Dock = DockStyle.Fill };
			_treePanel.Controls.Add(_projectTree);
			_projectTree.UpdateProjectNode();
			_treePanel.Visible = true;
			// the page browsers (Save Page As among them) browse and search the open project's pages
			SearchHelper.RegisterAvailableSearchProvider(new SearchProvider(new MpsPageSearchWrapper(appWin.ProjectManager.RootProject), SearchType.Page, "Pages"));
			// the script console debugs the open project's scripts
			_scriptConsole.ProjectContext = appWin.MainWindow.ProjectContext;
		}

		partial void ProjectClosed()
		{
			// Teardown runs in the reverse order of ProjectOpened. The console is detached and
			// notified first, and the panel is emptied before the tree is disposed. _projectTree
			// is then nulled so that menu handlers treat the project as closed.
			_scriptConsole.ProjectContext = null;
			_scriptConsole.NotifyContextChanged(AseCore.Base.DebuggerContextChangeType.ProjectContextDetached, null);
			SearchHelper.UnRegisterAvailableSearchProvider(SearchType.Page);
			_treePanel.Visible = false;
			_treePanel.Controls.Clear();
			_projectTree.Dispose();
			_projectTree = null;
		}

		/// <summary>
		/// Finds the tree node of the root project by its RecordID; needs both _projectTree and
		/// CurrentWindow to be set.
		/// </summary>
		private MpsProjectTreeNode RootProjectNode
		{
			get { return _projectTree.FindProjectNode(CurrentWindow.ProjectManager.RootProject.RecordID); }
		}

		#region IProjectAtlas Members

		public void EditVariables(MpsVariableStore varStore)
		{
			ShowVariableEditor(varStore);
		}

		public void EditMacros(MpsFolder folder)
		{
			ShowMacrosEditor(folder);
		}

		/// <summary>Saves the page if it is open and changed.</summary>
		public bool SavePage(int recordId)
		{
			// With no window, or when the page is not open, there is nothing to save and true is
			// returned so the caller goes on. Otherwise MaybeSavePage's answer decides.
			Page page = CurrentWindow == null ? null : CurrentWindow.MainWindow.FindPageOpen(recordId);
			return page == null || CurrentWindow.MainWindow.MaybeSavePage(false, page, false, false);
		}

		public void PrintProject(MpsProject project, bool recurse)
		{
			ShowPrintSetup(project, null, recurse);
		}

		public void PrintPage(MpsPage pageRec)
		{
			// The page's FirstParent is passed as its project, or null when that parent is not an
			// MpsProject.
			ShowPrintSetup(pageRec.FirstParent as MpsProject, pageRec, false);
		}

		public void ProjectSetup(bool running)
		{
			ShowProjectSetup(running);
		}

		/// <summary>Asks for a new page and adds it to the project, after afterRecord where one is given.</summary>
		public Page NewPage(MpsProject project, DataRecord afterRecord, bool newTab, bool fromTemplate)
		{
			if (CurrentWindow == null || project == null)
				return null;
			// The suggested name is made unique within the project from the base "Page".
			NewPageData data = new NewPageData() { PageName = project.GenerateUniqueName("Page", true) };
			// Any answer but Yes, such as a cancel, returns null with no page made.
			if (QueryNewPage(data, fromTemplate ? NewPageQueryType.TemplatePageSelect : NewPageQueryType.StandardPageSelect) != QueryResult.Yes)
				return null;

			Page page = CurrentWindow.MainWindow.PageNewAndOpen(new NewPageProps(project, data.PageName, data.Size), data.LikePage);
			// Moves the new page to just after afterRecord; this is skipped when opening the page
			// failed.
			if (page != null && afterRecord != null)
				project.SetOrderOf(page.PageRecord, afterRecord);
			return page;
		}

		public NewProjectData NewProject(bool fromTemplate, bool isActivity, string seedName)
		{
			// Filled through ref by ShowNewProject, and stays null when no dialog runs or it is
			// cancelled.
			NewProjectData data = null;
			ShowNewProject(fromTemplate, isActivity, seedName, ref data);
			return data;
		}

		/// <summary>Makes the project the new-project dialog asks for, from its template or blank, and opens it.</summary>
		partial void ShowNewProject()
		{
			// the dialog shows no location for a project: it places the name it is handed in the projects folder
			string name = "New Project";
			// Counts up from 2 until no project file has that name: with "New Project" taken, the
			// loop tries "New Project 2", then "New Project 3", and so on.
			for (int i = 2; File.Exists(Path.Combine(_appStrings[(int)Strings.DefaultProjectPath], name + FileExtensionManager.GetDefaultExtension(FileType.Project))); i++)
				name = "New Project " + i;
			NewProjectData data = NewProject(false, false, name);
			if (data == null)
				return;
			// A template file is copied over the destination, overwriting it. For a blank project
			// any old file there is deleted, so CreateProject starts from no file.
			if (!string.IsNullOrEmpty(data.SrcFilename))
				File.Copy(data.SrcFilename, data.DestFilename, true);
			else if (File.Exists(data.DestFilename))
				File.Delete(data.DestFilename);
			CreateProject(data.DestFilename);
		}

		public void ActivityProperties(MpsProject project)
		{
			ShowProjectProps(project);
		}

		public void ProjectProperties()
		{
			if (CurrentWindow != null)
				ShowProjectProps(CurrentWindow.ProjectManager.RootProject);
		}

		/// <summary>Draws the open pages again in the project's new theme.</summary>
		public void OnProjectThemeChanged(MpsProject project, Guid themeID)
		{
			if (CurrentWindow == null)
				return;
			// Every open page is redrawn, whatever project and themeID are passed.
			foreach (Page page in CurrentWindow.MainWindow.GetOpenPages())
				CurrentWindow.MainWindow.RefreshPage(page);
		}

		/// <summary>Adds a page file to the project and opens it.</summary>
		public Page ImportPage(MpsProject project)
		{
			if (CurrentWindow == null)
				return null;
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return null;
				// The page is named after the file's name without its extension.
				return CurrentWindow.MainWindow.PageImportAndOpen(dlg.FileName, Path.GetFileNameWithoutExtension(dlg.FileName), project);
			}
		}

		/// <summary>Writes the open page, saved first, to a page file that Import Page takes into another project.</summary>
		public void ExportPage()
		{
			Page page = CurrentWindow.MainWindow.CurrentPage;
			// When the user declines to save, SavePage returns false and nothing is exported.
			if (page == null || !SavePage(page.PageId))
				return;
			using (SaveFileDialog dlg = new SaveFileDialog() { FileName = page.Name })
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					Page.ExportPage(CurrentWindow.MainWindow, page.PageId, dlg.FileName);
			}
		}

		/// <summary>Adds every page file of a folder and its sub-folders, each folder as an activity of its own.</summary>
		public void ImportPageFolders(MpsProject project)
		{
			if (CurrentWindow == null)
				return;
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				// Mono's dialog answers OK with no folder chosen: then nothing is imported
				if (dlg.ShowDialog(this) != DialogResult.OK || string.IsNullOrEmpty(dlg.SelectedPath))
					return;
				// The tree is rebuilt once, after the whole folder tree has been imported.
				ImportPageFolder(project, dlg.SelectedPath);
			}
			_projectTree.UpdateProjectNode();
		}

		/// <summary>
		/// Imports every file of dir into project, then makes an activity for each sub-folder and
		/// recurses into it. For example, a sub-folder "Cats" becomes an activity named "Cats", or
		/// a unique variant of it, and its files land in that activity. The activity is added
		/// before the recursion so its pages have a parent.
		/// </summary>
		private void ImportPageFolder(MpsProject project, string dir)
		{
			foreach (string file in Directory.GetFiles(dir))
				Page.ImportFile(CurrentWindow.MainWindow, file, Path.GetFileNameWithoutExtension(file), project);
			foreach (string sub in Directory.GetDirectories(dir))
			{
				MpsProject subProject = new MpsProject(project.GenerateUniqueName(Path.GetFileName(sub)));
				project.Add(subProject);
				ImportPageFolder(subProject, sub);
			}
		}

		public bool ImportFromEvnelia(MpsProject parentProject, MpsProjectTreeNode parentProjectTreeNode, bool importMostRecent, string path)
		{
			// Stays false when ImportBoards has no body, when no board is found, or when the
			// dialog is cancelled.
			bool imported = false;
			ImportBoards(parentProject, parentProjectTreeNode, importMostRecent, path, ref imported);
			return imported;
		}

		/// <summary>Copies the root project of another project file in as an activity.</summary>
		public void ImportFromProject(MpsProjectTreeNode parentProjectTreeNode)
		{
			string fileName;
			if (!OpenProjectDlg(out fileName))
				return;
			MpsManager mngr = new MpsManager();
			// The other project file is opened read-only; if it fails to open, nothing is
			// imported.
			if (!mngr.Open(fileName, FileAccess.Read))
				return;
			try
			{
				// Close runs in the finally block, so the file is released even when the version
				// check fails or the import throws.
				if (!CheckFileVersion(mngr))
					return;
				MpsProject parent = parentProjectTreeNode.Record as MpsProject;
				DataRecord newRecord;
				// The copy is named after the other file's root project, made unique among the
				// parent's children.
				parent.Import(_appMngr, mngr.RootProject, parent.GenerateUniqueName(mngr.RootProject.Name, false), out newRecord);
				// Only a project record is added to the tree; any other result is left in the data
				// alone.
				if (newRecord is MpsProject)
					_projectTree.AddSubProject(parent, (MpsProject)newRecord);
			}
			finally
			{
				mngr.Close();
			}
		}

		public AppWindow OpenPage(int pageID, bool switchTab, bool newTab)
		{
			// switchTab and newTab are ignored. The page opens in the current window, which is
			// returned; the result is null when no window is open.
			if (CurrentWindow != null)
				CurrentWindow.MainWindow.PageOpen(pageID);
			return CurrentWindow;
		}

		#endregion
	}
}
