using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Charity;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.WinControls;
using SearchEntry = PelteMex.LWData.SearchEntry;
using SearchResult = PelteMex.LWData.SearchResult;
using SearchResultType = PelteMex.LWData.SearchResultType;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Base of the browsers (symbols, pages, words): a tool bar with back, forward, home and a
	/// search box, a result list, and a task panel beside it. The tasks are the items that the
	/// Add...Tasks hooks put into a menu for the current selection; the same menu opens on a right
	/// click in the list. Each place visited is kept so that back and forward return to it.
	/// </summary>
	public abstract class BrowserCtrlBase : UserControl
	{
		/// <summary>
		/// A place visited: going back or forward shows its results again.
		/// </summary>
		private class SearchStackItem : HistoryStackItem
		{
			private BrowserCtrlBase _browser;
			private SearchEntry _entry;

			public SearchStackItem(BrowserCtrlBase browser, SearchEntry entry)
			{
				_browser = browser;
				_entry = entry;
			}

			public override void Restore()
			{
				_browser.SetSearch(_entry, false);
			}
		}

		public delegate void SearchChangedHandler(SearchEntry entry);

		/// <summary>
		/// Raised each time the list shows another place or search.
		/// </summary>
		public event SearchChangedHandler SearchChanged;
		public event DvListViewItemSelectionChangedEventHandler ItemSelectionChanged;
		/// <summary>
		/// Raised when a selectable browser's object (not a folder or tag) is double-clicked or
		/// chosen with Enter.
		/// </summary>
		public event EventHandler ItemDoubleClick;

		protected WinSearchResultList _searchResultList;
		/// <summary>
		/// The results that Cut or Copy took, for a later paste; _copy tells which of the two.
		/// </summary>
		protected List<SearchResult> _copyList;
		protected bool _copy;
		/// <summary>
		/// The folder or tag that Cut or Copy took the results from.
		/// </summary>
		protected TagCore _copyTagCore;

		private SearchEntry _searchEntry;
		private HistoryStack _searchStack;
		private ToolStrip _toolBar;
		private ToolStripButton _backBtn;
		private ToolStripButton _forwardBtn;
		private ToolStripTextBox _searchBox;
		private ToolStripButton _taskPanelBtn;
		private SplitContainer _splitter;
		private Control _taskPanel;
		private bool _hideTaskPanel;
		private bool _showTaskButton = true;
		/// <summary>
		/// The task menu being built, which AddFoldersToMenu and AddTagsToMenu add to.
		/// </summary>
		private ContextMenuStrip _taskMenu;

		protected BrowserCtrlBase()
			: this(null)
		{
		}

		protected BrowserCtrlBase(AppMngr appMngr)
		{
			AppManager = appMngr;
			_searchStack = new HistoryStack();
			_searchStack.StackChanged += UpdateNavButtons;
			InitializeComponent();

			_taskPanel = CreateTaskPanel();
			if (_taskPanel != null)
			{
				_taskPanel.Dock = DockStyle.Fill;
				_splitter.Panel1.Controls.Add(_taskPanel);
			}
			UpdateTaskPanel();
			UpdateNavButtons();

			_searchResultList.ListView.ItemSelectionChanged += _searchResultList_ItemSelectionChanged;
			_searchResultList.ListView.MouseDoubleClick += ListView_MouseDoubleClick;
			_searchResultList.ListView.MouseUp += ListView_MouseUp;
			_searchResultList.ListView.KeyDown += ListView_KeyDown;
		}

		#region Properties

		/// <summary>
		/// The browser's folders; none of the browsers has one of its own.
		/// </summary>
		public abstract TagManager FolderManager { get; }

		public AppMngr AppManager { get; set; }

		/// <summary>
		/// Whether the browser picks objects for its owner: a double-click on one raises
		/// ItemDoubleClick.
		/// </summary>
		public bool IsSelectable { get; set; }

		/// <summary>
		/// Set when the owner opens its own place, so loading the control does not go home.
		/// </summary>
		public bool SuppressNavOnLoad { get; set; }

		/// <summary>
		/// Selects the first result each time the list is filled.
		/// </summary>
		public bool SelectAfterPopulate { get; set; }

		/// <summary>
		/// Moves the focus into the list each time it is filled.
		/// </summary>
		public bool FocusListOnLoad { get; set; }

		/// <summary>
		/// Searches typed into the box find objects only, not tags.
		/// </summary>
		public bool SuppressTags { get; set; }

		public bool HideTaskPanel
		{
			get { return _hideTaskPanel; }
			set
			{
				_hideTaskPanel = value;
				UpdateTaskPanel();
			}
		}

		/// <summary>
		/// Whether the tool bar offers the button that shows and hides the task panel.
		/// </summary>
		public bool ShowTaskButton
		{
			get { return _showTaskButton; }
			set
			{
				_showTaskButton = value;
				UpdateTaskPanel();
			}
		}

		public int SplitterDistance
		{
			get { return _splitter.SplitterDistance; }
			set { _splitter.SplitterDistance = value; }
		}

		public DockStyle ToolBarDock
		{
			get { return _toolBar.Dock; }
			set { _toolBar.Dock = value; }
		}

		public View View
		{
			get { return _searchResultList.ListView.View; }
			set
			{
				_searchResultList.ListView.View = value;
				_searchResultList.ListView.RegenerateImages();
			}
		}

		public bool MultiSelect
		{
			get { return _searchResultList.ListView.MultiSelect; }
			set { _searchResultList.ListView.MultiSelect = value; }
		}

		public bool ShowNoneItem
		{
			get { return _searchResultList.ListView.ShowNoneItem; }
			set { _searchResultList.ListView.ShowNoneItem = value; }
		}

		public Size LargeImageSize
		{
			get { return _searchResultList.ListView.LargeImgSize; }
			set { _searchResultList.ListView.LargeImgSize = value; }
		}

		public Size SmallImageSize
		{
			get { return _searchResultList.ListView.SmallImgSize; }
			set { _searchResultList.ListView.SmallImgSize = value; }
		}

		public DvListView.ListViewItemCollection LvItems
		{
			get { return _searchResultList.ListView.Items; }
		}

		/// <summary>
		/// The selected item when exactly one is selected, else null.
		/// </summary>
		public DvListViewItem LvCurrentItem
		{
			get
			{
				DvListView.SelectedItemCollection selected = _searchResultList.ListView.SelectedItems;
				return selected.Count == 1 ? selected[0] : null;
			}
		}

		/// <summary>
		/// The results of the selected items, or null when nothing is selected.
		/// </summary>
		public SearchResult[] CurrentItems
		{
			get
			{
				DvListView.SelectedItemCollection selected = _searchResultList.ListView.SelectedItems;
				if (selected.Count == 0)
					return null;
				List<SearchResult> results = new List<SearchResult>();
				for (int i = 0; i < selected.Count; i++)
				{
					SearchResult result = selected[i].Tag as SearchResult;
					if (result != null)
						results.Add(result);
				}
				return results.Count > 0 ? results.ToArray() : null;
			}
		}

		#endregion Properties

		#region Navigation

		protected void SetSearchType(SearchType type)
		{
			_searchResultList.ListView.SearchType = type;
		}

		/// <summary>
		/// Shows the top level: the folders of the browser's kind, or its tags when it has none.
		/// </summary>
		public void Home()
		{
			SetSearch(new SearchEntry(SearchEntryType.TopLevel), true);
		}

		/// <summary>
		/// Forgets the places visited, so Back cannot leave the place shown next.
		/// </summary>
		public void ClearHistory()
		{
			_searchStack.Clear();
		}

		public void OpenSearch(string searchTerm)
		{
			_searchBox.Text = searchTerm;
			SetSearch(new SearchEntry(searchTerm, false, SuppressTags), true);
		}

		public void OpenFolder(TagCore folder)
		{
			SetSearch(new SearchEntry(folder, true, false), true);
		}

		/// <summary>
		/// Opens a folder, tag or browser result; other results are left alone.
		/// </summary>
		public void OpenFolder(SearchResult result)
		{
			if (result == null || result.ResultObject == null)
				return;
			if (result.ResultType == SearchResultType.Folder)
				SetSearch(new SearchEntry(result.ResultObject, true, false), true);
			else if (result.ResultType == SearchResultType.Tag)
				SetSearch(new SearchEntry(result.ResultObject, false, false), true);
			else if (result.ResultType == SearchResultType.Browser)
				SetSearch(new SearchEntry((SearchProvider)result.ResultObject), true);
		}

		/// <summary>
		/// The Open task: opens the one selected folder or tag.
		/// </summary>
		protected void OpenFolder(object sender, EventArgs e)
		{
			SearchResult[] items = CurrentItems;
			if (items != null && items.Length == 1)
				OpenFolder(items[0]);
		}

		/// <summary>
		/// Selects the item of that object when the list holds it.
		/// </summary>
		/// <summary>
		/// Selects the object's row as TrySelectItem(object) does, then moves the focus into the
		/// list when asked.
		/// </summary>
		public bool TrySelectItem(object resultObject, bool focusList)
		{
			bool found = TrySelectItem(resultObject);
			if (found && focusList)
				_searchResultList.Focus();
			return found;
		}

		/// <summary>
		/// Adds one result to the list shown, as the list's own AddItem does.
		/// </summary>
		protected DvListViewItem AddItem(SearchResult result, bool select, bool ensureVisible)
		{
			return _searchResultList.ListView.AddItem(result, select, ensureVisible);
		}

		public bool TrySelectItem(object resultObject)
		{
			DvListView list = _searchResultList.ListView;
			for (int i = 0; i < list.Items.Count; i++)
			{
				SearchResult result = list.Items[i].Tag as SearchResult;
				if (result != null && result.ResultObject != null && result.ResultObject.Equals(resultObject))
				{
					list.SelectedItems.Clear();
					list.Items[i].Selected = true;
					list.Items[i].Focused = true;
					list.EnsureVisible(i);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The folder or tag shown when the list shows one of that kind, else null.
		/// </summary>
		protected object GetCurrentLocation(SearchEntryType type)
		{
			return (_searchEntry != null && _searchEntry.Type == type) ? _searchEntry.Record : null;
		}

		public bool GetCurrentLocation(SearchEntryType type, ref object location)
		{
			location = GetCurrentLocation(type);
			return location != null;
		}

		/// <summary>
		/// The folder or tag the list shows, or null at the top or in a search.
		/// </summary>
		protected TagCore GetCurrentTagCore()
		{
			return (_searchEntry != null) ? _searchEntry.Record as TagCore : null;
		}

		/// <summary>
		/// Shows the results of an entry; addToStack is false when going back or forward, so the
		/// history keeps its place.
		/// </summary>
		protected void SetSearch(SearchEntry entry, bool addToStack)
		{
			_searchEntry = entry;
			if (addToStack)
				_searchStack.Add(new SearchStackItem(this, entry));
			PopulateItemList();
			if (SearchChanged != null)
				SearchChanged(entry);
		}

		/// <summary>
		/// Shows the current place again, as after an edit of what it holds.
		/// </summary>
		public override void Refresh()
		{
			// What was chosen stays chosen: Mono refreshes a control each time it is enabled or
			// disabled, as a modal dialog opened from the browser does to its window.
			SearchResult[] chosen = CurrentItems;
			PopulateItemList();
			if (chosen != null)
			{
				DvListView list = _searchResultList.ListView;
				list.SelectedItems.Clear();
				for (int i = 0; i < list.Items.Count; i++)
				{
					SearchResult result = list.Items[i].Tag as SearchResult;
					if (result != null && result.ResultObject != null && Array.Exists(chosen, c => result.ResultObject.Equals(c.ResultObject)))
						list.Items[i].Selected = true;
				}
			}
			base.Refresh();
		}

		private void PopulateItemList()
		{
			if (_searchEntry == null)
				return;
			SearchResultList list = _searchResultList.ListView;
			list.DoSearch(_searchEntry);
			if (SelectAfterPopulate && list.Items.Count > 0)
			{
				list.Items[0].Selected = true;
				list.Items[0].Focused = true;
			}
			if (FocusListOnLoad)
				_searchResultList.Focus();
			UpdateTasks();
		}

		private void UpdateNavButtons()
		{
			_backBtn.Enabled = _searchStack.CanGoBack();
			_forwardBtn.Enabled = _searchStack.CanGoForward();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!SuppressNavOnLoad && _searchEntry == null)
				Home();
			// A browser on a form stops filling in thumbnails when the form closes.
			Form form = FindForm();
			if (form != null)
				form.FormClosing += delegate { _searchResultList.ListView.CancelSearch(); };
		}

		#endregion Navigation

		#region Tasks

		/// <summary>
		/// The name of the browser's objects, as in the title of its tasks.
		/// </summary>
		protected virtual string ObjectName()
		{
			return "Item";
		}

		/// <summary>
		/// The panel that shows the tasks beside the list, or null for none.
		/// </summary>
		protected virtual Control CreateTaskPanel()
		{
			return null;
		}

		protected virtual void AddStaticTasks(ContextMenuStrip menu) { }
		protected virtual void AddSingleObjectTasks(ContextMenuStrip menu) { }
		protected virtual void AddSingleFolderTasks(ContextMenuStrip menu) { }
		protected virtual void AddSingleTagTasks(ContextMenuStrip menu) { }
		protected virtual void AddMultipleObjectTasks(ContextMenuStrip menu) { }
		protected virtual void AddMultipleFolderTasks(ContextMenuStrip menu) { }
		protected virtual void AddMultipleObjectAndFolderTasks(ContextMenuStrip menu) { }
		protected virtual void AddNavigationTasks(ContextMenuStrip menu) { }

		/// <summary>
		/// The tasks for the current selection: those of the place first, then those of what is
		/// selected, by kind and count, then the places to go to from it.
		/// </summary>
		protected ContextMenuStrip BuildTaskMenu()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			_taskMenu = menu;
			menu.Items.Add(new ToolStripSeparator { Text = ObjectName() + " Tasks" });
			AddStaticTasks(menu);
			SearchResult[] items = CurrentItems;
			if (items == null)
				return menu;
			int folders = 0, tags = 0;
			foreach (SearchResult item in items)
			{
				if (item.ResultType == SearchResultType.Folder)
					folders++;
				else if (item.ResultType == SearchResultType.Tag)
					tags++;
			}
			if (items.Length == 1)
			{
				if (folders == 1)
					AddSingleFolderTasks(menu);
				else if (tags == 1)
					AddSingleTagTasks(menu);
				else
					AddSingleObjectTasks(menu);
			}
			else if (folders == items.Length)
				AddMultipleFolderTasks(menu);
			else if (folders == 0 && tags == 0)
				AddMultipleObjectTasks(menu);
			else
				AddMultipleObjectAndFolderTasks(menu);
			AddNavigationTasks(menu);
			return menu;
		}

		private void UpdateTasks()
		{
			BrowserTaskPanel panel = _taskPanel as BrowserTaskPanel;
			if (panel != null && !_hideTaskPanel)
				panel.AddControls(BuildTaskMenu());
		}

		/// <summary>
		/// Adds to the task menu being built the folders (categories) that hold the result, each
		/// opening that folder.
		/// </summary>
		protected void AddFoldersToMenu(SearchResult result)
		{
			Sense sense = GetSense(result);
			List<TagCore> folders = new List<TagCore>();
			if (sense != null && sense.Tags != null)
				foreach (Tag tag in sense.Tags)
					if (tag.TagCore != null && tag.TagCore.TagClass == TagBoss.Instance.CategoryTagClass)
						folders.Add(tag.TagCore);
			AddOpenItems("Folders", folders, true);
		}

		/// <summary>
		/// Adds to the task menu being built the tags that all the results share, each opening
		/// that tag.
		/// </summary>
		protected void AddTagsToMenu(SearchResult[] results)
		{
			List<TagCore> tags = GetCommonTagCoreList(results);
			tags.RemoveAll(delegate(TagCore tagCore) { return tagCore.TagClass == TagBoss.Instance.CategoryTagClass; });
			AddOpenItems("Tags", tags, false);
		}

		private void AddOpenItems(string title, List<TagCore> tagCores, bool asFolders)
		{
			if (_taskMenu == null || tagCores.Count == 0)
				return;
			_taskMenu.Items.Add(new ToolStripSeparator { Text = title });
			foreach (TagCore tagCore in tagCores)
			{
				TagCore target = tagCore;
				_taskMenu.Items.Add(target.DisplayName, asFolders ? Resources.openHS : Resources.Tag16,
					delegate { SetSearch(new SearchEntry(target, asFolders, false), true); });
			}
		}

		/// <summary>
		/// The tags found on the senses of every one of the results; empty when there are none.
		/// </summary>
		protected List<TagCore> GetCommonTagCoreList(SearchResult[] results)
		{
			List<TagCore> common = null;
			foreach (SearchResult result in results ?? new SearchResult[0])
			{
				Sense sense = GetSense(result);
				List<TagCore> tags = new List<TagCore>();
				if (sense != null && sense.Tags != null)
					foreach (Tag tag in sense.Tags)
						if (tag.TagCore != null && !tags.Contains(tag.TagCore))
							tags.Add(tag.TagCore);
				if (common == null)
					common = tags;
				else
					common.RemoveAll(delegate(TagCore tagCore) { return !tags.Contains(tagCore); });
			}
			return common ?? new List<TagCore>();
		}

		private static Sense GetSense(SearchResult result)
		{
			if (result == null)
				return null;
			if (result.ResultSense != null)
				return result.ResultSense;
			return result.ResultSymbol != null ? result.ResultSymbol.DefaultSense : null;
		}

		/// <summary>
		/// The Cut task: the selection is moved by a later paste.
		/// </summary>
		protected void Cut(object sender, EventArgs e)
		{
			TakeSelection(false);
		}

		/// <summary>
		/// The Copy task: the selection is copied by a later paste.
		/// </summary>
		protected void Copy(object sender, EventArgs e)
		{
			TakeSelection(true);
		}

		/// <summary>
		/// The Paste task: a browser that takes what Cut or Copy took puts it at its current place.
		/// </summary>
		protected virtual void Paste(object sender, EventArgs e) { }

		/// <summary>
		/// Deletes one selected object (the Delete key), in a browser that can.
		/// </summary>
		protected virtual void DeleteItem(object obj) { }

		/// <summary>
		/// The Delete task: each selected object is deleted, then the list is shown again.
		/// </summary>
		protected void Delete(object sender, EventArgs e)
		{
			SearchResult[] items = CurrentItems;
			if (items == null)
				return;
			foreach (SearchResult item in items)
				DeleteItem(item.ResultObject);
			Refresh();
		}

		/// <summary>
		/// The New Category task: a category tag with the name the user gives.
		/// </summary>
		protected void NewCategory(object sender, EventArgs e)
		{
			string name, error;
			using (StringRequest request = new StringRequest())
			{
				if (!request.GetText("New Category", "Category name:", "New Category", out name))
					return;
			}
			if (!NameValidator.NameIsValid(NameValidator.Type.TagCore, name, "Category", out error))
			{
				MessageBox.Show(error, "New Category");
				return;
			}
			TagBoss.Instance.CreateTagCore(name, TagTypeEnum.Category).IsEditable = true;
			Refresh();
		}

		private void TakeSelection(bool copy)
		{
			SearchResult[] items = CurrentItems;
			if (items == null)
				return;
			_copyList = new List<SearchResult>(items);
			_copyTagCore = GetCurrentTagCore();
			_copy = copy;
			UpdateTasks();
		}

		#endregion Tasks

		#region View settings

		/// <summary>
		/// The view last chosen in this browser, where it keeps one.
		/// </summary>
		public virtual bool LoadViewSetting(out View view)
		{
			view = View.LargeIcon;
			return false;
		}

		protected virtual void SaveViewSetting(View view)
		{
		}

		protected bool LoadViewSetting(string settingName, out View view)
		{
			view = View.LargeIcon;
			string value = (LWDataManager.DesignSettings != null) ? LWDataManager.DesignSettings.GetString(settingName, null) : null;
			return !string.IsNullOrEmpty(value) && Enum.TryParse(value, out view);
		}

		protected void SaveViewSetting(string settingName, View view)
		{
			if (LWDataManager.DesignSettings != null)
				LWDataManager.DesignSettings.SetString(settingName, view.ToString());
		}

		private void OnViewChosen(View view)
		{
			View = view;
			SaveViewSetting(view);
		}

		#endregion View settings

		#region List events

		protected void _searchResultList_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
		{
			UpdateTasks();
			if (ItemSelectionChanged != null)
				ItemSelectionChanged(this, e);
		}

		/// <summary>
		/// Folders, tags and browsers open; an object is chosen in a selectable browser.
		/// </summary>
		private void ChooseCurrentItem()
		{
			SearchResult[] items = CurrentItems;
			if (items == null || items.Length != 1)
				return;
			SearchResultType type = items[0].ResultType;
			if (type == SearchResultType.Folder || type == SearchResultType.Tag || type == SearchResultType.Browser)
				OpenFolder(items[0]);
			else if (IsSelectable && ItemDoubleClick != null)
				ItemDoubleClick(this, EventArgs.Empty);
		}

		private void ListView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ChooseCurrentItem();
		}

		private void ListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				ChooseCurrentItem();
			else if (e.KeyCode == Keys.Back)
				_searchStack.Back();
			else if (e.KeyCode == Keys.Delete)
				Delete(this, EventArgs.Empty);
			else if (e.Control && e.KeyCode == Keys.X)
				Cut(this, EventArgs.Empty);
			else if (e.Control && e.KeyCode == Keys.C)
				Copy(this, EventArgs.Empty);
			else if (e.Control && e.KeyCode == Keys.V)
				Paste(this, EventArgs.Empty);
		}

		private void ListView_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			ContextMenuStrip menu = BuildTaskMenu();
			// The title line is for the task panel; the menu shows the tasks alone.
			menu.Items.RemoveAt(0);
			if (menu.Items.Count > 0)
				menu.Show(_searchResultList, e.Location);
		}

		#endregion List events

		private void UpdateTaskPanel()
		{
			bool hide = _hideTaskPanel || _taskPanel == null;
			_splitter.Panel1Collapsed = hide;
			_taskPanelBtn.Visible = _showTaskButton && _taskPanel != null;
			_taskPanelBtn.Image = hide ? Resources.Tool_panel_open : Resources.Tool_panel_close;
			if (!hide)
				UpdateTasks();
		}

		private void DoSearchBox()
		{
			string text = _searchBox.Text.Trim();
			if (text.Length > 0)
				SetSearch(new SearchEntry(text, false, SuppressTags), true);
		}

		private void InitializeComponent()
		{
			_backBtn = new ToolStripButton("Back", Resources.browser_nav_back, delegate { _searchStack.Back(); });
			_forwardBtn = new ToolStripButton("Forward", Resources.browser_nav_forward, delegate { _searchStack.Forward(); });
			ToolStripButton homeBtn = new ToolStripButton("Home", Resources.browser_nav_home, delegate { Home(); });
			_searchBox = new ToolStripTextBox();
			_searchBox.Size = new Size(160, 25);
			// the tool bar lays the box out at its text box's preferred width, which Mono gives as 0
			// for an empty box whatever size is set
			_searchBox.TextBox.MinimumSize = new Size(160, 0);
			_searchBox.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) DoSearchBox(); };
			ToolStripButton searchBtn = new ToolStripButton("Search", Resources.Search, delegate { DoSearchBox(); });
			ToolStripDropDownButton viewBtn = new ToolStripDropDownButton("Views");
			viewBtn.DropDownItems.Add("Large Icons", null, delegate { OnViewChosen(View.LargeIcon); });
			viewBtn.DropDownItems.Add("List", null, delegate { OnViewChosen(View.List); });
			viewBtn.DropDownItems.Add("Details", null, delegate { OnViewChosen(View.Details); });
			_taskPanelBtn = new ToolStripButton("Tasks", null, delegate { HideTaskPanel = !HideTaskPanel; });
			foreach (ToolStripButton button in new ToolStripButton[] { _backBtn, _forwardBtn, homeBtn, searchBtn, _taskPanelBtn })
				button.DisplayStyle = ToolStripItemDisplayStyle.Image;

			_toolBar = new ToolStrip();
			_toolBar.GripStyle = ToolStripGripStyle.Hidden;
			_toolBar.Dock = DockStyle.Top;
			_toolBar.Items.AddRange(new ToolStripItem[] { _backBtn, _forwardBtn, homeBtn, new ToolStripSeparator(), _searchBox, searchBtn, new ToolStripSeparator(), viewBtn, _taskPanelBtn });

			_searchResultList = new WinSearchResultList();
			_searchResultList.Dock = DockStyle.Fill;
			_splitter = new SplitContainer();
			_splitter.Dock = DockStyle.Fill;
			_splitter.FixedPanel = FixedPanel.Panel1;
			_splitter.Panel2.Controls.Add(_searchResultList);

			SuspendLayout();
			Controls.Add(_splitter);
			Controls.Add(_toolBar);
			Size = new Size(600, 400);
			ResumeLayout(false);
		}
	}
}
