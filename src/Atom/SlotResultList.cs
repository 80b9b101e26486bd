/*
 * An atom that shows vocabulary search results for a slot in a child list, below a 55-pixel button
 * bar. Outside modify mode the bar holds back, forward and home buttons driven by a history stack.
 * Home pushes the configured Slot, back and forward move through the stack, and each navigation
 * reloads the list for the current slot. In modify mode those buttons are hidden and replaced by
 * delete and modify buttons, with multi-select on; delete removes selected slot-filler results
 * from the list. Selection changes reach subscribers only in Use, Design or None mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex.WinControls;

using TextConverter=PelteMex.Core.TextConverter;
using Res=PelteMex.AtlasCore.Atom.Res;

namespace PelteMex.Atom
{
	public class SlotResultList : AtomOpen
	{
		/// <summary>
		/// Raised with the inner list's sender and arguments when the selection changes, except in
		/// Modify mode or any mode other than Use, Design and None.
		/// </summary>
		public event DvListViewItemSelectionChangedEventHandler ItemSelectionChanged;

		#region Rendering
		private AtomSearchResultList _list;
		private Button _backBtn;
		private Button _forwardBtn;
		private Button _homeBtn;
		private Button _deleteBtn;
		private Button _modifyBtn;

		/// <summary>
		/// Back/forward history of displayed slots. Its StackChanged event updates button states,
		/// and PostNavigate reloads the list.
		/// </summary>
		private HistoryStack _searchStack;
		private ThemeSubClass _themeSubClass;

		/// <summary>
		/// Size of each bar button; its height is also the height of the bar above the list.
		/// </summary>
		private Size _btnSize = new Size(55, 55);

		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);
			if ((type & AtomTransformType.Size) != 0)
			{
				CalcRects();
			}
		}
		#endregion

		/// <summary>
		/// Slot currently displayed. After navigating, it can differ from Slot, which is the home
		/// slot.
		/// </summary>
		private string _curSlot;

		public DvListView.SelectedItemCollection SelectedItems
		{
			get
			{
				return _list.SelectedItems;
			}
		}

		/// <summary>
		/// Home slot searched by StartSearch and by the home button; the owner sets it.
		/// </summary>
		public string Slot
		{
			get;
			set;
		}

		public bool ShowSymbols
		{
			get;
			set;
		}

		public SlotSortType Sort
		{
			get;
			set;
		}

		/// <summary>
		/// Clamped to 1..5000: 0 becomes 1, 9000 becomes 5000 and 250 is kept. The default is 250.
		/// </summary>
		public int MaxResults
		{
			get
			{
				return _maxResults;
			}
			set
			{
				if (value < 1)
				{
					_maxResults = 1;
				}
				else if (value > 5000)
				{
					_maxResults = 5000;
				}
				else
				{
					_maxResults = value;
				}
			}
		}
		private int _maxResults = 250;

		#region Constructor/Destructor
		public SlotResultList(MainWindow mainWindow) : base(mainWindow)
		{
			// Same theme subclass as the buttons; OnDraw fills the background with it.
			_themeSubClass = Theme.Classes[Theme.Class.Edit].GetSubClass(new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0));

            Capabilities = Capability.None;

			_list = new AtomSearchResultList(MainWindow);
			_list.AddCapabilities(Capability.ModifySelectable);
			_list.Visible = true;
			_list.ListView.SearchType = SearchType.Vocabulary;
			_list.ListView.ItemSelectionChanged += _list_ItemSelectionChanged;
			AddChild(_list);

			_backBtn = new Button(MainWindow, new Rectangle(), Res.NavBack, null, SmartSymLayout.SymbolOnly);
			_backBtn.Capabilities = Capability.Selectable;
			_backBtn.SubClassId = new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0);			
			_backBtn.OnButtonSelect += _backBtn_OnButtonSelect;
			_backBtn.SuppressUsage = true;
			AddChild(_backBtn);

			_forwardBtn = new Button(MainWindow, new Rectangle(), Res.NavForward, null, SmartSymLayout.SymbolOnly);
			_forwardBtn.Capabilities = Capability.Selectable;
			_forwardBtn.SubClassId = new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0);			
			_forwardBtn.OnButtonSelect += _forwardBtn_OnButtonSelect;
			_forwardBtn.SuppressUsage = true;
			AddChild(_forwardBtn);

			_homeBtn = new Button(MainWindow, new Rectangle(), Res.Home, null, SmartSymLayout.SymbolOnly);
			_homeBtn.Capabilities = Capability.Selectable;
			_homeBtn.SubClassId = new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0);			
			_homeBtn.OnButtonSelect += _homeBtn_OnButtonSelect;
			_homeBtn.SuppressUsage = true;
			AddChild(_homeBtn);

			_deleteBtn = new Button(MainWindow, new Rectangle(), Res.DeleteRound, null, SmartSymLayout.SymbolOnly);
			_deleteBtn.Capabilities = Capability.Selectable | Capability.ModifySelectable;
			_deleteBtn.SubClassId = new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0);
			_deleteBtn.OnButtonSelect += _deleteBtn_OnButtonSelect;
			_deleteBtn.SuppressUsage = true;
			// The delete and modify buttons start hidden; OnModeChanged shows them in Modify mode.
			_deleteBtn.Visible = false;
			_deleteBtn.Enabled = false;
			AddChild(_deleteBtn);

			_modifyBtn = new Button(MainWindow, new Rectangle(), Res.Modify, null, SmartSymLayout.SymbolOnly);
			_modifyBtn.Capabilities = Capability.None;
			_modifyBtn.SubClassId = new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0);
			_modifyBtn.SuppressUsage = true;
			_modifyBtn.Visible = false;
			AddChild(_modifyBtn);

			_searchStack = new HistoryStack();
			_searchStack.StackChanged += _searchStack_StackChanged;
			_searchStack.PostNavigate += _searchStack_PostNavigate;
			// Called once by hand so the buttons start with consistent enabled states. With Slot
			// and _curSlot both null, String.Compare returns 0 and home starts disabled.
			_searchStack_StackChanged();
		}
		#endregion

		#region Search
		/// <summary>
		/// Empties the history and pushes the home slot. If Slot is null, nothing is pushed and the
		/// list keeps its old contents.
		/// </summary>
		public void StartSearch()
		{
			_searchStack.Clear();
			Home();
		}

		#region Search Stack Items
		/// <summary>
		/// History entry for one slot; the slot is fixed when the entry is constructed.
		/// </summary>
		public class SearchStackItem : HistoryStackItem
		{
			private string _slot;
			public string Slot
			{
				get 
				{
					return _slot;
				}
			}

			private SearchStackItem()
			{
			}

			public SearchStackItem(string slot)
			{
				_slot = slot;
			}
		}
		#endregion

		private string CurSlot()
		{
			SearchStackItem cur = _searchStack.CurrentItem as SearchStackItem;
			if (cur == null)
				return null;

			return cur.Slot;
		}

		/// <summary>
		/// Re-runs the current slot's search as the only history entry. If nothing has been shown
		/// yet, it only clears the history.
		/// </summary>
		public void Refresh()
		{
			_searchStack.Clear();
			SetSearch(_curSlot);
		}

		private void SetSearch(string slot)
		{
			if (slot == null)
			{
				return;
			}

			// _curSlot is set before the push so that any StackChanged handling already sees the
			// new slot.
			_curSlot = slot;
			_searchStack.Add(new SearchStackItem(slot));
			ShowSlot();
		}

		/// <summary>
		/// Fills the list with what the vocabulary search provider (the language manager's) finds
		/// for the current slot.
		/// </summary>
		private void ShowSlot()
		{
			_list.ListView.DoSearch(new SearchEntry(_curSlot));
		}

		private void Home()
		{
			SetSearch(Slot);
		}
		#endregion

		#region Rendering
		/// <summary>
		/// Layout for a 300x400 client area, for example: the list takes (0, 55) at 300x345, and
		/// back, forward and home sit at x 0, 55 and 110 across the top. In Modify mode, delete
		/// sits at 0 and modify at 55. Buttons of the other set keep their old bounds but are
		/// hidden.
		/// </summary>
		private void CalcRects()
		{
			_list.BoundingBox = new Rectangle(0, _btnSize.Height, ClientRect.Width, ClientRect.Height - _btnSize.Height);

			Rectangle rect = new Rectangle(0, 0, _btnSize.Width, _btnSize.Height);
			if (Mode != ApplicationMode.Modify)
			{
				_backBtn.BoundingBox = rect;
				rect.X += _btnSize.Width;
				_forwardBtn.BoundingBox = rect;
				rect.X += _btnSize.Width;
				_homeBtn.BoundingBox = rect;
			}
			else
			{
				_deleteBtn.BoundingBox = rect;
				rect.X += _btnSize.Width;
				_modifyBtn.BoundingBox = rect;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Runs after back or forward moves the stack: the list follows the stack's current item
		/// instead of pushing a new one.
		/// </summary>
		private void _searchStack_PostNavigate()
		{
			_curSlot = CurSlot();
			ShowSlot();
		}

		private void _searchStack_StackChanged()
		{
			_backBtn.Enabled = _searchStack.CanGoBack();
			_forwardBtn.Enabled = _searchStack.CanGoForward();

			// Home is disabled while the displayed slot already is the home slot.
			if (String.Compare(Slot, _curSlot) == 0)
			{
				_homeBtn.Enabled = false;
			}
			else
			{
				_homeBtn.Enabled = true;
			}
		}

		private void _homeBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			Home();
		}

		private void _forwardBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			_searchStack.Forward();
		}

		private void _backBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			_searchStack.Back();
		}

		/// <summary>
		/// Removes only selected items whose result is a slot-filler string or slot with an
		/// ISlotFiller object; other items stay. Items are collected first, so SelectedItems is not
		/// changed while it is enumerated. Removal affects the displayed list, and delete stays
		/// disabled until the selection changes again.
		/// </summary>
		private void _deleteBtn_OnButtonSelect(object sender, MouseEventArgs args)
		{
			if (_list.SelectedItems == null || _list.SelectedItems.Count <= 0)
			{
				return;
			}

			List<DvListViewItem> toDelete = new List<DvListViewItem>();
			foreach (DvListViewItem item in _list.SelectedItems)
			{
				SearchResult result = item.Tag as SearchResult;
                
				if (result != null && (result.ResultType == SearchResultType.SlotFillerString || result.ResultType == SearchResultType.SlotFillerSlot))
				{
					if (result.ResultObject is ISlotFiller)
					{
						toDelete.Add(item);
					}
				}
			}

			if (toDelete.Count > 0)
			{
				toDelete.Reverse();
				foreach (DvListViewItem item in toDelete)
				{
					_list.Items.Remove(item);
				}

				_deleteBtn.Enabled = false;
				_list.Invalidate();
			}
		}

		private void _list_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
		{
			// In Modify mode, delete is enabled when several items are selected, or when one is
			// selected whose result exists and is not NoneItem.
			if (Mode == ApplicationMode.Modify)
			{
				bool deleteEnabled;
				if (_list.SelectedItems.Count <= 0)
				{
					deleteEnabled = false;
				}
				else if (_list.SelectedItems.Count > 1)
				{
					deleteEnabled = true;
				}
				else
				{
					SearchResult result = _list.SelectedItems[0].Tag as SearchResult;
					if (result != null && result.ResultType != SearchResultType.NoneItem)
					{
						deleteEnabled = true;
					}
					else
					{
						deleteEnabled = false;
					}
				}

				_deleteBtn.Enabled = deleteEnabled;
			}

			// Any mode other than Use, Design and None stops here, so owners never act on
			// selections made for deleting.
			if (Mode != ApplicationMode.Use && Mode != ApplicationMode.Design && Mode != ApplicationMode.None)
			{
				return;
			}

			// Pass the Selected event on to the parent. This allows
			// this atom to function similar to a button.
			if (ItemSelectionChanged != null)
			{
				ItemSelectionChanged(sender, e);
			}
        }
		#endregion

		#region Event Handling and Drawing Overidables
		protected override void OnDraw(AtomDC dc)
		{
			_themeSubClass.Draw(dc, LocalRect);
		}

		public override void OnActivate(bool bActivate)
		{
			// Deactivation cancels a running search. Activation does nothing here; the owner
			// starts searches.
			if (!bActivate)
			{
				_list.ListView.CancelSearch();
			}
		}

		public override void OnModeChanged(ApplicationMode oldMode, ApplicationMode newMode)
		{
			if (newMode == ApplicationMode.Modify)
			{
				_backBtn.Visible = false;
				_forwardBtn.Visible = false;
				_homeBtn.Visible = false;
				
				_deleteBtn.Visible = true;
				_modifyBtn.Visible = true;

				// Multi-select is on only in Modify mode, so several results can be deleted at
				// once.
				_list.ListView.ForceMultiSelect = _list.ListView.MultiSelect = true;
			}
			else
			{
				_backBtn.Visible = true;
				_forwardBtn.Visible = true;
				_homeBtn.Visible = true;

				_deleteBtn.Visible = false;
				_modifyBtn.Visible = false;

				_list.ListView.ForceMultiSelect = _list.ListView.MultiSelect = false;
			}

			// Layout is recomputed because CalcRects places a different button set for each mode.
			CalcRects();
		}
		#endregion

		#region IDisposable
		private bool _disposed = false;
		protected override void Dispose(bool disposing)
		{
			// Base disposal runs first, then each button and the list are disposed once and
			// cleared.
			base.Dispose(disposing);
			if (!_disposed)
			{
				if (disposing)
				{
					if (_homeBtn != null)
					{
						_homeBtn.Dispose();
						_homeBtn = null;
					}
					if (_forwardBtn != null)
					{
						_forwardBtn.Dispose();
						_forwardBtn = null;
					}
					if (_backBtn != null)
					{
						_backBtn.Dispose();
						_backBtn = null;
					}
					if (_deleteBtn != null)
					{
						_deleteBtn.Dispose();
						_deleteBtn = null;
					}
					if (_modifyBtn != null)
					{
						_modifyBtn.Dispose();
						_modifyBtn = null;
					}
					if (_list != null)
					{
						_list.Dispose();
						_list = null;
					}
				}
				_disposed = true;
			}
		}
		#endregion

		#region AtomSerializer object overideables
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// Copies only the base atom's state, and only from another SlotResultList.
			SlotResultList sourceObj = sourceAtom as SlotResultList;
			if (sourceObj == null)
				return;
			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

		}
		#endregion
	}
}
