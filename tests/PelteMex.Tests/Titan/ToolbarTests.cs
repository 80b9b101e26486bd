using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.CoreDialogs;
using PelteMex.Tests.Atom;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.Titan
{
	/// <summary>
	/// The designer's tool bar of the started main window: its buttons choose the design tools, and
	/// follow the tool chosen elsewhere.
	/// </summary>
	[Collection("Started program")]
	public class ToolbarTests
	{
		private static DvToolbar ToolBar(AtomApp app)
		{
			return app.Atlas.Controls.OfType<WinDvToolbar>().Single().Toolbar;
		}

		/// <summary>The tool's button; the file commands' buttons come first.</summary>
		internal static CustomToolbarButton Button(AtomApp app, DesignToolType type)
		{
			return ((DvToolbarGroup)ToolBar(app)[1]).Cast<CustomToolbarButton>().Single(b => b.Tool.Type == type);
		}

		/// <summary>Clicks the button on the tool bar with the mouse.</summary>
		private static void Click(AtomApp app, CustomToolbarButton btn)
		{
			Point p = btn.GetPos(true);
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X + 4, p.Y + 4, 0);
			ToolBar(app).OnMouseDown(e);
			ToolBar(app).OnMouseUp(e);
		}

		private static void ToolsMenu(AtomApp app, string item)
		{
			using (ContextMenuStrip menu = new ContextMenuStrip())
			{
				app.Window.DesignModeHandler.OnContextMenu(menu);
				((ToolStripMenuItem)menu.Items.OfType<ToolStripItem>().First(i => i.Text == "Tools")).DropDownItems
					.OfType<ToolStripItem>().First(i => i.Text == item).PerformClick();
			}
		}

		[Fact]
		public void TheFreeformToolPickedOnTheToolBarDrawsANewButtonWhereTheMouseIsDragged()
		{
			using (AtomApp app = new AtomApp())
			{
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home");
				Click(app, Button(app, DesignToolType.FreeformButton));
				Assert.Equal(DesignToolType.FreeformButton, app.Window.DesignModeHandler.CurrentTool);
				Assert.True(Button(app, DesignToolType.FreeformButton).Checked);

				// an outline dragged on the page
				Point o = page.ScreenRect.Location;
				Point[] path = { new Point(o.X + 40, o.Y + 40), new Point(o.X + 140, o.Y + 40), new Point(o.X + 140, o.Y + 120), new Point(o.X + 40, o.Y + 120) };
				app.Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, path[0].X, path[0].Y, 0));
				foreach (Point p in path)
					app.Raise(p == path[0] ? "OnMouseDown" : "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
				app.Raise("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, path[3].X, path[3].Y, 0));

				FreeformButton made = Assert.IsType<FreeformButton>(Assert.Single(page.Children));
				Assert.Equal(100, made.ScreenRect.Width);
				// the tool isn't repeatable: the designer goes back to the selector, and so does the tool bar
				Assert.Equal(DesignToolType.Selector, app.Window.DesignModeHandler.CurrentTool);
				Assert.True(Button(app, DesignToolType.Selector).Checked);
				Assert.False(Button(app, DesignToolType.FreeformButton).Checked);
			}
		}

		[Fact]
		public void AnObjectsToolPickedOnTheToolBarPlacesACopyOfItsObjectWhereThePageIsClicked()
		{
			using (AtomApp app = new AtomApp())
			{
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home");
				Click(app, Button(app, DesignToolType.Label));
				Assert.Equal(DesignToolType.Label, app.Window.DesignModeHandler.CurrentTool);

				Point at = page.ScreenRect.Location + new Size(40, 30);
				app.Click(at);

				PelteMex.Atom.Label made = Assert.IsType<PelteMex.Atom.Label>(Assert.Single(page.Children));
				Assert.Equal("Label", made.Text);
				// its corner at the click
				Assert.InRange(made.ScreenRect.X, at.X - 1, at.X);
				Assert.InRange(made.ScreenRect.Y, at.Y - 1, at.Y);
				Assert.Same(made, app.Window.DesignModeHandler.SelectionList.Single().Atom);
				// the tool's own object stays off the page, for the next click
				Assert.NotSame(app.AppMngr.DesignManager.ToolList[(int)DesignToolType.Label].Atom, made);
			}
		}

		[Fact]
		public void ASplitButtonsItemPicksItsToolAndTheButtonFollowsTheToolChosenElsewhere()
		{
			using (AtomApp app = new AtomApp())
			{
				Page page = app.NewPage(app.Window.ProjectManager.RootProject, "Home");
				CustomToolbarDropDownButton spray = (CustomToolbarDropDownButton)Button(app, DesignToolType.RectArray);

				// the arrow opens the drop-down, whose second item picks the circular spray
				Point p = spray.GetPos(true);
				ToolBar(app).OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X + spray.Width - 3, p.Y + 4, 0));
				DvPopupMenu menu = (DvPopupMenu)typeof(CustomToolbarSplitButton).GetField("_popupMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(spray);
				Assert.True(menu.Visible);
				menu.SelectItem(1);
				Assert.Equal(DesignToolType.CircArray, app.Window.DesignModeHandler.CurrentTool);
				Assert.Equal("Circular Spray", spray.Text);
				Assert.True(spray.Checked);

				// chosen in the designer's context menu, the tool shows on its button
				ToolsMenu(app, "Selector Tool");
				Assert.True(Button(app, DesignToolType.Selector).Checked);
				Assert.False(spray.Checked);
				ToolsMenu(app, "Rectangular Spray Tool");
				Assert.Equal("Rectangular Spray", spray.Text);
				Assert.True(spray.Checked);

				// reset to the default tool of the button, which the main window checks
				spray.SelectIdx(1, true);
				spray.ResetButton();
				Assert.Equal(DesignToolType.RectArray, app.Window.DesignModeHandler.CurrentTool);
				Assert.Equal("Rectangular Spray", spray.Text);
				Assert.True(spray.Checked);

				// the File tool bar's Save Page button saves the changed page
				page.IsDirty = true;
				Click(app, ((DvToolbarGroup)ToolBar(app)[0]).Cast<CustomFileButton>().Single(b => b.Text == "Save Page"));
				Assert.False(page.IsDirty);
			}
		}

		[Fact]
		public void TheGadgetsButtonOnTheAuxiliaryToolBarShowsTheGadgetPanel()
		{
			using (AtomApp app = new AtomApp())
			{
				PelteMex.Atlas.SymbolTool symbols = PelteMex.Tests.SymbolEditor.EditorDriver.Find<PelteMex.Atlas.SymbolTool>(app.Atlas);
				PelteMex.Atlas.GadgetTool gadgets = PelteMex.Tests.SymbolEditor.EditorDriver.Find<PelteMex.Atlas.GadgetTool>(app.Atlas);
				DvToolbar auxBar = symbols.Parent.Controls.OfType<WinDvToolbar>().Single().Toolbar;
				OutlookToolbarButton[] buttons = ((DvToolbarGroup)auxBar[0]).Cast<OutlookToolbarButton>().ToArray();
				Assert.True(symbols.Visible);
				Assert.False(gadgets.Visible);

				foreach (OutlookToolbarButton btn in buttons.Reverse())
				{
					Point p = btn.GetPos(true);
					MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X + 4, p.Y + 4, 0);
					auxBar.OnMouseDown(e);
					auxBar.OnMouseUp(e);
					Assert.Equal(btn.Text == "Gadgets", gadgets.Visible);
					Assert.Equal(btn.Text == "Symbols", symbols.Visible);
					Assert.True(btn.Checked);
				}
			}
		}
	}
}
