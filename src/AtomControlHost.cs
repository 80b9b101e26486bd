/*
 * Lets an IHostedControl live inside the atom tree: focus, enable, draw, mouse and key calls are
 * forwarded to the control, and the IControlHost members map onto this atom or onto the main
 * window's host. Two child scrollbar atoms start hidden. EnableScroll turns axes on, and
 * UpdateScrollbars carves their strips out of the client area, resizes the control to what is left
 * and gives it its screen offset. Scrollbar moves push the new position into the control and
 * record it in _curScrollPos. A subclass must call SetHostedControl before any forwarded call or
 * layout runs, since these use _control directly.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.WinControls;
using PelteMex.Core;


namespace PelteMex
{
	namespace Atom 
	{
		/// <summary>
		/// Host for any atom-derived windows control. Note that this allows you to indirectly 
		/// host a Windows control within an outer Windows control, so this may not work. The
		/// issue is the desire to pull coordinates up from child controls, and message delivery.
		/// </summary>
		public class AtomControlHost : AtomOpen, IControlHost
		{
			/// <summary>
			/// The control that receives every forwarded call; stays null until SetHostedControl
			/// assigns it.
			/// </summary>
			protected IHostedControl	_control;
			/// <summary>
			/// Last values of both scrollbars, written only by the scroll handlers; ScrollPosition
			/// reports 0 for any axis whose scrolling is off.
			/// </summary>
			protected Point				_curScrollPos = new Point(0, 0);

			protected DvScrollBar		_scrollH;
			protected DvScrollBar		_scrollV;
			/// <summary>
			/// Client area minus the reserved scrollbar strips, recomputed by UpdateScrollbars; its
			/// size becomes the hosted control's bounds.
			/// </summary>
			protected Rectangle			_clientRect;
			/// <summary>
			/// Set by EnableScroll; decides whether a strip is reserved and whether that scrollbar
			/// is shown.
			/// </summary>
			protected bool				_isScrollH;
			protected bool				_isScrollV;

			/// <summary>
			/// Raised after the hosted control has handled a key down and before the base handler
			/// runs.
			/// </summary>
			public KeyEventHandler		KeyDown;

			/// <summary>
			/// Private, so every usable host is built with a main window.
			/// </summary>
			private AtomControlHost() : base(null)
			{
			}

			public AtomControlHost(MainWindow mainWindow)
				: base(mainWindow)
			{
				Capabilities = Capability.Selectable;

				// Default strip thickness from the system scrollbar metrics; UpdateScrollbars uses
				// it outside Use mode.
				ScrollSize = new Size(SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight);

				// Both scrollbars are children of this atom; they stay hidden until EnableScroll
				// turns their axis on.
				_scrollH = new DvScrollBar(mainWindow);
				_scrollH.Capabilities = Capability.Selectable;
				_scrollH.Visible = false;
				_scrollH.Style = DvScrollBar.ScrollStyle.Horizontal;
				_scrollH.ScrollMoved += _scrollH_Scroll;
				AddChild(_scrollH);

				_scrollV = new DvScrollBar(mainWindow);
				_scrollV.Capabilities = Capability.Selectable;
				_scrollV.Visible = false;
				_scrollV.Style = DvScrollBar.ScrollStyle.Vertical;
				_scrollV.ScrollMoved += _scrollV_Scroll;
				AddChild(_scrollV);
			}

			public override void OnTransformChanged(AtomTransformType type)
			{
				base.OnTransformChanged (type);

				// Only a size change re-runs the scrollbar and control layout.
				if((type & AtomTransformType.Size) != 0)
				{
					UpdateScrollbars();
				}
			}

			public override bool OnFocus(bool bFocus)
			{
				_control.OnFocus(bFocus);

				return base.OnFocus(bFocus);
			}

			protected override void OnEnabled(bool enabled)
			{
				_control.OnEnabled(enabled);

				base.OnEnabled (enabled);
			}

			protected override void OnDraw(AtomDC dc)
			{
				// The base drawing is not called; the hosted control does all painting for this
				// atom.
				_control.OnDraw(dc.Graphics, 1);
			}

			public override void OnActivate(bool bActivate)
			{
				base.OnActivate (bActivate);

				if(bActivate)
				{
					// Re-running the layout on activation picks up the current application mode,
					// which decides the strip thickness.
					UpdateScrollbars();
				}
			}

			#region Win32
			public override void OnMouseEnter(MouseEventArgs e)
			{
				_control.OnMouseEnter(e);
			}

			public override void OnMouseDown(MouseEventArgs e)
			{
				// A focusable host takes the focus before the mouse press reaches the control, so
				// the control already sees itself focused; one that isn't leaves the focus where it
				// is, as the main window drops the old focus before the new atom refuses it.
				if (HasCapability(Capability.Focusable)) Focus();

				_control.OnMouseDown(e);
			}

			public override void OnMouseMove(MouseEventArgs e)
			{
				_control.OnMouseMove(e);
			}

			public override void OnMouseUp(MouseEventArgs e)
			{
				_control.OnMouseUp(e);
			}

			public override void OnMouseDoubleClick(MouseEventArgs e)
			{
				_control.OnMouseDoubleClick(e);
			}

			public override void OnMouseLeave()
			{
				_control.OnMouseLeave();
			}

			public override void OnKeyUp(KeyEventArgs e)
			{
				_control.OnKeyUp(e);
			}

			public override void OnKeyPress(KeyPressEventArgs e)
			{
				_control.OnKeyPress(e);
			}

			public override void OnKeyDown(KeyEventArgs e)
			{
				// The control handles the key first, then KeyDown subscribers, then the base
				// class.
				_control.OnKeyDown(e);

				if(KeyDown != null)
				{
					KeyDown(this, e);
				}

				base.OnKeyDown(e);
			}

			#endregion
		
			#region IControlHost functions

			#region Properties
			
			public Control WinControl
			{
				get { return _mainWindow.MainWindowHost.Control; }
			}

			public Point ScrollPosition
			{
				// A disabled axis reads as 0 even when its scrollbar still holds an older value.
				get { return new Point(_isScrollH ? _curScrollPos.X : 0, _isScrollV ? _curScrollPos.Y : 0); }
				set
				{
					// Only enabled axes move, clamped through SetScrollbarValue; _curScrollPos is
					// updated by the scroll handlers, not here.
					if(_isScrollH)
					{
						SetScrollbarValue(_scrollH, value.X);
					}

					if(_isScrollV)
					{
						SetScrollbarValue(_scrollV, value.Y);
					}
				}
			}

			public Size ScrollSize
			{
				get; set;
			}

			/// <summary>
			/// Checks the scrollbar values even when that axis is disabled; any other direction
			/// returns false.
			/// </summary>
			public bool CanScroll(ScrollDirection dir)
			{
				if(dir == ScrollDirection.Left)
				{
					return _scrollH.Value > _scrollH.MinVal;
				}
				
				if(dir == ScrollDirection.Right)
				{
					// The upper limit is MaxVal minus PageSize, the same bound SetScrollbarValue
					// clamps to; with max 100 and page 20, right is possible while the value is
					// below 80.
					return _scrollH.Value < _scrollH.MaxVal - _scrollH.PageSize;
				}

				if(dir == ScrollDirection.Up)
				{
					return _scrollV.Value > _scrollV.MinVal;
				}
				
				if(dir == ScrollDirection.Down)
				{
					return _scrollV.Value < _scrollV.MaxVal - _scrollV.PageSize;
				}

				return false;
			}

			public void SetHScroll(int nVal, int nMin, int nMax, int nIncrement, int nPageSize)
			{
				_scrollH.Set(nVal, nMin, nMax, nIncrement, nPageSize);
				// The requested value is applied again through the clamp, so a value outside the
				// new range lands on its nearer limit.
				SetScrollbarValue(_scrollH, nVal);
			}

			public void SetVScroll(int nVal, int nMin, int nMax, int nIncrement, int nPageSize)
			{
				_scrollV.Set(nVal, nMin, nMax, nIncrement, nPageSize);						
				SetScrollbarValue(_scrollV, nVal);
			}
			
			public void EnableScroll(bool horizontal, bool vertival)
			{
				_isScrollH = horizontal;
				_isScrollV = vertival;

				// This only triggers the proper size of the hosted
				// control and scrollbars with correct offsets
				UpdateScrollbars();

				// Visibility is assigned only when it differs from the wanted state.
				if(_isScrollH != _scrollH.Visible) _scrollH.Visible = _isScrollH;
				if(_isScrollV != _scrollV.Visible) _scrollV.Visible = _isScrollV;
			}

			public void IsScrollEnabled(out bool horizontal, out bool vertival)
			{
				horizontal = _isScrollH;
				vertival = _isScrollV;
			}

			public bool AllowDrop
			{
				get; set;
			}

			#endregion

			#region Methods
			
			public Graphics CreateGraphics()
			{
				// Returns the atom's existing drawing surface rather than creating a new one.
				return DC.Graphics;
			}

			public Control.ControlCollection Controls
			{
				get { return _mainWindow.MainWindowHost.Controls; }
			}

			public Rectangle Bounds
			{
				get { return _boundingBox; }
				set { BoundingBox = value; }
			}

			/// <summary>
			/// Sets input focus to the control
			/// </summary>
			/// <returns>true if the input focus request was successful; otherwise, false</returns>
			public bool Focus()
			{
				// Reports success without checking whether the focus was taken.
				base.Focus = true;

				return true;
			}

			/// <summary>
			/// Gets a value indicating whether the control has input focus
			/// </summary>
			/// <returns>true if the control has focus; otherwise, false</returns>
			public bool Focused
			{
				get { return base.Focus; }
			}

			public bool Capture
			{
				get { return MouseCapture; }
				set { MouseCapture = false; }
			}
			
			public Point PointToClient(Point p)
			{
				Point p2 = new Point(p.X, p.Y);
				ScreenToClient(ref p2);

				return p2;
			}

			public Point PointToScreen(Point p)
			{
				Point p2 = new Point(p.X, p.Y);
				ClientToScreen(ref p2);

				return p2;
			}

			public IAsyncResult BeginInvoke(Delegate method)
			{
				return _mainWindow.MainWindowHost.BeginInvoke(method);
			}

			public DragDropEffects DoDragDrop(object data, DragDropEffects allowedEffects)
			{
				return DragDropEffects.None;
			}

			#endregion

			#endregion

			/// <summary>
			/// Also gives the control a back-reference to this host. Until UpdateScrollbars has
			/// run, _clientRect is empty, so the control starts at zero size.
			/// </summary>
			protected void SetHostedControl(IHostedControl control)
			{
				_control = control;

				_control.ControlHost = this;

				// ??? the screen rect mights or might not include the offsets correctly, 
				// LocalToScreen seems to get confused on multiple windows within the same parent.
				_control.BoundingBox = new Rectangle(0, 0, _clientRect.Width, _clientRect.Height);
			}

			/// <summary>
			/// Keeps the value within MinVal to MaxVal minus PageSize; with min 0, max 100 and page
			/// 20, 95 becomes 80 and -5 becomes 0.
			/// </summary>
			protected void SetScrollbarValue(DvScrollBar scroll, int value)
			{
				if (value < scroll.MinVal)
				{
					value = scroll.MinVal;
				}
				else if (value > scroll.MaxVal - scroll.PageSize)
				{
					value = scroll.MaxVal - scroll.PageSize;
				}

				scroll.Value = value;
			}

			protected void UpdateScrollbars()
			{
				// In Use mode both strip thickness and arrow size are fixed at this value;
				// otherwise they come from ScrollSize.
				const int MINIMUM_TOUCH_VALUE = 45;

				bool inUseMode = MainWindowHost.Mode == ApplicationMode.Use;

				// scrollHorizWidth is the vertical bar's width and scrollVertHeight the horizontal
				// bar's height. With a 300x200 client area, both axes on and 17-pixel strips, the
				// control gets 283x183, the horizontal bar (0,183,283,17) and the vertical bar
				// (283,0,17,183).
				int scrollHorizWidth = inUseMode ? MINIMUM_TOUCH_VALUE : ScrollSize.Width;
				int scrollVertHeight = inUseMode ? MINIMUM_TOUCH_VALUE : ScrollSize.Height;

				_scrollH.ArrowSize = inUseMode ? MINIMUM_TOUCH_VALUE : ScrollSize.Height;
				_scrollV.ArrowSize = inUseMode ? MINIMUM_TOUCH_VALUE : ScrollSize.Width;

				// Copied so strips can be subtracted without touching ClientRect, which still
				// gives the full size for the bar positions.
				_clientRect = ClientRect;

				if(_isScrollH)
				{
					_clientRect.Height -= scrollVertHeight;

					// When both axes are on, the horizontal bar stops short of the corner the
					// vertical bar occupies.
					_scrollH.BoundingBox = new Rectangle(0, ClientRect.Height - scrollVertHeight, _isScrollV ? ClientRect.Width - scrollHorizWidth : ClientRect.Width, scrollVertHeight);
				}

				if(_isScrollV)
				{
					_clientRect.Width -= scrollHorizWidth;

					_scrollV.BoundingBox = new Rectangle(ClientRect.Width - scrollHorizWidth, 0, scrollHorizWidth, _isScrollH ? ClientRect.Height - scrollVertHeight : ClientRect.Height);
				}

				// The control's bounds always start at 0,0; its position on screen comes from
				// SetOffset below.
				_control.BoundingBox = new Rectangle(0, 0, _clientRect.Width, _clientRect.Height);

				// The offset is the screen position of the client area, which lets the control map
				// its own coordinates to the screen.
				_control.SetOffset(ScreenRect.X + ClientRect.X, ScreenRect.Y + ClientRect.Y);
			}

			/// <summary>
			/// The moved axis takes the event's NewValue and the other axis its scrollbar's current
			/// value; both bars are then read back into _curScrollPos.
			/// </summary>
			protected void _scrollH_Scroll(object sender, ScrollEventArgs e)
			{
				_control.ScrollPosition = new Point(e.NewValue, _scrollV.Value);

				_curScrollPos = new Point(_scrollH.Value, _scrollV.Value);
			}

			protected void _scrollV_Scroll(object sender, ScrollEventArgs e)
			{
				_control.ScrollPosition = new Point(_scrollH.Value, e.NewValue);

				_curScrollPos = new Point(_scrollH.Value, _scrollV.Value);
			}
		}
	}
}
