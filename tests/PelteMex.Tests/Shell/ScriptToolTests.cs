using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.ActionMenu;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.CoreDialogs;
using PelteMex.Dialogs;
using PelteMex.LWData;
using PelteMex.Tests.Atom;
using PelteMex.Tests.CoreDialogs;
using PelteMex.Tests.Licensing;
using PelteMex.WinControls;
using ProjectSys;
using Xunit;
using Button = PelteMex.Atom.Button;
using TabControl = System.Windows.Forms.TabControl;

namespace PelteMex.Tests.Shell
{
	/// <summary>The script tools of the main window: the script editor, macros, variables and page generation.</summary>
	[Collection("Started program")]
	public class ScriptToolTests
	{
		/// <summary>Menu > item of the main window.</summary>
		private static void Menu(AtomApp app, string menu, string item)
		{
			ToolStripMenuItem top = app.Atlas.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == menu);
			top.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
		}

		/// <summary>Types a path into Mono's open-file dialog and opens it.</summary>
		private static void OpenFile(Form dialog, string path)
		{
			Control nameLabel = ShellWindow.All<System.Windows.Forms.Label>(dialog).Single(l => l.Text == "File name:");
			ShellWindow.All<System.Windows.Forms.ComboBox>(dialog).OrderBy(c => Math.Abs(c.Top - nameLabel.Top)).First().Text = path;
			ShellWindow.All<System.Windows.Forms.Button>(dialog).Single(b => b.Text == "Open").PerformClick();
		}

		/// <summary>Saves the page and clicks the named button in Run, waiting for its script.</summary>
		private static void RunAndClick(AtomApp app, string text)
		{
			Menu(app, "&File", "&Save Page");
			Menu(app, "&Edit", "&Run");
			app.Click(app.Main.CurrentPage.Children.OfType<Button>().Single(b => b.Text == text));
		}

		/// <summary>The property pane's Edit Actions, clicked on its button part.</summary>
		private static void EditActions(AtomApp app)
		{
			DvSplitButton edit = ShellWindow.All<DvSplitButton>(app.Atlas.PropertyPane).Single(b => b.Name == "buttonEdit");
			MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 5, edit.Height / 2, 0);
			ShellWindow.Raise(edit, "OnMouseDown", click);
			ShellWindow.Raise(edit, "OnMouseUp", click);
		}

		[Fact]
		public void AScriptWrittenThroughTheEditorsActionMenuAndExpressionPickerRunsFromItsButton()
		{
			using (AtomApp app = new AtomApp())
			{
				Button star = new Button(app.Main, new Rectangle(20, 20, 120, 60), (Bitmap)null, "Star", SmartSymLayout.LabelOnlyCenter, null);
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", star, new MessageWindow(app.Main) { BoundingBox = new Rectangle(20, 100, 380, 150) });
				app.Atlas.SetMode(ApplicationMode.Design);
				app.Window.DesignModeHandler.SelectionAdd(star, false, true);

				Size menuSize = Size.Empty, shownSize = Size.Empty;
				Modal.WhenShown<ScriptEditor>(editor =>
				{
					// Programming, pointed at and opened, then System clicked lists its actions; the user goes down to PerfEvent and takes it.
					ScriptEditorCategoryControl system = ShellWindow.All<ScriptEditorCategoryControl>(editor).Single(c => c.Text == "System");
					Control programming = system;
					while (!(programming is DvControlDropper))
						programming = programming.Parent;
					Point onHeader = programming.PointToScreen(new Point(5, 5));
					bool pointed = Cursor.Position == onHeader;
					programming.MouseMove += (s, e) => pointed = true;
					Cursor.Position = onHeader;
					ShellWindow.WaitFor(() => pointed);
					MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
					ShellWindow.Raise(programming, "OnMouseDown", press);
					ShellWindow.Raise(programming, "OnMouseUp", press);
					ShellWindow.Raise(system, "OnMouseDown", press);
					ShellWindow.Raise(system, "OnMouseUp", press);
					ActionPopupMenu menu = ShellWindow.Field<ActionPopupMenu>(editor, "_actionMenu");
					menuSize = menu.Size;
					shownSize = menu.DropMenu.Items[0].Size;
					List<ActionMenuItem> items = (List<ActionMenuItem>)typeof(PelteMex.ActionMenu.ActionMenu).GetField("_items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
					int perfEvent = items.FindIndex(i => i.Name.StartsWith("PerfEvent("));
					for (int i = 0; i <= perfEvent; i++)
						menu.DoKeyDown(new KeyEventArgs(Keys.Down));
					menu.DoKeyDown(new KeyEventArgs(Keys.Return));

					// The picker opens by itself; the pointer crosses the code window left of the picker, as on its way to it. Its argument is
					// typed into the expression picker and Enter pressed, then the script saved.
					CodeWinHost code = ShellWindow.Field<CodeWinHost>(editor, "_codeWinHost");
					ScriptExpressionEditorPopup picker = ShellWindow.Field<ScriptExpressionEditorPopup>(code, "_editPopup");
					ShellWindow.WaitFor(() => ShellWindow.Field<ToolStripDropDown>(picker, "_popup").Visible);
					bool crossed = false;
					code.MouseMove += (s, e) => crossed = true;
					Cursor.Position = code.PointToScreen(new Point(10, code.Height - 20));
					ShellWindow.WaitFor(() => crossed);
					TextBoxBase typed = ShellWindow.Named<TextBoxBase>(picker, "_textBox");
					typed.Text = "\"<StarClicked/>\"";
					ShellWindow.Raise(typed, "OnKeyDown", new KeyEventArgs(Keys.Return));
					// Message Window > InsertText then, whose rich text dialog opens by itself: words and a path are typed, a backslash ending a piece, and tildes, one before a quote.
					bool typedIn = false;
					Modal.WhenShown<RichTextEditorDialog>(dialog =>
					{
						MainWndHost host = ShellWindow.All<MainWndHost>(dialog).Single();
						ShellWindow.Raise(host, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
						ShellWindow.Raise(host, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
						foreach (char c in @"Saved ""a"" in C:\new\t1 ok say ~""hi"" a~~b")
							ShellWindow.Raise(host, "OnKeyPress", new KeyPressEventArgs(c));
						Modal.Click(dialog, "_okBtn");
						typedIn = true;
					});
					ScriptEditorCategoryControl window = ShellWindow.All<ScriptEditorCategoryControl>(editor).Single(c => c.Text == "Message Window");
					ShellWindow.Raise(window, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
					ShellWindow.Raise(window, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
					ActionPopupMenu actions = ShellWindow.Field<ActionPopupMenu>(editor, "_actionMenu");
					int insertText = ((List<ActionMenuItem>)typeof(PelteMex.ActionMenu.ActionMenu).GetField("_items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(actions)).FindIndex(i => i.Name.StartsWith("InsertText("));
					for (int i = 0; i <= insertText; i++)
						actions.DoKeyDown(new KeyEventArgs(Keys.Down));
					actions.DoKeyDown(new KeyEventArgs(Keys.Return));
					ShellWindow.WaitFor(() => typedIn);
					Modal.Click(editor, "_saveBtn");
				});
				// The rich text dialog is left to the typing above, which Save waits for; were a parameter left unedited, Save's question is answered Yes.
				using (new DialogDriver(new Dictionary<string, Action<Form>> { ["ScriptEditor"] = f => { }, ["RichTextEditorDialog"] = f => { }, ["MainWndHost"] = f => { }, ["MessageBoxForm"] = box => ShellWindow.All<System.Windows.Forms.Button>(box).Single(b => b.Text.Replace("&", "") == "Yes").PerformClick() }))
					EditActions(app);

				Assert.Equal(menuSize, shownSize);
				Assert.StartsWith("PerfEvent(\"<StarClicked/>\")", star.Events[ScriptEventType.Selected].Trim());

				// In Run, a click in the message window, then the button, whose script sends the event, which the performance log keeps,
				// and inserts the whole text.
				Menu(app, "&File", "&Save Page");
				Menu(app, "&Edit", "&Run");
				MessageWindow notes = app.Main.CurrentPage.Children.OfType<MessageWindow>().Single();
				app.Click(notes);
				app.Click(app.Main.CurrentPage.Children.OfType<Button>().Single());
				Assert.Contains("<StarClicked ", File.ReadAllText(Path.Combine(LWDataManager.WinUserPath, "PerfEvent.log")));
				Assert.Equal(@"Saved ""a"" in C:\new\t1 ok say ~""hi"" a~~b", notes.GetText(GetTextType.Plain, false, false, false).Trim());
			}
		}

		[Fact]
		public void PagesPickedInTheEditorsPageBrowserOpenAsPopUpsFromTheirButtons()
		{
			using (AtomApp app = new AtomApp())
			{
				MpsProject farm = app.Window.ProjectManager.RootProject.AddRelativeProject("Farm");
				MpsProject zoo = app.Window.ProjectManager.RootProject.AddRelativeProject("Zoo");
				foreach (MpsProject activity in new[] { farm, zoo })
				{
					app.Main.PageNewAndOpen(new NewPageProps(activity, activity == farm ? "Cats" : "Tiger", new Size(200, 100)), null).IsDirty = true;
					Assert.True(app.Main.PageSave());
				}
				Button tiger = new Button(app.Main, new Rectangle(20, 20, 100, 60), (Bitmap)null, "Tiger", SmartSymLayout.LabelOnlyCenter, null);
				Button cats = new Button(app.Main, new Rectangle(20, 20, 100, 60), (Bitmap)null, "Cats", SmartSymLayout.LabelOnlyCenter, null);
				Button dogs = new Button(app.Main, new Rectangle(200, 20, 100, 60), (Bitmap)null, "Dogs", SmartSymLayout.LabelOnlyCenter, null);
				app.NewPage(zoo, "Dogs", tiger);
				app.Atlas.SetMode(ApplicationMode.Design);

				// Each button's Edit Actions: Page Popup > OpenPopup (Tiger's, on the page Dogs in Zoo: OpenPage), whose browser,
				// the page dialog, finds the page and opens it; then Cats' and Dogs' on Home in Farm.
				foreach (Button button in new[] { tiger, cats, dogs })
				{
					if (button == cats)
					{
						Menu(app, "&File", "&Save Page"); // Dogs, with Tiger's script
						app.NewPage(farm, "Home", cats, dogs);
					}
					app.Window.DesignModeHandler.SelectionAdd(button, false, true);
					Modal.WhenShown<ScriptEditor>(editor =>
					{
						bool picked = false;
						Modal.WhenShown<OpenPage>(dialog =>
						{
							ShellWindow.Named<PageBrowser>(dialog, "_browserCtrl").OpenSearch(button.Text);
							ShellWindow.All<WinSearchResultList>(dialog).Single().ListView.Items.First.Selected = true;
							Modal.Click(dialog, "_openBtn");
							picked = true;
						});
						ScriptEditorCategoryControl pagePopup = ShellWindow.All<ScriptEditorCategoryControl>(editor).Single(c => c.Text == "Page Popup");
						MouseEventArgs press = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
						ShellWindow.Raise(pagePopup, "OnMouseDown", press);
						ShellWindow.Raise(pagePopup, "OnMouseUp", press);
						ActionPopupMenu menu = ShellWindow.Field<ActionPopupMenu>(editor, "_actionMenu");
						List<ActionMenuItem> items = (List<ActionMenuItem>)typeof(PelteMex.ActionMenu.ActionMenu).GetField("_items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
						int action = items.FindIndex(item => item.Name.StartsWith(button == tiger ? "OpenPage(" : "OpenPopup("));
						for (int i = 0; i <= action; i++)
							menu.DoKeyDown(new KeyEventArgs(Keys.Down));
						menu.DoKeyDown(new KeyEventArgs(Keys.Return));
						ShellWindow.WaitFor(() => picked);
						Modal.Click(editor, "_saveBtn");
					});
					DvSplitButton edit = ShellWindow.All<DvSplitButton>(app.Atlas.PropertyPane).Single(b => b.Name == "buttonEdit");
					MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 5, edit.Height / 2, 0);
					ShellWindow.Raise(edit, "OnMouseDown", click);
					ShellWindow.Raise(edit, "OnMouseUp", click);
				}
				// the paths from the page the script is on, one up to Zoo, one up to Farm, the other on to Zoo, read back as written
				Assert.Equal(@"OpenPage(""..\\Tiger"")", tiger.Events[ScriptEventType.Selected].Trim());
				Assert.Equal(@"OpenPopup(""..\\Cats"")", cats.Events[ScriptEventType.Selected].Trim());
				Assert.Equal(@"OpenPopup(""..\\..\\Zoo\\Dogs"")", dogs.Events[ScriptEventType.Selected].Trim());

				// In Run each button opens its page as a pop-up, above Home.
				RunAndClick(app, "Cats");
				Assert.Equal("Cats", app.Main.TopPage.Name);
				app.Click(app.Main.CurrentPage.Children.OfType<Button>().Single(b => b.Text == "Dogs"));
				Assert.Equal("Dogs", app.Main.TopPage.Name);
				Assert.True(app.Main.TopPage.OpenAsPopup);
				// and Tiger's on the pop-up Dogs opens Tiger, from Dogs in Zoo, as the page under it
				app.Click(app.Main.TopPage.Children.OfType<Button>().Single(b => b.Text == "Tiger"));
				Assert.Equal("Tiger", app.Main.CurrentPage.Name);
			}
		}

		[Fact]
		public void AMacroImportedFromAFileIsListedInTheMacrosEditorAndCalledFromAScript()
		{
			using (AtomApp app = new AtomApp())
			{
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", app.Scripted(20, 20, "Twice", "doubled = Double(21)"));
				string file = Path.Combine(app.Dir, "Double.xml");
				File.WriteAllText(file, "<macro name=\"Double\" desc=\"twice\"><param name=\"n\" desc=\"a number\" /><script><![CDATA[RETURN n * 2]]></script></macro>");
				List<string> listed = new List<string>();
				var actions = new Dictionary<string, Action<Form>>
				{
					["MacrosEditor"] = editor =>
					{
						ShellWindow.Named<ToolStrip>(editor, "_toolStripSide").Items["_importBtn"].PerformClick();
						listed.AddRange(ShellWindow.Named<ListView>(editor, "_macroList").Items.Cast<ListViewItem>().Select(i => i.Text));
						editor.Close();
					},
					["DialogForm"] = dialog => OpenFile(dialog, file)
				};
				using (new DialogDriver(actions))
					Menu(app, "&Project", "&Macros...");

				Assert.Equal(new[] { "Double" }, listed);
				RunAndClick(app, "Twice");
				Assert.Equal(42.0, Convert.ToDouble(app.Var("doubled")));
			}
		}

		[Fact]
		public void AMacrosScriptEditorIgnoresCtrlEAndTakesATypedFontSize()
		{
			using (AtomApp app = new AtomApp())
			{
				float size = 0;
				Form scriptEditor = null;
				var actions = new Dictionary<string, Action<Form>>
				{
					["MacrosEditor"] = editor =>
					{
						ShellWindow.Named<ToolStrip>(editor, "_toolStripSide").Items["_addMacroBtn"].PerformClick();
						editor.Close();
					},
					["MacroProperties"] = properties =>
					{
						ShellWindow.Named<System.Windows.Forms.TextBox>(properties, "_name").Text = "Twice";
						Modal.Click(properties, "_okButton");
					},
					["ScriptEditor"] = editor =>
					{
						// A macro has no events: Ctrl+E does nothing there.
						scriptEditor = editor;
						PelteMex.AseCodeEditor.ICodeEditor code = ShellWindow.Field<PelteMex.AseCodeEditor.ICodeEditor>(editor, "_codeWinHost");
						try
						{
							ShellWindow.Raise(code.WinControl, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.E));
							ShellWindow.Named<ToolStrip>(editor, "_toolStrip").Items["_optionsButton"].PerformClick();
							size = code.Font.Size;
						}
						finally
						{
							editor.Close();
						}
					},
					["ScriptOptionsEditor"] = options =>
					{
						// The user types a size the list doesn't offer, which leaves no item chosen.
						System.Windows.Forms.ComboBox sizes = ShellWindow.Named<System.Windows.Forms.ComboBox>(options, "_fontSizeList");
						sizes.SelectedIndex = -1;
						sizes.Text = "13";
						Modal.Click(options, "_okBtn");
					}
				};
				using (new DialogDriver(actions))
					Menu(app, "&Project", "&Macros...");
				// The macros editor leaves its script editor undisposed; under Mono its finalizer throws at exit.
				scriptEditor?.Dispose();
				Assert.Equal(13f, size);
			}
		}

		[Fact]
		public void TheScriptConsolePausesAClickedScriptStepsItAndShowsItsVariables()
		{
			using (AtomApp app = new AtomApp())
			{
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", app.Scripted(20, 20, "Go", "x = 1\r\ny = x + 1"));
				Menu(app, "&Tools", "Script &Console");
				ScriptConsole console = Application.OpenForms.OfType<ScriptConsole>().Single();
				ToolStrip debug = ShellWindow.Named<ToolStrip>(console, "debugToolStrip");
				debug.Items["breakNewTaskButton"].PerformClick();
				try
				{
					Menu(app, "&Edit", "&Run");
					AtomApp.Press(app.Window, AtomApp.Middle(app.Main.CurrentPage.Children.OfType<Button>().Single()));
					ShellWindow.WaitFor(() => debug.Items["stepOverButton"].Enabled);
					Assert.StartsWith("Paused in event", ShellWindow.Named<StatusStrip>(console, "statusStrip1").Items["statusLabel"].Text);

					// One step runs line 1; the variables tab, open, then shows x.
					TabControl tabs = ShellWindow.Named<TabControl>(console, "inspectionTabControl");
					tabs.SelectedTab = tabs.TabPages["variablesTabPage"];
					debug.Items["stepOverButton"].PerformClick();
					ShellWindow.WaitFor(() => app.Var("x") != null);
					DataGridView variables = ShellWindow.Named<DataGridView>(console, "variablesGridView");
					Assert.Contains(variables.Rows.Cast<DataGridViewRow>(), r => "x".Equals(r.Cells["Name"].Value) && "1".Equals(r.Cells["Value"].FormattedValue));
					// Each variable is one row: no blank row comes with an added one.
					Assert.DoesNotContain(variables.Rows.Cast<DataGridViewRow>(), r => string.IsNullOrEmpty(r.Cells["Name"].FormattedValue as string));

					debug.Items["goButton"].PerformClick();
					ShellWindow.WaitFor(() => app.Var("y") != null);
					Assert.Equal(2.0, Convert.ToDouble(app.Var("y")));
				}
				finally
				{
					debug.Items["breakNewTaskButton"].PerformClick();
					console.Close();
				}
			}
		}

		[Fact]
		public void ANumberVariableWithoutLimitsIsSavedFromItsAdvancedProperties()
		{
			using (AtomApp app = new AtomApp())
			{
				// a variable the project file made read-only stays so through OK in its advanced properties
				app.Window.ProjectManager.RootProject.VariableStore.AddVariable(new MpsVariable("score", new PelteMex.AseCore.Ast.AseSingleVar(3.0), MpsVarFlags.ReadOnly));
				var actions = new Dictionary<string, Action<Form>>
				{
					["VariableEditor"] = editor =>
					{
						ShellWindow.Named<ToolStrip>(editor, "_toolStrip").Items["_tsAddRowButton"].PerformClick();
						DataGridView grid = ShellWindow.Named<DataGridView>(editor, "_dataGrid");
						grid.EditingControl.Text = "lives";
						grid.EndEdit();
						DataGridViewRow row = grid.Rows[grid.Rows.Count - 1];
						row.Cells["_typeColumn"].Value = PelteMex.AseCore.Ast.AseValueType.Number;
						// More... in the row's Advanced cell, then OK there with Limit Values left off.
						int more = grid.Columns["_advancedColumn"].Index;
						foreach (DataGridViewRow each in grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).ToList())
							typeof(DataGridView).GetMethod("OnCellMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
								.Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(more, each.Index, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
						Modal.Click(editor, "_doneButton");
					},
					["ScriptVariableEditorAdv"] = adv => Modal.Click(adv, "_okButton")
				};
				List<string> seen;
				using (DialogDriver driver = new DialogDriver(actions))
				{
					Menu(app, "&Project", "&Variables...");
					seen = driver.Seen;
				}

				Assert.Equal(new[] { "VariableEditor", "ScriptVariableEditorAdv", "ScriptVariableEditorAdv" }, seen);
				MpsVariable lives = app.Window.ProjectManager.RootProject.VariableStore.ToArray().Single(v => v.Name == "lives");
				Assert.Equal(PelteMex.AseCore.Ast.AseValueType.Number, lives.Type);
				Assert.Equal(MpsVarFlags.ReadOnly, app.Window.ProjectManager.RootProject.VariableStore.ToArray().Single(v => v.Name == "score").Flags);
			}
		}

		/// <summary>
		/// Project > Generate Pages with a settings file of the given database and culture whose pages come
		/// from the project's page Template; gives what the message at the end of the run says.
		/// </summary>
		private static string GeneratePages(AtomApp app, string provider, string culture)
		{
			string settings = Path.Combine(app.Dir, "Generate.xml");
			File.WriteAllText(settings, "<PageGeneratorSettings><HierarchyName>Core</HierarchyName><DbProviderType>" + provider + "</DbProviderType>" +
				"<DbConnectString>Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content.xml") + "</DbConnectString>" +
				"<TargetCulture>" + culture + "</TargetCulture><TargetAgeRange>Child</TargetAgeRange><TargetZone>US</TargetZone>" +
				"<DefaultTemplateSettings><TemplatePath>Template</TemplatePath></DefaultTemplateSettings></PageGeneratorSettings>");
			string said = null;
			var actions = new Dictionary<string, Action<Form>>
			{
				["DialogForm"] = dialog => OpenFile(dialog, settings),
				["ProgressDlg"] = progress => { },
				["MessageBoxForm"] = box =>
				{
					said = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
					box.Close();
				}
			};
			using (new DialogDriver(actions))
			{
				Menu(app, "&Project", "&Generate Pages...");
				ShellWindow.WaitFor(() => said != null);
			}
			ShellWindow.WaitFor(() => app.Atlas.Enabled);
			return said;
		}

		private static string[] Pages(AtomApp app)
		{
			MpsRootProject root = app.Window.ProjectManager.RootProject;
			return Enumerable.Range(0, root.Count).Select(i => root[i]).OfType<MpsPage>().Select(p => p.Name).OrderBy(n => n).ToArray();
		}

		[Fact]
		public void GeneratedPagesAreNamedByTheCulturesLabelsAndADesignScriptsChildPagesGetTheirs()
		{
			using (AtomApp app = new AtomApp())
			{
				// The template's design script, written through the page's Edit Actions on the Design event, which
				// the event menu lists, with no script yet, for a power user alone: it labels each page with its node
				// and asks for two child pages of the first node, the second without a name (it gets the default one).
				app.NewPage(app.Window.ProjectManager.RootProject, "Template");
				app.Atlas.SetMode(ApplicationMode.Design);
				List<string> events = null;
				Action<bool> writeDesignScript = write => Modal.WhenShown<ScriptEditor>(editor =>
				{
					ToolStripDropDownButton menu = ShellWindow.Field<ToolStripDropDownButton>(editor, "_eventMenu");
					menu.ShowDropDown();
					events = menu.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToList();
					if (!write)
					{
						menu.HideDropDown();
						editor.Close();
						return;
					}
					Rectangle design = menu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "System Event: " + ScriptEventType.Design).Bounds;
					MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, design.X + 5, design.Y + design.Height / 2, 0);
					foreach (string handler in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
						ShellWindow.Raise(menu.DropDown, handler, click);
					Clipboard.SetText("NewLabel(\"node\", ToString(PageNodeID))\r\nIF PageNodeID = 1\r\nChildPages[1][\"PageName\"] = \"Apple\"\r\n" +
						"ChildPages[1][\"NodeId\"] = 4\r\nChildPages[2][\"NodeId\"] = 5\r\nEND");
					ShellWindow.Raise(ShellWindow.Field<CodeWinHost>(editor, "_codeWinHost"), "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.V));
					Modal.Click(editor, "_saveBtn");
				});
				writeDesignScript(false);
				EditActions(app);
				Assert.Equal(new[] { "PageClose", "PageOpen" }, events.Where(e => e.StartsWith("System Event: ")).Select(e => e.Substring(14)));
				FieldInfo privilege = typeof(LWDataManager).GetField("_privilegeLevel", BindingFlags.Static | BindingFlags.NonPublic);
				object user = privilege.GetValue(null);
				privilege.SetValue(null, 1);
				try
				{
					writeDesignScript(true);
					EditActions(app);
					Assert.Contains("System Event: " + ScriptEventType.Design, events);
					Assert.True(app.Main.PageSave());
					Assert.StartsWith("Page generation completed!\r\nA total of 5 pages", GeneratePages(app, "PelteMex.Stubs.ContentDb", "es-ES"));
				}
				finally
				{
					privilege.SetValue(null, user);
				}

				Assert.Equal(new[] { "Animales", "Apple", "Comida", "Keyboard", "Template", "UnnamedPage_3" }, Pages(app));
				List<string> shown = new List<string>();
				for (DvTreeNode node = app.Atlas.ProjectTree.ProjectRootTreeNode.Children.First; node != null; node = node.Next)
					shown.Add(node.Text);
				Assert.Equal(Pages(app), shown.OrderBy(n => n));
				Page apple = app.Main.PageOpen("Apple");
				Assert.Equal("4", apple.Children.OfType<PelteMex.Atom.Label>().Single().Text);
			}
		}

		[Fact]
		public void AnElementWithoutATextInTheCultureGivesItsPageTheNodesName()
		{
			using (AtomApp app = new AtomApp())
			{
				app.NewPage(app.Window.ProjectManager.RootProject, "Template");
				GeneratePages(app, "PelteMex.Stubs.ContentDb", "fr-FR");
				Assert.Equal(new[] { "Keyboard", "Template", "Topic Animals", "Topic Food" }, Pages(app));
			}
		}

		[Fact]
		public void PageGenerationWhoseDatabaseFailsSaysWhyAndLeavesTheWindowUsable()
		{
			using (AtomApp app = new AtomApp())
				Assert.Equal("Unable to connect database.", GeneratePages(app, "No.Such.Provider", "en-US"));
		}
	}
}
