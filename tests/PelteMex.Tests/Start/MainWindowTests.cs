/*
 * Exercises the started program end to end. Each test opens the main window through StartedProgram
 * with a given command line and drives it through its menus, its Dashboard or reflection.
 * WithMainWindow then closes the window in a finally block, so the next test starts with no window
 * open. DialogDriver answers each modal dialog a click raises by its form name and records, in
 * order, the names it saw. Project files get a GUID in their name so runs never share one, and
 * finally blocks delete them. The shared collection keeps these tests from running in parallel
 * with other tests that use the started program.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ControlLibrary.Video;
using Peltemex.Evnelia.Licensing.Dialog;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Tests.Licensing;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Start
{
	/// <summary>
	/// The main window as the start opens it behind the licence check (Program.OpenMainWindow),
	/// and the features reached from it through its menus and the Dashboard.
	/// </summary>
	[Collection("Started program")]
	public class MainWindowTests
	{
		/// <summary>Opens the main window as the start does, with args as the command line, runs test on it and closes it.</summary>
		private static void WithMainWindow(string[] args, Action<Atlas.Atlas> test)
		{
			// Open and Close are paired around the test body, and Close runs even when an
			// assertion throws, so a failed test leaves no main window behind for the next one.
			Atlas.Atlas atlas = StartedProgram.Open(args);
			try
			{
				test(atlas);
			}
			finally
			{
				StartedProgram.Close(atlas);
			}
		}

		/// <summary>A new, empty project file.</summary>
		private static string NewProjectFile()
		{
			// The GUID in N format is 32 hex digits with no dashes, giving a name such as
			// Start3f2a…9c.bpf that no other test or run can collide with in the shared temp
			// folder.
			string file = Path.Combine(Path.GetTempPath(), "Start" + Guid.NewGuid().ToString("N") + ".bpf");
			MpsManager mngr = new MpsManager();
			// Open must succeed on a path that does not exist yet. Closing at once releases the
			// file, so the window can open it itself.
			Assert.True(mngr.Open(file));
			mngr.Close();
			return file;
		}

		private static void ClickMenu(Atlas.Atlas atlas, string menu, string item)
		{
			// Captions carry & mnemonics, so both levels are compared with the ampersands
			// stripped: &File matches File. The first matching item is clicked and the search
			// stops. When nothing matches, an exception is thrown, so a renamed menu fails the
			// test instead of silently doing nothing.
			foreach (ToolStripMenuItem top in atlas.MainMenuStrip.Items)
			{
				if (top.Text.Replace("&", "") != menu)
					continue;
				foreach (ToolStripItem sub in top.DropDownItems)
				{
					if (sub.Text.Replace("&", "") == item)
					{
						sub.PerformClick();
						return;
					}
				}
			}
			throw new ArgumentException(menu + " > " + item + " is not a menu item");
		}

		[Fact]
		public void TheStartOpensTheMainWindowOnTheDashboard()
		{
			WithMainWindow(new string[0], atlas =>
			{
				// With no arguments the start shows the Dashboard rather than the designer, and no
				// project is open.
				Assert.True(atlas.Dashboard.Visible);
				Assert.False(atlas.PageDesigner.Visible);
				Assert.Null(atlas.CurrentProject);
				Assert.Equal("Tobii Peltemex Evnelia Studio", atlas.Text);
			});
		}

		[Fact]
		public void WithNoOnlineUserTheDashboardsLocalTabRedrawsAllActivities()
		{
			// The projects folder is read from the program already started for the collection
			// before this test's own window opens, so two files can be planted in that folder
			// first.
			string projects = StartedProgram.Atlas.AppStrings[(int)AppString.UserProjectsDir];
			string[] made = { Path.Combine(projects, Guid.NewGuid().ToString("N") + ".bpf"), Path.Combine(projects, Guid.NewGuid().ToString("N") + ".bpf") };
			// Empty .bpf files are enough to be counted among the activities on the local tab.
			Array.ForEach(made, f => File.WriteAllText(f, ""));
			try
			{
				WithMainWindow(new string[0], atlas =>
				{
					Control count = atlas.Dashboard.Controls.Find("activitiesLabel", true)[0];
					// The label is filled in after the window shows, so WaitFor polls until the
					// count text appears before the count is compared.
					Services.OnlineProgram.WaitFor(() => count.Text.StartsWith("Activities ("));
					// The expected number is every .bpf in the folder: the two planted here plus
					// any others already there.
					int all = Directory.GetFiles(projects, "*.bpf").Length;

					((IButtonControl)atlas.Dashboard.Controls.Find("allActivitiesButton", true)[0]).PerformClick();
					// the redraw a key in the search box asks for (under Mono the Dashboard's font stops the
					// button's own, which clears the search box first)
					atlas.Dashboard.LoadDisplay(false, false, false, true);

					// The label must then count every local file, e.g. 2 planted plus 3 already
					// present gives "Activities (5)".
					Assert.Equal("Activities (" + all + ")", count.Text);
				});
			}
			finally
			{
				Array.ForEach(made, File.Delete);
				// The static flag is reset to the value a new process starts with, because later
				// windows opened in this same process would read it.
				Atlas.Dashboard.isLocalRecent = true; // as a new process starts
			}
		}

		[Fact]
		public void HelpOpensTheShippedTutorialVideosAndAsksTheLicenceServerForAnUpdate()
		{
			WithMainWindow(new string[0], atlas =>
			{
				// These locals are filled inside the handler while the video dialog is still open,
				// and are asserted only after the driver is disposed.
				int shipped = 0;
				VideoPlayer.State state = VideoPlayer.State.Uninit;
				Dictionary<string, Action<Form>> answers = new Dictionary<string, Action<Form>>();
				answers["EvneliaVideos"] = form =>
				{
					// Only the menu's videos whose files exist on disk are counted, and eleven are
					// expected.
					shipped = EvneliaVideos.videoMenu.VideoMenuItems.Count(i => File.Exists(i.FileLocation));
					state = EvneliaVideos.pvDialog.PlayerState;
					form.Close();
				};
				using (DialogDriver driver = new DialogDriver(answers))
				{
					ClickMenu(atlas, "Help", "Tutorial Videos...");
					// the licence server's stand-in knows no update
					ClickMenu(atlas, "Help", "Check for Updates...");
					// Seen lists the dialogs in the order they were shown: the video dialog from
					// the first click, then a message box from the update check.
					Assert.Equal(new[] { "EvneliaVideos", "MessageBoxForm" }, driver.Seen);
				}
				Assert.Equal(11, shipped);
				Assert.Equal(VideoPlayer.State.Playing, state);
			});
		}

		[Fact]
		public void AProjectOnTheCommandLineOpensInTheDesignerWithItsTree()
		{
			string file = NewProjectFile();
			// With the file path as the only argument, the start opens the project straight in the
			// designer, so no Dashboard is created at all.
			WithMainWindow(new[] { file }, atlas =>
			{
				Assert.Equal(file, atlas.CurrentProject);
				Assert.True(atlas.PageDesigner.Visible);
				Assert.Null(atlas.Dashboard);
				Assert.Equal(ApplicationMode.Design, atlas.CurrentWindow.Mode);
				Assert.NotNull(atlas.ProjectTree);
				// The project just opened goes to the front of the recent list.
				Assert.Equal(file, atlas.RecentProjects[0]);

				// Opening a 400x300 page named Home gives one tab and puts the page's name after a
				// dash at the end of the window title.
				atlas.CurrentWindow.MainWindow.PageNewAndOpen(new NewPageProps(atlas.CurrentWindow.ProjectManager.RootProject, "Home", new Size(400, 300)), null);
				Assert.Equal(1, atlas.PageDesigner.PageTabCtrl.TabPages.Count);
				Assert.EndsWith(" - Home", atlas.Text);
			});
		}

		[Fact]
		public void FileNewProjectMakesAndOpensAProjectBlankOrFromATemplateAndFileNewPageAPageFromIt()
		{
			// a template of one page, saved into the user's templates folder while the window runs
			string file = NewProjectFile(), templates = null;
			WithMainWindow(new[] { file }, atlas =>
			{
				// The templates folder can only be read while a window runs, so it is captured
				// into the outer variable for the steps that follow after this window closes.
				templates = atlas.AppStrings[(int)PelteMex.AppManager.AppString.UserTemplatesDir];
				atlas.CurrentWindow.MainWindow.PageNewAndOpen(new NewPageProps(atlas.CurrentWindow.ProjectManager.RootProject, "Home", new Size(400, 300)), null);
				// The page must be written into the file before the window closes, so that the
				// file moved later holds a project with one page.
				Assert.True(atlas.CurrentWindow.MainWindow.PageSaveAll(false, false));
			});
			string templateName = "Lesson" + Guid.NewGuid().ToString("N");
			// The .bpf is moved into the templates folder under a .bptf name, and that move is
			// what makes it a template. The unique name lets the dialog's list be searched for
			// exactly this one.
			string template = Path.Combine(templates, templateName + ".bptf");
			List<string> made = new List<string>(), listed = new List<string>();
			try
			{
				WithMainWindow(new string[0], atlas =>
				{
					string projects = atlas.AppStrings[(int)PelteMex.AppManager.AppString.UserProjectsDir];
					// An empty pick keeps the dialog's defaults: a blank project in the user's
					// projects folder, with no pages.
					NewProject(atlas, form => { });
					// Every project created is recorded, so finally can delete it even if a later
					// assertion fails.
					made.Add(atlas.CurrentProject);
					Assert.Equal(projects, Path.GetDirectoryName(atlas.CurrentProject));
					Assert.Null(atlas.CurrentWindow.ProjectManager.FindFirstPage(true));

					// at its next opening the dialog lists the template, and one Blank
					File.Move(file, template);
					NewProject(atlas, form =>
					{
						ListView kinds = (ListView)form.Controls.Find("_viewList", true)[0];
						foreach (ListViewItem kind in kinds.Items)
							kind.Selected = kind.Text == "All Templates";
						foreach (PelteMex.WinControls.DvListViewItem item in Shell.ShellWindow.All<PelteMex.CoreDialogs.WinSearchResultList>(form).Single(l => l.Visible).ListView.Items)
						{
							listed.Add(item.Text);
							item.Selected = item.Text == templateName;
						}
					});
					// Assert.Single with a value checks that Blank occurs exactly once among the
					// listed names.
					Assert.Single(listed, "Blank");
					made.Add(atlas.CurrentProject);
					Assert.Equal(projects, Path.GetDirectoryName(atlas.CurrentProject));
					// The project made from the template starts with the template's Home page.
					Assert.Equal("Home", atlas.CurrentWindow.ProjectManager.FindFirstPage(true).Name);

					// File > New Page takes the one-page template too
					using (new DialogDriver(new Dictionary<string, Action<Form>> { ["NewPage"] = form =>
						{
							foreach (ListViewItem kind in ((ListView)form.Controls.Find("_viewList", true)[0]).Items)
								kind.Selected = kind.Text == "All Templates";
							foreach (PelteMex.WinControls.DvListViewItem item in Shell.ShellWindow.All<PelteMex.CoreDialogs.WinSearchResultList>(form).Single(l => l.Visible).ListView.Items)
								item.Selected = item.Text == templateName;
							form.Controls.Find("_pageName", true)[0].Text = "Lesson Two";
							DialogDriver.Click(form, "createButton");
						} }))
						ClickMenu(atlas, "File", "New Page...");
					// The new page is created from the template under the typed name and becomes
					// the current page.
					Assert.Equal("Lesson Two", atlas.CurrentWindow.MainWindow.CurrentPage.Name);
				});
			}
			finally
			{
				// Both the template and the made projects are removed whether the test passed or
				// not. The first project file was moved, so it is deleted as the template.
				File.Delete(template);
				made.ForEach(File.Delete);
			}
		}

		/// <summary>File > New Project, its dialog answered by pick, then Create.</summary>
		private static void NewProject(Atlas.Atlas atlas, Action<Form> pick)
		{
			// The handler applies pick, presses Create and then closes the form itself, so the
			// modal dialog always ends and the menu click returns.
			using (DialogDriver driver = new DialogDriver(new Dictionary<string, Action<Form>> { ["NewProject"] = form =>
				{
					pick(form);
					DialogDriver.Click(form, "createButton");
					form.Close();
				} }))
			{
				ClickMenu(atlas, "File", "New Project...");
			}
		}

		[Fact]
		public void TheDashboardPlaysAProjectAndTheDesignerCanShowItAgain()
		{
			string file = NewProjectFile();
			WithMainWindow(new string[0], atlas =>
			{
				// The Dashboard's play event is a private field, so it is read by reflection and
				// invoked with the file and "Start", as the Dashboard would. The project opens in
				// Use mode rather than Design.
				Delegate play = (Delegate)typeof(Atlas.Dashboard).GetField("OnProjectPlay", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(atlas.Dashboard);
				play.DynamicInvoke(file, "Start");
				Assert.Equal(file, atlas.CurrentProject);
				Assert.Equal(ApplicationMode.Use, atlas.CurrentWindow.Mode);

				// Toggling twice goes to the Dashboard and back to the designer, with the same
				// project still open.
				atlas.ToggleDashboard();
				Assert.True(atlas.Dashboard.Visible);
				atlas.ToggleDashboard();
				Assert.True(atlas.PageDesigner.Visible);
			});
		}

		[Fact]
		public void PublishingStampsTheProjectAndGoesOnWithItAsAStoreActivity()
		{
			string file = NewProjectFile();
			Guid sku = Guid.NewGuid();
			WithMainWindow(new[] { file }, atlas =>
			{
				Dictionary<string, Action<Form>> answers = new Dictionary<string, Action<Form>>();
				// The publish dialog is filled as a user would fill it: product id 42, a store
				// address and the new SKU, then OK.
				answers["PublishStandalone"] = form =>
				{
					DialogDriver.Type(form, "ProductId_TextBox", "42");
					DialogDriver.Type(form, "ProductUrl_TextBox", "http://localhost/store/42");
					DialogDriver.Type(form, "SKU_textBox", sku.ToString());
					DialogDriver.Click(form, "_okBtn");
				};
				using (DialogDriver driver = new DialogDriver(answers))
				{
					ClickMenu(atlas, "Project", "Publish Standalone...");
					Assert.Equal(new[] { "PublishStandalone" }, driver.Seen);
				}
				// Publishing leaves the window on a copy with the .bpm extension, e.g.
				// Start<guid>.bpf becomes Start<guid>.bpm. The copy carries the product id 42 and
				// the SKU typed in.
				Assert.Equal(Path.ChangeExtension(file, ".bpm"), atlas.CurrentProject);
				Assert.Equal(42, atlas.CurrentWindow.ProjectManager.ProductId);
				Assert.Equal(sku.ToString(), atlas.CurrentWindow.ProjectManager.ProjectSku);
			});
		}

		[Fact]
		public void TheProjectRecordsOpenFromTheProjectMenu()
		{
			string file = NewProjectFile();
			WithMainWindow(new[] { file }, atlas =>
			{
				// A driver with no answers still records the dialogs it sees, and the records
				// viewer must be the only one.
				using (DialogDriver driver = new DialogDriver())
				{
					ClickMenu(atlas, "Project", "Records...");
					Assert.Equal(new[] { "DataRecordViewer" }, driver.Seen);
				}
			});
		}
	}
}
