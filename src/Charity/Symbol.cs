/*
 * Symbol is a token that links to an ordered array of Sense objects and takes its display and
 * search labels from those senses and from its own token labels. The methods that shrink, copy or
 * load Senses set it to null rather than leave an empty array, and SenseCount treats null as zero.
 * XML and binary loading store sense IDs. When no LocalSenseBoss is set, each ID becomes a
 * placeholder Sense that SymbolBoss.ResolvePlaceholders later swaps for the real object. CompareTo
 * orders symbols by ID, which lets SymbolBoss keep its list sorted and search it.
 * FlagRelatedTokens works with SaveFlaggedOnly so that saves can write only a flagged subset.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using PelteMex.LWData;
using PelteMex.Prediction;
using System;

namespace Charity
{
	public class Symbol : Token, IComparable<Symbol>
	{
		/// <summary>
		/// A null Senses array counts as zero senses, so callers can test this count instead of
		/// checking for null.
		/// </summary>
		public int SenseCount
		{
			get
			{
				if (Senses != null)
					return Senses.Length;
				return 0;
			}
		}

		/// <summary>
		/// The sense at position 0 counts as the default, which is why sense order matters to
		/// GetBestLabel, GetBestLexeme and the fallback in GetLabelList.
		/// </summary>
		public Sense DefaultSense
		{
			get
			{
				if (Senses == null)
					return null;

				if (Senses.Length == 0)
					return null;

				return Senses[0];
			}
		}

		/// <summary>
		/// Returns the first sense, in array order, whose IsViable is true, or null if none is, so
		/// it can differ from DefaultSense.
		/// </summary>
		public Sense DefaultViableSense
		{
			get
			{
				if (SenseCount == 0)
					return null;

				foreach (Sense sense in Senses)
				{
					if (sense.IsViable)
						return sense;
				}

				return null;
			}
		}

		public bool HasAnyLibraryTag
		{
			get
			{
				return HasTagClass("Library");
			}
		}

		public Sense[] Senses { get; set; }

		public string[] SearchLabels { get; set; }

		public SearchResult BestResult { get; set; }

		public Symbol(int id)
		{
			ID = id;
		}

		/// <summary>
		/// An index at or past the end gives null instead of an exception.
		/// </summary>
		public Sense GetSense(int index)
		{
			if (Senses == null)
				return null;

			if (index >= Senses.Length)
				return null;

			return Senses[index];
		}

		/// <summary>
		/// Adds the sense at the end of Senses, unless a sense with the same ID is already present;
		/// that slot is then overwritten with the new object. For example, adding a loaded Sense 7
		/// over a placeholder Sense 7 keeps one entry at the same position. A null sense does
		/// nothing.
		/// </summary>
		public void AddSense(Sense sense, bool ensureReciprocity)
		{
			if (sense == null)
				return;

			// The back link on the sense is made before the ID check, so it is set up even when
			// the call ends by replacing an existing entry.
			if (ensureReciprocity)
			{
				if (!sense.HasSymbol(this))
					sense.AddSymbol(this, false);
			}

			if (ReplaceSenseByID(sense))
				return;

			if (Senses == null)
				Senses = new Sense[1];
			else
			{
				// The array grows by exactly one per call, and the old entries are copied so their
				// order is kept.
				Sense[] currentSenses = Senses;
				Senses = new Sense[currentSenses.Length + 1];
				Array.Copy(currentSenses, Senses, currentSenses.Length);
			}

			Senses[Senses.Length - 1] = sense;
		}

		/// <summary>
		/// Orders symbols by ID alone, for example 12 before 40; SymbolBoss relies on this for
		/// Sort, BinarySearch and HighestID.
		/// </summary>
		public int CompareTo(Symbol symbol)
		{
			if (ID < symbol.ID)
				return -1;
			if (ID > symbol.ID)
				return 1;
			return 0;
		}

		/// <summary>
		/// Writes one Symbol element: the common token data, then a Senses attribute of
		/// comma-joined IDs, then an optional Tags child. The Senses attribute has to come before
		/// the Tags element, because XmlWriter cannot add attributes once element content has
		/// started.
		/// </summary>
		public void SaveToXML(XmlWriter xw)
		{
			xw.WriteStartElement("Symbol");
			SaveCommonToXML(xw);
			if (SenseCount > 0)
			{
				// With SaveFlaggedOnly, only flagged senses are listed, and the attribute is left
				// out when none is flagged. For example, senses 5, 12 and 40 with only 12 and 40
				// flagged give "12,40".
				if (SaveFlaggedOnly)
				{
					string xml = null;
					foreach (Sense sense in Senses)
					{
						if (sense.IsFlagged)
						{
							if (xml == null)
								xml = sense.ID.ToString();
							else
								xml = string.Format("{0},{1}", xml, sense.ID);
						}
					}
					if (xml != null)
						xw.WriteAttributeString("Senses", xml.ToString());
				}
				else
				{
					// Starting from the first ID and appending ",id" for each later one gives, for
					// example, "5,12,40"; the SenseCount check above makes Senses[0] safe to read.
					int id = Senses[0].ID;
					string xml = id.ToString();
					for (int senseIndex = 1; senseIndex < Senses.Length; senseIndex++)
						xml = string.Format("{0},{1}", xml, Senses[senseIndex].ID);

					xw.WriteAttributeString("Senses", xml.ToString());
				}
			}
			if (TagCount > 0)
			{
				xw.WriteStartElement("Tags");
				TagBoss.SaveTagsToXML(xw, Tags);
				xw.WriteEndElement();
			}
			xw.WriteEndElement();
		}

		/// <summary>
		/// Reads a Symbol element, with the reader placed on its start tag, up to its end tag.
		/// Senses can come from a comma-separated Senses attribute, from Sense child elements with
		/// an ID attribute, or from both, and they are kept in that order. Without a LocalSenseBoss
		/// each ID becomes a placeholder Sense; with one, IDs it cannot find are dropped.
		/// </summary>
		public static Symbol LoadFromXML(XmlTextReader xr)
		{
			// ID starts at 0 and is set from the ID attribute, so the error message below shows 0
			// if reading failed before that attribute.
			Symbol symbol = new Symbol(0);
			try
			{
				List<Sense> senses = new List<Sense>();

				while (xr.MoveToNextAttribute())
				{
					string name = xr.Name;

					switch (name)
					{
						case "ID":
							symbol.ID = Convert.ToInt32(xr.Value);
							break;
						case "Label":
							symbol.SafetyLabel = xr.Value;
							break;
						case "Flags":
							symbol.Flags |= (TokenFlagsEnum)Convert.ToUInt32(xr.Value);
							break;
						case "Senses":
							string[] senseIDs = xr.Value.Split(new char[] { ',' });
							foreach (string senseID in senseIDs)
							{
								Sense sense;
								if (LocalSenseBoss == null)
								{
									sense = new Sense(Convert.ToInt32(senseID));
									sense.IsPlaceholder = true;
								}
								else
									sense = LocalSenseBoss.GetSense(Convert.ToInt32(senseID));
								if (sense != null)
									senses.Add(sense);
							}
							break;
					}
				}

				// Moving back from the attributes to the element makes IsEmptyElement report on
				// the Symbol itself. A self-closing Symbol has no children and no end tag, so
				// reading on would run into the next element.
				xr.MoveToElement();
				bool nodeComplete = xr.IsEmptyElement;
				Tag[] libraryTags = null;

				// The first EndElement node read here ends the loop and is taken as the Symbol's
				// end tag.
				while (!nodeComplete && xr.Read())
				{
					switch (xr.NodeType)
					{
						case XmlNodeType.Element:
							switch (xr.Name)
							{
								case "LibraryTags":
									// Library tags are held apart and merged after the loop, so
									// they end up after the generic tags whatever their order in
									// the file.
									libraryTags = TagBoss.Instance.LoadTagsFromXML(xr, TagTypeEnum.Library);
									break;
								case "GenericTags":
								case "Tags":
									symbol.Tags = TagBoss.Instance.LoadTagsFromXML(xr, TagTypeEnum.Generic);
									break;
								case "Sense":
									while (xr.MoveToNextAttribute())
									{
										string name = xr.Name;

										switch (name)
										{
											case "ID":
												if (LocalSenseBoss == null)
												{
													Sense placeHolder = new Sense(Convert.ToInt32(xr.Value));
													placeHolder.IsPlaceholder = true;
													senses.Add(placeHolder);
												}
												else
												{
													Sense sense = LocalSenseBoss.GetSense(Convert.ToInt32(xr.Value));
													if (sense != null)
													{
														senses.Add(sense);
													}
												}
												break;
										}
									}
									break;
							}
							break;
						case XmlNodeType.EndElement:
							nodeComplete = true;
							break;
					}
				}

				// Library tags are appended after any generic tags; for example, generic [a, b]
				// plus library [c] gives [a, b, c].
				if (libraryTags != null && libraryTags.Length > 0)
				{
					if (symbol.Tags == null)
						symbol.Tags = libraryTags;
					else
					{
						List<Tag> tempTagList = new List<Tag>(symbol.Tags);
						tempTagList.AddRange(libraryTags);
						symbol.Tags = tempTagList.ToArray();
					}
				}

				// Senses stays null when no ID was kept, which keeps the null-for-none convention.
				if (senses.Count > 0)
					symbol.Senses = senses.ToArray();
			}
			catch
			{
				// Any failure while reading shows the symbol ID and the XML line number, then
				// throws a new exception, so the caller's load stops.
				MessageBox.Show(string.Format("Symbol: {0}\r\nXML Line: {1}", symbol.ID, xr.LineNumber));
				throw new Exception();
			}
			return symbol;
		}

		/// <summary>
		/// The binary layout is the common token fields, a 16-bit sense count, one 32-bit ID per
		/// sense written, then the tags. The count is limited to what an Int16 holds, which is
		/// 32767.
		/// </summary>
		public void SaveToBinary(BinaryWriter bw, int version)
		{
			SaveCommonToBinary(bw, version);
			int senseCount = SenseCount;
			// In flagged-only mode the count is recomputed as the number of flagged senses, so it
			// matches the IDs the loop below writes; LoadFromBinary reads exactly that many.
			if (SaveFlaggedOnly && senseCount > 0)
			{
				senseCount = 0;
				foreach (Sense sense in Senses)
				{
					if (sense.IsFlagged)
						senseCount++;
				}
			}

			bw.Write((Int16)senseCount);
			if (senseCount > 0)
			{
				foreach (Sense sense in Senses)
				{
					if (SaveFlaggedOnly == false || sense.IsFlagged)
					{
						bw.Write(sense.ID);
					}
				}
			}
			TagBoss.SaveTagsToBinary(bw, version, Tags);

		}

		/// <summary>
		/// Reads the layout that SaveToBinary writes. A zero count leaves Senses as it was, which
		/// is null for the fresh Symbol that SymbolBoss creates for each record.
		/// </summary>
		public void LoadFromBinary(BinaryReader br, int version)
		{
			LoadCommonFromBinary(br, version);
			int senseCount = br.ReadInt16();
			if (senseCount > 0)
			{
				Senses = new Sense[senseCount];
				for (int senseIndex = 0; senseIndex < senseCount; senseIndex++)
				{
					int senseID = br.ReadInt32();
					if (LocalSenseBoss == null)
					{
						Senses[senseIndex] = new Sense(senseID);
						Senses[senseIndex].IsPlaceholder = true;
					}
					else
					{
						// An ID the sense manager does not know leaves a null slot in Senses here,
						// which is removed after the loop, as XML loading drops such IDs.
						Senses[senseIndex] = LocalSenseBoss.GetSense(senseID);
					}
				}
				Senses = Array.FindAll(Senses, sense => sense != null);
				// If every ID was unknown, the empty array becomes null so the null-for-none
				// convention holds.
				if (Senses.Length == 0)
					Senses = null;
			}
			// Files before version 5 hold two tag blocks, library first and then generic, and the
			// library tags are merged last, as in XML loading. Version 5 and later files hold one
			// block.
			if (version < 5)
			{
				Tag[] libraryTags = TagBoss.Instance.LoadTagsFromBinary(br, version);
				Tags = TagBoss.Instance.LoadTagsFromBinary(br, version);
				if (Tags == null)
					Tags = libraryTags;
				else if (libraryTags != null)
				{
					List<Tag> tempTagList = new List<Tag>(Tags);
					tempTagList.AddRange(libraryTags);
					Tags = tempTagList.ToArray();
				}
			}
			else
			{
				Tags = TagBoss.Instance.LoadTagsFromBinary(br, version);
			}
		}

		/// <summary>
		/// Gives the ID padded to five digits, two spaces and the safety label; for example, 42 and
		/// "cat" give "00042  cat". Longer IDs print in full.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0:00000}  {1}", ID, SafetyLabel);
		}
		/// <summary>
		/// Merges another symbol into this one: token data through ImportNewTokenInfo, then senses.
		/// When this symbol has no senses it takes the other's array itself. Otherwise the other's
		/// senses are appended in their order, skipping any that List.Contains already finds.
		/// </summary>
		public void ImportNewSymbolInfo(Symbol symbol, List<Tag> tagExclusionList, List<Tag> tagInclusionList)
		{
			ImportNewTokenInfo(symbol, tagExclusionList, tagInclusionList);
			if (symbol.Senses != null)
			{
				if (Senses == null)
					Senses = symbol.Senses;
				else
				{
					List<Sense> tempSenseList = new List<Sense>(Senses);
					foreach (Sense sense in symbol.Senses)
					{
						if (!tempSenseList.Contains(sense))
							tempSenseList.Add(sense);
					}
					Senses = tempSenseList.ToArray();
				}
			}
		}

		/// <summary>
		/// Removes the first matching entry, and an empty result becomes null. With
		/// ensureReciprocity, the sense's Symbols array is edited directly in the same way to drop
		/// this symbol.
		/// </summary>
		public void RemoveSense(Sense sense, bool ensureReciprocity)
		{
			if (Senses != null)
			{
				if (Senses.Length > 0)
				{
					List<Sense> senseList = new List<Sense>(Senses);
					senseList.Remove(sense);
					if (senseList.Count == 0)
						Senses = null;
					else
						Senses = senseList.ToArray();
				}
			}
			if (ensureReciprocity && sense.Symbols != null)
			{
				if (sense.Symbols.Length > 0)
				{
					List<Symbol> symbolList = new List<Symbol>(sense.Symbols);
					symbolList.Remove(this);
					if (symbolList.Count == 0)
						sense.Symbols = null;
					else
						sense.Symbols = symbolList.ToArray();
				}
			}
		}

		/// <summary>
		/// Overwrites the first entry whose ID equals the target's with the target object and
		/// returns true. It returns false when no entry matches or there are no senses.
		/// </summary>
		public bool ReplaceSenseByID(Sense targetSense)
		{
			if (SenseCount == 0)
				return false;
			for (int index = 0; index < Senses.Length; index++)
			{
				if (Senses[index].ID == targetSense.ID)
				{
					Senses[index] = targetSense;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Compares object references, so a placeholder with the same ID does not match;
		/// HasSenseByID compares IDs instead.
		/// </summary>
		public bool HasSense(Sense targetSense)
		{
			if (SenseCount == 0)
				return false;

			foreach (Sense sense in Senses)
			{
				if (sense == targetSense)
					return true;
			}

			return false;
		}

		public bool HasSenseByID(int targetSenseID)
		{
			if (SenseCount == 0)
				return false;

			foreach (Sense sense in Senses)
			{
				if (sense.ID == targetSenseID)
					return true;
			}

			return false;
		}

		/// <summary>
		/// The copy has the same ID and token data, but its senses are new placeholders that carry
		/// only the IDs, and they stay placeholders until resolved, as
		/// SymbolBoss.ResolvePlaceholders does.
		/// </summary>
		public Symbol MakeCopy()
		{
			Symbol symbol = new Symbol(ID);
			symbol.CopyFromSymbol(this, true);

			return symbol;
		}

		/// <summary>
		/// Copies the token data, then either clears Senses or fills it with fresh placeholder
		/// Senses built from the source IDs; the source's Sense objects are not shared.
		/// </summary>
		public void CopyFromSymbol(Symbol sourceSymbol, bool copySenses)
		{
			Symbol targetSymbol = this;
			targetSymbol.CopyFromToken(sourceSymbol);
			if (sourceSymbol.SenseCount == 0 || copySenses == false)
			{
				targetSymbol.Senses = null;
				return;
			}

			targetSymbol.Senses = new Sense[sourceSymbol.Senses.Length];
			for (int index = 0; index < sourceSymbol.Senses.Length; index++)
			{
				targetSymbol.Senses[index] = new Sense(sourceSymbol.Senses[index].ID);
				targetSymbol.Senses[index].IsPlaceholder = true;
			}
		}

		public string GetSenseLabels(string separator, string isoLanguageName)
		{
			return GetSenseLabels(separator, SenseLabelSortEnum.UseSenseOrder, isoLanguageName);
		}

		public string GetSenseLabels(string separator)
		{
			return GetSenseLabels(separator, SenseLabelSortEnum.UseSenseOrder, CultureBoss.ActiveLanguage.ISOName);
		}

		public string GetSenseLabels(string separator, SenseLabelSortEnum senseLabelSortType)
		{
			return GetSenseLabels(separator, senseLabelSortType, CultureBoss.ActiveLanguage.ISOName);
		}

		/// <summary>
		/// Joins the amalgamated labels with the separator; for example, ["run", "sprint"] with ",
		/// " gives "run, sprint", and no labels give an empty string. The shorter overloads fill in
		/// sense order and the active language.
		/// </summary>
		public string GetSenseLabels(string separator, SenseLabelSortEnum senseLabelSortType, string isoLanguageName)
		{
			string list = "";
			List<string> amalgamatedList = GetAmalgamatedLabelList(senseLabelSortType, isoLanguageName);
			foreach (string label in amalgamatedList)
			{
				if (list.Length == 0)
					list = label;
				else
					list = string.Format("{0}{1}{2}", list, separator, label);
			}
			return list;
		}

		/// <summary>
		/// Fills SearchLabels from the token's own labels for the language, lowered when makeLower
		/// is set, and sets HasCapital if any label had upper-case letters. For example, "Paris"
		/// lowers to "paris", which differs from the original, so HasCapital becomes true. With no
		/// labels, SearchLabels is null and false is returned. SymbolBoss uses HasCapital to lower
		/// its dictionary keys when labels are kept as they are.
		/// </summary>
		public bool SetSearchLabels(string isoLanguageName, bool makeLower)
		{
			HasCapital = false;
			List<string> labelList = GetLabelList(isoLanguageName);
			if (labelList.Count > 0)
			{
				if (makeLower)
				{
					SearchLabels = new string[labelList.Count];
					for (int index = 0; index < labelList.Count; index++)
					{
						SearchLabels[index] = labelList[index].ToLower();
						if (string.CompareOrdinal(SearchLabels[index], labelList[index]) != 0)
							HasCapital = true;
					}
				}
				else
				{
					SearchLabels = labelList.ToArray();
					foreach (string label in labelList)
					{
						if (string.CompareOrdinal(label, label.ToLower()) != 0)
						{
							HasCapital = true;
							break;
						}
					}
				}
				return true;
			}
			SearchLabels = null;
			return false;
		}

		public List<string> GetAmalgamatedLabelList()
		{
			return GetAmalgamatedLabelList(SenseLabelSortEnum.UseSenseOrder, CultureBoss.ActiveLanguage.ISOName);
		}

		public List<string> GetAmalgamatedLabelList(SenseLabelSortEnum senseLabelSortType)
		{
			return GetAmalgamatedLabelList(senseLabelSortType, CultureBoss.ActiveLanguage.ISOName);
		}

		/// <summary>
		/// Gathers each sense's labels in sense order, keeping only the first occurrence of each,
		/// then reorders them according to the sort type.
		/// </summary>
		public List<string> GetAmalgamatedLabelList(SenseLabelSortEnum senseLabelSortType, string isoLanguageName)
		{
			List<string> labelList = new List<string>();
			if (SenseCount == 0)
				return labelList;

			foreach (Sense sense in Senses)
			{
				foreach (string label in sense.GetLabelList(isoLanguageName))
				{
					if (!labelList.Contains(label))
						labelList.Add(label);
				}
			}
			// Legacy order puts first the token's own labels that also occur among the sense
			// labels, in the token's order, then the rest. For example, sense labels [a, b, c]
			// with own labels [c, x] give [c, a, b]. Without own labels, the safety label is moved
			// to the front if it is present and not already first.
			if (senseLabelSortType == SenseLabelSortEnum.UseLegacyInfo)
			{
				List<string> tempLabelList = new List<string>();

				List<string> legacyStringList = GetLabelList(isoLanguageName);
				if (legacyStringList.Count > 0)
				{
					foreach (string legacyString in legacyStringList)
					{
						if (labelList.Contains(legacyString))
							tempLabelList.Add(legacyString);
					}
				}
				else
				{
					if (labelList.Contains(SafetyLabel))
					{
						if (labelList[0] != SafetyLabel)
						{
							tempLabelList.Add(SafetyLabel);
						}
					}
				}

				if (tempLabelList.Count > 0)
				{
					foreach (string label in labelList)
					{
						if (!tempLabelList.Contains(label))
							tempLabelList.Add(label);
					}
					labelList = tempLabelList;
				}
			}
			else if (senseLabelSortType == SenseLabelSortEnum.UseAlphabetic)
			{
				// The ordinal sort compares character codes, so upper case comes before lower
				// case; for example, "Zed" sorts before "apple".
				labelList.Sort(delegate(string s1, string s2) { return string.CompareOrdinal(s1, s2); });
			}

			return labelList;
		}

		public List<Tag> GetAmalgamatedTagList(string compositeName)
		{
			return GetAmalgamatedTagList(TagBoss.Instance.GetTagClass(compositeName));
		}

		public List<Tag> GetAmalgamatedTagList(TagClass tagClass)
		{
			// The Sense array is passed as Token[] to the overload that takes a token array, which
			// array covariance allows.
			Token[] senses = Senses;
			return GetAmalgamatedTagList(senses, tagClass);
		}

		public List<Tag> GetAmalgamatedCategoryList()
		{
			return GetAmalgamatedTagList(TagBoss.Instance.CategoryTagClass);
		}

		public List<Tag> GetAmalgamatedPOSList()
		{
			return GetAmalgamatedTagList(TagBoss.Instance.GetTagClass("POS"));
		}

		/// <summary>
		/// Adds each tag from the tag dictionary whose class has Symbol focus and whose name is
		/// "???".
		/// </summary>
		public void AddUnknownTags()
		{
			foreach (KeyValuePair<string, TagCore> pair in TagBoss.Instance.TagDictionary)
			{
				TagCore tag = pair.Value;
				if (tag.TagClass.HasFocus(TagFocusEnum.Symbol) && tag.Name == "???")
				{
					AddTag(tag);
				}
			}
		}

		public string GetBestLabel(string isoLanguageName)
		{
			return GetBestLabel(null, isoLanguageName, false);
		}

		/// <summary>
		/// For en-US, the default sense decides (the given one, otherwise the first): its default
		/// lexeme's lemma, else its first lexeme label, else its safety label. So whenever a sense
		/// exists, the token's own labels are not consulted. Otherwise the first own label for the
		/// language is returned, then SafetyLabel when allowed or for en-US, else null.
		/// </summary>
		public string GetBestLabel(Sense defaultSense, string isoLanguageName, bool allowSafetyLabel = false)
		{
			if (isoLanguageName == "en-US")
			{
				if (defaultSense == null)
					defaultSense = DefaultSense;
				if (defaultSense != null)
				{
					if (defaultSense.DefaultLexeme != null)
					{
						return defaultSense.DefaultLexeme.Lemma;
					}
					else
					{
						List<string> senseLabelList = defaultSense.GetLexemeLabelList(isoLanguageName);
						if (senseLabelList.Count > 0)
							return senseLabelList[0];
						else
							return defaultSense.SafetyLabel;
					}
				}
			}
			List<string> labelList = GetLabelList(isoLanguageName);
			if (labelList != null && labelList.Count > 0)
				return labelList[0];

			if (allowSafetyLabel || isoLanguageName == "en-US")
				return SafetyLabel;

			return null;
		}

		/// <summary>
		/// An exact ordinal match on a lemma or on any inflected form wins at once, and the first
		/// case-insensitive match is kept as a fallback. Failing both, the default sense's default
		/// lexeme is used, and an empty label goes straight to it. For example, label "Running" has
		/// no exact match against lemma "run" with form "running", so that lexeme is returned
		/// through the fallback unless a later exact match appears.
		/// </summary>
		public Lexeme GetBestLexeme(string label)
		{
			if (SenseCount == 0)
				return null;

			if (string.IsNullOrEmpty(label) && DefaultSense != null)
				return DefaultSense.DefaultLexeme;

			Lexeme alternateLexeme = null;
			foreach (Sense sense in Senses)
			{
				if (sense.LexemeCount == 0)
					continue;

				foreach (Lexeme lexeme in sense.Lexemes)
				{
					if (string.CompareOrdinal(lexeme.Lemma, label) == 0)
						return lexeme;
					if (alternateLexeme == null)
					{
						if (string.Compare(lexeme.Lemma, label, true) == 0)
							alternateLexeme = lexeme;
					}
					List<string> inflectedForms = LocalLemmaBoss.GetAllInflectedForms(lexeme.ParentParteme);
					if (inflectedForms != null && inflectedForms.Count > 0)
					{
						foreach (string inflectedForm in inflectedForms)
						{
							if (string.CompareOrdinal(inflectedForm, label) == 0)
								return lexeme;
							if (alternateLexeme == null)
							{
								if (string.Compare(inflectedForm, label, true) == 0)
									alternateLexeme = lexeme;
							}
						}
					}
				}
			}
			if (alternateLexeme != null)
				return alternateLexeme;

			return DefaultSense.DefaultLexeme;
		}

		/// <summary>
		/// Builds an ordered, duplicate-free label list. For en-US, the given sense's labels come
		/// first, then the other senses' labels when allowed or when the given sense supplied none.
		/// The token's own labels for the language follow. An empty en-US result gets one safety
		/// label, from the given sense, the default sense or the symbol, so it is never empty
		/// there; for other languages it can be.
		/// </summary>
		public List<string> GetLabelList(Sense defaultSense, string isoLanguageName, bool allowOtherSenses)
		{
			List<string> labelList = new List<string>();

			if (isoLanguageName == "en-US")
			{
				if (defaultSense != null)
					defaultSense.SupplementLabelList(labelList, isoLanguageName);

				if (labelList.Count == 0)
					allowOtherSenses = true;

				if (labelList.Count == 0)
					allowOtherSenses = true;
				if (allowOtherSenses && SenseCount > 0)
				{
					foreach (Sense sense in Senses)
					{
						if (sense != defaultSense)
							sense.SupplementLabelList(labelList, isoLanguageName);
					}
				}
			}
			List<string> supplementedLabelList = GetLabelList(isoLanguageName);
			foreach (string label in supplementedLabelList)
			{
				if (!labelList.Contains(label))
					labelList.Add(label);
			}

			if (labelList.Count == 0 && isoLanguageName == "en-US")
			{
				if (defaultSense != null)
					labelList.Add(defaultSense.SafetyLabel);
				else if (DefaultSense != null)
					labelList.Add(DefaultSense.SafetyLabel);
				else
					labelList.Add(SafetyLabel);
			}
			return labelList;
		}

		public bool HasAnyLabels(Sense defaultSense, string isoLanguageName, bool allowOtherSenses)
		{
			// For en-US this is always true, because GetLabelList then returns at least one entry.
			if (GetLabelList(defaultSense, isoLanguageName, allowOtherSenses).Count > 0)
				return true;
			return false;
		}

		public bool HasMultipleLabels(Sense defaultSense, string isoLanguageName, bool allowOtherSenses)
		{
			if (GetLabelList(defaultSense, isoLanguageName, allowOtherSenses).Count > 1)
				return true;
			return false;
		}

		/// <summary>
		/// Cycles through the labels with wrap-around; for example, [a, b, c] with "c" gives "a". A
		/// label not in the list, or fewer than two labels, returns currentLabel unchanged.
		/// </summary>
		public string GetNextLabel(string currentLabel, Sense defaultSense, string isoLanguageName, bool allowOtherSenses)
		{
			List<string> labelList = GetLabelList(defaultSense, isoLanguageName, true);
			if (labelList.Count < 2)
				return currentLabel;

			for (int labelIndex = 0; labelIndex < labelList.Count; labelIndex++)
			{
				if (String.Compare(labelList[labelIndex], currentLabel) == 0)
				{
					if (labelIndex + 1 == labelList.Count)
						return labelList[0];
					else
						return labelList[labelIndex + 1];
				}
			}

			return currentLabel;
		}

		/// <summary>
		/// Sets the flag on this symbol, each of its senses, each of their lexemes and each
		/// lexeme's parent parteme, so flagged-only saves, which check IsFlagged, keep the symbol
		/// together with its senses.
		/// </summary>
		public void FlagRelatedTokens(bool isFlagged)
		{
			IsFlagged = isFlagged;
			if (SenseCount == 0)
				return;
			foreach (Sense sense in Senses)
			{
				sense.IsFlagged = isFlagged;
				if (sense.LexemeCount == 0)
					continue;
				foreach (Lexeme lexeme in sense.Lexemes)
				{
					lexeme.IsFlagged = isFlagged;
					lexeme.ParentParteme.IsFlagged = isFlagged;
				}
			}
		}
	}
}
