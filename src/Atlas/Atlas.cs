using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.WinControls;
using ProjectSys;

namespace PelteMex.Atlas
{
	/// <summary>
	/// The designer's main window. It starts the app manager, hosts the page design surface with
	/// its tool panels and the Dashboard, and answers the app manager's prompts (IAppManagerUI).
	/// The parts that open the designer's dialogs stand in the other Atlas.*.cs files; each hooks
	/// in through the partial methods below.
	/// </summary>
	public partial class Atlas : Form, IAppManagerUI, IDashboard
	{
		public enum AppStartupAction
		{
			OpenConnect = 0,
			OpenLastProject = 1,
			OpenDesigner = 2
		}

		public enum MPS_ProjectTypes
		{
			Project = MpsObjectType.Project
		}

		/// <summary>Stamped as the owner of projects published stand-alone.</summary>
		public static readonly Guid PelteMexOwnerGuid = new Guid("6F1A3C52-8B0D-4E27-9A44-2D5C71E0B893");

		private AppMngr _appMngr;
		private ProductType _product;
		private string[] _appStrings;
		private TemplateCache _templateCache;
		private ProjectCache _gadgetCache;
		private AtlasRecentFileList _recentProjects;
		private ISystemDialogFactory _dialogFactory = new PelteMex.AtlasUI.SystemDialogFactory();
		private PageDesignCtrl _pageDesignCtrl;
		private Panel _toolPanel;
		private MenuStrip _menu;
		private ToolStripMenuItem _fileMenu;
		private ToolStripMenuItem _editMenu;
		private ToolStripMenuItem _projectMenu;
		private ToolStripMenuItem _toolsMenu;
		private ToolStripStatusLabel _statusLabel;
		private ToolStripStatusLabel _coordsLabel;

		public int MaxRecentProjects { get { return 10; } }
		public AppMngr AppMngr { get { return _appMngr; } }
		public ProductType Product { get { return _product; } }
		public TemplateCache TemplateCache { get { return _templateCache; } }
		public ProjectCache GadgetCache { get { return _gadgetCache; } }
		public RecentFileList RecentProjects { get { return _recentProjects; } }
		public PageDesignCtrl PageDesigner { get { return _pageDesignCtrl; } }

		/// <summary>The program's command line, its own file first, as the start hands it on.</summary>
		public string[] CommandLine { get; set; }

		/// <summary>The file of the open project, null when none is open.</summary>
		public string CurrentProject
		{
			get { return CurrentWindow == null ? null : CurrentWindow.ProjectManager.FileName; }
		}

		public Atlas()
		{
			Text = "Evnelia Studio";
			Size = new Size(1024, 768);
			KeyPreview = true;

			_menu = new MenuStrip();
			_fileMenu = new ToolStripMenuItem("&File");
			_editMenu = new ToolStripMenuItem("&Edit");
			_projectMenu = new ToolStripMenuItem("&Project");
			_toolsMenu = new ToolStripMenuItem("&Tools");
			_menu.Items.AddRange(new ToolStripItem[] { _fileMenu, _editMenu, _projectMenu, _toolsMenu });

			StatusStrip status = new StatusStrip();
			_statusLabel = new ToolStripStatusLabel() { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
			_coordsLabel = new ToolStripStatusLabel();
			status.Items.AddRange(new ToolStripItem[] { _statusLabel, _coordsLabel });

			_toolPanel = new Panel() { Dock = DockStyle.Left, Width = 240, Visible = false };

			Controls.Add(_toolPanel);
			Controls.Add(status);
			Controls.Add(_menu);
			MainMenuStrip = _menu;
		}

		#region Start-up and shut-down

		/// <summary>
		/// Starts the app manager and builds the window's parts, reporting on the splash screen.
		/// </summary>
		public void init(ProductType product, ISplashScreen splash)
		{
			_product = product;
			_appStrings = BuildAppStrings();
			splash.Version = _appStrings[(int)AppString.VersionNumber];
			splash.Copyright = _appStrings[(int)AppString.CopywriteNotice];
			splash.Show();

			string recoveryMsg;
			_appMngr = new AppMngr(this, product);
			ApplySymbolUpdate();
			_appMngr.InitApp(splash, out recoveryMsg, false);
			if (!string.IsNullOrEmpty(recoveryMsg))
				_appMngr.NotificationMngr.AddNotification(NotificationType.Error, Text, recoveryMsg);

			splash.UpdateStatus("Initializing Projects");
			_templateCache = new TemplateCache(new string[] {
				_appStrings[(int)AppString.UserTemplatesDir], _appStrings[(int)AppString.SharedTemplatesDir] }, true, true);
			_recentProjects = new AtlasRecentFileList(MaxRecentProjects, _appStrings[(int)Strings.RecentProjectsRegValue], _appMngr);
			_recentProjects.Load();

			_pageDesignCtrl = new PageDesignCtrl(_appMngr) { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill,
				ShowTabs = _appMngr.SettingsCache.ShowPageTabControl, ShowRulers = _appMngr.SettingsCache.ShowRulers };
			_pageDesignCtrl.SetRulerDpi(DPI);
			_pageDesignCtrl.PageTabCtrl.TabSelected += PageTab_Selected;
			_pageDesignCtrl.PageTabCtrl.TabCloseBtnClicked += PageTab_CloseBtnClicked;
			Controls.Add(_pageDesignCtrl);
			_pageDesignCtrl.BringToFront();
			InitPropertyPane();

			BuildMenus();
			InitTools();
			BuildToolbar();
			InitScripting();
			Text = _appStrings[(int)AppString.FullAppTitle];
		}

		/// <summary>
		/// Closes the splash screen, takes the command line, and opens what the start-up setting asks for.
		/// </summary>
		public void initComplete(ISplashScreen splash)
		{
			splash.Close();
			splash.Dispose();

			if (CommandLine != null && CommandLine.Length > 1)
			{
				SingletonAppHelper.HandleCommandLine(CommandLine, OnIncomingAppVerb, true);
				return;
			}

			AppStartupAction action = (AppStartupAction)_appMngr.SettingsCache.GetSetting("AppStartAction", AppStartupAction.OpenConnect);
			if (action == AppStartupAction.OpenLastProject && _recentProjects.Count > 0 && File.Exists(_recentProjects[0]))
				OpenProject(_recentProjects[0]);
			else if (action == AppStartupAction.OpenConnect)
				ShowDashboard(true);
			else
				_pageDesignCtrl.Show();
		}

		/// <summary>
		/// A request from the command line or from a second copy of the program. It may come on
		/// another thread, so it is passed to the window's own.
		/// </summary>
		public void OnIncomingAppVerb(AppVerb verb, string[] args, bool isStartup)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new AppVerbHandler(OnIncomingAppVerb), verb, args, isStartup);
				return;
			}

			if (!isStartup)
				Activate();

			string arg = (args != null && args.Length > 0) ? args[0] : null;
			switch (verb)
			{
				case AppVerb.Open:
					if (arg != null)
						OpenProject(arg);
					else if (isStartup)
						ShowDashboard(true);
					break;
				case AppVerb.Play:
					if (arg != null && OpenProject(arg))
						CurrentWindow.Mode = ApplicationMode.Use;
					break;
				case AppVerb.Online:
					OnOnlineRequest(arg);
					break;
				default:
					MessageBox.Show(this, "The command line could not be read.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					break;
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (e.Cancel || _appMngr == null)
				return;

			if (CurrentWindow != null && !CurrentWindow.PreShutDown(true, e.CloseReason == CloseReason.UserClosing))
			{
				e.Cancel = true;
				return;
			}

			CloseProject();
			_appMngr.Shutdown();
			_idleTimer.Dispose();
		}

		private string[] BuildAppStrings()
		{
			string[] s = new string[(int)Strings.MAX_Strings];
			Version version = Assembly.GetExecutingAssembly().GetName().Version;

			s[(int)AppString.Company] = "Tobii Peltemex";
			s[(int)AppString.FullAppTitle] = "Tobii Peltemex Evnelia Studio";
			s[(int)AppString.AppTitle] = "Evnelia Studio";
			s[(int)AppString.AppTitleShared] = "Evnelia Studio Shared";
			s[(int)AppString.ConnectAppTitle] = "Evnelia Connect";
			s[(int)AppString.ConnectDirTitle] = "Connect";
			s[(int)AppString.ConnectProcName] = "EvneliaStudioConnect";
			s[(int)AppString.ConnectExeName] = "EvneliaStudioConnect.exe";
			s[(int)AppString.GadgetsDirTitle] = "Gadgets";
			s[(int)AppString.ProjectsDirTitle] = "Projects";
			s[(int)AppString.TemplatesDirTitle] = "Templates";
			s[(int)AppString.MediaDirTitle] = "Media";
			s[(int)AppString.RecentProjTemplatesKey] = "RecentProjectTemplates";
			s[(int)AppString.RecentPageTemplatesKey] = "RecentPageTemplates";
			s[(int)AppString.RecentProjectsKey] = "RecentProjects";
			s[(int)Strings.RecentActivitiesRegValue] = "RecentActivities";
			s[(int)AppString.SoundsDirTitle] = "Sounds";
			s[(int)AppString.TextFilesDirTitle] = "Text Documents";
			s[(int)AppString.RecordingsDirTitle] = "Recordings";
			s[(int)AppString.VideosDirTitle] = "Videos";
			s[(int)AppString.DocumentationDirTitle] = "Documentation";
			s[(int)AppString.StandaloneDirTitle] = "PaidContent";
			s[(int)AppString.VersionNumber] = version.ToString();
			s[(int)AppString.ProductVersionNumber] = string.Format("{0}.{1}", version.Major, version.Minor);
			s[(int)AppString.ProductName] = s[(int)AppString.AppTitle];
			s[(int)AppString.CopywriteNotice] = "Copyright © 2019 Tobii Peltemex.  All rights reserved.";
			s[(int)AppString.OnlineHelpURL] = "https://kb.example/blogs/knowledge-base/software-evnelia_studio";
			s[(int)AppString.HelpFileUri] = "file://" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BMS.chm");
			s[(int)AppString.SoftwareGuide] = "EvneliaStudio_SoftwareGuide.pdf";

			// The user's folders stand under the personal documents folder, the shared ones under
			// the common documents folder.
			string user = MakeDir(GetSpecialFolder(Environment.SpecialFolder.Personal), s[(int)AppString.AppTitle]);
			string shared = MakeDir(GetSpecialFolder(Environment.SpecialFolder.CommonDocuments), s[(int)AppString.AppTitleShared]);
			s[(int)AppString.DefaultUserDataDir] = user;
			s[(int)AppString.UserTemplatesDir] = MakeDir(user, s[(int)AppString.TemplatesDirTitle]);
			s[(int)AppString.UserProjectsDir] = MakeDir(user, s[(int)AppString.ProjectsDirTitle]);
			s[(int)AppString.UserGadgetsDir] = MakeDir(user, s[(int)AppString.GadgetsDirTitle]);
			string userMedia = MakeDir(user, s[(int)AppString.MediaDirTitle]);
			s[(int)AppString.UserRecordingsDir] = MakeDir(userMedia, s[(int)AppString.RecordingsDirTitle]);
			s[(int)AppString.UserTextFilesDir] = MakeDir(userMedia, s[(int)AppString.TextFilesDirTitle]);
			s[(int)AppString.DefaultSharedDataDir] = shared;
			s[(int)AppString.SharedTemplatesDir] = MakeDir(shared, s[(int)AppString.TemplatesDirTitle]);
			s[(int)AppString.SharedGadgetsDir] = MakeDir(shared, s[(int)AppString.GadgetsDirTitle]);
			s[(int)AppString.SharedDocsDir] = MakeDir(shared, s[(int)AppString.DocumentationDirTitle]);
			s[(int)AppString.StandaloneDir] = MakeDir(shared, s[(int)AppString.StandaloneDirTitle]);
			string sharedMedia = MakeDir(shared, s[(int)AppString.MediaDirTitle]);
			s[(int)AppString.SharedSoundsDir] = MakeDir(sharedMedia, s[(int)AppString.SoundsDirTitle]);
			s[(int)AppString.SharedVideosDir] = MakeDir(sharedMedia, s[(int)AppString.VideosDirTitle]);
			return s;
		}

		private static string MakeDir(string parent, string name)
		{
			return Directory.CreateDirectory(Path.Combine(parent, name)).FullName;
		}

		/// <summary>
		/// Falls back to the first drive's root where the system names no such folder.
		/// </summary>
		private static string GetSpecialFolder(Environment.SpecialFolder whichOne)
		{
			string path = Environment.GetFolderPath(whichOne);
			if (string.IsNullOrEmpty(path))
				path = Environment.GetLogicalDrives()[0];
			return path;
		}

		// The parts in the other Atlas.*.cs files, each of which comes in with the classes it opens.
		partial void ShowDashboard(bool show);
		partial void OnOnlineRequest(string url);
		partial void InitTools();
		partial void InitScripting();
		partial void BuildProjectMenus();
		partial void ShowProjectSetup(bool running);
		partial void ProjectOpened(AppWindow appWin);
		partial void ShowNewProject();
		partial void ProjectClosed();
		partial void ApplySymbolUpdate();
		partial void CheckForUpdates();
		partial void BuildHelpMenu();

		#endregion

		#region Projects

		/// <summary>
		/// Opens a project file in the page designer, in place of the open one.
		/// </summary>
		public bool OpenProject(string fileName)
		{
			if (!File.Exists(fileName))
			{
				MessageBox.Show(this, "The project " + fileName + " does not exist.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			if (!CloseProject())
				return false;

			AppWindow appWin = _appMngr.CreateAppWindow(fileName);
			if (!appWin.ProjectManager.IsOpen)
			{
				appWin.Shutdown();
				return false;
			}
			return ShowProject(appWin);
		}

		/// <summary>
		/// Makes a new project file and opens it.
		/// </summary>
		public bool CreateProject(string fileName)
		{
			MpsManager mngr = new MpsManager();
			if (!mngr.Open(fileName))
				return false;
			mngr.Close();
			return OpenProject(fileName);
		}

		private bool ShowProject(AppWindow appWin)
		{
			_pageDesignCtrl.SetAppWindow(appWin, true);
			appWin.MainWindow.PostPageChanged += MainWindow_PostPageChanged;
			appWin.Mode = ApplicationMode.Design;

			MpsPage first = appWin.ProjectManager.FindFirstPage(true);
			if (first != null)
				appWin.MainWindow.PageOpen(first.RecordID);

			_recentProjects.Add(appWin.ProjectManager.FileName, true);
			ProjectOpened(appWin);
			_pageDesignCtrl.Show();
			ShowDashboard(false);
			OnOpenProject(appWin.ProjectManager.RootProject.Name);
			return true;
		}

		/// <summary>
		/// Closes the open project, asking to save changed pages. False when the user cancels.
		/// </summary>
		public bool CloseProject()
		{
			AppWindow appWin = CurrentWindow;
			if (appWin == null)
				return true;
			if (!appWin.MainWindow.PageCloseAll(true, true))
				return false;

			appWin.MainWindow.PostPageChanged -= MainWindow_PostPageChanged;
			_pageDesignCtrl.PageTabCtrl.TabPages.RemoveAll();
			_pageDesignCtrl.SetAppWindow(null, false);
			ProjectClosed();
			appWin.Shutdown();
			appWin.ProjectManager.Close();
			appWin.Dispose();
			Text = _appStrings[(int)AppString.FullAppTitle];
			return true;
		}

		/// <summary>
		/// Saves the open project under another name and goes on with the copy.
		/// </summary>
		public bool SaveProjectAs(bool prompt, string fileName)
		{
			AppWindow appWin = CurrentWindow;
			if (appWin == null)
				return false;
			if (prompt || string.IsNullOrEmpty(fileName))
			{
				using (SaveFileDialog dlg = new SaveFileDialog())
				{
					dlg.Filter = ProjectFileFilter;
					dlg.InitialDirectory = _appStrings[(int)AppString.UserProjectsDir];
					dlg.FileName = fileName;
					if (dlg.ShowDialog(this) != DialogResult.OK)
						return false;
					fileName = dlg.FileName;
				}
			}

			if (!appWin.MainWindow.PageSaveAll(false, false) || !appWin.ProjectManager.CompactFile(fileName))
				return false;
			return OpenProject(fileName);
		}

		private string ProjectFileFilter
		{
			get { return "Projects (*.bpf)|*.bpf|All files (*.*)|*.*"; }
		}

		#endregion

		#region Menus and tools

		private void BuildMenus()
		{
			_fileMenu.DropDownItems.Add("&New Project...", null, delegate { ShowNewProject(); });
			_fileMenu.DropDownItems.Add("&Open Project...", null, delegate { string f; if (OpenProjectDlg(out f)) OpenProject(f); });
			_fileMenu.DropDownItems.Add("&Save Page", null, delegate { if (CurrentWindow != null) CurrentWindow.MainWindow.PageSave(); });
			_fileMenu.DropDownItems.Add("Save Project &As...", null, delegate { SaveProjectAs(true, null); });
			_fileMenu.DropDownItems.Add("&Close Project", null, delegate { CloseProject(); });
			_fileMenu.DropDownItems.Add("&Dashboard", null, delegate { ToggleDashboard(); });
			BuildProjectMenus();
			_fileMenu.DropDownItems.Add(new ToolStripSeparator());
			_fileMenu.DropDownItems.Add("E&xit", null, delegate { ExitApp(true); });

			_editMenu.DropDownItems.Add("&Undo", null, delegate { SysButtonPress(SysButton.Undo); });
			_editMenu.DropDownItems.Add("&Redo", null, delegate { SysButtonPress(SysButton.Redo); });
			_editMenu.DropDownItems.Add("Cu&t", null, delegate { SysButtonPress(SysButton.Cut); });
			_editMenu.DropDownItems.Add("&Copy", null, delegate { SysButtonPress(SysButton.Copy); });
			_editMenu.DropDownItems.Add("&Paste", null, delegate { SysButtonPress(SysButton.Paste); });
			_editMenu.DropDownItems.Add("Select &All", null, delegate { SysButtonPress(SysButton.SelectAll); });
			_editMenu.DropDownItems.Add(new ToolStripSeparator());
			_editMenu.DropDownItems.Add("&Design", null, delegate { SetMode(ApplicationMode.Design); });
			_editMenu.DropDownItems.Add("&Run", null, delegate { SetMode(ApplicationMode.Use); });
			_editMenu.DropDownItems.Add("&Modify", null, delegate { SetMode(ApplicationMode.Modify); });
			_editMenu.DropDownItems.Add("S&wap", null, delegate { SetMode(ApplicationMode.Swap); });

			_toolsMenu.DropDownItems.Add("Symbol &Editor...", null, delegate { EditSymbolImage(null, false); });
			_toolsMenu.DropDownItems.Add("Show &Rulers", null, delegate { ShowRulers(!_pageDesignCtrl.ShowRulers); });
			_toolsMenu.DropDownItems.Add("Show Page &Tabs", null, delegate { ShowPageTabs(!_pageDesignCtrl.ShowTabs); });
			BuildHelpMenu();
		}

		private void SysButtonPress(SysButton btn)
		{
			if (CurrentWindow == null)
				return;
			CurrentWindow.OnSysButtonDown(btn);
			CurrentWindow.OnSysButtonUp(btn);
		}

		public void SetMode(ApplicationMode mode)
		{
			if (CurrentWindow != null && CurrentWindow.CanSwitchMode())
				CurrentWindow.Mode = mode;
		}

		/// <summary>Chooses the design tool of the open project's window and tells the panels and the tool bar, as the designer's menu does.</summary>
		public void SetTool(DesignToolType toolType)
		{
			if (CurrentWindow == null)
				return;
			DesignMode mode = CurrentWindow.DesignModeHandler;
			DesignToolType oldTool = mode.CurrentTool;
			mode.CurrentTool = toolType;
			// told of a change only, as DesignMode.InternalChangeTool tells them: the symbol panel
			// drops its selection on any other tool, so choosing the tool it is on again did that
			if (oldTool != toolType)
				OnCurrentToolChanged(mode, oldTool, toolType);
		}

		public void SetTool(DesignToolType toolType, bool setToolBtn)
		{
			SetTool(toolType);
			if (setToolBtn)
				SetToolButton(toolType);
		}

		public void SetDefaultTool()
		{
			SetTool(_appMngr.DesignManager.DefaultTool);
		}

		#endregion

		#region Page tabs

		private void MainWindow_PostPageChanged(Page page)
		{
			if (page == null)
				return;
			DvTabPage tab = FindPageTab(page.PageId);
			if (tab == null)
				tab = _pageDesignCtrl.PageTabCtrl.TabPages.Add(page.Name, page.PageId, true);
			else if (_pageDesignCtrl.PageTabCtrl.SelectedTab != tab)
				_pageDesignCtrl.PageTabCtrl.SelectedTab = tab;
			OnProjectChanged();
		}

		private DvTabPage FindPageTab(int pageId)
		{
			foreach (DvTabPage tab in _pageDesignCtrl.PageTabCtrl.TabPages)
			{
				if (tab.Tag is int && (int)tab.Tag == pageId)
					return tab;
			}
			return null;
		}

		private void PageTab_Selected(object sender, DvTabPage tab)
		{
			if (CurrentWindow != null && CurrentWindow.MainWindow.CurrentPage != null && CurrentWindow.MainWindow.CurrentPage.PageId != (int)tab.Tag)
				CurrentWindow.MainWindow.PageOpen((int)tab.Tag);
		}

		private void PageTab_CloseBtnClicked(object sender, DvTabPage tab)
		{
			CloseTab((int)tab.Tag, true);
		}

		/// <summary>Closes a page and its tab; prompt asks first to save a changed page.</summary>
		public void CloseTab(int pgId, bool prompt)
		{
			if (CurrentWindow == null)
				return;
			Page page = CurrentWindow.MainWindow.FindPageOpen(pgId);
			if (page != null)
			{
				if (!CurrentWindow.MainWindow.MaybeSavePage(prompt, page, true, true))
					return;
				CurrentWindow.MainWindow.PageClose(page);
			}
			DvTabPage tab = FindPageTab(pgId);
			if (tab != null)
				_pageDesignCtrl.PageTabCtrl.TabPages.Remove(tab);
		}

		public void ResetTabText(int pgId)
		{
			DvTabPage tab = FindPageTab(pgId);
			Page page = CurrentWindow == null ? null : CurrentWindow.MainWindow.FindPageOpen(pgId);
			// a page open in a tab but not the current one isn't found open: its record holds the name
			MpsPage record = CurrentWindow == null ? null : CurrentWindow.MainWindow.ProjectContext.GetPage(pgId);
			if (tab != null && (page != null || record != null))
			{
				_pageDesignCtrl.PageTabCtrl.TabPages.SuspendLayout();
				tab.Text = record != null ? record.Name : page.Name;
				_pageDesignCtrl.PageTabCtrl.TabPages.ResumeLayout();
			}
			// the title names the current page: a rename of it shows there too
			OnProjectChanged();
		}

		#endregion

		#region IDashboard Members

		/// <summary>Shows the Dashboard over the designer, or hides it again.</summary>
		public void ToggleDashboard()
		{
			ShowDashboard(!DashboardVisible);
		}

		private bool DashboardVisible
		{
			get { return _pageDesignCtrl == null || !_pageDesignCtrl.Visible; }
		}

		#endregion

		#region IAppManagerUI Members

		public string[] AppStrings
		{
			get { return _appStrings; }
		}

		public float DPI
		{
			get
			{
				using (Graphics g = CreateGraphics())
					return g.DpiX;
			}
		}

		public AppWindow CurrentWindow
		{
			get { return _pageDesignCtrl == null ? null : _pageDesignCtrl.AppWindow; }
		}

		public List<AppWindow> OpenWindows
		{
			get
			{
				List<AppWindow> list = new List<AppWindow>();
				if (CurrentWindow != null)
					list.Add(CurrentWindow);
				return list;
			}
		}

		public QueryResult QuerySavePage(Page page, bool allowCancel)
		{
			DialogResult result = MessageBox.Show(this, "Save the changes to the page \"" + page.Name + "\"?", Text,
				allowCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if (result == DialogResult.Yes)
				return QueryResult.Yes;
			return result == DialogResult.No ? QueryResult.No : QueryResult.Cancel;
		}

		public QueryResult QueryPageName(Page page, bool saveAs, SavePageData data)
		{
			QueryResult result = QueryResult.Cancel;
			ShowPageProperties(page, saveAs, data, ref result);
			return result;
		}

		public QueryResult QueryNewPage(NewPageData data, NewPageQueryType type)
		{
			QueryResult result = QueryResult.Cancel;
			ShowNewPage(data, type, ref result);
			return result;
		}

		public QueryResult QuerySymbol(string symbolText, QuerySymbolData data)
		{
			QueryResult result = QueryResult.Cancel;
			ShowOpenSymbol(symbolText, data, ref result);
			return result;
		}

		partial void ShowPageProperties(Page page, bool saveAs, SavePageData data, ref QueryResult result);
		partial void ShowNewPage(NewPageData data, NewPageQueryType type, ref QueryResult result);
		partial void ShowOpenSymbol(string symbolText, QuerySymbolData data, ref QueryResult result);

		public void PageAdded(Page page, int projectID)
		{
			if (_projectTree != null)
				_projectTree.AddPageToProject(page, projectID);
			// Save Page As hands over a copy and disposes the open page it was made from (the top one):
			// a pop-up closes; else the designer goes on with the copy, in that page's tab, the old one first taken out of the
			// open pages (in Run the page change would run the activity events on its record, which is gone)
			MainWindow main = CurrentWindow == null ? null : CurrentWindow.MainWindow;
			if (main != null && main.TopPage != null && main.TopPage.OpenAsPopup && main.TopPage.PageRecord == null)
				main.ClosePopup();
			else if (main != null && main.CurrentPage != null && main.CurrentPage != page && main.CurrentPage.PageRecord == null)
			{
				main.PopupRemove(main.CurrentPage);
				DvTabPage tab = _pageDesignCtrl.PageTabCtrl.SelectedTab;
				if (tab != null)
					tab.Tag = page.PageId;
				main.PageOpen(page, true);
				ResetTabText(page.PageId);
			}
			// the tab of a page saved over (overwrite) goes, as its row in the tree
			for (int i = _pageDesignCtrl.PageTabCtrl.TabPages.Count - 1; main != null && i >= 0; i--)
				if (main.ProjectContext.GetPage((int)_pageDesignCtrl.PageTabCtrl.TabPages[i].Tag) == null)
					CloseTab((int)_pageDesignCtrl.PageTabCtrl.TabPages[i].Tag, false);
			OnProjectChanged();
		}

		public void PageUpdated(Page page)
		{
			ResetTabText(page.PageId);
			OnProjectChanged();
		}

		public void PageUpdated(int pageId, bool reloadPage)
		{
			Page page = CurrentWindow == null ? null : CurrentWindow.MainWindow.FindPageOpen(pageId);
			if (page != null && reloadPage)
				CurrentWindow.MainWindow.RefreshPage(page);
			ResetTabText(pageId);
		}

		public void SetStatusText(string statusText, StatusTextType type)
		{
			if (type == StatusTextType.StatusCoords)
				_coordsLabel.Text = statusText;
			else
				_statusLabel.Text = statusText;
		}

		public bool EditActionScript(List<IScriptEventOwner> eventOwnerList, ScriptEvent editEvent, bool isDifScripts)
		{
			bool edited = false;
			ShowScriptEditor(eventOwnerList, editEvent, isDifScripts, ref edited);
			return edited;
		}

		partial void ShowScriptEditor(List<IScriptEventOwner> eventOwnerList, ScriptEvent editEvent, bool isDifScripts, ref bool edited);

		/// <summary>
		/// Opens the symbol image editor on the symbol's picture (a blank one without a symbol). Its
		/// "Save as New Symbol" puts the picture in the open project where a project's symbol is
		/// edited (saveToProject), else in the user's library as a new symbol; "Save and Edit
		/// Properties" adds it to the library once its properties are set. Returns the new symbol,
		/// null when cancelled.
		/// </summary>
		public SymbolReference EditSymbolImage(SymbolReference symRef, bool saveToProject = false)
		{
			// a blank picture is opened as a picture too, so that its first edit can be undone
			Image image = (symRef == null ? null : symRef.GetNativeImage(0)) ?? new Bitmap(256, 256);
			DialogResult result;
			Bitmap picture;
			using (global::SymbolEditor.SymbolEditor editor = new global::SymbolEditor.SymbolEditor(image, image.Width, image.Height))
			{
				result = editor.ShowDialog(this);
				if (result != DialogResult.OK && result != DialogResult.Yes)
					return null;
				picture = editor.GetCompositeBitmap();
			}

			if (result == DialogResult.OK && saveToProject && CurrentWindow != null)
			{
				MpsMediaCacheManager media = CurrentWindow.ProjectManager.MediaManager;
				return new SymbolReference(media.CreateLinkedImage(picture), 0, media);
			}
			// seeded as the symbol browser seeds an imported symbol
			List<Charity.TagCore> seeds = new List<Charity.TagCore>();
			foreach (string tag in new[] { "Cat:Imported Symbols", "Generic:Custom" })
				if (Charity.TagBoss.Instance.GetTagCore(tag) != null)
					seeds.Add(Charity.TagBoss.Instance.GetTagCore(tag));
			using (Dialogs.SymbolDataEditor properties = new Dialogs.SymbolDataEditor(picture, seeds, new List<string>() { "New Symbol" }))
			{
				if (result == DialogResult.Yes && properties.ShowDialog(this) != DialogResult.OK)
					return null;
				if (result == DialogResult.OK)
					properties.SetInfoFromControls();
				return new SymbolReference(LWDataManager.LanguageManager.AddSymbol(properties.SymbolManager, properties.LabelList,
					properties.GenericTagCoreList, properties.CategoryTagCoreList, properties.RawImageList, properties.POS));
			}
		}

		public void TryCreateGadget(Atom.Atom atom)
		{
			CreateGadget(atom);
		}

		partial void CreateGadget(Atom.Atom atom);

		public Control GetWindowsForm()
		{
			return this;
		}

		/// <summary>Leaves a running activity for the designer.</summary>
		public bool TryExitRun()
		{
			if (CurrentWindow == null || CurrentWindow.Mode == ApplicationMode.Design)
				return false;
			SetMode(ApplicationMode.Design);
			return CurrentWindow.Mode == ApplicationMode.Design;
		}

		public void ExitApp(bool alwaysExit)
		{
			if (alwaysExit || !TryExitRun())
				Close();
		}

		public bool OpenProjectDlg(out string filename)
		{
			filename = null;
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = ProjectFileFilter;
				dlg.InitialDirectory = _appStrings[(int)AppString.UserProjectsDir];
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return false;
				filename = dlg.FileName;
				return true;
			}
		}

		public void OnEnvironmentChanged(ProductType environment)
		{
			_product = environment;
		}

		public void OnSelectionListChanged(DesignMode mode, DesignSelectionList selectionList)
		{
			SetStatusText(selectionList == null ? null : selectionList.Count + " selected", StatusTextType.StatusSelections);
			ShowSelectionProperties(selectionList);
		}

		public void OnCurrentToolChanged(DesignMode mode, DesignToolType prevTool, DesignToolType newTool)
		{
			SetToolButton(newTool);
			ToolChanged(prevTool, newTool);
		}

		partial void ToolChanged(DesignToolType prevTool, DesignToolType newTool);

		public void OnEditStatusChanged(MainWindow mainWindow, bool bStatus)
		{
		}

		public void OnModeChanged(AppWindow appWindow, ApplicationMode oldMode, ApplicationMode newMode)
		{
			_toolPanel.Visible = newMode == ApplicationMode.Design && _toolPanel.Controls.Count > 0;
			ShowSelectionProperties(null);
			_pageDesignCtrl.ShowRulers = newMode == ApplicationMode.Design && _appMngr.SettingsCache.ShowRulers;
			SetStatusText(newMode.ToString(), StatusTextType.StatusHelp);
			SetToolButton(appWindow.DesignModeHandler.CurrentTool);
		}

		public void OnUndoChanged(AppWindow appWindow)
		{
		}

		public void OnPropChanged()
		{
		}

		public void OnProjectChanged()
		{
			if (CurrentWindow == null)
				return;
			Page page = CurrentWindow.MainWindow.CurrentPage;
			Text = _appStrings[(int)AppString.AppTitle] + " - " + Path.GetFileName(CurrentProject)
				+ (page == null ? "" : " - " + page.Name);
		}

		public void OnProjectSetup()
		{
			ShowProjectSetup(CurrentWindow != null && CurrentWindow.Mode != ApplicationMode.Design);
		}

		public void OnOpenProject(string projectName)
		{
			_appMngr.ProjectDisplayName = projectName;
			OnProjectChanged();
		}

		/// <summary>The open project is not synced from or to the online store.</summary>
		public bool IsProjectDownloadable(string fileName)
		{
			return !IsCurrentProject(fileName);
		}

		public bool IsProjectUploadable(string fileName)
		{
			return !IsCurrentProject(fileName);
		}

		private bool IsCurrentProject(string fileName)
		{
			return CurrentProject != null && string.Equals(Path.GetFullPath(CurrentProject), Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase);
		}

		public void ShowPageTabs(bool show)
		{
			// The settings load in InitApp, before the page designer is made; it takes them when made.
			if (_pageDesignCtrl != null)
				_pageDesignCtrl.ShowTabs = show;
		}

		public void ShowRulers(bool show)
		{
			// The settings load in InitApp, before the page designer is made; it takes them when made.
			if (_pageDesignCtrl != null)
				_pageDesignCtrl.ShowRulers = show;
		}

		public void OnUnitTypeChanged(UnitType newUnitType)
		{
			// The settings load in InitApp, before the page designer is made; it takes them when made.
			if (_pageDesignCtrl != null)
				_pageDesignCtrl.OnUnitTypeChanged(newUnitType);
		}

		public void OnChildTransformChanged(AppWindow appWin, Atom.Atom child, AtomTransformType type)
		{
			if (appWin == CurrentWindow)
				_pageDesignCtrl.OnChildTransformChanged(child, type);
		}

		public void OnAppWinMouseMove(MouseEventArgs e)
		{
			_pageDesignCtrl.OnAppWinMouseMove(e);
		}

		public T GetSystemDialog<T>(MainWindow mainWindow) where T : IAtomSystemDialog
		{
			return _dialogFactory.GetSystemDialog<T>(mainWindow, true);
		}

		/// <summary>A project is taken when its file was read.</summary>
		public bool CheckFileVersion(MpsManager mpsProject)
		{
			if (mpsProject.RootProject != null)
				return true;
			MessageBox.Show(this, "The project " + mpsProject.FileName + " could not be read.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}

		/// <summary>
		/// Shows who is signed in to the online services; once signed in, the updates are looked for,
		/// and an online activity asked for while nobody was signed in (a link with the activity alone)
		/// is asked for the account signed in now.
		/// </summary>
		public void ToggleLoginText()
		{
			SetStatusText(_appMngr.IsUserLoggedInToSSO() ? "Signed in as " + _appMngr.GetFirstName() : "Not signed in", StatusTextType.StatusHelp);
			if (_appMngr.DownloadActivityID.HasValue && !_appMngr.DownloadActivityUserID.HasValue)
				_appMngr.FireBmoEditActivityRequestEvent(_appMngr.DownloadActivityID, _appMngr.GetBmoUserID());
			CheckForUpdates();
		}

		/// <summary>"Signing in..." while a sign-in runs; after it, who is signed in.</summary>
		public void ToggleLoginSpinner(bool bShow)
		{
			UseWaitCursor = bShow;
			if (bShow)
				SetStatusText("Signing in...", StatusTextType.StatusHelp);
			else
				ToggleLoginText();
		}

		#endregion
	}
}
