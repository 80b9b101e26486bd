/*
 * Drives DvPopupMenu and DvTabControl directly with key and mouse events, and checks which item or
 * tab each event picks.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Tests.Shell;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	public class MenuAndTabTests
	{
		[Fact]
		public void KeysPickAnItemFromAPopupMenuAndCloseIt()
		{
			DvPopupMenu menu = new DvPopupMenu(null);
			foreach (string text in new[] { "Cut", "Copy", "Paste" })
				menu.Add(text, null, text.ToLower());
			DvMenuItem picked = null;
			bool closed = false;
			menu.ItemSelected += (item, index) => picked = item;
			menu.Closed += (s, e) => closed = true;
			menu.Show(10, 10);

			// Ctrl+Home moves to the first item and Down moves to the second, so Enter picks Copy
			// and closes the menu; the item's tag is the third argument given to Add.
			menu.DoKeyDown(new KeyEventArgs(Keys.Control | Keys.Home));
			menu.DoKeyDown(new KeyEventArgs(Keys.Down));
			menu.DoKeyDown(new KeyEventArgs(Keys.Enter));

			Assert.Equal("copy", picked.Tag);
			Assert.True(closed);
			menu.Dispose();
		}

		[Fact]
		public void AClickAtAPopupMenusLeftEdgePicksTheItemThere()
		{
			DvPopupMenu menu = new DvPopupMenu(null);
			menu.Add("Cut", null, "cut");
			DvMenuItem picked = null;
			menu.ItemSelected += (item, index) => picked = item;
			menu.Show(10, 10);

			// The release lands at x 0, the menu's left edge, and it still picks Cut.
			ShellWindow.Raise(menu, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

			Assert.Equal("cut", picked?.Tag);
			menu.Dispose();
		}

		/// <summary>
		/// Exposes the protected mouse handlers so that a test can click at a given point.
		/// </summary>
		private class ClickableTabs : DvTabControl
		{
			public void Click(Point p)
			{
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
			}
		}

		[Fact]
		public void ClickOnATabSelectsItsPage()
		{
			using (Form form = new Form())
			{
				ClickableTabs tabs = new ClickableTabs { Dock = DockStyle.Fill };
				form.Controls.Add(tabs);
				// The form is shown so the tabs get laid out; the click then goes to the centre of
				// the second tab's box, which selects index 1.
				form.Show();
				tabs.TabPages.Add("Home");
				DvTabPage food = tabs.TabPages.Add("Food", null, false);
				string selected = null;
				tabs.TabSelected += (s, tab) => selected = tab.Text;

				Rectangle box = food.BoundingBox;
				tabs.Click(new Point(box.X + box.Width / 2, box.Y + box.Height / 2));
				Assert.Equal("Food", selected);
				Assert.Equal(1, tabs.SelectedIndex);
			}
		}
	}
}
