/*
 * Carries the source and destination file names and the project file type used when creating a new
 * project.
 */
using System;

namespace ProjectSys
{
    /// <summary>
    /// Various information for a new project.
    /// </summary>
    public class NewProjectData
    {
        public string SrcFilename
        {
            get;
            set;
        }
        public string DestFilename
        {
            get;
            set;
        }

        public ProjectFileType Type
        {
            get;
            set;
        }

        public NewProjectData()
        {
        }
    }
}
