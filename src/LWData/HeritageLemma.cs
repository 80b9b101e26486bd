/*
 * Holds one headword and its part-of-speech entries (partemes), and turns them into binary data,
 * XML or a marked-up display string. Persistence runs top-down. A lemma writes a version byte and
 * its headword, then each parteme, which writes its meanings and their nested submeanings in turn.
 * Load reads the same sequence and links each child back to its parent. The formatting methods
 * build a string of inline "{:...}" codes and "{{{...}}}" markers through HeritageParser, then
 * pass the whole string through ConvertMarkers once at the end, so every marker is either
 * converted or removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace PelteMex.LWData
{
    public class HeritageLemma
    {
        #region Property(ies).

        public string Headword { get; set; }

        /// <summary>
        /// Stays null until AddParteme or Load creates it, which is why code reads PartemeCount
        /// instead of touching the list directly.
        /// </summary>
        public List<HeritageParteme> PartemeList { get; set; }

        public int PartemeCount
        {
            get
            {
                if (PartemeList != null)
                    return PartemeList.Count;

                return 0;
            }
        }

        #endregion

        #region Construction / Destruction

        public HeritageLemma()
        {
        }

        public HeritageLemma(string headword)
        {
            Headword = headword;
        }

        #endregion

        #region Public interface.

        /// <summary>
        /// Creates the list on first use, so a new lemma costs no list until it gets a parteme.
        /// </summary>
        public void AddParteme(HeritageParteme parteme)
        {
            if (PartemeList == null)
                PartemeList = new List<HeritageParteme>();

            PartemeList.Add(parteme);
        }

        #endregion

        #region Persistence

        /// <summary>
        /// Layout: version byte, headword as a length-prefixed string, parteme count as one byte,
        /// then each parteme in its own layout. Load must read in exactly this order. The count is
        /// written as one byte, so lists of 0 to 255 partemes round-trip.
        /// </summary>
        public bool Save(BinaryWriter bw)
        {
            // Load passes this version down to every parteme and meaning, and it decides whether
            // their inflection blocks are present.
            bw.Write(CurrentVersion);

            bw.Write(Headword);

            //Add parteme count
            bw.Write((byte)PartemeCount);

            //Save partemes
            if (PartemeCount > 0)
            {
                foreach (HeritageParteme parteme in PartemeList)
                    parteme.Save(bw);
            }

            return true;
        }

        /// <summary>
        /// Writes a Lemma element with a Headword attribute and one Parteme child per parteme, with
        /// no version information.
        /// </summary>
        public bool SaveToXML(XmlWriter xw)
        {
            xw.WriteStartElement("Lemma");
            xw.WriteAttributeString("Headword", Headword);

            if (PartemeCount > 0)
            {
                foreach (HeritageParteme parteme in PartemeList)
                    parteme.SaveToXML(xw);
            }

            xw.WriteEndElement();

            return true;
        }

        /// <summary>
        /// Reads fields in Save's order and replaces any existing parteme list. The version byte is
        /// not checked here but is passed down, so for a version below 2 no inflection counts are
        /// read at any level.
        /// </summary>
        public bool Load(BinaryReader br)
        {
            byte version = br.ReadByte();

            Headword = br.ReadString();

            byte partemeCount = br.ReadByte();

            PartemeList = new List<HeritageParteme>(partemeCount);
            if (partemeCount > 0)
            {
                for (byte i = 0; i < partemeCount; ++i)
                {
                    HeritageParteme parteme = new HeritageParteme();
                    parteme.Load(br, version);

                    // This back link is what lets the parteme's RootLemma, and the RootParteme and
                    // RootLemma of its meanings, resolve after a load.
                    parteme.ParentLemma = this;

                    PartemeList.Add(parteme);
                }
            }

            return true;
        }

        #endregion

        #region Formatting

        /// <summary>
        /// When lemmaList is null it is built from each parteme's RootLemma, so partemeList must
        /// then be non-null and its partemes linked to their lemmas. Entry i of partemeList, when
        /// present, limits lemma i to that one parteme. Lemmas past the end of partemeList show all
        /// their partemes.
        /// </summary>
        public static string GetFormattedLemmaList(List<HeritageLemma> lemmaList, List<HeritageParteme> partemeList)
        {
            StringBuilder buffer = new StringBuilder();

            if (lemmaList == null)
            {
                lemmaList = new List<HeritageLemma>(partemeList.Count);

                foreach (HeritageParteme parteme in partemeList)
                    lemmaList.Add(parteme.RootLemma);
            }

            // Sets the base size before the first paragraph; GetHeadwordedText switches each
            // headword to 18 and back to 14.
            buffer.Append("{:ptSz=14}");

            //Produce a section the dictionary for each lemma
            for (int i = 0; i < lemmaList.Count; ++i)
            {
                HeritageLemma lemma = lemmaList[i];
                HeritageParteme targetParteme = null;

                if (partemeList != null && partemeList.Count > i)
                    targetParteme = partemeList[i];

                buffer.AppendFormat("{{:p just=left indent={0} linelead=1 paralead={1}}}", 3, 4);

                // Numbers appear only when there is more than one lemma: two lemmas with headword
                // "bank" show "bank (1)" and "bank (2)", while a single lemma shows just "bank".
                if (lemmaList.Count > 1)
                    buffer.Append(string.Format("{0} ({1})", HeritageParser.GetHeadwordedText(lemma.Headword), i + 1));
                else
                    buffer.Append(HeritageParser.GetHeadwordedText(lemma.Headword));

                buffer.Append(HeritageParser.GetPauseInducer());

                //Display only the specified target in the lemma
                if (targetParteme != null)
                    buffer.Append(GetFormattedParteme(targetParteme));
                else if (lemma.PartemeList != null)
                {
                    //Display each linked parteme in the lemma
                    foreach (HeritageParteme parteme in lemma.PartemeList)
                        buffer.Append(GetFormattedParteme(parteme));
                }
            }

            // ConvertMarkers runs once over the whole buffer, turning the bold and italic markers
            // added by the helpers into display codes and dropping any other "{{{...}}}" marker.
            return HeritageParser.ConvertMarkers(buffer.ToString());
        }

        /// <summary>
        /// Single-lemma form of GetFormattedLemmaList with no number suffix and the same rule for
        /// targetParteme.
        /// </summary>
        public static string GetFormattedLemma(HeritageLemma lemma, HeritageParteme targetParteme)
        {
            StringBuilder buffer = new StringBuilder();

            buffer.Append("{:ptSz=14}");
            buffer.AppendFormat("{{:p just=left indent={0} linelead=1 paralead={1}}}", 3, 4);
            buffer.Append(HeritageParser.GetHeadwordedText(lemma.Headword));
            buffer.Append(HeritageParser.GetPauseInducer());

            //Display only the specified target in the lemma
            if (targetParteme != null)
                buffer.Append(GetFormattedParteme(targetParteme));
            else if (lemma.PartemeList != null)
            {
                //Display each linked parteme in the lemma
                foreach (HeritageParteme parteme in lemma.PartemeList)
                    buffer.Append(GetFormattedParteme(parteme));
            }

            return HeritageParser.ConvertMarkers(buffer.ToString());
        }

        /// <summary>
        /// Does not call ConvertMarkers, so its output still holds "{{{...}}}" markers; the two
        /// lemma formatters convert them. Order of output: an optional POS paragraph, the italic
        /// label, the inflection list, then meanings numbered from 1 at indent 23 with lettered
        /// submeanings at indent 43.
        /// </summary>
        public static string GetFormattedParteme(HeritageParteme parteme)
        {
            StringBuilder buffer = new StringBuilder();

            //Element Database/Senses/Meaning/Label
            string partemeLabel = null;
            // A label is preferred; the abbreviation is shown as "(Abbreviation: X)" only when
            // there is no label.
            if (parteme.HasLabel)
                partemeLabel = parteme.Label;
            else if (parteme.HasAbbreviation)
                partemeLabel = string.Format("(Abbreviation: {0})", parteme.Abbreviation);

            if (parteme.HasCompositePOS)
            {
                buffer.AppendFormat("{{:p just=left indent={0} linelead=1 paralead={1}}}", 3, 6);
                buffer.AppendFormat(HeritageParser.GetReadablePOS(parteme.CompositePOS).ToLower());
                // A pause follows the POS when a label comes next or when there are no
                // inflections. With inflections and no label, the pause after the inflection list
                // is the only one on that line.
                if (partemeLabel != null || parteme.InflectionCount == 0)
                    buffer.Append(HeritageParser.GetPauseInducer());
            }

            if (partemeLabel != null)
            {
                buffer.Append(" ");
                buffer.Append(HeritageParser.GetItalicizedText(partemeLabel));
                buffer.Append(HeritageParser.GetPauseInducer());
            }

            if (parteme.InflectionCount > 0)
            {
                // GetAmalgamatedText needs at least one entry, which the count check guarantees;
                // inflections "went" and "gone" give " - went, gone".
                buffer.AppendFormat(" - {0}", HeritageParser.GetAmalgamatedText(parteme.InflectionList, ", "));
                buffer.Append(HeritageParser.GetPauseInducer());
            }

            int index = 1;

            foreach (HeritageMeaning meaning in parteme.MeaningList)
            {
                string meaningLabel = null;
                if (meaning.HasLabel)
                    meaningLabel = meaning.Label;
                else if (meaning.HasAbbreviation)
                    meaningLabel = string.Format("(Abbreviation: {0})", meaning.Abbreviation);

                // A meaning with submeanings gets its own numbered paragraph with its text, then
                // one lettered paragraph per submeaning passed through GetFormattedDefinition. A
                // meaning without submeanings goes through GetFormattedDefinition itself.
                if (meaning.MeaningCount > 0)
                {
                    buffer.AppendFormat("{{:p just=left indent={0} linelead=1 paralead={1}}}", 23, 6);
                    buffer.AppendFormat("{0}. ", index);

                    if (meaningLabel != null)
                    {
                        buffer.Append(HeritageParser.GetItalicizedText(meaningLabel));
                        buffer.Append(". ");
                    }

                    if (meaning.HasText)
                        buffer.Append(meaning.Text);

                    char prefixIndex = 'a';
                    foreach (HeritageMeaning submeaning in meaning.MeaningList)
                    {
                        // Compared by reference. The last submeaning gets paralead 12 instead of
                        // 6, the same value the else branch gives a meaning without submeanings.
                        if (submeaning == meaning.MeaningList[meaning.MeaningCount - 1])
                            buffer.AppendFormat("{{:p just=left indent={0} linelead=1 paralead={1}}}", 43, 12);
                        else
                            buffer.AppendFormat("{{:p just=left indent={0} linelead=1 paralead={1}}}", 43, 6);

                        // Letters run a, b, c and restart for each meaning, while the numbers keep
                        // counting across the whole parteme.
                        buffer.AppendFormat("{0}. ", prefixIndex++);

                        string submeaningLabel = null;
                        if (submeaning.HasLabel)
                            submeaningLabel = submeaning.Label;
                        else if (submeaning.HasAbbreviation)
                            submeaningLabel = string.Format("(Abbreviation: {0})", submeaning.Abbreviation);

                        if (submeaningLabel != null)
                        {
                            buffer.Append(HeritageParser.GetItalicizedText(submeaningLabel));
                            buffer.Append(". ");
                        }

                        buffer.Append(GetFormattedDefinition(submeaning));
                    }
                }
                else
                {
                    buffer.AppendFormat("{{:p just=left indent={0} linelead=1 paralead={1}}}", 23, 12);
                    buffer.AppendFormat("{0}. ", index);

                    if (meaningLabel != null)
                    {
                        buffer.Append(HeritageParser.GetItalicizedText(meaningLabel));
                        buffer.Append(". ");
                    }

                    buffer.Append(GetFormattedDefinition(meaning));
                }

                ++index;
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Appends the illustration in italics, or the quote when there is no illustration; when
        /// both exist, only the illustration is used. Unlike HeritageMeaning.GetDefinition, it uses
        /// no parent text or labels and leaves markers for the caller to convert.
        /// </summary>
        public static string GetFormattedDefinition(HeritageMeaning meaning)
        {
            bool useIllustration = true;
            bool useQuote = true;
            bool useMeaningAbbrev = false;
            bool useMeaningLabel = false;

            string definition = meaning.Text;

            if (!meaning.HasIllustration)
                useIllustration = false;

            if (!meaning.HasQuote)
                useQuote = false;

            // A trailing colon becomes a period only when nothing will be appended, so "a kind
            // of:" becomes "a kind of.".
            if (!useIllustration && !useQuote && meaning.Text.EndsWith(":"))
                definition = string.Format("{0}.", definition.Substring(0, definition.Length - 1));

            if (useIllustration)
                definition = string.Format("{0} {1}", definition, HeritageParser.GetItalicizedText(meaning.Illustration));
            else if (useQuote)
                definition = string.Format("{0} {1}", definition, meaning.Quote);

            string abbrev = null;
            if (useMeaningAbbrev)
            {
                if (meaning.HasAbbreviation)
                    abbrev = meaning.Abbreviation;

                if (abbrev == null)
                    useMeaningAbbrev = false;
            }

            string meaningLabel = null;
            if (useMeaningLabel)
            {
                if (meaning.HasLabel)
                    meaningLabel = meaning.Label;

                if (meaningLabel == null)
                    useMeaningLabel = false;
            }

            if (useMeaningAbbrev)
                definition = string.Format("{0} (Abbreviation: {1})", definition, abbrev);

            if (useMeaningLabel)
                definition = string.Format("{0} ({1})", definition, meaningLabel);

            return definition;
        }

        #endregion

        #region Attribute(s)

        public const byte CurrentVersion = 2;

        #endregion
    }
}
