using System.IO;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// The image bytes of one legacy symbol, as a board's picture action or a PC2 library stores
	/// them.
	/// </summary>
	public class TitanSymbolHelper
	{
		public SymbolHelperType Type { get; set; }

		public byte[] Buffer { get; set; }

		public bool HasData
		{
			get { return (Buffer != null) && (Buffer.Length > 0); }
		}

		/// <summary>
		/// A bitmap file made from a packed bitmap buffer: a file header in front of the buffer.
		/// </summary>
		public byte[] GetBmpBuffer()
		{
			TitanBitmapFileHeader fileHeader = new TitanBitmapFileHeader(Buffer);

			MemoryStream memStream = new MemoryStream(TitanBitmapFileHeader.SizeInBytes + Buffer.Length);
			BinaryWriter bw = new BinaryWriter(memStream);
			fileHeader.Write(bw);
			bw.Write(Buffer);
			bw.Close();

			return memStream.ToArray();
		}
	}
}
