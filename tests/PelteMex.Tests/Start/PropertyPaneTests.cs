/*
 * Drives the started program through AtomApp. Each test builds a page of page objects, selects
 * them by a designer click or through the design-mode handler, then finds editors inside the
 * DvPropertyPane by walking its control tree and works them as a user would. Control's protected
 * mouse and key handlers, and a few private fields, are reached by reflection, so no real input is
 * needed. The checks then read the edited objects and, where shown, whether the page is marked
 * dirty. The "Started program" collection keeps xUnit from running these in parallel with the
 * other tests in that collection.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.CoreDialogs;
using PelteMex.Dialogs;
using PelteMex.Tests.Atom;
using PelteMex.ThemesEditors;
using PelteMex.WinControls;
using Xunit;
using Label = PelteMex.Atom.Label;

namespace PelteMex.Tests.Start
{
	/// <summary>
	/// The main window's property pane: what the designer selects is shown there, each property in
	/// the editor made for its type, and an edit there changes the objects.
	/// </summary>
	[Collection("Started program")]
	public class PropertyPaneTests
	{
		/// <summary>
		/// Every label has the same text, style, 100 by 60 size and y of 10; x lets a caller place
		/// it, so a label at 10 ends at 110, clear of the button at 150.
		/// </summary>
		private static Label NewLabel(AtomApp app, int x)
		{
			return new Label(app.Main, "Hi", app.Main.GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Top, new Rectangle(x, 10, 100, 60));
		}

		/// <summary>
		/// Depth-first over the whole tree below root, root itself excluded; a match's own children
		/// are still searched, so nested editors of one type are all found. Callers apply Single(),
		/// so finding none or two fails the test.
		/// </summary>
		private static List<T> Editors<T>(Control root) where T : Control
		{
			List<T> found = new List<T>();
			foreach (Control c in root.Controls)
			{
				if (c is T)
					found.Add((T)c);
				found.AddRange(Editors<T>(c));
			}
			return found;
		}

		/// <summary>Presses the bold button of the pane's one font editor.</summary>
		private static void Bold(DvPropertyPane pane)
		{
			// The first CheckBox among the font editor's direct children is the one pressed.
			// Setting Checked raises CheckedChanged only when the value changes, so this has an
			// effect only if bold was off.
			Editors<AtlasFontPropertyEditor>(pane).Single().Controls.OfType<CheckBox>().First().Checked = true;
		}

		[Fact]
		public void ALabelClickedInTheDesignerIsShownInThePaneAndItsFontEditorChangesIt()
		{
			using (AtomApp app = new AtomApp())
			{
				Label label = NewLabel(app, 10);
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", label);
				// The designer click is what selects the label and fills the pane; every check
				// below depends on it.
				app.Click(label);

				DvPropertyPane pane = app.Atlas.PropertyPane;
				Assert.True(pane.Visible);
				Assert.Equal(new object[] { label }, pane.SelectedObjects);
				Assert.Single(Editors<ObjectNamePropertyEditor>(pane));
				Assert.Single(Editors<EventListPropertyEditor>(pane));

				Bold(pane);
				Assert.True(label.Font.Bold);
				Assert.True(page.IsDirty);
			}
		}

		[Fact]
		public void ObjectsOfSeveralKindsSelectedShareOneEditorThatChangesThemAll()
		{
			using (AtomApp app = new AtomApp())
			{
				Label a = NewLabel(app, 10);
				PelteMex.Atom.Button b = new PelteMex.Atom.Button(app.Main, new Rectangle(150, 10, 100, 60));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", a, b);
				// Selection goes through the design-mode handler, with no click hit-testing; the
				// two calls differ only in their second argument. A label and a button are
				// different kinds, yet Bold's Single() requires exactly one font editor for both.
				app.Window.DesignModeHandler.SelectionAdd(a, false, true);
				app.Window.DesignModeHandler.SelectionAdd(b, true, true);

				Bold(app.Atlas.PropertyPane);
				Assert.True(a.Font.Bold && b.Font.Bold);
			}
		}

		private static void Mouse(Control control, string what, Point at)
		{
			// The protected handler is found by name on Control and invoked with a one-click
			// left-button event at the point. A misspelt name makes GetMethod return null, and the
			// Invoke call then throws.
			typeof(Control).GetMethod(what, BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
		}

		[Fact]
		public void ClickingAButtonsTextOpensTheTextDialogWhoseTypedWordsBecomeItsLabel()
		{
			using (AtomApp app = new AtomApp())
			{
				PelteMex.Atom.Button button = new PelteMex.Atom.Button(app.Main, new Rectangle(10, 10, 100, 60));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", button);
				app.Window.DesignModeHandler.SelectionAdd(button, false, true);

				// Registered before the mouse-down that opens the dialog, so the callback is in
				// place when the dialog appears.
				CoreDialogs.Modal.WhenShown<RichTextEditorDialog>(dialog =>
				{
					// a click in the dialog's text window, then the keys: words and pieces of a path, a backslash ending a piece
					PelteMex.AppManager.MainWndHost host = Editors<PelteMex.AppManager.MainWndHost>(dialog).Single();
					Mouse(host, "OnMouseDown", new Point(20, 20));
					Mouse(host, "OnMouseUp", new Point(20, 20));
					// The verbatim string keeps each backslash literal, so \n and \t are sent as
					// two key presses each, not as a newline and a tab.
					foreach (char c in @"cat ""a"" in C:\new\t1 ok")
						typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host, new object[] { new KeyPressEventArgs(c) });
					CoreDialogs.Modal.Click(dialog, "_okBtn");
				});
				// The mouse-down goes to the single TextBoxEx inside the rich-text editor; that is
				// what opens the dialog.
				Mouse(Editors<TextBoxEx>(Editors<RichTextPropertyEditor>(app.Atlas.PropertyPane).Single()).Single(), "OnMouseDown", new Point(5, 5));
				Assert.Equal(@"cat ""a"" in C:\new\t1 ok", button.Text, ignoreCase: true);
			}
		}

		private static ToolStripDropDownMenu OpenMenu(ThemePropertyEditor picker)
		{
			Mouse(picker, "OnMouseDown", new Point(picker.Width / 2, picker.Height / 2));
			// The field is looked up on ThemePropPaneEditor, the type that declares the private
			// _menu, rather than on the picker's own type.
			return (ToolStripDropDownMenu)typeof(ThemePropPaneEditor).GetField("_menu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(picker);
		}

		[Fact]
		public void WithNothingSelectedThePaneShowsThePageWhoseThemePickerChoosesAndResetsItsTheme()
		{
			using (AtomApp app = new AtomApp())
			{
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", NewLabel(app, 10));
				// With the selection emptied, the pane falls back to showing the page itself.
				app.Window.DesignModeHandler.SelectionsRemoveAll(true, false);
				Assert.Equal(new object[] { page }, app.Atlas.PropertyPane.SelectedObjects);

				// The user clicks the picker and the high-contrast theme in its grid.
				ThemePropertyEditor picker = Editors<ThemePropertyEditor>(app.Atlas.PropertyPane).Single();
				ToolStripDropDownMenu menu = OpenMenu(picker);
				AtomThemePicker grid = menu.Items.OfType<AtomThemePickerToolStripItem>().Single().PickerControl;
				// The grid's private _items list is read by reflection, and items are matched by
				// their public Name field; Single fails if the theme is absent or listed twice.
				object item = ((System.Collections.IList)typeof(PelteMex.ThemeEditors.ThemePicker).GetField("_items", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid))
					.Cast<object>().Single(i => (string)i.GetType().GetField("Name").GetValue(i) == "Evnelia High Contrast Theme");
				// Four pixels in from the item's top-left corner keeps the point inside its
				// rectangle, off its edge.
				Point at = ((Rectangle)item.GetType().GetField("Rect").GetValue(item)).Location + new Size(4, 4);
				Mouse(grid, "OnMouseMove", at);
				Mouse(grid, "OnMouseUp", at);
				Assert.Equal("Evnelia High Contrast Theme", page.Theme.FriendlyName);

				// Then "Use Default Theme" from its menu.
				OpenMenu(picker).Items.Cast<ToolStripItem>().Single(i => i.Text == "Use Default Theme").PerformClick();
				// Same checks identity: the page holds the app's default theme object itself, not
				// an equal one.
				Assert.Same(app.AppMngr.DefaultTheme, page.Theme);
				Assert.True(page.IsDirty);
			}
		}
	}
}
