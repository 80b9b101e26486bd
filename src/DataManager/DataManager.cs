/*
 * Stores many records inside one file and keeps their index in memory. The file starts with a
 * header, followed by blocks laid end to end, and each block starts with a record header. Open
 * either creates a header and a root folder, or walks every block with LoadFile and then links
 * records to their folders and owners in ResolveRecords. Freed space is kept in _freeRecords, a
 * list sorted by size. BlockAlloc reuses that space, or else grows the file, and BlockFree merges
 * a freed block with its free neighbours. Saving a record serializes it into the shared
 * _memStream, may compress it, finds room through MaybeAllocRec and then writes the bytes at the
 * record's data location.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace DataManager {
	#region Class DataManager

	/// <summary>	The main data manager class. </summary>
	public class DataManager {
		#region Private constants

		/// <summary>
		/// A free block is split only when at least this many bytes would be left over; otherwise
		/// the whole block goes to the request.
		/// </summary>
		private const int MinFreeRecordSalvage = 66;  // magic constant

		#endregion

        #region Protected methods

        /// <summary>
        /// Called from the constructor, so an override runs before a derived constructor body and
        /// cannot rely on fields that body sets.
        /// </summary>
        protected virtual VFatFileHeader CreateFileHeader() {
            return new VFatFileHeader();
        }
        /// <summary>
        /// Hook for object type IDs that DefaultCreateRecord does not know; the base returns null,
        /// so LoadFile logs such blocks and skips them.
        /// </summary>
        protected virtual DataRecord CreateRecord(int objectType) {
            return null;
        }
        /// <summary>
        /// Used both for a new file and for the type 2 block found while loading; the default makes
        /// a DataRootFolder that reports this manager.
        /// </summary>
        protected virtual DataFolder CreateRootFolder(DataManager manager) {
            return new DataRootFolder(manager);
        }

        #endregion
        #region Properties

        /// <summary>	Gets a value indicating whether this object is open. </summary>
		public bool IsOpen { get { return _isOpen; } }
		/// <summary>	Gets the name of the file. </summary>
		public string FileName { get { return _fileName; } }
		/// <summary>	Gets or sets the root folder. </summary>
		public DataFolder RootFolder { get { return _rootFolder; } set { _rootFolder = value; } }
		/// <summary>	Gets the default folder. </summary>
		public virtual DataFolder DefaultFolder { get { return _rootFolder; } }

		#endregion

		#region Private fields

		private DataFolder _rootFolder;
		private VFatFileHeader _fileHeader;
		/// <summary>
		/// Kept sorted by ascending _recordSize; AddFreeRecordToList keeps this order and
		/// BlockAlloc's binary search relies on it.
		/// </summary>
		private List<VFatRecord> _freeRecords;

		private string _fileName = null;
		private bool _isOpen = false;
		protected FileStream _fileStream = null;
		protected BinaryReader _fileReader = null;
		protected BinaryWriter _fileWriter = null;
		protected FileAccess _fileAccess;

		/// <summary>
		/// Shared scratch buffer: records are serialized into it, loaded data lands in it, and
		/// CopyBlock uses its raw buffer for chunks, so these uses must not overlap.
		/// </summary>
		private MemoryStream _memStream;    // used as a file cash
		private BinaryReader _memReader;
		private BinaryWriter _memWriter;

		private MemoryStream _zipMemStream; // used by the compression zip stuff
		private Byte[] _zipBuffer;

		/// <summary>
		/// Maps record UID to its loaded object; it is filled while loading and when new records
		/// are first saved.
		/// </summary>
		private SortedDictionary<int, DataRecord> _recordDictionary;

		#endregion

		#region Public methods

		/// <summary>	Constructor. </summary>
		public DataManager() {
			// Created once and reused across Open and Close; Close only resets it.
			_fileHeader = CreateFileHeader();
			_freeRecords = new List<VFatRecord>();

			// Starts at 256 KiB; CopyBlock's chunk size is this stream's capacity, which may grow
			// after a large record is loaded.
			_memStream = new MemoryStream(256 * 1024);
			_memReader = new BinaryReader(_memStream, System.Text.Encoding.Unicode);
			_memWriter = new BinaryWriter(_memStream, System.Text.Encoding.Unicode);

			_zipMemStream = new MemoryStream(256 * 1024);

			_recordDictionary = new SortedDictionary<int, DataRecord>();
		}

		/// <summary>	Open. </summary>
		public bool Open(string fileName) {
			// Opens for read and write, creating the file if it is missing, with validation on.
			return Open(fileName, FileAccess.ReadWrite, true);
		}

		/// <summary>	Opens the read only. </summary>
		public bool OpenReadOnly(string fileName) {
			return Open(fileName, FileAccess.Read, true);
		}

		/// <summary>	Open. </summary>
		public bool Open(string fileName, FileAccess fileAccess) {
			return Open(fileName, fileAccess, true);  // validateLoad
		}

		/// <summary>	Opens. </summary>
		/// <returns>	true if it succeeds, false if it fails. </returns>
		public virtual bool Open(string fileName, FileAccess fileAccess, bool validateLoad) {
			// A second Open on an open manager fails without touching the current file.
			if (_isOpen) return false;

			_fileAccess = fileAccess;
			_fileName = Path.GetFullPath(fileName);
			_fileStream = null;
			_fileReader = null;
			_fileWriter = null;

			bool fileExists = false;
			try {
				fileExists = File.Exists(_fileName);
				// Read and write access uses OpenOrCreate and read access uses Open. Any other
				// access leaves the stream null, so building the reader throws and Open returns
				// false.
				if (_fileAccess == FileAccess.ReadWrite) _fileStream = new FileStream(_fileName, FileMode.OpenOrCreate, _fileAccess, 
					FileShare.Read, 4096, FileOptions.WriteThrough);
				if (_fileAccess == FileAccess.Read) _fileStream = new FileStream(_fileName, FileMode.Open, _fileAccess,
					FileShare.Read, 4096, FileOptions.WriteThrough);
                _fileReader = new BinaryReader(_fileStream, System.Text.Encoding.Unicode);
				if (_fileAccess != FileAccess.Read) _fileWriter = new BinaryWriter(_fileStream, System.Text.Encoding.Unicode);
			}
			catch { return false; }

			bool errorFound = false;
			if (_fileHeader == null) return false;

			// fileExists was checked before the stream could create the file, so an empty new file
			// takes the header-writing branch rather than LoadFile.
			if (fileExists) {
				if (!LoadFile(validateLoad)) errorFound = true;
			}
			else if (_fileWriter == null || !_fileHeader.WriteData(_fileWriter)) {
				errorFound = true;
			}
			else {
				// A new file gets its header first and then a saved root folder, so a later
				// LoadFile always finds a type 2 block.
				_rootFolder = CreateRootFolder(this);
				_rootFolder.Save();
				Flush();
			}

			// Set before Close so that Close, which does nothing on a closed manager, releases the
			// streams after a failed load.
			_isOpen = true;
			if (errorFound) Close();

			return !errorFound;
		}

		/// <summary>	Closes this object. </summary>
		public virtual bool Close() {
			// Returns false when already closed; otherwise it flushes, closes the streams and
			// clears all in-memory state so the object can be opened again.
			if (!_isOpen) return false;

			Flush();

			if (_fileStream != null) _fileStream.Close();
			if (_fileReader != null) _fileReader.Close();
			if (_fileWriter != null) _fileWriter.Close();

			_recordDictionary.Clear();
			_freeRecords.Clear();
			_rootFolder = null;
			_fileHeader.Reset();

			_isOpen = false;
			return true;
		}

		/// <summary>	Gets the unused space of this object. </summary>
		/// <returns>	The unused space. </returns>
		public int GetUnusedSpace() {
			if (!_isOpen) return 0;

			int sum = 0;
			// Adds up the sizes of all free blocks, headers included.
			foreach (VFatRecord rec in _freeRecords) sum += rec._recordSize;

			return sum;
		}

		/// <summary>	Gets the unused percent. </summary>
        /// <returns> Percent of unused space in file </returns>
		public float GetUnusedPercent() {
			if (!_isOpen) return 0;
			// The free bytes as a share of the whole file length; for example, 500 free bytes in a
			// 10000-byte file gives 5.0.
			return 100.0f * ((float)GetUnusedSpace() / _fileStream.Length);
		}

		/// <summary>	Gets the file stream. </summary>
		public System.IO.FileStream FileStream { get { return _fileStream; } }

		/// <summary>	Gets a record. </summary>
		/// <returns>	null if it fails, else the record. </returns>
		public DataRecord GetRecord(int recordUID) {
			DataRecord rec;
			return _recordDictionary.TryGetValue(recordUID, out rec) ? rec : null;
		}

		/// <summary>	Gets a record. </summary>
		/// <returns>	null if it fails, else the record. </returns>
		public DataRecord GetRecord(string recordPath) {
			// Resolves the path starting from the root folder; returns null before a file is open.
			if (_rootFolder != null) return _rootFolder.GetRecordRelative(recordPath);

			return null;
		}

		/// <summary>	Compact file. </summary>
		/// <returns>	A bool. </returns>
		public bool CompactFile (bool reOpen) {
			string curName = this.FileName;
			string tempName = Path.GetTempFileName();

			// The access mode is saved before Close so that a reopen uses the same mode.
			FileAccess temp = _fileAccess;
			bool wasOpen = this.IsOpen;

			// The compact copy is built first; if that fails, the original file and open state
			// stay as they were.
			if (!CompactFile(tempName)) return false;

			this.Close();
			File.Delete(curName);
			File.Copy(tempName, curName);
			File.Delete(tempName);

			// Returns true when no reopen was wanted, or when the manager was closed before;
			// otherwise it returns the result of reopening the compacted file.
			return (!(wasOpen && reOpen) || this.Open(curName, temp));
		}

		/// <summary>	Compact file. </summary>
		/// <returns>	The file. </returns>
		public bool CompactFile(string toFileName) {
			if (!_isOpen) return false;

			try {
				FileStream outStream = new FileStream(toFileName, FileMode.Create, FileAccess.ReadWrite);
				BinaryWriter outWriter = new BinaryWriter(outStream, System.Text.Encoding.Unicode);
				bool errorFound = true;

				// The header is re-read from the start of the current file, which also leaves the
				// read position just after it, and is written as the first thing in the output.
				if (Seek(0) && _fileHeader.ReadData(_fileReader) && _fileHeader.WriteData(outWriter)) {
					errorFound = false;

					int curPos = (int)_fileStream.Position;
					int outPos = (int)outStream.Position;
					int lastLoc = (int)_fileStream.Length;

					// Copy data records

					VFatRecord vfatRec = new VFatRecord();

					// Walks the blocks by their stored sizes, as LoadFile does; a header that
					// cannot be read, or whose size leaves the file, ends the copy.
					while (curPos < lastLoc) {
						if (!Seek(curPos) || !vfatRec.ReadData(_fileReader) || vfatRec._recordSize <= 0 ||
								vfatRec._dataSize < 0 || (long)curPos + vfatRec._recordSize > lastLoc) {
							Console.WriteLine("ERROR: CompactFile(1) reading record at {0}", curPos);
							if (!RecoverFromLoadError(ref curPos)) {
								errorFound = true;
								break;
							}
						}

						int recSize = vfatRec._recordSize;
						// Free blocks are dropped. Every other block is rewritten to exactly 50
						// header bytes plus its data. For example, a 500-byte block holding 200
						// data bytes becomes 250 bytes, and outPos moves on by 250 while curPos
						// moves on by 500.
						if (vfatRec._type != VFatBlockType.FreeBlock) {
							vfatRec._recordSize = 50 + vfatRec._dataSize;
							vfatRec.WriteData(outWriter);

							// CopyBlock leaves outStream positioned at the end of the copied data,
							// which is where the next header write must land.
							if (!CopyBlock(_fileStream, curPos + 50, vfatRec._dataSize,
									outStream, outPos + 50)) {
								Console.WriteLine("ERROR: CompactFile(2) copying record at {0}", curPos);
								errorFound = true;
								break;
							}
							outPos += vfatRec._recordSize;
						}

						curPos += recSize;
					}
				}


				outStream.Flush();
				if (outStream != null) outStream.Close();
				if (outWriter != null) outWriter.Close();
				// A partial output file is removed, so a false return never leaves a half-written
				// copy behind.
				if (errorFound) File.Delete(toFileName);

				return !errorFound;

			}
			catch { return false; }
		}

		#endregion

		#region Private methods

		// Load

		private bool LoadFile(bool validateLoad) {
			// The header is read from offset 0, and the first block starts wherever the header
			// read leaves the stream.
			if (!Seek(0) || !_fileHeader.ReadData(_fileReader)) return false;

			int curPos = (int)_fileStream.Position;
			int lastLoc = (int)_fileStream.Length;
			bool errorFound = false;

			VFatRecord vfatRec = new VFatRecord();
			DataRecord curRec = null;

			// Read data records

			while (curPos < lastLoc) {
				// A size of zero or less, or one running past the end of the file, would stall or
				// overrun the walk; RecoverFromLoadError always returns false, so such a block
				// ends the load with an error.
				if (!Seek(curPos) || !vfatRec.ReadData(_fileReader) || vfatRec._recordSize <= 0 ||
						(long)curPos + vfatRec._recordSize > lastLoc) {
					Console.WriteLine("ERROR: LoadFile(1) reading record {0}", curPos);
					if (!RecoverFromLoadError(ref curPos)) {
						errorFound = true;
						break;
					}
				}
				// The location comes from the walk position, not from the stored header, so every
				// block knows where it sits.
				vfatRec._recordLoc = curPos;

				if (vfatRec._type == VFatBlockType.FreeBlock) {
					AddFreeRecordToList(new VFatRecord(VFatBlockType.FreeBlock, vfatRec._recordLoc, vfatRec._recordSize));
				}
				else {
					// Built-in types are tried first and the virtual hook second; a block that
					// neither can build is logged and left out of the dictionary.
					curRec = DefaultCreateRecord(vfatRec._objectTypeID);
					if (curRec == null) curRec = CreateRecord(vfatRec._objectTypeID);
					if (!(curRec != null && curRec.InternalSetHeaderOnLoad(vfatRec))) {
						Console.WriteLine("ERROR: LoadFile(4) reading record {0} at {1}", vfatRec._recordUID, vfatRec._recordLoc);
					}
					else {
						// SubBlock headers are registered, but their data is not read here.
						if (vfatRec._type != VFatBlockType.SubBlock) {
							if (!InternalLoadRecord(vfatRec, curRec, null, null)) {
								Console.WriteLine("ERROR: LoadFile(2) reading record {0} at {1}", 
									vfatRec._recordUID, vfatRec._recordLoc);
								// A root folder that cannot be loaded fails the whole open. With
								// validation on, other unreadable blocks are turned into free
								// space on disk.
								if (curRec.RecordType == DataRecordType.RootFolder) return false;  // serious error

								if (validateLoad) NewAndWriteFreeRecord(vfatRec._recordLoc, vfatRec._recordSize);
							} else if (curRec.RecordType == DataRecordType.RootFolder) _rootFolder = (DataFolder)curRec;
						}
						// A duplicate UID makes Add throw; the record that came first stays, and
						// the later one is only logged.
						try { _recordDictionary.Add(vfatRec._recordUID, curRec); }
						catch {
							Console.WriteLine("ERROR: LoadFile(3) reading record {0} at {1}", vfatRec._recordUID, vfatRec._recordLoc);
						}
					}
				}
				curPos += vfatRec._recordSize;
			}

			// The file is usable only when the walk finished and a root folder was loaded.
			if (errorFound || _rootFolder == null) return false;

			// Now that all the records are read in, let it be known who's parent and who's dad

			Flush();
			return ResolveRecords(validateLoad);
		}

		/// <summary>
		/// Always returns false, so every caller treats a bad block header as fatal.
		/// </summary>
		private bool RecoverFromLoadError(ref int curPos) {
			return false;
		}

		/// <summary>
		/// The first pass lets folders resolve their children and attaches alternate streams to
		/// their owner by OwnerID. The second pass gives parentless records a home and calls OnLoad
		/// on every record except alternate streams and the root. It always returns true.
		/// </summary>
		private bool ResolveRecords(bool validateLoad) {
			List<DataRecord> orphonRecords = new List<DataRecord>();

			// Folders are resolved by seeing all of their child records

			foreach (KeyValuePair<int, DataRecord> entry in _recordDictionary) {
				DataRecord rec = entry.Value;
				DataRecordType type = rec.RecordType;
				if (type == DataRecordType.RootFolder || type == DataRecordType.Folder) {
					((DataFolder)rec).InternalResolveLoad(this, validateLoad);
				} else if (type == DataRecordType.AltStream) {
                    DataRecord parent = null;
					if (_recordDictionary.TryGetValue(rec.OwnerID, out parent)) {
						parent.InternalAddAltStreamOnLoad((DataRecord.InternalAltStreamRec)rec);
					} else if (validateLoad) {
						// Only collected here; deleting waits until the enumeration is over, since
						// the dictionary cannot change during the foreach.
						orphonRecords.Add(rec);
					}
				}
			}

			// Remove all of the orphan records

			if (validateLoad) {
				foreach (DataRecord rec in orphonRecords) {
					rec.Delete();
				}
			}

			// Then put the ones that have no parent into the default folder

			DataFolder defaultFolder = DefaultFolder;
			if (defaultFolder == null) defaultFolder = _rootFolder;

			foreach (KeyValuePair<int, DataRecord> entry in _recordDictionary) {
				DataRecord rec = entry.Value;
				DataRecordType type = rec.RecordType;
				if (type != DataRecordType.AltStream && type != DataRecordType.RootFolder) {
					if (validateLoad) {
						// Records that no folder claimed after the first pass are added to the
						// default folder, but only when validating.
						if (rec.ParentFolders == null || rec.ParentFolders.Count <= 0) {
							defaultFolder.Add(rec);
						}
					}
					rec.OnLoad();
				}
			}

			return true;
		}

		// Default create record

		private DataRecord DefaultCreateRecord(int objectType) {
			// Fixed object type IDs: 0 plain record, 1 folder, 2 root folder, 3 alternate stream,
			// 4 sorted folder.
			if (objectType == 0) return new DataRecord();
			if (objectType == 1) return new DataFolder();
			// Only the first root block gets an object; a later type 2 block returns null here and
			// is logged as unreadable unless CreateRecord handles it.
			if (objectType == 2) return (_rootFolder == null) ? CreateRootFolder(this) : null;
			if (objectType == 3) return new DataRecord.InternalAltStreamRec();
			if (objectType == 4) return new SortedDataFolder();
			return null;
		}

		// Files

		/// <summary>	Flushes this object. </summary>
		private bool Flush() {
			// Returns false only when no file is open; flush exceptions are logged and still count
			// as success.
			if (_fileStream == null) return false;
			try {
				_fileStream.Flush();
			}
			catch (Exception e) {
				Console.WriteLine("Exception: Attempt to flush a file." + e);
			}
			return true;
		}

		/// <summary>	Seeks the given position. </summary>
		/// <param name="pos">	The position. </param>
		private bool Seek(int pos) {
			return SeekStream(_fileStream, pos);
		}

		/// <summary>	Seeks a stream to a location. </summary>
		private bool SeekStream(System.IO.Stream stream, int pos) {
			long newPos;

			try { newPos = stream.Seek(pos, SeekOrigin.Begin); }
			catch { 
				Console.WriteLine("ERROR: Seek to pos: {0}", pos);
				return false;
			}
			// A seek that lands anywhere other than the requested offset counts as failure, as
			// does one that throws.
			if (newPos != pos) return false;

			return true;
		}

		// Record primitives

		/// <summary>	Seek record header. </summary>
		private bool SeekRecordHeader(VFatRecord vfatRec) {
			if (vfatRec == null || !Seek(vfatRec._recordLoc)) return false;
			return true;
		}

		/// <summary>	Record large enough. </summary>
		private bool RecordLargeEnough(VFatRecord vfatRec, int reqSize) {
			// Compares against the whole block size, header included.
			return vfatRec._recordSize >= reqSize;
		}

		/// <summary>	Record realloc. </summary>
		private bool RecordRealloc(VFatRecord vfatRec, int reqSize) {
			if (vfatRec == null) return false;
			// A block that is big enough is kept in place; callers then write over it directly.
			if (RecordLargeEnough(vfatRec, reqSize)) return true;

			int oldLoc = vfatRec._recordLoc;
			int oldSize = vfatRec._recordSize;

			// The new block is taken before the old one is freed, so the allocator cannot hand
			// back the old space. Only a header is written at the new place; the data is not
			// moved, and callers rewrite it afterwards.
			if (!RecordAlloc(vfatRec, reqSize)) {
				Console.WriteLine("ERROR: Realloc record {0} to {1} bytes", vfatRec._recordUID, reqSize);
				return false;
			}
			return BlockFree(oldLoc, oldSize);
		}

		/// <summary>	Record alloc. </summary>
		private bool RecordAlloc(VFatRecord vfatRec, int reqSize) {
			if (vfatRec == null) return false;

			int newLoc, newSize;
			if (!BlockAlloc(reqSize, out newLoc, out newSize)) return false;

			// newSize may be larger than reqSize when a whole free block was taken without
			// splitting.
			vfatRec._recordLoc = newLoc;
			vfatRec._recordSize = newSize;

			return InternalSaveRecordHeader(vfatRec);
		}

		/// <summary>	Record free. </summary>
		private bool RecordFree(VFatRecord vfatRec) {
			if (vfatRec == null) return false;
			if (BlockFree(vfatRec._recordLoc, vfatRec._recordSize)) {
				// Reset runs only after the space went back to the free list; on failure the
				// header keeps its location and size.
				vfatRec.Reset();
				return true;
			}
			
			Console.WriteLine("ERROR: Free record {0}", vfatRec._recordUID);
			return false;
		}

		// File Block primitives

		/// <summary>	Block alloc. </summary>
		private bool BlockAlloc(int reqSize, out int recordLoc, out int recordSize) {
			// Three steps are tried in order: an exact size match, the first larger block at or
			// above the search point, then growing the file. recordSize reports the size actually
			// given.
			recordLoc = -1;
			recordSize = reqSize;

			int lowIdx = 0;
			int highIdx = _freeRecords.Count - 1;
			int curIdx = 0;

			// Look for the first exact fit

			while (lowIdx <= highIdx) {
				curIdx = (lowIdx + highIdx) / 2;
				int curSize = _freeRecords[curIdx]._recordSize;

				if (reqSize < curSize) {
					highIdx = curIdx - 1;
				} else if (reqSize > curSize) {
					lowIdx = curIdx + 1;
				} else {
					recordLoc = _freeRecords[curIdx]._recordLoc;
					_freeRecords.RemoveAt(curIdx);
					return true;
				}
			}

			// Search for a large fit

			for (; curIdx < _freeRecords.Count; curIdx++) {
				VFatRecord freeRec = _freeRecords[curIdx];
				int freeLoc = freeRec._recordLoc;

				if (CanSplitFreeRecord(freeRec, reqSize) && SplitAndWriteFreeRecord(curIdx, reqSize))
				{
					recordLoc = freeLoc;
					return true;
				}
				// The leftover is too small to split, so the caller gets the entire larger block.
				if (freeRec._recordSize > reqSize)
				{
					recordLoc = freeLoc;
					recordSize = freeRec._recordSize;
					_freeRecords.RemoveAt(curIdx);
					return true;
				}
			}

			// Nothing fit, so extend the file

			int oldStreamLen = (int)_fileStream.Length;

			try {
				// The new block is the zero-filled tail added after the old end; nothing is
				// written to it here.
				_fileStream.SetLength(oldStreamLen + reqSize);
			}
			catch {
				Console.WriteLine($"ERROR: BlockAlloc set stream length to {oldStreamLen + reqSize} bytes");
				return false;
			}

			recordLoc = oldStreamLen;
			return true;
		}

		/// <summary>	Block free. </summary>
		private bool BlockFree(int recordLoc, int recordSize) {
			// A block that was never placed (negative location or no size) has nothing to free,
			// and that is treated as success.
			if (recordLoc < 0 || recordSize <= 0) return true; // not serious

			int newLoc = recordLoc;
			int newSize = recordSize;
			int newNext = newLoc + newSize;

			int prevIdx = -1;
			int nextIdx = -1;

			// Looks for a free block that starts where the freed one ends (next) and one that ends
			// where it starts (prev). The scan stops once both are found.
			for (int idx = 0; idx < _freeRecords.Count; idx++) {
				VFatRecord freeRec = _freeRecords[idx];
				int freeNext = freeRec._recordLoc + freeRec._recordSize;

				if (freeRec._recordLoc == newNext) {
					nextIdx = idx;
					if (prevIdx >= 0) break;
					continue;
				}

				if (freeNext == newLoc) {
					prevIdx = idx;
					if (nextIdx >= 0) break;
				}
			}

			// Clear prev adjacent

			byte[] rewTempBlock = new byte[50];

			// The freed block's header area is zeroed because it now lies inside the merged block;
			// the merge starts at prev's location. For example, freeing 200..300 with prev at 150
			// (50 bytes) and next at 300 (80 bytes) gives one free block at 150 of 230 bytes.
			if (prevIdx >= 0) {
				VFatRecord prevRec = _freeRecords[prevIdx];
				if (Seek(newLoc))
					_fileStream.Write(rewTempBlock, 0, rewTempBlock.Length);

				newLoc -= prevRec._recordSize;
				newSize += prevRec._recordSize;
				_freeRecords.RemoveAt(prevIdx);
				// Removing prev shifts every later entry down by one, so nextIdx is adjusted to
				// keep pointing at next.
				if (nextIdx >= 0 && nextIdx > prevIdx) nextIdx--;
			}

			// Clear next adjacent

			if (nextIdx >= 0) {
				VFatRecord nextRec = _freeRecords[nextIdx];
				newSize += nextRec._recordSize;
				// Next's old header is zeroed for the same reason, since it is no longer the start
				// of a block.
				if (Seek(nextRec._recordLoc))
					_fileStream.Write(rewTempBlock, 0, rewTempBlock.Length);

				try {
					_freeRecords.RemoveAt(nextIdx);
				}
				catch (System.Exception ex) {
					Console.WriteLine("Attempt to free memory falied" + ex);
				}
			}

			// Create new free record

			if (NewAndWriteFreeRecord(newLoc, newSize) < 0) return false;
			
			return true;
		}

		/// <summary>	Query if 'freeRec' is can split free record. </summary>
		private bool CanSplitFreeRecord(VFatRecord freeRec, int reqSize) {
			// True when the bytes left after taking reqSize reach MinFreeRecordSalvage; a block
			// smaller than the request gives a negative result and fails.
			return (freeRec._recordSize - reqSize) >= MinFreeRecordSalvage;
		}

		/// <summary>	Split and write free record. </summary>
		private bool SplitAndWriteFreeRecord(int freeRecIdx, int reqSize) {
			VFatRecord freeRec = _freeRecords[freeRecIdx];
			int freeRecLoc = freeRec._recordLoc;

			int sizeLeft = freeRec._recordSize - reqSize;
			int locNext = freeRecLoc + reqSize;

			// The remainder is written first, starting right after the requested bytes, and is
			// inserted into the list by its own size.
			int newIdx = NewAndWriteFreeRecord(locNext, sizeLeft);
			if (newIdx < 0) {
				Console.WriteLine($"ERROR: SplitAndWriteFreeRecord writing free record at {locNext} of {sizeLeft} bytes");
				return false;
			}

			// If the remainder went in at or before the original's index, the original moved up
			// one place; the index is bumped so the correct entry is removed.
			if (newIdx <= freeRecIdx) freeRecIdx++;

			_freeRecords.RemoveAt(freeRecIdx);
			return true;
		}

		/// <summary>	New and write free record. </summary>
		private int NewAndWriteFreeRecord(int recordLoc, int recordSize) {
			VFatRecord newRec = new VFatRecord(VFatBlockType.FreeBlock, recordLoc, recordSize);

			// The entry is listed before its header is written, and it is taken back out if the
			// write fails, so the list never keeps a block that has no header on disk.
			int freeRecIdx = AddFreeRecordToList(newRec);
			if (freeRecIdx < 0) {
				Console.WriteLine("ERROR: NewAndWriteFreeRecord create free record");
				return -1;
			}
			if (!InternalSaveRecordHeader(newRec)) {
				Console.WriteLine($"ERROR: NewAndWriteFreeRecord at {recordLoc} of {recordSize} bytes");

				try { _freeRecords.RemoveAt(freeRecIdx); }  // Removes entry
				catch (System.Exception) {
					Console.WriteLine("Error: Attempt to remove an entry from the free records list that does not exist!");
				}
				return -1;
			}
			Flush();
			return freeRecIdx;
		}

		/// <summary>	Adds a free record to the list. </summary>
		/// <returns>	-1 if it fails, else the index of the added record. </returns>
		private int AddFreeRecordToList(VFatRecord newRec) {
			// Binary search for the insertion point that keeps the list in ascending size order.
			// An equal size goes before the existing entry. When the last step moved right, the
			// new entry goes after curIdx. For example, adding 25 to [10, 20, 30] ends at index 2,
			// giving [10, 20, 25, 30]; an empty list gives index 0.
			int reqSize = newRec._recordSize;

			int lowIdx = 0;
			int highIdx = _freeRecords.Count - 1;
			int curIdx = 0;
			bool doInsert = true;

			while (lowIdx <= highIdx)  {
				curIdx = (lowIdx + highIdx)/2;
				int curSize = _freeRecords[curIdx]._recordSize;

				if (reqSize < curSize) {
					highIdx = curIdx - 1;
					doInsert = true;
				}
				else if (reqSize > curSize) {
					lowIdx = curIdx + 1;
					doInsert = false;
				}
				else {
					doInsert = true;
					break;
				}
			}

			if (!doInsert) curIdx++;

			if (curIdx < 0) {
				Console.WriteLine($"ERROR: AddFreeRecordToList found index {curIdx}");
				return -1;
			}

			_freeRecords.Insert(curIdx, newRec);
			return curIdx;
		}

		/// <summary>	Removes the free record from the list. </summary>
		private void RemoveFreeRecordFromList(int recordLoc) {
			// A linear scan, because the list is ordered by size rather than location; only the
			// first match is removed.
			for (int i = 0; i < _freeRecords.Count; i++) {
				if (_freeRecords[i]._recordLoc == recordLoc) {
					_freeRecords.RemoveAt(i);
					return;
				}
			}
		}

		private bool IncrementRecordCounter() {
			if (_fileAccess == FileAccess.Read) return false;

			// Fails on a read-only file; otherwise the header updates its own counter through the
			// file writer.
			return _fileHeader.IncrementRecordCounter(_fileWriter, 0u);
		}

		#endregion
		
		#region Local Record IO methods

		// Local record IO methods

		/// <summary>	The root folder of a data manager. </summary>
		class DataRootFolder : DataFolder {
			/// <summary>
			/// The root folder returns the owning manager directly, which ties the folder tree to
			/// this file.
			/// </summary>
			private DataManager _dataManager;

			/// <summary>	Gets the data manager. </summary>
			public override DataManager DataManager { get { return _dataManager; } }

			public override DataRecordType RecordType { get { return DataRecordType.RootFolder; } }

			/// <summary>
			/// Matches the type 2 branch in DefaultCreateRecord, so a saved root loads back as the
			/// root.
			/// </summary>
			public override int ObjectTypeID { get { return 2; } }

			public DataRootFolder(DataManager dataManager) : base("Root")
			{
				_dataManager = dataManager;
			}
		}

		/// <summary>
		/// Static, so one load at a time runs across all managers, not just within this one.
		/// </summary>
		static readonly object MyInternalLocalRecordLock = new object();

		internal bool InternalLoadRecord(VFatRecord vfatRec, DataRecord record, DataReaderDelegate reader, object tag) {
			lock (MyInternalLocalRecordLock) {
				
				bool success = true;

				try {
					if (vfatRec == null || record == null) return false;

					int recLen = vfatRec._dataSize;

					// The stored data range must lie inside the file before anything is read.
					if (recLen < 0 || vfatRec.DataLocation < 0 || (long)vfatRec.DataLocation + recLen > _fileStream.Length) return false;

					if (!Seek(vfatRec.DataLocation)) return false;

					int bytesRead = 0;
					int uncompressedDataLen = 0;
					if (vfatRec.IsCompressed) {
						// Compressed data starts with the uncompressed length as an Int32, and
						// that prefix is counted in _dataSize. A length of 0 means
						// InternalSaveRecord kept the raw bytes because compressing did not make
						// them smaller.
						uncompressedDataLen = _fileReader.ReadInt32();
						recLen -= 4;
						if (recLen < 0) return false;
					}

					if (vfatRec.IsCompressed && uncompressedDataLen > 0) {
						// For example, _dataSize 1004 with a stored length of 3000 gives 1000
						// compressed bytes, and exactly 3000 bytes must come out.
						int compLength = recLen;
						recLen = uncompressedDataLen;
						// Sizing the stream makes GetBuffer large enough for the decompressed
						// bytes to go straight into it.
						_memStream.SetLength(uncompressedDataLen);
						if (vfatRec.IsCompressedUsingDotNet) {
							// leaveOpen is true, so closing the DeflateStream does not close the
							// record file.
							DeflateStream zipper = new DeflateStream(_fileStream, CompressionMode.Decompress, true);
                            bytesRead = 0;
                            int chunkRead;
                            // Read may return fewer bytes than asked for, so the loop keeps going
                            // until the full length is read or the stream is exhausted.
                            while (bytesRead < uncompressedDataLen &&
                                   (chunkRead = zipper.Read(_memStream.GetBuffer(), bytesRead, uncompressedDataLen - bytesRead)) > 0) {
                                bytesRead += chunkRead;
                            }
							zipper.Close();
						}
						else if (vfatRec.IsCompressedUsingZipLib) {
							ICSharpCode.SharpZipLib.Zip.Compression.Inflater zipper = new ICSharpCode.SharpZipLib.Zip.Compression.Inflater();
							byte[] compBlock = new byte[compLength];
							// The whole compressed block is read into memory first and given to
							// the inflater in one piece.
							_fileStream.Read(compBlock, 0, compLength);
							zipper.SetInput(compBlock);
							byte[] uncompBlock = _memStream.GetBuffer();
							bytesRead = 0;
							while (!zipper.IsFinished) {
								int ii = zipper.Inflate(uncompBlock, bytesRead, uncompressedDataLen - bytesRead);
								// If the inflater produces nothing and needs more input or a
								// dictionary, the data is cut short; the length check below then
								// reports the failure.
								if (ii == 0 && (zipper.IsNeedingInput || zipper.IsNeedingDictionary)) break;
								bytesRead += ii;
								// Once all expected bytes are out, a zero-length Inflate is tried
								// if the inflater has not yet reported that it finished.
								if (bytesRead == uncompressedDataLen) {
									if (zipper.IsFinished) break;
									zipper.Inflate(uncompBlock, 0, 0);
									break;
								}
							}
						}
					}
					else {
						_memStream.SetLength(recLen);
						bytesRead = _fileStream.Read(_memStream.GetBuffer(), 0, recLen);
					}

					// Any shortfall, whether compressed or raw, fails the load before the record
					// parser sees partial data.
					if (bytesRead != recLen) {
						Console.WriteLine($"ERROR: InternalLoadRecord {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");
						return false;
					}

					_memStream.Seek(0, SeekOrigin.Begin);

					// A delegate, when given, reads the bytes instead of the record itself, as
					// InternalExportRecord does.
					success = (reader != null) ? reader(_memReader, tag) : record.ReadData(_memReader);
					// The shared buffer is emptied after each load, so its length never carries
					// over to the next use.
					_memStream.SetLength(0);
				}
				catch (Exception exc) {
					Console.WriteLine("Error Attempting To Read VFat Record: " + exc);
					success = false;
				}

				return success;
			}
		}

		internal bool InternalSaveRecordHeader(VFatRecord vfatRec) {
			if (_fileAccess == FileAccess.Read) return false;

			// The header goes at the block's start; callers such as MaybeAllocRec depend on the
			// position this write leaves behind.
			if (!SeekRecordHeader(vfatRec)) return false;

			bool success = vfatRec.WriteData(_fileWriter);

			if (!success)
				Console.WriteLine($"ERROR: InternalSaveRecordHeader {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");

			Flush();
			return success;
		}

		internal bool InternalSaveRecord(VFatRecord vfatRec, DataRecord record, DataWriterDelegate writer, object tag) {
			if (_fileHeader == null || vfatRec == null || record == null || _fileAccess == FileAccess.Read) {
				return false;
			}

			// Both scratch streams are emptied first, because they still hold bytes from the
			// previous save.
			_memStream.SetLength(0);
			_zipMemStream.SetLength(0);
			_memStream.Seek(0, SeekOrigin.Begin);

			if (writer != null) {
				if (!writer(_memWriter, tag)) {
					Console.WriteLine($"ERROR: InternalSaveRecord(1) {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");
					return false;
				}
			}
			else if (!record.WriteData(_memWriter)) {
				Console.WriteLine($"ERROR: InternalSaveRecord(2) {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");
				return false;
			}

			int recLen = (int)_memStream.Length;

			int uncompressedDataLen = (int)_memStream.Length;
			MemoryStream compStream = _memStream;

			// The smaller of the compressed and raw forms is stored, always behind a 4-byte
			// length. For example, 3000 bytes that compress to 1000 are stored as 1004 bytes with
			// the length 3000. If they compress to 3100, they are stored as 3004 bytes with the
			// length 0 and the raw data.
			if (vfatRec.IsCompressed) {

				if (vfatRec.IsCompressedUsingDotNet) {
					DeflateStream zipper = new DeflateStream(_zipMemStream, CompressionMode.Compress, true);
					_memStream.WriteTo(zipper);
					zipper.Close();
				}
				else if (vfatRec.IsCompressedUsingZipLib) {
					// SharpZipLib output is collected in 64 KiB chunks into _zipMemStream; level 6
					// is passed to SetLevel.
					if (_zipBuffer == null) _zipBuffer = new byte[65535];
					ICSharpCode.SharpZipLib.Zip.Compression.Deflater zipper = new ICSharpCode.SharpZipLib.Zip.Compression.Deflater();
					zipper.SetLevel(6);
					zipper.SetInput(_memStream.ToArray());
					zipper.Finish();
					while (!zipper.IsFinished) {
						int numBytes = zipper.Deflate(_zipBuffer, 0, _zipBuffer.Length);
						_zipMemStream.Write(_zipBuffer, 0, numBytes);
					}
				}

				if (_zipMemStream.Length < _memStream.Length) {
					compStream = _zipMemStream;
					recLen = (int)_zipMemStream.Length;
				}
				else
					uncompressedDataLen = 0; // Uncompressed is smaller or equal

				recLen += 4;  // add in space for uncompressed length
			}

			bool added;
			// On success the file is positioned at the record's data location, either by
			// MaybeAllocRec's seek or just after the header it wrote.
			if (!MaybeAllocRec(this, vfatRec, recLen, out added)) return false;

			if (vfatRec.IsCompressed) _fileWriter.Write(uncompressedDataLen);
			compStream.WriteTo(_fileStream);
			// Only a record that received a new UID is counted and added to the dictionary; an
			// overwrite leaves both as they are.
			if (added) {
				IncrementRecordCounter();
				_recordDictionary.Add(vfatRec._recordUID, record);
			}

			Flush();
			return true;
		}

		internal bool InternalSaveRecord(VFatRecord vfatRec, DataRecord record, string fileName) {
			if (vfatRec == null || record == null || String.IsNullOrEmpty(fileName) || _fileAccess == FileAccess.Read) return false;

			FileStream inStream;
			try {
				inStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.SequentialScan);
			}
			catch { return false; }

			int fileLength = (int)inStream.Length;
			// A copied file is always stored uncompressed, so the compression flag is cleared
			// before the header is written.
			vfatRec._flags &= ~VFatRecord.Flags.Compressed;

			bool added;
			if (!MaybeAllocRec(this, vfatRec, fileLength, out added)) return false;

			int outLoc = vfatRec.DataLocation;
			// Copies the file's full length straight into the record's data area in chunks through
			// the shared buffer.
			bool success = CopyBlock(inStream, 0, fileLength, _fileStream, outLoc);

			inStream.Close();

			// A new record is registered even if the copy failed; the return value still reports
			// that failure.
			if (added) {
				IncrementRecordCounter();
				_recordDictionary.Add(vfatRec._recordUID, record);
			}
			Flush();

			if (!success)
				Console.WriteLine($"ERROR: InternalCopyFileToAltStream(4) {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");

			return success;
		}

		internal bool InternalExportRecord(VFatRecord vfatRec, DataRecord record, string fileName) {
			if (vfatRec == null || record == null || String.IsNullOrEmpty(fileName)) return false;

			FileStream outFile;
			try {
                outFile = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
			}
			catch { return false; }

			// The delegate receives the loaded, already decompressed bytes in _memStream and
			// copies all of them out to the file.
			bool success = InternalLoadRecord(vfatRec, record, delegate(BinaryReader reader, object tag) {
				long fileLength = reader.BaseStream.Length;
				return CopyBlock(reader.BaseStream, 0, (int)fileLength, outFile, 0);
			}, null);

			outFile.Close();
			return success;
		}

		internal bool InternalRemoveRecord(VFatRecord vfatRec, DataRecord record) {
			if (record == null) return false;
			// The block goes back to the free list first; the dictionary entry is removed only
			// after that succeeds, and the return value tells whether the UID was listed.
			if (!RecordFree(vfatRec)) {
				Console.WriteLine($"ERROR: InternalRemoveRecord {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");
				return false;
			}
			Flush();
			return _recordDictionary.Remove(vfatRec._recordUID);
		}

		internal bool InternalCopyAltStream(VFatRecord vfatRec, DataManager toManager, VFatRecord vfatNew, DataRecord recNew) {
			if (vfatRec == null || toManager == null || vfatNew == null || recNew == null || toManager._fileAccess == FileAccess.Read) return false;

			int headerLen = 50;
			int fullRecLen = headerLen + vfatRec._dataSize;
			
			// Make new record

			bool added = false;
			// The new record gets a block in the target manager big enough for the source's stored
			// data.
			if (!MaybeAllocRec(toManager, vfatNew, fullRecLen - headerLen, out added)) return false;

			int inLoc = vfatRec._recordLoc + headerLen;
			int outLoc = vfatNew._recordLoc + headerLen;

			// The stored bytes are copied as they are, without decompressing, so the new record's
			// header must describe the same encoding as the source.
			bool success = CopyBlock(_fileStream, inLoc, fullRecLen - headerLen, toManager._fileStream, outLoc);
			if (added) {
				toManager.IncrementRecordCounter();
				toManager._recordDictionary.Add(vfatNew._recordUID, recNew);
			}

			toManager.Flush();

			if (!success)
				Console.WriteLine($"ERROR: InternalCopyAltStream(4) {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");

			return success;
		}

		/// <summary>
		/// Gives a record a UID when it has none and makes sure its block can hold 50 header bytes
		/// plus dataLen. It writes the header in both paths. On failure a newly given UID goes back
		/// to -1, so a retry counts the record as new again.
		/// </summary>
		private bool MaybeAllocRec(DataManager mngr, VFatRecord vfatRec, int dataLen, out bool added) {
			added = false;
			if (mngr == null || vfatRec == null) return false;

			int headerLen = 50;
			int fullRecLen = headerLen + dataLen;

			if (vfatRec._recordUID < 0) {
				// The new UID is one past the header's current NextRecordUID; the counter itself
				// moves on only later, through IncrementRecordCounter, once the data has been
				// written.
				vfatRec._recordUID = mngr._fileHeader.NextRecordUID + 1;
				vfatRec._recordSize = 0;
				added = true;
			}

			// Set before any header write, so the header on disk always describes the new data
			// length.
			vfatRec._dataSize = dataLen;


			// A record with no location, or one whose block is too small, is moved; otherwise its
			// header is rewritten in place.
			if (vfatRec._recordLoc < 0 || !mngr.RecordLargeEnough(vfatRec, fullRecLen)) {
				if (!mngr.RecordRealloc(vfatRec, fullRecLen)) {
					if (added) vfatRec._recordUID = -1;
					Console.WriteLine($"ERROR: MAybeAllocRec(2) {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");
					return false;
				}
				// After a move the stream sits wherever the allocation left it, so this seeks to
				// just past the header where the data belongs.
				if (!Seek(vfatRec._recordLoc + headerLen)) {
					return false;
				}
			} else if (!mngr.InternalSaveRecordHeader(vfatRec)) {
				if (added) vfatRec._recordUID = -1;
				Console.WriteLine($"ERROR: MAybeAllocRec(3) {vfatRec._recordUID} at {vfatRec._recordLoc} of {vfatRec._recordSize} bytes");
				return false;
			}
			return true;
		}

		private bool CopyBlock(System.IO.Stream inStream, int inLoc, int inLength, System.IO.FileStream outStream, int outLoc) {
			// Copies in chunks the size of _memStream's capacity through its raw buffer. For
			// example, 600 KiB with a 256 KiB capacity goes as 256, 256 and then 88 KiB.
			int blockSize = _memStream.Capacity;
			byte[] block = _memStream.GetBuffer();
			int readLen, remaining;

			readLen = blockSize;
			remaining = inLength;

			int totalBytesCopied = 0;
			bool success = true;

			// When reading and writing the same stream, each read and each write seeks to its own
			// offset first, because the other operation moved the shared position.
			bool inIsOut = inStream == outStream;

			if ((!inIsOut && !SeekStream(inStream, inLoc)) || !SeekStream(outStream, outLoc)) return false;

			// Set the size of the memory stream since this may be the first time being used and
			// it won't be properly sized
			_memStream.SetLength(readLen);

			while (totalBytesCopied < inLength) {
				if (readLen > remaining - totalBytesCopied) {
					readLen = remaining - totalBytesCopied;
					// WriteTo writes the stream's Length, so the length is cut down to match the
					// last, shorter chunk.
					_memStream.SetLength(readLen);
				}

				if (inIsOut && !SeekStream(inStream, inLoc)) {
					success = false;
					break;
				}

				// A short read fails the copy; bytes from earlier chunks stay written.
				if (inStream.Read(block, 0, readLen) != readLen) {
					success = false;
					break;
				}

				if (inIsOut && !SeekStream(outStream, outLoc)) {
					success = false;
					break;
				}

				try {
					_memStream.WriteTo(outStream);
				}
				catch {
					success = false;
					break;
				}

				inLoc += readLen;
				outLoc += readLen;
				totalBytesCopied += readLen;
			}

			return success;
		}

		#endregion
	}

	#endregion
}
