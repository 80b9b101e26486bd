/*
 * A modal dialog that edits either a multi-column table variable or a single-column list variable
 * in a ScriptDataGrid. Each constructor runs Init, then builds grid columns from the variable and
 * loads its rows. Every grid column carries a ScriptColumnData in its Tag, and the load, edit and
 * save paths all read it back. Toolbar actions, cell clicks, the Enter key and grid events set
 * _didEdit. Closing without OK goes through MaybeSave, and DoSave clears the variable and rewrites
 * it from the grid rows in display order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using PelteMex.WinControls;
using System.Drawing;
using System.ComponentModel;
using PelteMex.AseCore.Ast;
using ProjectSys;
using PelteMex.AppManager;

namespace PelteMex.CoreDialogs
{
	public class TableEditor : Form 
	{
		private const string LIST_COLUMN_HEADER = "Values";

		private AppMngr _appMngr;
		private MpsMediaCacheManager _cacheMngr;
		private MpsProject _project;

		private AseTableVar _table;
		private AseListVar _list;
		private AseVarConstraint _listConstraint;

		/// <summary>
		/// Checked by CanAddRemove for the AllowAddRemove bit, and passed unchanged to the cell
		/// value editor.
		/// </summary>
		private MpsVarFlags _flags;

		/// <summary>
		/// _didEdit is set by every change handler and cleared only by DoSave; _listEdit selects
		/// list mode for the properties button and for saving.
		/// </summary>
		private bool _didEdit, _listEdit, _setupOnly;

		private IDataEditorSupplier _editorSupplier;	// used for suppliers of editor supplementals

		private IContainer components;
		private ScriptDataGrid _dataGrid;
		private ToolStrip _toolStrip;
		private ToolStripButton _tsAddRowButton;
		private ToolStripButton _tsDeleteRowButton;
		private ToolStripButton _tsPropertiesButton;
		private Button _cancelButton;
		private Button _saveButton;
		private ToolStripButton _tsMoveUpButton;
		private ToolStripButton _tsMoveDownButton;
		private ToolStripSeparator _tsEditSeparator;
		private ToolStripSeparator _tsPropertiesSeparator;
		private ToolStripButton _tsClearRowButton;

		/// <summary>
		/// Stored in each grid column's Tag so that cell editing, loading and saving know the
		/// column's value type and constraint; both constructors wrap a new AseVarConstraint built
		/// from the one given.
		/// </summary>
		public class ScriptColumnData
		{
			public AseValueType Type;
			public AseVarConstraint Constraint;

			public ScriptColumnData(AseTableColumn col)
			{
				this.Type = col.ValueType;
				this.Constraint = new AseVarConstraint(col.Constraint);
			}

			public ScriptColumnData(AseValueType type, AseVarConstraint constraint)
			{
				this.Type = type;
				this.Constraint = new AseVarConstraint(constraint);
			}
		}

		/// <summary>
		/// Hooks the grid's custom events so that reordering, cell edits and column resizing all
		/// mark the dialog as edited; the other constructors chain here before filling the grid.
		/// </summary>
		public TableEditor(IDataEditorSupplier editorSupplier)
		{
			_editorSupplier = editorSupplier;

			this.InitializeComponent();
			_dataGrid.RowOrderChanged += _dataGrid_RowOrderChanged;
			_dataGrid.CellEdited += _dataGrid_CellEdited;
			_dataGrid.ColumnWidthChanged += _dataGrid_ColumnWidthChanged;
		}

		/// <summary>
		/// Columns must be added before AddData, because AddData reads each column's Tag to choose
		/// how to set a cell.
		/// </summary>
		public TableEditor(AppMngr appMngr, MpsMediaCacheManager cacheMngr, MpsProject project, AseTableVar table, MpsVarFlags flags, bool setupOnly, IDataEditorSupplier editorSupplier)
			: this(editorSupplier)
		{
			Init(appMngr, cacheMngr, project, flags, setupOnly);

			_table = table;

			AddColumns(_table);
			AddData(_table);
		}

		/// <summary>
		/// _listConstraint is assigned before AddColumns, which puts that field into the single
		/// column's Tag.
		/// </summary>
		public TableEditor(AppMngr appMngr, MpsMediaCacheManager cacheMngr, MpsProject project, AseListVar list, AseVarConstraint constraint, MpsVarFlags flags, bool setupOnly, IDataEditorSupplier editorSupplier)
			: this(editorSupplier)
		{
			Init(appMngr, cacheMngr, project, flags, setupOnly);

			_list = list;
			_listConstraint = constraint;
			_listEdit = true;

			AddColumns(_list, constraint);
			AddData(_list);

			_tsPropertiesButton.ToolTipText = "Setup List";
			this.Text = "List Editor";
		}


		/// <summary>
		/// Example: with setupOnly true and no AllowAddRemove flag, the properties, add and delete
		/// buttons and both separators are hidden; with setupOnly false, all of them are shown.
		/// </summary>
		private void Init(AppMngr appMngr, MpsMediaCacheManager cacheMngr, MpsProject project, MpsVarFlags flags, bool setupOnly)
		{
			_appMngr = appMngr;
			_cacheMngr = cacheMngr;
			_project = project;
			_flags = flags;
			_setupOnly = setupOnly;

			bool showAddRemove = !setupOnly || CanAddRemove();

			_tsPropertiesButton.Visible = !setupOnly;
			_tsPropertiesSeparator.Visible = !setupOnly;
			_tsAddRowButton.Visible = showAddRemove;
			_tsDeleteRowButton.Visible = showAddRemove;
			_tsEditSeparator.Visible = showAddRemove;
		}

		private bool CanAddRemove()
		{
			return (_flags & MpsVarFlags.AllowAddRemove) != 0;
		}

		/// <summary>
		/// The Save button sets OK before closing, so only other close paths prompt here; when the
		/// prompt is cancelled, DialogResult becomes None and the base handler is skipped.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (this.DialogResult != DialogResult.OK)
			{
				bool dontSave;
				if (!MaybeSave(true, out dontSave))
				{
					DialogResult = DialogResult.None;
					return;
				}

				// No maps to Cancel and Yes to OK; with no edits, dontSave stays true, so the
				// result is Cancel.
				this.DialogResult = dontSave ? DialogResult.Cancel : DialogResult.OK;
			}

			base.OnFormClosing(e);
		}

		
		/// <summary>
		/// With no columns there is no cell to focus, so no row is added.
		/// </summary>
		private void _tsAddRowButton_Click(object sender, EventArgs e)
		{
			if (_dataGrid.Columns.Count <= 0)
				return;

			int row = _dataGrid.Rows.Add();

			// Focuses the new row's first displayed column and falls back to grid index 0 when the
			// lookup is negative.
			int i = _dataGrid.GetDisplayColumn(0);	// just get the very first column
			if (i < 0)
				i = 0;

			_dataGrid.CurrentCell = _dataGrid.Rows[row].Cells[i];

			_didEdit = true;
		}

		/// <summary>
		/// Removes the current row and keeps the cursor in the same column. Example: with 3 rows
		/// and row 2 deleted, 2 rows remain and the row index is clamped from 2 to 1.
		/// </summary>
		private void _tsDeleteRowButton_Click(object sender, EventArgs e)
		{
			if (_dataGrid.Rows.Count <= 0)
				return;

			Point p = _dataGrid.CurrentCellAddress;

			_dataGrid.Rows.RemoveAt(p.Y);
			_didEdit = true;

			if (_dataGrid.Rows.Count > 0)
			{
				if (p.Y >= _dataGrid.Rows.Count)
					p.Y = _dataGrid.Rows.Count - 1;

				_dataGrid.CurrentCell = _dataGrid.Rows[p.Y].Cells[p.X];
			}
		}

		/// <summary>
		/// Resets value, tag and, for image cells, display text, so that saving reads each cell as
		/// empty.
		/// </summary>
		private void _tsClearRowButton_Click(object sender, EventArgs e)
		{
			if (_dataGrid.CurrentRow == null)
				return;

			foreach (DataGridViewCell cell in _dataGrid.CurrentRow.Cells)
			{
				cell.Value = null;
				cell.Tag = null;

				DvCustomImageCell imgCell = cell as DvCustomImageCell;
				if (imgCell != null)
					imgCell.Text = null;
			}

			_didEdit = true;
		}


		/// <summary>
		/// In list mode, a changed value type clears the grid rows, the list's elements and the
		/// column, then rebuilds the column, so existing values are discarded. In table mode, the
		/// same cols list given to DataColumnManager is passed to ReBuildTable, which keeps row
		/// data.
		/// </summary>
		private void _tsPropertiesButton_Click(object sender, EventArgs e)
		{
			if (_listEdit)
			{
				AseValueType oldType = _list.ValueType;

				ListTypeEditor editor = new ListTypeEditor(_project, _list.ValueType, _listConstraint);

				if (editor.ShowDialog(this) == DialogResult.OK)
				{
					if (editor.Type != oldType)
					{
						_dataGrid.Rows.Clear();
						_list.Clear();
						_dataGrid.Columns.Clear();
						_list.ValueType = editor.Type;
						AddColumns(_list, _listConstraint);
					}

					_list.ValueType = editor.Type;
					_didEdit = true;
				}
			}
			else
			{
				List<AseTableColumn> cols = GetColumnList();

				DataColumnManager editor = new DataColumnManager(cols, _project);
				if (editor.ShowDialog(this) == DialogResult.OK)
				{
					ReBuildTable(cols, false);
					_didEdit = true;
				}
			}
		}


		/// <summary>
		/// MoveRowUp and MoveRowDown are expected to raise RowOrderChanged, whose handler marks the
		/// edit.
		/// </summary>
		private void _tsMoveUpButton_Click(object sender, EventArgs e)
		{
			_dataGrid.MoveRowUp(_dataGrid.CurrentCellAddress.Y);
		}

		private void _tsMoveDownButton_Click(object sender, EventArgs e)
		{
			_dataGrid.MoveRowDown(_dataGrid.CurrentCellAddress.Y);
		}

		/// <summary>
		/// Saves without prompting when edited, then sets OK so that OnFormClosing does not prompt
		/// again.
		/// </summary>
		private void _saveButton_Click(object sender, EventArgs e)
		{
			bool dontSave;
			MaybeSave(false, out dontSave);

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// The button's DialogResult is Cancel, so OnFormClosing prompts to save when there are
		/// edits.
		/// </summary>
		private void _cancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void _dataGrid_CellEdited(DvCustomImageCell cell)
		{
			_didEdit = true;
		}

		private void _dataGrid_RowOrderChanged(object sender, DataGridViewRowEventArgs e)
		{
			_didEdit = true;
		}

		private void _dataGrid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			_didEdit = true;
		}

		private void _dataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			// Negative row indexes, such as header cells, do not count as edits.
			if (_dataGrid.CurrentCell.RowIndex < 0)
				return;

			_didEdit = true;
		}

		private void _dataGrid_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Enter)
				return;

			DataGridViewCell cell = _dataGrid.CurrentCell;
			if (cell.RowIndex < 0 || cell.ColumnIndex < 0)
				return;

			EditCell(cell);
		}

		/// <summary>
		/// Text columns return early and are edited in place by the grid; a left click opens the
		/// value editor, and a right click first makes the clicked cell current so that the menu
		/// actions target it.
		/// </summary>
		private void _dataGrid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex < 0 || e.ColumnIndex < 0)
				return;

			ScriptColumnData colData = (ScriptColumnData)_dataGrid.Columns[e.ColumnIndex].Tag;
			if (colData.Type == AseValueType.Text)
				return;

			if (e.Button == MouseButtons.Left)
			{
				EditCell(_dataGrid.CurrentCell);
			}
			else if (e.Button == MouseButtons.Right)
			{
				_dataGrid.CurrentCell = _dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];

				ContextMenuStrip menu = new ContextMenuStrip();
				menu.Items.Add("Edit Value", null, OnEditValue);
				menu.Items.Add("Clear Value", null, OnClearValue);

				Rectangle cr = _dataGrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
				// Shows the menu just below the clicked cell's displayed rectangle.
				menu.Show(_dataGrid, new Point(cr.X, cr.Bottom));
			}
		}

		/// <summary>
		/// Text columns need no dialog; other types go to ScriptDataGrid.EditCellVar with the
		/// column's type and constraint.
		/// </summary>
		private void EditCell(DataGridViewCell cell)
		{
			ScriptColumnData colData = (ScriptColumnData)_dataGrid.Columns[cell.ColumnIndex].Tag;
			AseValueType type = colData.Type;
			if (type == AseValueType.Text)
				return;

			_dataGrid.EditCellVar(_appMngr, _cacheMngr, _project, cell as DvCustomImageCell, type, colData.Constraint, _flags, _setupOnly, _editorSupplier);
		}

		private void OnEditValue(object sender, EventArgs e)
		{
			EditCell(_dataGrid.CurrentCell);
		}

		private void OnClearValue(object sender, EventArgs e)
		{
			_dataGrid.ClearCellVar(_dataGrid.CurrentCell as DvCustomImageCell);
		}

		/// <summary>
		/// Returns columns in display order, but stores each column's grid index in DisplayIndex,
		/// which DoSave and ReBuildTable use as a grid index. Example: grid A,B,C displayed as
		/// C,A,B gives map [2,0,1] and the list C(2), A(0), B(1).
		/// </summary>
		private List<AseTableColumn> GetColumnList()
		{
			List<AseTableColumn> cols = new List<AseTableColumn>(_dataGrid.Columns.Count);

			int[] map = CreateColumnMap();

			for (int i = 0; i < _dataGrid.Columns.Count; ++i)
			{
				DataGridViewColumn col = _dataGrid.Columns[map[i]];
				ScriptColumnData colData = (ScriptColumnData)col.Tag;

				AseTableColumn column = new AseTableColumn(col.Name, col.ToolTipText, colData.Type, colData.Constraint, col.Width);
				column.DisplayIndex = map[i];

				cols.Add(column);
			}

			return cols;
		}

		/// <summary>
		/// Returns false only when the prompt is cancelled. dontSave becomes false only on a Yes
		/// answer; with ask false, it saves but dontSave stays true.
		/// </summary>
		private bool MaybeSave(bool ask, out bool dontSave)
		{
			dontSave = true;

			// Commits an in-progress cell edit before _didEdit is checked and the cells are read.
			_dataGrid.EndEdit();

			if (!_didEdit)
				return true;

			DialogResult res = DialogResult.Yes;

			if (ask)
			{
				res = MessageBox.Show(this, "Save changes?", "Unsaved changes", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

				if (res == DialogResult.Cancel)
					return false;

				if (res == DialogResult.Yes)
					dontSave = false;
			}

			if (res == DialogResult.Yes)
				DoSave();

			return true;
		}

		private void SaveSettings()
		{
		}


		/// <summary>
		/// Clears the target variable and refills it from every grid row; empty cells become new
		/// AseSingleVar values, and table columns are written after the rows.
		/// </summary>
		private bool DoSave()
		{
			SaveSettings();

			_didEdit = false;

			if (!_listEdit)
				_table.Clear();
			else
				_list.Clear();

			int numCols = _dataGrid.Columns.Count;

			List<AseTableColumn> cols = GetColumnList();

			if (_dataGrid.RowCount > 0)
			{
				// List elements are numbered from 1.
				int rowNum = 1;
				foreach (DataGridViewRow dataRow in _dataGrid.Rows)
				{
					if (_listEdit)
					{
						DataGridViewCell cell = dataRow.Cells[0];
						AseVariable var = null;
						if (_list.ValueType == AseValueType.Text)
							var = _dataGrid.GetCellVar(cell);
						else
							var = _dataGrid.GetCellVar(cell as DvCustomImageCell, _list.ValueType);

						if (var == null)
							var = new AseSingleVar();
						_list.SetElement(rowNum, var);
					}
					else
					{
						List<AseSingleVar> varList = new List<AseSingleVar>(numCols);

						// Walks columns in display order but reads each cell through the stored
						// grid index.
						foreach (AseTableColumn column in cols)
						{
							int dgridIndex = column.DisplayIndex;
							DataGridViewColumn col = _dataGrid.Columns[dgridIndex];
							AseValueType type = column.ValueType;
							DataGridViewCell cell = dataRow.Cells[dgridIndex];

							AseVariable var = null;
							if (type == AseValueType.Text)
								var = _dataGrid.GetCellVar(cell);
							else
								var = _dataGrid.GetCellVar(cell as DvCustomImageCell, type);

							if (var == null)
								var = new AseSingleVar();
							varList.Add((AseSingleVar)var);
						}

						_table.AddRow(null, varList);
					}

					++rowNum;
				}
			}

			if (!_listEdit)
				_table.AddColumns(cols);

			return true;
		}

		#region Manage Columns

		/// <summary>
		/// With clear true, all columns are rebuilt and data is lost; otherwise existing grid
		/// columns are matched, renamed, removed or added in place, so their cells keep their
		/// values.
		/// </summary>
		private void ReBuildTable(List<AseTableColumn> cols, bool clear)
		{
			if (clear)
			{
				// rebuild everything (and lose any data)
				_dataGrid.Columns.Clear();
				foreach (AseTableColumn column in cols)
					AddTableColumn(column);
			}
			else
			{
				int numCols = _dataGrid.Columns.Count;

				// delete any columns that are not in scriptCols buffers
				int[] colMap = new int[numCols];	// index into grid columns
				int newCols = 0;
				for (int i = 0; i < numCols; i++)
					colMap[i] = -1;

				for (int i = 0; i < numCols; i++)
				{
					DataGridViewColumn col = _dataGrid.Columns[i];

					bool found = false;
					foreach (AseTableColumn column in cols)
					{
						// Columns are matched to the edited list by grid index, the value
						// GetColumnList stored in DisplayIndex. If a grid column matches no entry, its index is
						// queued for removal.
						if (column.DisplayIndex == i)
						{
							// reset the column headers
							found = true;
							col.Name = column.Name;
							col.ToolTipText = column.Description;
							col.Tag = new ScriptColumnData(column);

							break;
						}
					}

					if (!found)
						colMap[newCols++] = i;
				}

				for (int i = 0; i < newCols; i++)
				{
					if (colMap[i] == -1)
						break;
					// Each earlier removal shifts later columns left by one. Example: removing
					// grid columns 1 and 3 of 5 removes index 1, then index 3 - 1 = 2.
					int removedDisplayIndex = colMap[i] - i;
					_dataGrid.Columns.RemoveAt(colMap[i] - i);
					// fix up display indexes
					foreach (AseTableColumn col in cols)
						if (col != null && col.DisplayIndex > removedDisplayIndex)
							col.DisplayIndex--;
				}

				// add any new columns
				foreach (AseTableColumn column in cols)
					if (column.DisplayIndex < 0)
					{
						int index = AddTableColumn(column);
						column.DisplayIndex = _dataGrid.Columns[index].DisplayIndex;
					}

				// fix up display indexes
				int i2 = 0;
				foreach (AseTableColumn column in cols)
				{
					_dataGrid.Columns[column.DisplayIndex].DisplayIndex = i2;
					i2++;
				}
			}
		}
		#endregion

		#region Manage Rows

		/// <summary>
		/// Each list item gets a new row in column 0; Text columns use the plain SetCellVar, and
		/// others use the image-cell overload with the cache, project and constraint.
		/// </summary>
		private void AddData(AseListVar list)
		{
			if (list == null)
				return;

			foreach (AseSingleVar var in list.EnumItems())
			{
				int colIdx = 0;
				int rowIdx = _dataGrid.Rows.Add();

				DataGridViewRow dataRow = _dataGrid.Rows[rowIdx];
				DataGridViewColumn col = _dataGrid.Columns[colIdx];

				AseValueType type = ((TableEditor.ScriptColumnData)col.Tag).Type;
				TableEditor.ScriptColumnData colData = (TableEditor.ScriptColumnData)col.Tag;

				DataGridViewCell cell = dataRow.Cells[colIdx];

				if (type == AseValueType.Text)
					_dataGrid.SetCellVar(cell, var);
				else
					_dataGrid.SetCellVar(_cacheMngr, _project, colData.Constraint, cell as DvCustomImageCell, var, type, _setupOnly);
			}
		}

		/// <summary>
		/// Row items fill grid columns by position; any items beyond the column count are dropped
		/// by the break.
		/// </summary>
		private void AddData(AseTableVar table)
		{
			if (table == null)
				return;

			int numCols = _dataGrid.Columns.Count;

			foreach (AseTableRow row in table.EnumRows())
			{
				int colIdx = 0;
				int rowIdx = _dataGrid.Rows.Add();

				DataGridViewRow dataRow = _dataGrid.Rows[rowIdx];

				foreach (AseVariable var in row.EnumItems())
				{
					DataGridViewColumn col = _dataGrid.Columns[colIdx];

					AseValueType type = ((TableEditor.ScriptColumnData)col.Tag).Type;
					TableEditor.ScriptColumnData colData = (TableEditor.ScriptColumnData)col.Tag;

					DataGridViewCell cell = dataRow.Cells[colIdx];

					if (type == AseValueType.Text)
						_dataGrid.SetCellVar(cell, var);
					else
						_dataGrid.SetCellVar(_cacheMngr, _project, colData.Constraint, cell as DvCustomImageCell, var, type, _setupOnly);

					++colIdx;
					if (colIdx >= numCols)
						break;
				}
			}
		}
		#endregion

		#region Manage Cols

		/// <summary>
		/// The column is built with width 100 and an empty description; its Tag's wrapped
		/// constraint is then replaced by the _listConstraint field itself.
		/// </summary>
		private void AddColumns(AseListVar list, AseVarConstraint constraint)
		{
			AddTableColumn(LIST_COLUMN_HEADER, "", list.ValueType, constraint, 100);
			((ScriptColumnData)_dataGrid.Columns[0].Tag).Constraint = _listConstraint;
		}

		/// <summary>
		/// A null table or null column list leaves the grid without columns.
		/// </summary>
		private void AddColumns(AseTableVar table)
		{
			if (table == null)
				return;

			List<AseTableColumn> cols = table.GetColumns();
			if (cols == null)
				return;

			foreach (AseTableColumn column in cols)
				AddTableColumn(column);
		}

		private int AddTableColumn(AseTableColumn column)
		{
			return AddTableColumn(column.Name, column.Description, column.ValueType, column.Constraint, column.Width);
		}

		/// <summary>
		/// Text values use a text box column and all other types use DvCustomImageColumn. Sorting
		/// is disabled, so row order changes only through the move buttons. Returns the new grid
		/// index.
		/// </summary>
		private int AddTableColumn(String name, String description, AseValueType type, AseVarConstraint constraint, int width)
		{
			DataGridViewColumn col = null;
			col = null;

			if (type == AseValueType.Text)
			{
				col = new DataGridViewColumn(new DataGridViewTextBoxCell());
			}
			else
			{
				col = new DvCustomImageColumn();
			}

			if (col == null)
				return -1;

			col.Name = name;
			col.Width = width;
			col.SortMode = DataGridViewColumnSortMode.NotSortable;
			col.Tag = new ScriptColumnData(type, constraint);
			col.ToolTipText = description;
			return _dataGrid.Columns.Add(col);
		}


		/// <summary>
		/// Produces map[displayPosition] = gridIndex by sorting grid indexes on each column's
		/// DisplayIndex.
		/// </summary>
		private int[] CreateColumnMap()
		{
			int numCols = _dataGrid.Columns.Count;

			int[] map = new int[numCols];
			for (int i = 0; i < numCols; ++i)
				map[i] = i;

			Array.Sort<int>(map, (int idx1, int idx2) =>
			{
				DataGridViewColumn c1 = _dataGrid.Columns[idx1];
				DataGridViewColumn c2 = _dataGrid.Columns[idx2];

				if (c1.DisplayIndex < c2.DisplayIndex)
					return -1;
				else if (c1.DisplayIndex > c2.DisplayIndex)
					return 1;

				return 0;
			});

			return map;
		}

		#endregion

		#region Designer

		/// <summary>
		/// Disposes the designer's component container along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// User row adding and deleting is turned off, so rows come only from loading and the
		/// toolbar; EditOnEnter starts text editing as soon as a cell is entered.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle alternatingStyle = new DataGridViewCellStyle();
			this._toolStrip = new ToolStrip();
			this._tsPropertiesButton = new ToolStripButton();
			this._tsPropertiesSeparator = new ToolStripSeparator();
			this._tsAddRowButton = new ToolStripButton();
			this._tsDeleteRowButton = new ToolStripButton();
			this._tsClearRowButton = new ToolStripButton();
			this._tsEditSeparator = new ToolStripSeparator();
			this._tsMoveUpButton = new ToolStripButton();
			this._tsMoveDownButton = new ToolStripButton();
			this._cancelButton = new Button();
			this._saveButton = new Button();
			this._dataGrid = new ScriptDataGrid();
			this._toolStrip.SuspendLayout();
			((ISupportInitialize)this._dataGrid).BeginInit();
			this.SuspendLayout();
			// 
			// _toolStrip
			// 
			this._toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this._toolStrip.Items.AddRange(new ToolStripItem[] {
				this._tsPropertiesButton,
				this._tsPropertiesSeparator,
				this._tsAddRowButton,
				this._tsDeleteRowButton,
				this._tsClearRowButton,
				this._tsEditSeparator,
				this._tsMoveUpButton,
				this._tsMoveDownButton});
			this._toolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this._toolStrip.Location = new Point(0, 0);
			this._toolStrip.Name = "_toolStrip";
			this._toolStrip.Size = new Size(614, 25);
			this._toolStrip.TabIndex = 0;
			// 
			// _tsPropertiesButton
			// 
			this._tsPropertiesButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._tsPropertiesButton.Image = Resources.TableHS;
			this._tsPropertiesButton.ImageTransparentColor = Color.Magenta;
			this._tsPropertiesButton.Name = "_tsPropertiesButton";
			this._tsPropertiesButton.Size = new Size(23, 22);
			this._tsPropertiesButton.ToolTipText = "Setup Columns";
			this._tsPropertiesButton.Click += new EventHandler(this._tsPropertiesButton_Click);
			// 
			// _tsPropertiesSeparator
			// 
			this._tsPropertiesSeparator.Name = "_tsPropertiesSeparator";
			this._tsPropertiesSeparator.Size = new Size(6, 25);
			// 
			// _tsAddRowButton
			// 
			this._tsAddRowButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._tsAddRowButton.Image = Resources.Add;
			this._tsAddRowButton.ImageTransparentColor = Color.Magenta;
			this._tsAddRowButton.Name = "_tsAddRowButton";
			this._tsAddRowButton.Size = new Size(23, 22);
			this._tsAddRowButton.ToolTipText = "Add Row";
			this._tsAddRowButton.Click += new EventHandler(this._tsAddRowButton_Click);
			// 
			// _tsDeleteRowButton
			// 
			this._tsDeleteRowButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._tsDeleteRowButton.Image = Resources.Delete_red;
			this._tsDeleteRowButton.ImageTransparentColor = Color.Magenta;
			this._tsDeleteRowButton.Name = "_tsDeleteRowButton";
			this._tsDeleteRowButton.Size = new Size(23, 22);
			this._tsDeleteRowButton.ToolTipText = "Delete Row";
			this._tsDeleteRowButton.Click += new EventHandler(this._tsDeleteRowButton_Click);
			// 
			// _tsClearRowButton
			// 
			this._tsClearRowButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._tsClearRowButton.Image = Resources.erase;
			this._tsClearRowButton.ImageTransparentColor = Color.Magenta;
			this._tsClearRowButton.Name = "_tsClearRowButton";
			this._tsClearRowButton.Size = new Size(23, 22);
			this._tsClearRowButton.ToolTipText = "Clear Row Values";
			this._tsClearRowButton.Click += new EventHandler(this._tsClearRowButton_Click);
			// 
			// _tsEditSeparator
			// 
			this._tsEditSeparator.Name = "_tsEditSeparator";
			this._tsEditSeparator.Size = new Size(6, 25);
			// 
			// _tsMoveUpButton
			// 
			this._tsMoveUpButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._tsMoveUpButton.Image = Resources.MoveUp;
			this._tsMoveUpButton.ImageTransparentColor = Color.Magenta;
			this._tsMoveUpButton.Name = "_tsMoveUpButton";
			this._tsMoveUpButton.Size = new Size(23, 22);
			this._tsMoveUpButton.ToolTipText = "Move Row Up";
			this._tsMoveUpButton.Click += new EventHandler(this._tsMoveUpButton_Click);
			// 
			// _tsMoveDownButton
			// 
			this._tsMoveDownButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._tsMoveDownButton.Image = Resources.MoveDown;
			this._tsMoveDownButton.ImageTransparentColor = Color.Magenta;
			this._tsMoveDownButton.Name = "_tsMoveDownButton";
			this._tsMoveDownButton.Size = new Size(23, 22);
			this._tsMoveDownButton.ToolTipText = "Move Row Down";
			this._tsMoveDownButton.Click += new EventHandler(this._tsMoveDownButton_Click);
			// 
			// _cancelButton
			// 
			this._cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._cancelButton.DialogResult = DialogResult.Cancel;
			this._cancelButton.Location = new Point(537, 564);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new Size(70, 25);
			this._cancelButton.TabIndex = 3;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new EventHandler(this._cancelButton_Click);
			// 
			// _saveButton
			// 
			this._saveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this._saveButton.Location = new Point(462, 564);
			this._saveButton.Name = "_saveButton";
			this._saveButton.Size = new Size(70, 25);
			this._saveButton.TabIndex = 2;
			this._saveButton.Text = "Save";
			this._saveButton.UseVisualStyleBackColor = true;
			this._saveButton.Click += new EventHandler(this._saveButton_Click);
			// 
			// _dataGrid
			// 
			this._dataGrid.AllowDrop = true;
			this._dataGrid.AllowUserToAddRows = false;
			this._dataGrid.AllowUserToDeleteRows = false;
			this._dataGrid.AllowUserToResizeRows = false;
			alternatingStyle.BackColor = SystemColors.ControlLight;
			this._dataGrid.AlternatingRowsDefaultCellStyle = alternatingStyle;
			this._dataGrid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this._dataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			this._dataGrid.BackgroundColor = SystemColors.Window;
			this._dataGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this._dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._dataGrid.EditMode = DataGridViewEditMode.EditOnEnter;
			this._dataGrid.Location = new Point(0, 25);
			this._dataGrid.Name = "_dataGrid";
			this._dataGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
			this._dataGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
			this._dataGrid.Size = new Size(617, 534);
			this._dataGrid.TabIndex = 1;
			this._dataGrid.CellMouseClick += new DataGridViewCellMouseEventHandler(this._dataGrid_CellMouseClick);
			this._dataGrid.CurrentCellDirtyStateChanged += new EventHandler(this._dataGrid_CurrentCellDirtyStateChanged);
			// 
			// TableEditor
			// 
			this.AcceptButton = this._saveButton;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this._cancelButton;
			this.ClientSize = new Size(614, 592);
			this.Controls.Add(this._saveButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._toolStrip);
			this.Controls.Add(this._dataGrid);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TableEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Table Editor";
			this._toolStrip.ResumeLayout(false);
			this._toolStrip.PerformLayout();
			((ISupportInitialize)this._dataGrid).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
