namespace ProjectSys
{
    /// <summary>What MpsGadget.CreateGadget needs to make a gadget file: the object, its properties and where it goes.</summary>
    public class NewGadgetData
    {
        public PelteMex.Atom.Atom Atom { get; set; }
        public ContentPropertyList Properties { get; set; }
        public string DestFilename { get; set; }
    }
}
