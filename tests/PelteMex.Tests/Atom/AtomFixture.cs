using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AtlasCore.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// A new project open in an AppWindow of the application, whose MainWindow shows the pages.
	/// The application is started once, as the main window starts it (an AppMngr over an
	/// IAppManagerUI, then InitApp), and each test opens its own project in it.
	/// </summary>
	public sealed class AtomApp : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "atom-" + Guid.NewGuid().ToString("N"));
		public readonly AppWindow Window;

		public AtomApp()
		{
			Directory.CreateDirectory(Dir);
			MpsManager project = new MpsManager();
			project.Open(Path.Combine(Dir, "Story.bpf"));
			Window = AppMngr.CreateAppWindow(project);
			Window.Size = new System.Drawing.Size(800, 600);
			UI.Window = Window;
			UI.Told.Clear();
			UI.SaveAnswer = QueryResult.Yes;
		}

		public static AtomUI UI { get { return AtomUI.Started; } }
		public AppMngr AppMngr { get { return UI.AppMngr; } }
		public MainWindow Main { get { return Window.MainWindow; } }
		public MpsContext Context { get { return Main.ProjectContext; } }

		/// <summary>Runs the queued scripts to their end, as the idle loop does.</summary>
		public void RunScripts()
		{
			for (int i = 0; i < 200 && Context.Update() != PelteMex.AseCore.Engine.AseUpdateResult.NoUpdate; i++)
			{
			}
		}

		/// <summary>The value of a script variable, null when it isn't set.</summary>
		public object Var(string name)
		{
			PelteMex.AseCore.Ast.AseVarRef v = Context.GetVariable(name);
			return (v == null || v.Var == null) ? null : v.Var.Value;
		}

		/// <summary>Clicks the middle of an atom with the left button, as the window passes it on.</summary>
		public void Click(PelteMex.Atom.Atom atom)
		{
			System.Drawing.Rectangle r = atom.ScreenRect;
			Click(new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2));
		}

		public void Click(System.Drawing.Point p)
		{
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
			Raise("OnMouseMove", e);
			Raise("OnMouseDown", e);
			Raise("OnMouseUp", e);
			RunScripts();
		}

		/// <summary>Raises one of the window's input events, as the form does.</summary>
		public void Raise(string handler, EventArgs e)
		{
			typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
				.Invoke(Window, new object[] { e });
		}

		/// <summary>A new page of the given project, saved and closed again.</summary>
		public Page NewPage(MpsProject project, string name, params PelteMex.Atom.Atom[] children)
		{
			Page page = Main.PageNewAndOpen(new NewPageProps(project, name, new System.Drawing.Size(400, 300)), null);
			foreach (PelteMex.Atom.Atom child in children)
				page.AddChild(child);
			page.IsDirty = true;
			Assert.True(Main.PageSave());
			return page;
		}

		public void Dispose()
		{
			Window.Shutdown();
			Window.ProjectManager.Close();
			Window.Dispose();
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}

	/// <summary>
	/// The tests that start the application share it, and shut it down when they are done, so
	/// that its sound thread lets the speech engine go.
	/// </summary>
	[CollectionDefinition("Atom app")]
	public class AtomAppCollection : ICollectionFixture<AtomAppCollection>, IDisposable
	{
		public void Dispose()
		{
			AtomUI.Shutdown();
		}
	}

	/// <summary>
	/// The application's window as the app manager sees it: it answers the prompts from its
	/// fields and records what it is told.
	/// </summary>
	public sealed class AtomUI : Form, IAppManagerUI
	{
		private static AtomUI _started;
		public readonly AppMngr AppMngr;
		public AppWindow Window;
		public readonly List<string> Told = new List<string>();
		public QueryResult SaveAnswer = QueryResult.Yes;
		private readonly string[] _appStrings = new string[64];

		private AtomUI()
		{
			string dir = Path.Combine(Path.GetTempPath(), "atom-app");
			_appStrings[(int)AppString.UserTemplatesDir] = Directory.CreateDirectory(Path.Combine(dir, "Templates")).FullName;
			_appStrings[(int)AppString.UserProjectsDir] = Directory.CreateDirectory(Path.Combine(dir, "Projects")).FullName;
			AppMngr = new AppMngr(this, ProductType.AtlasPlayer);
			string msg;
			AppMngr.InitApp(new FakeSplashScreen(), out msg, false);
		}

		public static AtomUI Started
		{
			get { return _started ?? (_started = new AtomUI()); }
		}

		public static void Shutdown()
		{
			if (_started == null)
				return;
			_started.AppMngr.Shutdown();
			_started.Dispose();
			_started = null;
		}

		public string[] AppStrings { get { return _appStrings; } }
		public float DPI { get { return 96; } }
		public AppWindow CurrentWindow { get { return Window; } }
		public List<AppWindow> OpenWindows { get { return new List<AppWindow> { Window }; } }
		public QueryResult QuerySavePage(Page page, bool allowCancel) { Told.Add("save? " + page.Name); return SaveAnswer; }
		public QueryResult QueryPageName(Page page, bool saveAs, SavePageData data) { return QueryResult.Cancel; }
		public QueryResult QueryNewPage(NewPageData data, NewPageQueryType type) { return QueryResult.Cancel; }
		public QueryResult QuerySymbol(string symbolText, QuerySymbolData data) { return QueryResult.Cancel; }
		public void PageAdded(Page page, int projectID) { Told.Add("added " + page.Name); }
		public void PageUpdated(Page page) { }
		public void PageUpdated(int pageId, bool reloadPage) { }
		public void SetStatusText(string statusText, StatusTextType type) { }
		public bool EditActionScript(List<IScriptEventOwner> eventOwnerList, ScriptEvent editEvent, bool isDifScripts) { return false; }
		public SymbolReference EditSymbolImage(SymbolReference symRef, bool saveToProject = false) { return null; }
		public void TryCreateGadget(PelteMex.Atom.Atom atom) { }
		public Control GetWindowsForm() { return this; }
		public bool TryExitRun() { return false; }
		public void ExitApp(bool alwaysExit) { Told.Add("exit"); }
		public bool OpenProjectDlg(out string filename) { filename = null; return false; }
		public void OnEnvironmentChanged(ProductType environment) { }
		public void OnSelectionListChanged(DesignMode mode, DesignSelectionList selectionList) { }
		public void OnCurrentToolChanged(DesignMode mode, DesignToolType prevTool, DesignToolType newTool) { }
		public void OnEditStatusChanged(MainWindow mainWindow, bool bStatus) { }
		public void OnModeChanged(AppWindow appWindow, ApplicationMode oldMode, ApplicationMode newMode) { }
		public void OnUndoChanged(AppWindow appWindow) { }
		public void OnPropChanged() { }
		public void OnProjectChanged() { }
		public void OnProjectSetup() { }
		public void OnOpenProject(string projectName) { }
		public bool IsProjectDownloadable(string fileName) { return false; }
		public bool IsProjectUploadable(string fileName) { return false; }
		public void ShowPageTabs(bool show) { }
		public void ShowRulers(bool show) { }
		public void OnUnitTypeChanged(UnitType newUnitType) { }
		public void OnChildTransformChanged(AppWindow appWin, PelteMex.Atom.Atom child, AtomTransformType type) { }
		public void OnAppWinMouseMove(MouseEventArgs e) { }
		public T GetSystemDialog<T>(MainWindow mainWindow) where T : IAtomSystemDialog { return default(T); }
		public bool CheckFileVersion(MpsManager _mpsProject) { return true; }
		public void ToggleLoginText() { }
		public void ToggleLoginSpinner(bool bShow) { }
	}
}
