/*
 * A modal WinForms dialog for editing the variables held in project folders. A project tree on the
 * left picks a folder, and a grid on the right shows that folder's variable store, one row per
 * variable. In full mode, rows can be added, deleted, reordered, retyped and dragged onto other
 * folders. In setup-only mode, the grid shows just the variables flagged Setup and only their
 * values can change. Every edit path goes through SetDidEdit, which records the dirty state and
 * relabels the done button; MaybeSave is the one gate that asks the user and commits through
 * DoSave before the folder changes or the form closes. Layout settings are read at construction
 * and written on close, under separate keys for each mode.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;

using PelteMex.Core;
using PelteMex.AseCore.Ast;
using PelteMex.LWData;
using PelteMex.WinControls;
using PelteMex.AppManager;
using DataManager;
using ProjectSys;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// The caller reads the outcome from DialogResult: OK after Done or a Yes to the save prompt,
	/// Cancel after a No, and Retry from the play button.
	/// </summary>
	public class VariableEditor : Form
	{
		/// <summary>
		/// Each key has a SETUP twin, and every read or write picks one of the pair by _setupOnly,
		/// so the two modes keep separate layouts.
		/// </summary>
		public const string SETTING_COLUMNS = "VarEditorCols";
        public const string SETTING_SETUP_COLUMNS = "VarSetupCols";
		public const string SETTING_WINDOW = "VarEditorWindow";
        public const string SETTING_SETUP_WINDOW = "VarSetupWindow";
		public const string SETTING_SPLIT = "VarEditorSplit";
        public const string SETTING_SETUP_SPLIT = "VarSetupSplit";
		public const string SETTING_SHOWALL = "VarEditorShowAll";
        public const string SETTING_SETUP_SHOWALL = "VarSetupShowAll";
        /// <summary>
        /// Both Setup values turn on setup-only mode; only SetupWithPlay also shows the play
        /// button.
        /// </summary>
        public enum DisplayMode { All, SetupWithPlay, SetupNoPlay };

		DataGridViewTextBoxColumn _nameColumn;
        DataGridViewComboBoxColumn _typeColumn;
        DvCustomImageColumn _valueColumn;
		DataGridViewTextBoxColumn _commentColumn;
		DataGridViewButtonColumn _advBtnColumn;
		AppMngr _appMngr;
		MpsMediaCacheManager _cacheMngr;
		MpsProject _rootProject;
		MpsVariableStore _varStore;
		/// <summary>
		/// _didEdit tracks changes to the grid rows; _didEditEnums tracks drop-list changes made on
		/// the root project, which MaybeSave saves by a separate path.
		/// </summary>
		bool _didEdit;
		bool _didEditEnums;
		/// <summary>
		/// Set while rows are filled by code in AddItem and OnFolderChange, so half-filled rows do
		/// not raise name validation dialogs.
		/// </summary>
		bool _ignoreValidate;
		bool _setupOnly;
		ProjectTree _projTree;
		/// <summary>
		/// _curFolder is the folder whose store fills the grid; _startFolder is the folder the tree
		/// is rebuilt back to when Show All is off.
		/// </summary>
		MpsFolder _curFolder;
		MpsFolder _startFolder;
		IDataEditorSupplier _editorSupplier;
		/// <summary>
		/// Indexed by the dirty flag: 0 when nothing is pending, 1 when the done button will save.
		/// </summary>
		string[] SaveBtnText = new string[] { "Close", "Save and Close" };

		public VariableEditor(AppMngr appMngr, MpsVariableStore varStore, IDataEditorSupplier editorSupplier) :
			this(appMngr, varStore, DisplayMode.All, editorSupplier)
		{}
		/// <summary>
		/// The designer constructor runs first, and _setupOnly must be set before
		/// InitializeRuntimeComponents, which styles columns by mode. If the store's manager is not
		/// an MpsManager, or no start folder is found, the constructor returns early with no tree
		/// built and no settings loaded.
		/// </summary>
		public VariableEditor(AppMngr appMngr, MpsVariableStore varStore, DisplayMode mode, IDataEditorSupplier editorSupplier) : this()
		{
            _editorSupplier = editorSupplier;
            _setupOnly = (mode == DisplayMode.SetupNoPlay || mode == DisplayMode.SetupWithPlay);
		    if (_setupOnly)
            {
                this.Text = "Project Setup";
            }
            else
            {
                this.Text = "Edit Shared Variables";
            }
			if (!OnScreenKeyboard.HasKeyboard())
			{
				onScreenKeyboardButton.Visible = false;
			}


			_appMngr = appMngr;
			_varStore = varStore;
            InitializeRuntimeComponents();
			MpsManager mngr = _varStore.DataManager as MpsManager;
			if (mngr == null)
				return;
			_rootProject = mngr.RootProject;
            _startFolder = _varStore.FirstParent as MpsFolder;
            if (_setupOnly)
            {
               // Setup mode opens on the first folder, found depth-first from the root, that holds
               // a Setup variable; if there is none, the store's own parent folder is kept.
               _curFolder = FindFirstFolderWithSetupVar(_rootProject);
               if (_curFolder != null)
                  _startFolder = _curFolder;
            }
            else
            {
               _curFolder = _startFolder;
            }
			if (_startFolder == null)
				return;
		    // Full mode uses VarProjectTree, whose tree control accepts grid rows dropped onto
		    // folders; setup mode uses a plain tree.
		    _projTree = _setupOnly ? new ProjectTree(null, mngr) : new VarProjectTree(this, null, mngr);
			_projTree.Height = _mainSplitter.Panel1.Height - _showAllPanel.Height;
			_projTree.Dock = DockStyle.Fill;
			_projTree.AllowDrop = true;

			_projTree.Tree.AfterSelect += projTree_AfterSelect;
			// BeforeSelect can veto a node change when the user cancels the save prompt.
			_projTree.Tree.BeforeSelect += projTree_BeforeSelect;
			_projTree.DisableMenus = true;
			_projTree.DisableDoubleClick = true;
			_projTree.ShowToolbar = false;
			_projTree.HoldSelection = true;
			_projTree.IconMask = _setupOnly ? ProjectTree.ItemIcons.SetupVariable : ProjectTree.ItemIcons.AnyVariable;
            _projTree.SetupOnly = _setupOnly;
			_projTree.AlwaysShowSelection = true;
			_projTree.BorderStyle = BorderStyle.Fixed3D;

            _projTree.ProjectDisplayName = _appMngr.ProjectDisplayName;

		    _projTree.UpdateProjectNode();
			_mainSplitter.Panel1.Controls.Add(_projTree);
			_cacheMngr = mngr.MediaManager;


			// Rows can be dragged only in full mode, the only mode where the tree is a
			// VarProjectTree that handles the drop.
			_dataGrid.AllowDrop = !_setupOnly;
            _dataGrid.RowOrderChanged += _dataGrid_RowOrderChanged;
			_dataGrid.CellEdited += _dataGrid_CellEdited;

		    _dataGrid.EditingControlShowing += _dataGrid_EditingControlShowing;

            _playButton.Visible = (_setupOnly && mode == DisplayMode.SetupWithPlay);
            _helpButton.Visible = _setupOnly;

            // In setup mode the help button stays visible but is disabled when the root project
            // has no help text.
            if (_setupOnly && string.IsNullOrEmpty(GetHelpText()))
            {
                _helpButton.Enabled = false;
            }

			// LoadSettings ends by selecting a tree folder, which loads the grid; the dirty state
			// is reset afterwards so the dialog opens showing "Close".
			LoadSettings();
			SetDidEdit(false);


		    _projTree.Tree.ExpandAll();
		}

		/// <summary>
		/// When the form closes with any result other than OK, the save prompt runs first. Cancel
		/// sets DialogResult to None and returns without saving settings or calling the base
		/// handler. Yes maps to OK and No maps to Cancel.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult != DialogResult.OK)
			{
				bool dontsave;
				if (!MaybeSave(true, out dontsave))
				{
					DialogResult = DialogResult.None;
					return;
				}
				DialogResult = dontsave? DialogResult.Cancel : DialogResult.OK;
			}
			SaveSettings();
			base.OnFormClosing (e);
		}
		/// <summary>
		/// Returns false to keep the current node when the user cancels. Otherwise the edits have
		/// been saved or discarded, so the dirty flag is cleared before the next folder loads.
		/// </summary>
		private	bool projTree_BeforeSelect(DvTreeNode node)
		{
			bool dontsave;
			if (!MaybeSave(true, out dontsave))
				return false;
			SetDidEdit(false);
			return true;
		}
		/// <summary>
		/// Nodes that are not folders clear the grid through OnFolderChange(null).
		/// </summary>
		private void projTree_AfterSelect(DvTreeNode node)
		{
			MpsFolderTreeNode prjNode = node as MpsFolderTreeNode;
			if (prjNode != null)
			{
				MpsFolder folder = prjNode.Record as MpsFolder;
				if (folder != null)
				{
					OnFolderChange(folder);
					return;
				}
			}
            OnFolderChange(null);
		}
		/// <summary>
		/// When checked, the whole project tree is rebuilt and the current folder is reselected.
		/// When unchecked, the tree is rebuilt back from _startFolder and that folder is
		/// reselected.
		/// </summary>
		private void _showAllCheck_CheckedChanged(object sender, EventArgs e)
		{
			MpsFolder oldStartFolder = _startFolder;
			if (_showAllCheck.Checked)
			{
				oldStartFolder = _curFolder;
                _projTree.UpdateProjectNode();
			}
			else
			{
				_projTree.BuildBackwards(_startFolder);
			}
			SelectTreeFolder(oldStartFolder);
			_projTree.Focus();
		}
		/// <summary>
		/// Rows are appended at the end and opened for name editing at once; a new row is an edit,
		/// as a deleted one is.
		/// </summary>
		private void _tsAddRowButton_Click(object sender, EventArgs e)
		{
			AddItem(
				-1,
				new MpsVariable(),
				true);
			SetDidEdit(true);
		}
		private void _tsDeleteRowButton_Click(object sender, EventArgs e)
		{
			DeleteRow(_dataGrid.CurrentRow);
		}
		/// <summary>
		/// After removal, focus moves to the same index, clamped to the new last row. For example,
		/// deleting index 4 of five rows leaves four rows, so the name cell of index 3 becomes
		/// current. VarProjectTreeControl also calls this after a Move drop.
		/// </summary>
		public void DeleteRow(DataGridViewRow row)
		{
			if (row == null)
				return;
			int rowIdx = row.Index;
			_dataGrid.Rows.RemoveAt(rowIdx);
			SetDidEdit(true);
			if (_dataGrid.Rows.Count > 0)
			{
				if (rowIdx >= _dataGrid.Rows.Count)
					rowIdx = _dataGrid.Rows.Count - 1;
				_dataGrid.CurrentCell = _dataGrid.Rows[rowIdx].Cells[_nameColumn.Index];
			}
		}
		private void _tsMoveUpButton_Click(object sender, EventArgs e)
		{
            _dataGrid.MoveRowUp(_dataGrid.CurrentCellAddress.Y);
		}

        private void _tsMoveDownButton_Click(object sender, EventArgs e)
		{
            _dataGrid.MoveRowDown(_dataGrid.CurrentCellAddress.Y);
        }

        /// <summary>
        /// Only an OK close with DidEdit set counts as an enum change. The button text switches to
        /// the save caption while _didEdit stays as it was, so MaybeSave handles this change
        /// through _didEditEnums.
        /// </summary>
        private void _tsDroplistMngrButton_Click(object sender, EventArgs e)
        {
	        ScriptEnumEditor dlg = new ScriptEnumEditor(_rootProject);
	        if (dlg.ShowDialog(this) == DialogResult.OK)
	        {
		        if (dlg.DidEdit)
		        {
			        _didEditEnums = true;
					_doneButton.Text = SaveBtnText[1];
		        }
	        }
        }
        /// <summary>
        /// Passing ask as false saves pending edits without a prompt.
        /// </summary>
        private void _doneButton_Click(object sender, EventArgs e)
		{
			bool dontsave;
			MaybeSave(false, out dontsave);

		    DialogResult = DialogResult.OK;
			Close();
		}
        private void _playButton_Click(object sender, EventArgs e)
        {
            // Play doesn't save project variable values if they are back to the defaults. They NEED to be saved.
            bool dontsave;
		    // Cancel at the prompt keeps the dialog open. After a No, clearing _didEdit stops the
		    // closing handler's own MaybeSave from asking again about the same grid edits; after a
		    // Yes, DoSave has already cleared it.
		    if (!MaybeSave(true, out dontsave))
		    {
                return;
		    }
		    if (dontsave)
		    {
		        _didEdit = false;
		    }
	
		    Close();
			// Set after Close, so it overwrites the result that OnFormClosing assigned.
			DialogResult = DialogResult.Retry;
        }

        private string GetHelpText()
        {
            if (_rootProject == null) return null;

            // The help text is a property of the root project, not of the selected folder.
            return _rootProject.Properties[ContentPropertyList.Type.HelpText];
        }

        private void _helpBtn_Click(object sender, EventArgs e)
        {
            string helpText = GetHelpText();
            if (!String.IsNullOrEmpty(helpText))
                MessageBox.Show(helpText, "Project Help");
        }

		void _dataGrid_CellEdited(DvCustomImageCell cell)
		{
			SetDidEdit(true);
		}

        private void _dataGrid_RowOrderChanged(object sender, DataGridViewRowEventArgs e)
        {
            SetDidEdit(true);
        }

        /// <summary>
        /// Shows a hand cursor over value cells, and only in setup mode.
        /// </summary>
        private void _dataGrid_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (!_setupOnly)
				return;
			if (e.ColumnIndex == _valueColumn.Index)
				Cursor = Cursors.Hand;
			else
				Cursor = Cursors.Default;
		}
		/// <summary>
		/// The grid reuses one editing combo box, so each handler is removed before it is added to
		/// keep a single subscription.
		/// </summary>
		private void _dataGrid_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			ComboBox combo = e.Control as ComboBox;
			if (combo != null)
			{
				combo.SelectionChangeCommitted -= ComboBox_SelectionChangeCommitted;
				combo.DropDown -= combo_DropDown;
				combo.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;
				combo.DropDown += combo_DropDown;
			}
		}

        // Handles another kind of control having updated the color of the control
        void combo_DropDown(object sender, EventArgs e)
        {
            (sender as Control).BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Any committed type change clears the value, text and tooltip, dropping the value held
        /// under the previous type. Choosing DropList posts the enum menu through BeginInvoke, so
        /// it opens after the combo's commit has finished. The menu lists the root project's enums.
        /// </summary>
        private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			DataGridViewCell cell = _dataGrid.CurrentCell;
			if (cell.RowIndex < 0)
				return;
			ComboBox combo = sender as ComboBox;
            if (combo == null)
                return;
            DataGridViewRow row = _dataGrid.Rows[cell.RowIndex];
            DvCustomImageCell valueCell = row.Cells[_valueColumn.Index] as DvCustomImageCell;
            valueCell.Value = null;
            valueCell.Text = null;
            valueCell.ToolTipText = null;
            if ((AseValueType)combo.SelectedItem == AseValueType.DropList)
            {
                BeginInvoke((MethodInvoker) delegate 
                {
                    DataGridViewComboBoxCell enumCell = row.Cells[_typeColumn.Index] as DataGridViewComboBoxCell;
                    List<AseEnum> enumList = new List<AseEnum>(_rootProject.GetEnums(true, true, true));
                    EnumListMenu(enumCell, enumList);
                });
            }
		}
		/// <summary>
		/// Any cell of a real row turning dirty counts as an edit.
		/// </summary>
		private void _dataGrid_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			if (_dataGrid.CurrentCell.RowIndex < 0)
				return;

			SetDidEdit(true);
		}
		/// <summary>
		/// The "&lt;New...&gt;" item carries a Tag; enum items have none. OnSelectMenuText tells
		/// the two kinds apart by that Tag. The menu opens just below the cell.
		/// </summary>
		private void EnumListMenu(DataGridViewCell cell, List<AseEnum> enumList)
		{
			if (cell == null || enumList == null)
				return;
			ContextMenuStrip menu = new ContextMenuStrip();
			menu.ShowImageMargin = false;
            ToolStripItem newitem = menu.Items.Add("<New...>", null, OnSelectMenuText);
			newitem.Tag = 1;
			ScriptVarData data = null;
			if (_dataGrid.CurrentRow != null)
				data = _dataGrid.CurrentRow.Tag as ScriptVarData;
			foreach (AseEnum enumRec in enumList)
			{
				menu.Items.Add(enumRec.Name, null, OnSelectMenuText);
				if (data != null && string.Equals(data.Constraint.EnumName, enumRec.Name, StringComparison.OrdinalIgnoreCase))
                    newitem.Select();
			}
			Rectangle rect = _dataGrid.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
			menu.Show(_dataGrid, new Point(rect.X, rect.Bottom));
		}
	
		/// <summary>
		/// Picking an existing enum stores its name in the row's constraint. "&lt;New...&gt;" opens
		/// the new-enum dialog; on OK, the enum is added to the root project, both dirty flags are
		/// set, and its name is assigned to the row.
		/// </summary>
		private void OnSelectMenuText(object sender, EventArgs e)
		{
			ScriptVarData data = null;
			if (_dataGrid.CurrentRow != null)
				data = _dataGrid.CurrentRow.Tag as ScriptVarData;
			ToolStripItem menuItem = sender as ToolStripItem;
			if (menuItem == null || data == null)
				return;
			if (menuItem.Tag == null)
			{
				data.Constraint.EnumName = menuItem.Text;
				return;
			}
			AseEnum enumRec = new AseEnum();
			ScriptNewEnumEditor form = new ScriptNewEnumEditor(_rootProject, enumRec);
			if (form.ShowDialog(this) == DialogResult.OK)
			{
			    _rootProject.AddEnum(enumRec);
			    _didEditEnums = true;
			    SetDidEdit(true);
				data.Constraint.EnumName = enumRec.Name;
			}
		}
		/// <summary>
		/// Checks only the name column, and only in full mode. Empty names pass here; MpsVarFromRow
		/// drops such rows on save. An invalid name cancels the edit but still goes on to the
		/// duplicate check. Duplicates are found case-insensitively against every other row, so
		/// "Count" is rejected when "count" exists.
		/// </summary>
		private void _dataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (_ignoreValidate)
				return;
			if (e.RowIndex < 0)
				return;
			if (!_setupOnly && e.ColumnIndex == _nameColumn.Index)
			{
				string name = (string)e.FormattedValue;
				if (string.IsNullOrEmpty(name))
					return;
				string errorMessage;
				if (!NameValidator.NameIsValid(NameValidator.Type.FuncOrVar, name, "Variable", out errorMessage))
				{
					MessageBox.Show(this, errorMessage, "Error");
					e.Cancel = true;
				}

				for (int idx = 0; idx < _dataGrid.Rows.Count; ++idx)
				{
					if (idx != e.RowIndex)
					{
						string name2 = (string)_dataGrid.Rows[idx].Cells[_nameColumn.Index].Value;
						if (string.Equals(name, name2, StringComparison.OrdinalIgnoreCase))
						{
							MessageBox.Show(this, "Name '" + name + "' already used", "Duplicate name");
							e.Cancel = true;
							return;
						}
					}
				}
			}
		}
		/// <summary>
		/// Return on a value cell opens the same value editor as a left click.
		/// </summary>
		private void _dataGrid_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Return)
				return;
			DataGridViewCell cell = _dataGrid.CurrentCell;
			if (cell.RowIndex < 0)
				return;
			if (cell.ColumnIndex == _valueColumn.Index)
			{
				EditValueCell(cell.RowIndex);
			}
		}
		/// <summary>
		/// The advanced column opens the supplier's editor for the row's type and ScriptVarData. On
		/// OK in full mode, the name is bolded or unbolded when the Setup flags changed, matching
		/// the bolding AddItem applies. On the value column, a left click edits and a right click
		/// offers Edit or Clear.
		/// </summary>
		private void _dataGrid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex < 0)
				return;
			if (e.ColumnIndex == _advBtnColumn.Index)
			{
				DataGridViewRow row = _dataGrid.Rows[e.RowIndex];
				DataGridViewComboBoxCell typeCell = row.Cells[_typeColumn.Index] as DataGridViewComboBoxCell;
				if (typeCell == null)
					return;
                if (_editorSupplier == null) return;

				AseValueType type = (AseValueType)typeCell.Value;

				ScriptVarData data = (ScriptVarData)row.Tag;
                bool wasSetupVar = data.HasFlag(MpsVarFlags.SetupMask);

				if (_editorSupplier.GetAdvVariableEditor(_rootProject, type, data).ShowDialog(this) == DialogResult.OK)
				{
                    bool isSetupVar = data.HasFlag(MpsVarFlags.SetupMask);
                    if (!_setupOnly)
                    {
                        if (isSetupVar != wasSetupVar)
                        {
                            DataGridViewCellStyle style = row.Cells[_nameColumn.Index].Style;
                            // The cell style's Font can be null when none was set, so the grid's
                            // font serves as the base.
                            style.Font = new Font(style.Font ?? _dataGrid.Font, isSetupVar ? FontStyle.Bold : FontStyle.Regular);
                            row.Cells[_nameColumn.Index].Style = style;
                        }
                    }
					SetDidEdit(true);
				}

				return;
			}

			if (e.ColumnIndex != _valueColumn.Index)
				return;
			if (e.Button == MouseButtons.Left)
			{
				EditValueCell(e.RowIndex);
			}
			else if (e.Button == MouseButtons.Right)
			{
				_dataGrid.CurrentCell = _dataGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
				ContextMenuStrip menu = new ContextMenuStrip();
				menu.Items.Add("Edit Value", null, OnEditValue);
				menu.Items.Add("Clear Value", null, OnClearValue);
				Rectangle rect = _dataGrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
				menu.Show(_dataGrid, new Point(rect.X, rect.Bottom));
			}
		}
		private void OnEditValue(object sender, EventArgs e)
		{
			EditValueCell(_dataGrid.CurrentCell.RowIndex);
		}
		private void OnClearValue(object sender, EventArgs e)
		{
            _dataGrid.ClearCellVar(_dataGrid.CurrentCell as DvCustomImageCell);
		}

		private void SetDidEdit(bool didEdit)
		{
			_didEdit = didEdit;
			_doneButton.Text = SaveBtnText[_didEdit ? 1 : 0];
		}
        /// <summary>
        /// Switches _varStore to the chosen folder's store and rebuilds every row; a null folder
        /// leaves the grid empty. Setup mode skips variables without the Setup flag. Rows are then
        /// sorted by their stored order, and in setup mode the first value cell is selected.
        /// </summary>
        private void OnFolderChange(MpsFolder folder)
		{
			_curFolder = folder;
			_varStore = folder != null ? folder.VariableStore : null;
			_dataGrid.Rows.Clear();
			if (_varStore == null)
				return;
			_ignoreValidate = true;
			foreach (MpsVariable var in _varStore)
			{
                if (_setupOnly && ! var.HasFlag(MpsVarFlags.Setup))
                    continue;
				AddItem(-1, var, false);
			}
			_dataGrid.Sort(new RowComparer());

            if (_setupOnly && _dataGrid.Rows.Count > 0)
            {
                _dataGrid.Rows[0].Cells[_valueColumn.Index].Selected = true;
            }

			_dataGrid.Focus();
			_ignoreValidate = false;
		}
		/// <summary>
		/// Matches tree nodes by reference equality on their Record, so only the exact folder
		/// instance is found. If it is missing, nothing changes.
		/// </summary>
		public void SelectTreeFolder(MpsFolder folder)
		{
			DvTreeNode treeFolder = _projTree.Tree.FindNode(delegate(DvTreeNode searchNode)
			{
				MpsRecordTreeNode recNode = searchNode as MpsRecordTreeNode;
				if (recNode != null && recNode.Record == folder)
				{
					return true;
				}
				return false;
			}, true);
			if (treeFolder != null)
			{
				treeFolder.Selected = true;
				treeFolder.EnsureVisible();
			}
		}
		private void ClearValueCell(int rowIndex)
		{
			DvCustomImageCell cell = _dataGrid.Rows[rowIndex].Cells[_valueColumn.Index] as DvCustomImageCell;
			if (cell == null)
				return;
			_dataGrid.ClearCellVar(cell);
		}
		/// <summary>
		/// Editing is handed to the grid's EditCellVar, together with the row's type, constraint
		/// and flags. The call returns quietly if the row lacks a value cell, a type cell or
		/// ScriptVarData.
		/// </summary>
		private void EditValueCell(int rowIndex)
		{
			DataGridViewRow row = _dataGrid.Rows[rowIndex];
			DvCustomImageCell valueCell = row.Cells[_valueColumn.Index] as DvCustomImageCell;
			DataGridViewComboBoxCell  typeCell = row.Cells[_typeColumn.Index] as DataGridViewComboBoxCell;
			ScriptVarData scriptData = row.Tag as ScriptVarData;
			if (valueCell == null || typeCell == null || scriptData == null)
				return;
			AseValueType type = (AseValueType )typeCell.Value;
            _dataGrid.EditCellVar(_appMngr, _cacheMngr, _rootProject, valueCell, type, scriptData.Constraint, scriptData.Flags, _setupOnly, _editorSupplier);
		}

		/// <summary>
		/// A negative rowIdx appends; otherwise a row is inserted at that index. Returns the row's
		/// index, or -1 if the row cannot be read back. A null var gives a Text row with no values
		/// filled.
		/// </summary>
		private int AddItem(int rowIdx, MpsVariable var, bool setAsCurrent)
		{
			_ignoreValidate = true;
			if (rowIdx >= 0)
			{
				_dataGrid.Rows.Insert(rowIdx, 1);
			}
			else
			{
				rowIdx = _dataGrid.Rows.Add();
			}
			DataGridViewRow row = _dataGrid.Rows[rowIdx];
			if (row == null)
				return -1;
			if (var != null)
			{
				// A type of 0 is shown as Text, and 0 is also left out of the type combo's items.
				row.Cells[_typeColumn.Index].Value = var.Type == 0 ? AseValueType.Text : var.Type;
                // In setup mode, the row shows the prompt or, if that is empty, the name plus a
                // colon: "Speed" becomes "Speed:". In full mode it shows the bare name.
                row.Cells[_nameColumn.Index].Value = (_setupOnly ? (!string.IsNullOrEmpty(var.Prompt) ? var.Prompt : var.Name + ":") : var.Name);
				row.Cells[_commentColumn.Index].Value = var.Description;
				DvCustomImageCell valueCell = row.Cells[_valueColumn.Index] as DvCustomImageCell;
                _dataGrid.SetCellVar(_cacheMngr, _rootProject, var.Constraint, valueCell, var.InitialValue, var.Type, _setupOnly);

                if (!_setupOnly)
                {
                    if (var.HasFlag(MpsVarFlags.SetupMask))
                    {
                        DataGridViewCellStyle style = row.Cells[_nameColumn.Index].Style;
                        style.Font = new Font(style.Font ?? _dataGrid.Font, FontStyle.Bold);
                        row.Cells[_nameColumn.Index].Style = style;
                    }
                }
			}
			else
			{
				row.Cells[_typeColumn.Index].Value = AseValueType.Text;
			}
			row.Cells[_advBtnColumn.Index].Value = "More...";
			// The row's Tag carries the flags, constraint, prompt and order of the variable for
			// the rest of the dialog; MpsVarFromRow and the sort read it back.
			row.Tag = new ScriptVarData(var);
            if (setAsCurrent)
            {
                _dataGrid.CurrentCell = row.Cells[_nameColumn.Index];
                _dataGrid.BeginEdit(false);
            }
			_ignoreValidate = false;
			return rowIdx;
		}

		/// <summary>
		/// Returns false only when the user picks Cancel. dontSave starts true and turns false only
		/// on a Yes to the prompt, so with ask false it stays true even though the edits are saved.
		/// </summary>
		private bool MaybeSave(bool ask, out bool dontSave)
		{
			dontSave = true;
			// Make sure the value is committed back to the grid
			_dataGrid.EndEdit();
			if (!(_didEdit || _didEditEnums))
				return true;
			DialogResult result = DialogResult.Yes;
			if (ask)
			{
				result = MessageBox.Show(this, "Save changes?", "Unsaved changes",
					MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (result == DialogResult.Cancel)
					return false;
				if (result == DialogResult.Yes)
					dontSave = false;
			}

			if (result == DialogResult.Yes)
			{
				if (_didEditEnums)
				{
					// When the grid shows the root folder, its store is written by DoSave anyway,
					// so the enum change rides on that save; otherwise the root store is saved by
					// itself.
					if (_rootProject == _curFolder)
						_didEdit = true;
					else
						_rootProject.VariableStore.SaveData();
					_didEditEnums = false;
				}
				if (_didEdit)
				{
					DoSave();
				}
			}
			return true;
		}

		/// <summary>
		/// Widths come from a comma list and are applied by column index to the first min(tokens,
		/// columns) columns, skipping tokens that do not parse. For example, "120,90,200" on five
		/// columns sets the first three. Bounds are checked against the screen, and the splitter
		/// defaults to 205. Any exception leaves the defaults in place.
		/// </summary>
		private void LoadSettings()
		{
			try
			{
                string cols = LWDataManager.DesignSettings.GetString(_setupOnly ? SETTING_SETUP_COLUMNS : SETTING_COLUMNS, null);
				if (!string.IsNullOrEmpty(cols))
				{
					string[] tokens = cols.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
					int count = tokens.Length;
					int maxCount = _dataGrid.Columns.Count;
					if (maxCount < count)
						count = maxCount;
					for (int idx = 0; idx < count; ++idx)
					{
						int width;
						if (int.TryParse(tokens[idx], out width))
						{
							_dataGrid.Columns[idx].Width = width;
						}
					}
				}
				Rectangle newRect = Bounds;
				newRect = LWDataManager.DesignSettings.GetRectangle(_setupOnly ? SETTING_SETUP_WINDOW : SETTING_WINDOW, newRect);
				Common.ValidateScreenRect(ref newRect);
				Bounds = newRect;
				int splitIdx = LWDataManager.DesignSettings.GetInteger(_setupOnly ? SETTING_SETUP_SPLIT : SETTING_SPLIT, 205);
				_mainSplitter.SplitterDistance = splitIdx;
			    if (LWDataManager.DesignSettings.GetBoolean(
			        _setupOnly ? SETTING_SETUP_SHOWALL : SETTING_SHOWALL, false))
			    {
			        _showAllCheck.Checked = true;
			    }
			    else
			    {
			        // An unchecked box raises no change event, so the handler is called directly
			        // to build the tree back from the start folder.
			        _showAllCheck_CheckedChanged(this, new EventArgs());
			    }
			}
			catch
			{
			}
		}
		/// <summary>
		/// Widths are written in column order with a trailing comma, skipping the advanced column,
		/// which is last: "90,90,200,250,". RemoveEmptyEntries drops the empty last token on load.
		/// </summary>
		private void SaveSettings()
		{
			string cols = "";
			foreach (DataGridViewColumn column in _dataGrid.Columns)
			{
				if (column == _advBtnColumn)
					continue;
				cols += column.Width + ",";
			}
			LWDataManager.DesignSettings.SetString(_setupOnly ? SETTING_SETUP_COLUMNS : SETTING_COLUMNS, cols);
			LWDataManager.DesignSettings.SetBoolean(_setupOnly ? SETTING_SETUP_SHOWALL : SETTING_SHOWALL, _showAllCheck.Checked);
			LWDataManager.DesignSettings.SetInteger(_setupOnly ? SETTING_SETUP_SPLIT : SETTING_SPLIT, _mainSplitter.SplitterDistance);
			LWDataManager.DesignSettings.SetRectangle(_setupOnly ? SETTING_SETUP_WINDOW : SETTING_WINDOW, Bounds);
		}

		/// <summary>
		/// Clears the dirty state first. Setup mode writes only initial values, by variable name,
		/// then calls SaveDataAndRereference. Full mode rebuilds the whole list from rows in grid
		/// order, and each kept row's OrderIndex is its position among kept rows, so nameless rows
		/// use no index. Returns false when the store rejects the list.
		/// </summary>
		private bool DoSave()
		{
			SetDidEdit(false);
            if (_setupOnly)
            {
              foreach (DataGridViewRow row in _dataGrid.Rows)
              {
                ScriptVarData data = row.Tag as ScriptVarData;
                if (data == null) continue;
                if (String.IsNullOrEmpty(data.Name)) continue;
                AseValueType type = (AseValueType) row.Cells[_typeColumn.Index].Value;
                DvCustomImageCell cell = row.Cells[_valueColumn.Index] as DvCustomImageCell;
                _varStore.SetInitialValue(data.Name, _dataGrid.GetCellVar(cell, type));
              }
              _varStore.SaveDataAndRereference();
            }

            else
            {
                List<MpsVariable> varList = new List<MpsVariable>(_dataGrid.RowCount);
                int row_index = 0;
                foreach (DataGridViewRow row in _dataGrid.Rows)
                {
                    MpsVariable var = MpsVarFromRow(row);
                    if (var != null)
                    {
                        var.OrderIndex = row_index++;
                        varList.Add(var);
                    }
                }
                if (!_varStore.SetVariables(varList))
                    return false;
            }
		    return true;
		}
		
		/// <summary>
		/// Returns null for a null row, a row without ScriptVarData, or an empty name.
		/// VarProjectTreeControl calls it to copy a row into another folder. The constraint is
		/// copied from the row's data and the value is read back through the grid for the row's
		/// type.
		/// </summary>
		public MpsVariable MpsVarFromRow(DataGridViewRow row)
		{
			if (row == null)
				return null;
			ScriptVarData data = row.Tag as ScriptVarData;
			string name = (string) row.Cells[_nameColumn.Index].Value;
			if (data == null || string.IsNullOrEmpty(name))
				return null;
			MpsVariable mpsVar = new MpsVariable();
			mpsVar.Type = (AseValueType)row.Cells[_typeColumn.Index].Value;
			mpsVar.Name = name;
			if (string.Equals(mpsVar.Name, data.Prompt))
				mpsVar.Prompt = null;	// no need to use it if it is the same as Name
			else
				mpsVar.Prompt = data.Prompt;
			mpsVar.Description = (string)row.Cells[_commentColumn.Index].Value;
			mpsVar.Flags = MpsVarFlags.None;
            mpsVar.Flags = data.Flags;
			mpsVar.Constraint.Copy(data.Constraint);
		    DvCustomImageCell valueCell = row.Cells[_valueColumn.Index] as DvCustomImageCell;
		    mpsVar.InitialValue = _dataGrid.GetCellVar(valueCell, mpsVar.Type);
			return mpsVar;
		}

		/// <summary>
		/// Adds five columns in a fixed order: name, type, value, description, advanced.
		/// LoadSettings applies saved widths by index against this order. Setup mode hides the
		/// toolbar, the Show All panel and the type and advanced columns, makes names and
		/// descriptions read-only, and moves the grid up to take the toolbar's height.
		/// </summary>
		private void InitializeRuntimeComponents()
		{
			_nameColumn = new DataGridViewTextBoxColumn();
			_typeColumn = new DataGridViewComboBoxColumn();
			_valueColumn = new DvCustomImageColumn();
			_commentColumn = new DataGridViewTextBoxColumn();
			if (_setupOnly)
			{
				_dataGrid.CellBorderStyle = DataGridViewCellBorderStyle.RaisedHorizontal;
				_dataGrid.RowTemplate.MinimumHeight = 30;
				_dataGrid.MultiSelect = false;
				_dataGrid.SetupOnly = true;
			}
			_nameColumn.HeaderText = "Name";
			_nameColumn.Name = "_nameColumn";
			_nameColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			_nameColumn.Width = _setupOnly ? 140 : 90;
			if (_setupOnly)
			{
				DataGridViewCellStyle nameStyle = new DataGridViewCellStyle();
				nameStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
				nameStyle.BackColor = SystemColors.Control;
				nameStyle.SelectionBackColor = SystemColors.Control;
				nameStyle.SelectionForeColor = SystemColors.ControlText;
				nameStyle.Padding = new Padding(2, 2, 5, 2);
				_nameColumn.CellTemplate.Style = nameStyle;
			}
			_typeColumn.HeaderText = "Type";
			_typeColumn.Name = "_typeColumn";
			_typeColumn.Width = 90;
			_valueColumn.HeaderText = _setupOnly ? "Value" : "Initial Value";
			_valueColumn.Name = "_valueColumn";
			_valueColumn.Width = _setupOnly ? 220 : 200;
			_commentColumn.HeaderText = "Description";
			_commentColumn.Name = "_commentColumn";
			_commentColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
			_commentColumn.Width = _setupOnly ? 350 : 250;
			if (_setupOnly)
			{
				DataGridViewCellStyle commentStyle = new DataGridViewCellStyle();
				commentStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
				commentStyle.BackColor = SystemColors.Info;
				commentStyle.SelectionBackColor = SystemColors.Info;
				commentStyle.SelectionForeColor = SystemColors.InfoText;
				commentStyle.WrapMode = DataGridViewTriState.True;
				_commentColumn.CellTemplate.Style = commentStyle;
			}
			_advBtnColumn = new DataGridViewButtonColumn();
			_advBtnColumn.HeaderText = "Advanced";
			_advBtnColumn.Name = "_advancedColumn";
			_advBtnColumn.Width = 60;

			_toolStrip.Visible = !_setupOnly;
			_showAllPanel.Visible = !_setupOnly;
			_typeColumn.Visible = !_setupOnly;
			_advBtnColumn.Visible = !_setupOnly;
			_nameColumn.ReadOnly = _setupOnly;
			_commentColumn.ReadOnly = _setupOnly;

			_dataGrid.Columns.AddRange(new DataGridViewColumn[] {
				_nameColumn,
				_typeColumn,
				_valueColumn,
				_commentColumn,
				_advBtnColumn});
			if (_setupOnly)
			{
				_dataGrid.Location = new Point(0, 0);
				_dataGrid.Height += _toolStrip.Height;
			}

			_typeColumn.ValueType = typeof(AseValueType);
			_typeColumn.Sorted = true;
			foreach (AseValueType type in Enum.GetValues(typeof(AseValueType)))
			{
				if (type != 0)
					_typeColumn.Items.Add(type);
			}
		}

		/// <summary>
		/// Designer constructor, chained by the public constructor so that designer controls exist
		/// before runtime setup.
		/// </summary>
		private VariableEditor()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Orders rows by the OrderIndex in their ScriptVarData. Null rows sort first, rows without
		/// data count as order 0, and equal orders compare as 0.
		/// </summary>
		private class RowComparer : IComparer
		{
			public int Compare(object obj1, object obj2)
			{
				if (obj1 == null)
				{
					if (obj2 != null)
						return -1;
					return 0;
				}
				if (obj2 == null)
					return 1;
				DataGridViewRow row1 = (DataGridViewRow)obj1;
				DataGridViewRow row2 = (DataGridViewRow)obj2;
				ScriptVarData data1 = (ScriptVarData)row1.Tag;
				ScriptVarData data2 = (ScriptVarData)row2.Tag;
				int order1 = data1 != null ? data1.OrderIndex : 0;
				int order2 = data2 != null ? data2.OrderIndex : 0;

				if (order1 < order2)
					return -1;
				if (order1 > order2)
					return 1;
				return 0;
			}
		}
		/// <summary>
		/// Tree control for full mode that accepts grid rows dragged onto folders. A drop records
		/// the row and the target folder, then a menu offers Copy, Move or Cancel.
		/// </summary>
		private class VarProjectTreeControl : ProjectTree.ProjectTreeView
		{
			public VariableEditor _owner;
			DataGridViewRow  _droppedRow;
			MpsFolder _dropOnFolder;
			public VarProjectTreeControl(ControlHost controlHost, VariableEditor owner) : base(controlHost)
			{
				_owner = owner;
			}

			public override void OnDragEnter(DragEventArgs e)
			{
				base.OnDragEnter (e);
				if (e.Data.GetDataPresent(typeof(DvCustomGridRowDragDataContainer)))
				{
					e.Effect = e.AllowedEffect;

				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}

			/// <summary>
			/// Refuses the drop over empty space and over the selected node, the folder whose rows
			/// the grid shows.
			/// </summary>
			public override void OnDragOver(DragEventArgs e)
			{
				Point mousePos = _controlHost.PointToClient(new Point(e.X, e.Y));
				int indentDist, verticalCenter, topEdge, height;
				DvTreeView.SelectionEdge hitEdge;
				DvTreeNode node = HitTest(mousePos.X, mousePos.Y, out indentDist, out verticalCenter, out topEdge, out height, out hitEdge);
				ScrollDragDrop(_controlHost.PointToClient(
					new Point(e.X, e.Y)), node, DvTreeView.SelectionEdge.None);

				if (node == null || node.Selected)
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				e.Effect = e.AllowedEffect;
			}
			public override void OnDragDrop(DragEventArgs e)
			{
				Type type = typeof(DvCustomGridRowDragDataContainer);
				if (e.Data.GetDataPresent(type))
				{
					DvCustomGridRowDragDataContainer container =
						e.Data.GetData(type) as DvCustomGridRowDragDataContainer;

					if (container != null && container.Row != null)
					{
						Point mousePos = _controlHost.PointToClient(new Point(e.X, e.Y));
						int indentDist, verticalCenter, topEdge, height;
						DvTreeView.SelectionEdge hitEdge;
						DvTreeNode node = HitTest(mousePos.X, mousePos.Y, out indentDist, out verticalCenter, out topEdge, out height, out hitEdge);
						if (node != null)
						{
							MpsRecordTreeNode recNode = node as MpsRecordTreeNode;
							if (recNode != null)
							{
								MpsFolder folder = recNode.Record as MpsFolder;
								if (folder != null)
								{
									_droppedRow = container.Row;
									_dropOnFolder = folder;
								}
							}
						}
					}
				}
				// The menu appears even when the drop missed a folder; DoMoveCopy then finds no
				// recorded row and does nothing.
				ContextMenuStrip menu = new ContextMenuStrip();
				menu.Items.Add("Copy", null, CopyClick);
				menu.Items.Add("Move", null, MoveClick);
				menu.Items.Add("Cancel", null, CancelClick);
				ShowContextMenu(menu);
			}
			private void CopyClick(object sender, EventArgs e)
			{
				DoMoveCopy(false);
			}
			private void MoveClick(object sender, EventArgs e)
			{
				DoMoveCopy(true);
			}
			private void CancelClick(object sender, EventArgs e)
			{
				_droppedRow = null;
				_dropOnFolder = null;
			}
			/// <summary>
			/// Appends the row's variable straight to the target folder's store with OrderIndex set
			/// to its count plus 1; for example, a store holding 3 variables gets OrderIndex 4.
			/// Move then deletes the grid row, which marks the dialog dirty, so the source folder
			/// loses the variable only when the grid is saved.
			/// </summary>
			private void DoMoveCopy(bool move)
			{
				if (_droppedRow == null || _dropOnFolder == null)
					return;
				MpsVariable mpsVar = _owner.MpsVarFromRow(_droppedRow);
			    if (mpsVar != null)
			    {
			        MpsVariableStore varStore = _dropOnFolder.VariableStore;
			        mpsVar.OrderIndex = varStore.Count + 1;
			        varStore.AddVariable(mpsVar);
			    }
				if (move)
				{
					_owner.DeleteRow(_droppedRow);
				}
				_droppedRow = null;
				_dropOnFolder = null;
			}

		}
		/// <summary>
		/// Project tree whose factory creates VarProjectTreeControl, tying its drops back to this
		/// editor.
		/// </summary>
		private class VarProjectTree : ProjectTree
		{
			VariableEditor _editor;
			public VarProjectTree(VariableEditor editor, IProjectAtlas owner, MpsManager projectMngr) :
				base(owner, projectMngr)
			{
				_editor = editor;
				(_tree as VarProjectTreeControl)._owner = _editor;
			}
			protected override ProjectTreeView FactoryTreeControl()
			{
				return new VarProjectTreeControl(this, _editor);
			}
		}

        /// <summary>
        /// Depth-first and pre-order: a folder's own variables are checked before its children.
        /// Records that are not folders are skipped, and null is returned when no folder holds a
        /// Setup variable.
        /// </summary>
        private MpsFolder FindFirstFolderWithSetupVar(MpsFolder startFolder)
        {
            if (startFolder.HasVariables)
            {
                foreach (MpsVariable variable in startFolder.VariableStore)
                {
                    if (variable.HasFlag(MpsVarFlags.Setup))
                    {
                        return startFolder;
                    }
                }
            }
            foreach (DataRecord record in startFolder.FolderCollection)
            {
                MpsFolder childFolder = record as MpsFolder;
                if (childFolder != null)
                {
                    MpsFolder returnFolder = FindFirstFolderWithSetupVar(childFolder);
                    if (returnFolder != null)
                    {
                        return returnFolder;
                    }
                }
            }
            return null;
        }

        private void onScreenKeyboardButton_Click(object sender, EventArgs e)
        {
            OnScreenKeyboard.Start();
        }

		/// <summary>
		/// Disposes the designer container when disposing, then defers to the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout only; the grid's columns are added later by InitializeRuntimeComponents.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle alternatingStyle = new DataGridViewCellStyle();
			this._toolStrip = new ToolStrip();
			this._tsAddRowButton = new ToolStripButton();
			this._tsDeleteRowButton = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this._tsMoveUpButton = new ToolStripButton();
			this._tsMoveDownButton = new ToolStripButton();
			this.toolStripSeparator2 = new ToolStripSeparator();
			this._tsDroplistMngrButton = new ToolStripButton();
			this._doneButton = new Button();
			this._mainSplitter = new SplitContainer();
			this._showAllPanel = new Panel();
			this._showAllCheck = new CheckBox();
			this.onScreenKeyboardButton = new Button();
			this._dataGrid = new ScriptDataGrid();
			this._helpButton = new Button();
			this._playButton = new Button();
			this._toolStrip.SuspendLayout();
			this._mainSplitter.Panel1.SuspendLayout();
			this._mainSplitter.Panel2.SuspendLayout();
			this._mainSplitter.SuspendLayout();
			this._showAllPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// _toolStrip
			// 
			this._toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			this._toolStrip.Items.AddRange(new ToolStripItem[] {
				this._tsAddRowButton,
				this._tsDeleteRowButton,
				this.toolStripSeparator1,
				this._tsMoveUpButton,
				this._tsMoveDownButton,
				this.toolStripSeparator2,
				this._tsDroplistMngrButton});
			this._toolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this._toolStrip.Location = new Point(0, 0);
			this._toolStrip.Name = "_toolStrip";
			this._toolStrip.RenderMode = ToolStripRenderMode.System;
			this._toolStrip.Size = new Size(778, 25);
			this._toolStrip.TabIndex = 0;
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
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new Size(6, 25);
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
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new Size(6, 25);
			// 
			// _tsDroplistMngrButton
			// 
			this._tsDroplistMngrButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this._tsDroplistMngrButton.Image = Resources.DropList16;
			this._tsDroplistMngrButton.ImageTransparentColor = Color.Magenta;
			this._tsDroplistMngrButton.Name = "_tsDroplistMngrButton";
			this._tsDroplistMngrButton.Size = new Size(23, 22);
			this._tsDroplistMngrButton.ToolTipText = "Drop List Manager";
			this._tsDroplistMngrButton.Click += new EventHandler(this._tsDroplistMngrButton_Click);
			// 
			// _doneButton
			// 
			this._doneButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this._doneButton.DialogResult = DialogResult.OK;
			this._doneButton.Location = new Point(675, 505);
			this._doneButton.Name = "_doneButton";
			this._doneButton.Size = new Size(100, 25);
			this._doneButton.TabIndex = 4;
			this._doneButton.Text = "Close";
			this._doneButton.UseVisualStyleBackColor = true;
			this._doneButton.Click += new EventHandler(this._doneButton_Click);
			// 
			// _mainSplitter
			// 
			this._mainSplitter.BorderStyle = BorderStyle.Fixed3D;
			this._mainSplitter.Dock = DockStyle.Fill;
			this._mainSplitter.FixedPanel = FixedPanel.Panel1;
			this._mainSplitter.Location = new Point(0, 0);
			this._mainSplitter.Name = "_mainSplitter";
			// 
			// _mainSplitter.Panel1
			// 
			this._mainSplitter.Panel1.Controls.Add(this._showAllPanel);
			// 
			// _mainSplitter.Panel2
			// 
			this._mainSplitter.Panel2.Controls.Add(this.onScreenKeyboardButton);
			this._mainSplitter.Panel2.Controls.Add(this._dataGrid);
			this._mainSplitter.Panel2.Controls.Add(this._helpButton);
			this._mainSplitter.Panel2.Controls.Add(this._playButton);
			this._mainSplitter.Panel2.Controls.Add(this._doneButton);
			this._mainSplitter.Panel2.Controls.Add(this._toolStrip);
			this._mainSplitter.Size = new Size(991, 538);
			this._mainSplitter.SplitterDistance = 205;
			this._mainSplitter.TabIndex = 0;
			// 
			// _showAllPanel
			// 
			this._showAllPanel.BorderStyle = BorderStyle.Fixed3D;
			this._showAllPanel.Controls.Add(this._showAllCheck);
			this._showAllPanel.Dock = DockStyle.Bottom;
			this._showAllPanel.Location = new Point(0, 500);
			this._showAllPanel.Name = "_showAllPanel";
			this._showAllPanel.Size = new Size(201, 34);
			this._showAllPanel.TabIndex = 0;
			// 
			// _showAllCheck
			// 
			this._showAllCheck.AutoSize = true;
			this._showAllCheck.Location = new Point(10, 6);
			this._showAllCheck.Name = "_showAllCheck";
			this._showAllCheck.Size = new Size(67, 17);
			this._showAllCheck.TabIndex = 0;
			this._showAllCheck.Text = "Show All";
			this._showAllCheck.UseVisualStyleBackColor = true;
			this._showAllCheck.CheckedChanged += new EventHandler(this._showAllCheck_CheckedChanged);
			// 
			// onScreenKeyboardButton
			// 
			this.onScreenKeyboardButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.onScreenKeyboardButton.Location = new Point(101, 505);
			this.onScreenKeyboardButton.Name = "onScreenKeyboardButton";
			this.onScreenKeyboardButton.Size = new Size(64, 24);
			this.onScreenKeyboardButton.TabIndex = 5;
			this.onScreenKeyboardButton.Text = "Keyboard";
			this.onScreenKeyboardButton.UseVisualStyleBackColor = true;
			this.onScreenKeyboardButton.Click += new EventHandler(this.onScreenKeyboardButton_Click);
			// 
			// _dataGrid
			// 
			this._dataGrid.AllowDrop = true;
			this._dataGrid.AllowUserToAddRows = false;
			this._dataGrid.AllowUserToDeleteRows = false;
			this._dataGrid.AllowUserToResizeRows = false;
			alternatingStyle.BackColor = SystemColors.ControlLight;
			this._dataGrid.AlternatingRowsDefaultCellStyle = alternatingStyle;
			this._dataGrid.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom)
				| AnchorStyles.Left)
				| AnchorStyles.Right);
			this._dataGrid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			this._dataGrid.BackgroundColor = SystemColors.Window;
			this._dataGrid.BorderStyle = BorderStyle.Fixed3D;
			this._dataGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			this._dataGrid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this._dataGrid.EditMode = DataGridViewEditMode.EditOnEnter;
			this._dataGrid.Location = new Point(0, 25);
			this._dataGrid.Name = "_dataGrid";
			this._dataGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
			this._dataGrid.SelectionMode = DataGridViewSelectionMode.CellSelect;
			this._dataGrid.Size = new Size(778, 478);
			this._dataGrid.TabIndex = 1;
			this._dataGrid.CellMouseClick += new DataGridViewCellMouseEventHandler(this._dataGrid_CellMouseClick);
			this._dataGrid.CellMouseMove += new DataGridViewCellMouseEventHandler(this._dataGrid_CellMouseMove);
			this._dataGrid.CellValidating += new DataGridViewCellValidatingEventHandler(this._dataGrid_CellValidating);
			this._dataGrid.CurrentCellDirtyStateChanged += new EventHandler(this._dataGrid_CurrentCellDirtyStateChanged);
			this._dataGrid.KeyDown += new KeyEventHandler(this._dataGrid_KeyDown);
			// 
			// _helpButton
			// 
			this._helpButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this._helpButton.Image = Resources.Help16;
			this._helpButton.ImageAlign = ContentAlignment.MiddleLeft;
			this._helpButton.Location = new Point(5, 505);
			this._helpButton.Name = "_helpButton";
			this._helpButton.Size = new Size(90, 25);
			this._helpButton.TabIndex = 2;
			this._helpButton.Text = "Project Help";
			this._helpButton.TextAlign = ContentAlignment.MiddleRight;
			this._helpButton.UseVisualStyleBackColor = true;
			this._helpButton.Click += new EventHandler(this._helpBtn_Click);
			// 
			// _playButton
			// 
			this._playButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this._playButton.Image = Resources.FormRunHS;
			this._playButton.ImageAlign = ContentAlignment.MiddleLeft;
			this._playButton.Location = new Point(340, 505);
			this._playButton.Name = "_playButton";
			this._playButton.Size = new Size(100, 25);
			this._playButton.TabIndex = 3;
			this._playButton.Text = "Try it";
			this._playButton.UseVisualStyleBackColor = true;
			this._playButton.Click += new EventHandler(this._playButton_Click);
			// 
			// VariableEditor
			// 
			this.AcceptButton = this._doneButton;
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(991, 538);
			this.Controls.Add(this._mainSplitter);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VariableEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Edit Shared Variables";
			this._toolStrip.ResumeLayout(false);
			this._toolStrip.PerformLayout();
			this._mainSplitter.Panel1.ResumeLayout(false);
			this._mainSplitter.Panel2.ResumeLayout(false);
			this._mainSplitter.Panel2.PerformLayout();
			this._mainSplitter.ResumeLayout(false);
			this._showAllPanel.ResumeLayout(false);
			this._showAllPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._dataGrid)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Grid type that supplies value-cell editing, row moving and the RowOrderChanged and
		/// CellEdited events used above.
		/// </summary>
		private ScriptDataGrid _dataGrid;
		private ToolStrip _toolStrip;
		private ToolStripButton _tsAddRowButton;
		private ToolStripButton _tsDeleteRowButton;
		private Button _doneButton;
		private ToolStripButton _tsMoveUpButton;
		private ToolStripButton _tsMoveDownButton;
		private ToolStripSeparator toolStripSeparator1;
		private SplitContainer _mainSplitter;
		private Panel _showAllPanel;
		private CheckBox _showAllCheck;
		private Button _playButton;
		private Button _helpButton;
		private Button onScreenKeyboardButton;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton _tsDroplistMngrButton;
	}
}
