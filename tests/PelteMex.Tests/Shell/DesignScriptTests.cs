using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Build.Framework;
using PelteMex.Atom;
using PelteMex.DesignerCore.LCL;
using PelteMex.LWData;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Shell
{
	[Collection("Started program")]
	public class DesignScriptTests : ShellTest
	{
		private class BuildLog : IBuildEngine
		{
			public readonly List<string> Errors = new List<string>();
			public bool ContinueOnError { get { return false; } }
			public int LineNumberOfTaskNode { get { return 0; } }
			public int ColumnNumberOfTaskNode { get { return 0; } }
			public string ProjectFileOfTaskNode { get { return "Design.proj"; } }
			public void LogErrorEvent(BuildErrorEventArgs e) { Errors.Add(e.Message); }
			public void LogWarningEvent(BuildWarningEventArgs e) { }
			public void LogMessageEvent(BuildMessageEventArgs e) { }
			public void LogCustomEvent(CustomBuildEventArgs e) { }
			public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) { return false; }
		}

		private static Page NewPage(PelteMex.AppManager.AppWindow window, MpsProject folder, string name, string designScript)
		{
			Page page = window.MainWindow.PageNewAndOpen(new NewPageProps(folder, name, new Size(400, 300)), null);
			page.Events.Add(new ScriptEvent(ScriptEventType.OnPageGenerated, designScript));
			page.IsDirty = true;
			Assert.True(window.MainWindow.PageSave());
			return page;
		}

		/// <summary>
		/// A project of a page whose design script adds a label, a design-only page and a folder of
		/// design templates, run as LCL_DesignScript (or with deleteOnly, LCL_DeleteDesignScript) runs
		/// it, but on the program's app core: its own host window can't be made under Mono (shell32).
		/// Gives the main window with the project opened again.
		/// </summary>
		private Atlas.Atlas MakeAndRun(bool deleteOnly)
		{
			string file = Path.Combine(_dir, "Design.bpf");
			Atlas.Atlas atlas = ShellWindow.Open();
			Assert.True(atlas.CreateProject(file));
			PelteMex.AppManager.AppWindow window = atlas.CurrentWindow;
			MpsProject root = window.ProjectManager.RootProject;
			NewPage(window, root, "Home", "NewLabel(\"title\", \"Made at build\", NewRectangle(10, 10, 100, 25))");
			NewPage(window, root, "DesignModePage", "made = 1");
			NewPage(window, root.AddRelativeProject("DesignModeTemplates"), "Card", "NewLabel(\"never\", \"run\")");
			window.MainWindow.PageCloseAll(false, false);
			ShellWindow.Close(atlas);

			// Pages run design scripts for a power user only, whom the program knows by a file on drive C:
			// that can't be made here; this process counts as one from now on, as it would with the file.
			typeof(LWDataManager).GetField("_privilegeLevel", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 1);
			MpsManager project = new MpsManager();
			Assert.True(project.Open(file, FileAccess.ReadWrite, true));
			PageGenerator generator = new PageGenerator();
			generator.RunEventsLCL(atlas.AppMngr, project, null, deleteOnly);
			generator.WaitForLclScriptCompletion();
			project.Close();

			Assert.True(atlas.OpenProject(file));
			Assert.Null(atlas.CurrentWindow.ProjectManager.RootProject.GetProjectRelative("DesignModeTemplates"));
			return atlas;
		}

		[Fact]
		public void DesignScriptsRunOnceOnEachPageAndTheDesignOnlyPagesGo()
		{
			Atlas.Atlas atlas = MakeAndRun(false);
			MainWindow main = atlas.CurrentWindow.MainWindow;
			Assert.Null(atlas.CurrentWindow.ProjectManager.RootProject.GetPage("DesignModePage"));
			Page home = main.PageOpen("Home");
			Label title = Assert.IsType<Label>(home.Children.Single(c => c.Name == "title"));
			Assert.Equal("Made at build", title.Text);
			Assert.True(string.IsNullOrEmpty(home.Events[ScriptEventType.OnPageGenerated]));
			main.PageCloseAll(false, false);
			ShellWindow.Close(atlas);

			// A build step for a missing project fails with an error of its own.
			BuildLog log = new BuildLog();
			Assert.False(new RunDesignScripts { BpfFileFullPath = Path.Combine(_dir, "None.bpf"), BuildEngine = log }.Execute());
			Assert.Contains(log.Errors, e => e.Contains("does not exist"));
		}

		[Fact]
		public void DeletingDesignScriptsLeavesThePagesAsTheyWere()
		{
			Atlas.Atlas atlas = MakeAndRun(true);
			MainWindow main = atlas.CurrentWindow.MainWindow;
			Assert.NotNull(atlas.CurrentWindow.ProjectManager.RootProject.GetPage("DesignModePage"));
			Page home = main.PageOpen("Home");
			Assert.Empty(home.Children);
			Assert.True(string.IsNullOrEmpty(home.Events[ScriptEventType.OnPageGenerated]));
			main.PageCloseAll(false, false);
			ShellWindow.Close(atlas);
		}
	}
}
