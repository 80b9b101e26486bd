/*
 * Base record for project data. After the base record's data it writes a version byte, which
 * ReadData reads back and discards to keep the stream aligned. It also provides the static XML
 * helpers used by derived types: LoadXml parses a stream and hands the root element to a loader
 * delegate, and SaveXml runs a saver delegate over a writer on the stream. LoadXmlStream and
 * SaveXmlStream apply the same helpers to numbered alternate streams. The dump helpers copy stream
 * or XML content to a file.
 */
using System.IO;
using System.Xml;
using System.Xml.XPath;


using DataManager;
using PelteMex.Core;

namespace ProjectSys {
    public class MpsRecord : DataRecord {
        private const byte _currentVersion = 1;

        public MpsRecord() {
        }

        public MpsRecord(string name) : base(name) {
        }

        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy) {
            // Make sure we are trying to copy the same type of data, just not
            // the basic data type or a folder.
            if (srcRecord is MpsRecord == false) {
                return false;
            }

            // Copy the basic record
            if (base.CopyOrClone(srcRecord, bCopy) == false) {
                return false;
            }

            return true;
        }

        public override bool ReadData(BinaryReader reader) {
            // The version byte is read even though its value is unused; skipping it would shift
            // every derived type's data by one byte.
            if (base.ReadData(reader) == false) {
                return false;
            }

            // Load the version
            reader.ReadByte();

            return true;
        }

        public override bool WriteData(BinaryWriter writer) {
            if (base.WriteData(writer) == false) {
                return false;
            }

            // Save the current version
            writer.Write(_currentVersion);

            return true;
        }

        /// <summary>
        /// For example, RecordID 12 gives "\R12".
        /// </summary>
        public string GetRefPath() {
            return @"\R"+RecordID.ToString();
        }

        // == STREAM HANDLERS ==
        protected bool LoadXmlStream(int streamIdx, XmlLoad loader) {
            if (loader == null) {
                return false;
            }

            AltStream stream = GetAltStream(streamIdx);
            if (stream == null) {
                return false;
            }

            stream.Load(delegate(BinaryReader reader, object tag) {
                return MpsRecord.LoadXml(reader.BaseStream, loader);
            }, null);

            return true;
        }

        protected bool SaveXmlStream(int streamIdx, XmlSave saver) {
            return SaveSpecificAltStream(streamIdx, delegate(BinaryWriter writer, object tag) {
                return MpsRecord.SaveXml(writer.BaseStream, saver);
            }, null, RecordCompressionEnum.Default);
        }

        #region ---===*** STATIC XML I/O HELPERS ***===---
        public delegate bool XmlLoad(XPathNavigator node);
        public delegate bool XmlSave(XmlWriter writer);

        public static bool LoadXml(Stream stream, XmlLoad loader) {
            // A null stream, or one already at its end, returns false without parsing.
            if (stream == null || stream.Position >= stream.Length) {
                return false;
            }

            XmlDocument doc = new XmlDocument();
            try {
                doc.Load(stream);
            }
            catch {
                // Malformed XML or a read error gives false instead of an exception.
                return false;
            }

            XPathNavigator node = doc.CreateNavigator();
            // Moves from the document node to its first child, normally the root element, which is
            // where the loaders expect to start.
            node.MoveToFirstChild();

            return loader(node);
        }

        public static bool SaveXml(Stream stream, XmlSave saver) {
            if (stream == null) {
                return false;
            }

            try {
                XmlWriter writer = XmlHelper.CreateWriter(stream);
                // The saver's own return value is ignored; only an exception makes this method
                // return false.
                saver(writer);
                writer.Close();
            }
            catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies every remaining byte to the file and then restores the read position, so normal
        /// reading can continue from where it was.
        /// </summary>
        protected void DumpReadStream(BinaryReader reader, string fileName) {
            long pos = reader.BaseStream.Position;
            byte[] bytes = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
            FileStream outFile = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 4096, FileOptions.WriteThrough);
            outFile.Write(bytes, 0, bytes.Length);
            outFile.Close();

            reader.BaseStream.Position = pos;
        }

        /// <summary>
        /// Any error while writing the dump is swallowed.
        /// </summary>
        protected void DumpXml(XmlSave saver, string fileName) {
            try {
                XmlWriter writer = XmlHelper.CreateWriter(fileName);
                saver(writer);
                writer.Close();
            }
            catch {
            }
        }
        #endregion
    }
}
