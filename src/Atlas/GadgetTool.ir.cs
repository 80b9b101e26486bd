/*
 * Holds the control's state and its search logic. Every new search goes through SetSearch, which
 * records a SearchStackItem in history and then calls PopulateItemList; Back and Forward reach
 * PopulateItemList through PostNavigate without adding history. When an edit or delete has set
 * _refreshCacheOnNav, PopulateItemList rebuilds the gadget cache first. After the rebuild it
 * re-locates a folder search by the folder's path relative to the cache root. CurrentItem and
 * CurrentRecord return null unless exactly one item is selected.
 */
using System;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.LWData;
using PelteMex.Core;
using System.Drawing;
using PelteMex.WinControls;
using DataManager;
using ProjectSys;

namespace PelteMex.Atlas
{
    public partial class GadgetTool : UserControl, IDesignToolProvider
    {
        #region Internal Stuff

        #region Support Classes

        /// <summary>
        /// A history entry that wraps one SearchEntry. The private parameterless constructor stops
        /// outside code from creating one without passing an entry.
        /// </summary>
        protected class SearchStackItem : HistoryStackItem
        {
            #region Data Members

            SearchEntry _entry;

            #endregion

            #region Construction

            private SearchStackItem()
            {
            }

            public SearchStackItem(SearchEntry entry)
            {
                _entry = entry;
            }

            #endregion

            #region Public Interface

            public SearchEntry SearchEntry { get { return _entry; } }

            #endregion
        }

        #endregion
        #region Data Members

        /// <summary>
        /// The search currently shown. It is replaced by SetSearch, by PostNavigate, and by the
        /// folder lookup after a cache rebuild.
        /// </summary>
        protected SearchEntry _searchEntry;
        protected HistoryStack _searchStack;
        protected CustomCursor _dragCursor;
        protected ProjectCache _gadgetCache;
        protected Atlas _atlas;
        protected SymbolToolPopupPanel _resultsPopup;
        protected Rectangle _searchListBounds;
        protected Point _dragStart;
        protected ContextMenuStrip _contextMenu;
        /// <summary>
        /// While true, selection changes update _curItem but leave the atlas tool unchanged.
        /// </summary>
        protected bool _suppressToolChange;
        /// <summary>
        /// Set by EditGadget and DeleteGadget and cleared by the next PopulateItemList after it
        /// rebuilds the cache.
        /// </summary>
        protected bool _refreshCacheOnNav;

        /// <summary>
        /// The last selected result, compared in ItemSelectionChanged to skip repeated events.
        /// </summary>
        private SearchResult _curItem;
        /// <summary>
        /// Set by GiveFeedback when the current drop target accepts no effect.
        /// </summary>
        private bool _cancelDragDrop;

        #endregion

        #region Private

        #region General 

        /// <summary>
        /// Null when nothing is selected, when more than one item is selected, or when the result
        /// is not a ProjectCacheRecord.
        /// </summary>
        private ProjectCacheRecord CurrentRecord
        {
            get
            {
                if ((_searchResultList.ListView.SelectedItems == null) ||
                    (_searchResultList.ListView.SelectedItems.Count != 1))
                {
                    return null;
                }

                return RecordFromItem(
                    _searchResultList.ListView.SelectedItems[0]);
            }
        }

        private DvListViewItem CurrentItem
        {
            get
            {
                if ((_searchResultList.ListView.SelectedItems == null) ||
                    (_searchResultList.ListView.SelectedItems.Count != 1))
                {
                    return null;
                }

                return _searchResultList.ListView.SelectedItems[0];
            }
        }

        #endregion
        #endregion

        #region Public

        public ProjectCache GadgetCache { get { return _gadgetCache; } }

        public void OnGadgetAdded(string gadgetFile)
        {
            // A null or empty path is ignored, and so is a null record from AddProject.
            if (string.IsNullOrEmpty(gadgetFile))
            {
                return;
            }

            // Add the project the the cache
            ProjectCacheRecord record = _gadgetCache.AddProject(gadgetFile);
            if (record == null)
            {
                return;
            }

            // Locate this gadget and create a search to show it.
            DataFolder folder = FolderOf(record, _gadgetCache.RootFolder);
            // Falls back to the root folder when FolderOf cannot find the folder holding the new
            // record.
            if (folder == null)
            {
                folder = _gadgetCache.RootFolder;
            }
            SearchEntry entry = new SearchEntry(folder);
            SetSearch(entry);
        }

        public void OnToolChanged(DesignToolType prevTool,
            DesignToolType newTool)
        {
            // When done using this tool, remove the selection so
            // the user can redrag, or whatever else they may wish
            if (newTool != DesignToolType.GadgetTool)
            {
                // MultiSelect is off, so at most this one selected item needs clearing.
                if (_searchResultList.ListView.SelectedItems.Count == 1)
                {
                    _searchResultList.ListView.
                        SelectedItems[0].Selected = false;
                }
            }
        }
        #endregion

        #region Searching/Populating

        protected void SetSearch(SearchEntry entry)
        {
            // The box is cleared even for string searches. Typed text is restored only when
            // history navigation reaches PostNavigate.
            _searchTB.Clear();

            // Set the search and repopulate
            _searchEntry = entry;
            // The entry goes into history before the list is filled.
            _searchStack.Add(new SearchStackItem(_searchEntry));
            PopulateItemList();
        }

        protected void PopulateItemList()
        {
            if (_searchEntry == null)
            {
                return;
            }

            // Rebuild the cache if it is flagged for refresh. This
            // makes the data fresh for newly added/deleted gadgets
            if (_refreshCacheOnNav)
            {
                // If we're at a folder, we need to rebuild it to
                // the new root, but make sure we stay with the
                // folder we are at
                string relativePath = null;
                // The folder path is captured relative to the root before the rebuild, so the same
                // folder can be found again afterwards.
                if (_searchEntry.Type == SearchEntryType.Folder)
                {
                    DataFolder curFolder = _searchEntry.Record as DataFolder;
                    if (curFolder != null)
                    {
                        relativePath = curFolder.GetRelativePathName(
                            _gadgetCache.RootFolder);
                    }
                }

                _gadgetCache.Rebuild(false);
                // Cleared right after the rebuild, so several edits or deletes lead to a single
                // rebuild.
                _refreshCacheOnNav = false;

                if (_searchEntry.Type == SearchEntryType.Folder)
                {
                    // A folder search whose path no longer resolves falls back to Top; non-folder
                    // searches are kept as they are.
                    _searchEntry = null;
                    if (!string.IsNullOrEmpty(relativePath))
                    {
                        DataFolder relRecord =
                            _gadgetCache.RootFolder.GetRecordRelative(relativePath)
                            as DataFolder;
                        if (relRecord != null)
                        {
                            _searchEntry = new SearchEntry(relRecord);
                        }
                    }

                    if (_searchEntry == null)
                    {
                        // If this fails, we're in a weird spot, so reset
                        // the search to top
                        _searchEntry = new SearchEntry(SearchEntryType.Top);
                    }
                }
            }

            // Now run the search
            _searchResultList.ListView.DoSearch(_searchEntry);
            if (_searchResultList.ListView.Items.Count > 0)
            {
                // The More button and label are enabled only when the last item is not visible,
                // meaning the list overflows.
                bool moreVisible =
                    !_searchResultList.ListView.IsItemVisible(
                      _searchResultList.ListView.Items[
                        _searchResultList.ListView.Items.Count - 1]);

                _moreBtn.Enabled = moreVisible;
                _moreLbl.Enabled = moreVisible;

                // For string searches the first result is selected and focused unless it is a
                // folder. Through ItemSelectionChanged, this can switch the atlas to the gadget
                // tool.
                if (_searchEntry.Type == SearchEntryType.String)
                {
                    // Don't select folders or headers
                    SearchResult result = GetSearchItem(
                        _searchResultList.ListView.Items[0]);

                    if ((result != null) &&
                        (result.ResultType != SearchResultType.Folder))
                    {
                        _searchResultList.Focus();
                        _searchResultList.ListView.Items[0].Selected = true;
                        _searchResultList.ListView.Items[0].Focused = true;
                    }
                }
            }
        }

        protected void OpenFolder(SearchResult result)
        {
            // Ignores null results, non-folder results and folder results whose object is not a
            // DataFolder.
            if (result == null)
            {
                return;
            }

            if (result.ResultType != SearchResultType.Folder)
            {
                return;
            }

            if (result.ResultObject is DataFolder)
            {
                SetSearch(new SearchEntry(result.ResultObject as DataFolder));
            }
        }

        protected bool DoDefaultDoubleClick()
        {
            // Returns true only when it opened a folder; gadgets and empty selections return
            // false.
            if (_searchResultList.ListView.SelectedItems.Count != 1)
            {
                return false;
            }

            // If the tag is not a SearchResult, result is null and nothing is done.
            SearchResult result = _searchResultList.ListView.SelectedItems[0].
                Tag as SearchResult;

            // Navigate to folders
            if ((result != null) && (result.ResultType == SearchResultType.Folder))
            {
                OpenFolder(result);
                return true;
            }

            return false;
        }

        #endregion
        #endregion
    }
}
