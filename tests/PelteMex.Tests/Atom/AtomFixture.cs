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
			Main.PageCloseAll(false, false);
			Atlas.CloseProject();
			Window.Dispose();
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
