/*
 * Draws and drives a tab strip entirely by hand: it keeps an ordered list of tab pages plus four
 * strip buttons (back, forward, new tab, tab list), computes their rectangles inside the client
 * area, paints them through a double buffer and routes mouse and key input to whichever object is
 * hit or holds capture. Layout flows from CalcRects, which picks the tab width, places the
 * buttons, builds the working rectangle and clamps the scroll position, into SetBoundingBoxes,
 * which gives each visible tab its rectangle. Collection edits call back into the owner's
 * CalcRects or SetActiveTab unless layout is suspended. The horizontal scroll value is read as
 * pixels when smooth scrolling is on and as a tab index when it is off. DvTabObjBase supplies the
 * hit test, the Normal/Hot/Pressed state and the click detection that tabs and buttons share.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using PelteMex.Core;
using System.Windows.Forms.VisualStyles;

using ControlResources = PelteMex.WinControls.TabControl.Resources;

namespace PelteMex.WinControls
{
    public class DvTabControl : UserControl
    {
        /// <summary>
        /// Handler shape for the three tab events; the tab argument is the page the event concerns.
        /// </summary>
        public delegate void DvTabControlEventHandler(object sender, DvTabPage tab);

        /// <summary>
        /// Raised from SetActiveTab after the new tab has already been marked active and the
        /// previous one cleared.
        /// </summary>
        public event DvTabControlEventHandler TabSelected;
        /// <summary>
        /// Raised from SetActiveTab for the previously active tab, before the new tab is marked
        /// active.
        /// </summary>
        public event DvTabControlEventHandler TabUnselected;
        /// <summary>
        /// Raised only through InternalOnTabCloseBtnClicked, which lets other objects trigger an
        /// event that only this class can invoke.
        /// </summary>
        public event DvTabControlEventHandler TabCloseBtnClicked;

        /// <summary>
        /// Each value doubles as an index into _buttons and MAX_BUTTONS sizes that array, so any
        /// new button must be numbered before MAX_BUTTONS.
        /// </summary>
        private enum DvTabControlButtons
        {
            Back    = 0,
            Forward = 1,
            NewTab  = 2,
            TabList = 3,
            MAX_BUTTONS = 4
        }

        private int         _minTabWidth            = 100;
        private int         _maxTabWidth            = 200;
        private int         _buttonWidth            = 30;
        private int         _separatorHeight        = 4;
        private int         _firstTabOffset         = 3;
        private int         _closeBtnSize           = 20;
        private int         _closeBtnRightMargin    = 5;
        private bool        _tabsOnBottom           = false;
        private bool        _showNewTabBtn          = false;
        private bool        _showTabListBtn         = false;
        /// <summary>
        /// The constructor sets this to true, so the false initializer only holds until
        /// construction finishes.
        /// </summary>
        protected bool      _smoothScroll           = false;
        /// <summary>
        /// Horizontal overlap between neighbouring tabs; the distance from one tab's left edge to
        /// the next is _tabSize - _tabOverlap.
        /// </summary>
        private int         _tabOverlap;
        /// <summary>
        /// Only X is used for scrolling; it is in pixels when _smoothScroll is true and a first tab
        /// index when it is false.
        /// </summary>
        protected Point     _scrollPosition         = new Point(0, 0);
        private Font        _tabFont;
        private DvTabPage   _contextMenuTab;

        private DvTabPageCollection  _tabPageCollection;
        private DvTabButton[]        _buttons;

        /// <summary>
        /// While set, InternalHitTest returns this object for every mouse event regardless of
        /// pointer position, so a pressed tab or button keeps receiving moves and the release.
        /// </summary>
        private DvTabObjBase _capture	    = null;
        /// <summary>
        /// Object that was under the pointer on the last tracked hit test; comparing against it is
        /// what produces the OnMouseEnter and OnMouseLeave pairs.
        /// </summary>
        private DvTabObjBase _prevHitObj    = null;

        protected bool      _dragScroll;
        
        protected bool      _isScrollingH   = false;
        protected bool      _isScrollingV   = false;

        /// <summary>
        /// Area the tabs are laid out in, excluding the strip buttons and the separator band.
        /// </summary>
        private Rectangle   _workingRect;
        /// <summary>
        /// Width chosen for every tab by CalcRects, between _minTabWidth and _maxTabWidth.
        /// </summary>
        private int         _tabSize;
        /// <summary>
        /// Spare pixels left when the chosen tab width does not fill the available width exactly;
        /// SetBoundingBoxes spreads them over the visible tabs.
        /// </summary>
        private int         _leftOver;

        private DoubleBuffer _backBuffer    = null;

        private ToolTip  _toolTip;

        private IContainer components;

        public int LastVisibleTabIndex
        {
            get
            {
                int itemSize = TabSize;
                int ofs = 0;
                // Adds the number of whole tab widths that fit in the working rectangle to the
                // first visible index; for example width 450, tab size 100 and first tab 2 give 2
                // + 4 = 6, then clamped to the last tab.
                int last = GetFirstVisibleTab(itemSize, out ofs) + _workingRect.Width / itemSize;
                if (last >= TabPages.Count) last = TabPages.Count - 1;
                return last;
            }
        }

        public bool TabsOnBottom
        {
            get => _tabsOnBottom;
            set => _tabsOnBottom = value;
        }

        public bool ShowNewTabBtn
        {
            get => _showNewTabBtn;
            set => _showNewTabBtn = value;
        }

        public bool ShowTabListBtn
        {
            get => _showTabListBtn;
            set => _showTabListBtn = value;
        }

        public bool SmoothScroll
        {
            get => _smoothScroll;
            set
            {
                _smoothScroll = value;
                // Relayout runs at once so the tab rectangles follow the new scrolling mode.
                CalcRects();
            }
        }

        public Point ScrollPosition
        {
            get => _scrollPosition;
            set => _scrollPosition = value;
        }

        public DvTabPage ContextMenuTab => _contextMenuTab;

        public ContextMenuStrip ContextMenu { get; set; }

        public int TabSize => _tabSize;        

        public int FirstVisibleTabIndex
        {
            get
            {
                int ofs;
                return GetFirstVisibleTab(TabSize, out ofs);
            }
        }

        public DvTabPageCollection TabPages
        {
            get
            {
                // The lock is held only while the field is read, not while the caller uses the
                // returned collection.
                lock (_tabPageCollection)
                {
                    return _tabPageCollection;
                }
            }
        }

        public int SelectedIndex
        {
            // Returns -1 when no tab is active because IndexOf maps null to -1; setting an index
            // outside the list is ignored, since GetTab yields null and SetActiveTab returns
            // early.
            get => TabPages.IndexOf(GetActiveTab());
            set => SetActiveTab(value);
        }

        public DvTabPage SelectedTab
        {
            get => GetActiveTab();
            set => SetActiveTab(value);
        }
        
        public DvTabObjBase MouseCapture
        {
            get => _capture;
            set
            {
                _capture = value;
                // Control.Capture is set alongside so the control keeps getting mouse messages
                // when the pointer leaves its bounds while an object is pressed.
                Capture = _capture != null;
            }
        }

        public int MinTabWidth
        {
            get => _minTabWidth;
            set => _minTabWidth = value;
        }

        public int MaxTabWidth
        {
            get => _maxTabWidth;
            set => _maxTabWidth = value;
        }

        public int ButtonWidth
        {
            get => _buttonWidth;
            set => _buttonWidth = value;
        }

        public int SeparatorHeight
        {
            get => _separatorHeight;
            set => _separatorHeight = value;
        }

        public int TabOverlap
        {
            get => _tabOverlap;
            set => _tabOverlap = value;
        }

        public Font TabFont
        {
            get => _tabFont;
            set => _tabFont = value;
        }

        public int FirstTabOffset
        {
            get => _firstTabOffset;
            set => _firstTabOffset = value;
        }

        public int CloseButtonSize
        {
            get => _closeBtnSize;
            set => _closeBtnSize = value;
        }

        public int CloseButtonRightMargin
        {
            get => _closeBtnRightMargin;
            set => _closeBtnRightMargin = value;
        }

        public DvTabControl()
        {
            // Buttons are created before InitializeComponent but stay invisible, because
            // DvTabObjBase starts hidden, until CalcRects runs.
            _tabFont = new Font("Arial", 11, FontStyle.Regular);

            _toolTip = new ToolTip();
            _toolTip.UseAnimation = false;
            _toolTip.UseFading = false;
            _toolTip.AutoPopDelay = 1000;

            _smoothScroll = true;

            _backBuffer = new DoubleBuffer();
            _tabPageCollection = new DvTabPageCollection(this);
            _buttons = new DvTabButton[(int)DvTabControlButtons.MAX_BUTTONS];

            _buttons[(int)DvTabControlButtons.Back] = new DvTabButton(this);
            _buttons[(int)DvTabControlButtons.Back].Image = ControlResources.Back;
            _buttons[(int)DvTabControlButtons.Back].OnClicked += BackBtn_OnClicked;

            _buttons[(int)DvTabControlButtons.Forward] = new DvTabButton(this);
            _buttons[(int)DvTabControlButtons.Forward].Image = ControlResources.Forward;
            _buttons[(int)DvTabControlButtons.Forward].OnClicked += ForwardBtn_OnClicked;
            
            _buttons[(int)DvTabControlButtons.NewTab] = new DvTabButton(this);
            _buttons[(int)DvTabControlButtons.NewTab].Image = ControlResources.Add;
            _buttons[(int)DvTabControlButtons.NewTab].OnClicked += NewTab_OnClicked;
          
            _buttons[(int)DvTabControlButtons.TabList] = new DvTabButton(this);
            _buttons[(int)DvTabControlButtons.TabList].Image = ControlResources.MoveDown;
            _buttons[(int)DvTabControlButtons.TabList].OnClicked += TabList_OnClicked;

            InitializeComponent();
        }

        public void FirstTab()
        {
            // atTop true scrolls so the first tab sits at the left edge.
            EnsureVisible(0, true);
        }

        public void LastTab()
        {
            EnsureVisible(TabPages.Count - 1, true);
        }

        public void NextTab()
        {
            // Targets the tab just past the right edge with atTop false, so it becomes the
            // rightmost visible tab and the strip moves forward by one tab.
            EnsureVisible(LastVisibleTabIndex + 1, false);
        }

        public void PreviousTab()
        {
            // Targets the tab just before the left edge with atTop false, so it becomes the
            // rightmost visible tab; this moves the strip back by roughly a page rather than by
            // one tab.
            EnsureVisible(FirstVisibleTabIndex - 1, false);
        }

        /// <summary>
        /// Scrolls only when the tab is off-screen, then places it at the left edge (atTop) or the
        /// right edge, and converts the result back into the current scroll units.
        /// </summary>
        public void EnsureVisible(int index, bool atTop)
        {
            if (index < 0)
            {
                index = 0;
            }
            else if (index >= TabPages.Count)
            {
                index = TabPages.Count - 1;
            }

            // The scroll value is normalised to pixels first so the visibility test works in both
            // scrolling modes.
            Point scrollPos = _scrollPosition;

            if (!_smoothScroll)
            {
                scrollPos.X *= _tabSize;
            }

            int firstTab = scrollPos.X / _tabSize;
            // Tabs per page uses the overlapped step, while firstTab above divides by the full tab
            // width.
            int tabsPerPage = _workingRect.Width / (_tabSize - _tabOverlap);

            // Already inside the visible range, so neither the scroll position nor the layout
            // changes.
            if ( index >= firstTab && index < firstTab + tabsPerPage )
            {
                return;
            }

            int newPos = index;

            if ( atTop )
            {
                int visibleTabs = tabsPerPage;

                // Near the end the start is pulled back so the last page stays full; for example
                // 10 tabs, 4 per page and index 8 give newPos 6, showing tabs 6 to 9.
                if ( index >= TabPages.Count - visibleTabs )
                {
                    newPos = TabPages.Count - visibleTabs;
                }
            }
            else
            {
                if (index < tabsPerPage)
                {
                    newPos = 0;
                }
                else
                {
                    // Makes the target the rightmost visible tab; for example index 7 with 4 per
                    // page gives newPos 4, showing tabs 4 to 7.
                    newPos = index - (tabsPerPage - 1);
                }
            }

            scrollPos.X = newPos;

            if (_smoothScroll)
            {
                scrollPos.X *= _tabSize;
            }

            _scrollPosition = scrollPos;
            // Rectangles and Visible flags must follow the new scroll position before repainting,
            // because hit testing and painting both depend on them.
            SetBoundingBoxes();
            Invalidate();
        }

        public void InternalOnTabCloseBtnClicked(DvTabPage tab)
        {
            // Gives tab objects a way to raise the close event, which only this class can invoke
            // directly.
            TabCloseBtnClicked?.Invoke(this, tab);
        }

        /// <summary>
        /// With ignoreCapture false the capture holder wins outright; otherwise buttons are tested
        /// before tabs and the first hit in each list wins, so a button overlapping a tab takes the
        /// event. With ignoreCapture true it is a pure query that leaves the enter/leave tracking
        /// and tooltip untouched.
        /// </summary>
        public DvTabObjBase InternalHitTest(MouseEventArgs e, bool ignoreCapture)
        {
            DvTabObjBase obj = null;

            if (!ignoreCapture)
            {
                obj = _capture;
            }

            if (obj == null)
            {
                foreach (DvTabButton button in _buttons)
                {
                    obj = button.HitTest(e.Location);
                    if (obj != null)
                    {
                        break;
                    }
                }

                if (obj == null)
                {
                    foreach (DvTabPage tab in TabPages)
                    {
                        obj = tab.HitTest(e.Location);
                        if (obj != null)
                        {
                            break;
                        }
                    }
                }
            }

            // While an object holds capture it is returned on every move, so no leave fires for it
            // until capture is released.
            if (!ignoreCapture && (obj != _prevHitObj))
            {
                if (_prevHitObj != null)
                {
                    _prevHitObj.OnMouseLeave();
                    EnableToolTip(false, null);
                }

                if (obj != null)
                {
                    obj.OnMouseEnter(e);
                    // An object with null or empty tooltip text leaves the tooltip inactive.
                    EnableToolTip(true, obj.ToolTipText);
                }

                _prevHitObj = obj;
            }
            
            return obj;
        }

        public void InternalSetContextMenuTab(DvTabPage tab)
        {
            _contextMenuTab = tab;
        }

        private void EnableToolTip(bool enable, string text)
        {
            // Null or empty text turns the tooltip off rather than showing an empty tip.
            if (enable && !string.IsNullOrEmpty(text))
            {
                _toolTip.SetToolTip(this, text);
                _toolTip.Active = true;
            }
            else
            {
                _toolTip.Active = false;
            }
        }

        /// <summary>
        /// In smooth mode the first tab is the pixel offset divided by the item size and Ofs is how
        /// far that tab is scrolled past the left edge; for example x 250 and size 100 give tab 2
        /// and Ofs -50. In index mode the value is already the tab index and Ofs is 0.
        /// </summary>
        private int GetFirstVisibleTab(int itemSize, out int Ofs)
        {
            int x = _scrollPosition.X;
            int firstTab;
            if (_smoothScroll)
            {
                firstTab = x / itemSize;
                Ofs = -(x - firstTab * itemSize);
            }
            else
            {
                Ofs = 0;
                firstTab = x;
            }

            return firstTab;
        }

        /// <summary>
        /// Visible tabs get rectangles laid left to right from the working rectangle's left edge;
        /// all others are marked invisible so OnPaint and HitTest skip them.
        /// </summary>
        private void SetBoundingBoxes()
        {
            int start = FirstVisibleTabIndex;
            int end = LastVisibleTabIndex;

            int ofs = _workingRect.X;

            for (int iTab = 0; iTab < TabPages.Count; iTab++)
            {
                if (iTab >= start && iTab <= end)
                {
                    DvTabPage tab = TabPages[iTab];

                    int size = 0;
                    // The local copy is reset on every pass, so each visible tab gets one extra
                    // pixel while _leftOver is positive and the last visible tab also takes the
                    // remaining _leftOver - 1; with _leftOver 5 and four visible tabs the widths
                    // grow by 1, 1, 1 and 5.
                    int leftOver = _leftOver;
                    if (leftOver > 0)
                    {
                        size = 1;
                        leftOver--;
                        if (iTab == end)
                        {
                            size += leftOver;
                            leftOver = 0;
                        }
                    }

                    TabPages[iTab].BoundingBox = new Rectangle(ofs, _workingRect.Y, _tabSize + size, _workingRect.Height);
                    TabPages[iTab].Visible = true;

                    // The next tab starts one overlapped step further on; the extra pixels widen
                    // the box but do not move later tabs.
                    ofs += (_tabSize - _tabOverlap);
                }
                else
                {
                    TabPages[iTab].Visible = false;
                }
            }
        }

        /// <summary>
        /// Recomputes button visibility and rectangles, the tab width, the working rectangle and
        /// the clamped scroll, then refreshes the tab rectangles; it runs on resize, on collection
        /// changes and on activation.
        /// </summary>
        private void CalcRects()
        {
            _leftOver = 0;

            int width = ClientRectangle.Width;

            // The scroll buttons start hidden and are shown again below only when even the minimum
            // tab width cannot fit every tab.
            _buttons[(int)DvTabControlButtons.Back].Visible = false;
            _buttons[(int)DvTabControlButtons.Forward].Visible = false;
            _buttons[(int)DvTabControlButtons.TabList].Visible = _showTabListBtn;
            _buttons[(int)DvTabControlButtons.NewTab].Visible = _showNewTabBtn;

            if (_showNewTabBtn)
            {
                width -= _buttonWidth;
            }

            if (_showTabListBtn)
            {
                width -= _buttonWidth;
            }

            // The new-tab button sits at the left end and the tab-list button at the right end;
            // both leave out the separator band, which is above them when tabs are on the bottom.
            if (_showNewTabBtn)
            {
                _buttons[(int)DvTabControlButtons.NewTab].BoundingBox = new Rectangle(
                    ClientRectangle.X,
                    ClientRectangle.Y + (_tabsOnBottom ? _separatorHeight : 0),
                    _buttonWidth,
                    ClientRectangle.Height - _separatorHeight);
            }

            if (_tabsOnBottom)
            {
                _buttons[(int)DvTabControlButtons.TabList].BoundingBox = new Rectangle(
                    ClientRectangle.Width - _buttonWidth,
                    ClientRectangle.Y + _separatorHeight,
                    _buttonWidth,
                    ClientRectangle.Height - _separatorHeight);
            }
            else
            {
                _buttons[(int)DvTabControlButtons.TabList].BoundingBox = new Rectangle(
                    ClientRectangle.Width - _buttonWidth,
                    ClientRectangle.Y,
                    _buttonWidth,
                    ClientRectangle.Height - _separatorHeight);
            }

            // Every tab fits at full width, so no spare pixels are recorded.
            if (TabPages.Count * (_maxTabWidth - _tabOverlap) < width)
            {
                _tabSize = _maxTabWidth;
            }
            else
            {
                int iSize = _maxTabWidth;
                // Walks down one pixel at a time to the widest size whose overlapped total is
                // strictly less than the width; for example width 500, 4 tabs and no overlap give
                // 124 (496 pixels) and _leftOver 4.
                for (; iSize >= _minTabWidth; iSize--)
                {
                    int itemWidth = TabPages.Count * (iSize - _tabOverlap);
                    if (itemWidth < width)
                    {
                        _leftOver = width - itemWidth;
                        break;
                    }
                }

                // The loop ran past the minimum, so tabs cannot all fit: the back and forward
                // buttons flank the tabs, their width is taken from the space and tabs use the
                // minimum width; for example 8 tabs in 500 pixels leave 440 pixels for 100-pixel
                // tabs.
                if (iSize >= _minTabWidth)
                {
                    _tabSize = iSize;
                }
                else
                {
                    _buttons[(int)DvTabControlButtons.Back].BoundingBox = new Rectangle(
                        ClientRectangle.X + (_showNewTabBtn ? _buttonWidth : 0),
                        ClientRectangle.Y + (_tabsOnBottom ? _separatorHeight : 0),
                        _buttonWidth,
                        ClientRectangle.Height - _separatorHeight);
                    _buttons[(int)DvTabControlButtons.Back].Visible = true;

                    _buttons[(int)DvTabControlButtons.Forward].BoundingBox = new Rectangle(
                        ClientRectangle.Width - (_showTabListBtn ? _buttonWidth * 2 : _buttonWidth),
                        ClientRectangle.Y + (_tabsOnBottom ? _separatorHeight : 0), 
                        _buttonWidth, 
                        ClientRectangle.Height - _separatorHeight);
                    _buttons[(int)DvTabControlButtons.Forward].Visible = true;

                    width -= (_buttonWidth * 2);
                    _tabSize = _minTabWidth;
                }
            }

            int left = 0;
            left += (_showNewTabBtn ? _buttonWidth : 0);
            left += (_buttons[(int)DvTabControlButtons.Back].Visible ? _buttonWidth : 0);

            // With neither left-hand button shown, the tabs start after the small first-tab indent
            // instead.
            if (left == 0)
            {
                left = _firstTabOffset;
            }

            if (_tabsOnBottom)
            {
                _workingRect = new Rectangle(
                        ClientRectangle.X + left,
                        ClientRectangle.Y + _separatorHeight,
                        width + _leftOver,
                        ClientRectangle.Height - _separatorHeight);
            }
            else
            {
                _workingRect = new Rectangle(
                        ClientRectangle.X + left,
                        ClientRectangle.Y,
                        width + _leftOver,
                        ClientRectangle.Height - _separatorHeight);
            }

            // If the content overruns the working width, a scroll past the end is pulled back so
            // the last tab ends at the right edge; for example 800 pixels of tabs, a 440 width and
            // scroll 500 give a pull-back of 140 and scroll 360. If everything fits, scrolling is
            // reset to 0.
            int totalItemsWidth = (_tabSize - _tabOverlap) * TabPages.Count;
            if (totalItemsWidth > _workingRect.Width)
            {
                if (_scrollPosition.X + _workingRect.Width > totalItemsWidth)
                {
                    int fix = (_scrollPosition.X + _workingRect.Width) - totalItemsWidth;
                    _scrollPosition.X -= fix;

                    if (_scrollPosition.X < 0)
                    {
                        _scrollPosition.X = 0;
                    }
                }
            }
            else
            {
                _scrollPosition.X = 0;
            }
            
            // Rectangles are refreshed last because they depend on the tab size, working rectangle
            // and scroll value set above.
            SetBoundingBoxes();            
        }

        private void SetActiveTab(int idx)
        {
            DvTabPage tab = GetTab(idx);
            // An index outside the list yields null, which the overload below ignores.
            SetActiveTab(tab);
        }

        /// <summary>
        /// Deactivates the current tab and raises TabUnselected before activating the new one and
        /// raising TabSelected, so handlers of TabSelected already see the new tab as active. Then
        /// it relayouts and scrolls the tab to the left edge if it was off-screen.
        /// </summary>
        private void SetActiveTab(DvTabPage tab)
        {
            // Null or the already active tab changes nothing and raises no events.
            if (tab == null)
            {
                return;
            }

            DvTabPage prevTab = GetActiveTab();
            if (prevTab == tab)
            {
                return;
            }

            if (prevTab != null)
            {
                prevTab.Active = false;
                TabUnselected?.Invoke(this, prevTab);
            }

            tab.Active = true;
            TabSelected?.Invoke(this, tab);

            CalcRects();
            EnsureVisible(TabPages.IndexOf(tab), true);
            Invalidate();
        }
       
        private DvTabPage GetTab(int idx)
        {
            if ((idx < 0) || (idx >= TabPages.Count))
            {
                return null;
            }
            else
            {
                return TabPages[idx];
            }
        }

        private int GetActiveTabIndex()
        {
            // Returns the index of the first tab flagged active, or -1 when none is.
            for (int iTab = 0; iTab < TabPages.Count; iTab++)
            {
                if (TabPages[iTab].Active)
                {
                    return iTab;
                }
            }

            return -1;
        }

        private DvTabPage GetActiveTab()
        {
            // Returns the first tab flagged active; this path keeps at most one flag set, since
            // SetActiveTab clears the previous one.
            foreach (DvTabPage tab in TabPages)
            {
                if (tab.Active)
                {
                    return tab;
                }
            }

            return null;
        }

        private DvTabObjBase HitTest(MouseEventArgs e)
        {
            return InternalHitTest(e, false);
        }

        /// <summary>
        /// Reads the tab from the Tag of the strip that owns the item, not from the item's own Tag;
        /// returns null when the item or its owner is missing.
        /// </summary>
        private DvTabPage TabPageFromMenuItem(ToolStripItem toolItem)
        {
            if (toolItem == null)
            {
                return null;
            }

            ToolStrip parentMenu = toolItem.Owner;

            DvTabPage tab = null;
            if (parentMenu != null)
            {
                tab = parentMenu.Tag as DvTabPage;
            }

            return tab;
        }

        private void TabList_OnClicked(object sender, System.Windows.Forms.MouseEventArgs args)
        {
            // A fresh menu is built on every click, with one item per tab in collection order,
            // each tagged with its tab.
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.ShowImageMargin = false;
            menu.ItemClicked += menu_ItemClicked;

            foreach (DvTabPage tab in TabPages)
            {
                ToolStripItem item = menu.Items.Add(tab.Text);
                item.Tag = tab;
            }

            // Aligns the menu's right edge with the button's right edge and its top with the
            // button's bottom, then converts to screen coordinates for Show.
            Point pt = new Point(_buttons[(int)DvTabControlButtons.TabList].BoundingBox.Right - menu.Width, _buttons[(int)DvTabControlButtons.TabList].BoundingBox.Bottom);
            pt = PointToScreen(pt);

            menu.Show(pt);
        }

        private void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Items whose Tag is not a tab page are ignored.
            DvTabPage tab = e.ClickedItem.Tag as DvTabPage;
            if (tab == null)
            {
                return;
            }

            SetActiveTab(tab);
        }

        private void ForwardBtn_OnClicked(object sender, MouseEventArgs args)
        {
            NextTab();
        }

        private void BackBtn_OnClicked(object sender, MouseEventArgs args)
        {
            PreviousTab();
        }

        private void NewTab_OnClicked(object sender, MouseEventArgs args)
        {
        }

        /// <summary>
        /// Left empty so the control does not erase its background; OnPaint fills the whole client
        /// area into the back buffer itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            
        }

        /// <summary>
        /// Draws into the back buffer in a fixed order: background, separator band, tabs clipped to
        /// the working rectangle, then buttons without clipping, and finally copies the buffer to
        /// the screen. If BeginPaint returns null nothing is drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics bbGraphics = _backBuffer.BeginPaint(e.Graphics);

            if (bbGraphics == null)
            {
                return;
            }

            bbGraphics.FillRectangle(new SolidBrush(BackColor), ClientRectangle);
            
            Rectangle clipRect;
            Rectangle sepBounds;
            // The clip rectangle is grown by one pixel toward the separator so tab edges that
            // touch it are not cut off: upward when tabs are on the bottom, downward when they are
            // on top.
            if (_tabsOnBottom)
            {
                sepBounds = new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width, _separatorHeight);
                clipRect = new Rectangle(_workingRect.X, _workingRect.Y - 1, _workingRect.Width, _workingRect.Height + 1);
            }
            else
            {
                sepBounds = new Rectangle(ClientRectangle.X, ClientRectangle.Bottom - _separatorHeight, ClientRectangle.Width, _separatorHeight);
                clipRect = new Rectangle(_workingRect.X, _workingRect.Y, _workingRect.Width, _workingRect.Height + 1);
            }

            // The band is filled light, then dark lines are drawn along the top and bottom of the
            // rectangle that WinControl.AdjustBorderRect derives with a width of 1.
            if ( sepBounds.Height > 0 )
            {
                int x, y, width, height;
                WinControl.AdjustBorderRect(sepBounds, 1, out x, out y, out width, out height);
                bbGraphics.FillRectangle(SystemBrushes.ControlLightLight, sepBounds);
                bbGraphics.DrawLine(SystemPens.ControlDarkDark, new Point(x, y), new Point(x + width, y));
                bbGraphics.DrawLine(SystemPens.ControlDarkDark, new Point(x, y + height), new Point(x + width, y + height));
            }

            bbGraphics.SetClip(clipRect);
            // Clipping is set both on the Graphics and on the back buffer's GDI side, and both are
            // cleared before the buttons are drawn.
            _backBuffer.GdiSetClipping(clipRect);

            DvTabPage tabToDrag = null;
            DvTabPage tabToDraw = null;

            // Going from last to first paints earlier tabs over later ones where they overlap; the
            // active tab is held back and painted after all others so it sits on top.
            for (int iTab = TabPages.Count - 1; iTab >= 0; iTab--)
            {
                if (TabPages[iTab].Active)
                {
                    tabToDraw = TabPages[iTab];
                    continue;
                }

                if (TabPages[iTab].Visible)
                {
                    TabPages[iTab].Draw(bbGraphics);
                }

                if (TabPages[iTab].IsDragging)
                {
                    tabToDrag = TabPages[iTab];
                }
            }

            if (tabToDraw != null)
            {
                if (tabToDraw.Visible)
                {
                    tabToDraw.Draw(bbGraphics);
                }

                if (tabToDraw.IsDragging)
                {
                    tabToDrag = tabToDraw;
                }
            }

            // The drag image goes last among the clipped drawing so it appears above every tab.
            if (tabToDrag != null)
            {
                tabToDrag.DrawDragImage(bbGraphics);
            }

            _backBuffer.GdiClearClipping();
            bbGraphics.ResetClip();

            // Buttons are drawn after clipping is cleared because they lie outside the working
            // rectangle.
            foreach (var button in _buttons)
            {
                if (button.Visible)
                {
                    button.Draw(bbGraphics);
                }
            }

            _backBuffer.EndPaint(e.Graphics);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Key events reach only the object holding mouse capture; without one they are
            // dropped.
            if (MouseCapture != null)
            {
                MouseCapture.OnKeyDown(e);
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (MouseCapture != null)
            {
                MouseCapture.OnKeyUp(e);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus here is what lets the control receive the key events that are forwarded
            // to a captured object.
            Focus();

            DvTabObjBase obj = HitTest(e);
            if (obj != null)
            {
                obj.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            DvTabObjBase obj = HitTest(e);
            if (obj != null)
            {
                obj.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            DvTabObjBase obj = HitTest(e);
            if (obj != null)
            {
                obj.OnMouseUp(e);
            }
        }
        
        protected override void OnMouseLeave(EventArgs e)
        {
            // Clearing the tracked object means the next hit test inside the control raises
            // OnMouseEnter again.
            if (_prevHitObj != null)
            {
                _prevHitObj.OnMouseLeave();
            }

            _prevHitObj = null;
        }
       
        protected override void OnSizeChanged(EventArgs e)
        {
            // The back buffer is resized before layout and invalidation so the next paint has a
            // surface of the new size.
            _backBuffer.Resize(ClientSize);
            base.OnSizeChanged(e);
            CalcRects();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "DvTabControl";
            ResumeLayout(false);
        }

        /// <summary>
        /// Wraps an ordered list of tabs and pushes each change back into the owner's layout and
        /// activation unless suspended. Enumeration hands out the list's own enumerator, so
        /// changing the list during a foreach throws.
        /// </summary>
        public class DvTabPageCollection : IEnumerable
        {
            private DvTabControl _owner;
            private List<DvTabPage> _tabList;
            private bool _suspendLayout;

            /// <summary>
            /// An out-of-range index throws from the list; GetTab is the non-throwing alternative.
            /// </summary>
            public DvTabPage this[int index] => _tabList[index];
            public int Count => _tabList.Count;

            public DvTabPageCollection(DvTabControl owner)
            {
                _owner = owner;
                _tabList = new List<DvTabPage>();
            }

            /// <summary>
            /// A null tab is ignored and returns null; otherwise the tab is appended.
            /// </summary>
            public DvTabPage Add(DvTabPage tab, bool makeActive)
            {
                if (tab == null)
                {
                    return null;
                }

                int count = _tabList.Count;

                return Insert(count, tab, makeActive);
            }

            public DvTabPage Add(string text)
            {
                // Text-only adds always make the new tab active.
                return Add(text, null, true);
            }

            public DvTabPage Add(string text, object dataTag, bool makeActive)
            {
                DvTabPage tab = new DvTabPage(_owner, text);
                tab.Tag = dataTag;

                return Add(tab, makeActive);
            }

            /// <summary>
            /// A null tab or negative index returns null without change; an index past Count throws
            /// from List.Insert. While suspended the tab is only stored, and ResumeLayout later
            /// relayouts without activating it.
            /// </summary>
            public DvTabPage Insert(int idx, DvTabPage tab, bool makeActive)
            {
                if (tab == null || idx < 0)
                {
                    return null;
                }

                _tabList.Insert(idx, tab);
                
                if (!_suspendLayout)
                {
                    if (makeActive)
                    {
                        // SetActiveTab already runs CalcRects and invalidates, so the else branch
                        // repeats that work only for tabs that are not activated.
                        _owner.SetActiveTab(tab);
                    }
                    else
                    {
                        _owner.CalcRects();
                        _owner.Invalidate();
                    }
                }

                return tab;
            }
            
            public void RemoveAll()
            {
                // Clears all tabs without raising TabUnselected for the one that was active.
                _tabList.Clear();

                if (!_suspendLayout)
                {
                    _owner.CalcRects();
                    _owner.Invalidate();
                }
            }

            public void Remove(DvTabPage tab)
            {
                Remove(tab, true);
            }

            /// <summary>
            /// The index of the tab before the removed one (or 0 when the first is removed) is
            /// taken before removal, so that neighbour becomes active if the removed tab was
            /// active. For example removing the active tab at index 3 activates the tab that was at
            /// 2, and removing index 0 activates the tab that moves into index 0.
            /// </summary>
            public void Remove(DvTabPage tab, bool resetActiveTab)
            {
                int tabIdx = IndexOf(tab);
                // A tab not in the list gives -1, which stays -1; the later SetActiveTab(-1) is
                // then ignored.
                if (tabIdx > 0)
                {
                    tabIdx--;
                }

                bool active = tab.Active;

                _tabList.Remove(tab);

                // While suspended no replacement tab is activated, and ResumeLayout does not do it
                // later; no TabUnselected is raised for the removed tab in either case.
                if (!_suspendLayout)
                {
                    _owner.CalcRects();

                    if (active && resetActiveTab)
                    {
                        _owner.SetActiveTab(tabIdx);
                    }

                    _owner.Invalidate();
                }
            }

            public void RemoveAt(int idx)
            {
                // Out-of-range indexes come back as null from the owner and are ignored.
                DvTabPage tab = GetTab(idx);
                if (tab != null)
                {
                    Remove(tab);
                }
            }

            public bool Contains(DvTabPage tabPage)
            {
                return _tabList.Contains(tabPage);
            }

            public int IndexOf(DvTabPage tabPage)
            {
                if (tabPage == null)
                {
                    return -1;
                }
                else
                {
                    return _tabList.IndexOf(tabPage);
                }
            }

            public DvTabPage GetTab(int idx)
            {
                return _owner.GetTab(idx);
            }

            /// <summary>
            /// Lets callers batch Add, Insert and Remove calls without a relayout after each one.
            /// </summary>
            public void SuspendLayout()
            {
                _suspendLayout = true;
            }

            public void ResumeLayout()
            {
                // Relayouts and repaints on every call, whether or not layout was suspended.
                _suspendLayout = false;

                _owner.CalcRects();
                _owner.Invalidate();
            }

            public IEnumerator GetEnumerator()
            {
                return _tabList.GetEnumerator();
            }
        }
    }

    /// <summary>
    /// Base for every clickable area in the strip. A press takes mouse capture and shows Pressed,
    /// moves while pressed toggle Pressed and Normal by whether the pointer is inside, and the
    /// release drops capture and raises OnClicked only if the pointer is still inside, so dragging
    /// off cancels the click.
    /// </summary>
    public class DvTabObjBase
    {
        public delegate void OnClickedHandler(object sender, MouseEventArgs args);
        public event OnClickedHandler OnClicked;

        protected DvTabControl  _owner;
        protected Rectangle     _boundingBox;
        /// <summary>
        /// Objects start hidden, so they are neither hit-tested nor drawn until layout marks them
        /// visible.
        /// </summary>
        protected bool          _visible	    = false;
        protected bool          _mouseDown	    = false;
        protected string        _toolTipText    = null;

        protected State _state  = State.Normal;

        public virtual Rectangle BoundingBox
        {
            get => _boundingBox;
            set => _boundingBox = value;
        }

        public virtual string ToolTipText
        {
            get => _toolTipText;
            set => _toolTipText = value;
        }

        protected bool _enabled = true;
        public bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public bool Visible
        {
            get => _visible;
            set => _visible = value;
        }

        public DvTabObjBase(DvTabControl owner)
        {
            _owner = owner;
        }

        public virtual void Invalidate()
        {
            // Repaints only this object's rectangle rather than the whole control.
            _owner.Invalidate(_boundingBox);
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
            _owner.MouseCapture = this;
            _mouseDown = true;

            SetState(State.Pressed);
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
            // Ignores a release that has no matching press on this object, such as one that began
            // elsewhere.
            if (!_mouseDown)
            {
                return;
            }

            _mouseDown = false;

            _owner.MouseCapture = null;

            SetState(State.Normal);

            // Capture and state are reset before the position check, so a release outside still
            // ends the press cleanly but raises no click.
            if (!BoundingBox.Contains(e.Location))
            {
                return;
            }

            if (OnClicked != null)
            {
                OnClicked(this, e);
            }
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
            if (!_mouseDown)
            {
                return;
            }

            State state = State.Normal;
            if (BoundingBox.Contains(e.Location))
            {
                state = State.Pressed;
            }

            SetState(state);
        }
        
        public virtual void OnMouseEnter(MouseEventArgs e)
        {
            // Hover sets the owner's hand cursor and Hot state; OnMouseLeave restores the default
            // cursor and Normal state.
            _owner.Cursor = Cursors.Hand;
            SetState(State.Hot);
        }

        public virtual void OnMouseLeave()
        {
            _owner.Cursor = Cursors.Default;
            SetState(State.Normal);
        }

        public virtual void OnKeyDown(KeyEventArgs e)
        {
            
        }

        public virtual void OnKeyUp(KeyEventArgs e)
        {
            
        }

        public void Draw(Graphics g)
        {
            // Non-virtual entry point; subclasses customise drawing by overriding OnDraw.
            OnDraw(g);
        }

        public virtual DvTabObjBase HitTest(Point pt)
        {
            // Hidden, disabled or outside the rectangle all count as a miss, which lets
            // InternalHitTest move on to the next object.
            if (!_visible || !_enabled || !_boundingBox.Contains(pt))
            {
                return null;
            }

            return this;
        }

        protected virtual void OnDraw(Graphics g)
        {

        }

        protected void SetState(State newState)
        {
            // An unchanged state returns early, so repeated moves do not keep invalidating the
            // same rectangle.
            if (newState == _state)
            {
                return;
            }

            _state = newState;
            _owner.Invalidate(BoundingBox);
        }
    }

    /// <summary>
    /// Draws a themed or classic button background with an optional image centred on it.
    /// </summary>
    public class DvTabButton : DvTabObjBase
    {
        public Image Image { get; set; }

        public DvTabButton(DvTabControl owner) : base(owner)
        {

        }

        protected override void OnDraw(Graphics g)
        {
            DrawButton(g);

            if (Image != null)
            {
                int x = 0;
                int y = 0;
                int imageWidth = Image.Size.Width;
                int imageHeight = Image.Size.Height;

                // Each dimension is clamped to the box on its own, so an oversized image is
                // squeezed without keeping its aspect ratio.
                if (imageWidth > _boundingBox.Width)
                {
                    imageWidth = _boundingBox.Width;
                }

                if (imageHeight > _boundingBox.Height)
                {
                    imageHeight = _boundingBox.Height;
                }

                // Centres the image; for example a 16 by 16 image in a 30 by 40 box is drawn 7
                // pixels from the left and 12 from the top.
                x = _boundingBox.X + ((_boundingBox.Width - imageWidth) / 2);
                y = _boundingBox.Y + ((_boundingBox.Height - imageHeight) / 2);

                g.DrawImage(Image, new Rectangle(x, y, imageWidth, imageHeight));
            }
        }

        protected void DrawButton(Graphics g)
        {
            if (Application.RenderWithVisualStyles)
            {
                // The initial element survives only when the state matches none of the four
                // checked below.
                VisualStyleElement element = VisualStyleElement.Window.CloseButton.Normal;
                if (_state == State.Pressed)
                {
                    element = VisualStyleElement.Button.PushButton.Pressed;
                }
                else if (_state == State.Normal)
                {
                    element = VisualStyleElement.Button.PushButton.Normal;
                }
                else if (_state == State.Hot)
                {
                    element = VisualStyleElement.Button.PushButton.Hot;
                }
                else if (_state == State.Disabled)
                {
                    element = VisualStyleElement.Button.PushButton.Disabled;
                }

                VisualStyleRenderer renderer = new VisualStyleRenderer(element);
                renderer.DrawBackground(g, _boundingBox);
            }
            else
            {
                // Without visual styles the Hot state is drawn the same as Normal, since
                // ControlPaint has no hover look.
                if (_state == State.Pressed)
                {
                    ControlPaint.DrawButton(g, _boundingBox, ButtonState.Pushed);
                }
                else if (_state == State.Normal)
                {
                    ControlPaint.DrawButton(g, _boundingBox, ButtonState.Normal);
                }
                else if (_state == State.Hot)
                {
                    ControlPaint.DrawButton(g, _boundingBox, ButtonState.Normal);
                }
                else if (_state == State.Disabled)
                {
                    ControlPaint.DrawButton(g, _boundingBox, ButtonState.Inactive);
                }
            }
        }
    }
}
