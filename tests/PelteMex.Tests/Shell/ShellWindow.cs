using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.Core;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Shell
{
	/// <summary>A shell test with a folder of its own for the files it makes, removed after it.</summary>
	public abstract class ShellTest : IDisposable
	{
		protected readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "shell-" + Guid.NewGuid().ToString("N"))).FullName;

		public virtual void Dispose()
		{
			Directory.Delete(_dir, true);
		}
	}

	/// <summary>
	/// The main window as the start opens it behind the licence check, and the few things the
	/// shell tests do to its windows: wait for them, find their parts, click what has no PerformClick.
	/// </summary>
	internal static class ShellWindow
	{
		public static Atlas.Atlas Open()
		{
			return StartedProgram.Atlas;
		}

		/// <summary>Makes a project file with an empty page of each name; "Folder/Page" puts it in that folder.</summary>
		public static void MakeProject(string file, params string[] pages)
		{
			MpsManager project = new MpsManager();
			Assert.True(project.Open(file));
			foreach (string page in pages)
			{
				int slash = page.LastIndexOf('/');
				MpsProject folder = slash < 0 ? project.RootProject : project.RootProject.AddRelativeProject(page.Substring(0, slash));
				folder.Add(new MpsPage(page.Substring(slash + 1)));
			}
			project.Close();
		}

		/// <summary>
		/// Closes the project. The main window takes a project window off its design surface
		/// undisposed (on closing the project, and on saving it under another name); these are let go
		/// here while the app manager still runs, since a window left behind answers later focus
		/// changes and closings of the next test's windows.
		/// </summary>
		public static void Close(Atlas.Atlas atlas)
		{
			Assert.True(atlas.CloseProject());
			foreach (AppManager.AppWindow window in Application.OpenForms.OfType<AppManager.AppWindow>().ToArray())
				window.Dispose();
		}

		/// <summary>Runs the window's messages until the condition holds; fails after 30 seconds.</summary>
		public static void WaitFor(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		public static IEnumerable<T> All<T>(Control root) where T : Control
		{
			foreach (Control child in root.Controls)
			{
				if (child is T)
					yield return (T)child;
				foreach (T inner in All<T>(child))
					yield return inner;
			}
		}

		public static T Named<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true).Single();
		}

		public static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>What a user's click raises, also on controls that are not buttons.</summary>
		public static void Click(Control control)
		{
			Raise(control, "OnClick", EventArgs.Empty);
		}

		/// <summary>Raises one of a control's input events (OnMouseDown, ...), as the form does.</summary>
		public static void Raise(Control control, string handler, EventArgs e)
		{
			typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}
	}
}
