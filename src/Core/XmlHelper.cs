using System;
using System.IO;
using System.Xml.XPath;
using System.Xml;

using PelteMex.Core;

// Methods to help with common XML tasks
// NOTE: For XPathNavigator, you specify element attributes as "@attribName" rather than just "attribName"
//       like the normal XmlNode class uses.  This is a little confusing a long with need to use
//       .Value to get the attribute value out of the returned XPathNavigator object
namespace PelteMex.Core
{
    public class XmlHelper
    {
        // The standard attribute "value" tied to an element
        public const string XmlAttr_Value = "value";

        // Create the default settings for use with an XML writer
        public static XmlWriterSettings CreateWriterSettings()
        {
            XmlWriterSettings settings = new XmlWriterSettings();

            settings.Indent = true;
            settings.IndentChars = "  ";
            // The caller keeps ownership of the stream, so disposing the writer leaves it open.
            settings.CloseOutput = false;

            return settings;
        }

        // Create a generic XML writer with the standard settings we use
        public static XmlWriter CreateWriter(Stream stream)
        {
            return XmlWriter.Create(stream, CreateWriterSettings());
        }

        // Create a generic XML writer with the standard settings we use
        public static XmlWriter CreateWriter(String fileName)
        {
            // Deleting the file first means a new file is created even when an old one exists.
            if (File.Exists(fileName))
                File.Delete(fileName);

            return XmlWriter.Create(fileName, CreateWriterSettings());
        }

        // Write out an element (and possibly its end) that has no element value (just attribute values).
        // Each element of "attrs" is the values of attributes associated with the element.
        // So it takes a pair of values per attribute.
        public static void WriteElement(XmlWriter writer, String elementName, params String[] attrParams)
        {
            WriteElement(writer, elementName, null, true, attrParams);
        }

        // Write out an element (and possibly its end) with an element value.
        // Each element of "attrParams" is the values of attributes associated with the element.
        // So it takes a pair of values per attribute, i.e., the attr name and the attr value.
        // The pairs come as an array, so loose strings reach the overload above as attributes.
        public static void WriteElement(XmlWriter writer, String elementName, String elementValue, String[] attrParams)
        {
            WriteElement(writer, elementName, elementValue, true, attrParams);
        }

        // Write out an element as a start tag (no end tag and is hence bad XML)
        // Each element of "attrParams" is the values of attributes associated with the element.
        // So it takes a pair of values per attribute, i.e., the attr name and the attr value.
        public static void WriteStartElement(XmlWriter writer, String elementName, params String[] attrParams)
        {
            WriteElement(writer, elementName, null, false, attrParams);
        }

        // We allow no elementValue (probably want to supply attribute values though those are allowed to be null)
        private static void WriteElement(XmlWriter writer, String elementName, String elementValue, Boolean writeEnd, params String[] attrParams)
        {
            // A null writer or an empty name writes nothing, so callers get no error for a skipped
            // element.
            if ((writer == null) || String.IsNullOrEmpty(elementName))
                return;

            writer.WriteStartElement(elementName);

            int attrParamsCnt = (attrParams == null) ? 0 : attrParams.Length;

            // If the number of attribute arguments is odd, the last one is dropped; for example, 5
            // values give 2 attributes.
            if ((attrParamsCnt % 2) > 0)
                attrParamsCnt--;

            for (int attrIndex = 0; attrIndex < attrParamsCnt; attrIndex = attrIndex + 2)
            {
                writer.WriteAttributeString(attrParams[attrIndex], attrParams[attrIndex + 1]);
            }

            if (elementValue != null)
            {
                writer.WriteString(elementValue);
            }

            if (writeEnd)
                writer.WriteEndElement();
        }

        // Write a start/end element pair that has one attribute - "value" - i.e., it has no element value.
        public static void WriteValue(XmlWriter writer, String elementName, String valString)
        {
            // Unlike WriteElement, this skips the element entirely when the value is null or
            // empty, so reading it back must fall back to a default.
            if ((writer == null) || String.IsNullOrEmpty(valString))
                return;

            writer.WriteStartElement(elementName);
            writer.WriteAttributeString(XmlAttr_Value, valString);
            writer.WriteEndElement();
        }

        public static void WriteCData(XmlWriter writer, String elementName, String valString)
        {
            // An empty or null value writes no element at all.
            if ((writer == null) || String.IsNullOrEmpty(valString))
                return;

            writer.WriteStartElement(elementName);
            writer.WriteCData(valString);
            writer.WriteEndElement();
        }

        // Read the string value inside of a CDATA element
        public static String ReadCData(XPathNavigator node, String dfltVal)
        {
            // Assert at this point that the current node is the CData node (i.e., after a MoveToChild operation)
            node = node.CreateNavigator();

            // Returns the default when the first child is missing or is not a text node.
            if (node.MoveToFirstChild() && (node.NodeType == XPathNodeType.Text))
                return node.Value;

            return dfltVal;
        }

        // Get a stream to read a (possibly) compressed XML file
        // Here we read the first 8 bytes of a file and see if they are the UTF-8 encoding
        // of a typical XML file.  I say typical since we don't allow the version or
        // encoding attribute to be used in the header of the XML file.  Since this header
        // object is probably NEVER used, it shouldn't matter.  
        public static FileStream GetCompressedFileStream(String fileName)
        {
            // Every failure, such as a missing or locked file, returns null instead of throwing.
            try
            {
                Boolean isUncompressed = false;
                // These are the UTF-8 byte order mark followed by "<?xml"
                byte[] uncompressedType = { 0xef, 0xbb, 0xbf, 0x3c, 0x3f, 0x78, 0x6D, 0x6C};

                FileStream fstream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Files no longer than the 8-byte header are closed and give null.
                if (fstream.Length > uncompressedType.Length)
                {
                    byte[] hdr = new byte[uncompressedType.Length];
                    if (fstream.Read(hdr, 0, hdr.Length) == hdr.Length)
                    {
                        // Move to back to the beginning of the stream
                        fstream.Seek(0, SeekOrigin.Begin);

                        for (int i = 0; i < hdr.Length; i++)
                        {
                            if (hdr[i] != uncompressedType[i])
                            {
                                isUncompressed = true;
                                break;
                            }
                        }
                    }
                }

                // The open stream is returned only when the first 8 bytes differ from the table; a
                // file that matches it is closed and gives null. The caller owns and must close a
                // returned stream.
                if (isUncompressed)
                    return fstream;

                fstream.Close();

                return null;
            }
            catch
            {
                return null;
            }
        }
    }
}
