/*
 * Keeps a bounded list of candidate IDs or lexicon items ranked by probability, highest first, for
 * prediction. InsertID does the core work: it finds the slot by scanning from the tail, then
 * appends, inserts or displaces the weakest entry, and recomputes Threshold, which IsViable uses
 * to turn away candidates once the list is full. The additive inserts and AdjustIDProbability move
 * an existing entry rather than duplicating it. Blend and BlendUsingText merge weighted lists into
 * this one, by ID or by item text. Sort, ThresholdEntries and LogNormalize reorder, prune or
 * rescale the result, and Sort and ThresholdEntries pass their settings through static fields
 * shared by all instances.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PelteMex.Prediction
{
    /// <summary>
    /// InsertID, AdjustIDProbability, GetTopProbability and the LastEntry-based Threshold all
    /// assume EntryList is in descending probability order; Sort with other keys replaces that
    /// order.
    /// </summary>
    public class Best
    {
        /// <summary>
        /// Ranked candidates; index 0 is the most probable while the descending order holds.
        /// </summary>
        protected List<BestEntry> _entryList;
        /// <summary>
        /// Maximum number of entries; once the list reaches it, InsertID either refuses a candidate
        /// or displaces the last entry.
        /// </summary>
        protected int _entryLimit;
        /// <summary>
        /// InsertID sets it to the last entry's probability only when the list is full, and to 0
        /// otherwise; Copy and AdjustIDProbability set it from the last entry whenever one exists.
        /// IsViable and the blends compare candidates against it.
        /// </summary>
        protected double _threshold;
        /// <summary>
        /// Match statistics: Reset zeroes them and Copy transfers them, while in this class only
        /// AdjustedMatchItemCount changes, by one for each entry InsertID adds.
        /// </summary>
        protected int _rawItemCount;
        protected int _literalMatchItemCount;
        protected int _adjustedMatchItemCount;
        protected int _rawHitCount;
        protected int _literalMatchHitCount;
        protected int _adjustedMatchHitCount;
        protected string _name;
        /// <summary>
        /// Multiplier applied to every entry's probability when this list is merged by Blend or
        /// BlendUsingText.
        /// </summary>
        protected double _weight;
        /// <summary>
        /// Lexicon whose ItemList is indexed by entry ID; when set, InsertID attaches items from it
        /// and GetItem resolves through it.
        /// </summary>
        protected Lexicon _localLexicon;
        /// <summary>
        /// Set by BlendUsingText, whose renumbered item IDs index no lexicon, so any later Blend
        /// that includes this list must merge by text.
        /// </summary>
        protected bool _requiresTextBlend = false;

        #region Section: Member accessors
        public bool RequiresTextBlend
        {
            get { return _requiresTextBlend; }
            set { _requiresTextBlend = value; }
        }

        public double Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public Lexicon LocalLexicon
        {
            get
            {
                return _localLexicon;
            }
            set
            {
                _localLexicon = value;
            }
        }

        public int EntryLimit
        {
            get
            {
                return _entryLimit;
            }
            set
            {
                _entryLimit = value;
            }
        }
        public int RawItemCount
        {
            get
            {
                return _rawItemCount;
            }
            set
            {
                _rawItemCount = value;
            }
        }

        public int LiteralMatchItemCount
        {
            get
            {
                return _literalMatchItemCount;
            }
            set
            {
                _literalMatchItemCount = value;
            }
        }
        public int AdjustedMatchItemCount
        {
            get
            {
                return _adjustedMatchItemCount;
            }
            set
            {
                _adjustedMatchItemCount = value;
            }
        }

        public int RawHitCount
        {
            get
            {
                return _rawHitCount;
            }
            set
            {
                _rawHitCount = value;
            }
        }

        public int LiteralMatchHitCount
        {
            get
            {
                return _literalMatchHitCount;
            }
            set
            {
                _literalMatchHitCount = value;
            }
        }
        public int AdjustedMatchHitCount
        {
            get
            {
                return _adjustedMatchHitCount;
            }
            set
            {
                _adjustedMatchHitCount = value;
            }
        }

        public double Threshold
        {
            get
            {
                return _threshold;
            }
            set
            {
                _threshold = value;
            }
        }

        public List<BestEntry> EntryList
        {
            get
            {
                return _entryList;
            }
            set
            {
                _entryList = value;
            }
        }

        public int EntryCount
        {
            get
            {
                return _entryList.Count;
            }
        }

        /// <summary>
        /// Lowest-ranked entry, or null when the list is empty.
        /// </summary>
        public BestEntry LastEntry
        {
            get
            {
                if ( _entryList.Count > 0 )
                {
                    return _entryList[_entryList.Count - 1];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Highest-ranked entry, or null when the list is empty.
        /// </summary>
        public BestEntry FirstEntry
        {
            get
            {
                if ( _entryList.Count > 0 )
                {
                    return _entryList[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Lets callers use foreach directly on a Best, yielding the entries in list order.
        /// </summary>
        public IEnumerator<BestEntry> GetEnumerator ()
        {
            foreach ( BestEntry item in this.EntryList )
                yield return item;
        }

        #endregion
        #region Constructors

        //--------------------------------------------------------------------
        public Best(int entryLimit)
        {
            _entryList = new List<BestEntry>(this.EntryLimit);
            _entryLimit = entryLimit;
        }

        //--------------------------------------------------------------------
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // The header reports fill against the limit, AdjustedMatchItemCount and the threshold
            // to four decimals.
            sb.AppendFormat("Best: {0} of {1}, {2} items, {3:f4} threshold\n",
                EntryCount, EntryLimit, this.AdjustedMatchItemCount,
                this.Threshold );
            if ( EntryCount > 0 )
            {
                foreach (BestEntry entry in EntryList)
                {
                    // Handle type of lexicon.
                    LexItem item = GetItem(entry);
                    // When no item resolves, the ID is cast to char and printed as a character.
                    if (item == null)
                    {
                        sb.AppendFormat("   {0} {1:f4}\n", (char)entry.ID,
                            entry.Probability);
                    }
                    else
                    {
                        sb.AppendFormat("   {0} {1:f4}\n", item.LiteralText,
                            entry.Probability);
                    }

                }
            }
            return sb.ToString();
        }


        //--------------------------------------------------------------------
        public void Reset()
        {
            // Clears entries and statistics but keeps EntryLimit, Name, Weight, LocalLexicon and
            // RequiresTextBlend, which Blend relies on when it sets LocalLexicon just before
            // calling Reset.
            this.EntryList.Clear();
            this.Threshold = 0;
            this.RawItemCount = 0;
            this.LiteralMatchItemCount = 0;
            this.AdjustedMatchItemCount = 0;
            this.RawHitCount = 0;
            this.LiteralMatchHitCount = 0;
            this.AdjustedMatchHitCount = 0;
        }

        //--------------------------------------------------------------------
        public BestEntry FindEntry(LexItem item)
        {
            return FindEntry(item.ID);
        }

        //--------------------------------------------------------------------
        public BestEntry FindEntry(int ID)
        {
            // Linear search over the whole list; the first entry with the ID wins, and null is
            // returned if none matches.
            foreach (BestEntry entry in EntryList)
            {
                if (entry.ID == ID)
                    return entry;
            }
            return null;
        }

        //--------------------------------------------------------------------
        public bool IsViable(double probability)
        {
            // Example with limit 3: while there are fewer than 3 entries anything passes; when
            // full with threshold 0.2, 0.25 passes but 0.2 fails because the test is strict.
            if (this.EntryList.Count < EntryLimit || probability > Threshold)
                return true;
            return false;
        }

        //--------------------------------------------------------------------
        public int InsertItemAdditively(LexItem item, double probability)
        {
            // useDelta=true makes the probability an increment, and -1 means the ID is not listed
            // yet, so it is inserted fresh. Example: an entry at 0.3 given 0.1 becomes 0.4 and
            // moves up; a missing ID given 0.1 enters at 0.1.
            int newIndex = AdjustItemProbability(item, probability, true);
            if (newIndex < 0)
            {   // No entry to modify.
                return InsertItem(item, probability);
            }
            else
            {   // Return new index of modified entry.
                return newIndex;
            }
        }

        //--------------------------------------------------------------------
        public int InsertIDAdditively(int ID, double probability)
        {
            // Works by ID only; a new entry gets an item only where InsertID takes one from
            // LocalLexicon.
            int newIndex = AdjustIDProbability(ID, probability, true);
            if (newIndex < 0)
            {   // No entry to modify.
                return InsertID(ID, probability);
            }
            else
            {   // Return new index of modified entry.
                return newIndex;
            }
        }

        //--------------------------------------------------------------------
        public int InsertItem(LexItem item, double probability)
        {
            // InsertID does the ranking, and the item is attached afterwards, replacing any item
            // InsertID took from LocalLexicon. A result of -1 means the list was left unchanged
            // and nothing is attached.
            int index = InsertID(item.ID, probability);
            if (index >= 0)
            {
                this.EntryList[index].Item = item;
            }
            return index;
        }

        //--------------------------------------------------------------------
        public int InsertID(int ID, double probability)
        {
            int index;
            int count = this.EntryCount;
            // Walks from the tail toward the head while the new probability is at least that of
            // the entry above, so index ends at the new slot and ties go ahead of equal entries.
            // Only the entries passed are checked for the same ID, and a match returns -1 with the
            // list untouched. Example: for [0.5, 0.3, 0.1], inserting 0.3 stops at index 1, ahead
            // of the old 0.3.
            for (index = count; 
                 index > 0 && probability >= this.EntryList[index-1].Probability; 
                 index--)
            {
                if (this.EntryList[index-1].ID == ID)
                    return -1;
            }

            // An index equal to the count means the new probability is below every entry, so it
            // can only be appended, and only while there is room.
            if (index >= this.EntryCount)
            {
                if (this.EntryCount < this.EntryLimit)
                {
                    if (LocalLexicon != null)
                    { 
                        // With a lexicon, the entry is built from its item, which supplies the ID
                        // through item.ID.
                        this.EntryList.Add(new BestEntry(LocalLexicon.ItemList[ID], probability));
                    }
                    else
                    {
                        this.EntryList.Add(new BestEntry(ID, probability));
                    }
                }
                else
                {   // Not in list and no room for it.
                    return -1;
                }
            }
            else if (this.EntryCount < this.EntryLimit)
            {   // Insert, with room to grow the list
                // The list grows by one and nothing is dropped.
                this.EntryList.Insert(index, new BestEntry(ID, probability));
            }
            else
            {   // Insert, but no room to grow the list.
                // On a full list the last entry is the one displaced. It is overwritten with the
                // new values and then removed, and a new entry for the ID is inserted at index, so
                // the count stays at EntryLimit.
                BestEntry entry = this.EntryList[this.EntryCount - 1];
                entry.ID = ID;
                entry.Probability = probability;
                if (LocalLexicon != null)
                {
                    entry.Item = LocalLexicon.ItemList[ID];
                }
                if (index != this.EntryList.Count)
                {   
                    // Adjust position of record.
                    EntryList.RemoveAt(EntryList.Count - 1);
                    EntryList.Insert(index, new BestEntry(ID, probability));
                }
            }

            // Counts only successful inserts; every path that returns -1 leaves before this point.
            this.AdjustedMatchItemCount++;

            // Threshold matters only when the list is full; below the limit it is 0, so IsViable
            // admits everything.
            if (this.EntryList.Count == this.EntryLimit)
            {
                this.Threshold = this.LastEntry.Probability;
            }
            else
            {
                this.Threshold = 0;
            }
            // Returns the new entry's position, or -1 when the ID was a duplicate or did not fit.
            return index;
        }

        //--------------------------------------------------------------------
        public bool Copy(Best best, bool useTruncation)
        {
            // Example: copying a source of 8 entries into a limit of 5 takes the top 5 when
            // truncation is allowed, and returns false with nothing changed when it is not.
            int countCopy = best.EntryCount;
            if (countCopy > EntryLimit)
            {
                if (useTruncation)
                {
                    countCopy = EntryLimit;
                }
                else
                {
                    return false;
                }
            }

            // Reset runs only after the size check, so a refused copy leaves this list intact.
            Reset();
            LocalLexicon = best.LocalLexicon;
            this.RawItemCount = best.RawItemCount;
            this.LiteralMatchItemCount = best.LiteralMatchItemCount;
            this.AdjustedMatchItemCount = best.AdjustedMatchItemCount;
            this.RawHitCount = best.RawHitCount;
            this.LiteralMatchHitCount = best.LiteralMatchHitCount;
            this.AdjustedMatchHitCount = best.AdjustedMatchHitCount;

            for (int i = 0; i < countCopy; i++)
            {
                // Each entry is a new BestEntry, but its Item reference is shared with the source.
                this.EntryList.Add(new BestEntry(best.EntryList[i]));
            }
            // Threshold comes from the last copied entry even when the list is below its limit; if
            // nothing was copied it stays at the 0 that Reset left.
            if ( this.LastEntry != null )
            {
                this.Threshold = this.LastEntry.Probability;
            }
            return true;
        }

        //--------------------------------------------------------------------
        public void CorrectProbabilities(double factor)
        {
            // Scores and threshold are scaled together, so IsViable keeps the same cut-off
            // relative to the entries; a positive factor keeps the order.
            foreach (BestEntry entry in EntryList)
            {
                entry.Probability *= factor;
            }
            this.Threshold *= factor;
        }

        //--------------------------------------------------------------------
        public double GetProbability(LexItem item)
        {
            return GetProbability(item.ID);
        }

        //--------------------------------------------------------------------
        public double GetProbability(int ID)
        {
            foreach (BestEntry entry in EntryList)
            {
                if (entry.ID == ID)
                    return entry.Probability;
            }
            // An absent ID reports 0.0 rather than an error.
            return 0.0;
        }

        //--------------------------------------------------------------------
        public double GetTopProbability()
        {
            if (EntryList.Count > 0)
                return EntryList[0].Probability;
            // An empty list reports 1.0 as its top probability.
            return 1.0;
        }

        //--------------------------------------------------------------------
        public void LogNormalize( double offset )
        {
            double sum = 0.0;

            // Compute the sum of the powers
            foreach ( BestEntry entry in EntryList )
            {
                // Turns log scores into probabilities that sum to 1: each becomes exp(score -
                // offset) divided by the sum of those terms. The offset cancels in the ratio and
                // only shifts the exponents. Example: scores 2 and 1 with offset 2 give 1 and
                // about 0.368, a sum near 1.368, so 0.731 and 0.269. Threshold is left unchanged.
                sum += Math.Exp( entry.Probability - offset );
            }

            // A zero sum, from an empty list or from every term underflowing, leaves the scores
            // untouched.
            if ( sum != 0.0 )
            {
                sum = 1.0 / sum;
            }
            else
            {
                return;
            }

            // Divide each score by the sum
            foreach ( BestEntry entry in EntryList )
            {
                entry.Probability = sum * Math.Exp( entry.Probability - offset );
            }
        }

        //--------------------------------------------------------------------
        public int AdjustItemProbability(LexItem item, double newProbability, bool useDelta)
        {
            return AdjustIDProbability(item.ID, newProbability, useDelta);
        }

        //--------------------------------------------------------------------
        public int AdjustIDProbability(int ID, double newProbability, bool useDelta)
        {
            // A result of -1 means the ID is not listed and nothing changes.
            BestEntry entry = FindEntry(ID);
            if (entry == null)
                return -1;
            int newIndex = 0;

            // With useDelta the value is added to the current score and the result floors at 0;
            // without it, the value replaces the score.
            if (useDelta)
            {
                newProbability += entry.Probability;
                if (newProbability < 0.0)
                    newProbability = 0.0;
            }
            entry.Probability = newProbability;
            // The entry is taken out and put back in descending order. If it is now no higher than
            // the lowest remaining entry it goes to the end; otherwise that lowest entry is below
            // it, so the scan finds a place. Example: raising 0.2 in [0.5, 0.3, 0.2] to 0.4 finds
            // 0.3 below it at index 1, giving [0.5, 0.4, 0.3].
            if (EntryList.Count > 1)
            {
                EntryList.Remove(entry);
                if (LastEntry.Probability >= newProbability)
                {   // Made it less probable.
                    EntryList.Add(entry);
                    newIndex = EntryList.Count-1;
                }
                else
                {
                    for (int i = 0; i < EntryList.Count; i++)
                    {
                        if (EntryList[i].Probability < newProbability)
                        {
                            EntryList.Insert(i, entry);
                            newIndex = i;
                            break;
                        }
                    }
                }
            }
            // Threshold follows the last entry after every adjustment, whether or not the list is
            // full.
            Threshold = LastEntry.Probability;
            return newIndex;
        }

        //--------------------------------------------------------------------
        public void Blend(List<Best> bestList)
        {
            // Using a dictionary, build up a table with all the ID's and their
            // combined probabilities.  Then resort the list.
            double probability;

            Dictionary<int,double> idMap = new Dictionary<int,double>(100);
            // bestList must hold at least one Best, and the first one's lexicon is the reference
            // all the others are compared with.
            Lexicon commonLexicon = bestList[0].LocalLexicon;
            foreach ( Best best in bestList )
            {
                // Any list needing text, any lexicon other than the first one's, or no lexicon at
                // all sends the whole merge to BlendUsingText.
                if ( best.RequiresTextBlend || best.LocalLexicon != commonLexicon
                        || commonLexicon == null)
                {
                    BlendUsingText( bestList );
                    return;
                }
            }

            // if we get this far, we don't care about item text, just IDs.
            foreach (Best best in bestList)
            {
                // Each ID's combined score is the weighted sum over the lists that hold it.
                // Example: ID 3 at 0.4 in a list weighted 0.5 and at 0.2 in another weighted 0.5
                // combines to 0.3; a list missing the ID adds nothing.
                foreach (BestEntry entry in best.EntryList)
                {
                    if (idMap.TryGetValue(entry.ID, out probability))
                    {
                        probability += entry.Probability * best.Weight;
                    }
                    else
                    {
                        probability = entry.Probability * best.Weight;
                    }
                    idMap[entry.ID] = probability;
                }
            }

            // All source entries are read into the map before Reset, so this instance may itself
            // be in bestList.
            LocalLexicon = commonLexicon;
            Reset();

            // Populate the list
            foreach (KeyValuePair<int,double> pair in idMap)
            {
                // Threshold starts at 0 after Reset. Once the list fills, it rises to the last
                // entry, so weaker IDs are skipped before reaching InsertID.
                if ( pair.Value > Threshold )
                {   // Check because of offsets; can be < 0
                    if ( commonLexicon != null )
                    {
                        InsertItem(commonLexicon.ItemList[pair.Key], pair.Value);
                    }
                    else
                    {
                        InsertID(pair.Key, pair.Value);
                    }
                }
            }
        }

        //--------------------------------------------------------------------
        public void BlendUsingText(List<Best> bestList)
        {
            BestEntry entry1;
            int id = 0;

            // Clears the lexicon and marks the result as text-based, because the merged items
            // receive new IDs that index no lexicon.
            LocalLexicon = null;
            RequiresTextBlend = true;
            Dictionary<string, BestEntry> textMap =
                new Dictionary<string, BestEntry>(100);
            foreach (Best best in bestList)
            {
                foreach (BestEntry entry in best.EntryList)
                {
                    // Entries without a LexItem have no text to match and are left out.
                    if (entry.Item == null)
                        continue;
                    // Entries are keyed by Item.Text, so items with the same text from different
                    // lists merge into one.
                    if (textMap.TryGetValue(entry.Item.Text, out entry1))
                    {
                        entry1.Probability += entry.Probability * best.Weight;
                        // Hit counts accumulate on the merged item.
                        entry1.Item.HitCount += entry.Item.HitCount;
                        // An unknown capitalisation adopts the incoming one, along with its custom
                        // text when that is Custom; if the types still differ afterwards, the item
                        // is marked Dual.
                        if ( entry1.Item.CapitalType == CapitalTypeEnum.Unknown )
                        {
                            entry1.Item.CapitalType = entry.Item.CapitalType;
                            if ( entry1.Item.CapitalType == CapitalTypeEnum.Custom )
                            {
                                entry1.Item.CustomText = entry.Item.CustomText;
                            }
                        }
                        if ( entry1.Item.CapitalType != entry.Item.CapitalType )
                        {   // Any exception will be detected by the
                            // previous conditional.
                            entry1.Item.CapitalType = CapitalTypeEnum.Dual;
                        }
                    }
                    else
                    {
                        // On first sighting a new LexItem is built from the source item and
                        // numbered 0, 1, 2 in order of first appearance, so later merging changes
                        // the new item, not the source.
                        LexItem item = new LexItem(entry.Item);
                        item.ID = id++;
                        entry1 = new BestEntry(item, entry.Probability * best.Weight);
                        textMap[entry.Item.Text] = entry1;
                    }
                }
            }

            // Reset runs after the map is built, so this instance may appear in bestList;
            // RequiresTextBlend and the null lexicon set above survive it.
            this.Reset();

            // Populate the list
            foreach (KeyValuePair<string, BestEntry> pair in textMap)
            {
                // Same admission rule as Blend: only probabilities above the current Threshold are
                // inserted.
                if ( pair.Value.Probability > this.Threshold )
                {
                    this.InsertItem(pair.Value.Item, pair.Value.Probability);
                }
            }
        }

        #endregion
        #region BestEntry/LexItem adjustments
        //--------------------------------------------------------------------
        public LexItem GetItem ( BestEntry bestEntry )
        {
            // Resolution order: the entry's own item, then LocalLexicon by ID, then the lexicon
            // shared by all BestEntry instances, otherwise null.
            if ( bestEntry.Item != null )
            {
                return bestEntry.Item;
            }
            if ( LocalLexicon != null )
            {
                return this.LocalLexicon.ItemList[bestEntry.ID];
            }
            if ( BestEntry.StaticLexicon != null )
            {
                return BestEntry.StaticLexicon.ItemList[bestEntry.ID];
            }
            return null;
        }

        #endregion
        #region Restrictions/adjustments for lexicon based on focus and conversation
        //--------------------------------------------------------------------
        public void SetFocusID (int focusID)
        {
        }

        //--------------------------------------------------------------------
        public void SetConversionID (int conversionID)
        {
        }

        //--------------------------------------------------------------------
        public void ThresholdEntries (double minProbability, double maxProbability)
        {
            // An empty list returns before the static bounds are touched.
            if ( EntryCount == 0 )
                return;
            // The bounds reach RemoveByProbability through static fields that every Best shares,
            // because RemoveAll's predicate receives only the entry.
            MinProbability = minProbability;
            MaxProbability = maxProbability;
            EntryList.RemoveAll(new Predicate<BestEntry>(RemoveByProbability));
        }
        /// <summary>
        /// The defaults admit every probability until ThresholdEntries sets them.
        /// </summary>
        private static double MinProbability = double.MinValue;
        private static double MaxProbability = double.MaxValue;

        //--------------------------------------------------------------------
        public bool RemoveByProbability ( BestEntry entry )
        {
            // Example with minimum 0.1 and maximum 0.0: an entry at 0.05 is removed, while nothing
            // is removed for being high, because a maximum of 0 or less disables the upper bound.
            if ( entry.Probability < MinProbability )
                return true;
            if ( MaxProbability > 0.0 && entry.Probability > MaxProbability )
                return true;
            return false;
        }

        #endregion
        #region Sorting

        //--------------------------------------------------------------------
        private static BestSortEnum PrimarySort;
        /// <summary>
        /// Sort sets these for CompareByType, which List.Sort calls with only two entries; being
        /// static, they are shared by all instances.
        /// </summary>
        private static BestSortEnum SecondarySort;

        //--------------------------------------------------------------------
        /// <summary>
        /// Sort BestEntry List 
        /// </summary>
        /// <remarks>
        /// If limit is specified, then it will sort only to that limit
        /// then append the remainde of the list as unsorted.
        /// </remarks>
        public void Sort(
            BestSortEnum primarySort, 
            BestSortEnum secondarySort,
            int sortLimit)
        {
            // Fewer than two entries need no sorting and leave the static keys unchanged.
            if (EntryCount < 2)
                return;
            PrimarySort = primarySort;
            SecondarySort = secondarySort;

            // Example with 10 entries and sortLimit 4: entries 0 to 3 are sorted, 4 to 9 follow in
            // their old order, and EntryList is replaced by the new list. A limit of 0 or less, or
            // one at least equal to the count, sorts the whole list in place.
            if ( sortLimit > 0 && sortLimit < EntryCount )
            {
                List<BestEntry> list = EntryList.GetRange(0, sortLimit);
                list.Sort(this.CompareByType);
                list.AddRange(EntryList.GetRange(sortLimit, EntryCount-sortLimit));
                EntryList = list;
            }
            else
            {
                EntryList.Sort(this.CompareByType);
            }
        }

        //--------------------------------------------------------------------
        public int CompareByType(BestEntry entry1, BestEntry entry2)
        {
            // The same reference compares equal without resolving any items.
            if (entry1 == entry2)
                return 0;
            BestSortEnum type;
            int diff = 0;
            // Items come from GetItem. Text-based keys need both items to resolve, while
            // probability and ID keys never read them.
            LexItem item1 = GetItem( entry1 );
            LexItem item2 = GetItem( entry2 );
            // Tries the primary key, then the secondary, then descending probability; the first
            // key that tells the entries apart decides.
            for (int i = 0; i < 3; i++)
            {
                if ( i == 0 )
                {   // Primary sort.
                    type = PrimarySort;
                }
                else if ( i == 1 )
                {   // Secondary sort.
                    type = SecondarySort;
                }
                else
                {   // Final sort, in descending probability order.
                    type = BestSortEnum.Probability;
                }

                switch (type)
                {
                    case BestSortEnum.Alphabetic:
                    case BestSortEnum.AlphabeticReversed:
                        // Lexicographic only
                        if ( item1.Text.CompareTo( item2.Text ) < 0 )
                        {
                            diff = -1;
                        }
                        else if ( item1.Text.CompareTo( item2.Text ) > 0 )
                        {
                            diff = 1;
                        }
                        break;
                    // None sorts the same as Probability, highest first.
                    case BestSortEnum.None:
                    case BestSortEnum.Probability:
                    case BestSortEnum.ProbabilityReversed:
                        // Highest probability first
                        if (entry1.Probability > entry2.Probability)
                            diff = -1;
                        else if (entry1.Probability < entry2.Probability)
                            diff = 1;
                        break;
                    case BestSortEnum.Length:
                    case BestSortEnum.LengthReversed:
                        if (item1.Text.Length < item2.Text.Length)
                            diff = -1;
                        else if (item1.Text.Length > item2.Text.Length)
                            diff = 1;
                        break;
                    case BestSortEnum.ID:
                    case BestSortEnum.IDReversed:
                        if (entry1.ID < entry2.ID)
                            diff = -1;
                        else if (entry1.ID > entry2.ID)
                            diff = 1;
                        break;
                    // WordCount keys never separate entries, so the next key decides.
                    case BestSortEnum.WordCount:
                    case BestSortEnum.WordCountReversed:
                        break;
                }

                if (diff != 0)
                {
                    // Reversed keys negate the result. Example: AlphabeticReversed with texts a
                    // and b turns -1 into 1, putting b first.
                    if ( type == BestSortEnum.ProbabilityReversed 
                            || type == BestSortEnum.AlphabeticReversed
                            || type == BestSortEnum.LengthReversed
                            || type == BestSortEnum.IDReversed
                            || type == BestSortEnum.WordCountReversed )
                    {
                        diff = -diff;
                    }
                    return diff;
                }
            }

            // If we get this far, we have a poor sort definition, so
            // we sort by ID, followed by lexicographic ascending.
            if (entry1.ID < entry2.ID)
                return -1;
            else if (entry1.ID > entry2.ID)
                return 1;
            // Reached only when all three keys tie and the IDs are equal; the text then decides,
            // ascending.
            int cmp = item1.Text.CompareTo(item2.Text);
            if (cmp != 0)
                return cmp;
            return 0;
        }
        #endregion
    }
}
