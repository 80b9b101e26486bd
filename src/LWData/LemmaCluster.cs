/*
 * Two DataRecord types store a HeritageLemmaCluster or a single HeritageLemma in alt stream 0 of a
 * record. Saving hands SaveSpecificAltStream a delegate that writes the object's binary form, with
 * ZipLib compression requested. Loading fetches the stream and hands it a delegate that reads the
 * object back. Each load and save returns false when the object argument is null, and each load
 * also returns false when there is no stream.
 */
using System;
using System.IO;

using DataManager;

namespace PelteMex.LWData
{
    public class LemmaClusterDataRecord :
        DataRecord
    {
        #region Attribute(s).

        private const byte _currentVersion = 1;

        private const int LEMMA_CORE_INDEX = 0;

        #endregion

        #region Public interface.

        public override int ObjectTypeID { get { return 2033; } }

        public LemmaClusterDataRecord()
            : base()
        {
        }

        public LemmaClusterDataRecord(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Returns null when the stream is missing or the load reports failure.
        /// </summary>
        public HeritageLemmaCluster LoadLemmaCluster()
        {
            HeritageLemmaCluster lemmaCluster = new HeritageLemmaCluster();
            if (LoadLemmaCluster(lemmaCluster)) return lemmaCluster;
            return null;
        }

        public bool LoadLemmaCluster(HeritageLemmaCluster lemmaCluster)
        {
            if (lemmaCluster == null) return false;

            AltStream coreBlock = GetAltStream(LEMMA_CORE_INDEX);
            if (coreBlock == null) return false;

            // The result of AltStream.Load is returned as is, and the delegate reports the result
            // of HeritageLemmaCluster.Load.
            return coreBlock.Load(delegate(BinaryReader reader, object tag)
            {
                return lemmaCluster.Load(reader);
            }, null);
        }

        public bool SaveLemmaCluster(HeritageLemmaCluster lemmaCluster)
        {
            if (lemmaCluster == null) return false;

            return SaveSpecificAltStream(LEMMA_CORE_INDEX, delegate(BinaryWriter writer, object tag)
            {
                return lemmaCluster.Save(writer);
            }, null, RecordCompressionEnum.ZipLib);
        }

        #endregion

    }

    public class LemmaDataRecord :
        DataRecord
    {
        #region Attribute(s).

        private const byte _currentVersion = 1;

        private const int LEMMA_CORE_INDEX = 0;

        #endregion

        #region Public interface.

        public override int ObjectTypeID { get { return 2032; } }

        public LemmaDataRecord()
            : base()
        {
        }

        public LemmaDataRecord(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Fills the given lemma, replacing its headword and parteme list.
        /// </summary>
        public bool LoadLemma(HeritageLemma lemma)
        {
            if (lemma == null) return false;

            AltStream coreBlock = GetAltStream(LEMMA_CORE_INDEX);
            if (coreBlock == null) return false;

            return coreBlock.Load(delegate(BinaryReader reader, object tag)
            {
                return lemma.Load(reader);
            }, null);
        }

        public bool SaveLemma(HeritageLemma lemma)
        {
            if (lemma == null) return false;

            // Uses the same stream index and compression as the cluster record; the two classes
            // differ in ObjectTypeID and in the object type they read and write.
            return SaveSpecificAltStream(LEMMA_CORE_INDEX, delegate(BinaryWriter writer, object tag)
            {
                return lemma.Save(writer);
            }, null, RecordCompressionEnum.ZipLib);
        }

        #endregion

    }
}
