/*
 * Drives a toolbar through synthetic mouse input and checks which button events fire. The checks
 * cover hit-testing a click, cancelling a click when the mouse is released elsewhere, radio
 * buttons in a group keeping one checked, and a split button telling its drop part from its main
 * part. Each test builds a 200 by 30 host, adds buttons to host.Toolbar, subscribes counters and
 * then replays Hover, Press and Release at client coordinates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	public class ToolbarTests
	{
		/// <summary>
		/// The host as a Form would hold it, with the mouse messages the host forwards.
		/// </summary>
		private class TestToolbarHost : WinDvToolbar
		{
			/// <summary>
			/// Calling the protected mouse handlers directly feeds input to the toolbar without any
			/// real window messages.
			/// </summary>
			public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
			public void Release(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
			public void Hover(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0)); }
		}

		private static DvToolbarButton Button(DvToolbarButtonType type, string text)
		{
			// Every button gets the same fixed sizes, so the coordinates used in the tests land on
			// predictable buttons.
			return new DvToolbarButton(type, text, new Bitmap(16, 16), 24, 24, 16, 16);
		}

		[Fact]
		public void ClickOnAButtonRaisesItsClick()
		{
			using (TestToolbarHost host = new TestToolbarHost { Size = new Size(200, 30) })
			{
				DvToolbarButton first = Button(DvToolbarButtonType.Normal, "first");
				DvToolbarButton second = Button(DvToolbarButtonType.Normal, "second");
				host.Toolbar.Add(first);
				host.Toolbar.Add(second);
				int firstClicks = 0, secondClicks = 0;
				first.Click += (s, e) => firstClicks++;
				second.Click += (s, e) => secondClicks++;

				// x=30 lies past the first button, so only the second button's Click is expected.
				host.Hover(30, 10);
				host.Press(30, 10);
				host.Release(30, 10);

				Assert.Equal(0, firstClicks);
				Assert.Equal(1, secondClicks);
			}
		}

		[Fact]
		public void ReleaseAwayFromThePressedButtonCancelsTheClick()
		{
			using (TestToolbarHost host = new TestToolbarHost { Size = new Size(200, 30) })
			{
				DvToolbarButton button = Button(DvToolbarButtonType.Normal, "b");
				host.Toolbar.Add(button);
				int clicks = 0;
				button.Click += (s, e) => clicks++;

				host.Press(5, 5);
				// The press is on the only button at x=5, but the release is at x=150 in empty
				// toolbar space, so Click must not fire.
				host.Release(150, 5);

				Assert.Equal(0, clicks);
			}
		}

		[Fact]
		public void RadioButtonsInAGroupKeepOneChecked()
		{
			using (TestToolbarHost host = new TestToolbarHost { Size = new Size(200, 30) })
			{
				DvToolbarGroup group = new DvToolbarGroup();
				DvToolbarButton pen = Button(DvToolbarButtonType.Normal, "pen");
				DvToolbarButton fill = Button(DvToolbarButtonType.Normal, "fill");
				pen.CheckType = fill.CheckType = DvToolbarItem.CheckStateType.Radio;
				group.Add(pen);
				group.Add(fill);
				host.Toolbar.Add(group);
				// pen starts checked, and pressing at x=30 hits fill, the second member of the
				// group.
				pen.Checked = true;

				host.Press(30, 5);
				host.Release(30, 5);

				Assert.False(pen.Checked);
				Assert.True(fill.Checked);
				// FindItem still finds fill even though fill sits inside the group, not directly
				// in the toolbar.
				Assert.Same(fill, host.Toolbar.FindItem(item => item.Checked, true));
			}
		}

		[Fact]
		public void PressOnASplitButtonsDropPartOpensTheDropDownWithoutAClick()
		{
			using (TestToolbarHost host = new TestToolbarHost { Size = new Size(200, 30) })
			{
				DvToolbarButton split = Button(DvToolbarButtonType.Split, "split");
				host.Toolbar.Add(split);
				int clicks = 0, drops = 0;
				split.Click += (s, e) => clicks++;
				split.DropDownOpening += (s, e) => drops++;

				// split.Width - 2 is near the button's right edge, which is the drop part, while
				// x=2 is the main part. Each press and release pair should raise exactly one of
				// the two events.
				host.Press(split.Width - 2, 5);
				host.Release(split.Width - 2, 5);
				host.Press(2, 5);
				host.Release(2, 5);

				Assert.Equal(1, drops);
				Assert.Equal(1, clicks);
			}
		}
	}
}
