/*
 * Drives the started program's designer through its symbol panel, checks which symbols end up on
 * page buttons, and starts the program again to check that legacy component files in the user
 * templates folder become gadget files. The symbol tests each use a new AtomApp project. They add
 * words to a user library with AddSymbol, then call ChooseSymbol, which runs the panel's search
 * and leaves the found symbol selected with the add-button tool active. That order matters,
 * because Enter or a click on a button places whatever symbol is selected at that moment. The
 * gadget test works on real files and removes them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Charity;
using PelteMex.AppManager;
using PelteMex.Atlas;
using PelteMex.Atom;
using PelteMex.LWData;
using PelteMex.Tests.Atom;
using PelteMex.WinControls;
using PelteMex.Tests.Licensing;
using ProjectSys;
using Xunit;
using Button = PelteMex.Atom.Button;

namespace PelteMex.Tests.AppCore
{
	/// <summary>
	/// The designer's symbol panel and gadgets in the started program: a symbol put on a button,
	/// and legacy components turned into gadgets when the program starts.
	/// </summary>
	[Collection("Started program")]
	public class SymbolAndGadgetTests
	{
		/// <summary>Adds a symbol to the user's own library, as the symbol browser adds one.</summary>
		private static void AddSymbol(string label)
		{
			LanguageBoss language = LWDataManager.LanguageManager;
			// Every call passes the same library file and names, so a test that adds two words
			// still expects the panel's search to find both.
			SymbolDataManager library = language.AddUserLibrary("Fruit.library", "Fruit", "Custom", "test");
			// The small bitmap is only the symbol's picture. The label is the word that
			// ChooseSymbol later searches for, and it is passed with one Generic:Custom tag and
			// the noun part of speech.
			language.AddSymbol(library, new Bitmap(6, 6), new List<string> { label },
				new List<TagCore> { TagBoss.Instance.GetTagCore("Generic:Custom") }, PartOfSpeech.Noun);
		}

		/// <summary>Searches the symbol panel for the word: its symbol is chosen, and with it the add-button tool.</summary>
		private static DvListView ChooseSymbol(AtomApp app, string word)
		{
			SymbolTool panel = PelteMex.Tests.SymbolEditor.EditorDriver.Find<SymbolTool>(app.Atlas);
			// Controls are found by name, nested controls included, and the [0] index throws if a
			// name is absent, so a renamed control fails here.
			panel.Controls.Find("_searchTB", true)[0].Text = word;
			((System.Windows.Forms.Button)panel.Controls.Find("_searchBtn", true)[0]).PerformClick();
			DvListView list = ((WinSymToolListView)panel.Controls.Find("_searchResultList", true)[0]).ListView;
			// The search must leave exactly one item selected and must switch the designer to the
			// add-button tool. Both are preconditions for the callers' Enter key or click.
			Assert.Equal(1, list.SelectedItems.Count);
			Assert.Equal(DesignToolType.AddButton, app.Window.DesignModeHandler.CurrentTool);
			return list;
		}

		[Fact]
		public void ASymbolChosenInTheSymbolPanelGoesOntoTheBlankButton()
		{
			using (AtomApp app = new AtomApp())
			{
				AddSymbol("kiwi");
				Button blank = new Button(app.Main, new Rectangle(10, 10, 100, 80));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", blank);
				// The button is built with only an owner and a rectangle and must start blank, so
				// the later change can only come from the chosen symbol.
				Assert.True(blank.IsBlankButton());

				DvListView list = ChooseSymbol(app, "kiwi");
				// the main window's tool bar shows the tool the panel chose
				Assert.True(PelteMex.Tests.Titan.ToolbarTests.Button(app, DesignToolType.AddButton).Checked);
				// Enter on the chosen symbol does what a double click does
				list.OnKeyDown(new KeyEventArgs(Keys.Enter));
				Assert.False(blank.IsBlankButton());
				Assert.NotNull(blank.SymbolRef);
			}
		}

		[Fact]
		public void ACategoryDoubleClickedInTheSymbolPanelShowsItsStockSymbols()
		{
			using (AtomApp app = new AtomApp())
			{
				app.NewPage(app.Window.ProjectManager.RootProject, "Home");
				SymbolTool panel = PelteMex.Tests.SymbolEditor.EditorDriver.Find<SymbolTool>(app.Atlas);
				((System.Windows.Forms.Button)panel.Controls.Find("_homeBtn", true)[0]).PerformClick();
				// The home button fills the same result list that searches use, here with
				// categories. Single throws unless exactly one item reads Food.
				DvListView list = ((WinSymToolListView)panel.Controls.Find("_searchResultList", true)[0]).ListView;
				DvListViewItem food = Enumerable.Range(0, list.Items.Count).Select(i => list.Items[i]).Single(i => i.Text == "Food");
				// the first click of the double click chooses the category, the second opens it
				food.Selected = true;
				// The event's position is 0,0, so the item opened is the one selected above rather
				// than one found by hit testing.
				list.OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
				List<string> symbols = Enumerable.Range(0, list.Items.Count).Select(i => list.Items[i].Text).ToList();
				// apple must appear and dog must not, which shows the list now holds the Food
				// category's contents rather than every stock symbol.
				Assert.Contains("apple", symbols);
				Assert.DoesNotContain("dog", symbols);
			}
		}

		[Fact]
		public void ASymbolDroppedOnAButtonThatHasOneAsksFirstAndCancelKeepsTheOldOne()
		{
			using (AtomApp app = new AtomApp())
			{
				AddSymbol("lime");
				AddSymbol("pear");
				Button button = new Button(app.Main, new Rectangle(10, 10, 100, 80));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", button);
				ChooseSymbol(app, "lime").OnKeyDown(new KeyEventArgs(Keys.Enter));
				// The lime identifier is kept so later checks can tell whether the pear symbol
				// replaced it.
				string lime = button.SymbolRef.Identifier;

				ChooseSymbol(app, "pear");
				// The lambda below captures answer, so changing this variable later changes which
				// dialog button the next click presses.
				string answer = "Cancel";
				Dictionary<string, Action<Form>> answers = new Dictionary<string, Action<Form>>();
				// The answer clicks the first Windows Forms button whose text equals answer at
				// that moment. First throws if the form has no such button.
				answers["Form"] = form => form.Controls.OfType<System.Windows.Forms.Button>().First(b => b.Text == answer).PerformClick();
				using (DialogDriver driver = new DialogDriver(answers))
				{
					// the add-button tool drops the chosen symbol where the button is clicked
					app.Click(button);
					// Exactly one dialog was seen, and after Cancel the button still holds the
					// lime symbol.
					Assert.Equal(new[] { "Form" }, driver.Seen);
					Assert.Equal(lime, button.SymbolRef.Identifier);

					// With Replace, the same click now replaces the symbol. The check only shows
					// that it differs from lime.
					answer = "Replace";
					app.Click(button);
					Assert.NotEqual(lime, button.SymbolRef.Identifier);
				}
			}
		}

		[Fact]
		public void ALegacyComponentBecomesAGadgetWhenTheProgramStarts()
		{
			// The folder comes from the started program's strings. The GUID in the name keeps
			// these files apart from any others in that folder.
			string templates = StartedProgram.Atlas.AppStrings[(int)AppString.UserTemplatesDir];
			string name = "Hello" + Guid.NewGuid().ToString("N");
			string dvc = Path.Combine(templates, name + ".dvc");
			string gadget = Path.Combine(templates, name + ".bpg");
			// a legacy component file is gzipped XML
			void Write(string path, string fields)
			{
				// The nested usings dispose the writer first, which flushes it into the gzip
				// stream, and that stream finishes its data before the file closes.
				using (FileStream file = File.Create(path))
				using (GZipStream zip = new GZipStream(file, CompressionMode.Compress))
				using (StreamWriter writer = new StreamWriter(zip))
					writer.Write("<Component><name value=\"Hello\" />" + fields + "<componentType class=\"PelteMex.Atom.Button\" key=\"button\">"
						+ "<button name=\"Hello\"><atomOpen><atom name=\"Hello\"><boundingBox X=\"0\" Y=\"0\" Width=\"120\" Height=\"60\" /></atom></atomOpen></button>"
						+ "</componentType></Component>");
			}
			// Description and author written here are later read back as the gadget's Description
			// and CreatedBy properties.
			Write(dvc, "<description value=\"A greeting\" /><author value=\"Ann\" /><dateCreated value=\"2010-05-01\" />");
			// one with an empty date becomes a gadget too
			string undated = Path.Combine(templates, name + "Undated.dvc");
			// Undated is added before the extension, so its gadget is expected under name +
			// Undated.bpg.
			Write(undated, "<dateCreated value=\"\" />");

			// Opening the program with no arguments is what converts the files. The outer finally
			// closes it again before the files are deleted.
			PelteMex.Atlas.Atlas atlas = StartedProgram.Open(new string[0]);
			try
			{
				// The dated .dvc must be gone after start, and the undated one's gadget must
				// exist.
				Assert.False(File.Exists(dvc));
				Assert.True(File.Exists(Path.Combine(templates, name + "Undated.bpg")));
				MpsManager gadgetFile = new MpsManager();
				// Open must succeed, and the gadget file is closed in its own finally even when a
				// property check fails.
				Assert.True(gadgetFile.Open(gadget));
				try
				{
					ContentPropertyList props = gadgetFile.RootProject.Properties;
					Assert.Equal("A greeting", props[ContentPropertyList.Type.Description]);
					Assert.Equal("Ann", props[ContentPropertyList.Type.CreatedBy]);
					// The first gadget loads against the design manager's tool window and must
					// come back as a Button sized 120 by 60, as in the XML's bounding box.
					PelteMex.Atom.Atom button = gadgetFile.RootProject.FirstGadget().LoadGadget(atlas.AppMngr.DesignManager.ToolMainWnd);
					Assert.IsType<Button>(button);
					Assert.Equal(new Size(120, 60), button.BoundingBox.Size);
				}
				finally
				{
					gadgetFile.Close();
				}
			}
			finally
			{
				StartedProgram.Close(atlas);
				File.Delete(gadget);
				File.Delete(undated);
				File.Delete(Path.Combine(templates, name + "Undated.bpg"));
			}
		}
	}
}
