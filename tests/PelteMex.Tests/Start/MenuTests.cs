/*
 * Drives the designer's features in the already started main window the way a user would. A test
 * opens a project in its own temp folder, clicks a menu item by caption, and answers the modal
 * dialogs through DialogDriver handlers keyed by form name. It then checks the project, the tree,
 * the tabs or the settings. All tests share the one Atlas from StartedProgram, so Dispose closes
 * the project and disposes every AppWindow still open. The settings tests restore what they
 * changed and dispose the settings panels they kept. Controls are found by name through Named or
 * by type through Shell.ShellWindow.All, and a few internals are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AseCore.Engine;
using PelteMex.CoreDialogs;
using PelteMex.Atlas;
using MainWindow = PelteMex.Atom.MainWindow;
using NewPageProps = PelteMex.Atom.NewPageProps;
using PelteMex.Dialogs;
using PelteMex.Tests.Licensing;
using PelteMex.WinControls;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.Start
{
	/// <summary>
	/// The designer's features as a user reaches them in the started main window: its menus and its
	/// side panels, each dialog answered as a user would.
	/// </summary>
	[Collection("Started program")]
	public class MenuTests : IDisposable
	{
		/// <summary>
		/// Every test in the collection uses the same Atlas instance; nothing in this class creates
		/// or closes the main window itself.
		/// </summary>
		private readonly Atlas.Atlas _atlas = StartedProgram.Atlas;
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder, e.g.
		/// start-menu-&lt;guid&gt; in the temp folder.
		/// </summary>
		private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "start-menu-" + Guid.NewGuid().ToString("N"))).FullName;

		public void Dispose()
		{
			// Closing the project must succeed, or the next test would start on this test's
			// project.
			Assert.True(_atlas.CloseProject());
			// ToArray takes a snapshot first, because disposing a form removes it from
			// Application.OpenForms while the loop is still walking it.
			foreach (AppWindow window in Application.OpenForms.OfType<AppWindow>().ToArray())
				window.Dispose();
		}

		/// <summary>Opens a new project.</summary>
		private void OpenProject()
		{
			// The project is always Menus.bpf in this test's folder, and the rename test reopens
			// it by that path.
			Assert.True(_atlas.CreateProject(Path.Combine(_dir, "Menus.bpf")));
		}

		/// <summary>Clicks a menu item with the dialogs it opens answered by answers; returns the dialogs seen.</summary>
		private List<string> Click(string menu, string item, Dictionary<string, Action<Form>> answers = null)
		{
			// Single makes a missing or duplicated caption fail at once. Ampersands are stripped
			// so mnemonics do not affect the match.
			ToolStripMenuItem top = _atlas.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == menu);
			using (DialogDriver driver = new DialogDriver(answers))
			{
				// The driver lives only for this click, so Seen holds just the dialogs this item
				// opened, in the order they were shown.
				top.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text.Replace("&", "") == item).PerformClick();
				return driver.Seen;
			}
		}

		/// <summary>
		/// The user picks "Blank" and its first size in the new page dialog (Mono raises no
		/// selection event for the items the dialog selects before it is shown).
		/// </summary>
		private static void PickFirst(Form form)
		{
			ListView kinds = Named<ListView>(form, "_viewList");
			// Clearing and then setting the selection makes a real change, so the dialog receives
			// the event that selecting an already selected item would not raise.
			kinds.Items[0].Selected = false;
			kinds.Items[0].Selected = true;
			// The size list is whichever ListView in the content panel is visible once the kind is
			// picked. Its first entry is taken the same way.
			ListView blanks = Named<Panel>(form, "contentPanel").Controls.OfType<ListView>().Single(l => l.Visible);
			blanks.Items[0].Selected = false;
			blanks.Items[0].Selected = true;
		}

		private static T Named<T>(Control root, string name) where T : Control
		{
			// Exactly one control of that name must exist anywhere below root, and the cast throws
			// if it has another type.
			return (T)root.Controls.Find(name, true).Single();
		}

		[Fact]
		public void ANewPageNamedInTheNewPageDialogOpensInATab()
		{
			OpenProject();
			Click("File", "New Page...", new Dictionary<string, Action<Form>>
			{
				["NewPage"] = form =>
				{
					PickFirst(form);
					DialogDriver.Type(form, "_pageName", "Animals");
					DialogDriver.Click(form, "createButton");
				}
			});
			Assert.Equal("Animals", _atlas.CurrentWindow.MainWindow.CurrentPage.Name);
			// The new page's tab is the first tab and carries the page's name.
			Assert.Equal("Animals", _atlas.PageDesigner.PageTabCtrl.TabPages[0].Text);
			// The tree must hold a node for the new page's record.
			Assert.NotNull(_atlas.ProjectTree.FindPageNode(_atlas.CurrentWindow.MainWindow.CurrentPage.PageRecord.RecordID));
		}

		[Fact]
		public void ANewPageOfACustomSizeTakesTheSizeSetInPageSetup()
		{
			OpenProject();
			System.Drawing.Size custom = System.Drawing.Size.Empty;
			Click("File", "New Page...", new Dictionary<string, Action<Form>>
			{
				["NewPage"] = form =>
				{
					PickFirst(form);
					ListView blanks = Named<Panel>(form, "contentPanel").Controls.OfType<ListView>().Single(l => l.Visible);
					blanks.Items[0].Selected = false;
					// The last size entry is taken as Custom. Choosing it makes the dialog open
					// page setup, which is answered below.
					blanks.Items[blanks.Items.Count - 1].Selected = true;   // "Custom"
					DialogDriver.Type(form, "_pageName", "Wide");
					DialogDriver.Click(form, "createButton");
				},
				["PageSetupDlg"] = form =>
				{
					NumericUpDown width = Named<NumericUpDown>(form, "_widthSpin"), height = Named<NumericUpDown>(form, "_heightSpin");
					// Width becomes the larger side plus one and height the smaller, so the page
					// is always strictly wider than tall. For example, values 300 and 400 give
					// width 401 and height 300.
					decimal longer = Math.Max(width.Value, height.Value) + 1, shorter = Math.Min(width.Value, height.Value);
					width.Value = longer;
					height.Value = shorter;
					// The size is read back in points and rounded before OK, so it can be compared
					// with the new page's size afterwards.
					custom = System.Drawing.Size.Round(((PageSetupDlg)form).GetPageSize(PelteMex.Core.UnitType.Points));
					DialogDriver.Click(form, "_okBtn");
				}
			});
			Assert.Equal("Wide", _atlas.CurrentWindow.MainWindow.CurrentPage.Name);
			Assert.True(custom.Width > custom.Height);
			// The new page takes exactly the size set in page setup.
			Assert.Equal(custom, _atlas.CurrentWindow.MainWindow.CurrentPage.Size);
		}

		/// <summary>Opens a new project with an activity of the given name, shown in the project tree.</summary>
		private MpsProject OpenProjectWithActivity(string name)
		{
			OpenProject();
			// The activity is added both to the root project and as a node in the tree, so the
			// model and the tree agree before the save dialog searches for it.
			MpsProject activity = new MpsProject(name);
			_atlas.CurrentWindow.ProjectManager.RootProject.Add(activity);
			_atlas.ProjectTree.AddSubProject(_atlas.CurrentWindow.ProjectManager.RootProject, activity);
			return activity;
		}

		/// <summary>
		/// File > Save Page As, into the activity found in the save dialog; yes to an overwrite. With pick, the user
		/// double-clicks the activity's page of that name instead of typing the name and clicking Save.
		/// </summary>
		private void SavePageAs(MpsProject activity, string name, bool pick = false)
		{
			Click("File", "Save Page As...", new Dictionary<string, Action<Form>>
			{
				["SavePage"] = form =>
				{
					// the user searches the project for the activity and opens it (double-click), then saves;
					// the dialog is closed whatever happens, so a failure here ends the test
					try
					{
						PageBrowser browser = Named<PageBrowser>(form, "_browserCtrl");
						// Searching by the activity's name yields one result list whose first item
						// is the activity. Opening that item as a folder lists the activity's
						// pages.
						browser.OpenSearch(activity.Name);
						DvListViewItem found = Shell.ShellWindow.All<WinSearchResultList>(browser).Single().ListView.Items.First;
						browser.OpenFolder((PelteMex.LWData.SearchResult)found.Tag);
						if (pick)
						{
							DvListView list = Shell.ShellWindow.All<WinSearchResultList>(browser).Single().ListView;
							// Exactly one listed page must carry the name. It is selected and
							// double-clicked, which saves over it without a name being typed.
							Enumerable.Range(0, list.Items.Count).Select(i => list.Items[i]).Single(i => i.Text == name).Selected = true;
							list.OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
							// Returning here still runs finally, so the form is closed on this
							// path too.
							return;
						}
						// The typed name with Save makes the copy. A Yes in the message box
						// answers an overwrite when the name is taken.
						DialogDriver.Type(form, "pageName", name);
						DialogDriver.Click(form, "saveButton");
					}
					finally
					{
						form.Close();
					}
				},
				["MessageBoxForm"] = box => Shell.ShellWindow.All<Button>(box).Single(b => b.Text.Replace("&", "") == "Yes").PerformClick()
			});
		}

		[Fact]
		public void APageSavedAsIntoAnActivityIsAddedThereOnceAndStaysOpenInTheDesigner()
		{
			MpsProject animals = OpenProjectWithActivity("Animals");
			MpsProject root = _atlas.CurrentWindow.ProjectManager.RootProject;
			MainWindow window = _atlas.CurrentWindow.MainWindow;
			// Cat is made in the root project and saved before the save-as, so both the original
			// and the copy exist afterwards.
			window.PageNewAndOpen(new NewPageProps(root, "Cat", new System.Drawing.Size(400, 300)), null);
			Assert.True(window.PageSaveAll(false, false));
			SavePageAs(animals, "Kitten");
			Assert.NotNull(animals.GetRecord("Kitten") as MpsPage);
			Assert.NotNull(root.GetRecord("Cat") as MpsPage);
			// the designer goes on with the saved copy, in the page's tab; Cat saved as again over Kitten, open in
			// another tab, the tree shows Kitten once and one tab, the copy's (the other's page is gone)
			Assert.Equal("Kitten", window.CurrentPage.Name);
			// Save As replaces the page in its tab with the copy rather than adding a second tab.
			Assert.Equal(new[] { "Kitten" }, _atlas.PageDesigner.PageTabCtrl.TabPages.Cast<DvTabPage>().Select(t => t.Text));
			window.PageOpen(root.GetPage("Cat").RecordID);
			Assert.Equal(new[] { "Kitten", "Cat" }, _atlas.PageDesigner.PageTabCtrl.TabPages.Cast<DvTabPage>().Select(t => t.Text));
			// A second save-as over Kitten, while Kitten is open in another tab, leaves one Kitten
			// node in the tree and only one tab.
			SavePageAs(animals, "Kitten");
			Assert.Equal(new[] { "Kitten" }, _atlas.ProjectTree.FindProjectNode(animals.RecordID).Children.Cast<MpsRecordTreeNode>().Select(n => n.Record.Name));
			// Each tab carries its page id in Tag, and the one tab left holds the current page's
			// id.
			Assert.Equal(new[] { window.CurrentPage.PageId }, _atlas.PageDesigner.PageTabCtrl.TabPages.Cast<DvTabPage>().Select(t => (int)t.Tag));
			// an edit saved with Save Page is in the page when it is opened again
			window.CurrentPage.AddChild(new PelteMex.Atom.Label(window, "Whiskers", window.GetTextFormattingStyle(), PelteMex.Core.HorizontalJust.Left, PelteMex.Core.VerticalJust.Top, new System.Drawing.Rectangle(10, 10, 100, 40)));
			// The label is added straight to the page, so the page is marked dirty by hand before
			// Save Page is clicked.
			window.CurrentPage.IsDirty = true;
			Click("File", "Save Page");
			Assert.True(window.PageCloseAll(false, false));
			// Opening by the path activity/page reloads Kitten from the project after every page
			// was closed.
			Assert.NotNull(window.PageOpen("Animals/Kitten"));
			Assert.Equal("Whiskers", window.CurrentPage.Children.OfType<PelteMex.Atom.Label>().Single().Text);
			// Cat saved as over Kitten by a double-click on Kitten in the dialog
			window.PageOpen(root.GetPage("Cat").RecordID);
			SavePageAs(animals, "Kitten", true);
			Assert.Equal("Kitten", window.CurrentPage.Name);
			// Saving Cat over Kitten replaces Kitten's contents, so the Whiskers label is gone.
			Assert.Empty(window.CurrentPage.Children.OfType<PelteMex.Atom.Label>());
		}

		[Fact]
		public void AnActivityCopiedAndPastedInTheTreeShowsThePagesOfTheCopy()
		{
			MpsProject farm = OpenProjectWithActivity("Farm");
			MainWindow window = _atlas.CurrentWindow.MainWindow;
			window.PageNewAndOpen(new NewPageProps(farm, "Cow", new System.Drawing.Size(400, 300)), null);
			Assert.True(window.PageSaveAll(false, false));
			// Copy on the activity's row, Paste on the project's row
			_atlas.ProjectTree.FindProjectNode(farm.RecordID).OnTask(ProjectTask.Copy);
			_atlas.ProjectTree.ProjectRootTreeNode.OnTask(ProjectTask.Paste);
			MpsProject copy = (MpsProject)_atlas.CurrentWindow.ProjectManager.RootProject.GetRecord("Farm Copy");
			MpsRecordTreeNode cow = (MpsRecordTreeNode)_atlas.ProjectTree.FindProjectNode(copy.RecordID).Children.First;
			// The first child of the copy's node must be the copy's own Cow record, not the
			// original's.
			Assert.Same(copy.GetRecord("Cow"), cow.Record);
		}

		[Fact]
		public void APopUpOrAPageSavedAsInRunGivesWayAndRunAndTheDesignerGoOn()
		{
			MpsProject farm = OpenProjectWithActivity("Farm");
			MainWindow window = _atlas.CurrentWindow.MainWindow;
			// The button carries a Selected script that opens the Cats page as a pop-up.
			PelteMex.Atom.Button button = new PelteMex.Atom.Button(window, new System.Drawing.Rectangle(10, 10, 100, 60), (System.Drawing.Bitmap)null, "Cats", PelteMex.Atom.SmartSymLayout.LabelOnlyCenter, null);
			button.Events.Add(new PelteMex.Atom.ScriptEvent(PelteMex.Atom.ScriptEventType.Selected, "OpenPopup(\"Cats\")"));
			window.PageNewAndOpen(new NewPageProps(_atlas.CurrentWindow.ProjectManager.RootProject, "Cats", new System.Drawing.Size(200, 150)), null);
			// PageNewAndOpen returns the new page, so the button goes onto Home, the page opened
			// last.
			window.PageNewAndOpen(new NewPageProps(_atlas.CurrentWindow.ProjectManager.RootProject, "Home", new System.Drawing.Size(400, 300)), null).AddChild(button);
			Assert.True(window.PageSaveAll(false, false));
			// in Run the button's script opens the pop-up, which is saved as a copy into the activity
			Click("Edit", "Run");
			// The press lands at the button's middle, and the scripts it triggered are then run.
			// After that, the top page is the Cats pop-up.
			PelteMex.Tests.Atom.AtomApp.Press(_atlas.CurrentWindow, PelteMex.Tests.Atom.AtomApp.Middle(button));
			PelteMex.Tests.Atom.AtomApp.RunScripts(window.ProjectContext);
			Assert.True(window.TopPage.OpenAsPopup);
			SavePageAs(farm, "Cats");
			Assert.NotNull(farm.GetRecord("Cats") as MpsPage);
			// the pop-up the copy was made from is closed: Design reverts the open pages, and the page goes on
			Assert.Same(window.CurrentPage, window.TopPage);
			// the page saved as in Run gives way to its copy, in its tab and in the tree, twice, and Run goes on
			SavePageAs(farm, "HomeCopy");
			SavePageAs(farm, "HomeCopy2");
			// After two save-as of the page shown in Run, its tab shows only the latest copy
			// beside Cats, while the tree keeps all three records in the activity.
			Assert.Equal(new[] { "Cats", "HomeCopy2" }, _atlas.PageDesigner.PageTabCtrl.TabPages.Cast<DvTabPage>().Select(t => t.Text));
			Assert.Equal(new[] { "Cats", "HomeCopy", "HomeCopy2" }, _atlas.ProjectTree.FindProjectNode(farm.RecordID).Children.Cast<MpsRecordTreeNode>().Select(n => n.Record.Name));
			Assert.Equal(PelteMex.Atom.ApplicationMode.Use, _atlas.CurrentWindow.Mode);
			// The copy still carries the button. Its script now opens the activity's Cats copy
			// rather than the root's Cats, and the window stays in Use mode.
			PelteMex.Tests.Atom.AtomApp.Press(_atlas.CurrentWindow, PelteMex.Tests.Atom.AtomApp.Middle(window.CurrentPage.Children.OfType<PelteMex.Atom.Button>().Single()));
			PelteMex.Tests.Atom.AtomApp.RunScripts(window.ProjectContext);
			Assert.Same(farm.GetRecord("Cats"), window.TopPage.PageRecord);
			Click("Edit", "Design");
			Assert.Equal(PelteMex.Atom.ApplicationMode.Design, _atlas.CurrentWindow.Mode);
			// Going back to Design keeps the last copy as the current page.
			Assert.Equal("HomeCopy2", window.CurrentPage.Name);
		}

		/// <summary>Answers Mono's file or folder dialog: the file name typed (where one is given), then the button.</summary>
		private static void AnswerFileDialog(Form form, string fileName, string button)
		{
			// The name goes into the first visible editable combo box. A null name leaves the box
			// as the dialog filled it.
			if (fileName != null)
				Shell.ShellWindow.All<ComboBox>(form).First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
			Shell.ShellWindow.All<Button>(form).Single(b => b.Text == button).PerformClick();
		}

		[Fact]
		public void APageExportedFromTheProjectMenuImportsIntoAnotherProjectWithItsObjects()
		{
			OpenProject();
			MainWindow window = _atlas.CurrentWindow.MainWindow;
			window.PageNewAndOpen(new NewPageProps(_atlas.CurrentWindow.ProjectManager.RootProject, "Cat", new System.Drawing.Size(400, 300)), null)
				.AddChild(new PelteMex.Atom.Label(window, "Whiskers", window.GetTextFormattingStyle(), PelteMex.Core.HorizontalJust.Left, PelteMex.Core.VerticalJust.Top, new System.Drawing.Rectangle(10, 10, 100, 40)));
			window.CurrentPage.IsDirty = true;
			// The exported file has no extension, and its name, Cat page, becomes the imported
			// page's name.
			string file = Path.Combine(_dir, "Cat page");
			Click("Project", "Export Page...", new Dictionary<string, Action<Form>> { ["DialogForm"] = form => AnswerFileDialog(form, file, "Save") });
			Assert.True(File.Exists(file));

			// A second project, created while the first is open, receives the import.
			Assert.True(_atlas.CreateProject(Path.Combine(_dir, "Other.bpf")));
			Click("Project", "Import Page...", new Dictionary<string, Action<Form>> { ["DialogForm"] = form => AnswerFileDialog(form, file, "Open") });
			PelteMex.Atom.Page page = _atlas.CurrentWindow.MainWindow.CurrentPage;
			Assert.Equal("Cat page", page.Name);
			// The imported page must keep its objects, here the one label with its text.
			Assert.Equal("Whiskers", page.Children.OfType<PelteMex.Atom.Label>().Single().Text);
			Assert.NotNull(_atlas.ProjectTree.FindPageNode(page.PageRecord.RecordID));
		}

		[Fact]
		public void ImportPageFoldersWithNoFolderChosenImportsNothing()
		{
			OpenProject();
			// The root's record count is taken before the import. Pressing OK with no folder
			// chosen must leave the count unchanged.
			int records = _atlas.CurrentWindow.ProjectManager.RootProject.Count;
			Click("Project", "Import Page Folders...", new Dictionary<string, Action<Form>> { ["DialogForm"] = form => AnswerFileDialog(form, null, "OK") });
			Assert.Equal(records, _atlas.CurrentWindow.ProjectManager.RootProject.Count);
		}

		[Fact]
		public void APagePickedInTheOpenPageDialogOpensInTheDesigner()
		{
			OpenProject();
			MainWindow window = _atlas.CurrentWindow.MainWindow;
			foreach (string name in new[] { "One", "Two" })
				window.PageNewAndOpen(new NewPageProps(_atlas.CurrentWindow.ProjectManager.RootProject, name, new System.Drawing.Size(400, 300)), null);
			Assert.True(window.PageSaveAll(false, false));
			Click("File", "Open Page...", new Dictionary<string, Action<Form>>
			{
				["OpenPage"] = form =>
				{
					foreach (DvListViewItem page in Shell.ShellWindow.All<WinSearchResultList>(form).Single().ListView.Items)
						if (page.Text == "One")
							page.Selected = true;
					// Only the page named One is selected before Open is pressed.
					DialogDriver.Click(form, "_openBtn");
				}
			});
			Assert.Equal("One", window.CurrentPage.Name);
		}

		[Fact]
		public void OpenPageAndRenameOnTheToolbarOverATreeRowOpenAndRenameThatRowsPage()
		{
			OpenProject();
			foreach (string name in new[] { "One", "Two" })
				_atlas.CurrentWindow.MainWindow.PageNewAndOpen(new NewPageProps(_atlas.CurrentWindow.ProjectManager.RootProject, name, new System.Drawing.Size(400, 300)), null);
			Assert.True(_atlas.CurrentWindow.MainWindow.PageSaveAll(false, false));
			// opened again, the project shows its pages in the tree and opens One; the pointer moves down the tree until it is
			// over Two's row, whose toolbar then shows, and clicks the toolbar's Open Page
			Assert.True(_atlas.CloseProject());
			Assert.True(_atlas.OpenProject(Path.Combine(_dir, "Menus.bpf")));
			Assert.Equal("One", _atlas.CurrentWindow.MainWindow.CurrentPage.Name);
			ProjectTree tree = _atlas.ProjectTree;
			// The row toolbar is a private field of the tree control, so it is read by reflection.
			DvToolbar toolbar = Shell.ShellWindow.Field<DvToolbar>(tree.Tree, "_toolbar");
			Action<string, int> clickOnRow = (page, button) =>
			{
				DvTreeNode row = tree.FindPageNode(_atlas.CurrentWindow.ProjectManager.RootProject.GetPage(page).RecordID);
				// Mouse moves are raised 4 pixels apart at x 60, starting at y 1 (1, 5, 9 …). They
				// stop once the tree reports the wanted row under the pointer, or when the tree's
				// height is passed.
				for (int y = 1; tree.Tree.HoverNode != row && y < tree.Height; y += 4)
					Shell.ShellWindow.Raise(tree, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 60, y, 0));
				// The button's position is offset by the toolbar's box plus 4 pixels to land
				// inside the button. A move, a press and a release raised at that point make a
				// click.
				System.Drawing.Point p = toolbar[button].GetPos(true);
				p.Offset(toolbar.BoundingBox.X + 4, toolbar.BoundingBox.Y + 4);
				foreach (string handler in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
					Shell.ShellWindow.Raise(tree, handler, new MouseEventArgs(handler == "OnMouseMove" ? MouseButtons.None : MouseButtons.Left, 1, p.X, p.Y, 0));
			};
			clickOnRow("Two", 1);   // Open Page
			Assert.Equal("Two", _atlas.CurrentWindow.MainWindow.CurrentPage.Name);
			Action<string, string> renameOnRow = (page, name) =>
			{
				clickOnRow(page, 0);   // Tools
				// The Tools context menu is found in ToolStripManager's private list of weak
				// references to tool strips. The last visible ContextMenuStrip is taken as the one
				// just opened.
				ContextMenuStrip menu = ((List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null))
					.Select(w => w.Target).OfType<ContextMenuStrip>().Last(m => m.Visible);
				// The rename dialog gets the new name and is accepted, and the page must then be
				// found under that name.
				using (new DialogDriver(new Dictionary<string, Action<Form>> { ["StringRequest"] = form => { DialogDriver.Type(form, "_textBox", name); form.AcceptButton.PerformClick(); } }))
					menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Rename...").PerformClick();
				Assert.NotNull(_atlas.CurrentWindow.ProjectManager.RootProject.GetPage(name));
			};
			// One, open in the tab behind Two, renamed Uno with Tools > Rename... on its row: its tab takes the new name, and
			// the title keeps naming the current page, Two
			renameOnRow("One", "Uno");
			Assert.Equal(new[] { "Uno", "Two" }, _atlas.PageDesigner.PageTabCtrl.TabPages.Cast<DvTabPage>().Select(t => t.Text));
			Assert.EndsWith("Menus.bpf - Two", _atlas.Text);
			// Two, the current page, renamed Dos: its tab and the title take the new name
			renameOnRow("Two", "Dos");
			Assert.Equal(new[] { "Uno", "Dos" }, _atlas.PageDesigner.PageTabCtrl.TabPages.Cast<DvTabPage>().Select(t => t.Text));
			Assert.EndsWith("Menus.bpf - Dos", _atlas.Text);
		}

		[Fact]
		public void ProjectPropertiesAreSavedIntoTheProject()
		{
			OpenProject();
			Click("Project", "Properties...", new Dictionary<string, Action<Form>>
			{
				["ProjectProps"] = form =>
				{
					DialogDriver.Type(form, "_authorTB", "Ann Author");
					DialogDriver.Click(form, "_okBtn");
				}
			});
			// The author typed in the dialog is read back from the root project's properties.
			Assert.Equal("Ann Author", _atlas.CurrentWindow.ProjectManager.RootProject.Properties[ContentPropertyList.Type.Author]);
		}

		[Fact]
		public void PrintingPreviewsEveryPageOfTheProjectAndTellsOfAProjectWithNone()
		{
			OpenProject();
			// with no pages the dialog tells so and closes, and the program goes on
			Assert.Contains("MessageBoxForm", Click("File", "Print..."));
			MainWindow window = _atlas.CurrentWindow.MainWindow;
			foreach (string name in new[] { "One", "Two" })
				window.PageNewAndOpen(new NewPageProps(_atlas.CurrentWindow.ProjectManager.RootProject, name, new System.Drawing.Size(400, 300)), null);
			Assert.True(window.PageSaveAll(false, false));
			string pages = null;
			Click("File", "Print...", new Dictionary<string, Action<Form>>
			{
				["PrintSetup"] = form =>
				{
					// The page label is read while the dialog is open; with two saved pages it
					// reads Page 1 of 2.
					pages = Named<Label>(form, "_pageNumLbl").Text;
					form.Close();
				}
			});
			Assert.Equal("Page 1 of 2", pages);
		}

		/// <summary>
		/// The first case keeps the dialog's defaults, and the second picks scale-to-fit and
		/// landscape.
		/// </summary>
		[Theory]
		[InlineData("_centerRadio", "_perPageRadio")]   // the dialog's defaults
		[InlineData("_scaleRadio", "_landscapeBtn")]
		public void APagePrintedCenteredOrScaledToFitComesOutWholeOnALandscapeSheet(string printSize, string orientation)
		{
			OpenProject();
			MainWindow window = _atlas.CurrentWindow.MainWindow;
			// The page is blue and 1024x768, so its side ratio of 1024/768, about 1.333, can be
			// found on the printed sheet.
			window.PageNewAndOpen(new NewPageProps(_atlas.CurrentWindow.ProjectManager.RootProject, "Blue", new System.Drawing.Size(1024, 768)), null).PropertyColor = System.Drawing.Color.Blue;
			Assert.True(window.PageSaveAll(false, false));
			// The designer's scroll position is kept to check that printing leaves it unchanged.
			System.Drawing.Point scroll = window.Scroll;
			// the machine's default printer writes PDF files into the user's PDF folder (.ci/run)
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
			// Only PDFs written since this moment count. Going one second back allows for file
			// times that are rounded down.
			DateTime start = DateTime.Now.AddSeconds(-1);
			Click("File", "Print...", new Dictionary<string, Action<Form>>
			{
				["PrintSetup"] = form =>
				{
					Named<RadioButton>(form, orientation).Checked = true;
					Named<RadioButton>(form, printSize).Checked = true;
					Named<Button>(form, "_printBtn").PerformClick();
				}
			});
			// the designer goes on where it was: the printing scale reached none of its scroll bars
			Assert.Equal(scroll, window.Scroll);
			string pdf = null;
			// The folder is polled every 100 ms, up to 600 times (about a minute), for a non-empty
			// PDF written since start.
			for (int wait = 0; wait < 600 && pdf == null; wait++, System.Threading.Thread.Sleep(100))
				pdf = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= start && new FileInfo(f).Length > 0) : null;
			Assert.NotNull(pdf);
			// A further second gives the writer time to finish the file before it is read.
			System.Threading.Thread.Sleep(1000);
			string png = Path.Combine(_dir, "sheet.png");
			// gs renders the PDF to a PNG at 40 dpi. WaitForExit makes sure the picture is
			// complete before it is opened.
			System.Diagnostics.Process.Start("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=png16m -r40 -sOutputFile=\"" + png + "\" \"" + pdf + "\"").WaitForExit();
			// the sheet is the landscape one the dialog set, and the blue page on it keeps its sides' ratio: no part of it is cut
			int left = int.MaxValue, right = -1, top = int.MaxValue, bottom = -1, sheetWidth, sheetHeight;
			using (System.Drawing.Bitmap sheet = new System.Drawing.Bitmap(png))
			{
				sheetWidth = sheet.Width;
				sheetHeight = sheet.Height;
				for (int y = 0; y < sheet.Height; y++)
					for (int x = 0; x < sheet.Width; x++)
					{
						System.Drawing.Color c = sheet.GetPixel(x, y);
						// Strongly blue pixels (blue over 200, red and green under 60) mark the
						// page. Their extremes give the page's bounding box on the sheet.
						if (c.B > 200 && c.R < 60 && c.G < 60)
						{
							left = Math.Min(left, x); right = Math.Max(right, x); top = Math.Min(top, y); bottom = Math.Max(bottom, y);
						}
					}
			}
			File.Delete(pdf);
			Assert.True(sheetWidth > sheetHeight, "a portrait sheet " + sheetWidth + "x" + sheetHeight);
			// The box's width over its height must lie within 0.03 of 1024/768 ≈ 1.333. For
			// example, 400 by 300 pixels gives 1.333 and passes, while a page cut to 400 by 250
			// gives 1.6 and fails.
			Assert.InRange((right - left + 1) / (double)(bottom - top + 1), 1024 / 768.0 - 0.03, 1024 / 768.0 + 0.03);
		}

		[Fact]
		public void TheMacrosEditorListsTheMacrosOfTheProject()
		{
			OpenProject();
			// A macro is put straight into the project's macro store, so the editor has exactly
			// one to list.
			_atlas.CurrentWindow.ProjectManager.RootProject.MacroStore.Add(new MpsMacro("Greet", "says hello", "Print(\"hello\")"));
			List<string> listed = null;
			Click("Project", "Macros...", new Dictionary<string, Action<Form>>
			{
				["MacrosEditor"] = form =>
				{
					// Each row is read as its name and its second column, joined as "Greet: says
					// hello".
					listed = Named<ListView>(form, "_macroList").Items.Cast<ListViewItem>().Select(i => i.Text + ": " + i.SubItems[1].Text).ToList();
					DialogDriver.Click(form, "_doneBtn");
				}
			});
			Assert.Equal(new[] { "Greet: says hello" }, listed);
		}

		[Fact]
		public void TheMediaViewerListsTheMediaEmbeddedInTheProject()
		{
			OpenProject();
			string sound = Path.Combine(_dir, "bell.wav");
			// Five bytes are written so the viewer's status line reads 5 bytes.
			File.WriteAllBytes(sound, new byte[] { 1, 2, 3, 4, 5 });
			Assert.NotNull(_atlas.CurrentWindow.ProjectManager.MediaManager.CreateEmbeddedLink(sound));
			List<string> listed = null;
			string status = null;
			Click("Project", "Media...", new Dictionary<string, Action<Form>>
			{
				["EmbeddedMediaViewer"] = form =>
				{
					TreeView folders = Named<TreeView>(form, "_treeView");
					// The first folder under the first node is selected so the viewer lists the
					// embedded media.
					folders.SelectedNode = folders.Nodes[0].Nodes[0];
					listed = Named<ListView>(form, "_listView").Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
					status = form.Controls.OfType<StatusStrip>().Single().Items[0].Text;
					form.Close();
				}
			});
			Assert.Equal(new[] { "bell.wav" }, listed);
			Assert.Equal("1 Item   5 bytes", status);
		}

		[Fact]
		public void TheScriptConsoleFromTheToolsMenuShowsWhatTheProgramsScriptsPrint()
		{
			Click("Tools", "Script Console");
			ScriptConsole console = Application.OpenForms.OfType<ScriptConsole>().Single();
			try
			{
				Assert.True(console.Visible);
				// A print through the engine's DbPrint must appear in the console's output box.
				EngineFuncs.DbPrint(new AseContext(_atlas.AppMngr.ScriptEngine), "hello from a script");
				Assert.Contains("hello from a script", Named<TextBox>(console, "_outputText").Text);
			}
			finally
			{
				// The console is hidden in finally, so a failed assertion does not leave it on
				// screen.
				console.Hide();
			}
		}

		[Fact]
		public void TheSettingsKeepTheStartUpActionAndTheSymbolPanelOpensThemAtItsData()
		{
			OpenProject();
			// The symbol panel and the gadget panel must be the providers of the designer's Add
			// Button and gadget tools.
			SymbolTool symbols = ShellWindowControls<SymbolTool>().Single();
			Assert.True(symbols.Visible);
			Assert.Same(symbols, _atlas.AppMngr.DesignManager.ToolList[(int)DesignToolType.AddButton].Provider);
			Assert.Same(ShellWindowControls<GadgetTool>().Single(), _atlas.AppMngr.DesignManager.ToolList[(int)DesignToolType.GadgetTool].Provider);

			BasicAtlasSettings.AtlasSettingsControlType? panel = null;
			using (DialogDriver driver = new DialogDriver(new Dictionary<string, Action<Form>>
			{
				["AtlasSettings"] = form => { panel = (BasicAtlasSettings.AtlasSettingsControlType)Named<DvControlTree>(form, "_atlasSettingsTree").ActivePanel; KeepPanels(form); form.Close(); }
			}))
			{
				// The panel's settings button opens the settings dialog, which must open on the
				// Data Management panel.
				Named<Button>(symbols, "_symbolSettings").PerformClick();
				Assert.Equal(new[] { "AtlasSettings" }, driver.Seen);
			}
			Assert.Equal(BasicAtlasSettings.AtlasSettingsControlType.DataManagement, panel);

			try
			{
				Click("Tools", "Settings...", new Dictionary<string, Action<Form>>
				{
					["AtlasSettings"] = form =>
					{
						KeepPanels(form);
						Named<DvComboBox>(form, "_onStartupCombo").SelectedIndex = 2;   // "Open Designer"
						DialogDriver.Click(form, "_okBtn");
					}
				});
				// The setting is read back with OpenConnect as the value given for a missing
				// setting.
				Assert.Equal(Atlas.Atlas.AppStartupAction.OpenDesigner, (Atlas.Atlas.AppStartupAction)_atlas.AppMngr.SettingsCache.GetSetting("AppStartAction", Atlas.Atlas.AppStartupAction.OpenConnect));
			}
			finally
			{
				// OpenConnect is written back whatever the test did, so the changed start-up
				// action does not outlive the test.
				_atlas.AppMngr.SettingsCache.SetSetting("AppStartAction", Atlas.Atlas.AppStartupAction.OpenConnect);
				// Only the shown panel belongs to the form; the others' media players are let go here.
				foreach (Control settingsPanel in _panels.Distinct())
					settingsPanel.Dispose();
			}
		}

		[Fact]
		public void ALibraryUncheckedInTheDataManagementSettingsIsKeptOff()
		{
			PelteMex.LWData.LanguageBoss language = PelteMex.LWData.LWDataManager.LanguageManager;
			language.AddUserLibrary("Birds.library", "Birds", "Custom", "test");
			string birds = null;
			try
			{
				Click("Tools", "Settings...", new Dictionary<string, Action<Form>>
				{
					["AtlasSettings"] = form =>
					{
						KeepPanels(form);
						Named<DvControlTree>(form, "_atlasSettingsTree").ActivePanel = BasicAtlasSettings.AtlasSettingsControlType.DataManagement;
						ListView libraries = Named<ListView>(form, "libraryListView");
						ListViewItem item = libraries.Items.Cast<ListViewItem>().Single(i => i.Text.Contains("Birds"));
						// The item's Tag holds the library's key in the library settings.
						birds = (string)item.Tag;
						// The list is clicked before the item is unchecked, as a user would click
						// it.
						Shell.ShellWindow.Click(libraries);
						item.Checked = false;
						DialogDriver.Click(form, "_okBtn");
					}
				});
				// The unchecked library is stored as off under its key.
				Assert.False(language.GetLibrarySettings()[birds]);
			}
			finally
			{
				foreach (Control settingsPanel in _panels.Distinct())
					settingsPanel.Dispose();
			}
		}

		[Fact]
		public void ALegacyLibraryImportedInTheDataManagementSettingsKeepsThePanelsChoices()
		{
			PelteMex.LWData.LanguageBoss language = PelteMex.LWData.LWDataManager.LanguageManager;
			// The library settings string is kept and restored in finally, because the import and
			// the unchecking change it.
			string kept = PelteMex.LWData.LWDataManager.Settings.GetString("SymbolLibrarySettings");
			string library = "Fruit" + Guid.NewGuid().ToString("N").Substring(0, 6);
			// a PC2 library as README lays it out: one category, one symbol with its packed colour bitmap
			string pc2 = Path.Combine(Path.GetTempPath(), library + ".pc2");
			byte[] dib;
			using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(8, 8))
			using (MemoryStream bmp = new MemoryStream())
			{
				image.Save(bmp, System.Drawing.Imaging.ImageFormat.Bmp);
				// The image is saved as BMP and the 14-byte BMP file header is skipped, leaving
				// the packed bitmap (info header, then pixels) that the file stores.
				dib = bmp.ToArray().Skip(14).ToArray();
			}
			using (BinaryWriter pc = new BinaryWriter(File.Create(pc2)))
			{
				// Each string is written as its length plus one, then its ASCII bytes and a
				// closing zero: Fruit gives 6, then 6 bytes.
				Action<string> text = t => { pc.Write(t.Length + 1); pc.Write(System.Text.Encoding.ASCII.GetBytes(t + "\0")); };
				pc.Write((short)1);
				pc.Write(1); text("Fruit");
				pc.Write(1); pc.Write(1); text("kiwifruit"); pc.Write(1); pc.Write(0);
				pc.Write((byte)0); pc.Write(dib.Length); pc.Write(dib);
				pc.Write((byte)0); pc.Write(0);
			}
			try
			{
				Click("Tools", "Settings...", new Dictionary<string, Action<Form>>
				{
					["AtlasSettings"] = form =>
					{
						KeepPanels(form);
						Named<DvControlTree>(form, "_atlasSettingsTree").ActivePanel = BasicAtlasSettings.AtlasSettingsControlType.DataManagement;
						ListView libraries = Named<ListView>(form, "libraryListView");
						Shell.ShellWindow.Click(libraries);
						// Basic is unchecked before the import, to show that the import keeps the
						// panel's choice.
						libraries.Items.Cast<ListViewItem>().Single(i => (string)i.Tag == "Library:Basic").Checked = false;
						Named<Button>(form, "importButton").PerformClick();
						DialogDriver.Click(form, "_okBtn");
					},
					// the user types the file's path and presses Open, then names a new library
					["DialogForm"] = form =>
					{
						Shell.ShellWindow.All<ComboBox>(form).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = pc2;
						Shell.ShellWindow.All<Button>(form).Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
					},
					["SymbolLibraryChooser"] = form => { DialogDriver.Type(form, "libraryComboBox", library); DialogDriver.Click(form, "okButton"); }
				});
				Dictionary<string, bool> settings = language.GetLibrarySettings();
				Assert.False(settings["Library:Basic"]);
				// The imported library is keyed Library:User\ plus its name and comes in checked,
				// and its symbol can be found by name.
				Assert.True(settings["Library:User\\" + library]);
				Assert.NotNull(language.GetExactSymbolRefList("kiwifruit"));
			}
			finally
			{
				PelteMex.LWData.LWDataManager.Settings.SetString("SymbolLibrarySettings", kept);
				language.UpdateLibraryList();
				foreach (Control settingsPanel in _panels.Distinct())
					settingsPanel.Dispose();
			}
		}

		/// <summary>
		/// Collects the panels of the settings tree from every opening of the dialog. Distinct
		/// drops repeats before each panel is disposed.
		/// </summary>
		private readonly List<Control> _panels = new List<Control>();

		private void KeepPanels(Form settings)
		{
			_panels.AddRange(Named<DvControlTree>(settings, "_atlasSettingsTree").ControlPanels);
		}

		[Fact]
		public void DisplayUnitsSwitchWithoutLosingTheGridAndSpraySpacing()
		{
			DesignManager design = _atlas.AppMngr.DesignManager;
			// Spray spacing is saved from X only and restored to both X and Y.
			int grid = design.GridSize, spray = design.SprayToolSpacingX;
			try
			{
				Click("Tools", "Settings...", new Dictionary<string, Action<Form>>
				{
					["AtlasSettings"] = form =>
					{
						KeepPanels(form);
						Named<NumericUpDown>(form, "_gridSpaceSpinner").Value = 5;
						Named<NumericUpDown>(form, "_spraySpinner").Value = 5;
						ComboBox units = Named<ComboBox>(form, "_unitCombo");
						// The units go from inches to millimetres and back to pixels. The grid and
						// spray values of 5 must still be 5 after every conversion.
						foreach (PelteMex.Core.UnitType unit in new[] { PelteMex.Core.UnitType.Inches, PelteMex.Core.UnitType.Millimeters, PelteMex.Core.UnitType.Pixels })
							units.SelectedItem = unit;
						DialogDriver.Click(form, "_okBtn");
					}
				});
				Assert.Equal(new[] { 5, 5 }, new[] { design.GridSize, design.SprayToolSpacingX });
			}
			finally
			{
				design.GridSize = grid;
				design.SprayToolSpacingX = design.SprayToolSpacingY = spray;
				foreach (Control settingsPanel in _panels.Distinct())
					settingsPanel.Dispose();
			}
		}

		[Fact]
		public void TheBrowsersOpenFromTheToolsMenu()
		{
			List<string> titles = new List<string>();
			// Each browser's dialog is recorded by its title and closed. All three are answered
			// under the one form name Browser.
			Action<Form> note = form => { titles.Add(form.Text); form.Close(); };
			Dictionary<string, Action<Form>> answers = new Dictionary<string, Action<Form>> { ["Browser"] = note };
			Click("Tools", "Symbol Browser...", answers);
			Click("Tools", "Dictionary Browser...", answers);
			Click("Tools", "Page Browser...", answers);
			Assert.Equal(new[] { "Symbol Manager", "Dictionary Manager", "Page Browser" }, titles);
		}

		/// <summary>Answers the symbol editor as a user does: a stroke across the middle of the picture, then the save of that menu item.</summary>
		private static Action<Form> DrawAndSave(string save, List<int> undone = null)
		{
			return form =>
			{
				Tests.SymbolEditor.EditorDriver editor = new Tests.SymbolEditor.EditorDriver((global::SymbolEditor.SymbolEditor)form);
				// A horizontal stroke at y 128 runs from x 20 to 200 and crosses (100,128), the
				// pixel that Stroke reads.
				editor.Drag(new System.Drawing.Point(20, 128), new System.Drawing.Point(200, 128));
				editor.MenuItem("&Edit", "Undo").PerformClick();
				// The alpha at (100,128) is taken after Undo; 0 there means the stroke is gone
				// from the blank picture.
				undone?.Add(editor.Pixel(100, 128).A);
				editor.MenuItem("&Edit", "Redo").PerformClick();
				editor.MenuItem("&File", save).PerformClick();
			};
		}

		private static int Stroke(System.Drawing.Image picture)
		{
			// The pixel at (100,128) lies on the drawn stroke, so its colour shows whether the
			// stroke was kept.
			return ((System.Drawing.Bitmap)picture).GetPixel(100, 128).ToArgb();
		}

		[Fact]
		public void APictureDrawnInTheSymbolEditorOfTheToolsMenuIsANewSymbolOfTheUsersLibrary()
		{
			PelteMex.LWData.LanguageBoss language = PelteMex.LWData.LWDataManager.LanguageManager;
			Assert.Null(language.GetExactSymbolRef("New Symbol"));
			List<int> undone = new List<int>();
			Click("Tools", "Symbol Editor...", new Dictionary<string, Action<Form>> { ["SymbolEditor"] = DrawAndSave("&Save as New Symbol", undone) });
			// the first stroke on the blank picture was undone, and saved when done again
			Assert.Equal(new[] { 0 }, undone);
			// Saved as New Symbol, the symbol's first image is black where the stroke was.
			Assert.Equal(System.Drawing.Color.Black.ToArgb(), Stroke(language.GetExactSymbolRef("New Symbol").GetNativeImage(0)));

			string sun = "Sun" + Guid.NewGuid().ToString("N");
			Click("Tools", "Symbol Editor...", new Dictionary<string, Action<Form>>
			{
				["SymbolEditor"] = DrawAndSave("Save and Edit Properties"),
				["SymbolDataEditor"] = form =>
				{
					// The first label of the saved symbol is given the unique Sun name, so the
					// symbol can be looked up by it.
					Named<ListView>(form, "_labelListView").Items[0].Text = sun;
					DialogDriver.Click(form, "_okButton");
				}
			});
			Assert.Equal(System.Drawing.Color.Black.ToArgb(), Stroke(language.GetExactSymbolRef(sun).GetNativeImage(0)));
		}

		[Fact]
		public void APictureOfTheProjectEditedInTheSymbolEditorIsKeptInTheProject()
		{
			OpenProject();
			PelteMex.LWData.SymbolReference edited = null;
			using (new DialogDriver(new Dictionary<string, Action<Form>> { ["SymbolEditor"] = DrawAndSave("&Save as New Symbol") }))
				edited = _atlas.EditSymbolImage(new PelteMex.LWData.SymbolReference(new System.Drawing.Bitmap(256, 256)), true);
			Assert.StartsWith("IMAGE:", edited.Identifier);
			Assert.Equal(System.Drawing.Color.Black.ToArgb(), Stroke(_atlas.CurrentWindow.ProjectManager.MediaManager.LoadImage(edited.Identifier)));
		}

		private IEnumerable<T> ShellWindowControls<T>() where T : Control
		{
			// Finds every control of type T anywhere in the main window.
			return Shell.ShellWindow.All<T>(_atlas);
		}
	}
}
