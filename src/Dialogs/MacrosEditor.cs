/*
 * A modal dialog for the macros stored in project folders: a project tree on the left picks a
 * folder, and a name-sorted list on the right shows that folder's macro store. Selecting a tree
 * node goes through projTree_AfterSelect to OnFolderChange. That method sets _curFolder, which
 * add, delete and import all share, refills the list and recomputes the button states. Adding and
 * editing go through the modal MacroProperties and ScriptEditor dialogs, then save the macro and
 * rebuild its row. Deleting removes macros from both the folder's store and the list. The
 * constructor must run InitializeComponent before touching any control, and it builds the tree
 * only when the start folder's data manager is an MpsManager.
 */
namespace PelteMex.Dialogs {
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using ProjectSys;
	using PelteMex.CoreDialogs;
	using PelteMex.WinControls;
	using PelteMex.Atlas;
	using PelteMex.AseCore.Compiler;
	using DataManager;
	using PelteMex.AppManager;
	using PelteMex.AseCore.Engine;

	/// <summary>
	/// Summary description for MacrosEditor.
	/// </summary>
	public class MacrosEditor : System.Windows.Forms.Form {
		private ToolStrip _toolStripSide;
		private ToolStripButton _addMacroBtn;
		private ToolStripButton _deleteMacroBtn;
		private ToolStripButton _editMacroBtn;
		private ToolStripSeparator toolStripSeparator1;
		private SplitContainer _mainSplitter;
		private Atlas _atlas;
		private AppMngr _appMngr;
		private ProjectTree _projTree;
		/// <summary>
		/// Folder whose macros fill the list. It is null while no folder node is selected, and then
		/// Add and Import are disabled.
		/// </summary>
		private MpsFolder _curFolder;
		/// <summary>
		/// The folder the dialog opened on; when Show All is unchecked the tree is rebuilt around
		/// it and it is reselected.
		/// </summary>
		private MpsFolder _startFolder;
		private ListView _macroList;
		private ColumnHeader _nameCol;
		private ColumnHeader _descCol;
		private Panel _showAllPanel;
		private CheckBox _showAllCheck;
		private Button _doneBtn;
		/// <summary>
		/// One evaluator is created per dialog and passed to every script save it makes.
		/// </summary>
		private AseEvaluator _evaluator;
		private ContextMenuStrip _macroContextMenu;
		private ToolStripMenuItem editToolStripMenuItem;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ToolStripButton _importBtn;
		private ToolStripButton _exportBtn;
		private ToolStripMenuItem editPropertiesToolStripMenuItem;
		private System.ComponentModel.IContainer components;

		public MacrosEditor(Atlas atlas, MpsFolder startFolder) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_atlas = atlas;
			_appMngr = _atlas.AppMngr;
			_startFolder = startFolder;
			_evaluator = new AseEvaluator();

			// Without a project data manager the tree is never built and the method returns early,
			// so the dialog opens with an empty folder pane, no folder selected, and Add, Import and
			// Show All off.
			MpsManager mgr = startFolder == null ? null : startFolder.DataManager as MpsManager;
			if (mgr == null) {
				OnFolderChange(null);
				_showAllCheck.Enabled = false;
				return;
			}

			_projTree = new ProjectTree(null, mgr);
			// Docking to Fill overrides this height afterwards; the docked tree fills whatever
			// Panel1 leaves above the bottom-docked Show All panel.
			_projTree.Height = _mainSplitter.Panel1.Height - _showAllPanel.Height;
			_projTree.Dock = DockStyle.Fill;
			_projTree.AllowDrop = true;

			_projTree.Tree.AfterSelect += new DvTreeView.ChangedHandler(projTree_AfterSelect);
			_projTree.DisableMenus      = true;
			_projTree.DisableDoubleClick= true;
			_projTree.ShowToolbar     = false;
            _projTree.HoldSelection   = true;
            _projTree.AlwaysShowSelection = true;
            _projTree.IconMask        = ProjectTree.ItemIcons.Macro;
			_projTree.ProjectDisplayName = _appMngr.ProjectDisplayName;
			_projTree.UpdateProjectNode();

			_mainSplitter.Panel1.Controls.Add(_projTree);

			// These run once by hand so the buttons start disabled and the tree starts on the
			// starting folder, before any user event fires.
			_macroList_ItemSelectionChanged(this, null);
			_showAllCheck_CheckedChanged(this, null);
		}

		/// <summary>
		/// Runs only InitializeComponent, so _atlas, _appMngr, _projTree and the folders all stay
		/// null.
		/// </summary>
		private MacrosEditor() {
			InitializeComponent();
		}

		/// <summary>
		/// Any node that is not an MpsFolderTreeNode carrying an MpsFolder record clears the
		/// current folder and empties the list.
		/// </summary>
		private void projTree_AfterSelect(DvTreeNode node) {
			MpsFolderTreeNode folderNode = node as MpsFolderTreeNode;
			if (folderNode != null) {
				MpsFolder folder = folderNode.Record as MpsFolder;
				if (folder != null) {
					OnFolderChange(folder);
					return;
				}
			}
			OnFolderChange(null);
		}

		private void _addMacroBtn_Click(object sender, System.EventArgs e) {
			// The macro joins the current folder's store only after its properties dialog returns
			// OK, so a cancel leaves the folder unchanged. After that it is saved even if the
			// script editor is cancelled.
			MpsMacro newMacro = new MpsMacro(null, null, null);
			MacroProperties dlgForm = new MacroProperties(newMacro);
			if (dlgForm.ShowDialog() != DialogResult.OK) {
				return;
			}
			// Assumes a folder is selected; the Add button is enabled only while one is selected.
			_curFolder.MacroStore.Add(newMacro);

			ScriptEditor editor = new ScriptEditor(_appMngr, newMacro);
			editor.ShowDialog();
			newMacro.Save(_appMngr.ScriptEngine, _evaluator);

			// The sorted list places the new row by name, and the row is not selected.
			AddMacroToList(newMacro);
		}

		private void _editMacroBtn_Click(object sender, System.EventArgs e) {
			EditCurMacro();
		}

		private void editPropertiesToolStripMenuItem_Click(object sender, EventArgs e) {
			EditCurMacroProps();
		}

		/// <summary>
		/// Serves both the toolbar Delete button and the context menu Delete item.
		/// </summary>
		private void _deleteMacroBtn_Click(object sender, System.EventArgs e) {
			if (_macroList.SelectedItems == null || _macroList.SelectedItems.Count == 0) {
				return;
			}

			string delMsg = "Macro";
			if (_macroList.SelectedItems.Count > 1) {
				delMsg = "Macros";
			}
			// Both No and Cancel abort; only Yes goes on to delete.
			if (MessageBox.Show("Are you sure you want to delete the selected "+delMsg, "Delete "+delMsg+"?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) != DialogResult.Yes) {
				return;
			}

			// The first selected index is remembered so that, after the removal, the row now at
			// that position (or the last row if the list got shorter) becomes the new selection.
			int curIdx = _macroList.SelectedItems[0].Index;
			// Sized to the whole selection. Entries stay null for items without a macro tag, and
			// removing a null item is expected to have no effect.
			ListViewItem[] itemsToRemove = new ListViewItem[_macroList.SelectedItems.Count];

			int curItemNum = 0;
			// Rows are removed only after this loop ends, because removing them would change the
			// SelectedItems collection being enumerated.
			foreach (ListViewItem item in _macroList.SelectedItems) {
				MpsMacro macro = item.Tag as MpsMacro;
				if (macro != null) {
					_curFolder.MacroStore.Remove(macro);
					itemsToRemove[curItemNum] = item;
					curItemNum++;
				}
			}

			for (int i=0; i<itemsToRemove.Length; i++) {
				_macroList.Items.Remove(itemsToRemove[i]);
			}

			// Example: with five rows and indices 3 and 4 selected, curIdx is 3. Three rows
			// remain, 3 is not below 3, so the last row, index 2, is selected.
			if (_macroList.Items.Count > 0) {
				if (curIdx < _macroList.Items.Count) {
					_macroList.Items[curIdx].Selected = true;
				} else {
					_macroList.Items[_macroList.Items.Count-1].Selected = true;
				}
			}
		}

		/// <summary>
		/// On a successful import the whole list is reloaded from the folder instead of adding a
		/// single row.
		/// </summary>
		private void _importBtn_Click(object sender, EventArgs e) {
			if (_atlas.ImportMacro(_curFolder)) {
				OnFolderChange(_curFolder);
			}
		}

		private void _exportBtn_Click(object sender, EventArgs e) {
			MpsMacro macro = GetCurrentMacro();
			if (macro == null) {
				return;
			}
			_atlas.ExportMacro(macro);
		}

		/// <summary>
		/// The constructor and OnFolderChange call this with null event args, so it reads the
		/// selection only from the list. Edit and Export need exactly one selected row, while
		/// Delete needs at least one.
		/// </summary>
		private void _macroList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
			bool enableEdit = true;
			bool enableDelete = true;
			if (_macroList.SelectedItems == null || _macroList.SelectedItems.Count == 0) {
				enableEdit = false;
				enableDelete = false;
			} else if (_macroList.SelectedItems.Count != 1) {
				enableEdit = false;
			}

			_editMacroBtn.Enabled = enableEdit;
			_deleteMacroBtn.Enabled = enableDelete;
			_exportBtn.Enabled = enableEdit;
		}

		/// <summary>
		/// At construction Checked is false, so the tree is built backwards from the start folder
		/// and that folder is selected.
		/// </summary>
		private void _showAllCheck_CheckedChanged(object sender, System.EventArgs e) {
			MpsFolder showFolder = _startFolder;
			// Checked shows the whole project and reselects the current folder. Unchecked rebuilds
			// the tree from the starting folder only and returns to it.
			if (_showAllCheck.Checked) {
				showFolder = _curFolder;
				_projTree.UpdateProjectNode();
			} else {
				_projTree.BuildBackwards(_startFolder);
			}
			SelectTreeFolder(showFolder);
			_projTree.Focus();
		}

		private void MacrosEditor_Shown(object sender, EventArgs e) {
			if (_projTree != null) {
				_projTree.Focus();
			}
		}

		/// <summary>
		/// The context menu opens only when the right-click lands on a row.
		/// </summary>
		private void _macroList_MouseUp(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				ListViewItem item = _macroList.HitTest(e.X, e.Y).Item;
				if (item != null) {
					Point contextPoint = _macroList.PointToScreen(new Point(e.X, e.Y));
					_macroContextMenu.Show(_macroList, e.X, e.Y);
				}
			}
		}

		private void _macroList_MouseDoubleClick(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Left) {
				EditCurMacro();
			}
		}

		/// <summary>
		/// Escape cancels the drag; in every other case e.Action keeps the value it already had.
		/// </summary>
		private void _macroList_QueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
			if (e.EscapePressed == true) {
				e.Action = DragAction.Cancel;
				return;
			} else {
				return;
			}
		}

		/// <summary>
		/// Rows whose Tag is not an MpsMacro start no drag.
		/// </summary>
		private void _macroList_ItemDrag(object sender, ItemDragEventArgs e) {
			ListViewItem listViewItem = e.Item as ListViewItem;
			if (listViewItem == null) {
				return;
			}
			MpsMacro macro = listViewItem.Tag as MpsMacro;
			if (macro == null) {
				return;
			}

			// The macro object itself is the drag payload, offered only as a Move.
			_macroList.DoDragDrop(macro, DragDropEffects.Move);
		}

		private void OnFolderChange(MpsFolder folder) {
			_curFolder = folder;
			_macroList.Items.Clear();

			_curFolder = folder;
			// A null folder, or one without macros, leaves the list empty and turns off Add and
			// Import.
			if (_curFolder != null && _curFolder.HasMacros) {
				foreach (MpsMacro temp in _curFolder.MacroStore) {
					AddMacroToList(temp);
				}
			}

			bool enablePage = (_curFolder != null);
			_addMacroBtn.Enabled = enablePage;
			_importBtn.Enabled = enablePage;

			// Runs before the first row is selected, so an empty list leaves Edit, Delete and
			// Export disabled.
			_macroList_ItemSelectionChanged(this, null);

			// Selecting the first row fires ItemSelectionChanged, which enables the buttons for
			// that row.
			if (_macroList.Items.Count > 0) {
				_macroList.Items[0].Selected = true;
				_macroList.Focus();
			}
		}

		/// <summary>
		/// Matches nodes by reference equality on their record. If no shown node holds this folder
		/// object, nothing is selected.
		/// </summary>
		private void SelectTreeFolder(MpsFolder folder) {
			DvTreeNode node = _projTree.Tree.FindNode(
				delegate(DvTreeNode searchNode) {
					MpsRecordTreeNode mpsNode = searchNode as MpsRecordTreeNode;
					if ((mpsNode != null) && (mpsNode.Record == folder)) {
						return true;
					}
					return false;
				}
				, true);
			if (node != null) {
				node.Selected = true;
				node.EnsureVisible();
			}
		}

		/// <summary>
		/// Shared by the Edit button, the context menu Edit item and a left double-click. It acts
		/// only when exactly one row with a macro tag is selected.
		/// </summary>
		private void EditCurMacro() {
			ListViewItem item;
			MpsMacro macro;
			if (!GetCurrentMacro(out item, out macro)) {
				return;
			}
			string origName = macro.Name;

			ScriptEditor editor = new ScriptEditor(_appMngr, macro);
			// A cancel in the script editor skips the save and leaves the list row as it was.
			if (editor.ShowDialog() != DialogResult.OK) {
				return;
			}
			macro.Save(_appMngr.ScriptEngine, _evaluator);

			// The list sorts ascending by name, so a renamed macro's row is removed and added
			// again to put it back in order. Changes that keep the name keep the row.
			if (!string.Equals(origName, macro.Name)) {
				_macroList.Items.Remove(item);
				AddMacroToList(macro).Selected=true;
			}
		}

		/// <summary>
		/// A cancelled properties dialog skips both the save and the row rebuild.
		/// </summary>
		private void EditCurMacroProps() {
			ListViewItem item;
			MpsMacro macro;
			if (!GetCurrentMacro(out item, out macro)) {
				return;
			}
			string origName = macro.Name;
			string origDesc = macro.Description;

			MacroProperties dlgForm = new MacroProperties(macro);
			if (dlgForm.ShowDialog() != DialogResult.OK) {
				return;
			}
			// Property edits are saved with the parameterless Save, unlike script edits, which
			// pass the script engine and evaluator.
			macro.Save();

			// The row shows both the name and the description, so a change to either one rebuilds
			// it.
			if (!string.Equals(origName, macro.Name) || !string.Equals(origDesc, macro.Description)) {
				_macroList.Items.Remove(item);
				AddMacroToList(macro).Selected=true;
			}
		}

		/// <summary>
		/// Wraps the two-output overload and returns only the macro, or null when there is no
		/// current macro.
		/// </summary>
		private MpsMacro GetCurrentMacro() {
			ListViewItem item;
			MpsMacro macro;
			if (!GetCurrentMacro(out item, out macro)) {
				return null;
			}
			return macro;
		}

		/// <summary>
		/// Both outputs start as null. A false return can still leave item set when the row has no
		/// macro tag, so callers should check only the result.
		/// </summary>
		private bool GetCurrentMacro(out ListViewItem item, out MpsMacro macro) {
			item = null;
			macro = null;

			// Zero selected rows or several selected rows both count as no current macro.
			if (_macroList.SelectedItems == null || _macroList.SelectedItems.Count != 1) {
				return false;
			}

			item = _macroList.SelectedItems[0];
			if (item == null) {
				return false;
			}

			macro = item.Tag as MpsMacro;
			if (macro == null) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// The current count is always within range, so this overload never gets null back from the
		/// range check.
		/// </summary>
		private ListViewItem AddMacroToList(MpsMacro macro) {
			return AddMacroToList(macro, _macroList.Items.Count);
		}

		private ListViewItem AddMacroToList(MpsMacro macro, int insertIdx) {
			// insertIdx is range-checked, but the item is always appended; the sorted list then
			// decides where it appears.
			if (insertIdx < 0 || insertIdx > _macroList.Items.Count) {
				return null;
			}

			// Because the list sorts ascending, Add places the row by its name text. The returned
			// reference still points to that row, and callers use it to select the row.
			ListViewItem item = _macroList.Items.Add(macro.Name);
			item.SubItems.Add(macro.Description);
			// The Tag links the row back to its macro; delete, edit, export and drag all read the
			// macro from here.
			item.Tag = macro;

			return item;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// The components container owns the context menu, which was created with it. The
			// form's other controls are disposed through the control tree by base.Dispose.
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this._toolStripSide = new System.Windows.Forms.ToolStrip();
			this._addMacroBtn = new System.Windows.Forms.ToolStripButton();
			this._editMacroBtn = new System.Windows.Forms.ToolStripButton();
			this._deleteMacroBtn = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this._importBtn = new System.Windows.Forms.ToolStripButton();
			this._exportBtn = new System.Windows.Forms.ToolStripButton();
			this._mainSplitter = new System.Windows.Forms.SplitContainer();
			this._showAllPanel = new System.Windows.Forms.Panel();
			this._showAllCheck = new System.Windows.Forms.CheckBox();
			this._doneBtn = new System.Windows.Forms.Button();
			this._macroList = new System.Windows.Forms.ListView();
			this._nameCol = new System.Windows.Forms.ColumnHeader();
			this._descCol = new System.Windows.Forms.ColumnHeader();
			this._macroContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editPropertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._toolStripSide.SuspendLayout();
			this._mainSplitter.Panel1.SuspendLayout();
			this._mainSplitter.Panel2.SuspendLayout();
			this._mainSplitter.SuspendLayout();
			this._showAllPanel.SuspendLayout();
			this._macroContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// _toolStripSide
			// 
			this._toolStripSide.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this._toolStripSide.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._addMacroBtn,
            this._editMacroBtn,
            this._deleteMacroBtn,
            this.toolStripSeparator1,
            this._importBtn,
            this._exportBtn});
			this._toolStripSide.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this._toolStripSide.Location = new System.Drawing.Point(0, 0);
			this._toolStripSide.Name = "_toolStripSide";
			this._toolStripSide.Size = new System.Drawing.Size(515, 25);
			this._toolStripSide.TabIndex = 0;
			// 
			// _addMacroBtn
			// 
			this._addMacroBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._addMacroBtn.Image = PelteMex.CoreDialogs.Resources.Add;
			this._addMacroBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._addMacroBtn.Name = "_addMacroBtn";
			this._addMacroBtn.Size = new System.Drawing.Size(23, 22);
			this._addMacroBtn.ToolTipText = "Add Macro";
			this._addMacroBtn.Click += new System.EventHandler(this._addMacroBtn_Click);
			// 
			// _editMacroBtn
			// 
			this._editMacroBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._editMacroBtn.Image = PelteMex.CoreDialogs.Resources.PropertiesHS;
			this._editMacroBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._editMacroBtn.Name = "_editMacroBtn";
			this._editMacroBtn.Size = new System.Drawing.Size(23, 22);
			this._editMacroBtn.ToolTipText = "Edit Macro";
			this._editMacroBtn.Click += new System.EventHandler(this._editMacroBtn_Click);
			// 
			// _deleteMacroBtn
			// 
			this._deleteMacroBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._deleteMacroBtn.Image = PelteMex.CoreDialogs.Resources.Delete_red;
			this._deleteMacroBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._deleteMacroBtn.Name = "_deleteMacroBtn";
			this._deleteMacroBtn.Size = new System.Drawing.Size(23, 22);
			this._deleteMacroBtn.ToolTipText = "Delete Macro";
			this._deleteMacroBtn.Click += new System.EventHandler(this._deleteMacroBtn_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// _importBtn
			// 
			this._importBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._importBtn.Image = PelteMex.DesignerCore.Properties.Resources.import16;
			this._importBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._importBtn.Name = "_importBtn";
			this._importBtn.Size = new System.Drawing.Size(23, 22);
			this._importBtn.Text = "Import";
			this._importBtn.ToolTipText = "Import Macro";
			this._importBtn.Click += new System.EventHandler(this._importBtn_Click);
			// 
			// _exportBtn
			// 
			this._exportBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this._exportBtn.Image = PelteMex.DesignerCore.Properties.Resources.export16;
			this._exportBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this._exportBtn.Name = "_exportBtn";
			this._exportBtn.Size = new System.Drawing.Size(23, 22);
			this._exportBtn.Text = "Export";
			this._exportBtn.ToolTipText = "Export Macro";
			this._exportBtn.Click += new System.EventHandler(this._exportBtn_Click);
			// 
			// _mainSplitter
			// 
			this._mainSplitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._mainSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this._mainSplitter.Location = new System.Drawing.Point(0, 0);
			this._mainSplitter.Name = "_mainSplitter";
			// 
			// _mainSplitter.Panel1
			// 
			this._mainSplitter.Panel1.Controls.Add(this._showAllPanel);
			// 
			// _mainSplitter.Panel2
			// 
			this._mainSplitter.Panel2.Controls.Add(this._doneBtn);
			this._mainSplitter.Panel2.Controls.Add(this._macroList);
			this._mainSplitter.Panel2.Controls.Add(this._toolStripSide);
			this._mainSplitter.Size = new System.Drawing.Size(784, 538);
			this._mainSplitter.SplitterDistance = 261;
			this._mainSplitter.TabIndex = 0;
			// 
			// _showAllPanel
			// 
			this._showAllPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._showAllPanel.Controls.Add(this._showAllCheck);
			this._showAllPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._showAllPanel.Location = new System.Drawing.Point(0, 500);
			this._showAllPanel.Name = "_showAllPanel";
			this._showAllPanel.Size = new System.Drawing.Size(257, 34);
			this._showAllPanel.TabIndex = 0;
			// 
			// _showAllCheck
			// 
			this._showAllCheck.AutoSize = true;
			this._showAllCheck.Location = new System.Drawing.Point(12, 6);
			this._showAllCheck.Name = "_showAllCheck";
			this._showAllCheck.Size = new System.Drawing.Size(67, 17);
			this._showAllCheck.TabIndex = 0;
			this._showAllCheck.Text = "Show All";
			this._showAllCheck.UseVisualStyleBackColor = true;
			this._showAllCheck.CheckedChanged += new System.EventHandler(this._showAllCheck_CheckedChanged);
			// 
			// _doneBtn
			// 
			this._doneBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._doneBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._doneBtn.Location = new System.Drawing.Point(437, 508);
			this._doneBtn.Name = "_doneBtn";
			this._doneBtn.Size = new System.Drawing.Size(75, 23);
			this._doneBtn.TabIndex = 2;
			this._doneBtn.Text = "Done";
			this._doneBtn.UseVisualStyleBackColor = true;
			// 
			// _macroList
			// 
			this._macroList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this._macroList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._nameCol,
            this._descCol});
			this._macroList.FullRowSelect = true;
			this._macroList.GridLines = true;
			this._macroList.HideSelection = false;
			this._macroList.Location = new System.Drawing.Point(0, 25);
			this._macroList.Name = "_macroList";
			this._macroList.Size = new System.Drawing.Size(515, 477);
			this._macroList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._macroList.TabIndex = 1;
			this._macroList.UseCompatibleStateImageBehavior = false;
			this._macroList.View = System.Windows.Forms.View.Details;
			this._macroList.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this._macroList_QueryContinueDrag);
			this._macroList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._macroList_MouseDoubleClick);
			this._macroList.MouseUp += new System.Windows.Forms.MouseEventHandler(this._macroList_MouseUp);
			this._macroList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this._macroList_ItemSelectionChanged);
			this._macroList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this._macroList_ItemDrag);
			// 
			// _nameCol
			// 
			this._nameCol.Text = "Name";
			this._nameCol.Width = 195;
			// 
			// _descCol
			// 
			this._descCol.Text = "Description";
			this._descCol.Width = 318;
			// 
			// _macroContextMenu
			// 
			this._macroContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.editPropertiesToolStripMenuItem,
            this.deleteToolStripMenuItem});
			this._macroContextMenu.Name = "_macroContextMenu";
			this._macroContextMenu.Size = new System.Drawing.Size(156, 70);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			this.editToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
			this.editToolStripMenuItem.Text = "&Edit";
			this.editToolStripMenuItem.Click += new System.EventHandler(this._editMacroBtn_Click);
			// 
			// editPropertiesToolStripMenuItem
			// 
			this.editPropertiesToolStripMenuItem.Name = "editPropertiesToolStripMenuItem";
			this.editPropertiesToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
			this.editPropertiesToolStripMenuItem.Text = "Edit Properties";
			this.editPropertiesToolStripMenuItem.Click += new System.EventHandler(this.editPropertiesToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			this.deleteToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
			this.deleteToolStripMenuItem.Text = "&Delete";
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this._deleteMacroBtn_Click);
			// 
			// MacrosEditor
			// 
			this.AcceptButton = this._doneBtn;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(784, 538);
			this.Controls.Add(this._mainSplitter);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MacrosEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Project Macros";
			this.Shown += new System.EventHandler(this.MacrosEditor_Shown);
			this._toolStripSide.ResumeLayout(false);
			this._toolStripSide.PerformLayout();
			this._mainSplitter.Panel1.ResumeLayout(false);
			this._mainSplitter.Panel2.ResumeLayout(false);
			this._mainSplitter.Panel2.PerformLayout();
			this._mainSplitter.ResumeLayout(false);
			this._showAllPanel.ResumeLayout(false);
			this._showAllPanel.PerformLayout();
			this._macroContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

	}
}
