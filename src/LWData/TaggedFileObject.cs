using System;
using System.IO;

namespace PelteMex.LWData
{
    /// <summary>
    /// Contains the minimal information about a tagged file to support tag
    /// searches.
    /// </summary>
    public class TaggedFileObject : FileObject
    {
        /// <summary>
        /// Load rejects a record whose version differs from this value, so any change to the layout
        /// needs a new version number.
        /// </summary>
        const short     CurrentVersionNumber = 1;

        private String  filename;
        private String[] tags;

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public string[] Tags
        {
            get { return tags; }
            set { tags = value; }
        }

        public TaggedFileObject()
        {
        }

        /// <summary>
        /// Construct the object from a file name and its tags
        /// </summary>
        /// <param name="fname"></param>
        /// <param name="taglist"></param>
        public TaggedFileObject(string fname, string[] taglist) : base()
        {
            filename = fname;
            tags = taglist;
        }

        /// <summary>
        /// Load variable values from stream
        /// </summary>
        /// <param name="br"></param>
        /// <returns></returns>
        public override bool Load(BinaryReader br)
        {
            if (br.ReadInt16() != TaggedFileObject.CurrentVersionNumber)
                return false;
            
            filename = br.ReadString();
            // A null tags array is valid here, and every caller checks Tags for null.
            if (!FileObject.ReadStringArray(br, out tags))
                return false;
            
            return true;
        }

        /// <summary>
        /// Write variable values to stream
        /// </summary>
        /// <param name="bw"></param>
        /// <returns></returns>
        public override bool Write(BinaryWriter bw)
        {
            bw.Write(TaggedFileObject.CurrentVersionNumber);
            bw.Write(filename);
            if (!FileObject.WriteStringArray(bw, tags))
                return false;
            return true;
        }

        /// <summary>
        /// Get the size of the objects when written to the stream w/o writing
        /// anything
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            // The 2 bytes are the Int16 version number; this size must match what Write produces,
            // or the allocated slot will be too small.
            return 2 + FileObject.GetStringSize(filename) + FileObject.GetStringArraySize(tags);
        }
    }
}
