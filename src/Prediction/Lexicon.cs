/*
 * Keeps a lexicon as one list of items: a block of "!"-prefixed marker entries comes first and
 * word entries follow from ItemOffset on. Alongside it are a running TotalHitCount and, per item,
 * an optional child pile of n-gram continuations and an optional conditional pile. Loaders chosen
 * by file extension fill the list in stored order, then FinishLoadLexicon renumbers IDs, finds
 * ItemOffset and binds the marker shortcuts by fixed position, so a usable list must hold the
 * markers in the order InitializeMarkers creates them. CreateWordLexicon and CreateWordTree build
 * the same structures from token-per-line text, the CreateClass methods do so for tag files linked
 * to a word lexicon through HelperLexicon, and the Prune methods fold rare words into the unknown
 * markers. Lookups binary-search Text in ordinal order, and GenerateList scores the words under a
 * prefix into a Best, optionally from tables filled by GeneratePrestoredBests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

/*
 * The Lexicon class provides a way to load, save, and modify Impact lexicons with optional piles.
 * It can also create a lexicon with piles from raw text and do various forms of pruning.
*/

namespace PelteMex.Prediction
{
	// Lexicon-level class
	public class Lexicon
	{
		public const double ProperNounThreshold = 0.8;
		public const double NormalThreshold = 0.2;

		/// <summary>
		/// Version written by both save paths. Readers read Language and LexiconVersion only from
		/// version 3 on, read conditional piles only from version 4 on, and skip the "@"-to-"!"
		/// marker rewrite from version 5 on.
		/// </summary>
		public const int FileVersion = 5;

		public string Name { get; set; }

		public Context PredictContext { get; set; }
		/// <summary>
		/// InitializeMarkers and FinishLoadLexicon bind these four shortcuts to the markers at
		/// positions 2, 1, 13 and 8. After a load, UnknownProperItem is left null when position 8
		/// does not hold "!proper".
		/// </summary>
		public LexItem SeparatorItem { get; set; }
		public LexItem TerminatorItem { get; set; }
		public LexItem UnknownWordItem { get; set; }
		public LexItem UnknownProperItem { get; set; }

		/// <summary>
		/// Index of the first word item; every entry below it is a marker. FinishLoadLexicon sets
		/// it to the first item whose Text does not start with "!", and InitializeMarkers sets it
		/// to the list length after appending the markers.
		/// </summary>
		public int ItemOffset { get; set; }
		/// <summary>
		/// Set by GeneratePrestoredBests and cleared by Reset; GenerateList consults
		/// PrestoredBestDictionary only while it is true.
		/// </summary>
		public bool HasPrestoredBests { get; set; }
		/// <summary>
		/// Sum of HitCount over every item, markers included. InsertItem adds to it and RemoveItem
		/// subtracts from it; ResetTotalHitCount and ProcessDeadbeats recompute it from the list.
		/// </summary>
		public int TotalHitCount { get; set; }

		public List<LexItem> ItemList { get; set; }
		/// <summary>
		/// Keys are a CapitalStatusEnum name, a space and the prefix, or that name followed by "
		/// blank" for an empty prefix; GeneratePrestoredBests and GenerateList must build the key
		/// the same way.
		/// </summary>
		public Dictionary<string, Best> PrestoredBestDictionary { get; set; }

		/// <summary>
		/// In CreateWordTree this decides whether unknown words take part in n-gram windows. In
		/// ProcessDeadbeats it decides whether piles of removed words are handed to the unknown
		/// items or zeroed.
		/// </summary>
		public bool IncludeUnknownEntries { get; set; }
		/// <summary>
		/// In CreateWordTree this decides whether markers other than the terminator extend the
		/// current window or end it.
		/// </summary>
		public bool IncludeMarkerEntries { get; set; }
		/// <summary>
		/// When set, GenerateList raises its normalizing hit count to this model's
		/// FinalBest.AdjustedMatchHitCount if that is larger.
		/// </summary>
		public Model ReferenceModel { get; set; }

		/// <summary>
		/// Conditional piles are read with Node and Pile pointed at this lexicon rather than at
		/// this one. CreateClassDatabase links the word and class lexicons to each other through
		/// it.
		/// </summary>
		public Lexicon HelperLexicon { get; set; }
		public string LexiconVersion { get; set; }
		public string Language { get; set; }

		/// <summary>
		/// Recorded by the file loaders once they have found the file.
		/// </summary>
		public string OriginalPath { get; set; }
		
		/// <summary>
		/// Returns 0 rather than throwing when ItemList is null.
		/// </summary>
		public int ItemCount
		{
			get
			{
				if (ItemList != null)
					return ItemList.Count;
				return 0;
			}
		}

		/// <summary>
		/// Items past the marker block; for example, 14 markers and 100 words give 100.
		/// </summary>
		public int WordCount
		{
			get
			{
				return this.ItemCount - this.ItemOffset;
			}
		}

		/// <summary>
		/// Sums HitCount over the first ItemOffset entries, so it depends on ItemOffset being
		/// current.
		/// </summary>
		public int MarkerHitCount
		{
			get
			{
				int markerHitCount = 0;
				for (int i = 0; i < this.ItemOffset; i++)
				{
					markerHitCount += ItemList[i].HitCount;
				}
				return markerHitCount;
			}
		}

		public int WordHitCount
		{
			get
			{
				return this.TotalHitCount - MarkerHitCount;
			}
		}

		public int ByteCount
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Stops at the first item with a child pile. The save routines write a bare zero count
		/// instead of per-item records when this is false and the version is 4 or later.
		/// </summary>
		public bool HasChildPiles
		{
			get
			{
				foreach (var item in ItemList)
				{
					if (item.ChildPile != null)
						return true;
				}
				return false;
			}
		}

		public bool HasConditionalPiles
		{
			get
			{
				foreach (var item in ItemList)
				{
					if (item.ConditionalPile != null)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// A new lexicon starts with an empty list and no markers. LexiconVersion is stamped from
		/// the local clock as month-day-two-digit-year hour:minute, and both Include flags start
		/// true.
		/// </summary>
		public Lexicon(string name)
		{
			this.Name = name;
			this.ItemList = new List<LexItem>();
			this.IncludeUnknownEntries = true;
			this.IncludeMarkerEntries = true;

			var now = DateTime.Now;
			this.LexiconVersion = string.Format("{0:00}-{1:00}-{2:00} {3}:{4:00}", now.Month, now.Day, now.Year - 2000, now.Hour, now.Minute);
			this.Language = "en-US";
		}

		/// <summary>
		/// Resets all members to their default states
		/// </summary>
		public void Reset()
		{
			// Name, Language, LexiconVersion, HelperLexicon and the marker shortcuts survive a
			// reset. The shortcuts still point into the discarded list until a loader or
			// InitializeMarkers rebinds them.
			this.ItemList = new List<LexItem>();
			this.TotalHitCount = 0;
			this.ItemOffset = 0;
			this.PrestoredBestDictionary = null;
			this.HasPrestoredBests = false;
		}

		public void ResetPileIndex(int pileIndex)
		{
		}

		/// <summary>
		/// Lower-cased extension picks the reader: ".lex" reads an Impact lex without piles, ".wex"
		/// reads ASCII without piles, and anything else goes through Load(path, true), which also
		/// loads child piles.
		/// </summary>
		public void Load(string path)
		{
			string fileExtension = Path.GetExtension(path).ToLower();
			this.Reset();
			if (fileExtension == ".lex")
			{
				this.LoadFromImpactLex(path, false);
			}
			else if (fileExtension == ".wex")
			{
				this.LoadFromASCII(path, false, false);
			}
			else
			{
				this.Load(path, true);
			}
		}

		public void Load(string path, bool loadPiles)
		{
			Load(path, loadPiles, false);
		}

		/// <summary>
		/// A missing file leaves only the fourteen markers from InitializeMarkers. Otherwise the
		/// lower-cased extension selects the text, ASCII or binary reader, and unknown extensions
		/// load nothing.
		/// </summary>
		public void Load(string path, bool loadPiles, bool loadConditionalPiles)
		{
			Reset();

			if (!File.Exists(path))
			{
				InitializeMarkers();
				return;
			}

			string fileExtension = Path.GetExtension(path).ToLower();
			if (fileExtension == ".data")
			{
				// A ".data" file is identified by its first two bytes: "#l" means Impact lex, "#I"
				// means the ASCII format, and anything else, including a file shorter than two
				// bytes (which leaves the buffer zeroed), is read as binary.
				FileStream fs = new FileStream(path, FileMode.Open);
				byte[] buffer = new byte[2];
				fs.Read(buffer, 0, 2);
				fs.Close();
				if (buffer[0] == '#' && buffer[1] == 'l')
				{
					fileExtension = ".lex";
				}
				else if (buffer[0] == '#' && buffer[1] == 'I')
				{
					fileExtension = ".wnga";
				}
				else
				{
					fileExtension = ".wngb";
				}
			}
			if (fileExtension == ".nwl" || fileExtension == ".lex")
			{
				LoadFromImpactLex(path, loadPiles);
			}
			else if (fileExtension == ".wnga" || fileExtension == ".gnga" || fileExtension == ".wng" || fileExtension == ".wex")
			{
				LoadFromASCII(path, loadPiles, loadConditionalPiles);
			}
			else if (fileExtension == ".wngb" || fileExtension == ".gngb" || fileExtension == ".data")
			{
				LoadFromBinary(path, loadPiles, loadConditionalPiles);
			}
		}

		public void LoadLexicon(string path)
		{
			Load(path, false);
		}

		public void LoadFromASCII(string path, bool loadPiles, bool loadConditionalPiles)
		{
			if (!File.Exists(path))
			{
				InitializeMarkers();
				return;
			}

			this.OriginalPath = path;
			// Sections are read in order from one reader: items, child piles, then conditional
			// piles. When only conditionals are wanted, the child pile section is still parsed to
			// move the reader past it, and the piles are then dropped.
			StreamReader sr = File.OpenText(path);
			int version = this.LoadLexiconFromASCII(sr);
			if (loadPiles)
			{
				this.LoadPilesFromASCII(sr, version);
			}
			else if (loadConditionalPiles)
			{
				this.LoadPilesFromASCII(sr, version);
				foreach (var item in this.ItemList)
				{
					item.ChildPile = null;
				}
			}
			// Only files of version 4 or later carry a conditional pile section.
			if (loadConditionalPiles && version >= 4)
			{
				this.LoadConditionalPilesFromASCII(sr, version);
			}
			sr.Close();

			// An offset of 0 means item 0 did not start with "!", so the file had no marker block
			// in front. Leading entries are dropped until one starts with "!" or "@", markers are
			// rewritten and located again, and if there is still no block the list is cleared and
			// fresh markers are installed.
			if (this.ItemOffset == 0)
			{
				while (this.ItemList.Count > 0)
				{
					if (this.ItemList[0].Text.StartsWith("!") || this.ItemList[0].Text.StartsWith("@"))
					{
						break;
					}
					this.ItemList.RemoveAt(0);
				}
				this.CorrectMarkers();
				this.FinishLoadLexicon();

				if (this.ItemOffset == 0)
				{
					this.ItemList.Clear();
					this.TotalHitCount = 0;
					this.InitializeMarkers();
				}
			}
		}

		/// <summary>
		/// The header's second token is the item count, and blank lines and "#" lines do not count
		/// toward it because i is stepped back. A "#Version:" line changes the version used to
		/// parse the items after it. Items are appended in file order, so the file must already be
		/// in the list's sorted order. The version is returned so the pile readers parse the same
		/// format.
		/// </summary>
		public int LoadLexiconFromASCII(StreamReader sr)
		{
			int version = 1;
			string line;
			line = sr.ReadLine();
			string[] words = line.Split(new char[] { '\t', ' ' });
			int itemCount = Convert.ToInt32(words[1]);
			this.ItemList.Capacity = itemCount;
			LexItem item;
			for (int i = 0; i < itemCount; i++)
			{
				line = sr.ReadLine();
				if (line.Length == 0)
				{
					i--;
					continue;
				}
				if (line[0] == '#')
				{
					i--;
					if (line.StartsWith("#Version:"))
					{
						words = line.Split(new char[] { '\t', ' ' });
						if (words.Length > 1)
						{
							version = Convert.ToInt32(words[1]);
						}
					}
					continue;
				}
				item = new LexItem();
				item.LoadFromASCII(line, version);
				this.InsertItem(item, true);
			}
			// Files before version 5 may prefix markers with "@"; CorrectMarkers turns them into
			// "!".
			if (version < 5)
			{
				this.CorrectMarkers();
			}
			this.FinishLoadLexicon();
			return version;
		}

		/// <summary>
		/// IDs become list positions, and ItemOffset becomes the first item not starting with "!";
		/// if every item starts with "!", ItemOffset keeps its previous value. The shortcuts are
		/// taken by position (1 terminator, 2 separator, 8 proper, 13 unknown), so at least
		/// fourteen items are needed. The proper slot is kept only when its text equals "!proper"
		/// ignoring case.
		/// </summary>
		private void FinishLoadLexicon()
		{
			this.ResetIDs();

			for (int i = 0; i < this.ItemCount; i++)
			{
				if (!this.ItemList[i].Text.StartsWith("!"))
				{
					this.ItemOffset = i;
					break;
				}
			}

			this.TerminatorItem = this.ItemList[1];
			this.SeparatorItem = this.ItemList[2];
			this.UnknownWordItem = this.ItemList[13];
			this.UnknownProperItem = this.ItemList[8];
			if (!String.Equals(this.UnknownProperItem.Text, "!proper", StringComparison.InvariantCultureIgnoreCase))
			{
				this.UnknownProperItem = null;
			}
		}

		public void LoadLexiconFromASCII(string path)
		{
			LoadFromASCII(path, false, false);
		}

		/// <summary>
		/// Node and Pile share one static lexicon, which is pointed here before reading. A first
		/// count of 0 means no piles; any other count must equal ItemCount, and one pile record
		/// follows per item in list order. A ListPile is reused across records that load no nodes
		/// and is handed to an item, then replaced, only when NodeList came back non-null.
		/// </summary>
		public void LoadPilesFromASCII(StreamReader sr, int version)
		{
			Node.StaticLexicon = this;
			Pile.StaticLexicon = this;
			int pilePresence = Convert.ToInt32(sr.ReadLine());
			if (pilePresence == 0)
			{
				return;
			}
			else if (pilePresence != this.ItemCount)
			{
				throw new Exception("Lexicon/Pile item count mismatch");
			}

			ListPile pile = null;
			for (int t = 0; t < this.ItemCount; t++)
			{
				if (pile == null)
				{
					pile = new ListPile();
				}
				pile.LoadFromASCII(sr, 2, 3);
				if (pile.NodeList != null)
				{
					this.ItemList[t].ChildPile = pile;
					pile = null;
				}
			}
		}

		/// <summary>
		/// Same record layout as the child piles, but a HelperLexicon is required and the static
		/// lexicon is switched to it before reading. It stays pointed at the helper after this
		/// returns, so later pile work must reset it.
		/// </summary>
		public void LoadConditionalPilesFromASCII(StreamReader sr, int version)
		{
			int pilePresence = Convert.ToInt32(sr.ReadLine());
			if (pilePresence == 0)
			{
				return;
			}
			else if (pilePresence != this.ItemCount)
			{
				throw new Exception("Conditional item count mismatch");
			}
			else if (this.HelperLexicon == null)
			{
				throw new Exception("Cannot load conditionals without helper lexicon");
			}

			Node.StaticLexicon = this.HelperLexicon;
			Pile.StaticLexicon = this.HelperLexicon;

			ListPile pile = null;
			for (int t = 0; t < this.ItemCount; t++)
			{
				if (pile == null)
				{
					pile = new ListPile();
				}
				pile.LoadFromASCII(sr, 2, 3);
				if (pile.NodeList != null)
				{
					this.ItemList[t].ConditionalPile = pile;
					pile = null;
				}
			}
		}

		/// <summary>
		/// Binary layout: an int version, then Language and LexiconVersion strings for version 3
		/// and later, an int item count, the items, and the optional pile sections. Unlike the
		/// ASCII reader, a missing file installs no markers and a list without a marker block is
		/// not repaired.
		/// </summary>
		public void LoadFromBinary(string path, bool loadPiles, bool loadConditionalPiles)
		{
			if (!File.Exists(path))
			{
				return;
			}

			OriginalPath = path;
			FileStream lexiconFS = File.OpenRead(path);
			BinaryReader br = new BinaryReader(lexiconFS);
			int version = br.ReadInt32();
			if (version >= 3)
			{
				this.Language = br.ReadString();
			}
			if (version >= 3)
			{
				this.LexiconVersion = br.ReadString();
			}
			int itemCount = br.ReadInt32();
			this.ItemList.Capacity = itemCount;
			for (int i = 0; i < itemCount; i++)
			{
				LexItem item = new LexItem();
				item.LoadFromBinary(br, version);
				this.InsertItem(item, true);
			}
			if (version < 5)
			{
				this.CorrectMarkers();
			}
			this.FinishLoadLexicon();

			// The child section is read and then discarded when only conditionals are wanted,
			// because the conditional section follows it in the stream.
			if (loadPiles)
			{
				this.LoadPilesFromBinary(br);
			}
			else if (loadConditionalPiles)
			{
				this.LoadPilesFromBinary(br);
				foreach (var item in this.ItemList)
				{
					item.ChildPile = null;
				}
			}
			if (loadConditionalPiles && version >= 4)
			{
				this.LoadConditionalPilesFromBinary(br);
			}

			br.Close();
			lexiconFS.Close();
		}

		public void CorrectMarkers()
		{
			foreach (var item in ItemList)
			{
				if (item.Text[0] != '@')
					return;
				item.Text = item.Text.Replace("@", "!");
			}
		}

		public void LoadLexiconFromBinary(string path)
		{
			LoadFromBinary(path, false, false);
		}

		/// <summary>
		/// Each binary pile section begins with its own version int and then the presence count,
		/// matching what SavePilesToBinary writes. As in the ASCII reader, 0 means no piles and any
		/// other count must equal ItemCount.
		/// </summary>
		public void LoadPilesFromBinary(BinaryReader br)
		{
			Node.StaticLexicon = this;
			Pile.StaticLexicon = this;
			int version = br.ReadInt32();
			int pilePresence = br.ReadInt32();
			if (pilePresence == 0)
			{
				return;
			}
			else if (pilePresence != this.ItemCount)
			{
				throw new Exception("Lexicon/Pile item count mismatch");
			}

			ListPile pile = null;
			for (int t = 0; t < this.ItemCount; t++)
			{
				if (pile == null)
				{
					pile = new ListPile();
				}
				pile.LoadFromBinary(br, 2, 3);
				if (pile.NodeList != null)
				{
					this.ItemList[t].ChildPile = pile;
					pile = null;
				}
			}
		}

		/// <summary>
		/// Reads the version and count ints before checking them, and requires HelperLexicon before
		/// pointing the shared static lexicon at it. The static lexicon stays on the helper
		/// afterwards.
		/// </summary>
		public void LoadConditionalPilesFromBinary(BinaryReader br)
		{
			int version = br.ReadInt32();
			int pilePresence = br.ReadInt32();
			if (pilePresence == 0)
			{
				return;
			}
			else if (pilePresence != this.ItemCount)
			{
				throw new Exception("Lexicon/Conditional item count mismatch");
			}
			else if (this.HelperLexicon == null)
			{
				throw new Exception("Cannot load conditionals without helper lexicon");
			}

			Node.StaticLexicon = this.HelperLexicon;
			Pile.StaticLexicon = this.HelperLexicon;

			ListPile pile = null;
			for (int t = 0; t < this.ItemCount; t++)
			{
				if (pile == null)
				{
					pile = new ListPile();
				}
				pile.LoadFromBinary(br, 2, 3);
				if (pile.NodeList != null)
				{
					this.ItemList[t].ConditionalPile = pile;
					pile = null;
				}
			}
		}

		/// <summary>
		/// The Impact lex file holds the item list as text and the piles as binary data after it,
		/// so the piles are read in a second pass over the same file.
		/// </summary>
		public void LoadFromImpactLex(string path, bool loadPiles)
		{
			LoadLexiconFromImpactLex(path);
			if (loadPiles)
			{
				LoadPilesFromImpactLex(path);
			}
		}

		/// <summary>
		/// The header's second token is the item count. Each item line is a text, a space and a hit
		/// count, split at the first space. Blank lines here still count toward the item count,
		/// unlike in the ASCII reader. Items are appended in file order and then finished like any
		/// other load.
		/// </summary>
		public void LoadLexiconFromImpactLex(string path)
		{
			if (!File.Exists(path))
			{
				return;
			}

			OriginalPath = path;
			int spaceIndex;
			string line;
			LexItem item;
			StreamReader sr = File.OpenText(path);
			line = sr.ReadLine();
			string[] words = line.Split(new char[] { '\t', ' ' });
			int itemCount = Convert.ToInt32(words[1]);
			this.ItemList.Capacity = itemCount;
			for (int i = 0; i < itemCount; i++)
			{
				line = sr.ReadLine();
				if (line.Length == 0)
				{
					continue;
				}
				spaceIndex = line.IndexOf(' ');
				item = new LexItem();
				item.LiteralText = line.Substring(0, spaceIndex);
				item.HitCount = Convert.ToInt32(line.Substring(spaceIndex + 1));
				this.InsertItem(item, true);
			}
			sr.Close();
			this.FinishLoadLexicon();
		}

		/// <summary>
		/// Text lines are re-read only to find where the binary pile data begins. The offset adds
		/// each line's length plus one terminator character, so it matches the byte position only
		/// when every character is one byte and each line ends in a single newline. The two counts
		/// are taken from the first header after its fifth character and from the second after its
		/// ninth, and both must equal ItemCount.
		/// </summary>
		public void LoadPilesFromImpactLex(string path)
		{
			ListPile pile = null;
			if (!File.Exists(path))
			{
				return;
			}
			Node.StaticLexicon = this;
			Pile.StaticLexicon = this;
			StreamReader sr = File.OpenText(path);
			string line = sr.ReadLine();
			long skipLength = line.Length + 1;
			int itemCount1 = Convert.ToInt32(line.Substring(5));
			int itemCount2;
			for (int i = 0; i < itemCount1; i++)
			{
				line = sr.ReadLine();
				skipLength += line.Length + 1;
			}
			line = sr.ReadLine();
			sr.Close();
			skipLength += line.Length + 1;
			itemCount2 = Convert.ToInt32(line.Substring(9));
			if ((itemCount2 != this.ItemCount) || (itemCount1 != this.ItemCount))
			{
				throw new Exception("Mismatch between lexicon item count and pile count");
			}
			FileStream lexiconFS = File.OpenRead(path);
			BinaryReader br = new BinaryReader(lexiconFS);
			br.BaseStream.Position = skipLength;
			for (int t = 0; t < itemCount2; t++)
			{
				if (pile == null)
				{
					pile = new ListPile();
				}
				pile.LoadFromImpactBinary(br, 2, 3);
				if (pile.NodeList != null)
				{
					this.ItemList[t].ChildPile = pile;
					pile = null;
				}
			}
			br.Close();
			lexiconFS.Close();
		}

		/// <summary>
		/// Writes FileVersion. Because that constant is at least 4, saving piles always writes a
		/// conditional section as well, which LoadFromASCII reads only when asked for conditionals.
		/// </summary>
		public void SaveToASCII(string path, bool savePiles)
		{
			int version = FileVersion;
			StreamWriter sw = File.CreateText(path);
			SaveLexiconToASCII(sw, version);
			if (savePiles)
			{
				SavePilesToASCII(sw, version);
			}
			if (savePiles && version >= 4)
			{
				this.SaveConditionalPilesToASCII(sw, version);
			}
			sw.Close();
		}

		public void SaveLexiconToASCII(string path)
		{
			SaveToASCII(path, false);
		}

		/// <summary>
		/// The ASCII reader parses only the first line's second token and the "#Version:" line;
		/// every other header line starts with "#" and is skipped. The item count written here must
		/// match the number of item lines that follow.
		/// </summary>
		public void SaveLexiconToASCII(StreamWriter sw, int version)
		{
			sw.WriteLine("#ItemCount: {0}", ItemCount);
			sw.WriteLine("#Version: {0}", version);
			if (version >= 3)
			{
				sw.WriteLine("#Language: {0}", Language);
			}
			if (version >= 3)
			{
				sw.WriteLine("#LexiconVersion: {0}", LexiconVersion);
			}
			sw.WriteLine("#TotaHitCount: {0}", TotalHitCount);
			sw.WriteLine("#WordHitCount: {0}", WordHitCount);
			foreach (LexItem item in ItemList)
			{
				item.SaveToASCII(sw, version);
			}
		}

		/// <summary>
		/// With no child piles and version 4 or later, a single 0 is written, which the reader
		/// treats as an empty section. Otherwise the item count is written and then one record per
		/// item, a "0" line for items without a pile.
		/// </summary>
		public void SavePilesToASCII(StreamWriter sw, int version)
		{
			if (version >= 4 && !HasChildPiles)
			{
				sw.WriteLine(0);
				return;
			}
			sw.WriteLine(ItemCount);
			foreach (LexItem item in ItemList)
			{
				if (item.ChildPile == null)
				{
					sw.WriteLine("0");
				}
				else
				{
					item.ChildPile.SaveToASCII(sw, 2, 3);
				}
			}
		}

		public void SaveConditionalPilesToASCII(StreamWriter sw, int version)
		{
			if (version >= 4 && !HasConditionalPiles)
			{
				sw.WriteLine(0);
				return;
			}
			sw.WriteLine(ItemCount);
			foreach (LexItem item in ItemList)
			{
				if (item.ConditionalPile == null)
				{
					sw.WriteLine("0");
				}
				else
				{
					item.ConditionalPile.SaveToASCII(sw, 2, 3);
				}
			}
		}

		/// <summary>
		/// Writes the sections in the order LoadFromBinary reads them: items, child piles,
		/// conditional piles.
		/// </summary>
		public void SaveToBinary(string path, bool savePiles)
		{
			int version = FileVersion;
			FileStream lexiconFS = File.Create(path);
			BinaryWriter bw = new BinaryWriter(lexiconFS);

			SaveLexiconToBinary(bw, version);
			if (savePiles)
			{
				SavePilesToBinary(bw, version);
			}
			if (savePiles && version >= 4)
			{
				this.SaveConditionalPilesToBinary(bw, version);
			}

			bw.Close();
			lexiconFS.Close();
		}

		public void SaveLexiconToBinary(BinaryWriter bw, int version)
		{
			bw.Write(version);
			if (version >= 3)
			{
				bw.Write(Language);
			}
			if (version >= 3)
			{
				bw.Write(LexiconVersion);
			}
			bw.Write(ItemCount);
			foreach (LexItem item in ItemList)
			{
				item.SaveToBinary(bw, version);
			}
		}

		/// <summary>
		/// The version written before the count is the int LoadPilesFromBinary reads first.
		/// </summary>
		public void SavePilesToBinary(BinaryWriter bw, int version)
		{
			bw.Write(version);
			if (version >= 4 && !HasChildPiles)
			{
				bw.Write(0);
				return;
			}
			bw.Write(ItemCount);
			foreach (LexItem item in ItemList)
			{
				if (item.ChildPile == null)
				{
					bw.Write(0);
				}
				else
				{
					item.ChildPile.SaveToBinary(bw, 2, 3);
				}
			}
		}

		/// <summary>
		/// Writes nothing below version 4, in step with the reader, which reads this section only
		/// from version 4 on.
		/// </summary>
		public void SaveConditionalPilesToBinary(BinaryWriter bw, int version)
		{
			if (version < 4)
				return;
			bw.Write(version);
			if (!HasConditionalPiles)
			{
				bw.Write(0);
				return;
			}
			bw.Write(ItemCount);
			foreach (LexItem item in ItemList)
			{
				if (item.ConditionalPile == null)
				{
					bw.Write(0);
				}
				else
				{
					item.ConditionalPile.SaveToBinary(bw, 2, 3);
				}
			}
		}

		/// <summary>
		/// Sets the id of each item in the lexicon to match its index
		/// </summary>
		public void ResetIDs()
		{
			// RemoveItem and InsertItem use ID as the list position, so IDs must be renumbered
			// after any change to the list that bypasses them.
			for (int i = 0; i < ItemCount; i++)
			{
				ItemList[i].ID = i;
			}
		}

		/// <summary>
		/// Recomputes the total from every item, markers included.
		/// </summary>
		public void ResetTotalHitCount()
		{
			TotalHitCount = 0;
			for (int i = 0; i < ItemCount; i++)
			{
				TotalHitCount += ItemList[i].HitCount;
			}
		}

		public void RemoveItem(int index)
		{
			// Out-of-range indexes make the list indexer throw, so the null check only catches
			// null entries.
			LexItem item = GetItem(index);
			if (item == null)
			{
				return;
			}
			RemoveItem(item);
		}

		/// <summary>
		/// Removes by the item's ID and shifts the IDs of all later items down by one. ItemOffset
		/// and the piles are not touched, so removing a marker shifts the word range.
		/// </summary>
		public void RemoveItem(LexItem item)
		{
			TotalHitCount -= item.HitCount;
			ItemList.RemoveAt(item.ID);
			for (int i = item.ID; i < ItemCount; i++)
			{
				ItemList[i].ID--;
			}
		}

		/// <summary>
		/// Inserts an item into a lexicon with or without merging, returns the index of the inserted item
		/// </summary>
		/// <param name="item"></param>
		/// <param name="insertAtEnd"></param>
		/// <returns></returns>
		public int InsertItem(LexItem item, bool InsertAtEnd)
		{
			bool isPivot;
			int index;

			// The total grows by the item's hits whether the item is appended, inserted or merged.
			TotalHitCount += item.HitCount;

			// Appending skips the order and duplicate checks, so callers that append must add
			// items in sorted order.
			if(InsertAtEnd)
			{
				ItemList.Add(item);
				item.ID = ItemList.Count - 1;
				return ItemList.Count - 1;
			}
			// An exact match merges the new hits and capitalization into the existing entry, and
			// the item passed in is not stored. Otherwise the item is inserted at the pivot
			// position and every later ID is incremented.
			index = GetBoundedIndex(item.Text, out isPivot); // get pivot item in the list
			if (isPivot)
			{
				ItemList.Insert(index, item);
				item.ID = index;
				for(int i = index + 1; i < ItemList.Count; i++)
				{
					ItemList[i].ID++;
				}
			}
			else
			{
				LexItem existingItem = ItemList[index];
				existingItem.HitCount += item.HitCount;
				existingItem.AdjustCapitalType(item.CapitalType);
				if (item.CapitalType != CapitalTypeEnum.Custom)
				{
					item.CustomText = null;
				}
			}
			return index;
		}

		public LexItem InsertItem(string text, int hitCount, CapitalTypeEnum capitalType)
		{
			LexItem item;
			item = InsertItem(text, hitCount);
			item.CapitalType = capitalType;
			return item;
		}

		/// <summary>
		/// Returns the object it created. When the text already existed, the hits were merged into
		/// the entry already in ItemList, and the returned object is not part of the list.
		/// </summary>
		public LexItem InsertItem(string text, int hitCount)
		{
			LexItem item;
			item = new LexItem(text, hitCount);
			InsertItem(item, false);
			return item;
		}

		public LexItem GetItem(int index)
		{
			// Out-of-range indexes throw from the list indexer.
			return ItemList[index];
		}

		/// <summary>
		/// Returns the item if an exact match is found and null otherwise
		/// </summary>
		/// <param name="text">the search term</param>
		/// <returns></returns>
		public LexItem GetItem(string text)
		{
			// Searches the whole list, so marker texts such as "!TERMINATOR" are found too.
			int index = GetIndex(text);
			if (index < 0)
			{
				return null;
			}
			return ItemList[index];
		}

		/// <summary>
		/// Returns an exact match, if possible. Otherwise, checks for a
		/// pivot item with common prefix with the search text
		/// </summary>
		/// <param name="text">the search term</param>
		/// <param name="hasPrefixMatch">set to true if text is a prefix of another item</param>
		/// <returns></returns>
		public LexItem GetItem(string text, out bool hasPrefixMatch)
		{
			bool isPivot;
			// Only the word range is searched. On a miss, the pivot is the first item ordered
			// after the text, and a prefix match means that item starts with the text: with words
			// "car" and "cart", searching "ca" returns null with hasPrefixMatch true.
			int index = GetBoundedIndex(text, out isPivot, ItemOffset, ItemCount);
			if (isPivot)
			{
				if (index < this.ItemCount && this.ItemList[index].Text.StartsWith(text, StringComparison.InvariantCulture))
				{
					hasPrefixMatch = true;
				}
				else
				{
					hasPrefixMatch = false;
				}
				return null;
			}
			hasPrefixMatch = true;
			return ItemList[index];
		}

		/// <summary>
		/// An exact entry wins. Otherwise a word falls back to the unknown-word marker and anything
		/// else to the marker chosen by GetMarker.
		/// </summary>
		public LexItem GetItemFromEntry(string lowerEntry)
		{
			LexItem item = GetItem(lowerEntry);
			if (item != null)
			{
				return item;
			}
			if (IsWord(lowerEntry))
			{
				item = GetWordMarkerItem(lowerEntry);
			}
			else
			{
				item = GetMarkerItem(lowerEntry);
			}
			return item;
		}

		/// <summary>
		/// Returns null for out-of-range indexes and for items without a child pile.
		/// </summary>
		public ListPile GetPile(int index)
		{
			if (index >= ItemCount || index < 0)
			{
				return null;
			}
			LexItem item = ItemList[index];
			if (item == null || item.ChildPile == null)
			{
				return null;
			}
			return item.ChildPile;
		}

		public ListPile GetPile(LexItem[] items)
		{
			if (items == null || items.Length == 0 || items[0] == null)
			{
				return null;
			}
			if (items[0].ChildPile == null)
			{
				return null;
			}
			// Descends from the first item's child pile, matching the remaining items from depth 1
			// on.
			return items[0].ChildPile.GetPile(items, 1);
		}

		/// <summary>
		/// Sums HitCount over the word range that starts with the prefix; an empty or null prefix
		/// sums every word.
		/// </summary>
		public int GetCompatibleCount(string prefix)
		{
			int min, max, compatibleCount = 0;
			if (GetExtremes(prefix, out min, out max) > 0)
			{
				for (int i = min; i < max; i++)
				{
					compatibleCount += ItemList[i].HitCount;
				}
			}
			return compatibleCount;
		}

		/// <summary>
		/// Returns the half-open range [minIndex, maxIndex) of words starting with the prefix, and
		/// its size. The lower end comes from an exact or pivot search and must start with the
		/// prefix, and the upper end comes from the bumped search. With words a, car, cart, cat,
		/// dog and prefix "car", the range is [1,3) and the result is 2.
		/// </summary>
		public int GetExtremes(string prefix, out int minIndex, out int maxIndex)
		{
			minIndex = ItemOffset;
			maxIndex = ItemCount;
			if (prefix == null || prefix.Length == 0)
			{
				return maxIndex - minIndex;
			}
			bool isPivot;
			minIndex = GetBoundedIndex(prefix, out isPivot, minIndex, maxIndex);
			if (minIndex == ItemCount)
			{
				maxIndex = minIndex;
				return 0;
			}
			if (!ItemList[minIndex].Text.StartsWith(prefix, StringComparison.InvariantCulture))
			{
				maxIndex = minIndex;
				return 0;
			}
			maxIndex = GetBumpedBoundedIndex(prefix, minIndex, ItemCount);
			return maxIndex - minIndex;
		}

		/// <summary>
		/// Finds the last character below 'z', increments it and drops everything after it. For
		/// example, "caz" becomes "cb", and "zz" gives an empty string.
		/// </summary>
		public static string BumpString(string text)
		{
			char letter;
			int pos = text.Length - 1;
			do
			{
				letter = text[pos];
				if (letter < 'z')
				{
					letter++;
					break;
				}
				else if (letter == '\'')
				{
					letter = '-';
					break;
				}
				else if (letter == '-')
				{
					letter = 'a';
					break;
				}
				pos--;
			} while (pos >= 0);
			if (pos >= 0)
				return text.Substring(0, pos) + letter;
			return "";
		}

		public int GetIndex(string text)
		{
			bool isPivot;
			// Searches the whole list and returns -1 when there is no exact match.
			int index = GetBoundedIndex(text, out isPivot, 0, ItemCount);
			if (isPivot)
				return -1;
			return index;
		}

		/// <summary>
		/// Binary search for item or for nearest item
		/// </summary>
		/// <param name="text">the text to search for</param>
		/// <param name="isPivot">if true, item wasn't found</param>
		/// <returns>index of item or its nearest neighbor</returns>
		public int GetBoundedIndex(string text, out bool isPivot)
		{
			return GetBoundedIndex(text, out isPivot, 0, ItemCount);
		}

		/// <summary>
		/// Binary search for item or for nearest item within restricted range
		/// </summary>
		/// <param name="text">the text to search for</param>
		/// <param name="isPivot">if true, item wasn't found</param>
		/// <param name="minIndex">the minimum index in the item list</param>
		/// <param name="maxIndex">the maximum index (exclusive) in the item list</param>
		/// <returns>index of item or its nearest neighbor</returns>
		public int GetBoundedIndex(string text, out bool isPivot, int minIndex, int maxIndex)
		{
			int direction;
			LexItem item;
			int lower = minIndex;
			int middle;
			// The upper bound is inclusive, so an empty range makes upper fall below lower and
			// skips the loop, leaving lower at minIndex.
			int upper = maxIndex - 1;

			isPivot = false;
			while (lower < upper)
			{
				// Written this way rather than (lower + upper) / 2 so the sum cannot overflow.
				middle = (upper - lower) / 2 + lower;
				item = ItemList[middle];
				direction = String.CompareOrdinal(item.Text, text);
				if (direction < 0)
				{
					lower = middle + 1;
				}
				else if (direction > 0)
				{
					upper = middle - 1;
				}
				else
				{ // item found, return it
					return middle;
				}
			}

			// After the loop, lower is a single candidate. If it is not the text, the result is a
			// pivot, moved one place right when the candidate sorts before the text. With b, d, f
			// and "e", the loop stops at 2 and "f" sorts after "e", so 2 is returned; with "g" it
			// becomes 3, the end of the list.
			if (lower >= ItemCount)
			{
				isPivot = true;
			}
			else
			{
				item = ItemList[lower];
				if (item.Text != text)
				{
					isPivot = true;
					if (String.CompareOrdinal(item.Text, text) < 0)
						lower++;
				}
			}

			return lower;
		}

		/// <summary>
		/// Binary search for item with fake bumping
		/// </summary>
		/// <param name="text">the text to search for</param>
		/// <returns>index of item with identical or greater string prefix</returns>
		public int GetBumpedBoundedIndex(string text, int minIndex, int maxIndex)
		{
			// Returns the first index in the range past every item whose first text.Length
			// characters sort at or below the text. Comparing only that front puts longer words
			// with the prefix inside the block.
			int direction;
			LexItem item;
			int lower = minIndex;
			int middle;
			int upper = maxIndex - 1;

			while (lower < upper)
			{
				middle = (upper - lower) / 2 + lower;
				item = ItemList[middle];

				// only use the front of the word if the candidate is longer
				if (item.Text.Length <= text.Length)
				{
					direction = String.CompareOrdinal(item.Text, text);
				}
				else
				{
					// Truncating longer candidates makes "cart" compare as "car", so with prefix
					// "car" the search keeps moving right past "cart". With a, car, cart, cat, dog
					// and a range of 1 to 5, the loop ends with upper at 2, and the check below
					// moves it to 3.
					direction = String.CompareOrdinal(item.Text.Substring(0, text.Length), text);
				}

				if (direction <= 0)
				{
					lower = middle + 1;
				}
				else if (direction > 0)
				{
					upper = middle - 1;
				}
			}

			// prevent from overrunning the lexicon
			if (upper >= ItemCount)
			{
				// Guards the ItemList access below once the search has run off the end of the
				// list.
				return ItemCount;
			}

			// only use the front of the word if the candidate is longer
			item = ItemList[upper];
			if (item.Text.Length <= text.Length)
			{
				direction = String.CompareOrdinal(item.Text, text);
			}
			else
			{
				direction = String.CompareOrdinal(item.Text.Substring(0, text.Length), text);
			}
			// The loop can stop on the last item still inside the block, so one more comparison
			// moves the bound past it.
			if (direction <= 0)
			{
				upper++;
			}

			return upper;
		}

		public double GetProbability(LexItem item)
		{
			// The division is floating point, so a zero TotalHitCount gives NaN or infinity
			// instead of throwing.
			return item.HitCount / (double)TotalHitCount;
		}

		/// <summary>
		/// Returns the probability of an item, either from its hit count or,
		/// if its hit count is zero, from its pile's total hit count
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public double GetTaggerProbability(LexItem item)
		{
			if (item.HitCount == 0)
			{
				if (item.ConditionalPile != null)
				{
					return item.ConditionalPile.TotalHitCount / (double)this.TotalHitCount;
				}
				else
				{
					// A zero-hit item with no conditional pile counts as half a hit: with a total
					// of 1000 that gives 0.0005.
					return 0.5 / this.TotalHitCount;
				}
			}
			return item.HitCount / (double)this.TotalHitCount;
		}

		public double GetProbability(LexItem item, string prefix, Validator validator)
		{
			// A validator may scale the item's share through appliedProbability or reject the item
			// outright.
			double appliedProbability = 1.0;
			int hitCount = 0;

			if (item == null)
			{
				return 0.0;
			}

			if (validator != null && !validator.IsValid(item, ref appliedProbability))
			{
				return 0.0;
			}

			if (prefix == null || prefix.Length == 0)
			{
				hitCount = TotalHitCount;
			}
			else
			{
				if (!item.IsCompatibleWith(prefix))
				{
					return 0.0;
				}
				// The denominator is the validated, rounded hit count of the prefix range, with no
				// capitalization filter. For example, 30 hits against a range total of 120 and an
				// unscaled validator give 0.25.
				hitCount = GetHitCount(prefix, validator, true);
			}

			if (hitCount == 0)
			{
				return 0.0;
			}

			return appliedProbability * item.HitCount / hitCount;
		}

		/// <summary>
		/// Returns an dictionary item of the main lexicon if the target item has been prestored; null otherwise
		/// </summary>
		/// <param name="searchKey"></param>
		/// <returns></returns>
		private Best GetPrestoredBest(string searchKey)
		{
			if (PrestoredBestDictionary == null)
			{
				return null;
			}

			Best item;
			if (PrestoredBestDictionary.TryGetValue(searchKey, out item))
			{
				return item;
			}
			return null;
		}

		public int GetHitCount(string prefix, Validator validator, bool getMatchHitCount)
		{
			// Bounds of 0 and 0 make GenerateList take the prefix range itself, and the flag
			// selects whether hits or items are counted.
			return GenerateList(null, prefix, validator, 0, 0, getMatchHitCount, CapitalStatusEnum.Any);
		}

		public int GenerateList(Best best, string prefix, Validator validator)
		{
			return GenerateList(best, prefix, validator, 0, 0, false, CapitalStatusEnum.Any);
		}

		public int GenerateList(Best best, string prefix, Validator validator, int minIndex, int maxIndex, bool getMatchHitCount, CapitalStatusEnum capStatus)
		{
			LexItem item;
			int hitCount;
			double probability = 1.0;
			int itemCount = 0, itemCount2 = 0, hitCount2 = 0, hitCount3 = 0;
			double unroundedApplied = 0.0;

			// A validator that passes everything is treated as none, so the prestored copy and the
			// unvalidated scan can be used.
			if (validator != null && validator.PassesEverything())
			{
				validator = null;
			}
			if (best != null)
			{
				// The Best and the validator are bound back to this lexicon before scoring.
				best.LocalLexicon = this;
			}
			if (validator != null)
			{
				validator.WordLexicon = this;
			}

			// check to see if the query string has been prestored as a best from base lexicon
			if (HasPrestoredBests)
			{
				string capAndPrefix = null;
				if (prefix == null || prefix.Length == 0)
				{
					// An empty prefix always uses the Any key, whatever capStatus was asked for.
					capAndPrefix = CapitalStatusEnum.Any.ToString() + " blank";
				}
				else
				{
					capAndPrefix = capStatus.ToString() + " " + prefix;
				}

				Best prestoredBest = GetPrestoredBest(capAndPrefix);
				if (prestoredBest != null)
				{
					// With no validator, the stored Best is copied whole and its adjusted counts
					// are returned without scanning the list.
					if (validator == null || validator.PassesEverything())
					{
						if (best != null)
						{
							best.Copy(prestoredBest, true);
						}
						if (!getMatchHitCount)
						{
							return prestoredBest.AdjustedMatchItemCount;
						}
						return prestoredBest.AdjustedMatchHitCount;
					}
					else
					{
						// Only the entries held in the stored Best are re-validated, so the counts
						// reflect that list rather than the whole prefix range.
						bool allMatch = false;

						foreach (var entry in prestoredBest.EntryList)
						{
							item = entry.Item;
							probability = 1.0;
							hitCount = item.HitCount;
							if (hitCount == 0)
							{
								continue;
							}
							itemCount++;
							hitCount2 += hitCount;
							if (validator == null || validator.IsValid(item, ref probability))
							{
								if (capStatus != CapitalStatusEnum.Any && PredictBoss.CapHandling != CapHandlingEnum.IgnoreMismatch)
								{
									hitCount = GetCapCorrectedHitCount(capStatus, item, hitCount);
								}
								// Scaled hits below 1.5 become 1, and larger ones are rounded half
								// up: 0.3 × 10 gives 3, and 0.05 × 10 gives 1. The flag records
								// that some entry was scaled.
								if (probability < 1.0)
								{
									unroundedApplied = probability * hitCount;
									if (unroundedApplied < 1.5)
									{
										hitCount = 1;
									}
									else
									{
										hitCount = (int)(unroundedApplied + 0.5);
									}
									allMatch = true;
								}
								else
								{
									unroundedApplied = hitCount;
								}
								itemCount2++;
								hitCount3 += hitCount;
								if (best != null && best.IsViable(unroundedApplied))
								{
									best.InsertItem(item, unroundedApplied);
								}
							}
						}

						if (best == null)
						{
							if (!getMatchHitCount)
							{
								return itemCount2;
							}
							return hitCount3;
						}

						// If every stored entry passed unscaled, the stored Best is copied back
						// unchanged. Otherwise the filled Best is normalized by the new hit total
						// and its counts are replaced, with the raw counts taken from the stored
						// Best.
						if ((itemCount2 == prestoredBest.EntryCount) && !allMatch)
						{
							best.Copy(prestoredBest, true);
						}
						else
						{
							if (hitCount3 > 1)
							{
								best.CorrectProbabilities(1.0 / hitCount3);
							}
							best.RawItemCount = prestoredBest.RawItemCount;
							best.LiteralMatchItemCount = itemCount;
							best.AdjustedMatchItemCount = itemCount2;
							best.RawHitCount = prestoredBest.RawHitCount;
							best.LiteralMatchHitCount = hitCount2;
							best.AdjustedMatchHitCount = hitCount3;
						}
						if (!getMatchHitCount)
						{
							return best.AdjustedMatchItemCount;
						}
						return best.AdjustedMatchHitCount;
					}
				}
			}

			// Both bounds zero or negative request a range from the prefix, so the default 0,0
			// from GetHitCount scans the prefix range past the prestored lookup.
			if (minIndex <= 0 && maxIndex <= 0)
			{
				GetExtremes(prefix, out minIndex, out maxIndex);
			}
			// When a Best is being filled and the range exceeds the validator's threshold,
			// validation is deferred. Items are first counted unvalidated, and only those the Best
			// would keep are validated later; with a threshold of 500, a 2000-item range is
			// deferred.
			bool allowPostValidation = true;
			if (best != null && validator != null && validator.AllowPostValidation)
			{
				if (maxIndex > 0 && maxIndex - minIndex > validator.PostValidationThreshold)
				{
					allowPostValidation = false;
				}
			}

			for (int m = minIndex; m < maxIndex; m++)
			{
				item = ItemList[m];
				if (maxIndex < 0 && !item.Text.StartsWith(prefix, StringComparison.InvariantCulture))
				{
					break;
				}
				probability = 1.0;
				hitCount = item.HitCount;
				if (hitCount == 0)
					continue;
				itemCount++;
				hitCount2 += hitCount;
				if (!allowPostValidation || validator == null || validator.IsValid(item, ref probability))
				{
					// Capitalization correction either zeroes mismatched items or multiplies
					// matching items by 128, depending on CapHandling; see
					// GetCapCorrectedHitCount.
					if (capStatus != CapitalStatusEnum.Any && PredictBoss.CapHandling != CapHandlingEnum.IgnoreMismatch)
					{
						hitCount = GetCapCorrectedHitCount(capStatus, item, hitCount);
					}
					if (probability < 1.0)
					{
						unroundedApplied = probability * hitCount;
						if (unroundedApplied < 1.5)
						{
							hitCount = 1;
						}
						else
						{
							hitCount = (int)(unroundedApplied + 0.5);
						}
					}
					else
					{
						unroundedApplied = hitCount;
					}
					itemCount2++;
					hitCount3 += hitCount;
					if (best != null && best.IsViable(unroundedApplied))
					{
						// Under deferred validation, a rejected item is backed out of the adjusted
						// counts. A scaled item has its rounded hits swapped in for the unscaled
						// ones before it goes into the Best.
						if (!allowPostValidation && validator != null)
						{
							if (!validator.IsValid(item, ref probability))
							{
								itemCount2--;
								hitCount3 -= hitCount;
								continue;
							}
							if (probability < 1.0)
							{
								hitCount3 -= hitCount;
								unroundedApplied = probability * hitCount;
								if (unroundedApplied < 1.5)
								{
									hitCount = 1;
								}
								else
								{
									hitCount = (int)(unroundedApplied + 0.5);
								}
								hitCount3 += hitCount;
							}
						}
						best.InsertItem(item, unroundedApplied);
					}
				}
			}

			// fix edge case where valid prefix has lots of deadbeats or URLs
			if (capStatus != CapitalStatusEnum.Any && itemCount2 > 0 && hitCount3 == 0)
			{
				// Zero hits with matching items arise when capitalization correction zeroed every
				// match; 1 keeps the denominator from being zero.
				hitCount3 = 1;
			}

			if (best != null)
			{
				// Normalizing against the reference model's larger total keeps this lexicon's
				// probabilities on the same scale as that model's. Probabilities are corrected
				// only when the total exceeds 1.
				if (ReferenceModel != null && ReferenceModel.FinalBest != null
					 && ReferenceModel.FinalBest.AdjustedMatchHitCount > hitCount3)
				{
					hitCount3 = ReferenceModel.FinalBest.AdjustedMatchHitCount;
				}
				if (hitCount3 > 1)
				{
					best.CorrectProbabilities(1.0 / hitCount3);
				}
				best.RawItemCount = ItemCount;
				best.LiteralMatchItemCount = itemCount;
				best.AdjustedMatchItemCount = itemCount2;
				best.RawHitCount = TotalHitCount;
				best.LiteralMatchHitCount = hitCount2;
				best.AdjustedMatchHitCount = hitCount3;
			}

			if (getMatchHitCount)
			{
				return hitCount3;
			}
			return itemCount2;
		}

		/// <summary>
		/// For each depth from 0 to depthLimit, walks the word range in consecutive blocks that
		/// share their first depth characters. Each block holding at least countThreshold items
		/// gets a Best for Any, Normal and Proper, and the blank prefix gets Any only. A null
		/// context starts a new dictionary; otherwise entries are added only for prefixes of the
		/// context, for depths beyond its length, or for depth 0.
		/// </summary>
		public void GeneratePrestoredBests(int depthLimit, int countThreshold, int countLimit, string context)
		{
			int minIndex, maxIndex;
			string prefix = "";
			CapitalStatusEnum capStatus = CapitalStatusEnum.Any;

			if (ItemOffset == ItemCount)
			{
				return;
			}

			if (context == null)
			{
				PrestoredBestDictionary = new Dictionary<string, Best>();
			}

			for (int depth = 0; depth <= depthLimit; depth++)
			{
				minIndex = ItemOffset;
				if (depth == 0)
				{
					prefix = "";
				}
				else
				{
					// Words shorter than the depth belong to no block at that depth and are
					// skipped.
					while (ItemList[minIndex].Text.Length < depth)
					{
						minIndex++;
					}
					prefix = ItemList[minIndex].Text.Substring(0, depth);
				}
				GetExtremes(prefix, out minIndex, out maxIndex);

				bool hasAll = false;
				bool isFirst = true;
				while (!hasAll)
				{
					if (isFirst)
					{
						if (depth == 0)
						{
							hasAll = true;
						}
						isFirst = false;
					}
					else
					{
						if (depth > 0)
						{
							// The next block starts where the last one ended. With depth 2 and
							// words ab, abc, ac, b, bd, the blocks are [0,2) for "ab", [2,3) for
							// "ac" and [4,5) for "bd", and "b" is skipped as too short.
							minIndex = maxIndex;
							while ((minIndex < this.ItemList.Count) && (this.ItemList[minIndex].Text.Length < depth))
							{
								minIndex++;
							}
							if (minIndex >= this.ItemList.Count)
							{
								break;
							}
							prefix = this.ItemList[minIndex].Text.Substring(0, depth);
							GetExtremes(prefix, out minIndex, out maxIndex);
						}
					}

					// The threshold is compared with the number of items in the block, not with
					// their hits.
					if (maxIndex - minIndex >= countThreshold)
					{
						if ((context == null || context.Length <= 0 || context.Length < depth || depth == 0 || context.StartsWith(prefix, StringComparison.InvariantCulture)))
						{
							for (int t = 0; t < 3; t++)
							{
								if (t == 0)
								{
									capStatus = CapitalStatusEnum.Any;
								}
								else if (t == 1)
								{
									capStatus = CapitalStatusEnum.Normal;
								}
								else if (t == 2)
								{
									capStatus = CapitalStatusEnum.Proper;
								}
								Best best = new Best(countLimit);
								GenerateList(best, prefix, null, minIndex, maxIndex, false, capStatus);
								if (prefix.Length == 0)
								{
									PrestoredBestDictionary[(capStatus.ToString() + " blank")] = best;
								}
								else
								{
									PrestoredBestDictionary[(capStatus.ToString() + " " + prefix)] = best;
								}
								if (prefix.Length == 0)
								{
									break;
								}
							}
						}
					}
				}
			}
			HasPrestoredBests = true;
			return;
		}

		/// <summary>
		/// Generates a classification database
		/// </summary>
		/// <param name="path">where to load the categories</param>
		/// <param name="depthLimit">1 for arcs, 2 for trigrams, 3 for quadgrams, etc</param>
		/// <param name="wordLexicon">the base lexicon for the items in this lexicon</param>
		public void CreateClassDatabase(string path, int depthLimit, Lexicon wordLexicon)
		{
			CreateClassDatabase(path, depthLimit, wordLexicon, 0);
		}

		public void CreateClassDatabase(string path, int depthLimit, Lexicon wordLexicon, int entryLimit)
		{
			List<string> pathList = new List<string>();
			pathList.Add(path);
			CreateClassDatabase(pathList, depthLimit, wordLexicon, entryLimit);
		}

		/// <summary>
		/// Links the two lexicons both ways and adds contraction fragments to the word lexicon with
		/// zero hits, merging into existing entries. Then the tag list is built, conditional piles
		/// are attached to word items, and an n-gram tree of tags is built when depthLimit exceeds
		/// 1. The tag list must exist before the conditionals, which look tags up in it.
		/// </summary>
		public void CreateClassDatabase(List<string> pathList, int depthLimit, Lexicon wordLexicon, int entryLimit)
		{
			wordLexicon.HelperLexicon = this;
			this.HelperLexicon = wordLexicon;
			wordLexicon.InsertItem("'", 0);
			wordLexicon.InsertItem("'s", 0);
			wordLexicon.InsertItem("n't", 0);
			wordLexicon.InsertItem("'ll", 0);
			wordLexicon.InsertItem("'d", 0);
			wordLexicon.InsertItem("'re", 0);
			wordLexicon.InsertItem("'ve", 0);
			wordLexicon.InsertItem("'m", 0);
			ResetIDs();
			CreateClassLexicon(pathList, entryLimit);
			CreateClassConditionals(pathList, wordLexicon, entryLimit);
			if (depthLimit > 1)
			{
				CreateClassTree(pathList, depthLimit, wordLexicon, entryLimit);
			}
		}

		public void CreateClassLexicon(string path)
		{
			CreateClassLexicon(path, 0);
		}

		public void CreateClassLexicon(string path, int entryLimit)
		{
			List<string> pathList = new List<string>();
			pathList.Add(path);
			CreateClassLexicon(pathList, entryLimit);
		}

		/// <summary>
		/// Each line holds an input, a tab and a tag, and the tags are counted. A limit of 0 means
		/// no practical limit. Blank, "#" and long "@@@@@" lines step the count back, so they do
		/// not count toward the limit. Lines without a tab are printed with their line number and
		/// skipped. The list is then sorted, renumbered and totalled, and a "YF" or "TRM" tag must
		/// exist to serve as the terminator.
		/// </summary>
		public void CreateClassLexicon(List<string> pathList, int entryLimit)
		{
			if(entryLimit == 0)
			{
				entryLimit = 2000000000;
			}

			string line;
			LexItem item;
			int index;
			Dictionary<string, LexItem> dictionary = new Dictionary<string, LexItem>(131);
			int count = 0;

			foreach (string path in pathList)
			{
				if (count >= entryLimit)
				{
					break;
				}
				if (!File.Exists(path))
				{
					throw new Exception("Cannot open file " + path);
				}

				StreamReader sr = File.OpenText(path);
				int lineCount = 0;
				while (count < entryLimit && (line = sr.ReadLine()) != null)
				{
					if (line == null || line.Length == 0 || line[0] == '#')
					{
						count--;
					}
					else if (line.Length > 10 && line.StartsWith("@@@@@"))
					{
						count--;
					}
					else
					{
						index = line.IndexOf('\t');
						if (index < 0)
						{
							Console.WriteLine("{0} {1}", line, lineCount);
						}
						else
						{
							string output = line.Substring(index + 1);
							if (dictionary.TryGetValue(output, out item))
							{
								item.HitCount++;
							}
							else
							{
								item = new LexItem(output, 1);
								dictionary[output] = item;
							}
						}
					}
					count++;
					lineCount++;
				}
				sr.Close();
			}
			ItemList = new List<LexItem>(dictionary.Values);
			ItemList.Sort();
			ResetIDs();
			ResetTotalHitCount();
			TerminatorItem = GetItem("YF");
			if (TerminatorItem == null)
			{
				TerminatorItem = GetItem("TRM");
			}
			if (TerminatorItem == null)
			{
				throw new Exception("Unable to find YF or TRM terminator tag");
			}
		}

		public void CreateClassConditionals(string path, Lexicon wordLexicon)
		{
			CreateClassConditionals(path, wordLexicon, 0);
		}

		public void CreateClassConditionals(string path, Lexicon wordLexicon, int entryLimit)
		{
			List<string> pathList = new List<string>();
			pathList.Add(path);
			CreateClassConditionals(pathList, wordLexicon, entryLimit);
		}

		/// <summary>
		/// For each tagged line whose tag exists in this lexicon, the lowercased input is resolved
		/// through the word lexicon, with unknown words falling back to its marker items. That word
		/// item's conditional pile, created on first use, gets one hit for the tag. Skipped lines
		/// do not count toward the limit.
		/// </summary>
		public void CreateClassConditionals(List<string> pathList, Lexicon wordLexicon, int entryLimit)
		{
			if (entryLimit == 0)
			{
				entryLimit = 2000000000;
			}

			string line;
			string output;
			string lowerInput;
			LexItem pileItem, wordItem;
			int index;
			int count = 0;

			foreach (var path in pathList)
			{
				if (count >= entryLimit)
					return;

				if (!File.Exists(path))
				{
					throw new Exception("Cannot open file " + path);
				}

				StreamReader sr = File.OpenText(path);
				while (count < entryLimit && (line = sr.ReadLine()) != null)
				{
					if (line == null || line.Length == 0 || line[0] == '#')
					{
						count--;
					}
					else if (line.Length > 10 && line.StartsWith("@@@@@"))
					{
						count--;
					}
					else
					{
						index = line.IndexOf('\t');
						var input = line.Substring(0, index);
						output = line.Substring(index + 1);
						lowerInput = input.ToLower();

						pileItem = GetItem(output);
						if (pileItem != null)
						{
							wordItem = wordLexicon.GetItemFromEntry(lowerInput);
							if (wordItem != null)
							{
								if (wordItem.ConditionalPile == null)
								{
									wordItem.ConditionalPile = new ListPile();
								}
								wordItem.ConditionalPile.InsertNode(pileItem, 1);
							}
						}
					}
					count++;
				}
				sr.Close();
			}
		}

		public void CreateClassTree(string path, int depthLimit, Lexicon wordLexicon, int entryLimit)
		{
			List<string> pathList = new List<string>();
			pathList.Add(path);
			CreateClassTree(pathList, depthLimit, wordLexicon, entryLimit);
		}

		public void CreateClassTree(string path, int depthLimit, Lexicon wordLexicon)
		{
			CreateClassTree(path, depthLimit, wordLexicon, 0);
		}

		/// <summary>
		/// Builds n-gram piles over tag sequences with a window that starts at the terminator.
		/// Separator and comment lines become a terminator record unless the previous tag already
		/// was one, and tags missing from the lexicon resolve to null. A terminator flushes the
		/// window and restarts it with that tag; other tags extend the window and, once it is full,
		/// slide it and insert it through InsertNodes, in the same way as CreateWordTree.
		/// </summary>
		public void CreateClassTree(List<string> pathList, int depthLimit, Lexicon wordLexicon, int entryLimit)
		{
			string line;
			LexItem item;
			Lexicon lexicon = this;
			if (entryLimit == 0)
			{
				entryLimit = 2000000000;
			}

			Dictionary<string, LexItem> itemDictionary = new Dictionary<string, LexItem>(lexicon.ItemCount);

			foreach (LexItem forItem in ItemList)
			{
				itemDictionary[forItem.Text] = forItem;
			}

			Node.StaticLexicon = this;
			Pile.StaticLexicon = this;
			int count = 0;
			foreach (var path in pathList)
			{
				if (count >= entryLimit)
					return;
				StreamReader sr = File.OpenText(path);
				LexItem oldItem = lexicon.TerminatorItem;
				LexItem[] items = new LexItem[depthLimit];
				LexItem[] inputItems = new LexItem[depthLimit];
				int itemCount = 0;
				items[itemCount++] = lexicon.TerminatorItem;
				inputItems[itemCount++] = wordLexicon.TerminatorItem;
				while (count < entryLimit && (line = sr.ReadLine()) != null)
				{
					if (line.Length > 10 && line.StartsWith("@@@@@"))
					{
						if (oldItem != lexicon.TerminatorItem)
						{
							line = String.Format(".\t{0}", lexicon.TerminatorItem.LiteralText);
						}
						else
						{
							continue;
						}
					}
					else if (line.Length > 2 && line.StartsWith("#"))
					{
						if (oldItem != lexicon.TerminatorItem)
						{
							line = String.Format(".\t{0}", lexicon.TerminatorItem.LiteralText);
						}
						else
						{
							continue;
						}
					}

					if ((count + 1) % 1000000 == 0)
					{
						Console.WriteLine("Entries: {0}", (count + 1));
					}

					int index = line.IndexOf('\t');
					var input = line.Substring(0, index);
					var output = line.Substring(index + 1);

					itemDictionary.TryGetValue(output, out item);
					oldItem = item;

					bool doInsert = true;
					if (oldItem == lexicon.TerminatorItem)
					{
						doInsert = false;
					}

					if (!doInsert)
					{
						// On a flush, a partial window is inserted as it stands, and a full one is
						// inserted again with its first entry shifted off each time until two
						// entries remain.
						int bottom = depthLimit;
						if (itemCount < depthLimit)
						{
							bottom = itemCount;
						}
						#region truncation
						if (itemCount > 1 && itemCount < depthLimit && bottom > 1)
						{
							items[itemCount] = null;
							lexicon.InsertNodes(items, 1);
						}

						while (bottom > 2)
						{
							for (int i = 1; i < bottom; i++)
							{
								items[i - 1] = items[i];
							}
							items[--bottom] = null;
							lexicon.InsertNodes(items, 1);
						}
						#endregion truncation
						itemCount = 0;
						items[itemCount++] = item;
					}
					else
					{
						if (itemCount < depthLimit)
						{
							items[itemCount] = item;
							itemCount++;
						}
						if (itemCount >= depthLimit)
						{
							if (itemCount > depthLimit)
							{
								for (int i = 1; i < depthLimit; i++)
								{
									items[i - 1] = items[i];
								}
							}
							items[depthLimit - 1] = item;
							lexicon.InsertNodes(items, 1);
							itemCount++;
						}
					}
					count++;
				}
			}
		}

		public void CreateDatabase(string path, int depthLimit)
		{
			CreateDatabase(path, depthLimit, 0);
		}

		public void CreateDatabase(string path, int depthLimit, int entryLimit)
		{
			CreateWordLexicon(path, entryLimit);
			if (depthLimit > 1)
			{
				CreateWordTree(path, depthLimit, entryLimit);
			}
		}

		/// <summary>
		/// Loads a Lexicon with full counts (e.g. "he" gets its own entry, not added to "hell", etc)
		/// </summary>
		/// <param name="path"></param>
		public void CreateWordLexicon(string path)
		{
			CreateWordLexicon(path, 0);
		}

		public void CreateWordLexicon(string path, int entryLimit)
		{
			List<string> pathList = new List<string>();
			pathList.Add(path);
			CreateWordLexicon(pathList, entryLimit);
		}

		/// <summary>
		/// Reads one token per line, dropping anything after a tab. Words are counted
		/// case-insensitively in ExtendedLexItem, which also tracks capitalization against the
		/// previous marker type, and other tokens add hits to their marker item. Long "@@@@@" lines
		/// and "# " comments act as a "." sentence end unless the previous token already ended a
		/// sentence, and skipped lines do not count toward the limit. The final list is the markers
		/// followed by the sorted words.
		/// </summary>
		public void CreateWordLexicon(List<string> pathList, int entryLimit)
		{
			string line;
			string entry;
			string lowerEntry;
			LexItem markerItem;
			ExtendedLexItem item;
			int count = 0;

			if (entryLimit == 0)
			{
				entryLimit = 2000000000;
			}

			InitializeMarkers();

			Dictionary<string, ExtendedLexItem> dictionary = new Dictionary<string, ExtendedLexItem>(17131);
			int entryCount = 0;
			foreach (string path in pathList)
			{
				if (entryCount >= entryLimit)
				{
					break;
				}
				if (!File.Exists(path))
				{
					throw new Exception("Cannot open file " + path);
				}

				StreamReader sr = File.OpenText(path);
				// marker type of previous lexical item
				MarkerEnum previousMarkerType = MarkerEnum.Terminator;
				while (entryCount < entryLimit && (line = sr.ReadLine()) != null)
				{
					int tabIndex = line.IndexOf('\t');
					if (tabIndex > 0)
						line = line.Substring(0, tabIndex);
					if (line.Length > 10 && line.StartsWith("@@@@@"))
					{
						if (previousMarkerType != MarkerEnum.Terminator)
						{
							line = ".";
						}
						else
						{
							continue;
						}
					}
					else if (line.Length > 2 && line.StartsWith("# "))
					{
						if (previousMarkerType != MarkerEnum.Terminator)
						{
							line = ".";
						}
						else
						{
							continue;
						}
					}

					// treat the line as word type
					if (IsWord(line))
					{
						count++;
						entry = line;
						lowerEntry = entry.ToLower();
						if (dictionary.TryGetValue(lowerEntry, out item))
						{
							item.HitCount++;
						}
						else
						{
							item = new ExtendedLexItem(lowerEntry, 1);
							dictionary[lowerEntry] = item;
						}
						item.UpdateComponentCounts(lowerEntry, entry, previousMarkerType);
						previousMarkerType = MarkerEnum.Word;
					}
					else
					{
						// Marker items are found by casting the MarkerEnum value to a list index,
						// so the markers must sit at the positions equal to their enum values.
						markerItem = GetMarkerItem(line);
						markerItem.HitCount++;
						previousMarkerType = markerItem.Marker;
					}
					entryCount++;
				}
				sr.Close();
			}

			List<LexItem> dictionaryList = new List<LexItem>(dictionary.Count);
			foreach (var kvpair in dictionary)
			{
				item = kvpair.Value;
				LexItem newItem = new LexItem(item.Text, item.HitCount);
				// Each word keeps the capitalization judged most likely, and custom text is kept
				// only for Custom.
				newItem.CapitalType = item.GetLikelyCapitalType();
				if (newItem.CapitalType == CapitalTypeEnum.Custom)
				{
					newItem.CustomText = item.CustomText;
				}
				dictionaryList.Add(newItem);
			}
			dictionaryList.Sort();
			List<LexItem> markerItems = ItemList;
			ItemList = new List<LexItem>(markerItems.Count + dictionary.Count);
			ItemList.AddRange(markerItems);
			ItemList.AddRange(dictionaryList);
			ResetTotalHitCount();
			ResetIDs();
		}

		/// <summary>
		/// Appends the fourteen markers in a fixed order that FinishLoadLexicon, the shortcuts and
		/// the enum-indexed marker lookups depend on. On an empty list ItemOffset becomes 14; items
		/// already in the list stay in front of the markers.
		/// </summary>
		public void InitializeMarkers()
		{
			TotalHitCount = 0;
			if (ItemList == null)
			{
				ItemList = new List<LexItem>(14);
			}
			InsertItem(new LexItem("!NULL", 0), true);
			InsertItem(new LexItem("!TERMINATOR", 0), true);
			InsertItem(new LexItem("!SEPARATOR", 0), true);
			InsertItem(new LexItem("!PUNCTUATION", 0), true);
			InsertItem(new LexItem("!GENITIVE", 0), true);
			InsertItem(new LexItem("!INTEGER", 0), true);
			InsertItem(new LexItem("!DECIMAL", 0), true);
			InsertItem(new LexItem("!COMPOSITE", 0), true);
			InsertItem(new LexItem("!PROPER", 0), true);
			InsertItem(new LexItem("!NONWORD", 0), true);
			InsertItem(new LexItem("!NEWLINE", 0), true);
			InsertItem(new LexItem("!OPENER", 0), true);
			InsertItem(new LexItem("!CLOSER", 0), true);
			InsertItem(new LexItem("!UNKNOWN", 0), true);

			TerminatorItem = ItemList[1];
			SeparatorItem = ItemList[2];
			UnknownWordItem = ItemList[13];
			UnknownProperItem = ItemList[8];
			ItemOffset = ItemList.Count;
		}

		public void CreateWordTree(string path, int depthLimit, int entryLimit)
		{
			List<string> pathList = new List<string>();
			pathList.Add(path);
			CreateWordTree(pathList, depthLimit, entryLimit);
		}

		public void CreateWordTree(string path, int depthLimit)
		{
			CreateWordTree(path, depthLimit, 0);
		}

		/// <summary>
		/// Builds the word n-gram tree with a window of depthLimit items, starting at the
		/// terminator. Unknown words map to the unknown-word marker, or to the proper marker when
		/// the word is not first in its sentence and its first character equals its uppercase form.
		/// Depth 3 on "a b c ." inserts (T,a,b) and (a,b,c), and the terminator then adds (b,c).
		/// Separator lines act as in CreateWordLexicon.
		/// </summary>
		public void CreateWordTree(List<string> pathList, int depthLimit, int entryLimit)
		{
			if (entryLimit == 0)
			{
				entryLimit = 2000000000;
			}

			string line;
			LexItem item;
			Dictionary<string, LexItem> dictionary = new Dictionary<string, LexItem>(ItemList.Count);

			foreach (var lexicalItem in ItemList)
			{
				dictionary[lexicalItem.Text] = lexicalItem;
			}

			Node.StaticLexicon = this;
			Pile.StaticLexicon = this;
			int count = 0;
			foreach (var path in pathList)
			{
				if (count >= entryLimit)
					return;
				StreamReader sr = File.OpenText(path);
				LexItem oldItem = TerminatorItem;
				var items = new LexItem[depthLimit];
				int itemCount = 0;
				items[itemCount++] = TerminatorItem;
				while (count < entryLimit && (line = sr.ReadLine()) != null)
				{
					if (line.Length > 10 && line.StartsWith("@@@@@"))
					{
						if (oldItem != TerminatorItem)
						{
							line = ".";
						}
						else
						{
							continue;
						}
					}
					else if (line.Length > 2 && line.StartsWith("# "))
					{
						if (oldItem != TerminatorItem)
						{
							line = ".";
						}
						else
						{
							continue;
						}
					}

					int tabIndex = line.IndexOf('\t');
					if (tabIndex > 0)
						line = line.Substring(0, tabIndex);

					if ((count + 1) % 1000000 == 0)
					{
						Console.WriteLine("Entries: {0}", (count + 1));
					}

					dictionary.TryGetValue(line.ToLower(), out item);

					// haven't seen these words before
					if (item == null)
					{
						if (IsWord(line))
						{
							item = UnknownWordItem;
							if (UnknownProperItem != null && oldItem != TerminatorItem && Char.ToUpper(line[0]) == line[0])
							{
								item = UnknownProperItem;
							}
						}
						else
						{
							item = GetMarkerItem(line);
						}
					}
					oldItem = item;

					// A terminator always ends the window, unknown words extend it only when
					// IncludeUnknownEntries is set, and other markers only when
					// IncludeMarkerEntries is set.
					bool doInsert = true;
					if (oldItem == TerminatorItem)
					{
						doInsert = false;
					}
					else if (item == UnknownWordItem || item == UnknownProperItem)
					{
						doInsert = IncludeUnknownEntries;
					}
					else
					{
						doInsert = IncludeMarkerEntries;
					}

					if (!doInsert)
					{
						int bottom = depthLimit;
						if (itemCount < depthLimit)
						{
							bottom = itemCount;
						}
						// Trailing markers are stripped before the flush, so no flushed sequence
						// ends in a marker.
						while (bottom > 1 && items[bottom - 1] != null && items[bottom - 1].IsMarker)
						{
							items[bottom - 1] = null;
							bottom--;
						}

						#region truncation
						// A window that never filled, such as (T, a) at depth 3, is inserted once
						// with a null end slot.
						if (itemCount > 1 && itemCount < depthLimit && bottom > 1)
						{
							items[itemCount] = null;
							InsertNodes(items, 1);
						}

						while (bottom > 2)
						{
							for (int i = 1; i < bottom; i++)
							{
								items[i - 1] = items[i];
							}
							items[--bottom] = null;
							InsertNodes(items, 1);
						}
						#endregion truncation
						itemCount = 0;

						// When unknowns are excluded, an unknown word that ended the window leaves
						// it empty, so no n-gram crosses that word. The count is bumped here
						// because continue skips the increment at the end of the loop.
						if (!IncludeUnknownEntries)
						{
							if (item == UnknownWordItem || item == UnknownProperItem)
							{
								items[0] = null;
								count++;
								continue;
							}
						}
						items[itemCount++] = item;
					}
					else
					{
						if (itemCount < depthLimit)
						{
							items[itemCount++] = item;
						}
						if (itemCount >= depthLimit)
						{
							// A count above depthLimit marks a window that was already full, so it
							// slides left one place before the new item fills the last slot.
							if (itemCount > depthLimit)
							{
								for (int i = 1; i < depthLimit; i++)
								{
									items[i - 1] = items[i];
								}
							}
							// A marker in the last slot is nulled for the insert and then
							// restored, so it stays as context for the windows that follow.
							if (item.IsMarker)
							{
								items[depthLimit - 1] = null;
							}
							else
							{
								items[depthLimit - 1] = item;
							}
							InsertNodes(items, 1);
							if (item.IsMarker)
							{
								items[depthLimit - 1] = item;
							}
							itemCount++;
						}
					}

					count++;
				}
			}
		}

		/// <summary>
		/// Prints hit shares, then raises the threshold from 1 until fewer than targetItemCount
		/// words reach it, and prunes at that threshold. With target 3 and word hits 5, 3, 2, 1,
		/// threshold 3 is the first to leave fewer than three words (5 and 3). The early return
		/// compares ItemCount, markers included, with the target.
		/// </summary>
		public void PruneToItemCount(int targetItemCount)
		{
			if (ItemCount < targetItemCount)
				return;
			
			Console.WriteLine("Words: {0} of {1} ({2:F2}%)", WordHitCount, TotalHitCount, 100.0f * WordHitCount / TotalHitCount);
			Console.WriteLine("Marker: {0} of {1} ({2:F2}%)", MarkerHitCount, TotalHitCount, 100.0f * MarkerHitCount / TotalHitCount);
			int threshold = 1;
			while (true)
			{
				int itemCount = 0;
				int hitCount = 0;
				for (int i = ItemOffset; i < ItemCount; i++)
				{
					if (ItemList[i].HitCount >= threshold)
					{
						itemCount++;
						hitCount += ItemList[i].HitCount;
					}
				}
				Console.WriteLine("{0}\t{1:F2}%\t{2}\t{3}", itemCount, 100.0f * hitCount / WordHitCount, hitCount, threshold);
				if (itemCount < targetItemCount)
					break;
				threshold++;
			}
			Prune(threshold);
		}

		/// <summary>
		/// Only word items whose conditional pile holds at least totalHitCountThreshold hits are
		/// pruned, at level 0 with the single threshold.
		/// </summary>
		public void PruneConditionals(int hitCountThreshold, int totalHitCountThreshold)
		{
			int[] hitThresholds = new int[1];
			hitThresholds[0] = hitCountThreshold;

			for (int i = this.ItemOffset; i < this.ItemList.Count; i++)
			{
				LexItem item = this.ItemList[i];
				if (item.ConditionalPile != null && item.ConditionalPile.TotalHitCount >= totalHitCountThreshold)
				{
					item.ConditionalPile = item.ConditionalPile.Prune(hitThresholds, 0);
				}
			}
		}

		public void Prune(int hitCountThreshold)
		{
			// The second threshold of 1 applies to the level below the unigrams when the child
			// piles are pruned.
			int[] hitThresholds = new int[2];
			hitThresholds[0] = hitCountThreshold;
			hitThresholds[1] = 1;
			Prune(hitThresholds);
		}

		public void Prune(int unigramHitThreshold, int bigramHitThreshold, int trigramHitThreshold)
		{
			int[] hitThresholds = new int[3];
			hitThresholds[0] = unigramHitThreshold;
			hitThresholds[1] = bigramHitThreshold;
			hitThresholds[2] = trigramHitThreshold;
			Prune(hitThresholds);
		}

		/// <summary>
		/// Words under the unigram threshold give their hits to the unknown marker, or to the
		/// proper one for Proper words, and are zeroed; ProcessDeadbeats then rebuilds the list
		/// without them. Every child pile is then pruned with the thresholds starting at level 1. A
		/// threshold of 1 or less keeps every word and skips the rebuild. For example, with
		/// threshold 3 a word with 2 hits adds 2 to "!UNKNOWN".
		/// </summary>
		public void Prune(int[] hitThresholds)
		{
			LexItem item;
			int unigramHitThreshold = hitThresholds[0];
			int validWordCount = 0;
			if (unigramHitThreshold > 1)
			{
				for (int i = ItemOffset; i < ItemCount; i++)
				{
					if (ItemList[i].HitCount >= unigramHitThreshold)
					{
						validWordCount++;
					}
				}
			}
			else
			{
				validWordCount = WordCount;
			}
			if (validWordCount != WordCount)
			{
				for (int i = ItemOffset; i < ItemList.Count; i++)
				{
					item = ItemList[i];
					if (item.HitCount < unigramHitThreshold)
					{
						if (UnknownWordItem != null)
						{
							LexItem unknownItem = UnknownWordItem;
							if (item.CapitalType == CapitalTypeEnum.Proper && UnknownProperItem != null)
							{
								unknownItem = UnknownProperItem;
							}
							unknownItem.HitCount += item.HitCount;
						}
						item.HitCount = 0;
					}
				}
				ProcessDeadbeats(validWordCount);
			}

			for (int i = 0; i < ItemList.Count; i++)
			{
				item = ItemList[i];
				if (item.ChildPile != null)
				{
					item.ChildPile = item.ChildPile.Prune(hitThresholds, 1);
				}
			}
		}

		/// <summary>
		/// Zero-hit words are handled in one of two ways. With unknowns included, each child pile's
		/// deadbeat entries are converted to the unknown items, and a deadbeat's own pile is copied
		/// or merged into the matching unknown's pile. Otherwise the deadbeat entries in every pile
		/// are zeroed. The list is then rebuilt with all markers and every word that still has
		/// hits, in their old order, and the total and IDs are recomputed as the items are
		/// appended. ItemOffset is unchanged because the marker block is kept whole.
		/// </summary>
		public void ProcessDeadbeats(int validWordCount)
		{
			if (IncludeUnknownEntries && UnknownWordItem != null)
			{
				// restrict subpiles to currently existing items
				for (int i = 0; i < ItemList.Count; i++)
				{
					LexItem item = ItemList[i];
					LexItem unknown = UnknownWordItem;
					if (item.CapitalType == CapitalTypeEnum.Proper && UnknownProperItem != null)
					{
						unknown = UnknownProperItem;
					}
					if (item.ChildPile != null)
					{
						item.ChildPile = item.ChildPile.ConvertDeadbeatsToUnknowns(UnknownWordItem, UnknownProperItem);
					}
					// deadbeat with a pile, so make it an unknown
					if (item.HitCount == 0 && i > ItemOffset && item.ChildPile != null)
					{
						if (unknown.ChildPile == null)
						{
							unknown.ChildPile = item.ChildPile.GetCopy();
						}
						else
						{
							unknown.ChildPile.MergeNewPile(item.ChildPile);
						}
					}
				}
			}
			else
			{
				// zero out pile entries for deadbeats
				for (int i = 0; i < ItemList.Count; i++)
				{
					LexItem item = ItemList[i];
					if (item.ChildPile != null)
					{
						item.ChildPile.ZeroOutDeadbeats();
					}
				}
			}
			var oldItemList = ItemList;
			ItemList = new List<LexItem>(ItemOffset + validWordCount);
			TotalHitCount = 0;
			for (int i = 0; i < ItemOffset; i++)
			{
				TotalHitCount += oldItemList[i].HitCount;
				ItemList.Add(oldItemList[i]);
			}
			for (int i = ItemOffset; i < oldItemList.Count; i++)
			{
				LexItem item = oldItemList[i];
				if (item.HitCount > 0)
				{
					InsertItem(item, true);
				}
			}
		}

		/// <summary>
		/// Turns a group of already existing words into deadbeats and fixes subtree
		/// </summary>
		/// <param name="wordList">already existing words as strings</param>
		public void RemoveWords(List<string> wordList)
		{
			// Found words with hits move those hits to the unknown-word marker, never the proper
			// one. Missing, zero-hit and repeated words are ignored, so each word is counted once
			// toward the rebuild's capacity. After the rebuild every child pile drops its deadbeat
			// entries.
			int deletionCount = 0;
			foreach (var word in wordList)
			{
				LexItem item = GetItem(word);
				if (item != null && item.HitCount > 0)
				{
					UnknownWordItem.HitCount += item.HitCount;
					item.HitCount = 0;
					deletionCount++;
				}
			}
			ProcessDeadbeats(WordCount - deletionCount);
			for (int i = 0; i < ItemList.Count; i++)
			{
				LexItem item = ItemList[i];
				if (item.ChildPile != null)
				{
					item.ChildPile = item.ChildPile.PruneDeadbeats();
				}
			}
		}

		public void RemoveWord(string word)
		{
			if (GetItem(word) == null)
				return;
			List<string> words = new List<string>();
			words.Add(word);
			RemoveWords(words);
		}

		public void InsertNodes(LexItem[] items, int hitCount)
		{
			// Needs at least two non-null leading items. The first item's child pile is created on
			// first use, and insertion continues from the second item at depth 1.
			if (items == null || items.Length < 2 || items[0] == null || items[1] == null)
			{
				return;
			}
			if (items[0].ChildPile == null)
			{
				items[0].ChildPile = new ListPile();
			}
			items[0].ChildPile.InsertNodes(items, hitCount, 1);
		}

		public LexItem GetWordMarkerItem(string entry)
		{
			MarkerEnum unknownType = GetWordMarker(entry);
			// Every word entry maps to the unknown-word marker.
			return ItemList[(int)unknownType];
		}

		public static MarkerEnum GetWordMarker(string word)
		{
			return MarkerEnum.UnknownWord;
		}

		public LexItem GetMarkerItem(string entry)
		{
			MarkerEnum marker = GetMarker(entry);
			return ItemList[(int)marker];
		}

		/// <summary>
		/// Single characters map by symbol: ". ! ? : ;" to Terminator, "," to Separator, brackets
		/// and double quotes to Opener or Closer, digits to Integer, and symbols and everything
		/// else to Punctuation. Longer entries are tested as integer, then decimal, then a leading
		/// "@@@" (Terminator), and otherwise are Nonword. An empty entry is Null.
		/// </summary>
		public static MarkerEnum GetMarker(string entry)
		{
			if (entry.Length == 0)
			{
				return MarkerEnum.Null;
			}
			if (entry.Length == 1)
			{
				if (entry[0] == '.' || entry[0] == '!' || entry[0] == '?' || entry[0] == ':' || entry[0] == ';')
					return MarkerEnum.Terminator;
				if (entry[0] == ',')
					return MarkerEnum.Separator;
				if (entry[0] == '(' || entry[0] == '\"' || entry[0] == '[' || entry[0] == '{')
					return MarkerEnum.Opener;
				if (entry[0] == ')' || entry[0] == ']' || entry[0] == '}')
					return MarkerEnum.Closer;
				if (Char.IsSymbol(entry[0]))
					return MarkerEnum.Punctuation;
				if (Char.IsNumber(entry[0]))
				{
					return MarkerEnum.Integer;
				}
				return MarkerEnum.Punctuation;
			}
			if (Parser.Instance.IsInteger(entry))
			{
				return MarkerEnum.Integer;
			}
			if (Parser.Instance.IsDecimal(entry))
			{
				return MarkerEnum.Decimal;
			}
			if (entry.Length > 2 && entry.StartsWith("@@@"))
			{
				return MarkerEnum.Terminator;
			}
			return MarkerEnum.Nonword;
		}

		public void GetStats()
		{
			GetStats(false);
		}

		/// <summary>
		/// Sums node counts, hits and byte counts over the first two levels of every child pile and
		/// prints them tab-separated after the lexicon totals. Verbose output adds the byte
		/// columns.
		/// </summary>
		public void GetStats(bool useVerbose)
		{
			int nodeCount = 0;
			int nodeHitCount = 0;
			int nodeByteCount = 0;
			int pairCount = 0;
			int pairHitCount = 0;
			int pairByteCount = 0;
			for (int i = 0; i < ItemCount; i++)
			{
				LexItem item = ItemList[i];
				if (item.ChildPile != null)
				{
					nodeCount += item.ChildPile.NodeCount;
					nodeHitCount += item.ChildPile.TotalHitCount;
					nodeByteCount += item.ChildPile.ByteCount;
					for (int j = 0; j < item.ChildPile.NodeCount; j++)
					{
						if (item.ChildPile.NodeList[j].ChildPile != null)
						{
							pairCount += item.ChildPile.NodeList[j].ChildPile.NodeCount;
							pairHitCount += item.ChildPile.NodeList[j].ChildPile.TotalHitCount;
							pairByteCount += item.ChildPile.NodeList[j].ChildPile.ByteCount;
						}
					}
				}
			}
			if (useVerbose)
			{
				Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}",
					TotalHitCount, WordHitCount, WordCount,
					nodeCount, pairCount, WordHitCount, nodeHitCount, pairHitCount, ByteCount, nodeByteCount, pairByteCount);
			}
			else
			{
				Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}",
					TotalHitCount, WordHitCount, WordCount,
					nodeCount, pairCount, WordHitCount, nodeHitCount, pairHitCount);
			}
		}

		/// <summary>
		/// A count of zero or less gives an empty string.
		/// </summary>
		public static string GetSpaces(int count)
		{
			StringBuilder spaces = new StringBuilder("");
			for (int i = 0; i < count; i++)
			{
				spaces.AppendFormat(" ");
			}
			return spaces.ToString();
		}

		/// <summary>
		/// Returns false if entry is blank, begins with an underscore, or has a whitespace character in it
		/// </summary>
		/// <param name="entry"></param>
		/// <returns></returns>
		public static bool IsViableWord(string entry)
		{
			if (entry == null || entry.Length == 0)
			{
				return false;
			}
			if (entry[0] == '_')
			{
				return false;
			}
			if (entry.Contains(" ") || entry.Contains("\r") || entry.Contains("\n") || entry.Contains("\t"))
			{
				return false;
			}
			return true;
		}

		public bool IsWord(string entry)
		{
			// Defers to the shared Parser instance, which also decides what GetMarker calls an
			// integer or a decimal.
			return Parser.Instance.IsWord(entry);
		}

		/// <summary>
		/// Assumes that an incorrectly capitalized item will be miscapitalized at the
		/// start of a sentence.  The full hitCount is used at the start of a sentence;
		/// otherwise, hitCount is left-shifted to match the necessary capitalization.
		/// </summary>
		/// <param name="capStatus">the current capital status</param>
		/// <param name="item">the lexical item in the lexicon</param>
		/// <param name="hitCount">the hit count of the lexical item</param>
		/// <returns></returns>
		public static int GetCapCorrectedHitCount(CapitalStatusEnum capStatus, LexItem item, int hitCount)
		{
			// Dual and Unknown items always count as matching, and a Custom item counts as proper
			// when its custom text starts with a different character than its Text. Under
			// DemoteMismatch matching hits are shifted left 7, so 10 becomes 1280 while mismatches
			// keep 10. In the other mode matching hits stay as they are and mismatches become 0.
			// Any status falls through unchanged.
			CapitalTypeEnum capType = item.CapitalType;
			if (PredictBoss.CapHandling == CapHandlingEnum.DemoteMismatch)
			{
				if (capType == CapitalTypeEnum.Dual || capType == CapitalTypeEnum.Unknown)
				{
					return hitCount << 7;
				}
				else if (capStatus == CapitalStatusEnum.Proper)
				{
					if (capType == CapitalTypeEnum.Proper || capType == CapitalTypeEnum.Acronym)
					{
						return hitCount << 7;
					}
					else if (capType == CapitalTypeEnum.Custom && item.Text[0] != item.CustomText[0])
					{
						return hitCount << 7;
					}
				}
				else if (capStatus == CapitalStatusEnum.Normal)
				{
					if (capType == CapitalTypeEnum.Normal)
					{
						return hitCount << 7;
					}
					else if (capType == CapitalTypeEnum.Custom && item.Text[0] == item.CustomText[0])
					{
						return hitCount << 7;
					}
				}
			}
			else
			{
				if (capType == CapitalTypeEnum.Dual || capType == CapitalTypeEnum.Unknown)
				{
					return hitCount;
				}
				else if (capStatus == CapitalStatusEnum.Proper)
				{
					if (capType == CapitalTypeEnum.Proper || capType == CapitalTypeEnum.Acronym)
					{
						return hitCount;
					}
					else if (capType == CapitalTypeEnum.Custom && item.Text[0] != item.CustomText[0])
					{
						return hitCount;
					}
					return 0;
				}
				else if (capStatus == CapitalStatusEnum.Normal)
				{
					if (capType == CapitalTypeEnum.Normal)
					{
						return hitCount;
					}
					else if (capType == CapitalTypeEnum.Custom && item.Text[0] == item.CustomText[0])
					{
						return hitCount;
					}
					return 0;
				}
			}
			return hitCount;
		}
	}
}
