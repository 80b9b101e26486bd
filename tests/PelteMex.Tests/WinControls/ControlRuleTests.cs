/*
 * Checks rules of the custom WinForms controls: a combo box filled from an enum, a tree that shows
 * one panel per selected node, an up-down control that takes typed values at once, and a scroll
 * host. ScrollWatcher records what the hosted control sees at the moment it is told of a scroll.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	public class ControlRuleTests
	{
		[Fact]
		public void ComboItemsFollowTheEnumsValuesAndAreReadByValue()
		{
			using (DvComboBox combo = new DvComboBox())
			{
				combo.AddComboItems(typeof(TTSRangeHighlightType));
				Array values = Enum.GetValues(typeof(TTSRangeHighlightType));
				object last = values.GetValue(values.Length - 1);

				// Using the enum value as an index holds only while the enum's values run 0, 1, 2
				// and so on, in the order AddComboItems adds them.
				combo.SelectedIndex = Convert.ToInt32(last);
				Assert.Equal(last, combo.SelectedItemValue);

				combo.SelectedItemValue = values.GetValue(0);
				Assert.Equal(0, combo.SelectedIndex);
				combo.SelectedItemValue = null;
				Assert.Equal(-1, combo.SelectedIndex);
				Assert.Null(combo.SelectedItemValue);
			}
		}

		[Fact]
		public void ControlTreeShowsThePanelOfTheSelectedNode()
		{
			using (Form form = new Form())
			{
				DvControlTree tree = new DvControlTree();
				form.Controls.Add(tree);
				form.Show();
				Panel access = new Panel(), touch = new Panel();
				DvControlTree.DvControlTreeNode parent = tree.AddPanel(null, "Access Method", 6, access);
				tree.AddPanel(parent, "General", 7, access);
				tree.AddPanel(parent, "Touch Enter", 8, touch);

				// Only node 8's panel is shown. access, which two nodes share, keeps the first
				// node given it as its Tag, and ControlPanels keeps one entry per node, repeats
				// included.
				tree.ActivePanel = 8;
				Assert.True(touch.Visible);
				Assert.False(access.Visible);
				Assert.Same(parent, access.Tag);
				Assert.Equal(new Control[] { access, access, touch }, tree.ControlPanels);
			}
		}

		[Fact]
		public void ImmediateUpDownTakesTheValueAsItIsTyped()
		{
			using (Form form = new Form())
			{
				ImmediateNumericUpDown upDown = new ImmediateNumericUpDown { Minimum = 0, Maximum = 100 };
				form.Controls.Add(upDown);
				form.Show();
				decimal seen = -1;
				upDown.ValueChanged += (s, e) => seen = upDown.Value;

				TextBox edit = upDown.Controls.OfType<TextBox>().Single();
				edit.Text = "42";
				Assert.Equal(42, seen);
				// 420 lies above Maximum 100, so no ValueChanged is raised and seen keeps 42.
				edit.Text = "420";
				Assert.Equal(42, seen);
			}
		}

		/// <summary>
		/// A hosted control that sees the host's position while it is told of a scroll.
		/// </summary>
		private class ScrollWatcher : HostedControlBase
		{
			public Point Told, HostDuringTell;
			public ScrollWatcher() : base(null) { }
			public override Point ScrollPosition
			{
				get { return base.ScrollPosition; }
				// Reading ControlHost.ScrollPosition here shows whether the host has already moved
				// when it tells its hosted control.
				set { Told = value; HostDuringTell = ControlHost.ScrollPosition; }
			}
		}

		private class ScrollingHost : ControlHost
		{
			public ScrollWatcher Watcher = new ScrollWatcher();
			public ScrollingHost() { SetHostedControl(Watcher); }
			public VScrollBar Bar { get { return _scrollV; } }
		}

		[Fact]
		public void HostScrollsWithinTheRangeAndTellsTheHostedControlOfAScroll()
		{
			using (ScrollingHost host = new ScrollingHost { Size = new Size(100, 100) })
			{
				host.EnableScroll(false, true);
				// The requested 500 lies past the range and the host settles at 80, its end, so
				// Down is refused; the vertical bar's width comes off the hosted control's bounds.
				host.SetVScroll(500, 0, 99, 1, 20);
				Assert.Equal(new Point(0, 80), host.ScrollPosition);
				Assert.False(host.CanScroll(ScrollDirection.Down));
				Assert.True(host.CanScroll(ScrollDirection.Up));
				Assert.Equal(new Rectangle(0, 0, 100 - host.ScrollSize.Width, 100), host.Watcher.BoundingBox);

				host.Bar.Value = 10;
				// OnScroll is protected on ScrollBar, so reflection raises the scroll as a drag
				// from 80 to 10 would.
				typeof(ScrollBar).GetMethod("OnScroll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(host.Bar, new object[] { new ScrollEventArgs(ScrollEventType.ThumbPosition, 80, 10) });
				// The hosted control is told 10 while the host still reports 80; only afterwards
				// does the host's own position become 10.
				Assert.Equal(new Point(0, 10), host.Watcher.Told);
				Assert.Equal(new Point(0, 80), host.Watcher.HostDuringTell);
				Assert.Equal(new Point(0, 10), host.ScrollPosition);
			}
		}
	}
}
