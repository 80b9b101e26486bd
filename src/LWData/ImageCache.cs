/*
 * Caches images by string key in a sorted data folder, with one image per record kept in alternate
 * stream 0. On a read, the folder looks up the record by key, passes it to MoveToFront and then
 * loads its image. On a write, it creates and stores a record only when the key is missing, and
 * calls MoveToFront in both cases. When MaxItems is positive, adding to a full folder first
 * removes the item at the last index. Both classes write a version byte after their base data, and
 * the folder then also writes MaxItems.
 */
using PelteMex.Core;
using System;
using System.Drawing;
using System.IO;

using DataManager;

namespace PelteMex.LWData
{
    public class ImageCacheRecord : DataRecord
    {
        #region Private Constants

        /// <summary>
        /// Written after the base data; ReadData reads this byte back and discards it.
        /// </summary>
        const byte _currentVersion = 1;

        /// <summary>
        /// The alternate stream slot holding the image bytes; both loading and saving use this same
        /// index.
        /// </summary>
        const int IMAGE_STREAM_INDEX = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImageCacheRecord() : this(null) { }

        /// <summary>
        /// Named ImageCacheRecord constructor.
        /// </summary>
        /// <param name="name">String name used to identify the cached image.</param>
        public ImageCacheRecord(string name) : base(name) { }

        #endregion

        #region Internal methods

        public System.Drawing.Image InternalGetImage()
        {
            // A record with no stored image has no stream here, so the caller gets null instead of
            // an exception.
            DataRecord.AltStream stream = GetAltStream(IMAGE_STREAM_INDEX);
            if (stream == null)
                return null;

            return stream.LoadImage();
        }

        public bool InternalSetImage(System.Drawing.Image image)
        {
            if (image == null)
                return false;

            // Any exception from SaveImage is caught inside the delegate and reported as false.
            // The image is stored uncompressed, and the tag argument is null.
            return SaveSpecificAltStream(IMAGE_STREAM_INDEX, delegate(BinaryWriter writer, object tag){ try { return PelteMex.Core.Common.SaveImage(image, writer, false); } catch { return false; } }, null, RecordCompressionEnum.None);
        }

        #endregion

        #region DataRecord overrides

        public override int ObjectTypeID
        {
            get { return (int)ImageCacheObjectType.ImageCacheRecord; }
        }

        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy)
        {
            // The type is checked before the base copy, so a source of a different type is
            // rejected before anything in this record changes.
            if (!(srcRecord is ImageCacheRecord))
                return false;

            if (!base.CopyOrClone(srcRecord, bCopy))
                return false;

            return true;
        }

        public override bool ReadData(BinaryReader reader)
        {
            // The read order must mirror WriteData: first the base data, then one version byte.
            if (!base.ReadData(reader))
                return false;

            //Read version ID
            reader.ReadByte();          // not used, only one version

            return true;
        }

        public override bool WriteData(BinaryWriter writer)
        {
            if (!base.WriteData(writer))
                return false;

            //Write version ID
            writer.Write(_currentVersion);

            return true;
        }

        #endregion
    }

    public class ImageCacheFolder : DataManager.SortedDataFolder
    {
        #region Constant Fields

        const byte _currentVersion = 1;

        #endregion

        #region Private Fields

        /// <summary>
        /// Zero or a negative value turns eviction off; the one-argument constructor passes 0.
        /// </summary>
        int _maxItems;

        #endregion

        #region Public Properties

        public int MaxItems { get { return _maxItems; } set { _maxItems = value; } }

        #endregion

        #region Constructors

        /// <summary>
        /// ImageCacheFolder constructor without an item limit.
        /// </summary>
        public ImageCacheFolder(string name) : this(name, 0) { }

        public ImageCacheFolder(string name, int maxItems) : base(name)
        {
            _maxItems = maxItems;
        }

        #endregion

        #region Private Methods

        protected override void OnAdd(DataRecord record)
        {
            // For example, with MaxItems 3 and Count 3, this[2] is removed before the base add, so
            // the folder stays at three items.
            if ((_maxItems > 0) && (Count >= _maxItems))
                Remove(this[Count - 1]);

            base.OnAdd(record);
        }

        void MoveToFront(ImageCacheRecord record)
        {
            if (record == null)
                return;

            SetOrderOf(record, null);
        }

        #endregion

        #region Public Methods - ImageCacheFolder

        public System.Drawing.Image InternalGetImage(string key)
        {
            ImageCacheRecord record = GetRecord(key) as ImageCacheRecord;
            if (record == null)
                return null;

            MoveToFront(record);
            return record.InternalGetImage();
        }

        public bool InternalSetImage(string key, Image img)
        {
            if (img == null)
                return false;

            ImageCacheRecord record = GetRecord(key) as ImageCacheRecord;
            if (record == null)
            {
                record = new ImageCacheRecord(key);
                // A null result from Add means the record was not added, so no image is stored and
                // the call reports failure.
                if (Add(record) == null)
                    return false;

                record.InternalSetImage(img);
            }

            MoveToFront(record);

            return true;
        }

        #endregion

        #region Overrides - DataFolder

        public override int ObjectTypeID
        {
            get { return (int)ImageCacheObjectType.ImageCacheFolder; }
        }

        public override bool CopyOrClone(DataRecord srcRecord, bool bCopy)
        {
            ImageCacheFolder srcFolder = srcRecord as ImageCacheFolder;
            if (srcFolder == null)
                return false;

            if (!base.CopyOrClone(srcFolder, bCopy))
                return false;

            // Copied only after the base copy succeeds, so a failed copy leaves the current limit
            // unchanged.
            _maxItems = srcFolder._maxItems;

            return true;
        }

        public override bool ReadData(BinaryReader reader)
        {
            if (!base.ReadData(reader))
                return false;

            //Read version ID
            reader.ReadByte();          // not used, only one version

            // Read as an Int32 after the version byte, matching the order WriteData uses.
            _maxItems = reader.ReadInt32();

            return true;
        }

        public override bool WriteData(BinaryWriter writer)
        {
            if (!base.WriteData(writer))
                return false;

            //Write version ID
            writer.Write(_currentVersion);

            writer.Write(_maxItems);

            return true;
        }

        #endregion
    }
}
