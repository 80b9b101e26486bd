/*
 * Keeps a dictionary from child name to child beside the folder's ordered list, so name lookups
 * need not walk every child. The OnAdd, OnRemove and OnRename hooks keep the dictionary in step
 * with the list. The dictionary's comparer follows the case flag and is made anew whenever that
 * flag is set. After the base folder's data, the folder writes its version byte and the flag.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DataManager
{
	/// <summary>
	/// A folder that finds its children by name through an index, for folders of many records
	/// (symbols, media, cached images). Names match without regard to case unless the folder is
	/// made case sensitive.
	/// </summary>
	public class SortedDataFolder : DataFolder
	{
		private const byte _currentVersion = 1;

		private bool _isCaseSensitive;
		private Dictionary<string, DataRecord> _nameHash;

		public SortedDataFolder() : this(null, false)
		{
		}

		public SortedDataFolder(string name) : this(name, false)
		{
		}

		public SortedDataFolder(string name, bool isCaseSensitive) : base(name)
		{
			_isCaseSensitive = isCaseSensitive;
			// Makes the index with the comparer the flag picks; a new folder has no children, so
			// it starts empty.
			RebuildNameHash();
		}

		public override int ObjectTypeID { get { return (int)DataObjectType.SortedDataFolder; } }

		public bool IsCaseSensitive { get { return _isCaseSensitive; } }

		public override DataRecord GetRecord(string name)
		{
			if (_nameHash == null)
				return base.GetRecord(name);
			DataRecord rec;
			return (name != null && _nameHash.TryGetValue(name, out rec)) ? rec : null;
		}

		/// <summary>Drops the index, as while many children are renamed; lookups then walk the children.</summary>
		public void ClearNameHash()
		{
			_nameHash = null;
		}

		public void RebuildNameHash()
		{
			_nameHash = new Dictionary<string, DataRecord>(_isCaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
			foreach (DataRecord rec in this)
				AddToHash(rec);
		}

		private void AddToHash(DataRecord rec)
		{
			// A second child with the same name replaces the first in the index, so lookups return
			// the one added last.
			if (_nameHash != null && rec.Name != null)
				_nameHash[rec.Name] = rec;
		}

		private void RemoveFromHash(DataRecord rec, string name)
		{
			DataRecord found;
			// The entry goes only when it still points at this record, so taking out one of two
			// same-named children leaves the other findable.
			if (_nameHash != null && name != null && _nameHash.TryGetValue(name, out found) && found == rec)
				_nameHash.Remove(name);
		}

		protected override void OnAdd(DataRecord record)
		{
			base.OnAdd(record);
			AddToHash(record);
		}

		protected override void OnRemove(DataRecord record)
		{
			RemoveFromHash(record, record.Name);
			base.OnRemove(record);
		}

		internal override void OnRename(DataRecord record, string oldName)
		{
			RemoveFromHash(record, oldName);
			AddToHash(record);
		}

		public override bool CopyOrClone(DataRecord srcRecord, bool bCopy)
		{
			SortedDataFolder src = srcRecord as SortedDataFolder;
			if (src == null || !base.CopyOrClone(srcRecord, bCopy))
				return false;
			_isCaseSensitive = src._isCaseSensitive;
			// The comparer is fixed when the dictionary is made, so the copied flag only takes
			// effect through a rebuild.
			RebuildNameHash();
			return true;
		}

		public override bool ReadData(BinaryReader reader)
		{
			if (!base.ReadData(reader))
				return false;
			reader.ReadByte();
			_isCaseSensitive = reader.ReadBoolean();
			// Children are only UIDs at this point; they are indexed as OnAdd links them in later.
			RebuildNameHash();
			return true;
		}

		public override bool WriteData(BinaryWriter writer)
		{
			if (!base.WriteData(writer))
				return false;
			writer.Write(_currentVersion);
			writer.Write(_isCaseSensitive);
			return true;
		}
	}
}
