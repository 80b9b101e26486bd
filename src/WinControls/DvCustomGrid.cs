/*
 * A DataGridView that lets the user reorder rows by dragging row headers and, when enabled,
 * reorder selected columns by dragging column headers; it also paints 1-based row numbers and a
 * drop marker in the row headers. Nothing drags unless AllowDrop is true. OnMouseDown records the
 * drag kind, the source index and a threshold box. OnMouseMove starts DoDragDrop once the pointer
 * leaves that box. OnDragOver keeps the current target in _dragDropCurrentIndex and repaints.
 * OnDragDrop applies the move through MoveRowBefore or MoveColumn, which raise RowOrderChanged or
 * ColumnOrderChanged with the moved item's new index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	public class DvCustomGrid : DataGridView
	{
		public delegate void RowReorderEvent(object sender, DataGridViewRowEventArgs e);
		public delegate void ColumnReorderEvent(object sender, DataGridViewColumnEventArgs e);
		/// <summary>
		/// Drop target, where -1 means none. For rows it is the index the dragged row is inserted
		/// before, in pre-removal numbering. For columns it is the column index under the pointer.
		/// </summary>
		private int _dragDropCurrentIndex = -1;
		/// <summary>
		/// Drag threshold box of SystemInformation.DragSize, centred on the press point.
		/// Rectangle.Empty means no drag is pending.
		/// </summary>
		private Rectangle _dragDropRectangle;
		private int _dragDropSourceIndex;
		private enum DragDropType
		{
			None,
			Column,
			Row,
		}
		/// <summary>
		/// Set on mouse-down and cleared on drop or cancel. OnMouseMove, OnDragOver and OnDragDrop
		/// branch on it.
		/// </summary>
		private DragDropType _dragDropType;
		/// <summary>
		/// Defaults to false, while row dragging defaults to true. Both flags act only when
		/// AllowDrop is also true.
		/// </summary>
		public bool AllowColumnDragDrop;
		public bool AllowRowDragDrop = true;
		public event RowReorderEvent RowOrderChanged;
		public event ColumnReorderEvent ColumnOrderChanged;

		public DvCustomGrid()
		{
			// In this mode a header click selects the whole column, which OnMouseDown requires
			// before a column drag can start.
			this.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
		}
		/// <summary>
		/// Maps a display position to the column's Index. Returns -1 when no column has that
		/// DisplayIndex.
		/// </summary>
		public int GetDisplayColumn(int displayIdx)
		{
			foreach (DataGridViewColumn column in this.Columns)
			{
				if (column.DisplayIndex == displayIdx)
					return column.Index;
			}
			return -1;
		}
		public bool MoveRowUp(int rowIndex)
		{
			// Inserting before the previous row moves the row up one; row 0 gives target -1 and
			// returns false.
			return MoveRowBefore(rowIndex, rowIndex - 1);
		}
		public bool MoveRowDown(int rowIndex)
		{
			// Uses +2 because MoveRowBefore subtracts one when moving down. For row 3, the target
			// is 5, then 4 after removal, so the row lands at index 4.
			return MoveRowBefore(rowIndex, rowIndex + 2);
		}
		public bool MoveRowToEnd(int rowIndex)
		{
			// Target RowCount means "after the last row". MoveRowBefore clamps it above the
			// new-row placeholder when one exists.
			return MoveRowBefore(rowIndex, this.RowCount);
		}
		protected void OnRowMoved(int rowIdx)
		{
			if (RowOrderChanged != null)
				RowOrderChanged(this, new DataGridViewRowEventArgs(this.Rows[rowIdx]));
		}
		/// <summary>
		/// targetIndex is an insertion point counted before removal, valid from 0 to RowCount
		/// inclusive. Out-of-range input, or trying to move the new-row placeholder, returns false
		/// with no change.
		/// </summary>
		public bool MoveRowBefore(int rowIndex, int targetIndex)
		{
			if (rowIndex < 0 || rowIndex >= this.RowCount || targetIndex < 0 || targetIndex > this.RowCount)
				return false;
			if (rowIndex == this.NewRowIndex)
				return false;
			// Commits any pending cell edit before the row is removed and reinserted.
			this.EndEdit();
			DataGridViewRow row = this.Rows[rowIndex];
			// Keeps moved rows above the placeholder. With 5 rows and the new row at index 4, a
			// target of 5 becomes 4.
			if (this.NewRowIndex >= 0 && targetIndex > this.NewRowIndex)
				targetIndex = this.NewRowIndex;
			// Removing the row shifts later indices down by one. Moving row 1 before 4 therefore
			// inserts at 3.
			if (rowIndex < targetIndex)
				targetIndex--;
			this.Rows.RemoveAt(rowIndex);
			this.Rows.Insert(targetIndex, row);
			this.SelectRow(targetIndex);
			this.OnRowMoved(targetIndex);
			return true;
		}
		/// <summary>
		/// Draws the row number centred in the header, starting 15 px in. It then draws a 3 px bar:
		/// at the top of the row matching the drop index, or at the bottom of the last row when the
		/// drop index is one past it.
		/// </summary>
		protected override void OnRowPostPaint(DataGridViewRowPostPaintEventArgs e)
		{
			string row_num = (e.RowIndex + 1).ToString();
			SizeF size = e.Graphics.MeasureString(row_num, this.Font);
			Rectangle rectangle = e.RowBounds;
			rectangle.X += 15;
			rectangle.Width = this.RowHeadersWidth - 15;
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			format.FormatFlags = StringFormatFlags.LineLimit;
			e.Graphics.DrawString(row_num, this.Font, SystemBrushes.ControlText, rectangle, format);
			if (e.RowIndex == _dragDropCurrentIndex)
				e.Graphics.FillRectangle(new SolidBrush(Color.DarkBlue), e.RowBounds.X, e.RowBounds.Y, this.RowHeadersWidth, 3);
			else if (e.RowIndex == Rows.Count - 1 && e.RowIndex + 1 == _dragDropCurrentIndex)
				e.Graphics.FillRectangle(new SolidBrush(Color.DarkBlue), e.RowBounds.X, e.RowBounds.Bottom - 3, this.RowHeadersWidth, 3);
			base.OnRowPostPaint(e);
		}
		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			base.OnCellPainting(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Reset on every press so an earlier drag setup never carries over.
			_dragDropType = DragDropType.None;
			if (this.AllowDrop)
			{
				DataGridView.HitTestInfo hit = this.HitTest(e.X, e.Y);
				// Column -1 with a real row means the press hit a row header.
				if (hit.ColumnIndex == -1 && hit.RowIndex > -1)
				{
					// Row drags start only with zero or one row selected; a multi-row selection
					// leaves the type at None.
					if (this.AllowRowDragDrop && (this.SelectedRows.Count == 0 || this.SelectedRows.Count == 1))
					{
						this.Rows[hit.RowIndex].Selected = true;
						_dragDropType = DragDropType.Row;
						_dragDropSourceIndex = hit.RowIndex;
						Size dragSize = SystemInformation.DragSize;
						_dragDropRectangle = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
					}
				}
				else if (hit.ColumnIndex > -1 && hit.RowIndex == -1)
				{
					// Pressing a column header starts a drag only if that column is already
					// selected.
					if (AllowColumnDragDrop && Columns[hit.ColumnIndex].Selected)
					{
						_dragDropType = DragDropType.Column;
						_dragDropSourceIndex = hit.ColumnIndex;
						Size dragSize = SystemInformation.DragSize;
						_dragDropRectangle = new Rectangle(new Point(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2), dragSize);
					}
				}
			}
			base.OnMouseDown(e);
		}
		/// <summary>
		/// Makes the given row current while keeping the current cell's column.
		/// </summary>
		private void SelectRow(int rowIdx)
		{
			Point cell = this.CurrentCellAddress;
			this.CurrentCell = this.Rows[rowIdx].Cells[cell.X];
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.AllowDrop && _dragDropType != DragDropType.None)
			{
				// Requires the left button held and the pointer outside the threshold box.
				// DoDragDrop does not return until the drag ends.
				if ((e.Button & MouseButtons.Left) == MouseButtons.Left && _dragDropRectangle != Rectangle.Empty && !_dragDropRectangle.Contains(e.X, e.Y))
				{
					if (_dragDropType == DragDropType.Column)
					{
						this.EndEdit();
						this.DoDragDrop(Columns[_dragDropSourceIndex], DragDropEffects.Move);
					}
					else if (_dragDropType == DragDropType.Row)
					{
						this.EndEdit();
						this.SelectRow(_dragDropSourceIndex);
						this.DoDragDrop(new DvCustomGridRowDragDataContainer(Rows[_dragDropSourceIndex]), DragDropEffects.Move);
					}
				}
			}
			base.OnMouseMove(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this.AllowDrop && _dragDropType == DragDropType.Row)
			{
				// On releasing over a row header, that row becomes current.
				DataGridView.HitTestInfo hit = this.HitTest(e.X, e.Y);
				if (hit.ColumnIndex == -1 && hit.RowIndex > -1)
				{
					// Required so that both rows do not show the "selected" background color
					this.SelectRow(hit.RowIndex);
				}
			}
			base.OnMouseUp(e);
		}
		protected override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
		{
			// On cancel, the drag state is cleared and the grid repainted.
			if (e.Action == DragAction.Cancel)
			{
				_dragDropType = DragDropType.None;
				_dragDropRectangle = Rectangle.Empty;
				Invalidate();
			}
			base.OnQueryContinueDrag(e);
		}
		protected override void OnDragOver(DragEventArgs e)
		{
			if (this.AllowDrop)
			{
				// DragEventArgs gives screen coordinates, so they are converted before hit
				// testing.
				Point clientPoint = this.PointToClient(new Point(e.X, e.Y));
				DataGridView.HitTestInfo info = this.HitTest(clientPoint.X, clientPoint.Y);
				e.Effect = DragDropEffects.Move;
				if (_dragDropType == DragDropType.Column)
				{
					// Column drag/drop
					if (_dragDropCurrentIndex != info.ColumnIndex)
					{
						_dragDropCurrentIndex = info.ColumnIndex;
						Invalidate();
					}
				}
				else if (_dragDropType == DragDropType.Row)
				{
					// Row drag/drop
					int targetRowIdx = info.RowIndex;
					// A pointer outside any row leaves the target at -1.
					if (targetRowIdx >= 0)
					{
						int rowHeight = this.Rows[targetRowIdx].Height;
						// In the lower half of a row, the target is the following row. For a row
						// at RowY 40 with height 22, a Y of 52 exceeds 51, so the target becomes
						// the next index.
						if (clientPoint.Y > info.RowY + rowHeight / 2)
							targetRowIdx++;
					}
					// Dropping just before or just after the source row changes nothing. For
					// source 2, targets 2 and 3 become -1, which hides the marker and makes the
					// drop a no-op.
					if (targetRowIdx == _dragDropSourceIndex || targetRowIdx == _dragDropSourceIndex + 1)
						targetRowIdx = -1;
					// Repaints only when the target actually changes.
					if (targetRowIdx != _dragDropCurrentIndex)
					{
						_dragDropCurrentIndex = targetRowIdx;
						Invalidate();
					}
				}
			}
			base.OnDragOver(e);
		}
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			if (this.AllowDrop)
			{
				// Perform the rearrange
				if (_dragDropCurrentIndex >= 0 && drgevent.Effect == DragDropEffects.Move)
				{
					int newIdx = _dragDropCurrentIndex;
					_dragDropCurrentIndex = -1;
					if (_dragDropType == DragDropType.Column)
					{
						// Column drag/drop
						if (newIdx > -1 && newIdx < this.ColumnCount)
						{
							_dragDropCurrentIndex = -1;
							this.MoveColumn(_dragDropSourceIndex, newIdx);
						}
					}
					else if (_dragDropType == DragDropType.Row)
					{
						// Row drag/drop
						MoveRowBefore(_dragDropSourceIndex, newIdx);
					}
				}
				// Cleared after every drop, whether or not anything moved.
				_dragDropType = DragDropType.None;
				_dragDropRectangle = Rectangle.Empty;
			}
			base.OnDragDrop(drgevent);
		}
		protected void OnColumnMoved(int colIdx)
		{
			if (ColumnOrderChanged != null)
				ColumnOrderChanged(this, new DataGridViewColumnEventArgs(this.Columns[colIdx]));
		}
		/// <summary>
		/// Rebuilds the column at its new position: cell values are saved per row, the column is
		/// removed, and the same column is inserted again at the new position.
		/// </summary>
		public void MoveColumn(int sourceColIdx, int insertColIdx)
		{
			// Copy the old column
			if (sourceColIdx < insertColIdx)
				insertColIdx--;
			// Here insertColIdx is already in post-removal numbering. For example, moving column 1
			// onto column 4 inserts it at 3.
			DataGridViewColumn column = this.Columns[sourceColIdx];
			object[] rowData = new object[this.RowCount];
			for (int row = 0; row < this.RowCount; row++)
				rowData[row] = this.Rows[row].Cells[sourceColIdx].Value;
			this.Columns.RemoveAt(sourceColIdx);
			this.Columns.Insert(insertColIdx, column);
			this.Columns[insertColIdx].HeaderCell = column.HeaderCell;
			for (int row = 0; row < this.RowCount; row++)
				this.Rows[row].Cells[insertColIdx].Value = rowData[row];
			// Marks the moved column as selected so it can be dragged again. The current cell is
			// set only when at least one row exists.
			this.Columns[insertColIdx].Selected = true;
			if (this.RowCount > 0)
				this.CurrentCell = this[insertColIdx, 0];
			// Raises ColumnOrderChanged with the column's new index.
			this.OnColumnMoved(insertColIdx);
		}
	}
}
