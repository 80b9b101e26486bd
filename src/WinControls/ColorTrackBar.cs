/*
 * A track bar that keeps the native track and thumb and draws a filled ellipse of its Color inside
 * the thumb. Each paint turns off user painting and lets the native control draw itself through
 * Refresh. It then asks the control for the thumb rectangle, draws over it, and turns user
 * painting back on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using PelteMex.Native;

namespace PelteMex.WinControls
{
    public class ColorTrackBar : TrackBar
    {
        /// <summary>
        /// Win32 trackbar message that fills a RECT with the thumb's client coordinates.
        /// </summary>
        private const int TBM_GETTHUMBRECT = 0x419;

        public Color Color { get; set; }

        private bool _inPaint;

        public ColorTrackBar()
            : base()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Where the runtime draws the track bar itself and still calls OnPaint (Mono), the
            // Refresh below comes back here; that inner paint leaves the track as drawn.
            if (_inPaint)
                return;
            _inPaint = true;
            SetStyle(ControlStyles.UserPaint, false);
            Refresh();

            NativeMethods.RECT rect = new NativeMethods.RECT();
            NativeMethods.SendMessage(Handle, TBM_GETTHUMBRECT, IntPtr.Zero, ref rect);
            Rectangle r = new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);
            if (Application.RenderWithVisualStyles == true)
            {
                TrackBarRenderer.DrawVerticalThumb(e.Graphics, r, TrackBarThumbState.Normal);
            }
            else
            {
                ControlPaint.DrawButton(e.Graphics, r, ButtonState.Normal);
            }
            // The ellipse is a square 4 pixels shorter than the thumb, centered across it, then
            // grown by one pixel up and left. Example: a 20x10 thumb at (0,0) gives Dim 6, X 7 and
            // Y 2, and so a 7x7 ellipse at (6,1).
            int Dim = r.Height - 4;
 
            r.X += (r.Width - Dim)/2;
            r.Y += 2;
            r.Width = Dim;
            r.Height = Dim;
            r.X--; r.Y--; r.Width++; r.Height++;
            
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.FillEllipse(new SolidBrush(Color), r);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;

            SetStyle(ControlStyles.UserPaint, true);
            _inPaint = false;
        }
    }
}
