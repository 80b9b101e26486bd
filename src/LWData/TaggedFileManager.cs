using System.Collections.Generic;
using System.IO;

namespace PelteMex.LWData
{
    /// <summary>
    /// Maintains a collection of files that can be tagged
    /// </summary>
    public class TaggedFileManager : FileObjectManager
    {
        const string    fileId = "FileTags";

        /// <summary>
        /// Registered files, keyed by file name
        /// </summary>
        private Dictionary<string, TaggedFileObject>    files;

        /// <summary>
        /// Initialize the member variables
        /// </summary>
        public TaggedFileManager() : base()
        {
            files = new Dictionary<string, TaggedFileObject>(100);
        }

        /// <summary>
        /// Read the file identifier specific to TaggedFileManager objects from the beginning of the file identified for reading
        /// </summary>
        /// <returns></returns>
        protected override bool ReadManagerSpecificHeader()
        {
            // This identifier string must match the one WriteManagerSpecificHeader writes, or an
            // existing file is rejected.
            if (br.ReadString() !=fileId)
                return false;
            return true;
        }

        /// <summary>
        /// Write the file identifier specific to TaggedFileManager objects to the beginning of the file identified for writing
        /// </summary>
        /// <returns></returns>
        protected override bool WriteManagerSpecificHeader()
        {
            try
            {
                bw.Write(fileId);

                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Init a new instance from the stream
        /// </summary>
        /// <returns></returns>
        protected override bool InitObject()
        {
            TaggedFileObject    tfo = new TaggedFileObject();
            // The record position is noted before loading so that later changes and frees can
            // address the same slot.
            tfo.Location = (int)br.BaseStream.Position;
            if (!tfo.Load(br))
                return false;
            // Dictionary.Add throws if the file name is already present in an earlier stored
            // record.
            files.Add(tfo.Filename, tfo);
            if (tfo.Tags != null)
            {
                for (int i = 0; i < tfo.Tags.Length; i++)
                {
                    tagManager.Add(tfo.Tags[i], TagRefType.FileTag, tfo.Filename);
                }
            }
            return true;
        }

        /// <summary>
        /// Add a new taggable file definition to the database.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public bool AddTaggedFile(string filename, string[] tags)
        {
            if (files.ContainsKey(filename))
                return false;
            TaggedFileObject    tfo = new TaggedFileObject(filename, tags);

            // Space is reserved at the serialized size, and a negative location means the
            // allocation failed.
            tfo.Location = FileAllocate(tfo.GetSize());
            if (tfo.Location < 0)
                return false;

            bw.BaseStream.Seek(tfo.Location, SeekOrigin.Begin);
            if (!tfo.Save(bw))
            {
                // The reserved slot is released if the write fails, so it is not lost, and the
                // file is never added to memory or to the tag index.
                this.FileFree(tfo.Location);
                return false;
            }
            // The in-memory map and the tag index are updated only after the disk write succeeds.
            files.Add(tfo.Filename, tfo);
            if (tfo.Tags != null)
            {
                for (int i = 0; i < tfo.Tags.Length; i++)
                {
                    tagManager.Add(tfo.Tags[i], TagRefType.FileTag, tfo.Filename);
                }
            }
            return true;
        }

        /// <summary>
        /// Modify the tags associated with an already registered file
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public bool ModifyFileTags(string filename, string[] tags)
        {
            TaggedFileObject    tfo;
            if (!files.TryGetValue(filename, out tfo))
                return false;
            if (tfo.Tags != null)
            {
                for (int i = 0; i < tfo.Tags.Length; i++)
                {
                    // The old tags are removed from the index before the array is replaced;
                    // otherwise the old tag entries would be left behind.
                    tagManager.Remove(tfo.Tags[i], TagRefType.FileTag, tfo.Filename);
                }
            }
            tfo.Tags = tags;
            ModifyObject(tfo);
            if (tfo.Tags != null)
            {
                for (int i = 0; i < tfo.Tags.Length; i++)
                {
                    tagManager.Add(tfo.Tags[i], TagRefType.FileTag, tfo.Filename);
                }
            }
            return true;
        }

        /// <summary>
        /// Return true if the registered file has the specified tag
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool DoesFileHaveTag(string filename, string tag)
        {
            TaggedFileObject tfo;
            if (!files.TryGetValue(filename, out tfo))
                return false;
            if (tfo.Tags != null)
            {
                for (int i=0; i< tfo.Tags.Length; i++)
                {
                    // Tags are compared with ordinal case-sensitive matching.
                    if (tfo.Tags[i] == tag)
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Returns an array of file names that are tagged with the
        /// specified tag.
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        public bool GetTaggedFiles(string tag, out string[] files)
        {
            files = null;
            object[] objs;
            if (!this.tagManager.GetTaggedOfType(tag, TagRefType.FileTag, out objs) ||
                objs == null || objs.Length == 0)
                return false;
            files = new string[objs.Length];
            for (int i=0; i<objs.Length; i++)
            {
                // Each FileTag reference object is a file name string, as added by InitObject and
                // AddTaggedFile.
                files[i] = (string)objs[i];
            }
            return true;
        }

        /// <summary>
        /// Remove the file from the collection
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool RemoveFile(string filename)
        {
            TaggedFileObject    tfo;
            if (!files.TryGetValue(filename, out tfo))
                return false;
            if (tfo.Tags != null)
            {
                for (int i = 0; i < tfo.Tags.Length; i++)
                {
                    tagManager.Remove(tfo.Tags[i], TagRefType.FileTag, tfo.Filename);
                }
            }
            // Removed from the map before the disk slot is freed, once its tag references are
            // gone.
            files.Remove(filename);
            FileFree(tfo.Location);

            return true;
        }
    }
}
