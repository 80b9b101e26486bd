/*
 * A placeholder IDictionaryBoss that holds no dictionary data. Every lookup answers "nothing
 * found": an empty list, null strings and recordings, and false for each Has check. The default
 * heritage source is fixed at Child. Initialize, Close and UpdateDefaultHeritageSource do nothing,
 * so they can be called in any order.
 */
using System.Collections.Generic;
using Charity;

namespace PelteMex.LWData
{
    public class DummyDictionary : IDictionaryBoss
    {
        public void Close() { }

        public List<string[]> GetAllDefinitions(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            // A new empty list is returned rather than null, so callers can loop over the result
            // without a null check.
            return new List<string[]>();
        }

        public string GetBestDefinition(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            return null;
        }

        public HeritageSourceEnum GetDefaultHeritageSource()
        {
            // UpdateDefaultHeritageSource does nothing, so this value never changes.
            return HeritageSourceEnum.Child;
        }

        public string GetFormattedDefinitions(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            return null;
        }

        public HeritageRecording GetRecording(string word, HeritagePOSEnum pos)
        {
            return null;
        }

        public byte[] GetRecordingBuffer(string word, HeritagePOSEnum pos)
        {
            return null;
        }

        public bool HasDefinition(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            return false;
        }

        public bool HasRecording(string word, HeritagePOSEnum pos)
        {
            return false;
        }

        public bool HasRecordings
        {
            get { return false; }
        }

        public void Initialize(string definitionsPath, string recordingsPath)
        {
        }

        public void UpdateDefaultHeritageSource(HeritageSourceEnum defaultHeritageSource)
        {
        }
    }
}
