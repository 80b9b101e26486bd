/*
 * Shows a vertical list of DvMenuItem rows, all the same height, with a scroll bar that appears
 * only when MaximumSize.Height is exceeded. It tracks two indexes: _topItemIdx, the first visible
 * row, and _curHilightIdx, the highlighted row, which is -1 when nothing is highlighted. Keyboard,
 * hover and wheel input move the highlight through SetCurItem, which calls the OnItemChanged hook.
 * Selecting a row raises ItemSelected, then calls the item's OnSelected, then the DoSelect hook.
 * Size changes made while the control is hidden or between BeginUpdate and EndUpdate are deferred
 * through _pendingSize and applied later by Show or EndUpdate. Pressing on a draggable item and
 * then moving past the system drag size starts an OLE drag that uses custom cursors.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using PelteMex.Core;

namespace PelteMex.WinControls
{
	public class DvMenu : Control
	{
		#region Events

		/// <summary>
		/// Receives the selected item and its position in the list.
		/// </summary>
		public delegate void ItemSelectedEventHandler(DvMenuItem item, int itemIdx);
		public event ItemSelectedEventHandler ItemSelected;

		#endregion

		#region Public Properties

		/// <summary>
		/// The getter can return -1 when no row is highlighted. The setter highlights the clamped
		/// index and then selects it, so ItemSelected fires. For example, setting 10 on a 4-item
		/// menu highlights and selects item 3.
		/// </summary>
		public int CurrentItemIdx
		{
			get { return _curHilightIdx; }
			set { SetCurItem(ValidateItemIdx(value)); SelectItem(value); }
		}

		/// <summary>
		/// Changing the row height resizes the control at once if it is visible and not suspended;
		/// otherwise the resize is deferred.
		/// </summary>
		public int ItemHeight
		{
			get { return _itemHeight; }
			set
			{
				_itemHeight = value;
				MaybeResize();
			}
		}

		/// <summary>
		/// True from a mouse press on a draggable item until the drag starts or the button is
		/// released.
		/// </summary>
		public bool IsDragging { get { return _dragItem != null; } }

		#endregion


		#region Constructors

		public DvMenu()
		{
			_items = new List<DvMenuItem>();
			
			// Created once and kept for the control's lifetime; RecalcSize passes it to each
			// item's GetWidth to measure text.
			_graphics = CreateGraphics();
			_dblBuf = new DoubleBuffer();

			_dragCursor = new CustomCursor();
			_dragNoCursor = new CustomCursor();

			AutoFocus = true;

			// Rows are one and a half menu-font lines tall, so a font height of 14 gives 21-pixel
			// rows.
			_itemHeight = SystemFonts.MenuFont.Height * 3 / 2;

			_scrollWidth = SystemInformation.VerticalScrollBarWidth;
			_scrollBar = new VScrollBar();
			_scrollBar.Scroll += new ScrollEventHandler(scrollBar_Scroll);
			_scrollBar.Minimum = 0;
			_scrollBar.SmallChange = 1;
			_scrollBar.Value = 0;
			// A child control that RecalcSize shows, hides and positions; scrolling it moves
			// _topItemIdx through scrollBar_Scroll.
			Controls.Add(_scrollBar);
			
			AutoSize = true;
			BackColor = SystemColors.Window;
			Padding = new Padding(3, 2, 3, 2);

			// Hide initially - client will call Show() when ready
			Visible = false;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// While suspended, Add, Clear and ItemHeight only mark a pending resize. Pair each call
		/// with EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			_drawingSuspended = true;
		}

		/// <summary>
		/// Applies any resize deferred while suspended, then repaints whether or not a resize
		/// happened.
		/// </summary>
		public void EndUpdate()
		{
			_drawingSuspended = false;
			if (_pendingSize)
			{
				RecalcSize();
			}
			Invalidate();
		}

		/// <summary>
		/// Resets scrolling, the highlight (-1) and any pending drag along with the items.
		/// </summary>
		public void Clear()
		{
			_items.Clear();
			_maxItemWidth = 0;
			_topItemIdx = 0;
			_curHilightIdx = -1;
			_scrollBar.Value = 0;
			_dragItem = null;

			MaybeResize();
		}

		public void Add(string text, Image image, object tag)
		{
			Add(new DvMenuItem(text, image, tag));
		}

		/// <summary>
		/// A null item is silently ignored.
		/// </summary>
		public void Add(DvMenuItem item)
		{
			if (item == null)
			{
				return;
			}
			_items.Add(item);
			MaybeResize();
		}

		/// <summary>
		/// Declared with new, so it only runs when called through a DvMenu reference. Because the
		/// control starts hidden, items added before Show only set _pendingSize, and the real
		/// sizing happens here. An empty menu is also sized here so that it gets its minimum size.
		/// </summary>
		public new void Show()
		{
			if (_pendingSize || _items.Count <= 0)
			{
				RecalcSize();
			}

			base.Show();
		}

		/// <summary>
		/// Y is measured from the top visible row, so rows scrolled above the top get a negative Y.
		/// For example, with top 2, index 5 and height 20, Y is 60. An out-of-range index gives an
		/// empty rectangle, whose zero width callers treat as "no item".
		/// </summary>
		public Rectangle GetItemRectangle(int itemIdx)
		{
			if(itemIdx < 0 || itemIdx > _items.Count - 1)
			{
				return new Rectangle();
			}
			int ofsY = (itemIdx - _topItemIdx) * _itemHeight;
			return new Rectangle(0, ofsY, _itemWidth, _itemHeight);
		}

		/// <summary>
		/// The point lies at the control's right edge and level with the bottom of the row. An
		/// invalid index gives (0,0).
		/// </summary>
		public Point GetSubMenuLocation(int itemIdx)
		{
			Rectangle rect = GetItemRectangle(itemIdx);
			if (rect.Width == 0)
			{
				return new Point();
			}
			return new Point(Width, rect.Y + rect.Height);
		}

		public int HitTest(int x, int y)
		{
			// x and y are client coordinates and are checked against the client area.
			if (!ClientRectangle.Contains(x, y))
			{
				return -1; // Not in Control
			}
			// The result can be past the last item when y falls in empty space below the rows, so
			// callers must range-check it. For example, y 45, height 20 and top 3 give 5.
			return _topItemIdx + (y / _itemHeight);
		}

		public DvMenuItem ItemHitTest(int x, int y, out int itemIdx, out int itemX, out int itemY)
		{
			itemIdx = HitTest(x, y);
			if(itemIdx < 0 || itemIdx > _items.Count - 1) 
			{
				itemX = itemY = 0;
				return null; // No item hit
			}
			DvMenuItem item = _items[itemIdx];
			itemX = x;
			// itemY is the offset inside the row. For example, y 45, row height 20, top 3 and hit
			// index 5 give 45 - 2*20 = 5. itemX is passed through unchanged.
			itemY = y - ((itemIdx - _topItemIdx) * _itemHeight);
			return item;
		}

		/// <summary>
		/// Returns true only when it scrolled, and then it also highlights the item. When the item
		/// is already visible or the list is empty it returns false and leaves the highlight alone,
		/// which is why callers follow a false return with their own SetCurItem. With atTop the
		/// item becomes the first row; otherwise it becomes the last row.
		/// </summary>
		public bool EnsureVisible(int itemIdx, bool atTop)
		{
			itemIdx = ValidateItemIdx(itemIdx);
			if (itemIdx < 0)
			{
				return false;
			}
			// The number of whole rows that fit in the control's height.
			int menuPgSz = Height / _itemHeight;

			// Nothing to do if already visible
			if(itemIdx >= _topItemIdx && itemIdx < (_topItemIdx + menuPgSz))
			{
				return false;
			}
			int topIdx = itemIdx;
			if (atTop)
			{
				int pgSz = menuPgSz;
				// Stops the last page from being half empty. For example, with 10 items and a page
				// of 4, index 8 gives top 6.
				if (itemIdx >= _items.Count - pgSz)
				{
					topIdx = _items.Count - pgSz;
				}
			}
			else
			{
				if (itemIdx < menuPgSz)
				{
					topIdx = 0;
				}
				else 
				{
					// Places the item on the bottom row. For example, a page of 4 and index 9 give
					// top 6.
					topIdx = itemIdx - (menuPgSz - 1);
				}
			}
			// SetScrollPos clamps the value to the scroll bar range and updates _topItemIdx, so
			// the top actually used may differ from topIdx.
			SetScrollPos(topIdx);
			SetCurItem(itemIdx);
			return true;
		}

		public void FirstItem()
		{
			// With nothing highlighted, the first key press only highlights the top visible row
			// and goes no further.
			if (CheckNoSelection())
			{
				return;
			}

			int itemIdx = 0;
			if (!EnsureVisible(itemIdx, true))
			{
				SetCurItem(itemIdx);
			}
		}

		public void LastItem()
		{
			if (CheckNoSelection())
			{
				return;
			}

			int itemIdx = _items.Count - 1;
			if (!EnsureVisible(itemIdx, true))
			{
				SetCurItem(itemIdx);
			}
		}

		public void NextItem()
		{
			if (CheckNoSelection())
			{
				return;
			}

			// Stops at the last item without wrapping around.
			if (_curHilightIdx < (_items.Count - 1))
			{
				int itemIdx = _curHilightIdx + 1;
				if (!EnsureVisible(itemIdx, false))
				{
					SetCurItem(itemIdx);
				}
			}
		}

		public void PrevItem()
		{
			if (CheckNoSelection())
			{
				return;
			}

			if (_curHilightIdx > 0)
			{
				int itemIdx = _curHilightIdx -1;
				// Scrolling upward puts the new item on the top row.
				if (!EnsureVisible(itemIdx, true))
				{
					SetCurItem(itemIdx);
				}
			}
		}

		public void NextPage()
		{
			if (CheckNoSelection())
			{
				return;
			}

			// The first Page Down moves the highlight to the bottom of the current page; only when
			// it is already there does it move on a page.
			if (BottomPage())
			{
				return;
			}

			int menuPgSz = Height / _itemHeight;
			// Moves one page less one row, so the old row stays in view. For example, with a page
			// of 5, item 4 moves to 8.
			int itemIdx = _curHilightIdx + (menuPgSz - 1);
			if (itemIdx >= _items.Count)
			{
				itemIdx = _items.Count - 1;
			}

			if (!EnsureVisible(itemIdx, false))
			{
				SetCurItem(itemIdx);
			}
		}

		public void PrevPage()
		{
			if (CheckNoSelection())
			{
				return;
			}

			// The first Page Up moves the highlight to the top row; only a repeated press moves
			// back a page.
			if (TopPage())
			{
				return;
			}

			int menuPgSz = Height / _itemHeight;
			int itemIdx = _curHilightIdx - (menuPgSz - 1);
			if (itemIdx < 0)
			{
				itemIdx = 0;
			}

			if (!EnsureVisible(itemIdx, true))
			{
				SetCurItem(itemIdx);
			}
		}

		/// <summary>
		/// Returns true when it moved the highlight, which lets PrevPage tell the first press from
		/// a repeat.
		/// </summary>
		public bool TopPage()
		{
			if (CheckNoSelection())
			{
				return false;
			}

			if (_curHilightIdx != _topItemIdx)
			{
				SetCurItem(_topItemIdx);
				return true;
			}
			return false;
		}

		public bool BottomPage()
		{
			if (CheckNoSelection())
			{
				return false;
			}

			int menuPgSz = Height / _itemHeight;
			// Clamped to the last item when the list is shorter than a page.
			int botItemIdx = Math.Min(_topItemIdx + (menuPgSz - 1), _items.Count - 1);
			if (_curHilightIdx != botItemIdx)
			{
				SetCurItem(botItemIdx);
				return true;
			}
			return false;
		}

		/// <summary>
		/// An out-of-range index is clamped, so an empty list does nothing and -1 selects item 0.
		/// The order is the ItemSelected event, then the item's own OnSelected, then the DoSelect
		/// hook that subclasses override.
		/// </summary>
		public virtual void SelectItem(int itemIdx)
		{
			itemIdx = ValidateItemIdx(itemIdx);
			if (itemIdx < 0)
			{
				return;
			}

			if (ItemSelected != null)
			{
				ItemSelected(_items[itemIdx], itemIdx);
			}
			_items[itemIdx].OnSelected();
			DoSelect();
		}

		#endregion

		#region Protected/Private Members
		/// <summary>
		/// Lets subclasses raise ItemSelected without the item callback or DoSelect that SelectItem
		/// adds.
		/// </summary>
		protected void RaiseItemSelectedEvent(DvMenuItem item, int index)
		{
			if (ItemSelected != null)
			{
				ItemSelected(item, index);
			}
		}

		protected List<DvMenuItem> _items;

		protected Graphics _graphics;
		protected DoubleBuffer _dblBuf;
		protected bool _drawingSuspended;

		protected int _maxItemWidth;
		/// <summary>
		/// Row height in pixels. HitTest, EnsureVisible and RecalcSize divide by it, so it must not
		/// be zero.
		/// </summary>
		protected int _itemHeight;
		/// <summary>
		/// Width of each row, excluding padding and any scroll bar; RecalcSize sets it.
		/// </summary>
		protected int _itemWidth;
		protected int _topItemIdx;

		protected VScrollBar _scrollBar;
		protected int _scrollWidth;
		/// <summary>
		/// Set when a resize is deferred and cleared at the end of RecalcSize.
		/// </summary>
		protected bool _pendingSize;

		protected int _curHilightIdx;

		private DvMenuItem _dragItem;
		private Rectangle _dragStartRect;
		private Point _dragOfs;
		private CustomCursor _dragCursor;
		private CustomCursor _dragNoCursor;
		
		/// <summary>
		/// When true, the mouse entering the control gives it focus, so key presses reach
		/// OnKeyDown.
		/// </summary>
		public bool AutoFocus;		

		/// <summary>
		/// Called only through SetCurItem when the index actually changes. An override must still
		/// set _curHilightIdx, for example by calling base, or the highlight will not move.
		/// </summary>
		protected virtual void OnItemChanged(int newItemIdx)
		{
			_curHilightIdx = newItemIdx;
			Invalidate();
		}

		/// <summary>
		/// Empty hook, also called when a drag starts, before the drag loop begins.
		/// </summary>
		protected virtual void DoSelect()
		{
		}

		protected virtual void DoClose()
		{
		}

		protected virtual void DoSubmenuClose()
		{
		}

		protected virtual void OnDraw(Graphics g)
		{
			g.FillRectangle(new SolidBrush(BackColor), 0, 0, Width, Height);
			OnDrawItems(g);
		}

		protected virtual void OnDrawItems(Graphics g)
		{
			Rectangle rect = new Rectangle(Padding.Left, Padding.Top, _itemWidth, _itemHeight);
			// Draws from the top visible row downward and stops once the next row would start
			// below the control's height.
			for(int i = _topItemIdx; i < _items.Count; i++)
			{
				_items[i].OnDraw(g, rect, (i == _curHilightIdx));
				rect.Y += _itemHeight;
				if (rect.Y > Height)
				{
					break;
				}
			}
		}

		// Only recalc the size if we're visible and not suspended
		protected void MaybeResize()
		{
			if (!Visible || _drawingSuspended)
			{
				_pendingSize = true;
				return;
			}				
			RecalcSize();
		}
		
		/// <summary>
		/// With AutoSize on, the height is rows times row height and the width is the widest item's
		/// GetWidth; otherwise the current size is kept. Padding is then added and the size is
		/// clamped to MinimumSize and MaximumSize, where a zero maximum means no limit. Only
		/// clamping the height to the maximum brings in the scroll bar.
		/// </summary>
		protected virtual void RecalcSize()
		{
			int width = Width;
			int height = (AutoSize ? _itemHeight * _items.Count : Height) + Padding.Vertical;
			bool needScroll = false;

			// Calc width if AutoSize
			if (AutoSize)
			{
				int maxWidth = 0;
				foreach (DvMenuItem item in _items)
				{
					int iWidth = item.GetWidth(_graphics);
					if (iWidth > maxWidth)
					{
						maxWidth = iWidth;
					}
				}
				width = maxWidth;
			}

			// Adjust for padding
			width += Padding.Horizontal;
			height += Padding.Vertical;

			// Handle width limits
			if (width < MinimumSize.Width)
			{
				width = MinimumSize.Width;
			}
			else if (MaximumSize.Width > 0)
			{
				if (width > MaximumSize.Width)
				{
					width = MaximumSize.Width;
				}
			}

			// Save item width
			_itemWidth = width - Padding.Horizontal;

			// Handle height limits by adding scrollbar
			if (height < MinimumSize.Height)
			{
				height = MinimumSize.Height;
			}
			else if (MaximumSize.Height > 0)
			{
				if (height > MaximumSize.Height)
				{
					height = MaximumSize.Height;
					needScroll = true;
				}
			}				

			// Adjust height to be multiple of _itemHeight (so last item isn't cut off)
			if ((height - Padding.Vertical) % _itemHeight > 0)
			{
				// Trims the height to whole rows. For example, 130 pixels of rows at a row height
				// of 20 loses 10, so the last row is not cut off.
				height -= (height - Padding.Vertical) % _itemHeight;
				if (height < MinimumSize.Height)
				{
					// Lowers MinimumSize so that the trimmed height is not pushed back up when
					// Size is assigned below.
					MinimumSize = new Size(MinimumSize.Width, height);
				}
			}				

			// Setup Scrollbar
			if (needScroll)
			{
				// The scroll bar widens the control; if that exceeds the maximum width, the rows
				// are narrowed instead.
				width += _scrollWidth;
				if (MaximumSize.Width > 0 && width > MaximumSize.Width)
				{
					width = MaximumSize.Width;
					_itemWidth = width - _scrollWidth;
				}
				_scrollBar.Bounds = new Rectangle(width - _scrollWidth, 0, _scrollWidth, height);
				// Maximum is the last index and LargeChange is the visible row count, so
				// SetScrollPos keeps the top index at or below Count minus the rows per page.
				_scrollBar.Maximum = _items.Count - 1;
				_scrollBar.LargeChange = height / _itemHeight;
				_scrollBar.Visible = true;
			}
			else
			{
				_scrollBar.Visible = false;
			}

			Size = new Size(width, height);
			// Keeps the off-screen buffer the same size as the control.
			_dblBuf.Resize(Size);

			_pendingSize = false;
		}

		protected void SetCurItem(int itemIdx)
		{
			if (itemIdx != _curHilightIdx)
			{
				OnItemChanged(itemIdx);
			}
		}

		/// <summary>
		/// A press on a draggable item only records a drag candidate. The start rectangle is
		/// DragSize centred on the press point, and _dragOfs, the press point inside the item,
		/// later becomes the drag cursor's hotspot.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!ClientRectangle.Contains(e.Location))
			{
				return;
			}

			int itemIdx;
			int itemX, itemY;
			DvMenuItem item = ItemHitTest(e.X, e.Y, out itemIdx, out itemX, out itemY);

			// If item hit can be dragged, capture the down state and start a drag rect
			if (item != null && item.CanDrag)
			{
				_dragItem = item;
				_dragOfs = new Point(itemX, itemY);
				Size dragSz = SystemInformation.DragSize;
				_dragStartRect = new Rectangle(e.X - (dragSz.Width / 2), e.Y - (dragSz.Height / 2),
					dragSz.Width, dragSz.Height);
			}

			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!ClientRectangle.Contains(e.Location))
			{
				return;
			}

			// Clear any drag item since no drag will happen right now
			_dragItem = null;

			int itemIdx;
			int itemX, itemY;
			DvMenuItem item = ItemHitTest(e.X, e.Y, out itemIdx, out itemX, out itemY);
			// Items are chosen when the left button is released, not when it is pressed.
			if (item != null && e.Button == MouseButtons.Left)
			{
				SelectItem(itemIdx);
			}

			base.OnMouseUp (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// If drag will start, close menu and start drag
			if (_dragItem != null && !_dragStartRect.Contains(e.Location))
			{
				DvMenuItem dragItem = _dragItem;
				_dragItem = null;

				object dragObj = dragItem.GetDragObject();
				DoSelect();
				if (dragObj != null)
				{
					Image dragImage = dragItem.GetDragImage();
					if (dragImage == null)
					{
						// With no drag image both cursors are dropped, and OnGiveFeedback falls
						// back to the system cursors; they are recreated on the next drag that has
						// an image.
						_dragCursor = _dragNoCursor = null;
					}
					else
					{
						if (_dragCursor == null)
						{
							_dragCursor = new CustomCursor();
						}
						if (_dragNoCursor == null)
						{
							_dragNoCursor = new CustomCursor();
						}
						_dragCursor.Create(dragImage, Cursors.Arrow, _dragOfs.X, _dragOfs.Y);
						_dragNoCursor.Create(dragImage, Cursors.No, _dragOfs.X, _dragOfs.Y);
					}

					DoDragDrop(dragObj, DragDropEffects.Copy);
				}
				return;
			}

			int itemIdx;
			int itemX, itemY;
			DvMenuItem item = ItemHitTest(e.X, e.Y, out itemIdx, out itemX, out itemY);
			// Hovering over empty space below the rows clears the highlight.
			SetCurItem(item != null ? itemIdx : -1);

			if(item != null && item.CanDrag)
			{
				Cursor = WinControl.MoveArrowCursor;
			}
			else
			{
				Cursor = Cursors.Default;
			}

			base.OnMouseMove (e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (!ClientRectangle.Contains(e.Location))
			{
				return;
			}
			if (!_scrollBar.Visible)
			{
				return;
			}
			int scrollLines = SystemInformation.MouseWheelScrollLines;
			// Each 120-unit wheel notch scrolls the system's lines-per-notch setting. A negative
			// delta (toward the user) scrolls down: -120 with 3 lines gives +3 rows. The highlight
			// then follows the pointer.
			int scroll = (-e.Delta * scrollLines) / 120;

			SetScrollPos(_topItemIdx + scroll);
			SetCurItem(HitTest(e.X, e.Y));

			base.OnMouseWheel (e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if (AutoFocus)
			{
				Focus();
			}

			base.OnMouseEnter (e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Leaving the control removes the highlight.
			SetCurItem(-1);

			base.OnMouseLeave (e);
		}

		protected override void OnGiveFeedback(GiveFeedbackEventArgs e)
		{
			CustomCursor cur = null;
			if (e.Effect == DragDropEffects.None)
			{
				cur = _dragNoCursor;
			}
			else
			{
				cur = _dragCursor;
			}

			// A null cursor means there was no drag image, so the system cursors are used.
			if (cur != null)
			{
				// `Use default cursors' needs to be set to false so that the cursors will appear
				e.UseDefaultCursors = false;
				cur.SetCurrent();
			}
			else
			{
				e.UseDefaultCursors = true;
			}
		}

		/// <summary>
		/// Claims every key, so arrows, Tab, Enter and Escape reach OnKeyDown instead of moving
		/// focus in a dialog.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		protected override bool IsInputChar(char charCode)
		{
			return true;
		}

		/// <summary>
		/// Home and End without Ctrl stay on the current page; with Ctrl they jump to the first or
		/// last item.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Down)
			{
				NextItem();
			}
			else if(e.KeyCode == Keys.Up)
			{
				PrevItem();
			}
			else if(e.KeyCode == Keys.PageDown)
			{
				NextPage();
			}
			else if(e.KeyCode == Keys.PageUp)
			{
				PrevPage();
			}
			else if(e.KeyCode == Keys.Home)
			{
				if(e.Control)
				{
					FirstItem();
				}
				else
				{
					TopPage();
				}
			}
			else if(e.KeyCode == Keys.End)
			{
				if(e.Control)
				{
					LastItem();
				}
				else
				{
					BottomPage();
				}
			}
			else if (e.KeyCode == Keys.Enter)
			{
				// With no highlight (-1), ValidateItemIdx turns this into a selection of item 0
				// when the list is not empty.
				SelectItem(_curHilightIdx);
			}
			else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Tab)
			{
				if (_curHilightIdx >= 0)
				{
					if (_items[_curHilightIdx].HasSubMenu)
					{
					}
				}
			}
			else if(e.KeyCode == Keys.Escape)
			{
				DoClose();
			}
			else if (e.KeyCode == Keys.Left)
			{
				DoSubmenuClose();
			}
		}

		/// <summary>
		/// Left empty because OnDraw fills the whole surface itself, so erasing first would only
		/// add flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Drawing goes to the buffer's Graphics; a null return skips this paint, and EndPaint
			// receives the screen Graphics.
			Graphics g = _dblBuf.BeginPaint(e.Graphics);
			if (g == null)
			{
				return;
			}

			OnDraw(g);

			_dblBuf.EndPaint(e.Graphics);
		}

		/// <summary>
		/// Returns true whenever nothing is highlighted, even for an empty list, so callers stop
		/// after the first key press.
		/// </summary>
		private bool CheckNoSelection()
		{
			if (_curHilightIdx < 0)
			{
				if (_items.Count > 0)
				{
					SetCurItem(_topItemIdx);
				}
				return true;
			}
			return false;
		}

		private void scrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			SetTopIndex(e.NewValue);
		}

		/// <summary>
		/// Clamps to the range 0 to Count-1, or returns -1 for an empty list. For example, 12 with
		/// 5 items gives 4, and -3 gives 0.
		/// </summary>
		protected int ValidateItemIdx(int itemIdx)
		{
			if (_items.Count <= 0)
			{
				return -1;
			}

			if (itemIdx < 0)
			{
				itemIdx = 0;
			}
			else if (itemIdx >= _items.Count)
			{
				itemIdx = _items.Count - 1;
			}
			return itemIdx;
		}

		/// <summary>
		/// Only clamps to the last item. Repaints only when the top row actually changes.
		/// </summary>
		protected void SetTopIndex(int index)
		{
			if (index < 0)
			{
				index = 0;
			}
			else if (index > _items.Count - 1)
			{
				index = _items.Count - 1;
			}

			if (_topItemIdx != index)
			{
				_topItemIdx = index;
				Invalidate();
			}
		}

		/// <summary>
		/// The upper bound keeps the last page full. For example, 20 items give Maximum 19, and
		/// with LargeChange 5 the highest top index is 15.
		/// </summary>
		protected void SetScrollPos(int value)
		{
			if (value < _scrollBar.Minimum)
			{
				value = _scrollBar.Minimum;
			}
			else if (value > (_scrollBar.Maximum - (_scrollBar.LargeChange - 1)))
			{
				value = _scrollBar.Maximum - (_scrollBar.LargeChange - 1);
			}
			_scrollBar.Value = value;
			SetTopIndex(value);
		}
		#endregion
	}
}
