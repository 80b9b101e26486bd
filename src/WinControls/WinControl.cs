/*
 * Static drawing and layout helpers for WinForms controls: lazily cached custom cursors, moving a
 * window rectangle back onto the virtual desktop, image resizing, rounded outlines built as
 * GraphicsPath figures, TextRenderer wrappers and a nine-slice frame painter. BlitFrame cuts a
 * frame image into corners, edges and a middle cell and repeats them to cover any size.
 * DrawFramedImage sizes a frame around its content using the ImgFrame paddings and then calls
 * BlitFrame in outline mode. RoundRect and RoundedTab share the same radius clamp and both inset
 * their rectangle through AdjustBorderRect. The only state is the three cursor fields.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.WinControls
{
    public class WinControl
    {
        /// <summary>
        /// Each cursor field starts null and is filled on the first read of its property; later
        /// reads return the Cursor of that same cached CustomCursor.
        /// </summary>
        private static CustomCursor _moveArrowCursor;
        private static CustomCursor _gadgetPlacementCursor;
        private static CustomCursor _symbolPlacementCursor;
        
        #region Properties

        public static Cursor MoveArrowCursor
        {
            get
            {
                if (_moveArrowCursor == null)
                {
                    _moveArrowCursor = new CustomCursor();
                    _moveArrowCursor.Create(Resources.cursor_move_arrow, 2,2);
                }
                return _moveArrowCursor.Cursor;
            }
        }

        public static Cursor GadgetPlacementCursor
        {
            get
            {
                if (_gadgetPlacementCursor == null)
                {
                    _gadgetPlacementCursor = new CustomCursor();
                    _gadgetPlacementCursor.Create(Resources.cursor_gadget_placement,10,10);
                }
                return _gadgetPlacementCursor.Cursor;
            }
        }

        public static Cursor SymbolPlacementCursor
        {
            get
            {
                if (_symbolPlacementCursor == null)
                {
                    _symbolPlacementCursor = new CustomCursor();
                    _symbolPlacementCursor.Create(Resources.cursor_symbol_placement,10,10);
                }
                return _symbolPlacementCursor.Cursor;
            }
        }

        #endregion

        /// <summary>
        /// Moves, never resizes, a rectangle so at least minVisiblePixels of it lie on
        /// SystemInformation.VirtualScreen, the bounding box of all monitors, and returns whether
        /// it moved. Example: desktop X from 0 to 1920, minVisiblePixels 20, rect X -500 and width
        /// 300 (Right -200): -200 &lt; 20, so X becomes 0 - (300 - 20) = -280 and the new Right is
        /// 20.
        /// </summary>
        public static bool EnsureVisibleOnWorkspace(Rectangle rect, int minVisiblePixels, out Rectangle newRect)
        {
            bool moved = false;
            newRect = new Rectangle(rect.Location, rect.Size);
            Rectangle desktop = SystemInformation.VirtualScreen;

            if (rect.Right < (desktop.Left + minVisiblePixels))
            {
                newRect.X = desktop.Left - (rect.Width - minVisiblePixels);
                moved = true;
            }
            if (rect.Left > (desktop.Right - minVisiblePixels))
            {
                newRect.X = desktop.Right - minVisiblePixels;
                moved = true;
            }
            // The top edge is pulled fully onto the desktop, not just minVisiblePixels of it;
            // below, only the top edge is tested, so a tall rect may still reach past the bottom.
            if (rect.Top < desktop.Top)
            {
                newRect.Y = desktop.Top;
                moved = true;
            }
            if (rect.Top > (desktop.Bottom - minVisiblePixels))
            {
                newRect.Y = desktop.Bottom - minVisiblePixels;
                moved = true;
            }

            return moved;
        }

        /// <summary>
        /// Returns the same instance when the size already matches, otherwise a new Bitmap for the
        /// caller, so a caller that disposes the result may be disposing its own image. The whole
        /// source is drawn stretched into the new size with the Graphics' default settings.
        /// </summary>
        public static Image GetSizedImage(Image image, int width, int height)
        {
            if (image == null)
                return null;

            if (image.Width == width && image.Height == height)
                return image;

            Bitmap new_image = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(new_image);
            g.DrawImage(image, new Rectangle(0, 0, width, height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            g.Dispose();

            return new_image;
        }

        /// <summary>
        /// Position and size are multiplied alike, so the rect scales about the origin: (2, 3, 4,
        /// 5) with scale 3 gives (6, 9, 12, 15).
        /// </summary>
        public static Rectangle GetScaledRect(Rectangle rect, int scale)
        {
            return new Rectangle {X = rect.X*scale, Y = rect.Y*scale, Width = rect.Width*scale, Height = rect.Height*scale};
        }

        /// <summary>
        /// x and y move in by half the border width, rounded down, and the size shrinks by the full
        /// width plus one more for even non-zero widths. Example: rect (10, 10, 100, 50) with width
        /// 2 gives delta 1 and wExtra 3, so (11, 11, 97, 47); width 3 gives the same result; width
        /// 0 leaves the rect unchanged.
        /// </summary>
        public static void AdjustBorderRect(Rectangle rect, int borderWidth, out int x, out int y, out int width, out int height)
        {
            int delta = borderWidth / 2;
            int wExtra = borderWidth;

            if (borderWidth != 0 && (borderWidth % 2) == 0)
                wExtra++;

            x = rect.X + delta;
            y = rect.Y + delta;
            width = rect.Width - wExtra;
            height = rect.Height - wExtra;
        }

        /// <summary>
        /// Shorthand that rounds all four corners.
        /// </summary>
        public static GraphicsPath RoundRect(Rectangle rect, int radius, int borderWidth)
        {
            return RoundRect(rect, RoundRectLocation.All, radius, borderWidth);
        }

        /// <summary>
        /// Builds one closed figure with rounded corners on the sides picked by where, square
        /// corners elsewhere. The radius is clamped to a third of the smaller side, at least 1: a
        /// 30 x 90 rect allows at most 10, so radius 15 gives 20 x 20 corner arcs. A where value
        /// not handled below returns a path with no points.
        /// </summary>
        public static GraphicsPath RoundRect(Rectangle rect, RoundRectLocation where, int radius, int borderWidth)
        {
            int maxRadius = Math.Min(rect.Width / 3, rect.Height / 3);
            if (maxRadius < 1) 
                maxRadius = 1;
            if (radius > maxRadius) 
                radius = maxRadius;

            int Left, Top, Width, Height;
            AdjustBorderRect(rect, borderWidth, out Left, out Top, out Width, out Height);

            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            int r2 = radius * 2;

            // Arcs go clockwise from the top-left; GraphicsPath joins each arc to the one before
            // it with a straight segment, which forms the straight sides, and CloseFigure adds the
            // last side. AddArc angles run clockwise from the positive x axis, so a start of 180
            // with a sweep of 90 is the top-left quarter.
            if (where == RoundRectLocation.All)
            {
                path.AddArc(Left, Top, r2, r2, 180, 90);
                path.AddArc(Left + Width - r2, Top, r2, r2, 270, 90);
                path.AddArc(Left + Width - r2, Top + Height - r2, r2, r2, 0, 90);
                path.AddArc(Left, Top + Height - r2, r2, r2, 90, 90);
            }
            else if (where == RoundRectLocation.Top)
            {
                // In the one-sided cases the square corners come from explicit lines; here the
                // left line stops at Top + r2 and CloseFigure draws the rest up to the start of
                // the first arc.
                path.AddArc(Left, Top, r2, r2, 180, 90);
                path.AddArc(Left + Width - r2, Top, r2, r2, 270, 90);
                path.AddLine(Left + Width, Top + Height, Left, Top + Height); // bottom line
                path.AddLine(Left, Top + Height, Left, Top + r2); // left line
            }
            else if (where == RoundRectLocation.Bottom)
            {
                path.AddLine(Left, Top + Height - r2, Left, Top); // left line
                path.AddLine(Left, Top, Left + Width, Top); // top line
                path.AddArc(Left + Width - r2, Top + Height - r2, r2, r2, 0, 90);
                path.AddArc(Left, Top + Height - r2, r2, r2, 90, 90);
            }
            else if (where == RoundRectLocation.Left)
            {
                // The clockwise order still holds by starting at the bottom-left arc, so the right
                // and bottom lines follow the top-left arc.
                path.AddArc(Left, Top + Height - r2, r2, r2, 90, 90);
                path.AddArc(Left, Top, r2, r2, 180, 90);
                path.AddLine(Left + Width, Top, Left + Width, Top + Height); // right line
                path.AddLine(Left + Width, Top + Height, Left + r2, Top + Height); // bottom line
            }
            else if (where == RoundRectLocation.Right)
            {
                path.AddArc(Left + Width - r2, Top, r2, r2, 270, 90);
                path.AddArc(Left + Width - r2, Top + Height - r2, r2, r2, 0, 90);
                path.AddLine(Left, Top + Height, Left, Top); // left line
                path.AddLine(Left, Top, Left + Width - r2, Top); // top line
            }

            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Outline of a tab with a square top-left corner, a slanted right side and a rounded
        /// bottom-left corner, using the same radius clamp and inset as RoundRect. The slant runs
        /// from the top-right corner down to 8 pixels left of the inset right edge; the bottom side
        /// is the segment GraphicsPath adds from there to the arc, and CloseFigure closes the left
        /// side.
        /// </summary>
        public static GraphicsPath RoundedTab(Rectangle rect, int radius, int borderWidth)
        {
            int maxRadius = Math.Min(rect.Width / 3, rect.Height / 3);
            if (maxRadius < 1)
                maxRadius = 1;
            if (radius > maxRadius)
                radius = maxRadius;

            int Left, Top, Width, Height;
            AdjustBorderRect(rect, borderWidth, out Left, out Top, out Width, out Height);

            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            int r2 = radius * 2;
            
            path.AddLine(Left, Top + Height - r2, Left, Top); // left line
            path.AddLine(Left, Top, Left + Width, Top); // top line
            path.AddLine(Left + Width, Top, Left + Width - 8, Top + Height); // hypotenuse
            path.AddArc(Left, Top + Height - r2, r2, r2, 90, 90);

            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Uses NoPrefix and NoPadding, the two flags DrawText always adds; NoPrefix keeps '&amp;'
        /// as a literal character instead of a mnemonic marker. The proposed size is fixed at 1000
        /// x 1000.
        /// </summary>
        public static Size MeasureText(Graphics g, string text, Font font)
        {
            return TextRenderer.MeasureText(g, 
                text, 
                font,
                new Size(1000, 1000),
                TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Caller flags are OR-ed onto NoPrefix and NoPadding, so flags cannot turn those two off.
        /// </summary>
        public static void DrawText(Graphics g, 
            string text, 
            Rectangle rect,
            Font font, 
            Color color,
            TextFormatFlags flags)
        {
            TextRenderer.DrawText(g, text, font, rect, color,
                TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding | flags);
        }

        /// <summary>
        /// Same fixed flags as DrawText plus WordBreak, wrapping at the width of rect; no caller
        /// flags are taken.
        /// </summary>
        public static void DrawTextWrap(Graphics g,
            string text,
            Rectangle rect,
            Font font,
            Color color)
        {
            TextRenderer.DrawText(g, text, font, rect, color,
                TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
        }

        /// <summary>
        /// Copies a src_width x src_height piece of img unscaled, because the destination has the
        /// source's size; a null img draws nothing, and attr may be null.
        /// </summary>
        private static void _blit(Graphics g, Image img, int src_x, int src_y,
            int src_width, int src_height, int dest_x, int dest_y, ImageAttributes attr)
        {
            if (img == null)
                return;

            g.DrawImage(img, new Rectangle(dest_x, dest_y, src_width, src_height),
                src_x, src_y, src_width, src_height, GraphicsUnit.Pixel, attr);
        }

        /// <summary>
        /// Paints a nine-slice frame: img is cut at leftW, rightW, topH and bottomH into corners,
        /// edges and a middle cell of hmid x vmid. Corners are drawn once; edges and the middle
        /// repeat as whole tiles (hblocks, vblocks) and then a partial piece (hbar, vbar) taken
        /// from the start of the middle strip, row by row from the top. With outline_only the
        /// middle cells are skipped and only the border is painted.
        /// </summary>
        public static void BlitFrame(Graphics g, Image img, int leftW, int rightW, int topH, 
            int bottomH, int x,  int y, int width, int height, ImageAttributes attr, bool outline_only)
        {
            int hblocks, vblocks, dst_x, dst_y, i;
            int hmid = img.Width - (leftW + rightW);
            int hbar = 0;
            int vmid = img.Height - (topH + bottomH);
            int vbar = 0;
            int right = img.Width - rightW;
            int bottom = img.Height - bottomH;
            int dmid_x = width - (leftW + rightW);
            int dmid_y = height - (topH + bottomH);

            hblocks = 0;
            vblocks = 0;

            // A target narrower than the image gets no whole tiles, only one partial piece of
            // dmid_x. If it is narrower than both borders, they are split: width 7 gives leftW 3
            // and rightW 4, and right moves so the right border still comes from the image's right
            // edge.
            if (width < img.Width)
            {
                if (width < (leftW + rightW))
                {
                    leftW = width >> 1;
                    rightW = width - leftW;
                    right = img.Width - rightW;
                    hbar = 0;
                }
                else
                    hbar = dmid_x;
            }
            else
            {
                // Example: an image 30 wide with 10-pixel borders (hmid 10) and width 45: dmid_x
                // is 25, giving 2 whole tiles and a 5-pixel partial piece.
                hblocks = dmid_x / hmid;
                hbar = dmid_x - (hmid * hblocks);
            }

            // The same three cases apply to height, using topH, bottomH and vmid.
            if (height < img.Height)
            {
                if (height < (topH + bottomH))
                {
                    topH = height >> 1;
                    bottomH = height - topH;
                    bottom = img.Height - bottomH;
                    vbar = 0;
                }
                else
                    vbar = dmid_y;
            }
            else
            {
                vblocks = dmid_y / vmid;
                vbar = dmid_y - (vmid * vblocks);
            }
            // Draw top row
            dst_x = x;
            dst_y = y;
            _blit(g, img, 0, 0, leftW, topH, dst_x, dst_y, attr);
            dst_x += leftW;
            for (i = 0; i < hblocks; i++)
            {
                _blit(g, img, leftW, 0, hmid, topH, dst_x, dst_y, attr);
                dst_x += hmid;
            }
            if (hbar > 0)
            {
                _blit(g, img, leftW, 0, hbar, topH, dst_x, dst_y, attr);
                dst_x += hbar;
            }
            _blit(g, img, right, 0, rightW, topH, dst_x, dst_y, attr);
            dst_y += topH;
            int vert;
            for (vert = 0; vert < vblocks; vert++)
            {
                dst_x = x;
                _blit(g, img, 0, topH, leftW, vmid, dst_x, dst_y, attr);
                dst_x += leftW;
                if (outline_only)
                {
                    // Skips the middle and jumps straight to where the right border starts, x +
                    // width - rightW.
                    dst_x = x + (width - rightW);
                }
                else
                {
                    for (i = 0; i < hblocks; i++)
                    {
                        _blit(g, img, leftW, topH, hmid, vmid, dst_x, dst_y, attr);
                        dst_x += hmid;
                    }
                    if (hbar > 0)
                    {
                        _blit(g, img, leftW, topH, hbar, vmid, dst_x, dst_y, attr);
                        dst_x += hbar;
                    }
                }
                _blit(g, img, right, topH, rightW, vmid, dst_x, dst_y, attr);
                dst_y += vmid;
            }
            // The partial row of height vbar repeats the middle row's pattern with a shorter
            // source height.
            if (vbar > 0)
            {
                dst_x = x;
                _blit(g, img, 0, topH, leftW, vbar, dst_x, dst_y, attr);
                dst_x += leftW;
                if (outline_only)
                {
                    dst_x = x + (width - rightW);
                }
                else
                {
                    for (i = 0; i < hblocks; i++)
                    {
                        _blit(g, img, leftW, topH, hmid, vbar, dst_x, dst_y, attr);
                        dst_x += hmid;
                    }
                    if (hbar > 0)
                    {
                        _blit(g, img, leftW, topH, hbar, vbar, dst_x, dst_y, attr);
                        dst_x += hbar;
                    }
                }
                _blit(g, img, right, topH, rightW, vbar, dst_x, dst_y, attr);
                dst_y += vbar;
            }
            // Draw bottom row
            dst_x = x;
            // The bottom row's source starts at y = bottom, which the short-height case above may
            // have moved.
            _blit(g, img, 0, bottom, leftW, bottomH, dst_x, dst_y, attr);
            dst_x += leftW;
            for (i = 0; i < hblocks; i++)
            {
                _blit(g, img, leftW, bottom, hmid, bottomH, dst_x, dst_y, attr);
                dst_x += hmid;
            }
            if (hbar > 0)
            {
                _blit(g, img, leftW, bottom, hbar, bottomH, dst_x, dst_y, attr);
                dst_x += hbar;
            }
            _blit(g, img, right, bottom, rightW, bottomH, dst_x, dst_y, attr);
            dst_y += topH;
        }

        /// <summary>
        /// Draws a gray outline 3 pixels smaller than rect with a 2-pixel black shadow along its
        /// right and bottom, then returns the area inside the outline, filled unless fillClr equals
        /// Color.Transparent. Example: rect (0, 0, 100, 50) gives outline (0, 0, 97, 47), shadow
        /// lines at x 99 and y 49, and adjusted (1, 1, 96, 46). With a null g nothing is drawn and
        /// adjusted is rect unchanged.
        /// </summary>
        public static void DrawPaper(Graphics g, Rectangle rect, Color fillClr, out Rectangle adjusted)
        {
            adjusted = rect;

            if (g == null)
                return;

            Rectangle base_rect = rect;
            base_rect.Width -= 3;
            base_rect.Height -= 3;

            g.DrawRectangle(Pens.Gray, base_rect);

            Pen p = new Pen(Brushes.Black, 2.0F);
            Point p1, p2;
            p1 = new Point(base_rect.Right + 2, base_rect.Top + 3);
            p2 = new Point(base_rect.Right + 2, base_rect.Bottom + 3);
            g.DrawLine(p, p1, p2);
            p1 = new Point(base_rect.Left + 3, base_rect.Bottom + 2);
            p2 = new Point(base_rect.Right + 1, base_rect.Bottom + 2);
            g.DrawLine(p, p1, p2);

            adjusted = new Rectangle(base_rect.X + 1, base_rect.Y + 1,
                base_rect.Width - 1, base_rect.Height - 1);

            if (fillClr != Color.Transparent)
                g.FillRectangle(new SolidBrush(fillClr), adjusted);

            p.Dispose();
        }

        /// <summary>
        /// Removes the frame's ClientPadding from rect, fits the content into what remains with
        /// Common.AspectRect, then grows the fitted rectangle back by that padding so the frame
        /// follows contentRect. The frame is painted in outline mode, and the content is drawn
        /// scaled into contentRect between Common.SetupResizeImage and UnsetupResizeImage. Without
        /// content, rect's own size goes to AspectRect and only the frame is drawn.
        /// </summary>
        public static void DrawFramedImage(Graphics g, ImgFrame frame, Image content, Rectangle rect, HorizontalJust hJust, VerticalJust vJust)
        {
            if (g == null || frame == null || rect.IsEmpty)
                return;

            Padding framePadding = frame.FramePadding;
            Padding clientPadding = frame.ClientPadding;

            int width = (content == null) ? rect.Width : content.Width;
            int height = (content == null) ? rect.Height : content.Height;

            Rectangle drawArea = new Rectangle(
                rect.X + clientPadding.Left,
                rect.Y + clientPadding.Top,
                rect.Width - clientPadding.Horizontal,
                rect.Height - clientPadding.Vertical);

            Rectangle contentRect = Common.AspectRect(width, height, drawArea, hJust, vJust);

            Rectangle frameRect = new Rectangle(
                contentRect.X - clientPadding.Left,
                contentRect.Y - clientPadding.Top,
                contentRect.Width + clientPadding.Horizontal,
                contentRect.Height + clientPadding.Vertical);

            BlitFrame(g, frame.Frame,
                framePadding.Left, framePadding.Right,
                framePadding.Top, framePadding.Bottom,
                frameRect.X, frameRect.Y, frameRect.Width, frameRect.Height, null, true);

            if (content != null)
            {
                Common.SetupResizeImage(g);
                g.DrawImage(content,
                    new Rectangle(contentRect.X, contentRect.Y, contentRect.Width, contentRect.Height),
                    new Rectangle(0, 0, content.Width, content.Height), GraphicsUnit.Pixel);
                Common.UnsetupResizeImage(g);
            }
        }

        /// <summary>
        /// Read-only bundle for DrawFramedImage: Frame is the image BlitFrame slices, FramePadding
        /// gives the slice widths, and ClientPadding is the gap between the frame's outer rectangle
        /// and the content.
        /// </summary>
        public class ImgFrame
        {
            private Image _frame;
            private Padding _framePadding;
            private Padding _clientPadding;

            public Padding FramePadding { get { return _framePadding; } }
            public Padding ClientPadding { get { return _clientPadding; } }
            public Image Frame { get { return _frame; } }

            public ImgFrame(Image frame, Padding framePadding, Padding clientPadding)
            {
                _frame = frame;
                _framePadding = framePadding;
                _clientPadding = clientPadding;
            }
        }
    }
}
