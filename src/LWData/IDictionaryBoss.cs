/*
 * Dictionary service contract. Initialize takes the paths for definitions and recordings, and
 * Close ends use. Lookups take a word plus a part of speech, and definition lookups also take a
 * heritage source. Definitions come back as one best string, a formatted string or a list of
 * string arrays, and recordings come back as an object or a byte buffer.
 */
using System;
using System.Collections.Generic;

namespace PelteMex.LWData
{
    public interface IDictionaryBoss
    {
        void Close();

        List<String[]> GetAllDefinitions(String word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos);

        String GetBestDefinition(String word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos);

        HeritageSourceEnum GetDefaultHeritageSource();

        String GetFormattedDefinitions(String word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos);

        HeritageRecording GetRecording(String word, HeritagePOSEnum pos);

        Byte[] GetRecordingBuffer(String word, HeritagePOSEnum pos);

        bool HasDefinition(String word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos);

        bool HasRecording(String word, HeritagePOSEnum pos);

        bool HasRecordings { get; }

        void Initialize(String definitionsPath, String recordingsPath);

        void UpdateDefaultHeritageSource(HeritageSourceEnum defaultHeritageSource);
    }

}
