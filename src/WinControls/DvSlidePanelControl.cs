/*
 * Frames one wrapped control as a panel with a title bar that shows its name and a pin button,
 * with the control filling the area below. Focus entering or leaving the wrapped control switches
 * the title bar between caption colours and plain colours. Hovering the pin button outlines it,
 * and clicking it asks the owning DvSlidePanel to flip the pinned state. The public fields are
 * read and written directly by the owner during layout and dragging.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.WinControls.SlidePanel;

namespace PelteMex.WinControls
{
	public class DvSlidePanelControl : UserControl
	{
		/// <summary>
		/// Height of the title bar; the wrapped control starts this far down.
		/// </summary>
		public const int TITLE_HEIGHT = 20;
		public const int MIN_SIZE = 30;

		private DvSlidePanel _owner;
		public Control _control;
		public string _name;
		/// <summary>
		/// Extent across the owner's tab edge, set at creation and changed by separator drags in
		/// the owner.
		/// </summary>
		public int _size;
		public bool _pinned;
		/// <summary>
		/// Tab rectangle in the owner's client coordinates, set by the owner's CalcRects only while
		/// the wrapper is unpinned.
		/// </summary>
		public Rectangle _tabRect;

		private Rectangle _titleBarRect;
		private Rectangle _titleRect;
		private Rectangle _pinBtnRect;
		private bool _pinHot;
		private bool _showFocused;

		public DvSlidePanelControl( DvSlidePanel owner, Control control, string name, int size, bool pinned )
		{
			_owner = owner;
			_control = control;
			_name = name;
			_size = size;
			_pinned = pinned;

			this.Anchor = AnchorStyles.None;
			this.AutoScroll = false;
			this.AutoSize = false;
			this.Dock = DockStyle.None;

			this.MinimumSize = new Size( MIN_SIZE, MIN_SIZE );
			this.BackColor = SystemColors.Control;
			this.ResizeRedraw = true;

			this.Cursor = Cursors.Default;

			_control.Cursor = Cursors.Default;
			_control.Enter += new EventHandler( _control_Enter );
			_control.Leave += new EventHandler( _control_Leave );

			this.Controls.Add( _control );
		}

		private void _control_Enter( object sender, EventArgs e )
		{
			_showFocused = true;
			this.Invalidate( _titleBarRect );
		}

		private void _control_Leave( object sender, EventArgs e )
		{
			_showFocused = false;
			this.Invalidate( _titleBarRect );
		}

		protected override void OnLayout( LayoutEventArgs e )
		{
			CalcRects();
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			base.OnMouseLeave( e );
			if ( _pinHot )
			{
				_pinHot = false;
				this.Invalidate( _pinBtnRect );
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );

			// Pin hot state
			bool pinHot = _pinBtnRect.Contains( e.Location );
			if ( _pinHot != pinHot )
			{
				_pinHot = pinHot;
				this.Invalidate( _pinBtnRect );
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );
			if ( _pinBtnRect.Contains( e.Location ) )
				_owner.PinControl( this, !_pinned );
		}

		/// <summary>
		/// Skips the background erase: OnPaint fills the title bar, and CalcRects lays the wrapped
		/// control over the area below it.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			// Title bar and text
			Brush backBrush = _showFocused ? SystemBrushes.ActiveCaption : SystemBrushes.Control;
			e.Graphics.FillRectangle( backBrush, _titleBarRect );

			StringFormat format = new StringFormat( StringFormatFlags.NoWrap );
			format.Trimming = StringTrimming.EllipsisCharacter;
			format.Alignment = StringAlignment.Near;
			format.LineAlignment = StringAlignment.Center;

			e.Graphics.DrawString( _name, SystemFonts.SmallCaptionFont, _showFocused ? SystemBrushes.ActiveCaptionText : SystemBrushes.ControlText, 
				new RectangleF( _titleRect.X, _titleRect.Y, _titleRect.Width, _titleRect.Height ), format );

			// Pin button
			Image pinButton;
			if ( _showFocused )
				pinButton = _pinned ? Resource.pinned_white : Resource.unpinned_white;
			else
				pinButton = _pinned ? Resource.pinned : Resource.unpinned;
				
			e.Graphics.DrawImage( pinButton, _pinBtnRect );
			if ( _pinHot )
			{
				e.Graphics.DrawRectangle( _showFocused ? Pens.White : Pens.Black,
					new Rectangle( _pinBtnRect.X, _pinBtnRect.Y, _pinBtnRect.Width - 1, _pinBtnRect.Height - 1 ) );
			}

			// Border
			e.Graphics.DrawLine( SystemPens.ControlDark, _titleBarRect.X, _titleRect.Bottom + 1, _titleBarRect.Right, _titleRect.Bottom + 1 );
			e.Graphics.DrawRectangle( Pens.Black, new Rectangle( 0, 0, this.Width - 1, this.Height - 1 ) );
		}

		private void CalcRects()
		{
			_titleBarRect = new Rectangle( 0, 0, this.Width, TITLE_HEIGHT );

			Image pinBitmap = Resource.unpinned;
			// The pin button sits 3 pixels in from the right edge and 2 pixels down, sized by the
			// unpinned bitmap; all four pin bitmaps are drawn into this rectangle.
			_pinBtnRect = new Rectangle( _titleBarRect.Right - (pinBitmap.Width + 3), 2, pinBitmap.Width, pinBitmap.Height );

			// The title text runs from x 2 up to the pin button's left edge.
			_titleRect = new Rectangle( _titleBarRect.X + 2, _titleBarRect.Y + 2, _pinBtnRect.X - 2, _titleBarRect.Height - 4 );

			_control.Bounds = new Rectangle( 0, TITLE_HEIGHT, this.Width, this.Height - TITLE_HEIGHT );
		}
	}
}
