using System;
using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents the information header of a windows bitmap
	/// </summary>
	public class TitanBitmapInfoHeader
	{
		public const int SizeInBytes = 40;

		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TitanBitmapInfoHeader()
		{
			this.Planes = 1;
			this.Compression = 0;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Gets the number of bytes that appear before the start of the bitmap data.
		/// </summary>
		/// <returns>The offset.</returns>
		public uint GetBitmapDataOffset()
		{
			// Starts from the info header's own size field, so a larger header moves the data
			// offset further.
			uint offset = this.Size;

			// Bitfield compression at 16 or 32 bits adds three four-byte color masks, 12 bytes in
			// total.
			if ((this.Compression == 3) &&
				(this.BitCount >= 16))
			{
				offset += (3 * (sizeof(UInt32)));
			}

			// Each palette entry is four bytes; an 8-bit bitmap with ClrUsed 0 adds 1024 bytes,
			// giving 40 + 1024 = 1064.
			offset += (this.GetPaletteColorCount() * 4);

			return offset;
		}
		/// <summary>
		/// Gets the size of the bitmap's colormap
		/// </summary>
		/// <returns>The number of entries in the color table</returns>
		public uint GetPaletteColorCount()
		{
			uint colorCount = this.ClrUsed;
			// A ClrUsed of zero means the full palette for the bit depth; depths of 16 bits and
			// above have none.
			if (colorCount == 0)
			{
				switch (this.BitCount)
				{
					case 1:
						colorCount = 2;
						break;
					case 4:
						colorCount = 16;
						break;
					case 8:
						colorCount = 256;
						break;
					default:
						colorCount = 0;
						break;
				}
			}

			return colorCount;
		}
		/// <summary>
		/// Determines if the bitmap has a colormap, which will be
		/// true if the bits per pixel is less than 16, or if the
		/// ClrUsed value is not zero.
		/// </summary>
		public bool HasColormap()
		{
			if (this.BitCount < 16)
			{
				return true;
			}
			if (this.ClrUsed > 0)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Reads the information header from a buffer.
		/// </summary>
		/// <param name="br">A BinaryReader wrapping the data buffer.</param>
		public void Read(BinaryReader br)
		{
			// Field order and widths follow the standard 40-byte info header layout.
			this.Size = br.ReadUInt32();
			this.Width = br.ReadInt32();
			this.Height = br.ReadInt32();
			this.Planes = br.ReadUInt16();
			this.BitCount = br.ReadUInt16();
			this.Compression = br.ReadUInt32();
			this.SizeImage = br.ReadUInt32();
			this.XPelsPerMeter = br.ReadInt32();
			this.YPelsPerMeter = br.ReadInt32();
			this.ClrUsed = br.ReadUInt32();
			this.ClrImportant = br.ReadUInt32();
		}
		/// <summary>
		/// Writes the information header of a Bitmap out to a file
		/// </summary>
		/// <param name="bw">The Binary Writer wrapping the file that is being written</param>
		public void Write(BinaryWriter bw)
		{
			bw.Write(this.Size);
			bw.Write(this.Width);
			bw.Write(this.Height);
			bw.Write(this.Planes);
			bw.Write(this.BitCount);
			bw.Write(this.Compression);
			bw.Write(this.SizeImage);
			bw.Write(this.XPelsPerMeter);
			bw.Write(this.YPelsPerMeter);
			bw.Write(this.ClrUsed);
			bw.Write(this.ClrImportant);
		}
		#endregion
		#region Properties
		/// <summary>
		/// The number of Planes for the target device.
		/// </summary>
		public ushort Planes
		{
			get;
			set;
		}
		/// <summary>
		/// The compression type of the bitmap.
		/// </summary>
		public uint Compression
		{
			get;
			set;
		}
		/// <summary>
		/// The horizontal resolution of the target device expressed in pixels per meter
		/// </summary>
		public int XPelsPerMeter
		{
			get;
			set;
		}
		/// <summary>
		/// Vertical resolution of the targe device expressed as pixels per meter
		/// </summary>
		public int YPelsPerMeter
		{
			get;
			set;
		}
		/// <summary>
		/// The number of colors in the color table that are actually used by the bitmap.
		/// </summary>
		public uint ClrUsed
		{
			get;
			set;
		}
		/// <summary>
		/// Number of color indexes that are considered important for displaying the bitmap
		/// </summary>
		public uint ClrImportant
		{
			get;
			set;
		}
		public uint Size
		{
			get;
			set;
		}
		/// <summary>
		/// The number of bits for each pixel in the uncompressed bitmap.
		/// Value | Meaning
		/// 0	  | The number of bits-per-pixel is specified by the file's JPEG or PNG image.
		/// 1	  | The bitmap is monochrome, and the color table must contain two entries.
		/// 4	  | The bitmap has a maximum of 16 colors, and the color table must contain 16 entries.
		/// 8	  | The bitmap has a maximum of 256 colors, and the color table must contain 256 entries.
		/// 16	  | The bitmap has a maximum of 2^16 colors. If the Compression member of the BITMAPINFOHEADER is BI_RGB, the colors are represented in RGB format of each WORD. If the Compression member of the BITMAPINFOHEADER is BI_BITFIELDS, each WORD contains three color masks (each specified as a double word) that identify the individual bits of the WORD that correspond to the red, green, and blue components of a pixel. 
		/// 24	  | The bitmap has a maximum of 2^24 colors, and the color table is not used.
		/// 32	  | The bitmap has a maximum of 2^32 colors. If the Compression member of the BITMAPINFOHEADER is BI_RGB, the colors are represented in RGB format of each double word. If the Compression member of the BITMAPINFOHEADER is BI_BITFIELDS, each double word contains three color masks (each specified as a double word) that identify the individual bits of the double word that correspond to the red, green, and blue components of a pixel. 
		/// </summary>
		public ushort BitCount
		{
			get;
			set;
		}
		public int Height
		{
			get;
			set;
		}
		public int Width
		{
			get;
			set;
		}
		/// <summary>
		/// Size of the image in bytes, can be 0 if BI_RGB is used for compression type
		/// </summary>
		public uint SizeImage
		{
			get;
			set;
		}
		#endregion
	}
}
