/*
 * Holds the symbols in a list kept sorted by ID, so lookup by ID uses binary search and the
 * highest ID is the last entry. Loaders read symbols from XML or binary and sort the result. Sense
 * links read without a LocalSenseBoss stay placeholders until ResolvePlaceholders swaps in the
 * real senses, and ReciprocateSymbolToSenseLinks adds the back links. SetSearchLabels fills each
 * symbol's search labels and can build a dictionary from label to symbols, which
 * VerifyInflectionRoot then queries.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using PelteMex.Prediction;

namespace Charity
{
	public class SymbolBoss
	{
		/// <summary>
		/// IDs from this value up form the custom range; HighestCustomID gives 9999999, one below
		/// it, while no symbol has reached that range.
		/// </summary>
		public const int LowestCustomID = 10000000;

		public List<Symbol> SymbolList { get; set; }

		public SenseBoss LocalSenseBoss { get; set; }

		public LemmaBoss LocalLemmaBoss { get; set; }

		public DictionaryStyleEnum SearchDictionaryStyle { get; set; }

		public Dictionary<string, List<Symbol>> SearchDictionary { get; set; }

		public bool AreSearchLabelsLowercase { get; set; }

		public string SearchISOLanguageName { get; set; }

		public bool HasPlaceholders { get; set; }

		public int SymbolCount
		{
			get
			{
				return SymbolList.Count;
			}
		}

		public bool HasSearchDictionary
		{
			get
			{
				if (SearchDictionary != null)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Reads the last entry, which is the highest only because the list is kept sorted by ID.
		/// </summary>
		public int HighestID
		{
			get
			{
				if (SymbolCount == 0)
					return 0;
				return SymbolList[SymbolCount - 1].ID;
			}
		}

		/// <summary>
		/// Adding one to this gives 10000000 while no ID is that high, or one past the current
		/// highest ID otherwise.
		/// </summary>
		public int HighestCustomID
		{
			get
			{
				if (HighestID < LowestCustomID)
					return 9999999;
				return HighestID;
			}
		}

		public SymbolBoss()
		{
			SymbolList = new List<Symbol>(10000);
			SearchDictionary = null;
			SearchDictionaryStyle = DictionaryStyleEnum.None;
		}

		/// <summary>
		/// Lets foreach run over the boss itself, as SetSearchLabels does.
		/// </summary>
		public IEnumerator<Symbol> GetEnumerator()
		{
			foreach (Symbol symbol in SymbolList)
			{
				yield return symbol;
			}
		}

		/// <summary>
		/// Binary search with a probe Symbol works because Symbol.CompareTo compares IDs alone and
		/// the list is sorted by ID.
		/// </summary>
		public Symbol GetSymbol(int symbolID)
		{
			Symbol symbol = new Symbol(symbolID);
			int symbolIndex = SymbolList.BinarySearch(symbol);
			if (symbolIndex < 0)
				return null;
			return SymbolList[symbolIndex];
		}

		/// <summary>
		/// Sorts the whole list after each add to keep the order that GetSymbol and HighestID need.
		/// </summary>
		public void AddSymbol(Symbol symbol)
		{
			SymbolList.Add(symbol);
			SymbolList.Sort();
		}

		public void RemoveSymbol(Symbol symbol)
		{
			SymbolList.Remove(symbol);
		}

		/// <summary>
		/// Adds each symbol to each of its senses' symbol arrays, for links that were read from the
		/// symbol side only.
		/// </summary>
		public void ReciprocateSymbolToSenseLinks()
		{
			foreach (Symbol symbol in SymbolList)
			{
				if (symbol.Senses != null)
					foreach (Sense sense in symbol.Senses)
						sense.AddSymbol(symbol, false);
			}
		}

		public void UpdateReferences()
		{
			if (TagBoss.UseReferences == false)
				return;

			if (SymbolCount == 0)
				return;

			foreach (Symbol symbol in SymbolList)
			{
				symbol.AddReferences(TagReferenceType.Symbol);
			}
		}

		/// <summary>
		/// Sets every symbol's search labels for the language. Unless the style is None (Default
		/// counts as None), it also builds SearchDictionary, mapping each label to the symbols that
		/// use it. An empty language clears all labels and the dictionary.
		/// </summary>
		public void SetSearchLabels(string isoLanguageName, bool makeLower, DictionaryStyleEnum dictionaryStyle)
		{
			AreSearchLabelsLowercase = makeLower;
			SearchISOLanguageName = isoLanguageName;
			if (dictionaryStyle == DictionaryStyleEnum.Default)
				dictionaryStyle = DictionaryStyleEnum.None;

			SearchDictionaryStyle = dictionaryStyle;

			if (string.IsNullOrEmpty(isoLanguageName))
			{
				foreach (Symbol symbol in this)
				{
					symbol.SearchLabels = null;
				}
				SearchDictionary = null;
				SearchDictionaryStyle = DictionaryStyleEnum.None;
				return;
			}
			foreach (Symbol symbol in this)
			{
				symbol.SetSearchLabels(isoLanguageName, makeLower);
			}
			if (dictionaryStyle != DictionaryStyleEnum.None)
			{
				SearchDictionary = new Dictionary<string, List<Symbol>>();
				foreach (Symbol symbol in this)
				{
					if (symbol.SearchLabels != null)
					{
						List<Symbol> symbolList;

						foreach (string label in symbol.SearchLabels)
						{
							string searchLabel = label;

							// Labels kept in their own case are lowered for the key when the
							// symbol has capitals; for example, "Paris" is filed under "paris".
							if (symbol.HasCapital && AreSearchLabelsLowercase == false)
								searchLabel = label.ToLower();

							if (!SearchDictionary.TryGetValue(searchLabel, out symbolList))
							{
								symbolList = new List<Symbol>();
								SearchDictionary.Add(searchLabel, symbolList);
							}
							symbolList.Add(symbol);

							// In Word style, when Parser splits the label into more than one
							// entry, each entry that Parser accepts as a word also becomes a key
							// for the symbol. A symbol can therefore appear more than once in one
							// key's list.
							if (dictionaryStyle == DictionaryStyleEnum.Word)
							{
								List<string> entryList = Parser.Instance.GetEntryList(searchLabel, false);
								if (entryList != null && entryList.Count > 1)
								{
									foreach (string entry in entryList)
									{
										if (Parser.Instance.IsWord(entry))
										{
											if (!SearchDictionary.TryGetValue(entry, out symbolList))
											{
												symbolList = new List<Symbol>();
												SearchDictionary.Add(entry, symbolList);
											}
											symbolList.Add(symbol);
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				SearchDictionary = null;
			}
		}

		/// <summary>
		/// Returns true only when a dictionary has been built and it holds the inflection's morphed
		/// word as a key.
		/// </summary>
		public bool VerifyInflectionRoot(Inflection inflection)
		{
			if (SearchDictionaryStyle == DictionaryStyleEnum.None)
				return false;
			if (SearchDictionary == null)
				return false;
			if (SearchDictionary.ContainsKey(inflection.MorphedWord))
				return true;
			return false;
		}

		/// <summary>
		/// Writes an indented UTF-16 file: a Symbols root, the tag keys when enabled, then each
		/// symbol, or only the flagged ones under SaveFlaggedOnly.
		/// </summary>
		public void SaveSymbolsToXML(string symbolPath, int version)
		{
			XmlWriterSettings xsettings = new XmlWriterSettings()
			{
				Indent = true,
				Encoding = Encoding.Unicode
			};
			XmlWriter xw = XmlWriter.Create(symbolPath, xsettings);
			xw.WriteStartElement("Symbols");
			if (TagBoss.UseKeysForXML)
				TagBoss.Instance.SaveKeysToXML(xw);

			foreach (Symbol symbol in SymbolList)
			{
				if (Token.SaveFlaggedOnly == false || symbol.IsFlagged)
					symbol.SaveToXML(xw);
			}
			xw.WriteEndElement();
			xw.Close();
		}

		/// <summary>
		/// Any extension other than .xml, in any letter case, is read as binary with no minimum
		/// version.
		/// </summary>
		public void LoadSymbols(string symbolPath)
		{
			string extension = Path.GetExtension(symbolPath).ToLower();
			if (extension == ".xml")
				LoadSymbolsFromXML(symbolPath);
			else
				LoadSymbolsFromBinary(symbolPath, 0);
		}

		/// <summary>
		/// A missing file is ignored. Symbols are appended to the current list, and the tag key
		/// dictionary is cleared first so the Lookup entries from this file are the ones used.
		/// </summary>
		public void LoadSymbolsFromXML(string symbolPath)
		{
			if (File.Exists(symbolPath) == false)
				return;
			TagBoss.Instance.ClearKeyDictionary();

			XmlTextReader xr = new XmlTextReader(symbolPath);
			// A null resolver stops the reader from fetching external resources that the document
			// refers to.
			xr.XmlResolver = null;
			while (xr.Read())
			{
				switch (xr.NodeType)
				{
					case XmlNodeType.Element:
						switch (xr.Name)
						{
							case "Symbol":
								SymbolList.Add(Symbol.LoadFromXML(xr));
								break;
							case "Lookup":
								TagBoss.Instance.LoadKeyFromXML(xr);
								break;
						}
						break;
				}
			}
			xr.Close();
			SymbolList.TrimExcess();
			SymbolList.Sort();

			UpdateReferences();

			// After sorting, duplicates sit side by side. Only the first one found is reported,
			// and the symbols stay loaded.
			for (int index = 1; index < SymbolList.Count; index++)
			{
				if (SymbolList[index].ID == SymbolList[index - 1].ID)
				{
					MessageBox.Show("Duplicate Symbol ID " + SymbolList[index].ID.ToString(), "Charity", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
		}

		public void SaveSymbolsToBinary(string symbolPath, int version)
		{
			FileStream fs = File.Create(symbolPath);
			BinaryWriter bw = new BinaryWriter(fs);
			SaveSymbolsToBinary(bw, version);
			bw.Close();
			fs.Close();
		}

		/// <summary>
		/// The header is an Int32 version, an Int32 symbol count and a flag telling whether a key
		/// block follows; then comes each symbol's record as Symbol.SaveToBinary writes it.
		/// </summary>
		public void SaveSymbolsToBinary(BinaryWriter bw, int version)
		{
			bw.Write(version);
			bw.Write(SymbolList.Count);
			bw.Write(TagBoss.UseKeysForBinary);
			if (TagBoss.UseKeysForBinary)
				TagBoss.Instance.SaveKeysToBinary(bw, version);

			foreach (Symbol symbol in SymbolList)
			{
				symbol.SaveToBinary(bw, version);
			}
		}

		/// <summary>
		/// Uses the same layout as SaveSymbolsToBinary, with flagged symbols counted first so the
		/// header count matches the records written.
		/// </summary>
		public void SaveFlaggedSymbolsToBinary(BinaryWriter bw, int version)
		{
			bw.Write(version);
			int count = 0;
			foreach (Symbol symbol in SymbolList)
			{
				if (symbol.IsFlagged)
					count++;
			}
			bw.Write(count);
			bw.Write(TagBoss.UseKeysForBinary);
			if (TagBoss.UseKeysForBinary)
				TagBoss.Instance.SaveKeysToBinary(bw, version);

			foreach (Symbol symbol in SymbolList)
			{
				if (symbol.IsFlagged)
					symbol.SaveToBinary(bw, version);
			}
		}

		public void LoadSymbolsFromBinary(string symbolPath, int minimumVersion)
		{
			FileStream fs = File.OpenRead(symbolPath);
			BinaryReader br = new BinaryReader(fs);
			LoadSymbolsFromBinary(br, minimumVersion);
			br.Close();
			fs.Close();
		}

		/// <summary>
		/// A file below minimumVersion is reported, and nothing past the version is read. Otherwise
		/// count records are read into new Symbols and the list is sorted, so the file need not be
		/// in ID order.
		/// </summary>
		public void LoadSymbolsFromBinary(BinaryReader br, int minimumVersion)
		{
			int version = br.ReadInt32();
			if (version < minimumVersion)
			{
				MessageBox.Show("Symbol file version number below minimum", "Charity", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			int count = br.ReadInt32();
			bool containsKeys = br.ReadBoolean();
			TagBoss.Instance.ClearKeyDictionary();
			if (containsKeys)
				TagBoss.Instance.LoadKeysFromBinary(br, version);

			SymbolList.Capacity = count;
			for (int index = 0; index < count; index++)
			{
				Symbol symbol = new Symbol(0);
				symbol.LoadFromBinary(br, version);
				SymbolList.Add(symbol);
			}
			SymbolList.TrimExcess();
			SymbolList.Sort();
		}

		public void ExportSymbolsToXML(string symbolPath, List<Tag> tagInclusionList)
		{
		}

		/// <summary>
		/// Swaps each placeholder sense for the real sense with its ID from LocalSenseBoss, drops
		/// IDs it does not know, and sets Senses to null if none is left. With checkMarkedOnly,
		/// only marked symbols are visited, and their mark is cleared.
		/// </summary>
		public void ResolvePlaceholders(bool checkMarkedOnly)
		{
			foreach (Symbol symbol in SymbolList)
			{
				if (checkMarkedOnly == false || symbol.IsMarked)
				{
					symbol.IsMarked = false;
					if (symbol.SenseCount > 0)
					{
						int badPlaceholders = 0;
						for (int senseIndex = 0; senseIndex < symbol.Senses.Length; senseIndex++)
						{
							if (symbol.Senses[senseIndex].IsPlaceholder)
							{
								symbol.Senses[senseIndex] = LocalSenseBoss.GetSense(symbol.Senses[senseIndex].ID);
								if (symbol.Senses[senseIndex] == null)
									badPlaceholders++;
							}
						}
						if (badPlaceholders > 0)
						{
							List<Sense> senses = new List<Sense>(symbol.Senses);
							while (senses.Remove(null)) ;
							if (senses.Count == 0)
								symbol.Senses = null;
							else
								symbol.Senses = senses.ToArray();
						}
					}
				}
			}
			// The flag is cleared after the pass whether or not every symbol was visited.
			HasPlaceholders = false;
		}

		public void Clear()
		{
			SymbolList.Clear();
		}
	}
}
