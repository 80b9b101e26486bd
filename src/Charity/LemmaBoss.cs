using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace Charity
{
	using Comparison = System.Comparison<Parteme>;
	using PartOfSpeech = PelteMex.LWData.PartOfSpeech;
	using Core = PelteMex.LWData;

	/// <summary>
	/// Stores and retrieves lexical data
	/// </summary>
	public class LemmaBoss
	{
		#region Public Members/Properties

		/// <summary>
		/// Maps a word to its partemes.
		/// </summary>
		private Dictionary<string, List<Parteme>> _partemeDictionary;

		/// <summary>
		/// Ternary search tree keyed by word text, whether root or irregular form; each entry holds
		/// the List&lt;Parteme&gt; indexed under that word.
		/// </summary>
		Core.TstDictionary _tstDictionary;

		public static int DefaultUserFrequency = 10;

		public List<Lexeme> LexemeList { get; set; }
		public SymbolBoss LocalSymbolBoss { get; set; }
		public SenseBoss LocalSenseBoss { get; set; }
		public Inflector Inflector { get; set; }
		public int HighestPartemeID { get; set; }
		public string ISOLanguageName { get; set; }
		public bool HasPlaceholders { get; set; }

		public int LexemeCount
		{
			get { return LexemeList.Count; }
		}

		public bool HasInflector
		{
			get
			{
				if (Inflector != null) return true;

				return false;
			}
		}

		#endregion

		#region Public Methods

		public LemmaBoss(string isoLanguageName)
		{
			ISOLanguageName = isoLanguageName;
			LexemeList = new List<Lexeme>();

			_partemeDictionary = new Dictionary<string, List<Parteme>>();

			// Clear builds a new tree the same way, so both start out empty.
			_tstDictionary = new Core.TstDictionary(true);

			// Inflector stays null when the language has no inflector file; several methods below
			// call it without a null check.
			ResetInflectors();
		}

		public void Clear()
		{
			LexemeList = new List<Lexeme>();
			_partemeDictionary = new Dictionary<string, List<Parteme>>();
			// Only the lexeme list and the indexes are reset; HighestPartemeID is left as it was,
			// so IDs given out after a Clear keep counting up from there.
			_tstDictionary = new Core.TstDictionary(true);
		}

		/// <summary>
		/// Reload the inflectors for the current language
		/// </summary>
		public void ResetInflectors()
		{
			var inflectorPath = Core.CultureBoss.GetInflectorPath(Core.CultureBoss.GetLanguageFromISOLanguageName(ISOLanguageName));

			if (string.IsNullOrEmpty(inflectorPath))	return;

			if (!File.Exists(inflectorPath))	return;

			Inflector = new Inflector(ISOLanguageName);

			Inflector.LoadAffixes(inflectorPath);
		}

		/// <summary>
		/// Add all components of a parteme from another LemmaBoss
		/// </summary>
		/// <param name="modelParteme">parteme to add</param>
		/// <returns>added parteme</returns>
		public Parteme AddPartemeFromModel(Parteme modelParteme)
		{
			// If the word and part of speech already exist, the model's frequency and irregulars
			// are not merged into the existing parteme.
			var parteme = GetExactParteme(modelParteme.Word, modelParteme.POS);

			if (parteme != null) return parteme;

			parteme = new Parteme(GetNextPartemeID())
				{
					Word = modelParteme.Word,
					POS = modelParteme.POS,
					Frequency = modelParteme.Frequency,
					Irregulars = modelParteme.Irregulars
				};

			// HasCapital is set from an ordinal mismatch against the lower-case form, e.g. "Paris"
			// differs from "paris" so it is set, but "42" equals itself so it is not.
			if (parteme.Word != parteme.Word.ToLower()) parteme.HasCapital = true;

			AddParteme(parteme);

			// A fresh lexeme is given the next ID and appended, which keeps LexemeList sorted by
			// ID only because that ID is one above the last element's.
			var lexeme = new Lexeme(GetNextLexemeID());

			LexemeList.Add(lexeme);

			parteme.AddLexeme(lexeme);

			return parteme;
		}

		/// <summary>
		/// Add all necessary components of a new lexeme to the lemma given by word and pos
		/// </summary>
		/// <param name="word">word for parteme within lemma</param>
		/// <param name="pos">part of speech within lemma</param>
		/// <returns>added lexeme</returns>
		public Lexeme AddLexeme(string word, PartOfSpeech pos)
		{
			// A lexeme is always created, even when the parteme already exists, so repeated calls
			// add several lexemes to one parteme.
			var parteme = GetExactParteme(word, pos);

			if (parteme == null)
			{
				parteme = new Parteme(GetNextPartemeID()) { Word = word, POS = pos };

				if (word != word.ToLower()) parteme.HasCapital = true;

				AddParteme(parteme);
			}

			var lexeme = new Lexeme(GetNextLexemeID());

			LexemeList.Add(lexeme);

			parteme.AddLexeme(lexeme);

			return lexeme;
		}

		/// <summary>
		/// Add an existing lexeme without creating a parteme
		/// </summary>
		/// <param name="lexeme">lexeme to add</param>
		public void AddExistingLexeme(Lexeme lexeme)
		{
			// The lexeme is appended without sorting; a lower ID than the last element breaks the
			// BinarySearch in GetLexeme and RemoveLexeme until LexemeList.Sort runs.
			LexemeList.Add(lexeme);
		}

		/// <summary>
		/// Add a parteme to the list of partemes in the dictionary, index it,
		/// and increment the ID if higher than the current highest
		/// </summary>
		/// <param name="parteme">parteme to add</param>
		public void AddParteme(Parteme parteme)
		{
			IndexParteme(parteme, true);

			// IDs are not checked for clashes; a loaded parteme with a higher ID just raises the
			// next ID handed out.
			if (parteme.ID > HighestPartemeID) HighestPartemeID = parteme.ID;
		}

		/// <summary>
		/// Remove a parteme from the dictionary, and unflag its tags
		/// </summary>
		/// <param name="parteme">parteme to remove</param>
		/// <returns>true if successful, false otherwise</returns>
		public bool RemoveParteme(Parteme parteme)
		{
			// Lexemes must be removed first, as RemoveLexeme does, before the parteme can go.
			if (parteme.HasLexemes) throw new Exception("Can't remove parteme with lexemes");

			UnindexParteme(parteme);

			// Lowered only when the highest ID is removed, e.g. removing 7 of 1..7 lets 7 be
			// reused; removing 5 leaves 7 so the gap is never reused.
			if (parteme.ID == HighestPartemeID) HighestPartemeID--;

			return true;
		}

		/// <summary>
		/// Remove a parteme from the dictionary without unflagging its tags
		///	-for use when changing the parent of the lexeme
		/// </summary>
		/// <param name="parteme">parteme to detach</param>
		public void DetachParteme(Parteme parteme)
		{
			UnindexParteme(parteme);
		}

		/// <summary>
		/// Reattach a parteme to the dictionary without flagging its tags
		/// </summary>
		/// <param name="parteme">parteme to attach</param>
		public void AttachParteme(Parteme parteme)
		{
			// The second argument is true just as AddParteme passes it, so tags are flagged and
			// references added the same way as for a new parteme.
			IndexParteme(parteme, true);
		}

		/// <summary>
		/// Removes the given lexeme from the LexemeList
		///		and optionally ensures that no default sense still points to this lexeme
		/// </summary>
		/// <param name="lexeme">lexeme to remove</param>
		/// <param name="ensureReciprocity">ensure lexeme/sense reciprocity</param>
		/// <returns>true if removed, false if not found</returns>
		public bool RemoveLexeme(Lexeme lexeme, bool ensureReciprocity)
		{
			// BinarySearch needs LexemeList sorted by ID, through Lexeme.CompareTo.
			var index = LexemeList.BinarySearch(lexeme);

			if (index < 0) return false;	//lexeme not found

			LexemeList.RemoveAt(index);

			if (lexeme.ParentParteme != null)
			{
				lexeme.ParentParteme.RemoveLexeme(lexeme);

				// The parent parteme is removed once its last lexeme goes, which also unindexes
				// its word and irregular forms.
				if (!lexeme.ParentParteme.HasLexemes) RemoveParteme(lexeme.ParentParteme);

				lexeme.ParentParteme = null;
			}

			if (ensureReciprocity == true && lexeme.DefaultSense != null) lexeme.DefaultSense.RemoveLexeme(lexeme);

			return true;
		}

		/// <summary>
		/// Used by AddParteme(), most other code shouldn't need this.
		/// </summary>
		/// <returns>the next unused part-of-speech ID</returns>
		public int GetNextPartemeID()
		{
			// Only as accurate as HighestPartemeID; see RemoveParteme for when it gets lowered.
			return HighestPartemeID + 1;
		}

		/// <summary>
		/// Used by AddLexeme?(), most other code shouldn't need this.
		/// </summary>
		/// <returns>the next unused lexeme ID</returns>
		public int GetNextLexemeID()
		{
			if (LexemeList.Count == 0)	return 1;
			
			// Relies on LexemeList being sorted by ID, so the last element has the highest ID;
			// e.g. IDs 1, 4, 9 give 10. An empty list starts at 1.
			return LexemeList[LexemeList.Count - 1].ID + 1;
		}

		/// <summary>
		/// Provides real lexeme object from a lexeme ID
		/// </summary>
		/// <param name="lexemeID">lexeme ID number</param>
		/// <returns>lexeme object if found, null if not found</returns>
		public Lexeme GetLexeme(int lexemeID)
		{
			// A throwaway lexeme carries only the ID, which is all CompareTo reads.
			var target = new Lexeme(lexemeID);

			var index = LexemeList.BinarySearch(target);

			if (index < 0)	return null;	//lexeme not found

			return LexemeList[index];
		}

		/// <summary>
		/// Provides real parteme object from a parteme ID
		/// </summary>
		/// <param name="partemeID">parteme ID number</param>
		/// <returns>parteme object if found, null if not found</returns>
		public Parteme GetParteme(int partemeID)
		{
			foreach (Lexeme lexeme in LexemeList)
			{
				// A linear scan over lexemes; a lexeme whose ParentParteme is null throws here,
				// and partemes with no lexemes are never found.
				if (lexeme.ParentParteme.ID == partemeID) return lexeme.ParentParteme;
			}

			return null;
		}

		/// <summary>
		/// Output all partemes to XML
		/// </summary>
		/// <param name="lemmaPath">Destination filename</param>
		/// <param name="version">File version to output</param>
		public void SaveLemmasToXML(string lemmaPath, int version)
		{
			const bool writeInSortedOrder = true;

			var xwSettings = new XmlWriterSettings {Indent = true, Encoding = Encoding.Unicode};

			var xw = XmlWriter.Create(lemmaPath, xwSettings);

			xw.WriteStartElement("Lemmas");

			// Keys are written before any Parteme element, so LoadLemmasFromXML meets the Lookup
			// elements first.
			if (TagBoss.UseKeysForXML) TagBoss.Instance.SaveKeysToXML(xw);

			var parteme = GetPartemeList();

			if (writeInSortedOrder)
			{
				// Ordinal word order, then part-of-speech name, gives the same output order on
				// every save whatever the tree order is.
				parteme.Sort
				(
					delegate(Parteme parteme1, Parteme parteme2)
					{
						var result = string.Compare(parteme1.Word, parteme2.Word, StringComparison.Ordinal);

						if (result != 0) return result;

						return string.Compare(parteme1.POS.ToString(), parteme2.POS.ToString(), StringComparison.Ordinal);
					}
				);
			}

			foreach (var p in parteme)
			{
				// With SaveFlaggedOnly set, unflagged partemes are skipped.
				if (Token.SaveFlaggedOnly && p.IsFlagged == false) continue;

				p.SaveToXML(xw);
			}

			xw.WriteEndElement();	//Lemmas

			// If anything above throws, the writer is never closed.
			xw.Close();
		}

		public void LoadLemmas(string lemmaPath)
		{
			var extension = Path.GetExtension(lemmaPath);

			// Any extension other than ".xml", in any case, including none, is read as binary with
			// no minimum version.
			if (extension != null && extension.ToLower() == ".xml")	LoadLemmasFromXML(lemmaPath);
			else									LoadLemmasFromBinary(lemmaPath, 0);
		}

		/// <summary>
		/// Read new partemes from file
		/// </summary>
		/// <param name="lemmaPath">filename</param>
		public void LoadLemmasFromXML(string lemmaPath)
		{
			if (!File.Exists(lemmaPath)) return;
			
			// Keys are cleared before reading, because Lookup elements in the file rebuild them.
			TagBoss.Instance.ClearKeyDictionary();

			var xtr = new XmlTextReader(lemmaPath);

			// A null resolver keeps external entities and DTDs in the file from being fetched.
			xtr.XmlResolver = null;

			while (xtr.Read())
			{
				if (xtr.NodeType != XmlNodeType.Element)	continue;

				switch (xtr.Name)
				{
					case "Parteme":
						var parteme = Parteme.LoadFromXML(xtr);

						// Only partemes are indexed here; lexemes are not added to LexemeList by
						// this loop, so TrimExcess and Sort act on what is already there.
						AddParteme(parteme);

						break;

					case "Lookup":
						TagBoss.Instance.LoadKeyFromXML(xtr);

						break;
				}
			}

			xtr.Close();

			LexemeList.TrimExcess();

			// Restores the ID order that GetLexeme and RemoveLexeme depend on.
			LexemeList.Sort();
		}

		/// <summary>
		/// Gets lemma data ready for saving to a BinaryWriter
		/// </summary>
		/// <param name="lemmaPath">location of the binary file where lemmas are being saved to</param>
		/// <param name="version">version the store file is in</param>
		public void SaveLemmasToBinary(string lemmaPath, int version)
		{
			var outFile = File.Create(lemmaPath);

			var bw = new BinaryWriter(outFile);

			SaveLemmasToBinary(bw, version);

			bw.Close();

			outFile.Close();
		}

		/// <summary>
		/// Add all partemes to output file
		/// </summary>
		/// <param name="bw">stream to write to</param>
		/// <param name="version">File version to output</param>
		public void SaveLemmasToBinary(BinaryWriter bw, int version)
		{
			const bool writeInSortedOrder = true;

			// Field order in this header is version, parteme count, key flag, then keys;
			// LoadLemmasFromBinary reads them in the same order.
			bw.Write(version);

			var parteme = GetPartemeList();

			// The count is taken before any filtering, and every parteme counted here is written
			// below.
			bw.Write(parteme.Count);

			bw.Write(TagBoss.UseKeysForBinary);

			if (TagBoss.UseKeysForBinary) TagBoss.Instance.SaveKeysToBinary(bw, version);

			if (writeInSortedOrder)
			{
				parteme.Sort
				(
					delegate(Parteme parteme1, Parteme parteme2)
					{
						var result = string.Compare(parteme1.Word, parteme2.Word, StringComparison.Ordinal);

						if (result != 0) return result;

						return string.Compare(parteme1.POS.ToString(), parteme2.POS.ToString(), StringComparison.Ordinal);
					}
				);
			}

			foreach (var p in parteme) p.SaveToBinary(bw, version);
		}

		public void SaveFlaggedLemmasToBinary(BinaryWriter bw, int version)
		{
			const bool writeInSortedOrder = true;

			bw.Write(version);

			var parteme = GetPartemeList();

			var flaggedCount = 0;

			foreach (Parteme p in parteme)
			{
				if (p.IsFlagged) flaggedCount++;
			}

			// The count covers only flagged partemes, matching how many records the loop below
			// writes; a reader would loop over this count.
			bw.Write(flaggedCount);

			bw.Write(TagBoss.UseKeysForBinary);

			if (TagBoss.UseKeysForBinary) TagBoss.Instance.SaveKeysToBinary(bw, version);
		
			if (writeInSortedOrder)
			{
				parteme.Sort
				(
					delegate(Parteme parteme1, Parteme parteme2)
					{
						var result = string.Compare(parteme1.Word, parteme2.Word, StringComparison.Ordinal);
						
						if (result != 0) return result;
						
						return string.Compare(parteme1.POS.ToString(), parteme2.POS.ToString(), StringComparison.Ordinal);
					}
				);
			}

			foreach (var p in parteme)
			{
				if (p.IsFlagged) p.SaveToBinary(bw, version);
			}
		}

		/// <summary>
		/// Add all partemes from input file.  Creates new partemes for all.
		/// </summary>
		/// <param name="lemmaPath">location of the binary file where lemmas are being loaded from</param>
		public void LoadLemmasFromBinary(string lemmaPath, int minimumVersion)
		{
			if (!File.Exists(lemmaPath)) return;	//no data to load

			var inFile = File.OpenRead(lemmaPath);

			var br = new BinaryReader(inFile);

			LoadLemmasFromBinary(br, minimumVersion);

			br.Close();

			inFile.Close();
		}

		/// <summary>
		/// Add all partemes from input file.  Creates new partemes for all.
		/// </summary>
		/// <param name="br">stream to read from</param>
		public void LoadLemmasFromBinary(BinaryReader br, int minimumVersion)
		{
			// The version is the first Int32 of the stream, as the save methods write it.
			var actualVersion = br.ReadInt32();

			if (actualVersion < minimumVersion)
			{
				MessageBox.Show
					(
						"Lexeme file version number below minimum", "Charity",
						MessageBoxButtons.OK, MessageBoxIcon.Hand
						);

				// Returns having read only the version, leaving the stream part-read.
				return;
			}

			// Number of parteme records that follow the header and keys.
			var parteme = br.ReadInt32();

			var hasKeys = br.ReadBoolean();

			// Keys are always cleared, even when the file holds none.
			TagBoss.Instance.ClearKeyDictionary();

			if (hasKeys) TagBoss.Instance.LoadKeysFromBinary(br, actualVersion);

			// LexemeList is sized by the parteme count, not the lexeme count, as a rough guess.
			LexemeList.Capacity = parteme;

			for (var i = 0; i < parteme; i++)
			{
				// ID 0 is a placeholder; LoadFromBinary is expected to fill in the stored ID
				// before AddParteme raises HighestPartemeID.
				var parteme2 = new Parteme(0);

				parteme2.LoadFromBinary(br, actualVersion);

				AddParteme(parteme2);
			}

			LexemeList.TrimExcess();

			LexemeList.Sort();
		}

		public List<Parteme> GetPartemeList()
		{
			var entryList = new List<Parteme>();

			var entryNum = _tstDictionary.GetEnumerator();

			while (entryNum.MoveNext())
			{
				var entry = entryNum.Current;

				if (entry.Value != null)
				{
					foreach (var parteme in (List<Parteme>) entry.Value)
					{
						// Each parteme is also indexed under its irregular forms, so it is
						// collected only from the entry keyed by its own word; this lists each
						// parteme once.
						if (!string.Equals(parteme.Word, entry.Key, StringComparison.Ordinal)) continue;

						entryList.Add(parteme);
					}
				}
			}

			return entryList;
		}

		/// <summary>
		/// Establishes proper reciprocal links between senses and lexemes
		/// </summary>
		public void ReciprocateLexemeToSenseLinks()
		{
			foreach (var lexeme in LexemeList)
			{
				if (lexeme.Senses == null) continue;

				foreach (var sense in lexeme.Senses) sense.AddLexeme(lexeme, false);
			}
		}

		/// <summary>
		/// After a load, establish proper reciprocal links between partemes and lexemes
		/// </summary>
		public void ReciprocateLexemeAndPartemeLinks()
		{
			//part one, go through partemes and assign reciprocal links to lexemes
			foreach (var parteme in GetPartemeList())
			{
				for (var li = 0; li < parteme.LexemeCount; li++)
				{
					//first, re-assign reciprocal references
					parteme.Lexemes[li] = GetLexeme(parteme.Lexemes[li].ID);

					if (parteme.Lexemes[li] == null)
					{
						throw new Exception("Missing lexeme during parteme reconstruction");
					}

					parteme.Lexemes[li].ParentParteme = parteme;
				}
			}

			//part two, goes through all lexemes and make sure the reciprocal links have been established
			foreach (var lexeme in LexemeList)
			{
				// A lexeme that no parteme claimed still has a placeholder parent, and loading
				// stops with an exception.
				if (lexeme.ParentParteme.IsPlaceholder == true)
				{
					throw new Exception("Missing parteme during lexeme reconstruction");
				}
			}
		}

		/// <summary>
		/// Return true if the entry has actual content, false if it is just an empty shell
		/// </summary>
		/// <param name="entry">entry to verify</param>
		/// <returns>true if entry is valid, false otherwise</returns>
		public bool IsValidEntry(Core.TstDictionaryEntry entry)
		{
			// IsKey separates real words from internal tree nodes that only hold a prefix of
			// longer words.
			if (entry != null && entry.Value != null && entry.IsKey)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// List all partemes exactly matching the given word
		/// </summary>
		/// <param name="word">word to look for</param>
		/// <returns>list of zero or more partemes</returns>
		public List<Parteme> GetExactPartemeList(string word)
		{
			var returnList = new List<Parteme>();

			var entry = _tstDictionary.Find(word);

			if (!IsValidEntry(entry))	return returnList;

			foreach (Parteme parteme in entry.PartemeList)
			{
				// ReSharper disable once StringCompareToIsCultureSpecific
				if (parteme.Word == word) returnList.Add(parteme);	//compare must be case sensitive
			}

			return returnList;
		}

		/// <summary>
		/// Retrieve parteme that exactly matches the given parteme
		/// </summary>
		/// <param name="modelParteme">the parteme to exactly match</param>
		/// <returns>matching parteme or null if no full match found</returns>
		public Parteme GetExactParteme(Parteme modelParteme)
		{
			return GetExactParteme(modelParteme.Word, modelParteme.POS);
		}

		/// <summary>
		/// Retrieve parteme that exactly matches the given word
		/// </summary>
		/// <param name="word">the word to exactly match</param>
		/// <returns>matching parteme or null if no full match found</returns>
		public Parteme GetExactParteme(string word)
		{
			// PartOfSpeech.All relies on MatchesPOS treating it as matching any part of speech.
			return GetExactParteme(word, PartOfSpeech.All);
		}

		/// <summary>
		/// Retrieve parteme that matches the given word and part of speech exactly
		/// </summary>
		/// <param name="word">word to match</param>
		/// <param name="pos">part of speech to match</param>
		/// <returns>matched parteme or null if not found</returns>
		public Parteme GetExactParteme(string word, PartOfSpeech pos)
		{
			var entry = _tstDictionary.Find(word);

			if (!IsValidEntry(entry))	return null;

			return GetPartemeFromTstEntry(entry, pos, true, word);
		}

		/// <summary>
		/// If supplied word is irregular, returns the root for the part-of-speech supplied
		/// </summary>
		/// <param name="word">word to match</param>
		/// <param name="pos">part of speech to match</param>
		/// <returns>matched parteme or null if not found</returns>
		public Parteme GetInexactParteme(string word, PartOfSpeech pos)
		{
			var entry = _tstDictionary.Find(word);

			if (!IsValidEntry(entry))	return null;

			// Without a word check, a parteme found only through an irregular form is returned,
			// giving its root.
			return GetPartemeFromTstEntry(entry, pos, false, null);
		}

		/// <summary>
		/// Gets partemes in a given entry that match the part-of-speech and word input
		///		returns null if no parteme matches input
		/// </summary>
		/// <param name="entry">entry to search within</param>
		/// <param name="pos">part of speech to match</param>
		/// <param name="onlyRoot">true if entry word must match input word</param>
		/// <param name="word">word to match if onlyRoot set to true</param>
		/// <returns>matched parteme or null if not found</returns>
		private Parteme GetPartemeFromTstEntry(Core.TstDictionaryEntry entry, PartOfSpeech pos, bool onlyRoot, string word)
		{
			var partemeList = entry.PartemeList;

			if (partemeList == null)	return null;

			foreach (var parteme in partemeList)
			{
				if (!parteme.MatchesPOS(pos)) continue;

				// Returns the first match in index order, so when several partemes share a word
				// and part of speech only the earliest is found.
				if (!onlyRoot || parteme.Word == word) return parteme;
			}

			return null;	//not found
		}

		/// <summary>
		/// List all partemes using the Ternary Search Tree, whether matching case or not,
		///	using irregular forms as well
		/// </summary>
		/// <param name="word">word to match</param>
		/// <returns>matches partemes, or null if no match</returns>
		public List<Parteme> GetInexactPartemeList(string word)
		{
			var entry = _tstDictionary.Find(word);

			if (!IsValidEntry(entry))	return null;

			// The tree's own list is returned, so changes made by the caller change the index.
			return entry.PartemeList;
		}

		/// <summary>
		/// List all partemes using the Ternary Search Tree whose indexed word begins with the given stem,
		///	using irregular forms as well
		/// </summary>
		/// <param name="stem">word stem to match</param>
		public List<Parteme> GetInexactPartemeListFromStem(string stem)
		{
			var returnList = new List<Parteme>();

			// Prefix matches include entries for irregular forms, so one parteme can appear more
			// than once in the result.
			foreach (DictionaryEntry entry in _tstDictionary.PrefixMatch(stem))
			{
				foreach (Parteme parteme in (List<Parteme>)entry.Value)
				{
					returnList.Add(parteme);
				}
			}

			return returnList;
		}

		/// <summary>
		/// get list of words which are within one or two spelling corrections of the given word
		/// </summary>
		/// <param name="word">the word to compare for similarity</param>
		/// <param name="distance">number of spelling corrections to check for</param>
		/// <returns>list of similar spellings</returns>
		public List<string> GetWordListFromNeighbors(string word, int distance)
		{
			var returnList = new List<string>();

			// Several tree entries can share a key string, so duplicates are dropped here.
			foreach (DictionaryEntry entry in _tstDictionary.NearNeighbors(word, distance))
			{
				if (!returnList.Contains((string)entry.Key))
				{
					returnList.Add((string)entry.Key);
				}
			}

			return returnList;
		}

		/// <summary>
		/// get list of words which are within N spelling corrections of the given word, after checking through inflectors
		/// </summary>
		/// <param name="word">word to compare for similarity</param>
		/// <param name="distance">number of spelling corrections to check for</param>
		/// <returns>list of similar spellings</returns>
		public List<string> GetInflectedWordListFromNeighbors(string word, int distance)
		{
			var returnList = new List<string>();

			// A language with no inflector file has no inflected neighbours.
			if (Inflector == null) return returnList;

			var inflectionList = Inflector.GetMatchingInflectionList
					(word, VerifyInflectionRoot, GetIrregularRoot);

			if (inflectionList == null || inflectionList.Count == 0) return returnList;

			foreach (var inflection in inflectionList)
			{
				var targetPartOfSpeech = Core.CultureBoss.POSFromVariant(inflection.TargetPOS);

				foreach (DictionaryEntry entry in _tstDictionary.NearNeighbors(inflection.MorphedWord, distance))
				{
					foreach (Parteme parteme in (List<Parteme>)entry.Value)
					{
						// Only neighbours with the root's part of speech can be inflected back to
						// the source form.
						if (parteme.POS != targetPartOfSpeech) continue;

						// Each near-spelled root is inflected back to the original form, e.g. a
						// misspelt plural gives correct plurals.
						var inflectedWord = InflectRoot(parteme.Word, inflection.TargetPOS, inflection.SourcePOS);

						if (string.IsNullOrEmpty(inflectedWord)) continue;

						if (returnList.Contains(inflectedWord)) continue;

						returnList.Add(inflectedWord);
					}
				}
			}

			return returnList;
		}

		/// <summary>
		/// For a given parteme, return all the words inflected on that parteme
		/// </summary>
		/// <param name="parteme">parteme to inflect from</param>
		/// <returns>list of inflected words</returns>
		public List<string> GetAllInflectedForms(Parteme parteme)
		{
			var returnList = new List<string>();

			if (parteme == null) return returnList;

			returnList.Add(parteme.Word);

			// The root word is always first in the list, even for parts of speech that do not
			// inflect.
			if (!Core.CultureBoss.IsPartOfSpeechInflectable(parteme.POS)) return returnList;

			var sourcePOS = Core.CultureBoss.BaseVariantOf(parteme.POS);

			foreach (var inflection in Inflector.InflectionList)
			{
				List<string> inflectedWord = null;

				if (inflection.SourcePOS == sourcePOS)
				{
					inflectedWord = GetInflectedWordList(parteme, sourcePOS, inflection.TargetPOS);
				}
				else if (inflection.TargetPOS == sourcePOS && inflection.IsReversible)
				{
					inflectedWord = GetInflectedWordList(parteme, inflection.TargetPOS, inflection.SourcePOS);
				}

				if (inflectedWord == null || inflectedWord.Count <= 0)	continue;

				foreach (var word in inflectedWord)
				{
					if (returnList.Contains(word))	continue;

					returnList.Add(word);
				}
			}

			return returnList;
		}

		/// <summary>
		/// For a given word, returns all the words which are forms of the same root
		/// </summary>
		/// <param name="word">word to inflect</param>
		/// <returns>list of inflected words</returns>
		public List<string> GetAllInflectedForms(string word)
		{
			var returnList = new List<string>();

			if (string.IsNullOrEmpty(word)) return returnList;

			var partemeList = GetRootPartemeList(word, false);

			if (partemeList == null || partemeList.Count == 0) return returnList;

			foreach (var parteme in partemeList)
			{
				foreach (var inflectedWord in GetAllInflectedForms(parteme))
				{
					// The word itself is left out, so the result lists only its other forms.
					if (inflectedWord == word)	continue;

					if (returnList.Contains(inflectedWord)) continue;

					returnList.Add(inflectedWord);
				}
			}

			return returnList;
		}

		public List<Parteme> GetPartemeListFromTag(Tag tag)
		{
			var partemeList = tag.TagCore.GetTaggedObjectsOfType(TagReferenceType.Lemma);

			if (partemeList == null || partemeList.Length == 0) return new List<Parteme>();

			var returnList = new List<Parteme>(partemeList.Length);

			foreach (var partemeObject in partemeList)
			{
				// Every object tagged with the Lemma reference type is taken to be a Parteme;
				// anything else throws on the cast.
				var parteme = (Parteme) partemeObject;

				returnList.Add(parteme);
			}

			return returnList;
		}

		/// <summary>
		/// Inflects a root word from rootPOS to affixPOS, using the parteme that exactly matches the root
		/// </summary>
		/// <param name="root">root word to inflect</param>
		/// <param name="rootPOS">root part-of-speech</param>
		/// <param name="affixPOS">affix part-of-speech</param>
		/// <returns>inflected word or null</returns>
		public string InflectRoot(string root, string rootPOS, string affixPOS)
		{
			var partOfSpeech = Core.CultureBoss.POSFromVariant(rootPOS);

			// Unknown parts of speech cannot be matched to a parteme.
			if (partOfSpeech == PartOfSpeech.Unknown) return null;

			var parteme = GetExactParteme(root, partOfSpeech);

			if (parteme == null)	return null;

			var inflectedWord = GetInflectedWord(parteme, rootPOS, affixPOS);

			return inflectedWord;
		}

		/// <summary>
		/// inflect a parteme from rootPOS to affixPOS
		/// </summary>
		/// <param name="parteme">parteme to inflect</param>
		/// <param name="rootPOS">current part-of-speech</param>
		/// <param name="affixPOS">new part-of-speech</param>
		/// <returns>inflected word or null</returns>
		private string GetInflectedWord(Parteme parteme, string rootPOS, string affixPOS)
		{
			var wordList = GetInflectedWordList(parteme, rootPOS, affixPOS);

			if (wordList == null || wordList.Count == 0) return null;

			// Where a parteme has several irregular forms, only the first one listed is used.
			return wordList[0];
		}

		/// <summary>
		/// inflect a parteme from rootPOS to affixPOS
		/// </summary>
		/// <param name="word">parteme to inflect</param>
		/// <param name="rootPOS">current part-of-speech</param>
		/// <param name="affixPOS">new part-of-speech</param>
		/// <returns>inflected word or null</returns>
		// ReSharper disable once SuggestBaseTypeForParameter
		private List<string> GetInflectedWordList(Parteme word, string rootPOS, string affixPOS)
		{
			var result = new List<string>();

			var inflection = Inflector.GetInflection(rootPOS, affixPOS);

			// A composite inflection is done in two steps: first to the middle part of speech,
			// then the second inflection applied to that result.
			if (inflection.IsComposite)
			{
				var inflectedWord = GetInflectedWord(word, rootPOS, inflection.InflectionList[0].InflectedPOS);

				if (string.IsNullOrEmpty(inflectedWord)) return null;

				var outWord = Inflector.InflectRoot(inflectedWord, inflection.InflectionList[1]);

				if (string.IsNullOrEmpty(outWord)) return null;

				result.Add(outWord);

				return result;
			}

			var irregulars = word.GetIrregularList(affixPOS);

			// Without stored irregular forms, the inflector's affix rules make the word.
			if (irregulars == null || irregulars.Count == 0)
			{
				var outWord = Inflector.InflectRoot(word.Word, rootPOS, affixPOS);

				if (string.IsNullOrEmpty(outWord)) return null;

				result.Add(outWord);

				return result;
			}

			// A disallowed first irregular means this inflection has no form at all for the
			// parteme, even if others are listed after it.
			if (irregulars[0].IsDisallowed) return null;

			foreach (var irregular in irregulars)
			{
				if (result.Contains(irregular.InflectedWord)) continue;

				result.Add(irregular.InflectedWord);
			}

			return result;
		}

		/// <summary>
		/// Inflect an English word phrase to the target part-of-speech: the last word of a noun phrase,
		///	or the first word of a verb phrase
		/// </summary>
		/// <param name="wordPhrase">phrase of two or more words</param>
		/// <param name="targetPOS">target part-of-speech</param>
		/// <returns>inflected phrase or null</returns>
		public string GetInflectedWordPhrase(string wordPhrase, string targetPOS)
		{
			// Only English; other languages return null.
			if (!Core.CultureBoss.CurrentLanguage.IsEnglish)	return null;

			var spaceIndex = wordPhrase.IndexOf(' ');

			// A leading space makes the phrase invalid; a phrase with no space fails the two-word
			// check below.
			if (spaceIndex == 0) return null;

			var partOfSpeech = Core.CultureBoss.POSFromVariant(targetPOS);

			var wordArray = wordPhrase.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);

			if (wordArray.Length < 2) return null;

			switch (partOfSpeech)
			{
				case PartOfSpeech.Noun:
					// English noun phrases inflect their last word, e.g. "ice cream" to "ice
					// creams".
					var nounPartemeList = GetRootPartemeList(wordArray[wordArray.Length - 1], false);

					if (nounPartemeList == null || nounPartemeList.Count == 0) return null;

					foreach (var parteme in nounPartemeList)
					{
						if (parteme.POS != PartOfSpeech.Noun
							&& parteme.POS != PartOfSpeech.ProperNoun)	continue;

						// Everything up to and including the last space is kept, and only the last
						// word is replaced.
						var lastSpaceIndex = wordPhrase.LastIndexOf(' ');

						var rootPOS = Core.CultureBoss.BaseVariantOf(partOfSpeech);

						if (rootPOS == targetPOS)	return wordPhrase.Substring(0, lastSpaceIndex + 1) + parteme.Word;

						var inflectedWord = GetInflectedWord(parteme, rootPOS, targetPOS);

						if (!string.IsNullOrEmpty(inflectedWord)) return wordPhrase.Substring(0, lastSpaceIndex + 1) + inflectedWord;
					}
					break;

				case PartOfSpeech.Verb:
					// English verb phrases inflect their first word, e.g. "give up" to "gave up".
					var verbPartemeList = GetRootPartemeList(wordArray[0], false);

					if (verbPartemeList == null || verbPartemeList.Count == 0)	return null;

					foreach (var parteme in verbPartemeList)
					{
						if (parteme.POS != PartOfSpeech.Verb)	continue;

						var rootPOS = Core.CultureBoss.BaseVariantOf(partOfSpeech);

						// Everything from the first space on is kept after the new first word.
						if (rootPOS == targetPOS)	return parteme.Word + wordPhrase.Substring(spaceIndex);

						var inflectedWord = GetInflectedWord(parteme, rootPOS, targetPOS);

						if (!string.IsNullOrEmpty(inflectedWord)) return inflectedWord + wordPhrase.Substring(spaceIndex);
					}
					break;
			}

			return null;
		}

		/// <summary>
		/// Inflect a word to targetPOS
		/// </summary>
		/// <param name="word">word to inflect</param>
		/// <param name="targetPOS">target part-of-speech</param>
		/// <returns>inflected word or null</returns>
		public string GetInflectedWord(string word, string targetPOS)
		{
			var partemeList = GetRootPartemeList(word, false);

			if (partemeList == null || partemeList.Count == 0) return null;

			var partOfSpeech = Core.CultureBoss.POSFromVariant(targetPOS);

			foreach (var parteme in partemeList)
			{
				if (parteme.POS != partOfSpeech) continue;

				var rootPOS = Core.CultureBoss.BaseVariantOf(partOfSpeech);

				if (rootPOS == targetPOS) return parteme.Word;

				var inflectedWord = GetInflectedWord(parteme, rootPOS, targetPOS);

				if (!string.IsNullOrEmpty(inflectedWord)) return inflectedWord;
			}

			return null;
		}

		/// <summary>
		/// test whether a given word is a root or inflected word for the given parts of speech
		///     If targetPOS is omitted, it compares against all parts-of-speech.
		/// </summary>
		/// <param name="word">word to test</param>
		/// <returns>true if the given word is a known word, false if not known</returns>
		public bool IsKnownWord(string word)
		{
			return IsKnownWord(word, PartOfSpeech.All);
		}

		/// <summary>
		/// test whether a given word is a root or inflected word for the given parts of speech
		/// </summary>
		/// <param name="word">word to test</param>
		/// <param name="targetPOS">the part-of-speech to compare against</param>
		/// <returns>true if the given word is a known word, false if not known</returns>
		public bool IsKnownWord(string word, PartOfSpeech targetPOS)
		{
			var entry = _tstDictionary.Find(word);

			if (IsValidEntry(entry))
			{
				foreach (Parteme parteme in entry.PartemeList)
				{
					// A bitwise test, so All or a combined part-of-speech mask matches any part of
					// speech it includes.
					if ((parteme.POS & targetPOS) != 0) return true;
				}
			}

			// This runs whenever the word is not found directly; without an inflector the word
			// is unknown.
			if (Inflector == null) return false;

			var inflectionList = Inflector.GetMatchingInflectionList
					(word, VerifyInflectionRoot, GetIrregularRoot);

			if (inflectionList == null || inflectionList.Count == 0) return false;

			foreach (var inflection in inflectionList)
			{
				var parteme = GetPartemeFromInflection(inflection);

				if (parteme == null) continue;

				if ((parteme.POS & targetPOS) == 0) continue;

				// The inflector's guess is accepted only when the root really produces this word,
				// which rules out regular forms that an irregular replaces.
				if (GetAllInflectedForms(parteme).Contains(word)) return true;
			}

			return false;
		}

		/// <summary>
		/// Find the root word of which the given word is the irregular form for the inflection
		/// </summary>
		/// <param name="inflectedWord">inflected word to look up</param>
		/// <param name="inflection">inflection giving root and inflected parts-of-speech</param>
		/// <returns>NULL if no irregular matches, otherwise root</returns>
		public string GetIrregularRoot(string inflectedWord, Inflection inflection)
		{
			var entry = _tstDictionary.Find(inflectedWord);

			if (!IsValidEntry(entry))	return null;

			var partemeList = entry.PartemeList;

			var rootPartOfSpeech = Core.CultureBoss.POSFromVariant(inflection.RootPOS);

			foreach (Parteme parteme in partemeList)
			{
				// The entry holds partemes indexed by an irregular form; only those whose own part
				// of speech is the inflection's root are checked.
				if (parteme.POS != rootPartOfSpeech) continue;

				var irregularParteme = parteme.GetIrregular(inflection.InflectedPOS);

				if (irregularParteme == null) continue;

				// The irregular must match exactly; one matching only without case is not counted.
				if (irregularParteme.InflectedWord == inflectedWord) return parteme.Word;
			}

			return null;
		}

		/// <summary>
		/// Used as delegate by Inflector to perform verification of proposed inflection and root
		/// </summary>
		/// <param name="inflection">proposed inflection</param>
		/// <returns>true, if verified</returns>
		public bool VerifyInflectionRoot(Inflection inflection)
		{
			var entry = _tstDictionary.Find(inflection.MorphedWord);

			if (!IsValidEntry(entry))	return false;

			// ReSharper disable once TailRecursiveCall
			return VerifyInflectionRoot(inflection, entry.PartemeList);
		}

		public bool VerifyInflectionRootCasually(Inflection inflection)
		{
			var entry = _tstDictionary.Find(inflection.MorphedWord);

			// Unlike VerifyInflectionRoot, an unknown word passes here, so only a known root with
			// clashing irregulars can fail it.
			if (!IsValidEntry(entry))	return true;

			// ReSharper disable once TailRecursiveCall
			return VerifyInflectionRoot(inflection, entry.PartemeList);
		}

		/// <summary>
		/// Used as delegate by Inflector to perform verification of proposed inflection and root
		/// </summary>
		/// <param name="inflection">proposed inflection</param>
		/// <param name="partemeList">partemes to search within</param>
		/// <returns>true, if verified</returns>
		public bool VerifyInflectionRoot(Inflection inflection, List<Parteme> partemeList)
		{
			var partOfSpeech = Core.CultureBoss.POSFromVariant(inflection.TargetPOS);

			foreach (var parteme in partemeList)
			{
				// ReSharper disable once StringCompareToIsCultureSpecific
				if (parteme.Word != inflection.MorphedWord || parteme.POS != partOfSpeech) continue;
				
				// When there is no original word to compare, any root with this word and part of
				// speech passes.
				if (string.IsNullOrEmpty(inflection.OriginalWord)) return true;

				var sourceIrregulars = parteme.GetIrregularList(inflection.SourcePOS);

				// A root with no irregulars for the source part of speech passes; one that has
				// them must list the original word among them.
				if (sourceIrregulars == null || sourceIrregulars.Count == 0) return true;

				var irregularVerified = false;

				foreach (var irregular in sourceIrregulars)
				{
					if (irregular.InflectedWord != inflection.OriginalWord) continue;

					irregularVerified = true;

					break;
				}

				if (irregularVerified) return true;
			}

			return false;
		}

		/// <summary>
		/// Get list of root partemes which contain a given irregular form
		/// </summary>
		/// <param name="irregular">irregular word to search for</param>
		/// <returns>list of partemes</returns>
		public List<Parteme> GetRootPartemeListFromIrregular(string irregular)
		{
			var entry = _tstDictionary.Find(irregular);

			if (!IsValidEntry(entry))	return null;

			List<Parteme> returnList = null;

			foreach (Parteme parteme in (List<Parteme>)entry.Value)
			{
				// ReSharper disable once StringCompareToIsCultureSpecific
				var comparison = string.Compare(parteme.Word, irregular, true);	//compare must be case-insensitive

				// Case-insensitive, so a parteme whose word differs only in case from the
				// irregular is not counted as a root.
				if (comparison != 0) //root differs from the word, probably irregulars
				{
					if (returnList == null) returnList = new List<Parteme>();

					returnList.Add(parteme);
				}					
			}

			// Returns null, not an empty list, when nothing matches.
			return returnList;
		}

		/// <summary>
		/// Since it's inexpensive to determine the root word from strict-parsed irregulars, we do not require
		///	strict parsing, which find irregulars that may be found in the postscript list when we haven't
		///	initially added them to the irregular list (or worse, we erroneously add them to the irregular list).
		/// </summary>
		/// <param name="word">word to inflect</param>
		/// <returns>list of all inflections</returns>
		public List<Inflection> GetCasualRootInflectionList(string word)
		{
			// ReSharper disable once InvokeAsExtensionMethod
			return Inflector.GetMatchingInflectionList
					(word, VerifyInflectionRootCasually, GetIrregularRoot);
		}

		/// <summary>
		/// List every parteme which might be the root word of the given word
		///	Root words are Soy Poy as root word of Soy Poys, but Soy Poys is also the root of one of Soy Poy's
		///	inflections - which we filter out by setting omitAutoroots to true.
		/// </summary>
		/// <param name="word">word to match</param>
		/// <param name="omitAutoroots">set to true to omit autoroot lemmas</param>
		/// <returns>list of matched partemes or null</returns>
		public List<Parteme> GetRootPartemeList(string word, bool omitAutoroots)
		{
			var partemeList = new List<Parteme>();

			var entry = _tstDictionary.Find(word);

			if (IsValidEntry(entry))
			{
				foreach (var parteme in entry.PartemeList)
				{
					// Skips partemes whose SafetyLabel is exactly the given word, when
					// omitAutoroots is set.
					if (omitAutoroots && parteme.SafetyLabel == word) continue;

					if (partemeList.Contains(parteme)) continue;

					partemeList.Add(parteme);
				}
			}

			// Without an inflector only direct tree matches are returned.
			if (Inflector == null) return partemeList;

			var inflectionList = Inflector.GetMatchingInflectionList
				(word, VerifyInflectionRoot, GetIrregularRoot);

			if (inflectionList == null) return partemeList;

			foreach (var inflection in inflectionList)
			{
				var parteme = GetPartemeFromInflection(inflection);

				if (parteme == null) continue;

				if (partemeList.Contains(parteme)) continue;

				var irregulars = parteme.GetIrregularList(inflection.SourcePOS);

				// A root with stored irregular forms for this inflection is skipped, because the
				// affix rule does not give its real form; irregular lookups find it instead.
				if (irregulars != null && irregulars.Count > 0) continue;

				partemeList.Add(parteme);
			}

			return partemeList;
		}

		private Parteme GetPartemeFromInflection(Inflection inflection)
		{
			var partOfSpeech = Core.CultureBoss.POSFromVariant(inflection.TargetPOS);

			// The inflection's morphed word is the root and its target part of speech is the
			// root's part of speech.
			return GetExactParteme(inflection.MorphedWord, partOfSpeech);
		}

		#region Add, Remove and Lookup to TST index

		private void IndexParteme(Parteme parteme, bool partemeIsNew)
		{
			if (parteme.HasTags)
			{
				foreach (var tag in parteme.Tags)
				{
					// IsFlagged is set while a tag is being handled so a tag listed twice gets one
					// reference; the second loop clears every flag again.
					if (tag.TagCore.IsFlagged) continue;

					tag.TagCore.IsFlagged = true;

					tag.TagCore.AddReference(TagReferenceType.Lemma, parteme, tag, !partemeIsNew);
				}

				foreach (var tag in parteme.Tags)
				{
					tag.TagCore.IsFlagged = false;
				}
			}

			// The parteme is indexed under its own word and every allowed irregular form, so
			// lookups by an irregular find the root.
			IndexWord(parteme.Word, parteme);

			if (!parteme.HasIrregulars) return;

			for (var i = 0; i < parteme.Irregulars.Length; i++)
			{
				if (parteme.Irregulars[i].IsDisallowed) continue;

				IndexWord(parteme.Irregulars[i].InflectedWord, parteme);
			}
		}

		private void UnindexParteme(Parteme parteme)
		{
			if (parteme.HasTags)
			{
				//Tags releasing references
				foreach (var tag in parteme.Tags)
				{
					// Tag references are released on both removal and detachment.
					tag.TagCore.RemoveReference(TagReferenceType.Lemma, parteme, tag);
				}
			}

			UnindexWord(parteme.Word, parteme);

			if (!parteme.HasIrregulars) return;

			for (var i = 0; i < parteme.Irregulars.Length; i++)
			{
				if (parteme.Irregulars[i].IsDisallowed) continue;

				// Must unindex the same irregulars that IndexParteme indexed; changing a parteme's
				// irregulars while it is indexed would leave stale entries.
				UnindexWord(parteme.Irregulars[i].InflectedWord, parteme);
			}
		}

		/// <summary>
		/// Add the parteme to the index entry of the given word, creating the entry if needed
		/// </summary>
		/// <param name="word">word to index under</param>
		/// <param name="parteme">parteme to index</param>
		// ReSharper disable once SuggestBaseTypeForParameter
		public void IndexWord(string word, Parteme parteme)
		{
			if (string.IsNullOrEmpty(word)) return;

			var entry = _tstDictionary.Find(word);

			// The entry is looked up again after Add to get the node object.
			if (entry == null)
			{
				_tstDictionary.Add(word, new List<Parteme>());

				entry = _tstDictionary.Find(word);
			}
			else
			{
				// An existing node may be an internal prefix node, so it is promoted to a key
				// here.
				entry.Key = word;

				entry.IsKey = true;
			}

			if (entry.Value == null) entry.Value = new List<Parteme>();

			var partemeList = entry.PartemeList;

			// Duplicates in one entry are ignored, which matters when a word and its irregular
			// form are spelt the same.
			if (partemeList.Contains(parteme)) return;

			partemeList.Add(parteme);
		}

		/// <summary>
		/// Remove the parteme from the index entry of the given word, removing the entry once empty
		/// </summary>
		/// <param name="word">word indexed under</param>
		/// <param name="parteme">parteme to unindex</param>
		// ReSharper disable once SuggestBaseTypeForParameter
		public void UnindexWord(string word, Parteme parteme)
		{
			if (string.IsNullOrEmpty(word)) return;

			var entry = _tstDictionary.Find(word);

			if (!IsValidEntry(entry))	return;

			var partemeList = entry.PartemeList;

			partemeList.Remove(parteme);

			// The entry is dropped from the tree once no parteme refers to it.
			if (partemeList.Count == 0) _tstDictionary.Remove(word);
		}

		#endregion

		/// <summary>
		/// Perform forward find on dictionary
		/// </summary>
		/// <returns>first entry, sorted alphabetically</returns>
		public Parteme GetFirstWord()
		{
			var entry = _tstDictionary.GetEnumerator();

			if (!entry.MoveNext()) return null;

			var currentEntry = entry.Current;

			// Returns the first parteme under the first tree entry, which can be one indexed
			// through an irregular form.
			if (currentEntry.Value == null)	return null;

			var partemeList = (List<Parteme>) currentEntry.Value;

			if (partemeList.Count == 0)	return null;

			return partemeList[0];
		}

		/// <summary>
		/// Perform backwards find on dictionary
		/// </summary>
		/// <returns>last entry, sorted alphabetically</returns>
		public Parteme GetLastWord()
		{
			var entry = _tstDictionary.GetLastEntry();

			if (entry == null || entry.Value == null) return null;

			var partemeList = entry.PartemeList;

			if (partemeList.Count == 0) return null;

			return partemeList[partemeList.Count - 1];
		}

		/// <summary>
		/// Perform forward find on dictionary
		/// </summary>
		/// <param name="word">starting point - find matches first, then look for next concurrent match of type</param>
		/// <param name="pos">part-of-speech</param>
		/// <returns>next entry that matches the pos, in alphabetical order</returns>
		public Parteme GetNextWord(string word, PartOfSpeech pos)
		{
			var entry = _tstDictionary.Find(word);

			if (!IsValidEntry(entry))	return null;

			var partemeList = entry.PartemeList;

			var foundWordMatch = false;

			foreach (Parteme parteme in partemeList)
			{
				// ReSharper disable once StringCompareToIsCultureSpecific
				if (foundWordMatch && parteme.Word == word) return parteme;	//found all matching

				// ReSharper disable once StringCompareToIsCultureSpecific
				if (parteme.MatchesPOS(pos) && parteme.Word == word) foundWordMatch = true;
			}

			if (!foundWordMatch) return null;

			// FindNext goes on from the given word; any entry with an empty list stops the walk.
			while ((entry = _tstDictionary.FindNext(word)) != null)
			{
				if (entry == null || entry.Value == null)	break;

				partemeList = entry.PartemeList;

				if (partemeList.Count == 0) break;

				word = entry.Key;

				for (var i = 0; i < partemeList.Count; i++)
				{
					// ReSharper disable once StringCompareToIsCultureSpecific
					if (partemeList[i].Word == word) return partemeList[i];	//first match of the new entry
				}
			}

			return null;
		}

		/// <summary>
		/// Perform backwards find on dictionary
		/// </summary>
		/// <param name="word">starting point - find matches first, then look for previous concurrent match of type</param>
		/// <param name="pos">part-of-speech</param>
		/// <returns>previous entry that matches the pos, in alphabetical order</returns>
		public Parteme GetPreviousWord(string word, PartOfSpeech pos)
		{
			var entry = _tstDictionary.Find(word);

			if (!IsValidEntry(entry))	return null;

			var partemeList = entry.PartemeList;

			Parteme previousParteme = null;

			var foundPossible = false;

			foreach (Parteme parteme in partemeList)
			{
				// ReSharper disable once StringCompareToIsCultureSpecific
				if (parteme.MatchesPOS(pos) && parteme.Word == word)	//found first match with the same pos
				{
					// A same-word parteme listed earlier in the entry comes before the match.
					if (previousParteme != null) return previousParteme;

					foundPossible = true;

					break;
				}

				previousParteme = parteme;
			}

			if (!foundPossible) return null;

			while ((entry = _tstDictionary.FindPrev(word)) != null)
			{
				if (entry == null || entry.Value == null) break;

				partemeList = entry.PartemeList;

				if (partemeList.Count == 0)	break;

				word = entry.Key;

				// Searched from the end, so the last matching parteme of the earlier entry is
				// returned.
				for (var i = partemeList.Count - 1; i >= 0; i--)
				{
					// ReSharper disable once StringCompareToIsCultureSpecific
					if (partemeList[i].Word == word) return partemeList[i];
				}
			}

			return null;
		}

		#region Placeholders

		public void ResolvePlaceholders(bool checkMarkedOnly)
		{
			foreach (var lexeme in LexemeList)
			{
				// IsMarked is cleared on every lexeme that is checked.
				if (checkMarkedOnly && !lexeme.IsMarked) continue;

				lexeme.IsMarked = false;

				if (lexeme.SenseCount <= 0) continue;

				var invalidSenseCount = 0;

				for (var i = 0; i < lexeme.Senses.Length; i++)
				{
					if (!lexeme.Senses[i].IsPlaceholder) continue;

					// Placeholder senses are swapped for the real ones; an ID that SenseBoss
					// cannot find leaves a null.
					lexeme.Senses[i] = LocalSenseBoss.GetSense(lexeme.Senses[i].ID);

					if (lexeme.Senses[i] == null) invalidSenseCount++;
				}

				if (invalidSenseCount <= 0) continue;

				var newSenses = new List<Sense>(lexeme.Senses);

				// Removes every null; Remove returns false once there are none left.
				while (newSenses.Remove(null)) {}

				// A lexeme left with no senses gets null, matching how Lexeme keeps empty sense
				// arrays.
				if (newSenses.Count == 0)	lexeme.Senses = null;
				else					lexeme.Senses = newSenses.ToArray();
			}

			// Cleared even when only marked lexemes were checked, so unmarked ones may still hold
			// placeholders.
			HasPlaceholders = false;
		}

		#endregion

		#endregion
	}
}
