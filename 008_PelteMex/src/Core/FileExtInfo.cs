namespace PelteMex.Core
{
    /// <summary>
    /// One file type's description and extensions (each with its leading dot); the first
    /// extension is the one new files get.
    /// </summary>
    public class FileExtInfo
    {
        public string Description { get; private set; }
        public string[] Extensions { get; private set; }

        public string DefaultExtension
        {
            get { return Extensions.Length > 0 ? Extensions[0] : ""; }
        }

        public FileExtInfo(string description, params string[] extensions)
        {
            Description = description;
            Extensions = extensions;
        }

        /// <summary>
        /// The file dialog filter for this type, e.g. "Text Files (*.txt)|*.txt".
        /// </summary>
        public string DialogFilter
        {
            get
            {
                string patterns = Extensions.Length == 0 ? "*.*" : "*" + string.Join(";*", Extensions);
                return Description + " (" + patterns + ")|" + patterns;
            }
        }
    }
}
