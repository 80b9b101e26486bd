using System;
using System.IO;
using System.Collections.Generic;

namespace PelteMex.LWData {
    /// <summary>
    /// One node of the count tree: a word, how often it was seen after its parent's words, and the
    /// sorted words that followed it.
    /// </summary>
    public class Trigram {
        private string word;
        private int count;
        private List<Trigram> nextNodes;

        public string Word { get { return word; } }

        public int Count {
            get { return count; }
            set { count = value; }
        }
        public List<Trigram> NextNodes {
            get { return nextNodes; }
            set { nextNodes = value; }
        }

        /// <summary>
        /// Used by Load, which fills in word and count.
        /// </summary>
        public Trigram() { }

        public Trigram(string iWord) {
            word = iWord;
            count = 1;
        }

        public void Load(BinaryReader br) {
            // Format, matching Save: word, count, child count, then each child depth-first. A
            // stream that ends early raises EndOfStreamException, an IOException, so loading stops
            // silently and leaves this node partly filled.
            try {
                word = br.ReadString();
                count = br.ReadInt32();
                int iCount = br.ReadInt32();

                if (iCount == 0) {
                    // A child count of 0 loads as null NextNodes.
                    nextNodes = null;
                } else {
                    nextNodes = new List<Trigram>(iCount);

                    for (var i = 0; i < iCount; i++) {
                        var t = new Trigram();
                        t.Load(br);
                        nextNodes.Add(t);
                    }
                }
            }
            catch (IOException) { }
        }

        public void Save(BinaryWriter bw) {
            try {
                bw.Write(word);
                bw.Write(count);
                if (nextNodes == null) {
                    // An empty list is also saved as 0, so it loads back as null.
                    bw.Write(0);
                } else {
                    bw.Write(nextNodes.Count);

                    for (var i = 0; i < nextNodes.Count; i++) {
                        nextNodes[i].Save(bw);
                    }
                }
            }
            catch (IOException) { }
        }

        public void RemoveNextNode(int idx) {
            // A missing list or an out-of-range index is ignored.
            if (nextNodes != null && idx >= 0 && idx < nextNodes.Count) {
                nextNodes.RemoveAt(idx);
            }
        }

        // Uses binary search to find the next node matching the given word.
        // Returns the node if the full word is matched.
        internal Trigram FindNextNode(string word) {
            if (nextNodes == null) {
                return null;
            }
            int bound1 = 0;
            int bound2 = nextNodes.Count - 1;

            while (bound1 <= bound2) {
                int idx = (bound1 + bound2) / 2;

                // The list must be sorted by this same culture-sensitive string.CompareTo. A list
                // in another order or built under another culture can miss words that are present.
                int result = word.CompareTo(nextNodes[idx].word);
                if (result < 0) {
                    // item is less than element to the left of it
                    bound2 = idx - 1;
                } else if (result > 0) {
                    // item is greater than element to the right of it
                    bound1 = idx + 1;
                } else {
                    // item is equal
                    return nextNodes[idx];
                }
            }
            return null;
        }

        // Returns the insertion point for a given word to insert it at the
        // present level (from using a binary search).
        //
        // If the word is already present, it returns an invalid insertion
        // point.
        internal int FindNodeInsertionPt(string word) {
            if (nextNodes == null) {
                return 0;
            }

            int bound1 = 0;
            int bound2 = nextNodes.Count - 1;
            int idx = 0;
            bool aboveCurrentIdx = false;

            while (bound1 <= bound2) {
                idx = (bound1 + bound2) / 2;

                int result = word.CompareTo(nextNodes[idx].word);
                if (result < 0) {
                    // item is less than the element to the left of it
                    bound2 = idx - 1;
                    aboveCurrentIdx = false;
                } else if (result > 0) {
                    // item is greater than the element to the right of it
                    bound1 = idx + 1;
                    aboveCurrentIdx = true;
                } else {
                    // item is equal
                    return -1;
                }
            }

            // idx is our previous index checked. It will either be less than or
            // greater than the position at which we'd like to insert the item.
            if (aboveCurrentIdx) {
                // With [b, d] and "c": b gives idx 0, above; d gives idx 1, below; the result is
                // 1. With "e", the last step is above d, so the result is 2. A non-null empty list
                // returns 0.
                return idx + 1;
            } else {
                return idx;
            }
        }
    }

    public class TrigramComparer<T> : IComparer<T> where T : Trigram {
        /// <summary>
        /// Orders by Word with the same CompareTo the binary searches use.
        /// </summary>
        public int Compare(T obj1, T obj2) {
            return obj1.Word.CompareTo(obj2.Word);
        }
    }
}
