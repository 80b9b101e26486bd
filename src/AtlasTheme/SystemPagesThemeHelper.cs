/*
 * Static helpers that paint translucent black shadows and shrink rectangles to leave room for
 * them. Each Adjust method trims a rectangle passed by ref. Of the Draw methods, only
 * DrawBottomShadow applies its own Adjust call; the others take the rectangle as given. Shadow
 * sizes and colors are public mutable statics shared by every caller. The colors fade in alpha
 * from 128 down to 16. Rounded shadows are built from GraphicsPath lines and arcs, plus short
 * extra segments at the path ends.
 */
using System;
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesThemeHelper
	{
        /// <summary>
        /// Changing these statics affects every caller at once, and changes the Adjust and Draw
        /// methods together.
        /// </summary>
        public static int ShadowWidth = 2;
        public static int PageShadowWidth = 4;
        public static Color ShadowColor = Color.FromArgb(128, 0, 0, 0);
        public static Color ShadowColor2 = Color.FromArgb(64, 0, 0, 0);
        public static Color ShadowColor3 = Color.FromArgb(32, 0, 0, 0);
        public static Color ShadowColor4 = Color.FromArgb(16, 0, 0, 0);

        public static void AdjustForBottomShadow(ref Rectangle rect)
        {
            // The bottom shadow reserves only one pixel of height, whatever its radius.
            rect.Height -= 1; 
        }

        public static void AdjustForInnerShadow(ref Rectangle rect)
        {
            // Shrinks every side: a 100x50 rect at 0,0 becomes 96x46 at 2,2.
            rect.Inflate(-ShadowWidth, -ShadowWidth);
        }

        public static void AdjustForOuterShadow(ref Rectangle rect)
        {
            // Only width and height shrink, so the origin stays put and the freed space is on the
            // right and bottom: 100x50 becomes 98x48.
            rect.Width -= ShadowWidth;
            rect.Height -= ShadowWidth;
        }

        public static void AdjustForPageShadow(ref Rectangle rect)
        {
            rect.Width -= PageShadowWidth;
            rect.Height -= PageShadowWidth;
        }

        /// <summary>
        /// Nothing is drawn when radius is 0. For rect 0,0,100,40 and radius 12, lines are drawn at
        /// y 40 from x 12 to 88, y 39 from 10 to 90, y 38 from 8 to 92, and y 37 from 6 to 94. They
        /// fade from alpha 64 to 32 to 16.
        /// </summary>
        public static void DrawBottomShadow(AtomDC dc, Rectangle rect, int radius)
        {
            Rectangle newRect = rect;
            SystemPagesThemeHelper.AdjustForBottomShadow(ref newRect);

            if (radius != 0)
            {
                Pen p = ThemeHelper.CreatePen(ShadowColor2, 1, ThemeLineStyle.Solid);
                Point p1 = new Point(newRect.X + radius, newRect.Bottom + 1);
                Point p2 = new Point(newRect.Right - radius, newRect.Bottom + 1);
                dc.Graphics.DrawLine(p, p1, p2);
                // Each line above widens by radius/6 on each side; for a radius under 6 that is 0,
                // so all four lines have the same length.
                p1.X -= radius / 6;
                p2.X += radius / 6;
                p1.Y -= 1;
                p2.Y -= 1;
                dc.Graphics.DrawLine(p, p1, p2);

                p = ThemeHelper.CreatePen(ShadowColor3, 1, ThemeLineStyle.Solid);
                p1.X -= radius / 6;
                p2.X += radius / 6;
                p1.Y -= 1;
                p2.Y -= 1;
                dc.Graphics.DrawLine(p, p1, p2);

                p = ThemeHelper.CreatePen(ShadowColor4, 1, ThemeLineStyle.Solid);
                p1.X -= radius / 6;
                p2.X += radius / 6;
                p1.Y -= 1;
                p2.Y -= 1;
                dc.Graphics.DrawLine(p, p1, p2);
            }
        }

        public static void DrawInnerShadow(AtomDC dc, Rectangle rect, int radius)
        {
            Rectangle newRect = rect;
            newRect.Inflate(-1, -1);
            // Radius 0 draws nothing. Otherwise only the left edge, the top-left arc and the top
            // edge are stroked, inside a rect shrunk by one pixel.
            if (radius != 0)
            {
                // The arc uses a radius one less than the shape's, but never below 1, to follow
                // the corner inside the shrunk rect.
                radius = Math.Max(1, radius - 1);
                int diameter = radius * 2;

                GraphicsPath path = new GraphicsPath();
                path.StartFigure();
                path.AddLine(newRect.X, newRect.Bottom - radius, newRect.X, newRect.Y + diameter); // Left Side
                path.AddArc(newRect.X, newRect.Y, diameter, diameter, 180, 90); // NW corner rounding
                path.AddLine(newRect.X + diameter, newRect.Y, newRect.Right - radius, newRect.Y);  // Top

                Pen p = ThemeHelper.CreatePen(ShadowColor, ShadowWidth, ThemeLineStyle.Solid);
                dc.Graphics.DrawPath(p, path);
            }
        }

        public static void DrawOuterShadow(AtomDC dc, Rectangle rect, int radius)
        {
            Rectangle inRect = rect;
            // Square corners get an L along the right and bottom edges, each starting one pixel in
            // from the far end.
            if (radius == 0)
            {
                GraphicsPath path = new GraphicsPath();
                path.StartFigure();
                path.AddLine(inRect.Right, inRect.Y + 1, inRect.Right, inRect.Bottom);           // Right Side
                path.AddLine(inRect.Right, inRect.Bottom, inRect.X + 1, inRect.Bottom); // Bottom

                Pen p = ThemeHelper.CreatePen(ShadowColor, ShadowWidth, ThemeLineStyle.Solid);
                dc.Graphics.DrawPath(p, path);
            }
            else
            {
                // The shadow corner is widened by 2. For radius 4 it becomes 6, so the SE arc uses
                // a 12-pixel box.
                radius += 2;
                int diameter = radius * 2;

                GraphicsPath path = new GraphicsPath();
                path.StartFigure();
                path.AddLine(inRect.Right, inRect.Y + radius, inRect.Right, inRect.Bottom - diameter);           // Right Side
                path.AddArc(inRect.Right - diameter, inRect.Bottom - diameter, diameter, diameter, 0, 90);  // SE corner rounding
                path.AddLine(inRect.Right - diameter, inRect.Bottom, inRect.X + radius, inRect.Bottom); // Bottom

                Pen p = ThemeHelper.CreatePen(ShadowColor, ShadowWidth, ThemeLineStyle.Solid);
                dc.Graphics.DrawPath(p, path);

                // The same pen is reused at width 1 to add one-pixel stubs where the right side
                // begins and the bottom side ends.
                p.Width = 1;
                Point p1 = new Point(inRect.Right, inRect.Y + radius);
                Point p2 = new Point(inRect.Right, inRect.Y + radius - 1);
                dc.Graphics.DrawLine(p, p1, p2);

                p1.X = inRect.X + radius;
                p1.Y = inRect.Bottom;
                p2.X = inRect.X + radius - 1;
                p2.Y = inRect.Bottom;
                dc.Graphics.DrawLine(p, p1, p2);
            }
        }

        public static void DrawPageShadow(AtomDC dc, Rectangle rect, int radius)
        {
            Rectangle inRect = rect;
            // The edges move in by half the page shadow width, 2 pixels at the default of 4,
            // before the 4-wide stroke is drawn.
            inRect.Width -= (PageShadowWidth/2);
            inRect.Height -= (PageShadowWidth/2);

            if (radius == 0)
            {
                GraphicsPath path = new GraphicsPath();
                path.StartFigure();
                path.AddLine(inRect.Right, inRect.Y + 1, inRect.Right, inRect.Bottom);           // Right Side
                path.AddLine(inRect.Right, inRect.Bottom, inRect.X + 1, inRect.Bottom); // Bottom

                Pen p = ThemeHelper.CreatePen(ShadowColor, PageShadowWidth, ThemeLineStyle.Solid);
                dc.Graphics.DrawPath(p, path);
            }
            else
            {
                // The page shadow corner is widened by 4. For radius 6 it becomes 10, so the arc
                // box is 20 pixels.
                radius += 4;
                int diameter = radius * 2;

                GraphicsPath path = new GraphicsPath();
                path.StartFigure();
                path.AddLine(inRect.Right, inRect.Y + radius, inRect.Right, inRect.Bottom - diameter);           // Right Side
                path.AddArc(inRect.Right - diameter, inRect.Bottom - diameter, diameter, diameter, 0, 90);  // SE corner rounding
                path.AddLine(inRect.Right - diameter, inRect.Bottom, inRect.X + radius, inRect.Bottom); // Bottom

                Pen p = ThemeHelper.CreatePen(ShadowColor, PageShadowWidth, ThemeLineStyle.Solid);
                dc.Graphics.DrawPath(p, path);

                // Two-pixel stubs, drawn one pixel inside the edges, extend the right side upward
                // and the bottom side leftward by 2 pixels past where the path starts and ends.
                p.Width = 2;
                Point p1 = new Point(inRect.Right - 1, inRect.Y + radius - 2);
                Point p2 = new Point(inRect.Right - 1, inRect.Y + radius);
                dc.Graphics.DrawLine(p, p1, p2);

                p1.X = inRect.X + radius - 2;
                p1.Y = inRect.Bottom - 1;
                p2.X = inRect.X + radius;
                p2.Y = inRect.Bottom - 1;
                dc.Graphics.DrawLine(p, p1, p2);
            }
        }
	}
}
