using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DataManager
{
	/// <summary>
	/// A record that holds other records in order. Its own data lists the UIDs of its children,
	/// which the data manager links up once the whole file is loaded. Paths name records folder by
	/// folder, split by '\' or '/'; one that starts with a separator starts at the manager's
	/// default folder, and ".." steps up to the parent.
	/// </summary>
	public class DataFolder : DataRecord, IEnumerable<DataRecord>
	{
		public const string PARENT_DIR_DOUBLEDOT = "..";
		private static readonly char[] PathSeparators = { '\\', '/' };
		private static readonly char[] InvalidNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

		private const byte _currentVersion = 1;

		private readonly List<DataRecord> _children = new List<DataRecord>();
		private List<int> _loadedChildIDs;

		public DataFolder()
		{
		}

		public DataFolder(string name) : base(name)
		{
		}

		public override int ObjectTypeID { get { return (int)DataObjectType.DataFolder; } }
		public override DataRecordType RecordType { get { return DataRecordType.Folder; } }

		public int Count { get { return _children.Count; } }

		/// <summary>The child at index, or null past either end.</summary>
		public DataRecord this[int index]
		{
			get { return (index >= 0 && index < _children.Count) ? _children[index] : null; }
		}

		public IEnumerator<DataRecord> GetEnumerator()
		{
			return _children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerable<DataRecord> FileCollection
		{
			get
			{
				foreach (DataRecord rec in _children.ToArray())
					if (!rec.IsFolder) yield return rec;
			}
		}

		public IEnumerable<DataFolder> FolderCollection
		{
			get
			{
				foreach (DataRecord rec in _children.ToArray())
					if (rec.IsFolder) yield return (DataFolder)rec;
			}
		}

		#region Finding records

		public virtual DataRecord GetRecord(string name)
		{
			foreach (DataRecord rec in _children)
				if (string.Equals(rec.Name, name, StringComparison.OrdinalIgnoreCase)) return rec;
			return null;
		}

		public bool Contains(string name)
		{
			return GetRecord(name) != null;
		}

		/// <summary>The record with this UID at any depth below this folder.</summary>
		public DataRecord GetRecord(int recordID)
		{
			foreach (DataRecord rec in _children)
			{
				if (rec.RecordID == recordID)
					return rec;
			}
			foreach (DataFolder folder in FolderCollection)
			{
				DataRecord rec = folder.GetRecord(recordID);
				if (rec != null)
					return rec;
			}
			return null;
		}

		public DataFolder GetFolder(string name)
		{
			return GetRecord(name) as DataFolder;
		}

		public List<DataFolder> GetFolders(bool recurse)
		{
			List<DataFolder> list = new List<DataFolder>();
			foreach (DataFolder folder in FolderCollection)
			{
				list.Add(folder);
				if (recurse) list.AddRange(folder.GetFolders(true));
			}
			return list;
		}

		public List<DataRecord> GetContents(bool recurse)
		{
			List<DataRecord> list = new List<DataRecord>();
			foreach (DataRecord rec in _children)
			{
				list.Add(rec);
				if (recurse && rec.IsFolder) list.AddRange(((DataFolder)rec).GetContents(true));
			}
			return list;
		}

		public DataRecord GetRecordRelative(string path)
		{
			if (path == null)
				return null;
			DataRecord cur = this;
			if (path.Length > 0 && Array.IndexOf(PathSeparators, path[0]) >= 0)
			{
				DataManager manager = DataManager;
				cur = (manager != null && manager.DefaultFolder != null) ? manager.DefaultFolder : Top();
			}
			foreach (string part in path.Split(PathSeparators, StringSplitOptions.RemoveEmptyEntries))
			{
				if (part == ".")
					continue;
				DataFolder folder = cur as DataFolder;
				if (folder == null)
					return null;
				if (part == PARENT_DIR_DOUBLEDOT)
					cur = folder.FirstParent ?? folder;
				else if ((cur = folder.GetRecord(part)) == null)
					return null;
			}
			return cur;
		}

		private DataFolder Top()
		{
			DataFolder top = this;
			while (top.FirstParent != null)
				top = top.FirstParent;
			return top;
		}

		#endregion

		#region Names

		public string GenerateUniqueName(string name)
		{
			return GenerateUniqueName(name, false);
		}

		/// <summary>name itself when no child has it (unless alwaysNumber), else "name 2", "name 3"...</summary>
		public string GenerateUniqueName(string name, bool alwaysNumber)
		{
			if (string.IsNullOrEmpty(name))
				name = "Untitled";
			if (!alwaysNumber && GetRecord(name) == null)
				return name;
			for (int i = 2; ; i++)
			{
				string candidate = name + " " + i;
				if (GetRecord(candidate) == null)
					return candidate;
			}
		}

		/// <summary>
		/// Checks a name for a child: not empty, no longer than maxLength (when that is not
		/// negative), none of \ / : * ? " &lt; &gt; |, and not the name of another child than
		/// recordID. errPos is the index of the first bad character, or -1.
		/// </summary>
		public bool ValidateName(string name, int recordID, string friendlyName, int maxLength, out string errMsg, out int errPos)
		{
			errMsg = null;
			errPos = -1;
			string what = string.IsNullOrEmpty(friendlyName) ? "record" : friendlyName;
			if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
			{
				errMsg = "The " + what + " name can't be empty.";
				return false;
			}
			if (maxLength >= 0 && name.Length > maxLength)
			{
				errPos = maxLength;
				errMsg = "The " + what + " name can't be longer than " + maxLength + " characters.";
				return false;
			}
			errPos = name.IndexOfAny(InvalidNameChars);
			if (errPos >= 0)
			{
				errMsg = "The " + what + " name can't hold the character '" + name[errPos] + "'.";
				return false;
			}
			DataRecord other = GetRecord(name);
			if (other != null && (recordID < 0 || other.RecordID != recordID))
			{
				errMsg = "There already is a " + what + " named \"" + name + "\" here.";
				return false;
			}
			return true;
		}

		internal virtual void OnRename(DataRecord record, string oldName)
		{
		}

		#endregion

		#region Adding, ordering, removing

		/// <summary>Adds a record at the end and saves both, when this folder is in a file. Returns the record, or null.</summary>
		public DataRecord Add(DataRecord record)
		{
			if (record == null)
				return null;
			if (record.ParentFolders.Contains(this))
				return record;
			OnAdd(record);
			if (!record.ParentFolders.Contains(this))
				return null;
			if (DataManager != null)
			{
				if (record.RecordID < 0)
					record.SaveAll(SaveRecurseType.All);
				Save();
			}
			return record;
		}

		/// <summary>Adds a record just after afterRecord (first when that is null).</summary>
		public DataRecord Insert(DataRecord record, DataRecord afterRecord)
		{
			if (Add(record) == null)
				return null;
			SetOrderOf(record, afterRecord);
			return record;
		}

		/// <summary>Moves a child to just after afterRecord, or to the front when that is null.</summary>
		public bool SetOrderOf(DataRecord record, DataRecord afterRecord)
		{
			if (record == null || record == afterRecord || !_children.Remove(record))
				return false;
			int index = (afterRecord == null) ? 0 : _children.IndexOf(afterRecord) + 1;
			_children.Insert(index, record);
			if (RecordID >= 0)
				Save();
			return true;
		}

		/// <summary>Takes a child out; one left in no folder is deleted.</summary>
		public bool Remove(DataRecord record)
		{
			return record != null && record.RemoveFrom(this);
		}

		/// <summary>Puts the record in the folder; overrides run their own work around this.</summary>
		protected virtual void OnAdd(DataRecord record)
		{
			_children.Add(record);
			record.InternalAddParent(this);
		}

		/// <summary>Takes the record out of the folder; overrides run their own work around this.</summary>
		protected virtual void OnRemove(DataRecord record)
		{
			_children.Remove(record);
			record.InternalRemoveParent(this);
		}

		internal void InternalRemove(DataRecord record)
		{
			OnRemove(record);
			if (RecordID >= 0)
				Save();
		}

		#endregion

		#region Persistence

		public override bool SaveAll(SaveRecurseType recurseType)
		{
			bool success = true;
			if (recurseType == SaveRecurseType.All)
			{
				foreach (DataRecord rec in _children.ToArray())
					success &= rec.SaveAll(recurseType);
			}
			return Save() && success;
		}

		/// <summary>Deletes the folder, and the children that stand in no other folder.</summary>
		internal override bool InternalDelete(DataManager manager)
		{
			bool success = true;
			foreach (DataRecord rec in _children.ToArray())
			{
				OnRemove(rec);
				if (rec.ParentFolders.Count == 0)
					success &= rec.InternalDelete(manager);
			}
			return base.InternalDelete(manager) && success;
		}

		public override bool CopyOrClone(DataRecord srcRecord, bool bCopy)
		{
			return srcRecord is DataFolder && base.CopyOrClone(srcRecord, bCopy);
		}

		public override bool ReadData(BinaryReader reader)
		{
			if (!base.ReadData(reader))
				return false;
			reader.ReadByte();
			int count = reader.ReadInt32();
			if (count < 0)
				return false;
			_loadedChildIDs = new List<int>(count);
			for (int i = 0; i < count; i++)
				_loadedChildIDs.Add(reader.ReadInt32());
			return true;
		}

		public override bool WriteData(BinaryWriter writer)
		{
			if (!base.WriteData(writer))
				return false;
			writer.Write(_currentVersion);
			List<int> ids = new List<int>(_children.Count);
			foreach (DataRecord rec in _children)
				if (rec.RecordID >= 0) ids.Add(rec.RecordID);
			writer.Write(ids.Count);
			foreach (int id in ids)
				writer.Write(id);
			return true;
		}

		/// <summary>Links the children listed in the folder's data, once the whole file is loaded.</summary>
		internal void InternalResolveLoad(DataManager manager, bool validateLoad)
		{
			if (_loadedChildIDs == null)
				return;
			bool missing = false;
			foreach (int id in _loadedChildIDs)
			{
				DataRecord rec = manager.GetRecord(id);
				if (rec == null || rec.RecordType == DataRecordType.AltStream || rec.RecordType == DataRecordType.RootFolder)
					missing = true;
				else if (!rec.ParentFolders.Contains(this))
					OnAdd(rec);
			}
			_loadedChildIDs = null;
			if (missing && validateLoad)
				Save();
		}

		#endregion
	}
}
