/*
 * Answers dictionary queries for a word from two data managers, one for definitions and one for
 * pronunciation recordings. A definition request passes from a public method to GetRootLemmaList
 * or GetBestRootLemma, then to GetLemmaList or GetBestLemma, and then to GetLemmaCluster, which
 * fetches the cluster for the lowercased word from the folder for the chosen source. When the word
 * itself yields nothing, the root methods retry with its noun or verb roots and hand the narrowed
 * part of speech back through a ref parameter, so later filtering uses it. Initialize must run
 * before any lookup, because each manager reads its path only when it is first created.
 */
using System.Collections.Generic;
using Charity;
using DataManager;

namespace PelteMex.LWData
{
    /// <summary>
    /// Looks up dictionary definitions and recorded pronunciations. Each manager opens lazily on
    /// first use.
    /// </summary>
    public class HeritageBoss : IDictionaryBoss
    {
        #region Constant Fields

        /// <summary>
        /// Used when the setting is missing, empty or not parsable as a source name; a request for
        /// Default is first resolved through GetDefaultHeritageSource.
        /// </summary>
        public const HeritageSourceEnum DefaultHeritageSource = HeritageSourceEnum.Child;

        #endregion

        #region Private Fields

        /// <summary>
        /// Both paths are set only by Initialize and read only when the matching manager is created
        /// on first use.
        /// </summary>
        string _definitionsPath;
        string _recordingsPath;

        /// <summary>
        /// Both managers stay null until the first definition or recording lookup creates and opens
        /// them.
        /// </summary>
        DefinitionManager _definitionManager;
        RecordingManager _recordingManager;

        #endregion

        #region Public Properties

        /// <summary>
        /// True only once a recording lookup has opened the recording manager, not merely because
        /// recordings exist.
        /// </summary>
        public bool HasRecordings
        {
            get { return (_recordingManager == null) ? false : true; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Only stores the paths; no file is opened here.
        /// </summary>
        public void Initialize(string definitionsPath, string recordingsPath)
        {
            _definitionsPath = definitionsPath;
            _recordingsPath = recordingsPath;
        }


        /// <summary>
        /// Closes only the managers that were opened. The fields keep their references afterward,
        /// so HasRecordings still reports true after Close.
        /// </summary>
        public void Close()
        {
            if (_recordingManager != null)
                _recordingManager.Close();

            if (_definitionManager != null)
                _definitionManager.Close();
        }

        #endregion

        #region Private Methods - Meanings/Definitions

        /// <summary>
        /// Default is replaced by the source from settings. The lookup key is trimmed and lower-cased,
        /// so case only matters later, when comparing headwords.
        /// </summary>
        HeritageLemmaCluster GetLemmaCluster(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            // The path is read here, so changing it after the first lookup does not affect the
            // definition manager.
            if (_definitionManager == null)
            {
                _definitionManager = new DefinitionManager();
                _definitionManager.Open(_definitionsPath);
            }

            if (heritageSource == HeritageSourceEnum.Default)
                heritageSource = GetDefaultHeritageSource();

            // The source folder is found by the enum's name, so Child looks up the record named
            // "Child". The direct cast throws if that record is of some other type.
            DataManager.SortedDataFolder sdfSources = (DataManager.SortedDataFolder)_definitionManager.GetRecord(heritageSource.ToString());
            if (sdfSources == null)
                return null;

            word = word.Trim();
            string lower = word.ToLower();
            LemmaClusterDataRecord record = (LemmaClusterDataRecord)sdfSources.GetRecord(lower);
            if (record == null)
                return null;

            return record.LoadLemmaCluster();
        }

        /// <summary>
        /// Lemmas whose headword exactly matches the word, case included, come first. Other lemmas
        /// with a matching part of speech follow, and Contains keeps any lemma from appearing
        /// twice.
        /// </summary>
        List<HeritageLemma> GetLemmaList(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            List<HeritageLemma> lemmaList = new List<HeritageLemma>();

            HeritageLemmaCluster lemmaCluster = GetLemmaCluster(word, heritageSource, pos);
            if (lemmaCluster == null)
                return lemmaList;

            foreach (HeritageLemma lemma in lemmaCluster.LemmaList)
            {
                // This compares the caller's word, not the trimmed copy made inside
                // GetLemmaCluster, so exact matches depend on callers trimming first, as the
                // public methods do.
                if (lemma.Headword != word)
                    continue;

                // The break stops at the first matching parteme, so each lemma is added at most
                // once in this pass.
                foreach (HeritageParteme parteme in lemma.PartemeList)
                    if (pos == HeritagePOSEnum.Any || parteme.ContainsPOS(pos))
                    {
                        lemmaList.Add(lemma);
                        break;
                    }
            }

            // This pass also sees the exact-headword lemmas again, which is why Contains is
            // needed.
            foreach (HeritageLemma lemma in lemmaCluster.LemmaList)
            {
                foreach (HeritageParteme parteme in lemma.PartemeList)
                    if (pos == HeritagePOSEnum.Any || parteme.ContainsPOS(pos))
                    {
                        if (!lemmaList.Contains(lemma)) 
                            lemmaList.Add(lemma);
                        break;
                    }
            }

            return lemmaList;
        }

        /// <summary>
        /// Same preference as GetLemmaList, but returns only the first match, or null.
        /// </summary>
        HeritageLemma GetBestLemma(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            HeritageLemmaCluster lemmaCluster = GetLemmaCluster(word, heritageSource, pos);
            if (lemmaCluster == null)
                return null;

            foreach (HeritageLemma lemma in lemmaCluster.LemmaList)
            {
                if (lemma.Headword != word)
                    continue;

                foreach (HeritageParteme parteme in lemma.PartemeList)
                    if (pos == HeritagePOSEnum.Any || parteme.ContainsPOS(pos))
                        return lemma;
            }

            foreach (HeritageLemma lemma in lemmaCluster.LemmaList)
            {
                foreach (HeritageParteme parteme in lemma.PartemeList)
                    if (pos == HeritagePOSEnum.Any || parteme.ContainsPOS(pos))
                        return lemma;
            }

            return null;
        }

        /// <summary>
        /// When the word itself has no entry, falls back to its root forms. Only noun and verb
        /// roots are tried, and transitive or intransitive requests map to Verb.
        /// </summary>
        List<HeritageLemma> GetRootLemmaList(string word, HeritageSourceEnum heritageSource, ref HeritagePOSEnum pos)
        {
            List<HeritageLemma> lemmaList = GetLemmaList(word, heritageSource, pos);
            // Null and an empty list are treated alike; the root fallback runs for either.
            if ((lemmaList == null) || (lemmaList.Count == 0))
            {
                List<Parteme> rootList = LWDataManager.ActiveLemmaBoss.GetRootPartemeList(word, false);
                if (rootList.Count == 0)
                    return null;

                // Roots are tried in order, and the first one that yields lemmas wins. If every
                // root is skipped or yields nothing, the result is an empty list, not null, so
                // callers check both.
                foreach (Parteme root in rootList)
                {
                    HeritagePOSEnum adjustedPOS = HeritagePOSEnum.Any;
                    if (root.POS == PartOfSpeech.Noun)
                    {
                        // A noun root is skipped when the request names any other part of speech;
                        // for Any it is tried as Noun.
                        if ((pos != HeritagePOSEnum.Any) && (pos != HeritagePOSEnum.Noun))
                            continue;

                        adjustedPOS = HeritagePOSEnum.Noun;
                    }
                    else if (root.POS == PartOfSpeech.Verb)
                    {
                        // Verb, TransitiveVerb and IntransitiveVerb requests all accept a verb
                        // root, and the lookup then uses plain Verb. For example, TransitiveVerb
                        // on a word found only through its verb root comes back with pos set to
                        // Verb.
                        if ((pos != HeritagePOSEnum.Any) && (pos != HeritagePOSEnum.Verb) && (pos != HeritagePOSEnum.TransitiveVerb) && (pos != HeritagePOSEnum.IntransitiveVerb))
                            continue;

                        adjustedPOS = HeritagePOSEnum.Verb;
                    }
                    else
                        continue;

                    // The root is looked up with GetLemmaList, not this method, so the fallback
                    // goes only one level deep.
                    lemmaList = GetLemmaList(root.Lemma, heritageSource, adjustedPOS);
                    if ((lemmaList != null) && (lemmaList.Count > 0))
                    {
                        // The caller's pos is changed to the root's part of speech so that later
                        // filtering matches the lemmas found.
                        pos = adjustedPOS;
                        break;
                    }
                }
            }

            return lemmaList;
        }

        /// <summary>
        /// Same root fallback as GetRootLemmaList, but it returns a single lemma, and pos is
        /// updated through ref only when a root lemma is found.
        /// </summary>
        HeritageLemma GetBestRootLemma(string word, HeritageSourceEnum heritageSource, ref HeritagePOSEnum pos)
        {
            HeritageLemma lemma = GetBestLemma(word, heritageSource, pos);
            if (lemma == null)
            {
                List<Parteme> rootList = LWDataManager.ActiveLemmaBoss.GetRootPartemeList(word, false);
                if (rootList.Count == 0)
                    return null;

                foreach (Parteme root in rootList)
                {
                    HeritagePOSEnum adjustedPOS = HeritagePOSEnum.Any;
                    if (root.POS == PartOfSpeech.Noun)
                    {
                        if ((pos != HeritagePOSEnum.Any) && (pos != HeritagePOSEnum.Noun))
                            continue;

                        adjustedPOS = HeritagePOSEnum.Noun;
                    }
                    else if (root.POS == PartOfSpeech.Verb)
                    {
                        if ((pos != HeritagePOSEnum.Any) && (pos != HeritagePOSEnum.Verb) && (pos != HeritagePOSEnum.TransitiveVerb) && (pos != HeritagePOSEnum.IntransitiveVerb))
                            continue;

                        adjustedPOS = HeritagePOSEnum.Verb;
                    }
                    else
                        continue;

                    lemma = GetBestLemma(root.Lemma, heritageSource, adjustedPOS);
                    if (lemma != null)
                    {
                        // GetBestParteme filters the lemma's partemes with this narrowed value, so
                        // it must be written back before returning.
                        pos = adjustedPOS;
                        break;
                    }
                }
            }

            return lemma;
        }

        List<HeritageParteme> GetPartemeList(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            // pos may come back narrowed to Noun or Verb, and the loop below filters with that
            // value rather than the requested one.
            List<HeritageLemma> lemmaList = GetRootLemmaList(word, heritageSource, ref pos);
            if ((lemmaList == null) || (lemmaList.Count == 0))
                return null;

            List<HeritageParteme> categoryList = new List<HeritageParteme>();
            // Takes at most one parteme per lemma, the first that matches pos.
            foreach (HeritageLemma lemma in lemmaList)
                foreach (HeritageParteme parteme in lemma.PartemeList)
                    if ((pos == HeritagePOSEnum.Any) || parteme.ContainsPOS(pos))
                    {
                        categoryList.Add(parteme);
                        break;
                    }

            return categoryList;
        }

        HeritageParteme GetBestParteme(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            // The ref call may change pos, and the parteme filter below then uses the root's part
            // of speech.
            HeritageLemma lemma = GetBestRootLemma(word, heritageSource, ref pos);
            if (lemma == null)
                return null;

            foreach (HeritageParteme parteme in lemma.PartemeList)
                if ((pos == HeritagePOSEnum.Any) || parteme.ContainsPOS(pos))
                    return parteme;

            return null;
        }
        
        #endregion

        #region Public Methods - Meanings/Definitions

        /// <summary>
        /// Returns an empty string, not null, when nothing is found; HasDefinition relies on this.
        /// </summary>
        public string GetBestDefinition(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            word = word.Trim();

            HeritageParteme parteme = GetBestParteme(word, heritageSource, pos);
            if (parteme == null)
                return "";

            // Only the first meaning of the chosen parteme is used.
            return HeritageMeaning.GetDefinition(parteme.MeaningList[0]);
        }

        public string GetFormattedDefinitions(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            // Resolved here as well as in GetLemmaCluster, so the same source is used on every
            // call made below.
            if (heritageSource == HeritageSourceEnum.Default)
                heritageSource = GetDefaultHeritageSource();

            word = word.Trim();

            // For Any, whole lemmas are formatted; for a specific part of speech, only the
            // partemes that match it are formatted.
            if (pos == HeritagePOSEnum.Any)
            {
                List<HeritageLemma> lemmaList = GetRootLemmaList(word, heritageSource, ref pos);
                if ((lemmaList == null) || (lemmaList.Count == 0))
                    return null;

                return HeritageLemma.GetFormattedLemmaList(lemmaList, null);
            }
            else
            {
                List<HeritageParteme> categoryList = GetPartemeList(word, heritageSource, pos);
                if ((categoryList == null) || (categoryList.Count == 0))
                    return null;

                return HeritageLemma.GetFormattedLemmaList(null, categoryList);
            }
        }

        /// <summary>
        /// Never returns null: an empty list means no lemmas were found, directly or through a
        /// root.
        /// </summary>
        public List<string[]> GetAllDefinitions(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            if (heritageSource == HeritageSourceEnum.Default)
                heritageSource = GetDefaultHeritageSource();

            word = word.Trim();

            List<HeritageLemma> lemmaList = GetRootLemmaList(word, heritageSource, ref pos);
            List<string[]> definitions = new List<string[]>();

            if ((lemmaList == null) || (lemmaList.Count == 0))
                return definitions;

            // The first entry is a header pair: the headword and the part of speech that was
            // actually used, which the root fallback may have changed. The definition pairs
            // follow.
            string[] first = new string[2];
            definitions.Add(first);
            // After a root fallback this is the root's headword, not the word that was asked for.
            first[0] = lemmaList[0].Headword;
            // If the word matched directly, this keeps the requested value, such as
            // TransitiveVerb; after a verb-root fallback it is Verb.
            first[1] = pos.ToString();

            foreach (HeritageLemma lemma in lemmaList)
                foreach (HeritageParteme parteme in lemma.PartemeList)
                    if ((pos == HeritagePOSEnum.Any) || parteme.ContainsPOS(pos))
                        foreach (HeritageMeaning meaning in parteme.MeaningList)
                        {
                            // Sub-meanings are listed in place of their parent meaning, one level
                            // deep only.
                            if (meaning.MeaningCount > 0)
                            {
                                foreach (HeritageMeaning sub in meaning.MeaningList)
                                {

                                    string[] data = new string[2];
                                    definitions.Add(data);
                                    data[0] = HeritageMeaning.GetDefinition(sub);
                                    data[1] = parteme.CompositePOS;
                                }
                            }
                            else
                            {
                                string[] data = new string[2];
                                definitions.Add(data);
                                data[0] = HeritageMeaning.GetDefinition(meaning);
                                data[1] = parteme.CompositePOS;
                            }
                        }

            return definitions;
        }

        /// <summary>
        /// True only when the best parteme's first definition is a non-empty string.
        /// </summary>
        public bool HasDefinition(string word, HeritageSourceEnum heritageSource, HeritagePOSEnum pos)
        {
            string def = GetBestDefinition(word, heritageSource, pos);
            if (!string.IsNullOrEmpty(def))
                return true;

            return false;
        }

        #endregion

        #region Public Methods - Recording

        /// <summary>
        /// Opens the recording manager on first call. The lookup key is trimmed and lower-cased,
        /// but the Word comparisons below use the trimmed original casing.
        /// </summary>
        public HeritageRecording GetRecording(string word, HeritagePOSEnum pos)
        {
            // Created lazily with the path from Initialize; from then on HasRecordings reports
            // true.
            if (_recordingManager == null)
            {
                _recordingManager = new RecordingManager();
                _recordingManager.Open(_recordingsPath);
            }

            // All recordings sit in the single folder named "Sorted", keyed by the lowercased
            // word.
            DataManager.SortedDataFolder sdfWords = (DataManager.SortedDataFolder)_recordingManager.GetRecord("Sorted");
            if (sdfWords == null)
                return null;

            word = word.Trim();
            string lower = word.ToLower();
            RecordingClusterDataRecord record = (RecordingClusterDataRecord)sdfWords.GetRecord(lower);
            if (record == null)
                return null;

            HeritageRecordingCluster recordingCluster = record.LoadRecordingCluster();
            if (recordingCluster == null)
                return null;
            
            HeritageRecording recording = null;

            // Recordings without their own word take the lowercase key, so they only match a
            // lowercase word.
            foreach (HeritageRecording possible in recordingCluster.RecordingList)
                if (!possible.HasWord)
                    possible.Word = lower;

            // For Any, a single recording is taken as is. With several, an exact word match wins,
            // otherwise the first one, so Any never returns null for a non-empty cluster.
            if (pos == HeritagePOSEnum.Any)
            {
                // A lone recording is returned without checking its word.
                if (recordingCluster.RecordingCount == 1)
                    recording = recordingCluster.RecordingList[0];

                if (recordingCluster.RecordingCount > 1)
                    foreach (HeritageRecording possible in recordingCluster.RecordingList)
                        if (possible.Word == word)
                        {
                            recording = possible;
                            break;
                        }

                // For example, with two recordings and neither word equal to the trimmed input,
                // the first recording is returned.
                if (recording == null)
                    recording = recordingCluster.RecordingList[0];
            }

            // The order of these fallbacks ranks the matches: exact part of speech, then first
            // part of speech, then any part of speech, each with the word and then without it.
            if (recording == null)
                foreach (HeritageRecording possible in recordingCluster.RecordingList)
                    if (possible.MatchesPOS(pos) && (possible.Word == word))
                    {
                        recording = possible;
                        break;
                    }

            if (recording == null)
                foreach (HeritageRecording possible in recordingCluster.RecordingList)
                    if (possible.FirstContainsPOS(pos) && (possible.Word == word))
                    {
                        recording = possible;
                        break;
                    }

            if (recording == null)
                foreach (HeritageRecording possible in recordingCluster.RecordingList)
                    if (possible.ContainsPOS(pos) && (possible.Word == word))
                    {
                        recording = possible;
                        break;
                    }

            // From here the word is ignored, so a recording stored under a different casing of the
            // same key can be returned for a matching part of speech.
            if (recording == null)
                foreach (HeritageRecording possible in recordingCluster.RecordingList)
                    if (possible.MatchesPOS(pos))
                    {
                        recording = possible;
                        break;
                    }

            if (recording == null)
                foreach (HeritageRecording possible in recordingCluster.RecordingList)
                    if (possible.FirstContainsPOS(pos))
                    {
                        recording = possible;
                        break;
                    }

            if (recording == null)
                foreach (HeritageRecording possible in recordingCluster.RecordingList)
                    if (possible.ContainsPOS(pos))
                    {
                        recording = possible;
                        break;
                    }

            // Null only for a part of speech other than Any that no recording in the cluster
            // matches at any level.
            return recording;
        }

        /// <summary>
        /// Goes through GetRecording with the same ranking, and returns null when no recording is
        /// chosen.
        /// </summary>
        public byte[] GetRecordingBuffer(string word, HeritagePOSEnum pos)
        {
            HeritageRecording recording = GetRecording(word, pos);
            if (recording == null)
                return null;

            return recording.Buffer;
        }

        /// <summary>
        /// Calling this opens the recording manager as a side effect, so afterwards HasRecordings
        /// is true even if this returns false.
        /// </summary>
        public bool HasRecording(string word, HeritagePOSEnum pos)
        {
            if (GetRecording(word, pos) != null)
                return true;

            return false;
        }

        #endregion

        #region Default Source

        /// <summary>
        /// The setting is read on every call; nothing is cached.
        /// </summary>
        public HeritageSourceEnum GetDefaultHeritageSource()
        {
            string str = LWDataManager.Settings.GetString("DefaultHeritageSource");
            if (string.IsNullOrEmpty(str))
                return DefaultHeritageSource;

            // Enum.Parse is case-sensitive here; any unparsable stored value falls back to Child.
            try
            {
                return (HeritageSourceEnum)System.Enum.Parse(typeof(HeritageSourceEnum), str);
            }
            catch
            {
                return DefaultHeritageSource;
            }
        }

        /// <summary>
        /// Stores the enum name, which GetDefaultHeritageSource parses back with Enum.Parse.
        /// </summary>
        public void UpdateDefaultHeritageSource(HeritageSourceEnum defaultHeritageSource)
        {
            LWDataManager.Settings.SetString("DefaultHeritageSource", defaultHeritageSource.ToString());
        }

        #endregion
    }
}
