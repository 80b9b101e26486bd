/*
 * Opens, loads and cleans project files on top of DataManager. CreateRecord maps each stored
 * object-type number to its record class while a file loads. RootProject is found among the root
 * folder's direct children, and it serves as the default folder, holds the store-product
 * properties and receives imported enums. The media cache manager is made on first use and has its
 * temp files deleted on Close. Cleaning a file goes open, re-reference or commit media, compact,
 * close, and the static overloads run that over a folder or a list with one shared log.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DataManager;
using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.Core;

namespace ProjectSys
{
    /// <summary>
    /// A project file. Its root folder holds the root project (the default folder, where pages,
    /// activities, macros and shared variables stand) and the "Media" folder of the embedded
    /// media. It makes each kind of project record again when it loads the file.
    /// </summary>
    public class MpsManager : DataManager.DataManager
    {
        /// <summary>
        /// Null until MediaManager is first read. Close only touches it when it exists, and it is
        /// kept, not reset, across later opens.
        /// </summary>
        private MpsMediaCacheManager _mediaManager;

        public MpsManager()
        {
        }

        public MpsMediaCacheManager MediaManager
        {
            get
            {
                if (_mediaManager == null)
                    _mediaManager = new MpsMediaCacheManager(this);
                return _mediaManager;
            }
        }

        public MpsRootProject RootProject
        {
            get
            {
                // Only direct children of the root folder are checked, and the first
                // MpsRootProject wins. The result is null while no file is open, or before Open
                // adds a root project. Every property below repeats this search on each access.
                DataFolder root = RootFolder;
                if (root == null)
                    return null;
                foreach (DataFolder folder in root.FolderCollection)
                {
                    MpsRootProject project = folder as MpsRootProject;
                    if (project != null)
                        return project;
                }
                return null;
            }
        }

        public override DataFolder DefaultFolder
        {
            // With no root project, for example a file opened read-only that never got one, the
            // root folder itself is the default.
            get { return (DataFolder)RootProject ?? RootFolder; }
        }

        protected override DataRecord CreateRecord(int objectType)
        {
            // Values of both MpsObjectType and ContentObjectTypes are matched in this one switch.
            // Any other number falls through to the base factory.
            switch (objectType)
            {
                case (int)MpsObjectType.Project: return new MpsProject();
                case (int)MpsObjectType.Folder: return new MpsFolder();
                case (int)MpsObjectType.RootProject: return new MpsRootProject();
                case (int)MpsObjectType.SystemFolder: return new MpsSystemFolder();
                case (int)MpsObjectType.Page: return new MpsPage();
                case (int)MpsObjectType.Gadget: return new MpsGadget();
                case (int)MpsObjectType.Macro: return new MpsMacro();
                case (int)MpsObjectType.VariableStore: return new MpsVariableStore();
                case (int)MpsObjectType.Table: return new MpsTable();
                case (int)ContentObjectTypes.Media: return new MediaDataRecord();
                case (int)ContentObjectTypes.MCacheFolder: return new MpsMediaCacheFolder();
            }
            return base.CreateRecord(objectType);
        }

        /// <summary>Opens (or makes) a project file; a new, writable one gets its root project, named after the file.</summary>
        public override bool Open(string fileName, FileAccess fileAccess, bool validateLoad)
        {
            if (!base.Open(fileName, fileAccess, validateLoad))
                return false;
            // Only a writable open adds the root project. Opening Demo.prj for writing with none
            // present adds one named Demo, while a read-only open leaves RootProject null.
            if (RootProject == null && fileAccess != FileAccess.Read)
                RootFolder.Add(new MpsRootProject(Path.GetFileNameWithoutExtension(fileName)));
            return true;
        }

        public override bool Close()
        {
            if (_mediaManager != null)
                _mediaManager.DeleteTempFiles();
            return base.Close();
        }

        public MpsPage FindFirstPage(bool recurse)
        {
            MpsProject root = RootProject;
            return (root != null) ? root.FirstPage(recurse) : null;
        }

        public int GetTotalNumPages()
        {
            MpsProject root = RootProject;
            return (root != null) ? root.GetTotalNumPages() : 0;
        }

        #region Store product

        public int ProductId
        {
            get
            {
                int id;
                // No root project, a missing value or text that is not an integer all read as 0.
                return (RootProject != null && int.TryParse(RootProject.Properties[ContentPropertyList.Type.ProductId], out id)) ? id : 0;
            }
            // Like every setter here, this is silently dropped when there is no root project.
            set { SetRootProperty(ContentPropertyList.Type.ProductId, value.ToString()); }
        }

        public string ProductUrl
        {
            get { return (RootProject != null) ? RootProject.Properties[ContentPropertyList.Type.ProductUrl] : ""; }
            set { SetRootProperty(ContentPropertyList.Type.ProductUrl, value); }
        }

        public string ProjectSku
        {
            get { return (RootProject != null) ? RootProject.Properties[ContentPropertyList.Type.ProjectSku] : ""; }
        }

        /// <summary>Marks the project as a store product of owner, under the product's SKU.</summary>
        public void StampProjectOwner(Guid owner, Guid productSku)
        {
            SetRootProperty(ContentPropertyList.Type.ProjectOwner, owner.ToString());
            SetRootProperty(ContentPropertyList.Type.ProjectSku, productSku.ToString());
        }

        private void SetRootProperty(ContentPropertyList.Type type, string value)
        {
            if (RootProject != null)
                RootProject.Properties[type] = value;
        }

        #endregion

        #region Import

        /// <summary>Copies in the embedded media of another project file that this one lacks.</summary>
        public void ImportMedia(MpsManager from)
        {
            // Null or this same manager is ignored, and the two media managers do the copying.
            if (from != null && from != this)
                MediaManager.ImportMedia(from.MediaManager);
        }

        /// <summary>Copies in the shared enums of another project file's root project that this one lacks.</summary>
        public void ImportEnums(MpsManager from)
        {
            MpsProject fromRoot = (from != null && from != this) ? from.RootProject : null;
            MpsProject root = RootProject;
            MpsVariableStore fromStore = (fromRoot != null) ? fromRoot.FindVariableStore() : null;
            // Nothing happens when the other file has no root project or store, when this file has
            // no root project, or when the other store has no enums.
            if (fromStore == null || root == null || fromStore.Enums.Count == 0)
                return;
            bool added = false;
            foreach (KeyValuePair<string, AseEnum> pair in fromStore.Enums)
            {
                // An enum name already present keeps this file's definition. Only names missing
                // here are added, so importing twice changes nothing the second time.
                if (!root.VariableStore.Enums.ContainsKey(pair.Key))
                {
                    root.VariableStore.Enums[pair.Key] = pair.Value;
                    added = true;
                }
            }
            if (added)
                root.VariableStore.SaveData();
        }

        #endregion

        #region Cleaning

        /// <summary>
        /// Recounts which media the project's pages, macros and variables use (when
        /// removeAssetsNotOnPage), commits the count so that media no longer used are dropped
        /// (removeUnusedCachedAssets) and used ones not embedded yet are embedded
        /// (addMissingCachedAssets), then compacts the file.
        /// </summary>
        public bool CleanProjectFile(AppMngr appMngr, bool removeAssetsNotOnPage, bool removeUnusedCachedAssets, bool addMissingCachedAssets, StreamWriter logWriter = null)
        {
            MpsRootProject root = RootProject;
            // Needs an open, writable file with a root project; otherwise it returns false with
            // nothing changed.
            if (!IsOpen || root == null || _fileAccess == FileAccess.Read)
                return false;
            // Either media option needs the references committed. With neither set,
            // removeAssetsNotOnPage still recounts but does not commit.
            bool doCommit = removeUnusedCachedAssets || addMissingCachedAssets;
            if (removeAssetsNotOnPage)
            {
                // The recount, and the commit when doCommit is true, are both left to the root
                // project, which gets the log directly.
                root.ReReferenceProject(appMngr, doCommit, logWriter);
            }
            else if (doCommit)
            {
                // The log writer is set only around the commit and cleared afterwards, so later
                // media work on this manager doesn't write to a log that the static overload
                // closes.
                MediaManager.LogWriter = logWriter;
                MediaManager.CommitReferences();
                MediaManager.LogWriter = null;
            }
            // The file is compacted even when no option was set, and the compaction's result is
            // what this method returns.
            return CompactFile(true);
        }

        public static bool CleanProjectFile(AppMngr appMngr, MpsManager mngr, string path, bool removeUnusedCachedAssets,
            bool addMissingCachedAssets, string logFileName, bool removeAssetsNotOnPage, CleanProjectCallback callback)
        {
            List<string> files = new List<string>();
            // A folder is searched through all subfolders, keeping only the files
            // FileExtensionManager reports as projects, while a single existing file is taken
            // without that check. A path that is neither gives an empty list, which the array
            // overload treats as success with no work done.
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    if (FileExtensionManager.IsFileType(FileType.Project, file)) files.Add(file);
            }
            else if (File.Exists(path))
            {
                files.Add(path);
            }
            return CleanProjectFile(appMngr, mngr, files.ToArray(), removeUnusedCachedAssets, addMissingCachedAssets,
                logFileName, removeAssetsNotOnPage, callback);
        }

        /// <summary>
        /// Cleans each project file in turn with mngr, writing what it does to logFileName
        /// (beside the first file) and reporting progress through callback.
        /// </summary>
        public static bool CleanProjectFile(AppMngr appMngr, MpsManager mngr, string[] files, bool removeUnusedCachedAssets,
            bool addMissingCachedAssets, string logFileName, bool removeAssetsNotOnPage, CleanProjectCallback callback)
        {
            if (mngr == null || files == null)
                return false;
            StreamWriter log = null;
            // The log goes beside the first file and is appended to. Leading slashes are trimmed
            // because Path.Combine returns a rooted second part unchanged, so \clean.log becomes
            // clean.log in that folder.
            if (!string.IsNullOrEmpty(logFileName) && files.Length > 0)
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(files[0]));
                log = new StreamWriter(Path.Combine(dir, logFileName.TrimStart('\\', '/')), true);
            }
            bool success = true;
            try
            {
                for (int i = 0; i < files.Length; i++)
                {
                    if (callback != null)
                        callback("Cleaning " + Path.GetFileName(files[i]), i * 100 / files.Length);
                    if (log != null)
                        log.WriteLine("{0}: {1}", DateTime.Now, files[i]);
                    // If Open fails the cleaning is skipped, but Close still runs. One failed file
                    // makes the overall result false, while the loop goes on to the remaining
                    // files.
                    bool cleaned = mngr.Open(files[i]) &&
                        mngr.CleanProjectFile(appMngr, removeAssetsNotOnPage, removeUnusedCachedAssets, addMissingCachedAssets, log);
                    mngr.Close();
                    if (!cleaned && log != null)
                        log.WriteLine("  failed");
                    success &= cleaned;
                }
                if (callback != null)
                    callback("Done", 100);
            }
            finally
            {
                if (log != null)
                    log.Close();
            }
            return success;
        }

        #endregion
    }
}
