/*
 * Holds a project folder of pages, gadgets, macros, system folders and nested projects, and owns
 * the script events attached to the project. Binary persistence writes the base record, then a
 * version byte, then an XML block holding the events; reading follows the same order and skips the
 * XML for version 1 data. Lookup helpers search direct children first and can descend into
 * sub-projects. Import copies records from another project tree into this one and re-registers
 * each copied record's references through a temporary ImportInfo context, which is released at the
 * end of a successful import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Drawing;
using System.Windows.Forms;

using DataManager;
using PelteMex.CoreDialogs;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.AseCore.Engine;

namespace ProjectSys {
    public class MpsProject : MpsFolder, IScriptEventOwner {
        public const string XmlNode_Root = "MpsProject";
        /// <summary>
        /// Version 1 data was written before events existed, so ReadData reads the XML events block
        /// only when the stored version byte is greater than this value.
        /// </summary>
        private const byte _versionNoEvents = 1;
        /// <summary>
        /// WriteData always writes this version, so saved data always carries an events block.
        /// </summary>
        private const byte _currentVersion = 2;


        /// <summary>
        /// Replaced wholesale by Load, CopyOrClone and Import rather than edited in place; in every
        /// case the owner passed in is this project.
        /// </summary>
        private ScriptEvents _events;

        /// <summary>
        /// Uses the same value that ObjectTypeID returns for a plain project, so a RootProject
        /// instance still reports this project constant here.
        /// </summary>
        public const int TREE_ID = (int)MpsObjectType.Project;

        public override int ObjectTypeID { get { return (int)MpsObjectType.Project; } }
//=============================================================================================
        public MpsProject()
            : this(null) {

            _events = new ScriptEvents(this);
        }
//=============================================================================================
        public MpsProject(string name)
            : base(name) {

            // Every constructor gives the project its own event set owned by this instance, so
            // Events is populated before any load or copy.
            _events = new ScriptEvents(this);
        }
        public ScriptEvents Events { get { return _events; } }
//=============================================================================================
        public MpsPage GetPage(int pageID) {
            // Yields null both when no record has that ID and when the record found is not a page.
            return GetRecord(pageID) as MpsPage;
        }
//=============================================================================================
        public MpsPage GetPage(string pageName) {
            return GetRecord(pageName) as MpsPage;
        }
//=============================================================================================
        public MpsPage GetPageRelative(string pageName) {
            return GetRecordRelative(pageName) as MpsPage;
        }
//=============================================================================================
        public MpsProject GetProjectRelative(string pageName) {
            // The parameter name is pageName, but the result is cast to a project, so any
            // non-project record comes back as null.
            return GetRecordRelative(pageName) as MpsProject;
        }
//=============================================================================================
        public MpsProject GetProject(int projectID) {
            return GetRecord(projectID) as MpsProject;
        }
//=============================================================================================
        public MpsPage FirstPage() {
            return FirstPage(false);
        }
//=============================================================================================
        public MpsPage FirstPage(bool recurse) {
            // Scans this project's direct children first; only if none matches and recurse is true
            // does it descend into sub-projects.
            return FirstRecordOfType(MpsObjectType.Page, recurse) as MpsPage;
        }
//=============================================================================================
        public MpsPage LastPage() {
            // Searches only direct children, scanning backwards from the last one.
            return LastrecordOfType(MpsObjectType.Page) as MpsPage;
        }
//=============================================================================================
        public int PageCount() {
            int count = 0;
            for (int i = 0; i < this.Count; i++) {
                if (this[i].ObjectTypeID == (int)MpsObjectType.Page) {
                    count++;
                }
            }
            return count;
        }
//=============================================================================================
        public int ProjectCount() {
            int count = 0;
            for (int i = 0; i < this.Count; i++) {
                if (this[i].ObjectTypeID == (int)MpsObjectType.Project) {
                    count++;
                }
            }
            return count;
        }
//=============================================================================================
        public int GetTotalNumPages() {
            int count = 0;
            for (int i = 0; i < this.Count; i++) {
                if (this[i].ObjectTypeID == (int)MpsObjectType.Page) {
                    count++;
                }
                else if (this[i].ObjectTypeID == (int)MpsObjectType.Project) {
                    count += ((MpsProject)this[i]).GetTotalNumPages();
                }
            }
            return count;
        }
//=============================================================================================
        public MpsGadget FirstGadget() {
            return FirstGadget(false);
        }
//=============================================================================================
        public MpsGadget FirstGadget(bool recurse) {
            return FirstRecordOfType(MpsObjectType.Gadget, recurse) as MpsGadget;
        }
//=============================================================================================
        public override Image LoadFallbackThumbnail() {
            // look for a page first
            MpsPage p = FirstPage(true);
            if (p != null) {
                return p.LoadThumbnail();
            }

            // if its a gadget project, look for ones within it
            if (string.IsNullOrEmpty(this.Properties[ContentPropertyList.Type.ProjectFileType])) {
                return null;
            }

            ProjectFileType prjType = ProjectFileType.Project;
            // Enum.Parse throws on text that names no ProjectFileType member; the catch turns that
            // case into "no thumbnail" instead of an error.
            try {
                prjType = (ProjectFileType)Enum.Parse(typeof(ProjectFileType), this.Properties[ContentPropertyList.Type.ProjectFileType]);
            }
            catch {
                return null;
            }

            if (prjType == ProjectFileType.Gadget) {
                MpsGadget g = FirstGadget();
                if (g != null) {
                    return g.LoadThumbnail();
                }
            }

            return null;
        }
//=============================================================================================
        public void IncrementReferences(MpsContext context) {
            // Registers the references held by this project's events with the given context; child
            // records are not visited here.
            _events.IncrementReferences(context);
        }
//=============================================================================================
        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy) {
            // Rejects any source that is not a project, including plain records and folders.
            var src = srcRecord as MpsProject;
            if (src == null) {
                return false;
            }

            // copy any extended properties
            if (base.CopyOrClone(src, bCopy) == false) {
                return false;
            }

            // The events are cloned with this project as owner, so the copy does not keep the
            // source project as the owner of its events.
            _events = src._events.Clone(this);

            return true;
        }
//=============================================================================================
        public override bool ReadData(BinaryReader reader) {
            // copy any extended properties
            if (base.ReadData(reader) == false) {
                return false;
            }

            // load the version - older versions will not have events, so don't read them
            if (reader.ReadByte() > _versionNoEvents) {
                // The result of the XML load is ignored. If the block is empty or malformed, the
                // events created by the constructor stay in place and true is still returned.
                MpsRecord.LoadXml(reader.BaseStream, Load);
            }
            return true;
        }
//=============================================================================================
        public override bool WriteData(BinaryWriter writer) {
            // copy any extended properties
            if (base.WriteData(writer) == false) {
                return false;
            }

            // save the current version
            writer.Write(_currentVersion);

            // Save the events into the project.
            return MpsRecord.SaveXml(writer.BaseStream, Save);
        }
//=============================================================================================
        protected bool Load(XPathNavigator node) {
            var nIter = node.SelectChildren(XPathNodeType.Element);
            while (nIter.MoveNext()) {
                var curNode = nIter.Current;
                if (string.Equals(curNode.Name, "events", StringComparison.OrdinalIgnoreCase)) {
                    // Each matching element builds a fresh event set; if several "events" elements
                    // exist, the last one wins, and if there are none the existing set is kept.
                    _events = new ScriptEvents(this, curNode);
                }
            }
            return true;
        }
//=============================================================================================
        public bool Save(XmlWriter writer) {
            // The wrapper element is what Load's navigator points at, and the events become its
            // children.
            writer.WriteStartElement(XmlNode_Root);

            _events.Save(writer);

            writer.WriteEndElement();
            return true;
        }
//=============================================================================================
        #region IScriptEventOwner Members

        public string FriendlyObjectName { get { return Name; } }

        /// <summary>
        /// These flags name the event kinds a project accepts; DefaultEventType below is one of
        /// them.
        /// </summary>
        public ScriptEventType SupportedEventTypes {
            get {
                return ScriptEventType.ProjectClose |
                    ScriptEventType.ActivityOpen |
                    ScriptEventType.ActivityClose |
                    ScriptEventType.WordListArrival |
                    ScriptEventType.Configure;  
            }
        }

        public ScriptEventType DefaultEventType {
            get { return ScriptEventType.ActivityOpen; }
        }

        /// <summary>
        /// A project is its own script folder.
        /// </summary>
        public MpsFolder ProjectFolder {
            get { return this; }
        }

        public Bitmap CreateBitmap() {
            return global::PelteMex.CoreDialogs.Resources.TreeFolder24;
        }
        #endregion

        /// <summary>
        /// Walks a slash or backslash separated path and returns the project at its end, creating
        /// missing sub-projects along the way. recordPath must be non-empty, because its first
        /// character is read to detect an absolute path.
        /// </summary>
        public MpsProject AddRelativeProject(string recordPath) {
            // A leading separator makes the path absolute. Empty segments are then dropped by the
            // split, so "/a//b" yields the segments "a" and "b".
            bool isAbsolute = recordPath[0] == '\\' || recordPath[0] == '/';
            string[] pathElements = recordPath.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            MpsProject prj = this;

            if (isAbsolute) {
                // Absolute paths start at the default folder
                var manager = DataManager;
                if (manager == null) {
                    return null;
                }
                // The walk for an absolute path starts at the manager's default folder, and it
                // must be a project or the walk fails.
                prj = manager.DefaultFolder as MpsProject;
                if (prj == null) {
                    return null;
                }
            }

            foreach (string s in pathElements) {
                if (String.Equals(s, ".")) {
                    continue;           // Current directory
                }
                else if (String.Equals(s, PARENT_DIR_DOUBLEDOT) == true) {
                    // parent directory
                    var parents = prj.ParentFolders;
                    if (parents != null && parents.Count > 0) {
                        // ".." moves to the first parent folder. At a project with no parents it
                        // stays where it is.
                        prj = parents[0] as MpsProject;
                    }
                }
                else {
                    // A name is looked up only among the current project's direct records.
                    DataRecord subRecord = prj.GetRecord(s);
                    // Make sure we found the project.  Don't create it if we didn't (orphan page).
                    if (subRecord is MpsProject) {
                        prj = (MpsProject)subRecord;
                    }
                    else if (subRecord == null) {
                        // Create a new subProject
                        MpsProject subPrj = new MpsProject(s);
                        // Sub-projects created for earlier segments stay attached even if a later
                        // segment hits a non-project record and the method returns null.
                        prj.Add(subPrj);
                        prj = subPrj;
                    }
                    else {
                        // A non-project record with this name, such as a page, stops the walk
                        // instead of creating a project beside it.
                        return null;
                    }
                }
            }
            return prj;
        }

        public bool Import(AppMngr appMngr, DataRecord srcRec, string preferredName, out DataRecord newRec) {
            return Import(appMngr, srcRec, preferredName, out newRec, null);
        }

        /// <summary>
        /// Returns true when srcRec was copied in. newRec receives the new top-level record for
        /// root projects, pages and projects, but stays null for system folders and macros.
        /// </summary>
        public bool Import(AppMngr appMngr, DataRecord srcRec, string preferredName, out DataRecord newRec, MpsRootProject forceImportMediaFrom) {
            newRec = null;

            if (srcRec == null) {
                return false;
            }

            // The context and headless main window built here are what IncrementRefs needs to
            // register page, macro and variable-store references on the copies.
            ImportInfo info = new ImportInfo(appMngr, DataManager as MpsManager);

            // Only want this done if the project is being imported, not if one page is, hence the funky "if" statement and cast below.
            if (forceImportMediaFrom == null && srcRec.ObjectTypeID == (int)MpsObjectType.RootProject) {
                // When the whole root project is imported, its media and enumerations are merged
                // into this manager before its records are copied, so copied records can find
                // them.
                forceImportMediaFrom = srcRec as MpsRootProject;
            }
            if (forceImportMediaFrom != null) {
                (DataManager as MpsManager).ImportMedia(forceImportMediaFrom.DataManager as MpsManager);
                (DataManager as MpsManager).ImportEnums(forceImportMediaFrom.DataManager as MpsManager);
            }
            if (srcRec.ObjectTypeID == (int)MpsObjectType.RootProject) {
                var importProject = srcRec as MpsRootProject;
                if (importProject == null) {
                    return false;
                }

                // Without a preferred name, the file name of the imported project minus its
                // extension is used; for example "Lessons.mps" becomes "Lessons".
                // GenerateUniqueName then adjusts it against this project's records.
                var newProject = new MpsProject(GenerateUniqueName(string.IsNullOrEmpty(preferredName) ? Path.GetFileNameWithoutExtension(importProject.Name) : preferredName));
                // The events are cloned with the new sub-project given as owner.
                newProject._events = importProject._events.Clone(newProject);

                // The new project is added and exposed through newRec before its children are
                // copied. If a child fails, false is returned and the partly filled project stays
                // in place.
                Add(newProject);
                newRec = newProject;
                foreach (DataRecord folderRec in importProject) {
                    if (folderRec.ObjectTypeID == (int)MpsObjectType.SystemFolder) {
                        // Each system folder is merged into a folder of the same type if one
                        // already exists; all other records are copied under the new project.
                        if (!newProject.ImportSystemFolder(info, folderRec as MpsSystemFolder, null)) {
                            return false;
                        }
                    }
                    else {
                        if (newProject.DoImport(info, folderRec, newProject, null) == null) {
                            return false;
                        }
                    }
                }
            }
            else if(srcRec.ObjectTypeID == (int)MpsObjectType.SystemFolder) {
                // Returns directly, without reaching the info.Dispose call at the end.
                return ImportSystemFolder(info, srcRec as MpsSystemFolder, preferredName);
            }
            else if (srcRec.ObjectTypeID == (int)MpsObjectType.Macro) {
                // Macros go into the macro store, not into the project's own records.
                if(DoImport(info, srcRec, MacroStore, preferredName) == null) {
                    return false;
                }
            } else if (srcRec.ObjectTypeID == (int)MpsObjectType.Page
                       || srcRec.ObjectTypeID == (int)MpsObjectType.Project) {

                // These can go in any project.  For now, they will go in the top
                // level of this project
                newRec = DoImport(info, srcRec, this, preferredName);
                if (newRec == null) {
                    return false;
                }
            }
            else {
                return false;
            }

            // Releases the temporary main window host that ImportInfo created.
            info.Dispose();
            return true;
        }
//=============================================================================================
        private DataRecord DoImport(ImportInfo info, DataRecord rec, DataFolder folder, string preferredName) {
            if (rec == null || folder == null) {
                return null;
            }

            string uniqueName = folder.GenerateUniqueName(String.IsNullOrEmpty(preferredName) ? rec.Name : preferredName);
            rec = rec.CopyTo(folder);
            if (rec == null) {
                return null;
            }
            rec.Rename(uniqueName);

            IncrementRefs(info, rec);
            return rec;
        }
//=============================================================================================
        private bool ImportSystemFolder(ImportInfo info, MpsSystemFolder srcFolder, string preferredName) {
            if (srcFolder == null) {
                return false;
            }

            bool ret = false;
            MpsSystemFolder destFolder = FindSystemFolder(srcFolder.FolderType);
            if (destFolder != null) {
                DataRecord[] importedRecords = null;
                ret = srcFolder.CopyContentsTo(destFolder, out importedRecords);
                // importedRecords may be null or empty even when the copy reports success, so both
                // cases are checked before looping.
                if (ret && importedRecords != null && importedRecords.Length > 0) {
                    for (int i = 0; i < importedRecords.Length; i++) {
                        IncrementRefs(info, importedRecords[i]);
                    }
                }
            }
            else {
                if (DoImport(info, srcFolder, this, null) != null) {
                    ret = true;
                }
            }
            return ret;
        }
//=============================================================================================
        protected bool IncrementRefs(ImportInfo info, DataRecord rec) {
            if (rec.ObjectTypeID == (int)MpsObjectType.VariableStore) {
                ((MpsVariableStore)rec).ResetReferences();
            } else if (rec.ObjectTypeID == (int)MpsObjectType.Macro) {
                MpsMacro macro = rec as MpsMacro;
                if (macro != null) {
                    macro.ResetReferences(info.Context);
                }
            } else if (rec.ObjectTypeID == (int)MpsObjectType.Page) {
                PelteMex.Atom.Page.IncrementReferences(info.MainWindow, rec as MpsPage, true);
            }

            if (rec.IsFolder) {
                DataFolder folder = (DataFolder)rec;
                for (int i = 0; i < folder.Count; i++) {
                    IncrementRefs(info, folder[i]);
                }
            }

            return true;
        }
//=============================================================================================
        private DataRecord FirstRecordOfType(MpsObjectType type, bool recurse) {
            // Enumerate any sub records of the same type
            DataRecord rec;
            int i = 0;
            // The loop ends at the first index where the indexer yields null, rather than
            // comparing against Count.
            while ((rec = this[i]) != null) {
                if (rec.ObjectTypeID == (int)type) {
                    return rec;
                }
                i++;
            }

            // Next, if we're asked to recurse, enumerate any contained projects
            if (recurse) {
                int j = 0;
                while ((rec = this[j]) != null) {
                    if (rec.ObjectTypeID == (int)MpsObjectType.Project) {
                        MpsProject project = rec as MpsProject;
                        if (project != null) {
                            DataRecord pageRecord = project.FirstRecordOfType(type, recurse);
                            if (pageRecord != null) {
                                return pageRecord;
                            }
                        }
                    }
                    j++;
                }
            }

            return null;
        }
//=============================================================================================
        public DataRecord LastrecordOfType(MpsObjectType type) {
            DataRecord rec;
            // Starts at the last child and steps backwards, stopping at the first match or when
            // the indexer yields null.
            int i = Count - 1;
            while ((rec = this[i]) != null) {
                if (rec.ObjectTypeID == (int)type) {
                    return rec;
                }
                i--;
            }
            return null;
        }
//=============================================================================================
        private MpsSystemFolder FindSystemFolder(SysFolderType type) {
            // Returns the first direct child system folder of the requested type, or null if there
            // is none.
            foreach (DataRecord child in this) {
                if (child.ObjectTypeID == (int)MpsObjectType.SystemFolder) {
                    MpsSystemFolder sf = child as MpsSystemFolder;
                    if (sf != null && sf.FolderType == type) {
                        return sf;
                    }
                }
            }
            return null;
        }
//=============================================================================================
        protected class ImportInfo {
            public MpsContext Context;

            public MainWindow MainWindow;
            public BasicMainWndHost MainWindowHost;
//=============================================================================================
            public ImportInfo(AppMngr appMngr, MpsManager mpsMngr) {
                // The context is built over the destination manager and the application's script
                // engine.
                Context = new MpsContext(mpsMngr, appMngr.ScriptEngine, null);

                MainWindowHost = new PelteMex.AppManager.BasicMainWndHost();
                MainWindow = new MainWindow(appMngr, Context, MainWindowHost);
            }
//=============================================================================================
            public void Dispose() {
                MainWindowHost.Dispose();
            }
        }
//=============================================================================================
    }
}
