/*
 * Implements an image grid cell that can show a text caption under its image, and the column that
 * uses it as its template. GetPreferredSize measures the caption, reserves its height below the
 * image and stores the measured size in _textSize; Paint reads that stored size to split the cell
 * into an image part and a text strip. Until GetPreferredSize has run, _textSize is empty and the
 * image takes the whole cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
    public class DvCustomImageCell : DataGridViewImageCell
    {
        private string _text;
        /// <summary>
        /// Last caption size measured in GetPreferredSize, and read by Paint to place the text
        /// strip.
        /// </summary>
        private Size _textSize;

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                // RaiseCellValueChanged() causes the underlying cell to re-request
                // changed properties
                this.RaiseCellValueChanged(new DataGridViewCellEventArgs(this.ColumnIndex, this.RowIndex));
            }
        }

        public DvCustomImageCell()
            : base()
        {
        }

        public override object Clone()
        {
            return base.Clone() as DvCustomImageCell;
        }

        public override string ToString()
        {
            return "DataImageCell { ColumnIndex=" + this.ColumnIndex.ToString() +
                ", RowIndex=" + this.RowIndex.ToString() + " }";
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            return base.SetValue(rowIndex, value);
        }

        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            // With a caption, its height is removed from a positive height constraint so the image
            // is sized in the remaining space, e.g. 60 - 15 leaves 45 for the image.
            if (_text == null)
                    _textSize = new Size();
            else
            {
                _textSize = TextSize(graphics, cellStyle, rowIndex, constraintSize);
                if (constraintSize.Height > 0)
                    constraintSize.Height -= _textSize.Height;
            }

            Size ret = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);

            // The caption height is added back only when the row index is above zero and the value
            // is an Image.
            if (RowIndex > 0 && Value is Image)
                ret.Height += _textSize.Height;

            return ret;
        }

        Size TextSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            // Returns (-1,-1) for a cell that is not in a grid. The text is wrapped at the
            // constraint width and rounded to whole pixels.
            if (DataGridView == null)
                return new Size(-1, -1);
            if (cellStyle == null)
                throw new ArgumentNullException("cellStyle");

            return Size.Round(graphics.MeasureString(_text, cellStyle.Font, constraintSize.Width));
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, 
            int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, 
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            Rectangle cb = cellBounds;
            // Height left for the image once the caption strip is taken out, e.g. 60 - 15 = 45.
            int imageHeight = cellBounds.Height - _textSize.Height;

            if (Value is Image)
            {
                // The base paint skips the border so it is drawn only once, over the whole cell,
                // at the end.
                paintParts &= ~DataGridViewPaintParts.Border;
                cb.Height = imageHeight;
                base.Paint(graphics, clipBounds, cb, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

                // The text strip starts one pixel above the image's bottom edge and is one pixel
                // taller, so the two parts overlap by a pixel.
                cb.Y = cb.Y + imageHeight - 1;
                cb.Height = _textSize.Height + 1;
            }

            bool cellSelected = ((cellState & DataGridViewElementStates.Selected) != 0);
            SolidBrush backBrush = new SolidBrush(cellSelected ? cellStyle.SelectionBackColor : cellStyle.BackColor);

            // Fills the text strip, or the whole cell when the value is not an image, with the
            // selected or normal back color.
            graphics.FillRectangle(backBrush, cb);


            if (Text != null)
            {
                Rectangle border = cb;

                // The text area is shrunk by the border widths, then by any padding in the cell
                // style.
                Rectangle borderWidths = BorderWidths(advancedBorderStyle);
                border.Offset(borderWidths.X, borderWidths.Y);
                border.Width -= borderWidths.Right;
                border.Height -= borderWidths.Bottom;

                // Bounds will be the cell bounds offsetted by the padding.
                Rectangle normalizedContentBounds = border;
                if (cellStyle.Padding != Padding.Empty) 
                {
                    normalizedContentBounds.Offset(cellStyle.Padding.Left, cellStyle.Padding.Top);
                    normalizedContentBounds.Width -= cellStyle.Padding.Horizontal;
                    normalizedContentBounds.Height -= cellStyle.Padding.Vertical;
                }

                StringFormat strFmt = new StringFormat();
                strFmt.Alignment = StringAlignment.Near;
                strFmt.LineAlignment = StringAlignment.Center;
                // LineLimit shows only whole lines, and EllipsisCharacter marks text that was cut
                // off.
                strFmt.FormatFlags = 0 | StringFormatFlags.LineLimit;
                strFmt.Trimming = StringTrimming.EllipsisCharacter;

                string text = Text;
                // Only the first 1000 characters are drawn.
                if (!string.IsNullOrEmpty(text) && text.Length > 1000)
                    text = text.Substring(0, 1000);

                // The caption is drawn in the system dialog font, with the selected or normal fore
                // color.
                graphics.DrawString(text, SystemFonts.DialogFont, 
					new SolidBrush(cellSelected ? cellStyle.SelectionForeColor : cellStyle.ForeColor),
					normalizedContentBounds, strFmt);
            }

            //  Draw a border.
            PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
        }
    }
}
