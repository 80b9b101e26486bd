/*
 * Drives labels and the message window of a started program along the paths a user takes, then
 * reads their text back as plain text or as markup. Most tests build a page, save it with NewPage,
 * close every page and open it again, so the controls checked are the ones loaded from the page
 * file and not the objects built here. The Use mode is set before typing. Input arrives as raised
 * OnKeyPress and mouse events, or as clicks on buttons whose scripts change a setting, symbolate,
 * desymbolate or undo.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PelteMex.Tests.Licensing;
using Form = System.Windows.Forms.Form;
using ListView = System.Windows.Forms.ListView;
using ListViewItem = System.Windows.Forms.ListViewItem;
using KeyPressEventArgs = System.Windows.Forms.KeyPressEventArgs;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// Rich text with symbols over words, in labels and in the message window.
	/// </summary>
	[Collection("Started program")]
	public class TextTests
	{
		[Fact]
		public void ALabelKeepsItsStylesAndSymbolWordsThroughThePageFile()
		{
			using (AtomApp app = new AtomApp())
			{
				Label label = new Label(app.Main, "", app.Main.GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Top, new Rectangle(10, 10, 300, 100));
				// In this markup {:b} and {:b-} turn bold on and off, a doubled brace is a literal
				// brace, and a button tag shows its label as plain text, with a backslash-escaped
				// quote kept inside the label; the plain reading expected below follows from these
				// rules.
				label.SetMarkupText("I like {:b}red{:b-} {{and} {:button label='kiwis' symbol=''} {:slotButton label='Bob\\'s cat' symbol='' slot='pet' value='cat'}", SymbolateType.Never);
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", label);
				// Closing every page before PageOpen makes the assertions read what the page file
				// held, not the label still in memory.
				app.Main.PageCloseAll(false, false);

				Label loaded = Assert.IsType<Label>(app.Main.PageOpen("Home").Children[0]);
				Assert.Equal("I like red {and} kiwis Bob's cat", loaded.GetText(GetTextType.Plain, false, false, false));
				string markup = loaded.GetText(GetTextType.TextMarkup, true, false, false);
				Assert.Contains("{:b}red{:b-}", markup);
				Assert.Contains("{:button label='kiwis' symbol=''}", markup);
				// The escaped brace is written back doubled in markup, though plain text shows it
				// single.
				Assert.Contains("{{and}", markup);
			}
		}
	
		[Fact]
		public void ALabelThatDefersToTheSymbolsSettingFollowsItOnAndOffAgain()
		{
			using (AtomApp app = new AtomApp())
			{
				PelteMex.LWData.UserSettings settings = PelteMex.LWData.LWDataManager.Settings;
				// The setting is saved and forced off so the test starts with words, and it is
				// restored in finally because these settings are shared beyond this app.
				bool was = settings.GetBoolean("MsgWndUseSymbols", false);
				settings.SetBoolean("MsgWndUseSymbols", false);
				try
				{
					Label label = new Label(app.Main, "cat", app.Main.GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Top, new Rectangle(10, 10, 300, 60)) { SymbolMode = SymbolMode.Defer };
					// Children keep the order given here: 0 the label, 1 the message window, 2 the
					// button that turns symbols on, 3 the one that turns them off.
					Page page = app.PlayHome(label,
						new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 80, 300, 60), SymbolMode = SymbolMode.Defer },
						app.Scripted(10, 150, "Symbols", "SetBooleanSetting(\"MsgWndUseSymbols\", yes)"),
						app.Scripted(120, 150, "Words", "SetBooleanSetting(\"MsgWndUseSymbols\", no)"));
					// PlayHome hands back the reopened page, so both controls are taken from it
					// again before use.
					label = Assert.IsType<Label>(page.Children[0]);
					MessageWindow mw = Assert.IsType<MessageWindow>(page.Children[1]);
					mw.InsertText("dog");

					app.Click(page.Children[2]);
					// With the setting on, a Defer control shows "cat" as a button tag; with it
					// off the bare word returns, and the mode itself stays Defer, as the last two
					// checks show.
					Assert.Contains("{:button label='cat'", label.GetText(GetTextType.TextMarkup, false, false, false));
					Assert.Contains("{:button label='", mw.GetText(GetTextType.TextMarkup, false, false, false));
					app.Click(page.Children[3]);
					Assert.Equal("cat", label.GetText(GetTextType.TextMarkup, false, false, false));
					Assert.DoesNotContain("{:button", mw.GetText(GetTextType.TextMarkup, false, false, false));
					Assert.Equal(SymbolMode.Defer, label.SymbolMode);
					Assert.Equal(SymbolMode.Defer, mw.SymbolMode);
				}
				finally
				{
					settings.SetBoolean("MsgWndUseSymbols", was);
				}
			}
		}

		[Fact]
		public void ASentenceOfCommonWordsSpellChecksCleanAndAMisspellingGetsSuggestions()
		{
			using (AtomApp app = new AtomApp())
			{
				MessageWindow mw = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 150) };
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", mw);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				mw = Assert.IsType<MessageWindow>(app.Main.PageOpen("Home").Children[0]);
				app.Click(mw);
				// Each character goes through the key handler in turn, so the message window gets
				// the sentence as typed input; "aple" is its one misspelling.
				foreach (char c in "I want to eat the apples because I'm hungry. My friends were happy and we went home with an aple and a banana.")
					app.Raise("OnKeyPress", new KeyPressEventArgs(c));

				// only the misspelt word is offered for correction
				string[] suggested = null;
				// The driver runs the handler matching each form name shown, and its Seen list is
				// checked below to hold the correction menu exactly once, for the single misspelt
				// word.
				using (DialogDriver driver = new DialogDriver(new Dictionary<string, Action<Form>>
				{
					// the dialog shows the sentence in a window of its own
					["MainWndHost"] = form => { },
					["SpellCheckerMenu"] = form =>
					{
						// The suggestions are copied out before Ignore closes the menu, so the
						// assertion after the using block still has them.
						suggested = ((ListView)form.Controls.Find("_suggestionsList", true)[0]).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
						DialogDriver.Click(form, "_ignoreBtn");
					}
				}))
				{
					// the check ends with a message over the page, answered as a user clicks its OK: the
					// answer is posted to the window, as only the message's own wait dispatches then
					System.Threading.Timer poll = null;
					Action answer = null;
					answer = () =>
					{
						AtomMessageBox box = app.Main.TopPage as AtomMessageBox;
						if (box == null)
						{
							// The timer was made with an infinite period, so each Change arms one
							// more try 50 ms later, repeated until the message box is the top
							// page.
							poll.Change(50, System.Threading.Timeout.Infinite);
							return;
						}
						Rectangle ok = box.Children.OfType<Button>().Single(b => b.Text == "OK").ScreenRect;
						// The press lands on the middle of OK: for a button at X 100 and 40 wide,
						// at X 120.
						System.Windows.Forms.MouseEventArgs e = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, ok.X + ok.Width / 2, ok.Y + ok.Height / 2, 0);
						// The move comes first so the pointer is over OK before the press and
						// release, as with a real click.
						app.Raise("OnMouseMove", e);
						app.Raise("OnMouseDown", e);
						app.Raise("OnMouseUp", e);
					};
					// SpellCheck returns only once the message is answered; the using block then
					// disposes the timer so no later answer is posted.
					using (poll = new System.Threading.Timer(state => app.Window.BeginInvoke(answer), null, 50, System.Threading.Timeout.Infinite))
						mw.SpellCheck();
					Assert.Single(driver.Seen, name => name == "SpellCheckerMenu");
				}
				Assert.Contains("apple", suggested);
			}
		}

		[Fact]
		public void TheMessageWindowTakesTypingUndoesAndReadsAndSavesAFile()
		{
			using (AtomApp app = new AtomApp())
			{
				MessageWindow mw = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 150) };
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", mw);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				mw = Assert.IsType<MessageWindow>(app.Main.PageOpen("Home").Children[0]);

				app.Click(mw);
				foreach (char c in "I see a dog")
					app.Raise("OnKeyPress", new KeyPressEventArgs(c));
				Assert.Equal("I see a dog", mw.GetText(GetTextType.Plain, false, false, false));
				mw.DeleteWord();
				Assert.Equal("I see a ", mw.GetText(GetTextType.Plain, false, false, false));
				Assert.True(mw.CanUndo());
				mw.Undo();
				Assert.Equal("I see a dog", mw.GetText(GetTextType.Plain, false, false, false));

				string file = System.IO.Path.Combine(app.Dir, "story.txt");
				System.IO.File.WriteAllText(file, "Once {:b}upon{:b-} a time");
				Assert.True(mw.LoadFile(file));
				// a file of another program keeps its braces as text
				Assert.Equal("Once {:b}upon{:b-} a time", mw.GetText(GetTextType.Plain, false, false, false));
				// Loading a file is itself undoable: one Undo goes back to the typed sentence.
				mw.Undo();
				Assert.Equal("I see a dog", mw.GetText(GetTextType.Plain, false, false, false));

				bool spoken = false;
				mw.SpeakAll(() => spoken = true);
				// Messages are pumped while waiting for the spoken callback, for at most 100
				// rounds of 50 ms, five seconds.
				for (int i = 0; i < 100 && !spoken; i++)
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
				Assert.True(spoken);

				// save as asks for the name in the file browser
				string saved = System.IO.Path.Combine(app.Dir, "mine.txt");
				// SaveFileAs shows the file browser modally; this Windows Forms timer still ticks
				// on the window thread meanwhile and fills it in.
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 100 };
				timer.Tick += (sender, e) =>
				{
					foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
					{
						// The browser is recognised by a combo box offering File1.txt and a Save
						// button, whose text is compared with its & accelerator mark removed.
						System.Windows.Forms.Control name = Find(form, c => c is System.Windows.Forms.ComboBox && c.Text == "File1.txt");
						System.Windows.Forms.Control save = Find(form, c => c is System.Windows.Forms.Button && c.Text.Replace("&", "") == "Save");
						if (name != null && save != null)
						{
							// The timer stops before acting, so a later tick cannot fill in a
							// second form.
							timer.Stop();
							name.Text = saved;
							((System.Windows.Forms.Button)save).PerformClick();
							return;
						}
					}
				};
				timer.Start();
				Assert.True(mw.SaveFileAs());
				Assert.Contains("I see a dog", System.IO.File.ReadAllText(saved));
			}
		}

		[Fact]
		public void SpokenTextMarksEachWordWithItsOwnBookmarkAcrossATag()
		{
			using (AtomApp app = new AtomApp())
			{
				List<string> marks = new List<string>();
				bool spoken = false;
				TTSBookmarkInfo info = new TTSBookmarkInfo(TTSHighlightType.Word, TTSRangeHighlightType.Bold, Color.Yellow,
					TTSRangeHighlightType.None, Color.Empty, (type, mark, i) => { if (type == TTSBookmarkCallbackType.Mark) marks.Add(mark); });
				// Four words with a silence tag between the second and third: the callback keeps
				// only Mark events, and the tag neither takes a bookmark number nor breaks the
				// count, so the marks run highlight#0 to highlight#3.
				app.AppMngr.ProcessAndSpeakText(null, "one two{:silence=10} three four", true, false, info, () => spoken = true);
				for (int i = 0; i < 100 && !spoken; i++)
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
				Assert.Equal(new[] { "highlight#0", "highlight#1", "highlight#2", "highlight#3" }, marks);
			}
		}

		[Fact]
		public void DeleteParagraphTakesTheParagraphWithItsBreak()
		{
			using (AtomApp app = new AtomApp())
			{
				MessageWindow mw = Assert.IsType<MessageWindow>(app.PlayHome(new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 150) }).Children[0]);
				app.Click(mw);
				// The \r typed between the two lines makes a paragraph break.
				foreach (char c in "One cat\rTwo dogs")
					app.Raise("OnKeyPress", new KeyPressEventArgs(c));
				// The caret goes to the start so the first paragraph is the one deleted; its break
				// goes with it, leaving no empty line before "Two dogs".
				mw.CurrentPosition = mw.TextContent.StartPositionOf();
				mw.DeleteParagraph();
				Assert.Equal("Two dogs", mw.GetText(GetTextType.Plain, false, false, false));
			}
		}

		/// <summary>
		/// Depth-first search of a control tree: each child is tested, then its own children, and
		/// the first match in Controls order is returned, or null when none matches.
		/// </summary>
		private static System.Windows.Forms.Control Find(System.Windows.Forms.Control parent, System.Func<System.Windows.Forms.Control, bool> match)
		{
			foreach (System.Windows.Forms.Control child in parent.Controls)
			{
				System.Windows.Forms.Control found = match(child) ? child : Find(child, match);
				if (found != null)
					return found;
			}
			return null;
		}
	
		[Fact]
		public void PredictionButtonsOfferWordsForTheStemAndOneReplacesIt()
		{
			using (AtomApp app = new AtomApp())
			{
				MessageWindow mw = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 100) };
				// The three WordPredictor buttons start with empty labels; typing fills them with
				// words for the stem.
				Button[] guesses = new Button[3];
				for (int i = 0; i < guesses.Length; i++)
					guesses[i] = new Button(app.Main, new Rectangle(10 + 120 * i, 150, 110, 50), (Bitmap)null, "", SmartSymLayout.LabelOnlyCenter, null)
					{
						ButtonType = ButtonType.WordPredictor
					};
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", mw, guesses[0], guesses[1], guesses[2]);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				Page page = app.Main.PageOpen("Home");
				mw = Assert.IsType<MessageWindow>(page.Children[0]);

				app.Click(mw);
				foreach (char c in "I want to h")
					app.Raise("OnKeyPress", new KeyPressEventArgs(c));
				string[] offered = new string[3];
				// Children 1 to 3 are the prediction buttons, in the order passed to NewPage.
				for (int i = 0; i < 3; i++)
					offered[i] = ((Button)page.Children[i + 1]).Text;
				Assert.All(offered, w => Assert.StartsWith("h", w, System.StringComparison.OrdinalIgnoreCase));
				app.Click(page.Children[1]);
				// Clicking the first guess replaces the stem "h" with the whole word; TrimEnd
				// allows for a space after it.
				Assert.Equal("I want to " + offered[0], mw.GetText(GetTextType.Plain, false, false, false).TrimEnd());
			}
		}

		[Fact]
		public void ALabelsFontTakesTheNewSizeGivenToItsFontDescription()
		{
			using (AtomApp app = new AtomApp())
			{
				Label label = new Label(app.Main, "cat", app.Main.GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Top, new Rectangle(10, 10, 300, 60));
				// The description is read, changed and assigned back; the Font property is then
				// checked against the size that was assigned.
				FontDescr font = label.PropertyFont;
				font.PtSize += 10;
				label.PropertyFont = font;
				Assert.Equal(font.PtSize, label.Font.SizeInPoints);
			}
		}

		[Fact]
		public void UndoAfterDesymbolateBringsTheSymbolsBack()
		{
			using (AtomApp app = new AtomApp())
			{
				Page page = app.PlayHome(new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 100) },
					app.Scripted(10, 150, "Symbols", "SelectAll()\r\nSymbolate()"),
					app.Scripted(120, 150, "Words", "SelectAll()\r\nDesymbolate()"),
					app.Scripted(230, 150, "Undo", "Undo()"));
				MessageWindow mw = Assert.IsType<MessageWindow>(page.Children[0]);

				app.Click(mw);
				foreach (char c in "the cat")
					app.Raise("OnKeyPress", new KeyPressEventArgs(c));
				// This click runs SelectAll and Symbolate over the typed text.
				app.Click(page.Children[1]);
				string symbols = mw.GetText(GetTextType.TextMarkup, false, false, false);
				Assert.Contains("{:button label='cat'", symbols);
				app.Click(page.Children[2]);
				// Desymbolate gives back words, with the first letter capitalised as this check
				// shows, and Undo then restores the earlier markup exactly.
				Assert.Equal("The cat", mw.GetText(GetTextType.TextMarkup, false, false, false));
				app.Click(page.Children[3]);
				Assert.Equal(symbols, mw.GetText(GetTextType.TextMarkup, false, false, false));
			}
		}
	}
}
