/*
 * Stores one media item (an image, another kind of file, or raw bytes) inside a data record and
 * tracks which referencing objects still use it. References are added and removed by id as pending
 * MediaRef states. CommitReferences later settles those states: it embeds the media into alt
 * stream 0 when that stream is missing and saves the record, or deletes the record once no
 * references remain. The media's identity is its UID, which joins the checksum (normally the file
 * length in bytes) to the media name. A containing folder can use the UID to look records up.
 * Images are stored either as the original file or frame by frame as PNG or JPEG streams, and
 * WriteData persists only the references not marked removed.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using DataManager;
using PelteMex.Core;
using PelteMex.LWData;

namespace ProjectSys
{
    /////////////////////////////////////////////////////////////////////////////
    // MediaDataRecord

    public class MediaDataRecord : DataRecord
    {
        // Members...
        
        private const byte _currentVersion = 1;
        /// <summary>
        /// Source file path or generated name of the media; together with _checkSum it forms the
        /// UID returned by GetMediaUid.
        /// </summary>
        private string _mediaName;                  // Name used to embed this data
        private FileType _fileType;                 // Image, Sound, etc.
        /// <summary>
        /// Holds the file length from GetCheckSum, the byte count from SaveBytes, or -1 for
        /// WordCell media; 0 means not computed yet or the file could not be read.
        /// </summary>
        private int _checkSum;                      // GetCheckSum(_mediaName)
        /// <summary>
        /// Created lazily by AddReference or ReadData, so every reader checks it for null. Entries
        /// marked Removed stay in the list until CommitReferences drops them.
        /// </summary>
        private List<MediaRef> _refIdList;
        /// <summary>
        /// Set by every reference change; CommitReferences returns early until it is true.
        /// </summary>
        private bool _modified;

        public override int ObjectTypeID
        {
            get { return (int)ContentObjectTypes.Media; }
        }

        public string MediaName
        {
            get { return _mediaName; }
        }

        public FileType FileType
        {
            get { return _fileType; }
        }

        public int CheckSum
        {
            get { return _checkSum; }
        }        

        //
        // Object Lifetime
        //

        public MediaDataRecord()
        {
        }

        /// <summary>
        /// Starts modified with one New reference (if refId is non-empty), so the first
        /// CommitReferences embeds and saves the media. The checksum stays 0 here; the cache folder
        /// calls ComputeCheckSum right after construction.
        /// </summary>
        public MediaDataRecord(string name, string mediaName, FileType fileType, string refId)
            : base(name)
        {
            _mediaName = mediaName;
            _fileType = fileType;
            _modified = true;
            AddReference(refId);
        }

        // Uid

        public static int GetCheckSum(string mediaName)
        {
            // Uses the file's length in bytes as the checksum, cast to int; any failure, such as a
            // missing file, yields 0 instead of an exception.
            try
            {
                FileInfo fileInfo = new FileInfo(mediaName);
                return (int)fileInfo.Length;
            }
            catch
            {
                return 0;
            }
        }

        public static string CreateMediaUid(string mediaName)
        {
            return CreateMediaUid(mediaName, GetCheckSum(mediaName));
        }

        public static string CreateMediaUid(string mediaName, int checkSum)
        {
            // For example, a 2048-byte file named pic.png gives the UID "2048:pic.png".
            return checkSum.ToString() + ":" + mediaName;
        }

        public string GetMediaUid()
        {
            return CreateMediaUid(_mediaName, _checkSum);
        }

        /// <summary>
        /// Reads the file length only while the checksum is still 0, so a value already set by
        /// SaveBytes or by WordCell embedding (-1) is kept. Returns true when the checksum is still
        /// 0 afterwards.
        /// </summary>
        public bool ComputeCheckSum()
        {
            if (_checkSum == 0)
                _checkSum = GetCheckSum(_mediaName);

            return (_checkSum == 0);
        }

        // References

        public IEnumerable<string> EnumRefIds()
        {
            if (_refIdList == null)
                yield break;

            // Yields every entry's id, including ones marked Removed that have not been committed
            // yet.
            foreach (MediaRef mediaRef in _refIdList)
            {
                yield return mediaRef.Id;
            }
        }

        /// <summary>
        /// An id that is already active changes nothing and returns true. An id previously marked
        /// Removed is revived as Reused rather than New, so the next commit neither reports it as
        /// added nor drops it. Only an unknown id adds a New entry. Matching ignores case, and a
        /// null or empty id returns false.
        /// </summary>
        public bool AddReference(string refId)
        {
            if (string.IsNullOrEmpty(refId))
                return false;

            if (_refIdList == null)
                _refIdList = new List<MediaRef>();

            if (FindReference(refId, true) >= 0)
                return true;

            int existingIndex = FindReference(refId, false);

            if (existingIndex >= 0)
            {
                _refIdList[existingIndex].Type = MediaRefType.Reused;
            }
            else
            {
                _refIdList.Add(new MediaRef(refId));
            }

            _modified = true;

            return true;
        }

        /// <summary>
        /// Marks only an active entry; a missing or already removed id returns false. The entry
        /// stays in the list until CommitReferences, which deletes the record if no references are
        /// left.
        /// </summary>
        public bool RemoveReference(string refId)
        {
            if (_refIdList == null)
                return false;

            int activeIndex = FindReference(refId, true);

            if (activeIndex < 0)
                return false;

            _refIdList[activeIndex].Type = MediaRefType.Removed;
            _modified = true;
            
            Save();         // We don't want to wait for a CommitReferences.
                            // We won't know until then to decide if the data record needs to be deleted.

            return true;
        }

        public bool RemoveReferenceBranch(string refIdStartsWith)
        {
            // There are places in code where the UI allows removing image from the library.
            // We don't have a direct connection between this MediaDataRecord and the objects
            // we are removing from paths, but we do have the containing path names in the
            // reference id's.
            //
            // In order to avoid introducing a lot of unnecessary delays, we just treat the
            // media as removed without deleting it right away.  That should keep the UI snappy.

            if (_refIdList == null)
                return true;

            // The prefix match ignores case, so one path prefix marks every reference under it.
            // Nothing is saved here, and the method returns true even when nothing matched.
            for (int Idx = 0; Idx < _refIdList.Count; Idx++)
            {
                MediaRef mediaRef = _refIdList[Idx];

                if (mediaRef.Type != MediaRefType.Removed &&
                    mediaRef.Id.StartsWith(refIdStartsWith, StringComparison.OrdinalIgnoreCase))
                {
                    _refIdList[Idx].Type = MediaRefType.Removed;
                    _modified = true;
                }
            }

            return true;
        }

        public void ClearAllReferences()
        {
            // NOTE: At this time, you should also reset your Name and _mediaName.
            //       You should NOT try to re-add any references.

            if (_refIdList == null)
                return;

            // Entries are only marked here. The next CommitReferences removes them all and,
            // finding none left, deletes the record.
            for (int Idx = 0; Idx < _refIdList.Count; Idx++)
            {
                _refIdList[Idx].Type = MediaRefType.Removed;
            }

            _modified = true;
        }

        /// <summary>
        /// Settles pending reference states in one pass: New becomes Reused, Removed entries are
        /// dropped, and a Reused entry with no alt stream 0 triggers another embedding attempt.
        /// result ends as Added or Removed for whichever such entry was processed last, otherwise
        /// NoChange. Returns Delete's result when no references remain, otherwise true.
        /// </summary>
        public bool CommitReferences(out MpsMediaCacheManager.CommitResult result)
        {
            result = MpsMediaCacheManager.CommitResult.NoChange;

            if (_modified == false)
                return true;

            // Cleared before the work, so a repeated call with no new changes returns immediately.
            _modified = false;

            bool saveFlag = false;

            if (_refIdList != null)
            {
                // Indices are collected in ascending order and removed after the loop, so the
                // loop's indices stay valid while it runs.
                List<int> removeList = new List<int>(_refIdList.Count);

                for (int Idx = 0; Idx < _refIdList.Count; Idx++)
                {
                    MediaRef entry = _refIdList[Idx];

                    switch (entry.Type)
                    {
                        case MediaRefType.New:
                            result = MpsMediaCacheManager.CommitResult.Added;
                            entry.Type = MediaRefType.Reused;
                            saveFlag = true;
                            break;

                        case MediaRefType.Removed:
                            result = MpsMediaCacheManager.CommitResult.Removed;
                            removeList.Add(Idx);
                            saveFlag = true;
                            break;

                        case MediaRefType.Reused:
                            if (GetAltStream(0) == null)
                                saveFlag = true;    // Looks like embedding failed earlier. Try again.

                            break;
                    }
                } // END for (int Idx = 0; Idx < _refIdList.Count; Idx++)

                // Each earlier removal shifts later items down by one. For removeList [1, 3],
                // RemoveAt(1) and then RemoveAt(2) remove the original items 1 and 3.
                int offset = 0;

                foreach (int entry in removeList)
                {
                    _refIdList.RemoveAt(entry - offset);
                    offset++;
                }
            }

            if (saveFlag)       // One or more references were modified.
            {
                // Removed entries are already gone at this point, so Count covers only live
                // references.
                if (_refIdList != null && _refIdList.Count > 0)
                {
                    // Embeds only if alt stream 0 does not exist yet; an existing stream is kept.
                    MaybeEmbedMedia();

                    Save();     // Media was modified or added or removed.
                }
                else
                {
                    // NO REFERENCES.
                    // We need to remove this record from our database's media library.

                    System.Console.WriteLine("Deleting Object:  ref: '{0}'  Type: {1}  media: '{2}'", 
                        Name,  _fileType.ToString(), _mediaName);

                    return Delete();
                }
            }

            return true;
        }

        /// <summary>
        /// Counts entries not marked Removed, which are exactly the references WriteData persists.
        /// </summary>
        public int GetNumReferences()
        {
            if (_refIdList == null)
                return 0;

            int numRefs = 0;

            for (int Idx = 0; Idx < _refIdList.Count; Idx++)
            {
                MediaRef mediaRef = _refIdList[Idx];

                if (mediaRef.Type != MediaRefType.Removed)
                    numRefs++;
            }

            return numRefs;
        }

        //
        // Media Storage
        //

        public Bitmap LoadBitmap()
        {
            return LoadBitmap(0);
        }

        /// <summary>
        /// Item indexes select alt streams; index 0 holds the stored file or the first frame.
        /// Returns null when that stream does not exist.
        /// </summary>
        public Bitmap LoadBitmap(int itemIdx)
        {
            AltStream itemRecord = GetAltStream(itemIdx);

            if (itemRecord == null)
                return null;

            return itemRecord.LoadBitmap();
        }

        public Image LoadImage()
        {
            return LoadImage(0);
        }

        public Image LoadImage(int itemIdx)
        {
            AltStream itemRecord = GetAltStream(itemIdx);

            if (itemRecord == null)
                return null;

            return itemRecord.LoadImage();
        }

        public bool GetEmbeddedObjectInfo(out int location, out int length, out string fileExt)
        {
            return GetEmbeddedObjectInfo(0, out location, out length, out fileExt);
        }

        /// <summary>
        /// On success, location and length come from the alt stream, and fileExt is the media
        /// name's extension including the dot (for example ".png"), or null when there is no media
        /// name. When the stream is missing, the numbers are zeroed and fileExt is null.
        /// </summary>
        public bool GetEmbeddedObjectInfo(int itemIdx, out int location, out int length, out string fileExt)
        {
            AltStream itemRecord = GetAltStream(itemIdx);

            if (itemRecord == null)
            {
                location = length = 0;
                fileExt = null;
                return false;
            }

            location = itemRecord.DataLocation;
            length = itemRecord.DataLength;

            fileExt = (string.IsNullOrEmpty(MediaName) ? null : Path.GetExtension(MediaName));

            return true;
        }

        /// <summary>
        /// Needs at least one existing alt stream. A null or empty fileName re-embeds the current
        /// media file. Any other name is saved first, and only on success does it become the new
        /// media name, with a fresh checksum and a record Save.
        /// </summary>
        public bool ReEmbedFile(string fileName)
        {
            if (AltStreamCount < 1)
            {
                // You must first EMBED this file before switching your reference to another file.
                return false;
            }

            bool switchingFiles = (string.IsNullOrEmpty(fileName) == false);

            if (SaveFile(switchingFiles ? fileName : _mediaName) == false)
            {
                return false;
            }

            if (switchingFiles)
            {
                // Update our Reference to point to the new file.
                
                _mediaName = fileName;
                _checkSum = GetCheckSum(_mediaName);

                Save();
            }

            return true;
        }

        /// <summary>
        /// A negative itemIdx appends a new stream at index AltStreamCount. Exceptions from
        /// Common.SaveImage become false, and the stream is stored uncompressed.
        /// </summary>
        public bool SaveImage(Image image, int itemIdx)
        {
            if (image == null)
                return false;

            if (itemIdx < 0)
            {
                itemIdx = AltStreamCount;
            }

            return SaveSpecificAltStream(itemIdx,
                delegate(BinaryWriter writer, object tag)
                {
                    try
                    {
                        return Common.SaveImage(image, writer, false);
                    }
                    catch
                    {
                        return false;
                    }
                },
                null, RecordCompressionEnum.None);
        }

        /// <summary>
        /// Replaces the checksum with the byte count and the media name with the record name plus
        /// extension, so the UID changes. For example, 300 bytes with name img and extension .png
        /// give "300:img.png". A negative itemIdx appends a stream.
        /// </summary>
        public bool SaveBytes(byte [] bytes, int itemIdx, RecordCompressionEnum compressionType, string extension)
        {
            if (bytes == null)
                return false;

            _checkSum = bytes.Length;
            _mediaName = Name + extension;

            if (itemIdx < 0)
            {
                itemIdx = AltStreamCount;
            }

            return SaveSpecificAltStream(itemIdx,
                delegate(BinaryWriter writer, object tag)
                {
                    try
                    {
                        writer.Write(bytes);

                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                },
                null, compressionType);
        }

        /// <summary>
        /// Non-image files are zip-compressed whole into stream 0. A single-frame image with alpha,
        /// or a metafile, is stored as the original file in stream 0, compressed only for
        /// metafiles. Any other image, including an ordinary single-frame one, is re-encoded frame
        /// by frame into streams 0 to frameCount-1. Returns the result of the last save attempted,
        /// or false on any exception.
        /// </summary>
        public bool SaveFile(string fileName)
        {
            bool retVal = false;        // Return Success

            if (FileExtensionManager.IsFileType(FileType.Image, fileName))
            {
                Image img = null;

                try
                {
                    using (img = Image.FromFile(fileName))
                    {
                        if (img == null)
                            return false;

                        int frameCount = 1;
                        FrameDimension frameDim = null;

                        try
                        {
                            // If frame detection throws, the image is treated as a single frame.
                            frameDim = Utilities.GetFrameDimension(img);
                            // For example, a GIF with 12 frames gives frameCount 12, and frame 0
                            // is selected before the pixel format checks below.
                            frameCount = (frameDim != null ? img.GetFrameCount(frameDim) : 1);

                            if (frameCount > 1)
                                img.SelectActiveFrame(frameDim, 0);
                        }
                        catch
                        {
                            frameDim = null;
                            frameCount = 1;
                        }

                        bool isAlpha = Image.IsAlphaPixelFormat(img.PixelFormat);
                        bool isMetaFile = IsMetaFile(img);

                        if (frameCount == 1 && (isAlpha || isMetaFile))
                            retVal = SaveSpecificAltStream(0, fileName, (isMetaFile ? RecordCompressionEnum.ZipLib : RecordCompressionEnum.None));
                        else
                        {
                            // This image is an animation or something with multiple layers. These cannot
                            // easily be expressed as PNG (which doesn't support animations), so we'll serialize as
                            // individual layers

                            for (int frameIdx = 0; frameIdx < frameCount; frameIdx++)
                            {
                                // Select the frame we want

                                if (frameIdx != 0 && frameDim != null)
                                {
                                    // Frame 0 was already selected before the format checks, so
                                    // only later frames need selecting.
                                    img.SelectActiveFrame(frameDim, frameIdx);
                                }

                                // Each frame goes to the stream with the same index. retVal is
                                // overwritten per frame, so only the last frame's outcome is
                                // returned.
                                retVal = SaveSpecificAltStream(frameIdx,
                                    delegate(BinaryWriter writer, object tag)   // DataManager.DataWriterDelegate
                                    {
                                        try
                                        {
                                            bool savePNG = false;

                                            // Indexed, PNG and GIF sources are written as PNG;
                                            // everything else, such as a JPEG source, is written
                                            // as JPEG.
                                            if (img.PixelFormat == PixelFormat.Format8bppIndexed || img.PixelFormat == PixelFormat.Format4bppIndexed)
                                            {
                                                // Otherwise support for Alpha blending will be lost.
                                                savePNG = true;
                                            }
                                            else if (img.RawFormat.Equals(ImageFormat.Png) || img.RawFormat.Equals(ImageFormat.Gif))
                                            {
                                                // We want to preserve transparency, especially in animations
                                                // or we'll lose the background

                                                savePNG = true;
                                            }

                                            if (savePNG)
                                            {
                                                img.Save(writer.BaseStream, ImageFormat.Png);
                                            }
                                            else
                                            {
                                                img.Save(writer.BaseStream, ImageFormat.Jpeg);
                                            }
                                            return true;
                                        }
                                        catch
                                        {
                                            return false;
                                        }
                                    },
                                    null, RecordCompressionEnum.None);
                            }
                        }
                    }
                }
                catch
                {
                    retVal = false;
                }
                finally
                {
                    if (img != null)
                    {
                        img.Dispose();
                    }
                }
            }
            else
            {
                try
                {
                    retVal = SaveSpecificAltStream(0, fileName, RecordCompressionEnum.ZipLib);
                }
                catch
                {
                    retVal = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Searches the installed GDI+ encoders one by one for an exact MIME type match such as
        /// "image/jpeg", and returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }


        //
        // Data Persistence...
        //

        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy)
        {
            MediaDataRecord srcMedia = srcRecord as MediaDataRecord;

            if (srcMedia == null)
                return false;

            // Base Class

            if (base.CopyOrClone(srcMedia, bCopy) == false)
                return false;

            // This Class

            _mediaName = srcMedia._mediaName;
            _fileType = srcMedia._fileType;
            _checkSum = srcMedia._checkSum;

            // We don't want to copy _altStreams for cloning/copy/paste.
            // And we don't clone/copy any MediaDataRecord's at all, just their paths.
            // Therefore, we don't have any relationships to worry about here.

            if (bCopy && srcMedia._refIdList != null)
            {
                // Only a copy takes references, not a clone. The List copy constructor copies
                // element references, so both records share the same MediaRef objects, and a Type
                // change made through one is seen by the other.
                _refIdList = new List<MediaRef>(srcMedia._refIdList);
            }

            return true;
        }


        /// <summary>
        /// Reads the layout WriteData writes: version byte (skipped), media name, file type,
        /// checksum, reference count, then that many ids. Every loaded reference starts as New.
        /// </summary>
        public override bool ReadData(BinaryReader reader)
        {
            if (base.ReadData(reader) == false)
                return false;

            reader.ReadByte();
            _mediaName = reader.ReadString();
            
            _fileType = (FileType)reader.ReadInt32();
            _checkSum = reader.ReadInt32();

            int numRefIds = reader.ReadInt32();

            if (numRefIds > 0)
            {
                _refIdList = new List<MediaRef>();

                for (int Idx = 0; Idx < numRefIds; Idx++)
                {
                    _refIdList.Add(new MediaRef(reader.ReadString()));
                }
            }

            return true;
        }

        public override bool WriteData(BinaryWriter writer)
        {
            if (base.WriteData(writer) == false)
                return false;

            writer.Write(MediaDataRecord._currentVersion);
            writer.Write(_mediaName);

            writer.Write((int)_fileType);
            writer.Write(_checkSum);

            // Only non-removed entries are counted and written, so the count matches the ids that
            // follow, and pending removals are dropped from storage.
            int numRefIds = GetNumReferences();
            writer.Write(numRefIds);

            if (numRefIds > 0)
            {
                foreach (MediaRef mediaRef in _refIdList)
                {
                    if (mediaRef.Type != MediaRefType.Removed)
                    {
                        writer.Write(mediaRef.Id);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the first index whose id matches, ignoring case, among active entries (isActive
        /// true) or Removed ones (false), or -1 if none matches.
        /// </summary>
        private int FindReference(string refId, bool isActive)
        {
            if (_refIdList != null)
            {
                for (int Idx = 0; Idx < _refIdList.Count; Idx++)
                {
                    bool mediaActive = (_refIdList[Idx].Type != MediaRefType.Removed);

                    if (mediaActive == isActive)
                    {
                        if (string.Equals(refId, _refIdList[Idx].Id, StringComparison.OrdinalIgnoreCase))
                        {
                            return Idx;
                        }
                    }
                } // END for (int Idx = 0; Idx < _refIdList.Count; Idx++)
            }

            return -1;
        }

        /// <summary>
        /// Returns false without doing anything when alt stream 0 already exists. For WordCell
        /// media it sets the checksum to -1 and has the language manager add the image streams.
        /// Other media takes its checksum from the file length and is stored through SaveFile.
        /// </summary>
        private bool MaybeEmbedMedia()
        {
            if (GetAltStream(0) != null)
                return false;

            System.Console.WriteLine("Embedding Object:  ref: '{0}'  Type: {1}  media: '{2}'",
                Name, _fileType.ToString(), _mediaName);

            bool retVal = false;        // Return Success

            if (_fileType == FileType.WordCell)
            {
                // We need to embed bitmaps for all available styles, so we will be ready to switch at will.

                _checkSum = -1;
                retVal = LWDataManager.LanguageManager.AddImageStreamsToRecord(_mediaName, this);
            }
            else
            {
                _checkSum = GetCheckSum(_mediaName);
                retVal = SaveFile(_mediaName);
            }

            return retVal;
        }

        /// <summary>
        /// True only for EMF and WMF raw formats; SaveFile stores such images as the compressed
        /// original file.
        /// </summary>
        private bool IsMetaFile(Image img)
        {
            if (img == null)
                return false;

            return (img.RawFormat.Equals(ImageFormat.Emf) ||
                    img.RawFormat.Equals(ImageFormat.Wmf));
        }

        //
        // Private Class to Track Events on Media References
        //

        private enum MediaRefType { New, Reused, Removed };

        /// <summary>
        /// Life of one reference: it is constructed New and becomes Reused through CommitReferences
        /// or when a Removed id is added again. An entry marked Removed stays until the next commit
        /// drops it.
        /// </summary>
        private class MediaRef
        {
            public MediaRefType Type;
            public string Id;

            public MediaRef(string id)
            {
                Type = MediaRefType.New;
                Id = id;
            }
        }

    } // END class MediaDataRecord

} // END namespace ProjectSys
