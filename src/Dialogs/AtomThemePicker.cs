/*
 * Lays out every user-accessible theme from the application manager as a grid of preview cells and
 * reports the chosen theme through ItemSelected. The constructor walks AppMngr.Themes and places
 * one ThemeItem per accessible theme left to right, starting a new row when the previous cell's
 * right edge has passed the control width, then sizes the control to the rows used. Selection
 * relies on the inherited _curItem index into the inherited _items list: OnItemSelected maps it
 * back to a ThemeItem through CurItem, and each ThemeItem paints its theme's preview.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Themes;
using PelteMex.ThemeEditors;
using PelteMex.AppManager;

namespace PelteMex.Dialogs
{
    public class AtomThemePicker : ThemePicker
    {
        private AppMngr _appMngr;

        /// <summary>
        /// Passes a width of 0, which the other constructor replaces with the three-column default.
        /// </summary>
        public AtomThemePicker(AppMngr appMngr)
            :this(0, appMngr)
        {
        }

        /// <summary>
        /// With cells of 64x48 plus 4 pixels of padding, each cell is 68x52, and a width of 0 or
        /// less becomes (68 + 4) * 3 = 216 pixels.
        /// </summary>
        public AtomThemePicker(int ctrlWidth, AppMngr appMngr)
            : base(null)
        {
            _appMngr = appMngr;

            // define the size of each item
            int itemWidth       = 64;
            int itemHeight      = 48;

            // define the padding between items and around them
            int horizontalItemPadding = 4;
            int verticalItemPadding = 4;

            // Running control height; one row is counted before the loop, so a theme list with
            // nothing accessible still gives a height of 56.
            int nextYTemp = 0;

            // define the size of each item including its padding
            int cellWidth = itemWidth + horizontalItemPadding;
            int cellHeight = itemHeight + verticalItemPadding;

            // adjust the ctrlWidth if needed
            if (ctrlWidth <= 0)
                ctrlWidth = (cellWidth + horizontalItemPadding) * 3;

            // Cells advance 72 pixels apart: at width 216 the third cell spans 148..216 and fits,
            // while the fourth would start past 216 and triggers the wrap.
            Rectangle rect = new Rectangle(horizontalItemPadding, verticalItemPadding, cellWidth, cellHeight);
            nextYTemp += cellHeight + verticalItemPadding;

            foreach (System.Collections.Generic.KeyValuePair<Guid, Theme> curThemePair in _appMngr.Themes)
            {
                if (curThemePair.Value.UserAccessible)
                {
                    // wrap?
                    if (rect.Right > ctrlWidth)
                    {
                        // The wrap test runs before adding, so it checks where the previous
                        // advance left rect; each new row is 56 pixels lower.
                        rect.X = horizontalItemPadding;
                        rect.Y += cellHeight + verticalItemPadding;
                        nextYTemp += cellHeight + verticalItemPadding;
                    }

                    _items.Add(new ThemeItem(curThemePair.Value.FriendlyName, rect, curThemePair.Value));
                    rect.X += (cellWidth + horizontalItemPadding);
                }
            }

            // Height is 56 per row used; the width is the requested or default width, not the
            // width the cells actually use.
            Size = new Size(ctrlWidth, nextYTemp);
        }

        /// <summary>
        /// Returns null while _curItem is negative, which callers treat as nothing selected.
        /// </summary>
        protected ThemeItem CurItem()
        {
            if (_curItem >= 0)
            {
                return (ThemeItem)_items[_curItem];
            }

            return null;
        }

        public delegate void ItemSelectedEvent(Theme theme);
        public event ItemSelectedEvent ItemSelected;
        /// <summary>
        /// Raises nothing unless there is a subscriber and a current item.
        /// </summary>
        protected override void OnItemSelected()
        {
            if (ItemSelected != null)
            {
                ThemeItem item = CurItem();
                if (item != null)
                {
                    ItemSelected(item._theme);
                }
            }
        }

        protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint (e);
		}

        protected class ThemeItem :
        ThemePicker.PickerItem
        {
            public Theme _theme;

            public ThemeItem(string name, Rectangle rect, Theme theme)
                : base(name, rect)
            {
                _theme = theme;
            }

            /// <summary>
            /// Insets the cell by 2 pixels on each side; draws nothing when the theme or its
            /// preview is missing.
            /// </summary>
            public override void Draw(Graphics g)
            {
                Rectangle rect = Rect;
                rect.Inflate(-2, -2);

                if (_theme != null && _theme.Preview != null)
                {
                    g.DrawImage(_theme.Preview, rect);
                }
            }
        }
    }
}
