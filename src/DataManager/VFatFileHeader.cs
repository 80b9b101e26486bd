using System.IO;

namespace DataManager
{
	/// <summary>
	/// The header at the start of a data manager's file: a signature, the format version and the
	/// counter from which record UIDs are handed out.
	/// </summary>
	public class VFatFileHeader
	{
		private const int Signature = 0x54414656;	// "VFAT"
		private const int CurrentVersion = 1;
		private const int CounterOffset = 8;

		private uint _recordCounter;

		/// <summary>The UID last handed out; a new record takes the one after it.</summary>
		public int NextRecordUID { get { return (int)_recordCounter; } }

		public void Reset()
		{
			_recordCounter = 0;
		}

		public virtual bool ReadData(BinaryReader reader)
		{
			try
			{
				if (reader.ReadInt32() != Signature || reader.ReadInt32() > CurrentVersion)
					return false;
				_recordCounter = reader.ReadUInt32();
				reader.ReadInt32();	// reserved
				return true;
			}
			catch
			{
				return false;
			}
		}

		public virtual bool WriteData(BinaryWriter writer)
		{
			try
			{
				writer.Write(Signature);
				writer.Write(CurrentVersion);
				writer.Write(_recordCounter);
				writer.Write(0);
				writer.Flush();
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>Counts one more record and writes the counter into the header at headerLoc.</summary>
		public bool IncrementRecordCounter(BinaryWriter writer, uint headerLoc)
		{
			_recordCounter++;
			if (writer == null)
				return false;
			try
			{
				writer.BaseStream.Seek(headerLoc + CounterOffset, SeekOrigin.Begin);
				writer.Write(_recordCounter);
				writer.Flush();
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
