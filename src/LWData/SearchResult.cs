/*
 * Holds one search hit and shows lists of them in a list view. SearchResultList hands a search
 * entry to its SearchHelper, then ThumbnailTaskHelper rebuilds the view. It clears the items and
 * makes a fresh image list whose first four slots are fixed icons. It then adds one item per
 * result and queues a thumbnail task for each item with no fixed icon. A ThreadedTaskWorker runs
 * those tasks, and each finished task appends its bitmap to the current image list and points the
 * matching item at it. The _taskID counter, bumped on every rebuild, lets late tasks from an
 * earlier rebuild be ignored, and ThumbnailsLoaded fires when the worker ends or when no task was
 * queued.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.WinControls;
using PelteMex.LWData;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Charity;
using System.Threading;
using PelteMex.Core;
using PelteMex.Interfaces;

namespace PelteMex.LWData
{
    /// <summary>
    /// Carries the found object plus how it was found. ResultSense, ResultLexeme and MatchScore are
    /// set only through their properties; no constructor touches them.
    /// </summary>
    public class SearchResult
    {

		public object ResultObject { get; set; }
		public Sense ResultSense { get; set; }
		public Lexeme ResultLexeme { get; set; }
		public SearchResultType ResultType { get; set; }
		public ResultOriginEnum ResultOrigin { get; set; }
		public double MatchScore { get; set; }
		public string BestString { get; set; }
		public string ID { get; set; }
		public Symbol ForceSymbol { get; set; }

		/// <summary>
		/// True only for the NameMatch and ContentMatch origins. For any other origin, MatchScore
		/// holds whatever was assigned, 0 by default.
		/// </summary>
		public bool UsesMatchScore
		{
			get
			{
				if (ResultOrigin == ResultOriginEnum.NameMatch || ResultOrigin == ResultOriginEnum.ContentMatch)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		 
		/// <summary>
		/// Null whenever the result object is not a Symbol, since the as cast yields null instead
		/// of throwing.
		/// </summary>
		public Symbol ResultSymbol
        {
            get
            {
                return ResultObject as Symbol;
            }
        }

        /// <summary>
        /// Reached through the lexeme, so it is null when no lexeme was set, whatever ResultObject
        /// holds.
        /// </summary>
        public Parteme ResultParteme
        {
            get
            {
                if (ResultLexeme != null)
                {
                    return ResultLexeme.ParentParteme;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Leaves BestString and ID null and ResultOrigin at its default value.
        /// </summary>
        public SearchResult(object resultObject, SearchResultType resultType)
            : this(resultObject, resultType, null, null)
        {
        }
        
        public SearchResult(object resultObject, SearchResultType resultType, ResultOriginEnum resultOrigin)
            : this(resultObject, resultType)
        {
			ResultOrigin = resultOrigin;
        }
       
        public SearchResult(object resultObject, SearchResultType resultType, string bestString)
            : this(resultObject, resultType, bestString, null)
        {
        }

        public SearchResult(object resultObject, SearchResultType resultType, string bestString, string id)
        {
            ResultObject = resultObject;
            ResultType = resultType;
            BestString = bestString;
            ID = id;
        }

        /// <summary>
        /// Ordinal, so the comparison is case-sensitive and culture-blind: "Cat" and "cat" differ.
        /// Two null BestStrings count as a match, while null against any string, even an empty one,
        /// does not.
        /// </summary>
        public bool MatchesBestString(SearchResult searchResult)
        {
            if (String.CompareOrdinal(searchResult.BestString, this.BestString) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Overwrites only the fields assigned here. ResultSense and ResultLexeme keep this
        /// instance's values, so ResultParteme still follows the old lexeme.
        /// </summary>
        public void CopyFrom(SearchResult sourceResult)
        {
            SearchResult destResult = this;
            destResult.ID = sourceResult.ID;
            destResult.MatchScore = sourceResult.MatchScore;
            destResult.ResultObject = sourceResult.ResultObject;
            destResult.ResultOrigin = sourceResult.ResultOrigin;
            destResult.ResultType = sourceResult.ResultType;
            destResult.BestString = sourceResult.BestString;
            destResult.ForceSymbol = sourceResult.ForceSymbol;
        }
    }


	/// <summary>
	/// List view that owns the current results and a background thumbnail loader. _curImgList
	/// points at whichever of the large or small image lists the current view uses.
	/// </summary>
	public class SearchResultList : DvListView
	{
		public event EventHandler ThumbnailsLoaded;
		private ThreadedTaskWorker _thumbnailLoader;
		private bool _isSearching;
		private DvImageList _curImgList;
		/// <summary>
		/// Incremented on every rebuild and stamped on each thumbnail task, so callbacks from an
		/// earlier rebuild can be told apart.
		/// </summary>
		private int _taskID;
		private SearchHelper _searchHelper;
		private Size _smallImgSize;
		private Size _largeImgSize;
		/// <summary>
		/// The last list passed to PopulateResultList, kept so RegenerateImages can rebuild from
		/// the same results.
		/// </summary>
		private List<SearchResult> _searchResults;

		public Font ItemFont { get; set; }
		public Font FolderFont { get; set; }
		public bool Searching
		{
			get { return _isSearching; }
		}

		public SearchType SearchType
		{
			get
			{
				if (_searchHelper != null)
				{
					return _searchHelper.LocalSearchType;
				}
				else
				{
					return SearchType.None;
				}
			}
			// Each assignment builds a new SearchHelper, so any state in the previous helper is
			// dropped. Until this is set, DoSearch does nothing and SearchType reads None.
			set
			{
				_searchHelper = new SearchHelper(value);
			}
		}

		public SearchHelper SearchHelper
		{
			get
			{
				return _searchHelper;
			}
		}

		public bool ShowNoneItem { get; set; }

		public Size SmallImgSize
		{
			get { return _smallImgSize; }
			set { _smallImgSize = value; }
		}

		public Size LargeImgSize
		{
			get { return _largeImgSize; }
			set { _largeImgSize = value; }
		}

		public SearchResultList(IControlHost host)
			: base(host)
		{
			// Defaults used for image lists and thumbnail tasks until changed through the
			// properties.
			_smallImgSize = new Size(32, 32);
			_largeImgSize = new Size(72, 72);
		}

		/// <summary>
		/// The helper is given the match, score and comparison delegates, and the list it returns
		/// replaces the whole view.
		/// </summary>
		public void DoSearch(SearchEntry entry, IsSearchMatchDelegate searchMatch, ScoreTextDelegate scoreText, Comparison<SearchResult> compareResults)
		{
			if (_searchHelper == null)
			{
				return;
			}

			List<SearchResult> resultsList = _searchHelper.DoSearch(entry, searchMatch, scoreText, compareResults);
			PopulateResultList(resultsList);

		}

		public void DoSearch(SearchEntry entry)
		{
			DoSearch(entry, SearchHelper.CheckMatch, SearchHelper.ScoreText, SearchHelper.CompareResults);
		}

		/// <summary>
		/// Aborts and drops the worker, so the TaskFinished guard sees null and ignores any
		/// callback that still arrives.
		/// </summary>
		public void CancelSearch()
		{
			if (_thumbnailLoader != null)
			{
				_thumbnailLoader.Abort();
			}
			_thumbnailLoader = null;
			_isSearching = false;

		}

		/// <summary>
		/// Cancels thumbnail loading first, so no callback adds an image after the items are gone.
		/// </summary>
		public void ClearResultList()
		{
			CancelSearch();
			Items.Clear();
			if (_curImgList != null)
			{
				_curImgList.Images.Clear();
			}
		}

		/// <summary>
		/// Matches by reference on the item's Tag. Only the first matching item is removed, and the
		/// break also stops the loop from going on over a changed collection.
		/// </summary>
		public void RemoveItem(SearchResult result)
		{
			foreach (DvListViewItem item in Items)
			{
				if (item.Tag == result)
				{
					Items.Remove(item);
					break;
				}
			}
		}

		/// <summary>
		/// Public adds always create any needed thumbnail synchronously, on the calling thread,
		/// before returning.
		/// </summary>
		public DvListViewItem AddItem(SearchResult result, bool select, bool ensureVisible)
		{
			return AddItem(result, select, ensureVisible, false, null);
		}

		/// <summary>
		/// Does nothing until a list has been populated. Otherwise it repeats the full rebuild,
		/// including a new task ID and fresh thumbnails.
		/// </summary>
		public void RegenerateImages()
		{
			if (_searchResults == null)
			{
				return;
			}

			ThumbnailTaskHelper(_searchResults);
		}

		public void PopulateResultList(List<SearchResult> results)
		{
			_searchResults = results;
			ThumbnailTaskHelper(results);
		}

		/// <summary>
		/// Order matters here. The task ID is bumped and the old loader cancelled before the image
		/// list is replaced. The fixed icons go in before any item, so slots 0 to 3 match
		/// GetImageIndexFromResult; with those four in place, the first thumbnail appended lands at
		/// index 4.
		/// </summary>
		protected void ThumbnailTaskHelper(List<SearchResult> results)
		{
			_taskID++;
			ClearResultList();

			BeginUpdate();
			_curImgList = null;
			LargeImageList = null;
			SmallImageList = null;

			if (View == System.Windows.Forms.View.LargeIcon || View == System.Windows.Forms.View.Tile)
			{
				LargeImageList = new DvImageList();
				LargeImageList.ImageSize = _largeImgSize;
				LargeImageList.ColorDepth = ColorDepth.Depth24Bit;
				_curImgList = LargeImageList;
				_curImgList.Images.Add(AtlasCore.Atom.Res.None72);
				_curImgList.Images.Add(AtlasCore.Atom.Res.Folder72);
				_curImgList.Images.Add(AtlasCore.Atom.Res.Tag72);
				_curImgList.Images.Add(AtlasCore.Atom.Res.Dictionary72);
			}
			else
			{
				SmallImageList = new DvImageList();
				SmallImageList.ImageSize = _smallImgSize;
				SmallImageList.ColorDepth = ColorDepth.Depth24Bit;
				_curImgList = SmallImageList;
				_curImgList.Images.Add(AtlasCore.Atom.Res.None32);
				// Small lists wider than 32 pixels take the 72-pixel folder icon, while the other
				// small icons stay at 32.
				_curImgList.Images.Add(_smallImgSize.Width <= 32 ? AtlasCore.Atom.Res.Folder32 : AtlasCore.Atom.Res.Folder72);
				_curImgList.Images.Add(AtlasCore.Atom.Res.Tag32);
				_curImgList.Images.Add(AtlasCore.Atom.Res.Dictionary32);
			}

			Columns.Clear();
			if (View == System.Windows.Forms.View.Details)
			{
				AddColumns(Columns);
			}


			// The None entry goes in first, at item index 0, and has no result object.
			if (ShowNoneItem)
			{
				SearchResult noneResult = new SearchResult(null, SearchResultType.NoneItem);
				noneResult.BestString = "None";
				AddItem(noneResult, false, false, false, null);
			}

			List<Task> thumbTasks = new List<Task>();

			if (results != null)
			{
				foreach (SearchResult result in results)
				{
					// Asynchronous here, so each item that needs a thumbnail gets a queued task
					// instead of loading it inline.
					AddItem(result, false, false, true, thumbTasks);
				}
			}

			EndUpdate();

			// With nothing queued, ThumbnailsLoaded fires right away instead of from
			// _thumbnailLoader_WorkFinished.
			if (thumbTasks.Count > 0)
			{
				_isSearching = true;
				_thumbnailLoader = new ThreadedTaskWorker(thumbTasks, System.Threading.ThreadPriority.Normal, 1);
				_thumbnailLoader.TaskFinished += new ThreadedTaskWorker.TaskFinishedHandler(_thumbnailLoader_TaskFinished);
				_thumbnailLoader.WorkFinished += new Worker.WorkDoneHandler(_thumbnailLoader_WorkFinished);
				_thumbnailLoader.Start();
			}
			else if (ThumbnailsLoaded != null)
			{
				ThumbnailsLoaded(this, new EventArgs());
			}
		}

		/// <summary>
		/// valueWidth gives the single column of the non-symbol layouts nearly the whole client
		/// width. Symbol searches instead use three fixed widths totalling 700.
		/// </summary>
		protected virtual void AddColumns(DvListView.ColumnHeaderCollection Columns)
		{
            int valueWidth = _clientRect.Width - 50; //50 is the width of the scroll bar

            if (SearchType == SearchType.Symbol)
            {
				Columns.Add("Symbol", 300);
				Columns.Add("Symbol Library", 200);
				Columns.Add("Symbol ID", 200);
            }
            else if (SearchType == SearchType.Page)
            {
				Columns.Add("Page", valueWidth);
            }
            else if (SearchType == SearchType.Vocabulary)
            {
				Columns.Add("Word", valueWidth);
            }
            else
            {
				Columns.Add("Name", valueWidth);
            }
		}

		/// <summary>
		/// Returns one entry per column added by AddColumns for the same SearchType. In a symbol
		/// search, the ID column is filled only when the ID is all digits: "1234" is shown, while
		/// "a12" or a null ID leaves that entry null.
		/// </summary>
		protected virtual void GetSubItemsText(SearchResult result, out string[] columnText)
		{
            if (SearchType == SearchType.Symbol)
            {
                columnText = new string[3];
                columnText[0] = result.BestString;
                columnText[1] = LWDataManager.LanguageManager.GetLibraryName(result.ResultSymbol);
                if (result.ID != null && Regex.IsMatch(result.ID, @"^\d+$"))
                {
                    columnText[2] = result.ID;
                }
            }
            else
            {
				columnText = new string[1];
				columnText[0] = Atom.TextContent.MakeASCIIViewableText(result.BestString);
			}
		}

		/// <summary>
		/// Returning null keeps the row's font for that subitem. Any non-null font switches the
		/// whole item off UseItemStyleForSubItems.
		/// </summary>
		protected virtual Font GetSubItemFont(int subItem)
		{
			return null;
		}

        /// <summary>
        /// Details and Tile views fetch subitem text; the other views use BestString alone. An
        /// empty or null array also falls back to BestString.
        /// </summary>
        private DvListViewItem AddItem(SearchResult result, bool select, bool ensureVisible, bool createPreviewASync, List<Task> taskList)
        {           
			string[] columnTextArray = null;

            if (View == System.Windows.Forms.View.Details || View == System.Windows.Forms.View.Tile)
            {
				GetSubItemsText(result, out columnTextArray);             
            }
			
			if (columnTextArray == null || columnTextArray.Length == 0)
			{
				columnTextArray = new string[1];
				columnTextArray[0] = result.BestString;
			}

			DvListViewItem item = new DvListViewItem(columnTextArray[0]);		
			item.Font = result.ResultType == SearchResultType.Folder ? FolderFont : ItemFont;

			// The item is added before the task is built, since the task records item.Index, which
			// only has meaning once the item is in Items.
			Items.Add(item);
			for (int i= 1; i < columnTextArray.Length; i++)
			{
                DvListViewItem.ListViewSubItem listItem = item.SubItems.Add(columnTextArray[i]);
				Font subItemFont = GetSubItemFont(i);
				if (subItemFont != null)
				{
					item.UseItemStyleForSubItems = false;					
					listItem.Font = subItemFont;
				}
			}
			item.Tag = result;
			item.ImageIndex = GetImageIndexFromResult(result);

            // -1 means no fixed icon applies. A synchronous load that yields no bitmap leaves the
            // item at -1.
            if (item.ImageIndex == -1)
			{
                BrowserThumbTask task = new BrowserThumbTask(result, item.Index, _curImgList.ImageSize.Width, _curImgList.ImageSize.Height, _taskID);
				if (createPreviewASync)
				{
					taskList.Add(task);
				}
				else
				{
					task.DoTask();
					if (task.Bitmap != null)
					{
						_curImgList.Images.Add(task.Bitmap);
						item.ImageIndex = _curImgList.Images.Count - 1;
					}
				}
			}

			if (ensureVisible)
			{
				item.EnsureVisible();
			}

			if (select)
			{
				item.Selected = true;
			}

            return item;
        }

		/// <summary>
		/// Slots 0 to 3 are the fixed icons loaded in ThumbnailTaskHelper. A result with
		/// ForceSymbol set, or of any other type, gets -1 so a thumbnail is made for it.
		/// </summary>
		private int GetImageIndexFromResult(SearchResult result)
		{
			int imageIndex = -1;
			if (result != null && result.ForceSymbol == null)
			{
				if (result.ResultType == SearchResultType.NoneItem)
				{
					imageIndex = 0;
				}
				else if (result.ResultType == SearchResultType.Folder)
				{
					imageIndex = 1;
				}
				else if (result.ResultType == SearchResultType.Tag)
				{
					imageIndex = 2;
				}
				else if (result.ResultType == SearchResultType.Vocabulary)
				{
					imageIndex = 3;
				}
			}

			return imageIndex;
		}

		private void _thumbnailLoader_TaskFinished(Task task)
		{
			BrowserThumbTask thumbTask = task as BrowserThumbTask;

			// Ignores bitmaps that arrive after the loader was cancelled or replaced, and any from
			// an older rebuild whose ID no longer matches _taskID.
			if (_thumbnailLoader == null || _thumbnailLoader.Aborted || thumbTask == null || thumbTask.Bitmap == null || thumbTask.ID != _taskID)
			{
				return;
			}

			// An index past the end means the list now has fewer items than when the task was
			// made, so the bitmap is dropped.
			if (thumbTask.ListItemIndex >= Items.Count)
			{
				return;
			}
			_curImgList.Images.Add(thumbTask.Bitmap);
			Items[thumbTask.ListItemIndex].ImageIndex = _curImgList.Images.Count - 1;
			// Repaints only when the changed item is on screen.
			if (IsItemVisible(Items[thumbTask.ListItemIndex]))
			{ 
				Invalidate();
			}
		}

		/// <summary>
		/// Reuses CancelSearch to drop the finished worker and clear the Searching flag before
		/// notifying listeners.
		/// </summary>
		private void _thumbnailLoader_WorkFinished()
		{
			CancelSearch();

			if (ThumbnailsLoaded != null)
			{
				ThumbnailsLoaded(this, new EventArgs());
			}
		}
	}
}
