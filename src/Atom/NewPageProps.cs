using System.Drawing;
using DataManager;
using ProjectSys;

namespace PelteMex.Atom
{
    /// <summary>
    /// What a new page is made with: its name and size and, when it goes into a project, the
    /// project and the record it follows (null puts it at the end).
    /// </summary>
    public class NewPageProps
    {
        public string Name { get; set; }
        public Size Size { get; set; }
        public MpsProject Project { get; set; }
        public DataRecord AfterRecord { get; set; }

        public NewPageProps(string name, Size size) : this(null, name, size) { }

        public NewPageProps(MpsProject project, string name, Size size)
        {
            Project = project;
            Name = name;
            Size = size;
        }
    }
}
