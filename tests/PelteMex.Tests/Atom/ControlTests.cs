/*
 * Exercises page controls in Use mode: multiple-choice questions, tabs, combo boxes, video,
 * vocabulary list boxes and a vocabulary grid. Most tests build atoms, save them on a page through
 * AtomApp's NewPage or PlayHome, and reopen the page. They then work on the reloaded atoms taken
 * from the opened page's Children and drive them with clicks at screen points. The video tests
 * write a wave file made by MediaPlayerTests.Wave into the project folder and embed it through the
 * media manager. The vocabulary list box tests instead add the box to an already open page and
 * rely on the switch to Use mode to fill its list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// Questions, tabs, lists and the other controls a page holds, used as a user uses them.
	/// </summary>
	[Collection("Started program")]
	public class ControlTests
	{
		[Fact]
		public void AMultipleChoiceQuestionTellsWhenTheRightAnswerIsPicked()
		{
			using (AtomApp app = new AtomApp())
			{
				// The last argument is 1, and the test later expects Apple, the second answer, to
				// be the correct one.
				MultipleChoiceQuestion quiz = new MultipleChoiceQuestion(app.Main, "Which one is red?", new[] { "Sky", "Apple", "Grass" }, 1)
				{
					BoundingBox = new Rectangle(10, 10, 380, 200)
				};
				quiz.Events.Add(new ScriptEvent(ScriptEventType.Selected, "picked = \"yes\""));
				app.NewPage(app.Window.ProjectManager.RootProject, "Quiz", quiz);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				quiz = Assert.IsType<MultipleChoiceQuestion>(app.Main.PageOpen("Quiz").Children[0]);
				Assert.Equal("Which one is red?", quiz.QuestionText);

				MultipleChoiceAnswer sky = null, apple = null;
				// The answers are found among the question's children by their plain text, because
				// reloading made new objects.
				foreach (PelteMex.Atom.Atom child in quiz.Children)
				{
					MultipleChoiceAnswer answer = child as MultipleChoiceAnswer;
					if (answer != null && answer.GetText(GetTextType.Plain, false, false, false) == "Sky") sky = answer;
					if (answer != null && answer.GetText(GetTextType.Plain, false, false, false) == "Apple") apple = answer;
				}
				// Picking Sky selects it and runs the Selected script, but the question must not
				// count as correct.
				app.Click(sky);
				Assert.Same(sky, quiz.SelectedAnswer);
				Assert.Equal("yes", app.Var("picked"));
				Assert.False(quiz.IsCorrect());
				app.Click(apple);
				Assert.Same(apple, quiz.SelectedAnswer);
				// After Apple is picked, the question must count as completely correct.
				Assert.True(quiz.IsCompletelyCorrect());
			}
		}
	
		[Fact]
		public void TabsSwitchOnAClickAndAComboBoxShowsThePickedItem()
		{
			using (AtomApp app = new AtomApp())
			{
				TabControl tabs = new TabControl(app.Main, new Rectangle(10, 10, 300, 200));
				tabs.TabPageCollection.Add("Food");
				tabs.TabPageCollection.Add("Drink");
				// The Milk button goes on the second tab, so it is the active tab's only child
				// once Drink is shown.
				tabs.GetTab(1).AddChild(new Button(app.Main, new Rectangle(10, 10, 80, 40), (Bitmap)null, "Milk", SmartSymLayout.LabelOnlyCenter, null));
				ComboBox combo = new ComboBox(app.Main, new Rectangle(10, 230, 200, 30));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", tabs, combo);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				Page page = app.Main.PageOpen("Home");
				tabs = Assert.IsType<TabControl>(page.Children[0]);
				combo = Assert.IsType<ComboBox>(page.Children[1]);

				Assert.Equal(0, tabs.GetActiveTabIndex());
				Tab drink = tabs.GetTab(1);
				Rectangle header = drink.TabRect;
				// TabRect is moved by the tab control's screen position before its middle is
				// clicked.
				header.Offset(tabs.ScreenRect.Location);
				app.Click(new Point(header.X + header.Width / 2, header.Y + header.Height / 2));
				Assert.Equal(1, tabs.GetActiveTabIndex());
				Assert.Equal("Milk", Assert.IsType<Button>(Assert.Single(tabs.GetActiveTab().Children)).Text);

				// a combo box's items are filled while the page runs
				Assert.Equal(0, combo.Count);
				combo.AddString("red");
				combo.AddString("green");
				// SetCurSel(1) picks green, the second string added, and both the item text and
				// the edit box must show it.
				combo.SetCurSel(1);
				Assert.Equal("green", combo.GetText(combo.CurrentSelection));
				Assert.Equal("green", combo.GetEditBoxText());
			}
		}
	
		[Fact]
		public void AVideoOnAPagePlaysItsClipFromTheProjectAndStops()
		{
			using (AtomApp app = new AtomApp())
			{
				string clip = System.IO.Path.Combine(app.Dir, "clip.wav");
				System.IO.File.WriteAllBytes(clip, PelteMex.Tests.Core.MediaPlayerTests.Wave(16000));
				Video video = new Video(app.Main) { BoundingBox = new Rectangle(10, 10, 320, 240) };
				// FileId holds the embedded link that the page saves with the video.
				video.FileId = app.Main.MediaManager.CreateEmbeddedLink(clip);
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", video);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				video = Assert.IsType<Video>(app.Main.PageOpen("Home").Children[0]);

				// After reloading, Filename must point to an existing file, so the embedded clip
				// travelled with the project.
				Assert.True(System.IO.File.Exists(video.Filename));
				Assert.True(video.Play());
				Assert.Equal(PelteMex.Core.MediaPlayer.PlayerState.Running, video.GetState());
				Assert.Equal(20000000L, video.GetDuration());
				// Stop must return the position to 0.
				Assert.True(video.Stop());
				Assert.Equal(0L, video.GetPosition());
			}
		}
	
		[Fact]
		public void ThePlayPauseToggleResumesAPausedVideo()
		{
			using (AtomApp app = new AtomApp())
			{
				string clip = System.IO.Path.Combine(app.Dir, "clip.wav");
				System.IO.File.WriteAllBytes(clip, PelteMex.Tests.Core.MediaPlayerTests.Wave(16000));
				Video video = new Video(app.Main) { BoundingBox = new Rectangle(10, 10, 320, 240), Name = "clip" };
				video.FileId = app.Main.MediaManager.CreateEmbeddedLink(clip);
				// The toggle button's script finds the video through its name, clip, with
				// GetScreenObject.
				Page page = app.PlayHome(video, app.Scripted(10, 260, "Toggle", "TogglePlayPause(GetScreenObject(\"clip\"))"));
				video = Assert.IsType<Video>(page.Children[0]);

				// Three clicks on the toggle must give running, then paused, then running again.
				app.Click(page.Children[1]);
				Assert.Equal(PelteMex.Core.MediaPlayer.PlayerState.Running, video.GetState());
				app.Click(page.Children[1]);
				Assert.Equal(PelteMex.Core.MediaPlayer.PlayerState.Paused, video.GetState());
				app.Click(page.Children[1]);
				Assert.Equal(PelteMex.Core.MediaPlayer.PlayerState.Running, video.GetState());
			}
		}
	
		[Fact]
		public void TheVideoPlayerActionPlaysTheClipOverThePageUntilEscape()
		{
			using (AtomApp app = new AtomApp())
			{
				string clip = System.IO.Path.Combine(app.Dir, "clip.wav");
				System.IO.File.WriteAllBytes(clip, PelteMex.Tests.Core.MediaPlayerTests.Wave(16000));
				Button play = new Button(app.Main, new Rectangle(10, 10, 80, 40), (Bitmap)null, "Play", SmartSymLayout.LabelOnlyCenter, null);
				play.Events.Add(new ScriptEvent(ScriptEventType.Selected, "OpenVideoPlayer(\"" + app.Main.MediaManager.CreateEmbeddedLink(clip) + "\")"));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", play);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				play = Assert.IsType<Button>(app.Main.PageOpen("Home").Children[0]);

				// state starts as None, so a player that never appears fails the Running check.
				PelteMex.Core.MediaPlayer.PlayerState state = PelteMex.Core.MediaPlayer.PlayerState.None;
				// Reaches the window while the player waits over the page.
				app.Window.BeginInvoke((System.Action)(() =>
				{
					// This queued call runs while the click waits. The top page must be a
					// VideoPopup whose first child is the playing video, and Escape then ends it.
					state = Assert.IsType<Video>(Assert.IsType<VideoPopup>(app.Main.TopPage).Children[0]).GetState();
					app.Raise("OnKeyDown", new System.Windows.Forms.KeyEventArgs(System.Windows.Forms.Keys.Escape));
				}));
				app.Click(play);
				Assert.Equal(PelteMex.Core.MediaPlayer.PlayerState.Running, state);
				// After Escape, Home is the top page again.
				Assert.Equal("Home", app.Main.TopPage.Name);
			}
		}
	
		[Fact]
		public void AVocabularyListBoxListsTheWordsOfItsListAndShowsThem()
		{
			using (AtomApp app = new AtomApp())
			{
				app.NewPage(app.Window.ProjectManager.RootProject, "Home");
				// VocabularyList ea names the list to search, and the box joins the page that is
				// already open.
				SearchBox box = new SearchBox(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 250), VocabularyList = "ea" };
				app.Main.PageOpen("Home").AddChild(box);
				// leaving the designer searches the list again
				app.Window.Mode = ApplicationMode.Use;
				// The result list is inside the box's first child, and Single requires exactly one
				// of them.
				AtomSearchResultList list = ((AtomOpen)box.Children[0]).Children.OfType<AtomSearchResultList>().Single();
				// eat and bread must be listed and dog must not.
				List<string> words = Enumerable.Range(0, list.Items.Count).Select(i => list.Items[i].Text).ToList();
				Assert.Contains("eat", words);
				Assert.Contains("bread", words);
				Assert.DoesNotContain("dog", words);

				// the window draws the listed words (the list's own frame lies at its edge)
				Rectangle r = list.ScreenRect;
				using (Bitmap screen = new Bitmap(app.Window.Width, app.Window.Height))
				{
					app.Window.DrawToBitmap(screen, new Rectangle(Point.Empty, screen.Size));
					// Somewhere in the list, at least one pixel must be darker than 0.5
					// brightness. The area checked is inset 5 pixels at the left, top and bottom,
					// and about 65 at the right.
					Assert.Contains(Enumerable.Range(r.X + 5, r.Width - 70), x => Enumerable.Range(r.Y + 5, r.Height - 10).Any(y => screen.GetPixel(x, y).GetBrightness() < 0.5));
				}
			}
		}

		[Fact]
		public void AVocabularyListBoxThatInsertsTextPutsAClickedWordIntoTheMessageWindow()
		{
			using (AtomApp app = new AtomApp())
			{
				MessageWindow mw = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 380, 90) };
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", mw);
				Page page = app.Main.PageOpen("Home");
				mw = page.Children.OfType<MessageWindow>().Single();
				// InsertText makes a clicked word go into the message window, so that window is
				// clicked first and must hold the focus.
				SearchBox box = new SearchBox(app.Main) { BoundingBox = new Rectangle(10, 110, 380, 180), VocabularyList = "ea", InsertText = true };
				page.AddChild(box);
				app.Window.Mode = ApplicationMode.Use;
				app.Click(mw);
				Assert.Same(mw, app.Main.Focus);

				AtomSearchResultList list = ((AtomOpen)box.Children[0]).Children.OfType<AtomSearchResultList>().Single();
				Rectangle r = list.ScreenRect;
				// the first word listed, as the list shows it
				string word = list.ListView.GetItemAt(20, 20).Text;
				app.Click(new Point(r.X + 20, r.Y + 20));
				// the message window starts its sentence with a capital
				Assert.Equal(word, mw.GetText(GetTextType.Plain, false, false, false).Trim(), ignoreCase: true);
				// Focus stays on the message window after the word is put in.
				Assert.Same(mw, app.Main.Focus);
			}
		}

		[Fact]
		public void AVocabularyGridKeepsItsSourceAndTemplatesThroughThePageFile()
		{
			using (AtomApp app = new AtomApp())
			{
				ThorSearchBox grid = new ThorSearchBox(app.Main) { BoundingBox = new Rectangle(10, 10, 360, 240) };
				grid.SearchSource = "Animals";
				grid.ShowFolders = false;
				grid.FillOrder = FillOrder.ColRow;
				app.NewPage(app.Window.ProjectManager.RootProject, "Words", grid);
				app.Main.PageCloseAll(false, false);

				// The grid is taken again from the reopened page, so the three settings are read
				// back from the page file.
				grid = Assert.IsType<ThorSearchBox>(app.Main.PageOpen("Words").Children[0]);
				Assert.Equal("Animals", grid.SearchSource);
				Assert.False(grid.ShowFolders);
				Assert.Equal(FillOrder.ColRow, grid.FillOrder);
				// Neither template is set above, yet both must be present after loading.
				Assert.NotNull(grid.ButtonTemplate);
				Assert.NotNull(grid.FolderTemplate);
			}
		}
	}
}
