/*
 * Shows a DvSlidePanelControl as a drawer over its DvSlidePanel owner and lets the user resize it
 * by dragging a DRAG_EDGE_SZ-pixel strip on the panel's inner edge. Show adds the drawer to the
 * owner and installs an application-wide MouseFilter, which sees every mouse message before the
 * target control does. Moves outside the drawer and the alternate hit rectangle start a 750 ms
 * timer, and re-entry stops it. A click outside the bounds, or a timer tick, calls Close, which
 * removes the filter, detaches both controls and raises Closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace PelteMex.WinControls
{
    /// <summary>
    /// Hosts one DvSlidePanelControl over its owner, plus a DRAG_EDGE_SZ-pixel strip on one side that
    /// acts as the resize handle. It closes on a click outside it, or when the close timer fires
    /// after the pointer has left.
    /// </summary>
    public class DvSlidePanelDrawer : UserControl
    {
        #region Public

        /// <summary>
        /// Signature of the Closed event, which Close raises as its last step once the drawer and
        /// its control have been detached.
        /// </summary>
        public delegate void ClosedEventHandler();

        public event ClosedEventHandler Closed;

        public DvSlidePanelControl Control { get { return _control; } }

        #region Constructor

        /// <summary>
        /// Only stores the owner and builds the filter and timer; nothing is shown or hooked into
        /// the message loop until Show is called.
        /// </summary>
        public DvSlidePanelDrawer(DvSlidePanel owner)
        {
            _owner = owner;

            BackColor = SystemColors.Control;
            BorderStyle = BorderStyle.FixedSingle;
            ResizeRedraw = true;

            _mouseFilter = new MouseFilter(this);

            _timer = new Timer();
            // Grace period in milliseconds between the pointer leaving the drawer and the drawer
            // closing itself.
            _timer.Interval = 750;
            _timer.Tick += new EventHandler(_timer_Tick);
        }

        #endregion

        #region Show/Close

        /// <summary>
        /// The bounds passed in are grown by DRAG_EDGE_SZ on the thickness axis: downward for
        /// HorizontalBottom and rightward otherwise, with X and Y unchanged. OnLayout then places
        /// the control inside and leaves the strip free. The message filter is added last, so mouse
        /// handling starts only after the drawer is on screen.
        /// </summary>
        public void Show(DvSlidePanelControl control, Rectangle bounds, Rectangle altHitRect, DvSlidePanel.Orientation orientation)
        {
            _control = control;
            _altHitRect = altHitRect;
            _orientation = orientation;

            Controls.Add(_control);
            _control.Visible = true;

            if (_orientation == DvSlidePanel.Orientation.HorizontalBottom)
            {
                Bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height + DRAG_EDGE_SZ);
            }
            else
            {
                Bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width + DRAG_EDGE_SZ, bounds.Height);
            }

            _owner.Controls.Add(this);
            this.Visible = true;
           
            // Puts the drawer above the owner's other children so it overlaps them instead of
            // being hidden.
            this.BringToFront();
            _control._control.Focus();

            Application.AddMessageFilter(_mouseFilter);
        }

        /// <summary>
        /// Stops the timer and removes the filter first, so neither a pending tick nor a later
        /// mouse message can reach the drawer while it is being torn down.
        /// </summary>
        public void Close()
        {
            _timer.Stop();
            Application.RemoveMessageFilter(_mouseFilter);

            this.Visible = false;
            _control.Visible = false;

            Controls.Remove(_control);
            _owner.Controls.Remove(this);

            if (_owner != null)
            {
                _owner.Focus();
            }

            if (Closed != null) { Closed(); }
        }



        #endregion

        #endregion

        #region Private 

        DvSlidePanel.Orientation _orientation;

        #region Closing

        /// <summary>
        /// Mouse moves are passed on without being consumed. Button-down messages return whatever
        /// HandleMouseClickMsg returns.
        /// </summary>
        public class MouseFilter : IMessageFilter
        {
            const uint WM_MOUSEMOVE = 0x0200;
            const uint WM_LBUTTONDOWN = 0x0201;
            const uint WM_RBUTTONDOWN = 0x0204;
            const uint WM_MBUTTONDOWN = 0x0207;
            
            DvSlidePanelDrawer _owner;

            public MouseFilter(DvSlidePanelDrawer owner)
            {
                _owner = owner;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg == WM_MOUSEMOVE)
                {
                    _owner.HandleMouseMoveMsg();
                }
                else if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_MBUTTONDOWN || m.Msg == WM_RBUTTONDOWN)
                {
                    return _owner.HandleMouseClickMsg();
                }

                return false;
            }
        }

        /// <summary>
        /// Whether the last filtered mouse move was inside the drawer or the alternate rectangle.
        /// The timer is started or stopped only when this value changes.
        /// </summary>
        private bool _mouseInSelf;
        /// <summary>
        /// Pointer offset within the drag strip at mouse-down. OnMouseMove uses it so the strip
        /// keeps the same position under the pointer while the edge follows.
        /// </summary>
        private int _mouseOfs;
        private bool _dragging;

        protected Timer _timer;

        /// <summary>
        /// Compared directly with screen coordinates, so it is expected in screen space. A pointer
        /// inside it counts as inside the drawer for the close timer.
        /// </summary>
        private Rectangle _altHitRect;

        #endregion

        #region Drag

        public const int DRAG_EDGE_SZ = 6;

  
        #endregion

        #region Parent control

        private DvSlidePanel _owner;
        private DvSlidePanelControl _control;
        private MouseFilter _mouseFilter;

        #endregion

        #region Overrides

        /// <summary>
        /// Keeps the control clear of the drag strip and stores its thickness in _size. For
        /// example, HorizontalBottom with Height 206 gives a control at Y 6 that is 200 high, with
        /// _size 200. VerticalLeft keeps the strip on the right; the other vertical case puts it at
        /// the left, starting the control at X 6.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            if (_orientation == DvSlidePanel.Orientation.HorizontalBottom)
            {
                _control._size = Height - DRAG_EDGE_SZ;
                _control.Bounds = new Rectangle(0, DRAG_EDGE_SZ, Width, Height - DRAG_EDGE_SZ);
            }
            else
            {
                _control._size = Width - DRAG_EDGE_SZ;

                if (_orientation == DvSlidePanel.Orientation.VerticalLeft)
                {
                    _control.Bounds = new Rectangle(0, 0, Width - DRAG_EDGE_SZ, Height);
                }
                else
                {
                    _control.Bounds = new Rectangle(DRAG_EDGE_SZ, 0, Width - DRAG_EDGE_SZ, Height);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs mea)
        {
            base.OnMouseDown(mea);

            // On a hit, records the strip offset and captures the mouse, so moves keep arriving
            // here even after the pointer leaves the bounds.
            if (InDragRect(mea.Location, out _mouseOfs))
            {
                if (_mouseInSelf)
                {
                    _timer.Stop();
                }

                _dragging = true;
                Capture = true;
            }
        }
        
        protected override void OnMouseMove(MouseEventArgs mea)
        {
            if (_dragging)
            {
                int xOfs = 0;
                int yOfs = 0;
                Size size;

                if (_orientation == DvSlidePanel.Orientation.HorizontalBottom)
                {
                    // The strip is at the top, so moving up grows the height. With Height 206,
                    // _mouseOfs 3 and mea.Y -47, the new height is 206 - (-47 - 3) = 256.
                    size = new Size(Width, Height - (mea.Y - _mouseOfs));
                    yOfs = DRAG_EDGE_SZ - _mouseOfs;
                }
                else if (_orientation == DvSlidePanel.Orientation.VerticalLeft)
                {
                    // The strip is on the right and the left edge stays put. With _mouseOfs 2 and
                    // mea.X 300, the width becomes 300 + 4 = 304.
                    size = new Size(mea.X + (DRAG_EDGE_SZ - _mouseOfs), Height);
                    xOfs = _mouseOfs;
                }
                else
                {
                    size = new Size(Width - (mea.X - _mouseOfs), Height);
                    xOfs = DRAG_EDGE_SZ - _mouseOfs;
                }

                // Clamps the new size so the hosted control never shrinks below its MinimumSize,
                // with the strip-offset term added on the dragged axis.
                if (size.Width < _control.MinimumSize.Width + xOfs) { size.Width = _control.MinimumSize.Width + xOfs; }
                if (size.Height < _control.MinimumSize.Height + yOfs) { size.Height = _control.MinimumSize.Height + yOfs; }

                if (_orientation == DvSlidePanel.Orientation.HorizontalBottom)
                {
                    // Keeps the bottom edge fixed by moving Y up by as much as the height grows.
                    Bounds = new Rectangle(Bounds.X, Bounds.Bottom - size.Height, Width, size.Height);
                }
                else if (_orientation == DvSlidePanel.Orientation.VerticalLeft)
                {
                    Size = size;
                }
                else
                {
                    // Keeps the right edge fixed by moving X left as the width grows.
                    Bounds = new Rectangle(Bounds.Right - size.Width, Bounds.Y, size.Width, Height);
                }
            }
            else
            {
                base.OnMouseMove(mea);

                int ofs;
                if (InDragRect(mea.Location, out ofs))
                {
                    // Split cursor shows the resize direction: horizontal split for a top strip,
                    // vertical split for a side strip.
                    if (_orientation == DvSlidePanel.Orientation.HorizontalBottom)
                    {
                        Cursor = Cursors.HSplit;
                    }
                    else
                    {
                        Cursor = Cursors.VSplit;
                    }
                }
                else
                {
                    Cursor = Cursors.Default;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs mea)
        {
            if (_dragging)
            {
                _dragging = false;
                Capture = false;

                // Generate a mouse enter event since we were capturing the mouse
                base.OnMouseEnter(new EventArgs());
            }
            base.OnMouseUp(mea);
        }
      
        #endregion

        /// <summary>
        /// Offsets are measured from the strip's near edge. For VerticalLeft with Width 206 and p.X
        /// 203, mouseOfs is 203 - 200 = 3; the other orientations use the raw Y or X.
        /// </summary>
        bool InDragRect(Point p, out int mouseOfs)
        {
            bool retVal = true;
            mouseOfs = 0;

            if (_orientation == DvSlidePanel.Orientation.HorizontalBottom)
            {
                mouseOfs = p.Y;
            }
            else if (_orientation == DvSlidePanel.Orientation.VerticalLeft)
            {
                mouseOfs = p.X - (Width - DRAG_EDGE_SZ);
            }
            else
            {
                mouseOfs = p.X;
            }

            return retVal;
        }

        /// <summary>
        /// Skipped while dragging, so a drag that carries the pointer outside neither arms the
        /// close timer nor disarms it. The drawer's bounds are converted to screen space before
        /// they are compared with MousePosition.
        /// </summary>
        void HandleMouseMoveMsg()
        {
            if (_dragging) { return; }

           Point p = System.Windows.Forms.Control.MousePosition;

            Rectangle r = Parent.RectangleToScreen(Bounds);
            bool inSelf = r.Contains(p) || _altHitRect.Contains(p);

            if (inSelf != _mouseInSelf)
            {
                _mouseInSelf = inSelf;

                if (inSelf)
                {
                    _timer.Stop();
                }
                else
                {
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// Returns false in every case, so the click still reaches the control under the pointer. A
        /// click inside the drawer, or any click during a drag, leaves the drawer open.
        /// </summary>
        bool HandleMouseClickMsg()
        {
            if (_dragging) { return false; }

            Point p = System.Windows.Forms.Control.MousePosition;

            if (Parent.RectangleToScreen(Bounds).Contains(p))
            {
                return false;
            }

            Close();
            return false;
        }

        void _timer_Tick(object sender, EventArgs e)
        {
            Close();
        }
    }
        #endregion

}
