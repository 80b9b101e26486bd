using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace DataManager
{
	/// <summary>
	/// A named record of a data manager's file. It keeps its own data (ReadData/WriteData), can
	/// stand in more than one folder, and owns numbered alternate streams for bulk data such as
	/// images. A record reaches its data manager through its first parent folder.
	/// </summary>
	public class DataRecord
	{
		public enum SaveRecurseType
		{
			/// <summary>Only the record itself.</summary>
			None,
			/// <summary>The record and, for a folder, everything below it.</summary>
			All,
		}

		private const byte _currentVersion = 1;

		private string _name;
		internal VFatRecord _vfat = new VFatRecord();
		private readonly List<DataFolder> _parentFolders = new List<DataFolder>();
		private readonly AltStreamCollection _altStreams = new AltStreamCollection();

		public DataRecord()
		{
		}

		public DataRecord(string name)
		{
			_name = name;
		}

		#region Properties

		public string Name { get { return _name; } }
		public int RecordID { get { return _vfat._recordUID; } }
		public int RecordLocation { get { return _vfat._recordLoc; } }
		public int RecordSize { get { return _vfat._recordSize; } }
		/// <summary>The record that owns this one, for an alternate stream; otherwise -1.</summary>
		public int OwnerID { get { return _vfat._ownerID; } }

		public virtual int ObjectTypeID { get { return (int)DataObjectType.DataRecord; } }
		public virtual DataRecordType RecordType { get { return DataRecordType.File; } }
		public bool IsFolder { get { return this is DataFolder; } }

		public virtual DataManager DataManager
		{
			get
			{
				DataFolder parent = FirstParent;
				return (parent != null) ? parent.DataManager : null;
			}
		}

		public List<DataFolder> ParentFolders { get { return _parentFolders; } }
		public DataFolder FirstParent { get { return (_parentFolders.Count > 0) ? _parentFolders[0] : null; } }

		public AltStreamCollection AltStreams { get { return _altStreams; } }
		public int AltStreamCount { get { return _altStreams.Count; } }

		/// <summary>A record in several folders is a shortcut in all of them but its first.</summary>
		public bool IsShortcut(DataFolder folder)
		{
			return folder != null && _parentFolders.Contains(folder) && FirstParent != folder;
		}

		#endregion

		#region Persistence

		public virtual bool ReadData(BinaryReader reader)
		{
			reader.ReadByte();
			_name = reader.ReadString();
			return true;
		}

		public virtual bool WriteData(BinaryWriter writer)
		{
			writer.Write(_currentVersion);
			writer.Write(_name ?? "");
			return true;
		}

		/// <summary>Called once every record of the file is loaded and placed in its folders.</summary>
		internal virtual void OnLoad()
		{
		}

		/// <summary>Writes the record's own data to its file. A record outside a file can't be saved.</summary>
		public virtual bool Save()
		{
			DataManager manager = DataManager;
			if (manager == null)
				return false;
			_vfat._type = VFatBlockType.Block;
			_vfat._objectTypeID = ObjectTypeID;
			return manager.InternalSaveRecord(_vfat, this, null, null);
		}

		public virtual bool SaveAll(SaveRecurseType recurseType)
		{
			return Save();
		}

		internal bool InternalSetHeaderOnLoad(VFatRecord vfatRec)
		{
			if (vfatRec == null)
				return false;
			_vfat = vfatRec.Clone();
			return true;
		}

		internal void InternalAddAltStreamOnLoad(InternalAltStreamRec stream)
		{
			stream._owner = this;
			int index = stream._vfat._streamIndex;
			if (index < 0)
				index = _altStreams.Count;
			while (_altStreams.Count <= index)
				_altStreams.Add(null);
			_altStreams[index] = stream;
		}

		#endregion

		#region Copy, rename, move, delete

		public virtual bool CopyOrClone(DataRecord srcRecord, bool bCopy)
		{
			if (srcRecord == null)
				return false;
			_name = srcRecord._name;
			return true;
		}

		/// <summary>A copy (or clone) of this record that stands in no folder and has no streams.</summary>
		public DataRecord NewCopyOrClone(bool isCopy)
		{
			DataRecord rec = (DataRecord)Activator.CreateInstance(GetType(), true);
			return rec.CopyOrClone(this, isCopy) ? rec : null;
		}

		/// <summary>Copies this record, with its streams and, for a folder, its contents, into folder.</summary>
		public DataRecord CopyTo(DataFolder folder)
		{
			if (folder == null)
				return null;
			DataRecord rec = NewCopyOrClone(true);
			if (rec == null || folder.Add(rec) == null)
				return null;
			for (int i = 0; i < _altStreams.Count; i++)
			{
				if (_altStreams[i] != null && rec.DataManager != null)
					rec.CopyAltStream(_altStreams[i], i);
			}
			DataFolder srcFolder = this as DataFolder;
			if (srcFolder != null)
			{
				foreach (DataRecord child in srcFolder.GetContents(false))
					child.CopyTo((DataFolder)rec);
			}
			return rec;
		}

		public bool Rename(string name)
		{
			if (string.IsNullOrEmpty(name))
				return false;
			string oldName = _name;
			_name = name;
			foreach (DataFolder parent in _parentFolders)
				parent.OnRename(this, oldName);
			if (RecordID >= 0)
				Save();
			return true;
		}

		/// <summary>Moves the record out of its first folder into folder.</summary>
		public bool MoveTo(DataFolder folder)
		{
			if (folder == null)
				return false;
			DataFolder oldParent = FirstParent;
			if (oldParent == folder)
				return true;
			if (oldParent != null)
				oldParent.InternalRemove(this);
			return folder.Add(this) != null;
		}

		public bool RemoveFrom(DataFolder folder)
		{
			return RemoveFrom(folder, true);
		}

		/// <summary>Takes the record out of folder; a record left in no folder is deleted when deleteOrphan is set.</summary>
		public bool RemoveFrom(DataFolder folder, bool deleteOrphan)
		{
			if (folder == null || !_parentFolders.Contains(folder))
				return false;
			DataManager manager = DataManager;
			folder.InternalRemove(this);
			if (deleteOrphan && _parentFolders.Count == 0)
				return InternalDelete(manager);
			return true;
		}

		/// <summary>Takes the record out of every folder and frees it and its streams in the file.</summary>
		public virtual bool Delete()
		{
			DataManager manager = DataManager;
			foreach (DataFolder parent in _parentFolders.ToArray())
				parent.InternalRemove(this);
			return InternalDelete(manager);
		}

		internal virtual bool InternalDelete(DataManager manager)
		{
			bool success = true;
			foreach (AltStream stream in _altStreams)
			{
				if (stream != null && manager != null && stream.RecordID >= 0)
					success &= manager.InternalRemoveRecord(stream._vfat, stream);
			}
			_altStreams.Clear();
			if (manager != null && RecordID >= 0)
				success &= manager.InternalRemoveRecord(_vfat, this);
			_vfat._recordUID = -1;
			return success;
		}

		internal void InternalAddParent(DataFolder folder)
		{
			if (!_parentFolders.Contains(folder))
				_parentFolders.Add(folder);
		}

		internal void InternalRemoveParent(DataFolder folder)
		{
			_parentFolders.Remove(folder);
		}

		#endregion

		#region Paths

		/// <summary>The path of a record from its manager's default folder, such as "\Activity\Page 1".</summary>
		public string GetFullPathName()
		{
			DataManager manager = DataManager;
			DataFolder stop = (manager != null) ? manager.DefaultFolder : null;
			List<string> names = new List<string>();
			for (DataRecord cur = this; cur != null && cur != stop && cur.FirstParent != null; cur = cur.FirstParent)
				names.Insert(0, cur.Name);
			return "\\" + string.Join("\\", names.ToArray());
		}

		/// <summary>The path of a record as seen from folder, with ".." for each step up.</summary>
		public string GetRelativePathName(DataFolder folder)
		{
			if (folder == null)
				return GetFullPathName();
			List<DataRecord> recChain = new List<DataRecord>();
			for (DataRecord cur = this; cur != null; cur = cur.FirstParent)
				recChain.Insert(0, cur);
			List<DataRecord> folderChain = new List<DataRecord>();
			for (DataRecord cur = folder; cur != null; cur = cur.FirstParent)
				folderChain.Insert(0, cur);
			int common = 0;
			while (common < recChain.Count && common < folderChain.Count && recChain[common] == folderChain[common])
				common++;
			if (common == 0)
				return GetFullPathName();
			StringBuilder path = new StringBuilder();
			for (int i = common; i < folderChain.Count; i++)
				path.Append(DataFolder.PARENT_DIR_DOUBLEDOT).Append('\\');
			for (int i = common; i < recChain.Count; i++)
				path.Append(recChain[i].Name).Append('\\');
			return (path.Length > 0) ? path.ToString(0, path.Length - 1) : ".";
		}

		#endregion

		#region Alternate streams

		public AltStream GetAltStream(int index)
		{
			return (index >= 0 && index < _altStreams.Count) ? _altStreams[index] : null;
		}

		private InternalAltStreamRec PrepareAltStream(int index, RecordCompressionEnum compression)
		{
			if (index < 0 || DataManager == null)
				return null;
			if (RecordID < 0 && !Save())
				return null;
			InternalAltStreamRec stream = GetAltStream(index) as InternalAltStreamRec;
			if (stream == null)
			{
				stream = new InternalAltStreamRec();
				stream._owner = this;
				while (_altStreams.Count <= index)
					_altStreams.Add(null);
				_altStreams[index] = stream;
			}
			stream._vfat._type = VFatBlockType.SubBlock;
			stream._vfat._objectTypeID = stream.ObjectTypeID;
			stream._vfat._ownerID = RecordID;
			stream._vfat._streamIndex = index;
			stream._vfat.SetCompression(compression);
			return stream;
		}

		/// <summary>Writes stream index with what writer writes; index AltStreamCount adds a stream.</summary>
		public bool SaveSpecificAltStream(int index, DataWriterDelegate writer, object tag, RecordCompressionEnum compression)
		{
			InternalAltStreamRec stream = PrepareAltStream(index, compression);
			return stream != null && DataManager.InternalSaveRecord(stream._vfat, stream, writer, tag);
		}

		/// <summary>Writes stream index with the bytes of a file, as they are.</summary>
		public bool SaveSpecificAltStream(int index, string fileName, RecordCompressionEnum compression)
		{
			InternalAltStreamRec stream = PrepareAltStream(index, compression);
			return stream != null && DataManager.InternalSaveRecord(stream._vfat, stream, fileName);
		}

		/// <summary>Frees stream index; the streams after it move down one.</summary>
		public bool RemoveAltStream(int index)
		{
			AltStream stream = GetAltStream(index);
			if (stream == null)
				return false;
			DataManager manager = DataManager;
			if (manager != null && stream.RecordID >= 0 && !manager.InternalRemoveRecord(stream._vfat, stream))
				return false;
			_altStreams.RemoveAt(index);
			for (int i = index; i < _altStreams.Count; i++)
			{
				AltStream later = _altStreams[i];
				if (later == null)
					continue;
				later._vfat._streamIndex = i;
				if (manager != null && later.RecordID >= 0)
					manager.InternalSaveRecordHeader(later._vfat);
			}
			return true;
		}

		/// <summary>Adds a copy of another record's stream, from this file or another, as a new stream.</summary>
		public int AddAltStream(AltStream source)
		{
			int index = _altStreams.Count;
			return CopyAltStream(source, index) ? index : -1;
		}

		private bool CopyAltStream(AltStream source, int index)
		{
			DataManager fromManager = (source != null) ? source.DataManager : null;
			if (fromManager == null)
				return false;
			InternalAltStreamRec stream = PrepareAltStream(index, RecordCompressionEnum.None);
			if (stream == null)
				return false;
			stream._vfat._flags = source._vfat._flags;
			return fromManager.InternalCopyAltStream(source._vfat, DataManager, stream._vfat, stream);
		}

		public class AltStreamCollection : List<AltStream>
		{
		}

		/// <summary>One numbered stream of bulk data owned by a record.</summary>
		public class AltStream : DataRecord
		{
			internal DataRecord _owner;

			public override int ObjectTypeID { get { return (int)DataObjectType.DataAltStream; } }
			public override DataRecordType RecordType { get { return DataRecordType.AltStream; } }
			public override DataManager DataManager { get { return (_owner != null) ? _owner.DataManager : null; } }

			public DataRecord Owner { get { return _owner; } }
			public int DataLocation { get { return _vfat.DataLocation; } }
			public int DataLength { get { return _vfat._dataSize; } }

			/// <summary>Reads the stream through reader; the reader sees the stream's data alone.</summary>
			public bool Load(DataReaderDelegate reader, object tag)
			{
				DataManager manager = DataManager;
				return reader != null && manager != null && manager.InternalLoadRecord(_vfat, this, reader, tag);
			}

			public byte[] LoadBytes()
			{
				byte[] bytes = null;
				Load(delegate(BinaryReader r, object tag) {
					bytes = r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position));
					return true;
				}, null);
				return bytes;
			}

			/// <summary>Writes the stream's data, as it is stored, to a file.</summary>
			public bool Export(string fileName)
			{
				DataManager manager = DataManager;
				return manager != null && manager.InternalExportRecord(_vfat, this, fileName);
			}

			public Image LoadImage()
			{
				byte[] bytes = LoadBytes();
				if (bytes == null || bytes.Length == 0)
					return null;
				try
				{
					// The image keeps reading its stream, so the stream stays open with it.
					return Image.FromStream(new MemoryStream(bytes));
				}
				catch
				{
					return null;
				}
			}

			public Bitmap LoadBitmap()
			{
				Image img = LoadImage();
				if (img == null)
					return null;
				Bitmap bmp = img as Bitmap;
				if (bmp != null)
					return bmp;
				bmp = new Bitmap(img);
				img.Dispose();
				return bmp;
			}

			// A stream's data is what its writer wrote; it has no record data of its own.
			public override bool ReadData(BinaryReader reader) { return true; }
			public override bool WriteData(BinaryWriter writer) { return true; }
			public override bool Save() { return false; }
		}

		/// <summary>The stream record as the data manager makes it when it loads a file.</summary>
		public class InternalAltStreamRec : AltStream
		{
		}

		#endregion
	}
}
