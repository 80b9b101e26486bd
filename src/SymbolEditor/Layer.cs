/*
 * Holds one image layer of a symbol: a 32-bit ARGB bitmap and a Graphics bound to it, with a name,
 * opacity and enabled flag. Callers draw in logical coordinates of m_width by m_height, and the
 * drawing, fill and erase calls add m_ofs, which centres that logical area inside a bitmap that
 * Rotate(float) may enlarge to a square. Filter, Flip, Rotate and SetLayerProps replace the
 * bitmap, and they also replace the Graphics, which stays tied to the bitmap it was made from.
 * Draw composites only the centred logical area onto a target, and LayerProps carries a cloned
 * snapshot of the state out and back in.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using PelteMex.Core;

namespace SymbolEditor
{
    /// <summary>
    /// Plain snapshot of a layer's state, filled by GetLayerProps and read back by SetLayerProps.
    /// </summary>
    public class LayerProps
    {
        public string Name;
        public Bitmap Image;
        public int Width;
        public int Height;
        public byte Opacity;
        public bool Enabled;
    }

    public class Layer : LinkListNode<Layer>
    {
        /// <summary>
        /// Drawing surface bound to m_image; it must be recreated whenever m_image is replaced,
        /// otherwise draws go to a bitmap the layer no longer shows.
        /// </summary>
        Graphics m_graphics;
        Bitmap m_image;
        /// <summary>
        /// Attributes passed to Draw; rebuilt from the opacity by the Opacity setter and by
        /// SetLayerProps, not by the constructor.
        /// </summary>
        ImageAttributes m_imgAttr;
        /// <summary>
        /// Top-left of the logical area inside m_image, set by UpdateOfs; (0,0) while the bitmap
        /// and the logical size match.
        /// </summary>
        Point m_ofs;

        /// <summary>
        /// Logical size of the layer; it does not change when Rotate(float) enlarges the bitmap.
        /// </summary>
        int m_width;
        int m_height;

        string m_name;
        byte m_opacity;
        bool m_enabled;

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public byte Opacity
        {
            get { return m_opacity; }
            set {
                m_opacity = value;
                m_imgAttr = Util.CreateImgAttr(m_opacity);
            }
        }

        public Bitmap Bitmap
        {
            get { return m_image; }
        }

        public Graphics Graphics
        {
            get { return m_graphics; }
        }

        public Layer(int width, int height)
        { 
            m_width = width;
            m_height = height;

            m_image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            m_graphics = Graphics.FromImage(m_image);

            m_opacity = 255;
            m_enabled = true;
            UpdateOfs();

            // 0xFFFFFF has a zero alpha byte, so a new layer starts as fully transparent white.
            Util.ClearBitmap(m_image, Color.FromArgb(0xFFFFFF));
        }

        public LayerProps GetLayerProps()
        {
            // The image is cloned so the snapshot is not tied to this layer's bitmap, which later
            // drawing changes and which Filter and Rotate dispose.
            return new LayerProps()
            {
                Name = m_name,
                Image = (Bitmap)m_image.Clone(),
                Width = m_width,
                Height = m_height,
                Opacity = m_opacity,
                Enabled = m_enabled
            };
        }

        public void SetLayerProps(LayerProps props)
        {
            m_name = props.Name;
            // Cloned again, so the same LayerProps stays unchanged by later drawing on this layer
            // and can be applied more than once.
            m_image = (Bitmap)props.Image.Clone();
            m_width = props.Width;
            m_height = props.Height;
            m_opacity = props.Opacity;
            m_enabled = props.Enabled;

            // The old Graphics belongs to the old bitmap, so a new one is made for the clone;
            // m_imgAttr and m_ofs are rebuilt because the opacity and sizes may differ.
            if (m_graphics != null) m_graphics.Dispose();
            m_graphics = Graphics.FromImage(m_image);

            m_imgAttr = Util.CreateImgAttr(m_opacity);

            UpdateOfs();
        }

        public void Draw(Graphics g)
        {
            if ((m_opacity == 0) || !m_enabled) return;

            Rectangle dstRect = new Rectangle(0, 0, m_width, m_height);
            // Hidden or fully transparent layers are skipped above. The source rectangle starts at
            // m_ofs with the logical size, so only the centred logical area of an enlarged bitmap
            // is copied to (0,0) of the target.
            g.DrawImage(m_image,
                        dstRect,
                        m_ofs.X, m_ofs.Y, m_width, m_height,
                        GraphicsUnit.Pixel,
                        m_imgAttr);
        }

        public Color ColorAt(Point p)
        {
            // GetPixel throws for points outside the bitmap, and those read as black; the point is
            // taken in bitmap coordinates, without m_ofs.
            try
            {
                return m_image.GetPixel(p.X, p.Y);
            }
            catch
            {
                return Color.Black;
            }
        }

        public void Clear()
        {
            // Color.FromArgb(0) is transparent black.
            Clear(Color.FromArgb(0));
        }

        public void Clear(Color color)
        {
            Util.ClearBitmap(m_image, color);
        }

        public void Filter(Util.ColorFilter filter)
        {
            ImageAttributes attrMap = Util.CreateImgAttr(filter, 255);

            // The filtered copy goes into a new bitmap of the same size, so m_ofs stays valid; the
            // new bitmap and its Graphics then replace the old pair.
            Bitmap tempImg = new Bitmap(m_image.Width, m_image.Height, PixelFormat.Format32bppArgb);
            Graphics gg = Graphics.FromImage(tempImg);

            Rectangle dstRect = new Rectangle(0, 0, m_image.Width, m_image.Height);
            gg.DrawImage(m_image,
                        dstRect,
                        0, 0, m_image.Width, m_image.Height,
                        GraphicsUnit.Pixel,
                        attrMap);

            m_image.Dispose();
            m_image = tempImg;

            m_graphics.Dispose();
            m_graphics = gg;
        }

        public void Flip(FlipType type)
        {
            // Left/right mirrors across the vertical axis (FlipX); up/down across the horizontal
            // one (FlipY). Each is a quarter turn back and a quarter turn with the flip, as
            // libgdiplus leaves a bitmap unchanged on a plain RotateNoneFlipX or RotateNoneFlipY.
            m_image.RotateFlip(RotateFlipType.Rotate270FlipNone);
            m_image.RotateFlip(type == FlipType.LeftRight ? RotateFlipType.Rotate90FlipX : RotateFlipType.Rotate90FlipY);
            NewGraphics();
        }

        /// <summary>
        /// RotateFlip gives the bitmap new pixels under libgdiplus, so the old surface would paint
        /// where nothing is shown any more.
        /// </summary>
        void NewGraphics()
        {
            m_graphics.Dispose();
            m_graphics = Graphics.FromImage(m_image);
        }

        public void Rotate(RotateType type)
        {
            int w = m_image.Width;
            int h = m_image.Height;
            // Square bitmaps are turned in place. Others go through Rotate(float), which grows the
            // bitmap to a square, so a later quarter turn of the same layer takes this branch.
            if (w == h)
            {
                m_image.RotateFlip(type == RotateType.CW ? RotateFlipType.Rotate90FlipNone : RotateFlipType.Rotate270FlipNone);
                NewGraphics();
            }
            else Rotate(type == RotateType.CW ? 90 : -90);
        }

        public void Rotate(float angle)
        {
            int w = m_image.Width;
            int h = m_image.Height;

            int size;
            // A square bitmap keeps its size. Otherwise the side is the diagonal, so the turned
            // image fits at any angle: 40x30 gives half-extents 20 and 15, sqrt(400+225)*2 = 50, a
            // 50x50 bitmap.
            if (w == h) size = w;
            else
            {
                float hw = w / 2.0f;
                float hh = h / 2.0f;
                size = (int)(Math.Sqrt(hw * hw + hh * hh) * 2);
            }

            Bitmap tempImg = new Bitmap(size, size, PixelFormat.Format32bppArgb);
            Graphics gg = Graphics.FromImage(tempImg);

            // Moves the old image's centre to the origin, turns about it, then moves it to the
            // centre of the new square; Append makes the steps apply in that order.
            gg.TranslateTransform(-w / 2, -h / 2);
            gg.RotateTransform(angle, MatrixOrder.Append);
            gg.TranslateTransform(size / 2, size / 2, MatrixOrder.Append);

            var current_interpolation_mode = gg.InterpolationMode;
            // Nearest-neighbour sampling copies source pixels without blending neighbours into the
            // turned edges.
            gg.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            gg.DrawImage(m_image, 0, 0);
            // gg becomes the layer's drawing surface below, so its transform and interpolation are
            // reset before later drawing uses it.
            gg.ResetTransform();
            gg.InterpolationMode = current_interpolation_mode;

            m_image.Dispose();
            m_image = tempImg;

            m_graphics.Dispose();
            m_graphics = gg;

            // With a 40x30 logical size in a 50x50 bitmap, m_ofs becomes (5,10).
            UpdateOfs();
        }

        public void DrawLine(int x1, int y1, int x2, int y2, Color color)
        {
            Pen pen = new Pen(color);
            DrawLine(x1, y1, x2, y2, pen);
            pen.Dispose();
        }

        public void DrawLine(int x1, int y1, int x2, int y2, Pen pen)
        {
            m_graphics.DrawLine(pen, x1 + m_ofs.X, y1 + m_ofs.Y, x2 + m_ofs.X, y2 + m_ofs.Y);
        }

        public void DrawRect(int x, int y, int width, int height, Color color)
        {
            Pen pen = new Pen(color);
            DrawRect(x, y, width, height, pen);
            pen.Dispose();
        }

        public void DrawRect(int x, int y, int width, int height, Pen pen)
        {
            // DrawRectangle outlines one pixel past its width and height, so width-1 and height-1
            // make the outline cover exactly width by height pixels; DrawEllipse below does the
            // same.
            m_graphics.DrawRectangle(pen, x + m_ofs.X, y + m_ofs.Y, width - 1, height - 1);
        }

        public void DrawRoundRect(int x, int y, int width, int height, int radius, Color color)
        {
            // Like the other shapes, these calls add m_ofs to map logical coordinates into the
            // bitmap.
            Util.DrawRoundRect(m_graphics, x + m_ofs.X, y + m_ofs.Y, width, height, radius, color);
        }

        public void DrawRoundRect(int x, int y, int width, int height, int radius, Pen pen)
        {
            Util.DrawRoundRect(m_graphics, x + m_ofs.X, y + m_ofs.Y, width, height, radius, pen);
        }

        public void DrawEllipse(int x, int y, int width, int height, Color color)
        {
            Pen pen = new Pen(color);
            DrawEllipse(x, y, width, height, pen);
            pen.Dispose();
        }

        public void DrawEllipse(int x, int y, int width, int height, Pen pen)
        {
            m_graphics.DrawEllipse(pen, x + m_ofs.X, y + m_ofs.Y, width - 1, height - 1);
        }

        public void DrawPoly(int x, int y, Point[] verts, Color color)
        {
            Pen pen = new Pen(color);
            DrawPoly(x, y, verts, pen);
            pen.Dispose();
        }

        public void DrawPoly(int x, int y, Point[] verts, Pen pen)
        {
            // The vertices are relative to (x, y). ResetTransform afterwards clears the whole
            // transform, so m_graphics is expected to carry none between calls.
            m_graphics.TranslateTransform(x + m_ofs.X, y + m_ofs.Y);
            m_graphics.DrawPolygon(pen, verts);
            m_graphics.ResetTransform();
        }

        public void PaintRect(int x, int y, int width, int height, Color color)
        {
            Brush brush = new SolidBrush(color);
            m_graphics.FillRectangle(brush, x + m_ofs.X, y + m_ofs.Y, width, height);
            brush.Dispose();
        }

        public void PaintRoundRect(int x, int y, int width, int height, int radius, Color color)
        {
            Util.FillRoundRect(m_graphics, x + m_ofs.X, y + m_ofs.Y, width, height, radius, color);
        }

        public void PaintEllipse(int x, int y, int width, int height, Color color)
        {
            Brush brush = new SolidBrush(color);
            m_graphics.FillEllipse(brush, x + m_ofs.X, y + m_ofs.Y, width, height);
            brush.Dispose();
        }

        public void PaintPoly(int x, int y, Point[] verts, Color color)
        {
            Brush brush = new SolidBrush(color);
            m_graphics.TranslateTransform(x + m_ofs.X, y + m_ofs.Y);
            m_graphics.FillPolygon(brush, verts);
            m_graphics.ResetTransform();
            brush.Dispose();
        }

        public void PaintPoly(int x, int y, PointF[] verts, Color color)
        {
            Brush brush = new SolidBrush(color);
            m_graphics.TranslateTransform(x + m_ofs.X, y + m_ofs.Y);
            m_graphics.FillPolygon(brush, verts);
            m_graphics.ResetTransform();
            brush.Dispose();
        }

        public void PaintPath(int x, int y, GraphicsPath path, Color color)
        {
            Brush brush = new SolidBrush(color);
            m_graphics.TranslateTransform(x + m_ofs.X, y + m_ofs.Y);
            m_graphics.FillPath(brush, path);
            m_graphics.ResetTransform();
            brush.Dispose();
        }

        public Rectangle PaintFill(FloodFill floodFill, int x, int y, Color color, bool continuous)
        {
            // The fill works in bitmap coordinates; the returned bounds are shifted back into
            // logical coordinates by taking m_ofs off.
            Rectangle rect = floodFill.Fill(m_image, null, x + m_ofs.X, y + m_ofs.Y, color, continuous);
            rect.X -= m_ofs.X;
            rect.Y -= m_ofs.Y;

            return rect;
        }

        public void PaintImage(Image image, int x, int y, byte opacity)
        {
            if (image == null) return;
            // The opacity goes in as the alpha of a white colour given to Util.CreateImgAttr.
            PaintImage(image, x, y, image.Width, image.Height, false, Color.FromArgb(opacity, 0xff, 0xff, 0xff));
        }

        public void PaintImage(Image image, int x, int y, Color color)
        {
            if (image == null) return;
            PaintImage(image, x, y, image.Width, image.Height, false, color);
        }

        public void PaintImage(Image image, int x, int y, ImageAttributes attr)
        {
            if (image == null) return;
            PaintImage(image, x, y, image.Width, image.Height, false, attr);
        }

        public void PaintImage(string imgFile, int x, int y, int width, int height, bool keepAspect, Color color)
        {
            try
            {
                // Any failure to load or draw is swallowed and nothing is painted; the loaded
                // image is disposed after a successful paint.
                Image image = Image.FromFile(imgFile);
                if (image == null) return;
                PaintImage(image, x, y, width, height, keepAspect, color);
                image.Dispose();
            }
            catch
            {
            }
        }

        public void PaintImage(Image image, int x, int y, int width, int height, bool keepAspect, Color color)
        {
            ImageAttributes attr = Util.CreateImgAttr(color);
            PaintImage(image, x, y, width, height, keepAspect, attr);
        }

        public void PaintImage(Image image, int x, int y, int width, int height, bool keepAspect, ImageAttributes attr)
        {
            // A negative width or height falls back to the layer bitmap's size, not to the pasted
            // image's size.
            if (width < 0) width = m_image.Width;
            if (height < 0) height = m_image.Height;
            Util.DrawImage(m_graphics, image, x + m_ofs.X, y + m_ofs.Y, width, height, keepAspect, true, attr);
        }

        public void PaintLine(Image image, int start_x, int start_y, int end_x, int end_y, int quantum, bool do_start, bool do_end, Color color)
        {
            ImageAttributes attr = Util.CreateImgAttr(color);
            PaintLine(image, start_x, start_y, end_x, end_y, quantum, do_start, do_end, attr);
        }

        /// <summary>
        /// Stamps the image repeatedly along the line, each stamp centred on a point of the line.
        /// The start and end are shifted by half the image size and by m_ofs, while x and y keep
        /// the unshifted deltas.
        /// </summary>
        public void PaintLine(Image image, int start_x, int start_y, int end_x, int end_y, int quantum, bool do_start, bool do_end, ImageAttributes attr)
        {
            if (image == null) return;

            int width = image.Width;
            int height = image.Height;

            int w = width / 2;
            int h = height / 2;

            int x = end_x - start_x;
            int y = end_y - start_y;

            start_x += m_ofs.X - w;
            start_y += m_ofs.Y - h;
            end_x += m_ofs.X - w;
            end_y += m_ofs.Y - h;

            int tmp;
            Rectangle rect = new Rectangle(start_x, start_y, width, height);
            // Horizontal and vertical lines are walked one pixel at a time from the smaller end,
            // stamping both endpoints; a zero-length line gives one stamp through the x == 0
            // branch.
            if ((x == 0) || (y == 0))
            {
                if (end_x < start_x)
                {
                    tmp = start_x;
                    start_x = end_x;
                    end_x = tmp;
                }

                if (end_y < start_y)
                {
                    tmp = start_y;
                    start_y = end_y;
                    end_y = tmp;
                }

                if (x == 0)
                {
                    quantum = 1;
                    while (start_y <= end_y)
                    {
                        rect.Y = start_y;
                        m_graphics.DrawImage(image,
                                    rect,
                                    0, 0, width, height,
                                    GraphicsUnit.Pixel,
                                    attr);
                        start_y += quantum;
                    }
                }
                else
                {
                    quantum = 1;
                    while (start_x <= end_x)
                    {
                        rect.X = start_x;
                        m_graphics.DrawImage(image,
                                    rect,
                                    0, 0, width, height,
                                    GraphicsUnit.Pixel,
                                    attr);
                        start_x += quantum;
                    }
                }
                return;
            }

            // dx and dy hold the step directions, while x and y become absolute lengths for the
            // midpoint walk below.
            int dx, dy;
            if (x < 0)
            {
                x = -x;
                dx = -1;
            }
            else dx = 1;

            if (y < 0)
            {
                y = -y;
                dy = -1;
            }
            else dy = 1;

            int incE, incNE, D;
            // The longer axis drives the loop one pixel per step, and D decides when the other
            // axis steps; a tie goes to the else branch. The loop runs x times, so the end point
            // itself is not stamped: (0,0) to (4,2) gives incE 4, D 0 and incNE -4, and stamps
            // (0,0), (1,1), (2,1) and (3,2) before the offsets.
            if (x > y)
            {
                incE = y + y;
                D = incE - x;
                incNE = D - x;

                quantum--;

                for (tmp = 0; tmp < x; ++tmp)
                {
                    rect.X = start_x;
                    rect.Y = start_y;
                    m_graphics.DrawImage(image,
                                    rect,
                                    0, 0, width, height,
                                    GraphicsUnit.Pixel,
                                    attr);
                    start_x += dx;

                    if (D < 0)
                    {
                        D += incE;
                    }
                    else
                    {
                        D += incNE;
                        start_y += dy;
                    }
                }
            }
            else
            {
                // Same walk with the roles of x and y swapped.
                incE = x + x;
                D = incE - y;
                incNE = D - y;

                quantum--;

                for (tmp = 0; tmp < y; ++tmp)
                {
                    rect.X = start_x;
                    rect.Y = start_y;
                    m_graphics.DrawImage(image,
                                    rect,
                                    0, 0, width, height,
                                    GraphicsUnit.Pixel,
                                    attr);
                    start_y += dy;

                    if (D < 0)
                    {
                        D += incE;
                    }
                    else
                    {
                        D += incNE;
                        start_x += dx;
                    }
                }
            }
        }

        public void EraseRect(int x, int y, int width, int height, byte strength)
        {
            // The strength and the MULTIPLY flag go to AlphaBlit.Rectangle; UnEraseRect makes the
            // same call with INTERPOLATE.
            AlphaBlit.Rectangle(x + m_ofs.X, y + m_ofs.Y, width, height,
                                m_image, strength, AlphaBlit.Flag.MULTIPLY);
        }

        public Rectangle EraseFill(FloodFill floodFill, int x, int y, byte strength, bool continuous)
        {
            Rectangle rect = floodFill.Erase(m_image, null, x + m_ofs.X, y + m_ofs.Y, strength, continuous);
            rect.X -= m_ofs.X;
            rect.Y -= m_ofs.Y;

            return rect;
        }

        public void EraseImage(Image image, int x, int y, byte strength, bool inv_src)
        {
            if (image == null) return;
            // image as Bitmap yields null for an Image that is not a Bitmap.
            AlphaBlit.Blit(image as Bitmap,
                           0, 0, 0, 0,
                           m_image, x + m_ofs.X, y + m_ofs.Y,
                           strength, inv_src, //input条件反転
                           AlphaBlit.Flag.MULTIPLY);
        }

        public void EraseLine(Image image, int start_x, int start_y, int end_x, int end_y, byte strength, bool inv_src)
        {
            // Takes the same path as UnEraseLine, differing only in the flag and in inv_src not
            // being negated. The private overload reads the image's size, so the image must be a
            // non-null Bitmap.
            EraseLine(image as Bitmap, start_x, start_y, end_x, end_y,
                      strength, inv_src, //input条件反転
                      AlphaBlit.Flag.MULTIPLY);
        }


        public void UnEraseRect(int x, int y, int width, int height, byte strength)
        {
            AlphaBlit.Rectangle(x + m_ofs.X, y + m_ofs.Y, width, height,
                                m_image, strength, AlphaBlit.Flag.INTERPOLATE);
        }

        public void UnEraseImage(Image image, int x, int y, byte strength, bool inv_src)
        {
            if (image == null) return;
            // inv_src is negated here relative to EraseImage.
            AlphaBlit.Blit(image as Bitmap,
                           0, 0, 0, 0,
                           m_image, x + m_ofs.X, y + m_ofs.Y,
                           strength, !inv_src, //input条件反転
                           AlphaBlit.Flag.INTERPOLATE);
        }

        public void UnEraseLine(Image image, int start_x, int start_y, int end_x, int end_y, byte strength, bool inv_src)
        {
            EraseLine(image as Bitmap, start_x, start_y, end_x, end_y,
                      strength, !inv_src, //input条件反転
                      AlphaBlit.Flag.INTERPOLATE);
        }

        void UpdateOfs()
        {
            // Integer halves centre the logical area: a 51-wide bitmap with a 40-wide layer gives
            // X = 5.
            m_ofs.X = (m_image.Width - m_width) / 2;
            m_ofs.Y = (m_image.Height - m_height) / 2;
        }

        /// <summary>
        /// Erase counterpart of PaintLine, with the same centring and the same line walk, but each
        /// step calls AlphaBlit.Blit on m_image instead of drawing. Axis-aligned lines include both
        /// endpoints, while sloped ones stop one step short of the end.
        /// </summary>
        void EraseLine(Bitmap image, int start_x, int start_y, int end_x, int end_y,
                       byte strength, bool inv_src, AlphaBlit.Flag flag)
        {
            int width = image.Width;
            int height = image.Height;

            int w = width / 2;
            int h = height / 2;

            int x = end_x - start_x;
            int y = end_y - start_y;

            start_x += m_ofs.X - w;
            start_y += m_ofs.Y - h;
            end_x += m_ofs.X - w;
            end_y += m_ofs.Y - h;

            int tmp;
            if ((x == 0) || (y == 0))
            {
                if (end_x < start_x)
                {
                    tmp = start_x;
                    start_x = end_x;
                    end_x = tmp;
                }

                if (end_y < start_y)
                {
                    tmp = start_y;
                    start_y = end_y;
                    end_y = tmp;
                }

                if (x == 0)
                {
                    while (start_y <= end_y)
                    {
                        AlphaBlit.Blit(image, 0, 0, width, height,
                                       m_image, start_x, start_y,
                                       strength, inv_src, flag);
                        start_y++;
                    }
                }
                else
                {
                    while (start_x <= end_x)
                    {
                        AlphaBlit.Blit(image, 0, 0, width, height,
                                       m_image, start_x, start_y,
                                       strength, inv_src, flag);
                        start_x++;
                    }
                }
                return;
            }

            int dx, dy;
            if (x < 0)
            {
                x = -x;
                dx = -1;
            }
            else dx = 1;

            if (y < 0)
            {
                y = -y;
                dy = -1;
            }
            else dy = 1;

            int incE, incNE, D;
            if (x > y)
            {
                incE = y + y;
                D = incE - x;
                incNE = D - x;

                for (tmp = 0; tmp < x; ++tmp)
                {
                    AlphaBlit.Blit(image, 0, 0, width, height,
                                   m_image, start_x, start_y,
                                   strength, inv_src, flag);
                    start_x += dx;

                    if (D < 0) D += incE;
                    else
                    {
                        D += incNE;
                        start_y += dy;
                    }
                }
            }
            else
            {
                incE = x + x;
                D = incE - y;
                incNE = D - y;

                for (tmp = 0; tmp < y; ++tmp)
                {
                    AlphaBlit.Blit(image, 0, 0, width, height,
                                   m_image, start_x, start_y,
                                   strength, inv_src, flag);
                    start_y += dy;

                    if (D < 0) D += incE;
                    else
                    {
                        D += incNE;
                        start_x += dx;
                    }
                }
            }
        }
    }
}
