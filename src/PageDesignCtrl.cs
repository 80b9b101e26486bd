/*
 * Hosts one AppWindow inside a borderless form and surrounds it with optional rulers, a page tab
 * strip and scrollbars, all laid out by hand because OnLayout is overridden to do nothing.
 * CalcRects is the central layout step: it places the tab splitter, lets AdjustScrollBars work out
 * the virtual client rect, fits the AppWindow into that rect and then sizes the rulers to the
 * current page. Scrolling runs both ways. Scrollbar ValueChanged handlers push offsets into
 * MainWindow.Scroll, and OnChildTransformChanged pulls page scroll back into the bars while
 * _suppressScrollEvents keeps the handlers from echoing it. Most layout work waits until
 * SetAppWindow supplies a window.
 */
namespace PelteMex
{
    using PelteMex.Atom;
    using PelteMex.AppManager;
    using PelteMex.Core;
    using PelteMex.WinControls;
    using System.Drawing;
    using System.Windows.Forms;
    using SysDrawing = System.Drawing;
  
    public partial class PageDesignCtrl : Form
    {
        /// <summary>
        /// Width of the 3D frame drawn around the hosted window when tabs or rulers are shown.
        /// GetClientRectWithoutScrolls shrinks each side by this amount, and OnPaint grows the rect
        /// back by it to draw the frame in that margin.
        /// </summary>
        const int _borderWidth3D = 2;

        // The application window embedded into this control.
        AppWindow       _curAppWin = null;

        // The virtual client rect for child app window
        Rectangle       _virtualClientRect;

        // Display display toogles
        bool            _showRulers;
        /// <summary>
        /// Also decides whether a horizontal scrollbar costs height. The bar sits in the tab
        /// splitter, whose height is already reserved when tabs are shown.
        /// </summary>
        bool            _showTabs;

        // Reentrency check preventing scrollbars from causing trouble
        bool            _suppressScrollEvents;

        // The Atlas appmanager object
        AppMngr         _appMngr;

        /// <summary>
        /// Gets the hosted AppWindow
        /// </summary>
        public AppWindow AppWindow { get { return _curAppWin; } }

        /// <summary>
        /// Gets the page tabs control
        /// </summary>
        public DvTabControl PageTabCtrl { get { return _pageTabCtrl; } }

        /// <summary>
        /// Shows rulers?
        /// </summary>
        public bool ShowRulers
        {
            get { return _showRulers; }
            // The new value is always stored, but ruler visibility is only applied while a window
            // is hosted; SetAppWindow applies it later otherwise.
            set
            {
                _showRulers = value;
                
                // Update rulers
                if (_curAppWin != null)
                {
                    _vRuler.Visible = _showRulers;
                    _hRuler.Visible = _showRulers;
                    // Layout is recomputed because showing or hiding the rulers changes the client
                    // rect left for the window.
                    CalcRects();
                    SetRulerZoomFactors();
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Shows page tabs?
        /// </summary>
        public bool ShowTabs
        {
            get { return _showTabs; }
            set
            {
                _showTabs = value;
            
                // Panel1 holds the tabs, so collapsing it hides only the tabs. The splitter as a
                // whole is hidden only by AdjustScrollBars, when no horizontal bar is needed
                // either.
                _tabSplitter.Panel1Collapsed = !_showTabs;
                if( _showTabs)
                    _tabSplitter.Visible = true;

                CalcRects();
                Invalidate();
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private PageDesignCtrl()
        {
            // so windows form designer can touch it
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PageDesignCtrl(AppMngr appMngr) : base()
        {
            InitializeComponent();
            _appMngr = appMngr;

            // Rulers start in the unit from the settings cache; OnUnitTypeChanged keeps them in
            // step afterwards.
            _vRuler.ScaleMode = appMngr.SettingsCache.UnitType;
            _hRuler.ScaleMode = appMngr.SettingsCache.UnitType;
        }

        /// <summary>
        /// Sets the app window. Also destroys the old one
        /// </summary>
        public void SetAppWindow( AppWindow appWin, bool makeFit)
        {
            // The new window is added to Controls before the old one is removed, and _curAppWin is
            // switched only after both steps.
            AppWindow oldWin = _curAppWin;

            if (appWin != null)
                Controls.Add(appWin);

            if (oldWin != null)
                Controls.Remove(oldWin);

            _curAppWin = appWin;

            // With a window, visibility follows the toggles and CalcRects decides on the
            // scrollbars. Without one, all surrounding controls are hidden and nothing is laid
            // out.
            if (appWin != null)
            {
                _vRuler.Visible = _showRulers;
                _hRuler.Visible = _showRulers;
                _tabSplitter.Visible = _showTabs;
                CalcRects();
                SetRulerZoomFactors();
            }
            else
            {
                _vRuler.Visible = false;
                _hRuler.Visible = false;
                _tabSplitter.Visible = false;
                _vScrollBar.Visible = false;
                _hScrollBar.Visible = false;
                Invalidate();
            }
        }

        /// <summary>
        /// Is used to set the current zoom factor of the rulers to the current active pages
        /// </summary>
        private void SetRulerZoomFactors()
        {
            // Ruler zoom is the page's X and Y scale. With no current page, the rulers keep their
            // previous zoom.
            if (_curAppWin.MainWindow.CurrentPage != null)
            {
                _hRuler.ZoomFactor =_curAppWin.MainWindow.CurrentPage.Scale.X;
                _vRuler.ZoomFactor = _curAppWin.MainWindow.CurrentPage.Scale.Y;
            }
        }

        /// <summary>
        /// Sets the dpi of the rulers.
        /// </summary>
        /// <param name="dpi"></param>
        public void SetRulerDpi(float dpi)
        {
            _hRuler.Dpi = dpi;
            _vRuler.Dpi = dpi;
        }
      

        /// <summary>
        /// Called when a child transform occurs in the hosted 
        /// Atom-Infra
        /// </summary>
        public void OnChildTransformChanged( Atom.Atom child, AtomTransformType type)
        {
            // Only transforms of the page currently shown affect rulers and scrollbars.
            if (_curAppWin == null || _curAppWin.MainWindow == null || child != _curAppWin.MainWindow.CurrentPage)
                return;
            
            // Scale is tested first, so a change flagged as both Scale and Scroll runs only this
            // branch. Ruler start values are recomputed because the pixels per unit have changed.
            if ((type & AtomTransformType.Scale) != 0)
            {
                _hRuler.ZoomFactor = child.Scale.X;
                _vRuler.ZoomFactor = child.Scale.Y;
                UpdateRulerScroll( _hScrollBar.Value, _vScrollBar.Value);
            }
            else if ((type & AtomTransformType.Scroll) != 0)
            {
                // MainWindow.Scroll holds negated offsets, as the ValueChanged handlers set it to
                // minus the bar values, so it is negated back. For example, Scroll (-40, -120)
                // becomes bar positions 40 and 120.
                Point scroll = _curAppWin.MainWindow.Scroll;
                InternalScrollChanged(-scroll.X, -scroll.Y);
            }

            // Both branches relayout, since a new scale can change the scroll size and therefore
            // which bars are needed.
            CalcRects();
            Invalidate();
        }

        /// <summary>
        /// Called when the unit type changes on the settings cache
        /// </summary>
        /// <param name="newUnitType"></param>
        public void OnUnitTypeChanged(UnitType newUnitType)
        {
            _hRuler.ScaleMode = newUnitType;
            _vRuler.ScaleMode = newUnitType;
        }

        /// <summary>
        /// Called when the mouse moves in an AppWindow
        /// </summary>
        public void OnAppWinMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (_showRulers == false)
                return;

            // The mouse is converted into page-local coordinates so the track lines line up with
            // the ruler scale.
            MouseEventArgs newArgs = ScreenToPage(e);

            _hRuler.UpdateTrackLine(newArgs);
            _vRuler.UpdateTrackLine(newArgs);
        }

        /// <summary>
        /// Adjust the scrollbar dimensions
        /// </summary>
        void AdjustScrollBars()
        {
            Rectangle cltRect = GetClientRectWithoutScrolls();
            _virtualClientRect = cltRect;
            Size    scrollSize = _curAppWin.MainWindow.GetScrollSize();

            int scrollWidth = scrollSize.Width;
            int scrollHeight = scrollSize.Height;
            bool showVert = false;
            // The checks depend on each other. A vertical bar narrows the view, which can make a
            // horizontal bar necessary, and that bar can in turn make a vertical one necessary.
            // For example, with a 500x400 view, 16-pixel bars and 490x410 content: vertical is
            // needed, width drops to 484, and 490 > 484 then adds the horizontal bar.
            if (scrollHeight > cltRect.Height)
            {
                _virtualClientRect.Width -= _vScrollBar.Width;
                showVert = true;
            }

            bool showHoriz= false;
            if (scrollWidth > _virtualClientRect.Width)
            {
                // When tabs are shown, the splitter height was already subtracted in
                // GetClientRectWithoutScrolls, so the horizontal bar inside it takes no extra
                // height.
                if( !_showTabs)
                    _virtualClientRect.Height -= _hScrollBar.Height;
                showHoriz = true;

                if( !showVert && scrollHeight > _virtualClientRect.Height)
                {
                    _virtualClientRect.Width -= _vScrollBar.Width;
                    showVert = true;
                }
            }

            // ok layout the scroll bars
            int w = this.ClientRectangle.Width;
            // w becomes the width left for the tab splitter: the client width minus the vertical
            // ruler and, if shown, the vertical bar.
            if (_showRulers)
                w -= _vRuler.Width;

            if (showVert == true)
            {
                int h = cltRect.Height;
                // The vertical bar is shortened when the splitter appears only to carry the
                // horizontal bar. With tabs shown, cltRect already excludes the splitter.
                if( showHoriz && !_showTabs)
                    h -= _tabSplitter.Height;
                _vScrollBar.Bounds = new Rectangle(this.ClientRectangle.Right - _vScrollBar.Width, cltRect.Y, 
                                                    _vScrollBar.Width, h);
                AdjustScrollBar( _vScrollBar, scrollHeight, _virtualClientRect.Height);
                w -= _vScrollBar.Width;
                _tabSplitter.Size = new Size( w, _tabSplitter.Height);
            }
            else
            {
                // If the value was nonzero, resetting it raises ValueChanged. Unless events are
                // suppressed, that scrolls the page back to the top before the bar is hidden.
                _vScrollBar.Value = 0;
                _vScrollBar.Visible = false;
                _tabSplitter.Size = new Size(w, _tabSplitter.Height);
            }

            if (showHoriz == true)
            {
                AdjustScrollBar( _hScrollBar, scrollWidth, _virtualClientRect.Width);
                // The horizontal bar lives in Panel2, so the splitter is shown and that panel
                // expanded.
                _tabSplitter.Visible = true;
                _tabSplitter.Panel2Collapsed = false;
            }
            else
            {
                _hScrollBar.Value = 0;
                _hScrollBar.Visible = false;
                // Without a horizontal bar, the splitter disappears entirely unless tabs need it,
                // in which case only the bar's panel collapses.
                if( !_showTabs)
                    _tabSplitter.Visible = false;
                else
                    _tabSplitter.Panel2Collapsed = true;
            }
        }

        void AdjustScrollBar( ScrollBar scrollBar, int actualSize, int virtualSize)
        {
            // When the range changes, the view's centre is kept at the same fraction of the
            // content. For example, Maximum 1000, Value 300 and view 200 give a factor of
            // (300+100)/1000 = 0.4. A new Maximum of 2000 then gives 0.4*2000-100 = 700.
            bool oldValueInvalid = false;
            double oldScrollPosFactor = 0.0;
            if (scrollBar.Maximum != actualSize)
            {
                // the scrollbar blows away it's value when we reset the detents
                oldValueInvalid = true;
                oldScrollPosFactor = (scrollBar.Value + 0.5 * virtualSize) / scrollBar.Maximum;
            }

            scrollBar.Visible = true;
            scrollBar.Minimum = 0;
            scrollBar.Maximum = actualSize;
            // LargeChange is the visible extent, floored at zero, so the thumb size reflects the
            // share of content in view.
            scrollBar.LargeChange = (virtualSize < 0) ? 0 : virtualSize;

            if (oldValueInvalid)
            {
                int newScrollPos = (int)(oldScrollPosFactor * scrollBar.Maximum - 0.5 * virtualSize);
                // The restored position is applied only if it lies in range; otherwise the bar
                // keeps whatever value resetting the range left.
                if (newScrollPos >= scrollBar.Minimum && newScrollPos <= scrollBar.Maximum)
                    scrollBar.Value = newScrollPos;
            }

            // Clamps so the view never runs past the end of the content: the largest value kept is
            // actualSize - virtualSize.
            if (scrollBar.Value > actualSize - virtualSize)
                scrollBar.Value = actualSize - virtualSize;
        }

        /// <summary>
        /// Calculate bounding rects for ruler and MainWindow
        /// </summary>
        void CalcRects()
        {
            // With no hosted window there is nothing to lay out.
            if (_curAppWin == null)
                return;

            // Layout tab splitter
            if (_showRulers)
                _tabSplitter.Location = new Point(_vRuler.Width, ClientRectangle.Bottom - _tabSplitter.Height);
            else
                _tabSplitter.Location = new Point(0, ClientRectangle.Bottom - _tabSplitter.Height);

            // Layout scrollbars first!
            AdjustScrollBars();

            // adjust AppWindow
            if (_curAppWin.Bounds != _virtualClientRect)
            {
                // Bounds are reassigned only when they differ. The window is hidden during the
                // move, and focus is restored afterwards because hiding a focused control moves
                // focus away.
                bool focused = _curAppWin.Focused;
                _curAppWin.Visible = false;
                _curAppWin.Bounds = _virtualClientRect;
                _curAppWin.Visible = true;
                if (focused == true)
                    _curAppWin.Focus();
            }

            // The ruler extent starts empty. With no page, the rulers end up zero-length at the
            // window's origin.
            Rectangle rect = new Rectangle();

            // get the current page screenrect
            Page page = _curAppWin.MainWindow.CurrentPage;
            if (page != null)
            {
                rect = page.ScreenRect;
                
                // ok the transform system doesn't yet deal 
                // well with negatively scrolled pages
                // so this is a kludge.
                if (rect.X < 0)
                    rect.X = 0;
                if( rect.Y < 0)
                    rect.Y = 0;

                // again we don't handle shrink-wrapping an empty page
                // correctly
                if( rect.Width > _curAppWin.Width)
                    rect.Width = _curAppWin.Width;
                if( rect.Height > _curAppWin.Height)
                    rect.Height = _curAppWin.Height;
            }

            // The page rect is relative to the AppWindow, so the window's location moves it into
            // this form's coordinates for the rulers.
            rect.X += _curAppWin.Location.X;
            rect.Y += _curAppWin.Location.Y;

            // Setup ruler rects
            _hRuler.Location = new Point( rect.X, 0);
            _hRuler.Size = new Size( rect.Width,_hRuler.Height);
          
            _vRuler.Location = new Point(0, rect.Y);
            _vRuler.Size = new Size( _vRuler.Width, rect.Height);
        }

        /// <summary>
        /// Internal function for handling scrolling
        /// </summary>
        void InternalScrollChanged(int hScroll, int vScroll)
        {
            // Raised so the ValueChanged handlers skip while the page itself is the source of the
            // scroll; otherwise they would write the value straight back into MainWindow.Scroll.
            _suppressScrollEvents = true;
            if( _hScrollBar.Visible && hScroll != _hScrollBar.Value)
            {
                // Clamped to [Minimum, Maximum - LargeChange]. For example, Maximum 1000 and
                // LargeChange 200 turn a request of 900 into 800.
                if( hScroll < _hScrollBar.Minimum)
                    hScroll = _hScrollBar.Minimum;
                else if( hScroll + _hScrollBar.LargeChange > _hScrollBar.Maximum)
                    hScroll = _hScrollBar.Maximum - _hScrollBar.LargeChange;
                
                _hScrollBar.Value = hScroll;
            }
            if( _vScrollBar.Visible && vScroll != _vScrollBar.Value)
            {
                if( vScroll < _vScrollBar.Minimum)
                    vScroll = _vScrollBar.Minimum;
                else if( vScroll + _vScrollBar.LargeChange > _vScrollBar.Maximum)
                    vScroll = _vScrollBar.Maximum - _vScrollBar.LargeChange;
                _vScrollBar.Value = vScroll;    
            }

            // The rulers get the clamped values for visible bars and the raw values for hidden
            // ones.
            UpdateRulerScroll(hScroll, vScroll);
            _suppressScrollEvents = false;
        }

        /// <summary>
        /// returns client rect w/o scrollbars (scrollbars subtracted out)
        /// </summary>
        /// <returns></returns>
        Rectangle GetClientRectWithoutScrolls()
        {
            // Despite the name, this removes only the tab strip height, the rulers and the 3D
            // border. AdjustScrollBars subtracts the scrollbars afterwards.
            Rectangle cltRect = this.ClientRectangle;

            if( _showTabs)
                cltRect.Height -= _tabSplitter.Height;

            // Account for rulers
            if (_showRulers)
            {
                cltRect.X += _vRuler.Width;
                cltRect.Y += _hRuler.Height;
                cltRect.Width -= _vRuler.Width;
                cltRect.Height -= _hRuler.Height;
            }

            // Account for 3d border
            if( _showTabs || _showRulers)
                cltRect.Inflate(-_borderWidth3D, -_borderWidth3D);

            return cltRect;
        }
        
        /// <summary>
        /// Update the rulers after a scroll event
        /// </summary>
        /// <param name="hScroll"></param>
        /// <param name="vScroll"></param>
        void UpdateRulerScroll( int hScroll, int vScroll)
        {
            Page page = _curAppWin.MainWindow.CurrentPage;
            if (page == null)
                return;

            // Dividing by the page scale turns scrolled screen pixels into unscaled page pixels,
            // which are then converted to the ruler's unit. For example, 200 px at scale 2 is 100
            // px before conversion.
            Unit hUnit = new Unit(hScroll / (double)page.Scale.X, UnitType.Pixels);
            Unit vUnit = new Unit(vScroll / (double)page.Scale.Y, UnitType.Pixels);

            _hRuler.StartValue = hUnit.To(_hRuler.ScaleMode).Value;
            // Update repaints the ruler immediately instead of waiting for the next paint cycle.
            _hRuler.Update();

            _vRuler.StartValue = vUnit.To(_vRuler.ScaleMode).Value;
            _vRuler.Update();

        }


        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Both paths return, so this handler does no work; scrolling is applied in the
            // ValueChanged handlers.
            if( _suppressScrollEvents == true)
                return;

            if( _curAppWin == null)
                return;
        }

        private void _vScrollBar_ValueChanged(object sender, System.EventArgs e)
        {
            // Both ValueChanged handlers do the same thing: they push both bar values, negated,
            // into MainWindow.Scroll. Whichever bar moved, the page gets the full current offset.
            if (_suppressScrollEvents || _curAppWin == null)
                return;

            // lastly update the rulers
            UpdateRulerScroll(_hScrollBar.Value, _vScrollBar.Value);

            // ok scroll the page
            _curAppWin.MainWindow.Scroll = new Point(-_hScrollBar.Value, -_vScrollBar.Value);

            // Invalidate followed by Update repaints at once, so the page follows the thumb while
            // it is dragged.
            _curAppWin.Invalidate();
            _curAppWin.Update();
        }

        private void _hScrollBar_ValueChanged(object sender, System.EventArgs e)
        {
            if (_suppressScrollEvents || _curAppWin == null)
                return;

            // lastly update the rulers
            UpdateRulerScroll(_hScrollBar.Value, _vScrollBar.Value);

            // ok scroll the page
            _curAppWin.MainWindow.Scroll = new Point(-_hScrollBar.Value, -_vScrollBar.Value);

            _curAppWin.Invalidate();
            _curAppWin.Update();
        }

        /// <summary>
        /// Converts mouse event into the hosted pages coordinates
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private MouseEventArgs ScreenToPage( MouseEventArgs e)
        {
            // The original args are returned unchanged when there is no window or page to map
            // into.
            if (_curAppWin == null)
                return e;

            Page page = _curAppWin.MainWindow.CurrentPage;
            if (page == null)
                return e;

            Point pt = e.Location;
            // ScreenToLocal rewrites pt in place through the ref parameter.
            page.ScreenToLocal(ref pt);

            return new MouseEventArgs(e.Button, e.Clicks, pt.X, pt.Y, e.Delta);
        }

        /// <summary>
        /// Draws the border around the hosted AppWindow
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if( _curAppWin == null)
                return;

            if (_showTabs || _showRulers)
            {
                // The frame is drawn around the window's rect, grown into the border margin
                // reserved by GetClientRectWithoutScrolls.
                Rectangle border = _virtualClientRect;
                border.Inflate(_borderWidth3D, _borderWidth3D);
                ControlPaint.DrawBorder3D(e.Graphics, border);
            }

            if (_showRulers)
            {
                // The rulers span only the page extent, so full-width and full-height strips are
                // filled to paint the rest of each ruler band.
                Rectangle    hRect = new Rectangle(0, _hRuler.Location.Y, ClientSize.Width, _hRuler.Height);
                Rectangle    vRect = new Rectangle(_vRuler.Location.X, 0, _vRuler.Width, ClientSize.Height);
                e.Graphics.FillRectangle(SystemBrushes.Control, hRect);
                e.Graphics.FillRectangle(SystemBrushes.Control, vRect);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // A click on this form outside the hosted window clears all selections, but only in
            // design mode.
            if( _curAppWin == null || _curAppWin.Mode != ApplicationMode.Design)
                return;

            _curAppWin.DesignModeHandler.SelectionsRemoveAll( true, true);
        }

        /// <summary>
        /// Called when the size of this control changes
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);

            // A minimized form reports an empty client size, and laying out against it would
            // produce negative rects.
            if (ClientSize.IsEmpty) // can happen when minimized
                return;

            CalcRects();
            Invalidate();
        }

        /// <summary>
        /// Supresses standard windows layout
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            // don't let Windows Form perform layout
        }
    }
}
