using DataManager;

namespace ProjectSys {
    /// <summary>
    /// The record carries only a version byte of its own after the base record data.
    /// </summary>
    public class MpsTable : MpsRecord {
        private const byte _currentVersion = 1;

        public override int ObjectTypeID { get { return (int)MpsObjectType.Table; } }

        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy) {
            // Make sure we are trying to copy the same type of data, just not
            // the basic data type or a folder.
            if (srcRecord is MpsTable == false) {
                return false;
            }

            // Copy the basic record
            if (base.CopyOrClone(srcRecord, bCopy) == false) {
                return false;
            }

            return true;
        }
//=============================================================================================
        public override bool ReadData(System.IO.BinaryReader reader) {
            if (base.ReadData(reader) == false) {
                return false;
            }

            // Load the version
            reader.ReadByte();

            return true;
        }
//=============================================================================================
        public override bool WriteData(System.IO.BinaryWriter writer) {
            if (base.WriteData(writer) == false) {
                return false;
            }

            // Save the current version
            writer.Write(_currentVersion);

            return true;
        }
//==[]=========================================================================================
    }
}
