/*
 * Selects list rows with the mouse, finding each row's position through HitTest rather than
 * assuming a row height.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.WinControls
{
	public class ListViewTests
	{
		private static void Click(DvListView list, string text)
		{
			// Scans down x = 20 from y 0 to 199 and takes the first point over the named row;
			// First throws if no such point exists.
			Point p = Enumerable.Range(0, 200).Select(y => new Point(20, y))
				.First(pt => list.HitTest(pt).Item != null && list.HitTest(pt).Item.Text == text);
			list.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
			list.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0));
		}

		[Fact]
		public void ClickSelectsTheRowUnderTheMouse()
		{
			using (WinDvListView host = new WinDvListView())
			{
				host.Size = new Size(200, 200);
				DvListView list = host.ListView;
				list.View = View.Details;
				list.MultiSelect = false;
				list.Columns.Add("Name", 150);
				foreach (string name in new[] { "apple", "banana", "cherry" })
					list.Items.Add(name);
				int changes = 0;
				list.SelectedIndexChanged += (s, e) => changes++;

				Click(list, "banana");
				Assert.Equal(1, list.SelectedItems.Count);
				Assert.Equal("banana", list.SelectedItems[0].Text);

				Click(list, "cherry");
				Assert.Equal(1, list.SelectedItems.Count);
				Assert.Equal("cherry", list.SelectedItems[0].Text);
				// At least rather than exactly two, since a click may also report the old row
				// being deselected.
				Assert.True(changes >= 2);
			}
		}
	}
}
