using System;
using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents the header for a bitmap file
	/// </summary>
	public class TitanBitmapFileHeader
	{
		public const int SizeInBytes = 14;

		private uint offsetBits;
		private ushort reserved1;
		private ushort reserved2;
		private uint size;
		private ushort type;

		public uint OffsetBits
		{
			get
			{
				return this.offsetBits;
			}
			set
			{
				this.offsetBits = value;
			}
		}
		public ushort Reserved1
		{
			get
			{
				return this.reserved1;
			}
			set
			{
				this.reserved1 = value;
			}
		}
		public ushort Reserved2
		{
			get
			{
				return this.reserved2;
			}
			set
			{
				this.reserved2 = value;
			}
		}
		public uint Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}
		public ushort Type
		{
			get
			{
				return this.type;
			}
			set
			{
				this.type = value;
			}
		}
		/// <summary>
		/// A constructor that takes in a TitanBitmapItem
		/// </summary>
		/// <param name="bitmapItem">The bitmap that is getting a header</param>
		public TitanBitmapFileHeader(TitanBitmapItem bitmapItem)
		{
			// Writes the standard two-byte bitmap signature value.
			this.Type = 19778;
			// File size is the 14-byte file header, the 40-byte info header and the pixel data;
			// for 1000 data bytes this is 1054.
			this.Size = (uint)(TitanBitmapFileHeader.SizeInBytes + TitanBitmapInfoHeader.SizeInBytes + bitmapItem.Data.Length);
			this.Reserved1 = 0;
			this.Reserved2 = 0;
			// Pixel data starts after the file header and the info header plus any masks and
			// palette.
			this.OffsetBits = TitanBitmapFileHeader.SizeInBytes + bitmapItem.LocalInfo.GetBitmapDataOffset();
		}
		/// <summary>
		/// A constructor that takes in an array of bytes (the buffer of the bitmap)
		/// </summary>
		/// <param name="buffer">The array of bytes that represents the bitmap</param>
		public TitanBitmapFileHeader(byte[] buffer)
		{
			// This buffer must start with an info header, since the header is read from its front
			// to find the data offset.
			MemoryStream stream = new MemoryStream(buffer);
			BinaryReader br = new BinaryReader(stream);
			TitanBitmapInfoHeader tempInfo = new TitanBitmapInfoHeader();
			tempInfo.Read(br);
			br.Close();
			stream.Close();

			this.Type = 19778;
			this.Size = (uint)(TitanBitmapFileHeader.SizeInBytes + buffer.Length);
			this.Reserved1 = 0;
			this.Reserved2 = 0;
			this.OffsetBits = TitanBitmapFileHeader.SizeInBytes + tempInfo.GetBitmapDataOffset();
		}
		/// <summary>
		/// Writes the header out to a file
		/// </summary>
		/// <param name="bw">The BinaryWriter wrapping the file that is going to be written</param>
		public void Write(BinaryWriter bw)
		{
			bw.Write(this.Type);
			bw.Write(this.Size);
			bw.Write(this.Reserved1);
			bw.Write(this.Reserved2);
			bw.Write(this.OffsetBits);
		}
	}
}
