using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Build.Framework;
using PelteMex.AtlasCore.AppManager;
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
		/// A project of a page whose design script labels it with the activity data's word, a design-only
		/// page and a folder of design templates, through the build's tasks as MSBuild runs them: the
		/// word stuffed in (StuffXmlActivityData), then the design scripts run (RunDesignScripts) or,
		/// with deleteOnly, deleted (DeleteDesignScripts). The tasks make their own headless app core,
		/// so the program is closed meanwhile. Gives the main window with the project opened again.
		/// </summary>
		private Atlas.Atlas MakeAndRun(bool deleteOnly)
		{
			string file = Path.Combine(_dir, "Design.bpf");
			Atlas.Atlas atlas = ShellWindow.Open();
			Assert.True(atlas.CreateProject(file));
			PelteMex.AppManager.AppWindow window = atlas.CurrentWindow;
			MpsProject root = window.ProjectManager.RootProject;
			NewPage(window, root, "Home", "NewLabel(\"title\", XmlGetValue(lclData, \"Word/@Text\"), NewRectangle(10, 10, 100, 25))");
			NewPage(window, root, "DesignModePage", "made = 1");
			NewPage(window, root.AddRelativeProject("DesignModeTemplates"), "Card", "NewLabel(\"never\", \"run\")");
			window.MainWindow.PageCloseAll(false, false);
			ShellWindow.Close(atlas);
			StartedProgram.Shutdown();

			// Pages run design scripts for a power user only, whom the program knows by a file on drive C:
			// that can't be made here; this process counts as one from now on, as it would with the file.
			typeof(LWDataManager).GetField("_privilegeLevel", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 1);
			string data = Path.Combine(_dir, "Words.xml");
			File.WriteAllText(data, "<Activity><Word Text=\"Made at build\" /></Activity>");
			// MSBuild runs a task in its project's folder, where the headless app core makes its shared folder.
			string folder = Environment.CurrentDirectory;
			Environment.CurrentDirectory = _dir;
			BuildLog log = new BuildLog();
			try
			{
				Assert.True(new StuffXmlActivityData { BpfFileFullPath = file, XmlDataFileFullPath = data, BuildEngine = log }.Execute());
				Assert.True(deleteOnly ? new DeleteDesignScripts { BpfFileFullPath = file, BuildEngine = log }.Execute()
					: new RunDesignScripts { BpfFileFullPath = file, BuildEngine = log }.Execute());
			}
			finally
			{
				Environment.CurrentDirectory = folder;
			}
			Assert.Empty(log.Errors);

			atlas = ShellWindow.Open();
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
