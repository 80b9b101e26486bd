/*
 * A user control that pairs a details list view with a toolbar for adding, editing, deleting,
 * moving and sorting rows, with each button shown only when its capability bit is set. Toolbar
 * clicks and list events route into a few helpers: OnEditItem produces or edits a row, AddItem
 * places it, MoveItem shifts one row, and EnableControls enables buttons from the current
 * selection. Each successful change sets the DidEdit flag, which nothing in this class resets.
 * Dragging wraps the selected rows in a container, and the drop handlers accept it only when it
 * came from this control or cross-list drops are allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls.ListEditor
{
    public partial class ListEditor : UserControl
    {
        /// <summary>
        /// The container's type is the key under which the rows travel in the drag data, so
        /// GetDragContainer ignores data from any other drag source.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Exclude = false, Feature = "-rename")]
        private class ListEditorDragDataContainer
        {
            /// <summary>
            /// References to the rows that were selected when the drag started, not copies; they
            /// stay in their list until the drop removes them.
            /// </summary>
            public ListViewItem[] Items;

            public ListEditorDragDataContainer(ListViewItem[] items)
            {
                Items = items;
            }
        }

        #region Events management
        /// <summary>
        /// Raised once per deleted row, before the row is removed, so the handler still sees the
        /// row in the list.
        /// </summary>
        public delegate void ItemDeletedEventHandler(ListViewItem item);

        public event ItemDeletedEventHandler ItemDeleted;

        #endregion

        #region Enumerations

        /// <summary>
        /// The low four bits hold the edit capabilities and the next four the arranging ones; the
        /// masks group them, so HasCapability(CanEditMask) is true when any edit bit is set.
        /// </summary>
        [Flags]
        public enum Capability
        {
            CanAdd = 0x0001,
            CanEdit = 0x0002,
            CanRemove = 0x0004,
            CanEditMask = 0x000f,

            CanMove = 0x0010,
            CanSort = 0x0020,
            CanArrangeMask = 0x00f0
        }

        public enum ToolbarModeType
        {
            Top,
            Bottom,
            Left,
            Right,
            None
        }

        #endregion

        #region Properties

        ToolbarModeType _toolbarMode = ToolbarModeType.Top;

        /// <summary>
        /// Starts with no bits set, so the constructor's ShowControls hides every toolbar button
        /// until capabilities are given.
        /// </summary>
        Capability _capabilities = 0;
        /// <summary>
        /// Set after every successful add, edit, delete, move, sort or label edit.
        /// </summary>
        protected bool _didEdit;
        /// <summary>
        /// When true, the last column is refitted on every layout pass of the list.
        /// </summary>
        bool _fixLastColumnWidth;
        /// <summary>
        /// This control's own drag in progress; GetDragContainer compares by reference against it
        /// to tell own drags from others.
        /// </summary>
        private ListEditorDragDataContainer _dragContainer;

        #endregion

        #region Init and Dispose

        /// <summary>
        /// ShowControls and EnableControls must run after InitializeComponent, because the buttons
        /// exist only from then; with no selection, delete, edit and move start disabled.
        /// </summary>
        public ListEditor()
        {
            InitializeComponent();

            ShowControls();
            EnableControls();
        }
        #endregion

        #region Properties

        public ListView ItemList
        {
            get { return _itemList; }
        }

        /// <summary>
        /// Makes the designer serialize the collection's contents instead of assigning the
        /// property.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListView.ListViewItemCollection Items
        {
            get { return _itemList.Items; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListView.ColumnHeaderCollection Columns
        {
            get { return _itemList.Columns; }
        }

        public ListView.SelectedIndexCollection SelectedIndices
        {
            get { return _itemList.SelectedIndices; }
        }

        public ListView.SelectedListViewItemCollection SelectedItems
        {
            get { return _itemList.SelectedItems; }
        }

        public bool DidEdit
        {
            get { return _didEdit; }
        }

        /// <summary>
        /// Setting true refits the last column at once; setting false leaves its current width as
        /// it is.
        /// </summary>
        public bool FixLastColumnWidth
        {
            get { return _fixLastColumnWidth; }
            set
            {
                _fixLastColumnWidth = value;
                SetLastColumnWidth();
            }
        }

        /// <summary>
        /// The setter refreshes button visibility, whereas AddCapability and RemoveCapability
        /// change the bits without calling ShowControls.
        /// </summary>
        [Editor(typeof(EnumFlagTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Capability Capabilities
        {
            get { return _capabilities; }
            set
            {
                _capabilities = value;
                ShowControls();
            }
        }

        /// <summary>
        /// The list is anchored rather than docked, so its bounds are set by hand to the client
        /// area left beside the docked strip. For example, with a 536x431 client and a 25-pixel
        /// strip on top, the list gets (0, 25, 536, 406).
        /// </summary>
        public ToolbarModeType ToolbarMode
        {
            get { return _toolbarMode; }
            set
            {
                _toolbarMode = value;

                var resizeRect = ClientRectangle;

                if (_toolbarMode == ToolbarModeType.Top)
                {
                    _toolStrip.Dock = DockStyle.Top;
                    _toolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;

                    resizeRect.Y = _toolStrip.Bottom;
                    resizeRect.Height -= _toolStrip.Height;
                }
                else if (_toolbarMode == ToolbarModeType.Bottom)
                {
                    _toolStrip.Dock = DockStyle.Bottom;
                    _toolStrip.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;

                    // The strip sits at the bottom, so Y stays at the client top and only the
                    // height shrinks.
                    resizeRect.Height -= _toolStrip.Height;
                }
                else if (_toolbarMode == ToolbarModeType.Left)
                {
                    _toolStrip.Dock = DockStyle.Left;
                    _toolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;

                    resizeRect.X = _toolStrip.Right;
                    resizeRect.Width -= _toolStrip.Width;
                }
                else if (_toolbarMode == ToolbarModeType.Right)
                {
                    _toolStrip.Dock = DockStyle.Right;
                    _toolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;

                    resizeRect.Width -= _toolStrip.Width;
                }

                // For None, no branch above ran, so the list takes the whole client rectangle.
                _toolStrip.Visible = (_toolbarMode != ToolbarModeType.None);

                _itemList.Bounds = resizeRect;
            }
        }

        #endregion

        #region Custom Events

        /// <summary>
        /// Receives the row to edit, or null when a row is being added, and returns the row to
        /// store, or null to cancel.
        /// </summary>
        public delegate ListViewItem EditItemEventHandler(ListViewItem item);
        public EditItemEventHandler EditItemHandler;
        /// <summary>
        /// When false, only drags started by this same control are accepted.
        /// </summary>
        public bool AllowCrossListDrop;

        #endregion

        #region Methods

        /// <summary>
        /// True when any of the given bits is set, not all of them; with only CanAdd set,
        /// HasCapability(CanAdd | CanEdit) is true.
        /// </summary>
        public bool HasCapability(Capability capabilities)
        {
            return (_capabilities & capabilities) != 0;
        }

        public void AddCapability(Capability capabilities)
        {
            _capabilities |= capabilities;
        }

        public void RemoveCapability(Capability capabilities)
        {
            _capabilities &= ~capabilities;
        }

        /// <summary>
        /// Without a handler, an edit returns the same row unchanged and an add (null) yields a new
        /// empty row.
        /// </summary>
        protected virtual ListViewItem OnEditItem(ListViewItem item)
        {
            if (EditItemHandler == null)
                return item ?? new ListViewItem();

            return EditItemHandler(item);
        }

        /// <summary>
        /// An index inside the list inserts before that row; -1 or an index at or past Count
        /// appends. With three rows, index 3 appends. Returns null for a null row.
        /// </summary>
        protected ListViewItem AddItem(int itemIdx, ListViewItem item)
        {
            if (item == null)
                return null;

            if (itemIdx >= 0 && itemIdx < _itemList.Items.Count)
                item = _itemList.Items.Insert(itemIdx, item);
            else
                item = _itemList.Items.Add(item);

            return item;
        }

        /// <summary>
        /// Refuses when there is no selection (-1), the first row is moved up or the last row moved
        /// down. Otherwise it removes the row and reinserts it one step away; row 2 moved down
        /// lands at index 3.
        /// </summary>
        protected bool MoveItem(int itemIdx, bool up)
        {
            if (itemIdx < 0 || (up && itemIdx == 0) || (!up && itemIdx >= _itemList.Items.Count - 1))
                return false;

            _itemList.BeginUpdate();

            var item = _itemList.Items[itemIdx];

            item.Remove();

            itemIdx += up ? -1 : 1;

            _itemList.Items.Insert(itemIdx, item);

            // Removing the row took it out of the selection, so it is reselected to keep the move
            // buttons enabled for repeated moves.
            item.Selected = true;

            _itemList.EndUpdate();

            return true;
        }

        protected int CurItemIdx()
        {
            // First entry of SelectedIndices, or -1 when nothing is selected.
            return _itemList.SelectedIndices.Count <= 0 ? -1 : _itemList.SelectedIndices[0];
        }

        /// <summary>
        /// Copies the selection into an array that stays valid while the rows are removed or moved.
        /// </summary>
        protected ListViewItem[] GetSelectedList()
        {
            var selected = new ListViewItem[_itemList.SelectedItems.Count];

            int i = 0;

            foreach (ListViewItem item in _itemList.SelectedItems)
                selected[i++] = item;

            return selected;
        }

        protected void ShowControls()
        {
            _tsAddBtn.Visible = HasCapability(Capability.CanAdd);
            _tsDeleteBtn.Visible = HasCapability(Capability.CanRemove);
            _tsEditBtn.Visible = HasCapability(Capability.CanEdit);

            bool canMove = HasCapability(Capability.CanMove);

            _tsMoveSeparator.Visible = canMove;
            _tsMoveUpBtn.Visible = canMove;
            _tsMoveDownBtn.Visible = canMove;

            bool canSort = HasCapability(Capability.CanSort);

            _tsSortSeparator.Visible = canSort;
            _tsSortBtn.Visible = canSort;
        }

        /// <summary>
        /// Delete needs any selection, while edit and both move buttons need exactly one row; add
        /// and sort are never disabled here.
        /// </summary>
        protected void EnableControls()
        {
            int selected = _itemList.SelectedIndices.Count;

            bool singleSelect = (selected == 1);
            bool multiSelect = (selected > 1);
            bool anySelect = singleSelect || multiSelect;

            _tsDeleteBtn.Enabled = anySelect;
            _tsEditBtn.Enabled = singleSelect;
            _tsMoveUpBtn.Enabled = singleSelect;
            _tsMoveDownBtn.Enabled = singleSelect;
        }

        void SetLastColumnWidth()
        {
            if (_fixLastColumnWidth && _itemList.Columns.Count > 0)
                _itemList.Columns[_itemList.Columns.Count - 1].Width = -2;
        }

        /// <summary>
        /// Returns null unless the data holds a container with at least one row and either
        /// cross-list drops are allowed or it is this control's own drag.
        /// </summary>
        private ListEditorDragDataContainer GetDragContainer(IDataObject dataObject)
        {
            var dragContainer = dataObject.GetData(typeof (ListEditorDragDataContainer)) as ListEditorDragDataContainer;

            return dragContainer != null &&
                dragContainer.Items != null && dragContainer.Items.Length > 0 &&
                (AllowCrossListDrop || dragContainer == _dragContainer) ? dragContainer : null;
        }
        #endregion

        #region Events Handling

        private void _itemList_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        private void _itemList_Layout(object sender, LayoutEventArgs e)
        {
            SetLastColumnWidth();
        }

        /// <summary>
        /// Reuses the edit button's handler, so with LabelEdit on, a double click starts in-place
        /// editing of the current row.
        /// </summary>
        private void _itemList_DoubleClick(object sender, EventArgs e)
        {
            if (HasCapability(Capability.CanEdit))
                _tsEditBtn_Click(null, EventArgs.Empty);
        }

        private void _itemList_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // Set whether the label edit was accepted or cancelled.
            _didEdit = true;
        }

        private void _tsAddBtn_Click(object sender, EventArgs e)
        {
            // Passing null asks for a new row; a null result from the handler cancels the add.
            var item = OnEditItem(null);

            if (item == null)
                return;

            item = AddItem(-1, item);

            // With in-place editing on, the new row is scrolled into view and its text opened for
            // editing.
            if (_itemList.LabelEdit)
            {
                item.EnsureVisible();
                item.BeginEdit();
            }

            _didEdit = true;
        }

        private void _tsEditBtn_Click(object sender, EventArgs e)
        {
            int itemIdx = CurItemIdx();

            if (itemIdx < 0)
                return;

            var item = _itemList.Items[itemIdx];

            // In-place editing only starts here, so the flag is set before the user finishes or
            // cancels.
            if (_itemList.LabelEdit)
            {
                item.BeginEdit();
            }
            else
            {
                var edited = OnEditItem(item);

                // A different returned row replaces the old one at the same index; the same row
                // means it was edited in place; null means cancelled and leaves the flag unset.
                if (edited != null && edited != item)
                    _itemList.Items[itemIdx] = edited;

                item = edited;
            }

            if (item != null)
                _didEdit = true;
        }

        private void _tsDeleteBtn_Click(object sender, EventArgs e)
        {
            if (_itemList.SelectedItems.Count <= 0)
                return;

            // The last selected index is kept to reselect a nearby row after removal. If it is 4
            // and three rows remain, it is clamped to 2.
            int itemIdx = _itemList.SelectedIndices[_itemList.SelectedIndices.Count - 1];
            var selected = GetSelectedList();

            _itemList.BeginUpdate();

            foreach (ListViewItem item in _itemList.SelectedItems)
            {
                if (ItemDeleted != null)
                    ItemDeleted(item);

                item.Remove();
            }

            _itemList.EndUpdate();

            if (_itemList.Items.Count > 0)
            {
                if (itemIdx >= _itemList.Items.Count)
                    itemIdx = _itemList.Items.Count - 1;

                _itemList.Items[itemIdx].Selected = true;
            }

            _didEdit = true;
        }

        private void _tsMoveUpBtn_Click(object sender, EventArgs e)
        {
            if (MoveItem(CurItemIdx(), true))
                _didEdit = true;
        }

        private void _tsMoveDownBtn_Click(object sender, EventArgs e)
        {
            if (MoveItem(CurItemIdx(), false))
                _didEdit = true;
        }

        private void _tsSortBtn_Click(object sender, EventArgs e)
        {
            // Setting Ascending sorts the rows by text once; returning to None keeps later adds
            // and moves at the positions asked for.
            _itemList.Sorting = SortOrder.Ascending;
            _itemList.Sorting = SortOrder.None;

            _didEdit = true;
        }

        private void _itemList_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Without CanMove, rows cannot be dragged, which also rules out reordering by drag.
            if (!HasCapability(Capability.CanMove))
            {
                return;
            }

            _dragContainer = new ListEditorDragDataContainer(GetSelectedList());

            DoDragDrop(_dragContainer, DragDropEffects.Move);
        }

        private void _itemList_DragEnter(object sender, DragEventArgs e)
        {
            if (GetDragContainer(e.Data) == null)
            {
                e.Effect = DragDropEffects.None;

                return;
            }

            e.Effect = e.AllowedEffect;
        }

        /// <summary>
        /// Refuses points that are not over a row, and rows in the selection, so rows cannot be
        /// dropped onto themselves.
        /// </summary>
        private void _itemList_DragOver(object sender, DragEventArgs e)
        {
            if (GetDragContainer(e.Data) == null)
            {
                e.Effect = DragDropEffects.None;

                return;
            }

            var clientPoint = _itemList.PointToClient(new Point(e.X, e.Y));
            var hit = _itemList.HitTest(clientPoint.X, clientPoint.Y);

            if (null == hit || null == hit.Item || hit.Item.Selected)
            {
                e.Effect = DragDropEffects.None;

                return;
            }

            // Scrolls the row under the cursor into view, so dragging near an edge of the list
            // scrolls it.
            hit.Item.EnsureVisible();
            
            e.Effect = e.AllowedEffect;
        }

        private void _itemList_DragDrop(object sender, DragEventArgs e)
        {
            var dragContainer = GetDragContainer(e.Data);

            if (dragContainer == null || dragContainer.Items == null || dragContainer.Items.Length == 0)
            {
                return;
            }

            var clientPoint = _itemList.PointToClient(new Point(e.X, e.Y));
            var hit = _itemList.HitTest(clientPoint.X, clientPoint.Y);

            // Both indexes are read before removal, to learn whether the rows move down or up.
            int firstItemIndex = dragContainer.Items[0].Index;
            int targetIndex = hit.Item.Index;

            // A row can belong to one list view at a time, so each one is removed first; on a
            // cross-list drop this takes it out of the source control.
            foreach (var item in dragContainer.Items)
            {
                item.Remove();
            }

            int itemIndex = hit.Item.Index;

            // Moving down, the rows land after the target row; moving up, they land before it.
            // With rows A to E, dropping B on D gives A C D B E, and dropping D on B gives A D B C
            // E.
            if (targetIndex > firstItemIndex)
            {
                ++itemIndex;
            }

            foreach (var item in dragContainer.Items)
            {
                // Increasing indexes keep the dragged rows in their drag order; an index past the
                // end appends.
                AddItem(itemIndex++, item);
            }

            _dragContainer = null;
        }

        #endregion
    }
}
