/*
 * Represents one part-of-speech entry of a lemma: a composite POS string, an optional label and
 * abbreviation, inflections, and a list of HeritageMeaning. Save and Load use a fixed order with a
 * version-dependent inflection block and recurse into the meanings, and Load links each meaning
 * back through ParentParteme. The POS methods test the entry against a part of speech, and the
 * exact value "None" matches any.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace PelteMex.LWData
{
    public class HeritageParteme
    {
        #region Property(ies).

        /// <summary>
        /// May hold several internal POS names joined by '|', in the form GetReadablePOS splits.
        /// </summary>
        public string CompositePOS { get; set; }

        public string Label { get; set; }

        public string Abbreviation { get; set; }

        public List<HeritageMeaning> MeaningList { get; set; }

        public List<string> InflectionList { get; set; }

        public HeritageLemma ParentLemma { get; set; }

        public HeritageLemma RootLemma { get { return ParentLemma; } }

        public string LowerCompositePOS
        {
            get
            {
                if (!string.IsNullOrEmpty(CompositePOS))
                    return CompositePOS.ToLower();

                return CompositePOS;
            }
        }

        /// <summary>
        /// Any value containing "none" in any case counts as having no POS, so GetFormattedParteme
        /// skips the POS paragraph.
        /// </summary>
        public bool HasCompositePOS
        {
            get
            {
                if (!string.IsNullOrEmpty(CompositePOS) && CompositePOS.ToLower().Contains("none") == false)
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
        /// Layout: POS string, label and abbreviation with null written as "", an inflection count
        /// byte and its strings, then a meaning count byte and each meaning's own layout. Load must
        /// follow this order, and counts of 0 to 255 round-trip.
        /// </summary>
        public bool Save(BinaryWriter bw)
        {
            bw.Write(CompositePOS);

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

        public bool SaveToXML(XmlWriter xw)
        {
            xw.WriteStartElement("Parteme");
            xw.WriteAttributeString("CompositePOS", CompositePOS);

            if (HasLabel)
                xw.WriteElementString("Label", Label);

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
                    meaning.SaveToXML(xw, false);
            }

            xw.WriteEndElement();

            return true;
        }

        /// <summary>
        /// The version comes from the enclosing lemma; below 2 there is no inflection block, and
        /// the meaning count follows the abbreviation directly.
        /// </summary>
        public bool Load(BinaryReader br, byte version)
        {
            CompositePOS = br.ReadString();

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

                    // This link lets each meaning's RootParteme resolve, which GetDefinition needs
                    // for the parteme's label and abbreviation.
                    meaning.ParentParteme = this;

                    MeaningList.Add(meaning);
                }
            }

            return true;
        }

        #endregion

        #region POS Determination

        public bool ContainsPOS(HeritagePOSEnum pos)
        {
            return ContainsPOS(pos.ToString());
        }

        public bool MatchesPOS(HeritagePOSEnum pos)
        {
            return MatchesPOS(pos.ToString());
        }

        /// <summary>
        /// A substring test ignoring case, so "Verb" matches "TransitiveVerb|IntransitiveVerb" and
        /// "Noun" matches "ProperNoun". The exact, case-sensitive value "None" matches any POS.
        /// </summary>
        public bool ContainsPOS(string pos)
        {
            if (CompositePOS == "None")
                return true;

            return LowerCompositePOS.Contains(pos.ToLower());
        }

        /// <summary>
        /// Needs the whole string to be equal ignoring case, so "TransitiveVerb" does not match
        /// "TransitiveVerb|IntransitiveVerb".
        /// </summary>
        public bool MatchesPOS(string pos)
        {
            if (CompositePOS == "None")
                return true;

            return LowerCompositePOS == pos.ToLower();
        }

        #endregion
    }
}
