/*
 * A DataGridView that stretches its last visible column to fill the remaining client width. It
 * also paints the empty area below the data as blank striped rows instead of a plain background.
 * Column resizing begins only after the control has been created. On each paint, the base grid
 * first draws the real rows. Two row bitmaps are then built, one for each stripe colour, and tiled
 * downward from the end of the data to the bottom of the control.
 */
using System.Drawing;
using System.Windows.Forms;


namespace PelteMex.Dialogs
{
    public class DataGridViewFillBackground : DataGridView
    {
        /// <summary>
        /// Stays false until OnCreateControl runs, so width changes raised while columns are being
        /// set up do not trigger a resize.
        /// </summary>
        private bool _controlCreated;

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            _controlCreated = true;
            this.ResizeLastColumn();
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e) 
        {
            base.OnColumnWidthChanged(e);
            if (!_controlCreated) return;
            // Skipping the last column prevents re-entry, because ResizeLastColumn changes that
            // column's width and raises this event again.
            if (e.Column.Index != this.ColumnCount - 1) 
            {
                this.ResizeLastColumn();
            }
        }

        public void ResizeLastColumn()
        {
            // Total width of the displayed columns, including the fill column's current width.
            int fillColumnWidth = this.Columns.GetColumnsWidth(DataGridViewElementStates.Displayed);
            DataGridViewColumn fillColumn = this.Columns.GetLastColumn(DataGridViewElementStates.Visible, DataGridViewElementStates.None);
            int gridWidth = this.ClientSize.Width;
            if (gridWidth > fillColumnWidth && fillColumn != null)
            {
                // Example: client width 500, displayed columns 400 and last column 100 give 500 -
                // 400 + 100 - 3 = 197. A 3 pixel margin is always left.
                int newFillColumnWidth = gridWidth - fillColumnWidth + fillColumn.Width - 3;
                if (newFillColumnWidth >= 0 && fillColumn.Width != newFillColumnWidth)
                {
                    fillColumn.Width = newFillColumnWidth;
                }
            }
        }

        /// <summary>
        /// This empty override suppresses the default background fill; OnPaint draws that area
        /// instead.
        /// </summary>
        protected override void PaintBackground(Graphics graphics, Rectangle clipBounds, Rectangle gridBounds)
        {
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int rowHeight = RowTemplate.Height;
            int rowHeaderWidth = RowHeadersVisible ? RowHeadersWidth : 0;
            // Y position where the filler rows start: the header height plus the template height
            // for each data row. It is computed as if every row had RowTemplate.Height.
            int completedHeight = (ColumnHeadersVisible ? ColumnHeadersHeight : 0) + rowHeight * RowCount;
            int drawWidth = Width - 2;
            // Make row rectangles - outlined border
            Rectangle rowRectangle = new Rectangle(0, 0, drawWidth, rowHeight);
            // Cell background
            Rectangle rowBgRectangle = new Rectangle(1, 1, drawWidth - 2, rowHeight);
            // Row header cell background.
            Rectangle headerRectangle = new Rectangle();
            if (RowHeadersVisible)
            {
                headerRectangle = new Rectangle(2, 2, rowHeaderWidth - 3, rowHeight);
            }

            Pen gridLinePen = new Pen(GridColor, 1);
            // needs fill of alternating row colors because I draw them on myself instead of the grid doing its default
            Bitmap altBmp = new Bitmap(drawWidth, rowHeight);
            // altBmp becomes the template for rows in the default cell colour: a grid-line
            // outline, the cell fill and the row header fill.
            Graphics altGraph = Graphics.FromImage(altBmp);
            altGraph.DrawRectangle(gridLinePen, rowRectangle);
            using (SolidBrush cellBrush = new SolidBrush(DefaultCellStyle.BackColor)) altGraph.FillRectangle(cellBrush, rowBgRectangle);
            // When row headers are hidden, headerRectangle stays empty and this fill draws
            // nothing.
            using (SolidBrush headerBrush = new SolidBrush(RowHeadersDefaultCellStyle.BackColor)) altGraph.FillRectangle(headerBrush, headerRectangle);

            // needs fill of alternate rows. combine with above
            Bitmap bmp = altBmp.Clone() as Bitmap;
            // bmp copies the finished template, then its cell area to the right of the row header
            // is refilled with the alternating colour.
            Graphics graph = Graphics.FromImage(bmp);
            rowBgRectangle.X += rowHeaderWidth - 1;
            using (SolidBrush altBrush = new SolidBrush(AlternatingRowsDefaultCellStyle.BackColor)) graph.FillRectangle(altBrush, rowBgRectangle);

            // draw columns
            int xDivide = RowHeadersVisible ? RowHeadersWidth - 1 : 0;
            
            // Draws a vertical divider on both bitmaps at the row header edge and after each
            // column. With headers 40 wide and columns 100 and 80, the lines fall at x 39, 139 and
            // 219.
            for (int i = 0; i < this.ColumnCount; i++)
            {
                altGraph.DrawLine(gridLinePen, new Point(xDivide, 0), new Point(xDivide, rowHeight));
                graph.DrawLine(gridLinePen, new Point(xDivide, 0), new Point(xDivide, rowHeight));
                xDivide += Columns[i].Width;
            }
            altGraph.DrawLine(gridLinePen, new Point(xDivide, 0), new Point(xDivide, rowHeight));
            graph.DrawLine(gridLinePen, new Point(xDivide, 0), new Point(xDivide, rowHeight));

            // finally draw it to the screen
            int rowCount = (Height - completedHeight) / rowHeight;
            // One extra row covers a partial row at the bottom. Example: height 300,
            // completedHeight 120 and rowHeight 22 give 180 / 22 = 8, so 9 bitmaps are drawn.
            for (int i = 0; i < rowCount + 1; i++)
            {
                // Adding RowCount continues the stripe pattern from the last real row. With 3 data
                // rows, the first filler (i = 0) is odd and gets bmp, the alternating colour.
                if ((RowCount + i) % 2 == 0)
                {
                    e.Graphics.DrawImage(altBmp, new Point(1, completedHeight + i * rowHeight));
                }
                else
                {
                    e.Graphics.DrawImage(bmp, new Point(1, completedHeight + i * rowHeight));
                }
            }
            // The pen, both Graphics objects and both bitmaps are created on every paint, so all
            // of them are disposed at the end of each call.
            gridLinePen.Dispose();
            altGraph.Dispose();
            graph.Dispose();
            altBmp.Dispose();
            bmp.Dispose();

        }
    }
}
