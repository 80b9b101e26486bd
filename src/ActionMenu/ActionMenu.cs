/*
 * Draws a scrollable list of named items and tracks one highlighted row. Each item has a selection
 * icon, a bold name, optional wrapped description lines and an optional "more" icon. Add defers
 * sizing while the control is hidden or between BeginUpdate and EndUpdate; RecalcSize later fits
 * the control to whole rows and shows a scroll bar when the maximum height is exceeded. Mouse and
 * keyboard input move the highlight through SetCurItem, scroll through SetScrollPos and
 * SetTopIndex, and raise ItemSelected or IconClicked. Subclasses add popup behavior through the
 * virtual DoSelect, DoClose, DoSubmenuClose and OnItemChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;


namespace PelteMex.ActionMenu
{
    public class ActionMenu : Control
    {
        public delegate void ItemSelectedEventHandler(ActionMenuItem item, int itemIdx);

        /// <summary>
        /// Selection is the icon at an item's top left. More is the icon at its bottom right, and
        /// it is also reported when Right or Tab is pressed on such an item.
        /// </summary>
        public enum IconType { Selection, More };
        public delegate void IconClickedEventHandler(ActionMenuItem item, int itemIdx, IconType type);

        /// <summary>
        /// Rows are kept in display order, and every item index used below refers to this list;
        /// _topItemIdx is the index drawn in the first visible row.
        /// </summary>
        protected List<ActionMenuItem> _items;
        /// <summary>
        /// Created once in the constructor and used only to measure names in Add.
        /// </summary>
        protected Graphics _graphics;
        protected DoubleBuffer _dblBuf;
        protected bool _drawingSuspended;
        /// <summary>
        /// Widest measured name in pixels; it only grows as items are added, and Clear resets it to
        /// zero.
        /// </summary>
        protected int _maxItemWidth;
        /// <summary>
        /// Row height in pixels, set by DescriptionLines; every conversion between rows and pixels
        /// multiplies or divides by it.
        /// </summary>
        protected int _itemHeight;
        /// <summary>
        /// Row width used for painting and hit tests; it becomes narrower than the control when a
        /// scroll bar is shown and the width is capped.
        /// </summary>
        protected int _itemWidth;
        protected int _topItemIdx;

        protected Font _nameFont;
        protected Font _descFont;

#region Scroll Bar

        protected VScrollBar _scrollBar;
        protected int _scrollWidth;

        #endregion

        /// <summary>
        /// Set when Add or Clear ran while the control was hidden or suspended; Show and EndUpdate
        /// then call RecalcSize.
        /// </summary>
        protected bool _pendingSize;

        protected Size _imageSize;
        protected SolidBrush _bkgBrush;
        protected SolidBrush _cursorBrush;
        protected Pen _cursorPen;

        /// <summary>
        /// Highlighted row index, or -1 for none.
        /// </summary>
        protected int _curHilightIdx;

        protected Image _selectIcon;
        protected Image _unSelectIcon;
        protected Image _moreIcon;
        protected int _descriptionLines;

        /// <summary>
        /// True once any added item has a more icon; RecalcSize and OnPaint then widen every row to
        /// leave room for it.
        /// </summary>
        protected bool _hasMore;
        /// <summary>
        /// When true, the control takes focus as the mouse enters it, so keys reach OnKeyDown
        /// without a click.
        /// </summary>
        public bool AutoFocus;

        public event ItemSelectedEventHandler ItemSelected;
        public event IconClickedEventHandler IconClicked;

        public int CurrentItemIdx
        {
            get { return _curHilightIdx; }
            // Highlights the clamped index and then selects it, so ItemSelected is raised too;
            // out-of-range values land on the first or last item.
            set { SetCurItem(ValidateItemIdx(value)); SelectItem(value); }
        }

        public int DescriptionLines
        {
            get { return _descriptionLines; }
            // Recomputes _itemHeight. With a name height of 15 and a description height of 13,
            // three lines give 15 + 39 = 54, and zero lines give 15 + 7 = 22. Negative values
            // count as zero, and the control is not resized until RecalcSize runs.
            set
            {
                _descriptionLines = value;
                if (_descriptionLines < 0)
                {
                    _descriptionLines = 0;
                }
                _itemHeight = _nameFont.Height + _descriptionLines * _descFont.Height;
                if (_descriptionLines == 0)
                {
                    _itemHeight += _itemHeight / 2;
                }
            }
        }

        /// <summary>
        /// selectIcon must be non-null because its size sets the icon area used for layout and hit
        /// tests; when moreIcon is null, a default button is drawn instead.
        /// </summary>
        public ActionMenu(Image selectIcon, Image unSelectIcon, Image moreIcon)
        {
            _selectIcon = selectIcon;
            _unSelectIcon = unSelectIcon;
            _moreIcon = moreIcon;
            _imageSize = _selectIcon.Size;

            _items = new List<ActionMenuItem>();

            _graphics = CreateGraphics();
            _dblBuf = new DoubleBuffer();

            // The fonts are set before DescriptionLines because its setter reads their heights.
            _nameFont = new Font(SystemFonts.MenuFont, FontStyle.Bold);
            _descFont = SystemFonts.MenuFont;
            DescriptionLines = 3;

            AutoFocus = true;

            _scrollWidth = SystemInformation.VerticalScrollBarWidth;
            // The scroll bar's value is an item index, so SmallChange moves one row; RecalcSize
            // decides whether the bar is visible.
            _scrollBar = new VScrollBar();
            _scrollBar.Scroll += new ScrollEventHandler(scrollBar_Scroll);
            _scrollBar.Minimum = 0;
            _scrollBar.SmallChange = 1;
            _scrollBar.Value = 0;
            Controls.Add(_scrollBar);

            _bkgBrush = new SolidBrush(SystemColors.Window);
            _cursorBrush = new SolidBrush(Color.FromArgb(0xFF, 0xEF, 0xC2));
            _cursorPen = new Pen(Color.FromArgb(0x00, 0x00, 0x80));

            _curHilightIdx = -1;

            // The left padding reserves the icon column plus 8 pixels; text starts at
            // Padding.Left, and the separator line is drawn 4 pixels left of it.
            Padding = new Padding(_imageSize.Width + 8, 0, 2, 0);

            AutoSize = false;
            BackColor = SystemColors.Window;
            // Starts hidden, so items added right after construction only mark the size as
            // pending.
            Visible = false;
        }

        /// <summary>
        /// Releases the double buffer; nulling the field makes later calls skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_dblBuf != null)
            {
                _dblBuf.Dispose();
                _dblBuf = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Suspends the immediate resizing done by Add and Clear; pair it with EndUpdate, which
        /// applies any pending size and repaints.
        /// </summary>
        public void BeginUpdate()
        {
            _drawingSuspended = true;
        }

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
        /// Resets scrolling and the highlight along with the list, so a refilled menu starts at the
        /// top with nothing highlighted.
        /// </summary>
        public void Clear()
        {
            _items.Clear();
            _maxItemWidth = 0;
            _topItemIdx = 0;
            _curHilightIdx = -1;
            _hasMore = false;
            _scrollBar.Value = 0;

            if (!Visible || _drawingSuspended)
            {
                _pendingSize = true;
            }
            else
            {
                RecalcSize();
            }
        }

        /// <summary>
        /// Appends at the end, so the new item's index is the previous count. The name is measured
        /// in the bold font to update _maxItemWidth.
        /// </summary>
        public void Add(string name, string desc, object tag, bool isSelected, bool isGroup, bool hasMore)
        {
            _items.Add(new ActionMenuItem(name, desc, tag, isSelected, isGroup, hasMore));
            if (hasMore)
            {
                _hasMore = true;
            }

            Size size = MeasureText(_graphics, name, _nameFont);

            if (size.Width > _maxItemWidth)
            {
                _maxItemWidth = size.Width;
            }

            if (!Visible || _drawingSuspended)
            {
                _pendingSize = true;
            }
            else
            {
                RecalcSize();
            }
        }

        /// <summary>
        /// Hides Control.Show, so it runs only through an ActionMenu-typed reference. An empty list
        /// also triggers RecalcSize, so the control still gets a size from MinimumSize.
        /// </summary>
        public new void Show()
        {
            if (_pendingSize || _items.Count <= 0)
            {
                RecalcSize();
            }

            base.Show();
        }

        public Rectangle GetItemRectangle(int itemIdx)
        {
            if (itemIdx < 0 || itemIdx > _items.Count - 1)
            {
                return new Rectangle();
            }

            // Y is measured from the first visible row, so rows scrolled above it get a negative
            // Y. GetSubMenuLocation detects the empty rectangle returned for a bad index by its
            // zero width.
            int y = (itemIdx - _topItemIdx) * _itemHeight;
            return new Rectangle(0, y, _itemWidth, _itemHeight);
        }

        /// <summary>
        /// Returns a client point on the control's right edge, level with the top of the more icon
        /// at the row's bottom. For example, with top row 0, row 2 of height 54 and a 16-pixel
        /// icon, Y is 108 + 54 - 16 = 146; a bad index gives (0, 0).
        /// </summary>
        public Point GetSubMenuLocation(int itemIdx)
        {
            Rectangle rect = GetItemRectangle(itemIdx);
            if (rect.Width == 0)
            {
                return new Point();
            }
            return new Point(Width,
                rect.Y + rect.Height - (_moreIcon != null ? _moreIcon.Height : _imageSize.Height));
        }

        /// <summary>
        /// x and y are client coordinates and are checked against the client area.
        /// </summary>
        public int HitTest(int x, int y)
        {
            if (!ClientRectangle.Contains(x, y))
            {
                return -1;
            }

            // Rows follow from integer division: with _itemHeight 54 and _topItemIdx 3, y 120 is
            // row 2 and gives index 5. Blank space below the last row yields indexes past the
            // list, which ItemHitTest rejects.
            return _topItemIdx + (y / _itemHeight);
        }

        /// <summary>
        /// Returns the item under a client point, plus the point in that row's own coordinates,
        /// where itemY is 0 at the row's top. itemX is passed through unchanged because rows start
        /// at x 0; a miss returns null and zeros.
        /// </summary>
        public ActionMenuItem ItemHitTest(int x, int y, out int itemIdx, out int itemX, out int itemY)
        {
            itemIdx = HitTest(x, y);

            if (itemIdx >= 0 && itemIdx <= _items.Count - 1)
            {
                ActionMenuItem item = _items[itemIdx];
                itemX = x;
                itemY = y - (itemIdx - _topItemIdx) * _itemHeight;
                return item;
            }
            itemX = itemY = 0;
            return null;
        }

        /// <summary>
        /// Returns false without touching the highlight when the index is invalid or already on the
        /// visible page, and callers then highlight it themselves. Otherwise it scrolls, highlights
        /// and returns true.
        /// </summary>
        public bool EnsureVisible(int itemIdx, bool atTop)
        {
            itemIdx = ValidateItemIdx(itemIdx);
            if (itemIdx < 0)
            {
                return false;
            }

            // Whole rows that fit in the height; RecalcSize keeps the height a multiple of
            // _itemHeight.
            int pageSize = Height / _itemHeight;
            if (itemIdx >= _topItemIdx && itemIdx < _topItemIdx + pageSize)
            {
                return false;
            }

            int topIdx = itemIdx;
            if (atTop)
            {
                int largeChange = pageSize;
                // The item goes on the first row, except near the end, where the last full page is
                // shown: with 10 items and a page of 5, item 8 gives top 5.
                if (itemIdx >= _items.Count - largeChange)
                {
                    topIdx = _items.Count - largeChange;
                }
            }
            else
            {
                if (itemIdx < pageSize)
                {
                    topIdx = 0;
                }
                else
                {
                    // The item becomes the bottom row: with a page of 5, item 7 gives top 3,
                    // showing items 3 to 7.
                    topIdx = itemIdx - (pageSize - 1);
                }
            }

            SetScrollPos(topIdx);
            SetCurItem(itemIdx);

            return true;
        }

        public void FirstItem()
        {
            // Like every navigation method, a first key press with nothing highlighted only
            // highlights the top visible row; see CheckNoSelection.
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

            if (_curHilightIdx < _items.Count - 1)
            {
                int itemIdx = _curHilightIdx + 1;
                // Uses the bottom-row placement, so stepping down past the page scrolls the view
                // by one row.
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
                int itemIdx = _curHilightIdx - 1;
                // Uses the top-row placement, so stepping up past the first visible row puts the
                // item on the top row.
                if (!EnsureVisible(itemIdx, true))
                {
                    SetCurItem(itemIdx);
                }
            }
        }

        /// <summary>
        /// A first press only moves the highlight to the bottom visible row; later presses jump
        /// pageSize - 1 rows, so the old bottom row becomes the new top row. With a page of 5, top
        /// 0 and highlight 4, the target is 8 and the view shows 4 to 8.
        /// </summary>
        public void NextPage()
        {
            if (CheckNoSelection())
            {
                return;
            }

            if (BottomPage())
            {
                return;
            }

            int pageSize = Height / _itemHeight;
            int itemIdx = _curHilightIdx + (pageSize - 1);
            if (itemIdx >= _items.Count)
            {
                itemIdx = _items.Count - 1;
            }

            if (!EnsureVisible(itemIdx, false))
            {
                SetCurItem(itemIdx);
            }
        }

        /// <summary>
        /// Mirrors NextPage: it first moves to the top visible row, then goes up pageSize - 1 rows
        /// with the target on the top row, stopping at index 0.
        /// </summary>
        public void PrevPage()
        {
            if (CheckNoSelection())
            {
                return;
            }

            if (TopPage())
            {
                return;
            }

            int pageSize = Height / _itemHeight;
            int itemIdx = _curHilightIdx - (pageSize - 1);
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
        /// Returns true only when it moved the highlight; PrevPage stops after that first step.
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

        /// <summary>
        /// Returns true only when the highlight moved, which makes NextPage stop there.
        /// </summary>
        public bool BottomPage()
        {
            if (CheckNoSelection())
            {
                return false;
            }

            int pageSize = Height / _itemHeight;
            // Bottom visible row, limited to the last item when fewer items than a page remain.
            int itemIdx = ValidateItemIdx(_topItemIdx + (pageSize - 1));

            if (_curHilightIdx != itemIdx)
            {
                SetCurItem(itemIdx);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the DoSelect hook before raising ItemSelected, so a subclass's selection behavior
        /// happens before handlers see the item. An empty list does nothing, and other indexes are
        /// clamped.
        /// </summary>
        public void SelectItem(int itemIdx)
        {
            itemIdx = ValidateItemIdx(itemIdx);
            if (itemIdx < 0)
            {
                return;
            }

            DoSelect();

            if (ItemSelected != null)
            {
                ItemSelected(_items[itemIdx], itemIdx);
            }
        }

        /// <summary>
        /// Overrides can refuse a change by not calling this base version.
        /// </summary>
        protected virtual void OnItemChanged(int newItemIdx)
        {
            _curHilightIdx = newItemIdx;
            Invalidate();
        }

        /// <summary>
        /// Subclass hooks, empty here: DoSelect runs before ItemSelected, DoClose on Escape and
        /// DoSubmenuClose on Left.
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

        /// <summary>
        /// Width is the widest name plus the icon column, plus either the more icon and 2 pixels or
        /// a 3-pixel margin, clamped to MinimumSize and to any nonzero MaximumSize. Height is one
        /// row per item, clamped the same way and then cut down to whole rows.
        /// </summary>
        protected void RecalcSize()
        {
            // calculate base item width
            int width = _maxItemWidth + Padding.Left;
            if (_hasMore)
            {
                width += (_moreIcon != null ? _moreIcon.Width : _imageSize.Width) + 2;
            }
            else
            {
                width += 3;
            }

            // The maximum is checked only when the width is not below the minimum.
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
            _itemWidth = width;

            // calculate base item height
            bool pageOverflow = false;
            // For example, 10 rows of 54 pixels give 540. A maximum height of 300 caps that and
            // marks overflow, and the whole-row step below then cuts 300 to 270, which is five
            // rows.
            int height = _itemHeight * _items.Count;
            if (height < MinimumSize.Height)
            {
                height = MinimumSize.Height;
            }
            else if (MaximumSize.Height > 0)
            {
                if (height > MaximumSize.Height)
                {
                    height = MaximumSize.Height;
                    pageOverflow = true;
                }
            }

            // make sure we only show whole items
            if (height % _itemHeight > 0)
            {
                height = height - (height % _itemHeight);
                if (height < MinimumSize.Height)
                {
                    // Lowers MinimumSize to the trimmed height, so the Size assignment below is
                    // not raised back to the minimum.
                    MinimumSize = new Size(MinimumSize.Width, height);
                }
            }

            // got overflow, show scroll bar
            if (pageOverflow)
            {
                // The bar sits to the right of the rows. If that pushes past the maximum width,
                // the rows shrink instead so the bar still fits.
                width += _scrollWidth;
                if (MaximumSize.Width > 0 && width > MaximumSize.Width)
                {
                    width = MaximumSize.Width;
                    _itemWidth = width - _scrollWidth;
                }
                _scrollBar.Bounds = new Rectangle(width - _scrollWidth, 0, _scrollWidth, height);
                // Maximum is the last index and LargeChange is the row count, so the highest value
                // a user can reach, Maximum - LargeChange + 1, is the top of the last full page: 9
                // - 5 + 1 = 5 for ten items.
                _scrollBar.Maximum = _items.Count - 1;
                _scrollBar.LargeChange = height / _itemHeight;
                _scrollBar.Visible = true;
            }
            else
            {
                _scrollBar.Visible = false;
            }

            Size = new Size(width, height);

            // The off-screen buffer has to match the new size before the next paint.
            _dblBuf.Resize(Size);

            _pendingSize = false;
        }

        /// <summary>
        /// Takes row coordinates from ItemHitTest and checks the icon-sized area at the row's top
        /// left.
        /// </summary>
        protected bool InSelectIcon(int itemX, int itemY)
        {
            if (itemX < _imageSize.Width && itemY < _imageSize.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the icon-sized area at the row's bottom right, and only for items that have a
        /// more icon.
        /// </summary>
        protected bool InMoreIcon(ActionMenuItem item, int itemX, int itemY)
        {
            if (item.HasMore && itemX >= _itemWidth - _imageSize.Width && itemY > _itemHeight - _imageSize.Height)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calls OnItemChanged only on an actual change, so repeated mouse moves over one row do
        /// not repaint.
        /// </summary>
        protected void SetCurItem(int itemIdx)
        {
            if (itemIdx != _curHilightIdx)
            {
                OnItemChanged(itemIdx);
            }
        }

        #region Mouse Events

        /// <summary>
        /// A right click anywhere on a row toggles it like the select icon and raises IconClicked
        /// with Selection. A left click away from the icons selects the item. Misses and icon
        /// clicks return before base.OnMouseDown.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            int itemIdx, itemX, itemY;
            ActionMenuItem item = ItemHitTest(e.X, e.Y, out itemIdx, out itemX, out itemY);
            if (item == null)
            {
                return;
            }

            // check for icon click
            if (InSelectIcon(itemX, itemY) || e.Button == MouseButtons.Right)
            {
                item.IsSelected = !item.IsSelected;
                Invalidate();
                if (IconClicked != null)
                {
                    IconClicked(item, itemIdx, IconType.Selection);
                }
                return;
            }

            if (InMoreIcon(item, itemX, itemY))
            {
                if (IconClicked != null)
                {
                    IconClicked(item, itemIdx, IconType.More);
                }
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                SelectItem(itemIdx);
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            int itemIdx, itemX, itemY;
            ActionMenuItem item = ItemHitTest(e.X, e.Y, out itemIdx, out itemX, out itemY);
            if (item != null)
            {
                SetCurItem(itemIdx);
            }

            // Hovering moves the highlight, and the hand cursor marks the two clickable icons.
            if (item != null && (InSelectIcon(itemX, itemY) || InMoreIcon(item, itemX, itemY)))
            {
                Cursor = Cursors.Hand;
            }
            else
            {
                Cursor = Cursors.Default;
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Ignored unless the scroll bar is shown. One notch has a Delta of 120, so with 3 wheel
        /// lines a notch up gives -3 and moves the first visible row up three items; the row under
        /// the pointer is then highlighted.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!_scrollBar.Visible)
            {
                return;
            }

            int wheelScrollLines = SystemInformation.MouseWheelScrollLines;
            int lineCount = -e.Delta * wheelScrollLines / 120;
            SetScrollPos(_topItemIdx + lineCount);
            SetCurItem(HitTest(e.X, e.Y));

            base.OnMouseWheel(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            if (AutoFocus)
            {
                Focus();
            }
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears the highlight when the pointer leaves; subclasses can refuse this in
            // OnItemChanged.
            SetCurItem(-1);
            base.OnMouseLeave(e);
        }

        #endregion

        #region Keyboard Events

        /// <summary>
        /// Returns true when nothing was highlighted, after highlighting the top visible row if
        /// there are items. The first navigation key therefore shows the highlight instead of
        /// moving it.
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

        /// <summary>
        /// Claiming every key and character stops arrows, Tab and Escape from being used for dialog
        /// navigation, so they reach OnKeyDown.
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
        /// Home and End go to the first and last visible rows, or to the first and last items when
        /// Ctrl is held. Right or Tab on an item with a more icon raises IconClicked with More.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
            {
                NextItem();
            }
            else if (e.KeyCode == Keys.Up)
            {
                PrevItem();
            }
            else if (e.KeyCode == Keys.PageDown)
            {
                NextPage();
            }
            else if (e.KeyCode == Keys.PageUp)
            {
                PrevPage();
            }
            else if (e.KeyCode == Keys.Home)
            {
                if (e.Control)
                {
                    FirstItem();
                }
                else
                {
                    TopPage();
                }
            }
            else if (e.KeyCode == Keys.End)
            {
                if (e.Control)
                {
                    LastItem();
                }
                else
                {
                    BottomPage();
                }
            }
            else if (e.KeyCode == Keys.Return)
            {
                SelectItem(_curHilightIdx);
            }

            else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Tab)
            {
                if (_curHilightIdx >= 0)
                {
                    ActionMenuItem item = _items[_curHilightIdx];
                    if (item.HasMore)
                    {
                        if (IconClicked != null)
                        {
                            IconClicked(item, _curHilightIdx, IconType.More);
                        }
                    }
                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                DoClose();
            }
            else if (e.KeyCode == Keys.Left)
            {
                DoSubmenuClose();
            }
        }

        #endregion

        /// <summary>
        /// Left empty so no separate background erase happens; OnPaint fills the whole buffer
        /// itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Draws into the double buffer and copies it to the screen in EndPaint; a null buffer
        /// graphics skips painting. Rows are drawn from _topItemIdx down, with three rectangles
        /// moved one row at a time, and the loop stops after the row that passes the bottom.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = _dblBuf.BeginPaint(e.Graphics);
            if (graphics == null)
            {
                return;
            }

            graphics.FillRectangle(_bkgBrush, 0, 0, Width, Height);

            int moreIconHeight = _moreIcon != null ? _moreIcon.Height : _imageSize.Height;
            int moreIconWidth = _moreIcon != null ? _moreIcon.Width : _imageSize.Width;
            int itemIconWidth = Padding.Left;
            int itemMoreWidth = _hasMore ? moreIconWidth + 2 : 0;
            // The text width excludes the icon column and, when any item has a more icon, that
            // icon plus 2 pixels, matching RecalcSize.
            int itemTextWidth = _itemWidth - (itemIconWidth + itemMoreWidth);

            int yShift = 0;
            Rectangle bkgRect = new Rectangle(0, 0, _itemWidth, _itemHeight);
            // With no description lines, the name uses the full row height and is centred
            // vertically.
            int namePartHight = _descriptionLines == 0 ? _itemHeight : _nameFont.Height;
            Rectangle nameRect = new Rectangle(itemIconWidth, 0, itemTextWidth, namePartHight);
            Rectangle descRect = new Rectangle(itemIconWidth, namePartHight, itemTextWidth, _itemHeight - namePartHight);

            graphics.DrawLine(Pens.LightGray, itemIconWidth - 4, 0, itemIconWidth - 4, Height);

            for (int itemIdx = _topItemIdx; itemIdx < _items.Count; itemIdx++)
            {
                ActionMenuItem item = _items[itemIdx];

                // paint hilight
                if (itemIdx == _curHilightIdx)
                {
                    graphics.FillRectangle(_cursorBrush, bkgRect);
                    graphics.DrawRectangle(_cursorPen, bkgRect.X, bkgRect.Y, bkgRect.Width - 1, bkgRect.Height - 1);
                }

                // paint selection icon
                graphics.DrawImage(item.IsSelected ? _selectIcon : _unSelectIcon,
                    bkgRect.X + 2, bkgRect.Y, _imageSize.Width, _imageSize.Height);

                if (item.HasMore)
                {
                    Rectangle moreIconRect = new Rectangle(bkgRect.Width - moreIconWidth,
                        bkgRect.Bottom - moreIconHeight, moreIconWidth, moreIconHeight);
                    if (_moreIcon != null)
                    {
                        graphics.DrawImage(_moreIcon, moreIconRect);
                    }
                    else
                    {
                        DrawDefaultMoreButton(graphics, moreIconRect);
                    }
                }

                DrawText(graphics, item.Name, nameRect, _nameFont, Color.Black,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);

                if (DescriptionLines > 0 && item.Description != null)
                {
                    DrawTextWrap(graphics, item.Description, descRect, _descFont, Color.Black);
                }

                yShift += _itemHeight;
                bkgRect.Y = yShift;
                nameRect.Y += _itemHeight;
                descRect.Y += _itemHeight;
                if (yShift > Height)
                {
                    break;
                }
            }
            _dblBuf.EndPaint(e.Graphics);
        }

        #region Utils

        /// <summary>
        /// Measures inside a 1000 by 1000 box with no padding, using the same flags as the drawing
        /// calls, so measured widths match the drawn text.
        /// </summary>
        protected Size MeasureText(Graphics g, string text, Font font)
        {
            return TextRenderer.MeasureText(g, text, font, new Size(1000, 1000),
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// NoPrefix keeps an ampersand in a name from being drawn as a mnemonic underline.
        /// </summary>
        protected void DrawText(Graphics g, string text, Rectangle rect, Font font, Color color, TextFormatFlags flags)
        {
            TextRenderer.DrawText(g, text, font, rect, color, TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | flags);
        }

        protected void DrawTextWrap(Graphics g, string text, Rectangle rect, Font font, Color color)
        {
            TextRenderer.DrawText(g, text, font, rect, color, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// NewValue becomes the first visible row, since scroll values are item indexes.
        /// </summary>
        private void scrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            SetTopIndex(e.NewValue);
        }

        /// <summary>
        /// Used when no more icon image was given: it draws a push button with an ellipsis, themed
        /// when visual styles are active.
        /// </summary>
        private void DrawDefaultMoreButton(Graphics g, Rectangle rect)
        {
            if (Application.RenderWithVisualStyles)
            {
                System.Windows.Forms.VisualStyles.VisualStyleRenderer renderer =
                    new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.Button.PushButton.Normal);
                renderer.DrawBackground(g, rect);
            }
            else
            {
                ButtonState moreButtonState = ButtonState.Normal;
                ControlPaint.DrawButton(g, rect, moreButtonState);
            }
            DrawText(g, "...", rect, SystemFonts.MenuFont, Color.Black, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Clamps into the list: with 4 items, 9 gives 3 and -2 gives 0. Only an empty list gives
        /// -1, which callers treat as nothing to do.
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
        /// Clamps to the item range and repaints only on a change. It does not move the scroll bar,
        /// so scroll-bar events call it directly while code paths go through SetScrollPos.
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
        /// Clamps so that the last page stays full, sets the bar, then applies the same value as
        /// the first visible row.
        /// </summary>
        protected void SetScrollPos(int value)
        {
            if (value < _scrollBar.Minimum)
            {
                value = _scrollBar.Minimum;
            }
            else if (value > _scrollBar.Maximum - (_scrollBar.LargeChange - 1))
            {
                value = _scrollBar.Maximum - (_scrollBar.LargeChange - 1);
            }

            _scrollBar.Value = value;
            SetTopIndex(value);
        }

        #endregion
    }
}
