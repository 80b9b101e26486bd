/*
 * Holds the media records of one file type in a sorted folder and keeps a case-insensitive index
 * from media UID (checksum:name) to record. Reference calls are routed by record name to the
 * matching MediaDataRecord, and CommitReferences lets each media record settle its pending
 * changes. The UID index is updated through the OnAdd and OnRemove hooks, so a record can be found
 * with GetRecordByMediaUid once it has been added.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DataManager;
using PelteMex.Core;


namespace ProjectSys
{
    /////////////////////////////////////////////////////////////////////////////
    // MpsMediaCacheFolder

    public class MpsMediaCacheFolder : SortedDataFolder
    {
        // Members...
        
        private const byte _currentVersion = 1;
        /// <summary>
        /// Keys ignore case; entries are added in OnAdd and removed in OnRemove.
        /// </summary>
        private Dictionary<string, MediaDataRecord> _mediaUids;        // "Size:Path"

        public override int ObjectTypeID
        {
            get { return (int)ContentObjectTypes.MCacheFolder; }
        }

        public FileType FileType
        {
            get; private set;
        }

        //
        // Object Lifetime
        //

        public MpsMediaCacheFolder()
            : this(FileType.Unknown, "Media")
        {
        }

        public MpsMediaCacheFolder(FileType fileType, string name)
            : base(name)
        {
            FileType = fileType;
            _mediaUids = new Dictionary<string, MediaDataRecord>(StringComparer.OrdinalIgnoreCase);
        }

        //
        // Media Handling
        //

        public bool AddReference(string refName, string mediaName, FileType fileType, string refId)
        {
            // An existing record only gets the new refId; mediaName and fileType are ignored in
            // that case.
            MediaDataRecord record = GetRecord(refName) as MediaDataRecord;

            if (record != null)
            {
                // We have already been added.  Just handle the ref id.

                record.AddReference(refId);
            }
            else
            {
                // Add

                if (string.IsNullOrEmpty(mediaName))
                    return false;

                record = new MediaDataRecord(refName, mediaName, fileType, refId);
                // The checksum must be set before Add, because OnAdd keys the record by its UID;
                // otherwise the key would begin with 0.
                record.ComputeCheckSum();

                Add(record);
            }

            return true;
        }

        public bool RemoveReference(string refName, string refId)
        {
            // NOTE: There CAN be MediaDataRecord's in the _cacheList that
            // are actually folders. Those should just be ignored.

            MediaDataRecord record = GetRecord(refName) as MediaDataRecord;

            if (record == null)
                return false;

            return record.RemoveReference(refId);
        }

        public bool RemoveReferenceBranch(string refIdStartsWith)
        {
            // The count is taken once before the loop, and non-media entries are skipped. Records
            // only mark references here and nothing is committed;
            // MediaDataRecord.RemoveReferenceBranch returns true, so the loop does not stop early.
            for (int Idx = Count, searchIdx = 0; searchIdx < Idx; searchIdx++)
            {
                MediaDataRecord mediaRecord = this[searchIdx] as MediaDataRecord;

                if (mediaRecord != null)
                {
                    if (mediaRecord.RemoveReferenceBranch(refIdStartsWith) == false)
                        return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Goes through every media record even after a failure, returning false if any failed.
        /// result is overwritten by each record, so it reports the last media record's outcome,
        /// NoChange included.
        /// </summary>
        public bool CommitReferences(out MpsMediaCacheManager.CommitResult result)
        {
            // Called from MpsMediaCacheManager

            result = MpsMediaCacheManager.CommitResult.NoChange;

            List<DataRecord> cacheList = GetContents(false);
            bool retVal = true;        // Return Success

            foreach (DataRecord record in cacheList)
            {
                if (record.ObjectTypeID == (int)ContentObjectTypes.Media)
                {
                    if (((MediaDataRecord)record).CommitReferences(out result) == false)
                    {
                        retVal = false;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The lookup ignores case; an unknown UID returns null.
        /// </summary>
        public MediaDataRecord GetRecordByMediaUid(string mediaUid)
        {
            MediaDataRecord mediaRecord;

            if (_mediaUids.TryGetValue(mediaUid, out mediaRecord) == false)
                return null;

            return mediaRecord;
        }

        //
        // Interface IDataRecordHost
        //

        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy)
        {
            // The UID index starts empty with the source's comparer; none of the source's entries
            // are copied.
            MpsMediaCacheFolder srcFolder = srcRecord as MpsMediaCacheFolder;

            if (srcFolder == null)
                return false;

            if (base.CopyOrClone(srcFolder, bCopy) == false)
                return false;

            // Records will find their own space here...

            _mediaUids = new Dictionary<string, MediaDataRecord>(srcFolder._mediaUids.Comparer);

            return true;
        }

        public override bool ReadData(BinaryReader reader)
        {
            if (base.ReadData(reader) == false)
                return false;

            // Skips the version byte without checking it.
            reader.ReadByte();
            FileType = (FileType)reader.ReadInt32();
            return true;
        }

        public override bool WriteData(BinaryWriter writer)
        {
            if (base.WriteData(writer) == false)
                return false;

            writer.Write(MpsMediaCacheFolder._currentVersion);
            writer.Write((int)FileType);

            return true;
        }

        //
        // Local
        //

        protected override void OnAdd(DataRecord record)
        {
            MediaDataRecord media = record as MediaDataRecord;

            if (media != null && string.IsNullOrEmpty(media.MediaName) == false)
            {
                // Records without a media name are not indexed, and a later record with the same
                // UID replaces the earlier one in the index.
                _mediaUids[media.GetMediaUid()] = media;
            }

            base.OnAdd(record);
        }

        protected override void OnRemove(DataRecord record)
        {
            MediaDataRecord media = record as MediaDataRecord;

            if (media != null)
            {
                // The key is recomputed from the record's current name and checksum, so it finds
                // the entry only if neither has changed since OnAdd.
                _mediaUids.Remove(media.GetMediaUid());
            }

            base.OnRemove(record);
        }

    } // END class MpsMediaCacheFolder

} // END namespace ProjectSys
