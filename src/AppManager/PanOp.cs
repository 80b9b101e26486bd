/*
 * Scrolls the main window for the pan tool: a left-button drag shifts the scroll position by the
 * mouse's movement, arrow keys shift it by 5 and each wheel event by 30, vertically unless Alt is
 * held. Every new position passes through ValidateScrollBounds before it is stored, then the
 * window is invalidated and repainted at once. Releasing the right button opens the design tools
 * context menu.
 */
using PelteMex.Atom;
using System.Windows.Forms;
using System.Drawing;
using PelteMex.WinControls;

namespace PelteMex.AppManager
{
	public class PanOp : UiOp
	{
		/// <summary>
		/// Shared by every PanOp; GetPanCursor builds it on first use.
		/// </summary>
		private static CustomCursor _panCursor;
		public override string Name { get { return "Pan"; } }

		public PanOp( DesignMode owner )
			: base( owner )
		{
			_appWin = owner.Owner;
			_owner.CursorSet( GetPanCursor() );
		}

		public override OpResult OnMouseDown( MouseEventArgs e, ref Op newOp )
		{
			if ( e.Button != MouseButtons.Left )
				return OpResult.Continue;

			_mouseDown = true;
			_mouseStart = _owner.PageToScreen( e.Location );
			return OpResult.Continue;
		}

		public override OpResult OnMouseUp( MouseEventArgs e, ref Op newOp )
		{
			if ( e.Button == MouseButtons.Right )
			{
				ObjectMenu( e );
				return OpResult.Continue;
			}

			if ( !_mouseDown )
				return OpResult.Continue;

			_mouseDown = false;

			return OpResult.Continue;
		}

		public override OpResult OnMouseMove( MouseEventArgs e, ref Op newOp )
		{
			if ( !_mouseDown )
				return OpResult.Continue;
			
			Point ptEnd = _owner.PageToScreen( e.Location );

			// Measured from the previous move, not the press, because _mouseStart moves to ptEnd
			// after each step: going from (100,100) to (110,95) adds (10,-5) to the scroll.
			int x = ptEnd.X - _mouseStart.X;
			int y = ptEnd.Y - _mouseStart.Y;

			Point ptScroll = new Point( _appWin.MainWindow.Scroll.X + x, _appWin.MainWindow.Scroll.Y + y );

			// validate new scroll
			_appWin.ValidateScrollBounds( ref ptScroll );

			_appWin.MainWindow.Scroll = ptScroll;
			_mouseStart = ptEnd;

			_appWin.Invalidate();
			_appWin.Update();

			return OpResult.Continue;
		}

		public override OpResult OnKeyDown( KeyEventArgs e, ref Op newOp )
		{
			Point ptScroll = _appWin.MainWindow.Scroll;
			Point ptAmt = ptScroll;

			switch ( e.KeyCode )
			{
				case Keys.Left:
					// Left adds 5 to X, as a 5-pixel rightward drag would; Right subtracts 5, and
					// Up and Down act the same way on Y.
					ptAmt = new Point( ptScroll.X + 5, ptScroll.Y );
					break;

				case Keys.Right:
					ptAmt = new Point( ptScroll.X - 5, ptScroll.Y );
					break;

				case Keys.Up:
					ptAmt = new Point( ptScroll.X, ptScroll.Y + 5 );
					break;

				case Keys.Down:
					ptAmt = new Point( ptScroll.X, ptScroll.Y - 5 );
					break;
			}

			// Any other key leaves ptAmt equal to the current scroll, so nothing redraws; every
			// key still reaches the base handler.
			if ( ptAmt != ptScroll )
			{
				_appWin.ValidateScrollBounds( ref ptAmt );

				_appWin.MainWindow.Scroll = ptAmt;

				_appWin.Invalidate();
				_appWin.Update();
			}

			return base.OnKeyDown( e, ref newOp );
		}

		public override OpResult OnMouseWheel( MouseEventArgs e, ref Op newOp )
		{
			bool bAlt = ( Control.ModifierKeys & Keys.Alt ) != 0 ? true : false;
			bool bVertical = !bAlt;

			Point ptScroll = _appWin.MainWindow.Scroll;

			int nWhich = bVertical ? ptScroll.Y : ptScroll.X;
			// Only the sign of Delta counts, so a large roll still moves by 30.
			nWhich += e.Delta > 0 ? 30 : -30;

			Point newScroll = new Point( bVertical ? ptScroll.X : nWhich, bVertical ? nWhich : ptScroll.Y );

			// validate new scroll
			_appWin.ValidateScrollBounds( ref newScroll );

			_appWin.MainWindow.Scroll = newScroll;

			_appWin.Invalidate();
			_appWin.Update();

			return OpResult.Continue;
		}

		private void ObjectMenu( MouseEventArgs e )
		{
			ContextMenuStrip popup = new ContextMenuStrip();
			_owner.DesignToolsContextMenu( popup );
			popup.Show( _owner.Owner, _owner.PageToScreen( e.Location ) );
		}

		private Cursor GetPanCursor()
		{
			if ( _panCursor == null )
			{
				_panCursor = new CustomCursor();
				_panCursor.Create( PelteMex.AtlasCore.AppManager.Resources.pan_tool, 12, 12 );
			}

			return _panCursor.Cursor;
		}

		private bool _mouseDown;
		private Point _mouseStart;
		private AppWindow _appWin;
	}
}
