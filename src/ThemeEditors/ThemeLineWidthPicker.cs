/*
 * Lists line widths as stacked full-width rows. Each row is labelled "N pt" and shows a solid line
 * that many units wide, and a selection raises ItemSelected with the chosen width.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.ThemeEditors
{
	public class ThemeLineWidthPicker : ThemePicker
	{
        #region member variables
        public event ItemSelectedEvent ItemSelected;
        #endregion

        #region constructors
        public ThemeLineWidthPicker(PelteMex.Themes.Theme theme)
            : this(theme, 0)
        {
        }

        public ThemeLineWidthPicker(PelteMex.Themes.Theme theme, int[] lineWidths)
            : this(theme, lineWidths, 0)
        {
        }

        public ThemeLineWidthPicker(PelteMex.Themes.Theme theme, int ctrlWidth)
            : this(theme, null, ctrlWidth)
        {
        }

		public ThemeLineWidthPicker(PelteMex.Themes.Theme theme, int[] lineWidths, int ctrlWidth)
            : base(theme)
		{
			int itemWidth = DfltWidth;
			int itemHeight = LineHeight;
			int xItem = 0;
			int yItem = 0;
			int height = 0;
			int width = 0;

			if (ctrlWidth > 0)
				itemWidth = ctrlWidth;

			width = itemWidth;

			Rectangle rect = new Rectangle(xItem, yItem, itemWidth, itemHeight);

            // A null array means the default widths 1 through 8. An empty array produces no rows
            // and a control of zero height, and values are used as given, without range checks.
            if (lineWidths == null)
            {
                lineWidths = new int[]{1, 2, 3, 4, 5, 6, 7, 8};
            }
            for(int i=0; i < lineWidths.Length; i++)
			{
                // Each row is LineHeight tall, so the eight default widths give a height of 8 ×
                // LineHeight.
                _items.Add(new LineWidthItem(lineWidths[i] + " pt", rect, lineWidths[i]));
				rect.Y += itemHeight;
				height += itemHeight;
			}

			// make control just tall enough to fit items
			Size = new Size( width, height );
		}

        protected LineWidthItem CurItem()
        {
            // Returns null when no item is current. The cast holds because only LineWidthItem rows
            // are added.
            return _curItem < 0 ? null : (LineWidthItem)_items[_curItem];
        }

        protected override void OnItemSelected()
        {
            if (ItemSelected != null)
            {
                LineWidthItem item = CurItem();
                if (item != null)
                    ItemSelected(item.Width);
            }
        }
        #endregion

        #region delegates
        public delegate void ItemSelectedEvent(int lineWidth);
        #endregion

        protected class LineWidthItem : ThemePicker.PickerItem
        {
            public int Width;

            public LineWidthItem(string name, Rectangle rect, int width)
                : base(name, rect)
            {
                this.Width = width;
            }

            public override void Draw(Graphics g)
            {
                StringFormat format = new StringFormat(StringFormatFlags.LineLimit);
                format.LineAlignment = StringAlignment.Center;
                // The label is drawn across the whole row, vertically centered. The sample line
                // starts at x = 30 so that it sits right of the label, and it ends 10 pixels short
                // of the right edge.
                g.DrawString(Name, SystemFonts.MenuFont, Brushes.DarkBlue, Rect, format);
                
                Pen pen = PelteMex.Themes.ThemeHelper.CreatePen(Color.Black, Width, PelteMex.Themes.ThemeLineStyle.Solid);
                int yMiddle = Rect.Y + Rect.Height / 2;
                g.DrawLine(pen, 30, yMiddle, Rect.Right - 10, yMiddle);
            }
        }
	}
}
