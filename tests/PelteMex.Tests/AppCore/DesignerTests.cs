/*
 * Tests that drive the designer as a user does. Every test but the first builds its own AtomApp in
 * a using block and puts a page named "Home" with its atoms on the root project through NewPage.
 * It then works the page only through the helpers here (Menu, ContextMenu, Drag) and through
 * app.Click and app.Raise, and asserts on positions, selection, mode and the page's children. As
 * part of the xUnit collection "Started program", these tests never run in parallel with the other
 * tests of that collection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Tests.Atom;
using Xunit;
using PelteMex.Core;
using Button = PelteMex.Atom.Button;
using GroupBox = PelteMex.Atom.GroupBox;
using Label = PelteMex.Atom.Label;

namespace PelteMex.Tests.AppCore
{
	/// <summary>
	/// The app core and the page designer of the started program: a project opened through the main
	/// window, worked with its menus, the design context menu and the mouse, as a user does.
	/// </summary>
	[Collection("Started program")]
	public class DesignerTests
	{
		/// <summary>
		/// Buttons and labels made here are all 100 by 60, so the centre of one placed at x, y lies
		/// 50 to the right of and 30 below its corner.
		/// </summary>
		private static Button NewButton(AtomApp app, int x, int y)
		{
			return new Button(app.Main, new Rectangle(x, y, 100, 60));
		}

		/// <summary>A label, which a click selects as a whole (a click on a button selects what is on it).</summary>
		private static Label NewLabel(AtomApp app, int x, int y)
		{
			return new Label(app.Main, "Hi", app.Main.GetTextFormattingStyle(), HorizontalJust.Left, VerticalJust.Top, new Rectangle(x, y, 100, 60));
		}

		/// <summary>Clicks File/Edit/Project/Tools > item in the main window's menu.</summary>
		private static void Menu(AtomApp app, string menu, string item)
		{
			// The "&" mnemonic markers are stripped before comparing, so "&Edit" matches "Edit".
			// Only the items directly under the top menu are searched. First throws when no item
			// matches, which fails the test.
			ToolStripMenuItem top = app.Atlas.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(m => m.Text.Replace("&", "") == menu);
			top.DropDownItems.OfType<ToolStripItem>().First(i => i.Text.Replace("&", "") == item).PerformClick();
		}

		/// <summary>Opens the designer's context menu on the selection and clicks the item at the path.</summary>
		private static void ContextMenu(AtomApp app, params string[] path)
		{
			// A fresh strip is filled by the design mode for the current selection and disposed
			// after the click.
			using (ContextMenuStrip menu = new ContextMenuStrip())
			{
				app.Window.DesignModeHandler.OnContextMenu(menu);
				ToolStripItemCollection items = menu.Items;
				ToolStripItem item = null;
				// Each name is looked up at the current level, and a menu item's drop-down becomes
				// the next level. The text must match exactly, with no "&" stripped.
				foreach (string name in path)
				{
					item = items.OfType<ToolStripItem>().First(i => i.Text == name);
					if (item is ToolStripMenuItem)
						items = ((ToolStripMenuItem)item).DropDownItems;
				}
				item.PerformClick();
			}
		}

		private static Point Centre(PelteMex.Atom.Atom atom)
		{
			Rectangle r = atom.ScreenRect;
			// Integer halves: a ScreenRect of (10, 10, 100, 60) gives (60, 40).
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>Presses the left button at from, drags to to in steps and lets go there.</summary>
		private static void Drag(AtomApp app, Point from, Point to)
		{
			// A move with no button first puts the pointer over from before the press.
			app.Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, from.X, from.Y, 0));
			app.Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
			for (int i = 1; i <= 4; i++)
			{
				// Integer division gives the steps. From (60, 40) to (290, 40) the moves go to x
				// 117, 175, 232 and 290, so the last move lands exactly on to, where the button is
				// let go.
				Point p = new Point(from.X + (to.X - from.X) * i / 4, from.Y + (to.Y - from.Y) * i / 4);
				app.Raise("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
			}
			app.Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, to.X, to.Y, 0));
		}

		[Fact]
		public void TheStartedAppCoreHoldsItsServicesAndTheDesignTools()
		{
			// This test reads the shared started program's manager, not a fresh AtomApp.
			AppMngr mngr = StartedProgram.AppMngr;
			Assert.NotNull(mngr.ScriptEngine);
			Assert.NotNull(mngr.SoundManager);
			Assert.NotNull(mngr.PrintMngr);
			Assert.NotNull(mngr.HotKeyList);
			Assert.NotNull(mngr.Predictor);
			// an unknown theme falls back to the default one
			Assert.Same(mngr.DefaultTheme, mngr.GetTheme(Guid.NewGuid()));
			// the design tools come from DesignMode.config in the shared data
			Assert.Equal(DesignOpType.RectArray, mngr.DesignManager.ToolList[(int)DesignToolType.RectArray].OpType);
			Assert.Equal(DesignToolType.Selector, mngr.DesignManager.DefaultTool);
		}

		[Fact]
		public void TheEditMenuSwitchesTheProjectWindowThroughItsModes()
		{
			using (AtomApp app = new AtomApp())
			{
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", NewButton(app, 10, 10));

				// Each of the four menu items is checked right after its click, so a mode that
				// failed to switch shows at that step.
				Menu(app, "Edit", "Run");
				Assert.Equal(ApplicationMode.Use, app.Window.Mode);
				Assert.IsType<UseMode>(app.Window.CurrentModeHandler);
				Menu(app, "Edit", "Modify");
				Assert.IsType<ModifyMode>(app.Window.CurrentModeHandler);
				Menu(app, "Edit", "Swap");
				Assert.IsType<SwapMode>(app.Window.CurrentModeHandler);
				Menu(app, "Edit", "Design");
				Assert.IsType<DesignMode>(app.Window.CurrentModeHandler);
			}
		}

		[Fact]
		public void TheSprayToolFillsARowWithCopiesOfTheObjectDraggedOn()
		{
			using (AtomApp app = new AtomApp())
			{
				Label a = NewLabel(app, 10, 10);
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", a);

				// The tool is picked from the context menu's Tools submenu before the drag that
				// uses it.
				ContextMenu(app, "Tools", "Rectangular Spray Tool");
				Assert.Equal(DesignToolType.RectArray, app.Window.DesignModeHandler.CurrentTool);
				Point from = Centre(a);
				// The drag runs 230 to the right from the label's centre, with no vertical
				// movement, which is why all three labels keep Y 10.
				Drag(app, from, new Point(from.X + 230, from.Y));

				Assert.Equal(3, page.Children.Count);
				Assert.All(page.Children, c => Assert.IsType<Label>(c));
				Assert.Equal(3, page.Children.Select(c => c.BoundingBox.X).Distinct().Count());
				Assert.All(page.Children, c => Assert.Equal(10, c.BoundingBox.Y));
				// the spray tool isn't repeatable: the designer goes back to the default tool
				Assert.Equal(DesignToolType.Selector, app.Window.DesignModeHandler.CurrentTool);
			}
		}

		[Fact]
		public void AChosenDefaultToolBecomesTheDefaultAndIsSavedAsTheSelector()
		{
			using (AtomApp app = new AtomApp())
			{
				DesignManager design = app.AppMngr.DesignManager;
				try
				{
					// The finally below puts Selector back, so that the design manager is left
					// with Selector even when an assertion fails.
					ContextMenu(app, "Tools", "Quick Selection Tool");
					Assert.Equal(DesignToolType.DynamicSelector, design.DefaultTool);
					design.SaveUserSettings();
					// Quick selection counts as the default tool while the program runs, but the
					// saved setting reads "Selector", and after the save DefaultTool reads
					// Selector too.
					Assert.Equal("Selector", PelteMex.LWData.LWDataManager.DesignSettings.GetString("defaultTool", null));
					Assert.Equal(DesignToolType.Selector, design.DefaultTool);
				}
				finally
				{
					design.DefaultTool = DesignToolType.Selector;
				}
			}
		}

		[Fact]
		public void AClickSelectsAnObjectAndADragMovesIt()
		{
			using (AtomApp app = new AtomApp())
			{
				Label a = NewLabel(app, 10, 10);
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", a, NewLabel(app, 200, 10));

				app.Click(a);
				Assert.Same(a, app.Window.DesignModeHandler.SelectionList.Single().Atom);

				Point from = Centre(a);
				Drag(app, from, new Point(from.X + 50, from.Y + 30));
				// Corner (10, 10) plus the drag's (50, 30) gives (60, 40). Children[0] being still
				// the same label shows the move neither replaced nor reordered it.
				Assert.Equal(new Point(60, 40), a.BoundingBox.Location);
				Assert.Same(a, page.Children[0]);
				Assert.True(page.IsDirty);
			}
		}

		[Fact]
		public void TextDroppedOnAMessageWindowIsAnEditOfThePage()
		{
			using (AtomApp app = new AtomApp())
			{
				MessageWindow mw = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 300, 100) };
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", mw);

				// DragEventArgs carries screen coordinates, so the centre is turned into screen
				// terms first.
				Point p = app.Window.PointToScreen(Centre(mw));
				app.Raise("OnDragDrop", new DragEventArgs(new DataObject("hello"), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy));
				Assert.Equal("hello", mw.GetText(GetTextType.Plain, false, false, false));
				Assert.True(page.IsDirty);
			}
		}

		[Fact]
		public void AMarqueeSelectsWhatItCrossesAndALeftClickPassesOverALockedObject()
		{
			using (AtomApp app = new AtomApp())
			{
				Label a = NewLabel(app, 10, 10);
				Label b = NewLabel(app, 150, 10);
				Label far = NewLabel(app, 10, 200);
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", a, b, far);
				DesignMode design = app.Window.DesignModeHandler;

				Rectangle r = page.ScreenRect;
				// Drawn from 5, 5 to 200, 40 past the page's corner, the marquee crosses a at x 10
				// and b at x 150 but ends above far at y 200.
				Drag(app, new Point(r.X + 5, r.Y + 5), new Point(r.X + 200, r.Y + 40));
				// Sorting by X makes the check independent of the order the selection was built
				// in.
				Assert.Equal(new[] { a, b }, design.SelectionList.Select(s => s.Atom).OrderBy(x => x.BoundingBox.X));

				far.Locked = true;
				app.Click(far);
				Assert.DoesNotContain(design.SelectionList, s => s.Atom == far);
			}
		}

		[Fact]
		public void LettersTypedOnASelectedButtonBecomeItsLabelWhenReturnEndsTheEdit()
		{
			using (AtomApp app = new AtomApp())
			{
				Button a = NewButton(app, 10, 10);
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", a);
				app.Click(a);
				// The click selected what is on the button, so Select Parent moves the selection
				// up to the button itself.
				ContextMenu(app, "Select Parent");

				// With the button selected, a typed letter starts an edit of its label.
				app.Raise("OnKeyPress", new KeyPressEventArgs('h'));
				// the editor's task bar is up and leaves the keyboard to the page (Mono's loop drops keys held by a tool strip)
				Assert.Null(typeof(Application).GetProperty("KeyboardCapture", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)?.GetValue(null));
				app.Raise("OnKeyPress", new KeyPressEventArgs('i'));
				// Return ends the edit and commits both letters as the button's text.
				app.Raise("OnKeyDown", new KeyEventArgs(Keys.Return));
				Assert.Equal("hi", a.Text);
			}
		}

		[Fact]
		public void TheAlignMenuLinesTheSelectionUpAndZoomInScalesThePage()
		{
			using (AtomApp app = new AtomApp())
			{
				Button a = NewButton(app, 10, 10);
				Button b = NewButton(app, 40, 100);
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", a, b);

				Menu(app, "Edit", "Select All");
				Assert.Equal(2, app.Window.DesignModeHandler.SelectionList.Count);
				// a starts at X 10 and b at X 40, so equal X values show that the align took
				// effect.
				ContextMenu(app, "Align", "Lefts");
				Assert.Equal(a.BoundingBox.X, b.BoundingBox.X);

				ContextMenu(app, "Tools", "Zoom In");
				// One Zoom In from the starting scale of 1 adds SCALE_INC once.
				Assert.Equal(1f + DesignMode.SCALE_INC, page.Scale.X);
			}
		}

		[Fact]
		public void CopyPasteAddsAnObjectAndUndoRedoTakeItAwayAndBack()
		{
			using (AtomApp app = new AtomApp())
			{
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", NewLabel(app, 10, 10));
				// opened again, as a user finds it, so that its first undo point holds the label
				int id = page.PageId;
				app.Main.PageClose(page);
				page = app.Main.PageOpen(id);

				app.Click(page.Children[0]);
				Menu(app, "Edit", "Copy");
				Menu(app, "Edit", "Paste");
				Assert.Equal(2, page.Children.Count);
				// Paste places the copy offset by CopyPasteOffset on both axes from the original
				// at (10, 10).
				Assert.Equal(new Point(10 + DesignManager.CopyPasteOffset, 10 + DesignManager.CopyPasteOffset), page.Children[1].BoundingBox.Location);

				Menu(app, "Edit", "Undo");
				// After undo and redo the page is read through CurrentPage instead of the local
				// variable.
				Assert.Single(app.Window.MainWindow.CurrentPage.Children);
				Menu(app, "Edit", "Redo");
				Assert.Equal(2, app.Window.MainWindow.CurrentPage.Children.Count);
			}
		}

		[Fact]
		public void CutTakesTheObjectAwayAndPasteStyleCarriesItsFontToAnother()
		{
			using (AtomApp app = new AtomApp())
			{
				Label a = NewLabel(app, 10, 10);
				Label b = NewLabel(app, 150, 10);
				// Only a gets the 20-point bold font, so b's font after Paste Style can only have
				// come from a.
				a.Font = new Font(FontFamily.GenericSansSerif, 20f, FontStyle.Bold);
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", a, b);

				app.Click(a);
				ContextMenu(app, "Copy Style");
				app.Click(b);
				ContextMenu(app, "Paste Style");
				Assert.Equal(20f, b.Font.Size);
				Assert.True(b.Font.Bold);

				// b was clicked last and is the one selected, so Cut removes b and leaves only a.
				Menu(app, "Edit", "Cut");
				Assert.Equal(new[] { a }, page.Children);
				Menu(app, "Edit", "Paste");
				Assert.Equal(2, page.Children.Count);
			}
		}

		[Fact]
		public void InSwapModeTwoClickedButtonsTradePlacesAndEscapeDropsAHalfMadeSwap()
		{
			using (AtomApp app = new AtomApp())
			{
				Button a = NewButton(app, 10, 10);
				Button b = NewButton(app, 200, 10);
				// The script sets said when a is selected in Run. Checking said later shows a
				// click there ran the script.
				a.Events.Add(new ScriptEvent(ScriptEventType.Selected, "said = \"a\""));
				// each holds a symbol, as the symbol panel puts one on a button: a click on it picks the button
				foreach (Button button in new[] { a, b })
					button.AddAndPlaceChildren(new PelteMex.Atom.Atom[] { new SmartSym(app.Main, new Rectangle(0, 0, 50, 50),
						new PelteMex.LWData.SymbolReference(new Bitmap(8, 8)), "pear", SmartSymLayout.BottomCenter, app.AppMngr.DefaultTheme.DefaultTextFormatting) }, new[] { false }, out bool _);
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", a, b);

				Menu(app, "Edit", "Swap");
				app.Click(a);
				app.Click(b);
				// One pair of clicks in Swap trades the x positions of 10 and 200.
				Assert.Equal(200, a.BoundingBox.X);
				Assert.Equal(10, b.BoundingBox.X);

				// Escape goes back to Run, where a click runs the button's script and swaps nothing, and
				// the button picked before it is forgotten
				app.Click(a);
				app.Raise("OnKeyDown", new KeyEventArgs(Keys.Escape));
				Assert.Equal(ApplicationMode.Use, app.Window.Mode);
				app.Click(a);
				app.Click(b);
				// In Run the clicks ran a's script and moved nothing, so a stays at 200.
				Assert.Equal("a", app.Var("said"));
				Assert.Equal(200, a.BoundingBox.X);
				Menu(app, "Edit", "Swap");
				// A single click after switching back to Swap picks only the first button of a
				// pair. The pick made before Escape is not carried over, so nothing moves yet.
				app.Click(b);
				Assert.Equal(200, a.BoundingBox.X);
				Assert.Equal(10, b.BoundingBox.X);
				// Run > Swap: two clicks swap
				app.Click(a);
				Assert.Equal(10, a.BoundingBox.X);
				Assert.Equal(200, b.BoundingBox.X);
			}
		}

		[Fact]
		public void InRunAButtonThatMovesIsDraggedIntoATargetAndOneThatDoesntStays()
		{
			using (AtomApp app = new AtomApp())
			{
				Button a = NewButton(app, 10, 10);
				// Only a gets DragType Move; still keeps its default, and the group box is marked
				// as a target to drop into.
				a.DragType = MovableObjectType.Move;
				Button still = NewButton(app, 10, 100);
				GroupBox box = new GroupBox(app.Main) { BoundingBox = new Rectangle(150, 10, 200, 200), IsTarget = true };
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home", a, still, box);

				Menu(app, "Edit", "Run");
				Drag(app, Centre(a), Centre(box));
				// Dropped on the target, a becomes a child of the box, while still, which does not
				// move, keeps the page as its parent.
				Assert.Same(box, a.Parent);
				Drag(app, Centre(still), Centre(box));
				Assert.Same(page, still.Parent);
			}
		}
	}
}
