using System.Linq;
using System.Xml.XPath;

namespace PelteMex.LWData
{
    /// <summary>
    /// Represents a reference to a data object by type and identifier (file name or symbol id)
    /// </summary>
    public class TagReference
    {
        TagRefType tagType;
        /// <summary>
        /// For file tags this holds the file name string, which GetTaggedFiles casts back to
        /// string.
        /// </summary>
        object tagObject;

        public TagRefType TagType
        {
            get { return tagType; }
            set { tagType = value; }
        }

        public object TagObject
        {
            get { return tagObject; }
            set { tagObject = value; }
        }

        /// <summary>
        /// Construct the reference from the values
        /// </summary>
        /// <param name="typ"></param>
        /// <param name="tobj"></param>
        public TagReference(TagRefType typ, object tobj)
        {
            tagType = typ;
            tagObject = tobj;
        }
    }
}
