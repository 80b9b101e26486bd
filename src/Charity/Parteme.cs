/*
 * Parteme models a word entry with a part of speech and frequency, and holds lexemes, irregular
 * forms, senses and tags. The derived properties pick defaults by scanning Lexemes in array order,
 * so SortLexemes decides which lexeme or sense wins. Lexemes and Irregulars are grown by copying
 * into a list and back, and null and empty arrays are treated alike. XML and binary loading
 * register every loaded lexeme in Token.LocalLemmaBoss.LexemeList and resolve sense IDs through
 * Token.LocalSenseBoss. Senses must therefore be loaded before partemes that refer to them.
 * LoadFromBinary reads fields in exactly the order SaveToBinary writes them.
 */
namespace Charity
{
    using PelteMex.LWData;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    public class Parteme : Lexeme
    {

    #region Properties
        /// <summary>
        /// This array may be null. Every count and default property below checks LexemeCount or
        /// HasLexemes before touching it.
        /// </summary>
        public Lexeme[] Lexemes { get; set; }
        public Irregular[] Irregulars { get; set; }

        public PartOfSpeech POS { get; set; }

        // Derived attributes for easy access:

        public bool HasLexemes
        {
            get
            {
                if (Lexemes == null || Lexemes.Length == 0)
                    return false;
                else
                    return true;
            }
        }

        public int LexemeCount
        {
            get
            {
                if (Lexemes == null)
                    return 0;
                else
                    return Lexemes.Length;
            }
        }

        public Lexeme DefaultLexeme
        {
            get
            {
                // Returns the first lexeme whether or not it is viable; DefaultViableLexeme is the
                // viability-aware variant.
                return this.LexemeCount == 0 ? null : this.Lexemes[0];
            }
        }

        public Sense DefaultLexemeSense
        {
            get
            {
                // This can still be null when the first lexeme has no default sense; later lexemes
                // are not consulted.
                return this.LexemeCount == 0 ? null : this.Lexemes[0].DefaultSense;
            }
        }

        public Lexeme DefaultViableLexeme
        {
            get
            {
                if (LexemeCount == 0)
                    return null;
                // Returns the first viable lexeme in array order, or null when none is viable.
                foreach (Lexeme l in Lexemes)
                    if (l.IsViable)
                        return l;
                return null;
            }
        }

        public Sense DefaultViableSense
        {
            get
            {
                if (LexemeCount == 0)
                    return null;
                // Lexemes that are not viable or have no senses are skipped. The result is the
                // first viable sense of the first viable lexeme that has one.
                foreach (Lexeme l in Lexemes)
                    if (l.IsViable && l.SenseCount > 0)
                        foreach (Sense s in l.Senses)
                            if (s.IsViable)
                                return s;
                return null;
            }
        }

        public Symbol DefaultSymbol
        {
            get
            {
                if (LexemeCount == 0)
                    return null;
                // Only each lexeme's default sense is examined, never its other senses. The first
                // one with a default symbol wins.
                foreach (Lexeme l in Lexemes)
                    if (l.DefaultSense != null && l.DefaultSense.DefaultSymbol != null)
                        return l.DefaultSense.DefaultSymbol;
                return null;
            }
        }

        public bool HasIrregulars
        {
            get
            {
                if (Irregulars == null || Irregulars.Length == 0)
                    return false;
                else
                    return true;
            }
        }

        public int IrregularCount
        {
            get
            {
                if (Irregulars == null)
                    return 0;
                else
                    return Irregulars.Length;
            }
        }

        // Reassignment of members for clarity to other code

        public string Word { get { return SafetyLabel; } set { SafetyLabel = value; } }


    #endregion Properties

        public Parteme(int ID)
            : base(ID)
        {
            // A Parteme is its own ParentParteme, the field that lexemes use to point at their
            // owner.
            ParentParteme = this;
        }

        public Parteme MakeCopy()
        {
            Parteme copy = new Parteme(ID);
            // The copy keeps the same ID. copySenses is passed on to the base lexeme copy.
            copy.CopyFromParteme(this, true);
            return copy;
        }

        public void CopyFromParteme(Parteme sourceParteme, bool copySenses)
        {
            Parteme targetParteme = this;

            //Do the base;
            targetParteme.CopyFromLexeme(sourceParteme, copySenses);

            // Irregulars are deep-copied through MakeCopy. When the source has none, the target's
            // existing Irregulars are left untouched.
            targetParteme.POS = sourceParteme.POS;

            // Irregulars:
            if (sourceParteme.IrregularCount > 0)
            {
                targetParteme.Irregulars = new Irregular[sourceParteme.IrregularCount];

                for (int i = 0; i < sourceParteme.IrregularCount; i++)
                    targetParteme.Irregulars[i] = sourceParteme.Irregulars[i].MakeCopy();
            }

            // The Lexemes get created as placeholders in case no senses are copied.

            if (sourceParteme.LexemeCount > 0)
            {
                // Lexemes are not copied. Each slot gets a new Lexeme holding only the source
                // lexeme's ID and marked IsPlaceholder, so callers must fill in real data later.
                // With no source lexemes, the target's Lexemes stay as they were.
                targetParteme.Lexemes = new Lexeme[sourceParteme.LexemeCount];

                for (int i = 0; i < sourceParteme.LexemeCount; i++)
                {
                    targetParteme.Lexemes[i] = new Lexeme(sourceParteme.Lexemes[i].ID);
                    targetParteme.Lexemes[i].IsPlaceholder = true;
                }
            }

            // This reasserts self-parenting after the base copy, whatever CopyFromLexeme assigned.
            ParentParteme = this;
        }

        // Adds a lexeme to the end of the list and makes it this Parteme's parent.

        public void AddLexeme(Lexeme lexeme)
        {
            if (Lexemes == null)
            {
                Lexemes = new Lexeme[1];
                Lexemes[0] = lexeme;
            }
            else
            {
                // Each add rebuilds the whole array, so adding n lexemes one by one costs O(n²)
                // copies.
                List<Lexeme> lexemeList = new List<Lexeme>(Lexemes);
                lexemeList.Add(lexeme);
                Lexemes = lexemeList.ToArray();
            }

            // The parent link is set in both branches, so GetLexemeFromSense and similar callers
            // can walk back to this entry.
            lexeme.ParentParteme = this;
        }

        // Removes a lexeme from the array. True if found and removed.
        public bool RemoveLexeme(Lexeme lexeme)
        {
            if (!HasLexemes)
                return false;
            // Only the first matching entry is removed. The removed lexeme's ParentParteme is not
            // cleared, and a removal that empties the list leaves a zero-length array rather than
            // null.
            List<Lexeme> lexemeList = new List<Lexeme>(Lexemes);
            if (lexemeList.Remove(lexeme))
            {
                Lexemes = lexemeList.ToArray();
                return true;
            }
            else
                return false;
        }

        public void AddIrregular(Irregular irregular)
        {
            // Unlike AddLexeme, no parent link is set on the irregular.
            if (Irregulars == null)
            {
                Irregulars = new Irregular[1];
                Irregulars[0] = irregular;
            }
            else
            {
                List<Irregular> irregularList = new List<Irregular>(Irregulars);
                irregularList.Add(irregular);
                Irregulars = irregularList.ToArray();
            }
        }

        public Irregular GetIrregular(string targetPOS)
        {
            if (!HasIrregulars)
                return null;
            for (int i = 0; i < Irregulars.Length; i++)
            {
                // The string comparison is ordinal and case-sensitive, and the first matching
                // irregular in array order is returned.
                if (Irregulars[i].InflectionType == targetPOS)
                    return Irregulars[i];
            }
            return null;
        }

        public List<Irregular> GetIrregularList(string targetPOS)
        {
            // With no irregulars at all this returns null. With irregulars but no matches it
            // returns an empty list, so callers must handle both.
            if (!HasIrregulars)
                return null;
            List<Irregular> irregularList = new List<Irregular>();
            foreach (Irregular i in Irregulars)
            {
                if (i.InflectionType == targetPOS)
                    irregularList.Add(i);
            }
            return irregularList;
        }


        public void SaveToXML(XmlWriter xw)
        {
            xw.WriteStartElement("Parteme");

            SaveCommonToXML(xw);

            // Count is omitted when Frequency is 1. On load, a missing Count leaves Frequency as
            // the constructor set it.
            if (Frequency != 1)
                xw.WriteAttributeString("Count", Frequency.ToString());

            // The POS name written here is read back by Enum.Parse in LoadFromXML.
            xw.WriteAttributeString("POS", POS.ToString());

            if (HasIrregulars)
                foreach (Irregular i in Irregulars)
                    i.SaveToXML(xw);

            if (HasLexemes)
                foreach (Lexeme l in Lexemes)
                    if (!Token.SaveFlaggedOnly || l.IsFlagged)
                        l.SaveToXML(xw);

            if (this.TagCount > 0)
            {
                xw.WriteStartElement("Tags");
                TagBoss.SaveTagsToXML(xw, Tags);
                xw.WriteEndElement();
            }

            xw.WriteEndElement();
        }


        static new public Parteme LoadFromXML(XmlTextReader xr)
        {

            Parteme parteme = new Parteme(0);
            // This must be captured before moving to attributes. Once the reader sits on an
            // attribute, IsEmptyElement no longer describes the Parteme element.
            bool emptyElement = xr.IsEmptyElement;
            
            try
            {
                List<Sense> senseList = new List<Sense>();
                List<Lexeme> lexemeList = new List<Lexeme>();
                List<Irregular> irregularList = new List<Irregular>();

                // Unrecognised attributes are ignored. Flags are OR-ed into whatever the
                // constructor set rather than replacing them.
                while (xr.MoveToNextAttribute())
                {
                    switch (xr.Name)
                    {
                        case "ID":
                            parteme.ID = Convert.ToInt32(xr.Value);
                            break;
                        case "Label":
                            parteme.SafetyLabel = xr.Value;
                            break;
                        case "Flags":
                            parteme.Flags |= (TokenFlagsEnum)Convert.ToUInt32(xr.Value);
                            break;
                        case "Count":
                            parteme.Frequency = Convert.ToInt32(xr.Value);
                            break;
                        case "POS":
                            parteme.POS = (PartOfSpeech)Enum.Parse(typeof(PartOfSpeech), xr.Value);
                            break;
                    }
                }

                // A self-closing element has no end tag, so the child loop is skipped. Otherwise
                // the first EndElement seen ends the loop, so each child loader must consume its
                // own content and end tag.
                bool endFound = emptyElement;
                while (!endFound && xr.Read())
                {
                    switch (xr.NodeType)
                    {
                        case XmlNodeType.Element:
                            switch (xr.Name)
                            {
                                case "Lexeme":
                                    {
                                        Lexeme lexeme = Lexeme.LoadFromXML(xr);
                                        lexeme.ParentParteme = parteme;
                                        lexemeList.Add(lexeme);
                                        // Besides being attached here, each lexeme is registered
                                        // in the shared lemma list.
                                        Token.LocalLemmaBoss.LexemeList.Add(lexeme);
                                    }
                                    break;
                                case "Irregular":
                                    {
                                        Irregular i = Irregular.LoadFromXML(xr);
                                        irregularList.Add(i);
                                    }
                                    break;
                                case "Tags":
                                    parteme.Tags = TagBoss.Instance.LoadTagsFromXML(xr, TagTypeEnum.Generic);
                                    break;
                                case "Sense":
                                    while (xr.MoveToNextAttribute())
                                    {
                                        switch (xr.Name)
                                        {
                                            case "ID":
                                                // A Sense child contributes only its ID, which must
                                                // already be known to the sense boss; unknown IDs
                                                // are silently dropped.
                                                Sense s = Token.LocalSenseBoss.GetSense(Convert.ToInt32(xr.Value));
                                                if (s != null)
                                                    senseList.Add(s);
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case XmlNodeType.EndElement:
                            endFound = true;
                            break;
                        default:
                            break;
                    }
                }

                // Each array is assigned only when something was read, so empty sections leave the
                // property as the constructor left it.
                if (irregularList.Count > 0)
                    parteme.Irregulars = irregularList.ToArray();
                if (lexemeList.Count > 0)
                    parteme.Lexemes = lexemeList.ToArray();
                if (senseList.Count > 0)
                    parteme.Senses = senseList.ToArray();
            }
            catch
            {
                // Any failure is replaced by a new Exception carrying the parteme ID and XML line.
                // The ID is 0 if the ID attribute was not reached, and the original exception is
                // not attached.
                string error = string.Format("Parteme: {0}\r\nXML Line: {1}", parteme.ID, xr.LineNumber);
                throw (new Exception(error));
            }

            return parteme;
        }

        public void SaveToBinary(BinaryWriter bw, int version)
        {

            SaveCommonToBinary(bw, version);

            // Order matters here: POS, Frequency, irregulars, lexemes, sense IDs and then tags,
            // matching LoadFromBinary. Counts are written as Int16, so the format holds at most
            // 32767 of each.
            bw.Write((UInt32)POS);
            bw.Write(Frequency);

            // Irregulars
            bw.Write((Int16)IrregularCount);
            if (HasIrregulars)
                foreach (Irregular ri in Irregulars)
                    ri.SaveToBinary(bw, version);

            // The count precedes the lexemes, so flagged lexemes are counted first. That way the
            // written count equals the number of lexemes actually written.
            int workingCount = LexemeCount;
            if (Token.SaveFlaggedOnly && workingCount > 0)
            {
                workingCount = 0;
                foreach (Lexeme l in Lexemes)
                    if (l.IsFlagged)
                        workingCount++;
            }

            bw.Write((Int16)workingCount);
            if (workingCount > 0)
                foreach (Lexeme l in Lexemes)
                    if (!Token.SaveFlaggedOnly || l.IsFlagged)
                        l.SaveToBinary(bw, version);

            // Senses are stored as IDs only and are resolved back to objects on load.
            bw.Write((Int16)SenseCount);
            if (SenseCount > 0)
                foreach (Sense s in Senses)
                    bw.Write(s.ID);

            TagBoss.SaveTagsToBinary(bw, version, Tags);
        }

        public void LoadFromBinary(BinaryReader br, int version)
        {

            LoadCommonFromBinary(br, version);

            POS = (PartOfSpeech)br.ReadUInt32();
            Frequency = br.ReadInt32();

            // Irregulars are read in the order they were written; each starts empty and is filled
            // by its own LoadFromBinary.
            int irregularCount = br.ReadInt16();
            if (irregularCount > 0)
            {
                Irregulars = new Irregular[irregularCount];
                for (int i = 0; i < irregularCount; i++)
                {
                    Irregular newIrregular = new Irregular(null, null);
                    newIrregular.LoadFromBinary(br, version);
                    Irregulars[i] = newIrregular;
                }
            }

            int lexemeCount = br.ReadInt16();
            if (lexemeCount > 0)
            {
                Lexemes = new Lexeme[lexemeCount];
                for (int i = 0; i < lexemeCount; i++)
                {
                    Lexeme newLexeme = new Lexeme(0);
                    // The parent link is set before the lexeme reads its data, and each lexeme is
                    // also registered in the shared lemma list.
                    newLexeme.ParentParteme = this;
                    newLexeme.LoadFromBinary(br, version);
                    Token.LocalLemmaBoss.LexemeList.Add(newLexeme);
                    Lexemes[i] = newLexeme;
                }
            }

            int senseCount = br.ReadInt16();
            if (senseCount > 0)
            {
                List<Sense> senseList = new List<Sense>();
                for (int i = 0; i < senseCount; i++)
                {
                    int senseId = br.ReadInt32();
                    // An unknown ID is dropped, as when loading from XML.
                    Sense s = Token.LocalSenseBoss.GetSense(senseId);
                    if (s != null)
                        senseList.Add(s);
                }
                // If every ID was unknown, Senses stays unassigned rather than becoming an empty
                // array.
                if (senseList.Count > 0)
                    Senses = senseList.ToArray();
            }

            // Tags come last, matching SaveToBinary.
            this.Tags = TagBoss.Instance.LoadTagsFromBinary(br, version);
        }


        public bool MatchesPOS(PelteMex.LWData.PartOfSpeech pos)
        {
            // This is a bitwise test: it is true when POS shares any bit with pos, so a combined
            // pos matches on any of its parts.
            return (POS & pos) > 0 ? true : false;
        }

        public int GetRawLexemeFrequency(Lexeme targetLexeme)
        {
            // Short-circuit
            if (this.LexemeCount == 1)
                return this.Frequency;

            // If we have been normalized, each lexeme will have its proper raw frequency

            if (this.IsNormalized)
            {
                // Normalized lexemes hold their own raw frequency. Zero is reported as 1, meaning
                // no frequency is known.
                if (targetLexeme.Frequency != 0)
                    return targetLexeme.Frequency;
                else
                    return 1; // Indicate we don't have a frequency. Not 0!
            }

            // Otherwise we'll have to sort it out. First, see if the rsum of the lexemes frequencies matches the total frequency.

            int freqSum = 0;
            // The lexeme frequencies are summed to check whether they already account for the
            // parteme's total.
            foreach (Lexeme l in Lexemes)
                freqSum += l.Frequency;

            // When they match, each lexeme's own frequency is used unchanged.
            if (freqSum == this.Frequency)
                return targetLexeme.Frequency; // All of them are correct

            // The total is split among lexemes with integer division. For example, with Frequency
            // 10 and lexeme frequencies 2, 3 and 0, a target of 3 gets 10 * 3 / 5 = 6. If all
            // three lexeme frequencies were 0, it would get 10 / 3 = 3.
            int adjustedLexemeFrequency;

            // If not then depending on which is lower, prepare for either a share or a partial return.

            if (freqSum == 0)
                adjustedLexemeFrequency = this.Frequency / this.LexemeCount; // Rounding error, but what the hey?
            else
                adjustedLexemeFrequency = this.Frequency * targetLexeme.Frequency / freqSum; // Rounding error, but what the hey?

            // A share truncated to 0, such as a target lexeme with frequency 0, is reported as 1
            // instead.
            if (adjustedLexemeFrequency != 0)
                return adjustedLexemeFrequency;

            // Don't go to 0. Return 1 instead to indicate we don't have a frequency for this lexeme.
            return 1;
        }

        public Lexeme GetLexemeFromSense(Sense sense)
        {
            if (LexemeCount == 0)
                return null;
            // This matches on the lexeme's DefaultSense by reference only; a sense that is not any
            // lexeme's default gives null.
            foreach (Lexeme lexeme in Lexemes)
                if (lexeme.DefaultSense == sense)
                    return lexeme;
            return null;
        }

        public bool HasLexemeByID(int localLexemeID)
        {
            if (LexemeCount == 0)
                return false;
            // This is a linear search on local lexeme IDs.
            foreach (Lexeme l in Lexemes)
                if (l.ID == localLexemeID)
                    return true;
            return false;
        }

        // Sorts the lexemes by frequency, by SymbolID, and finally by SenseID. (Stable results)

        public void SortLexemes()
        {
            if (this.LexemeCount == 0)
                return;
            // Sorts in place, so afterwards DefaultLexeme, DefaultViableLexeme and the other
            // first-match properties reflect the new order.
            Array.Sort<Lexeme>(this.Lexemes, Lexeme.CompareByFrequencyThenSymbolIDThenSenseID);
        }

    }
}
