/*
 * Group box whose drop-control clicks are passed to the parent window as a native mouse message,
 * with the point moved into the parent's coordinates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using PelteMex.Native;

namespace PelteMex.WinControls
{
	public class PropertyGroupBox : DvControlDropper
	{
		public PropertyGroupBox()
		{
			Padding = new System.Windows.Forms.Padding(4);
		}

		public PropertyGroupBox(IContainer container)
			: base(container)
		{
			container.Add(this);
		}

		protected override void OnDropControlClicked(MouseEventArgs e)
		{
			SendMouseToParent(this, NativeMethods.WM_LBUTTONDOWN, e.Location);
		}

		public static void SendMouseToParent(Control child, int msg, Point pos)
		{
			int x = child.Location.X + pos.X;
			int y = child.Location.Y + pos.Y;
			// Packs y into the high and x into the low 16 bits; x 10, y 5 gives 0x0005000A.
			IntPtr lParam = new System.IntPtr((y & 0xFFFF) << 16 |
											  (x & 0xFFFF));
			if (child.Parent != null)
			{
				NativeMethods.SendMessage(child.Parent.Handle, msg, System.IntPtr.Zero, lParam);
			}
		}
	}
}
