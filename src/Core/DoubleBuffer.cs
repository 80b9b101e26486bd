using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PelteMex.Core
{
	/// <summary>
	/// An off-screen bitmap to draw into and then copy to the screen in one go, so painting does
	/// not flicker. BeginPaint hands out the bitmap's Graphics; EndPaint or UpdateDisplay copies
	/// the bitmap onto a target.
	/// </summary>
	public class DoubleBuffer : IDisposable
	{
		protected Graphics _graphics;
		private Bitmap _bitmap;
		private Size _size;

		public DoubleBuffer()
			: this(Size.Empty)
		{
		}

		public DoubleBuffer(Size sz)
		{
			_size = sz;
		}

		/// <summary>
		/// The bitmap's Graphics; null until the buffer is made.
		/// </summary>
		public Graphics Graphics
		{
			get { return _graphics; }
		}

		public Size Size
		{
			get { return _size; }
		}

		/// <summary>
		/// Makes the buffer anew at the given size. The target Graphics may be null; its
		/// resolution is taken when given.
		/// </summary>
		public Graphics Create(Graphics g, Size sz)
		{
			_size = sz;
			MakeBitmap(g);
			return _graphics;
		}

		/// <summary>
		/// Makes the buffer anew at its current size, for drawing onto the given control.
		/// </summary>
		public Graphics Create(Control control)
		{
			using (Graphics g = control.CreateGraphics())
			{
				MakeBitmap(g);
			}
			return _graphics;
		}

		/// <summary>
		/// Makes the buffer anew when the size changes; its content is then lost.
		/// </summary>
		public void Resize(Size sz)
		{
			if (sz == _size && _bitmap != null)
				return;
			_size = sz;
			MakeBitmap(null);
		}

		/// <summary>
		/// Returns the Graphics to draw the frame into, or null when the buffer has no area.
		/// </summary>
		public Graphics BeginPaint(Graphics target)
		{
			if (_bitmap == null)
				MakeBitmap(target);
			return _graphics;
		}

		public void EndPaint(Graphics target)
		{
			EndPaint(target, 0, 0);
		}

		/// <summary>
		/// x and y are the target's own pixels, as a copy to its device context lands: a hosted
		/// control drawn by an atom, whose Graphics stands at the atom, gives its place in the window.
		/// </summary>
		public void EndPaint(Graphics target, int x, int y)
		{
			if (_bitmap == null || target == null)
				return;
			GraphicsState state = target.Save();
			target.ResetTransform();
			target.DrawImageUnscaled(_bitmap, x, y);
			target.Restore(state);
		}

		/// <summary>
		/// Copies the buffer within the given region of the target, the part of the screen left to
		/// it; a null region copies all of it.
		/// </summary>
		public void EndPaint(Graphics target, Region clip)
		{
			if (_bitmap == null || target == null)
				return;
			GraphicsState state = target.Save();
			if (clip != null)
				target.IntersectClip(clip);
			target.DrawImageUnscaled(_bitmap, 0, 0);
			target.Restore(state);
		}

		public void UpdateDisplay(Graphics target)
		{
			EndPaint(target, 0, 0);
		}

		/// <summary>
		/// Copies only the given part of the buffer to the same place on the target.
		/// </summary>
		public void UpdateDisplay(Graphics target, Rectangle rect)
		{
			if (_bitmap != null && target != null)
				target.DrawImage(_bitmap, rect, rect, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// Copies the buffer to x, y with the given opacity (0 to 255), inside the clip region when
		/// one is given.
		/// </summary>
		public void UpdateDisplay(Graphics target, int x, int y, int alpha, Region clip)
		{
			if (_bitmap == null || target == null)
				return;
			GraphicsState state = target.Save();
			if (clip != null)
				target.IntersectClip(clip);
			ColorMatrix matrix = new ColorMatrix();
			matrix.Matrix33 = alpha / 255f;
			using (ImageAttributes attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(matrix);
				target.DrawImage(_bitmap, new Rectangle(x, y, _size.Width, _size.Height),
					0, 0, _size.Width, _size.Height, GraphicsUnit.Pixel, attributes);
			}
			target.Restore(state);
		}

		/// <summary>
		/// Copies a part of the buffer into a rectangle of the target, scaling it; smooth picks
		/// high quality scaling. The destination is in the target's device pixels, a printer's
		/// dots for a printer's Graphics, whatever its page unit. It is drawn in inches at the
		/// target's resolution, the whole buffer placed so that the part lands there and clipped
		/// to it: libgdiplus takes a printer's image rectangle in points for the units Pixel and
		/// Display, and any rectangle given with a source part in points, but the whole image's
		/// in inches as it should.
		/// </summary>
		public void UpdateDisplay(Graphics target, int srcX, int srcY, int srcWidth, int srcHeight,
			int destX, int destY, int destWidth, int destHeight, bool smooth)
		{
			if (_bitmap == null || target == null)
				return;
			GraphicsState state = target.Save();
			target.ResetTransform();
			target.PageUnit = GraphicsUnit.Inch;
			RectangleF dest = new RectangleF(destX / target.DpiX, destY / target.DpiY, destWidth / target.DpiX, destHeight / target.DpiY);
			float scaleX = dest.Width / srcWidth, scaleY = dest.Height / srcHeight;
			target.IntersectClip(dest);
			if (smooth)
				target.InterpolationMode = InterpolationMode.HighQualityBicubic;
			target.DrawImage(_bitmap, new RectangleF(dest.X - srcX * scaleX, dest.Y - srcY * scaleY, _size.Width * scaleX, _size.Height * scaleY));
			target.Restore(state);
		}

		/// <summary>
		/// A copy of the buffer's content, which the caller owns; null when there is no buffer.
		/// </summary>
		public Bitmap GetBitmap()
		{
			return _bitmap == null ? null : new Bitmap(_bitmap);
		}

		/// <summary>
		/// Clips the drawing in the buffer to the rectangle, for text drawn through GDI as well as
		/// GDI+.
		/// </summary>
		public void GdiSetClipping(Rectangle rect)
		{
			if (_graphics != null)
				_graphics.SetClip(rect, CombineMode.Intersect);
		}

		public void GdiClearClipping()
		{
			if (_graphics != null)
				_graphics.ResetClip();
		}

		public void Dispose()
		{
			if (_graphics != null)
				_graphics.Dispose();
			if (_bitmap != null)
				_bitmap.Dispose();
			_graphics = null;
			_bitmap = null;
		}

		private void MakeBitmap(Graphics target)
		{
			Dispose();
			if (_size.Width <= 0 || _size.Height <= 0)
				return;
			_bitmap = new Bitmap(_size.Width, _size.Height, PixelFormat.Format32bppPArgb);
			if (target != null)
				_bitmap.SetResolution(target.DpiX, target.DpiY);
			_graphics = Graphics.FromImage(_bitmap);
		}
	}
}
