/*
 * Carries the data of a search. A SearchEntry describes one query: its term, the exact typed form,
 * type, source, language, filters and, for indirect types, a list of IDs. A SearchResult records
 * one candidate hit as links to a symbol, sense, lexeme or tag, together with flags, scores and a
 * rating. Each class pairs a static value (StaticSearchTerm, TargetSymbol) with a one-argument
 * static test, so the static must be set before the test is called.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using PelteMex.LWData;

namespace Charity
{
	public class SearchEntry
	{
    #region Fields and Properties

    public string SearchTerm { get; set; }    // could have capitalization changed by Charity
    public string LiteralSearchTerm { get; set; }    // will always be exactly as entered in edit box
    public Regex SearchRegex { get; set; }
    public object Record { get; set; }
    public object CustomObject { get; set; }
    public SearchGenreEnum SearchGenre { get; set; }
    public SearchTypeEnum SearchType { get; set; }
    public SearchSourceEnum SearchSource { get; set; }
    public PartOfSpeech TargetPOS { get; set; }
    public Parteme TargetParteme { get; set; }

    public List<int> SearchIDList { get; set; }   // only used for indirect search types: ContentHost, ContentLocation
    public string SearchLanguage { get; set; }
    public bool ChangedCapitalization { get; set; }
    public MediaFilter LocalMediaFilter { get; set; }
    public bool SuppressFolders { get; set; }
    public bool SuppressTags { get; set; }
    public bool RecurseReferences { get; set; }
    #endregion

    #region Public Static Fields and Properties

    public static string StaticSearchTerm { get; set; }    // convenience, only can be set explicitly

    #endregion

    #region Constructors

    public SearchEntry(string searchTerm, SearchTypeEnum searchType, SearchSourceEnum searchSource) :
      this(searchTerm, searchType, searchSource, null, false) { }

    // This constructor is used exclusively for indirect search types: ContentHost, ContentLocation
    // In theory could also be used for direct search types, providing the symbol IDs are known.
    public SearchEntry(string searchTerm, SearchTypeEnum searchType, SearchSourceEnum searchSource,
      List<int> searchIDList, bool changedCapitalization)
		{
      SearchTerm = searchTerm;
      SearchType = searchType;
      SearchSource = searchSource;
      SearchIDList = searchIDList;
      ChangedCapitalization = changedCapitalization;
      // Only TargetPOS gets a non-default value here; the other properties keep null, false or the
      // enum's zero value until a caller assigns them.
      TargetPOS = PartOfSpeech.All;
		}

    /// <summary>
    /// The language constructor always uses SearchSourceEnum.Raw, and through the chain it also
    /// gets a null SearchIDList and ChangedCapitalization false.
    /// </summary>
    public SearchEntry(string searchTerm, SearchTypeEnum searchType, string searchLanguage) : 
      this(searchTerm, searchType, SearchSourceEnum.Raw)
    {
      SearchLanguage = searchLanguage;
    }

    #endregion

    #region Public Static Methods

    /// <summary>
    /// Compares against SearchTerm, which may have altered capitalization, not LiteralSearchTerm,
    /// using case-sensitive string equality. A null entry gives false, and while StaticSearchTerm
    /// is null only entries whose SearchTerm is also null match.
    /// </summary>
    public static bool MatchesStaticSearchTerm(SearchEntry searchEntry)
    {
      return searchEntry != null && searchEntry.SearchTerm == StaticSearchTerm;
    }

    #endregion
  }

  public class SearchResult
  {
    #region Fields and Properties

    public Symbol LocalSymbol { get; set; }
    public Sense LocalSense { get; set; }
    public Lexeme LocalLexeme { get; set; }
    public Tag LocalTag { get; set; }

    public ResultFlagEnum Flags { get; set; }

    // temporary per-sense scores used to select best result.
    public Int32 Score1 { get; set; }
    public Int32 Score2 { get; set; }
    public Single MatchScore { get; set; }
    public byte Rating { get; set; }  // marked -> 1 else 0
    public SearchSourceEnum SearchSource { get; set; }
    public ResultOriginEnum ResultOrigin { get; set; }
    public string BestString { get; set; }
    #endregion

    #region Public Static Fields and Properties

    public static Symbol TargetSymbol { get; set; }

    #endregion

    #region Property Shortcuts

    public bool HasCapitalizationMismatch
    {
      // Both the getter and the setter touch only the CapitalizationMismatch bit, so other bits in
      // Flags survive both setting and clearing.
      get { return ((this.Flags & ResultFlagEnum.CapitalizationMismatch) != 0); }
      set
      {
        if (value)
          this.Flags |= ResultFlagEnum.CapitalizationMismatch;
        else
          this.Flags &= ~ResultFlagEnum.CapitalizationMismatch;
      }
    }
    public bool IsMarked
    {
      // Any nonzero Rating reads as marked, while the setter stores only 0 or 1; a Rating of 5
      // reads true and becomes 1 after IsMarked = true.
      get { return (Rating > 0); }
      set { Rating = (byte)(value ? 1 : 0); }
    }
    public bool UseMatchScore
    {
      // Both symbol and tag constructors set ResultOrigin to NameMatch, so a new result reports
      // true here until its origin is changed to something other than NameMatch or ContentMatch.
      get { return (this.ResultOrigin == ResultOriginEnum.NameMatch || this.ResultOrigin == ResultOriginEnum.ContentMatch); }
    }
    #endregion

    #region Constructors

    public SearchResult(Symbol symbol, Sense sense)
    {
      LocalSymbol = symbol;
      LocalSense = sense;
      ResultOrigin = ResultOriginEnum.NameMatch;
    }

    public SearchResult(Symbol symbol, Sense sense, Lexeme lexeme) : this (symbol, sense)
    {
      LocalLexeme = lexeme;
    }

    public SearchResult(Tag tag)
    {
      LocalTag = tag;
      ResultOrigin = ResultOriginEnum.NameMatch;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Undoes the marking on the linked tokens, including the lexeme's parent parteme, and detaches
    /// the symbol's BestResult, then zeros Rating and Flags. The token links, scores, BestString,
    /// source and origin are kept.
    /// </summary>
    public void Clear()
    {
      if (LocalSense != null)
        LocalSense.IsMarked = false;

      if (LocalSymbol != null)
      {
        LocalSymbol.IsMarked = false;
        LocalSymbol.BestResult = null;
      }

      if (LocalLexeme != null)
      {
        LocalLexeme.IsMarked = false;
        if (LocalLexeme.ParentParteme != null)
          LocalLexeme.ParentParteme.IsMarked = false;
      }

      Rating = 0;
      Flags = ResultFlagEnum.NoFlags;
    }

    /// <summary>
    /// Compares the reference with the static TargetSymbol, which must be set first; result itself
    /// must not be null because it is dereferenced.
    /// </summary>
    public static bool MatchesSymbol(SearchResult result)
    {
      return (result.LocalSymbol == TargetSymbol);
    }

    /// <summary>
    /// Copies every instance property. References are assigned, so both results then point at the
    /// same symbol, sense, lexeme and tag objects.
    /// </summary>
    public void CopyFrom(SearchResult sourceResult)
    {
      this.LocalSymbol = sourceResult.LocalSymbol;
      this.LocalSense = sourceResult.LocalSense;
      this.LocalLexeme = sourceResult.LocalLexeme;
      this.LocalTag = sourceResult.LocalTag;
      this.SearchSource = sourceResult.SearchSource;
      this.ResultOrigin = sourceResult.ResultOrigin;
      this.Flags = sourceResult.Flags;
      this.BestString = sourceResult.BestString;
      this.MatchScore = sourceResult.MatchScore;
      this.Score1 = sourceResult.Score1;
      this.Score2 = sourceResult.Score2;
      this.Rating = sourceResult.Rating;
    }

    public override string ToString()
    {
      // MatchScore prints with three decimals and missing links as NA; BestString "cat", score
      // 0.5, symbol 12, sense 40 and no tag give "cat 0.500 (12 40 NA)" followed by the source and
      // origin names.
      string s = string.Format("{0} {1:F3} ({2} {3} {4}) {5} {6}", this.BestString, this.MatchScore,
        (this.LocalSymbol == null ? "NA" : this.LocalSymbol.ID.ToString()),
        (this.LocalSense == null ? "NA" : this.LocalSense.ID.ToString()),
        (this.LocalTag == null ? "NA" : this.LocalTag.TagCore.GetCompositeName()),
        this.SearchSource.ToString(), this.ResultOrigin.ToString());
      return s;
    }

    #endregion
  }
}
