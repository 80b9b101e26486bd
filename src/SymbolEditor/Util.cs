/*
 * Static helpers for GDI+ drawing: filling 32-bit pixel buffers, drawing images with optional
 * aspect fit and a colour matrix, building rounded-rectangle paths, reading a screen pixel, and
 * making ImageAttributes for opacity, tint, alpha inversion and colour filters. The attribute
 * builders return null when no matrix is needed, and DrawImage draws without attributes when given
 * null.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PelteMex.Core;

namespace SymbolEditor
{
	/// <summary>
	/// General utility methods.
	/// </summary>
	public class Util
	{
		public enum ColorFilter
		{
			Gray,
			Sepia,
			BlackAndWhite,
			Polaroid,
			Inverse,
		}
		/// <summary>
		/// One-pixel buffer reused by every GetColorAt call.
		/// </summary>
		static Bitmap _screenPixel = new Bitmap(1, 1, PixelFormat.Format32bppArgb);

		[DllImport("user32.dll")]
		static extern bool GetCursorPos(ref Point lpPoint);
	

		static public void ClearBitmap(Bitmap bmp, Color color)
		{
			//assumes 32bppRgb.
			if (bmp == null)
				return;

			BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			int colorInt = color.ToArgb();
			unsafe {
				int* p = (int *)(void *)bd.Scan0;
				// A 32bpp row is Width × 4 bytes, so Stride >> 2 is ints per row; a 10×5 bitmap
				// has stride 40 and gets 10 × 5 = 50 writes.
				for (int i = 0; i < (bd.Stride>>2) * bd.Height; ++i)
					*p++ = colorInt;
			}
			bmp.UnlockBits(bd);
		}
		static public void ClearBitmapExceptAlpha(Bitmap bmp, Color color)
		{
			//assumes 32bppRgb.
			if (bmp == null)
				return;

			BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int colorInt = color.ToArgb();
			unsafe {
				int t;
				int* p = (int *)(void *)bd.Scan0;
				for (int i = 0; i < (bd.Stride>>2) * bd.Height; ++i)
				{
					t = *p;
					// Keeps each pixel's alpha byte and takes RGB from the colour, e.g. pixel
					// 0x80112233 with colour 0xFFAABBCC becomes 0x80AABBCC.
					t = (t & unchecked((int)0xFF000000)) | (colorInt & 0xFFFFFF);
					*p++ = t;
				}
			}
			bmp.UnlockBits(bd);
		}
		// Taken from PelteMex.TextLayout so we don't have to depend on that assembly
		static public void DrawImage(Graphics g, Image image,
			int x, int y, int width, int height, 
			bool keepAspect, bool allowGrow, ImageAttributes attr)
		{
			if (image == null)
				return;

			Rectangle rectSrc = new Rectangle(0, 0, image.Width, image.Height);
			Rectangle rectDst = new Rectangle(x, y, width, height);
	
			bool bitmap = image is Bitmap;
			// modify rectDst if needed to keep aspect
			if (keepAspect)
				rectDst = Common.AspectRect(rectSrc.Width, rectSrc.Height, rectDst, HorizontalJust.Center, VerticalJust.Center, allowGrow);
	
			if (attr == null)
			{
				// No image attributes
				if (bitmap)
					g.DrawImage(image, rectDst, rectSrc, GraphicsUnit.Pixel);
				else
					g.DrawImage(image, rectDst);
			}
			else
			{
				if (!bitmap)
				{
					// Convert vector image to raster for draw
					Bitmap temp = new Bitmap(rectDst.Width, rectDst.Height, PixelFormat.Format32bppArgb);
					using (Graphics g2 = Graphics.FromImage(temp))
						g2.DrawImage(image, 0, 0, rectDst.Width, rectDst.Height);
					g.DrawImage(temp, rectDst, 0, 0, rectDst.Width, rectDst.Height, GraphicsUnit.Pixel, attr);
					temp.Dispose();
				}
				else
					g.DrawImage(image, rectDst, 0, 0, rectSrc.Width, rectSrc.Height, GraphicsUnit.Pixel, attr);
			}
		}
		static public GraphicsPath RoundRect(int x, int y, int width, int height, int radius)
		{
			return RoundRect(x, y, width, height, (float)radius);
		}
		static public GraphicsPath RoundRect(float x, float y, float width, float height, float radius)
		{
			GraphicsPath gp = new GraphicsPath();
			gp.StartFigure();
			// Each corner arc is dia square; right and bottom arcs start at width - (dia + 1), so
			// with x 0, width 20 and radius 3 the right arcs span 13 to 19, ending on the last
			// pixel column.
			float dia = radius * 2;
			gp.AddArc(x, y, dia, dia, 180, 90);
			gp.AddArc(x + width - (dia + 1), y, dia, dia, 270, 90);
			gp.AddArc(x + width - (dia + 1), y + height - (dia + 1), dia, dia, 0, 90);
			gp.AddArc(x, y + height - (dia + 1), dia, dia, 90, 90);
			gp.CloseFigure();
			return gp;
		}
		static public void DrawRoundRect(Graphics g, int x, int y, int width, int height, int radius, Color color)
		{
			Pen p = new Pen(color);
			DrawRoundRect(g, x, y, width, height, radius, p);
			p.Dispose();
		}
		static public void DrawRoundRect(Graphics g, int x, int y, int width, int height, int radius, Pen pen)
		{
			GraphicsPath gp = Util.RoundRect(x, y, width, height, radius);
			g.DrawPath(pen, gp);
			gp.Dispose();
		}
		static public void FillRoundRect(Graphics g, int x, int y, int width, int height, int radius, Color color)
		{
			Brush b = new SolidBrush(color);
			GraphicsPath gp = Util.RoundRect(x, y, width, height, radius);
			g.FillPath(b, gp);
			b.Dispose();
			gp.Dispose();
		}

		static public Color GetColorAt(Point location)
		{
			// Copies one pixel from the screen device context (window handle zero) into
			// _screenPixel with BitBlt, then reads it with GetPixel; both device contexts are
			// released before their Graphics are disposed.
			using (Graphics gdest = Graphics.FromImage(_screenPixel))
			{
				using (Graphics gsrc = Graphics.FromHwnd(IntPtr.Zero))
				{
					IntPtr hSrcDC = gsrc.GetHdc();
					IntPtr hDC = gdest.GetHdc();
					int retval = BitBlt(hDC, 0, 0, 1, 1, hSrcDC, location.X, location.Y, (int)CopyPixelOperation.SourceCopy);
					gdest.ReleaseHdc();
					gsrc.ReleaseHdc();
				}
			}
			return _screenPixel.GetPixel(0, 0);
		}
		[System.Runtime.InteropServices.DllImport("gdi32.dll", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
		public static extern int BitBlt(IntPtr hDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC,
		   int xSrc, int ySrc, int dwRop);

		static public ImageAttributes CreateImgAttr(int opacity)
		{
			// White with the given alpha, so only opacity changes, e.g. 128 scales alpha by about
			// 0.5.
			return CreateImgAttr(Color.FromArgb(opacity, 255, 255, 255));
		}

		static public ImageAttributes CreateImgAttr(Color color)
		{
			// Zero alpha, and opaque white, which the matrix would leave unchanged, both give
			// null; otherwise each channel is scaled, e.g. (A 255, R 255, G 128, B 255) halves
			// green.
			if (color.A <= 0 || (color.A >= 255 && color.R == 255 && color.G == 255 && color.B == 255))
				return null;
			float a = (color.A / 255.0f);
			float r = (color.R / 255.0f);
			float g = (color.G / 255.0f);
			float b = (color.B / 255.0f);
			return Create(new ColorMatrix(
				new float[][] {	new float[] {r, 0,  0, 0, 0},
												new float[] { 0, g,  0, 0, 0},
												new float[] { 0, 0,  b, 0, 0},
												new float[] { 0, 0,  0, a, 0},
												new float[] { 0, 0,  0, 0, 1}}));
		}
		static public ImageAttributes CreateInverseAlphaAttr()
		{
			// RGB rows are zero and the last row adds 1 to alpha, so the result is black with
			// alpha 1 - a, e.g. 0.25 becomes 0.75.
			return Create(new ColorMatrix(
				new float[][] {	new float[5],
												new float[5],
												new float[5],
												new float[] { 0, 0,  0, -1, 0},
												new float[] { 0, 0,  0, 1, 1}}));
		}
		static public ImageAttributes CreateImgAttr(ColorFilter filter, int opacity)
		{
			// Opacity of zero or less gives null; 255 leaves alpha unscaled.
			if (opacity <= 0)
				return null;
			float alpha = (opacity / 255.0f);
			ColorMatrix matrix;

			// Gray sets each channel to 0.33 R + 0.59 G + 0.11 B, so pure red becomes 0.33;
			// BlackAndWhite gives 1.5 (R+G+B) - 1, which GDI+ clamps, so channels at 0.5 give
			// white and at 0.2 give black; Inverse gives 1 - channel; an unknown filter returns
			// null.
			if (filter == ColorFilter.Gray)
				matrix = new ColorMatrix(
					new float[][] {	new float[] {0.33f, 0.33f, 0.33f, 0, 0},
													new float[] { 0.59f, 0.59f, 0.59f, 0, 0},
													new float[] { 0.11f, 0.11f, 0.11f, 0, 0},
													new float[] { 0,  0,  0, alpha, 0},
													new float[] { 0,  0,  0, 0, 1}}
				);
			else if (filter == ColorFilter.Sepia)
				matrix = new ColorMatrix(
					new float[][] {	new float[] {0.393f, 0.349f, 0.272f, 0, 0},
													new float[] { 0.769f, 0.686f, 0.534f, 0, 0},
													new float[] { 0.189f, 0.168f, 0.131f, 0, 0},
													new float[] { 0, 0,  0, alpha, 0},
													new float[] { 0, 0,  0, 0, 1}}
				);
			else if (filter == ColorFilter.BlackAndWhite)
				matrix = new ColorMatrix(
					new float[][] {	new float[] {1.5f, 1.5f, 1.5f, 0, 0},
													new float[] { 1.5f, 1.5f, 1.5f, 0, 0},
													new float[] { 1.5f, 1.5f, 1.5f, 0, 0},
													new float[] { 0, 0,  0, alpha, 0},
													new float[] { -1, -1,  -1, 0, 1}}
				);
			else if (filter == ColorFilter.Polaroid)
				matrix = new ColorMatrix(
					new float[][] {	new float[] {1.438f, -0.062f, -0.062f, 0, 0},
													new float[] { -0.122f, 1.378f, -0.122f, 0, 0},
													new float[] { -0.016f, -0.016f, 1.483f, 0, 0},
													new float[] { 0, 0,  0, alpha, 0},
													new float[] { -0.03f, 0.05f,  -0.02f, 0, 1}}
				);
			else if (filter == ColorFilter.Inverse)
				matrix = new ColorMatrix(
					new float[][] {	new float[] {-1, 0, 0, 0, 0},
													new float[] { 0, -1, 0, 0, 0},
													new float[] { 0, 0, -1, 0, 0},
													new float[] { 0, 0,  0, alpha, 0},
													new float[] { 1, 1,  1, 0, 1}}
				);
			else
				return null;

			return Create(matrix);
		}
		static ImageAttributes Create(ColorMatrix matrix)
		{
			// The matrix is set for the Bitmap adjust type only.
			ImageAttributes attr = new ImageAttributes();
			attr.SetColorMatrix(matrix, 
				ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
			return attr;
		}
	}
}
