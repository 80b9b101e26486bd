/*
 * Draws a horizontal seek bar and maps between pixel positions and an integer value. The track
 * starts half a tracker width from the left edge and ends the same distance from the right. At
 * Minimum the tracker therefore touches the left edge and at Maximum the right. OnPaint turns
 * Value into a position on that track, and ScrollTo turns a mouse x back into a value. Every
 * property setter invalidates, so any change repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peltemex.Evnelia.Licensing.ClassLibrary.VideoTrackBar
{
    /// <summary>
    /// Horizontal seek bar of the video player: a track line with a pill-shaped tracker drawn by
    /// DrawVideoStyleHelper. Pressing or dragging with the left button moves the tracker there and
    /// raises Scroll; setting Value does not.
    /// </summary>
    public class VideoTrackBar : Control
    {
        private int _minimum;
        private int _maximum = 10;
        private int _value;
        private Color _borderColor = Color.Transparent;
        private Color _trackerColor = Color.Navy;
        private Size _trackerSize = new Size(16, 16);
        private Color _trackLineColor = Color.Gray;
        private int _trackLineHeight = 1;
        private Color _tickColor = Color.Gray;
        private int _tickHeight = 4;
        private int _indentHeight = 6;
        private TickStyle _tickStyle = TickStyle.None;

        public event EventHandler Scroll;

        public VideoTrackBar()
        {
            // UserPaint with AllPaintingInWmPaint and double buffering lets OnPaint draw
            // everything without flicker; ResizeRedraw repaints on each resize, since every
            // position depends on Width.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// Re-assigning Value re-clamps it to the new range: with Maximum 10 and Value 8, setting
        /// Maximum to 5 leaves Value at 5.
        /// </summary>
        public int Minimum { get { return _minimum; } set { _minimum = value; Value = _value; Invalidate(); } }
        public int Maximum { get { return _maximum; } set { _maximum = value; Value = _value; Invalidate(); } }

        /// <summary>
        /// Kept within Minimum..Maximum.
        /// </summary>
        public int Value
        {
            get { return _value; }
            set
            {
                // If Minimum exceeds Maximum the outer Max wins, so Value becomes Minimum.
                int clamped = Math.Max(_minimum, Math.Min(_maximum, value));
                if (clamped != _value)
                {
                    _value = clamped;
                    Invalidate();
                }
            }
        }

        public Color BorderColor { get { return _borderColor; } set { _borderColor = value; Invalidate(); } }
        public Color TrackerColor { get { return _trackerColor; } set { _trackerColor = value; Invalidate(); } }
        public Size TrackerSize { get { return _trackerSize; } set { _trackerSize = value; Invalidate(); } }
        public Color TrackLineColor { get { return _trackLineColor; } set { _trackLineColor = value; Invalidate(); } }
        public int TrackLineHeight { get { return _trackLineHeight; } set { _trackLineHeight = value; Invalidate(); } }
        public Color TickColor { get { return _tickColor; } set { _tickColor = value; Invalidate(); } }
        public int TickHeight { get { return _tickHeight; } set { _tickHeight = value; Invalidate(); } }

        /// <summary>
        /// Space between the ticks and the track.
        /// </summary>
        public int IndentHeight { get { return _indentHeight; } set { _indentHeight = value; Invalidate(); } }

        /// <summary>
        /// Eleven ticks mark each tenth of the range above, below or on both sides of the track.
        /// </summary>
        public TickStyle TickStyle { get { return _tickStyle; } set { _tickStyle = value; Invalidate(); } }

        /// <summary>
        /// Where tick values would be written; the bar writes none.
        /// </summary>
        public TickStyle TextTickStyle { get; set; }

        private float TrackLeft { get { return _trackerSize.Width / 2f; } }
        /// <summary>
        /// Kept at no less than one pixel, so a bar narrower than the tracker still paints and
        /// ScrollTo never divides by zero.
        /// </summary>
        private float TrackWidth { get { return Math.Max(1f, Width - _trackerSize.Width); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            float middle = Height / 2f;
            using (SolidBrush line = new SolidBrush(_trackLineColor))
            {
                g.FillRectangle(line, TrackLeft, middle - _trackLineHeight / 2f, TrackWidth, _trackLineHeight);
            }
            if (_tickStyle != TickStyle.None)
            {
                // Half the tracker height plus the indent keeps the ticks clear of the tracker.
                float offset = _trackerSize.Height / 2f + _indentHeight;
                using (Pen tick = new Pen(_tickColor))
                {
                    for (int i = 0; i <= 10; i++)
                    {
                        // x runs from TrackLeft at i 0 to the track's right end at i 10; with
                        // Both, both tests pass and two ticks are drawn at each x.
                        float x = TrackLeft + TrackWidth * i / 10;
                        if (_tickStyle != TickStyle.BottomRight)
                            g.DrawLine(tick, x, middle - offset, x, middle - offset - _tickHeight);
                        if (_tickStyle != TickStyle.TopLeft)
                            g.DrawLine(tick, x, middle + offset, x, middle + offset + _tickHeight);
                    }
                }
            }
            // Held at 1 or more so that a range where Minimum equals Maximum draws the tracker at
            // the left instead of dividing by zero.
            float range = Math.Max(1, _maximum - _minimum);
            float trackerX = TrackLeft + TrackWidth * (_value - _minimum) / range - _trackerSize.Width / 2f;
            RectangleF tracker = new RectangleF(trackerX, middle - _trackerSize.Height / 2f, _trackerSize.Width, _trackerSize.Height);
            DrawVideoStyleHelper.DrawAquaPill(g, tracker, _trackerColor, Orientation.Horizontal);
            // A zero alpha, as with the default Transparent, draws no border; the rectangle is one
            // pixel short so its right and bottom lines fall inside the control.
            if (_borderColor.A != 0)
            {
                using (Pen border = new Pen(_borderColor))
                {
                    g.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
                ScrollTo(e.X);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
                ScrollTo(e.X);
        }

        private void ScrollTo(int x)
        {
            // Inverse of the paint mapping, rounded to the nearest value: with Width 216 and a
            // 16-pixel tracker the track starts at 8 and spans 200, so with a range of 0 to 10 a
            // press at x 108 gives 5; points past either end clamp.
            Value = _minimum + (int)Math.Round((x - TrackLeft) / TrackWidth * (_maximum - _minimum));
            // Raised on every press and every move, even when the clamped value did not change.
            Scroll?.Invoke(this, EventArgs.Empty);
        }
    }
}
