using System;
using System.IO;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AtlasCore.AppManager;
using PelteMex.Atom;
using PelteMex.Interfaces;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// The started program's main window, with a new project of its own for each test, made and
	/// opened through the main window.
	/// </summary>
	public sealed class AtomApp : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "atom-" + Guid.NewGuid().ToString("N"));
		public readonly AppWindow Window;

		public AtomApp()
		{
			Directory.CreateDirectory(Dir);
			Assert.True(Atlas.CreateProject(Path.Combine(Dir, "Story.bpf")));
			Window = Atlas.CurrentWindow;
			Window.Size = new System.Drawing.Size(800, 600);
		}

		public PelteMex.Atlas.Atlas Atlas { get { return StartedProgram.Atlas; } }
		public AppMngr AppMngr { get { return Atlas.AppMngr; } }
		public MainWindow Main { get { return Window.MainWindow; } }
		public MpsContext Context { get { return Main.ProjectContext; } }

		/// <summary>Waits on the program's own messages, whose loop runs the queued scripts, until none runs (two seconds at most).</summary>
		public void RunScripts()
		{
			RunScripts(Context);
		}

		public static void RunScripts(MpsContext context)
		{
			int start = Environment.TickCount;
			do
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(1);
			}
			while (context.IsRunning && Environment.TickCount - start < 2000);
		}

		/// <summary>The value of a script variable, null when it isn't set.</summary>
		public object Var(string name)
		{
			PelteMex.AseCore.Ast.AseVarRef v = Context.GetVariable(name);
			return (v == null || v.Var == null) ? null : v.Var.Value;
		}

		/// <summary>Clicks the middle of an atom with the left button, as the window passes it on, and waits for its scripts.</summary>
		public void Click(PelteMex.Atom.Atom atom)
		{
			Click(Middle(atom));
		}

		public void Click(System.Drawing.Point p)
		{
			Press(Window, p);
			RunScripts();
		}

		public static System.Drawing.Point Middle(PelteMex.Atom.Atom atom)
		{
			System.Drawing.Rectangle r = atom.ScreenRect;
			return new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>A left click at p, as the window passes it on, without waiting.</summary>
		public static void Press(AppWindow window, System.Drawing.Point p)
		{
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
			Raise(window, "OnMouseMove", e);
			Raise(window, "OnMouseDown", e);
			Raise(window, "OnMouseUp", e);
		}

		/// <summary>Raises one of the window's input events, as the form does.</summary>
		public void Raise(string handler, EventArgs e)
		{
			Raise(Window, handler, e);
		}

		public static void Raise(AppWindow window, string handler, EventArgs e)
		{
			typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
				.Invoke(window, new object[] { e });
		}

		/// <summary>A button whose Selected script is the given one.</summary>
		public PelteMex.Atom.Button Scripted(int x, int y, string text, string script)
		{
			PelteMex.Atom.Button button = new PelteMex.Atom.Button(Main, new System.Drawing.Rectangle(x, y, 100, 60), (System.Drawing.Bitmap)null, text, SmartSymLayout.LabelOnlyCenter, null);
			button.Events.Add(new ScriptEvent(ScriptEventType.Selected, script));
			return button;
		}

		/// <summary>
		/// Answers, as a user does, once the program shows a popup of type T over the page: the window
		/// tells of the popup, and the answer comes as a message that the popup's own wait dispatches.
		/// </summary>
		public void WhenShown<T>(Action<T> answer) where T : class
		{
			MainWindow.PopupChangeEvent shown = null;
			shown = (popup, opened) =>
			{
				T dialog = popup as T;
				if (!opened || dialog == null)
					return;
				Main.PopupChanged -= shown;
				Window.BeginInvoke((Action)(() => answer(dialog)));
			};
			Main.PopupChanged += shown;
		}

		/// <summary>A new page Home of the project with the given atoms, opened again in Use mode.</summary>
		public Page PlayHome(params PelteMex.Atom.Atom[] children)
		{
			NewPage(Window.ProjectManager.RootProject, "Home", children);
			Main.PageCloseAll(false, false);
			Window.Mode = ApplicationMode.Use;
			return Main.PageOpen("Home");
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
			Main.PageCloseAll(false, false);
			Atlas.CloseProject();
			Window.Dispose();
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
