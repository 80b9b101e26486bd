/*
 * Represents one folder of a project file and stores its content properties and theme guid after
 * the base record data. It keeps a thumbnail image in an alternate stream, macros in a Macros
 * system folder among its child folders, and shared variables and enums in a variable store among
 * its child records. Theme, macro and enum lookups walk upward through FirstParent, so a nearer
 * folder's value hides one further up. Setup checks, variable resets and persistent-variable saves
 * recurse downward through child folders. WriteData and ReadData must keep the same field order:
 * base data, a version byte, a properties XML string, then 16 theme guid bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using DataManager;
using PelteMex.AseCore.Ast;
using PelteMex.Core;

namespace ProjectSys
{
    /// <summary>
    /// A folder of a project file: a project, a page or a system folder. It carries its content
    /// properties, its theme, a thumbnail stream, and keeps its macros in a Macros system folder
    /// and its shared variables in a variable store among its children.
    /// </summary>
    public class MpsFolder : DataFolder
    {
        /// <summary>
        /// Written after the base data; ReadData reads this byte back but does not act on its
        /// value.
        /// </summary>
        private const byte _currentVersion = 1;

        /// <summary>
        /// Empty means no theme is set here, so GetThemeGuid passes over any folder holding this
        /// value and keeps looking upward.
        /// </summary>
        public readonly Guid DEFAULT_THEME_GUID = Guid.Empty;

        /// <summary>
        /// Never null: the setter swaps null for an empty list and ReadData starts over from a new
        /// list.
        /// </summary>
        private ContentPropertyList _properties = new ContentPropertyList();
        private Guid _themeGuid = Guid.Empty;

        public MpsFolder()
        {
        }

        public MpsFolder(string name) : base(name)
        {
        }

        public override int ObjectTypeID { get { return (int)MpsObjectType.Folder; } }

        public ContentPropertyList Properties
        {
            get { return _properties; }
            // Turning null into an empty list lets WriteData and CopyOrClone use the list without
            // null checks.
            set { _properties = value ?? new ContentPropertyList(); }
        }

        public string GetRefPath()
        {
            // Gives a path such as "\R42" for record 42, the prefix of its media reference paths.
            return @"\R" + RecordID.ToString();
        }

        #region Theme

        public Guid ThemeGuid { get { return _themeGuid; } }

        public void SetThemeGuid(Guid themeGuid)
        {
            // Save runs right after the change, which does not happen for edits made through
            // Properties.
            _themeGuid = themeGuid;
            Save();
        }

        /// <summary>The folder's own theme, or the nearest one set on a folder above it.</summary>
        public Guid GetThemeGuid()
        {
            // A page with an empty guid under a project set to G returns G; a non-MpsFolder
            // ancestor is skipped but the walk goes on past it.
            for (DataFolder folder = this; folder != null; folder = folder.FirstParent)
            {
                MpsFolder mpsFolder = folder as MpsFolder;
                if (mpsFolder != null && mpsFolder._themeGuid != DEFAULT_THEME_GUID)
                    return mpsFolder._themeGuid;
            }
            return DEFAULT_THEME_GUID;
        }

        #endregion

        #region Thumbnail

        /// <summary>
        /// Index 0 unless a subclass overrides it; every thumbnail method reads and writes through
        /// this index.
        /// </summary>
        protected virtual int ThumbnailStreamIndex { get { return 0; } }

        public bool HasThumbnail()
        {
            return GetAltStream(ThumbnailStreamIndex) != null;
        }

        public Image LoadThumbnail()
        {
            AltStream stream = GetAltStream(ThumbnailStreamIndex);
            Image img = (stream != null) ? stream.LoadImage() : null;
            // A missing stream and an image that fails to load both fall back, and the base
            // fallback is null.
            return img ?? LoadFallbackThumbnail();
        }

        /// <summary>The picture shown for a folder that has no thumbnail of its own.</summary>
        public virtual Image LoadFallbackThumbnail()
        {
            return null;
        }

        public bool SaveThumbnail(Image image)
        {
            return SaveThumbnail(image, false);
        }

        /// <summary>Stores the image as the thumbnail, and disposes it afterwards when disposeImage is set.</summary>
        public bool SaveThumbnail(Image image, bool disposeImage)
        {
            if (image == null)
                return false;
            // Any exception from Common.SaveImage becomes a false result, and the image is stored
            // without compression.
            bool saved = SaveSpecificAltStream(ThumbnailStreamIndex, delegate(BinaryWriter writer, object tag) {
                try { return Common.SaveImage(image, writer, false); } catch { return false; }
            }, null, RecordCompressionEnum.None);
            // The image is disposed even when the save failed, so the caller must not use it
            // afterwards.
            if (disposeImage)
                image.Dispose();
            return saved;
        }

        /// <summary>Stores the picture in a file as the thumbnail.</summary>
        public bool SaveThumbnail(string fileName)
        {
            try
            {
                // The whole file is read into memory first, so the file is not kept open while the
                // Image exists; a missing or unreadable file, or bytes that are not an image, end
                // in the catches below.
                using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(fileName))))
                    return SaveThumbnail(image, false);
            }
            catch (IOException) { return false; }
            catch (ArgumentException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        public bool ClearThumbnail()
        {
            // Returns false when there is no thumbnail, without calling RemoveAltStream.
            return GetAltStream(ThumbnailStreamIndex) != null && RemoveAltStream(ThumbnailStreamIndex);
        }

        #endregion

        #region Macros

        /// <summary>The Macros system folder, made when first asked for.</summary>
        public MpsSystemFolder MacroStore
        {
            get
            {
                // Reading this property can add a child folder, so read-only checks use
                // FindMacroStore instead.
                MpsSystemFolder store = FindMacroStore();
                if (store == null)
                {
                    store = new MpsSystemFolder(SysFolderType.Macros, "Macros");
                    Add(store);
                }
                return store;
            }
        }

        private MpsSystemFolder FindMacroStore()
        {
            foreach (DataFolder folder in FolderCollection)
            {
                MpsSystemFolder sf = folder as MpsSystemFolder;
                if (sf != null && sf.FolderType == SysFolderType.Macros)
                    return sf;
            }
            return null;
        }

        public bool HasMacros
        {
            get
            {
                MpsSystemFolder store = FindMacroStore();
                // An empty Macros folder that exists counts as having no macros.
                return store != null && store.Count > 0;
            }
        }

        public MpsMacro GetMacro(string name)
        {
            MpsSystemFolder store = FindMacroStore();
            // Null when there is no store, the name is not found, or the record is not a macro.
            return (store != null) ? store.GetRecord(name) as MpsMacro : null;
        }

        public bool AddMacro(MpsMacro macro)
        {
            // Goes through MacroStore, so the first added macro creates the Macros folder.
            return macro != null && MacroStore.Add(macro) != null;
        }

        /// <summary>
        /// This folder's macros, and with includeParents those of the folders above it; with
        /// unique a nearer macro hides one of the same name further up.
        /// </summary>
        public MpsMacro[] GetMacros(bool includeParents, bool unique)
        {
            List<MpsMacro> macros = new List<MpsMacro>();
            // The walk starts at this folder, and names are compared ignoring case, so the first
            // macro seen wins. A page macro "Init" therefore hides a project macro "init".
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Without includeParents the next folder is null, so the loop makes exactly one pass.
            for (DataFolder folder = this; folder != null; folder = includeParents ? folder.FirstParent : null)
            {
                MpsFolder mpsFolder = folder as MpsFolder;
                MpsSystemFolder store = (mpsFolder != null) ? mpsFolder.FindMacroStore() : null;
                if (store == null)
                    continue;
                foreach (DataRecord rec in store)
                {
                    MpsMacro macro = rec as MpsMacro;
                    if (macro != null && (!unique || names.Add(macro.Name)))
                        macros.Add(macro);
                }
            }
            return macros.ToArray();
        }

        #endregion

        #region Variables

        /// <summary>The folder's shared variables, made when first asked for.</summary>
        public MpsVariableStore VariableStore
        {
            get
            {
                MpsVariableStore store = FindVariableStore();
                if (store == null)
                {
                    store = new MpsVariableStore();
                    Add(store);
                }
                return store;
            }
        }

        internal MpsVariableStore FindVariableStore()
        {
            // Only the first variable store among the child records is ever used.
            foreach (DataRecord rec in FileCollection)
            {
                MpsVariableStore store = rec as MpsVariableStore;
                if (store != null)
                    return store;
            }
            return null;
        }

        public bool HasVariables
        {
            get
            {
                MpsVariableStore store = FindVariableStore();
                return store != null && store.Count > 0;
            }
        }

        /// <summary>Whether a variable of this folder (and with recurse, of a folder below) is shown for setup.</summary>
        public bool HasSetupVariables(bool recurse)
        {
            MpsVariableStore store = FindVariableStore();
            if (store != null)
            {
                foreach (MpsVariable variable in store)
                    if (variable.HasFlag(MpsVarFlags.Setup)) return true;
            }
            // Checks this folder first, then searches the children depth-first and stops at the
            // first hit.
            if (recurse)
            {
                foreach (DataFolder folder in FolderCollection)
                {
                    MpsFolder mpsFolder = folder as MpsFolder;
                    if (mpsFolder != null && mpsFolder.HasSetupVariables(true))
                        return true;
                }
            }
            return false;
        }

        public void ResetVariables(bool resetSavedVars)
        {
            MpsVariableStore store = FindVariableStore();
            if (store != null)
                store.ResetVariables(resetSavedVars);
        }

        public void ResetAllVariables(bool resetSavedVars)
        {
            // Resets this folder before its children; each folder without a store is skipped while
            // its children are still visited.
            ResetVariables(resetSavedVars);
            foreach (DataFolder folder in FolderCollection)
            {
                MpsFolder mpsFolder = folder as MpsFolder;
                if (mpsFolder != null)
                    mpsFolder.ResetAllVariables(resetSavedVars);
            }
        }

        /// <summary>Saves the variables marked to be kept, here and in every folder below.</summary>
        public bool SaveAllPersistentVariables()
        {
            // With &=, every store is still saved after one fails, and the result is false if any
            // save failed.
            bool success = true;
            MpsVariableStore store = FindVariableStore();
            if (store != null)
                success &= store.SavePersistentVariables();
            foreach (DataFolder folder in FolderCollection)
            {
                MpsFolder mpsFolder = folder as MpsFolder;
                if (mpsFolder != null)
                    success &= mpsFolder.SaveAllPersistentVariables();
            }
            return success;
        }

        #endregion

        #region Enums

        /// <summary>
        /// The shared enums of this folder, and with includeParents of those above it; with unique
        /// a nearer enum hides one of the same name further up; sorted by name when sorted.
        /// </summary>
        public AseEnum[] GetEnums(bool includeParents, bool unique, bool sorted)
        {
            List<AseEnum> enums = new List<AseEnum>();
            HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (DataFolder folder = this; folder != null; folder = includeParents ? folder.FirstParent : null)
            {
                MpsFolder mpsFolder = folder as MpsFolder;
                MpsVariableStore store = (mpsFolder != null) ? mpsFolder.FindVariableStore() : null;
                if (store == null)
                    continue;
                foreach (AseEnum aseEnum in store.Enums.Values)
                    if (!unique || names.Add(aseEnum.Name)) enums.Add(aseEnum);
            }
            if (sorted)
                enums.Sort(delegate(AseEnum a, AseEnum b) { return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase); });
            return enums.ToArray();
        }

        /// <summary>The nearest enum of that name, here or in a folder above.</summary>
        public AseEnum GetEnum(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            // With unique set, only the nearest enum of each name is kept, so the first match is
            // the nearest one.
            foreach (AseEnum aseEnum in GetEnums(true, true, false))
                if (string.Equals(aseEnum.Name, name, StringComparison.OrdinalIgnoreCase)) return aseEnum;
            return null;
        }

        public bool AddEnum(AseEnum aseEnum)
        {
            if (aseEnum == null || string.IsNullOrEmpty(aseEnum.Name))
                return false;
            // Creates the variable store if needed; an enum of the same name in this folder is
            // replaced, not added twice.
            MpsVariableStore store = VariableStore;
            store.Enums[aseEnum.Name] = aseEnum;
            return store.SaveData();
        }

        #endregion

        #region Persistence

        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy)
        {
            MpsFolder src = srcRecord as MpsFolder;
            // The base record is copied first; a source that is not an MpsFolder fails with
            // nothing copied here.
            if (src == null || !base.CopyOrClone(srcRecord, bCopy))
                return false;
            // Cloned so that the two folders do not share and edit one property list.
            _properties = src._properties.Clone();
            _themeGuid = src._themeGuid;
            return true;
        }

        public override bool ReadData(BinaryReader reader)
        {
            if (!base.ReadData(reader))
                return false;
            reader.ReadByte();
            // Starts from a new list, so an empty or bad XML string leaves empty properties
            // instead of the previous ones.
            _properties = new ContentPropertyList();
            string xml = reader.ReadString();
            if (!string.IsNullOrEmpty(xml))
            {
                try
                {
                    XPathNavigator node = new XPathDocument(new StringReader(xml)).CreateNavigator();
                    // Moves from the document root to its first child before handing the node to
                    // the list.
                    if (node.MoveToFirstChild())
                        _properties.Load(node);
                }
                catch (XmlException)
                {
                }
            }
            _themeGuid = new Guid(reader.ReadBytes(16));
            return true;
        }

        public override bool WriteData(BinaryWriter writer)
        {
            if (!base.WriteData(writer))
                return false;
            writer.Write(_currentVersion);
            StringBuilder xml = new StringBuilder();
            // The XML declaration is left out; BinaryWriter.Write(string) then stores the text
            // with a length prefix, which ReadString reads back.
            using (XmlWriter xmlWriter = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
                _properties.Save(xmlWriter);
            writer.Write(xml.ToString());
            // Always 16 bytes, matching the ReadBytes(16) in ReadData.
            writer.Write(_themeGuid.ToByteArray());
            return true;
        }

        #endregion
    }
}
