using System.Collections.Generic;
using System.IO;

using DataManager;

namespace ProjectSys
{
    /// <summary>
    /// A folder a project keeps for itself beside its pages, such as its Macros folder. When a
    /// project is imported its system folders merge into those of the same kind.
    /// </summary>
    public class MpsSystemFolder : MpsFolder
    {
        private const byte _currentVersion = 1;

        public MpsSystemFolder()
        {
        }

        public MpsSystemFolder(SysFolderType folderType, string name) : base(name)
        {
            FolderType = folderType;
        }

        public override int ObjectTypeID { get { return (int)MpsObjectType.SystemFolder; } }

        public SysFolderType FolderType { get; private set; }

        /// <summary>
        /// Copies into destFolder each record whose name it does not hold yet; importedRecords
        /// lists the copies made.
        /// </summary>
        public bool CopyContentsTo(MpsSystemFolder destFolder, out DataRecord[] importedRecords)
        {
            List<DataRecord> copies = new List<DataRecord>();
            importedRecords = null;
            if (destFolder == null)
                return false;
            bool success = true;
            foreach (DataRecord rec in GetContents(false))
            {
                if (destFolder.GetRecord(rec.Name) != null)
                    continue;
                DataRecord copy = rec.CopyTo(destFolder);
                if (copy == null)
                    success = false;
                else
                    copies.Add(copy);
            }
            importedRecords = copies.ToArray();
            return success;
        }

        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy)
        {
            MpsSystemFolder src = srcRecord as MpsSystemFolder;
            if (src == null || !base.CopyOrClone(srcRecord, bCopy))
                return false;
            FolderType = src.FolderType;
            return true;
        }

        public override bool ReadData(BinaryReader reader)
        {
            if (!base.ReadData(reader))
                return false;
            reader.ReadByte();
            FolderType = (SysFolderType)reader.ReadInt32();
            return true;
        }

        public override bool WriteData(BinaryWriter writer)
        {
            if (!base.WriteData(writer))
                return false;
            writer.Write(_currentVersion);
            writer.Write((int)FolderType);
            return true;
        }
    }
}
