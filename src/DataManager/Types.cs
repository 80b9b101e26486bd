using System.IO;

namespace DataManager
{
	// kinds of data objects
	public enum DataObjectType {
		/// <summary>
		/// MaxDataObjectType is an upper bound, not a kind of object; real kinds stay below 100.
		/// </summary>
		DataRecord = 0,
		DataFolder = 1,
		DataRootFolder = 2,
		DataAltStream = 3,
		SortedDataFolder = 4,
		/// <summary>
		/// Values between 4 and 100 are left free for more kinds.
		/// </summary>
		MaxDataObjectType = 100,
	}

	// kinds of data records
	public enum DataRecordType {
		Unknown = 0,
		None = Unknown,
		RootFolder = 1,
		Folder = 2,
		File = 3,
		AltStream = 4,
		Stream = AltStream,
		Book = 5,
	}

	// record compression types
	public enum RecordCompressionEnum {
		None = 0,
		DotNet = 1,
		ZipLib = 2,
		Default = 3,
	}

	// block types in the file
	public enum VFatBlockType : byte {
		/// <summary>
		/// Stored in one byte, so values must stay within 0 to 255.
		/// </summary>
		Unknown = 0,
		Block = 1,
		SubBlock = 2,
		FreeBlock = 3,
	}

	// callbacks for reading and writing record data
	public delegate bool DataReaderDelegate( BinaryReader reader, object tag );
	/// <summary>
	/// Returning false reports that the read or write failed; the tag is passed through unchanged
	/// to the callback.
	/// </summary>
	public delegate bool DataWriterDelegate( BinaryWriter writer, object tag );
}
