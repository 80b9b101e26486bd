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
	using System;
	using System.Drawing;
	using System.IO;
	using PelteMex.AppManager;
	using PelteMex.AseAtom;
	using PelteMex.Atom;
	using PelteMex.AseCore.Engine;
	using ProjectSys;

	/// <summary>
	/// A project of three pages (A, B, C) made and opened in the started main window and played
	/// there (Use mode): scripts run in the project's context, and what the engine prints is kept.
	/// </summary>
	internal class ScriptProject : IDisposable
	{
		public readonly TestEngine Debugger = new TestEngine();
		public readonly PelteMex.Atlas.Atlas Atlas = StartedProgram.Atlas;
		public readonly MainWindow MainWindow;
		private readonly string _file = Path.Combine(Path.GetTempPath(), "script-project-" + Guid.NewGuid().ToString("N") + ".bpf");

		public ScriptProject()
		{
			Atlas.AppMngr.SetDebugger(Debugger);
			Xunit.Assert.True(Atlas.CreateProject(_file));
			MainWindow = Atlas.CurrentWindow.MainWindow;
			foreach (string name in new[] { "A", "B", "C" })
				Page.NewPage(MainWindow, new NewPageProps(Manager.RootProject, name, new Size(400, 300)), (string)null).Save();
			Atlas.SetMode(ApplicationMode.Use);
		}

		public MpsManager Manager { get { return Atlas.CurrentWindow.ProjectManager; } }
		public MpsContext Context { get { return MainWindow.ProjectContext; } }

		public object Run(string script)
		{
			return Context.Evaluate(script, null, null);
		}

		/// <summary>Lets the program's own loop run the scripts that events started.</summary>
		public void RunEvents()
		{
			PelteMex.Tests.Atom.AtomApp.RunScripts(Context);
		}

		/// <summary>The value of a script variable, null when it isn't set.</summary>
		public object Var(string name)
		{
			PelteMex.AseCore.Ast.AseVarRef v = Context.GetVariable(name);
			return (v == null || v.Var == null) ? null : v.Var.Value;
		}

		/// <summary>A button on the open page whose Selected script is the given one.</summary>
		public Button AddButton(int x, string script)
		{
			Button button = new Button(MainWindow, new Rectangle(x, 120, 80, 40));
			button.Events.Add(new ScriptEvent(ScriptEventType.Selected, script));
			MainWindow.CurrentPage.AddChild(button);
			return button;
		}

		/// <summary>Clicks the middle of an atom, as the window passes the click on, and lets the loop run its scripts.</summary>
		public void Click(PelteMex.Atom.Atom atom)
		{
			PelteMex.Tests.Atom.AtomApp.Press(Atlas.CurrentWindow, PelteMex.Tests.Atom.AtomApp.Middle(atom));
			RunEvents();
		}

		public void Dispose()
		{
			Atlas.CloseProject();
			File.Delete(_file);
		}
	}
}
