/*
 * Groups several HeritageLemma objects into one unit that can be written to or read from a file or
 * stream, as binary data or as indented UTF-16 XML. The binary form is a cluster version byte, a
 * four-byte lemma count, then each lemma in its own layout, which carries a separate version byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace PelteMex.LWData
{
    public class HeritageLemmaCluster
    {
        #region Property(ies).

        public List<HeritageLemma> LemmaList { get; set; }

        public int LemmaCount
        {
            get
            {
                if (LemmaList != null)
                    return LemmaList.Count;

                return 0;
            }
        }

        #endregion

        #region Public interface.

        public void AddLemma(HeritageLemma lemma)
        {
            if (LemmaList == null)
                LemmaList = new List<HeritageLemma>();

            LemmaList.Add(lemma);
        }

        /// <summary>
        /// File.Create replaces any existing file at the path.
        /// </summary>
        public void Save(string path)
        {
            FileStream fs = File.Create(path);
            BinaryWriter bw = new BinaryWriter(fs);

            Save(bw);

            bw.Close();
            fs.Close();
        }

        public void SaveToXML(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = Encoding.Unicode;

            XmlWriter xw = XmlWriter.Create(path, settings);

            SaveToXML(xw);

            xw.Close();
        }

        #endregion

        #region Persistence

        /// <summary>
        /// The lemma count goes through BinaryWriter.Write(int), four bytes, unlike the one-byte
        /// counts inside a lemma. Load reads it back with ReadInt32, so the two must stay matched.
        /// </summary>
        public bool Save(BinaryWriter bw)
        {
            bw.Write(CurrentVersion);

            //Add lemma count
            bw.Write(LemmaCount);

            //Save lemmas
            if (LemmaCount > 0)
            {
                foreach (HeritageLemma lemma in LemmaList)
                    lemma.Save(bw);
            }

            return true;
        }

        public bool SaveToXML(XmlWriter xw)
        {
            xw.WriteStartElement("LemmaCluster");

            foreach (HeritageLemma lemma in LemmaList)
                lemma.SaveToXML(xw);

            xw.WriteEndElement();

            return true;
        }

        /// <summary>
        /// The cluster version byte is consumed first so that the count read next lines up; each
        /// lemma then reads its own version byte.
        /// </summary>
        public bool Load(BinaryReader br)
        {
            byte version = br.ReadByte();

            int lemmaCount = br.ReadInt32();

            LemmaList = new List<HeritageLemma>(lemmaCount);

            for (int i = 0; i < lemmaCount; ++i)
            {
                HeritageLemma lemma = new HeritageLemma();
                lemma.Load(br);
                LemmaList.Add(lemma);
            }

            return true;
        }

        /// <summary>
        /// Returns null when the file does not exist instead of throwing; otherwise returns a
        /// cluster filled by the instance Load.
        /// </summary>
        public static HeritageLemmaCluster Load(string path)
        {
            if (!File.Exists(path))
                return null;

            HeritageLemmaCluster lemmaCluster = new HeritageLemmaCluster();

            FileStream fs = File.OpenRead(path);
            BinaryReader br = new BinaryReader(fs);

            lemmaCluster.Load(br);

            br.Close();
            fs.Close();

            return lemmaCluster;
        }

        #endregion

        #region Attribute(s)

        private const byte CurrentVersion = 1;

        #endregion

    }
}
