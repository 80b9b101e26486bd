using System.Collections.Generic;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Engine;

namespace PelteMex.Tests.Scripting
{
	/// <summary>
	/// An engine with the built-in functions and the test actions, a debugger that records what
	/// the engine prints, and a macro store scripts can call into.
	/// </summary>
	internal class TestEngine : AseEngine, IAseDebugger, IAseMacroStore
	{
		public readonly List<string> Printed = new List<string>();
		public readonly Dictionary<string, string> Macros = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
		public readonly AseEvaluator Evaluator = new AseEvaluator();

		public TestEngine()
			: base(null)
		{
			MacroStore = this;
			AddBuiltIns();
			FunctionTable.Add(typeof(TestActions), true, null);
			FunctionTable.Add(typeof(TestCounter), true, new AseTypeInfo("Counter"));
			SetDebugger(this);
		}

		/// <summary>
		/// Runs a script to its end in a new context and gives its RETURN value.
		/// </summary>
		public object Run(string script)
		{
			AstScriptBlock block = Evaluator.EvaluateScript(script);
			Assert(block != null, Evaluator.LastError);
			return new AseContext(this).Evaluate(null, block);
		}

		private static void Assert(bool condition, string message)
		{
			if (!condition)
				throw new Xunit.Sdk.XunitException(message);
		}

		public void DebugPrint(string str) { Printed.Add(str); }
		public bool ShouldExecute(AseContext context, AstNode currentNode) { return true; }
		public void NotifyContextChanged(DebuggerContextChangeType notifyType, AseContext context) { }
		public void BreakScriptExecution() { }

		public bool GetMacro(string name, out AstNode execNode, out AseParamInfo[] paramArray)
		{
			execNode = null;
			paramArray = null;
			string script;
			if (!Macros.TryGetValue(name, out script))
				return false;
			string[] lines = script.Split('\n');
			string[] names = lines[0].Split(',');
			paramArray = new AseParamInfo[lines[0].Length == 0 ? 0 : names.Length];
			for (int i = 0; i < paramArray.Length; i++)
				paramArray[i] = new AseParamInfo(typeof(object), null, names[i].Trim());
			execNode = Evaluator.EvaluateScript(string.Join("\n", lines, 1, lines.Length - 1));
			return true;
		}
	}

	[ActionAttr(null, null, null, ActionCategory.System)]
	public static class TestActions
	{
		public static readonly List<string> Said = new List<string>();

		[ActionAttr(null, "Say_DescriptionKey")]
		public static void Say([ActionParam("Say_text_desc")] string text) { Said.Add(text); }

		[ActionAttr(null, "Describe_DescriptionKey")]
		public static string Describe(double number) { return "number " + number; }

		[ActionAttr(null, "Describe_DescriptionKey")]
		public static string Describe(string text) { return "text " + text; }

		[ActionAttr(null, "Join_DescriptionKey")]
		public static string Join(string separator, params string[] parts) { return string.Join(separator, parts); }

		[ActionAttr(null, "Depth_DescriptionKey")]
		public static double Depth(AseContext context) { return context.CallDepth; }

		[ActionAttr(null, "NewCounter_DescriptionKey")]
		public static TestCounter NewCounter() { return new TestCounter(); }

		[ActionAttr(true)]
		public static void Hidden() { }
	}

	[ActionAttr(null, "Counter_DescriptionKey", ActionCategory.Programming)]
	public class TestCounter : AseType
	{
		public double Count
		{
			[ActionAttr(null, "GetCount_DescriptionKey")]
			get;
			[ActionAttr(null, "SetCount_DescriptionKey")]
			set;
		}

		[ActionAttr(ActionFlags.PowerUser, "Bump_DescriptionKey")]
		public void Bump(double by) { Count += by; }
	}
}

namespace PelteMex.Tests.Scripting
{
	using System.Windows.Forms;
	using PelteMex.AppManager;
	using PelteMex.Atom;
	using PelteMex.Core;
	using PelteMex.Interfaces;
	using PelteMex.LWData;
	using PelteMex.AtlasCore.AppManager;
	using ProjectSys;

	/// <summary>
	/// The application's window as the app manager sees it, for scripts run outside the main window:
	/// it answers no to every prompt and hands out no system dialog.
	/// </summary>
	internal class TestAppUI : Form, IAppManagerUI
	{
		private readonly string[] _appStrings = new string[(int)StringResourceId.N_StringResourceIds];

		/// <summary>
		/// The user's template and content folders are both the temporary folder.
		/// </summary>
		public TestAppUI()
		{
			_appStrings[(int)ProjectSys.StringId.PERSONAL_TEMPLATES_PATH] = System.IO.Path.GetTempPath();
			_appStrings[(int)ProjectSys.StringId.PERSONAL_CONTENT_PATH] = System.IO.Path.GetTempPath();
		}

		public string[] AppStrings { get { return _appStrings; } }
		public float DPI { get { return 96; } }
		public AppWindow CurrentWindow { get { return null; } }
		public List<AppWindow> OpenWindows { get { return new List<AppWindow>(); } }
		public QueryResult QuerySavePage(Page page, bool allowCancel) { return QueryResult.No; }
		public QueryResult QueryPageName(Page page, bool saveAs, SavePageData data) { return QueryResult.No; }
		public QueryResult QueryNewPage(NewPageData data, NewPageQueryType type) { return QueryResult.No; }
		public QueryResult QuerySymbol(string symbolText, QuerySymbolData data) { return QueryResult.No; }
		public void PageAdded(Page page, int projectID) { }
		public void PageUpdated(Page page) { }
		public void PageUpdated(int pageId, bool reloadPage) { }
		public void SetStatusText(string statusText, StatusTextType type) { }
		public bool EditActionScript(List<IScriptEventOwner> eventOwnerList, ScriptEvent editEvent, bool isDifScripts) { return false; }
		public SymbolReference EditSymbolImage(SymbolReference symRef, bool saveToProject = false) { return null; }
		public void TryCreateGadget(PelteMex.Atom.Atom atom) { }
		public Control GetWindowsForm() { return this; }
		public bool TryExitRun() { return false; }
		public void ExitApp(bool alwaysExit) { }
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

namespace PelteMex.Tests.Scripting
{
	using System;
	using System.Drawing;
	using System.IO;
	using PelteMex.AppManager;
	using PelteMex.AseAtom;
	using PelteMex.Atom;
	using PelteMex.AtlasCore.AppManager;
	using ProjectSys;

	/// <summary>
	/// A project of three pages (A, B, C) open in a main window, as the program runs one: scripts
	/// run in the project's context, and what the engine prints is kept.
	/// </summary>
	internal class ScriptProject : IDisposable
	{
		public readonly TestEngine Debugger = new TestEngine();
		public readonly AppMngr AppMngr;
		public readonly MpsManager Manager = new MpsManager();
		public readonly MpsContext Context;
		public readonly MainWindow MainWindow;
		private readonly TestAppUI _ui = new TestAppUI();
		private readonly BasicMainWndHost _host = new BasicMainWndHost();
		private readonly string _file = Path.Combine(Path.GetTempPath(), "script-project-" + Guid.NewGuid().ToString("N") + ".bpf");

		public ScriptProject()
		{
			AppMngr = new AppMngr(_ui, PelteMex.Interfaces.ProductType.Atlas);
			string recoveryMsg;
			AppMngr.InitApp(new FakeSplashScreen(), out recoveryMsg, false);
			AppMngr.ScriptEngine.SetDebugger(Debugger);
			Manager.Open(_file);
			Context = new MpsContext(Manager, AppMngr.ScriptEngine, null);
			MainWindow = new MainWindow(AppMngr, Context, _host);
			foreach (string name in new[] { "A", "B", "C" })
				Page.NewPage(MainWindow, new NewPageProps(Manager.RootProject, name, new Size(400, 300)), (string)null).Save();
		}

		public object Run(string script)
		{
			return Context.Evaluate(script, null, null);
		}

		public void Dispose()
		{
			MainWindow.Dispose();
			_host.Dispose();
			_ui.Dispose();
			AppMngr.Shutdown();
			Manager.Close();
			File.Delete(_file);
		}
	}
}
