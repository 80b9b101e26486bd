/*
 * Clicks a button whose script shows one of the program's modal popups, then answers that popup
 * from a WhenShown callback registered before the click. The callback presses the popup's parts at
 * their middle points, or types through raised key presses. The click returns only once the script
 * goes on, so the asserts after it see what the callback and the script stored. Child finds a
 * popup's part by a name such as okBtn.
 */
using System.Drawing;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// The program's own message box and pickers, shown over the page as modal popups by a clicked
	/// button's script, which waits for their answer.
	/// </summary>
	[Collection("Started program")]
	public class PopupTests
	{
		private static PelteMex.Atom.Atom Child(PelteMex.Atom.Atom popup, string name)
		{
			// The popup is cast to AtomOpen to reach ChildFind. The cast throws if the popup is no
			// AtomOpen.
			return ((AtomOpen)popup).ChildFind(name, typeof(PelteMex.Atom.Atom), true, false);
		}

		[Fact]
		public void TheMessageBoxWaitsOverThePageForTheAnswerClicked()
		{
			using (AtomApp app = new AtomApp())
			{
				// ExitRunMode(yes) asks before leaving use mode. Answering No keeps use mode and
				// lets the script go on to set stayed.
				Page page = app.PlayHome(app.Scripted(10, 10, "Leave", "ExitRunMode(yes)\r\nstayed = 1"));
				bool shown = false;
				app.WhenShown<AtomMessageBox>(box =>
				{
					// Records whether the box was modal before pressing No.
					shown = box.Modal;
					PelteMex.Atom.Atom no = System.Linq.Enumerable.First(box.Children, child => child is Button && ((Button)child).Text == "No");
					AtomApp.Press(app.Window, AtomApp.Middle(no));
				});
				app.Click(page.Children[0]);
				Assert.True(shown);
				Assert.NotNull(app.Var("stayed"));
				Assert.Equal(ApplicationMode.Use, app.Window.Mode);
				Assert.Equal("Home", app.Main.TopPage.Name);
			}
		}

		[Fact]
		public void AStringAskedForIsTypedAndGivenBack()
		{
			using (AtomApp app = new AtomApp())
			{
				Page page = app.PlayHome(app.Scripted(10, 10, "Ask", "name = AskForString(\"Your name?\")"));
				app.WhenShown<IStringPicker>(picker =>
				{
					// The key presses reach the picker's text box while it is shown. OK then hands
					// Tom back to the script's name variable.
					foreach (char c in "Tom")
						app.Raise("OnKeyPress", new System.Windows.Forms.KeyPressEventArgs(c));
					AtomApp.Press(app.Window, AtomApp.Middle(Child((PelteMex.Atom.Atom)picker, "okBtn")));
				});
				app.Click(page.Children[0]);
				Assert.Equal("Tom", app.Var("name"));
			}
		}

		[Fact]
		public void TheWordFormsListIsDrawnWhereItsItemsArePicked()
		{
			using (AtomApp app = new AtomApp())
			{
				// Adds walk as a verb, so the forms of walks can be offered.
				LWDataManager.ActiveLemmaBoss.AddLexeme("walk", PartOfSpeech.Verb);
				MessageWindow mw = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 100) };
				Page page = app.PlayHome(mw, app.Scripted(10, 150, "Forms", "ChangeWordVariant()"));
				mw = (MessageWindow)page.Children[0];
				// Clicking the message window gives it focus, so the typed keys land in it.
				app.Click(mw);
				foreach (char c in "walks")
					app.Raise("OnKeyPress", new System.Windows.Forms.KeyPressEventArgs(c));

				string picked = null;
				int[] inked = new int[2];
				app.WhenShown<IStringListPickerDialog>(picker =>
				{
					// the rows as the list picks them, and what the window draws on each
					AtomListView list = (AtomListView)Child((PelteMex.Atom.Atom)picker, "stringList");
					Rectangle at = list.ScreenRect;
					// Finds the row height by moving down from y 1 until the item at x 20 is no
					// longer the first. For rows 20 pixels high, row ends at 20.
					int row = 1;
					while (row < at.Height && list.ListView.GetItemAt(20, row) == list.Items[0])
						row++;
					using (Bitmap screen = new Bitmap(app.Window.Width, app.Window.Height))
					{
						app.Window.DrawToBitmap(screen, new Rectangle(Point.Empty, screen.Size));
						// Counts dark pixels along the middle line of each of the first two rows,
						// from 3 to 199 pixels in from the list's left edge.
						for (int i = 0; i < 2; i++)
							for (int x = at.X + 3; x < at.X + 200; x++)
								if (screen.GetPixel(x, at.Y + row * i + row / 2).GetBrightness() < 0.3)
									inked[i]++;
					}
					picked = list.Items[1].Text;
					// Clicks the middle of the second row, the item read as walked, then presses
					// OK.
					AtomApp.Press(app.Window, new Point(at.X + 20, at.Y + row + row / 2));
					AtomApp.Press(app.Window, AtomApp.Middle(Child((PelteMex.Atom.Atom)picker, "okBtn")));
				});
				app.Click(page.Children[1]);
				Assert.True(inked[0] > 0 && inked[1] > 0);
				Assert.Equal("walked", picked);
				// The picked form replaces walks and is capitalised as the first word of the
				// message.
				Assert.Equal("Walked", mw.GetText(GetTextType.Plain, false, false, false));
			}
		}

		[Fact]
		public void TheSymbolPickerSearchesForTheWordTypedIntoItsSearchBox()
		{
			using (AtomApp app = new AtomApp())
			{
				LanguageBoss language = LWDataManager.LanguageManager;
				// Adds a user library with one symbol named cat, so the search has something to
				// find.
				language.AddSymbol(language.AddUserLibrary("Pets.library", "Pets", "Custom", "test"), new Bitmap(4, 4),
					new System.Collections.Generic.List<string> { "cat" }, new System.Collections.Generic.List<Charity.TagCore> { Charity.TagBoss.Instance.GetTagCore("Generic:Custom") }, PartOfSpeech.Noun);
				MessageWindow mw = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 100) };
				Page page = app.PlayHome(mw, app.Scripted(10, 150, "Symbol", "InsertImage()"));
				// Clicks the message window first, so it has focus when the symbol picker opens.
				app.Click(page.Children[0]);

				string seed = null;
				int found = 0;
				app.WhenShown<ISymbolPickerDialog>(picker =>
				{
					// Pressing the search box opens a string picker, handled by this nested
					// callback. It reads the picker's starting text and types cat.
					app.WhenShown<IStringPicker>(asked =>
					{
						seed = Child((PelteMex.Atom.Atom)asked, "textBox").GetText(GetTextType.Plain, false, false, false);
						foreach (char c in "cat")
							app.Raise("OnKeyPress", new System.Windows.Forms.KeyPressEventArgs(c));
						AtomApp.Press(app.Window, AtomApp.Middle(Child((PelteMex.Atom.Atom)asked, "okBtn")));
					});
					AtomApp.Press(app.Window, AtomApp.Middle(Child((PelteMex.Atom.Atom)picker, "searchBox")));
					// The search button searches for cat. found keeps the item count of the last
					// list view among the picker's children.
					AtomApp.Press(app.Window, AtomApp.Middle(Child((PelteMex.Atom.Atom)picker, "searchBtn")));
					foreach (PelteMex.Atom.Atom child in ((AtomOpen)picker).Children)
						if (child is AtomListView)
							found = ((AtomListView)child).Items.Count;
					AtomApp.Press(app.Window, AtomApp.Middle(Child((PelteMex.Atom.Atom)picker, "cancelBtn")));
				});
				app.Click(page.Children[1]);
				// The asked string starts empty, and the search for cat finds at least one symbol.
				Assert.Equal("", seed);
				Assert.True(found > 0);
			}
		}
	}
}
