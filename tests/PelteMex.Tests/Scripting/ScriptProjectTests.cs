/*
 * Plays a project in the started main window and runs scripts that act on it. The tests cover page
 * moves and history, renaming, message window editing, creating and saving screen objects, button
 * events, word lookups, the order of activity and page open scripts, interrupts, waiting scripts,
 * and settings and files. Each test makes and disposes its own ScriptProject. Run returns a
 * script's value, and failures land in Debugger.Printed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PelteMex.AseCore.Engine;
using PelteMex.AseAtom;
using PelteMex.Atom;
using ProjectSys;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	/// <summary>
	/// Scripts that run in a project played in the started main window, and act on it.
	/// </summary>
	[Collection("Started program")]
	public class ScriptProjectTests
	{
		[Fact]
		public void ScriptsMoveThroughThePagesAndTheirHistory()
		{
			using (ScriptProject project = new ScriptProject())
			{
				// From A, two NextPage calls reach C, which has a previous page and no next one;
				// page paths start with a backslash.
				Assert.Equal(@"\C TRUE FALSE", project.Run(
					"OpenPage(\"A\")\r\nNextPage()\r\nNextPage()\r\n" +
					"RETURN GetCurrentPagePath() + \" \" + ToString(HasPreviousPage()) + \" \" + ToString(HasNextPage())"));
				// BackPage returns to B, the back history starts with A, and C is now forward.
				Assert.Equal(@"\B \A TRUE", project.Run(
					"BackPage()\r\nback = GetBackPages()\r\n" +
					"RETURN GetCurrentPagePath() + \" \" + back[1] + \" \" + ToString(HasForwardPage())"));
				// Forward goes to C, then FirstPage and LastPage end on C.
				Assert.Equal(@"\C", project.Run("ForwardPage()\r\nFirstPage()\r\nLastPage()\r\nRETURN GetCurrentPagePath()"));
			}
		}

		[Fact]
		public void AnUnknownPageOrAPathAsANewNameChangesNothing()
		{
			using (ScriptProject project = new ScriptProject())
			{
				// Opening an unknown page leaves A as the current page.
				Assert.Equal(@"\A", project.Run("OpenPage(\"A\")\r\nOpenPage(\"Nowhere\")\r\nRETURN GetCurrentPagePath()"));
				// A new name holding a path separator or .. is refused, so B keeps its name; only
				// C becomes Sea.
				project.Run("RenamePageOrFolder(\"B\", \"x\\\\y\")\r\nRenamePageOrFolder(\"B\", \"..\")\r\nRenamePageOrFolder(\"C\", \"Sea\")");
				Assert.NotNull(project.Manager.RootProject.GetPage("B"));
				Assert.NotNull(project.Manager.RootProject.GetPage("Sea"));
				Assert.Null(project.Manager.RootProject.GetPage("C"));
			}
		}

		[Fact]
		public void TheMessageWindowOfTheOpenPageTakesTextAndSelections()
		{
			using (ScriptProject project = new ScriptProject())
			{
				// A message window a script puts on the page is saved with it, and has the focus
				// when the page opens again.
				project.Run("OpenPage(\"A\")\r\nNewMessageWindow(\"msg\", NewRectangle(0, 0, 300, 100))\r\nSaveChanges()\r\nOpenPage(\"B\")\r\nOpenPage(\"A\")");
				// The inserted text gets its first letter capitalised.
				Assert.Equal("Hello big world", project.Run("InsertText(\"hello big world\")\r\nRETURN GetMessageWindowText()"));
				// Backspace drops the final d, and SelectWord selects the word at the caret, worl.
				Assert.Equal("worl", project.Run("Backspace()\r\nSelectWord()\r\nRETURN GetSelectedText()"));
				Assert.Equal("", project.Run("ClearMessagewindow(GetScreenObject(\"msg\"))\r\nRETURN GetMessageWindowText()"));
			}
		}

		[Fact]
		public void WithoutAMessageWindowItsActionsDoNothing()
		{
			using (ScriptProject project = new ScriptProject())
			{
				// B has no message window, so inserting, deleting and reading all give nothing,
				// and no fault is printed.
				Assert.Equal("", project.Run("OpenPage(\"B\")\r\nInsertText(\"lost\")\r\nBackspace()\r\nRETURN GetMessageWindowText() + GetSelectedText()"));
				Assert.Empty(project.Debugger.Printed);
			}
		}

		[Fact]
		public void ObjectsAScriptMakesKeepTheirTextPlaceAndStateOnThePage()
		{
			using (ScriptProject project = new ScriptProject())
			{
				project.Run(
					"OpenPage(\"A\")\r\nl = NewLabel(\"title\", \"Hi\", NewRectangle(10, 10, 100, 25))\r\n" +
					"SetText(l, \"Hello\")\r\nMovePosition(l, 5, 2)\r\nHide(l)\r\nSaveChanges()\r\nOpenPage(\"B\")\r\nOpenPage(\"A\")");
				Assert.Equal("Hello TRUE", project.Run("o = GetScreenObject(\"title\")\r\nRETURN GetText(o) + \" \" + ToString(GetHidden(o))"));
				AseRectangle rect = (AseRectangle)project.Run("RETURN GetScreenRectangle(GetScreenObject(\"title\"))");
				// MovePosition shifts the label by 5 and 2, so (10, 10) becomes (15, 12), and the
				// size stays 100 by 25.
				Assert.Equal(new System.Drawing.Rectangle(15, 12, 100, 25), (System.Drawing.Rectangle)rect);
			}
		}

		[Fact]
		public void AnObjectNeedsAPageToGoOn()
		{
			using (ScriptProject project = new ScriptProject())
			{
				// No page has been opened, so NewLabel fails and the script gives null.
				Assert.Null(project.Run("RETURN NewLabel(\"title\", \"Hi\")"));
				Assert.Contains(project.Debugger.Printed, p => p.Contains("There is no page to add the object to"));
			}
		}

		[Fact]
		public void AButtonsSelectScriptRunsWithTheButtonAsThisObject()
		{
			using (ScriptProject project = new ScriptProject())
			{
				project.Run("OpenPage(\"A\")\r\nNewMessageWindow(\"msg\", NewRectangle(0, 0, 300, 100))\r\nSaveChanges()\r\nOpenPage(\"B\")\r\nOpenPage(\"A\")");
				Button button = new Button(project.MainWindow, new Rectangle(0, 120, 80, 40)) { Name = "go" };
				// In the event's script thisObject is this button, so its name go is inserted as
				// Go.
				button.Events.Add(new ScriptEvent(ScriptEventType.Selected, "InsertText(GetName(thisObject))"));
				project.MainWindow.CurrentPage.AddChild(button);
				project.Click(button);
				Assert.Equal("Go", project.Run("RETURN GetMessageWindowText()"));

				// An action on the event's button refuses a script that has none.
				Assert.Null(project.Run("InsertLabel()\r\nRETURN 1"));
				Assert.Contains(project.Debugger.Printed, p => p.Contains("works on the button of its event"));
			}
		}

		[Fact]
		public void VocabularyActionsAnswerFromTheWordsTheLanguageKnows()
		{
			using (ScriptProject project = new ScriptProject())
			{
				// A capitalised word is looked up again in lower case.
				Assert.Equal("TRUE FALSE TRUE", project.Run(
					"RETURN ToString(IsWordInDictionary(\"Cat\")) + \" \" + ToString(IsWordInDictionary(\"cta\")) + \" \" + ToString(IsPartOfSpeech(\"cat\", \"Noun\"))"));
				// An inflected word is inflected from its root; a form the word lacks gives nothing.
				Assert.Equal("walked walking cats ", project.Run(
					"RETURN TransformWord(\"walk\", \"VBD\") + \" \" + TransformWord(\"walks\", \"VBG\") + \" \" + TransformWord(\"cat\", \"NNS\") + \" \" + TransformWord(\"cat\", \"VBD\")"));
				// SymbolateText gives one row per word, with the word in column 1 and its part of
				// speech in column 3.
				Assert.Equal("the cat Noun", project.Run("t = SymbolateText(\"the cat\", \"All\")\r\nRETURN t[1][1] + \" \" + t[2][1] + \" \" + t[2][3]"));
				// The shipped words' irregular forms, stock symbols and categories answer.
				Assert.Equal("went TRUE SYM: apple", project.Run("s = SymbolsForWord(\"apple\")\r\nw = WordsFromTag(\"Food\")\r\n"
					+ "RETURN TransformWord(\"go\", \"VBD\") + \" \" + ToString(IsWordInDictionary(\"children\")) + \" \" + Mid(s[1], 1, 4) + \" \" + w[1]"));
				// The definitions and recordings the program ships answer; an inflected word is defined by its root.
				Assert.Equal("TRUE a small furry animal that says meow", project.Run("d = GetDefinitions(\"cat\")\r\nRETURN ToString(HasDefinition(\"cat\")) + \" \" + d[1][1]"));
				// went is defined through its root; hello has a shipped recording and cat has
				// none.
				Assert.Equal("to move from one place to another TRUE FALSE", project.Run(
					"RETURN GetBestDefinition(\"went\") + \" \" + ToString(HasWordRecording(\"hello\")) + \" \" + ToString(HasWordRecording(\"cat\"))"));
				Assert.Empty(project.Debugger.Printed);
			}
		}

		[Fact]
		public void AnActivitysAndItsPagesOpenScriptsRunInTurnFromTheLoopWithTheirSettings()
		{
			using (ScriptProject project = new ScriptProject())
			{
				MpsProject farm = project.Manager.RootProject.AddRelativeProject("Farm");
				// Farm's activity open script stores its name and then calls Sleep; Barn's page
				// open script appends whether thisActivityName is NULL there.
				farm.Events.Add(new ScriptEvent(ScriptEventType.ActivityOpen, "seen = thisActivityName\r\nSleep(0)"));
				farm.Save();
				// The null is cast to string to pick the NewPage overload that takes a string.
				Page barn = Page.NewPage(project.MainWindow, new NewPageProps(farm, "Barn", new Size(400, 300)), (string)null);
				barn.Events.Add(new ScriptEvent(ScriptEventType.PageOpen, "seen = seen + \" \" + ToString(thisActivityName = NULL)"));
				barn.Save();
				project.MainWindow.PageOpen("A");
				project.Click(project.AddButton(0, "OpenPage(\"Farm\\\\Barn\")"));
				Assert.False(project.Context.IsRunning);
				// After the click both open scripts have finished: seen holds \Farm from the
				// activity script and TRUE from the page script, where thisActivityName is NULL.
				Assert.Equal(@"\Farm TRUE", project.Run("RETURN seen"));
			}
		}

		[Fact]
		public void AClickThatInterruptsAllStopsTheScriptsStillRunningAndOthersRunBeside()
		{
			using (ScriptProject project = new ScriptProject())
			{
				project.MainWindow.PageOpen("A");
				// The first button's script sleeps for a minute, so it is still running when the
				// second button's script runs beside it.
				project.Click(project.AddButton(0, "Sleep(60000)\r\nwoke = 1"));
				project.Click(project.AddButton(100, "beside = 1"));
				Assert.True(project.Context.IsRunning);

				Button stopper = new Button(project.MainWindow, new Rectangle(200, 120, 80, 40));
				// InterruptAll stops every running script, so woke is never set, while beside and
				// stopper are 1.
				stopper.Events.Add(new ScriptEvent(ScriptEventType.Selected, "stopper = 1") { InterruptType = AseInterruptType.InterruptAll });
				project.MainWindow.CurrentPage.AddChild(stopper);
				project.Click(stopper);
				Assert.False(project.Context.IsRunning);
				Assert.Equal("1 1 TRUE", project.Run("RETURN ToString(beside) + \" \" + ToString(stopper) + \" \" + ToString(woke = NULL)"));
			}
		}

		[Fact]
		public void AClickedScriptWaitsInTheLoopWhileItSpeaksAndSleeps()
		{
			using (ScriptProject project = new ScriptProject())
			{
				project.MainWindow.PageOpen("A");
				Button button = project.AddButton(0, "said = 1\r\nSpeakText(\"one two three\", yes)\r\nspoke = 1\r\nSleep(0.5)\r\nslept = 1");
				// The button is pressed in the window and each variable is waited for in turn;
				// while the text is spoken spoke is still unset, and while the script sleeps slept
				// is unset.
				PelteMex.Tests.Atom.AtomApp.Press(project.Atlas.CurrentWindow, PelteMex.Tests.Atom.AtomApp.Middle(button));
				Shell.ShellWindow.WaitFor(() => project.Var("said") != null);
				Assert.Null(project.Var("spoke"));
				Shell.ShellWindow.WaitFor(() => project.Var("spoke") != null);
				Assert.Null(project.Var("slept"));
				Shell.ShellWindow.WaitFor(() => project.Var("slept") != null);
			}
		}

		[Fact]
		public void SystemActionsKeepSettingsWordListsAndTextFiles()
		{
			// A fresh folder under the temp path, ending in a separator so that the script can
			// append file names.
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(folder);
			using (ScriptProject project = new ScriptProject())
			{
				// 2.9 is read back as 2, the spaces around cat are gone after the list is loaded,
				// the second write appends, and the .doc file is never written.
				Assert.Equal("2 TRUE catdog one two", project.Run(
					"folder = \"" + folder + "\"\r\n" +
					"SetNumberSetting(\"ScriptTestNumber\", 2.9)\r\n" +
					"SetBooleanSetting(\"ScriptTestFlag\", yes)\r\n" +
					"words[1] = \" cat \"\r\nwords[2] = \"dog\"\r\n" +
					"SaveWordList(folder + \"words.lst\", words)\r\n" +
					"WriteTextToFile(folder + \"note.txt\", \"one\", FALSE)\r\n" +
					"WriteTextToFile(folder + \"note.txt\", \" two\", TRUE)\r\n" +
					"WriteTextToFile(folder + \"note.doc\", \"never\", FALSE)\r\n" +
					"back = LoadWordList(folder + \"words.lst\")\r\n" +
					"RETURN ToString(GetNumberSetting(\"ScriptTestNumber\")) + \" \" + ToString(GetBooleanSetting(\"ScriptTestFlag\")) + \" \" + back[1] + back[2] + \" \" + LoadTextFromFile(folder + \"note.txt\")"));
				Assert.False(File.Exists(folder + "note.doc"));
			}
			Directory.Delete(folder, true);
		}
	}
}
