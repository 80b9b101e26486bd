using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

namespace PelteMex.LWData
{

    /// <summary>
    /// An object class that can be stored in binary format into a FileObjectManager file
    /// </summary>
    public abstract class FileObject
    {
        /// <summary>
        /// Offset of the object's data, just past the 7-byte record header, as returned by
        /// FileAllocate.
        /// </summary>
        private int location; 
        /// <summary>
        /// read the object from the current reader position in the file
        /// </summary>
        /// <param name="br">Binary reader for file</param>
        /// <returns>true on success</returns>
        public abstract bool Load(BinaryReader br);
        /// <summary>
        /// write the object at the current writer position in the file
        /// </summary>
        /// <param name="bw">Binary writer for file</param>
        /// <returns>true on success</returns>
        public abstract bool Write(BinaryWriter bw);
        /// <summary>
        /// Returns the size of flat memory object will take to save, in bytes
        /// </summary>
        public abstract int GetSize();
        /// <summary>
        /// Gets/sets the location of this object on file
        /// </summary>
        public int Location
        {
            get { return this.location; }
            set { this.location = value; }
        }
        /// <summary>
        /// Saves the object at current position in given file and flushes the stream
        /// </summary>
        /// <param name="bw">Binary writer for file</param>
        /// <returns>true on success</returns>
        public bool Save(BinaryWriter bw)
        {
            // Write does not flush, so Save adds the flush after a successful write only.
            if (!Write(bw))
                return false;
            bw.Flush();
            return true;
        }
        /// <summary>
        /// calculates how many bytes a string will require for storage
        /// </summary>
        /// <param name="str">string</param>
        /// <returns>bytes needed</returns>
        public static int GetStringSize(string str)
        {
            // Must match what BinaryWriter.Write(string) emits with Encoding.Unicode: a 7-bit
            // encoded byte-length prefix, then 2 bytes per UTF-16 char. For "abc", 6 data bytes
            // fit in one prefix byte, giving 7. For 64 chars, 128 bytes exceed 0x7F and need a
            // 2-byte prefix, giving 130.
            int nBytes = str.Length * 2;
            if (nBytes <= 0x7F) //7
                ++nBytes;
            else if (nBytes <= 0x3FFF) //14
                nBytes += 2;
            else if (nBytes <= 0x1FFFFF) //21
                nBytes += 3;
            else
                nBytes += 4; //28
            return nBytes;
        }
        /// <summary>
        /// Reads an array of strings from the current reader position in the file.  Works with null.
        /// </summary>
        /// <param name="br">Binary reader for file</param>
        /// <param name="tags">output array of strings read into memory</param>
        /// <returns>true on success</returns>
        public static bool ReadStringArray(BinaryReader br, out string [] tags)
        {
            // A stored length of 0 comes back as null, not as an empty array, so null and empty
            // arrays do not round-trip differently.
            bool retVal = true;
            try
            {
                int arrayLen = br.ReadInt32();
                if (arrayLen == 0)  {
                    tags = null;
                    return true;
                }
                tags = new string[arrayLen];
                for (int i = 0; i < arrayLen; i++)
                    tags[i] = br.ReadString();
            }
            catch (IOException)
            {
                tags = null;
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// Writes an array of strings at current writer position in the file.  Works with null.
        /// </summary>
        /// <param name="bw">Binary writer for file</param>
        /// <param name="tags">array of strings to write</param>
        /// <returns>true on success</returns>
        public static bool WriteStringArray(BinaryWriter bw, string[] tags)
        {
            try
            {
                int arrayLen;
                // Null is written as a bare length of 0, the same as an empty array.
                if (tags == null)  {
                    arrayLen = 0;
                    bw.Write(arrayLen);
                    return true;
                }
                arrayLen = tags.Length;
                bw.Write(arrayLen);
                for (int i = 0; i < arrayLen; i++)
                    bw.Write(tags[i]);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the size of flat memory object will take to save, in bytes
        /// </summary>
        public static int GetStringArraySize(string[] tags)
        {
            // The 4 bytes are the Int32 count that WriteStringArray always writes.
            int nBytes = 4;  //if null, that's just the value 0, plus...
            if (tags != null)
            {
                for (int i = 0; i < tags.Length; i++)
                    nBytes += GetStringSize(tags[i]);
            }
            return nBytes;
        }
        /// <summary>
        /// Returns the size of given bitmap converted into ImageFormat object
        /// </summary>
        /// <param name="bm">bitmap</param>
        /// <param name="imgFmt">Image format</param>
        /// <returns>size in bytes</returns>
        public static int GetBitmapSize(Bitmap bm, ImageFormat imgFmt)
        {
            // The size is only known by actually encoding the bitmap, so this costs a full save
            // into memory.
            MemoryStream ms = new MemoryStream();
            bm.Save(ms, imgFmt);
            return (int)ms.Length;
        }
        /// <summary>
        /// Copies nBytes from one location in a file to another
        /// </summary>
        /// <param name="br">Binary reader for file</param>
        /// <param name="readLoc">Location being copied from</param>
        /// <param name="bw">Binary writer for file</param>
        /// <param name="writeLoc">Location being copied to</param>
        /// <param name="nBytes">number of bytes to copy</param>
        /// <returns>true on success</returns>
        public static bool CopyFileChunk(BinaryReader br, int readLoc, BinaryWriter bw, int writeLoc, int nBytes)
        {
            // Copies in chunks of at most 8192 bytes. Each chunk is read fully before it is
            // written, and both positions advance by the chunk size.
            byte[] buffer = new byte[8192];
            while (nBytes > 0)
            {
                int cb;
                if (nBytes > 8192)
                    cb = 8192;
                else
                    cb = nBytes;
                try
                {
                    //Read the data from the file
                    br.BaseStream.Seek(readLoc, System.IO.SeekOrigin.Begin);
                    int n = br.Read(buffer, 0, cb);
                    // Any short read stops the copy and reports failure, leaving earlier chunks
                    // already written.
                    if (n != cb) //this would be surprising!
                        return false;
                    //Write the data back out again
                    bw.BaseStream.Seek(writeLoc, System.IO.SeekOrigin.Begin);
                    bw.Write(buffer, 0, cb);
                }
                catch (IOException)
                {
                    return false;
                }
                nBytes -= cb;
                readLoc += cb;
                writeLoc += cb;
            }
            return true;
        }
    }

    /// <summary>
    /// Contains description of a free record in the FileObjectManager
    /// </summary>
    public class FreeRecord
    {
        /// <summary>
        /// Default public constructor
        /// </summary>
        /// <param name="pos">record position</param>
        /// <param name="sz">record size</param>
        public FreeRecord(int pos, int sz)
        {
            position = pos;
            size = sz;
        }
        public int position;
        public int size;
    }

    /// <summary>
    /// Defines object files, which are structured groups of binary records stored in a file
    /// </summary>
    public abstract class FileObjectManager
    {
        //Version 1 header:
        //symbolString[FileObjectId][specific]
        //symbolString is a short string denoting the start of a FileObject, helpful to verify
        //specific follows the definition of the actual object

        //Version 1 record:
        //[version number][record type][size of record, including type byte and this int][binary record data]
        //version number currently always = 1, will be incremented as features added
        //record type defines a free record (RecordFree) or an in use record (RecordInUse)
        /// <summary>Id string used to be certain this is a FileObject file</summary>
        public const string FileObjectId = "FileObjects";

        /// <summary>Current version number</summary>
        private const short CurrentVersionNumber = 1;

        //Record types
        private const byte RecordFree = 0x0F; //free record
        private const byte RecordInUse = 0x7E; //in use record

        //record size
        private const int RecordOverhead = 7;  //bytes of overhead for each record

        //Note that these offsets are from the beginning of the record, not of the file
        private const int RecordSizeOffset = 3;  //offset of record size from beginning of record
        private const int RecordTypeOffset = 2;  //offset of record type from beginning of record

        //Magic number limits
        private const int MinFreeRecordSalvage = 23; //if we split a free record, the smallest one we leave is 23 = 7 for overhead + 16 for data minimum

        /// <summary>.NET file object</summary>
        protected FileStream file;
        /// <summary>binary reader wrapper around file</summary>
        protected BinaryReader br;
        /// <summary>binary writer wrapper around file</summary>
        protected BinaryWriter bw;
        /// <summary>name of actual file in use</summary>
        protected string filename;

        /// <summary>free record collection</summary>
        private ArrayList freeRecords;
        /// <summary>Manager for tags associated with the FileObjects</summary>
        protected TagManager tagManager;
        /// <summary>Manager for categories associated with the FileObjects</summary>
        protected TagManager categoryManager;

        /// <summary>
        /// templated function derived class implements that reads specific header data
        /// </summary>
        /// <returns>true on success</returns>
        protected abstract bool ReadManagerSpecificHeader();

        /// <summary>
        /// templated function derived class implements that writes specific header data
        /// </summary>
        /// <returns>true on success</returns>
        protected abstract bool WriteManagerSpecificHeader();

        /// <summary>
        /// templated function derived class implements that reads individual objects
        /// </summary>
        /// <returns>true on success</returns>
        protected abstract bool InitObject();

        /// <summary>
        /// Gets the file name of the current file tied to the FileObjectManager
        /// </summary>
        public string Filename
        {
            get { return filename; }
        }

        /// <summary>
        /// Opens an exisiting FileObject file, or, if it doesn't exist, creates one with the 
        /// specified name
        /// </summary>
        /// <param name="fname">name of file</param>
        /// <param name="tagMgr">Manager for tags associated with the FileObjects</param>
        /// <param name="categMgr">Manager for categories associated with the FileObjects</param>
        /// <returns>true on success</returns>
        public bool Open(string fname, TagManager tagMgr, TagManager categMgr)
        {
            // Free records are rebuilt from the file on every open; they are not stored in it.
            freeRecords = new ArrayList();
            file = null;
            br = null;
            bw = null;
            tagManager = tagMgr;
            categoryManager = categMgr;
            filename = fname;

            try
            {
                if (!File.Exists(filename))
                {
                    //Create new file!
                    file = new FileStream(filename, FileMode.CreateNew, FileAccess.ReadWrite);
                    // Both wrappers share one stream and one position, so every read or write must
                    // seek first.
                    br = new BinaryReader(file, System.Text.Encoding.Unicode);
                    bw = new BinaryWriter(file, System.Text.Encoding.Unicode);
                    //write header
                    bw.Write(FileObjectId);
                    if (!WriteManagerSpecificHeader())
                    {
                        file.Close();
                        br.Close();
                        bw.Close();
                        return false;
                    }
                    Flush();
                    return true;
                }
                //Open old file
                file = new FileStream(filename, FileMode.Open, FileAccess.ReadWrite);
                br = new BinaryReader(file, System.Text.Encoding.Unicode);
                bw = new BinaryWriter(file, System.Text.Encoding.Unicode);

                //Verify that file is a FileObject file
                if (br.ReadString() != FileObjectId
                    || !ReadManagerSpecificHeader() || !DoInitialPass())
                {
                    file.Close();
                    br.Close();
                    bw.Close();
                    return false;
                }
                return true;
            }
            catch (IOException)
            {
                CloseAll();
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                CloseAll();
                return false;
            }
        }
        
        /// <summary>
        /// close all open streams
        /// </summary>
        private void CloseAll()
        {
            if (file != null)
                file.Close();
            if (br != null)
                br.Close();
            if (bw != null)
                bw.Close();
        }

        /// <summary>
        /// does first Load pass to find free records and any errors
        /// </summary>
        private bool DoInitialPass()
        {
            // Walks the records one after another, each starting where the previous one's size
            // says it ends.
            int pos = (int)br.BaseStream.Position;
            while (pos < br.BaseStream.Length)
            {
                br.BaseStream.Seek(pos, System.IO.SeekOrigin.Begin);
                short versionNumber = br.ReadInt16();
                if (versionNumber != CurrentVersionNumber)
                {
                    ShowErrorPrompt("Error in data file version", pos);
                    pos = RecoverFromError(pos);
                    continue;
                }
                byte recordType = br.ReadByte();
                int recordSize = br.ReadInt32();
                if (recordSize < RecordOverhead)
                {
                    ShowErrorPrompt("Error in data file record size", pos);
                    pos = RecoverFromError(pos);
                    continue;
                }
                // A free record is only added to the list here; its contents are not read.
                if (recordType == RecordFree)
                    AddFreeRecord(pos, recordSize);
                else if (recordType == RecordInUse)
                {
                    // InitObject reads from just past the 7-byte header. The loop still advances
                    // by recordSize, so the amount it reads does not move the scan.
                    if (!InitObject())
                    {
                        ShowErrorPrompt("Error loading data object", pos);
                        pos = RecoverFromError(pos);
                        continue;
                    }
                }
                else
                {
                    ShowErrorPrompt("Error in data file record type", pos);
                    pos = RecoverFromError(pos);
                    continue;
                }
                pos += recordSize;
            }
            // Bad regions are either turned into free space or cut off, so the pass never fails.
            return true; //if we got this far, can't return failure!
        }
        /// <summary>
        /// handles an error reading during the first pass by trying to recover somehow
        /// </summary>
        /// <param name="pos">position of error on file</param>
        /// <returns>position to begin looking for records</returns>
        private int RecoverFromError(int pos)
        {
            // Scans forward one byte at a time for something that looks like a valid record header
            // that fits inside the file.
            int newPos = pos + 1;
            try
            {
                for (; newPos < br.BaseStream.Length; newPos++)
                {
                    //try to recover from error
                    br.BaseStream.Seek(newPos, System.IO.SeekOrigin.Begin);
                    short verNum = br.ReadInt16();
                    byte type = br.ReadByte();
                    int size = br.ReadInt32();

                    if (verNum == CurrentVersionNumber &&
                        (type == RecordFree || type == RecordInUse) &&
                        size >= RecordOverhead && newPos + size <= br.BaseStream.Length)
                    {
                        //new record looks like a good candidate
                        //put all these bytes into a free record and start again
                        NewFreeRecord(pos, newPos - pos);
                        Flush();
                        return newPos;
                    }
                }
                // With no plausible header left, everything from the bad position onward is cut
                // off.
                file.SetLength(pos); //since there's nothing valid in the file from that point forward, discard
                Flush();
                return (int)br.BaseStream.Length;
            }
            catch (IOException)
            {
                file.SetLength(pos); //since there's nothing valid in the file from that point forward, discard
                Flush();
                return (int)br.BaseStream.Length;
            }

        }
        /// <summary>
        /// shows a message box saying there's an error in the file
        /// </summary>
        /// <param name="prompt">Main conent of message box</param>
        /// <param name="pos">position in file</param>
        private void ShowErrorPrompt(string prompt, int pos)
        {
            prompt += " : ";
            if (filename != null && filename.Length > 0)
            {
                FileInfo fileInfo = new FileInfo(filename);
                prompt += fileInfo.Name;
            }
            prompt += " (" + pos.ToString() + ")";
            MessageBox.Show(prompt);
        }

        /// <summary>
        /// Closes the streams and file
        /// </summary>
        public void Close()
        {
            br.Close();
            bw.Close();
            file.Close();
        }

        /// <summary>
        /// Forces an internal flush of the file if it exists
        /// </summary>
        public void Flush()
        {
            if (file != null)
                file.Flush();
        }

        /// <summary>
        /// Tests a file to see if it is a valid FileObject file
        /// </summary>
        /// <param name="br">Binary reader for file</param>
        /// <returns>true if valid</returns>
        public static bool IsValid(BinaryReader br)
        {
            try
            {
                // Always checks from the start of the file, whatever the current position.
                br.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                if (br.ReadString() != FileObjectId)
                    return false;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// allocates nBytes bytes in the file and returns the offset at which to start storing data
        /// </summary>
        /// <param name="nBytes">Maximum number of bytes required</param>
        /// <returns>location</returns>
        protected int FileAllocate(int nBytes)
        {
            // nBytes now counts the whole record. Free record sizes include the header too, so
            // both sides compare the same thing.
            nBytes += RecordOverhead;
            //search for an appropriately sized record
            int min = 0, max = freeRecords.Count - 1, middle = 0;
            // First looks for a free record of exactly this size; one is reused as is.
            while (min <= max)
            {
                middle = (min + max)/2;
                int sz = ((FreeRecord)freeRecords[middle]).size;
                if (nBytes < sz)
                    max = middle - 1;
                else if (nBytes > sz)
                    min = middle + 1;
                else //right on!
                {
                    int position = ((FreeRecord)freeRecords[middle]).position;
                    ConvertFreeToInUse(middle);
                    Flush();
                    return position + RecordOverhead;
                }
            }
            //if we're here, didn't find exact, but need to look for bigger, looking at freeRecords[middle]
            for (; middle < freeRecords.Count; middle++)
            {
                int sz = ((FreeRecord)freeRecords[middle]).size;
                if (sz > nBytes)
                {
                    int position = ((FreeRecord)freeRecords[middle]).position;
                    ConvertFreeToInUse(middle);
                    //see if there's any room to salvage
                    if (sz - nBytes >= MinFreeRecordSalvage)
                    {
                        //update size for the free record we got
                        bw.BaseStream.Seek(position + RecordSizeOffset, System.IO.SeekOrigin.Begin);
                        // The record being used shrinks to exactly nBytes; the rest becomes a new
                        // free record just after it.
                        bw.Write(nBytes);
                        //set record in salvage
                        int newFreePos = position + nBytes;
                        int newSz = sz - nBytes;
                        bw.BaseStream.Seek(newFreePos, SeekOrigin.Begin);
                        bw.Write(CurrentVersionNumber);
                        bw.Write(RecordFree);
                        bw.Write(newSz);
                        AddFreeRecord(newFreePos, newSz);
                    }
                    Flush();
                    return position + RecordOverhead;
                }
            }
            //if we're here, we need a totally new record
            int retVal = (int)file.Length;
            file.SetLength(retVal + nBytes);
            bw.BaseStream.Seek(retVal, SeekOrigin.Begin);
            bw.Write(CurrentVersionNumber);
            bw.Write(RecordInUse);
            bw.Write(nBytes);
            Flush();

            // Callers get the data offset, 7 bytes past the record start.
            return retVal + RecordOverhead;
        }

        /// <summary>
        /// Converts the record at freeRecords[idx] from free to in use, including within the file
        /// </summary>
        /// <param name="idx">Index of the free record to convert</param>
        private void ConvertFreeToInUse(int idx)
        {
            // Only the type byte changes; the size field stays as it was stored for the free
            // record.
            int position = ((FreeRecord)freeRecords[idx]).position;
            freeRecords.RemoveAt(idx);
            bw.BaseStream.Seek(position + RecordTypeOffset, System.IO.SeekOrigin.Begin);
            bw.Write(RecordInUse);
        }

        /// <summary>
        /// returns a new location for an old object at location with new size
        /// </summary>
        /// <param name="oldLoc">Old location</param>
        /// <param name="nBytes">New size</param>
        /// <returns>new location, possibly the same as oldLoc</returns>
        protected int FileReallocate(int oldLoc, int nBytes)
        {
            if (oldLoc < 4)
                return -1;
            // oldLoc points at the data, so the record's size field is the 4 bytes just before it.
            br.BaseStream.Seek(oldLoc - 4, SeekOrigin.Begin);
            int oldRecordSize = br.ReadInt32();

            int newLoc;
            // Stays in place when the existing record, including its header, can hold the new
            // size.
            if (oldRecordSize >= nBytes + RecordOverhead)
                newLoc = oldLoc;
            else
            {
                // The new space is allocated before the old record is freed, so the allocation
                // cannot be handed the old record. The old contents are not copied; the caller
                // rewrites the whole object.
                if ((newLoc = FileAllocate(nBytes)) < 0)
                    newLoc = -1;
                else
                    FileFree(oldLoc);
            }
            return newLoc;
        }

        /// <summary>
        /// frees a record at a particular location in the file
        /// </summary>
        /// <param name="location">Location of record to start of data in file</param>
        protected void FileFree(int location)
        {
            int recordSize;
            try
            {
                br.BaseStream.Seek(location - 4, System.IO.SeekOrigin.Begin);
                recordSize = br.ReadInt32();
            }
            catch (System.IO.IOException)
            {
                return;
            }
            // location - 4 is the size field at offset 3, so the record start is location - 7.
            location -= RecordOverhead; //now at actual start of record

            //check to see if next record is also free
            br.BaseStream.Seek(location + recordSize + RecordTypeOffset, System.IO.SeekOrigin.Begin);
            // The size field follows the type byte directly, so after ReadByte the next ReadInt32
            // reads the following record's size.
            if (br.BaseStream.Position < br.BaseStream.Length && br.ReadByte() == RecordFree)
            {
                //just found magic number that says next record is also free
                RemoveFreeRecord(location + recordSize);
                recordSize += br.ReadInt32(); //now have total size
            }

            //check to see if there's a free record immediately before this one
            for (int i = 0; i < freeRecords.Count; i++)
            {
                int pos = ((FreeRecord)freeRecords[i]).position;
                int sz = ((FreeRecord) freeRecords[i]).size;
                if (pos + sz == location)
                {
                    recordSize += sz;
                    RemoveFreeRecord(pos);
                    AddFreeRecord(pos, recordSize);
                    bw.BaseStream.Seek(pos + RecordSizeOffset, System.IO.SeekOrigin.Begin);
                    bw.Write(recordSize);
                    Flush();
                    return;
                }
            }
            // No free record precedes this one, so it becomes a free record itself, possibly
            // already merged with the following one.
            NewFreeRecord(location, recordSize);
        }

        /// <summary>
        /// Writes a new free record stored at the location and with the size newSz
        /// </summary>
        /// <param name="location">New location</param>
        /// <param name="newSz">New size</param>
        private void NewFreeRecord(int location, int newSz)
        {
            //Write record in file
            AddFreeRecord(location, newSz);
            bw.BaseStream.Seek(location, System.IO.SeekOrigin.Begin);
            // CurrentVersionNumber is a short, so this writes the 2-byte version field.
            bw.Write(CurrentVersionNumber);
            bw.Write(RecordFree);
            bw.Write(newSz);
            Flush();
        }

        /// <summary>
        /// adds a free record to list
        /// </summary>
        /// <param name="loc">location in the file</param>
        /// <param name="sz">file size of record, including RecordOverhead bytes of object overhead</param>
        private void AddFreeRecord(int loc, int sz)
        {
            //Binary search to keep list sorted
            int min = 0, max = freeRecords.Count - 1, middle = 0;
            bool found = true;
            FreeRecord fr;
            while (min <= max)
            {
                middle = (min + max)/2;
                int rsz = ((FreeRecord)freeRecords[middle]).size;
                if (sz < rsz)
                {
                    max = middle - 1;
                    found = true;
                }
                else if (sz > rsz)
                {
                    min = middle + 1;
                    found = false;
                }
                else
                {
                    found = true;
                    break;
                }
            }
            // found is false when the last step moved right. The bump shifts middle by one before
            // the insert.
            if (!found)
                middle++;
            fr = new FreeRecord(loc, sz);
            freeRecords.Insert(middle, fr);
        }

        /// <summary>
        /// removes a free record from the list
        /// </summary>
        private void RemoveFreeRecord(int location)
        {
            // Matches on position, not size, since sizes can repeat.
            for (int i = 0; i < freeRecords.Count; i++)
            {
                if (((FreeRecord)freeRecords[i]).position == location)
                {
                    freeRecords.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// standard modification of an object in a FileObject file
        /// </summary>
        /// <param name="obj">object being modified in place</param>
        /// <returns>true on success</returns>
        protected virtual bool ModifyObject(FileObject obj)
        {
            int oldLoc = obj.Location;
            // The record may move, so Location is updated before the object is written at its new
            // place.
            int newLoc = FileReallocate(oldLoc, obj.GetSize());
            if (newLoc < 0)
                return false;
            obj.Location = newLoc;
            file.Seek(newLoc, SeekOrigin.Begin);
            return obj.Save(bw);
        }
    }
}
