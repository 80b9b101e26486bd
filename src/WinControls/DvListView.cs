/*
 * A list view that paints itself onto a graphics surface supplied by an IControlHost, with
 * Details, List, SmallIcon, LargeIcon and Tile layouts. Items, columns and selections live in
 * nested collections that call back into the owning view through OnItemAdded, OnItemRemoved and
 * OnItemSelfSelected, so the view can recompute layout, shift stored selected indices and request
 * repaints. SetClientRects derives the header and content rectangles, line height, row and column
 * counts and scroll ranges, and pushes the ranges to the host. Scroll changes come back through
 * ScrollPosition and InternalSetScrollPosition, which map them to _TopItem, _HScrollX or _VScrollY
 * depending on the view. OnDraw paints background, header and items, each clipped to its own
 * rectangle, and multiplies layout coordinates by an integer scale, optionally through a double
 * buffer. BeginUpdate suspends layout and invalidation until EndUpdate recomputes layout and
 * repaints once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using PelteMex.Core;

namespace PelteMex.WinControls
{
	/// <summary>
	/// Layout fields hold unscaled pixel values relative to the bounding box origin; the drawing
	/// scale is applied only inside the drawing methods, through WinControl.GetScaledRect and
	/// scaled fonts and pens.
	/// </summary>
	public class DvListView: HostedControlBase
	{
		#region Fields
		/// <summary>
		/// Default horizontal cell spacing per view. The constructor copies these into
		/// _ColumnSpacing, and the ColumnSpacing setter restores them for non-positive values.
		/// LARGEICON_SPACING is also the vertical space that CalcLineHeight adds to the large image
		/// height.
		/// </summary>
		private const int LARGEICON_SPACING = 43;
		private const int TILE_SPACING = 168;
		private const int SMALLICON_SPACING = 160;
		private const int LIST_SPACING = 160;

		/// <summary>
		/// Height in pixels of one line of items, recomputed by CalcLineHeight on every layout and
		/// paint; every row, column and scroll calculation divides by it.
		/// </summary>
		public int _ItemHeight;
		/// <summary>
		/// Items per row in the icon and tile views; in List view it holds the number of item
		/// columns needed to show every item.
		/// </summary>
		public int _ItemColumns;
		/// <summary>
		/// Width of one item cell in the List, SmallIcon, LargeIcon and Tile views, taken from
		/// ColumnSpacing; LargeIcon adds the large image width.
		/// </summary>
		public int _ItemColWidth;
		/// <summary>
		/// Area below the header where items are drawn, in unscaled coordinates; hit testing and
		/// visibility checks are measured from its top-left corner.
		/// </summary>
		public Rectangle _ContentRect;
		/// <summary>
		/// _HScrollX is a pixel offset in Details view but a whole item-column number in List view.
		/// _VScrollY is a pixel offset used only by the icon and tile views.
		/// </summary>
		public int _HScrollX, _VScrollY;
		/// <summary>
		/// Index of the first item drawn in Details view; a List view horizontal scroll also sets
		/// it to the first index of the leftmost visible column.
		/// </summary>
		public int _TopItem;

		protected int _BorderWidth;
		protected int _HdrHeight;
		/// <summary>
		/// In List view, the number of items stacked in each column; in the icon and tile views,
		/// the total number of item lines.
		/// </summary>
		protected int _ItemRows;
		/// <summary>
		/// Spacing per view, indexed by the integer value of the View enum.
		/// </summary>
		protected int [] _ColumnSpacing;
		/// <summary>
		/// Sum of all column widths, set by CalcTotalWidth; it drives the Details horizontal scroll
		/// range and the row width.
		/// </summary>
		protected int _TotalWidth;
		/// <summary>
		/// Bounding box inset on every side by the border width plus one pixel.
		/// </summary>
		protected Rectangle _clientRect;
		/// <summary>
		/// Column header strip; its height is zero outside Details view or when the header style is
		/// None.
		/// </summary>
		protected Rectangle _HdrRect;
		/// <summary>
		/// Set by BeginUpdate and cleared by EndUpdate. While set, SetClientRects and both
		/// Invalidate overloads return immediately.
		/// </summary>
		protected bool _drawingSuspended;
		protected bool _NoHScroll;
		/// <summary>
		/// Checked with _animator only by OnMouseDoubleClick, which stops a started animation and
		/// releases host capture before handling the double click.
		/// </summary>
		protected bool _dragScroll;
		protected Dragimator _animator;

		protected ItemActivation _Activation;
		protected ListViewAlignment _Alignment;
		protected bool _AllowColumnReorder;
		protected bool _AutoArrange;
		protected Color _BackColor;
		protected Color _BackStripeColor;
		protected ImageLayout _BackgroundImageLayout;
		protected bool _BackgroundImageTiled;
		protected Color _BorderColor;
		protected BorderStyle _BorderStyle;
		protected bool _CheckBoxes;
		protected ListView.CheckedIndexCollection _CheckedIndices;
		protected ListView.CheckedListViewItemCollection _CheckedItems;
		protected ColumnHeaderCollection _Columns;
		/// <summary>
		/// Created on first paint when DoubleBuffered is on, resized when the scaled size changes,
		/// and dropped whenever DoubleBuffered is assigned.
		/// </summary>
		private DoubleBuffer _doubleBuffer;
		protected bool _DoubleBuffered;
		protected DvListViewItem _FocusedItem;
		protected Font _Font;
		protected Color _ForeColor;
		protected bool _FullRowSelect;
		protected bool _GridLines;
		protected Color _GridColor;
		protected ListViewGroupCollection _Groups;
		protected ColumnHeaderStyle _HeaderStyle;
		protected bool _HideSelection;
		protected bool _HotTracking;
		protected bool _HoverSelection;
		protected ListViewItemCollection _Items;
		protected bool _LabelEdit;
		protected bool _LabelWrap;
		protected DvImageList _LargeImageList;
		protected IComparer _ListViewItemSorter;
		protected bool _MultiSelect;
		/// <summary>
		/// When set, clicks toggle selection without the Ctrl key, and a double click selects the
		/// item under the pointer.
		/// </summary>
		protected bool _ForceMultiSelect;
		/// <summary>
		/// Floor applied to _ItemHeight at the end of CalcLineHeight; the MinLineHeight setter can
		/// derive it from item fonts.
		/// </summary>
		protected int _MinLineHeight;
		protected bool _OwnerDraw;
		protected Padding _Padding;
		protected bool _RightToLeftLayout;
		protected bool _Scrollable;
		protected bool _ScrollableColumns;
		protected SelectedIndexCollection _SelectedIndices;
		protected SelectedItemCollection _SelectedItems;
		/// <summary>
		/// Selection colors; items drawn while the host lacks focus use _SelectUnfocusBgColor as
		/// background and keep their own foreground color.
		/// </summary>
		protected Color _SelectFgColor, _SelectBgColor, _SelectUnfocusBgColor;
		protected bool _ShowGroups;
		protected bool _ShowItemToolTips;
		protected DvImageList _SmallImageList;
		protected SortOrder _Sorting;
		protected ImageList _StateImageList;
		protected Size _TileSize;
		protected View _View;
		protected int _VirtualListSize;
		protected bool _VirtualMode;

		// Custom control attribute
		protected DvListViewItem _dragItem;
		/// <summary>
		/// A SystemInformation.DragSize rectangle centred on the mouse-down point; the item drag
		/// starts once the pointer leaves it.
		/// </summary>
		protected Rectangle _dragStartRect;
		/// <summary>
		/// Item under the pointer, passed to item drawing as the Hot state; a change of item
		/// repaints the whole control.
		/// </summary>
		private DvListViewItem _hoverItem;
		/// <summary>
		/// Set only while EnableScroll runs. If that call leads back into SetClientRects, the inner
		/// call refreshes the rectangles and returns before recomputing scroll ranges, which ends
		/// the recursion.
		/// </summary>
		private bool _inSetClientRects;
		#endregion


		protected Size DefaultSize;

		/// <summary>
		/// Raised once for every OnItemSelfSelected call that reaches the selection lists, followed
		/// by SelectedIndexChanged.
		/// </summary>
		public event DvListViewItemSelectionChangedEventHandler ItemSelectionChanged;
		public event EventHandler SelectedIndexChanged;

		#region Events
		public event MouseEventHandler MouseDoubleClick;
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseMove;
		public event MouseEventHandler MouseUp;
		public event KeyEventHandler KeyDown;
		public event KeyEventHandler KeyUp;
		public event KeyPressEventHandler KeyPress;

		public event QueryContinueDragEventHandler QueryContinueDrag;
		public event GiveFeedbackEventHandler GiveFeedback;
		public event EventHandler DragLeave;
		public event DragEventHandler DragEnter;
		public event DragEventHandler DragOver;
		public event DragEventHandler DragDrop;
		public event ItemDragEventHandler ItemDrag;
		#endregion

		private DvListView(): base(null)
		{
		}

		/// <summary>
		/// The item, column and selection collections all receive this instance as owner, so their
		/// changes call back into it. The view starts in LargeIcon with no image lists.
		/// </summary>
		public DvListView(IControlHost controlHost): base(controlHost)
		{
			_BorderWidth = 1;
			_HdrHeight = 20;
			_ItemHeight = 15;
			_ItemColumns = 1;
			_ItemColWidth = 0;
			_TotalWidth = 0;
			_HScrollX = 0;
			_VScrollY = 0;
			_drawingSuspended = false;
			_NoHScroll = false;
			_dragScroll = false;
			_MinLineHeight = 0;

			_Activation = ItemActivation.Standard;
			_Alignment = ListViewAlignment.Top;
			_AllowColumnReorder = false;
			_AutoArrange = true;
			_BackColor = System.Drawing.SystemColors.Window;
			// Equal to the back color, which turns striping off; DoDrawBackground paints stripes
			// only when the two colors differ.
			_BackStripeColor = _BackColor;
			_BackgroundImageLayout = ImageLayout.None;
			_BackgroundImageTiled = false;
			_BorderColor = VisualStyleInformation.TextControlBorder;
			_BorderStyle = BorderStyle.Fixed3D;
			_CheckBoxes = false;
			_Columns = new ColumnHeaderCollection(this);
			_DoubleBuffered = false;
			_Font = Control.DefaultFont;
			_FocusedItem = null;
			_ForeColor = Color.Black;
			_FullRowSelect = false;
			_GridLines = false;
			_GridColor = System.Drawing.SystemColors.Control;
			_HeaderStyle = ColumnHeaderStyle.Clickable;
			_HideSelection = true;
			_HotTracking = false;
			_HoverSelection = false;
			_Items = new ListViewItemCollection(this);
			_LabelEdit = false;
			_LabelWrap = true;
			_LargeImageList = null;
			_MultiSelect = true;
			_ForceMultiSelect = false;
			_OwnerDraw = false;
			_Padding = new Padding(2);
			_RightToLeftLayout = false;
			_Scrollable = true;
			_ScrollableColumns = true;
			_SelectedIndices = new SelectedIndexCollection(this);
			_SelectedItems = new SelectedItemCollection(this);
			_SelectFgColor = SystemColors.HighlightText;
			_SelectBgColor = SystemColors.Highlight;
			_SelectUnfocusBgColor = Control.DefaultBackColor;
			_ShowGroups = true;
			_ShowItemToolTips = false;
			_SmallImageList = null;
			_Sorting = SortOrder.None;
			_StateImageList = null;
			_TileSize = new Size(0, 0);
			_TopItem = 0;
			_View = View.LargeIcon;
			_VirtualListSize = 0;
			_VirtualMode = false;
			// Sized by the number of View values so any view can index it; SmallIcon starts at 0,
			// which the ColumnSpacing getter reads as the full client width.
			_ColumnSpacing = new int[Enum.GetValues(typeof(View)).Length];

			_ColumnSpacing[(int)View.LargeIcon] = LARGEICON_SPACING;
			_ColumnSpacing[(int)View.SmallIcon] = 0;
			_ColumnSpacing[(int)View.List] = LIST_SPACING;
			_ColumnSpacing[(int)View.Tile] = TILE_SPACING;
		}

		/// <summary>
		/// Builds a sample view inside BeginUpdate and EndUpdate, so layout and painting run once
		/// at the end: two image lists loaded from icon files, six 100-pixel columns, two styled
		/// items with subitems and thirty plain items.
		/// </summary>
		public void add_test_data()
		{
			BeginUpdate();

			DvImageList large_images = new DvImageList();
			large_images.ImageSize = new Size(48, 48);
			large_images.Images.Add(new Icon("C:/dev/test/test/Icon1.ico "));
			large_images.Images.Add(new Icon("C:/dev/test/test/icon2.ico"));

			DvImageList small_images = new DvImageList();
			small_images.ImageSize = new Size(16, 16);
			small_images.Images.Add(new Icon("C:/dev/test/test/icon1.ico"));
			small_images.Images.Add(new Icon("C:/dev/test/test/icon2.ico"));

			FullRowSelect = true;
			_GridLines = true;
			_BackStripeColor = SystemColors.ButtonHighlight;
			Columns.Add("This is a really long column name for Column 1", 100);
			Columns.Add("Column 2", 100);
			Columns.Add("Column 3", 100);
			Columns.Add("Column 4", 100);
			Columns.Add("Column 5", 100);
			Columns.Add("Column 6", 100);

			LargeImageList = large_images;
			SmallImageList = small_images;
			Font = new Font("Arial", 14);

			Font item_font = new Font("Arial", 10, FontStyle.Italic);
			DvListViewItem item;
			DvListViewItem.ListViewSubItem sub_item;
			item = Items.Add("Item 1: item text");
			item.UseItemStyleForSubItems = false;
			item.ImageIndex = 0;
			item.BackColor = Color.BurlyWood;
			item.Selected = true;
			sub_item = item.SubItems.Add("Subitem 1a");
			sub_item.Font = item_font;
			sub_item.ForeColor = Color.Blue;
			sub_item.BackColor = Color.Bisque;

			item = Items.Add("Item 2");
			item.ImageIndex = 1;
			item.ForeColor = Color.Green;
			item.BackColor = Color.Khaki;
			item.SubItems.Add("Subitem 2a");
			item.SubItems.Add("Subitem 2b");
			item.SubItems.Add("Subitem 2c");
			item.SubItems.Add("Subitem 2d");
			item.SubItems.Add("Subitem 2e");
			// Image indices alternate 0, 1, 0, 1 across the generated items, matching the two
			// images in each list.
			int imageIndex = 0;
			for (int i = 0; i < 30; i++)
			{
				string text = "Item " + (i + 10).ToString();
				item = Items.Add(text);
				item.ImageIndex = imageIndex;
				if (imageIndex == 1)
				{
					imageIndex = 0;
				}
				else
				{
					imageIndex++;
				}
			}
			// A negative value asks the MinLineHeight setter to derive a floor from item fonts in
			// Tile view, and to use 0 in any other view.
			MinLineHeight = -1;
			EndUpdate();
		}

		#region Properties
		/// <summary>
		/// Only a change of width or height triggers layout. Every layout rectangle is measured
		/// from the bounding box origin, so moving the control needs no recomputation.
		/// </summary>
		public override Rectangle BoundingBox {
			get { return _boundingBox; }
			set
			{
				bool size_changed = value.Width != _boundingBox.Width || value.Height != _boundingBox.Height;
				_boundingBox = value;
				if (size_changed) {
					SetClientRects();
				}
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Repaints on every focus change because selected items and focus rectangles are drawn
		/// differently depending on whether the host has focus.
		/// </summary>
		public override bool OnFocus(bool bFocus)
		{
			base.OnFocus(bFocus);
			Invalidate();		
			return true;
		}

		/// <summary>
		/// The host owns the scroll position; this view only mirrors it into its own scroll fields.
		/// </summary>
		public override Point ScrollPosition {
			get
			{
				return _controlHost.ScrollPosition;
			}
			set
			{
				// Reading the old position before the host is updated lets
				// InternalSetScrollPosition tell which axis changed; an unchanged position does
				// nothing.
				Point cur_pos = _controlHost.ScrollPosition;
				if (cur_pos == value)
					return;
				InternalSetScrollPosition(cur_pos, value);
				_controlHost.ScrollPosition = value;
			}
		}

		/// <summary>
		/// Applies a scroll change to the view's own state and repaints only what moved. The
		/// meaning of each axis depends on the view and matches the ranges SetClientRects gave the
		/// host.
		/// </summary>
		private void InternalSetScrollPosition(Point curVal, Point newVal)
		{
			// In List view X counts item columns, so _TopItem becomes the first item of that
			// column: with 10 rows per column, X = 3 gives item 30. The header and content area
			// are repainted together because in Details view both move sideways.
			if (curVal.X != newVal.X) {
				_HScrollX = newVal.X;
				if (_View == View.List)
					_TopItem = newVal.X * _ItemRows;
				if (!_drawingSuspended) {
					Invalidate(new Rectangle(_HdrRect.X, _HdrRect.Y, _HdrRect.Width, _HdrRect.Height + _ContentRect.Height));
				}
			}

			// In Details view the vertical range counts items, so Y becomes the top item index
			// directly; in the other views Y is a pixel offset.
			if (curVal.Y != newVal.Y) {
				if (_View == View.Details)
					_TopItem = newVal.Y;
				else
					_VScrollY = newVal.Y;
				if (!_drawingSuspended) {
					Invalidate(_ContentRect);
				}
			}
		}

		public override void OnMouseEnter(MouseEventArgs e)
		{
		}

		/// <summary>
		/// Order matters: the drag candidate is recorded before the selection changes, then the
		/// selection is updated, then MouseDown is raised.
		/// </summary>
		public override void OnMouseDown(MouseEventArgs e)
		{
			// HitTest may return info with a null item, which leaves _dragItem null so no drag can
			// start from empty space.
			if (AllowDrag) {
				DvListViewHitTestInfo hit = HitTest(e.X, e.Y);
				if (hit != null) {
					_dragItem = hit.Item;
					Size drag_size = SystemInformation.DragSize;
					// A DragSize of 4 by 4 at point (100, 50) gives the rectangle (98, 48, 4, 4);
					// the drag begins once the pointer moves outside it.
					_dragStartRect = new Rectangle(e.X - drag_size.Width / 2, e.Y - drag_size.Height / 2, drag_size.Width, drag_size.Height);
				}
			}

			// Clicks on the header or outside the content area never change the selection.
			if (!_HdrRect.Contains(e.Location) && _ContentRect.Contains(e.Location))
				DoSelection(e.Location);

			if (MouseDown != null)
				MouseDown(this, e);
		}

		/// <summary>
		/// While a drag is pending the move either starts the drag or does nothing; MouseMove is
		/// raised only on the hover-tracking path.
		/// </summary>
		public override void OnMouseMove(MouseEventArgs e)
		{
			// ItemDrag fires once per press because _dragItem is cleared right after.
			if (_dragItem != null && !_dragStartRect.Contains(e.Location)) {
				OnItemDrag(new ItemDragEventArgs(e.Button, _dragItem));
				_dragItem = null;
			} else {
				// The whole control repaints only when the hovered item changes, not on every
				// move.
				DvListViewItem prev_item = GetItemAt(e.X, e.Y);
				if (prev_item != _hoverItem) {
					_hoverItem = prev_item;
					Invalidate();
				}
				if (MouseMove != null)
					MouseMove(this, e);
			}
		}

		public override void OnMouseUp(MouseEventArgs e)
		{
			if (MouseUp != null)
				MouseUp(this, e);
		}

		public override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// A running animator keeps host capture; both are stopped so the double click is
			// handled normally.
			if (_dragScroll && _animator != null && _animator.HasStatus(AnimStatus.Started)) {
				_controlHost.Capture = false;
				_animator.Stop();
			}

			OnDoubleClick(e);
		}

		/// <summary>
		/// Clearing the hover item repaints once so the Hot state disappears.
		/// </summary>
		public override void OnMouseLeave()
		{
			if (_hoverItem != null) {
				_hoverItem = null;
				Invalidate();
			}
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (KeyDown != null)
				KeyDown(this, e);
		}

		public override void OnKeyUp(KeyEventArgs e)
		{
			if (KeyUp != null)
				KeyUp(this, e);
		}

		public override void OnKeyPress(KeyPressEventArgs e)
		{
			if (KeyPress != null)
				KeyPress(this, e);
		}

		public override void OnDragEnter(DragEventArgs e)
		{
			// AllowDrop is the host's own flag, so drag events are forwarded only when the host
			// accepts drops.
			if (!AllowDrop)
				return;
			if (DragEnter != null)
				DragEnter(this, e);
		}

		public override void OnDragOver(DragEventArgs e)
		{
			if (!AllowDrop)
				return;
			if (DragOver != null)
				DragOver(this, e);
		}

		public override void OnDragDrop(DragEventArgs e)
		{
			if (!AllowDrop)
				return;
			if (DragDrop != null)
				DragDrop(this, e);
		}

		public override void OnDragLeave(EventArgs e)
		{
			if (!AllowDrop)
				return;
			if (DragLeave != null)
				DragLeave(this, e);
		}

		public void OnItemDrag(ItemDragEventArgs e)
		{
			if (ItemDrag != null) {
				ItemDrag(this, e);
			}
		}

		public override void OnQueryContinueDrag(QueryContinueDragEventArgs e)
		{
			if (QueryContinueDrag != null)
				QueryContinueDrag(this, e);
		}

		public override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			if (GiveFeedback != null)
				GiveFeedback(this, e);
		}
		#endregion
		#region Invalidation
		/// <summary>
		/// Both overloads are silent while updates are suspended; EndUpdate repaints everything
		/// afterwards.
		/// </summary>
		public void Invalidate()
		{
			if (_drawingSuspended)
				return;
			_controlHost.Invalidate();
		}

		public void Invalidate(Rectangle rect)
		{
			if (_drawingSuspended)
				return;
			_controlHost.Invalidate(rect);
		}
		#endregion

		// Selection and hit test
		#region Clear
		protected bool ClearSelections(int exceptIdx)
		{
			// Removes every selected index other than exceptIdx one at a time and reports whether
			// there was any. FirstSelectionExcept is called again after each removal because
			// removing from the list while enumerating it would throw. Afterwards both selection
			// lists are emptied outright, exceptIdx included.
			bool changed;
			int idx;

			changed = false;
			// The loop ends when FirstSelectionExcept returns -1.
			while ((idx = FirstSelectionExcept(exceptIdx)) >= 0) {
				_SelectedIndices.Remove(idx);
				changed = true;
			}
			_SelectedIndices.Clear();
			_SelectedItems.Clear();
			return changed;
		}

		/// <summary>
		/// Returns the first stored index that differs from exceptIdx, or -1 when there is none or
		/// the list is empty.
		/// </summary>
		private int FirstSelectionExcept(int exceptIdx)
		{
			foreach (int idx in _SelectedIndices) {
				if (idx != exceptIdx)
					return idx;
			}
			return -1;
		}

		/// <summary>
		/// Empties the items and both selection lists and resets every scroll field and the host
		/// position to zero, so the next paint starts at the top.
		/// </summary>
		protected internal void ClearItems()
		{
			_Items.InternalClear();
			_SelectedIndices.Clear();
			_SelectedItems.Clear();
			_HScrollX = 0;
			_VScrollY = 0;
			_TopItem = 0;
			// The host position is reset as well, keeping the host and the mirrored fields in
			// step.
			_controlHost.ScrollPosition = new Point(0, 0);
		}
		#endregion

		/// <summary>
		/// Called with an item's new selection state. Items not in this view, or null, are ignored.
		/// Both events are raised on every call, even if the stored state did not change.
		/// </summary>
		public void OnItemSelfSelected(DvListViewItem item, bool selectionState)
		{
			if (item == null)
				return;
			int idx = _Items.IndexOf(item);
			if (idx < 0)
				return;

			// In single-select mode every other selection is dropped first, so only this item can
			// remain selected.
			if (!_MultiSelect)
				ClearSelections(idx);

			if (selectionState) {
				_SelectedIndices.Add(idx);
				_SelectedItems.Add(item);
			}
			else {
				_SelectedIndices.Remove(idx);
				_SelectedItems.Remove(item);
			}
			// The event reports item.Selected, not the selectionState argument.
			OnItemSelectionChanged(new DvListViewItemSelectionChangedEventArgs(item, idx, item.Selected));
			OnSelectedIndexChanged(new EventArgs());
			if (!_drawingSuspended)
				Invalidate(_ContentRect);
		}

		/// <summary>
		/// Layout is recomputed because the item count changes row and column counts and scroll
		/// ranges. Stored selected indices at or after the given index are shifted up by one.
		/// </summary>
		protected internal void OnItemAdded(DvListViewItem item, int index)
		{
			SetClientRects();
			// With selected indices {3, 7}, an insert at index 5 changes them to {3, 8}.
			_SelectedIndices.ItemAddedToItemCollection(index);
			if (!_drawingSuspended && IsItemVisible(item))
				Invalidate();
		}

		/// <summary>
		/// The item and its index leave the selection, then every remaining stored index at or
		/// after the removed one moves down by one.
		/// </summary>
		protected internal void OnItemRemoved(DvListViewItem item, int index)
		{
			_SelectedItems.Remove(item);
			_SelectedIndices.Remove(index);
			// With selected indices {2, 5}, removing item 2 leaves {5} and then {4}, which again
			// points at the same item.
			_SelectedIndices.ItemRemovedFromItemCollection(index);
			if (!_drawingSuspended && IsItemVisible(item))
				Invalidate();
		}

		/// <summary>
		/// Repaints the whole host, and only when the item is inside the visible area.
		/// </summary>
		protected internal void RedrawItem(DvListViewItem item)
		{
			if (_drawingSuspended || !IsItemVisible(item))
				return;
			Invalidate();
		}

		/// <summary>
		/// Works from the item's list index and the current scroll state of the active view. A
		/// partly visible line counts as visible.
		/// </summary>
		public bool IsItemVisible(DvListViewItem item)
		{
			if (item == null)
				return false;
			int nIdx = _Items.IndexOf(item);
			if (nIdx < 0)
				return false;
			if (_View == View.Details) {
				// With top item 10, item height 15 and content height 100, item 16 is visible (6 ×
				// 15 = 90 < 100) but item 17 is not (105).
				if (_TopItem >= 0 && nIdx >= _TopItem && (nIdx - _TopItem) * _ItemHeight < _ContentRect.Height)
					return true;
			}
			else if (_View == View.List) {
				// In List view the first visible index is the scrolled column times the rows per
				// column; the column count is rounded up so a partly visible column counts.
				int firstCol = _HScrollX * _ItemRows;
				int colsVisible = _ContentRect.Width / _ItemColWidth;

				if (_ContentRect.Width % _ItemColWidth > 0)
					colsVisible++;

				int n = colsVisible * _ItemRows;
				if (nIdx >= firstCol && nIdx < firstCol + n)
					return true;
			}
			else {
				// With _VScrollY 100, item height 59 and 4 columns, the first visible line is 1
				// and the first visible index is 4.
				int firstLine = _VScrollY / _ItemHeight * _ItemColumns;
				int vLinesVisible = _ContentRect.Height / _ItemHeight;
				if (_ContentRect.Height % _ItemHeight > 0)
					vLinesVisible++;
				int n = vLinesVisible * _ItemColumns;
				if (nIdx >= firstLine && nIdx < firstLine + n)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Recomputes every layout rectangle, the line height, row and column counts and the host's
		/// scroll ranges for the active view. It does nothing while updates are suspended or before
		/// a bounding box is set.
		/// </summary>
		protected void SetClientRects()
		{
			if (_drawingSuspended)
				return;

			if (_boundingBox.IsEmpty)
				return;

			// A 200 × 100 box with a 1-pixel border gives a client rectangle at (2, 2) sized 196 ×
			// 96.
			int nTextBorderWidth = _BorderWidth + 1;

			_clientRect = new Rectangle(nTextBorderWidth, nTextBorderWidth, _boundingBox.Width - nTextBorderWidth * 2, _boundingBox.Height - nTextBorderWidth * 2);

			Rectangle contentRect = _clientRect;
			_HdrRect = contentRect;

			// Only Details view with a visible header reserves header height; the content
			// rectangle starts below it.
			if (_View == View.Details && _HeaderStyle != ColumnHeaderStyle.None)
				_HdrRect.Height = _HdrHeight;
			else
				_HdrRect.Height = 0;

			_ContentRect = contentRect;
			_ContentRect.Y += _HdrRect.Height;
			_ContentRect.Height -= _HdrRect.Height;

			// The rectangles are already current here, so a call made again from inside
			// EnableScroll stops before recomputing scrolling.
			if (_inSetClientRects)
				return;

			// Line height comes first because every row and column count below divides by it.
			CalcLineHeight();

			Size scrollSize = _controlHost.ScrollSize;

			int nContentWidth = _ContentRect.Width;
			int nContentHeight = _ContentRect.Height;

			bool bHScrolling, bVScrolling;
			// The content size already excludes scrollbars the host is showing. It is only
			// adjusted for a bar that is about to appear, or in the List and icon views, one about
			// to disappear.
			_controlHost.IsScrollEnabled(out bHScrolling, out bVScrolling);

			// Details view needs a second pass because a horizontal bar takes height and can make
			// a vertical bar necessary, and a vertical bar takes width and can make a horizontal
			// bar necessary.
			if (_View == View.Details) {
				bool bPrevHScrolling = bHScrolling;
				bool bPrevVScrolling = bVScrolling;

				CalcTotalWidth();

				// With scrolling off, the host's current vertical state is kept. Otherwise, 32
				// items of height 17 need 544 pixels, so a 300-pixel content area needs a vertical
				// bar.
				if (_Scrollable)
					bPrevVScrolling = (_Items.Count * _ItemHeight > nContentHeight);

				// A vertical bar that is not yet shown takes its width from the space available to
				// columns.
				if (bPrevVScrolling && !bVScrolling)
					nContentWidth -= scrollSize.Width;
				if (_ScrollableColumns)
					bPrevHScrolling = (_TotalWidth > nContentWidth);

				if (bPrevHScrolling && !bHScrolling)
					nContentHeight -= scrollSize.Height;
				// Second pass: recheck the vertical bar against the height left after a new
				// horizontal bar.
				if (_Scrollable) {
					if (!bPrevVScrolling && _Items.Count * _ItemHeight > nContentHeight) {
						bPrevVScrolling = true;
						nContentWidth -= scrollSize.Width;
					}
				}
				if (_ScrollableColumns) {
					if (!bPrevHScrolling && _TotalWidth > nContentWidth) {
						bPrevHScrolling = true;
						nContentHeight -= scrollSize.Height;
					}
				}

				// The header is narrowed so it does not run under the vertical bar. The vertical
				// range counts items (0 to Count - 1, step 1, page = whole visible rows), which is
				// why Y means the top item index.
				if (bPrevVScrolling) {
					_HdrRect.Width -= scrollSize.Width;
					_controlHost.SetVScroll(_controlHost.ScrollPosition.Y, 0, _Items.Count - 1, 1, nContentHeight / _ItemHeight);
				}

				if (bPrevHScrolling) {
					// The horizontal range is in pixels, 0 to total column width - 1, with a step
					// of 5 and one content width per page.
					_controlHost.SetHScroll(_controlHost.ScrollPosition.X, 0, _TotalWidth - 1, 5, nContentWidth);
				}
				bHScrolling = bPrevHScrolling;
				bVScrolling = bPrevVScrolling;
			}
			else if (_View == View.List) {
				// List view scrolls only sideways; items fill each column top to bottom.
				bVScrolling = false;

				_ItemColWidth = ColumnSpacing;
				// A 100-pixel height with 17-pixel lines gives 5 rows, at least 1. 32 items then
				// need 7 columns because 6.4 rounds up.
				_ItemRows = nContentHeight / _ItemHeight;

				if (_ItemRows < 1) _ItemRows = 1;

				int itemCols = _Items.Count / _ItemRows;
				if (_Items.Count % _ItemRows > 0)
					itemCols++;

				// With 7 columns of 160 pixels (1120) wider than the content, a horizontal bar is
				// needed, which takes height; a bar no longer needed gives height back.
				if (_Scrollable) {
					bool bLinesChanged = false;
					if (itemCols * _ItemColWidth > nContentWidth) {
						if (!bHScrolling) {
							nContentHeight -= scrollSize.Height;
							bLinesChanged = true;
						}
					}
					else {
						if (bHScrolling) {
							nContentHeight += scrollSize.Height;
							bLinesChanged = true;
						}
					}

					// Rows and columns are recomputed from the adjusted height, again with at
					// least one row.
					if (bLinesChanged) {
						_ItemRows = nContentHeight / _ItemHeight;
						if (_ItemRows < 1) _ItemRows = 1;
						itemCols = _Items.Count / _ItemRows;
						if (_Items.Count % _ItemRows > 0)
							itemCols++;
					}

					bHScrolling = (itemCols * _ItemColWidth > nContentWidth);
					if (bHScrolling) {
						// The horizontal range counts whole item columns, and a page is the number
						// of columns that fully fit.
						_controlHost.SetHScroll(_controlHost.ScrollPosition.X, 0, itemCols - 1, 1, nContentWidth / _ItemColWidth);
					}
				}
				else {
					bHScrolling = false;
				}

				// In List view _ItemColumns holds the total column count, which GetItemAt uses as
				// its bound.
				_ItemColumns = itemCols;
			}
			else {
				// Icon and tile views scroll only vertically, and items fill each line left to
				// right.
				bHScrolling = false;
				_ItemColWidth = ColumnSpacing;

				// With a 48-pixel large image, a LargeIcon cell is 43 + 48 = 91 pixels wide, so a
				// 400-pixel width holds 4 columns and 32 items need 8 lines.
				if (_View == View.LargeIcon && _LargeImageList != null)
					_ItemColWidth += _LargeImageList.ImageSize.Width;

				_ItemColumns = nContentWidth / _ItemColWidth;

				if (_ItemColumns < 1) _ItemColumns = 1;

				int itemLine = _Items.Count / _ItemColumns;
				if (_Items.Count % _ItemColumns > 0)
					itemLine++;

				// A vertical bar that becomes necessary takes width and one that is no longer
				// needed returns it; columns and lines are then recomputed from the new width.
				if (_Scrollable) {
					bool bPrevChanged = false;

					if (itemLine * _ItemHeight > nContentHeight) {
						if (!bVScrolling) {
							nContentWidth -= scrollSize.Width;
							bPrevChanged = true;
						}
					}
					else {
						if (bVScrolling) {
							nContentWidth += scrollSize.Width;
							bPrevChanged = true;
						}
					}

					if (bPrevChanged) {
						_ItemColumns = nContentWidth / _ItemColWidth;
						if (_ItemColumns < 1) _ItemColumns = 1;
						itemLine = _Items.Count / _ItemColumns;
						if (_Items.Count % _ItemColumns > 0)
							itemLine++;
					}

					// With 8 lines of 91 pixels (728) taller than the content, the vertical bar
					// stays on.
					bVScrolling = (itemLine * _ItemHeight > nContentHeight);
					if (bVScrolling) {
						Point prev_scroll_position = _controlHost.ScrollPosition;
						// The vertical range is in pixels, stepping one line and paging one
						// content height.
						_controlHost.SetVScroll(prev_scroll_position.Y, 0, itemLine * _ItemHeight - 1, _ItemHeight, nContentHeight);
						// The host may clamp its position when the range shrinks, so the mirrored
						// scroll fields are brought back in step with it.
						InternalSetScrollPosition(prev_scroll_position, _controlHost.ScrollPosition);
					}
				}
				else {
					bHScrolling = false;
				}

				// In the icon and tile views _ItemRows holds the number of lines.
				_ItemRows = itemLine;
			}

			// The guard is set only around EnableScroll, so a nested layout pass stops early.
			_inSetClientRects = true;

			this.ControlHost.EnableScroll(bHScrolling, bVScrolling);

			_inSetClientRects = false;
		}

		#region Calc Size
		/// <summary>
		/// Line height per view, raised to _MinLineHeight at the end. The Font setter replaces null
		/// with the default font, so the views that read _Font.Height without a check still get a
		/// font.
		/// </summary>
		protected void CalcLineHeight()
		{
			// Details view takes the taller of small image height + 1 and font height + 1, or 15
			// when there is neither.
			_ItemHeight = 0;
			if (_View == View.Details) {
				if (_SmallImageList != null)
					_ItemHeight = _SmallImageList.ImageSize.Height + 1;
				if (_Font != null) {
					int itemHeight = _Font.Height + 1;
					if (itemHeight > _ItemHeight)
						_ItemHeight = itemHeight;
				}
				else if (_ItemHeight == 0) {
					_ItemHeight = 15;
				}
			}
			else if (_View == View.List) {
				// List and SmallIcon take the taller of font and small image height, plus one
				// pixel.
				_ItemHeight = _Font.Height;
				if (_SmallImageList != null) {
					if (_SmallImageList.ImageSize.Height > _ItemHeight)
						_ItemHeight = _SmallImageList.ImageSize.Height;
				}
				_ItemHeight++;
			}
			else if (_View == View.SmallIcon) {
				_ItemHeight = _Font.Height;
				if (_SmallImageList != null) {
					if (_SmallImageList.ImageSize.Height > _ItemHeight)
						_ItemHeight = _SmallImageList.ImageSize.Height;
				}
				_ItemHeight++;
			}
			else if (_View == View.LargeIcon) {
				// A 48-pixel large image gives 43 + 48 = 91.
				_ItemHeight = LARGEICON_SPACING;
				if (_LargeImageList != null)
					_ItemHeight += _LargeImageList.ImageSize.Height;
			}
			else if (_View == View.Tile) {
				// Tile takes large image height + 8, at least 34: a 48-pixel image gives 56, and
				// no image list gives 34.
				int minItemHeight = 34;

				_ItemHeight = 0;
				if (_LargeImageList != null)
					_ItemHeight = _LargeImageList.ImageSize.Height + 8;

				if (_ItemHeight < minItemHeight)
					_ItemHeight = minItemHeight;
			}

			// A minimum of 0 leaves the computed height unchanged.
			if (_ItemHeight < _MinLineHeight)
				_ItemHeight = _MinLineHeight;
		}

		/// <summary>
		/// Sums column widths in column order; no columns gives 0.
		/// </summary>
		protected void CalcTotalWidth()
		{
			_TotalWidth = 0;
			foreach (DvColumnHeader col in _Columns) {
				_TotalWidth += col.Width;
			}
		}
		#endregion


		/// <summary>
		/// For the duration of the click, _MultiSelect is replaced by "Ctrl held or
		/// ForceMultiSelect", but only when multi-select is enabled. OnItemSelfSelected reads the
		/// field, so the click's own selection changes follow the temporary value before it is
		/// restored.
		/// </summary>
		protected void DoSelection(Point p)
		{
			// The saved value is written back at the end, so this override never lasts past the
			// click.
			bool bMultiSelect = _MultiSelect;
			if (_MultiSelect) {
				if ((Control.ModifierKeys & Keys.Control) != 0 || _ForceMultiSelect) {
					_MultiSelect = true;
				} else {
					_MultiSelect = false;
				}
			}

			// HitTest reports Label for any item found, and Label and Image are the only locations
			// that change the selection.
			DvListViewHitTestInfo hit = HitTest(p.X, p.Y);
			if (hit != null && hit.Item != null) {
				if (hit.Location == ListViewHitTestLocations.Image || hit.Location == ListViewHitTestLocations.Label) {
					_FocusedItem = hit.Item;
					if (_MultiSelect) {
						// With multiple selection in effect, a click toggles only this item.
						hit.Item.Selected = !hit.Item.Selected;
					} else {
						// Clicking an already selected item while others are also selected calls
						// OnItemSelfSelected directly. Multi-select is off at this point, so the
						// others are cleared and only this item remains selected. Otherwise
						// setting Selected makes it the single selection.
						if (hit.Item.Selected && _SelectedIndices.Count > 1)
							OnItemSelfSelected(hit.Item, true);
						else
							hit.Item.Selected = true;
					}
				}
			}

			// restore mutiple selection
			_MultiSelect = bMultiSelect;
		}

		#region Rendering
		/// <summary>
		/// Line height and total column width are recomputed on every paint, so changes that did
		/// not pass through SetClientRects, such as font, image list or column edits, are still
		/// drawn with current sizes.
		/// </summary>
		public override void OnDraw(System.Drawing.Graphics g, int scale)
		{
			// Order matters: the background draws stripes and grid lines under the header and
			// items, and each section is clipped to its own scaled rectangle, with the clip
			// restored in between.
			CalcLineHeight();
			CalcTotalWidth();

			Graphics dcPaint = g;
			if (_DoubleBuffered) {
				// The buffer matches the scaled bounding box: a 200 × 100 control at scale 2 needs
				// 400 × 200, and a change of size or scale resizes the buffer.
				Size doubleBufferSize = new Size(_boundingBox.Width * scale, _boundingBox.Height * scale);
				bool recreateBuffer = false;
				if (_doubleBuffer == null) {
					_doubleBuffer = new DoubleBuffer(doubleBufferSize);
				} else {
					if (doubleBufferSize != _doubleBuffer.Size) {
						recreateBuffer = true;
					} 
				}
				if (recreateBuffer) {
					_doubleBuffer.Resize(doubleBufferSize);
				}

				// When BeginPaint returns no surface, nothing is drawn for this paint.
				dcPaint = _doubleBuffer.BeginPaint(g);
				if (dcPaint == null)
					return;
			}

			DoDrawBackground(dcPaint, scale);
			// The original clip is saved so the header and content clips do not accumulate.
			Region prevClip = dcPaint.Clip;

			if (_View == View.Details && _HeaderStyle != ColumnHeaderStyle.None) {
				dcPaint.IntersectClip(WinControl.GetScaledRect(_HdrRect, scale));
				DoDrawColumnHeaders(dcPaint, scale);
				dcPaint.Clip = prevClip;
			}

			// A TopItem assignment with an unknown item stores -1, which is clamped here before
			// items are drawn.
			if (_TopItem < 0)
				_TopItem = 0;

			dcPaint.IntersectClip(WinControl.GetScaledRect(_ContentRect, scale));
			DoDrawItems(dcPaint, scale);
			dcPaint.Clip = prevClip;
			if (_DoubleBuffered) {
				// Copies the buffer to the target surface at the control's scaled offset.
				_doubleBuffer.EndPaint(g, _ofsX * scale, _ofsY * scale);
			}
		}

		/// <summary>
		/// Uses the themed header element when visual styles are active; otherwise a classic
		/// button, pushed only for Selected.
		/// </summary>
		public static void DrawColBackground(Graphics g, Rectangle rc, ListViewItemStates state)
		{
			if (Application.RenderWithVisualStyles) {
				VisualStyleElement vis;
				if (state == ListViewItemStates.Selected) {
					vis = VisualStyleElement.Header.Item.Pressed;
				} else if (state == ListViewItemStates.Hot) {
					vis = VisualStyleElement.Header.Item.Hot;
				} else {
					vis = VisualStyleElement.Header.Item.Normal;
				}
				VisualStyleRenderer renderer = new VisualStyleRenderer(vis);
				renderer.DrawBackground(g, rc);
			} else {
				ControlPaint.DrawButton(g, rc, (state == ListViewItemStates.Selected) ? ButtonState.Pushed : ButtonState.Normal);
			}
		}

		public static void DrawText(Graphics g, string text, Rectangle rc, Font font, Color color)
		{
			DrawText(g, text, rc, font, color, HorizontalAlignment.Left);
		}


		/// <summary>
		/// Always single line, end ellipsis and vertically centred; the alignment only adds centre
		/// or right.
		/// </summary>
		public static void DrawText(Graphics g, string text, Rectangle rc, Font font, Color color, HorizontalAlignment align)
		{
			TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
			if (align == HorizontalAlignment.Center)
				flags |= TextFormatFlags.HorizontalCenter;
			else if (align == HorizontalAlignment.Right)
				flags |= TextFormatFlags.Right;
			else
				flags |= TextFormatFlags.Default;

			DrawText(g, text, rc, font, color, flags);
		}

		/// <summary>
		/// Converts TextFormatFlags into a StringFormat for Graphics.DrawString. Centre takes
		/// precedence over right, and vertical centre over bottom. SingleLine maps to LineLimit,
		/// which lays out only lines that fit completely. Flags not listed keep the StringFormat
		/// defaults, which is how WordBreak callers get wrapping.
		/// </summary>
		public static StringFormat CreateStringformat(TextFormatFlags flags)
		{
			StringFormat format = new StringFormat();

			if ((flags & TextFormatFlags.HorizontalCenter) == TextFormatFlags.HorizontalCenter)
				format.Alignment = StringAlignment.Center;
			else if ((flags & TextFormatFlags.Right) == TextFormatFlags.Right)
				format.Alignment = StringAlignment.Far;

			if ((flags & TextFormatFlags.VerticalCenter) == TextFormatFlags.VerticalCenter)
				format.LineAlignment = StringAlignment.Center;
			else if ((flags & TextFormatFlags.Bottom) == TextFormatFlags.Bottom)
				format.LineAlignment = StringAlignment.Far;

			if ((flags & TextFormatFlags.EndEllipsis) == TextFormatFlags.EndEllipsis)
				format.Trimming = StringTrimming.EllipsisCharacter;
			else if ((flags & TextFormatFlags.WordEllipsis) == TextFormatFlags.WordEllipsis)
				format.Trimming = StringTrimming.EllipsisWord;
			else if ((flags & TextFormatFlags.PathEllipsis) == TextFormatFlags.PathEllipsis)
				format.Trimming = StringTrimming.EllipsisPath;

			if ((flags & TextFormatFlags.SingleLine) == TextFormatFlags.SingleLine)
				format.FormatFlags = StringFormatFlags.LineLimit;
			return format;
		}

		public static void DrawText(Graphics g, string text, Rectangle rc, Font font, Color color, TextFormatFlags flags)
		{
			StringFormat format = CreateStringformat(flags);
			DrawText(g, text, rc, font, color, format);
			return;
		}

		/// <summary>
		/// A new brush is created for each call.
		/// </summary>
		public static void DrawText(Graphics g, string text, Rectangle rc, Font font, Color color, StringFormat fmt)
		{
			g.DrawString(text, font, new SolidBrush(color), rc, fmt);
		}

		/// <summary>
		/// Draws grid lines over the content area with a pen as wide as the scale. Horizontal lines
		/// fall on the last pixel of each line and do not move with scrolling, because every line
		/// has the same height.
		/// </summary>
		protected virtual void DoDrawGridLines(Graphics g, int scale)
		{
			Pen pen = new Pen(_GridColor, scale);
			Rectangle rc = _ContentRect;
			// With the content top at 22 and 17-pixel lines, lines are drawn at y = 38, 55, 72 and
			// so on until the content bottom.
			for (int y = rc.Y + _ItemHeight - 1; y < rc.Bottom; y += _ItemHeight) {
				g.DrawLine(pen, rc.X * scale, y * scale, (rc.Right - 1) * scale, y * scale);
			}

			// Vertical lines sit at each column's right edge, shifted left by the horizontal
			// scroll offset. Lines left of the content area are skipped, and the loop ends after
			// the first line at or beyond the right edge.
			int x = rc.X - _HScrollX;
			IEnumerator ie = _Columns.GetEnumerator();
			ie.Reset();
			while (ie.MoveNext()) {
				DvColumnHeader col = (DvColumnHeader)ie.Current;
				x += col.Width;
				if (x >= rc.X) {
					g.DrawLine(pen, x * scale, rc.Y * scale, x * scale, (rc.Bottom - 1) * scale);
					if (x >= rc.Right)
						break;
				}
			}
		}

		/// <summary>
		/// Draws a rectangle outline whose stroke, centred on the path, stays inside rect after
		/// scaling.
		/// </summary>
		private static void DrawBorder(Graphics g, Rectangle rect, Pen pen, int scale)
		{
			if (g == null || pen == null)
				return;

			rect = WinControl.GetScaledRect(rect, scale);

			// For a 3-pixel pen the path is moved in 1 pixel and shrunk by 3, so the stroke covers
			// exactly the outer 3 pixels. Even widths shrink by width + 1.
			int width = (int)pen.Width;
			int center = width / 2;
			int remaining = width;
			if (width % 2 == 0)
				remaining++;   // if even number, add one to avoid adding pen.Width to dimensions below

			int offsetX = rect.X + center;
			int offsetY = rect.Y + center;
			int boxWidth = rect.Width - remaining;
			int boxHeight = rect.Height - remaining;
			// Wider pens are antialiased, and smoothing is switched off again so later drawing on
			// the same surface is not antialiased.
			if (width > 1) {
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			}
			g.DrawRectangle(pen, offsetX, offsetY, boxWidth, boxHeight);
			if (width > 1) {
				//This seems to fix blurring issue when changing backugrounds
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			}
		}

		/// <summary>
		/// Paints the border, the client background, the alternating stripes and, in Details view,
		/// the grid lines; OnDraw then draws headers and items over them.
		/// </summary>
		protected virtual void DoDrawBackground(Graphics g, int scale)
		{
			// Draw edges
			Pen pn = new Pen(VisualStyleInformation.TextControlBorder, scale * _BorderWidth);
			// The border uses the themed text-control border color, with a width of the border
			// width times the scale.
			DrawBorder(g, new Rectangle(0, 0, _boundingBox.Width, _boundingBox.Height), pn, scale);


			// Fill background color
			Rectangle rcBG = _clientRect;
			// The fill is grown by one pixel to cover the gap between the border and the client
			// rectangle.
			rcBG.Inflate(1, 1);
			g.FillRectangle(new SolidBrush(_BackColor), WinControl.GetScaledRect(rcBG, scale));

			// Stripe lines colors
			if (_BackStripeColor != _BackColor) {
				// The first visible line's parity decides whether the first stripe starts on the
				// top line, so stripes stay attached to the same items while scrolling.
				int nStart = 0;
				int nYOffset = 0;

				// List view keeps zero for both values, so its stripes always start at the top
				// line.
				if (_View == View.Details)
					nStart = _TopItem;
				else if (_View != View.List) {
					nStart = _VScrollY / _ItemHeight;
					nYOffset = -(_VScrollY % _ItemHeight);
				}

				Brush stripeBrush = new SolidBrush(_BackStripeColor);
				Rectangle rc = _ContentRect;
				rc.Y += nYOffset;
				rc.Height = _ItemHeight;
				// Odd parity moves the first stripe one line down; each stripe is then one line
				// tall, two lines apart.
				if (nStart % 2 > 0)
					rc.Y += _ItemHeight;
				while (rc.Y < _ContentRect.Bottom) {
					int y = rc.Y;
					int nHeight = rc.Height;
					// Stripes are trimmed to the client fill so they never cover the border.
					if ( y < rcBG.Y) {
						y = rcBG.Y;
						nHeight -= rcBG.Y - rc.Y;
					}
					else if (y + nHeight > rcBG.Bottom) {
						nHeight -= y + nHeight - rcBG.Bottom;
					}

					Rectangle scaledRect = WinControl.GetScaledRect(new Rectangle(rc.X, y, rc.Width, nHeight), scale);
					g.FillRectangle(stripeBrush, scaledRect);
					rc.Y += _ItemHeight * 2;
				}
			}

			// Grid lines are drawn only in Details view.
			if (_View == View.Details && _GridLines)
				DoDrawGridLines(g, scale);
		}

		/// <summary>
		/// Draws one header cell: the background over the whole scaled cell, then the text inset 7
		/// pixels from the left in a font scaled by the same factor. The scaled font is disposed
		/// here.
		/// </summary>
		protected virtual void DoDrawColumnHeader(Graphics g, int scale, DvColumnHeader col, Rectangle rc, ListViewItemStates state)
		{
			rc = WinControl.GetScaledRect(rc, scale);
			DrawColBackground(g, rc, state);

			// The inset and the font are both scaled so the text keeps its place at any scale.
			rc.X += 7 * scale;
			rc.Width -= 7 * scale;

			// Font sizes are multiplied by the scale, the same way rectangles are.
			Font scaledFont = new Font(_Font.FontFamily, _Font.Size * scale, _Font.Style);
			DrawText(g, col.Text, rc, scaledFont, _ForeColor, col.TextAlign);
			scaledFont.Dispose();
		}

		/// <summary>
		/// Lays header cells left to right from the header's left edge minus the horizontal scroll,
		/// drawing only cells that reach the visible header.
		/// </summary>
		protected virtual void DoDrawColumnHeaders(Graphics g, int scale)
		{
			Font font;
			Color foreColor = SystemColors.WindowText;
			Color backColor = SystemColors.Window;

			if (_Font != null)
				font = _Font;
			else
				font = Control.DefaultFont;

			DvDrawListViewColumnHeaderEventArgs drawEvent = null;
			Rectangle rcItem = _HdrRect;

			int index = 0;
			// Columns scrolled fully off the left are stepped over without drawing.
			rcItem.X -= _HScrollX;
			foreach (DvColumnHeader col in _Columns)
			{
				rcItem.Width = col.Width;
				// In owner-draw mode the cells are not painted here; the event arguments object is
				// filled with the cell's index, header and bounds.
				if (rcItem.Right >= _HdrRect.X) {
					if (_OwnerDraw) {
						if (drawEvent == null) {
							drawEvent = new DvDrawListViewColumnHeaderEventArgs(g, rcItem, index, null, ListViewItemStates.Default, foreColor, backColor, font);
						}
						drawEvent.ColumnIndex = index;
						drawEvent.Header = col;
						drawEvent.Bounds = rcItem;
					} else {
						DoDrawColumnHeader(g, scale, col, rcItem, ListViewItemStates.Default);
					}
				}
				rcItem.X += col.Width;
				// The loop stops after the first column that ends beyond the content area.
				if (rcItem.X > _ContentRect.Right) break;
				index++;
			}
			// Space to the right of the last column gets an empty header cell, 4 pixels wider than
			// the gap.
			if (rcItem.X < _ContentRect.Right) {
				rcItem.Width = _ContentRect.Right - rcItem.X + 4;
				DrawColBackground(g, WinControl.GetScaledRect(rcItem, scale), ListViewItemStates.Default);
			}
		}

		/// <summary>
		/// Draws one subitem cell when not owner-drawn. A selected row with full-row select uses
		/// the selection colors; otherwise the colors come from the item or from the subitem,
		/// according to UseItemStyleForSubItems.
		/// </summary>
		protected virtual void DoDrawDetailSubItem(Graphics g, int scale, DvListViewItem item, DvListViewItem.ListViewSubItem sub_item, int nSubIdx, Rectangle rc, Font font, ListViewItemStates state)
		{
			if (!_OwnerDraw) {
				Color cr;
				// The foreground follows the same precedence as the background below.
				if (item.Selected && _FullRowSelect)
					cr = _SelectFgColor;
				else if (item.UseItemStyleForSubItems)
					cr = item.ForeColor;
				else
					cr = sub_item.ForeColor;

				// A subitem's own font is scaled here; the font passed in is already scaled by the
				// caller.
				if (!item.UseItemStyleForSubItems && sub_item.Font != null)
					font = new Font(sub_item.Font.FontFamily, sub_item.Font.Size * scale, sub_item.Font.Style);

				int nGridWidth = 0;
				Color crBack;
				if (item.Selected && _FullRowSelect)
					crBack = _SelectBgColor;
				else if (item.UseItemStyleForSubItems)
					crBack = item.BackColor;
				else
					crBack = sub_item.BackColor;

				// A background matching the view's own color is not filled. With grid lines on,
				// the fill keeps a one-pixel gap left and below so the lines stay visible.
				if (crBack != _BackColor) {
					if (_GridLines)
						nGridWidth = 1;
					g.FillRectangle(new SolidBrush(crBack), WinControl.GetScaledRect(new Rectangle(rc.X + nGridWidth, rc.Y, rc.Width - nGridWidth, rc.Height - nGridWidth), scale));
				}

				// Text starts 4 pixels (plus the grid gap) inside the cell.
				rc.X += 4 + nGridWidth;
				rc.Width -= 4 + nGridWidth;
				rc = WinControl.GetScaledRect(rc, scale);
				DrawText(g, sub_item.Text, rc, font, cr);
			}
		}

		/// <summary>
		/// Draws one Details row: the item text with its optional small image in the first column,
		/// then each subitem in the following columns, walking the columns and subitems together.
		/// </summary>
		protected virtual void DoDrawDetailItem(Graphics g, int scale, DvListViewItem item, Rectangle rc, ListViewItemStates state)
		{
			if (_Columns.Count <= 0)
				return;

			IEnumerator ieCol = _Columns.GetEnumerator();
			ieCol.Reset();
			ieCol.MoveNext();

			DvColumnHeader col = (DvColumnHeader)ieCol.Current;

			// The row rectangle starts at the content left minus the horizontal scroll and has the
			// full column width.
			Rectangle rcCol = rc;
			rcCol.Width = col.Width;
			int nGridWidth = 0;
			if (_GridLines)
				nGridWidth = 1;

			Color color;
			Brush backBrush = null;
			// A selected row uses the focused or unfocused selection background depending on host
			// focus; a background equal to the view color leaves the brush null and is not filled.
			if (item.Selected) {
				color = _controlHost.Focused ? _SelectBgColor : _SelectUnfocusBgColor;
			}
			else
				color = item.BackColor;

			if (color != _BackColor)
				backBrush = new SolidBrush(color);

			// The item font, or the view font when the item has none, scaled for drawing.
			Font itemFont;
			if (item.Font != null)
				itemFont = new Font(item.Font.FontFamily, item.Font.Size * scale, item.Font.Style);
			else
				itemFont = new Font(_Font.FontFamily, _Font.Size * scale, _Font.Style);

			// First column
			if (rcCol.Right >= _ContentRect.X) {
				// The first column is drawn only when part of it reaches the visible area; its
				// text and the focus rectangle both start 4 pixels in.
				Rectangle rcDraw = rcCol;
				rcDraw.X += 4;
				rcDraw.Width -= 4;
				rc.X += 4;
				rc.Width -= 4;

				Color clr;
				// A small image list shifts the text right by the image width even when this item
				// has no image, so labels stay aligned in a column.
				if (item.DvListView.SmallImageList != null) {
					int width = item.DvListView.SmallImageList.ImageSize.Width;
					int height = item.DvListView.SmallImageList.ImageSize.Height;

					rc.X += width;
					rc.Width -= width;

					if (item.ImageIndex >= 0) {
						DvImageList imageList = null;

						// The item's own image list takes precedence over the view's; an index
						// outside the list draws no image.
						if (item.ImageList != null) {
							imageList = item.ImageList;
						} else if (item.DvListView.SmallImageList != null) {
							imageList = item.DvListView.SmallImageList;
						}
						if (imageList != null && item.ImageIndex >= 0 && item.ImageIndex < imageList.Images.Count) {
							// The image is centred vertically in the row.
							Rectangle imgRect = new Rectangle(rcDraw.X, rcDraw.Y + (rcDraw.Height - height) / 2, width, height);
							imgRect = WinControl.GetScaledRect(imgRect, scale);
							imageList.Draw(g, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height, item.ImageIndex);
						}
					}

					rcDraw.X += width;
					rcDraw.Width -= width;
				}

				rcDraw = WinControl.GetScaledRect(rcDraw, scale);

				if (color != _BackColor)
					g.FillRectangle(backBrush, rcDraw.X, rcDraw.Y, rcDraw.Width, rcDraw.Height - nGridWidth);

				if (item.Selected) {
					clr = _controlHost.Focused ? _SelectFgColor : item.ForeColor;
				}
				else {
					clr = item.ForeColor;
				}

				DrawText(g, item.Text, rcDraw, itemFont, clr);
			}
			// From here each pass takes the next column and, while any remain, the next subitem.
			rcCol.X += col.Width;
			DvListViewItem.ListViewSubItem prev_sub_item = null;

			System.Collections.IEnumerator subItems = item.SubItems.GetEnumerator();
			int index = 0;
			// Once the subitems run out on a selected row with full-row select, the remaining
			// visible columns are filled with the selection background instead of stopping.
			bool isFullSelectRemainingDone = false;
			while (true) {

				// Without full-row selection the row ends at the last subitem.
				if (!isFullSelectRemainingDone) {
					if (!subItems.MoveNext()) {
						if (!item.Selected || !_FullRowSelect) {
							break;
						} else {
							isFullSelectRemainingDone = true;
						}
					} else {
						prev_sub_item = (DvListViewItem.ListViewSubItem)subItems.Current;
					}
				}

				// The loop ends past the content's right edge or when the columns run out,
				// whichever comes first.
				if (rcCol.X > _ContentRect.Right)
					break;

				if (!ieCol.MoveNext())
					break;

				col = (DvColumnHeader)ieCol.Current;
				rcCol.Width = col.Width;
				if (rcCol.Right >= _ContentRect.X) {
					// Cells fully to the left of the visible area are skipped but still advance
					// the x position.
					if (isFullSelectRemainingDone) {
						// Draw the extra space created by full row selected
						Rectangle highlightRc = new Rectangle(rcCol.X + nGridWidth, rcCol.Y, rcCol.Width - nGridWidth, rcCol.Height - nGridWidth);
						highlightRc = WinControl.GetScaledRect(highlightRc, scale);
						g.FillRectangle(backBrush, highlightRc);
					} else {
						DoDrawDetailSubItem(g, scale, item, prev_sub_item, index, rcCol, itemFont, state);
					}
				}
				rcCol.X += col.Width;
				index++;
			}

			// The focus rectangle spans the row after the first-column image, and only while the
			// host has focus.
			if (_FocusedItem == item && _controlHost.Focused) {
				ControlPaint.DrawFocusRectangle(g, WinControl.GetScaledRect(rc, scale));
			}
		}

		/// <summary>
		/// Draws an item as a small image on the left with its text beside it; List view draws its
		/// items this way too.
		/// </summary>
		protected virtual void DoDrawSmallIconItem(Graphics g, int scale, DvListViewItem item, Rectangle rc, ListViewItemStates state)
		{
			if (item.DvListView.SmallImageList != null) {
				int imgWidth = item.DvListView.SmallImageList.ImageSize.Width;
				int imgHeight = item.DvListView.SmallImageList.ImageSize.Height;
				if (item.ImageIndex >= 0) {
					DvImageList imageList = null;

					// The item's own image list takes precedence; the image is centred vertically
					// at the cell's left edge.
					if (item.ImageList != null) {
						imageList = item.ImageList;
					} else if (item.DvListView.SmallImageList != null) {
						imageList = item.DvListView.SmallImageList;
					}
					if (imageList != null && item.ImageIndex >= 0 && item.ImageIndex < imageList.Images.Count) {
						Rectangle imgRect = new Rectangle(rc.X, rc.Y + (rc.Height - imgHeight) / 2, imgWidth, imgHeight);
						imgRect = WinControl.GetScaledRect(imgRect, scale);
						imageList.Draw(g, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height, item.ImageIndex);
					}
				}
				// With a 16-pixel image the text starts 20 pixels in and the text area is 24
				// pixels narrower. Without a small image list the text area is simply 8 pixels
				// narrower.
				imgWidth = imgWidth + 4;
				rc.X += imgWidth;
				rc.Width -= imgWidth + 4;
			} else {
				rc.Width = rc.Width - 8;
			}

			SolidBrush backBrush = null;
			Color color;
			// Selection background follows host focus, the same as in Details rows.
			if (item.Selected) {
				color = _controlHost.Focused ? _SelectBgColor : _SelectUnfocusBgColor;
			} else {
				color = item.BackColor;
			}

			if (color != _BackColor)
				backBrush = new SolidBrush(color);

			Font itemFont;
			if (item.Font != null)
				itemFont = new Font(item.Font.FontFamily, item.Font.Size * scale, item.Font.Style);
			else
				itemFont = new Font(_Font.FontFamily, _Font.Size * scale, _Font.Style);

			Color clr;
			if (item.Selected) {
				clr = _controlHost.Focused ? _SelectFgColor : item.ForeColor;
			} else {
				clr = item.ForeColor;
			}

			rc = WinControl.GetScaledRect(rc, scale);

			// The text area is filled only when the item is selected or has a background of its
			// own.
			if (item.Selected || color != _BackColor)
				g.FillRectangle(backBrush, rc.X, rc.Y, rc.Width, rc.Height);

			DrawText(g, item.Text, rc, itemFont, clr);

			if (_FocusedItem == item && _controlHost.Focused) {
				ControlPaint.DrawFocusRectangle(g, rc);
			}
		}

		/// <summary>
		/// Draws an item as a large image centred at the top of its cell with the label below. The
		/// label is measured in the unscaled font, clamped, then drawn in a scaled copy.
		/// </summary>
		protected virtual void DoDrawLargeIconItem(Graphics g, int scale, DvListViewItem item, Rectangle rc, ListViewItemStates state)
		{
			SolidBrush backBrush = null;
			Color color;
			if (item.Selected) {
				color = _controlHost.Focused ? _SelectBgColor : _SelectUnfocusBgColor;
			} else {
				color = item.BackColor;
			}

			if (color != _BackColor) {
				backBrush = new SolidBrush(color);
			}

			Font itemFont;
			if (item.Font != null)
				itemFont = item.Font;
			else
				itemFont = _Font;

			// The image is horizontally centred; with no text, the focus rectangle goes around the
			// image, whether or not the host has focus.
			if (item.DvListView.LargeImageList != null) {
				int width = item.DvListView.LargeImageList.ImageSize.Width;
				int height = item.DvListView.LargeImageList.ImageSize.Height;
				if (item.ImageIndex >= 0) {
					DvImageList imageList = null;

					if (item.ImageList != null)
						imageList = item.ImageList;
					else if (item.DvListView.LargeImageList != null)
						imageList = item.DvListView.LargeImageList;

					if (imageList != null && item.ImageIndex >= 0 && item.ImageIndex < imageList.Images.Count) {
						// A 48-pixel image in a 91-pixel cell starts 21 pixels in.
						Rectangle imgRect = new Rectangle(rc.X + (rc.Width - width) / 2, rc.Y, width, height);
						imgRect = WinControl.GetScaledRect(imgRect, scale);
						imageList.Draw(g, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height, item.ImageIndex);
						if (_FocusedItem == item && string.IsNullOrEmpty(item.Text)) {
							ControlPaint.DrawFocusRectangle(g, imgRect);
						}
					}
				}

				// The label starts 2 pixels below the image.
				height += 2;
				rc.Y += height;
				rc.Height -= height;
			}

			string text = item.Text;
			// The measured width gets one font height of padding and is capped at the cell width
			// minus 2: a 91-pixel cell allows at most 89.
			Size sz = TextRenderer.MeasureText(g, text, itemFont, rc.Size, TextFormatFlags.WordBreak);
			sz.Width += itemFont.Height;
			// The label is then centred in the cell.
			if (sz.Width > _ItemColWidth - 2) {
				sz.Width = _ItemColWidth - 2;
			}
			rc.X += (rc.Width - sz.Width) / 2;
			rc.Width = sz.Width;
			rc.Height = sz.Height;
			// An unselected label is cut at 28 pixels high; a selected one may use up to the line
			// height minus 2, so its wrapped text shows in full.
			if (!item.Selected && rc.Height > 28)
				rc.Height = 28;
			else if (rc.Height > _ItemHeight - 2)
				rc.Height = _ItemHeight - 2;

			// Measuring happened in the unscaled font; only the drawing uses the scaled copy.
			itemFont = new Font(itemFont.FontFamily, itemFont.Size * scale, itemFont.Style);

			rc = WinControl.GetScaledRect(rc, scale);

			if (color != _BackColor)
				g.FillRectangle(backBrush, rc.X, rc.Y, rc.Width, rc.Height);

			Color clr;
			if (item.Selected) {
				clr = _controlHost.Focused ? _SelectFgColor : item.ForeColor;
			} else {
				clr = item.ForeColor;
			}

			// Centred text with an end ellipsis; the StringFormat wraps by default.
			StringFormat format = CreateStringformat( TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter);
			g.DrawString(text, itemFont, new SolidBrush(clr), rc, format);

			if (_FocusedItem == item && _controlHost.Focused) {
				ControlPaint.DrawFocusRectangle(g, rc);
			}
		}

		/// <summary>
		/// Draws a tile: a large image centred vertically on the left, and to its right a block
		/// with the item text followed by one line per subitem. The block is centred vertically and
		/// cut to the cell.
		/// </summary>
		protected virtual void DoDrawTileItem(Graphics g, int scale, DvListViewItem item, Rectangle rc, ListViewItemStates state)
		{
			// The text area starts 4 pixels after the image and is 8 pixels narrower than the
			// remaining width; without large images it is only 8 pixels narrower.
			if (item.DvListView.LargeImageList != null) {
				int width = item.DvListView.LargeImageList.ImageSize.Width;
				int height = item.DvListView.LargeImageList.ImageSize.Height;

				if (item.ImageIndex >= 0) {
					DvImageList imageList = null;

					if (item.ImageList != null)
						imageList = item.ImageList;
					else if (item.DvListView.LargeImageList != null)
						imageList = item.DvListView.LargeImageList;

					if (imageList != null && item.ImageIndex >= 0 && item.ImageIndex < imageList.Images.Count) {
						Rectangle imgRect = new Rectangle(rc.X, rc.Y + (rc.Height - height) / 2, width, height);
						imgRect = WinControl.GetScaledRect(imgRect, scale);
						imageList.Draw(g, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height, item.ImageIndex);
					}
				}
				width = width + 4;
				rc.X += width;
				rc.Width -= width + 4;
			}
			else
				rc.Width -= 8;

			// The text block keeps 2 pixels clear at the top and bottom.
			rc.Y += 2;
			rc.Height -= 4;

			SolidBrush backBrush = null;
			Color color;
			if (item.Selected) {
				color = _controlHost.Focused ? _SelectBgColor : _SelectUnfocusBgColor;
			}
			else
				color = item.BackColor;

			if (color != _BackColor)
				backBrush = new SolidBrush(color);

			Font itemFont;
			Font prevFont;
			if (item.Font != null)
				itemFont = item.Font;
			else
				itemFont = _Font;

			prevFont = itemFont;
			int nHeight = prevFont.Height;

			// Adds one font height per subitem, using a subitem's own font only when item style is
			// not forced. With an 18-pixel font and two subitems: 18 + 18 + 18 = 54.
			int sub_items_count = item.SubItems.Count;
			for (int index = 0; index < sub_items_count; index++) {
				DvListViewItem.ListViewSubItem sub_item = item.SubItems[index];
				// Stops adding once the block already fills the cell.
				if (nHeight >= rc.Height)
					break;

				if (!item.UseItemStyleForSubItems && sub_item.Font != null)
					itemFont = sub_item.Font;
				else
					itemFont = prevFont;

				int nPrevHeight = itemFont.Height;
				nHeight += itemFont.Height;

				// The last subitem may wrap, so its measured height at the block width adds any
				// extra beyond one line.
				if (index == sub_items_count - 1) {
					Size sz = TextRenderer.MeasureText(sub_item.Text, itemFont, new Size(rc.Width, 500), TextFormatFlags.WordBreak);
					if (sz.Height > nPrevHeight)
						nHeight += sz.Height - nPrevHeight;
				}
			}

			if (nHeight > rc.Height)
				nHeight = rc.Height;

			// The block is centred vertically, then cut to the cell height.
			rc.Y += (rc.Height - nHeight) / 2;
			rc.Height = nHeight;


			// One fill covers the whole block when the item is selected or its style applies to
			// all lines; otherwise each line fills its own background below.
			if (item.Selected || (item.UseItemStyleForSubItems && color != _BackColor)) {
				Rectangle tmpRect = WinControl.GetScaledRect(rc, scale);
				g.FillRectangle(backBrush, tmpRect.X, tmpRect.Y, tmpRect.Width, tmpRect.Height);
			}

			Color clr;
			if (item.Selected) {
				clr = _controlHost.Focused ? _SelectFgColor : item.ForeColor;
			}
			else
				clr = item.ForeColor;

			// A single-line format for every line except the last, which wraps.
			StringFormat singleLnFormat = CreateStringformat(TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
			StringFormat multiLnFormat = CreateStringformat(TextFormatFlags.WordBreak);

			Rectangle rcTile = rc;
			int nPrevSubItemHeight = prevFont.Height;
			// With subitems, the item text gets one line; without any, it may wrap over the whole
			// block.
			if (sub_items_count != 0)
				rcTile.Height = nPrevSubItemHeight;

			// draw the main item
			Rectangle mainItemRect = WinControl.GetScaledRect(rcTile, scale);
			// The main line gets its own background only in per-line style mode.
			if (!item.Selected && !item.UseItemStyleForSubItems && color != _BackColor) {
				Rectangle tmpRect = WinControl.GetScaledRect(rcTile, scale);
				g.FillRectangle(backBrush, tmpRect.X, tmpRect.Y, tmpRect.Width, tmpRect.Height);
			}
			g.DrawString(item.Text, new Font(prevFont.FontFamily, prevFont.Size * scale, prevFont.Style), new SolidBrush(clr), mainItemRect, sub_items_count != 0 ? singleLnFormat : multiLnFormat);

			// now draw the subitems, if any
			for (int index = 0; index < sub_items_count; index++) {
				DvListViewItem.ListViewSubItem sub_item = item.SubItems[index];
				// Each subitem line starts below the previous one, at the previous line's font
				// height.
				rcTile.Y += nPrevSubItemHeight;

				if (!item.UseItemStyleForSubItems && sub_item.Font != null)
					itemFont = sub_item.Font;
				else
					itemFont = prevFont;
				nPrevSubItemHeight = itemFont.Height;

				// The last subitem takes all remaining block height so wrapped text can use it.
				if (index == sub_items_count - 1)
					rcTile.Height = rc.Bottom - rcTile.Y;
				else
					rcTile.Height = nPrevSubItemHeight;

				// A line that would end below the block is not drawn, and neither are the ones
				// after it.
				if (rcTile.Bottom > rc.Bottom)
					break;

				if (item.Selected)
					clr = _SelectFgColor;
				else if (item.UseItemStyleForSubItems)
					clr = item.ForeColor;
				else
					clr = sub_item.ForeColor;

				color = sub_item.BackColor;

				Rectangle tmpRect = WinControl.GetScaledRect(rcTile, scale);
				if (!item.Selected && !item.UseItemStyleForSubItems && color != _BackColor) {
					g.FillRectangle(new SolidBrush(color), tmpRect.X, tmpRect.Y, tmpRect.Width, tmpRect.Height);
				}
				g.DrawString(sub_item.Text, new Font(itemFont.FontFamily, itemFont.Size * scale, itemFont.Style), new SolidBrush(clr), tmpRect, index < sub_items_count - 1 ? singleLnFormat : multiLnFormat);
			}

			// show focus rect
			if (_FocusedItem == item && _controlHost.Focused) {
				ControlPaint.DrawFocusRectangle(g, WinControl.GetScaledRect(rc, scale));
			}
		}

		/// <summary>
		/// Selects the per-item drawer for the icon and tile views; Details and List items are
		/// drawn elsewhere.
		/// </summary>
		protected void DoDrawLRItem(Graphics g, int scale, DvListViewItem item, Rectangle rc, ListViewItemStates state)
		{
			if (_View == View.LargeIcon)
				DoDrawLargeIconItem(g, scale, item, rc, state);
			else if (_View == View.SmallIcon)
				DoDrawSmallIconItem(g, scale, item, rc, state);
			else if (_View == View.Tile)
				DoDrawTileItem(g, scale, item, rc, state);
		}

		/// <summary>
		/// Draws icon and tile items line by line from the first line reached by the vertical
		/// scroll, left to right within each line.
		/// </summary>
		protected void DoDrawLRIconItems(Graphics g, int scale)
		{
			int line = _VScrollY / _ItemHeight;
			int delta = _VScrollY - line * _ItemHeight;

			int i = 0;
			int n = _Items.Count;
			int curCol = 0;
			// The first cell is at the content left, raised by that shift.
			Rectangle rc = new Rectangle(_ContentRect.X, _ContentRect.Y - delta, _ItemColWidth, _ItemHeight);
			Rectangle focusedRC = Rectangle.Empty;
			DvListViewItem focusedItem = null;
			i = line * _ItemColumns;
			for (; i < _Items.Count; i++) {
				DvListViewItem item = _Items[i];
				// The focused item is drawn after all others, so its focus rectangle and a taller
				// selected label are not painted over by neighbours.
				bool bFocus = item.Focused;
				if (bFocus) {
					focusedRC = rc;
					focusedItem = item;
				} else {
					ListViewItemStates state = (item == _hoverItem) ? ListViewItemStates.Hot : ListViewItemStates.Default;
					DoDrawLRItem(g, scale, item, rc, state);
				}
				if (curCol < _ItemColumns - 1) {
					curCol++;
					rc.X += _ItemColWidth;
				} else {
					curCol = 0;
					rc.X = _ContentRect.X;
					rc.Y += _ItemHeight;
				}
				// Drawing stops once the next row starts below the content area.
				if (rc.Y > _ContentRect.Bottom)
					break;
			}

			// The focused item may be outside the drawn range, in which case it is not drawn.
			if (focusedItem != null) {
				ListViewItemStates state = (focusedItem == _hoverItem) ? ListViewItemStates.Hot : ListViewItemStates.Default;
				DoDrawLRItem(g, scale, focusedItem, focusedRC, state);
			}
		}

		/// <summary>
		/// Draws Details rows from _TopItem downwards until a row starts below the content area.
		/// </summary>
		protected virtual void DoDrawDetailItems(Graphics g, int scale)
		{
			int n = _Items.Count;
			// Rows span the total column width and start at the content left minus the horizontal
			// scroll.
			Rectangle rc = new Rectangle(_ContentRect.X - _HScrollX, _ContentRect.Y, _TotalWidth, _ItemHeight);

			int i = 0;

			// With grid lines on, each row is one pixel shorter so the line under it stays
			// visible.
			if (_GridLines)
				rc.Height--;

			i = _TopItem;

			for (; i < _Items.Count; i++) {
				DvListViewItem item = _Items[i];
				ListViewItemStates state = (item == _hoverItem) ? ListViewItemStates.Hot : ListViewItemStates.Default;

				DoDrawDetailItem(g, scale, item, rc, state);
				rc.Y += _ItemHeight;
				if (rc.Y > _ContentRect.Bottom)
					break;
			}
		}

		protected virtual void DoDrawListItem(Graphics g, int scale, DvListViewItem item, Rectangle rc, ListViewItemStates state)
		{
			DoDrawSmallIconItem(g, scale, item, rc, state);
		}

		/// <summary>
		/// Draws List items column by column: each column is filled top to bottom with _ItemRows
		/// items, then the next column starts to the right.
		/// </summary>
		protected virtual void DoDrawListItems(Graphics g, int scale)
		{
			int line = _HScrollX;

			int i = 0;
			int n = _Items.Count;
			int curCol = 0;
			Rectangle rc = new Rectangle(_ContentRect.X, _ContentRect.Y, _ItemColWidth, _ItemHeight);
			Rectangle focusedRC = Rectangle.Empty;
			DvListViewItem focusedItem = null;
			// The first index is the scrolled column times the rows per column: 5 rows with
			// _HScrollX 2 starts at item 10.
			i = line * _ItemRows;
			for (; i < _Items.Count; i++) {
				DvListViewItem item = _Items[i];
				if (item.Focused) {
					focusedRC = rc;
					focusedItem = item;
				} else {
					ListViewItemStates state = (item == _hoverItem) ? ListViewItemStates.Hot : ListViewItemStates.Default;
					DoDrawListItem(g, scale, item, rc, state);
				}
				// After the last row of a column, drawing moves one cell width right and back to
				// the top.
				if (curCol < _ItemRows - 1) {
					curCol++;
					rc.Y += _ItemHeight;
				} else {
					curCol = 0;
					rc.X += _ItemColWidth;
					rc.Y = _ContentRect.Y;
				}
				// Stops once a column starts beyond the content's right edge; the focused item is
				// drawn last, as in the icon views.
				if (rc.X > _ContentRect.Right)
					break;
			}

			if (focusedItem != null) {
				ListViewItemStates state = (focusedItem == _hoverItem) ? ListViewItemStates.Hot : ListViewItemStates.Default;
				DoDrawListItem(g, scale, focusedItem, focusedRC, state);
			}
		}

		protected virtual void DoDrawSmallIconItems(Graphics g, int scale)
		{
			DoDrawLRIconItems(g, scale);
		}

		protected virtual void DoDrawLargeIconItems(Graphics g, int scale)
		{
			DoDrawLRIconItems(g, scale);
		}

		protected virtual void DoDrawTileItems(Graphics g, int scale)
		{
			DoDrawLRIconItems(g, scale);
		}

		/// <summary>
		/// Dispatches item drawing by view; each routine assumes the layout fields set for that
		/// view.
		/// </summary>
		protected virtual void DoDrawItems(Graphics g, int scale)
		{
			if (_View == View.Details)
				DoDrawDetailItems(g, scale);
			else if (_View == View.List)
				DoDrawListItems(g, scale);
			else if (_View == View.SmallIcon)
				DoDrawSmallIconItems(g, scale);
			else if (_View == View.LargeIcon)
				DoDrawLargeIconItems(g, scale);
			else if (_View == View.Tile)
				DoDrawTileItems(g, scale);
		}
		#endregion

		#region Properties

		public ItemActivation Activation {
			get { return _Activation; }
			set { _Activation = value; }
		}

		public ListViewAlignment Alignment {
			get { return _Alignment; }
			set { _Alignment = value; }
		}

		public bool AllowColumnReorder {
			get { return _AllowColumnReorder; }
			set { _AllowColumnReorder = value; }
		}

		/// <summary>
		/// When true, a press on an item records it as a drag candidate for OnMouseMove.
		/// </summary>
		public bool AllowDrag {
			get;
			set;
		}

		/// <summary>
		/// Reads and writes the host's own flag; the drag handlers check it before forwarding.
		/// </summary>
		public bool AllowDrop {
			get { return _controlHost.AllowDrop;  }
			set { _controlHost.AllowDrop = value; }
		}

		public bool AutoArrange {
			get { return _AutoArrange; }
			set { _AutoArrange = value; }
		}

		public Color BackColor {
			get { return _BackColor; }
			set {	_BackColor = value; }
		}

		public Color BackStripeColor {
			get { return _BackStripeColor; }
			set { _BackStripeColor = value; }
		}

		public ImageLayout BackgroundImageLayout {
			get { return _BackgroundImageLayout; }
			set { _BackgroundImageLayout = value; }
		}

		public bool BackgroundImageTiled {
			get { return _BackgroundImageTiled; }
			set { _BackgroundImageTiled = value; }
		}

		public Rectangle Bounds {
			get { return BoundingBox;  }
			set { BoundingBox = value; }
		}

		public BorderStyle BorderStyle {
			get { return _BorderStyle; }
			set { _BorderStyle = value; }
		}

		public bool CheckBoxes {
			get { return _CheckBoxes; }
			set { _CheckBoxes = value; }
		}

		public ListView.CheckedIndexCollection CheckedIndices {
			get { return _CheckedIndices; }
		}

		public ListView.CheckedListViewItemCollection CheckedItems {
			get { return _CheckedItems; }
		}

		public ColumnHeaderCollection Columns {
			get { return _Columns; }
		}

		/// <summary>
		/// Spacing for the active view only. SmallIcon with a stored 0 returns the client width,
		/// which makes one item per line.
		/// </summary>
		public int ColumnSpacing {
			get {
				if (_View == View.SmallIcon && _ColumnSpacing[(int)_View] == 0)
					return _clientRect.Width;
				else
					return _ColumnSpacing[(int)_View];
			}
			// Any positive value is stored for the active view. Otherwise LargeIcon, Tile and List
			// return to their defaults. SmallIcon uses the client width for 0 and, for a negative
			// value, the widest item text plus one font height.
			set {
				if (value > 0)
					_ColumnSpacing[(int)_View] = value;
				else if (_View == View.LargeIcon)
					_ColumnSpacing[(int)_View] = LARGEICON_SPACING;
				else if (_View == View.Tile)
					_ColumnSpacing[(int)_View] = TILE_SPACING;
				else if (_View == View.SmallIcon) {
					// This branch stores the current client width; the getter also reads a stored
					// 0 as the client width.
					if (value == 0) {
						_ColumnSpacing[(int)_View] = _clientRect.Width;
					} else {
						Font curFont;
						int itemWidth = 0;

						// Items with empty text do not count; with no items the spacing becomes 0,
						// which the getter again reads as the client width.
						for (int i = 0; i < _Items.Count; i++) {
							DvListViewItem item = _Items[i];
							if (item.Font != null)
								curFont = item.Font;
							else
								curFont = _Font;

							if (item.Text != null && item.Text.Length > 0) {
								Size sz = TextRenderer.MeasureText(item.Text, curFont);
								sz.Width += curFont.Height;
								if (sz.Width > itemWidth)
									itemWidth = sz.Width;
							}
						}
						_ColumnSpacing[(int)_View] = itemWidth;
					}
				}
				else if (_View == View.List)
					_ColumnSpacing[(int)_View] = LIST_SPACING;

				// Layout and repaint follow every assignment, including no-change ones.
				SetClientRects();
				Invalidate();
			}
		}

		/// <summary>
		/// Dropping the buffer makes the next paint create a new one.
		/// </summary>
		public bool DoubleBuffered {
			get { return _DoubleBuffered;  }
			set { _DoubleBuffered = value; _doubleBuffer = null; }
		}

		public DvListViewItem FocusedItem {
			get  {
				return _FocusedItem; 
			}
			set  {
			}
		}

		/// <summary>
		/// Null is replaced with the default font, so code reading _Font.Height never meets null.
		/// </summary>
		public Font Font {
			set
			{
				if (value == null)
				{
					_Font = Control.DefaultFont;
					return;
				}
				_Font = value;
			}
			get { return _Font; }
		}

		public Color ForeColor {
			get
			{
				return _ForeColor;
			}
			set {}
		}

		public bool FullRowSelect {
			get
			{
				return _FullRowSelect;
			}
			set
			{
				_FullRowSelect = value;
			}
		}

		public bool GridLines {
			get { return _GridLines; }
			set
			{
				_GridLines = value;
			}
		}

		public ListViewGroupCollection Groups {
			get { return _Groups; }
		}

		/// <summary>
		/// Header visibility changes the content rectangle, so layout is recomputed.
		/// </summary>
		public ColumnHeaderStyle HeaderStyle {
			get { return _HeaderStyle; }
			set {
				_HeaderStyle = value;
				SetClientRects();
			}
		}

		public bool HideSelection {
			get { return _HideSelection; }
			set { _HideSelection = value; }
		}

		public bool HotTracking {
			get { return _HotTracking; }
			set { _HotTracking = value; }
		}

		public bool HoverSelection {
			get { return _HoverSelection; }
			set {
				_HoverSelection = value;
			}
		}

		public ListViewInsertionMark InsertionMark {
			get { return null; }
		}

		public ListViewItemCollection Items {
			get {
				return _Items;
			}
		}

		public bool LabelEdit {
			get { return _LabelEdit; }
			set { _LabelEdit = value; }
		}

		public bool LabelWrap {
			get { return _LabelWrap;	}
			set { _LabelWrap = value; }
		}

		public DvImageList LargeImageList {
			get {
				return _LargeImageList;
			}
			set {
				_LargeImageList = value;
			}
		}

		public IComparer ListViewItemSorter {
			get
			{
				return _ListViewItemSorter;
			}
			set	{}
		}

		public bool MultiSelect {
			get
			{
				return _MultiSelect;
			}
			set
			{
				_MultiSelect = value;
			}
		}

		public bool ForceMultiSelect {
			get { return _ForceMultiSelect; }
			set { _ForceMultiSelect = value;
			}
		}

		/// <summary>
		/// Values of 0 or more are stored as the floor. A negative value in Tile view computes the
		/// tallest item's stacked font heights plus 4; in other views it stores 0. Layout is not
		/// recomputed here; the next CalcLineHeight applies it.
		/// </summary>
		public int MinLineHeight {
			get { return _MinLineHeight; }
			set {
				if (value >= 0) {
					_MinLineHeight = value;
				} else {
					// An item with an 18-pixel font and two subitems using the same font needs 54,
					// so the floor becomes 58.
					if (_View == View.Tile) {
						// Set minimum line height to fit in item
						Font curFont, subItemFont;
						int newLineHeight = 0;

						foreach (DvListViewItem item in _Items) {
							if (item.Font != null)
								curFont = item.Font;
							else
								curFont = _Font;

							int nHeight = curFont.Height;
							foreach (DvListViewItem.ListViewSubItem sub_item in item.SubItems) {
								if (!item.UseItemStyleForSubItems && sub_item.Font != null)
									subItemFont = sub_item.Font;
								else
									subItemFont = curFont;

								nHeight += subItemFont.Height;
							}
							if (nHeight > newLineHeight)
								newLineHeight = nHeight;
						}
						// The extra 4 matches the 2-pixel top and bottom margins in
						// DoDrawTileItem.
						_MinLineHeight = newLineHeight + 4;
					} else
						_MinLineHeight = 0;
				}
			}
		}

		public bool OwnerDraw {
			get { return _OwnerDraw; }
			set { _OwnerDraw = value; }
		}

		public Padding Padding {
			get	{	return _Padding;	}
			set {}
		}

		public bool RightToLeftLayout {
			get { return _RightToLeftLayout; }
			set { _RightToLeftLayout = value; }
		}

		public bool Scrollable {
			get
			{
				return _Scrollable;
			}
			set
			{
				_Scrollable = value;
			}
		}

		public bool ScrollableColumns {
			get { return _ScrollableColumns; }
			set {
				_ScrollableColumns = value;
			}
		}

		public SelectedIndexCollection SelectedIndices {
			get {
				return _SelectedIndices;
			}
		}

		public SelectedItemCollection SelectedItems {
			get {
				return _SelectedItems;
			}
		}

		public bool ShowGroups {
			get { return _ShowGroups; }
			set {
				_ShowGroups = value; }
		}

		public bool ShowItemToolTips {
			get { return _ShowItemToolTips; }
			set { _ShowItemToolTips = value;	}
		}

		public DvImageList SmallImageList {
			get { return _SmallImageList; }
			set {
				_SmallImageList = value;
			}
		}

		public SortOrder Sorting
		{
			get
			{
				return _Sorting;
			}
			set
			{
			}
		}

		public ImageList StateImageList
		{
			get
			{
				return _StateImageList;
			}
			set
			{
			}
		}

		public string Text
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public Size TileSize
		{
			get { return _TileSize; }
			set { }
		}

		/// <summary>
		/// Returns null when _TopItem is outside the item list.
		/// </summary>
		public DvListViewItem TopItem {
			get { 
				if (_TopItem >= 0 && _TopItem < _Items.Count)
					return _Items[_TopItem];

				return null; 
			}
			// An item not in the list stores -1; nothing is scrolled or repainted here.
			set
			{
				_TopItem = _Items.IndexOf(value);
			}
		}

		// Not supported
		public bool UseCompatibleStateImageBehavior
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// A new view changes every layout value, so layout and repaint follow.
		/// </summary>
		public View View {
			get {	return _View;	}
			set {
				_View = value;
				SetClientRects();
				Invalidate();
			}
		}

		public int VirtualListSize {
			get {
				return _VirtualListSize;
			}
			set {
				_VirtualListSize = value;
			}
		}

		public bool VirtualMode {
			get {
				return _VirtualMode;
			}
			set {
				_VirtualMode = value;
			}
		}
		#endregion


		#region Functions
		public void ArrangeIcons()
		{
			ArrangeIcons(_Alignment);
		}

		public void ArrangeIcons(ListViewAlignment value)
		{
		}

		public void AutoResizeColumn(int columnIndex, ColumnHeaderAutoResizeStyle headerAutoResize)
		{
		}

		public void AutoResizeColumns(ColumnHeaderAutoResizeStyle headerAutoResize)
		{
		}

		/// <summary>
		/// There is no nesting count: the first EndUpdate resumes layout and painting whatever
		/// number of BeginUpdate calls preceded it.
		/// </summary>
		public void BeginUpdate()
		{
			_drawingSuspended = true;
		}

		public void Clear()
		{
		}


		protected void CreateHandle()
		{
		}

		/// <summary>
		/// Clears the flag before SetClientRects, which returns early while it is set.
		/// </summary>
		public void EndUpdate()
		{
			_drawingSuspended = false;
			SetClientRects();
			Invalidate();
		}

		/// <summary>
		/// Scrolls, if needed, so the item at index is shown; out-of-range indices and items
		/// already visible are left alone.
		/// </summary>
		public void EnsureVisible(int index)
		{
			if (index < 0 || index >= _Items.Count) return;

			if (_View == View.Details) {
				// Calc visible items
				int itemsVisible = _ContentRect.Height / _ItemHeight;
				// A partial last row counts only if more than half shows: a 100-pixel height with
				// 15-pixel rows gives 6 rows plus a 10-pixel remainder, which is more than 7, so
				// 7.
				if (_ContentRect.Height % _ItemHeight > _ItemHeight / 2)
					itemsVisible++;
				if (index >= _TopItem && index < _TopItem + itemsVisible) return;

				// Items on the last page pull the top back so the list ends at the bottom: 32
				// items, 7 visible and index 30 give top item 25.
				if (index >= _Items.Count - itemsVisible)
					_TopItem = _Items.Count - itemsVisible;
				else
					_TopItem = index;

				_controlHost.ScrollPosition = new Point(_controlHost.ScrollPosition.X, _TopItem);
				Invalidate(_ContentRect);
				return;
			}
			else if (_View == View.List) {
				// Calc visible items
				int firstCol = _HScrollX * _ItemRows;

				// Here only fully visible rows and columns count.
				int rowsVisible = _ContentRect.Height / _ItemHeight;
				int colsVisible = _ContentRect.Width / _ItemColWidth;

				int itemsVisible = rowsVisible * colsVisible;

				if (index >= firstCol && index < firstCol + itemsVisible)
					return;

				// The target is the column holding the index, which the host may clamp; _HScrollX
				// then takes the host's value.
				int scrollCol = index / rowsVisible;
				_controlHost.ScrollPosition = new Point(scrollCol, 0);
				_HScrollX = _controlHost.ScrollPosition.X;
				Invalidate();
				// The host control is updated at once so the new columns are painted before the
				// method returns.
				_controlHost.WinControl.Update();
				return;
			}
			else {
				// Calc visible items
				int firstLine = _VScrollY / _ItemHeight * _ItemColumns;
				// The visible range is counted in whole lines, a partial line included.
				int vLinesVisble = _ContentRect.Height / _ItemHeight;
				if (_ContentRect.Height % _ItemHeight > 0)
					vLinesVisble++;
				int n = vLinesVisble * _ItemColumns;
				if (index >= firstLine && index < firstLine + n) return;

				int line = index / _ItemColumns;
				int nLastLine = n;
				// Empty cells in a short last line are taken off the page count.
				if (_Items.Count % _ItemColumns > 0)
					nLastLine -= _ItemColumns - _Items.Count % _ItemColumns;

				// The scroll is stored in pixels, a whole number of lines, and passed to the host.
				if (index >= _Items.Count - nLastLine)
					line = (_Items.Count - nLastLine) / _ItemColumns;

				_VScrollY = line * _ItemHeight;
				_controlHost.ScrollPosition = new Point(_controlHost.ScrollPosition.X, _VScrollY);
				Invalidate(_ContentRect);
				return;
			}
		}

		/// <summary>
		/// Returns the first item whose text is exactly equal (case-sensitive), or null.
		/// </summary>
		public DvListViewItem FindItemWithText(string text)
		{
			foreach (DvListViewItem item in _Items) {
				if (item.Text == text)
					return item;
			}
			return null;
		}

		public DvListViewItem FindItemWithText(string text, bool includeSubItemsInSearch, int startIndex)
		{
			return null;
		}

		public DvListViewItem FindItemWithText(string text, bool includeSubItemsInSearch, int startIndex, bool isPrefixSearch)
		{
			return null;
		}

		public DvListViewItem FindNearestItem(SearchDirectionHint dir, Point point)
		{
			return FindNearestItem(dir, point.X, point.Y);
		}

		public DvListViewItem FindNearestItem(SearchDirectionHint searchDirection, int x, int y)
		{
			return null;
		}

		/// <summary>
		/// Maps a control point to the item under it in the active view, or null; coordinates are
		/// first made relative to the content rectangle.
		/// </summary>
		public DvListViewItem GetItemAt(int x, int y)
		{
			// Any other ArgumentOutOfRangeException from the item lookups also yields null.
			x -= _ContentRect.X;
			y -= _ContentRect.Y;
			try {
				if (_View == View.Details) {
					if (_TopItem < 0)
						return null;

					// Calc visible items
					int nItem = y / _ItemHeight;
					// Details row = y / line height + top item: y 40 with 17-pixel lines and top
					// item 5 gives item 7.
					nItem += _TopItem;
					if (nItem >= _Items.Count)
						return null;

					return _Items[nItem];
				} else if (_View == View.List) {
					// Calc visible items
					int nLine = y / _ItemHeight;
					int nCol = x / _ItemColWidth + _HScrollX;
					if (nLine >= _ItemRows || nCol >= _ItemColumns)
						return null;

					int nItem = nCol * _ItemRows + nLine;
					if (nItem < 0 || nItem >= _Items.Count)
						return null;

					return _Items[nItem];
				} else {
					// Points right of the last item column hit nothing.
					if ((x > _ItemColumns * _ItemColWidth) )
						return null;
					int nLine = (y + _VScrollY) / _ItemHeight;
					int nCol = x / _ItemColWidth;
					if (nLine >= _ItemRows || nCol >= _ItemColumns)
						return null;

					int nItem = nLine * _ItemColumns + nCol;
					if (nItem < 0 || nItem >= _Items.Count)
						return null;

					return _Items[nItem];
				}
			} catch (System.ArgumentOutOfRangeException) {
				// Any other index failure counts as no item.
				return null;
			}
		}

		public Rectangle GetItemRect(int index)
		{
			return GetItemRect(index, ItemBoundsPortion.Entire);
		}

		public Rectangle GetItemRect(int index, ItemBoundsPortion portion)
		{
			return new Rectangle(0, 0, 0, 0);
		}

		public DvListViewHitTestInfo HitTest(Point point)
		{
			return HitTest(point.X, point.Y);
		}

		/// <summary>
		/// Always returns a result. Points outside the content rectangle give the side they fall
		/// on; inside, an item gives Label and empty space gives None. The subitem is always null.
		/// </summary>
		public DvListViewHitTestInfo HitTest(int x, int y)
		{
			x -= _ContentRect.X;
			y -= _ContentRect.Y;
			DvListViewItem item = null;
			DvListViewItem.ListViewSubItem sub_item = null;

			ListViewHitTestLocations result;
			// Left and right are checked before above and below, so a corner point reports a side.
			if (x < 0) {
				result = ListViewHitTestLocations.LeftOfClientArea;
			} else if (x > this._ContentRect.Width) {
				result = ListViewHitTestLocations.RightOfClientArea;
			} else if (y < 0) {
				result = ListViewHitTestLocations.AboveClientArea;
			} else if (y > this._ContentRect.Height) {
				result = ListViewHitTestLocations.BelowClientArea;
			} else {
				// The point is restored because GetItemAt subtracts the content origin itself.
				x += _ContentRect.X;
				y += _ContentRect.Y;

				// Find item
				item = GetItemAt(x, y);
				if (item == null) {
					result = ListViewHitTestLocations.None;
				} else {
					result = ListViewHitTestLocations.Label;
				}
			}
			return new DvListViewHitTestInfo(item, sub_item, result);
		}

		protected bool IsInputKey(Keys keyData)
		{
			return false;
		}

		protected virtual void OnItemSelectionChanged(DvListViewItemSelectionChangedEventArgs e)
		{
			if (this.ItemSelectionChanged != null) {
				ItemSelectionChanged(this, e);
			}
		}

		protected virtual void OnSelectedIndexChanged(System.EventArgs e)
		{
			if (this.SelectedIndexChanged != null) {
				this.SelectedIndexChanged(this, e);
			}
		}

		/// <summary>
		/// With ForceMultiSelect, a double click on an item sets it selected and focused instead of
		/// toggling; MouseDoubleClick is raised in every case.
		/// </summary>
		protected virtual void OnDoubleClick(MouseEventArgs e)
		{
			// Only item hits change the selection; a double click on empty space just raises the
			// event.
			if (_ForceMultiSelect) {
				DvListViewHitTestInfo hit = HitTest(e.Location.X, e.Location.Y);
				if (hit != null && hit.Item != null) {
					if (hit.Location == ListViewHitTestLocations.Image ||
						hit.Location == ListViewHitTestLocations.Label) {
						_FocusedItem = hit.Item;
						hit.Item.Selected = true;
					}
				}
			}
			if (this.MouseDoubleClick != null) {
				this.MouseDoubleClick(this, e);
			}
		}

		protected void RealizeProperties()
		{
		}

		public void RedrawItems(int startIndex, int endIndex, bool invalidateOnly)
		{
		}

		public void Sort()
		{
		}

		public override string ToString()
		{
			return null;
		}

		protected void UpdateExtendedStyles()
		{
		}

		#endregion

		#region Nested Classes
		/// <summary>
		/// Ordered list of column headers. Each header added through an Add or Insert overload is
		/// given the owning view; adding or removing does not recompute layout, so the next layout
		/// or paint picks up the change.
		/// </summary>
		public class ColumnHeaderCollection
		{
			protected DvListView _Owner;

			protected List<DvColumnHeader> _Columns;

			/// <summary>
			/// A width of 0 or less keeps the header's own default width.
			/// </summary>
			protected virtual DvColumnHeader Add(string key, string text, int width, HorizontalAlignment textAlign, string imageKey, int imageIndex)
			{
				DvColumnHeader col = new DvColumnHeader();
				col.Name = key;
				col.Text = text;
				// This is the check that lets the text-only overloads pass 0.
				if (width > 0)
					col.Width = width;
				col.TextAlign = textAlign;
				col.ImageKey = imageKey;
				col.ImageIndex = imageIndex;

				col.SetOwner(_Owner); // pass this instance
				_Columns.Add(col);

				return col;
			}

			/// <summary>
			/// Unlike Add, a width of 0 becomes 50 here, while negative widths are stored as given.
			/// </summary>
			protected void Insert(int index, string key, string text, int width, HorizontalAlignment textAlign, string imageKey, int imageIndex)
			{
				// The text-only Insert overloads pass 0 and so get 50-pixel columns.
				if (width == 0) width = 50;
				DvColumnHeader col = new DvColumnHeader();
				col.Name = key;
				col.Text = text;
				col.Width = width;
				col.TextAlign = textAlign;
				col.ImageKey = imageKey;
				col.ImageIndex = imageIndex;
				col.SetOwner(_Owner); // pass this instance
				_Columns.Insert(index, col);
			}

			public ColumnHeaderCollection(DvListView owner) 
			{
				_Owner = owner;
				_Columns = new List<DvColumnHeader>();
			}

			public int Count {
				get { return _Columns.Count; }
			}

			public bool IsReadOnly {
				get { return false; }
			}

			public virtual DvColumnHeader this[int index] {
				get
				{
					return _Columns[index];
				}
			}

			/// <summary>
			/// Returns the first column with that name, or null; a null key matches columns without
			/// a name.
			/// </summary>
			public virtual DvColumnHeader this[string key] {
				get
				{
					foreach (DvColumnHeader col in _Columns) {
						if (col.Name == key)
							return col;
					}
					return null;
				}
			}
			/// <summary>
			/// Returns the new column's index, the last position.
			/// </summary>
			public virtual int Add(DvColumnHeader value)
			{
				value.SetOwner(_Owner);
				_Columns.Add(value);
				return _Columns.Count - 1;
			}
			public virtual DvColumnHeader Add(string text)
			{
				return Add(null, text, 0, HorizontalAlignment.Left, null, -1);
			}

			public virtual DvColumnHeader Add(string text, int width)
			{
				return Add(null, text, width, HorizontalAlignment.Left, null, -1);
			}

			public virtual DvColumnHeader Add(string key, string text)
			{
				return Add(key, text, 0, HorizontalAlignment.Left, null, -1);
			}

			public virtual DvColumnHeader Add(string text, int width, HorizontalAlignment textAlign)
			{
				return Add(null, text, width, textAlign, null, -1);
			}

			public virtual DvColumnHeader Add(string key, string text, int width)
			{
				return Add(key, text, width, HorizontalAlignment.Left, null, -1);
			}

			public virtual DvColumnHeader Add(string key, string text, int width, HorizontalAlignment textAlign, int imageIndex)
			{
				return Add(key, text, width, textAlign, null, imageIndex);
			}

			public virtual DvColumnHeader Add(string key, string text, int width, HorizontalAlignment textAlign, string imageKey)
			{
				return Add(key, text, width, textAlign, imageKey, -1);
			}

			public virtual void AddRange(DvColumnHeader [] values)
			{
				foreach (DvColumnHeader value in values) {
					_Columns.Add(value);
				}
			}

			public virtual void Clear()
			{
				_Columns.Clear();
			}

			public bool Contains(DvColumnHeader value)
			{
				return false;
			}

			public virtual bool ContainsKey(string key)
			{
				foreach (DvColumnHeader col in _Columns) {
					if (col.Name == key)
						return true;
				}
				return false;
			}

			public IEnumerator GetEnumerator()
			{
				return _Columns.GetEnumerator();
			}

			public int IndexOf(DvColumnHeader value)
			{
				return _Columns.IndexOf(value);
			}

			/// <summary>
			/// Returns -1 when no column has the name.
			/// </summary>
			public virtual int IndexOfKey(string key)
			{
				int index = 0;
				foreach (DvColumnHeader col in _Columns) {
					if (col.Name == key)
						return index;
					index++;
				}
				return -1; // Not found
			}

			public void Insert(int index, DvColumnHeader value)
			{
				value.SetOwner(_Owner); // pass this instance
				_Columns.Insert(index, value);
			}

			public void Insert(int index, string text)
			{
				Insert(index, null, text, 0, HorizontalAlignment.Left, null, -1);
			}

			public void Insert(int index, string text, int width)
			{
				Insert(index, null, text, width, HorizontalAlignment.Left, null, -1);
			}

			public void Insert(int index, string key, string text)
			{
				Insert(index, key, text, 0, HorizontalAlignment.Left, null, -1);
			}

			public void Insert(int index, string text, int width, HorizontalAlignment textAlign)
			{
				Insert(index, null, text, width, textAlign, null, -1);
			}

			public void Insert(int index, string key, string text, int width)
			{
				Insert(index, key, text, width, HorizontalAlignment.Left, null, -1);
			}

			public void Insert(int index, string key, string text, int width, HorizontalAlignment textAlign, int imageIndex)
			{
				Insert(index, key, text, width, textAlign, null, imageIndex);
			}

			public void Insert(int index, string key, string text, int width, HorizontalAlignment textAlign, string imageKey)
			{
				Insert(index, key, text, width, textAlign, imageKey, -1);
			}

			public virtual void Remove(DvColumnHeader column)
			{
				_Columns.Remove(column);
			}

			public virtual void RemoveAt(int index)
			{
				_Columns.RemoveAt(index);
			}

			/// <summary>
			/// Returns right after removing, so the enumeration never continues over the changed
			/// list.
			/// </summary>
			public virtual void RemoveByKey(string key)
			{
				foreach (DvColumnHeader col in _Columns) {
					if (col.Name == key) {
						_Columns.Remove(col);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Ordered list of items. Each add or insert gives the item this view and notifies it;
		/// removals notify it so stored selected indices stay aligned.
		/// </summary>
		public class ListViewItemCollection
		{
			protected DvListView _Owner;
			protected List<DvListViewItem> _Items;

			/// <summary>
			/// Clears only the list; ClearItems also handles selection and scrolling.
			/// </summary>
			protected internal void InternalClear()
			{
				_Items.Clear();
			}

			/// <summary>
			/// Builds the item from key, text and image, then adds and reports it like
			/// Add(DvListViewItem).
			/// </summary>
			protected DvListViewItem Add(string key, string text, string imageKey, int imageIndex)
			{
				DvListViewItem item = new DvListViewItem(key, text, imageKey, imageIndex);

				item.SetOwner(_Owner); // pass this instance
				_Items.Add(item);
				if (_Owner != null)
					_Owner.OnItemAdded(item, _Items.Count);

				return item;
			}

			// Inserts an item to a specified position
			protected DvListViewItem Insert(int index, string key, string text, string imageKey, int imageIndex)
			{
				DvListViewItem item = new DvListViewItem(key, text, imageKey, imageIndex);

				item.SetOwner(_Owner); // pass this instance
				_Items.Insert(index, item);
				if (_Owner != null)
					_Owner.OnItemAdded(item, index);

				return item;
			}

			public ListViewItemCollection(DvListView owner) {
				_Owner = owner;
				_Items = new List<DvListViewItem>();
			}

			/// <summary>
			/// Throws ArgumentOutOfRangeException when the list is empty.
			/// </summary>
			public DvListViewItem First {
				get { return _Items[0]; }
			}

			public int Count {
				get { return _Items.Count; }
			}

			public bool IsReadOnly {
				get { return false; }
			}

			public virtual DvListViewItem this[int index]
			{
				get
				{
					return _Items[index];
				}
				// Replaces the entry directly, without setting the owner or notifying the view.
				set	{
					_Items[index] = value;
				}
			}

			public virtual DvListViewItem this[string key] {
				get {
					foreach (DvListViewItem item in _Items) {
						if (item.Name == key)
							return item;
					}
					return null;
				}
			}

			/// <summary>
			/// The item is stored as given; adding the same item twice stores it twice.
			/// </summary>
			public virtual DvListViewItem Add(DvListViewItem value)
			{
				value.SetOwner(_Owner); // pass this instance
				_Items.Add(value);
				if (_Owner != null)
					_Owner.OnItemAdded(value, _Items.Count);

				return value;
			}

			public virtual DvListViewItem Add(string text)
			{
				return Add(null, text, null, -1);
			}

			public virtual DvListViewItem Add(string text, int imageIndex)
			{
				return Add(null, text, null, imageIndex);
			}

			public virtual DvListViewItem Add(string text, string imageKey)
			{
				return Add(null, text, imageKey, -1);
			}

			public virtual DvListViewItem Add(string key, string text, int imageIndex)
			{
				return Add(key, text, null, imageIndex);
			}

			public virtual DvListViewItem Add(string key, string text, string imageKey)
			{
				return Add(key, text, imageKey, -1);
			}

			public void AddRange(ListViewItemCollection items)
			{
				foreach (DvListViewItem item in items) {
					Add(item);
				}
			}

			public void AddRange(DvListViewItem[] items)
			{
				foreach (DvListViewItem item in items) {
					Add(item);
				}
			}

			/// <summary>
			/// Goes through the owner so selections and scrolling are reset with the items.
			/// </summary>
			public virtual void Clear()
			{
				_Owner.ClearItems();
			}

			public bool Contains(DvListViewItem item)
			{
				return _Items.Contains(item);
			}

			public virtual bool ContainsKey(string key)
			{
				foreach (DvListViewItem item in _Items) {
					if (item.Name == key)
						return true;
				}
				return false;
			}

			public void CopyTo(System.Array dest, int index)
			{
			}

			public DvListViewItem[] Find(string key, bool searchAllSubItems)
			{
				return null;
			}

			public IEnumerator GetEnumerator()
			{
				return _Items.GetEnumerator();
			}

			public int IndexOf(DvListViewItem item)
			{
				return _Items.IndexOf(item);
			}

			public virtual int IndexOfKey(string key)
			{
				int index = 0;
				foreach (DvListViewItem item in _Items) {
					if (item.Name == key)
						return index;
					index++;
				}
				return -1; // Not found
			}

			public DvListViewItem Insert(int index, DvListViewItem item)
			{
				item.SetOwner(_Owner); // pass this instance
				_Items.Insert(index, item);
				if (_Owner != null)
					_Owner.OnItemAdded(item, index);

				return item;
			}

			public DvListViewItem Insert(int index, string text)
			{
				return Insert(index, null, text, null, -1);
			}

			public DvListViewItem Insert(int index, string text, int imageIndex)
			{
				return Insert(index, null, text, null, imageIndex);
			}

			public DvListViewItem Insert(int index, string text, string imageKey)
			{
				return Insert(index, null, text, imageKey, -1);
			}

			public virtual DvListViewItem Insert(int index, string key, string text, int imageIndex)
			{
				return Insert(index, key, text, null, imageIndex);
			}

			public virtual DvListViewItem Insert(int index, string key, string text, string imageKey)
			{
				return Insert(index, key, text, imageKey, -1);
			}

			/// <summary>
			/// The item must be in the list: IndexOf gives -1 otherwise, and RemoveAt throws.
			/// </summary>
			public virtual void Remove(DvListViewItem item) {
				int index = _Items.IndexOf(item);
				_Items.RemoveAt(index);
				_Owner.OnItemRemoved(item, index);
			}

			/// <summary>
			/// The item is read before removal so the owner can drop it from the selection.
			/// </summary>
			public virtual void RemoveAt(int index)
			{
				DvListViewItem item = _Items[index];
				_Items.RemoveAt(index);
				_Owner.OnItemRemoved(item, index);
			}

			/// <summary>
			/// Removes the first item with that name and returns at once, so the enumeration does
			/// not continue over the changed list.
			/// </summary>
			public virtual void RemoveByKey(string key)
			{
				foreach (DvListViewItem item in _Items) {
					if (item.Name == key) {
						int index = _Items.IndexOf(item);
						_Items.RemoveAt(index);
						_Owner.OnItemRemoved(item, index);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Plain list of selected items, kept in step with SelectedIndexCollection by the owning
		/// view; it does not prevent duplicates.
		/// </summary>
		public class SelectedItemCollection
		{
			protected DvListView _Owner;
			protected List<DvListViewItem> _Items;

			public SelectedItemCollection(DvListView owner)
			{
				_Owner = owner;
				_Items = new List<DvListViewItem>();
			}

			public int Count {
				get { return _Items.Count; }
			}

			public bool IsReadOnly {
				get { return false; }
			}

			public DvListViewItem this[int index] {
				get
				{
					return _Items[index];
				}
			}

			/// <summary>
			/// Returns the new count, not the new item's index.
			/// </summary>
			public int Add(DvListViewItem item)
			{
				_Items.Add(item);
				return _Items.Count;
			}

			public void Clear()
			{
				_Items.Clear();
			}

			public bool Contains(DvListViewItem item)
			{
				return _Items.Contains(item);
			}

			public IEnumerator GetEnumerator()
			{
				return _Items.GetEnumerator();
			}

			public int IndexOf(DvListViewItem item)
			{
				return _Items.IndexOf(item);
			}

			public void Remove(DvListViewItem item)
			{
				_Items.Remove(item);
			}
		}

		/// <summary>
		/// Plain list of selected item indices, updated by the owning view when items are selected,
		/// inserted or removed.
		/// </summary>
		public class SelectedIndexCollection
		{
			protected DvListView _Owner;
			protected List<int> _Items;

			public SelectedIndexCollection(DvListView owner)
			{
				_Owner = owner;
				_Items = new List<int>();
			}

			public int Count {
				get { return _Items.Count; }
			}

			public bool IsReadOnly {
				get { return false; }
			}

			public int this [int index] {
				get
				{
					return _Items[index];
				}
			}

			/// <summary>
			/// Returns the count after adding; duplicates are not prevented.
			/// </summary>
			public int Add(int itemIndex)
			{
				_Items.Add(itemIndex);
				return _Items.Count;
			}

			public void Clear()
			{
				_Items.Clear();
			}

			public bool Contains(int selectedIndex)
			{
				return _Items.Contains(selectedIndex);
			}

			public void CopyTo(System.Array dest, int index)
			{
			}

			public IEnumerator GetEnumerator()
			{
				return _Items.GetEnumerator();
			}

			public int IndexOf(int selectedIndex)
			{
				return _Items.IndexOf(selectedIndex);
			
			}

			/// <summary>
			/// Removes only the first occurrence; an index not in the list is ignored.
			/// </summary>
			public void Remove(int itemIndex)
			{
				_Items.Remove(itemIndex);
			}

			/// <summary>
			/// Every stored index at or after the removed position moves down by one: {3, 6} after
			/// removing item 4 becomes {3, 5}.
			/// </summary>
			internal void ItemRemovedFromItemCollection(int removedItemIndex)
			{
				for (int i = 0; i < _Items.Count; i++)
				{
					if (_Items[i] >= removedItemIndex)
					{
						_Items[i] -= 1;
					}
				}
			}

			/// <summary>
			/// Every stored index at or after the insert position moves up by one: {3, 7} with an
			/// insert at 5 becomes {3, 8}.
			/// </summary>
			internal void ItemAddedToItemCollection(int addedItemIndex)
			{
				for (int i = 0; i < _Items.Count; i++)
				{
					if (_Items[i] >= addedItemIndex)
					{
						_Items[i] += 1;
					}
				}
			}
		}
		#endregion
	}
}
