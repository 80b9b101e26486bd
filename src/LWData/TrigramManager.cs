/*
 * Counts word sequences in a three-level tree. The dictionary holds first words, each node's
 * NextNodes holds the second words that followed it, and their NextNodes hold the third words.
 * AddTrigram walks and extends one path, adding one to every node on it, and the Get*Count methods
 * walk the same path and return 0 at the first missing step. Load and Save serialize every tree
 * through Trigram's recursive Load and Save.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace PelteMex.LWData {
    public class TrigramManager {
        /// <summary>
        /// Stands in for a missing first or second word at the edge of a list; it is stored like
        /// any word but left out of unigramTotal.
        /// </summary>
        private const string EmptyWord = "**empty**";

        private Dictionary<string, Trigram> trigrams;

        private bool isModified;

        // The number of (word) occurrences in the trigram database.
        private int unigramTotal;

        public bool IsModified { get { return isModified; } }
        public int UnigramTotal { get { return unigramTotal; } }
        public int Count { get { return trigrams.Count; } }

        public TrigramManager(int initSz) {
            trigrams = new Dictionary<string, Trigram>(initSz);
            isModified = false;
        }

        /// <summary>
        /// Replaces all content and rebuilds unigramTotal from the top-level counts; a duplicate
        /// first word in the stream makes Dictionary.Add throw.
        /// </summary>
        public void Load(BinaryReader br) {
            unigramTotal = 0;
            trigrams.Clear();

            int iCount = br.ReadInt32();
            for (int i = 0; i < iCount; i++) {
                var t = new Trigram();
                t.Load(br);
                // Don't add empty words to unigramTotal, since the empty word
                // is inserted on the edges of the Markov network
                if (t.Word != EmptyWord)
                    unigramTotal += t.Count;

                trigrams.Add(t.Word, t);
            }
        }

        public void Save(BinaryWriter bw) {
            var iCount = trigrams.Count;
            bw.Write(iCount);
            // Writes the node count, then each tree in dictionary enumeration order, which is the
            // layout Load reads back.
            foreach (var kv in trigrams) {
                kv.Value.Save(bw);
            }
            isModified = false;
        }

        public void Clear() {
            trigrams.Clear();
            unigramTotal = 0;
        }

        /// <summary>
        /// Example: ("the","cat","sat") on an empty manager creates the→cat→sat with each count at
        /// 1 and unigramTotal at 1; repeating the call raises all three counts to 2 and
        /// unigramTotal to 2.
        /// </summary>
        public void AddTrigram(string word1, string word2, string word3) {
            if (word1 == null && word3 == null) {
                throw new ArgumentException("Empty trigram");
            }

            bool moreWords = false;

            // word1 is null only when enterings pairs of words marking the
            // start of a list
            if (word1 == null) {
                // (null, w2, w3) records EmptyWord→w2→w3, and (null, null, w3) records
                // EmptyWord→EmptyWord→w3.
                word1 = EmptyWord;
            } else {
                moreWords = true;
            }

            // trigram doesn't already exist?
            Trigram oldTriGram;
            // A new node starts at count 1 from its constructor, so only an existing node is
            // incremented.
            if (trigrams.TryGetValue(word1, out oldTriGram) == false) {
                oldTriGram = new Trigram(word1);
                trigrams.Add(word1, oldTriGram);
            } else {
                oldTriGram.Count += 1;
            }
            isModified = true;
            if (word1 != EmptyWord)
                unigramTotal += 1;

            if (word2 == null) {
                // With a real first word and no second word, only the first word's count changes
                // and word3 is ignored.
                if (moreWords) {
                    return;
                } else {
                    // word2 is only null when entering a unigram edge
                    // transition.
                    word2 = EmptyWord;
                }
            } else {
                moreWords = true;
            }

            // Create bigram link here, recording proper sort order.
            // oldTriGram currently refers to the first word
            Trigram nextTriGram = null;
            if (oldTriGram.NextNodes == null) {
                oldTriGram.NextNodes = new List<Trigram>();
                nextTriGram = new Trigram(word2);
                oldTriGram.NextNodes.Add(nextTriGram);
            } else if ((nextTriGram = oldTriGram.FindNextNode(word2)) == null) {
                // Inserting at the binary-search position keeps NextNodes sorted by
                // string.CompareTo, which FindNextNode depends on.
                int j = oldTriGram.FindNodeInsertionPt(word2);
                nextTriGram = new Trigram(word2);
                oldTriGram.NextNodes.Insert(j, nextTriGram);
            } else {
                nextTriGram.Count += 1;
            }

            // (w1, w2, null) stops after counting the bigram.
            if (word3 == null) {
                return;
            }

            // nextTriGram now refers to the second word
            Trigram tNode = null;
            if (nextTriGram.NextNodes == null) {
                nextTriGram.NextNodes = new List<Trigram>();
                tNode = new Trigram(word3);
                nextTriGram.NextNodes.Add(tNode);
            } else if ((tNode = nextTriGram.FindNextNode(word3)) == null) {
                int k = nextTriGram.FindNodeInsertionPt(word3);
                tNode = new Trigram(word3);
                nextTriGram.NextNodes.Insert(k, tNode);
            } else {
                tNode.Count += 1;
            }
        }

        /// <summary>
        /// Returns how often word was added as a first word, or 0 if it never was.
        /// </summary>
        public int GetUnigramCount(string word) {
            Trigram trigram;
            if (!trigrams.TryGetValue(word, out trigram)) {
                return 0;
            }
            return trigram.Count;
        }

        public int GetBigramCount(string word1, string word2) {
            Trigram trigram1;
            if (!trigrams.TryGetValue(word1, out trigram1)) {
                return 0;
            }
            Trigram trigram2 = trigram1.FindNextNode(word2);
            if (trigram2 == null) {
                return 0;
            }
            return trigram2.Count;
        }

        public int GetTrigramCount(string word1, string word2, string word3) {
            Trigram trigram1;
            if (!trigrams.TryGetValue(word1, out trigram1)) {
                return 0;
            }
            Trigram trigram2 = trigram1.FindNextNode(word2);
            if (trigram2 == null) {
                return 0;
            }
            Trigram trigram3 = trigram2.FindNextNode(word3);
            if (trigram3 == null) {
                return 0;
            }
            return trigram3.Count;
        }
    }
}
