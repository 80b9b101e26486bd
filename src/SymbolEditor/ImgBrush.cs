/*
 * Builds a white mask bitmap for a paint brush, either a filled square or an ellipse whose edge
 * can fade to transparent, and keeps it with the brush's name, size and falloff. The constructor
 * clamps the falloff and fills the bitmap once. Callers then read it through Image, derive an
 * erase variant with CreateEraseBrush, and outline the brush footprint with DrawCursor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SymbolEditor
{
    //Image Brush Tool class
    public class ImgBrush
    {
        public enum Shape { Round, Square };

        string m_name;
        Shape m_shape;
        Size m_size;
        /// <summary>
        /// Width in pixels of the soft edge; 0 gives a hard-edged round brush, and the square brush
        /// ignores it.
        /// </summary>
        int m_falloff;
        Bitmap m_bmp;

        public string Name { get { return m_name; } }
        public int Width { get { return m_size.Width; } }
        public int Height { get { return m_size.Height; } }
        public Size Size { get { return m_size; } }
        public int Falloff { get { return m_falloff; } }
        public Bitmap Image { get { return m_bmp; } }

        /// <summary>
        /// Half the size, rounded down: a 9x6 brush gives (4,3).
        /// </summary>
        public Point Offset { get { return new Point(m_size.Width / 2, m_size.Height / 2); } }

        public ImgBrush(string name, Shape shape, int width, int height, float falloff)
        {
            m_name = name;
            m_shape = shape;
            m_size = new Size(width, height);

            // The fractional part is dropped, then the value is capped so the fade stays inside
            // the smaller half-extent: a 16x10 brush caps at 10/2-1 = 4.
            m_falloff = (int)falloff;
            int max_falloff = (Math.Min(width, height) / 2) - 1;
            if (m_falloff > max_falloff) m_falloff = max_falloff;

            switch (m_shape)
            {
                case Shape.Round:
                    CreateRoundBrush();
                    break;
                case Shape.Square:
                    CreateSquareBrush();
                    break;
                default:
                    break;
            }
        }

        public Bitmap CreateEraseBrush()
        {
            // Returns a new bitmap of the brush size; the brush's own mask is not altered.
            Bitmap ret = new Bitmap(m_size.Width, m_size.Height);
            Graphics g = Graphics.FromImage(ret);
            Rectangle rect = new Rectangle(0, 0, m_size.Width, m_size.Height);
            g.DrawImage(m_bmp,
                        rect,
                        0, 0, rect.Width, rect.Height,
                        GraphicsUnit.Pixel,
                        Util.CreateInverseAlphaAttr());
            g.Dispose();

            return ret;
        }

        public void DrawCursor(Graphics g, float x, float y, float scale)
        {
            float w = m_size.Width * scale;
            float h = m_size.Height * scale;

            // The outline is centred on (x, y) at the given scale; w-1 and h-1 keep the drawn
            // outline inside the w by h footprint.
            float xx = x - (w / 2.0f);
            float yy = y - (h / 2.0f);
            switch (m_shape)
            {
                case Shape.Round:
                    g.DrawEllipse(Pens.Black, xx, yy, w - 1, h - 1);
                    break;
                case Shape.Square:
                    // Below 2 pixels the outline size w-1 would be under one pixel, so the tiny
                    // cursor is filled instead.
                    if ((w < 2) || (h < 2))
                        g.FillRectangle(Brushes.Black, xx, yy, w, h);
                    else
                        g.DrawRectangle(Pens.Black, xx, yy, w - 1, h - 1);
                    break;
                default:
                    break;
            }
        }

        private void CreateSquareBrush()
        {
            m_bmp = new Bitmap(m_size.Width, m_size.Height);

            Graphics g = Graphics.FromImage(m_bmp);
            g.FillRectangle(Brushes.White, 0, 0, m_size.Width, m_size.Height);
            g.Dispose();
        }

        private void CreateRoundBrush()
        {
            m_bmp = new Bitmap(m_size.Width, m_size.Height);

            Graphics bg = Graphics.FromImage(m_bmp);
            if (m_falloff > 0) {
                // Taken from the width only, so the falloff fraction below is measured against the
                // horizontal radius.
                float radius = m_size.Width / 2.0f;

                //Create falloff brush
                GraphicsPath path = new GraphicsPath();
                path.AddEllipse(0, 0, m_size.Width, m_size.Height);
                PathGradientBrush falloff_brush = new PathGradientBrush(path);
                falloff_brush.CenterPoint = new PointF(radius, m_size.Height / 2.0f);
                falloff_brush.WrapMode = WrapMode.Tile;
                falloff_brush.CenterColor = Color.White;
                falloff_brush.SurroundColors = new Color[] { Color.FromArgb(0, Color.White) };

                //Set blend mode
                Blend blend = new Blend(3);
                // For a path gradient, position 0 is the ellipse boundary and 1 the centre;
                // factors 0,1,1 fade from transparent at the edge to full white at falloff/radius
                // of the way in, then stay opaque. With radius 8 and falloff 4, the outer half of
                // the radius fades.
                blend.Positions = new float[] { 0.0f, m_falloff / radius, 1.0f };
                blend.Factors = new float[] { 0.0f, 1, 1 };
                falloff_brush.Blend = blend;

                //Draw
                bg.FillPath(falloff_brush, path);

                //Reset color
                Util.ClearBitmapExceptAlpha(m_bmp, Color.White);

                //Cleanup
                path.Dispose();
                falloff_brush.Dispose();
            }
            else
            {
                bg.PixelOffsetMode = PixelOffsetMode.HighQuality;
                bg.FillEllipse(Brushes.White, 0, 0, m_size.Width, m_size.Height);
            }
            
            bg.Dispose();
        }
    }
}
