/*
 * Handles the control's user input. Toolbar buttons and the Enter key start searches through
 * SetSearch, list selection switches the atlas between the gadget tool and the default tool, and
 * left-button item drags start a drag-drop carrying DesignToolType.GadgetTool. The drag handlers
 * share state: ItemDrag records _dragStart, GiveFeedback sets _cancelDragDrop, and
 * QueryContinueDrag reads both to cancel the drag or close the popup. The More button moves
 * _searchResultList out of this control into a SymbolToolPopupPanel, and the popup's Closed
 * handler puts it back using the saved bounds, so these two always run as a pair.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.LWData;
using PelteMex.WinControls;
using PelteMex.Core;
using DataManager;
using ProjectSys;
using PelteMex.DesignerCore.Properties;

namespace PelteMex.Atlas
{
    public partial class GadgetTool : UserControl, IDesignToolProvider
    {
        #region Start Override

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Keeps tile spacing equal to the list's current width whenever the control is
            // resized.
            _searchResultList.ListView.ColumnSpacing =
                _searchResultList.ListView.BoundingBox.Width;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The drag cursor and cache are disposed whatever the value of disposing, unlike
            // components.
            _dragCursor.Dispose();
            _gadgetCache.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region Button Handlers

        void _topBtn_Click(object sender, EventArgs e)
        {
            // Home pushes a Top entry onto the history rather than clearing it, so Back can return
            // to the previous search.
            SetSearch(new SearchEntry(SearchEntryType.Top));
        }

        void _forwardBtn_Click(object sender, EventArgs e)
        {
            _searchStack.Forward();
        }

        void _backBtn_Click(object sender, EventArgs e)
        {
            _searchStack.Back();
        }

        void _searchBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13) // Enter key
            {
                // Goes through the search button path, so the empty-text rule applies to Enter as
                // well.
                _searchBtn_Click(this, new EventArgs());
            }
        }

        void _searchBtn_Click(object sender, EventArgs e)
        {
            // Trimmed before the check, so whitespace-only input does nothing and adds no history
            // entry.
            string txt = _searchTB.Text.Trim();
            if (string.IsNullOrEmpty(txt))
            {
                return;
            }

            SetSearch(new SearchEntry(txt));
        }
        #endregion

        #region List View Handlers

        void ListView_ItemSelectionChanged(object sender,
            DvListViewItemSelectionChangedEventArgs e)
        {
            // Check for same item
            SearchResult item = null;
            // item stays null when zero or several items are selected, or when the tag is not a
            // SearchResult.
            if (_searchResultList.ListView.SelectedItems.Count == 1)
            {
                item = _searchResultList.ListView.SelectedItems[0].Tag as
                    SearchResult;
            }

            // Ignores events that leave the same result selected, so they don't reset the tool.
            if (_curItem == item)
            {
                return;
            }

            _curItem = item;

            // ToolOpCompleted sets this flag while it clears the selection, so _curItem is still
            // updated but the atlas tool is left alone.
            if (_suppressToolChange)
            {
                return;
            }

            // Change the tool
            if ((_curItem != null) &&
                (_curItem.ResultType == SearchResultType.Gadget))
            {
                // Only gadget results pick the gadget tool; folders, other results and an empty
                // selection fall back to the default tool.
                _atlas.SetTool(DesignToolType.GadgetTool);
            }
            else
            {
                _atlas.SetDefaultTool();
            }
        }

        void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == 13)  // Enter
            {
                // Enter behaves like a double-click: it opens folders and does nothing for
                // gadgets.
                DoDefaultDoubleClick();
            }
            else if (e.KeyValue == 46)  // Delete
            {
                // Key value 46 is Delete; DeleteGadget still asks the user to confirm.
                DeleteGadget(CurrentItem);
            }
        }


        void ListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DoDefaultDoubleClick();
        }


        void ListView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                DvListViewHitTestInfo info = 
                    _searchResultList.ListView.HitTest(e.X, e.Y);

                // The menu appears only over items whose result object is a ProjectCacheRecord.
                if ((info.Item != null) &&
                    (RecordFromItem(info.Item) != null))
                {
                    Point ctrlPt = _searchResultList.PointToScreen(
                        new Point(e.X, e.Y));
                    _contextMenu.Show(_searchResultList, e.X, e.Y);
                }
            }
        }

        void ListView_MouseMove(object sender, MouseEventArgs e)
        {
            DvListViewHitTestInfo info =
                _searchResultList.ListView.HitTest(e.Location);

            // Shows the move-arrow cursor over items that can be dragged.
            if ((info.Item != null) &&
                (RecordFromItem(info.Item) != null))
            {
                _searchResultList.Cursor = WinControl.MoveArrowCursor;
                return;
            }

            _searchResultList.Cursor = Cursors.Default;
        }

        void ListView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Only support left button drags from this list view
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            // When e.Item is not a DvListViewItem, the drag falls back to the single selected
            // item.
            DvListViewItem item = e.Item as DvListViewItem;
            if (item == null)
            {
                if (_searchResultList.ListView.SelectedItems.Count != 1)
                {
                    return;
                }
                item = _searchResultList.ListView.SelectedItems[0];
                if (item == null)
                {
                    return;
                }
            }

            if (RecordFromItem(item) == null)
            {
                return;
            }

            // The screen position is saved so QueryContinueDrag can measure how far the pointer
            // has moved. The drag data is only the tool type value; GetToolAtoms builds the gadget
            // from the current selection.
            _dragStart = Cursor.Position;

            // Make sure the tool is set
            _atlas.SetTool(DesignToolType.GadgetTool);

            // Drag the current item into the current drawing page
            _searchResultList.ListView.DoDragDrop(
                DesignToolType.GadgetTool, DragDropEffects.Copy);
        }

        void ListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Remembers whether the current target accepts nothing, so a drop there is turned into
            // a cancel in QueryContinueDrag.
            if (e.Effect == DragDropEffects.None)
            {
                _cancelDragDrop = true;
                return;
            }

            _cancelDragDrop = false;
        }

        void ListView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            bool resultsVisible = (_resultsPopup != null) &&
                                  (_resultsPopup.Visible);

            // Handle drop/cancel events
            if (e.EscapePressed || 
               ((e.Action == DragAction.Drop) && (_cancelDragDrop)))
            {
                // Escape, or a drop where no target accepted, cancels the drag, closes the popup,
                // restores the default tool and resets the flag for the next drag.
                e.Action = DragAction.Cancel;
                if (resultsVisible)
                {
                    _resultsPopup.Close();
                }
                _atlas.SetDefaultTool();
                _cancelDragDrop = false;
                return;
            }

            // Handle 'exit' for popup 
            if (resultsVisible)
            {
                // The popup closes once the pointer moves more than 25 pixels from the drag start
                // on either axis. For example, a start of (100,200) and a position of (130,205)
                // give deltaX 30, which is more than 25, so it closes.
                Point mousePos = Cursor.Position;
                int deltaX = Math.Abs(mousePos.X - _dragStart.X);
                int deltaY = Math.Abs(mousePos.Y - _dragStart.Y);
                if ((deltaX > 25) || (deltaY > 25))
                {
                    _resultsPopup.Close();
                }
            }
        }
        #endregion

        #region Event Handlers

        void BrowserCtrl_Load(object sender, EventArgs e)
        {
            // ParentForm must be set when Load runs. The initial Top search becomes the first
            // history entry.
            ParentForm.FormClosing += new FormClosingEventHandler(ParentForm_FormClosing);
            SetSearch(new SearchEntry(SearchEntryType.Top));
        }

        void ParentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops any search still running in the list view before the form closes.
            _searchResultList.ListView.CancelSearch();
        }

        void _searchStack_StackChanged()
        {
            // Only the back button exists to reflect history state.
            _backBtn.Enabled = _searchStack.CanGoBack();
        }

        void _searchStack_PostNavigate()
        {
            // The cast relies on SetSearch, the only method here that adds to the stack, always
            // adding a SearchStackItem.
            SearchStackItem item = (SearchStackItem)_searchStack.CurrentItem;

            if (item == null)
            {
                return;
            }

            // Unlike SetSearch, this adds no history. It restores the search box text for string
            // searches and clears it otherwise.
            _searchEntry = item.SearchEntry;
            if ((_searchEntry != null) &&
                (_searchEntry.Type == SearchEntryType.String))
            {
                _searchTB.Text = _searchEntry.SearchTerm;
            }
            else
            {
                _searchTB.Clear();
            }
            PopulateItemList();
        }

        #endregion

        #region Popup Show/Hide Handlers

        void _moreBtn_Click(object sender, EventArgs e)
        {
            // BeginUpdate and EndUpdate bracket the move of the list into the popup.
            _searchResultList.ListView.BeginUpdate();

            // The popup sits at the list's screen position shifted by (-1,-2), is 800 wide, and is
            // 20 taller than the list.
            Point popPt = PointToScreen(_searchResultList.Location);
            popPt.X -= 1;
            popPt.Y -= 2;
            Size popSize = new Size(800, _searchResultList.Size.Height + 20);

            // The bounds are saved for _resultsPopup_Closed, and the list is removed from Controls
            // before the popup takes it, since a control has only one parent.
            _searchListBounds = _searchResultList.Bounds;
            Controls.Remove(_searchResultList);
            Point lblPt = PointToScreen(_moreBtn.Location);
            _resultsPopup = new SymbolToolPopupPanel(
                _searchResultList, lblPt);
            _resultsPopup.Size = popSize;
            _resultsPopup.Location = popPt;
            _resultsPopup.Closed +=
                new SymbolToolPopupPanel.ClosedEventHandler(
                _resultsPopup_Closed);
            _resultsPopup.Show(popPt.X, popPt.Y);
            _searchResultList.Focus();
            // Starts the popup scrolled to the first result.
            _searchResultList.ListView.ScrollPosition =
                new Point(0, 0);

            _searchResultList.ListView.EndUpdate();
        }

        void _resultsPopup_Closed(object sender,
            ToolStripDropDownClosedEventArgs e)
        {
            _searchResultList.ListView.BeginUpdate();

            // Unsubscribes so the handler is not attached twice after a later popup.
            // RemoveResultList detaches the list before it is added back here.
            _resultsPopup.Closed -= new SymbolToolPopupPanel.ClosedEventHandler(
                _resultsPopup_Closed);
            _resultsPopup.RemoveResultList();

            SuspendLayout();
            Controls.Add(_searchResultList);
            // Dock, size, location and anchor are reset to the saved designer layout in case the
            // popup changed them.
            _searchResultList.Dock = DockStyle.None;
            _searchResultList.Size = _searchListBounds.Size;
            _searchResultList.Location = _searchListBounds.Location;
            _searchResultList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom |
                AnchorStyles.Left | AnchorStyles.Right;
            _searchResultList.Focus();
            ResumeLayout();

            _searchResultList.ListView.EndUpdate();
        }

        #endregion
    }
}
