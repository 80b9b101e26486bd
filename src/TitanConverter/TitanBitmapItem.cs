using System;
using System.IO;
using System.Drawing;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a bitmap item.
	/// </summary>
	public class TitanBitmapItem : TitanItem
	{
		#region Properties
		/// <summary>
		/// The ID of the bitmap as stored in Inference.
		/// </summary>
		public ushort ID
		{
			get;
			set;
		}
		/// <summary>
		/// An array of bytes that contains the bitmap 
		/// </summary>
		public byte[] Data
		{
			get;
			set;
		}
		/// <summary>
		/// Where the local info for an 8 bit bitmap would live.
		/// </summary>
		public TitanBitmapInfoHeader LocalInfo
		{
			get;
			set;
		}
		#endregion
		#region Methods
		/// <summary>
		/// Overrides the parent's Read method, this method reads from
		/// a Titan Datafile
		/// </summary>
		/// <param name="br">The Binary reader that is wrapping the data buffer</param>
		/// <param name="version">The version of the datafile</param>
		public override void Read(BinaryReader br, short version)
		{
			this.Read(br, version, true);
			int dataLen = br.ReadInt32();
			if (dataLen > 0)
			{
				// Any non-empty bitmap must be at least as long as the 40-byte info header that is
				// read first.
				if (dataLen < TitanBitmapInfoHeader.SizeInBytes)
				{
					throw new Exception("Bad bitmap data");
				}
				this.LocalInfo = new TitanBitmapInfoHeader();
				this.LocalInfo.Read(br);
				// subtract the size of the titanbitmapinfoheader
				// that was read in from the total data length
				dataLen -= TitanBitmapInfoHeader.SizeInBytes;
				this.Data = br.ReadBytes(dataLen);
			}
			// The bitmap ID is stored only from version 115 on.
			if (version >= 115)
			{
				this.ID = br.ReadUInt16();
			}
		}

		/// <summary>
		/// Overrides the parent's Write method, this method writes out 
		/// a Titan Bitmap object to a datafile
		/// </summary>
		/// <param name="bw">The Binary writer that is wrapping the datafile</param>
		/// <param name="version">The version of the datafile</param>
		public override void Write(BinaryWriter bw, short version)
		{
			bw.Write(0);
			base.Write(bw, version, true);
			// If either part is missing a zero length is written, so the bitmap reads back empty.
			if ((this.Data == null) || (this.LocalInfo == null))
			{
				bw.Write(0);
			}
			else
			{
				// The stored length counts the 40-byte header as well as the data, matching the
				// subtraction in Read.
				bw.Write(TitanBitmapInfoHeader.SizeInBytes + this.Data.Length);
				this.LocalInfo.Write(bw);
				bw.Write(this.Data);
			}
			if (version >= 115)
			{
				bw.Write(this.ID);
			}
		}
		/// <summary>
		/// Gets the bitmap data as an array of bytes.
		/// </summary>
		/// <returns>An array of bytes</returns>
		public byte[] GetBmpBuffer()
		{
			TitanBitmapFileHeader fileHeader = new TitanBitmapFileHeader(this);

			// Data and LocalInfo must both be set; the buffer is sized exactly as the file header,
			// info header and data.
			byte[] buffer = new byte[TitanBitmapFileHeader.SizeInBytes + TitanBitmapInfoHeader.SizeInBytes + this.Data.Length];
			MemoryStream memStream = new MemoryStream(buffer);
			BinaryWriter bw = new BinaryWriter(memStream);

			fileHeader.Write(bw);
			this.LocalInfo.Write(bw);
			bw.Write(this.Data);

			bw.Close();
			memStream.Close();

			return buffer;
		}
		#endregion
	}
}
