using System;
using System.IO;

namespace DataManager
{
	/// <summary>
	/// The header of one block of a data manager's file: a record's own data, an alternate stream
	/// of a record, or a free block. It takes HeaderSize bytes at the start of the block, and the
	/// record's data follows it.
	/// </summary>
	public class VFatRecord
	{
		[Flags]
		public enum Flags : byte
		{
			None = 0,
			Compressed = 1,
			/// <summary>With Compressed, the data is deflated by ZipLib rather than by .NET.</summary>
			ZipLib = 2,
		}

		public const int HeaderSize = 50;

		internal VFatBlockType _type;
		internal Flags _flags;
		internal int _recordUID = -1;
		internal int _recordLoc = -1;
		internal int _recordSize;
		internal int _dataSize;
		internal int _objectTypeID;
		internal int _ownerID = -1;
		internal int _streamIndex = -1;

		public VFatRecord()
		{
		}

		public VFatRecord(VFatBlockType type, int recordLoc, int recordSize)
		{
			_type = type;
			_recordLoc = recordLoc;
			_recordSize = recordSize;
		}

		public int DataLocation { get { return _recordLoc + HeaderSize; } }

		public bool IsCompressed { get { return (_flags & Flags.Compressed) != 0; } }
		public bool IsCompressedUsingZipLib { get { return IsCompressed && (_flags & Flags.ZipLib) != 0; } }
		public bool IsCompressedUsingDotNet { get { return IsCompressed && (_flags & Flags.ZipLib) == 0; } }

		internal void SetCompression(RecordCompressionEnum compression)
		{
			_flags &= ~(Flags.Compressed | Flags.ZipLib);
			if (compression == RecordCompressionEnum.DotNet)
				_flags |= Flags.Compressed;
			else if (compression == RecordCompressionEnum.ZipLib || compression == RecordCompressionEnum.Default)
				_flags |= Flags.Compressed | Flags.ZipLib;
		}

		internal VFatRecord Clone()
		{
			return (VFatRecord)MemberwiseClone();
		}

		/// <summary>Forgets the block, as when it was freed; the record keeps its UID.</summary>
		public void Reset()
		{
			_recordLoc = -1;
			_recordSize = 0;
			_dataSize = 0;
		}

		public bool ReadData(BinaryReader reader)
		{
			try
			{
				byte[] block = reader.ReadBytes(HeaderSize);
				if (block.Length != HeaderSize)
					return false;
				_type = (VFatBlockType)block[0];
				_flags = (Flags)block[1];
				_recordUID = BitConverter.ToInt32(block, 2);
				_recordSize = BitConverter.ToInt32(block, 6);
				_dataSize = BitConverter.ToInt32(block, 10);
				_objectTypeID = BitConverter.ToInt32(block, 14);
				_ownerID = BitConverter.ToInt32(block, 18);
				_streamIndex = BitConverter.ToInt32(block, 22);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public bool WriteData(BinaryWriter writer)
		{
			try
			{
				writer.Write((byte)_type);
				writer.Write((byte)_flags);
				writer.Write(_recordUID);
				writer.Write(_recordSize);
				writer.Write(_dataSize);
				writer.Write(_objectTypeID);
				writer.Write(_ownerID);
				writer.Write(_streamIndex);
				writer.Write(new byte[HeaderSize - 26]);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
