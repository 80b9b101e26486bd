/*
 * Drives the program's system dialogs in design mode. Each test gets a dialog from the app manager
 * for a new main window and initializes it, then checks named child controls. It shows the dialog
 * with an action that sets controls and presses a button, and reads the result afterwards. The
 * class belongs to the "Started program" xUnit collection, so its tests do not run in parallel
 * with others in that collection.
 */
using System.Collections.Generic;
using PelteMex.Atom;
using PelteMex.Interfaces;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.AtlasUI
{
	[Collection("Started program")]
	public class PickerTests
	{
		/// <summary>
		/// Each test instance starts its own program and main window.
		/// </summary>
		private readonly StartedAtlas _atlas = new StartedAtlas();
		private readonly MainWindow _window;

		public PickerTests()
		{
			_window = _atlas.NewMainWindow(ApplicationMode.Design);
		}

		private static string TextOf(IAtomSystemDialog dialog, string name)
		{
			// Returns the named child's plain text, used to check prompts and initial values.
			return StartedAtlas.Child(dialog, name).GetText(GetTextType.Plain, false, false, false);
		}

		[Fact]
		public void TheStringPickerAsksWithItsPromptAndGivesBackTheTypedText()
		{
			using (IStringPicker picker = _atlas.AppMngr.GetSystemDialog<IStringPicker>(_window))
			{
				picker.InitializeDialog("Your name?", "Tom", false);
				Assert.Contains("Your name?", TextOf(picker, "label"));
				// Show runs the action while the dialog is up and returns how it closed. Pressing
				// okBtn gives Ok and keeps the initial text as the answer.
				Assert.Equal(DialogReturn.Ok, StartedAtlas.Show(picker, () => StartedAtlas.Press(picker, "okBtn")));
				Assert.Equal("Tom", picker.Text);
			}
		}

		[Fact]
		public void TheStringPickerCancelsWithNoTextAndANumericOneTakesOnlyNumbers()
		{
			using (IStringPicker picker = _atlas.AppMngr.GetSystemDialog<IStringPicker>(_window))
			{
				// A null prompt and true as the last argument give a numeric picker whose text box
				// accepts numbers only.
				picker.InitializeDialog(null, "12", true);
				Assert.Equal(PelteMex.Atom.TextBox.PermittedCharacterSets.NumbersOnly, ((PelteMex.Atom.TextBox)StartedAtlas.Child(picker, "textBox")).PermittedCharacters);
				Assert.Equal(DialogReturn.Cancel, StartedAtlas.Show(picker, () => StartedAtlas.Press(picker, "cancelBtn")));
				// Cancelling leaves Text null, even though "12" was the initial text.
				Assert.Null(picker.Text);
			}
		}

		[Fact]
		public void TheNumberPickerGivesBackTheTypedNumberWithinItsRange()
		{
			using (INumberPicker picker = _atlas.AppMngr.GetSystemDialog<INumberPicker>(_window))
			{
				// Starts at 5 with a range of 0 to 10. Typing 42 and pressing OK gives 10, the top
				// of the range.
				picker.InitializeDialog(5, 0, 10);
				Assert.Equal("5", TextOf(picker, "textBox"));
				Assert.Equal(DialogReturn.Ok, StartedAtlas.Show(picker, () =>
				{
					((PelteMex.Atom.TextBox)StartedAtlas.Child(picker, "textBox")).SetText("42", true, SymbolateType.OnTop);
					StartedAtlas.Press(picker, "okBtn");
				}));
				Assert.Equal(10, picker.IntResult);
			}
		}

		[Fact]
		public void TheListPickerStartsOnTheCurrentItemAndGivesBackTheOneChosen()
		{
			using (IStringListPickerDialog picker = _atlas.AppMngr.GetSystemDialog<IStringListPickerDialog>(_window))
			{
				picker.InitializeDialog("Select Word Form", new List<string> { "run", "runs", "ran" }, "runs", false);
				Assert.Equal("runs", picker.CurrentValue);
				AtomListView list = (AtomListView)StartedAtlas.Child(picker, "stringList");
				DialogReturn result = StartedAtlas.Show(picker, () =>
				{
					// Selecting the third item and pressing OK makes "ran" both the current value
					// and the only entry in AllCurrent.
					list.Items[2].Selected = true;
					StartedAtlas.Press(picker, "okBtn");
				});
				Assert.Equal(DialogReturn.Ok, result);
				Assert.Equal("ran", picker.CurrentValue);
				Assert.Equal(new List<string> { "ran" }, picker.AllCurrent);
			}
		}

		[Fact]
		public void AListOfCurrentItemsChoosesSeveralAndCancelKeepsTheLastChoice()
		{
			using (IStringListPickerDialog picker = _atlas.AppMngr.GetSystemDialog<IStringListPickerDialog>(_window))
			{
				// "x" is not in the list, so it is dropped, and the remaining current items come
				// back in list order (a, c), not in the order given.
				picker.InitializeDialog("Pick", new List<string> { "a", "b", "c" }, new List<string> { "c", "a", "x" });
				Assert.Equal(new List<string> { "a", "c" }, picker.AllCurrent);
				Assert.Equal(DialogReturn.Cancel, StartedAtlas.Show(picker, () => StartedAtlas.Press(picker, "cancelBtn")));
				// After Cancel, CurrentValue is "a", the first of the initial current items.
				Assert.Equal("a", picker.CurrentValue);
			}
		}

		[Fact]
		public void TheDefinitionDialogShowsTheDefinitionsUntilClosed()
		{
			using (IDefinitionDialog dialog = _atlas.AppMngr.GetSystemDialog<IDefinitionDialog>(_window))
			{
				// The {:b} and {:b-} markup does not appear in the plain text, so the check looks
				// for the words without it.
				dialog.InitializeDialog("{:b}zebra{:b-} - a striped animal", "zebra", HeritageSourceEnum.Default, HeritagePOSEnum.Any);
				Assert.Contains("zebra - a striped animal", TextOf(dialog, "messageWindow"));
				Assert.Equal(DialogReturn.Ok, StartedAtlas.Show(dialog, () => StartedAtlas.Press(dialog, "okButton")));
			}
		}
	}
}
