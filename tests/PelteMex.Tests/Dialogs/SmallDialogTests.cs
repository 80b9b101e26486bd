/*
 * Checks three small picker dialogs. For the symbol library chooser, it checks the combo box items
 * and the typed name. For the string list chooser, it checks the preselection made from a wanted
 * list. For the number slider, it checks keyboard and wheel steps. Key and wheel events are raised
 * on the protected handlers through ShellWindow.Raise rather than by real input.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelteMex.Atom;
using ComboBox = System.Windows.Forms.ComboBox;
using PelteMex.Dialogs;
using PelteMex.LWData;
using Xunit;

namespace PelteMex.Tests.Dialogs
{
	[Collection("Started program")]
	public class SmallDialogTests
	{
		[Fact]
		public void LibraryChooserOffersTheLibrariesAndTheDefaultName()
		{
			SettingsTests.OpenData();
			using (SymbolLibraryChooser chooser = new SymbolLibraryChooser("My Symbols"))
			{
				ComboBox combo = SettingsTests.Child<ComboBox>(chooser, "libraryComboBox");
				List<string> offered = combo.Items.Cast<string>().ToList();
				foreach (SymbolDataManager library in LWDataManager.LanguageManager.GetLibraryList(false))
					Assert.Contains(library.LibraryName, offered);
				// Single shows the default name is in the list exactly once.
				Assert.Single(offered, "My Symbols");
				Assert.Equal("My Symbols", chooser.LibraryName);

				combo.Text = "Animals";   // a new library is typed in
				Assert.Equal("Animals", chooser.LibraryName);
			}
		}

		[Fact]
		public void StringListChooserPreselectsOnlyListedStrings()
		{
			using (StringListChooser chooser = new StringListChooser())
			{
				IStringListPickerDialog picker = chooser;
				// Only wanted strings present in the list are selected, in list order: pink is
				// dropped and green comes before blue. CurrentValue is the first of them.
				picker.InitializeDialog("Colours", new List<string> { "red", "green", "blue" }, new List<string> { "blue", "pink", "green" });
				Assert.Equal("green", picker.CurrentValue);
				Assert.Equal(new[] { "green", "blue" }, picker.AllCurrent);
			}
			using (StringListChooser chooser = new StringListChooser("Colours", new List<string> { "red" }, "pink", false))
			{
				// A wanted value missing from the list leaves nothing selected.
				Assert.Null(chooser.CurrentValue);
				Assert.Empty(chooser.AllCurrent);
			}
		}

		[Fact]
		public void TheNumberSliderStepsByItsIncrementAndPagesByItsPageSize()
		{
			using (NumberSlider slider = new NumberSlider())
			{
				slider.InitializeDialog("Steps", "0", "10", 0, 10, 4, 1, 2, null);
				TrackBar bar = SettingsTests.Child<TrackBar>(slider, "_valueSlider");
				// LargeChange takes the page size of 2 given to InitializeDialog.
				Assert.Equal(2, bar.LargeChange);
				Shell.ShellWindow.Raise(bar, "OnKeyDown", new KeyEventArgs(Keys.Right));
				Shell.ShellWindow.Raise(bar, "OnKeyDown", new KeyEventArgs(Keys.Right));
				Assert.Equal(6, slider.IntResult);
				// A notch of the wheel over the dialog pages up, here to the top.
				Shell.ShellWindow.Raise(slider, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, 120));
				Assert.Equal(10, slider.IntResult);
			}
		}
	}
}
