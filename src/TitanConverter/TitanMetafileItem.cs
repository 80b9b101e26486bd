using PelteMex.Core;
using System;
using System.IO;
using System.Windows.Forms;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// This class represents a metafile item.
	/// </summary>
	public class TitanMetafileItem : TitanItem
	{
		public ushort ID
		{
			get;
			set;
		}
		public byte[] Data
		{
			get;
			set;
		}
		/// <summary>
		/// Reads in data from a Titan Metafile item
		/// </summary>
		/// <param name="br">The Binary reader that is wrapping the metafile data</param>
		/// <param name="version">The version of the datafile</param>
		public override void Read(BinaryReader br, short version)
		{
			this.Read(br, version, false);
			int length = br.ReadInt32();
			if (length > 0)
			{
				Data = br.ReadBytes(length);
			}
			// For an enhanced metafile the size field at byte offset 48 is overwritten with the
			// actual stored length when they differ; 52 bytes are needed to hold that four-byte
			// field.
			if (Data != null && Data.Length >= 52 && MetafileHelper.IsEnhancedMetafile(Data))
			{
				int dataLength = (int)(BitConverter.ToUInt32(Data, 48));
				if (dataLength != length)
				{
					byte[] correctData = BitConverter.GetBytes((uint)length);
					Array.Copy(correctData, 0, Data, 48, 4);
					if ((int)BitConverter.ToUInt32(Data, 48) != length)
					{
						throw new Exception("Bad metafile data");
					}
				}
			}
			// The ID follows the data in every version.
			this.ID = br.ReadUInt16();
		}
		/// <summary>
		/// Writes a Titan Metafile item into a datafile
		/// </summary>
		/// <param name="bw">The Binary writer that is wrapping a datafile</param>
		/// <param name="version">The version of the datafile</param>
		public override void Write(BinaryWriter bw, short version)
		{
			bw.Write(3);
			base.Write(bw, version, false);
			if (this.Data == null)
			{
				// A zero length is written when there is no data, which Read turns back into null
				// data.
				bw.Write(0);
			}
			else
			{
				bw.Write(this.Data.Length);
				bw.Write(this.Data);
			}
			bw.Write(this.ID);
		}
	}
}
