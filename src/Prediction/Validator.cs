using System;
using System.Collections.Generic;


namespace PelteMex.Prediction
{
  //
  // Class used by trie walkers - callbacks validator
  //

  #region Validator
  public class Validator 
    {
    public SimpleValidationDelegate   OnSimpleValidation  { get; set; }
    public ComplexValidationDelegate  OnComplexValidation { get; set; }

    // yield properties are in terms of characters

    public int       MinLength                       { get; set; }             // yield length of results must be >= MinLength
    public int       MaxLength                       { get; set; }             // yield length of result must be <= MaxLength
    public int       MinHitCount                     { get; set; }
    public int       MaxHitCount                     { get; set; }
    public int       MinTotalHitCount                { get; set; }             // total hits of results in pile must be >= MinTotalHitCount
    public int       MaxTotalHitCount                { get; set; }             // total hits of results in pile must be <= MaxTotalHitCount
    public int       MinNodeCount                    { get; set; }
    public int       MaxNodeCount                    { get; set; }
    public int       MinYield                        { get; set; }             // min value of (characters) yielded
    public int       MaxYield                        { get; set; }             // max value of (character) yield
    public int       MinPrefixLength                 { get; set; }             // Char count prefix must be >= param - if set, only checked at beginning
    public int       MaxPrefixLength                 { get; set; }             // Char count of prefix must be <= - if set, only checked at beginning
    public double    MinProbability                  { get; set; }             // Post search threshold MIN applied to entry
    public double    MaxProbability                  { get; set; }             // Post search threshold MAX applied to entry
    public string    FixedPrefix                     { get; set; }             // Result must start with this prefix if set
    public bool      PreventRepeatedWords            { get; set; }             // Use past word context - avoid prediction of previously used words
    public bool      UseStrictExclusions             { get; set; }             // Will repeating be biased according to past usage . . .
    public int       RepeatLimit                     { get; set; }             // Words may be repeated (see UseStrictExclusions)
    public Dictionary<string, int> RepeatExclusionDictionary { get;set; }      // Key = lower case string, Value = count 
    public bool      UseExplicitExclusion            { get; set; }             // If set, the result will be checked for membership in the following dictionary
    public Dictionary<string,int> ExplicitExclusionDictionary { get;set; }     // Key = lower case string value = 0
    public bool      UseBoardExclusion               { get; set; }             // Board exclusion may be combined with repeat check to modify biasFactor
    public Dictionary<string, int> BoardExclusionDictionary { get; set; }      // Key = Symbol text (compare to source text) Value = 0
    public bool      UseModelExclusion               { get; set; }
    public Model     ExclusionModel                  { get; set; }             // Pass the model used to check for Exclusions
    public bool      UseClassRequirement             { get; set; }
    public List<string> ClassList                    { get; set; }             // A list of string prefixes checked against the conditional pile
    public Lexicon   WordLexicon                     { get; set; }             // Class will not participate unless set to the same lexicon as model which did both View and Validation.
    public Lexicon   ClassLexicon                    { get; set; }             // Secondary (class) lexicon (may be null)
    public bool      AllowPostValidation             { get; set; }             // On/Off switch for post validation
    public int       PostValidationThreshold         { get; set; }             // How many items in best list before post validation
    public static Context StaticContext              { get; set; }             // Context for search

    //
    // True if repeat exclusions used
    //

    public bool UseRepeatExclusion
      {
      get {return RepeatLimit > 0;}
      }

    //
    // True if delegate exists
    //

    public bool UsesDelegates
      {
      get
        {
        if (OnSimpleValidation == null && OnComplexValidation == null)
          return false;

        return true;
        }
      }

    public Validator()
      {
      MaxProbability = 1.0;
      UseStrictExclusions = true;
      AllowPostValidation = true;
      PostValidationThreshold = 500;
      }

    //
    // True if pass is guaranteed
    //

    public bool PassesEverything()
      {
      if (OnSimpleValidation != null)
        return false;

      if (OnComplexValidation != null)
        return false;

      if (RepeatLimit > 0 && RepeatExclusionDictionary != null && RepeatExclusionDictionary.Count > 0)
        return false;

      if (UseBoardExclusion && BoardExclusionDictionary != null && BoardExclusionDictionary.Count > 0)
        return false;

      if (UseExplicitExclusion && ExplicitExclusionDictionary != null && ExplicitExclusionDictionary.Count > 0)
        return false;

      if (UseModelExclusion)
        return false;

      if (MinLength > 0 || MaxLength > 0)
        return false;

      if (MinYield > 0 || MaxYield > 0)
        return false;

      if (FixedPrefix != null)
        return false;

      if (UseClassRequirement)
        return false;

      if (PreventRepeatedWords)
        return false;

      return true;
      }

    //
    // Check result with criteria set
    //

    public bool IsValid(LexItem item, ref double biasFactor)
      {
      // The bias factor is reset to 1.0 on every call; the caller's incoming value is never used.
      // Checks below only ever lower it to 1e-07 or reject.
      biasFactor = 1.0;

      //
      // Check delegates
      //

      if (OnSimpleValidation != null)
        {
        // Each subscribed delegate runs in turn, and the first one that returns false rejects the
        // item, so later handlers are skipped.
        foreach (SimpleValidationDelegate sv in OnSimpleValidation.GetInvocationList())
          {
          if (!sv(item.Text))
            return false;
          }
        }

      if (OnComplexValidation != null)
        {
        // Complex validators share one biasFactor by ref, so a later handler sees, and may
        // overwrite, the value an earlier one set.
        foreach (ComplexValidationDelegate cv in OnComplexValidation.GetInvocationList())
          {
          if (!cv(item, ref biasFactor))
            return false;
          }
        }

      //
      // Check repeat exclusion
      //

      if (RepeatLimit > 0 && RepeatExclusionDictionary != null)
        {
        int count = 0;
        // TryGetValue leaves count at 0 when the word is absent. The lookup lower-cases item.Text
        // to match the lower-case keys stored by AddRepeatExclusion.
        RepeatExclusionDictionary.TryGetValue(item.Text.ToLower(), out count);
        // With RepeatLimit 2, a word used twice has count 2 and is excluded, or down-weighted when
        // exclusions are not strict.
        if (count >= RepeatLimit)
          {
          if (UseStrictExclusions)
            return false;
          else
            biasFactor = 1e-07;
          }
        }

      //
      // Check board exclusion
      //

      if (UseBoardExclusion)
        {
        // This reads the dictionary without a null check, so UseBoardExclusion must only be true
        // when BoardExclusionDictionary is set. ResetBoardExclusions keeps that pairing.
        if (BoardExclusionDictionary.ContainsKey(item.Text.ToLower()))
          {
          if (UseStrictExclusions)
            return false;
          else
            biasFactor = 1e-07;
          }
        }

      //
      // Check explicit exclusion
      //  List provided by subject at time of session setup or adjustment during session
      //

      if (UseExplicitExclusion)
        {
        // Explicit exclusion always rejects, whatever UseStrictExclusions says. The dictionary
        // must be non-null whenever the flag is set.
        if (ExplicitExclusionDictionary.ContainsKey(item.Text.ToLower()))
          return false;
        }

      //
      // Check word has been excluded from the model (set UseModelExclusion and pass a model )
      //

      if (UseModelExclusion && ExcludedByModel(item))
        return false;

      //
      // Check yields
      //

      if (MinLength > 0)
        {
        if (item.Text.Length < MinLength)
          return false;
        }

      if (MaxLength > 0)
        {
        if (item.Text.Length > MaxLength)
          return false;
        }

      if (MinYield > 0)
        {
        // Yield is the number of characters the result adds beyond the typed input. For example,
        // "house" after 2 typed characters yields 3. StaticContext must be set before yield checks
        // run.
        if (item.Text.Length - StaticContext.CharacterCount < MinYield)
          return false;
        }

      if (MaxYield > 0)
        {
        if (item.Text.Length - StaticContext.CharacterCount > MaxYield)
          return false;
        }

      if (PreventRepeatedWords && StaticContext.WordCount > 0)
        {
        // This compares references, not text, so it only catches the same LexItem instance as the
        // last context word. It down-weights rather than rejects.
        if (item == StaticContext.WordContext[StaticContext.WordCount-1]) // Avoid repeating previous context entry
          biasFactor = 1e-07;
        }

      // Check prefix requirements

      if (FixedPrefix != null)
        {
        // StartsWith(string) here uses the current culture's comparison, not ordinal.
        if (!item.Text.StartsWith(FixedPrefix))
          return false;
        }

      if (UseClassRequirement)
        {
        if (!IsClassValid(item))
          return false;
        }

      return true;
      }

    //
    // Check for matching items in the final validated list of the model
    //

    public bool ExcludedByModel(LexItem item)
      {
      if (ExclusionModel == null)
        return false;

      // Items can be compared by ID only when both sides come from the same word lexicon.
      // Otherwise the text is compared ordinally.
      if (ExclusionModel.FinalLexicon == WordLexicon && WordLexicon != null)
        {
        foreach (BestEntry be in ExclusionModel.FinalBest)
          {
          // An item found in the exclusion model's final list is not excluded. Only items absent
          // from that list return true.
          if (be.Item.ID == item.ID)
            return false;
          }
        }
      else
        {
        foreach (BestEntry be in ExclusionModel.FinalBest)
          {
          if (string.CompareOrdinal(be.Item.Text, item.Text) == 0)
            return false;
          }
        }

      return true;
      }

    //
    // Check for membership in the List
    //

    public bool IsClassValid(LexItem item)
      {
      // With no class lexicon, or no conditional pile, the class rule does not apply and the item
      // passes.
      if (ClassLexicon == null)
        return true;

      if (item.ConditionalPile == null)
        return true;

      bool b = false;

      foreach (ListNode node in item.ConditionalPile)
        {
        foreach (string str in ClassList)
          {
          // A class-prefix match anywhere in the pile makes the item pass, since the method
          // returns b. The break leaves only the inner loop, so scanning continues over the
          // remaining nodes. ClassList must be non-null once a pile exists.
          if (node.Item.Text.StartsWith(str))
            {
            b = true;
            break;
            }
          }
        }

      return b;
      }

    public bool IsPileValid(Pile pile)
      {
      // For each bound here and below, zero means the bound is not set.
      if (MinTotalHitCount > 0)
        {
        if (pile.TotalHitCount < MinTotalHitCount)
          return false;
        }

      if (MaxTotalHitCount > 0)
        {
        if (pile.TotalHitCount > MaxTotalHitCount)
          return false;
        }

      if (MinNodeCount > 0)
        {
        if (pile.NodeCount < MinNodeCount)
          return false;
        }

      if (MaxNodeCount > 0)
        {
        if (pile.NodeCount > MaxNodeCount)
          return false;
        }

      return true;
      }

    public bool IsValidInitially()
      {
      if (MinPrefixLength > 0)
        {
        if (StaticContext.CharacterCount < MinPrefixLength) // Too little input for prediction by validator rules
          return false;
        }

      if (MaxPrefixLength > 0)
        {
        if (StaticContext.CharacterCount > MaxPrefixLength) // Too much input for prediction by validator rules
          return false;
        }

      return true;
      }

    public bool IsValidTerminally(Best best)
      {
      //
      // Check for post threshold choice
      //

      if (MinProbability > 0 || MaxProbability < 1.0)
        {
        // This filters the best list in place, so entries removed here are gone for every later
        // consumer.
        best.ThresholdEntries(MinProbability, MaxProbability); // subselect from best builder using these thresholds

        if (best.EntryCount == 0) // fail hit/frequency thresholds
          return false;
        }

     return true;
     }

    //
    // explicit exclusions
    //

    public void RemoveAllExplicitExclusions()
      {
      if (ExplicitExclusionDictionary == null)
        return;
      ExplicitExclusionDictionary.Clear();
      UseExplicitExclusion = false;
      }

    public void RemoveExplicitExclusion(string word)
      {
      if (ExplicitExclusionDictionary == null)
        return;

      ExplicitExclusionDictionary.Remove(word.ToLower());
      // The flag follows the dictionary, so it switches off automatically when the last entry is
      // removed.
      UseExplicitExclusion = ExplicitExclusionDictionary.Count > 0;
      }

    public void AddExplicitExclusion(string word)
      {
      if (ExplicitExclusionDictionary == null)
        ExplicitExclusionDictionary = new Dictionary<string,int>();

      ExplicitExclusionDictionary[word.ToLower()] = 0;
      UseExplicitExclusion = ExplicitExclusionDictionary.Count > 0;
      }

    public void ResetExplicitExclusions(List<string> explicitExclusionList)
      {
      RemoveAllExplicitExclusions();

      if (explicitExclusionList == null)
        return;

      foreach (string str in explicitExclusionList)
        AddExplicitExclusion(str);
      }

    //
    // board exclusions
    //

    public void ResetBoardExclusions(List<string> boardExclusionList)
      {
      if (BoardExclusionDictionary == null)
        BoardExclusionDictionary = new Dictionary<string,int>();
      else
        BoardExclusionDictionary.Clear();

      if (boardExclusionList == null || boardExclusionList.Count == 0)
        {
        UseBoardExclusion = false;
        return;
        }

      UseBoardExclusion = true;

      foreach (string str in boardExclusionList)
        {
        // Keys are stored in lower case, and IsValid looks them up by the item's lower-cased text.
        BoardExclusionDictionary[str.ToLower()] = 0;
        }
      }

    //
    // repeat exclusions
    //

    public void ClearRepeatExclusions()
      {
      if (RepeatExclusionDictionary == null)
        return;

      RepeatExclusionDictionary.Clear();
      }

    public void AddRepeatExclusion(string word)
      {
      // Counts accumulate per lower-cased word. Repeated calls for "The" and "the" both increment
      // the same entry.
      if (RepeatExclusionDictionary == null)
        RepeatExclusionDictionary = new Dictionary<string,int>();

      int count;
      string lcWord = word.ToLower();

      if (RepeatExclusionDictionary.TryGetValue(lcWord, out count))
        RepeatExclusionDictionary[lcWord] = count+1;
      else
        RepeatExclusionDictionary[lcWord] = 1;
      }

    public void AddRepeatExclusions(List<string> repeatExclusionList)
      {
      if (RepeatExclusionDictionary == null)
        RepeatExclusionDictionary = new Dictionary<string,int>();

      foreach (string str in repeatExclusionList)
        AddRepeatExclusion(str);
      }

    public void SetLexicons(Model model)
      {
      WordLexicon = null;
      ClassLexicon = null;

      if (model == null)
        return;

      // Only one lexicon is set, chosen by the model's initial element type. For any other type
      // both stay null.
      if (model.InitialElementType == ModelElementEnum.Class)
        {
        ClassLexicon = model.InitialLexicon;
        return;
        }

      if (model.InitialElementType == ModelElementEnum.Word)
        {
        WordLexicon = model.InitialLexicon;
        return;
        }
      }
    }

  #endregion // Validator
}
