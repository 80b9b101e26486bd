/*
 * Builds a grid of clickable images on top of the ThemePicker base, one for each atom layout type
 * except Fill. The constructor places LayoutItem cells left to right and wraps to a new row when a
 * cell would pass the control width, then sizes the control to fit. When the base reports a
 * selection through OnItemSelected, the layout of the item at _curItem goes to ItemSelected
 * subscribers. AtomLayoutImage supplies the image each cell draws.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Themes;
using DA =		PelteMex.Atom;
using WC =		PelteMex.WinControls;
using PelteMex.ThemeEditors;
using System.Drawing.Drawing2D;
using DC = PelteMex.DesignerCore;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Picker that shows one image per atom layout type.
	/// </summary>
	public class AtomLayoutPicker : ThemePicker
	{

		public event ItemSelectedEvent ItemSelected;

		public delegate void ItemSelectedEvent(DA.AtomLayoutType layout);

		private const int ItemMargin = 4;

		public AtomLayoutPicker() : this(0)
		{
		}

		public AtomLayoutPicker(int ctrlWidth) : base(null)
		{
			int x					= ItemMargin;
			int y					= ItemMargin;
			int fullHeight			= 0;
			int fullWidth			= ItemMargin;
			// Cells are square, as wide as the fill image plus one margin, and every layout image
			// is drawn into a cell of that size whatever its own size.
			int rowH				= DC.Properties.Resources.layout_fill.Width + ItemMargin;

			// A width of zero or less leaves room for three cells per row; with a 32-pixel image,
			// rowH is 36 and the width is 120.
			if (ctrlWidth <= 0)
				ctrlWidth			= (rowH + ItemMargin) * 3;

			fullWidth = ctrlWidth;

			Rectangle	itemRect	= new Rectangle(x, y, rowH, rowH);

			fullHeight		= rowH + ItemMargin;

			DA.AtomLayoutType[] layouts		= (DA.AtomLayoutType[])Enum.GetValues(typeof(DA.AtomLayoutType));
			string[] layoutNames			= Enum.GetNames(typeof(DA.AtomLayoutType));

			for (int i=0; i < layouts.Length; i++)
			{
				if (layouts[i] == DA.AtomLayoutType.Fill)
					continue;		//"FILL" is not offered as a choice

				// The wrap test runs on the cell's right edge before the cell is added. At width
				// 120 and rowH 36, cells at x 4, 44 and 84 end at 40, 80 and 120 and stay on the
				// row, while x 124 ends at 160 and moves down.
				if (itemRect.Right > ctrlWidth)
				{
					itemRect.X	 = x;
					itemRect.Y	+= rowH + ItemMargin;
					fullHeight	+= rowH + ItemMargin;
				}

				// Enum.GetNames and Enum.GetValues list members in the same order, so index i
				// pairs each name with its value.
				_items.Add(new LayoutItem(layoutNames[i], itemRect, layouts[i]));

				itemRect.X		+= rowH + ItemMargin;
				
			} //end one section

			this.Size			=	new Size(fullWidth, fullHeight);
		}


		public static System.Drawing.Image AtomLayoutImage(DA.AtomLayoutType layout)
		{
			switch(layout)
			{
				case DA.AtomLayoutType.Fill:				return DC.Properties.Resources.layout_fill;
				case DA.AtomLayoutType.FreeForm:			return DC.Properties.Resources.layout_freeform;
				case DA.AtomLayoutType.Grid:				return DC.Properties.Resources.layout_grid;
				case DA.AtomLayoutType.AutoCenter:	return DC.Properties.Resources.layout_auto_center;
				case DA.AtomLayoutType.AutoGrid:			return DC.Properties.Resources.layout_auto_grid;
				case DA.AtomLayoutType.AutoCircular:			return DC.Properties.Resources.layout_auto_circle;
				default:									return DC.Properties.Resources.layout_freeform;
			}
		}


		protected class LayoutItem : PickerItem
		{
			public LayoutItem(string name, Rectangle rect, DA.AtomLayoutType layout) : base(name, rect)
			{
				Layout = layout;
			}

			public DA.AtomLayoutType Layout;

			public override void Draw(Graphics g)
			{
				Rectangle rect = Rect;
				// The image is inset two pixels on each side, leaving a gap between neighbouring
				// cells.
				rect.Inflate(-2, -2);

				System.Drawing.Image img = AtomLayoutPicker.AtomLayoutImage(Layout);

				if (img != null)
					g.DrawImage(img, rect);
			}
		}

		protected AtomLayoutPicker.LayoutItem CurItem()
		{
			// A negative _curItem means no item is current, and callers then get null.
			if (_curItem >= 0)
				return (LayoutItem)_items[_curItem];
			else
				return null;
		}

		protected override void OnItemSelected()
		{
			if (ItemSelected != null)
			{
				LayoutItem item = CurItem();
				if (item != null)
					ItemSelected(item.Layout);
			}

		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint (e);
		}

	}
}
