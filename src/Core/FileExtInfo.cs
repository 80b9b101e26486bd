namespace PelteMex.Core
{
    /// <summary>
    /// One file type's description and extensions (each with its leading dot); the first
    /// extension is the one new files get.
    /// </summary>
    public class FileExtInfo
    {
        public string Description { get; private set; }
        public string[] ExtensionList { get; private set; }

        public string DefaultExtension
        {
            get { return ExtensionList.Length > 0 ? ExtensionList[0] : ""; }
        }

        public FileExtInfo(string description, params string[] extensions)
        {
            Description = description;
            ExtensionList = extensions;
        }

        /// <summary>
        /// The file dialog filter for this type, e.g. "Text Files (*.txt)|*.txt".
        /// </summary>
        public string DialogFilter
        {
            get
            {
                string patterns = ExtensionList.Length == 0 ? "*.*" : "*" + string.Join(";*", ExtensionList);
                return Description + " (" + patterns + ")|" + patterns;
            }
        }
    }
}
