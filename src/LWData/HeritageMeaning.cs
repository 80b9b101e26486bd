/*
 * Represents one sense of a parteme: definition text, optional illustration, quote, label,
 * abbreviation and inflections, plus nested submeanings of the same type. Save and Load use a
 * fixed field order and a version-dependent inflection block, and recurse into submeanings. Load
 * links each child through ParentMeaning, while HeritageParteme.Load links top-level meanings
 * through ParentParteme. GetDefinition uses those links to flatten a meaning into one plain-text
 * line, drawing in the parent's text, abbreviation and labels, and strips formatting markers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace PelteMex.LWData
{
    public class HeritageMeaning
    {
        #region Property(ies).

        public string Label { get; set; }

        public string Abbreviation { get; set; }

        public string Text { get; set; }

        public string Illustration { get; set; }

        public string Quote { get; set; }

        public List<string> InflectionList { get; set; }

        public List<HeritageMeaning> MeaningList { get; set; }

        /// <summary>
        /// Set by HeritageParteme.Load on top-level meanings; submeanings read by this class's Load
        /// get ParentMeaning instead and leave this null.
        /// </summary>
        public HeritageParteme ParentParteme { get; set; }

        public HeritageMeaning ParentMeaning { get; set; }

        //Returns the top-most lemma available
        public HeritageLemma RootLemma
        {
            get
            {
                if (RootParteme != null)
                    return RootParteme.RootLemma;

                return null;
            }
        }

        //Returns either the root meaning of this meaning chain, or the normal parteme if not available (this cannot be null)
        public HeritageParteme RootParteme
        {
            get
            {
                // Only one level is followed. For a submeaning this is its parent meaning's
                // ParentParteme. For a meaning nested two levels deep it is the middle meaning's
                // ParentParteme, which Load leaves null.
                if (ParentMeaning != null)
                    return ParentMeaning.ParentParteme;

                return ParentParteme;
            }
        }

        //Returns the root meaning (parent meaning) if available
        public HeritageMeaning RootMeaning { get { return ParentMeaning; } }

        /// <summary>
        /// True only for text or submeanings; a label, illustration or quote alone does not count
        /// as content.
        /// </summary>
        public bool HasContent
        {
            get
            {
                if (MeaningCount > 0 || HasText)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Each Has property treats an empty string like null, which keeps results the same after a
        /// round trip, since Save writes null as "" and Load reads "" back.
        /// </summary>
        public bool HasText
        {
            get
            {
                if (!string.IsNullOrEmpty(Text))
                    return true;

                return false;
            }
        }

        public bool HasLabel
        {
            get
            {
                if (!string.IsNullOrEmpty(Label))
                    return true;

                return false;
            }
        }

        public bool HasAbbreviation
        {
            get
            {
                if (!string.IsNullOrEmpty(Abbreviation))
                    return true;

                return false;
            }
        }

        public bool HasIllustration
        {
            get
            {
                if (!string.IsNullOrEmpty(Illustration))
                    return true;

                return false;
            }
        }

        public bool HasQuote
        {
            get
            {
                if (!string.IsNullOrEmpty(Quote))
                    return true;

                return false;
            }
        }

        public int InflectionCount
        {
            get
            {
                if (InflectionList != null)
                    return InflectionList.Count;

                return 0;
            }
        }

        public int MeaningCount
        {
            get
            {
                if (MeaningList != null)
                    return MeaningList.Count;

                return 0;
            }
        }

        #endregion

        #region Public interface.

        public void AddMeaning(HeritageMeaning meaning)
        {
            if (MeaningList == null)
                MeaningList = new List<HeritageMeaning>();

            MeaningList.Add(meaning);
        }

        public void AddInflection(string inflection)
        {
            if (InflectionList == null)
                InflectionList = new List<string>();

            InflectionList.Add(inflection);
        }

        #endregion

        #region Persistence

        /// <summary>
        /// Layout: text, illustration, quote, label and abbreviation as length-prefixed strings
        /// with null written as "", then an inflection count byte and its strings, then a
        /// submeaning count byte and each submeaning in this same layout. Load must match this
        /// order, and counts of 0 to 255 round-trip.
        /// </summary>
        public bool Save(BinaryWriter bw)
        {
            bw.Write(Text == null ? "" : Text);
            bw.Write(Illustration == null ? "" : Illustration);
            bw.Write(Quote == null ? "" : Quote);

            bw.Write(Label == null ? "" : Label);
            bw.Write(Abbreviation == null ? "" : Abbreviation);

            //Save inflections
            bw.Write((byte)InflectionCount);
            if (InflectionCount > 0)
            {
                foreach (string inflection in InflectionList)
                    bw.Write(inflection);
            }

            //Save meanings
            bw.Write((byte)MeaningCount);
            if (MeaningCount > 0)
            {
                foreach (HeritageMeaning meaning in MeaningList)
                    meaning.Save(bw);
            }

            return true;
        }

        /// <summary>
        /// The flag only changes the element name. Every nested level is written with true, so only
        /// meanings directly under a parteme become Meaning elements. Empty fields are left out,
        /// unlike in the binary form.
        /// </summary>
        public bool SaveToXML(XmlWriter xw, bool isSubmeaning)
        {
            if (isSubmeaning)
                xw.WriteStartElement("Submeaning");
            else
                xw.WriteStartElement("Meaning");

            if (HasText)
                xw.WriteElementString("Text", Text);

            if (HasLabel)
                xw.WriteElementString("Label", Label);

            if (HasIllustration)
                xw.WriteElementString("Illustration", Illustration);

            if (HasQuote)
                xw.WriteElementString("Quote", Quote);

            if (HasAbbreviation)
                xw.WriteElementString("Abbreviation", Abbreviation);

            //Save inflections
            if (InflectionCount > 0)
            {
                foreach (string inflection in InflectionList)
                    xw.WriteElementString("Inflection", inflection);
            }

            if (MeaningCount > 0)
            {
                foreach (HeritageMeaning meaning in MeaningList)
                    meaning.SaveToXML(xw, true);
            }

            xw.WriteEndElement();

            return true;
        }

        /// <summary>
        /// The version comes from the enclosing lemma. Below 2 there is no inflection count byte,
        /// and reading one would shift every later field. Lists stay null when their counts are
        /// zero, matching the on-demand lists of the Add methods.
        /// </summary>
        public bool Load(BinaryReader br, byte version)
        {
            Text = br.ReadString();
            Illustration = br.ReadString();
            Quote = br.ReadString();

            Label = br.ReadString();
            Abbreviation = br.ReadString();

            if (version >= 2)
            {
                byte inflectionCount = br.ReadByte();

                if (inflectionCount > 0)
                {
                    InflectionList = new List<string>(inflectionCount);

                    for (byte i = 0; i < inflectionCount; ++i)
                        InflectionList.Add(br.ReadString());
                }
            }

            //Read meanings
            byte meaningCount = br.ReadByte();
            if (meaningCount > 0)
            {
                MeaningList = new List<HeritageMeaning>(meaningCount);

                for (byte i = 0; i < meaningCount; ++i)
                {
                    HeritageMeaning meaning = new HeritageMeaning();
                    meaning.Load(br, version);

                    // Children are linked through ParentMeaning, not ParentParteme, so their
                    // RootParteme goes through this meaning.
                    meaning.ParentMeaning = this;

                    MeaningList.Add(meaning);
                }
            }

            return true;
        }

        #endregion

        #region Formatting

        /// <summary>
        /// If the meaning has submeanings it becomes the parent and its first submeaning is
        /// defined, so the result is the parent's text followed by that submeaning's definition.
        /// The abbreviation comes from the nearest of meaning, parent meaning and parteme. Labels
        /// from all three are joined: parteme label "Informal" and meaning label "Slang" give
        /// "(Informal, Slang)".
        /// </summary>
        public static string GetDefinition(HeritageMeaning meaning)
        {
            bool useIllustration = true;
            bool useQuote = true;
            bool useMeaningAbbrev = true;
            bool useMeaningLabel = true;

            HeritageMeaning parentMeaning = meaning.ParentMeaning;

            //Retrieve the first child meaning
            if (meaning.MeaningCount > 0)
            {
                parentMeaning = meaning;
                meaning = meaning.MeaningList[0];
            }

            // RootParteme can be null for meanings built in code without links, so the
            // abbreviation and label lookups below check for it.
            HeritageParteme parentParteme = meaning.RootParteme;

            string definition = meaning.Text;

            if (!meaning.HasIllustration)
                useIllustration = false;

            if (!meaning.HasQuote)
                useQuote = false;

            // A trailing colon becomes a period only when nothing is appended, so "a kind of:"
            // becomes "a kind of.". The illustration is appended without italics here.
            if (!useIllustration && !useQuote && meaning.Text.EndsWith(":"))
                definition = string.Format("{0}.", definition.Substring(0, definition.Length - 1));

            if (useIllustration)
                definition = string.Format("{0} {1}", definition, meaning.Illustration);
            else if (useQuote)
                definition = string.Format("{0} {1}", definition, meaning.Quote);

            string abbrev = null;
            // The first abbreviation found wins, checked in order: meaning, parent meaning,
            // parteme.
            if (useMeaningAbbrev)
            {
                if (meaning.HasAbbreviation)
                    abbrev = meaning.Abbreviation;
                else if (parentMeaning != null && parentMeaning.HasAbbreviation)
                    abbrev = parentMeaning.Abbreviation;
                else if (parentParteme != null && parentParteme.HasAbbreviation)
                    abbrev = parentParteme.Abbreviation;

                if (abbrev == null)
                    useMeaningAbbrev = false;
            }

            string meaningLabel = null;
            if (useMeaningLabel)
            {
                // Labels build up in the order parteme, parent meaning, meaning, each joined with
                // ", ".
                if (parentParteme != null && parentParteme.HasLabel)
                    meaningLabel = parentParteme.Label;

                //Do not choose between the three for purposes of reading
                //Rather, use a composite whenever possible
                if (parentMeaning != null && parentMeaning.HasLabel)
                {
                    if (meaningLabel == null)
                        meaningLabel = parentMeaning.Label;
                    else
                        meaningLabel = string.Format("{0}, {1}", meaningLabel, parentMeaning.Label);
                }

                if (meaning.HasLabel)
                {
                    if (meaningLabel == null)
                        meaningLabel = meaning.Label;
                    else
                        meaningLabel = string.Format("{0}, {1}", meaningLabel, meaning.Label);
                }

                if (meaningLabel == null)
                    useMeaningLabel = false;
            }

            if (useMeaningAbbrev)
                definition = string.Format("{0} (Abbreviation: {1})", definition, abbrev);

            if (useMeaningLabel)
                definition = string.Format("{0} ({1})", definition, meaningLabel);

            // The parent text goes in front after abbreviation and label are appended: parent text
            // "Of animals:" and child "a pet" with label "Informal" give "Of animals: a pet
            // (Informal)".
            if (parentMeaning != null && parentMeaning.HasText)
                definition = string.Format("{0} {1}", parentMeaning.Text, definition);

            // The result is plain text, so every "{{{...}}}" run is removed, including italic
            // markers inside the text.
            return HeritageParser.StripMarkers(definition);
        }

        #endregion

    }
}
