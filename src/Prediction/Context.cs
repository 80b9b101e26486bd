using System;
using System.Collections.Generic;

namespace PelteMex.Prediction
{
    /// <summary>
    /// Typing state used for prediction: completed words as lexicon items and literals, plus the
    /// partly typed working word.
    /// </summary>
    public class Context
    {
        //-----------------------------------------------------------
        #region Section: Member variables
        // Having imbedded nulls eliminates the isTerminatingContext parameter
        // from a number of interface functions, as long as all data passed
        // in has nulls appropriately set.
        public const bool UseNullAsTerminator = true;

        #endregion
        #region Section: Member accessors
        //-----------------------------------------------------------
        public Lexicon WordLexicon { get; set; }

        //-----------------------------------------------------------
        /// <summary>
        /// Lists of words and their literals in the prediction context.
        /// </summary>
        /// <remarks>
        /// The probability models tend to work with LexItems, while the
        /// Atomic models tend to work with string versions of the LexItems.
        /// What the words look like can be very important, depending on
        /// the capitalization criteria of the specific application.
        /// </remarks>
        public List<LexItem> WordContext { get; set; }
        public List<string> LiteralWordContext { get; set; }

        //-----------------------------------------------------------
        /// <summary>
        /// CapStatus
        /// </summary>
        public CapitalStatusEnum CapStatus { get; set; }

        //-----------------------------------------------------------
        public string LiteralCharacterContext { get; set; }

        /// <summary>
        /// The working character context, which represents partial
        /// entry into a word based prediction state.  It is used to
        /// lookup lower level lexicon probabilities, and for the
        /// voice programming of the Atlas Speaks device.
        /// </summary>
        public string CharacterContext { get; set; }

        //  This supports the letter prediction on a full lexicon
        public int MinID { get; set; }
        public int MaxID { get; set; }
        public int MinIDSpecial { get; set; }
        public int MaxIDSpecial { get; set; }

        #endregion
        #region Accessory methods (not modeling method).
        //-----------------------------------------------------------
        public int WordCount { get { return this.WordContext.Count; } }
        public int CharacterCount
        {
            get
            {
                if (CharacterContext != null)
                    return CharacterContext.Length;
                return 0;
            }
        }

        //------------------------------------------------------------------------
        public bool ForceCapitalization
        {
            get
            {
                // If Caps are active, use only candidates with a character 
                // context, or where last context word is null, length zero,
                // or a terminator.
                if (CharacterCount == 0)
                {
                    if (WordCount == 0)
                        return false;
                    if (WordContext[WordCount - 1] == null
                            || WordContext[WordCount - 1].IsTerminator)
                    {   // If the context would force CAPS by any penunltimate 
                        // punctuation rule, we force capitalization.
                        return true;
                    }
                }
                return false;
            }
        }

        //------------------------------------------------------------------------
        public Context()
        {
            this.WordContext = new List<LexItem>();
            this.LiteralWordContext = new List<string>();
        }

        //-----------------------------------------------------------
        public void Reset()
        {
            this.CharacterContext = "";
            this.LiteralCharacterContext = "";
            this.WordContext.Clear( );
            this.LiteralWordContext.Clear( );
            this.CapStatus = CapitalStatusEnum.Any;
            this.MinID = -1;
            this.MaxID = -1;
            if ( this.WordLexicon != null )
            {
                this.MinIDSpecial = this.WordLexicon.ItemOffset;
            }
            else
            {
                this.MinIDSpecial = -1;
            }
            this.MaxIDSpecial = -1;
        }

        #endregion
        #region Context establishment.

        //-----------------------------------------------------------
        /// <summary>
        /// Convenience version to establish word context.
        /// </summary>
        public void SetWordContext(string context)
        {
            SetContext(context, false);
        }

        //-----------------------------------------------------------
        /// <summary>
        /// Convenience version to establish class context.
        /// </summary>
        public void SetClassContext(string context)
        {
            SetContext(context, true);
        }


        //-----------------------------------------------------------
        public void SetContext(string context, bool useClassContext)
        {
            Reset();
            GenerateContext(context, useClassContext);
            // A leading terminator is always prepended, so the first typed word is treated as a
            // sentence start. WordLexicon must be set, or this throws.
            this.LiteralWordContext.Insert(0, ".");
            this.WordContext.Insert(0, WordLexicon.TerminatorItem);
            EstablishCapStatus();
        }

        //-----------------------------------------------------------
        public void GenerateContext(string context, bool useClassContext)
        {
            LexItem item;

            if (context == null || context.Length == 0)
            {
                return;
            }

            // Flag set only when the last character is not a space.
            bool includeLast = context[context.Length - 1] != ' ';

            // Get the literal words in the context.
            List<string> wordContextList = Parser.Instance.GetEntryList(
                context, false, includeLast, useClassContext);
            if ( wordContextList.Count == 0 )
                return;

            string lastWord = wordContextList[wordContextList.Count-1];

            // If working word is the same as the back context, capture it
            if (lastWord[lastWord.Length-1] == context[context.Length-1])
            {
                SetWorkingWord(lastWord);
                wordContextList.RemoveAt(wordContextList.Count-1);  
            }

            this.WordContext.Capacity = wordContextList.Count;
            this.LiteralWordContext.Capacity = wordContextList.Count;
            // Get the back context from the entries, using nulls for unrecognized
            // words and literal backcontext for reporting and guessing.
            if (WordLexicon != null)
            {
                foreach (string word in wordContextList)
                {
                    this.LiteralWordContext.Add(word);
                    // Lookup is lowercase; an unknown word adds null to WordContext while its
                    // literal is still kept, so both lists stay aligned by index.
                    item = WordLexicon.GetItemFromEntry(word.ToLower());
                    this.WordContext.Add(item);
                }
            }
            EstablishCapStatus();
        }

        //-----------------------------------------------------------
        public void EstablishWordContext()
        {
            this.WordContext.Clear();
            foreach (string entry in this.LiteralWordContext)
            {
                LexItem item = WordLexicon.GetItemFromEntry(entry.ToLower());
                this.WordContext.Add(item);
            }
            SetWorkingWord(this.LiteralCharacterContext);
        }

        //-----------------------------------------------------------
        /// <summary>
        /// Establish both literal and converted word from the 
        /// literal version supplied.
        /// </summary>
        public void SetWorkingWord(string workingWord)
        {
            // The lowercase form drives lexicon lookup, while the literal keeps the user's
            // capitalization for cap-status rules.
            this.CharacterContext = workingWord.ToLower();
            this.LiteralCharacterContext = workingWord;
            int minID;
            int maxID;
            // The ID range covers lexicon items matching the prefix, or -1 for both ends with no
            // lexicon.
            if (WordLexicon != null)
                WordLexicon.GetExtremes(this.CharacterContext, out minID, out maxID);
            else
            {
                minID = -1;
                maxID = -1;
            }
            this.MinID = minID;
            this.MaxID = maxID;
            this.MinIDSpecial = this.MinID;
            this.MaxIDSpecial = this.MaxID;
        }
        #endregion

        #region Context examination methods
        //-----------------------------------------------------------
        /// <summary>
        /// Sets CapStatus context using any available character context.
        /// </summary>
        /// <remarks>
        /// Context can be no better than the context categories offer...
        /// Set It Low to return anything, Title Case to handle capital letters
        /// being pushed at a point in a conversion where the next statement
        /// can logically expect lower case words, and finally, SHIFT ALL
        /// CAPS, which formces caps for the next character added even if
        /// the context wouldn't normally bet it.  Example, "What Do you def"
        /// is presumed to be title case, as it would then request Definition
        /// as a proper noun or some special word if not already shifted.
        /// </remarks>
        public void EstablishCapStatus()
        {
            if (CharacterCount > 0)
            {   // Character context is available, so evaluate it.
                // Capitals at sentence start are ordinary, so the status stays Any; mid-sentence a
                // capital means a proper word.
                if (char.IsUpper(this.LiteralCharacterContext[0]))
                {
                    if (this.WordCount == 0)
                    {   // This generally means start of session.
                        this.CapStatus = CapitalStatusEnum.Any;
                    }
                    else if (this.WordContext[this.WordCount - 1] == null
                            || this.WordContext[this.WordCount - 1].IsTerminator)
                    {   // Previous word was terminator or NULL
                        this.CapStatus = CapitalStatusEnum.Any;
                    }
                    else
                    {   // Uppercase, but not explicit.
                        this.CapStatus = CapitalStatusEnum.Proper;
                    }
                }
                else if (char.IsLower(this.LiteralCharacterContext[0]))
                {
                    this.CapStatus = CapitalStatusEnum.Normal;
                }
            }
            else
            {
                this.CapStatus = CapitalStatusEnum.Any;
            }
        }
        #endregion

        #region Context retrieval methods
        //-----------------------------------------------------------
        public int[] GetIndices(ModelElementEnum element, int depth)
        {
            if (depth == 0)
                return null;
            if (element == ModelElementEnum.Character)
            {
                if (this.CharacterCount < depth)
                    return null;
                int[] context = new int[depth];
                for (int i = 0; i < depth; i++)
                {
                    // Character context is returned as char codes of the last depth characters.
                    // For example, "hello" at depth 2 gives the codes of 'l' and 'o'.
                    context[i] = this.CharacterContext[this.CharacterCount - depth + i];
                }
                return context;
            }
            // Otherwise word context.
            if (this.WordCount < depth)
                return null;
            int[] context1 = new int[depth];
            for (int i = 0; i < depth; i++)
            {
                // Null entries for unrecognized words leave no usable index context.
                if (this.WordContext[this.WordCount - depth + i] == null)
                    return null;
                context1[i] = this.WordContext[this.WordCount - depth + i].ID; ;
            }
            return context1;
        }

        //-----------------------------------------------------------
        public string[] GetEntries(int depth)
        {
            if (depth == 0)
                return null;
            // Only words are entirely literal.
            if (this.WordCount < depth)
                return null;
            string[] context = new string[depth];
            for (int i = 0; i < depth; i++)
            {
                context[i] = this.LiteralWordContext[this.WordCount - depth + i];
            }

            return context;
        }

        //-----------------------------------------------------------
        public LexItem[] GetItems(
            ModelElementEnum element, 
            int depth)
        {
            if (depth == 0)
                return null;
            // For parsed entries, null will just come through.
            if (element == ModelElementEnum.Character)
            {
                if (this.CharacterCount < depth)
                    return null;
                LexItem[] context = new LexItem[depth];
                throw new Exception("Not yet implemented");
            }
            // Otherwise word context.
            if (this.WordCount < depth)
                return null;
            LexItem[] context1 = new LexItem[depth];
            for (int i = 0; i < depth; i++)
            {
                context1[i] = this.WordContext[this.WordCount - depth + i];
            }
            return context1;
        }

        //-----------------------------------------------------------------------
        /// <summary>
        /// Get the Backcontext, up to depth limit
        /// </summary>
        /// <remarks>
        /// Starts in the preceding context position.
        /// </remarks>
        public LexItem[] GetWordItems(int depthLimit)
        {
            LexItem item;
            string literal;

            Morph morph = new Morph();

            // Items are returned newest first, and at most WordCount of them.
            if (depthLimit > this.WordCount)
                depthLimit = this.WordCount;
            if (depthLimit == 0)
                return null;

            LexItem[] items = new LexItem[depthLimit];

            // If any of the items we find are null, we need to step through and build them...
            // But only if the morphology engine is in charge.
            for (int i = 0; i < depthLimit; i++)
            {
                item = WordContext[WordCount - i - 1];
                if (item == null)
                {
                    literal = LiteralWordContext[WordCount - i - 1];
                    // morph is never null here; without an active morphology engine the walk stops
                    // at the first unknown word, leaving later slots null.
                    if (morph == null || !morph.IsActive)
                        break;

                    item = new LexItem(literal, 1);

                    // Setting the ID will keep an exact match by our
                    // classification scheme from over-writing it,
                    // causing no damage.  Impacts the scenario where
                    // this thing is unknown, but it takes the values
                    // of the most common values, which are probably
                    // the right values anyway...
                    item.ID = 5000;

                    bool isTerminatingContext = false;
                    // A terminator just before the unknown word tells the classifier it starts a
                    // sentence.
                    if ( i < WordCount-1 )
                    {
                        if ( WordContext[WordCount-i-2] != null && WordContext[WordCount-i-2].IsTerminator )
                            isTerminatingContext = true;
                    }
                    if (!morph.ClassifyWord(literal, item, isTerminatingContext ))
                        break;
                }
                // We should get the capitalization right.
                items[i] = item;

                // In because we are working with the end of the array, so if
                // we have a new sentence we want our character-prediction and correction-
                // prediction to have that information at hand.
                if ( item.IsTerminator )
                {
                    ++i;
                    break;
                }
            }

            return items;
        }

        #endregion
        public static void Moose() { }
    }
}
