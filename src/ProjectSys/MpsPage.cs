using System.IO;

using DataManager;
using PelteMex.Atom;

namespace ProjectSys
{
    /// <summary>
    /// A page of a project: its objects as XML in stream 0, its thumbnail in stream 1, and like
    /// any project folder its own macros and shared variables.
    /// </summary>
    public class MpsPage : MpsFolder
    {
        public const int TREE_ID = (int)MpsObjectType.Page;
        public const int PAGE_STREAM_INDEX = 0;

        public MpsPage()
        {
        }

        public MpsPage(string name) : base(name)
        {
        }

        public override int ObjectTypeID { get { return TREE_ID; } }

        protected override int ThumbnailStreamIndex { get { return 1; } }

        /// <summary>Reads the page's objects into page; false when the page has never been saved.</summary>
        public bool LoadPage(Page page)
        {
            AltStream stream = GetAltStream(PAGE_STREAM_INDEX);
            if (page == null || stream == null)
                return false;
            return stream.Load(delegate(BinaryReader reader, object tag) {
                return page.Load(reader.BaseStream);
            }, null);
        }

        public bool SavePage(Page page)
        {
            if (page == null)
                return false;
            return SaveSpecificAltStream(PAGE_STREAM_INDEX, delegate(BinaryWriter writer, object tag) {
                return page.Save(writer.BaseStream);
            }, null, RecordCompressionEnum.Default);
        }
    }
}
