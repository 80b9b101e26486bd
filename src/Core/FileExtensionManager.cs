/*
 * Each FileType maps to a FileExtInfo in one static table, and every public method reads that
 * table through GetFileInfo. GetFileInfo falls back to the Unknown entry, so callers always get an
 * entry back. Default extensions, checks of file names against a type, and file dialog filter
 * strings all come from the same entry. Unknown and All list no extensions, so their default
 * extension is "" and their dialog pattern is "*.*".
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PelteMex.Core
{
    /// <summary>
    /// Knows the extensions of each FileType: the default one for new files, whether a file name
    /// is of a type, and the filter string of a file dialog.
    /// </summary>
    public static class FileExtensionManager
    {
        /// <summary>
        /// The table is filled once when the class is first used and is never changed afterwards.
        /// The first extension of each entry is the default one, so Package gives ".zbp" and
        /// BitmapImage gives ".bmp". Some extensions belong to more than one type, such as ".bptf"
        /// for ProjectTemplate, Template and Evnelia7_Overlay. A file name can therefore pass
        /// IsFileType for several types.
        /// </summary>
        private static readonly Dictionary<FileType, FileExtInfo> _types = new Dictionary<FileType, FileExtInfo>
        {
            { FileType.Unknown, new FileExtInfo("Unknown Files") },
            { FileType.All, new FileExtInfo("All Files") },
            { FileType.Project, new FileExtInfo("Activities", ".bpf") },
            { FileType.ProjectXml, new FileExtInfo("Activity XML Files", ".xml") },
            { FileType.ProjectTemplate, new FileExtInfo("Activity Templates", ".bptf") },
            { FileType.Template, new FileExtInfo("Templates", ".bptf") },
            { FileType.CategorizedTemplate, new FileExtInfo("Categorized Templates", ".bctf") },
            { FileType.CategorizedTemplateSample, new FileExtInfo("Template Samples", ".bstf") },
            { FileType.SampleProjectTemplate, new FileExtInfo("Sample Templates", ".bstf") },
            { FileType.MarketProject, new FileExtInfo("Store Activities", ".bpm") },
            { FileType.Gadget, new FileExtInfo("Gadgets", ".bpg") },
            // a page is copied from an overlay or from a one-page template, as the new page dialog hands them on
            { FileType.Evnelia7_Overlay, new FileExtInfo("Overlays", ".bpo", ".bptf", ".bctf", ".bstf") },
            { FileType.Package, new FileExtInfo("Packages", ".zbp", ".zip", ".bm2") },
            { FileType.Image, new FileExtInfo("Images", ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".wmf", ".emf", ".ico") },
            { FileType.ImageFile, new FileExtInfo("Images", ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".wmf", ".emf") },
            { FileType.Picture, new FileExtInfo("Pictures", ".png", ".jpg", ".jpeg", ".gif", ".bmp") },
            { FileType.BitmapImage, new FileExtInfo("Bitmaps", ".bmp", ".png", ".jpg", ".jpeg", ".gif", ".tif", ".tiff") },
            { FileType.Wmf, new FileExtInfo("Metafiles", ".wmf", ".emf") },
            { FileType.Media, new FileExtInfo("Media Files", ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".wmf", ".emf", ".wav", ".mp3", ".wma", ".ogg", ".flac", ".mp4", ".m4v", ".wmv", ".mpeg", ".flv") },
            { FileType.Sound, new FileExtInfo("Sounds", ".wav", ".mp3", ".wma", ".ogg", ".flac") },
            { FileType.SoundRecord, new FileExtInfo("Sounds", ".wav", ".mp3", ".wma", ".ogg", ".flac") },
            { FileType.RecSound, new FileExtInfo("Recorded Sounds", ".wav") },
            { FileType.AudioFile, new FileExtInfo("Audio Files", ".wav", ".mp3", ".wma", ".ogg", ".flac") },
            { FileType.Video, new FileExtInfo("Videos", ".mp4", ".m4v", ".wmv", ".mpeg", ".flv") },
            { FileType.Movie, new FileExtInfo("Movies", ".mp4", ".m4v", ".wmv", ".mpeg", ".flv") },
            { FileType.Text, new FileExtInfo("Text Files", ".txt") },
            { FileType.TextDocs, new FileExtInfo("Text Documents", ".txt", ".dvml") },
            { FileType.Txt, new FileExtInfo("Text Files", ".txt") },
            { FileType.WordCell, new FileExtInfo("Word Cells", ".wcl") },
            { FileType.LinguisticFile, new FileExtInfo("Word Lists", ".txt", ".xtk") },
            { FileType.InputDataFile, new FileExtInfo("Data Files", ".xml", ".txt", ".csv") },
            { FileType.SwitchConfiguration, new FileExtInfo("Switch Configurations", ".swc") },
            { FileType.ExecutableFile, new FileExtInfo("Programs", ".exe") },
        };

        /// <summary>
        /// A type missing from the table, such as a number cast to FileType outside the enum, gets
        /// the Unknown entry rather than an exception.
        /// </summary>
        public static FileExtInfo GetFileInfo(FileType type)
        {
            FileExtInfo info;
            return _types.TryGetValue(type, out info) ? info : _types[FileType.Unknown];
        }

        public static string GetDefaultExtension(FileType type)
        {
            // Image gives ".png", and Unknown or All give "" because they list no extensions.
            return GetFileInfo(type).DefaultExtension;
        }

        /// <summary>
        /// Compares the file's extension without regard to case; All takes any file.
        /// </summary>
        public static bool IsFileType(FileType type, string fileName)
        {
            // This test comes before the All check, so a null or empty name is refused even for
            // All.
            if (string.IsNullOrEmpty(fileName))
                return false;
            if (type == FileType.All)
                return true;
            // Path.GetExtension keeps the leading dot, which matches how the table stores
            // extensions. "notes.TXT" gives ".TXT" and matches Text without regard to case.
            // "archive.tar.zip" gives only ".zip", and a name with no extension gives "", which
            // matches no entry.
            string ext = Path.GetExtension(fileName);
            foreach (string known in GetFileInfo(type).ExtensionList)
            {
                if (string.Equals(known, ext, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        public static string GetWinFileDlgFilter(FileType type)
        {
            return GetWinFileDlgFilter(type, false);
        }

        /// <summary>
        /// Filters are joined with "|" as the file dialog expects. With includeAllFiles, Sound
        /// gives "Sounds (*.wav;*.mp3;*.wma;*.ogg;*.flac)|*.wav;*.mp3;*.wma;*.ogg;*.flac|All Files
        /// (*.*)|*.*".
        /// </summary>
        public static string GetWinFileDlgFilter(FileType type, bool includeAllFiles)
        {
            string filter = GetFileInfo(type).DialogFilter;
            // For All itself the extra pair is skipped, so the dialog does not list "All Files"
            // twice.
            if (includeAllFiles && type != FileType.All)
                filter += "|" + _types[FileType.All].DialogFilter;
            return filter;
        }
    }
}
