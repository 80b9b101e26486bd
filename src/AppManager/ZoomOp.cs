/*
 * Zoom tool built on the marquee operation. A short click or a wheel turn steps the current page's
 * scale by DesignMode.SCALE_INC. A dragged marquee sets the scale from the marked area and scrolls
 * to its corner. Alt reverses the step, and a right click opens the design tools menu.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;
using ProjectSys;
using PelteMex.Core;
using PelteMex.WinControls;
using PelteMex.AtlasCore.AppManager;

namespace PelteMex.AppManager
{
	/// <summary>Summary description for ZoomOp.</summary>
	public class ZoomOp : UiMarqueeOp
	{
		// custom cursors
		static CustomCursor _scaleIncCursor = null;
		static CustomCursor _scaleDecCursor = null;
        private AppWindow _appWin = null;
		
		public ZoomOp(DesignMode owner) : base(owner)
		{
			_appWin = _owner.Owner;

			GetType();
			// The first cursor depends on whether Alt is held when the op starts.
			_owner.CursorSet(((Control.ModifierKeys & Keys.Alt)               == 0) ? GetScaleIncCursor() : GetScaleDecCursor());
		}
		public override string Name {get{return "Zoom";}}
		
		public override OpResult OnMouseDown(MouseEventArgs e, ref Op newOp)
		{
			// Right presses skip the base marquee handling; the right release opens the menu
			// instead.
			if ( e.Button == MouseButtons.Right )
				return OpResult.Continue;
			else
				return base.OnMouseDown(e, ref newOp);
		}

		public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
		{
			if ( e.Button == MouseButtons.Right )
			{
				ObjectMenu(e);
				return OpResult.Continue;
			}
			else
			{
				// A marquee narrower or shorter than 5 pixels counts as a click and steps the
				// scale by one increment.
				if ( _marqueeRect.Width < 5 || _marqueeRect.Height < 5 )
				{
                    float scaleFactorInc = ((Control.ModifierKeys & Keys.Alt) == 0) ? DesignMode.SCALE_INC : -DesignMode.SCALE_INC;
					PointF curScale = _appWin.MainWindow.CurrentPage.Scale;

					_appWin.MainWindow.ScaleCurrentPage(new PointF(curScale.X + scaleFactorInc, curScale.Y + scaleFactorInc));
			}
				else
			{
					// Figure out point to zoom to based on scroll location and new x and y scale
                    Rectangle pageRect = _appWin.MainWindow.CurrentPage.ScreenRect;
					float newXScale = pageRect.Width / (float)_marqueeRect.Width;
					float newYScale = pageRect.Height / (float)_marqueeRect.Height;
					float scaleFactorInc;
					
					// figure out what smallest scaling factor is that keeps user in area where marquee is done...
					scaleFactorInc = newYScale;
					// The smaller ratio keeps the whole marquee in view: a 1000x800 page rect and
					// a 200x100 marquee give 5 and 8, so both axes get 5.
					if ( newXScale < newYScale )
						scaleFactorInc = newXScale;

                    // increase the scale
					Point zoomPt = _marqueeRect.Location;
					// The marquee corner is converted to page coordinates before rescaling so it
					// can be mapped back to the screen at the new scale.
					_appWin.MainWindow.CurrentPage.ScreenToClient(ref zoomPt);
					_appWin.MainWindow.ScaleCurrentPage(new PointF(scaleFactorInc, scaleFactorInc));

					// Get coordinates where user clicked to zoom in...
					Point cp  = _owner.PageToScreen(zoomPt);
					Point scroll = _appWin.MainWindow.Scroll;
					// Subtracting the corner's new screen position moves it to the view origin;
					// the scroll is then clamped to its limits.
					scroll = new Point(scroll.X - cp.X, scroll.Y - cp.Y);
					_appWin.ValidateScrollBounds(ref scroll);
					_appWin.MainWindow.Scroll = scroll;
				}
			}

			return base.OnMouseUp(e, ref newOp);
		}

		public override OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
		{
			// Refreshing on each key press and release switches the cursor as soon as Alt goes
			// down or up.
			_owner.CursorSet(((Control.ModifierKeys & Keys.Alt)               == 0) ? GetScaleIncCursor() : GetScaleDecCursor());
			return base.OnKeyDown (e, ref newOp);
		}

		public override OpResult OnKeyUp(KeyEventArgs e, ref Op newOp)
		{
			_owner.CursorSet(((Control.ModifierKeys & Keys.Alt)               == 0) ? GetScaleIncCursor() : GetScaleDecCursor());
			return base.OnKeyUp (e, ref newOp);
		}

		public override OpResult OnMouseWheel(MouseEventArgs e, ref Op newOp)
		{
            // Each wheel event is one step regardless of the size of Delta.
            float scaleFactorInc = (e.Delta > 0) ? DesignMode.SCALE_INC : -DesignMode.SCALE_INC;
			PointF curScale = _appWin.MainWindow.CurrentPage.Scale;

			_appWin.MainWindow.ScaleCurrentPage(new PointF(curScale.X + scaleFactorInc, curScale.Y + scaleFactorInc));
			return OpResult.Continue;
		}

		void ObjectMenu(MouseEventArgs e)
		{
			// Create and show context menu
			ContextMenuStrip 	cmenu			= new ContextMenuStrip();

			_owner.DesignToolsContextMenu(cmenu);
			cmenu.Show(_owner.Owner, _owner.PageToScreen(e.Location));
		}

        /// <summary>
        /// The cursor is built once and kept in a static field, so every zoom op shares it; the
        /// hotspot is at 6,6.
        /// </summary>
        Cursor GetScaleIncCursor()
        {
            if (_scaleIncCursor == null)
            {
                _scaleIncCursor = new CustomCursor();
                _scaleIncCursor.Create(AtlasCore.AppManager.Resources.magnifying_glass_inc16, 6, 6);
            }
            return _scaleIncCursor.Cursor;
        }
        Cursor GetScaleDecCursor()
        {
            if (_scaleDecCursor == null)
            {
                _scaleDecCursor = new CustomCursor();
                _scaleDecCursor.Create(AtlasCore.AppManager.Resources.magnifying_glass_dec16, 6, 6);
            }
            return _scaleDecCursor.Cursor;
        }
    }
}
