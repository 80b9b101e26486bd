/*
 * Keeps every sense in one list sorted by ID, and keeps the links between senses, symbols, lexemes
 * and Link tags consistent as senses are added, removed, combined, loaded and saved. GetSense and
 * HighestID only work while SenseList stays sorted, so each path that adds senses either appends
 * an ID one above the last or calls Sort afterwards. Removing or combining senses rewrites the
 * Link tags held by other senses so they point at a proxy sense or are dropped. Senses load from
 * XML or from a binary stream headed by a version, a count and a keys flag. ResolvePlaceholders
 * swaps placeholder symbols and lexemes for the live objects held by LocalSymbolBoss and
 * LocalLemmaBoss.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace Charity
{
    public class SenseBoss
    {
        public static bool UseWriteSymbols = true;
        public static bool UseReadSymbols = true;
        public static bool UseWriteLexemes = true;
        public static bool UseReadLexemes = true;
        /// <summary>
        /// IDs at or above this value count as custom IDs in HighestCustomID.
        /// </summary>
        public const int LowestCustomID = 10000000;

        public List<Sense> SenseList { get; set; }
        public SymbolBoss LocalSymbolBoss { get; set; } // links from senses are resolved to these boss lists
        public LemmaBoss LocalLemmaBoss { get; set; }
        public bool HasPlaceholders { get; set; } // determines whether a sense needs to check for placeholders after a revert edit

        public int SenseCount { get { return SenseList.Count; } }

        //---------INITIALIZE-----------

        public SenseBoss()
        {
            // A large starting capacity avoids repeated regrowth while a big file loads;
            // LoadSensesFromBinary replaces the capacity with the stored count.
            SenseList = new List<Sense>(20000);
        }

        //---------ACCESS-----------

        public IEnumerator<Sense> GetEnumerator() // must use this for foreach loops
        {
            foreach (Sense sense in SenseList)
            {
                yield return sense;
            }
        }

        public Sense GetSense(int senseID)
        {
            // A probe sense carrying only the ID is searched with the list's default comparison,
            // the same one Sort uses; the result is null when no sense has that ID.
            Sense findSense = new Sense(senseID);
            int index = SenseList.BinarySearch(findSense);
            if (index < 0) return null;
            return SenseList[index];
        }

        public int HighestID
        {
            get
            {
                // The list is sorted, so the last sense holds the highest ID; an empty list gives
                // 0.
                if (SenseCount != 0) return SenseList[SenseCount - 1].ID;
                return 0;
            }
        }

        public int HighestCustomID
        {
            get
            {
                // Below the custom range the result is one under LowestCustomID: a highest ID of
                // 5000 gives 9999999, while 10000042 gives 10000042.
                if (HighestID >= SenseBoss.LowestCustomID)
                    return HighestID;
                return 9999999;
            }
        }

        public void AddSense(Sense sense)
        {
            // A negative ID means unassigned: the sense gets the last ID plus one (1 in an empty
            // list), so appending keeps the order, e.g. last ID 41 gives 42.
            if (sense.ID < 0)
            {
                if (SenseCount == 0) sense.ID = 1;
                else sense.ID = SenseList[SenseList.Count - 1].ID + 1;
                SenseList.Add(sense);
            }
            else
            {
                // An explicit ID can belong anywhere, so the list is re-sorted; a duplicate ID is
                // not rejected here.
                SenseList.Add(sense);
                SenseList.Sort();
            }
        }

        // does not reciprocate adding new sense to symbol & lexeme lists, after layer edit operations reciprocate both directions can be called (called by CipherEngine.SaveCoreFiles)
        public Sense AddSenseFromModel(Sense modelSense)
        {
            Sense sense = AddSense(); // must call this to get new sense ID
            sense.CopyFromToken(modelSense);
            if (modelSense.TagCount > 0)
                sense.CopyTagsFromToken(modelSense);
            if (modelSense.Symbols != null)
            {
                // Clone copies the array only, so the new sense shares the model's symbol objects,
                // and each symbol is then given this sense as well.
                sense.Symbols = (Symbol[])modelSense.Symbols.Clone();
                if (sense.SymbolCount > 0)
                    foreach (Symbol symbol in sense.Symbols)
                        symbol.AddSense(sense, false);
            }
            if (modelSense.LexemeCount > 0)
            {
                Lexeme modelLexeme;
                Lexeme lexeme;
                sense.Lexemes = new Lexeme[modelSense.LexemeCount];
                for (int i = 0; i < modelSense.LexemeCount; i++)
                {
                    modelLexeme = modelSense.Lexemes[i];
                    // Lexemes are not copied from the model; each one is resolved through
                    // LocalLemmaBoss by the model lexeme's lemma and part of speech, so the new
                    // sense links into this boss's own lemma lists.
                    lexeme = LocalLemmaBoss.AddLexeme(modelLexeme.Lemma, modelLexeme.ParentParteme.POS);
                    lexeme.AddSense(sense, false);
                    sense.Lexemes[i] = lexeme;
                }
            }
            return sense;
        }

        public Sense AddSense(List<Symbol> symbolList, List<Lexeme> lexemeList) // used by LexemeEditForm
        {
            // Unlike AddSenseFromModel, links are added with reverse links (true) at once; a null
            // list is skipped.
            Sense sense = AddSense();
            if (symbolList != null)
                foreach (Symbol symbol in symbolList)
                    sense.AddSymbol(symbol, true);
            if (lexemeList != null)
                foreach (Lexeme lexeme in lexemeList)
                    sense.AddLexeme(lexeme, true);
            return sense;
        }

        public Sense AddSense()
        {
            Sense sense = new Sense(-1);
            // Uses the same ID rule as AddSense(Sense): one above the last sense, or 1 when the
            // list is empty, then appends.
            if (sense.ID < 0)
            {
                if (SenseCount == 0) sense.ID = 1;
                else sense.ID = SenseList[SenseList.Count - 1].ID + 1;
                SenseList.Add(sense);
            }
            return sense;
        }

        public void RemoveSense(Sense sense) // used only by SenseEditForm, which calls IsolateTag() on all links to sense
        {
            // Remove finds the sense by a linear equality scan and touches no links or tags.
            SenseList.Remove(sense);
        }

        public void RemoveSense(Sense sense, Sense proxySense)
        {
            // Binary search finds the sense only while it is still in the list; a second call for
            // the same sense returns here with no effect.
            int index = SenseList.BinarySearch(sense);
            if (index < 0) return; // happens with multiple calls to this function:  combine then isolate tags for all superseded senses
            SenseList.RemoveAt(index);
            // After isolating the removed sense, every remaining sense's Link tags are scanned for
            // its ID; each one is pointed at the proxy, or dropped when there is no proxy.
            sense.Isolate(proxySense);
            TagClass tagClass = TagBoss.Instance.GetTagClass("Link");
            foreach (Sense otherSense in SenseList)
                foreach (Tag tag in otherSense.GetTagListFromTagClass(tagClass))
                    if (tag.LinkID == sense.ID)
                    {
                        if (proxySense != null)
                        {
                            // The temporary tag serves only to test whether the other sense
                            // already has the same link to the proxy; if so, the old tag is
                            // removed rather than retargeted, so no duplicate link is left.
                            LinkTag tempTag = new LinkTag(tag.TagCore, proxySense.ID, tag.TagRelation);
                            if (otherSense.GetTagFromExactTag(tempTag) != null)
                                otherSense.RemoveExactTag(tag);
                            else
                                tag.LinkID = proxySense.ID;
                        }
                        else
                            otherSense.RemoveExactTag(tag);
                    }
        }

        /// <summary>
        /// Gives each linked symbol a back-link to every sense that lists it, for when only the
        /// sense side of the links exists, as after a load.
        /// </summary>
        public void ReciprocateSenseToSymbolLinks()
        {
            foreach (Sense sense in SenseList)
                if (sense.SymbolCount > 0)
                    foreach (Symbol symbol in sense.Symbols)
                        symbol.AddSense(sense, false);
        }

        /// <summary>
        /// Same as the symbol pass, for lexemes.
        /// </summary>
        public void ReciprocateSenseToLexemeLinks()
        {
            foreach (Sense sense in SenseList)
                if (sense.LexemeCount > 0)
                    foreach (Lexeme lexeme in sense.Lexemes)
                        lexeme.AddSense(sense, false);
        }

        public void UpdateReferences()
        {
            // Does nothing when references are turned off in TagBoss or the list is empty.
            if (!TagBoss.UseReferences) return;
            if (SenseCount == 0) return;
            foreach (Sense sense in SenseList)
                sense.AddReferences(TagReferenceType.Sense);  // does Remove, then Add
        }

        //--------------COMBINE SENSES-------------------

        public Sense CombineSenses(List<Sense> senseList) // called by SenseEditForm.Combine_Click
        {
            // A single-item list is returned unchanged; an empty list has no element at index 0.
            if (senseList == null) return null;
            if (senseList.Count < 2) return senseList[0]; // happens when clicking combine without selecting any additional sense after initial selection was clicked twice
            // First drops Link tags between members of the group, so the merged sense is not left
            // linking to itself.
            foreach (Sense mergedSense in senseList)
                foreach (Tag tag in mergedSense.GetTagListFromTagClass(TagBoss.Instance.GetTagClass("Link")))
                    foreach (Sense refSense in senseList)
                        if (refSense.ID == tag.LinkID)
                        {
                            mergedSense.RemoveLiteralTag(tag);
                            break;
                        }
            // The first sense survives and takes in the symbols, lexemes, labels and tags of the
            // others.
            Sense retSense = senseList[0];
            for (int i = 1; i < senseList.Count; i++) // start at second sense
            {
                Sense oldSense = senseList[i];
                if (oldSense.SymbolCount > 0)
                    foreach (Symbol symbol in oldSense.Symbols)
                        retSense.AddSymbol(symbol, true); // true = add reverse link
                if (oldSense.LexemeCount > 0)
                {
                    foreach (Lexeme lexeme in new List<Lexeme>(oldSense.Lexemes)) // use copy because RemoveLexemeReference will remove from array
                    {
                        // A lexeme moves only when the surviving sense has none of the same
                        // parteme; otherwise it stays on the old sense, which is then removed.
                        if (!retSense.HasParteme(lexeme.ParentParteme))
                        {
                            oldSense.RemoveLexemeReference(lexeme);
                            lexeme.Senses = null; // oldSense isn't in this lexeme's sense list, but others might be - if this is null AddLexeme2 will give it a new array
                            retSense.AddLexeme(lexeme, true); // true = add reverse link
                        }
                    }
                }
                // Labels are passed as one tab-joined string, which is why Label tags are skipped
                // in the tag loop below.
                string labels = oldSense.GetLabels("\t");
                retSense.AddLabels(labels);
                if (oldSense.TagCount > 0)
                    foreach (Tag tag in oldSense.Tags)
                        if (tag.TagCore.TagClass != TagBoss.Instance.GetTagClass("Label")) // already dealt with
                            if (retSense.GetTagFromExactTag(tag) == null) // no dupes
                                retSense.AddTag(tag);
                // Passing retSense as the proxy redirects other senses' links. Example: combining
                // 5, 9 and 12 keeps 5, and links to 9 or 12 become links to 5.
                RemoveSense(oldSense, retSense);
            }
            return retSense;
        }

        //----------FILE IO----------

        public void SaveSensesToXML(string sensePath)
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = true;
            // The file is written as indented UTF-16 text.
            writerSettings.Encoding = Encoding.Unicode;
            XmlWriter writer = XmlWriter.Create(sensePath, writerSettings);
            writer.WriteStartElement("Senses");
            // Tag keys, when enabled, are written inside the Senses root ahead of the senses.
            if (TagBoss.UseKeysForXML)
                TagBoss.Instance.SaveKeysToXML(writer);
            // When Token.SaveFlaggedOnly is set, only flagged senses are written.
            foreach (Sense sense in SenseList)
                if (!Token.SaveFlaggedOnly || sense.IsFlagged)
                    sense.SaveToXML(writer);
            writer.WriteEndElement();
            writer.Close();
        }

        public void LoadSenses(string sensePath)
        {
            // The extension is compared in lower case; any other extension is read as binary with
            // a minimum version of 0.
            if (Path.GetExtension(sensePath).ToLower() == ".xml")
                LoadSensesFromXML(sensePath);
            else LoadSensesFromBinary(sensePath, 0);
        }

        public void LoadSensesFromXML(string sensePath)
        {
            // A missing file returns silently and leaves the list unchanged.
            if (!File.Exists(sensePath)) return;
            TagBoss.Instance.ClearKeyDictionary();
            XmlTextReader reader = new XmlTextReader(sensePath);
            // A null resolver stops the reader from fetching external DTDs or entities.
            reader.XmlResolver = null;
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    String sName = reader.Name;
                    // Senses are appended to whatever the list already holds; Lookup elements load
                    // tag keys and may appear anywhere in the file.
                    if (sName == "Sense")
                        SenseList.Add(Sense.LoadFromXML(reader));
                    else if (sName == "Lookup")
                        TagBoss.Instance.LoadKeyFromXML(reader);
                }
            }
            reader.Close();
            SenseList.TrimExcess();
            // Sorting must come before UpdateReferences and the duplicate check, which compares
            // neighbours.
            SenseList.Sort();
            UpdateReferences();
            // test to see if duplicates exist
            for (int i = 1; i < SenseList.Count; i++)
            {
                // Only the first duplicate is reported, and nothing is removed.
                if (SenseList[i].ID == SenseList[i - 1].ID)
                {
                    MessageBox.Show("Duplicate Symbol ID " + SenseList[i].ID, "Charity", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
        }

        public void SaveSensesToBinary(string sensePath, int version)
        {
            FileStream fs = File.Create(sensePath);
            BinaryWriter bw = new BinaryWriter(fs);
            SaveSensesToBinary(bw, version);
            bw.Close();
            fs.Close();
        }

        public void SaveSensesToBinary(BinaryWriter bw, int version)
        {
            // Layout: Int32 version, Int32 count, Boolean keys flag, the keys when the flag is
            // set, then each sense.
            bw.Write(version);
            bw.Write(SenseList.Count);
            bw.Write(TagBoss.UseKeysForBinary);
            if (TagBoss.UseKeysForBinary)
                TagBoss.Instance.SaveKeysToBinary(bw, version);
            foreach (Sense sense in SenseList)
                sense.SaveToBinary(bw, version);
        }

        public void SaveFlaggedSensesToBinary(BinaryWriter bw, int version)
        {
            bw.Write(version);
            // Flagged senses are counted in a first pass so the count in the header matches the
            // number written in the second.
            int count = 0;
            foreach (Sense sense in SenseList)
                if (sense.IsFlagged)
                    count++;
            bw.Write(count);
            bw.Write(TagBoss.UseKeysForBinary);
            if (TagBoss.UseKeysForBinary)
                TagBoss.Instance.SaveKeysToBinary(bw, version);
            foreach (Sense sense in SenseList)
                if (sense.IsFlagged)
                    sense.SaveToBinary(bw, version);
        }

        public void LoadSensesFromBinary(string sensePath, int minimumVersion)
        {
            FileStream fs = File.OpenRead(sensePath);
            BinaryReader br = new BinaryReader(fs);
            LoadSensesFromBinary(br, minimumVersion);
            br.Close();
            fs.Close();
        }

        public void LoadSensesFromBinary(BinaryReader br, int minimumVersion)
        {
            int version = br.ReadInt32();
            // A version below the minimum shows an error and returns before the key dictionary is
            // cleared or anything is read.
            if (version < minimumVersion)
            {
                MessageBox.Show("Symbol file version number below minimum", "Charity", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            int count = br.ReadInt32();
            bool useKeys = br.ReadBoolean();
            TagBoss.Instance.ClearKeyDictionary();
            if (useKeys)
                TagBoss.Instance.LoadKeysFromBinary(br, version);
            SenseList.Capacity = count;
            for (int i = 0; i < count; i++)
            {
                Sense sense = new Sense(0);
                sense.LoadFromBinary(br, version);
                SenseList.Add(sense);
            }
            SenseList.TrimExcess();
            // Sorting restores the ID order that GetSense and HighestID need.
            SenseList.Sort();
        }

        public void ImportSensesFromXML(string sensePath, List<Tag> tagExclusionList, List<Tag> tagInclusionList, bool onlyMarkedTokens)
        {
            // Only senses whose IDs already exist are updated; new IDs in the file are ignored,
            // and onlyMarkedTokens limits updates to marked senses.
            if (!File.Exists(sensePath)) return;
            XmlTextReader reader = new XmlTextReader(sensePath);
            reader.XmlResolver = null;
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                if (nType == XmlNodeType.Element)
                {
                    String sName = reader.Name;
                    if (sName == "Sense")
                    {
                        Sense newSense = Sense.LoadFromXML(reader);
                        Sense oldSense = GetSense(newSense.ID);
                        if (oldSense != null)
                            if (!onlyMarkedTokens || oldSense.IsMarked)
                                oldSense.ImportNewSenseInfo(newSense, tagExclusionList, tagInclusionList);
                    }
                }
            }
            reader.Close();
        }

        public void ResolvePlaceholders(bool checkMarkedOnly) // called by EditEngine.RevertForm_FormClosed & EditEngine.UndoRedo_Click
        {
            foreach (Sense sense in SenseList)
                if (!checkMarkedOnly || sense.IsMarked)
                {
                    // Each processed sense is unmarked, so a later call with checkMarkedOnly skips
                    // it.
                    sense.IsMarked = false;
                    if (sense.SymbolCount > 0)
                    {
                        int copyCount = 0;
                        for (int i = 0; i < sense.Symbols.Length; i++)
                            if (sense.Symbols[i].IsPlaceholder)
                            {
                                // A placeholder is replaced by the live symbol with the same ID,
                                // and a null result means that symbol was deleted.
                                sense.Symbols[i] = LocalSymbolBoss.GetSymbol(sense.Symbols[i].ID);
                                if (sense.Symbols[i] == null)
                                    copyCount++;
                            }
                        if (copyCount > 0) // one or more symbols were deleted
                        {
                            List<Symbol> symbolList = new List<Symbol>(sense.Symbols);
                            // Remove returns true while a null remains, so the empty loop strips
                            // every null: [A, null, B] becomes [A, B], and an all-null array
                            // becomes null.
                            do { } while (symbolList.Remove(null));
                            if (symbolList.Count == 0)
                                sense.Symbols = null;
                            else
                                sense.Symbols = symbolList.ToArray();
                        }
                    }
                    if (sense.LexemeCount > 0)
                    {
                        int copyCount = 0;
                        for (int i = 0; i < sense.Lexemes.Length; i++)
                            if (sense.Lexemes[i].IsPlaceholder)
                            {
                                // Same lookup as for symbols, through LocalLemmaBoss.
                                sense.Lexemes[i] = LocalLemmaBoss.GetLexeme(sense.Lexemes[i].ID);
                                if (sense.Lexemes[i] == null)
                                    copyCount++;
                            }
                        if (copyCount > 0) // one or more lexemes were deleted
                        {
                            List<Lexeme> lexemeList = new List<Lexeme>(sense.Lexemes);
                            do { } while (lexemeList.Remove(null));
                            if (lexemeList.Count == 0)
                                sense.Lexemes = null;
                            else
                                sense.Lexemes = lexemeList.ToArray();
                        }
                    }
                }
            HasPlaceholders = false;
        }

        public void Clear()
        {
            // Empties only the list; symbol and lexeme back-links and the TagBoss keys are left as
            // they are.
            SenseList.Clear();
        }
    }
}
