/*
 * Draws tile-style list items for gadget tool views: hot or selected items get a rounded glass
 * swatch and others get a white inset box, with an optional image at the left and the item text
 * plus sub-item lines centred vertically in the remaining space. DrawBackgroundSwatch paints the
 * background and reports an inset, which DoDrawTileItem applies before laying out the image and
 * text. GetSubItemsText turns a search result into column strings. WinGadgetToolListView creates
 * one such list, enables double buffering and hosts it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace PelteMex.Atlas
{
    using Core = PelteMex.Core;
    using LWData = PelteMex.LWData;
    using WinControl = PelteMex.WinControls.WinControl;
    using DvListView = PelteMex.WinControls.DvListView;
    using DvListViewItem = PelteMex.WinControls.DvListViewItem;
    using IControlHost = PelteMex.WinControls.IControlHost;
    using ControlHost = PelteMex.WinControls.ControlHost;
    using ListViewSubItem = PelteMex.WinControls.DvListViewItem.ListViewSubItem;
    using DvImageList = PelteMex.WinControls.DvImageList;
    using Common = PelteMex.Core.Common;

    /// <summary>
    /// This class provides a template to build listview
    /// controls for gadget tool views with custom views similar
    /// to the palette explorer, supports search results
    /// </summary>
    public class GadgetToolListView: LWData.SearchResultList
    {
        /// <summary>
        /// Returned by GetSubItemFont for every sub-item column; set to the Windows Forms default
        /// font in the constructor.
        /// </summary>
        private Font _subItemFont;

        public static System.Drawing.Size SwatchBorderSize
        {
            get
            {
                // Fixed inset that DrawBackgroundSwatch reports to callers whichever background it
                // draws.
                return new System.Drawing.Size(3, 2);
            }
        }

        /// <summary>
        /// This will render a gadget tool list view swatch needed for
        /// different tool views
        /// </summary>
        /// <param name="g">graphics object to draw with</param>
        /// <param name="rc">the rectangle region to draw in</param>
        /// <param name="state">the state the list item is in</param>
        /// <param name="isSelected">whether this item is selected</param>
        /// <param name="borderSz">(out) the "border" size for the swatch</param>
        public static void DrawBackgroundSwatch(System.Drawing.Graphics g, Rectangle rc,
            System.Windows.Forms.ListViewItemStates state,
            bool isSelected, out System.Drawing.Size borderSz)
        {
            // State is compared for exact equality, so a state that combines Hot with other flags
            // is not drawn as hot here.
            if (((state == ListViewItemStates.Hot) | isSelected))
            {
                Brush brush;
                // Three gradient variants: hot and selected, hot only, and selected only (the else
                // branch).
                if ((state == ListViewItemStates.Hot))
                {
                    if (isSelected)
                        brush = Common.GlassGradientBrush(SystemColors.Menu, SystemColors.MenuHighlight, rc, 0.4f, 0.8f, 1, 0.3f);
                    else
                        brush = Common.GlassGradientBrush(SystemColors.Menu,
                            SystemColors.MenuHighlight, rc, 0, 0.1f, 0.4f, 0.3f);
                }
                else
                    brush = Common.GlassGradientBrush(SystemColors.Menu,
                       SystemColors.MenuHighlight, rc, 0.3f, 0.6f, 1, 0.3f);

                GraphicsPath gp = WinControl.RoundRect(rc, 5, 1);
                g.FillPath(brush, gp);

                // Set after the fill, so only the outline is antialiased, and the mode stays set
                // on the Graphics after return.
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawPath(SystemPens.ControlDark, gp);
            }
            else
            {
                g.FillRectangle(Brushes.White, rc);
                ControlPaint.DrawBorder(g, rc, SystemColors.Control, ButtonBorderStyle.Inset);
            }

            borderSz = GadgetToolListView.SwatchBorderSize;
        }

        public GadgetToolListView(IControlHost host)
            : base(host)
        {
            _subItemFont = System.Windows.Forms.Control.DefaultFont;
        }

        protected override void DoDrawTileItem(Graphics g, int scale, DvListViewItem item, Rectangle rc, ListViewItemStates state)
        {
            Size borderSz;
            DrawBackgroundSwatch(g, rc, state, item.Selected, out borderSz);

            // Negative inflate shrinks every side, e.g. a 100x40 rect at (0,0) becomes 94x36 at
            // (3,2).
            rc.Inflate(-borderSz.Width, -borderSz.Height);

            Font font;
            Font subItemFont;
            int height;
            int subItemCount;

            // Image space is reserved only when the list has a LargeImageList, and its ImageSize
            // is used even when the item supplies its own ImageList.
            if (null != item.DvListView.LargeImageList)
            {
                int imgWidth = item.DvListView.LargeImageList.ImageSize.Width;
                int imgHeight = item.DvListView.LargeImageList.ImageSize.Height;

                if (item.ImageIndex >= 0)
                {
                    DvImageList imageList = null;

                    // The item's own image list takes priority over the list's.
                    if (null != item.ImageList)
                    {
                        imageList = item.ImageList;
                    }
                    else if (null != item.DvListView.LargeImageList)
                    {
                        imageList = item.DvListView.LargeImageList;
                    }

                    // An out-of-range index draws nothing, but the image column is still reserved
                    // below.
                    if (null != imageList && item.ImageIndex >= 0 &&
                        item.ImageIndex < imageList.Images.Count)
                    {
                        // Centres the image vertically, e.g. rc height 36 and image height 32 give
                        // a 2 px top offset.
                        Rectangle rcImage =
                            new Rectangle(rc.X, rc.Y + (rc.Height - imgHeight) / 2, imgWidth, imgHeight);

                        // Positioned in unscaled coordinates first, then scaled as a whole.
                        rcImage = WinControl.GetScaledRect(rcImage, scale);

                        imageList.Draw(g, rcImage.X, rcImage.Y, rcImage.Width, rcImage.Height, item.ImageIndex);
                    }
                }

                // Adds a 4 px gap after the image and a 4 px right margin: a 32 px image moves X
                // by 36 and shrinks width by 40.
                imgWidth += 4;

                rc.X += imgWidth;
                rc.Width -= imgWidth + 4;
            }
            else
            {
                // Without images, X stays put and only 8 px come off the width.
                rc.Width -= 8;
            }

            rc.Y += 2;
            rc.Height -= 4;

            if (null != item.Font)
                font = item.Font;
            else
                font = _Font;

            // Estimates total text height: one line for the item text, then one line per sub-item
            // that still fits.
            height = font.Height;

            subItemCount = item.SubItems.Count;

            for (int i = 0; i < subItemCount; i++)
            {
                ListViewSubItem subItem = item.SubItems[i];

                // Once the estimate reaches the available height, later sub-items are not counted.
                if (height >= rc.Height)
                    break;

                if (!item.UseItemStyleForSubItems && null != subItem.Font)
                    subItemFont = subItem.Font;
                else
                    subItemFont = font;

                int subItemHeight = subItemFont.Height;

                height += +subItemFont.Height;

                // Only the last sub-item may wrap, so it is measured with word breaks at the text
                // width (capped at 500 px tall) and any extra lines are added.
                if (i == subItemCount - 1)
                {
                    Size sz = TextRenderer.MeasureText(subItem.Text, subItemFont, new Size(rc.Width, 500), TextFormatFlags.WordBreak);

                    if (sz.Height > subItemHeight)
                        height += (sz.Height - subItemHeight);
                }
            }

            if (height > rc.Height)
                height = rc.Height;

            // Clamps the estimate and centres the text block, e.g. rc height 36 and text height 30
            // move Y down 3.
            rc.Y += (rc.Height - height) / 2;
            rc.Height = height;

            Color fontColor = item.ForeColor;
            // Lines before the last are single-line with an ellipsis; the last line uses word
            // wrapping.
            StringFormat stringFormat = DvListView.CreateStringformat(TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            StringFormat subStringFormat = DvListView.CreateStringformat(TextFormatFlags.WordBreak);

            Rectangle rcText = rc;
            int itemFontHeight = font.Height;

            // With sub-items the main text is limited to one line; without them it gets the whole
            // area and wraps.
            if (subItemCount != 0)
                rcText.Height = itemFontHeight;

            // item text
            g.DrawString(item.Text, new Font(font.FontFamily, font.Size * scale, font.Style),
                        new System.Drawing.SolidBrush(fontColor),
                        WinControl.GetScaledRect(rcText, scale), subItemCount != 0 ? stringFormat : subStringFormat);

            // sub items

            for (int i = 0; i < subItemCount; i++)
            {
                ListViewSubItem subItem = item.SubItems[i];

                // Advances by the previous line's font height, which is the item font for the
                // first sub-item.
                rcText.Y += itemFontHeight;

                if (!item.UseItemStyleForSubItems && null != subItem.Font)
                    subItemFont = subItem.Font;
                else
                    subItemFont = font;

                itemFontHeight = subItemFont.Height;

                // The last sub-item gets all remaining height so its wrapped text can use it.
                if (i == subItemCount - 1)
                    rcText.Height = rc.Bottom - rcText.Y;
                else
                    rcText.Height = itemFontHeight;

                // Stops drawing once a line would extend below the text area.
                if (rcText.Bottom > rc.Bottom)
                    break;

                // With UseItemStyleForSubItems, sub-items take the item's colour; otherwise each
                // uses its own.
                if (item.UseItemStyleForSubItems)
                    fontColor = item.ForeColor;
                else
                    fontColor = subItem.ForeColor;

                // sub item text
                g.DrawString(subItem.Text, new Font(subItemFont.FontFamily, subItemFont.Size * scale, subItemFont.Style),
                            new System.Drawing.SolidBrush(fontColor),
                            WinControl.GetScaledRect(rcText, scale), i < subItemCount - 1 ? stringFormat : subStringFormat);

            }
        }

        protected override void GetSubItemsText(LWData.SearchResult result, out string[] columnText)
        {
            // Null for any result object that is not a project cache record, which selects the
            // single-column branch.
            LWData.ProjectCacheRecord record = result.ResultObject as LWData.ProjectCacheRecord;

            if (null != record)
            {
                columnText = new string[2];
                // Remove file extension from name
                columnText[0] = System.IO.Path.GetFileNameWithoutExtension(record.Name);
                // The second column is the value stored under the Type key in the record's
                // property list.
                columnText[1] = record.PropertyList[ProjectSys.ContentPropertyList.Type.Type];
            }
            else
            {
                columnText = new string[1];

                // Other results show only their best-matching string.
                columnText[0] = result.BestString;
            }
        }

        protected override Font GetSubItemFont(int subItem)
        {
            // The same font is returned for every sub-item index.
            return _subItemFont;
        }
    }

    public class WinGadgetToolListView: WinControls.ControlHost
    {
        protected GadgetToolListView _listView;

        public GadgetToolListView ListView
        {
            get
            {
                return _listView;
            }
        }

        public WinGadgetToolListView()
            :base()
        {
            // Passes this host to the list, then registers the list as the hosted control.
            _listView = new GadgetToolListView(this);

            _listView.DoubleBuffered = true;

            SetHostedControl(_listView);
        }
    }

}
