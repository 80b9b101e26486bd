/*
 * Lays out a user control split into three areas: a row of tabs along one edge, a stack of pinned
 * panels beside the tabs, and a hosted control that fills the rest. Each added control is wrapped
 * in a DvSlidePanelControl. Pinned wrappers are child controls placed by CalcRects during
 * OnLayout, while unpinned ones exist only as tabs drawn in OnPaint. Hovering a tab starts a timer
 * whose tick opens that entry in a drawer, and clicking a tab opens it at once. Dragging the
 * separator after a pinned panel resizes that panel. Layout, painting and both hit tests walk
 * _controls in the same list order, moving outward from the tab strip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	public partial class DvSlidePanel : UserControl
	{
		/// <summary>
		/// Picks the edge that holds the tab strip. VerticalLeft stacks pinned panels rightward
		/// from the left edge, VerticalRight stacks them leftward from the right edge, and
		/// HorizontalBottom stacks them upward from the bottom.
		/// </summary>
		public enum Orientation
		{
			VerticalLeft,
			VerticalRight,
			HorizontalBottom
		};

		/// <summary>
		/// Thickness in pixels of the draggable gap after each pinned panel; layout, painting and
		/// separator hit testing all step by this amount.
		/// </summary>
		private const int SEPERATOR_SZ = 6;
		/// <summary>
		/// Depth of the tab strip across its edge when any tab is shown; otherwise the strip
		/// collapses to zero.
		/// </summary>
		private const int TAB_SIZE = 30;
		/// <summary>
		/// Inset of the tab row from the strip edge, gap between neighbouring tabs, and text inset
		/// inside each tab.
		/// </summary>
		private const int TAB_MARGIN = 3;

		private Control _hostedControl;
		private List<DvSlidePanelControl> _controls;
		private Orientation _orientation;
		/// <summary>
		/// Tab strip rectangle in client coordinates, recomputed by CalcRects; pinned panels are
		/// placed starting from its inner edge.
		/// </summary>
		private Rectangle _tabRect;
		private Timer _timer = null;
		/// <summary>
		/// Area left for the hosted control after the strip and the pinned panels are placed.
		/// </summary>
		private Rectangle _hostRect;
		private bool _tabVisible;
		private Font _tabFont;
		private StringFormat _tabFormat;
		/// <summary>
		/// Pinned entry whose separator is being dragged; set on a mouse down over a separator and
		/// cleared on mouse up.
		/// </summary>
		private DvSlidePanelControl _dragControl;
		/// <summary>
		/// Unpinned entry whose tab is under the mouse; the hover timer opens this entry and
		/// DrawTab highlights it.
		/// </summary>
		private DvSlidePanelControl _curTab;
		private DvSlidePanelDrawer _drawer;
		/// <summary>
		/// Distance from the start of the grabbed separator band to the press point, so the drag
		/// keeps that same point under the mouse.
		/// </summary>
		private int _mouseOfs;

		public Control HostedControl
		{
			get
			{
				return _hostedControl;
			}
			set
			{
				// Removing the previous control first leaves only one hosted control among the
				// children.
				if ( _hostedControl != null )
					this.Controls.Remove( _hostedControl );

				_hostedControl = value;
				this.Controls.Add( _hostedControl );
				// Applies the host area from the most recent CalcRects pass, so the new control
				// sits beside the strip and the pinned panels.
				_hostedControl.Bounds = _hostRect;
			}
		}

		public DvSlidePanel()
			: this( DvSlidePanel.Orientation.VerticalLeft )
		{
		}

		public DvSlidePanel( Orientation orientation )
		{
			_orientation = orientation;
			_controls = new List<DvSlidePanelControl>();

			_dragControl = null;
			_curTab = null;

			_tabFont = SystemFonts.DialogFont;

			StringFormatFlags formatFlags = StringFormatFlags.NoWrap;
			// Vertical strips draw tab text rotated; the bottom strip keeps it horizontal.
			if ( _orientation != DvSlidePanel.Orientation.HorizontalBottom )
				formatFlags |= StringFormatFlags.DirectionVertical;

			_tabFormat = new StringFormat( formatFlags );
			_tabFormat.Trimming = StringTrimming.None;
			_tabFormat.Alignment = StringAlignment.Near;
			_tabFormat.LineAlignment = StringAlignment.Center;

			_timer = new Timer();
			// Hover delay in milliseconds before a tab under the mouse opens its drawer.
			_timer.Interval = 750;
			_timer.Tick += new EventHandler( _timer_Tick );

			InitializeComponent();
		}

		/// <summary>
		/// Appends a wrapper, so its tab or pinned panel comes after every existing one. A pinned
		/// entry becomes a child immediately through PinControl. The method returns true every
		/// time.
		/// </summary>
		public bool AddControl( Control control, string name, int size, bool pinned )
		{
			_controls.Add( new DvSlidePanelControl( this, control, name, size, pinned ) );
			if ( pinned )
				PinControl( _controls[_controls.Count-1], true );

			CalcTabVisible();

			return true;
		}

		/// <summary>
		/// Opens an entry in a new drawer after closing any drawer that is already shown. The
		/// drawer rectangle spans the panel beside the strip and is control._size deep. For
		/// example, with a left strip 30 wide and size 200, it covers x 30 to 230 over the full
		/// height.
		/// </summary>
		public void ShowControl( DvSlidePanelControl control )
		{
			// Stopping the hover timer keeps a pending tick from reopening a drawer right after
			// this one.
			_timer.Stop();

			this.Cursor = Cursors.Default;

			CloseDrawer();

			_drawer = new DvSlidePanelDrawer( this );
			_drawer.Closed += new DvSlidePanelDrawer.ClosedEventHandler( _drawer_Closed );

			Rectangle rect;
			if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
				rect = new Rectangle( 0, _tabRect.Top - control._size, this.Width, control._size );
			else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
				rect = new Rectangle( _tabRect.Right, 0, control._size, this.Height );
			else
				rect = new Rectangle( _tabRect.Left - control._size, 0, control._size, this.Height );

			// The tab rectangle is converted to screen coordinates; the drawer rectangle is still
			// in client coordinates.
			_drawer.Show( control, rect, this.RectangleToScreen( control._tabRect ), _orientation );
		}

		/// <summary>
		/// Pinning closes this entry's drawer if it is open, adds the wrapper as a child and
		/// focuses the wrapped control. Unpinning hides and removes the wrapper so that it shows as
		/// a tab again. Both paths then recompute strip visibility and relayout, which moves every
		/// panel.
		/// </summary>
		public void PinControl( DvSlidePanelControl control, bool pin )
		{
			control._pinned = pin;
			if ( pin )
			{
				if ( _drawer != null && control == _drawer.Control )
					CloseDrawer();

				this.Controls.Add( control );
				control.Visible = true;
				control._control.Focus();
			}
			else
			{
				control.Visible = false;
				this.Controls.Remove( control );
			}

			CalcTabVisible();
			this.PerformLayout(); 
		}

		/// <summary>
		/// Returns the first wrapper around the given control, or null when no wrapper holds it.
		/// </summary>
		public DvSlidePanelControl FindSlidePanelControl( Control control )
		{
			foreach ( DvSlidePanelControl slideControl in _controls )
			{
				if ( slideControl._control == control )
					return slideControl;
			}

			return null;
		}

		private void CloseDrawer()
		{
			if ( _drawer != null )
			{
				_drawer.Close();
				_drawer = null;
			}
		}

		/// <summary>
		/// Handles a drawer closing. Clearing _curTab when it was the shown entry lets the next
		/// hover over that tab start the timer again. Repainting the strip drops the highlight.
		/// </summary>
		private void _drawer_Closed()
		{
			if ( _drawer != null )
				_drawer.Closed -= _drawer_Closed;

			if ( _drawer.Control == _curTab )
				_curTab = null;

			_drawer = null;
			this.Invalidate( _tabRect );
		}

		/// <summary>
		/// Opens the hovered tab. ShowControl stops the timer, so each hover opens the drawer at
		/// most once.
		/// </summary>
		private void _timer_Tick( object sender, EventArgs e )
		{
			if ( _curTab != null )
			{
				ShowControl( _curTab );
				this.Invalidate( _tabRect );
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );
			// A press inside the strip opens the clicked tab at once. Elsewhere, a press on a
			// separator starts a drag and captures the mouse so move events keep arriving outside
			// the control.
			if ( _tabRect.Contains( e.Location ) )
			{
				DvSlidePanelControl control = HitTestTab( e.X, e.Y );
				if ( control != null )
				{
					ShowControl( control );
				}
			}
			else
			{
				DvSlidePanelControl control = HitTestSeparator( e.X, e.Y, out _mouseOfs );
				if ( control != null )
				{
					_timer.Stop();
					_dragControl = control;
					this.Capture = true;
				}
			}
		}

		/// <summary>
		/// While a drag is active, converts the mouse position into the panel's new _size and
		/// relayouts. Otherwise the method sets the cursor and tracks which tab is hovered.
		/// </summary>
		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );
			if ( _dragControl != null )
			{
				Size size;
				int curx = 0;
				int cury = 0;

				if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
				{
					// The separator's top is at e.Y - _mouseOfs and the panel begins SEPERATOR_SZ
					// below it. For example, with a panel bottom of 500, mouse y 300 and offset 2,
					// the height is 500 - 304 = 196.
					size = new Size( _dragControl.Width, _dragControl.Bottom - (e.Y - _mouseOfs + SEPERATOR_SZ) );
					cury = SEPERATOR_SZ - _mouseOfs;
				}
				else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
				{
					// The separator starts at the panel's right edge. For example, a panel at x 30
					// with mouse x 250 and offset 2 gets width 218.
					int width = e.X - _mouseOfs;
					size = new Size( width - _dragControl.Bounds.X, _dragControl.Height );
					curx = _mouseOfs;
				}
				else
				{
					// Mirror of the bottom case. For example, right edge 570, mouse x 300 and
					// offset 1 give width 570 - 305 = 265.
					size = new Size( _dragControl.Right - (e.X - _mouseOfs + SEPERATOR_SZ), _dragControl.Height );
					curx = SEPERATOR_SZ - _mouseOfs;
				}

				// Clamps the extent to the wrapper's MinimumSize (MIN_SIZE each way, set by its
				// constructor) plus the orientation's allowance in curx or cury, so a drag can't
				// shrink the panel away.
				if ( size.Width < _dragControl.MinimumSize.Width + curx )
					size.Width = _dragControl.MinimumSize.Width + curx;
				if ( size.Height < _dragControl.MinimumSize.Height + cury )
					size.Height = _dragControl.MinimumSize.Height + cury;

				// Only the extent across the strip's edge is stored; CalcRects takes the other
				// dimension from this control's size.
				if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
					_dragControl._size = size.Height;
				else
					_dragControl._size = size.Width;
				this.PerformLayout();
			}
			else
			{
				int mouseofs;
				DvSlidePanelControl control = HitTestSeparator( e.X, e.Y, out mouseofs );
				if ( control != null )
				{
					if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
						this.Cursor = Cursors.HSplit;
					else
						this.Cursor = Cursors.VSplit;
				}
				else
				{
					control = HitTestTab( e.X, e.Y );
					// Acts only when the hovered tab changes. The old timer is stopped, and it
					// restarts for the new tab unless that tab is already open in the drawer, so
					// moving within one tab doesn't restart the delay.
					if ( control != _curTab )
					{
						if ( _curTab != null )
							_timer.Stop();

						_curTab = control;
						if ( _curTab != null )
						{
							if ( _drawer == null || (_drawer != null && _curTab != _drawer.Control) )
								_timer.Start();
						}
						this.Invalidate( _tabRect );
					}

					if ( _curTab != null )
						this.Cursor = Cursors.Hand;
					else
						this.Cursor = Cursors.Default;
				}
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );
			// Ends the drag and releases the capture taken in OnMouseDown.
			if ( _dragControl != null )
			{
				_dragControl = null;
				this.Capture = false;
			}
		}

		/// <summary>
		/// Draws the strip's inner border line. Then, for each pinned entry, it draws two lines
		/// bounding its separator, and for each unpinned entry it draws its tab. Pinned and
		/// unpinned entries are visited in list order.
		/// </summary>
		protected override void OnPaint( PaintEventArgs e )
		{
			if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
				e.Graphics.DrawLine( SystemPens.ControlDarkDark, _tabRect.Left, _tabRect.Top, _tabRect.Right, _tabRect.Top );
			else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
				e.Graphics.DrawLine( SystemPens.ControlDarkDark, _tabRect.Right-1, _tabRect.Top, _tabRect.Right-1, _tabRect.Bottom );
			else
				e.Graphics.DrawLine( SystemPens.ControlDarkDark, _tabRect.Left, _tabRect.Top, _tabRect.Left, _tabRect.Bottom );

			int curx = 0;
			int cury = 0;

			if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
				cury = _tabRect.Top;
			else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
				curx = _tabRect.Right;
			else
				curx = _tabRect.Left;

			foreach ( DvSlidePanelControl control in _controls )
			{
				if ( control._pinned )
				{
					if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
					{
						// Steps up past the panel and its separator; the first line is the
						// separator's top and the second is the panel's top.
						cury -= (control._size + SEPERATOR_SZ);
						e.Graphics.DrawLine( SystemPens.ControlDarkDark, _tabRect.Left, cury, _tabRect.Right, cury );
						cury += SEPERATOR_SZ;
						e.Graphics.DrawLine( SystemPens.ControlDarkDark, _tabRect.Left, cury, _tabRect.Right, cury );
					}
					else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
					{
						curx += control._size;
						// Lines sit on the last column of the panel and the last column of the
						// separator.
						e.Graphics.DrawLine( SystemPens.ControlDarkDark, curx-1, _tabRect.Top, curx-1, _tabRect.Bottom );
						curx += SEPERATOR_SZ;
						e.Graphics.DrawLine( SystemPens.ControlDarkDark, curx-1, _tabRect.Top, curx-1, _tabRect.Bottom );
					}
					else
					{
						curx -= (control._size + SEPERATOR_SZ);
						e.Graphics.DrawLine( SystemPens.ControlDarkDark, curx, _tabRect.Top, curx, _tabRect.Bottom );
						curx += SEPERATOR_SZ;
						e.Graphics.DrawLine( SystemPens.ControlDarkDark, curx, _tabRect.Top, curx, _tabRect.Bottom );
					}
				}
				else
				{
					DrawTab( e.Graphics, control );
				}
			}
		}

		/// <summary>
		/// Suspends layout on the hosted control and the pinned wrappers while CalcRects moves them
		/// all, then repaints everything because the strip and the separators depend on the new
		/// rectangles.
		/// </summary>
		protected override void OnLayout( LayoutEventArgs e )
		{
			if ( _hostedControl != null )
				_hostedControl.SuspendLayout();

			foreach ( DvSlidePanelControl control in _controls )
			{
				if ( control._pinned )
					control.SuspendLayout();
			}

			CalcRects();

			foreach ( DvSlidePanelControl control in _controls )
			{
				if ( control._pinned )
					control.ResumeLayout();
			}

			if ( _hostedControl != null )
				_hostedControl.ResumeLayout();

			this.Invalidate();
		}

		/// <summary>
		/// Only unpinned entries have tabs. The first match in list order wins, and the method
		/// returns null when no tab contains the point.
		/// </summary>
		private DvSlidePanelControl HitTestTab( int px, int py )
		{
			foreach ( DvSlidePanelControl control in _controls )
			{
				if ( !control._pinned )
				{
					Rectangle rect = control._tabRect;
					if ( rect.Contains( px, py ) )
						return control;
				}
			}

			return null;
		}

		/// <summary>
		/// Walks the pinned entries outward from the strip the way CalcRects does and returns the
		/// one whose separator band holds the point. mouseOfs is the distance from the band's
		/// start, or 0 on a miss. For example, with a left strip 30 wide and a first panel of 200,
		/// the band is x 230 to 235, so x 232 returns that panel with offset 2.
		/// </summary>
		private DvSlidePanelControl HitTestSeparator( int px, int py, out int mouseOfs )
		{
			int curx = 0;
			int cury = 0;

			if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
				cury = _tabRect.Top;
			else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
				curx = _tabRect.Right;
			else
				curx = _tabRect.Left;

			foreach ( DvSlidePanelControl control in _controls )
			{
				if ( control._pinned )
				{
					if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
					{
						cury -= (control._size + SEPERATOR_SZ);
						if ( py >= cury && py < cury + SEPERATOR_SZ )
						{
							mouseOfs = py - cury;
							return control;
						}
					}
					else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
					{
						curx += control._size;
						if ( px >= curx && px < curx + SEPERATOR_SZ )
						{
							mouseOfs = px - curx;
							return control;
						}
						curx += SEPERATOR_SZ;
					}
					else
					{
						curx -= (control._size + SEPERATOR_SZ);
						if ( px >= curx && px < curx + SEPERATOR_SZ )
						{
							mouseOfs = px - curx;
							return control;
						}
					}
				}
			}

			mouseOfs = 0;
			return null;
		}

		/// <summary>
		/// Places the strip along its edge, TAB_SIZE deep only when a tab is shown. It then stacks
		/// pinned wrappers inward from the strip, each followed by a separator gap, and lays
		/// unpinned tabs end to end along the strip. The remainder becomes _hostRect. For example,
		/// with VerticalLeft, width 585, visible tabs and one pinned size of 200, the panel is at x
		/// 30 and the host at x 236 with width 349.
		/// </summary>
		private void CalcRects()
		{
			int curx = 0;
			int cury = 0;

			int posx = 0;
			int posy = 0;

			if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
			{
				int height = _tabVisible ? TAB_SIZE : 0;
				_tabRect = new Rectangle( 0, this.Height - height, this.Width, height );

				cury = _tabRect.Top;

				posx = TAB_MARGIN;
				// Tab rectangles are only made for unpinned entries, and those make the strip
				// visible, so the row always sits inside a full-depth strip.
				posy = this.Height - TAB_SIZE + TAB_MARGIN;
			}
			else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
			{
				_tabRect = new Rectangle( 0, 0, _tabVisible ? TAB_SIZE : 0, this.Height );

				curx = _tabRect.Right;

				posy = TAB_MARGIN;
			}
			else
			{
				int width = _tabVisible ? TAB_SIZE : 0;
				_tabRect = new Rectangle( this.Width - width, 0, width, this.Height );

				curx = _tabRect.Left;

				posx = _tabRect.Left + TAB_MARGIN;
				posy = TAB_MARGIN;
			}

			// Graphics used only to measure tab text; it is disposed at the end of the method.
			Graphics g = this.CreateGraphics();

			foreach ( DvSlidePanelControl control in _controls )
			{
				if ( control._pinned )
				{
					if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
					{
						cury -= (control._size + SEPERATOR_SZ);
						control.Bounds = new Rectangle( 0, cury+SEPERATOR_SZ, this.Width, control._size );
					}
					else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
					{
						control.Bounds = new Rectangle( curx, 0, control._size, this.Height );
						curx += control._size + SEPERATOR_SZ;
					}
					else
					{
						curx -= (control._size + SEPERATOR_SZ);
						control.Bounds = new Rectangle( curx+SEPERATOR_SZ, 0, control._size, this.Height );
					}
				}
				else
				{
					// Each tab is its measured text length plus 12 pixels along the strip, and the
					// strip depth minus TAB_MARGIN across it. For example, text 60 wide at posx 3
					// gives a tab 72 wide, and the next tab starts at 78.
					SizeF textSize = g.MeasureString( control._name, _tabFont, 1000, _tabFormat );
					if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
					{
						int width = (int)textSize.Width + 12;
						control._tabRect = new Rectangle( posx, posy, width, _tabRect.Height-TAB_MARGIN );
						posx += (width + TAB_MARGIN);
					}
					else
					{
						int height = (int)textSize.Height + 12;
						control._tabRect = new Rectangle( posx, posy, _tabRect.Width-TAB_MARGIN, height );
						posy += (height + TAB_MARGIN);
					}
				}
			}

			// The host area is whatever lies past the last pinned panel's separator.
			if ( _orientation == DvSlidePanel.Orientation.HorizontalBottom )
				_hostRect = new Rectangle( 0, 0, this.Width, cury );
			else if ( _orientation == DvSlidePanel.Orientation.VerticalLeft )
				_hostRect = new Rectangle( curx, 0, this.Width-curx, this.Height );
			else
				_hostRect = new Rectangle( 0, 0, curx, this.Height );

			if ( _hostedControl != null )
				_hostedControl.Bounds = _hostRect;

			g.Dispose();
		}

		/// <summary>
		/// Hovered tabs and the tab whose entry is open in the drawer get a light fill; the name is
		/// drawn inset by TAB_MARGIN.
		/// </summary>
		private void DrawTab( Graphics g, DvSlidePanelControl control )
		{
			if ( control == _curTab || (_drawer != null && control == _drawer.Control) )
				g.FillRectangle( SystemBrushes.ControlLightLight, control._tabRect );

			ControlPaint.DrawBorder3D( g, control._tabRect );

			Rectangle textRect = Rectangle.Inflate( control._tabRect, -TAB_MARGIN, -TAB_MARGIN );
			g.DrawString( control._name, _tabFont, SystemBrushes.ControlText, textRect, _tabFormat );
		}

		/// <summary>
		/// The strip is shown exactly when at least one entry is unpinned.
		/// </summary>
		private void CalcTabVisible()
		{
			_tabVisible = false;
			foreach ( DvSlidePanelControl control in _controls )
			{
				if ( !control._pinned )
				{
					_tabVisible = true;
					break;
				}
			}
		}
	}
}
