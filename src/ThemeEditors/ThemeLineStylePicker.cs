/*
 * Lists every ThemeLineStyle value as a full-width row that shows a sample line, stacked from top
 * to bottom. It raises ItemSelected with the chosen style when the base picker reports a
 * selection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.ThemeEditors
{
	public class ThemeLineStylePicker : ThemePicker
	{
        #region member variables
        public event ItemSelectedEvent ItemSelected;
        #endregion

        #region constructors
        public ThemeLineStylePicker(PelteMex.Themes.Theme theme)
            : this(theme, 0)
        {
        }

        public ThemeLineStylePicker(PelteMex.Themes.Theme theme, int ctrlWidth)
            : base(theme)
		{
			// Rows are DfltWidth wide unless a positive ctrlWidth is given. Zero or a negative
			// value keeps the default.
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

            PelteMex.Themes.ThemeLineStyle[] lineStyles = (PelteMex.Themes.ThemeLineStyle[])Enum.GetValues(typeof(PelteMex.Themes.ThemeLineStyle));
            string[] lineStyleNames = Enum.GetNames(typeof(PelteMex.Themes.ThemeLineStyle));
            // Each value adds one LineHeight row, so the control's height is the number of enum
            // values times LineHeight. GetNames and GetValues return the same enum in matching
            // order.
            for (int i = 0; i < lineStyles.Length; i++)
			{
                _items.Add(new LineItem(lineStyleNames[i], rect, lineStyles[i]));
				rect.Y += itemHeight;
				height += itemHeight;
			}

			// make control just tall enough to fit items
			Size = new Size( width, height );
		}

        protected LineItem CurItem()
        {
            // Returns null when no item is current. Every item added here is a LineItem, so the
            // cast holds.
            return _curItem < 0 ? null : (LineItem)_items[_curItem];
        }

        protected override void OnItemSelected()
        {
            if (ItemSelected != null)
            {
                LineItem item = CurItem();
                if (item != null)
                    ItemSelected(item._style);
            }
        }

        #endregion

        #region delegates
        public delegate void ItemSelectedEvent(PelteMex.Themes.ThemeLineStyle style);
        #endregion

        protected class LineItem : ThemePicker.PickerItem
        {
            public PelteMex.Themes.ThemeLineStyle _style;

            public LineItem(string name, Rectangle rect, PelteMex.Themes.ThemeLineStyle style)
                : base(name, rect)
            {
                _style = style;
            }

            public override void Draw(Graphics g)
            {
                int width = 5;
				Pen pen = PelteMex.Themes.ThemeHelper.CreatePen(Color.Black, width, _style);
                // The sample is a 5-wide pen in the item's style, drawn across the vertical middle
                // of the row with 10 pixels left free at each end. The x values are absolute,
                // which lines up because every row starts at x = 0.
                int yMiddle = Rect.Y + Rect.Height / 2;
                g.DrawLine(pen, 10, yMiddle, Rect.Right - 10, yMiddle);
            }
		}
	}
}
