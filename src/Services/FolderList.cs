/*
 * Maps a folder listing; ParentFolderID is nullable, so a missing value stays null instead of 0,
 * and FullPath has no data member and is set in code, where ActivityService compares it with local
 * directory paths.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PelteMex.Services
{
    [DataContract]
    public class FolderList 
    {
        [DataMember(Name = "folders")]
        public List<Folder> Folders { get; set; }
    }

    [DataContract]
    public class Folder
    {
        [DataMember(Name = "id")]
        public long ID { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "parentFolderId")]
        public long? ParentFolderID { get; set; }

        [DataMember(Name = "parentFolderName")]
        public string ParentFolderName { get; set; }

        public string FullPath { get; set; }

    }
}
