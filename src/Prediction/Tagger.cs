/*
 * Scores sequences of class tags for a run of words and exposes the resulting class probabilities
 * for next-word prediction. AssignTags drives the work: it trims the usable depth, allocates the
 * per-word tracking arrays, then either keeps one Viterbi path or enumerates every class
 * permutation as a mixed-radix counter, scoring each with ComputePermutationLogProbability into
 * _tagBest and, optionally, into marginal tables for the first few word positions. Position _depth
 * - 1 of the word arrays is scored first, from unigram probabilities, and position 0 last with the
 * most history, while _classItems holds the same classes in the opposite order. GenerateClassList,
 * GenerateClassFactor and GetMostLikelyTag read those results afterwards. GetProbability and
 * ConvertClasses turn class probabilities into word probabilities, optionally limited to a typed
 * prefix or a validator, and walk the class-to-word piles that GeneratePWGConditionals builds.
 */
using System;
using System.Diagnostics;

namespace PelteMex.Prediction
{
  /// <summary>
  /// One instance tags one word sequence at a time: the tracking arrays below are reallocated by
  /// every AssignTags call, and the read methods see whatever the last call left.
  /// </summary>
  public class Tagger
  {
    /// <summary>
    /// Default for DepthLimit; AssignTags never tags more words than DepthLimit.
    /// </summary>
    public const int FullDepthHardLimit = 20;

    /// <summary>
    /// Added to each permutation log probability before it enters _tagBest and passed to
    /// LogNormalize afterwards, so all stored scores share one constant shift.
    /// </summary>
    public const double LogOffset = 10000.0;

    // Probabilities for classes with values below this threshold are ignored.
    public const double PredictionThreshold = 0.001;

    /// <summary>
    /// Viterbi passes replace conditional probabilities at or below this with
    /// LogProbabilityThreshold; ComputePermutationLogProbability does so for those strictly below
    /// it.
    /// </summary>
    public const double ProbabilityThreshold = 0.0000001;
    /// <summary>
    /// Natural log of ProbabilityThreshold: ln(0.0000001) = -7 × 2.302585 ≈ -16.118, used as the
    /// floor instead of taking the log of a tiny or zero probability.
    /// </summary>
    public const double LogProbabilityThreshold = -16.118;
    /// <summary>
    /// ConvertClasses scans a class's word pile from its first node unless the pile has at least
    /// this many nodes, in which case it seeks to the prefix's first word with GetMinNodeIndex.
    /// </summary>
    public const int ClassSearchThreshold = 20;

    /// <summary>
    /// Starting value of the summed factor in GenerateClassFactor, and its result when the word has
    /// no class pile or no class opens the gate.
    /// </summary>
    public const double FactorMinimum = 0.00001;
    // If more than this number of tags could be associated with a word, we
    // don't process the sentence with the tagger.
    public const int OverlapLimit = 500;

    // If a full run of viterbi will have less than this number of permutations, we save the full list.
    public const int FullClassLimit = 50;

    /// <summary>
    /// ClassLexicon supplies class unigram probabilities, the child piles used as class
    /// transitions, and the class-to-word piles; WordLexicon supplies the word ID range that
    /// prefixes select and the per-word tagger probability used in biasing.
    /// </summary>
    public Lexicon ClassLexicon { get; set; }
    public Lexicon WordLexicon  { get; set; }

    /// <summary>
    /// Minimum word count before SetUsableDepth may cut the sequence short after a run of certain
    /// words; it also caps how many full probability rows are kept.
    /// </summary>
    public int DepthNeeded { get; set; }
    /// <summary>
    /// Upper bound on tagged words; it also sizes the class key buffer in GenerateClassList.
    /// </summary>
    public int DepthLimit { get; set; }

    /// <summary>
    /// Enables the marginal tables for the first word positions; without it _fullDepth stays 0 and
    /// every reader uses _tagBest.
    /// </summary>
    public bool UseFull { get; set; }
    /// <summary>
    /// N-gram order: bounds the history in ComputePermutationLogProbability, sets the certainty run
    /// length in SetUsableDepth, and, capped by _depth, picks the Viterbi and forward-backward
    /// variant.
    /// </summary>
    public int Order { get; set; }
    /// <summary>
    /// With UseViterbi, AssignTags keeps a single best path and SetUsableDepth ignores the
    /// permutation limit.
    /// </summary>
    public bool UseViterbi { get; set; }
    /// <summary>
    /// Mixes two pile estimates in ComputeProbability when the order is 3.
    /// </summary>
    public bool UseBlending { get; set; }
    public bool IsActive { get; set; }
    public bool IsValid { get; set; }
    public bool UseTagger { get; set; }
    /// <summary>
    /// Makes GetProbability and ConvertClasses divide hit counts by per-class counts of matching
    /// words, limited to the prefix or validator, instead of by the class's total hit count.
    /// </summary>
    public bool UseCorrections { get; set; }

    /// <summary>
    /// Holds the most probable class tag permutations for the tagged words.
    /// </summary>
    protected Best _tagBest;

    protected bool _isClassPredictionValid = false;
    public bool IsClassPredictionValid
    {
      get { return _isClassPredictionValid; }
      set { _isClassPredictionValid = value; }
    }

    // Threshold for determining viability of a predicted word based on the probability scores of the
    // class tags.  If the probability score for the class tags recorded thus far no longer exceeds
    // this threshold, all additional class predictions are ignored.
    protected double _threshold;

    /// <summary>
    /// Sum of the word probabilities found by the last ConvertClasses pass that walked the piles,
    /// or 1.0 when it was called with no word list and nothing to restrict; GetProbability divides
    /// by it when not correcting.
    /// </summary>
    protected double _probabilityTotal;
    public double ProbabilityTotal
    {
      get { return _probabilityTotal; }
      set { _probabilityTotal = value; }
    }

    
    /// <summary>
    /// Read only by the Gate factor type in GenerateClassFactor: a class whose _tagBest probability
    /// exceeds it opens the gate.
    /// </summary>
    protected double _gateThreshold;
    /// <summary>
    /// Threshold for probabilities that can lead to an increase in word frequency.
    /// </summary>
    public double GateThreshold
    {
      get { return _gateThreshold; }
      set { _gateThreshold = value; }
    }

    public double Threshold
    {
      get { return _threshold; }
      set { _threshold = value; }
    }

    // The number of words tagged in the current sentence.
    protected int _depth;

    // The number of leading tagger words for which full probabilities are tallied.
    protected int _fullDepth;

    // The maximum depth that we'll consider for full probability tag.
    protected int _fullDepthLimit = 5;

    // The maximum permutation count that we'll consider for full probability tag.
    protected int _fullCountLimit = 100;

    // The total number of class tag permutations for the current sentence.
    protected int _permutationCount = 1;

    // The maximum number of class tag permutations that can be considered for a sentence.
    protected int _permutationLimit = 50000;

    /// <summary>
    /// The initial type weights the word at position _depth - 1, which is scored without history;
    /// the normal type weights every other word.
    /// </summary>
    protected TaggerBiasType _initialBiasType = TaggerBiasType.PWGLinear;
    protected TaggerBiasType _normalBiasType  = TaggerBiasType.PWGLinear;

    // If calculating full probabilities, here's where they're tallied.
    protected double[][] _fullProbabilities;
    /// <summary>
    /// Row sums for _fullProbabilities; AssignTags sets each to 1.0 once it has scaled the row.
    /// </summary>
    protected double[]   _fullProbabilitySums;

    // Indicates the number of class options for each respective tagger word.
    protected int[]   _classCounts;

    // Indicates the class option that is currently processing fro each respective tagger word.
    protected int[]   _classBubbles;

    // Cumulative permutation counts associated with each respective tagger word.
    protected int[]   _runningCounts;

    // Conditional piles assigned to each respective tagger word.
    protected ListPile[] _conditionalPiles;

    // Current permutation of class tag predictions.
    //      Starts with the 0th element of each pile in order.
    //      One word potential might have multiple class tags mapped to it.
    //      Think of the pile as something that goes: 0 1 2 0 1 2 0 1 2
    //      for a two word case.
    protected LexItem[] _classItems;

    // Tagger word lexical items.
    protected LexItem[] _wordItems;

    // If there are corrections, we cache match counts per class idx.
    protected int[] _matchCounts;

    /// <summary>
    /// Defaults: trigram order, three words needed before trimming, full tables and blending on,
    /// Viterbi off. _tagBest is built once, with OverlapLimit passed to its constructor, and reused
    /// by every AssignTags call.
    /// </summary>
    public Tagger()
    {
      _tagBest   = new Best( OverlapLimit );
      DepthNeeded = 3;
      Order = 3;
      DepthLimit = FullDepthHardLimit;
      UseFull = true;
      IsActive = true;
      UseBlending = true;
    }

    /// <summary>
    /// Resets enough to process a new sequence.
    /// </summary>
    public void Reset()
    {
      // The tracking arrays, _depth and _fullDepth are left as they are until the next AssignTags.
      _tagBest.Reset();
      _fullProbabilities = null;
      _fullProbabilitySums = null;
    }

    /// <summary>
    /// Feeds the class sequences behind the current tagging into model.FinalBest, weighted by each
    /// sequence's probability. model.Depth - 2 gives classIndex, so the key covers the classes of
    /// words 0..classIndex. Sequences come from full table row classIndex when it exists, else from
    /// _tagBest. Returns the largest entry count any pile reported, or 0 when the model needs more
    /// words than were tagged.
    /// </summary>
    public int GenerateClassList( SingleModel model, bool getMatchHitCount )
    {
      bool fullOnly;
      int count;
      double probability;
      ListNode node;
      ListPile pile;
      int entryCount;
      int maxEntry = 0;
      LexItem[] maxList;
      Best simpleBest;

      // Key buffer for ClassLexicon.GetPile: classIndex + 1 classes followed by a null, so
      // classIndex + 2 must not exceed DepthLimit.
      maxList = new LexItem[DepthLimit];

      // Example: with _depth 3, a model of depth 4 passes, its classIndex 2 covering all three
      // words, while depth 5 returns 0.
      if( model.Depth > _depth + 1 )
      {
        return 0;
      }

      simpleBest = model.FinalBest;
      int classIndex = model.Depth - 2;
      
      // Row classIndex of the full table holds one cell per class choice for words 0..classIndex,
      // so _runningCounts[classIndex] is its length.
      if ( classIndex < _fullDepth )
      {
        fullOnly = true;
        count = _runningCounts[classIndex];
      }
      else
      {
        fullOnly = false;
        count = _tagBest.EntryCount;
      }

      for ( int permutationIndex = 0; permutationIndex < count; permutationIndex++ )
      {
        if ( fullOnly )
        {
          // An index below _runningCounts[classIndex] sets only the digits of words 0..classIndex
          // and leaves higher ones at 0; only those low digits are read below.
          SetPermutation( permutationIndex );
          probability = _fullProbabilities[classIndex][permutationIndex] / _fullProbabilitySums[classIndex];
        }
        else
        {
          SetPermutation( _tagBest.EntryList[permutationIndex].ID );
          probability = _tagBest.EntryList[permutationIndex].Probability;
        }

        // Tiny probabilities can't have generated words. Stop now instead of waste time.
        if ( probability < PredictionThreshold )
        {
          // Full table cells are in permutation order, so a low cell skips only itself; _tagBest
          // entries are read in list order and the first low one ends the loop.
          if ( fullOnly )
          {
            continue;
          }
          break;
        }

        // Reverses the order: word 0 lands at maxList[classIndex] and word classIndex at
        // maxList[0], matching the layout AssignTags gives _classItems.
        for ( int j = 0; j < classIndex + 1; j++ )
        {
          node = _conditionalPiles[ j ].GetNodeAt( _classBubbles[j] );
          maxList[(classIndex - j)] = node.Item;
        }
        maxList[( classIndex + 1 )] = null;
        pile = ClassLexicon.GetPile( maxList );

        if ( pile != null )
        {
          // The pile adds its entries to simpleBest using this sequence's probability; only the
          // count it returns is used here.
          entryCount = pile.GenerateSimpleList( simpleBest, getMatchHitCount, probability, true );

          if ( entryCount > maxEntry )
          {
            maxEntry = entryCount;
          }
        }
      }

      return maxEntry;
    }

    /// <summary>
    /// This computes the total probability mass for words following each current word.
    /// </summary>
    /// <param name="wordItem">The item for the potentional word.</param>
    /// <param name="factorType">How the factor is computed.</param>
    /// <param name="useModified">If we want to weight by the probability of each class within the word's pile.</param>
    /// <returns>The probability conditioned on the previous word.</returns>
    public double GenerateClassFactor( LexItem wordItem, TaggerFactorType factorType, bool useModified )
    {
      // With no tagging result the factor is 1.0, leaving whatever it multiplies unchanged.
      if ( _tagBest.EntryCount == 0 )
      {
        return 1.0;
      }

      if ( factorType == TaggerFactorType.None )
      {
        return 1.0;
      }

      ListPile conditionalPile = wordItem.ConditionalPile;
      if ( conditionalPile == null )
      {
        return FactorMinimum;
      }

      double biasProbability;
      double factor = FactorMinimum;
      // Each node is one class the word can take. Gate returns 1.0 at the first class above
      // _gateThreshold and FactorMinimum when none is; the other types add each class's _tagBest
      // probability, weighted by the class's share of the word pile when useModified. Example:
      // class probabilities 0.4 and 0.1 give 0.00001 + 0.5 = 0.50001 unmodified.
      foreach ( ListNode node in conditionalPile )
      {
        if ( factorType == TaggerFactorType.Gate )
        {
          if ( _tagBest.GetProbability( node.ID ) > _gateThreshold )
          {
            return 1.0;
          }
        }
        else if ( useModified )
        {
          biasProbability = conditionalPile.GetProbability( node );
          factor += _tagBest.GetProbability( node.ID ) * biasProbability;
        }
        else
        {
          factor += _tagBest.GetProbability( node.ID );
        }
      }

      if ( factorType == TaggerFactorType.Gate )
      {
        return FactorMinimum;
      }

      return factor;
    }

    /// <summary>
    /// Generates P(W|C). Corrections are active when classBest, prefix, and validator are non null.  Please see the comment at the bottom of call for
    /// details.
    /// </summary>
    /// <param name="wordItem">The word we're computing for.</param>
    /// <param name="classBest">Contains class items.</param>
    /// <param name="prefix">The prefix string the user has typed.</param>
    /// <param name="validator">Class that validates the match.</param>
    public double GetProbability( LexItem wordItem, Best classBest, string prefix, Validator validator )
    {
      double probability = 0.0;
      double biasProbability = 0.0;
      ListPile pile;
      // Corrections apply only when a prefix or validator is given; otherwise doCorrections is
      // cleared below.
      bool doCorrections = UseCorrections;

      // A word with no class pile has probability 0.
      pile = wordItem.ConditionalPile;
      if ( pile == null )
      {
        return 0.0;
      }

      //
      // We'll adjust P(C|W) by P(PW|C) which is hits(pile)/hits(C, pile).
      //
      if ( ( prefix != null && prefix.Length > 0 ) || validator != null )
      {
        if ( classBest == null )
        {
          throw new Exception( "Can't handle validation without a best object" );
        }

        // No word list is passed, so ConvertClasses either fills _matchCounts when correcting or
        // only totals the restricted word mass into _probabilityTotal.
        ConvertClasses( null, ( classBest != null ? classBest : null ), prefix, validator );

        // ConvertClasses makes _matchCounts and _probabilityTotal
      }
      else
      {
        doCorrections = false; 
      }

      // Sums over the word's classes: P(class) from classBest times hits(word, class) divided by
      // the class's hits, or by its matching-word count when correcting. Example: a word seen 3
      // times in a class with 12 hits, at class probability 0.5, adds 0.5 × 3 / 12 = 0.125.
      foreach ( ListNode classNode in pile )
      {
        if( doCorrections )
        {
          if( _matchCounts[ classNode.ID ] > 0 )
          {
            // A class with no matching words contributes 0 instead of dividing by zero.
            biasProbability = classNode.HitCount / (double) _matchCounts[ classNode.ID ];
          }
          else
          {
            biasProbability = 0;
          }
        }
        else
        {
          biasProbability = classNode.HitCount / (double) ClassLexicon.GetItem( classNode.ID ).HitCount;
        }
        probability += classBest.GetProbability( classNode.ID ) * biasProbability; // current word|prev word * prev word.
      }

      // Without corrections, a restricted result is divided by the total ConvertClasses found over
      // all matching words.
      if ( !doCorrections ) 
      {
        if ( ( prefix != null && prefix.Length > 0 )
          || validator != null )
        {
          probability /= ProbabilityTotal;
        }
      }

      return probability;
    }


    // Basically, in asserting the probability of the next word, we want to take a validator and string prefix and
    // compare them to the conditional list we have. If the validator is null and the prefix is empty then we can stop
    // the process here. Otherwise we generate new hit counts in the conditional lists, parse them (2xAvgListLength operations),
    // and return a best that we use to determine the prediction.
    public void ConvertClasses( Best wordBest, Best classBest, string prefix, Validator validator )
    {
      bool effectivelyComplete             = false;
      bool foundPartialMatch               = false;
      bool inactiveItem;
      bool nodeIsInactive;
      bool foundPrefix;
      bool useCorrections;
      int nodeID;
      int classID;
      int tempClassID;
      int matches;
      int firstPrefix;
      int firstNode;
      int lastNode;
      int beta;
      double remainingMass;
      double prevProb;
      double caseProb;
      double mismatch;
      double debug  = 0.0;
      double thisP;
      LexItem item;
      LexItem tempItem      = null;
      ListPile pile;
      ListPile tempPile;
      ListNode node;

      // Indexed by class ID, so the array grows to ClassLexicon.ItemCount; an existing array that
      // is large enough is reused.
      if ( _matchCounts == null || _matchCounts.Length < ClassLexicon.ItemCount )
      {
        _matchCounts = new int[ClassLexicon.ItemCount];
      }

      if ( wordBest != null )
      {
        wordBest.Reset();
      }

      // Nothing to spread; _probabilityTotal keeps its earlier value.
      if ( classBest.EntryCount == 0 )
      {
        return;
      }

      // Without a prefix the word range runs from WordLexicon.ItemOffset to ItemCount. With one,
      // GetExtremes gives the range used below, where nodes below firstPrefix are skipped and a
      // node at or past beta ends the scan; an empty range at the end of the lexicon returns at
      // once.
      if ( prefix == null || prefix.Length == 0 )
      {
        foundPrefix = false;
        firstPrefix = WordLexicon.ItemOffset;
        beta        = WordLexicon.ItemCount;
      }
      else
      {
        foundPrefix = true;
        WordLexicon.GetExtremes( prefix, out firstPrefix, out beta );

        if ( firstPrefix == beta && firstPrefix >= WordLexicon.ItemCount )
        {
          return;
        }
      }

      if ( foundPrefix || validator != null )
      {
        useCorrections = UseCorrections;
      }
      else
      {
        useCorrections = false;
      }

      // Corrections store, for each class in classBest, how many of its word hits fall in the
      // range and pass the validator. Counts of all classes are zeroed first so entries of classes
      // outside classBest read 0. With no word list, that is all GetProbability needs.
      if ( useCorrections )
      {
        for ( int i = ClassLexicon.ItemOffset; i < ClassLexicon.ItemCount; i++ )
        {
          _matchCounts[i] = 0;
        }

        for ( int j = 0; j < classBest.EntryCount; j++ )
        {
          classID = classBest.EntryList[j].ID;
          item    = ClassLexicon.GetItem( classID );
          pile    = item.ConditionalPile;
          if ( pile != null )
          {
            matches = pile.GetHitCount( firstPrefix, beta, validator, true );
            _matchCounts[classID] = matches;
          }
        }

        if ( wordBest == null )
        {
          return;
        }
      }
      else if ( wordBest == null && !foundPrefix && validator == null )
      {
        _probabilityTotal = 1.0;

        return;
      }

      // remainingMass is the class probability not yet walked; each entry's probability is taken
      // off before its pile is scanned.
      remainingMass = 1.0;
      _probabilityTotal = 0.0;
      effectivelyComplete = false;
      // The loop stops once effectivelyComplete is set.
      for ( int n = 0; n < classBest.EntryCount && !effectivelyComplete; n++ )
      {
        BestEntry entry = classBest.EntryList[n];

        prevProb = entry.Probability;
        classID  = entry.ID;
        item     = ClassLexicon.GetItem( classID );
        pile     = item.ConditionalPile;
        remainingMass      -= prevProb;
        nodeIsInactive      = true;
        inactiveItem        = false;
        // inactiveItem is false here, so the seek happens only for a prefix, a pile of at least
        // ClassSearchThreshold nodes and a nonzero firstPrefix.
        if ( inactiveItem || !foundPrefix || pile.NodeCount < ClassSearchThreshold || firstPrefix == 0 )
        {
          firstNode = 0;
        }
        else
        {
          firstNode = pile.GetMinNodeIndex( WordLexicon.ItemList[firstPrefix] );
        }

        lastNode = pile.NodeCount;
        foundPartialMatch = false;
        // foundPartialMatch is set at the first node whose ID is at or past beta, which ends this
        // loop; nodes below firstPrefix are skipped one by one.
        for ( int j = firstNode; j < lastNode && !foundPartialMatch; j++ )
        {
          ListNode pileNode = pile.GetNodeAt( j );
          LexItem  pileItem = pileNode.Item;
          nodeID      = pileNode.ID;
          if ( foundPrefix )
          {
            if ( nodeID < firstPrefix )
            {
              continue;
            }

            if ( nodeID >= beta )
            {
              if ( inactiveItem )
              {
                continue;
              }
              else
              {
                foundPartialMatch = true;
              }
              continue;
            }
          }

          // IDs below WordLexicon.ItemOffset are skipped, and a validator can reject the word.
          if ( nodeID >= WordLexicon.ItemOffset && ( validator == null || validator.IsValid( pileItem, ref debug ) ) )
          {
            tempPile = pileItem.ConditionalPile;
            if( tempPile == null )
            {
              throw new Exception("There cannot be a null pile here.");
            }

            // A word reachable from several classes is totalled once. Its score sums P(class) ×
            // hits(word, class) / hits(class) over all its classes, but if any of those classes
            // has Data set, that class's pile was already walked and the word was counted there,
            // so the loop breaks and the word is skipped.
            caseProb = 0.0;
            int tempIndex = 0;
            for ( ; tempIndex < tempPile.NodeCount; tempIndex++ )
            {
              node        = tempPile.GetNodeAt( tempIndex );
              tempClassID = node.ID;
              tempItem    = ClassLexicon.GetItem( tempClassID );
              if ( tempItem.Data != 0 )
              {
                break;
              }

              if( useCorrections )
              {
                if( _matchCounts[ tempClassID ] > 0 )
                {
                  mismatch = node.HitCount / (double) _matchCounts[ tempClassID ];
                }
                else
                {
                  mismatch = 0;
                }
              }
              else
              {
                mismatch = node.HitCount / (double) tempItem.HitCount;
              }

              thisP = classBest.GetProbability( tempClassID );
              caseProb += thisP * mismatch;
            }

            // Holds only when the loop above did not break, that is when no class of the word has
            // been walked yet.
            if ( tempItem.Data == 0 )
            {
              _probabilityTotal += caseProb;

              if ( wordBest != null && wordBest.IsViable( caseProb ) )
              {
                wordBest.InsertItem( pileItem, caseProb );
              }

              if ( inactiveItem && wordBest != null )
              {
                caseProb = 1.0 - _probabilityTotal;
                if ( !wordBest.IsViable( caseProb ) )
                {
                  foundPartialMatch = true;
                  effectivelyComplete = true;
                }
              }
            }
          }
        }

        // Once the mass of unwalked classes can no longer earn a place in wordBest, the remaining
        // classes are skipped; otherwise the class is marked walked through Data so its words are
        // not counted again from another class.
        if ( wordBest != null && !wordBest.IsViable( remainingMass ) )
        {
          effectivelyComplete = true;
        }
        else if ( nodeIsInactive )
        {
          item.Data = 1;
        }
      }
      // Correct if we have a wordBest and we're doing prefix and we've never done corrections.
      if ( !useCorrections && wordBest != null & foundPrefix && _probabilityTotal > 0.0 )
      {
        wordBest.CorrectProbabilities( 1.0 / _probabilityTotal );
      }

      // Data is a visited flag shared on class items, so every class in classBest is cleared
      // before returning; the early returns above run before any flag is set.
      foreach ( BestEntry tempBestEntry in classBest )
      {
        ClassLexicon.GetItem(tempBestEntry.ID).Data = 0;
      }
    }

    /// <summary>
    /// Decodes a permutation index into _classBubbles as a mixed-radix number whose digit i has
    /// base _classCounts[i], word 0 being the lowest digit; it needs _permutationCount to equal the
    /// product of all _classCounts, as SetUsableDepth leaves it. Example: counts {2, 3}, total 6,
    /// index 5: i = 1 gives product 2 and digit 2, leaving 1; i = 0 gives digit 1; check 1 + 2 × 2
    /// = 5.
    /// </summary>
    public void SetPermutation( int permutationIndex )
    {
      int product = _permutationCount;

      for ( int i = _depth - 1; i >= 0; i-- )
      {
        product /= _classCounts[i];
        _classBubbles[i] = ( permutationIndex / product );
        permutationIndex -= _classBubbles[i]*product;
      }
    }

    /// <summary>
    /// Sums the probability of every scored permutation by the class it gives word offsetFromEnd
    /// and returns the top class, or null when that word is not tagged or nothing passes
    /// PredictionThreshold. Uses full table row offsetFromEnd when it exists, else _tagBest, and
    /// prints the summed list to the console.
    /// </summary>
    public LexItem GetMostLikelyTag( int offsetFromEnd )
    {
      int count;
      LexItem item;
      double probability;
      bool fullOnly = false;

      if ( offsetFromEnd >= _depth )
      {
        return null;
      }

      Best best = new Best( 200 );

      if ( offsetFromEnd < _fullDepth )
      {
        fullOnly = true;
        count = _runningCounts[offsetFromEnd];
      }
      else
      {
        fullOnly = false;
        count = _tagBest.EntryCount;
      }


      for ( int permutationIndex = 0; permutationIndex < count; permutationIndex++ )
      {
        if ( fullOnly )
        {
          SetPermutation( permutationIndex );
          probability = _fullProbabilities[offsetFromEnd][permutationIndex] / _fullProbabilitySums[offsetFromEnd]; 
        }
        else
        {
          SetPermutation( _tagBest.EntryList[permutationIndex].ID );
          probability = _tagBest.EntryList[permutationIndex].Probability;
        }

        // Tiny probabilities can't have generated words. Stop now instead of waste time.
        if ( probability < PredictionThreshold )
        {
          if ( fullOnly )
          {
            continue;
          }
          break;
        }

        item = _conditionalPiles[offsetFromEnd].GetNodeAt( _classBubbles[offsetFromEnd] ).Item;
        best.InsertItemAdditively( item, probability );
      }

      Console.WriteLine( "Best" );
      foreach ( BestEntry entry in best.EntryList )
      {
        Console.WriteLine ( "{0} {1}", entry.Item.Text, entry.Probability );
      }

      if ( best.EntryCount > 0 )
      {
        return best.EntryList[0].Item;
      }
      else
      {
        return null;
      }
    }

    public void OutputTags()
    {
    }

    /// <summary>
    /// Shortens _depth and computes _permutationCount. It stops before the first word with no
    /// classes; after Order - 1 consecutive single-class words, once at least DepthNeeded words are
    /// in, it stops after that word; without Viterbi it stops before a word that would push the
    /// count past _permutationLimit. Example: Order 3, DepthNeeded 3, class counts 2, 1, 1, 4: the
    /// run of ones reaches 2 at word 2, so _depth becomes 3 and _permutationCount 2.
    /// </summary>
    public void SetUsableDepth()
    {
      int consecutiveCount = 0;
      ListPile pile;

      _permutationCount = 1;
      for ( int i = 0; i < _depth; i++ )
      {
        pile = _wordItems[i].ConditionalPile;
        if ( pile == null || pile.NodeCount == 0 )
        {
          _depth = i;
          return;
        }

        if ( pile.NodeCount == 1 )
        {
          consecutiveCount++;
          if ( consecutiveCount >= Order - 1 && i + 1 >= DepthNeeded )
          {
            _depth = i + 1;
            return;
          }
        }
        else
        {
          // Single-class words would multiply by 1, so only larger piles are multiplied in; the
          // division undoes the multiply for the word that is left out.
          _permutationCount *= pile.NodeCount;
          if ( !UseViterbi && _permutationCount > _permutationLimit )
          {
            _permutationCount /= pile.NodeCount;
            _depth = i;
            return;
          }
          consecutiveCount = 0;
        }
      }
    }

    /// <summary>
    /// Needs _depth and _wordItems from AssignTags and a nonempty class pile for each kept word, as
    /// SetUsableDepth leaves them; _classItems gets one extra slot so a null can follow the last
    /// class.
    /// </summary>
    public void InitializeTrackingArrays()
    {
      _classCounts      = new int[_depth];
      _classBubbles     = new int[_depth];
      _runningCounts    = new int[_depth];
      _conditionalPiles = new ListPile[_depth];
      _classItems       = new LexItem[_depth + 1];

      if ( UseFull )
      {
        _fullProbabilities   = new double[_depth][];
        _fullProbabilitySums = new double[_depth];
      }

      for ( int i = 0; i < _depth; i++ )
      {
        _classBubbles[i] = 0;
        _conditionalPiles[i] = _wordItems[i].ConditionalPile;
        _classCounts[i]      = _conditionalPiles[i].NodeCount;

        // _runningCounts[i] is the product of the class counts of words 0..i, the number of class
        // choices for those words; the last one equals _permutationCount.
        if ( i == 0 )
        {
          _runningCounts[i] = _classCounts[i];
        }
        else
        {
          _runningCounts[i] = _classCounts[i] * _runningCounts[i - 1];
        }

        // Row i is kept only while all four conditions hold. The running count never shrinks,
        // since every count is at least 1, so kept rows always form a prefix and _fullDepth counts
        // them. Example: counts 3, 4, 10 give 3, 12, 120, so rows 0 and 1 are kept and _fullDepth
        // is 2.
        if ( UseFull 
          && _runningCounts[i] < _fullCountLimit 
          && i < _fullDepthLimit 
          && i < DepthNeeded )
        {
          _fullDepth = i + 1;
          _fullProbabilities[i]   = new double[_runningCounts[i]];
          for( int j = 0; j < _runningCounts[i]; j++)
          {
            _fullProbabilities[i][j] = 0;
          }
          _fullProbabilitySums[i] = 0.0;
        }
      }
    }

    /// <summary>
    /// Ignores null or empty input; otherwise tags at most DepthLimit words, trimmed further by
    /// SetUsableDepth, and leaves the results in _tagBest and the full tables for the read methods.
    /// </summary>
    public void AssignTags( LexItem[] wordItems )
    {
      double logProbability;
      double probability;
      ListNode node;

      if ( wordItems == null || wordItems.Length == 0 )
      {
        return;
      }

      _depth = wordItems.Length;
      if ( _depth > DepthLimit )
      {
        _depth = DepthLimit;
      }
      _fullDepth = 0;
      _wordItems = wordItems;

      // Reset _depth and _permutationCount
      SetUsableDepth();
      InitializeTrackingArrays();

      _tagBest.Reset();
      // The slot after the last class stays null.
      _classItems[_depth] = null;

      if ( UseViterbi )
      {
        _fullDepth = 0;
        // The full tables are not filled on this path, so readers fall back to _tagBest.
        int permutationIndex = GetViterbiIndex();
        // Viterbi yields one path, stored with certainty 1.0. A return of -1 stores nothing.
        if ( permutationIndex >= 0 )
        {
          _tagBest.InsertID( permutationIndex, 1.0 );
        }
      }
      else
      {
        // Make a permutation of possibilities. We pay rather heavy penalties for pursuing a class
        // sequence that ends in a path that has zero probability. That's why we limit the depth used
        // to the Hmm.Order value if the last part of the sequence is certain.
        for ( int permuationIndex = 0; permuationIndex < _permutationCount; permuationIndex++ )
        {
          // When inserting the viable parts of the permutation into the list,
          // add in a constant to avoid log(0) conditions. This won't change relative
          // probability values in the final class tag probabilities while enabling
          // a sequence to be considered viable even when the probability for a constituent
          // tag is zero.
          for ( int d = 0; d < _depth; d++ )
          {
            // Word d's current class goes to slot _depth - d - 1, so position _depth - 1 fills
            // slot 0.
            node = _conditionalPiles[d].GetNodeAt( _classBubbles[d] );
            _classItems[_depth - d - 1] = node.Item;
          }

          logProbability = ComputePermutationLogProbability();
          if( _fullDepth > 0 )
          {
            // Each full row d adds this permutation's probability to the cell for its classes of
            // words 0..d; the modulo keeps exactly those low digits. Example: counts {2, 3}, index
            // 5: row 0 gets cell 5 % 2 = 1.
            probability = Math.Exp( logProbability );
            for ( int d = 0; d < _fullDepth; d++ )
            {
              _fullProbabilities[d][permuationIndex % _runningCounts[d]] += probability;
              _fullProbabilitySums[d] += probability;
            }
          }

          // Small runs print every permutation with its log probability; larger ones print the
          // first ten _tagBest entries after the loop.
          if ( _permutationCount < 25 )
          {
            Console.WriteLine( "{0:000} {1} {2}", permuationIndex, GetPermutationString(), logProbability );
          }

          // Scores enter _tagBest keyed by permutation index and shifted by LogOffset.
          if ( _tagBest.IsViable( LogOffset + logProbability ) )
          {
            _tagBest.InsertID( permuationIndex, LogOffset + logProbability );
          }

          // Advances _classBubbles like an odometer: digit 0 moves fastest, and a digit that
          // reaches its class count wraps to 0 and carries into the next. This order makes the
          // loop index equal the index SetPermutation decodes.
          for ( int d = 0; d < _depth; d++ )
          {
            _classBubbles[d]++;
            if ( _classBubbles[d] < _classCounts[d] )
            {
              break;
            }

            _classBubbles[d] = 0;
          }
        }

        if ( _permutationCount >= 25 )
        {
          int count = 10;
          for ( int j = 0; j < count; j++ )
          {
            BestEntry entry = _tagBest.EntryList[j];
            SetPermutation ( entry.ID );
            
            Console.WriteLine( "{0:000} {1} {2}", entry.ID, GetPermutationString(), entry.Probability - LogOffset );
          }
        }

        if( _fullDepth > 0 )
        {
          double probabilitySum;

          for ( int i = 0; i < _fullDepth; i++ )
          {
            // The loop below runs over all _runningCounts[i] cells of row i.
            probabilitySum = 1.0 / _fullProbabilitySums[i];

            // Normalize.
            for( int j = 0; j < _runningCounts[i]; j++)
            {
              _fullProbabilities[i][j] *= probabilitySum;
            }
            // The row now sums to 1, so readers dividing by this sum get the same values.
            _fullProbabilitySums[i] = 1.0;
          }
        }

        // Removes the LogOffset shift; the readers then compare the entries with
        // PredictionThreshold as probabilities.
        _tagBest.LogNormalize( LogOffset );
      }

      // _wordItems is set only while AssignTags runs, so the bias lookups that read it belong to
      // this call.
      _wordItems = null;
    }

    /// <summary>
    /// Also rewrites _classItems from _classBubbles, so calling it after SetPermutation leaves the
    /// slots matching that permutation; the text lists the classes from slot 0 up, each followed by
    /// a space.
    /// </summary>
    public string GetPermutationString()
    {
      ListNode node;

      for ( int j = 0; j < _depth; j++ )
      {
        node = _conditionalPiles[j].GetNodeAt( _classBubbles[j] );
        _classItems[_depth - j - 1] = node.Item;
      }

      string text = "";
      for ( int j = 0; j < _depth; j++ )
      {
        text += _classItems[j].Text;
        text += " ";
      }

      return text;
    }


    // This is a set up function that runs based on the order we have defined.
    public void RunForwardBackward( bool useBackward )
    {
      // The order is capped by _depth, so short sequences use the lower variant; a depth of 1, or
      // any order other than 2 or 3, throws.
      int order = Order;

      if ( _depth < order )
      {
        order = _depth;
      }

      if ( order == 2 )
      {
        RunFirstOrderForwardBackward( useBackward );
      }
      else if ( order == 3 )
      {
        RunSecondOrderForwardBackward( useBackward );
      }
      else
      {
        throw new Exception( "Forward-backward algorithm only supported for 2nd and 3rd order paths." );
      }
    }


    /// <summary>
    /// Forward pass from position _depth - 1 to word 0, with an optional backward pass. Row r of
    /// each table belongs to pile _depth - 1 - r. Returns early if any pile exceeds OverlapLimit.
    /// </summary>
    public void RunFirstOrderForwardBackward( bool useBackward )
    {
      ListNode parentNode        = null;
      ListNode childNode         = null;
      ListPile parentPile        = null;
      ListPile childPile         = null;

      ListNode node;
      ListPile pile;
      LexItem item;

      double factor;
      double term;
      double probability;
      double normalizer;
      double bias;
      
      double[] alphas;
      double[] betas;
      
      int maxClassCount = 1;

      double[][] forwardAlphas = new double[_depth][];
      double[][] backwardBetas = new double[_depth][];
      double[]   normalizers   = new double[_depth];
      
      double[] biasList;

      int xAlpha;

      for ( xAlpha = 0; xAlpha < _depth; xAlpha++ )
      {
        parentPile = _conditionalPiles[xAlpha];
        if ( parentPile.NodeCount > OverlapLimit )
        {
          return;
        }

        if ( parentPile.NodeCount > maxClassCount )
        {
          maxClassCount = parentPile.NodeCount;
        }

        forwardAlphas[_depth - 1 - xAlpha] = new double[parentPile.NodeCount];
        if ( useBackward )
        {
          backwardBetas[_depth - 1 - xAlpha] = new double[parentPile.NodeCount];
        }
      }

      parentPile = _conditionalPiles[_depth - 1];

      alphas = forwardAlphas[0];
      factor = 0.0;
      for ( xAlpha = 0; xAlpha < parentPile.NodeCount; xAlpha++ )
      {
        parentNode  = parentPile.GetNodeAt( xAlpha );
        item        = parentNode.Item;
        bias        = GetBias( _initialBiasType, parentPile, parentNode, _wordItems[_depth - 1] );
        // Position _depth - 1 starts from the class unigram probability times the initial bias;
        // the row is then scaled to sum to 1, and an all-zero row is left as it is.
        probability = ClassLexicon.GetProbability( item ) * bias;

        forwardAlphas[0][xAlpha] = probability;
        factor += probability;
      }

      if ( factor > 0 )
      {
        normalizer = 1.0 / factor;
        for ( xAlpha = 0; xAlpha < parentPile.NodeCount; xAlpha++ )
        {
          forwardAlphas[0][xAlpha] *= normalizer;
        }
      }
      else
      {
        normalizer = 1.0;
      }

      normalizers[0] = normalizer;

      int i            = _depth - 2;
      int initialIndex = 1;

      while ( initialIndex < _depth )
      {
        alphas      = forwardAlphas[initialIndex];
        betas       = forwardAlphas[initialIndex - 1];
        parentPile  = _conditionalPiles[i + 1];
        childPile   = _conditionalPiles[i];
        factor      = 0.0;

        // Each newer class j sums, over older classes k, the transition probability from k's child
        // pile times k's alpha, then is weighted by its word's bias; an older class with no child
        // pile contributes 0.
        for ( int j = 0; j < childPile.NodeCount; j++ )
        {
          childNode   = childPile.GetNodeAt( j );
          probability = 0.0;

          for ( int k = 0; k < parentPile.NodeCount; k++ )
          {
            parentNode  = parentPile.GetNodeAt( k );
            item        = parentNode.Item;
            term        = 0.0;
            ListPile classConditionalPile = item.ChildPile;
            if ( classConditionalPile != null )
            {
              node = classConditionalPile.GetNode( childNode.Item );
              term = classConditionalPile.GetProbability( node ) * betas[k];
            }

            probability += term;
          }

          probability *= GetBias( _normalBiasType, childPile, childNode, _wordItems[i] );
          factor += probability;
          alphas[j]   = probability;
        }

        if ( factor > 0.0 )
        {
          normalizer = 1.0 / factor;
          for ( int j = 0; j < childPile.NodeCount; j++ )
          {
            alphas[j] *= normalizer;
          }
        }
        else
        {
          normalizer = 1.0;
        }

        normalizers[0] = normalizer;
        initialIndex++;
        i--;
      }
      if ( !useBackward )
      {
        return;
      }

      // Backward pass: the betas of word 0 start at 1.0, and each older class sums transition ×
      // newer beta × newer bias; the newer biases are computed once per step into biasList.
      biasList   = new double[maxClassCount];

      parentPile = _conditionalPiles[0];
      alphas = backwardBetas[_depth - 1];

      // Initialize the backward function to 1.0.
      for ( xAlpha = 0; xAlpha < parentPile.NodeCount; xAlpha++ )
      {
        backwardBetas[_depth - 1][xAlpha] = 1.0;
      }
        
      // Now we run over the beta values using the forward alpha values.
      int m            = _depth - 2;
      initialIndex     = 1;

      while ( initialIndex < _depth )
      {
        alphas      = backwardBetas[m];
        betas       = backwardBetas[m + 1];
        parentPile  = _conditionalPiles[initialIndex];
        childPile   = _conditionalPiles[initialIndex - 1];

        // This loop here is an optimization.  It avoids calling GetBias many times per
        // parent node (i.e. bigram|unigram).
        for ( int j = 0; j < childPile.NodeCount; j++ )
        {
          childNode   = childPile.GetNodeAt( j );
          biasList[j] = GetBias( _normalBiasType, childPile, childNode, _wordItems[initialIndex - 1] );
        }

        factor = 0.0;
        for ( int j = 0; j < parentPile.NodeCount; j++ )
        {
          parentNode  = parentPile.GetNodeAt( j );
          probability = 0.0;
          item        = parentNode.Item;
          pile        = item.ChildPile;

          for ( int k = 0; k < childPile.NodeCount; k++ )
          {
            childNode   = childPile.GetNodeAt( k );
            term        = 0.0;
            if ( pile != null )
            {
              node        = pile.GetNode( childNode.Item );
              term        = pile.GetProbability( node ) * betas[k];
              term       *= biasList[k];
            }
            probability += term;
          }

          alphas[j]   = probability;
          factor     += probability;
        }

        if ( factor > 0.0 )
        {
          normalizer = normalizers[m];
          for ( int j = 0; j < parentPile.NodeCount; j++ )
          {
            alphas[j] *= normalizer;
          }
        }

        initialIndex++;
        m--;
      }

      // Multiplies each forward row by its backward row; the row of word 0 is skipped since its
      // betas are 1.0.
      int d = _depth - 1;
      for ( int j = 0; j < _depth - 1; j++ )
      {
        parentPile  = _conditionalPiles[d];

        for ( int k = 0; k < parentPile.NodeCount; k++ )
        {
          forwardAlphas[j][k] *= backwardBetas[j][k];
        }

        d--;
      }
    }


    public void RunSecondOrderForwardBackward( bool useBackward )
    {
    }


    public int GetViterbiIndex()
    {
      // The order is capped by _depth: orders 1 and 2 use the first-order pass, 3 the second-order
      // one, and anything higher throws.
      int order = Order;

      if ( _depth < order )
      {
        order = _depth;
      }

      if ( order == 1 || order == 2 )
      {
        return GetFirstOrderViterbiIndex();
      }
      else if ( order == 3 )
      {
        return GetSecondOrderViterbiIndex();
      }
      else
      {
        throw new Exception( "Viterbi algorithm only supported for 2nd and 3rd order paths." );
      }
    }

    /// <summary>
    /// Second-order Viterbi over pairs of adjacent classes, each pair flattened as newer class ×
    /// older word's count + older class. A pair's score is the best, over the class of the word
    /// before them, of log P(newer | two earlier) + log bias + that earlier pair's score. It is
    /// reached only at order 3, so _depth is at least 3.
    /// </summary>
    public int GetSecondOrderViterbiIndex()
    {
      ListNode parentNode;
      ListPile parentPile           = null;
      ListNode childNode            = null;
      ListNode btNode               = null;
      ListNode bbtNode              = null;
      ListPile childPile            = null;
      ListPile btPile               = null;
      ListPile bbtPile              = null;

      LexItem item;
      double biasChild, biasParent;
      double logProbability;
      double probability;
      double logMax = 0.0;
      int prob2Index = 0;
      double[] betas;
      double[] alphas;
      int[][] backPointers = new int[_depth][];
      
      int maxListSize = 0;
      int listSize;
      double[][] alphaPairs;
      
      // The back pointer table for piles j - 1 and j sits at index _depth - j, sized by their pair
      // count; two alpha rows of the largest pair count are reused in alternation.
      for ( int j = 1; j < _depth; j++ )
      {
        listSize = _conditionalPiles[j-1].NodeCount * _conditionalPiles[j].NodeCount;
        if ( listSize > maxListSize )
        {
          maxListSize = listSize;
        }

        backPointers[_depth - j] = new int[listSize];
      }

      alphaPairs = new double[2][];
      for ( int j = 0; j < 2; j++ )
      {
        alphaPairs[j]    = new double[maxListSize];
      }
      
      btPile = _conditionalPiles[_depth - 1];    
      alphas = alphaPairs[0];
      // Position _depth - 1: log unigram plus log initial bias.
      for ( int j = 0; j < btPile.NodeCount; j++ )
      {
        childNode   = btPile.GetNodeAt( j );
        item        = childNode.Item;
        biasChild   = GetLogBias( _initialBiasType, btPile, childNode, _wordItems[_depth - 1] );
        probability = Math.Log( ClassLexicon.GetProbability( item ) );
        alphaPairs[0][j] = probability + biasChild;
      }


      btPile      = _conditionalPiles[_depth - 1];
      bbtPile     = _conditionalPiles[_depth - 2];

      alphas      = alphaPairs[1];
      betas       = alphaPairs[0];

      int mn = 0;
      // First pair step: word _depth - 2 against position _depth - 1, with the older class's child
      // pile as the transition and small probabilities floored at LogProbabilityThreshold.
      for ( int i = 0; i < bbtPile.NodeCount; i++ )
      {
        parentNode = bbtPile.GetNodeAt( i );
        biasParent = GetLogBias( _normalBiasType, bbtPile, parentNode, _wordItems[_depth - 2] );
        for ( int j = 0; j < btPile.NodeCount; j++ )
        {
          childNode   = btPile.GetNodeAt( j );
          item        = childNode.Item;
          probability = 0.0;
          childPile   = item.ChildPile;
          if ( childPile != null )
          {
            btNode      = childPile.GetNode( parentNode.Item );
            probability = childPile.GetProbability( btNode );
          }
          
          if ( probability <= ProbabilityThreshold )
          {
            logProbability = LogProbabilityThreshold; 
          }
          else
          {
            logProbability = Math.Log( probability );
          }

          logProbability += biasParent + betas[j];

          alphas[mn] = logProbability;
          mn++;
        }
      }

      // Slots 0 and 1 of _classItems are overwritten with candidate earlier classes in the loop
      // below; the final GetPermutationString rebuilds every slot from the chosen permutation.
      _classItems[Order - 1] = null;

      int c = _depth - 3;
      int initialIndex = 2;
      // Each step adds one newer word, pile c, and keeps for every (newer, middle) pair the best
      // class of the word before the middle one, recording it in backPointers; k == 0 resets
      // logMax.
      while ( initialIndex < _depth )
      {
        alphas      = alphaPairs[initialIndex % 2];
        betas       = alphaPairs[(initialIndex + 1) % 2];

        btPile      = _conditionalPiles[c + 2];
        bbtPile     = _conditionalPiles[c + 1];
        parentPile  = _conditionalPiles[c];

        int mn1 = 0;
        for ( int i = 0; i < parentPile.NodeCount; i++ )
        {
          bbtNode      = parentPile.GetNodeAt( i );
          item         = bbtNode.Item;
          biasParent   = GetLogBias( _normalBiasType, parentPile, bbtNode, _wordItems[c] );

          int mn2 = 0;
          for ( int j = 0; j < bbtPile.NodeCount; j++ )
          {
            btNode      = bbtPile.GetNodeAt( j );
            _classItems[1] = btNode.Item;
            for ( int k = 0; k < btPile.NodeCount; k++ )
            {
              childNode   = btPile.GetNodeAt( k );
              _classItems[0] = childNode.Item;

              probability = ComputeProbability( item, 0, Order );

              if ( probability <= ProbabilityThreshold )
              {
                logProbability = LogProbabilityThreshold;
              }
              else
              {
                logProbability = Math.Log( probability );
              }

              logProbability += biasParent + betas[mn2];

              if ( ( k == 0 ) || logProbability > logMax )
              {
                logMax    = logProbability;
                prob2Index = k;
              }

              mn2++;
            }

            alphas[mn1] = logMax;
            backPointers[initialIndex][mn1] = prob2Index;

            mn1++;
          }
        }

        initialIndex++;
        c--;
      }

      int  indexC   = 0;
      int indexBbt = 0;
      int indexBt  = 0;

      double maxBelief = 0.0;
      int mn4 = 0;
      int index;
      
      // Picks the best final pair of words 0 and 1, and the class of word 2 through the last back
      // pointer table.
      for ( int i = 0; i < parentPile.NodeCount; i++ )
      {
        for ( int j = 0; j < bbtPile.NodeCount; j++ )
        {
          if ( ( mn4 == 0 ) || alphas[mn4] > maxBelief )
          {
            maxBelief      = alphas[mn4];
            indexC = i;
            indexBbt       = j;
            indexBt  = backPointers[_depth - 1][mn4];
          }
          mn4++;
        }
      }

      // Walks the back pointers toward older words and builds the permutation index from each
      // word's class times _runningCounts of the word before it, the layout SetPermutation
      // decodes.
      index = indexC;
      int m = 1;
      int n = _depth - 2;
      while ( m < _depth - 2 )
      {
        bbtPile    = _conditionalPiles[m + 1];
        indexC = indexBbt;
        indexBbt  = indexBt;
        indexBt    = backPointers[n][indexC * bbtPile.NodeCount + indexBbt];
        index = index + indexC * _runningCounts[m - 1];
        m++;
        n--;
      }

      index += indexBbt * _runningCounts[_depth - 3];
      index += indexBt  * _runningCounts[_depth - 2];
      
      SetPermutation( index );
      Console.WriteLine( "{0:000} {1} {2}", index, GetPermutationString(), maxBelief);

      return index;
    }
    
    
    /// <summary>
    /// Returns -1 without tagging if any pile exceeds OverlapLimit, else the permutation index of
    /// the best path. Scores are log probability plus log bias; transitions at or below
    /// ProbabilityThreshold count as LogProbabilityThreshold; minimalList keeps, per step and newer
    /// class, the best older class.
    /// </summary>
    public int GetFirstOrderViterbiIndex()
    {
      ListNode parentNode        = null;
      ListNode childNode         = null;
      ListPile parentPile        = null;
      ListPile childPile         = null;
      ListNode node;
      ListPile pile;
      LexItem item;
      double bias;
      double probability;
      double logProbability;
      
      double squarePairMax       = 0.0;
      int prevIndex        = -1;

      double[] currentList;
      double[] priorList;

      int[][] minimalList = new int[_depth][];
      double[][] alphaPairs;

      int maxClassCount = 0;

      // Find out which node to start with for the viterbi reverse pass.
      for ( int i = 0; i < _depth; i++ )
      {
        parentPile = _conditionalPiles[i];
        if ( parentPile.NodeCount > OverlapLimit )
        {
          return -1;
        }

        if ( parentPile.NodeCount > maxClassCount )
        {
          maxClassCount = parentPile.NodeCount;
        }
        minimalList[_depth - 1 - i] = new int[parentPile.NodeCount];
      }

      // Only rows 0 and 1 are used, alternating by step parity.
      alphaPairs = new double[Order][];
      for ( int permutationIndex = 0; permutationIndex < Order; permutationIndex++ )
      {
        alphaPairs[permutationIndex]  = new double[maxClassCount];
      }


      parentPile = _conditionalPiles[_depth - 1];
      currentList = alphaPairs[0];

      for ( int j = 0; j < parentPile.NodeCount; j++ )
      {
        parentNode  = parentPile.GetNodeAt( j );
        item        = parentNode.Item;
        bias        = GetLogBias( _initialBiasType, parentPile, parentNode, _wordItems[_depth - 1] );
        alphaPairs[0][j]    = Math.Log( ClassLexicon.GetProbability( item ) ) + bias;
        // Row 0 belongs to position _depth - 1; its back pointers are identities.
        minimalList[0][j] = j;
      }

      int prevIndexCount     = _depth - 2;
      int ititialIndex = 1;

      while ( ititialIndex < _depth )
      {
        currentList = alphaPairs[ititialIndex % 2];
        priorList   = alphaPairs[( ititialIndex + 1 ) % 2];
        parentPile  = _conditionalPiles[prevIndexCount + 1];
        childPile   = _conditionalPiles[prevIndexCount];

        // For each newer class m, keeps the older class n with the highest prior score + log
        // transition + log bias of m; n == 0 resets the running maximum.
        for ( int m = 0; m < childPile.NodeCount; m++ )
        {
          childNode       = childPile.GetNodeAt( m );
          bias            = GetLogBias( _normalBiasType, childPile, childNode, _wordItems[prevIndexCount] );

          for ( int n = 0; n < parentPile.NodeCount; n++ )
          {
            parentNode  = parentPile.GetNodeAt( n );
            item        = parentNode.Item;
            probability = 0.0;
            pile        = item.ChildPile;
            if ( pile != null )
            {
              node = pile.GetNode( childNode.Item );
              probability = pile.GetProbability( node );
            }

            if ( probability <= ProbabilityThreshold )
            {
              logProbability = LogProbabilityThreshold;
            }
            else
            {
              logProbability = Math.Log( probability );
            }

            logProbability += bias + priorList[n];

            if ( ( n == 0 ) || logProbability > squarePairMax )
            {
              squarePairMax = logProbability;
              prevIndex     = n;
            }
          }

          currentList[m] = squarePairMax;
          minimalList[ititialIndex][m] = prevIndex;
        }

        ititialIndex++;
        prevIndexCount--;
      }

      // Chooses the best class of word 0 from the last filled row.
      for ( int i = 0; i < _conditionalPiles[0].NodeCount; i++ )
      {
        if ( ( i == 0 ) || ( currentList[i] > squarePairMax ) )
        {
          squarePairMax = currentList[i];
          prevIndex     = i;
        }
      }

      int max   = 0;
      int index = 0;
      int reverseIndex = _depth - 1;

      // Backtracks from word 0 toward older words: the current class is word index's digit,
      // weighted by _runningCounts[index - 1], and minimalList gives the class of the next older
      // word. Example: counts {2, 3}, class 1 for word 0 and 2 for word 1 give 1 + 2 × 2 = 5.
      while ( index < _depth )
      {
        if ( index == 0 )
        {
          max = prevIndex;
        }
        else
        {
          max = max + prevIndex * _runningCounts[( index - 1 )];
        }

        prevIndex = minimalList[reverseIndex][prevIndex];
        index++;
        reverseIndex--;
      }

      SetPermutation( max );

      Console.WriteLine( "{0:000} {1} {2}", max, GetPermutationString(), squarePairMax );

      return max;
    }

    /// <summary>
    /// Log-space form of GetBias; None maps to 0, the log of 1.
    /// </summary>
    double GetLogBias( TaggerBiasType biasType, ListPile conditionalPile, ListNode classNode, LexItem wordItem )
    {
      if ( biasType == TaggerBiasType.None )
      {
        return 0.0;
      }

      return Math.Log( GetBias( biasType, conditionalPile, classNode, wordItem ) );
    }

    /// <summary>
    /// The base is the class's probability in the word's class pile. PWGLinear multiplies by the
    /// word's tagger probability and divides by the class unigram, Bayes' rule turning P(C|W) into
    /// P(W|C) when the pile gives P(C|W). The Lazy variants skip the word factor, which is the same
    /// for every class of one word. Dummy takes the normal bias type.
    /// </summary>
    double GetBias( TaggerBiasType biasType, ListPile conditionalPile, ListNode classNode, LexItem wordItem )
    {
      if ( biasType == TaggerBiasType.None )
      {
        return 1.0;
      }
      double biasProbability = conditionalPile.GetProbability( classNode );

      if ( biasType == TaggerBiasType.Dummy )
      {
        biasType = _normalBiasType;
      }

      switch ( biasType )
      {
        case TaggerBiasType.None:
          return 1.0;
        case TaggerBiasType.PWGLinear:
          if ( wordItem != null )
          {
            biasProbability *= WordLexicon.GetTaggerProbability( wordItem );
          }
          biasProbability /= ClassLexicon.GetProbability( classNode.Item );
          return biasProbability;
        case TaggerBiasType.PWGLazyLinear:
          biasProbability /= ClassLexicon.GetProbability( classNode.Item );
          return biasProbability;
        case TaggerBiasType.PWGTrilevel:
          if ( wordItem != null )
          {
            biasProbability *= WordLexicon.GetTaggerProbability( wordItem );
          }
          biasProbability /= ClassLexicon.GetProbability( classNode.Item );
          // Trilevel variants reduce the ratio to three weights. Example: 0.05 is below 0.1 but
          // not 0.01, so 0.5 is returned.
          if ( biasProbability < 0.01 )
          {
            return 0.125;
          }
          else if ( biasProbability < 0.1 )
          {
            return 0.5;
          }

          return 1.0;
        case TaggerBiasType.PWGLazyTrilevel:
          biasProbability /= ClassLexicon.GetProbability( classNode.Item );
          if ( biasProbability < 0.01 )
          {
            return 0.125;
          }
          else if ( biasProbability < 0.1 )
          {
            return 0.5;
          }
          return 1.0;
      }

      return 1.0;
    }

    /// <summary>
    /// Log probability of the current _classItems sequence from slot 0 up: slot 0 uses its unigram
    /// and the initial bias, and each later slot uses ComputeProbability over up to Order - 1
    /// earlier slots plus the normal bias. The class being scored is lifted out and its slot set
    /// null, which ends the history before it; the next round restores it.
    /// </summary>
    double ComputePermutationLogProbability()
    {
      double probability      = 0.0;
      double bias             = 0.0;
      double logProbability   = 0.0;
      int shortestTaggedWord  = 1;
      int numberOfClassTags   = _depth;
      int lastIndex           = 0;
      int rounds;
      
      // Example: _depth 4, Order 3 scores slot 0 by unigram, slot 1 at order 2 after slot 0, slot
      // 2 at order 3 after slots 0 and 1, and slot 3 at order 3 after slots 1 and 2; rounds
      // reaches shortestTaggedWord = 2 there.
      if ( _depth > Order )
      {
        shortestTaggedWord = _depth - Order + 1;
        numberOfClassTags      = Order;
      }
      
      LexItem tempItem = null;

      rounds = 0;
      int child  = 0;
      // parent walks the word arrays down from _depth - 1 while child walks _classItems up from 0,
      // so both name the same word.
      int parent = _depth - 1;

      while ( rounds < shortestTaggedWord )
      {
        if ( child > 0 && child <= _depth )
        {
          _classItems[child - 1] = tempItem;
        }
        
        if ( child < _depth )
        {
          tempItem = _classItems[child];
        }
        
        _classItems[child] = null;

        int previousChild = rounds;
        if ( child >= numberOfClassTags - 1 )
        {
          rounds++;
        }
        
        lastIndex = child - previousChild + 1;
        // Slot previousChild is null only for the first class, which has no history.
        if( _classItems[previousChild] == null )
        {
          bias = GetLogBias( _initialBiasType, _conditionalPiles[parent], _conditionalPiles[parent].GetNodeAt( _classBubbles[parent] ), _wordItems[parent] );
          probability = ClassLexicon.GetProbability( tempItem );
        }
        else
        {
          bias = GetLogBias( _normalBiasType, _conditionalPiles[parent], _conditionalPiles[parent].GetNodeAt( _classBubbles[parent] ), _wordItems[parent] );
          probability = ComputeProbability( tempItem, previousChild, lastIndex );
        }

        // Avoids log(0.0) condition.
        if ( probability < ProbabilityThreshold )
        {
          logProbability += LogProbabilityThreshold;
        }
        else
        {
          logProbability += Math.Log( probability );
        }

        logProbability += bias;


        child++;
        parent--;
      }

      // Restores the last scored class so _classItems is whole again.
      if ( child > 0 && child <= _depth )
      {
        _classItems[child - 1] = tempItem;
      }

      return logProbability;
    }


    /// <summary>
    /// For order 3 with blending, takes 0.3 of the probability from the pile found from slot
    /// initialIndex + 1 and adds 0.7 of the one from slot initialIndex, the bigram, only when the
    /// first pile exists. Otherwise it uses the slot initialIndex pile alone. A missing pile or
    /// node gives 0, which callers floor. Example: 0.3 × 0.2 + 0.7 × 0.5 = 0.41.
    /// </summary>
    double ComputeProbability( LexItem classItem, int initialIndex, int order )
    {
      double probability        = 0.0;
      ListPile pile;
      ListPile pile2;
      ListNode node;
      ListNode node2;

      // Do this so that we can use a different formula for higher order items.
      if ( order == 3 && UseBlending )
      {
        pile = _classItems[initialIndex + 1].GetPile( _classItems, initialIndex + 2 );
        if ( pile != null )
        {
          node = pile.GetNode( classItem );
          if( node != null )
          {
            probability = 0.3 * pile.GetProbability( node );
          }

          // Blend in the bigram.
          pile2 = _classItems[initialIndex].GetPile( _classItems, initialIndex + 1 );
          if ( pile2 != null )
          {
            node2 = pile2.GetNode( classItem );
            if( node2 != null )
            {
              probability += 0.7 * pile2.GetProbability( node2 );
            }
          }
        }
      }
      else
      {
        pile = _classItems[initialIndex].GetPile( _classItems, initialIndex + 1 );
        if ( pile != null )
        {
          node = pile.GetNode( classItem );
          if ( node != null )
          {
            probability = pile.GetProbability( node );
          }
        }
      }

      return probability;
    }


    /// <summary>
    /// Builds each class's word pile by inverting the word-to-class piles: every word-class pair
    /// becomes a node for the word in the class's conditional pile, with the same hit count, and
    /// class piles are created on demand. ConvertClasses walks these piles, so this must run once
    /// the lexicons are loaded. Throws if either lexicon is missing.
    /// </summary>
    public void GeneratePWGConditionals()
    {
      if ( ClassLexicon == null || WordLexicon == null )
      {
        throw new Exception( "Need class and word lexicons" );
      }

      // Go over all words.
      foreach ( LexItem wordItem in WordLexicon.ItemList )
      {
        if ( wordItem.ConditionalPile != null )
        {
          foreach ( ListNode wordNode in wordItem.ConditionalPile.NodeList )
          {
            LexItem classItem = wordNode.Item;

            if ( classItem.ConditionalPile == null )
            {
              classItem.ConditionalPile = new ListPile();
            }
            classItem.ConditionalPile.InsertNode( wordItem, wordNode.HitCount );
          }
        }
      }
    }
  }
}
