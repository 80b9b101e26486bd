using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using DataManager;
using PelteMex.Core;
using PelteMex.LWData;

namespace ProjectSys
{
    /// <summary>
    /// The media a project file embeds: images, metafiles, sounds, videos, library symbols and
    /// other files, each kind in its own MpsMediaCacheFolder under the file's "Media" folder.
    /// Objects name a medium by a link such as "IMAGE:Photo", "SOUND:Recording" or "SYM:2835"
    /// (a kind, a colon and the record's name) and count their uses with AddReference under a
    /// path of their own; CommitReferences embeds what gained a first use and drops what lost
    /// its last one.
    /// </summary>
    public class MpsMediaCacheManager : IEnumerable<DataRecord>
    {
        [Flags]
        public enum CommitResult
        {
            NoChange = 0,
            Added = 1,
            Removed = 2,
        }

        public const string MediaFolderName = "Media";
        private const string SymbolPrefix = "SYM";

        private static readonly FileType[] FolderTypes =
            { FileType.Image, FileType.Wmf, FileType.Sound, FileType.Video, FileType.WordCell, FileType.Unknown };

        private readonly MpsManager _manager;
        private string _tempDir;

        public MpsMediaCacheManager(MpsManager manager)
        {
            _manager = manager;
        }

        /// <summary>While set, CommitReferences holds the counted changes back.</summary>
        public bool PendCommits { get; set; }

        /// <summary>When set, what commits embed and drop is written here.</summary>
        public StreamWriter LogWriter { get; set; }

        #region Folders and links

        private SortedDataFolder GetMediaRoot(bool create)
        {
            DataFolder root = (_manager != null) ? _manager.RootFolder : null;
            if (root == null)
                return null;
            // Found by its kind as well as its name, as the root project may have the same name.
            SortedDataFolder media = null;
            foreach (DataFolder folder in root.FolderCollection)
            {
                if (folder.GetType() == typeof(SortedDataFolder) && folder.Name == MediaFolderName)
                    media = (SortedDataFolder)folder;
            }
            if (media == null && create)
            {
                media = new SortedDataFolder(MediaFolderName);
                root.Add(media);
            }
            return media;
        }

        public IEnumerator<DataRecord> GetEnumerator()
        {
            SortedDataFolder media = GetMediaRoot(false);
            return (media != null) ? media.GetEnumerator() : ((IEnumerable<DataRecord>)new DataRecord[0]).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>The kind of folder a medium of this type goes into.</summary>
        private static FileType FolderTypeOf(FileType type)
        {
            switch (type)
            {
                case FileType.Image:
                case FileType.ImageFile:
                case FileType.Picture:
                case FileType.BitmapImage:
                    return FileType.Image;
                case FileType.Wmf:
                    return FileType.Wmf;
                case FileType.Sound:
                case FileType.SoundRecord:
                case FileType.RecSound:
                case FileType.AudioFile:
                    return FileType.Sound;
                case FileType.Video:
                case FileType.Movie:
                    return FileType.Video;
                case FileType.WordCell:
                    return FileType.WordCell;
                default:
                    return FileType.Unknown;
            }
        }

        /// <summary>The kind of a link ("IMAGE", "SOUND", ...) for media of this type.</summary>
        public string FileTypeToRefName(FileType type)
        {
            switch (FolderTypeOf(type))
            {
                case FileType.Image:
                case FileType.Wmf:
                    return "IMAGE";
                case FileType.Sound:
                    return "SOUND";
                case FileType.Video:
                    return "VIDEO";
                case FileType.WordCell:
                    return SymbolPrefix;
                default:
                    return "FILE";
            }
        }

        private static FileType FileTypeOfFile(string fileName)
        {
            foreach (FileType type in new[] { FileType.Wmf, FileType.Image, FileType.Sound, FileType.Video })
            {
                if (FileExtensionManager.IsFileType(type, fileName))
                    return type;
            }
            return FileType.Unknown;
        }

        private MpsMediaCacheFolder GetFolder(FileType type, bool create)
        {
            FileType folderType = FolderTypeOf(type);
            SortedDataFolder media = GetMediaRoot(create);
            if (media == null)
                return null;
            string name = folderType.ToString();
            MpsMediaCacheFolder folder = media.GetRecord(name) as MpsMediaCacheFolder;
            if (folder == null && create)
            {
                folder = new MpsMediaCacheFolder(folderType, name);
                media.Add(folder);
            }
            return folder;
        }

        private IEnumerable<MpsMediaCacheFolder> FoldersOfRefName(string refName)
        {
            foreach (FileType type in FolderTypes)
            {
                if (string.Equals(FileTypeToRefName(type), refName, StringComparison.OrdinalIgnoreCase))
                {
                    MpsMediaCacheFolder folder = GetFolder(type, false);
                    if (folder != null)
                        yield return folder;
                }
            }
        }

        private static bool SplitLink(string id, out string refName, out string name)
        {
            refName = name = null;
            int colon = (id != null) ? id.IndexOf(':') : -1;
            if (colon <= 0 || colon == id.Length - 1)
                return false;
            refName = id.Substring(0, colon);
            name = id.Substring(colon + 1);
            return true;
        }

        /// <summary>The record a link names, and where it stands in the file; null for anything that is not an embedded link.</summary>
        public MediaDataRecord GetRecordByRefName(string id, out string storageUri)
        {
            storageUri = null;
            string refName, name;
            if (!SplitLink(id, out refName, out name))
                return null;
            foreach (MpsMediaCacheFolder folder in FoldersOfRefName(refName))
            {
                MediaDataRecord rec = folder.GetRecord(name) as MediaDataRecord;
                if (rec != null)
                {
                    storageUri = rec.GetFullPathName();
                    return rec;
                }
            }
            return null;
        }

        private MediaDataRecord GetRecord(string id)
        {
            string storageUri;
            return GetRecordByRefName(id, out storageUri);
        }

        /// <summary>The records of one kind named name; null when there are none.</summary>
        public List<MediaDataRecord> GetRecords(string refName, string name)
        {
            List<MediaDataRecord> list = new List<MediaDataRecord>();
            foreach (MpsMediaCacheFolder folder in FoldersOfRefName(refName))
            {
                foreach (DataRecord rec in folder)
                {
                    MediaDataRecord media = rec as MediaDataRecord;
                    if (media != null && string.Equals(media.Name, name, StringComparison.OrdinalIgnoreCase))
                        list.Add(media);
                }
            }
            return (list.Count > 0) ? list : null;
        }

        public bool IsSymbolReference(string id)
        {
            string refName, name;
            return SplitLink(id, out refName, out name) && string.Equals(refName, SymbolPrefix, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region References

        /// <summary>
        /// Counts one use of the medium id by refPath. A library symbol gets a record the first
        /// time; anything that is not a link (a plain file path) counts nothing.
        /// </summary>
        public bool AddReference(string id, string refPath)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(refPath))
                return false;
            MediaDataRecord rec = GetRecord(id);
            if (rec != null)
                return rec.AddReference(refPath);
            if (!IsSymbolReference(id))
                return false;
            string refName, name;
            SplitLink(id, out refName, out name);
            MpsMediaCacheFolder folder = GetFolder(FileType.WordCell, true);
            return folder != null && folder.AddReference(name, id, FileType.WordCell, refPath);
        }

        public bool RemoveReferenceBranch(string refIdStartsWith)
        {
            bool success = true;
            foreach (DataRecord rec in this)
            {
                MpsMediaCacheFolder folder = rec as MpsMediaCacheFolder;
                if (folder != null)
                    success &= folder.RemoveReferenceBranch(refIdStartsWith);
            }
            return success;
        }

        public void ClearAllReferences()
        {
            foreach (DataRecord rec in this)
            {
                MpsMediaCacheFolder folder = rec as MpsMediaCacheFolder;
                if (folder == null)
                    continue;
                foreach (DataRecord child in folder)
                {
                    MediaDataRecord media = child as MediaDataRecord;
                    if (media != null)
                        media.ClearAllReferences();
                }
            }
        }

        public bool CommitReferences()
        {
            CommitResult result;
            return CommitReferences(out result);
        }

        /// <summary>Embeds the media that gained their first use and deletes those left with none.</summary>
        public bool CommitReferences(out CommitResult result)
        {
            result = CommitResult.NoChange;
            if (PendCommits)
                return true;
            bool success = true;
            foreach (DataRecord rec in new List<DataRecord>(this))
            {
                MpsMediaCacheFolder folder = rec as MpsMediaCacheFolder;
                if (folder == null)
                    continue;
                int before = folder.Count;
                CommitResult folderResult;
                success &= folder.CommitReferences(out folderResult);
                result |= folderResult;
                if (LogWriter != null && folderResult != CommitResult.NoChange)
                    LogWriter.WriteLine("{0}: {1} ({2} records before, {3} after)", folder.Name, folderResult, before, folder.Count);
            }
            return success;
        }

        #endregion

        #region Embedding

        public string CreateEmbeddedLink(string fileName)
        {
            return CreateEmbeddedLink(fileName, null);
        }

        /// <summary>
        /// Embeds a file now and gives its link, named linkName (or the file's name) where that is
        /// free. A file already embedded gives its link again.
        /// </summary>
        public string CreateEmbeddedLink(string fileName, string linkName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return null;
            FileType type = FileTypeOfFile(fileName);
            MpsMediaCacheFolder folder = GetFolder(type, true);
            if (folder == null)
                return null;
            MediaDataRecord existing = folder.GetRecordByMediaUid(MediaDataRecord.CreateMediaUid(fileName));
            if (existing != null && existing.AltStreamCount > 0)
                return FileTypeToRefName(type) + ":" + existing.Name;
            string name = folder.GenerateUniqueName(string.IsNullOrEmpty(linkName) ? Path.GetFileName(fileName) : linkName);
            if (!folder.AddReference(name, fileName, FolderTypeOf(type), null))
                return null;
            MediaDataRecord rec = folder.GetRecord(name) as MediaDataRecord;
            if (rec == null || !rec.SaveFile(fileName))
                return null;
            return FileTypeToRefName(type) + ":" + name;
        }

        public string CreateLinkedImage(Image image)
        {
            return CreateLinkedImage(image, null);
        }

        /// <summary>Embeds an image (a metafile stays a metafile) and gives its link, named name where that is free.</summary>
        public string CreateLinkedImage(Image image, string name)
        {
            if (image == null)
                return null;
            FileType type = (image is Metafile) ? FileType.Wmf : FileType.Image;
            MpsMediaCacheFolder folder = GetFolder(type, true);
            if (folder == null)
                return null;
            name = folder.GenerateUniqueName(string.IsNullOrEmpty(name) ? "Image" : name);
            if (!folder.AddReference(name, name, type, null))
                return null;
            MediaDataRecord rec = folder.GetRecord(name) as MediaDataRecord;
            if (rec == null || !rec.SaveImage(image, 0))
                return null;
            return FileTypeToRefName(type) + ":" + name;
        }

        /// <summary>The link of the image embedded under name, embedding image there first when there is none.</summary>
        public string CreateLinkedImageIfNecessary(Image image, string name)
        {
            MediaDataRecord rec = GetRecord(FileTypeToRefName(FileType.Image) + ":" + name);
            if (rec != null && rec.AltStreamCount > 0)
                return FileTypeToRefName(FileType.Image) + ":" + rec.Name;
            return CreateLinkedImage(image, name);
        }

        public string CreateLinkedSymbolIfNecessary(Image image, string name)
        {
            return CreateLinkedImageIfNecessary(image, name);
        }

        public string CreateLinkedAudioIfNecessary(byte[] bytes, string name, string extension)
        {
            return CreateLinkedBytesIfNecessary(FileType.Sound, bytes, name, extension, RecordCompressionEnum.ZipLib);
        }

        public string CreateLinkedVideoIfNecessary(byte[] bytes, string name, string extension)
        {
            return CreateLinkedBytesIfNecessary(FileType.Video, bytes, name, extension, RecordCompressionEnum.None);
        }

        private string CreateLinkedBytesIfNecessary(FileType type, byte[] bytes, string name, string extension, RecordCompressionEnum compression)
        {
            if (bytes == null || string.IsNullOrEmpty(name))
                return null;
            string link = FileTypeToRefName(type) + ":" + name;
            MediaDataRecord rec = GetRecord(link);
            if (rec != null && rec.AltStreamCount > 0)
                return link;
            MpsMediaCacheFolder folder = GetFolder(type, true);
            if (folder == null)
                return null;
            if (rec == null && !folder.AddReference(name, name + extension, type, null))
                return null;
            rec = folder.GetRecord(name) as MediaDataRecord;
            if (rec == null || !rec.SaveBytes(bytes, 0, compression, extension))
                return null;
            rec.Save();
            return link;
        }

        #endregion

        #region Reading media

        /// <summary>
        /// A file that holds the medium of a link, to play or show: the embedded data written to
        /// a temporary file, or the source file while it is not embedded yet. Anything that is
        /// not a link is given back as it is.
        /// </summary>
        public string GetEmbeddedFileName(string id)
        {
            MediaDataRecord rec = GetRecord(id);
            if (rec == null)
                return id;
            DataRecord.AltStream stream = rec.GetAltStream(0);
            if (stream == null)
                return rec.MediaName;
            if (_tempDir == null)
            {
                _tempDir = Path.Combine(Path.GetTempPath(), "PelteMexMedia", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_tempDir);
            }
            string ext = string.IsNullOrEmpty(rec.MediaName) ? "" : Path.GetExtension(rec.MediaName);
            string path = Path.Combine(_tempDir, "R" + rec.RecordID + "_" + stream.RecordLocation + ext);
            if (!File.Exists(path) && !stream.Export(path))
                return null;
            return path;
        }

        /// <summary>Deletes the temporary files GetEmbeddedFileName wrote.</summary>
        internal void DeleteTempFiles()
        {
            if (_tempDir == null)
                return;
            try { Directory.Delete(_tempDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            _tempDir = null;
        }

        public Image LoadImage(string id)
        {
            Image[] images = LoadImages(id);
            return (images != null && images.Length > 0) ? images[0] : null;
        }

        /// <summary>Every frame of an image link; a library symbol not embedded comes from the library, a path from its file.</summary>
        public Image[] LoadImages(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            MediaDataRecord rec = GetRecord(id);
            if (rec != null && rec.AltStreamCount > 0)
            {
                List<Image> images = new List<Image>();
                for (int i = 0; i < rec.AltStreamCount; i++)
                {
                    Image img = rec.LoadImage(i);
                    if (img != null)
                        images.Add(img);
                }
                return (images.Count > 0) ? images.ToArray() : null;
            }
            if (IsSymbolReference(id))
                return (LWDataManager.LanguageManager != null) ? LWDataManager.LanguageManager.GetImages(id) : null;
            if (rec == null && File.Exists(id))
            {
                try { return new[] { Image.FromStream(new MemoryStream(File.ReadAllBytes(id))) }; }
                catch (ArgumentException) { return null; }
            }
            return null;
        }

        public bool HasImageAvailable(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            MediaDataRecord rec = GetRecord(id);
            if (rec != null && rec.AltStreamCount > 0)
                return true;
            if (IsSymbolReference(id))
                return LWDataManager.LanguageManager != null && LWDataManager.LanguageManager.HasSymbolRecord(id);
            return rec == null && File.Exists(id);
        }

        #endregion

        /// <summary>Copies into this file the media of another that it does not hold under the same name.</summary>
        internal void ImportMedia(MpsMediaCacheManager from)
        {
            if (from == null || from == this)
                return;
            foreach (DataRecord rec in from)
            {
                MpsMediaCacheFolder srcFolder = rec as MpsMediaCacheFolder;
                if (srcFolder == null)
                    continue;
                MpsMediaCacheFolder destFolder = GetFolder(srcFolder.FileType, true);
                if (destFolder == null)
                    continue;
                foreach (DataRecord media in srcFolder.GetContents(false))
                {
                    if (destFolder.GetRecord(media.Name) == null)
                        media.CopyTo(destFolder);
                }
            }
        }
    }
}
