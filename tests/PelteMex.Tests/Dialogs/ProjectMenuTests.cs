/*
 * Drives the main window's menus on a real project. ClickOnProject creates a project file in a
 * per-test temp folder and adds and saves the named pages. It then clicks a menu item while a
 * DialogDriver answers each dialog by form type name, runs an optional check, and returns the
 * dialogs seen, in order. Its finally block closes all pages and the window even when an assertion
 * fails, so the next test in the shared collection starts with no project open. The cleaner test
 * builds its projects with MpsManager and opens its progress dialog directly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MainWindow = PelteMex.Atom.MainWindow;
using NewPageProps = PelteMex.Atom.NewPageProps;
using PelteMex.Dialogs;
using PelteMex.Tests.Licensing;
using PelteMex.Tests.Shell;
using PelteMex.WinControls;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Dialogs
{
	/// <summary>The dialogs that the main window's File and Project menus open on the open project.</summary>
	[Collection("Started program")]
	public class ProjectMenuTests : IDisposable
	{
		/// <summary>
		/// A new folder per test instance, because xUnit creates an instance for each test. Dispose
		/// deletes the folder with everything the test wrote.
		/// </summary>
		private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dialogs-menu-" + Guid.NewGuid().ToString("N"))).FullName;

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		/// <summary>Makes a project of the named pages, clicks menu > item, lets actions answer the dialogs, and checks the project.</summary>
		private List<string> ClickOnProject(string[] pages, string menu, string item, Dictionary<string, Action<Form>> actions, Action<Atlas.Atlas> check = null)
		{
			// The check runs inside the driver's using block, while the project is still open,
			// because the finally block closes it afterwards.
			Atlas.Atlas atlas = StartedProgram.Atlas;
			Assert.True(atlas.CreateProject(Path.Combine(_dir, "Board.bpf")));
			MainWindow main = atlas.CurrentWindow.MainWindow;
			try
			{
				foreach (string page in pages)
				{
					// Each page is created in the root project at 400 by 300 and saved before the
					// menu is used; PageSave returning false fails the test.
					main.PageNewAndOpen(new NewPageProps(atlas.CurrentWindow.ProjectManager.RootProject, page, new Size(400, 300)), null);
					Assert.True(main.PageSave());
				}
				using (DialogDriver driver = new DialogDriver(actions))
				{
					ToolStripMenuItem top = atlas.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == menu);
					// Single fails if the menu text, ampersands included, matches no item or more
					// than one.
					top.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
					if (check != null)
						check(atlas);
					return driver.Seen;
				}
			}
			finally
			{
				main.PageCloseAll(false, false);
				ShellWindow.Close(atlas);
			}
		}

		private static string Text(Form form, string name)
		{
			return ShellWindow.Named<Control>(form, name).Text;
		}

		[Fact]
		public void NewPageAsksAgainForABlankNameAndAddsThePageNamed()
		{
			bool keptOpen = false;
			var actions = new Dictionary<string, Action<Form>>
			{
				["NewPage"] = form =>
				{
					// The user picks the first page size of the blank pane.
					ListView sizes = ShellWindow.All<ListView>(form).Single(l => l.Visible && l.Name != "_viewList");
					// Deselecting first makes setting Selected a real change, so the selection
					// event fires even if the item was already selected.
					sizes.Items[0].Selected = false;
					sizes.Items[0].Selected = true;
					DialogDriver.Type(form, "_pageName", "");
					DialogDriver.Click(form, "createButton");   // an error, and the dialog stays
					keptOpen = form.Visible;
					DialogDriver.Type(form, "_pageName", "Farm");
					DialogDriver.Click(form, "createButton");
				}
			};
			List<string> seen = ClickOnProject(new[] { "Home" }, "&File", "New &Page...", actions, atlas =>
				Assert.NotNull(atlas.CurrentWindow.ProjectManager.RootProject.GetPage("Farm")));
			// The empty name brings exactly one MessageBoxForm, after NewPage opened.
			Assert.Equal(new[] { "NewPage", "MessageBoxForm" }, seen);
			Assert.True(keptOpen);
		}

		[Fact]
		public void PrintPreviewsEachPageAndSplitsOddAndEvenPages()
		{
			List<string> pagesShown = new List<string>();
			var actions = new Dictionary<string, Action<Form>>
			{
				["PrintSetup"] = form =>
				{
					// The page label is read under the all, odd and even choices. With three pages
					// that gives totals of 3, 2 (pages 1 and 3) and 1 (page 2).
					pagesShown.Add(Text(form, "_pageNumLbl"));
					ShellWindow.Named<RadioButton>(form, "_radioOddPages").Checked = true;
					pagesShown.Add(Text(form, "_pageNumLbl"));
					ShellWindow.Named<RadioButton>(form, "_radioEvenPages").Checked = true;
					pagesShown.Add(Text(form, "_pageNumLbl"));
					ShellWindow.Named<RadioButton>(form, "_allRadio").Checked = true;
					// Two Next clicks from page 1 reach page 3 of 3, where Next is disabled; that
					// state is recorded as "last".
					ShellWindow.Named<Button>(form, "_nextBtn").PerformClick();
					ShellWindow.Named<Button>(form, "_nextBtn").PerformClick();
					pagesShown.Add(Text(form, "_pageNumLbl") + (ShellWindow.Named<Button>(form, "_nextBtn").Enabled ? " next" : " last"));
					form.Close();
				}
			};
			Assert.Contains("PrintSetup", ClickOnProject(new[] { "One", "Two", "Three" }, "&File", "&Print...", actions));
			Assert.Equal(new[] { "Page 1 of 3", "Page 1 of 2", "Page 1 of 1", "Page 3 of 3 last" }, pagesShown);
		}

		[Fact]
		public void RecordViewerShowsEachRecordWithItsDataAndItsStreamsAsHex()
		{
			List<string> shown = new List<string>();
			var actions = new Dictionary<string, Action<Form>>
			{
				["DataRecordViewer"] = form =>
				{
					DvTreeView tree = ShellWindow.All<WinDvTreeView>(form).Single().Tree;
					// Nodes are found by text prefix: the Home page record, then its first stream.
					// Each adds the two text boxes' contents, so shown holds the record at 0 and
					// 1, the stream at 2 and 3, and then the project file.
					foreach (string node in new[] { "Home (R", "Stream : 0" })
					{
						tree.Selected = tree.AllNodes(false).First(n => n.Text.StartsWith(node));
						shown.Add(Text(form, "_properyText"));
						shown.Add(Text(form, "_propertyContents"));
					}
					// the stream, saved to a file from its menu, is its bytes alone
					ContextMenuStrip menu = new ContextMenuStrip();
					// The selected stream node's non-public BuildContextMenu fills a new menu
					// through reflection. Its first item saves the stream, and the DialogForm
					// entry answers the save dialog.
					tree.Selected.GetType().GetMethod("BuildContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree.Selected, new object[] { menu });
					menu.Items[0].PerformClick();
					tree.Selected = tree.Children[0];   // the project file
					shown.Add(Text(form, "_propertyContents"));
					form.Close();
				},
				["DialogForm"] = form =>
				{
					// The path goes into the save dialog's visible, editable name box, and Save
					// writes the stream to that file.
					ShellWindow.All<ComboBox>(form).First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(_dir, "stream");
					ShellWindow.All<Button>(form).Single(b => b.Text == "Save").PerformClick();
				}
			};
			Assert.Contains("DataRecordViewer", ClickOnProject(new[] { "Home" }, "&Project", "&Records...", actions));
			Assert.Contains("Name: \"Home\"", shown[0]);
			Assert.Contains("Streams: 2", shown[0]);
			Assert.StartsWith("Stream: ", shown[2]);
			Assert.StartsWith("00000000   ", shown[3]);   // the stream's bytes, address first
			Assert.Equal('>', (char)File.ReadAllBytes(Path.Combine(_dir, "stream")).Last());   // the page's XML to its end, nothing after it
			// The last entry is the project file's contents, holding the one page.
			Assert.Contains("NumPages: 1", shown[4]);
		}

		[Fact]
		public void CleanerCleansEachProjectInTheFolderAndLogsIt()
		{
			string folder = Directory.CreateDirectory(Path.Combine(_dir, "Projects")).FullName;
			foreach (string name in new[] { "One.bpf", "Two.bpf" })
			{
				MpsManager project = new MpsManager();
				// Opening each missing path and closing it leaves a project file in the folder for
				// the cleaner.
				Assert.True(project.Open(Path.Combine(folder, name)));
				project.Close();
			}
			// A file that is not a project sits in the same folder and must not appear in the log.
			File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a project");

			// Tools > Clean Projects opens this on the folder the user picks.
			using (Cleaner_Progress cleaner = new Cleaner_Progress(StartedProgram.AppMngr, folder))
				cleaner.ShowDialog();   // it closes itself when the cleaning is done

			string[] log = File.ReadAllLines(Path.Combine(folder, "cleaner.log"));
			// Exactly two lines, one per .bpf file, so notes.txt got no entry.
			Assert.Equal(2, log.Length);
			Assert.Contains(log, l => l.EndsWith("One.bpf"));
			Assert.Contains(log, l => l.EndsWith("Two.bpf"));
		}
	}
}
