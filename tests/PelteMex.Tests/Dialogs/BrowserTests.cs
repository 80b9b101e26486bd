/*
 * Drives the program's browser and editor dialogs as a user would and checks what they leave in
 * the opened data store. Each test first opens the data through SettingsTests.OpenData, then
 * builds a form, shows it and works its controls. Dialogs that a click opens modally are answered
 * by a DialogDriver, which matches them by class name and records the order in which they
 * appeared. These tests share the "Started program" collection, so they run against the same
 * started program and its store.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.CoreDialogs;
using PelteMex.Dialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Tests.Start;
using PelteMex.Tests.Licensing;
using PelteMex.Tests.Shell;
using Xunit;

namespace PelteMex.Tests.Dialogs
{
	[Collection("Started program")]
	public class BrowserTests
	{
		[Fact]
		public void BrowserWindowOpensTheDictionaryAndSymbolManagers()
		{
			// The Browser constructors below are given the data opened here; the null second
			// argument means no application manager is passed, unlike the later tests.
			SettingsTests.OpenData();
			using (Browser dictionary = new Browser(SearchType.Vocabulary, null))
			using (Browser symbols = new Browser(SearchType.Symbol, null))
			{
				Assert.Equal("Dictionary Manager", dictionary.Text);
				Assert.Equal("Symbol Manager", symbols.Text);
				// Each Browser holds exactly one BrowserCtrlBase, and its concrete type follows
				// the SearchType it was given.
				Assert.IsType<DictionaryBrowser>(dictionary.Controls.OfType<BrowserCtrlBase>().Single());
				Assert.IsType<SymbolBrowser>(symbols.Controls.OfType<BrowserCtrlBase>().Single());

				symbols.Show();   // loading goes to the top: the symbol categories
				// Showing the form fills the list, so a count above zero means the load ran.
				Assert.True(symbols.Controls.OfType<BrowserCtrlBase>().Single().LvItems.Count > 0);
			}
		}

		[Fact]
		public void ATagAddedInEditTagsGoesOnTheStockSymbolFoundByTheSearchBox()
		{
			SettingsTests.OpenData();
			using (Browser symbols = new Browser(SearchType.Symbol, StartedProgram.AppMngr))
			{
				symbols.Show();
				// The tag test acts on this control: the search fills its LvItems, and
				// TrySelectItem sets the symbol that Edit Tags works on.
				BrowserCtrlBase browser = symbols.Controls.OfType<BrowserCtrlBase>().Single();
				// the search box is wide enough to type into, and finds the stock symbol
				ToolStripTextBox box = ShellWindow.All<ToolStrip>(symbols).SelectMany(t => t.Items.OfType<ToolStripTextBox>()).Single();
				Assert.True(box.Width >= 100, "search box " + box.Width + " px wide");
				browser.OpenSearch("apple");
				// The Single with a predicate fails unless exactly one row reads "apple", and the
				// row's Tag must be a SearchResult so its symbol can be selected and checked
				// afterwards.
				SearchResult apple = Assert.IsType<SearchResult>(Assert.Single(Enumerable.Range(0, browser.LvItems.Count).Select(i => browser.LvItems[i]), i => i.Text == "apple").Tag);
				browser.TrySelectItem(apple.ResultObject);

				LinkLabel editTags = ShellWindow.All<LinkLabel>(symbols).Single(l => l.Text == "Edit Tags...");
				// The keys are form class names. Clicking _addTagButton in EditTagsForm opens
				// TagRequestList from inside that action, so the second answer runs while the
				// first dialog is still up.
				Dictionary<string, Action<Form>> answers = new Dictionary<string, Action<Form>>
				{
					["EditTagsForm"] = form => { DialogDriver.Click(form, "_addTagButton"); DialogDriver.Click(form, "_okButton"); },
					["TagRequestList"] = form => { DialogDriver.Type(form, "_comboBox", "crunchy"); DialogDriver.Click(form, "okButton"); }
				};
				using (DialogDriver driver = new DialogDriver(answers))
				{
					// LinkClicked is raised through the protected OnLinkClicked, which reaches the
					// same handler a real click does. Modal dialogs opened by that handler block
					// here until the driver answers them.
					typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
						.Invoke(editTags, new object[] { new LinkLabelLinkClickedEventArgs(editTags.Links[0]) });
					// Seen lists dialogs in the order they were noticed, so this checks both that
					// the nested dialog opened and that it opened second.
					Assert.Equal(new[] { "EditTagsForm", "TagRequestList" }, driver.Seen);
				}
				// The typed name "crunchy" ends up as a tag under Generic:Custom on the symbol's
				// default sense.
				Assert.Contains(apple.ResultSymbol.DefaultSense.Tags, t => t.TagCore.GetCompositeName() == "Generic:Custom\\crunchy");
			}
		}

		[Fact]
		public void AWordSwitchedToAPartOfSpeechWithoutFormsIsSavedWithoutTheFormsOfTheFirst()
		{
			SettingsTests.OpenData();
			using (VocabularyEditor editor = new VocabularyEditor(new List<Charity.TagCore>()))
			{
				editor.Show();
				ShellWindow.All<TextBox>(editor).Single(t => t.Name == "_wordTextBox").Text = "goose";
				ComboBox pos = ShellWindow.All<ComboBox>(editor).Single(c => c.Name == "_posComboBox");
				// The part of speech is picked by its readable name, first Noun and then
				// Interjection. The switch through Noun comes first so the word has noun forms to
				// lose.
				pos.SelectedIndex = pos.FindStringExact(CultureBoss.GetReadablePartOfSpeech(PartOfSpeech.Noun));
				pos.SelectedIndex = pos.FindStringExact(CultureBoss.GetReadablePartOfSpeech(PartOfSpeech.Interjection));
				DialogDriver.Click(editor, "_okButton");
				Assert.Equal(PartOfSpeech.Interjection, editor.ModelParteme.POS);
				// Null, rather than the noun's irregular forms, shows the forms of the first part
				// of speech were not carried over to the saved word.
				Assert.Null(editor.ModelParteme.Irregulars);
			}
		}

		[Fact]
		public void GenericTagsAllRemovedInTheSymbolDataEditorAreGoneFromItsList()
		{
			SettingsTests.OpenData();
			// The editor starts with exactly one generic tag, so its single row is the first row
			// of _tagListView.
			List<Charity.TagCore> tags = new List<Charity.TagCore> { Charity.TagBoss.Instance.GetTagCore("Generic:Custom") };
			using (Bitmap picture = new Bitmap(32, 32))
			using (SymbolDataEditor editor = new SymbolDataEditor(picture, new List<string> { "kite" },
				new List<Charity.TagCore> { Charity.TagBoss.Instance.GetTagCore("Cat:Imported Symbols") }, tags, PartOfSpeech.Noun))
			{
				editor.Show();
				ShellWindow.All<ListView>(editor).Single(l => l.Name == "_tagListView").Items[0].Selected = true;
				DialogDriver.Click(editor, "_removeTagButton");
				DialogDriver.Click(editor, "_okButton");
				// Removing the only row and pressing OK must leave the editor's generic tag list
				// empty, not merely the visible list.
				Assert.Empty(editor.GenericTagCoreList);
			}
		}

		[Theory]
		[InlineData("okapi", null, 1)]
		// an animated GIF of three frames: each frame is an image of the symbol
		[InlineData("zebra", "R0lGODlhAgACAPAAAP8AAAAAACH5BAAUAAAAIf8LTkVUU0NBUEUyLjADAQAAACwAAAAAAgACAAACAoRRACH5BAAUAAAALAAAAAACAAIAgAAA/wAAAAIChFEAIfkEABQAAAAsAAAAAAIAAgCAAP8AAAAAAgKEUQA7", 3)]
		public void ImportingAnImageFromTheSymbolTasksAddsASymbolTheLibraryFinds(string name, string gif, int images)
		{
			SettingsTests.OpenData();
			// Each run uses a new temp folder, and the file is named after the symbol, so the
			// imported symbol can be looked up by that name. With no GIF given, a blank 32 by 32
			// PNG is written, which should give one image.
			string image = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"))).FullName, name + (gif == null ? ".png" : ".gif"));
			if (gif != null)
				File.WriteAllBytes(image, Convert.FromBase64String(gif));
			else
				using (Bitmap bitmap = new Bitmap(32, 32))
					bitmap.Save(image, ImageFormat.Png);
			// Before the import the store has no symbol of this name, so the later lookup proves
			// the import added it.
			Assert.Null(LWDataManager.LanguageManager.GetExactSymbolRefList(name));
			using (Browser symbols = new Browser(SearchType.Symbol, StartedProgram.AppMngr))
			{
				symbols.Show();
				LinkLabel import = ShellWindow.All<LinkLabel>(symbols).Single(l => l.Text == "Import Symbol...");
				// The user types the image's path into the file dialog and presses Open.
				Action<Form> pick = form =>
				{
					// The path is typed into the editable combo box of the file dialog, which is
					// the first one with DropDown style.
					ShellWindow.All<ComboBox>(form).First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = image;
					// The ampersand that marks the mnemonic is stripped before the button's text
					// is compared with "Open".
					ShellWindow.All<Button>(form).Single(b => b.Text.Replace("&", "") == "Open").PerformClick();
				};
				using (DialogDriver driver = new DialogDriver(new Dictionary<string, Action<Form>> { ["DialogForm"] = pick }))
				{
					typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
						.Invoke(import, new object[] { new LinkLabelLinkClickedEventArgs(import.Links[0]) });
					Assert.Equal(new[] { "DialogForm" }, driver.Seen);
				}
			}
			// The symbol is looked up after the browser is disposed, so it must be in the store
			// itself. The expected image count is 1 for the PNG and 3 for the GIF.
			SymbolReference found = Assert.Single(LWDataManager.LanguageManager.GetExactSymbolRefList(name));
			Assert.NotNull(found.GetNativeImage(0));
			Assert.Equal(images, found.NumImages);
		}
	}
}
