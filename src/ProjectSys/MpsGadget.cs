using System.IO;

using DataManager;
using PelteMex.Atom;

namespace ProjectSys
{
    /// <summary>
    /// A reusable design object kept in a gadget file: the object as XML that names its class in
    /// stream 0, and a picture of it as the thumbnail.
    /// </summary>
    public class MpsGadget : MpsPage
    {
        public MpsGadget()
        {
        }

        public MpsGadget(string name) : base(name)
        {
        }

        public override int ObjectTypeID { get { return (int)MpsObjectType.Gadget; } }

        /// <summary>Makes the object again, in mainWindow; null when the gadget holds none.</summary>
        public Atom LoadGadget(MainWindow mainWindow)
        {
            AltStream stream = GetAltStream(PAGE_STREAM_INDEX);
            if (stream == null)
                return null;
            Atom atom = null;
            stream.Load(delegate(BinaryReader reader, object tag) {
                atom = Atom.LoadDynamic(mainWindow, reader.BaseStream);
                return atom != null;
            }, null);
            return atom;
        }

        public bool SaveGadget(Atom atom)
        {
            if (atom == null)
                return false;
            return SaveSpecificAltStream(PAGE_STREAM_INDEX, delegate(BinaryWriter writer, object tag) {
                return atom.SaveDynamic(writer.BaseStream);
            }, null, RecordCompressionEnum.Default);
        }

        /// <summary>Writes a new gadget file holding data's object, with data's properties.</summary>
        public static bool CreateGadget(NewGadgetData data)
        {
            if (data == null || data.Atom == null || string.IsNullOrEmpty(data.DestFilename))
                return false;
            if (File.Exists(data.DestFilename))
                File.Delete(data.DestFilename);
            MpsManager manager = new MpsManager();
            if (!manager.Open(data.DestFilename))
                return false;
            bool success = false;
            try
            {
                MpsProject root = manager.RootProject;
                if (data.Properties != null)
                    root.Properties = data.Properties.Clone();
                root.Properties[ContentPropertyList.Type.ProjectFileType] = ProjectFileType.Gadget.ToString();
                root.Save();
                MpsGadget gadget = new MpsGadget(root.GenerateUniqueName(string.IsNullOrEmpty(data.Atom.Name) ? "Gadget" : data.Atom.Name));
                success = root.Add(gadget) != null && gadget.SaveGadget(data.Atom);
                if (success)
                    gadget.SaveThumbnail(data.Atom.CreateBitmap(), true);
            }
            finally
            {
                manager.Close();
            }
            return success;
        }
    }
}
