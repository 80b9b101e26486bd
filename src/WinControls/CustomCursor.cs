using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// A mouse cursor made from an image, with its hot spot at the given point of the image.
	/// Create may be called again to replace the cursor.
	/// </summary>
	public class CustomCursor : IDisposable
	{
		private Cursor _cursor;

		/// <summary>
		/// The cursor made last; the default cursor until Create has run.
		/// </summary>
		public Cursor Cursor
		{
			get { return _cursor ?? Cursors.Default; }
		}

		public void Create(Image image, int hotSpotX, int hotSpotY)
		{
			Dispose();
			using (Bitmap bmp = new Bitmap(image))
			using (MemoryStream stream = new MemoryStream())
			{
				WriteCursorFile(stream, bmp, hotSpotX, hotSpotY);
				stream.Position = 0;
				_cursor = new Cursor(stream);
			}
		}

		/// <summary>
		/// Makes a cursor of the image with a system cursor drawn over it, the system cursor's own
		/// hot spot placed at the given point.
		/// </summary>
		public void Create(Image image, Cursor cursor, int hotSpotX, int hotSpotY)
		{
			Point cursorPos = new Point(hotSpotX - cursor.HotSpot.X, hotSpotY - cursor.HotSpot.Y);
			int width = Math.Max(image.Width, cursorPos.X + cursor.Size.Width);
			int height = Math.Max(image.Height, cursorPos.Y + cursor.Size.Height);
			using (Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb))
			{
				using (Graphics g = Graphics.FromImage(bmp))
				{
					g.DrawImage(image, 0, 0, image.Width, image.Height);
					cursor.Draw(g, new Rectangle(cursorPos, cursor.Size));
				}
				Create(bmp, hotSpotX, hotSpotY);
			}
		}

		public void SetCurrent()
		{
			Cursor.Current = Cursor;
		}

		public void Dispose()
		{
			if (_cursor != null)
				_cursor.Dispose();
			_cursor = null;
		}

		/// <summary>
		/// Writes the bitmap as a .cur file: one 32-bit image with its alpha, and the hot spot. The
		/// width is padded with clear pixels to a whole number of bytes of mask, as Mono's X11
		/// driver reads the mask in whole bytes (a 9 pixel wide cursor overran it).
		/// </summary>
		private static void WriteCursorFile(Stream stream, Bitmap bmp, int hotSpotX, int hotSpotY)
		{
			int width = Math.Min((bmp.Width + 7) / 8 * 8, 256);
			int height = Math.Min(bmp.Height, 256);
			int maskStride = ((width + 31) / 32) * 4;
			int imageSize = 40 + width * height * 4 + maskStride * height;

			BinaryWriter w = new BinaryWriter(stream);
			// file header: reserved, type 2 (cursor), one image
			w.Write((short)0);
			w.Write((short)2);
			w.Write((short)1);
			// directory entry
			w.Write((byte)(width & 0xFF));
			w.Write((byte)(height & 0xFF));
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write((short)Math.Max(0, Math.Min(hotSpotX, width - 1)));
			w.Write((short)Math.Max(0, Math.Min(hotSpotY, height - 1)));
			w.Write(imageSize);
			w.Write(6 + 16);
			// bitmap header; the height counts the colour rows and the mask rows
			w.Write(40);
			w.Write(width);
			w.Write(height * 2);
			w.Write((short)1);
			w.Write((short)32);
			w.Write(0);
			w.Write(width * height * 4 + maskStride * height);
			w.Write(0);
			w.Write(0);
			w.Write(0);
			w.Write(0);
			// colour rows, bottom up
			for (int y = height - 1; y >= 0; y--)
				for (int x = 0; x < width; x++)
					w.Write(x < bmp.Width ? bmp.GetPixel(x, y).ToArgb() : 0);
			// mask rows, bottom up: a set bit is a transparent pixel
			for (int y = height - 1; y >= 0; y--)
			{
				byte[] row = new byte[maskStride];
				for (int x = 0; x < width; x++)
					if (x >= bmp.Width || bmp.GetPixel(x, y).A == 0)
						row[x / 8] |= (byte)(0x80 >> (x % 8));
				w.Write(row);
			}
			w.Flush();
		}
	}
}
