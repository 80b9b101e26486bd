/*
 * Paints pill-shaped fills (a rectangle with rounded ends) using multi-stop linear gradients, for
 * either a horizontal or a vertical orientation. DrawAquaPill and DrawAquaPillSingleLayer each
 * build a ColorBlend from the given color. They then create a LinearGradientBrush whose axis runs
 * across the pill's short side and pass it to FillPill, which does the geometry. FillPill switches
 * the Graphics to high-quality smoothing for each shape and sets it to Default afterwards, so a
 * caller that needs another smoothing mode must set it again.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Peltemex.Evnelia.Licensing.ClassLibrary.VideoTrackBar
{
    public sealed class DrawVideoStyleHelper
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, since every member is
        /// static.
        /// </summary>
        private DrawVideoStyleHelper()
        {
        }
        
        /// <summary>
        /// Draws two layers: an outer pill over the full rectangle with a five-stop gradient, then
        /// a pill inset by 3 units on every side whose gradient starts at white.
        /// </summary>
        public static void DrawAquaPill(Graphics g, RectangleF drawRectF, Color drawColor, Orientation orientation)
        {
        
            Color startColor;
            Color midColor1;
            Color midColor2;
            Color midColor3;
            Color endColor;
            LinearGradientBrush b;
            ColorBlend cb = new ColorBlend();
            // Stops run from a dark tone at position 0 through mixes with mid grays to a light
            // tone at 1. The first and last colors also serve as the brush's nominal start and end
            // colors before InterpolationColors replaces them.
            startColor = Common.ColorHelper.OpacityMix(Color.White, Common.ColorHelper.SoftLightMix(drawColor, Color.Black, 100), 40);
            midColor1 = Common.ColorHelper.OpacityMix(Color.White, Common.ColorHelper.SoftLightMix(drawColor, Common.ColorHelper.CreateColorFromRGB(64, 64, 64), 100), 20);
            midColor2 = Common.ColorHelper.SoftLightMix(drawColor, Common.ColorHelper.CreateColorFromRGB(128, 128, 128), 100);
            midColor3 = Common.ColorHelper.SoftLightMix(drawColor, Common.ColorHelper.CreateColorFromRGB(192, 192, 192), 100);
            endColor = Common.ColorHelper.OverlayMix(Common.ColorHelper.SoftLightMix(drawColor, Color.White, 100), Color.White, 75);
            cb.Colors = new Color[] { startColor, midColor1, midColor2, midColor3, endColor };
            cb.Positions = new float[] { 0.0F, 0.25F, 0.5F, 0.75F, 1.0F };
            if (orientation == Orientation.Horizontal)
            {
                // For a horizontal pill the gradient runs top to bottom, one unit beyond each
                // edge; for a vertical pill it runs left to right. Coordinates are cast to int, so
                // fractional edges are truncated toward zero.
                b = new LinearGradientBrush(new Point((int)drawRectF.Left, (int)drawRectF.Top - 1), new Point((int)drawRectF.Left, (int)drawRectF.Top + (int)drawRectF.Height + 1), startColor, endColor);
            }
            else
            {
                b = new LinearGradientBrush(new Point((int)drawRectF.Left - 1, (int)drawRectF.Top), new Point((int)drawRectF.Left + (int)drawRectF.Width + 1, (int)drawRectF.Top), startColor, endColor);
            }

            b.InterpolationColors = cb;
            FillPill(b, drawRectF, g);
            // The inner layer drops the darkest stop and puts white first, with the remaining
            // three colors at 0.5, 0.75 and 1.
            midColor1 = Color.White;
            cb.Colors = new Color[] { midColor1, midColor2, midColor3, endColor };
            cb.Positions = new float[] { 0.0F, 0.5F, 0.75F, 1.0F };
            if (orientation == Orientation.Horizontal)
            {
                b = new LinearGradientBrush(new Point((int)drawRectF.Left + 1, (int)drawRectF.Top), new Point((int)drawRectF.Left + 1, (int)drawRectF.Top + (int)drawRectF.Height - 1), midColor1, endColor);
            }
            else
            {
                b = new LinearGradientBrush(new Point((int)drawRectF.Left, (int)drawRectF.Top + 1), new Point((int)drawRectF.Left + (int)drawRectF.Width - 1, (int)drawRectF.Top + 1), midColor1, endColor);
            }

            b.InterpolationColors = cb;
            // Inflate with -3 shrinks every side by 3, so a 100x20 rectangle at 0,0 becomes 94x14
            // at 3,3.
            FillPill(b, RectangleF.Inflate(drawRectF, -3, -3), g);
        }

        /// <summary>
        /// Uses a single layer: the color is lightened three times in a row with
        /// ControlPaint.Light, giving stops at 0, 0.25, 0.65 and 1, with no overhang past the
        /// rectangle.
        /// </summary>
        public static void DrawAquaPillSingleLayer(Graphics g, RectangleF drawRectF, Color drawColor, Orientation orientation)
        {
            Color startColor;
            Color midColor1;
            Color midColor2;
            Color endColor;
            LinearGradientBrush b;
            ColorBlend cb = new ColorBlend();
            startColor = drawColor;
            midColor1 = ControlPaint.Light(startColor);
            midColor2 = ControlPaint.Light(midColor1);
            endColor = ControlPaint.Light(midColor2);
            cb.Colors = new Color[] { startColor, midColor1, midColor2, endColor};
            cb.Positions = new float[] { 0.0F, 0.25F, 0.65F, 1.0F };
            if (orientation == Orientation.Horizontal)
            {
                b = new LinearGradientBrush(new Point((int)drawRectF.Left, (int)drawRectF.Top), new Point((int)drawRectF.Left, (int)drawRectF.Top + (int)drawRectF.Height), startColor, endColor);
            }
            else
            {
                b = new LinearGradientBrush(new Point((int)drawRectF.Left, (int)drawRectF.Top), new Point((int)drawRectF.Left + (int)drawRectF.Width, (int)drawRectF.Top), startColor, endColor);
            }

            b.InterpolationColors = cb;
            FillPill(b, drawRectF, g);
        }

        /// <summary>
        /// Builds the pill from two circles whose diameter equals the short side, one at each end,
        /// plus a rectangle joining their centers. Example: a 100x20 rectangle at 0,0 gets circles
        /// spanning x 0 to 20 and 80 to 100, and a rectangle starting at x 10 that is 80 wide.
        /// </summary>
        public static void FillPill(Brush b, RectangleF rect, Graphics g)
        {
            if (rect.Width > rect.Height)
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillEllipse(b, new RectangleF(rect.Left, rect.Top, rect.Height, rect.Height));
                g.FillEllipse(b, new RectangleF(rect.Left + rect.Width - rect.Height, rect.Top, rect.Height, rect.Height));
                float width = rect.Width - rect.Height;
                float left = rect.Left + rect.Height / 2;
                g.FillRectangle(b, new RectangleF(left, rect.Top, width, rect.Height));
                g.SmoothingMode = SmoothingMode.Default;
            }
            else if (rect.Width < rect.Height)
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillEllipse(b, new RectangleF(rect.Left, rect.Top, rect.Width, rect.Width));
                g.FillEllipse(b, new RectangleF(rect.Left, rect.Top + rect.Height - rect.Width, rect.Width, rect.Width));
                float top = rect.Top + rect.Width / 2;
                float height = rect.Height - rect.Width;
                g.FillRectangle(b, new RectangleF(rect.Left, top, rect.Width, height));
                g.SmoothingMode = SmoothingMode.Default;
            }
            else if (rect.Width == rect.Height)
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.FillEllipse(b, rect);
                g.SmoothingMode = SmoothingMode.Default;
            }
        }
    }
    
}
