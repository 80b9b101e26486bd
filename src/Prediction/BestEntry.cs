/*
 * Holds one ranked candidate for Best: an ID, its probability and, optionally, the LexItem it
 * stands for. ID and Item are stored separately, so an entry can exist by ID alone and have its
 * item resolved later through a lexicon, including the static one shared by every entry.
 */
using System;

namespace PelteMex.Prediction
{
    public class BestEntry
    {
        protected double _probability;
        protected int _id;
        /// <summary>
        /// May be null, in which case Best.GetItem and ToString resolve the item from a lexicon by
        /// ID.
        /// </summary>
        protected LexItem _item;

        /// <summary>
        /// One lexicon shared by all entries, used as the last fallback when an entry has no item
        /// of its own.
        /// </summary>
        protected static Lexicon _staticLexicon = null;

        #region Section: Accessors
        public LexItem Item
        {
            get
            {
                return _item;
            }
            set
            {
                _item = value;
            }
        }
        static public Lexicon StaticLexicon
        {
            get
            {
                return BestEntry._staticLexicon;
            }
            set
            {
                BestEntry._staticLexicon = value;
            }
        }
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public double Probability
        {
            get
            {
                return _probability;
            }
            set
            {
                _probability = value;
            }
        }
        #endregion

        //------------------------------------------------------------------------
        public BestEntry(LexItem item, double probability)
        {
            this.Item = item;
            // The ID is copied from the item, so item must not be null.
            this.ID = item.ID;
            this.Probability = probability;
        }
        //------------------------------------------------------------------------
        public BestEntry(int id, double probability)
        {
            this.Item = null;
            this.ID = id;
            this.Probability = probability;
        }
        //------------------------------------------------------------------------
        public BestEntry(BestEntry bestEntry)
        {
            this.ID = bestEntry.ID;
            this.Probability = bestEntry.Probability;
            // The item reference is shared, not copied.
            this.Item = bestEntry.Item;
        }

        //------------------------------------------------------------------------
        public override string ToString()
        {
            LexItem item = this.Item;
            // A missing item is looked up by ID in the static lexicon, if one is set.
            if (item == null && BestEntry.StaticLexicon != null)
                item = BestEntry.StaticLexicon.ItemList[this.ID];
            if ( item == null )
            {
                // Prints the probability to four decimals, then the ID or the item text.
                return String.Format("{0:f4} {1}", this.Probability, this.ID);
            }
            else
            {
                return String.Format("{0:f4} {1}", this.Probability, item.Text);
            }
        }
    }
}
