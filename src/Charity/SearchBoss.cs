using System;
using PelteMex.LWData;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;
namespace Charity
{
	//=========================================================
	// SearchBoss
	//=========================================================
/// <summary>
/// SearchBoss coordinates the various dictionary or narrative searches initiated through the
/// search panel. SearchBoss retains all current search options, enforces filter constraints,
/// and returns lists of appropriate symbols, senses or partemes according to the search parameters.
/// Within SearchBoss, searches are performed against the currently active language (as opposed
/// to the larger set of languages that may be present in the loaded ContentTree).
/// </summary>
public class SearchBoss {
	public static bool AllowWildcardsAlways=true;

	/// <summary>
	/// A case-insensitive search returns a single result per symbol/lexeme pair when
	/// more than one lexeme (instantiation of a base or inflected word) is associated
	/// with a given symbol. For example: "book|books|booking|bookings|booked|bookable".
	///
	/// A case-sensitive search returns a result for each unique case-sensitive string
	/// encountered. Consequently, the previous example can have multiple results if
	/// both "Book" and "book" appeared in TextResponse with the same symbol.
	///
	/// Searching with the literal words (as the searcher actually typed them) can produce
	/// duplicate results, since the net of mulitple literal words can create a single best
	/// result via case-insensitive search. The trick during the search is to test all
	/// possible words, symbols, and lexemes against the lower-case search term, but to
	/// still allow a case-redundant match to be added when an obviously legitimate
	/// case-sensitive match is found.
	/// </summary>
	public static bool UseLowercaseSearch=true;

	private List<SearchResult> resultList;
	private MediaFilter staticMediaFilter;
	private MediaFilter dynamicMediaFilter;
	private MediaFilter secondaryMediaFilter;
	private MediaSorter dynamicMediaSorter;
	private SymbolBoss localSymbolBoss;
	private SenseBoss localSenseBoss;
	private LemmaBoss searchLemmaBoss;
	private Language searchLanguage;
	private string currentSearchTerm;
	private SearchTypeEnum currentSearchType;
	private SearchSourceEnum currentSearchSource;
	private Regex currentSearchRegex;
	private PartOfSpeech currentTargetPOS;
	private List<int> currentSearchIDList;
	private string currentRawSearchTerm;
	private SearchTypeEnum currentRawSearchType;
	private bool currentChangedCapitalization;
	private string literalSearchTerm;
	private SearchTypeEnum literalSearchType;
	private SearchEntry activeSearchEntry;
	private SearchEntry currentSearchEntry;
	private bool useAffixSearch;
	private List<string> tertiaryOrderList;
	private bool useCapitalizationTweaking;
	private bool useSymbolatePreferences;
	private bool forceGlobalClear;

	// Search Results

/// <summary>
/// List of results from a set of searches. May be appended to by successive searches.
/// </summary>
public List<SearchResult> ResultList {
	get {return resultList;}
	set {resultList=value;}
}

/// <summary>
/// MediaFilter for static (non-searchable) parameters such as family tags.
/// This filter is applied when the symbol browse is reloaded.
/// </summary>
public MediaFilter StaticMediaFilter {
	get {return staticMediaFilter;}
	set {staticMediaFilter=value;}
}

/// <summary>
/// MediaFilter for dynamic, or searchable, criteria such as min/max age.
/// This filter is applied as content is scored through a search.
/// </summary>
public MediaFilter DynamicMediaFilter {
	get {return dynamicMediaFilter;}
	set {dynamicMediaFilter=value;}
}

/// <summary>
/// MediaFilter for additional content filtering that applies only to an explicit search.
/// </summary>
public MediaFilter SecondaryMediaFilter {
	get {return secondaryMediaFilter;}
	set {secondaryMediaFilter=value;}
}

/// <summary>
/// MediaSorter for organizing symbol search results.
/// </summary>
public MediaSorter DynamicMediaSorter {
	get {return dynamicMediaSorter;}
	set {dynamicMediaSorter=value;}
}

/// <summary>
/// SymbolBoss used for local symbol search; contained within SearchBoss in order to allow
/// modifications to the symbol content that affect only the current search environment.
/// </summary>
public SymbolBoss LocalSymbolBoss {
	get {return localSymbolBoss;}
	set {localSymbolBoss=value;}
}

/// <summary>
/// SenseBoss used for local symbol search; contained within SearchBoss in order to allow
/// modifications to the symbol content that affect only the current search environment.
/// </summary>
public SenseBoss LocalSenseBoss {
	get {return localSenseBoss;}
	set {localSenseBoss=value;}
}

/// <summary>
/// LemmaBoss used for local sense and symbol search; contained within SearchBoss in order to allow
/// modifications to the symbol content that affect only the current search environment.
/// </summary>
public LemmaBoss SearchLemmaBoss {
	get {return searchLemmaBoss;}
	set {searchLemmaBoss=value;}
}

/// <summary>
/// Current language used by this SearchBoss to seek out designated tokens and labels.
/// </summary>
public Language SearchLanguage {
	get {return searchLanguage;}
	set {searchLanguage=value;}
}

/// <summary>
/// The text string presently being sought. Can be an exact match or partial string,
/// depending on the value of CurrentSearchType.
/// </summary>
public string CurrentSearchTerm {
	get {return currentSearchTerm;}
	set {currentSearchTerm=value;}
}

/// <summary>
/// Mechanism by which the CurrentSearchTerm will be found.
/// </summary>
public SearchTypeEnum CurrentSearchType {
	get {return currentSearchType;}
	set {currentSearchType=value;}
}

/// <summary>
/// Tag by which category, group or manual membership is specified.
/// </summary>
public SearchSourceEnum CurrentSearchSource {
	get {return currentSearchSource;}
	set {currentSearchSource=value;}
}

public Regex CurrentSearchRegex {
	get {return currentSearchRegex;}
	set {currentSearchRegex=value;}
}

public PartOfSpeech CurrentTargetPOS {
	get {return currentTargetPOS;}
	set {currentTargetPOS=value;}
}

public List<int> CurrentSearchIDList {
	get {return currentSearchIDList;}
	set {currentSearchIDList=value;}
}

// ** Raw Search Parameters
// These parameters are defaults that represent the values originally entered by the searcher.
// In some cases the current search values are adjusted in various ways for various
// purposes, and the original values can be restored from these variables.

/// <summary>
/// Raw value of TextFieldBox.SearchText (before any wildcard or other manipula-
/// tions may have been applied based on this or other criteria).
/// </summary>
public string CurrentRawSearchTerm {
	get {return currentRawSearchTerm;}
	set {currentRawSearchTerm=value;}
}

// ** Raw Search Type
// Based on the CurrentRawSearchTerm which the user has entered for a search, the
// raw search type is determined and stored in this field. The difference between
// the raw search type (determined from the user string) and the processed search
// type (stored in CurrentSearchType) is that the processed search type can be
// changed based on various tweaks (e.g., ignoring '*' as a search string when at the
// end of a string) and preferences (e.g., forcing Word searches only to stress
// vocabulary).
//
public SearchTypeEnum CurrentRawSearchType {
	get {return currentRawSearchType;}
	set {currentRawSearchType=value;}
}

/// <summary>
/// Available if a case insensitive search modifies a word's capitalization
/// (particularly to capitalize a formerly lowercased word).
/// </summary>
public bool CurrentChangedCapitalization {
	get {return currentChangedCapitalization;}
	set {currentChangedCapitalization=value;}
}

// ** LiteralSearch
// Contains the exact unmodified search term last used during a parallel search.
// In some search contexts, multiple searches are run under the hood and the
// LiteralSearch value refers to the exact string during a particular parallel
// process.
public string LiteralSearchTerm {
	get {return literalSearchTerm;}
	set {literalSearchTerm=value;}
}

// ** LiteralSearchType
// Contains the type used during a search. In the case of parallel/compound
// searches (e.g., Symbols/Lemmas for Sentence), this is used during a specific
// step to communicate the search type best suited to that search. Consequently
// it may differ from the overall search type, which will be the same
// regardless of individual steps in a parallel search.
public SearchTypeEnum LiteralSearchType {
	get {return literalSearchType;}
	set {literalSearchType=value;}
}

public SearchEntry ActiveSearchEntry {
	get {return activeSearchEntry;}
	set {activeSearchEntry=value;}
}

public SearchEntry CurrentSearchEntry {
	get {return currentSearchEntry;}
	set {currentSearchEntry=value;}
}

public bool UseAffixSearch {
	get {return useAffixSearch;}
	set {useAffixSearch=value;}
}

/// <summary>
/// List of ordered tags used to prioritize tertiary sorting.
/// </summary>
public List<string> TertiaryOrderList {
	get {return tertiaryOrderList;}
	set {tertiaryOrderList=value;}
}

public bool UseCapitalizationTweaking {
	get {return useCapitalizationTweaking;}
	set {useCapitalizationTweaking=value;}
}

public bool UseSymbolatePreferences {
	get {return useSymbolatePreferences;}
	set {useSymbolatePreferences=value;}
}

public bool ForceGlobalClear {
	get {return forceGlobalClear;}
	set {forceGlobalClear=value;}
}

public bool HasLiteralSearchTerm {
	// A null literal term and an empty literal term are treated the same.
	get {
		return (LiteralSearchTerm!=null &&
					LiteralSearchTerm.Length>0);
	}
}

	///<summary>
/// Instantiate a new SearchBoss specialized for the indicated token type.
/// </summary>
public SearchBoss(TokenTypeEnum tokenType) {
	UseAffixSearch=true;
	UseCapitalizationTweaking=true;
	// The large starting capacity avoids repeated resizing of the result list during broad
	// searches.
	resultList=new List<SearchResult>(10000);

	currentSearchTerm="";
	currentSearchType=SearchTypeEnum.LabelAnywhere;
	currentSearchSource=SearchSourceEnum.Raw;

	staticMediaFilter=new MediaFilter();
	dynamicMediaFilter=new MediaFilter();
	secondaryMediaFilter=new MediaFilter(); // included for when an override is needed, e.g., to search only for English+PCS,
							// despite the symbol boss having the dynamic filter for English+GRIDS

	// Instantiate and initialize media sorter //
	dynamicMediaSorter=new MediaSorter();

	// Set basic sort type
	if (tokenType==TokenTypeEnum.Symbol) {
		dynamicMediaSorter.AddSortType(SortTypeEnum.SymbolID);
	} else if (tokenType==TokenTypeEnum.Sense) {
		dynamicMediaSorter.AddSortType(SortTypeEnum.SenseID);
	} else if (tokenType==TokenTypeEnum.Parteme || tokenType==TokenTypeEnum.Lemma) {
		dynamicMediaSorter.AddSortType(SortTypeEnum.PartemeID);
	} else if (tokenType==TokenTypeEnum.Lexeme) {
		dynamicMediaSorter.AddSortType(SortTypeEnum.LexemeID);
	}
	dynamicMediaSorter.AddSortType(SortTypeEnum.Alphabetic);

	// Establish initial static filter settings //
	staticMediaFilter.AddFamilyTag("Library:PCS\\Core");
	staticMediaFilter.AddFamilyTag("Library:PCS\\1998");
	staticMediaFilter.AddFamilyTag("Library:PCS\\2000");
	staticMediaFilter.AddFamilyTag("Library:PCS\\2002");
	staticMediaFilter.AddFamilyTag("Library:PCS\\2004");
	staticMediaFilter.AddFamilyTag("Library:PCS\\2006");
	staticMediaFilter.AddFamilyTag("Library:PCS\\2008");
	staticMediaFilter.AddFamilyTag("Library:PCS\\Sexuality");
	staticMediaFilter.AddFamilyTag("Library:PCS\\Adult");
}
	///<summary>
/// Perform preparations and make state adjustments necessary for a subsequent browse
/// or search operation. These steps largely filter tokens statically, so that these
/// static filters can subsequently be bypassed in favor of direct comparisons against
/// per-search dynamic filters.
/// </summary>
public void Prepare() {
	// This must run before searching, because the search methods assume IsViable is already set.
	FilterTokensStatically();}

public void ClearResults() {
	// Resetting all marks is expensive, so it runs only when ForceGlobalClear was requested.
	// Otherwise each result is cleared on its own before the list is emptied.
	if (ForceGlobalClear) {
		ClearAll();
		ForceGlobalClear=false;
	} else {
		foreach(SearchResult searchResult in resultList) {
			searchResult.Clear();}}
	resultList.Clear();
}

/// <summary>
/// Explicit full reset of all search-related flags and values. (Primarily used
/// when a full-scale change of symbol board parameters has occurred.)
/// </summary>
public void ClearAll() {
	// ClearAll resets every mark used to remove duplicates. Tokens that still carry marks would be
	// merged into results that no longer exist and would then be left out.
	foreach(Sense sense in localSenseBoss) {
		sense.IsMarked=false;
	}
	foreach(Symbol symbol in localSymbolBoss) {
		symbol.IsMarked=false;
	}
	// A lexeme and its parent parteme are both unmarked, because parteme results mark the parent
	// parteme.
	if (searchLemmaBoss!=null) {
		foreach(Lexeme lexeme in searchLemmaBoss.LexemeList) {
			lexeme.IsMarked=false;
			lexeme.ParentParteme.IsMarked=false;
		}
	}
}


/// <summary>
/// Static filtering sets IsViable on every token, and the order of the passes matters. Senses must
/// be settled before the symbol pass reads sense.IsViable.
/// </summary>
public void FilterTokensStatically() {
	foreach(Symbol symbol in localSymbolBoss.SymbolList) {
		if (!symbol.IsActive) {
			symbol.IsViable=false;
			continue;}
		symbol.IsViable=staticMediaFilter.PassesSymbolFilter(symbol);
	}


	foreach(Sense sense in localSenseBoss.SenseList) {
		// IsViable is reset first, so inactive senses and senses that fail the filter never keep
		// an earlier value.
		sense.IsViable=false;
		if (!sense.IsActive) {continue;}
		if (staticMediaFilter.PassesSenseFilter(sense)) {
			sense.IsViable=true;
		}
	}

	// Use sense filter to drop symbols that are not otherwise associated //
	foreach(Symbol symbol in localSymbolBoss.SymbolList) {
		// A symbol with no senses is left viable. Only symbols whose senses all failed are dropped
		// here.
		if (!symbol.IsViable) {continue;}
		// If a symbol is assigned a sense after publication (i.e., is not pre-assigned),
		// that sense should be considered to pass the filter (since it has a viable
		// sense) - otherwise that symbol will be filtered out.
		if (symbol.SenseCount==0) {continue;}

		// Check to see if this symbol is viable via any associated sense
		bool passesStaticSenseFilter=false;
		foreach(Sense sense in symbol.Senses) {
			if (sense.IsViable) {
				passesStaticSenseFilter=true;
				break;
			}
		}

		// If no symbol of this type is viable, set the flag
		// so that the symbol cannot be returned as a match.
		if (passesStaticSenseFilter) {
			// At least one sense passes the filter, so this symbol remains viable
			continue;
		} else {
			// No sense that owns this symbol is viable, so the symbol will not be either.
			symbol.IsViable=false;
		}
	}

	// Filter partemes //
	foreach(Parteme parteme in searchLemmaBoss.GetPartemeList()) {
		parteme.IsViable=false;
		if (!parteme.IsActive) {continue;}
		if (staticMediaFilter.PassesPartemeFilter(parteme)) {
			parteme.IsViable=true;
		}
	}

	// Filter lexemes //
	foreach(Lexeme lexeme in searchLemmaBoss.LexemeList) {
		lexeme.IsViable=false;
		if (!lexeme.IsActive) {continue;}
		if (staticMediaFilter.PassesLexemeFilter(lexeme)) {
			lexeme.IsViable=true;
		}
	}
}

/// <summary>
/// Determines if a given symbol passes the library and other non-search filters.
/// </summary>
public bool SymbolPassesFilters(Symbol symbol) {
	// The three checks run in order: searchability, the dynamic filter, then the optional
	// per-entry secondary filter. A null secondary filter means no extra restriction.
	if (!symbol.IsSearchable) {return false;}

	if (!dynamicMediaFilter.PassesSymbolFilter(symbol)) {
		return false;
	}

	if (secondaryMediaFilter!=null) {
		if (!secondaryMediaFilter.PassesSymbolFilter(symbol)) {
			return false;
		}
	}

	return true;
}

public bool SymbolPassesSearch(Symbol symbol) {
	if (!SymbolPassesFilters(symbol)) {return false;}
	// An empty term accepts every symbol that passes the filters, whatever its label says.
	if (currentSearchTerm.Length==0) {return true;}
	double score=ScoreLabel(
		symbol.SafetyLabel.ToLower(),
		currentSearchTerm,currentSearchType,currentSearchRegex);
	// Here a score of 0 also counts as a failure, unlike the search methods, which accept anything
	// 0 or above.
	if (score<=0) {return false;}
	return true;
}

/// <summary>
/// Search all Symbols; service search for symbol dictionary.
/// </summary>
public bool SearchSymbolForSymbol(Symbol symbol) {
	// Check if local symbol is viable; if not, skip it //
	if (!SymbolPassesFilters(symbol)) {
		return false;
	}

	// Search through symbol's penumbral labels if present //
	float bestScore=1;
	string bestSearchLabel=null;
	bool hasCapitalizationMismatch=false;

	if (currentSearchTerm.Length>0) {
		// With a search term, a symbol without search labels can never match.
		if (symbol.SearchLabels==null) {
			return false;
		}

		bestScore=-1;
		foreach (string searchLabel in symbol.SearchLabels) {
			// Perform lower-case comparison on candidate label //
			string candidateLabel=searchLabel;
			// Labels are lowered only when the symbol has capitals and the label store is not
			// already lowercase. This avoids calling ToLower on every label.
			if (symbol.HasCapital && !LocalSymbolBoss.AreSearchLabelsLowercase) {
				candidateLabel=searchLabel.ToLower();
			}

			float score=ScoreLabel(
				candidateLabel,
				currentSearchTerm,currentSearchType,currentSearchRegex);

			// Hits scoring 4 or more on a label whose case was changed are either flagged as a
			// mismatch or given the 0.001 bonus, depending on whether the user typed capitals. As
			// a result, the form whose case matches what the user typed sorts first.
			if (UseLowercaseSearch && score>=4) {
				if (symbol.HasCapital && string.CompareOrdinal(searchLabel,candidateLabel)!=0) {
					if (!currentChangedCapitalization) {
						hasCapitalizationMismatch=true;
					} else {
						// This is the search results equal condition, where a fully capitalized search term
						// matched against a fully capitalized symbol label, resulting in a perfect match.
						// Since this is the best result, don't to tweak it with the subtle capitalization
						// delta, but rather let the circumstances of this search cause it to sort against
						// any compromised match that may have scored a perfect 5 because of the underlying
						// case-insensitive search.
						if (UseCapitalizationTweaking) {
							score+=0.001f;
						}
					}
				} else {
					if (currentChangedCapitalization) {
						hasCapitalizationMismatch=true;
					} else {
						if (UseCapitalizationTweaking) {
							score+=0.001f;
						}
					}
				}
			}

			if (score>bestScore) {
				// The display label is the matched label only when the search language is the
				// Line1 language. Otherwise it is the symbol's Line1 label, or empty when there is
				// no Line1 language.
				if (searchLanguage==CultureBoss.Line1Language) {
					bestSearchLabel=searchLabel;
				} else {
					if (CultureBoss.Line1Language!=null) {
						bestSearchLabel=symbol.GetBestLabel(CultureBoss.Line1Language.ISOName);
					} else {
						bestSearchLabel="";
					}
				}
				bestScore=score;
				// The mismatch flag is recomputed for the new best label. This replaces the flag
				// set just above, which applied only to the candidate label.
				hasCapitalizationMismatch=false;
				if (symbol.HasCapital) {
					if (!currentChangedCapitalization) {
						hasCapitalizationMismatch=true;
					}
				} else if (currentChangedCapitalization) {
					hasCapitalizationMismatch=true;
				}
			}
		}
	} else {
		if (CultureBoss.Line1Language!=null) {
			bestSearchLabel=symbol.GetBestLabel(CultureBoss.Line1Language.ISOName);
		} else {
			bestSearchLabel="";
		}
	}

	// The result gets a second line in the Line2 language when one exists. A label from Line1 only
	// or Line2 only is shown on its own.
	if (bestScore>=0) {
		// Create a searchresult that associates this symbol with this search //
		if (CultureBoss.Line2Language!=null) {
			string bestLine2=symbol.GetBestLabel(CultureBoss.Line2Language.ISOName);
			if (!String.IsNullOrEmpty(bestLine2)) {
				bestSearchLabel=string.Format("{0}\r\n{1}",bestSearchLabel,bestLine2);
			}
		}

		AddSymbolResult(symbol,null,null,bestScore,bestSearchLabel,hasCapitalizationMismatch);
	}

	// This returns true even when no label matched. Only a failed filter returns false.
	return true;
}

/// <summary>
/// Search all Symbols of Partemes that pass filters; service search for narrative input;
/// called to search symbols for a given parteme.
/// </summary>
/// <param name="useLower">If true, search for a match within a lower-case symbol label string</param>
public bool SearchPartemeForSymbols(Parteme parteme,bool useLower) {
	// If parteme has no viable Lexemes, skip it //
	if (parteme.LexemeCount==0) {
		return false;
	}

	// Determine if its parteme is viable; if not, skip it //
	if (!parteme.IsSearchable) {return false;}
	if (!dynamicMediaFilter.PassesPartemeFilter(parteme)) {
		return false;
	}

	if (secondaryMediaFilter!=null) {
		if (!secondaryMediaFilter.PassesPartemeFilter(parteme)) {
			return false;
		}
	}

	// CurrentTargetPOS limits root entries to the part of speech of the matched root. Raw entries
	// use All.
	if (!parteme.MatchesPOS(currentTargetPOS)) {return false;}

	// Score the match of this label to localSearchTerm //
	float bestScore=1;
	bool hasCapitalizationMismatch=false;
	if (CurrentSearchTerm.Length>0) {
		if (useLower && parteme.HasCapital) {
			bestScore=ScoreLabel(parteme.SafetyLabel.ToLower(),
					currentSearchTerm,currentSearchType,currentSearchRegex);
		} else {
			bestScore=ScoreLabel(parteme.SafetyLabel,
					currentSearchTerm,currentSearchType,currentSearchRegex);
		}

		if (useLower && bestScore>=4) {
			if (parteme.HasCapital) {
				if (!currentChangedCapitalization) {
					hasCapitalizationMismatch=true;
				} else {
					// This is the search results equal condition, where a fully capitalized search term
					// matched against a fully capitalized symbol label, resulting in a perfect match.
					// Since this is the best result, don't to tweak it with the subtle capitalization
					// delta, but rather let the circumstances of this search cause it to sort against
					// any compromised match that may have scored a perfect 5 because of the underlying
					// case-insensitive search.
					if (UseCapitalizationTweaking) {
						bestScore+=0.001f;
					}
				}
			} else {
				if (currentChangedCapitalization) {
					hasCapitalizationMismatch=true;
				} else {
					if (UseCapitalizationTweaking) {
						bestScore+=0.001f;
					}
				}
			}
		}
	}
	// A negative score means the label did not match. A non-negative score, including the neutral
	// 1 for an empty term, reaches every viable symbol.
	if (bestScore<0) {return false;}

	// Iterate through lexeme set to return results--with symbols for sense filter //
	foreach(Lexeme lexeme in parteme.Lexemes) {
		if (lexeme.SenseCount==0) {continue;}
		// A lexeme that is not searchable or fails a filter is skipped, and the lexemes after it
		// are still visited.
		if (!lexeme.IsSearchable) {continue;}
		if (!dynamicMediaFilter.PassesLexemeFilter(lexeme)) {
			continue;
		}
		if (secondaryMediaFilter!=null) {
			if (!secondaryMediaFilter.PassesLexemeFilter(lexeme)) {
				continue;
			}
		}

		foreach(Sense baseSense in lexeme.Senses) {
			// NOTE: Use local aggregates for convenience
			List<Sense> senseList=new List<Sense>();
			senseList.Add(baseSense);
			// Senses linked by HasSymbol tags are searched along with the base sense, so their
			// symbols also show for this word.
			foreach(Tag tag in baseSense.GetTagListFromTagCore(TagBoss.Instance.LinkTagCore)) {
				if (tag.TagRelation==TagRelationEnum.HasSymbol) {
					Sense sense=localSenseBoss.GetSense(tag.LinkID);
					if (sense!=null) {
						senseList.Add(sense);
					}
				}
			}

			// Iterate across senses //
			foreach (Sense sense in senseList) {
				// Skip this sense if it has no viable symbols //
				if (sense.SymbolCount==0) {continue;}

				// Determine if its sense is viable; if not, skip it //
				if (!SensePassesFilters(sense)) {continue;}

				foreach(Symbol symbol in sense.Symbols) {
					// If local symbol is not viable, skip it //
					if (!SymbolPassesFilters(symbol)) {continue;}
					// The parteme's label is shown unless Line1 is a different language. In that
					// case the symbol's Line1 label for this sense is used instead.
					string bestSearchLabel=parteme.SafetyLabel;
					if (CultureBoss.Line1Language!=searchLanguage) {
						if (CultureBoss.Line1Language==null) {
							bestSearchLabel="";
						} else {
							bestSearchLabel=symbol.GetBestLabel(sense,CultureBoss.Line1Language.ISOName);
							if (bestSearchLabel==null) {
								bestSearchLabel="";
							}}}
					if (CultureBoss.Line2Language!=null) {
						string bestLine=symbol.GetBestLabel(sense,CultureBoss.Line2Language.ISOName);
						if (!String.IsNullOrEmpty(bestLine)) {
							bestSearchLabel=string.Format("{0}\r\n{1}",bestSearchLabel,bestLine);
						}
					}

					AddSymbolResult(symbol,sense,lexeme,bestScore,bestSearchLabel,
						hasCapitalizationMismatch);
				}
			}
		}
	}
	return true;
}

/// <summary>
/// Search all viable Partemes; service search for narrative input;
/// called to search partemes for a given parteme. Presently this search returns
/// only one parteme per unique parteme SafetyLabel.
/// </summary>
/// <param name="useLower">If true, search for a match within a lower-case symbol label string</param>
public bool SearchPartemeForParteme(Parteme parteme,bool useLower) {
	// If parteme has no viable Lexemes, skip it //
	if (parteme.LexemeCount==0) {
		return false;
	}

	if (!parteme.IsSearchable) {return false;}
	if (!dynamicMediaFilter.PassesPartemeFilter(parteme)) {
		return false;
	}

	if (secondaryMediaFilter!=null) {
		if (!secondaryMediaFilter.PassesPartemeFilter(parteme)) {
			return false;
		}
	}

	if (!parteme.MatchesPOS(currentTargetPOS)) {return false;}

	// Score the match of this label to localSearchTerm //
	float bestScore=1;
	bool hasCapitalizationMismatch=false;

	if (CurrentSearchTerm.Length>0) {
		// This method scores Lemma and not SafetyLabel, and the lemma is also what gets displayed.
		if (useLower && parteme.HasCapital) {
			bestScore=ScoreLabel(parteme.Lemma.ToLower(),
					currentSearchTerm,currentSearchType,currentSearchRegex);
		} else {
			bestScore=ScoreLabel(parteme.Lemma,
					currentSearchTerm,currentSearchType,currentSearchRegex);
		}

		if (useLower && bestScore>=4) {
			if (parteme.HasCapital) {
				if (!currentChangedCapitalization) {
					hasCapitalizationMismatch=true;
				} else {
					// This is the search results equal condition, where a fully capitalized search term
					// matched against a fully capitalized symbol label, resulting in a perfect match.
					// Since this is the best result, don't to tweak it with the subtle capitalization
					// delta, but rather let the circumstances of this search cause it to sort against
					// any compromised match that may have scored a perfect 5 because of the underlying
					// case-insensitive search.
					if (UseCapitalizationTweaking) {
						bestScore+=0.001f;
					}
				}
			} else {
				if (currentChangedCapitalization) {
					hasCapitalizationMismatch=true;
				} else {
					if (UseCapitalizationTweaking) {
						bestScore+=0.001f;
					}
				}
			}
		}
	}
	if (bestScore<0) {return false;}

	// Stock result
	Symbol baseSymbol=null;
	// The result uses the default viable sense and symbol as its picture, and either or both may
	// be null.
	Sense baseSense=parteme.DefaultViableSense;
	if (baseSense!=null) {
		baseSymbol=baseSense.DefaultViableSymbol;
	}
	AddPartemeResult(baseSymbol,baseSense,parteme,bestScore,parteme.Lemma,
		hasCapitalizationMismatch);

	return true;
}

/// <summary>
/// Search for all tokens at a specific tag point (or optionally at all tag points that emanate from
/// a parent tag).
/// </summary>
/// <param name="baseTagCore">The base tag from which all browsing/searching proceeds</param>
/// <param name="targetTokenType">Token type (generally symbol or sense) that is to be sought during search</param>
/// <param name="includeTags">If true, include child tag markers in results</param>
/// <param name="includeTokens">If true, include matching tokens in results</param>
/// <param name="useRecursion">If true, include matching tags/tokens for all tags that emanate from base tag set</param>
public void DoTokenBrowse(TagCore baseTagCore,TokenTypeEnum targetTokenType,bool includeTokens,bool includeTags,bool useRecursion) {
	if (baseTagCore==null) {return;}
	// Browsing resets the term to empty with type Anything. Every token in the tag scope then
	// scores at the neutral value.
	PrepareSearchParameters("",SearchTypeEnum.Anything);

	ClearResults();

	if (includeTags) {
		if (baseTagCore.HasChildren) {
			ResultOriginEnum resultOrigin=ResultOriginEnum.CurrentCategoryMatch;
			if (!baseTagCore.IsCategory) {
				resultOrigin=ResultOriginEnum.CurrentTagMatch;
			}
			foreach(TagCore tagCore in baseTagCore.ChildList) {
				SearchResult searchResult=new SearchResult(tagCore);
				// Child tags are listed at the full score of 5 ahead of the tokens, but the final
				// sort still decides their position.
				searchResult.MatchScore=5;
				searchResult.BestString=tagCore.GetFullName(SearchLanguage.ISOName,CultureBoss.DefaultLanguage.ISOName);
				searchResult.SearchSource=SearchSourceEnum.Raw;
				searchResult.ResultOrigin=resultOrigin;
				resultList.Add(searchResult);
			}
		}
	}

	if (includeTokens) {
		if (baseTagCore.TagClass.UsesReferences) {
			DoReferenceBrowse(baseTagCore,targetTokenType,useRecursion);}
		else {
			if (useRecursion) {
				// Recursion adds a family tag, which covers descendants, while the other branch
				// adds an exact tag only. The rule is added to the shared dynamic filter for this
				// browse.
				dynamicMediaFilter.AddFamilyTag(baseTagCore);
			} else {
				dynamicMediaFilter.AddExactTag(baseTagCore);
			}

			if (targetTokenType==TokenTypeEnum.Symbol) {
				foreach(Sense sense in localSenseBoss) {
					SearchSenseForSymbols(sense);
				}
			} else if (targetTokenType==TokenTypeEnum.Sense) {
				foreach(Sense sense in localSenseBoss) {
					SearchSenseForSense(sense);
				}
			} else if (targetTokenType==TokenTypeEnum.Parteme) {
				foreach(Sense sense in localSenseBoss) {
					SearchSenseForPartemes(sense);
				}
			}
			// This clears the whole dynamic filter and not just the rule added above. Any other
			// dynamic criteria are gone after a browse.
			dynamicMediaFilter.ClearAll();
		}
	}

	dynamicMediaSorter.ScoreResults(resultList,this);
	resultList.Sort(new Comparison<SearchResult>(dynamicMediaSorter.CompareResults));
}

/// <summary>
/// Search for all tokens at specific tag points that emanate from a Reference tag.
/// </summary>
/// <param name="baseTagCore">The base tag from which tokens are retrieved</param>
/// <param name="targetTokenType">Sought token type</param>
/// <param name="useRecursion">If true, scan entire hierarchy that emanates from baseTagCore for sought tokens</param>
void DoReferenceBrowse(TagCore baseTagCore,TokenTypeEnum targetTokenType,bool useRecursion) {
	if (baseTagCore.HasReferences) {
		foreach(TagReference tagReference in baseTagCore.ReferenceList) {
			if (tagReference.ReferenceType==TagReferenceType.Sense) {
				if (targetTokenType==TokenTypeEnum.Symbol) {
					SearchSenseForSymbols((Sense)tagReference.TaggedObject);
				} else if (targetTokenType==TokenTypeEnum.Parteme) {
					SearchSenseForPartemes((Sense)tagReference.TaggedObject);
				}
			}
		}
	}

	// Reference tags hold their senses directly. Recursion walks the child tags and collects their
	// references too.
	if (!baseTagCore.HasChildren) {return;}
	if (!useRecursion) {return;}
	foreach(TagCore tagCore in baseTagCore.ChildList) {
		DoReferenceBrowse(tagCore,targetTokenType,true);
	}
}

/// <summary>
/// Search for tags whose name contains the current search term.
/// </summary>
public void DoTagSearch(List<TagClass> tagClassInclusionList) {
	foreach(TagCore tag in TagBoss.Instance.GetTagCoreList()) {
		// Root tags have no DefaultParent and are never returned.
		if (tag.DefaultParent==null) {continue;}

		// A null inclusion list allows every tag class.
		if (tagClassInclusionList!=null) {
			bool exclude=true;
			foreach(TagClass tagClass in tagClassInclusionList) {
				if (tag.TagClass==tagClass) {
					exclude=false;
					break;
				}
			}

			if (exclude) {continue;}
		}

		string label=tag.GetFullName(SearchLanguage.ISOName,CultureBoss.DefaultLanguage.ISOName);

		float score=ScoreLabel(
			UseLowercaseSearch?label.ToLower():label,
			currentSearchTerm,currentSearchType,currentSearchRegex);
		if (score<0) {continue;}

		// ResultList is not sorted when browsing tags? Correct, because they
		// always go to the end of the list [2011.10.25]
		SearchResult searchResult=new SearchResult(tag);
		searchResult.MatchScore=score;
		searchResult.BestString=tag.GetFullName(SearchLanguage.ISOName,CultureBoss.DefaultLanguage.ISOName);
		searchResult.SearchSource=currentSearchSource;
		if (tag.IsCategory) {
			searchResult.ResultOrigin=ResultOriginEnum.CurrentCategoryMatch;
		} else {
			searchResult.ResultOrigin=ResultOriginEnum.CurrentTagMatch;
		}

		resultList.Add(searchResult);
	}
}

/// <summary>
/// Search within all Symbol tokens throughout the Symbol Board
/// (localSymbolBoss) or Pictogram Library (symbolBoss), returning
/// the tokens that pass the browse criteria.
/// </summary>
/// <param name="searchMethod">Type of search to perform</param>
/// <param name="includeTags">If true, results also include passing tags</param>
/// <param name="searchSequence">Order in which term and sentence searches are attempted</param>
public void DoTokenSearch(SearchMethodEnum searchMethod,bool includeTags,SearchSequenceEnum searchSequence) {
	if (searchMethod==SearchMethodEnum.SymbolsViaLemmas || searchMethod==SearchMethodEnum.SymbolsViaLemmasAndSymbols) {
		// Languages without senses have no lemma route to symbols, so lemma-based methods are
		// changed to a direct symbol search.
		if (!searchLanguage.HasSenses) {
			// This is an optimization for no-grammar languages
			//		(and will also be applicable to the emergent
			//		sense-based languages like ASL and S-CN)
			searchMethod=SearchMethodEnum.SymbolsViaSymbols;
		}
	}

	// TermThenSentence runs the sentence split only when the plain term search finds nothing. The
	// second call clears the results of the first.
	if (searchSequence==SearchSequenceEnum.TermThenSentence) {
		DoTokenSearch(searchMethod,includeTags,false);
		if (resultList.Count==0) {
			DoTokenSearch(searchMethod,includeTags,true);
		}
	} else if (searchSequence==SearchSequenceEnum.SentenceOnly) {
		// Sentence only
		DoTokenSearch(searchMethod,includeTags,true);
	} else {
		// Default, Term
		DoTokenSearch(searchMethod,includeTags,false);
	}
}

/// <summary>
/// Search within all Symbol tokens throughout the Symbol Board
/// (localSymbolBoss) or Pictogram Library (symbolBoss), returning
/// the tokens that pass the browse criteria.
/// </summary>
/// <param name="searchMethod">Type of search to perform</param>
/// <param name="includeTags">If true, results also include passing tags</param>
/// <param name="useSentence">If true, the literal search term is split into sentence head words</param>
public void DoTokenSearch(SearchMethodEnum searchMethod,bool includeTags,bool useSentence) {
	// Clear all prior search results //
	ClearResults();

	TokenTypeEnum targetTokenType=TokenTypeEnum.Symbol;
	if (searchMethod==SearchMethodEnum.LexemesViaLemmas) {
		targetTokenType=TokenTypeEnum.Lexeme;
	} else if (searchMethod==SearchMethodEnum.PartemesViaLemmas) {
		targetTokenType=TokenTypeEnum.Parteme;
	} else if (searchMethod==SearchMethodEnum.SensesViaSenses ||
			searchMethod==SearchMethodEnum.SensesViaLemmas ||
			searchMethod==SearchMethodEnum.SensesViaSymbols) {
		targetTokenType=TokenTypeEnum.Sense;
	}

	// A null split means there is nothing to search, which happens when sentence splitting finds
	// no head words. The results stay cleared.
	string[] searchTerms=SplitSearch(literalSearchTerm,useSentence);
	if (searchTerms==null) {
		return;
	}

	List<SearchEntry> searchEntryList=GetSearchEntryList(searchTerms);

	// Perform a search based on each search entry //
	foreach(SearchEntry searchEntry in searchEntryList) {
		SearchMethodEnum tempMethod=searchMethod;
		// ID entries always use the direct search for the target type, whatever method was
		// requested, because an ID list has no lemma to go through.
		if (searchEntry.SearchType==SearchTypeEnum.IDList) {
			if (targetTokenType==TokenTypeEnum.Symbol) {
				tempMethod=SearchMethodEnum.SymbolsViaSymbols;
			} else if (targetTokenType==TokenTypeEnum.Sense) {
				tempMethod=SearchMethodEnum.SensesViaSenses;
			} else if (targetTokenType==TokenTypeEnum.Parteme) {
				tempMethod=SearchMethodEnum.PartemesViaLemmas;
			} else if (targetTokenType==TokenTypeEnum.Lexeme) {
				tempMethod=SearchMethodEnum.LexemesViaLemmas;
			}
		}

		// This must run before the per-entry search, because it loads the current fields and ID
		// filters that the scoring methods read.
		PrepareSearchSettings(searchEntry,targetTokenType);

		if (useSymbolatePreferences) {
			AddSymbolateResults(searchEntry);
		}

		if (tempMethod==SearchMethodEnum.SymbolsViaSymbols) {

			if (searchEntry.SearchType==SearchTypeEnum.IDList) {
				// For ID lists the term is cleared so each listed symbol passes with the neutral
				// score. The symbol ID filter set above still applies.
				CurrentSearchTerm="";
				foreach(int iD in searchEntry.SearchIDList) {
					Symbol symbol=localSymbolBoss.GetSymbol(iD);
					if (symbol!=null) {
						SearchSymbolForSymbol(symbol);}}}
			else {
				foreach(Symbol symbol in localSymbolBoss.SymbolList) {
					SearchSymbolForSymbol(symbol);}}}
		else if (tempMethod==SearchMethodEnum.SensesViaSenses) {
			foreach(Sense sense in localSenseBoss.SenseList) {
				SearchSenseForSense(sense);}}
		else if (tempMethod==SearchMethodEnum.SymbolsViaLemmas) {
			// If localSearchTerm empty or "wildcard", return all symbols for all lexemes //
			List<Parteme> partemeList=GetPartemeListForSearch(searchEntry);

			foreach(Parteme parteme in partemeList) {
				SearchPartemeForSymbols(parteme,true);
			}
		}
		else if (tempMethod==SearchMethodEnum.PartemesViaLemmas) {
			// If localSearchTerm empty or "wildcard", return all partemes //
			List<Parteme> partemeList=GetPartemeListForSearch(searchEntry);

			foreach(Parteme parteme in partemeList) {
				SearchPartemeForParteme(parteme,true);
			}
		} else {
			// Any method not handled here throws, including any value this method does not list.
			throw new NotImplementedException("Unimplemented search mechanism");
		}

		// Check specifically for the equals condition so that the loop occurs only during the first
		// iteration (with the first entry, if any, in the search-entry list).
		if (includeTags && (searchEntry==searchEntryList[0]) && searchEntry.SearchType!=SearchTypeEnum.IDList) {
			// If loop-back search is on, search tags also //
			List<TagClass> tagClassInclusionList=new List<TagClass>();
			tagClassInclusionList.Add(TagBoss.Instance.CategoryTagClass);
			tagClassInclusionList.Add(TagBoss.Instance.GenericTagClass);
			DoTagSearch(tagClassInclusionList);
		}
	}

	// When every entry was an ID list, the results are shown in ID order and match scoring is
	// skipped.
	if (AllIDSearches(searchEntryList)) {
		MediaSorter idMediaSorter=new MediaSorter();
		idMediaSorter.AddSortType(SortTypeEnum.SymbolID);
		resultList.Sort(new Comparison<SearchResult>(idMediaSorter.CompareResults));
		return;
	}

	// Any exception from scoring or sorting is swallowed, and the results stay in whatever order
	// they were in.
	try {
		dynamicMediaSorter.ScoreResults(resultList,this);
		resultList.Sort(new Comparison<SearchResult>(dynamicMediaSorter.CompareResults));
	} catch {
	}
}

/// <summary>
/// True if all searches were id-based; false if at least one non-id search was used.
///
/// [Note: Might eventually want to use an AllIDSearches flag instead of a function,
/// since it is pretty cheap to determine this when the ResultList is populated,
/// rather than after.]
/// </summary>
public bool AllIDSearches(List<SearchEntry> searchEntryList) {
	// An empty entry list is not treated as an ID search.
	if (searchEntryList.Count==0) {return false;}
	foreach(SearchEntry entry in searchEntryList) {
		if (entry.SearchType!=SearchTypeEnum.IDList) {return false;}
	}
	return true;
}

public List<Parteme> GetPartemeListForSearch(SearchEntry searchEntry) {
	List<Parteme> partemeList=null;
	if (searchLemmaBoss==null) {
		return new List<Parteme>();
	}
	// LabelExact goes through a direct lemma lookup. Every other type scores all partemes one by
	// one.
	if (currentSearchType==SearchTypeEnum.LabelExact) {
		// Root entries already carry their parteme, so no lookup is needed.
		if (searchEntry.TargetParteme!=null) {
			partemeList=new List<Parteme>(1);
			partemeList.Add(searchEntry.TargetParteme);
		} else {
			// GetExactPartemeList performs case-sensitive or case-insensitive search depending on
			// settings within language knowledgeBoss
			partemeList=searchLemmaBoss.GetExactPartemeList(searchEntry.SearchTerm);
			// When the user typed capitals, the typed form is also looked up, so a lemma that
			// exists only with capitals can still be found. The result may contain duplicates, and
			// AddResult merges them.
			if (currentChangedCapitalization) {
				partemeList.AddRange(searchLemmaBoss.GetExactPartemeList(searchEntry.LiteralSearchTerm));
			}
		}
	} else {
		partemeList=searchLemmaBoss.GetPartemeList();
	}

	return partemeList;
}

/// <summary>
/// Prepares settings in the SearchBoss to reflect the source-tracking information associated with
/// the indicated SearchEntry object. This method includes preparations that allow the
/// assiociation between symbols and terms that underwent search-term processing substitutions
/// (e.g., intermediary roots of form "fail" => "faile" => "failed").
/// </summary>
/// <param name="searchEntry">Entry specifying the current search parameters and mechanism.</param>
private void PrepareSearchSettings(SearchEntry searchEntry,TokenTypeEnum tokenType) {
	// Notice that CurrentSearchTerm is not the same as the literal search term populated in the
	// search-entry; the current search term (CurrentSearchTerm) may be the root or otherwise
	// modified version of the original search term (currently only roots are used) —thus
	// the "literal" field within search entry.
	currentSearchTerm=searchEntry.SearchTerm;
	currentSearchType=searchEntry.SearchType;
	currentSearchRegex=searchEntry.SearchRegex;
	currentSearchSource=searchEntry.SearchSource;
	currentSearchIDList=searchEntry.SearchIDList;
	currentTargetPOS=searchEntry.TargetPOS;
	currentChangedCapitalization=searchEntry.ChangedCapitalization;
	currentSearchEntry=searchEntry;

	// Handle ID filters //
	dynamicMediaFilter.ResetIDFilters();
	if (currentSearchType==SearchTypeEnum.IDList) {
		if (tokenType==TokenTypeEnum.Sense) {
			dynamicMediaFilter.SetSenseIDList(currentSearchIDList);
		} else if (tokenType==TokenTypeEnum.Symbol) {
			dynamicMediaFilter.SetSymbolIDList(currentSearchIDList);
		} else if (tokenType==TokenTypeEnum.Parteme) {
			dynamicMediaFilter.SetPartemeIDList(currentSearchIDList);
		} else if (tokenType==TokenTypeEnum.Lexeme) {
			dynamicMediaFilter.SetLexemeIDList(currentSearchIDList);
		}
	}

	// This replaces the secondary filter for each entry, and it may be null, which means no extra
	// filtering.
	secondaryMediaFilter=searchEntry.LocalMediaFilter;
}

/// <summary>
/// Prepares a set of search entries for the indicated search term. During this process, the
/// search path may be adjusted or bifurcated based on language-specific code and the
/// characteristics of the search term. For example, this function may employ stemming
/// mechanisms or add alphabetic variations that don't follow the selected search mode
/// (e.g., Contains).
/// </summary>
/// <param name="rawSearchTerms">Search terms as entered or split from the literal search term</param>
/// <returns>List of search entries that represent the search term(s) which will be
/// created as a result of this process. The search process itself
/// is driven directly from the returned list of search entries.
/// </returns>
private List<SearchEntry> GetSearchEntryList(string[] rawSearchTerms) {
	bool tryAffixSearch=useAffixSearch; // may be overridden below if language cannot support
										// lemma-based affix search operations.

	if (!searchLanguage.HasInflector && !this.searchLanguage.HasSenses) {
		tryAffixSearch=false;
	}

	List<SearchEntry> searchEntryList=new List<SearchEntry>();

	for (int i=0; i<rawSearchTerms.Length; i++) {
		string rawSearchTerm=rawSearchTerms[i];
		if (rawSearchTerm!=null) {
			rawSearchTerm=rawSearchTerm.Trim();
		}

		// Search-term-specific pre-processing is performed in this step //
		this.PrepareSearchParameters(rawSearchTerm,literalSearchType);

		// Search specific label for match
		SearchEntry searchEntry=new SearchEntry(currentSearchTerm,currentSearchType,SearchSourceEnum.Raw,currentSearchIDList,currentChangedCapitalization);
		// Better to use CurrentRawSearchTerm than the searchEntry.SearchTerm, since the original entered value
		// is prepared into the sought literal term via PrepareSearchParameters(). (The searchEntry.SearchTerm
		// was provided here because it had previously been used and had not caused any errors.)
		searchEntry.LiteralSearchTerm=this.currentRawSearchTerm;
		searchEntry.SearchRegex=currentSearchRegex;

		//used to skip search entries that blow up (Invalid Expression error due to partial expression)
		if (SearchUsesRegularExpression(this.currentSearchType) && this.currentSearchRegex == null)
			continue;
		searchEntryList.Add(searchEntry);

		// If this is a word or label exact match, plus this search entry is not a URL, perform another
		// search by stemming
		if (tryAffixSearch) {
			if (	  currentSearchType==SearchTypeEnum.LabelAnywhere
					||currentSearchType==SearchTypeEnum.LabelExact
					||currentSearchType==SearchTypeEnum.LabelStart
					||currentSearchType==SearchTypeEnum.WordExact
					||currentSearchType==SearchTypeEnum.WordStart
				)
			{
				// Search for root word
				SearchTypeEnum searchType=CurrentSearchType;
				// Roots are matched as whole words. Anywhere and Start searches become exact word
				// or label searches for the root, so a root like "fail" does not pull in every
				// label that contains it.
				if (currentSearchType==SearchTypeEnum.LabelAnywhere) {searchType=SearchTypeEnum.WordExact;}
				else if (searchType==SearchTypeEnum.WordStart) {searchType=SearchTypeEnum.WordExact;}
				else if (searchType==SearchTypeEnum.LabelStart) {searchType=SearchTypeEnum.LabelExact;}
				string goSearchTerm=CurrentSearchTerm.ToLower();

				if (searchLanguage.HasSenses) {
					// Sense-based languages
					for (int j=0; j<2; j++) {	// Try lower-case and RawSearchTerm (if different) //
						if (j==1) {
							if (!currentChangedCapitalization) {
								break;
							}
							goSearchTerm=currentRawSearchTerm;
						}

						List<Parteme> partemeList=null;
						// Only allow irregular-match attempts when search terms is > 3 characters
						// in length.
						if (literalSearchTerm.Length>3) {
							partemeList=searchLemmaBoss.GetRootPartemeList(goSearchTerm,true);
						} else {
							partemeList=searchLemmaBoss.GetRootPartemeListFromIrregular(goSearchTerm);
						}
						if (partemeList!=null && partemeList.Count>0) {
							// Create a new search entry for each root lemma //
							foreach(Parteme parteme in partemeList) {
								searchEntry=new SearchEntry(parteme.SafetyLabel,searchType,SearchSourceEnum.Root);
								// Root entries with capitals search in lowercase but keep the
								// capitalized form as their literal, so the capitalization logic
								// works the same as for typed terms.
								if (UseLowercaseSearch && parteme.SafetyLabel!=parteme.SafetyLabel.ToLower()) {
									searchEntry.SearchTerm=parteme.SafetyLabel.ToLower();
									searchEntry.LiteralSearchTerm=parteme.SafetyLabel;
									searchEntry.ChangedCapitalization=true;
								}
								searchEntry.TargetPOS=parteme.POS;
								searchEntry.TargetParteme=parteme;
								searchEntryList.Add(searchEntry);
							}
						}
					}
				} else if (searchLanguage.HasInflector) {
					// Inflection-based languages

					// Setup verification delegate
					Inflector.InflectionVerifier verifier=null;

					// Roots are checked against the symbol dictionary only when the dictionary
					// style matches the search kind, label with LabelExact or word with WordExact.
					// Otherwise a null verifier is passed.
					if (LocalSymbolBoss.SearchDictionaryStyle!=DictionaryStyleEnum.Default) {
						if (LocalSymbolBoss.SearchDictionaryStyle==DictionaryStyleEnum.Label
								&&searchType==SearchTypeEnum.LabelExact) {
							verifier=new Inflector.InflectionVerifier(this.localSymbolBoss.VerifyInflectionRoot);
						} else if (LocalSymbolBoss.SearchDictionaryStyle==DictionaryStyleEnum.Word
								&&searchType==SearchTypeEnum.WordExact) {
							verifier=new Inflector.InflectionVerifier(this.localSymbolBoss.VerifyInflectionRoot);
						}
					}

					List<Inflection> inflectionList=
						searchLemmaBoss.Inflector.GetMatchingInflectionList(goSearchTerm,verifier,null);
					foreach(Inflection inflection in inflectionList) {
						searchEntry=new SearchEntry(inflection.MorphedWord,searchType,SearchSourceEnum.Root);
						if (UseLowercaseSearch && inflection.MorphedWord!=inflection.MorphedWord.ToLower()) {
							searchEntry.SearchTerm=inflection.MorphedWord.ToLower();
							searchEntry.LiteralSearchTerm=inflection.MorphedWord;
							searchEntry.ChangedCapitalization=true;
						}
						searchEntry.TargetPOS=CultureBoss.POSFromVariant(inflection.TargetPOS);
						searchEntryList.Add(searchEntry);
					}
				}
			}
		}

	}
	return searchEntryList;
}

private bool SearchUsesRegularExpression(SearchTypeEnum searchType) {
	switch(searchType) {
		case SearchTypeEnum.LabelAlphacard:
		case SearchTypeEnum.LabelExpression:
		case SearchTypeEnum.LabelWildcard:
		case SearchTypeEnum.WordAlphacard:
		case SearchTypeEnum.WordExpression:
		case SearchTypeEnum.WordWildcard:
			return true;
	}
	return false;
}

/// <summary>
/// Manual correction for Rebus-style decomposition unit labels (e.g., prnge/gyle).
/// </summary>
/// <param name="searchEntry">Entry whose search term is looked up in the symbolate preferences</param>
public void AddSymbolateResults(SearchEntry searchEntry) {
	List<SymbolReference> refList=null;
	SymbolatePrefs symbolatePrefs=CultureBoss.EffectiveSearchLanguage.SymbolatePrefs;
	// ID lists and regex searches skip the preference lookup, which is keyed on literal terms.
	if (searchEntry.SearchType==SearchTypeEnum.IDList || searchEntry.SearchRegex!=null) {
		return;
	}

	// Do search for search entry
	refList=symbolatePrefs.GetSymbolRefListFromPrefs(searchEntry.SearchTerm,null);

	// The lookup falls back to the typed casing only when the lowered term finds nothing and the
	// casing actually differs.
	if (refList==null || refList.Count==0) {
		if (searchEntry.LiteralSearchTerm!=null && searchEntry.SearchTerm!=searchEntry.LiteralSearchTerm) {
			refList=symbolatePrefs.GetSymbolRefListFromPrefs(searchEntry.LiteralSearchTerm,null);
		}
	}

	if (refList==null || refList.Count==0) {
		// NOTE The best thing to do here would be to reflect on the completeness of the results while
		// adjusting capitalization for language-sensitive labels such as first-person pronouns--e.g., 'i' and 'me+.'
		// For the moment, not sure how best to do that, so will simply treat the term as unknown to symbolate (i.e.,
		// nothing in user data)
		return;
	}

	// Symbolate preference matches start at 5.1, which is above any ordinary match score. Each
	// later reference loses 0.001, so the stored order is kept after sorting. For example, three
	// references score 5.1, 5.099 and 5.098.
	float score=5.1f;
	foreach(SymbolReference symbolReference in refList) {
		if (!symbolReference.HasBlankSymbol) {
			string bestSearchLabel=searchEntry.SearchTerm;
			Symbol symbol=symbolReference.GetSymbol();
			Sense sense=symbolReference.GetSense();

			if (CultureBoss.Line1Language==null) {
				bestSearchLabel="";
			}

			if (CultureBoss.Line1Language!=null && CultureBoss.Line1Language!=searchLanguage) {
				bestSearchLabel=symbol.GetBestLabel(sense,CultureBoss.Line1Language.ISOName);
				if (bestSearchLabel==null) {
					bestSearchLabel="";
				}
			}

			if (CultureBoss.Line2Language!=null) {
				string bestLine=symbol.GetBestLabel(sense,CultureBoss.Line2Language.ISOName);
				if (!String.IsNullOrEmpty(bestLine)) {
					bestSearchLabel=string.Format("{0}\r\n{1}",bestSearchLabel,bestLine);
				}
			}

			SearchResult searchResult=AddSymbolResult(symbol,sense,null,score,bestSearchLabel,false);
			if (searchResult!=null) {
				searchResult.ResultOrigin=ResultOriginEnum.SymbolateMatch;
			}
			// The score drops only for references that produce a result, so blank references do
			// not use up a position.
			score-=0.001f;
		}
	}
}

private string[] SplitSentence(string literalSearchTerm) {
	List<string> entryList=PelteMex.Prediction.Parser.Instance.GetEntryList(literalSearchTerm,false);
	// A sentence needs at least two entries. A single word returns null, which means no sentence
	// split.
	if (entryList==null || entryList.Count<2) {
		return null;
	}

	// Sentence heads are always searched as exact labels. Note that this sets the shared
	// LiteralSearchType.
	this.LiteralSearchType=SearchTypeEnum.LabelExact;

	List<string> headList=new List<string>();

	foreach(string entry in entryList) {
		if (PelteMex.Prediction.Parser.Instance.IsWord(entry)) {
			if (!this.searchLanguage.HasSenses) {
				// Simple versions assume all entries are nouns, verbs, etc.
				if (entry.Length>2) {
					headList.Add(entry);
				}
			} else {
				// Sense-based processing can be a more thorough //
				List<Parteme> partemeList=searchLemmaBoss.GetRootPartemeList(entry,false);

				if (partemeList==null || partemeList.Count==0) {
					// A capitalized word with no root, such as the first word of a sentence, is
					// tried again in lowercase.
					if (CultureBoss.IsCapitalized(entry)) {
						partemeList=searchLemmaBoss.GetRootPartemeList(entry.ToLower(),false);
					}
					if (partemeList==null || partemeList.Count==0) {continue;}
				}
				foreach(Parteme parteme in partemeList) {
					// Only nouns, verbs and adjectives are kept, and each word is added at most
					// once.
					if (parteme.POS==PartOfSpeech.Noun ||
						parteme.POS==PartOfSpeech.Verb ||
						parteme.POS==PartOfSpeech.Adjective) {
						if (!headList.Contains(entry)) {
							headList.Add(entry);break;}
					} else {
						continue;
					}
				}
			}
		}
	}
	if (headList.Count>0) {
		return headList.ToArray();
	}
	return null;
}

private string[] SplitSearch(string literalSearchTerm,bool useSentence) {
	string[] searchTerms=null;

	if (literalSearchTerm==null || !literalSearchTerm.Contains("|")) {
		if (useSentence && literalSearchTerm!=null) {
			searchTerms=SplitSentence(literalSearchTerm);
			// Null placeholder return value means "do not use sentence-head splitting."
			if (searchTerms!=null && searchTerms.Length==1 && searchTerms[0]==literalSearchTerm) {
				searchTerms=null;
			}
		} else {
			// Just a simple search
			searchTerms=new string[1];
			searchTerms[0]=literalSearchTerm;
		}
	} else {
		// With "|" the term splits into alternatives, and empty pieces are removed.
		searchTerms=literalSearchTerm.Split(new char[]{'|'},StringSplitOptions.RemoveEmptyEntries);

		// If multiple search terms, monitor for priority search IDs, placing them at the
		// front of the search array (this will cause them to receive bonus points).

		if (searchTerms!=null && searchTerms.Length>1) {

			List<string> idList=new List<string>();
			List<string> textList=new List<string>();

			foreach(string term in searchTerms) {
				string text=term.Trim();
				// When there is more than one piece, pieces starting with "#" or "@" are merged
				// into one "#" ID term placed first. For example, "cat|#12|@15" gives "#12 15",
				// "cat", "dog"... more precisely "#12 15" and "cat". A merged "@" range such as
				// "@15-" loses its open-end handling.
				if (text.Length>1 && (text[0]=='#' || text[0]=='@')) {
					idList.Add(text.Substring(1));
				} else {
					textList.Add(text);
				}
			}

			if (idList.Count>0) {
				// Priority search IDs exist
				StringBuilder idBuilder=new StringBuilder();
				foreach(string id in idList) {
					if (idBuilder.Length==0) {
						idBuilder.AppendFormat("#{0}",id);
					} else {
						idBuilder.AppendFormat(" {0}",id);
					}
				}

				searchTerms=new string[textList.Count+1];
				searchTerms[0]=idBuilder.ToString();
				for(int i=0; i<textList.Count; i++) {
					searchTerms[i+1]=textList[i];}
			}
		}
	}
	return searchTerms;
}

/// <summary>
/// Determines if a given sense passes the library and other non-search filters.
/// </summary>
public bool SensePassesFilters(Sense sense) {
	if (!sense.IsSearchable) {return false;}
	if (!dynamicMediaFilter.PassesSenseFilter(sense)) {
		return false;
	}

	if (secondaryMediaFilter!=null) {
		if (!secondaryMediaFilter.PassesSenseFilter(sense)) {
			return false;
		}
	}

	return true;
}

public bool SensePassesSearch(Sense sense) {
	if (!SensePassesFilters(sense)) {return false;}
	if (currentSearchTerm.Length==0) {return true;}
	double score=ScoreLabel(sense.SafetyLabel.ToLower(),
		currentSearchTerm,currentSearchType,currentSearchRegex);
	if (score<=0) {return false;}
	return true;
}

/// <summary>
/// Search all symbols of a specified sense and append results to the result list.
/// </summary>
public bool SearchSenseForSymbols(Sense sense) {
	// Sense searches always compare lowered lemmas when the parent parteme has capitals.
	bool useLower=true;

	// If local sense not viable, move on //
	if (!SensePassesFilters(sense)) {
		return false;
	}

	// Sense-based search yielded no symbol (this could occur by settings symbol's sense
	// to undefined)
	if (sense.SymbolCount==0) {
		return false;
	}

	// Test each symbol for match, cache best match //
	float bestScore=1;
	bool hasCapitalizationMismatch=false;

	string tempPenumbralLabel=null;
	Lexeme bestLexeme=null;

	if (CurrentSearchTerm.Length>0) {
		// With a search term, the lexeme with the best-scoring lemma becomes the result's lexeme.
		bestScore=-1;

		float tempScore=0;
		foreach(Lexeme lexeme in sense.Lexemes) {
			string searchLabel=lexeme.Lemma;
			if (useLower && lexeme.ParentParteme.HasCapital) {
				tempScore=ScoreLabel(searchLabel.ToLower(),
						currentSearchTerm,currentSearchType,currentSearchRegex);
			} else {
				tempScore=ScoreLabel(searchLabel,
						currentSearchTerm,currentSearchType,currentSearchRegex);
			}
			if (useLower && tempScore>=4) {
				// NOTE: If all letters are lowercase, then even if a match occurred due to a search issued with
				// CurrentSearchTerm in all uppercase letters, the sort results will give preference to the lower-cased
				// entry. Moreover, if all letters are lowercase, it doesn't matter if the search word was provided
				// in upper-, lower-, or mixed- case, because when either C# or the speech library performs a
				// case-insensitive match test, that test yields true and the search result will be listed.
				if (lexeme.ParentParteme.HasCapital) {
					if (!currentChangedCapitalization) {
						hasCapitalizationMismatch=true;
					} else {
						// This is the search-results "equal condition," where a fully capitalized search term
						// (CurrentRawSearchTerm) matched against a fully capitalized symbol label, resulting
						// in a perfect match. Since this is the best result, don't to tweak it with the subtle
						// capitalization delta, but rather let the circumstances of this search cause it to
						// sort against any compromised match that may have scored a perfect 5 because of the
						// underlying case-insensitive search.
						if (UseCapitalizationTweaking) {
							tempScore+=0.001f;
						}
					}
				} else {
					if (currentChangedCapitalization) {
						hasCapitalizationMismatch=true;
					} else {
						// With a successful lower-case/case-insensitive search, in order to push unmatched
						// case versions lower than matched case versions, apply a slight weighting to the
						// best match. By nature this will also make case-insensitive matches for case-
						// specifc explicit searches (for example, searching b when only B exists) appear
						// to be sorted prior the lemma that exists in the language-code boss but not within
						// the user-dictionary level.
						//
						// For example: With this set, if there exists a lemma "B" in the langauge-code boss
						// and B, b, and b0 in the user dictionary level, searching b will match against B0
						// as well, and sorting by alphabetic will sort B0 ahead of B.
						if (UseCapitalizationTweaking) {
							tempScore+=0.001f;
						}
					}
				}
			}

			if (tempScore>bestScore) {
				tempPenumbralLabel=searchLabel;
				bestScore=tempScore;
				bestLexeme=lexeme;
			}
		}
	} else {
		// With an empty term, sense languages use the default lexeme, or the sense label if there
		// is none. Inflection-only languages use no lexeme.
		if (searchLanguage.HasSenses) {
			if (sense.LexemeCount==0) {
				bestLexeme=null;
				tempPenumbralLabel=sense.SafetyLabel;
			} else {
				bestLexeme=sense.DefaultLexeme;
				tempPenumbralLabel=bestLexeme.Lemma;
			}
		} else {
			// Inflective only languages can just create symbol results without a penumbral label
			// since the sorting mechanism will use the label of the lemma and any matched affixes.
			bestLexeme=null;
			tempPenumbralLabel="";
		}

		if (CultureBoss.Line1Language==null) {
			tempPenumbralLabel="";
		}
	}

	// Apply all symbolic units to results list //

	foreach(Symbol symbol in sense.Symbols) {
		// If local symbol is not viable, skip it //
		if (!SymbolPassesFilters(symbol)) {continue;}

		// Create a searchresult that associates this symbol with this search //
		if (CultureBoss.Line1Language!=null) {
			tempPenumbralLabel=symbol.GetBestLabel(sense,CultureBoss.Line1Language.ISOName);
			if (tempPenumbralLabel==null) {
				tempPenumbralLabel="";
			}
		}
		if (CultureBoss.Line2Language!=null) {
			string bestLine=symbol.GetBestLabel(sense,CultureBoss.Line2Language.ISOName);
			if (!String.IsNullOrEmpty(bestLine)) {
				tempPenumbralLabel=string.Format("{0}\r\n{1}",tempPenumbralLabel,bestLine);
			}
		}

		AddSymbolResult(symbol,sense,bestLexeme,bestScore,tempPenumbralLabel,
						hasCapitalizationMismatch);
	}
	return true;
}

/// <summary>
/// Search all partemes of a specified sense and append results to the result list.
/// </summary>
public bool SearchSenseForPartemes(Sense sense) {
	// If local sense not viable, move on //
	if (!SensePassesFilters(sense)) {
		return false;
	}

	// Sense unexpectedly has no viable lexemes
	if (sense.LexemeCount==0) {
		return false;
	}

	float bestScore=1;
	bool hasCapitalizationMismatch=false;

	Symbol baseSymbol=sense.DefaultViableSymbol;

	foreach(Lexeme lexeme in sense.Lexemes) {
		// Each lexeme is added at a neutral score. AddResult merges lexemes that share a parteme.
		AddPartemeResult(baseSymbol,sense,lexeme,bestScore,lexeme.Lemma,hasCapitalizationMismatch);
	}

	return true;
}

/// <summary>
/// Generic method for creating a result from a token (or raw label) data set
/// and a target token type. This method is designed for token types that
/// follow from the basic three types: symbol, sense, and parteme.
/// </summary>
private SearchResult AddSymbolResult(Symbol symbol,Sense sense,Lexeme lexeme,float matchScore,string bestLabel,bool hasCapitalizationMismatch) {
	return AddResult(TokenTypeEnum.Symbol,symbol,sense,lexeme,matchScore,bestLabel,hasCapitalizationMismatch);
}

private SearchResult AddPartemeResult(Symbol symbol,Sense sense,Lexeme lexeme,float matchScore,string bestLabel,bool hasCapitalizationMismatch) {
	return AddResult(TokenTypeEnum.Parteme,symbol,sense,lexeme,matchScore,bestLabel,hasCapitalizationMismatch);
}

private SearchResult AddResult(TokenTypeEnum tokenType,Symbol symbol,Sense sense,Lexeme lexeme,float matchScore,string bestLabel,bool hasCapitalizationMismatch) {
	Parteme parteme=null;
	if (lexeme!=null)
		parteme=lexeme.ParentParteme;

	SearchResult potentialResult=new SearchResult(symbol,sense,lexeme);
	potentialResult.MatchScore=matchScore;
	potentialResult.BestString=bestLabel;
	potentialResult.HasCapitalizationMismatch=hasCapitalizationMismatch;

	potentialResult.SearchSource=this.currentSearchSource;

	bool succeedsOrRedundant=false;
	if (tokenType==TokenTypeEnum.Symbol) {
		if (symbol!=null) {
			// IsMarked means this symbol already has a result in this run. BestResult is the fast
			// route to that result, and the list scan is the fallback. A later hit replaces the
			// earlier one only when the sorter ranks it first, so each symbol appears once.
			if (symbol.IsMarked) {
				SearchResult fellowSymbolResult=symbol.BestResult;
				if (fellowSymbolResult==null) {
					foreach(SearchResult priorResult in resultList) {
						if (priorResult.LocalSymbol==potentialResult.LocalSymbol) {
							fellowSymbolResult=priorResult;
							break;
						}
					}
				}
				if (fellowSymbolResult!=null) {
					// Symbol already had a match using a different label.
					// If the new match is better than the prior, then
					// present the new match:
					if (dynamicMediaSorter.CompareResults(potentialResult,fellowSymbolResult)<0) {
						fellowSymbolResult.MatchScore=matchScore;
						fellowSymbolResult.LocalSense=sense;
						fellowSymbolResult.LocalLexeme=lexeme;
						fellowSymbolResult.BestString=bestLabel;
						fellowSymbolResult.HasCapitalizationMismatch=hasCapitalizationMismatch;
					}
					// Whether better or not, this new match should not
					// be added to the results list to avoid redundancy:
					succeedsOrRedundant=true;
				}
			} else {symbol.IsMarked=true;}
		}
	} else if(tokenType==TokenTypeEnum.Parteme) {
		if (parteme!=null) {
			// Parteme results are keyed on the parteme itself and not on the lexeme, so different
			// forms of the same parteme merge into one result.
			potentialResult.LocalLexeme=parteme;
			if (parteme.IsMarked) {
				// Parteme already had a match using a different label.
				// If the new match is better than the prior, then
				// present the new match:
				// [Note: Faster to keep a parallel list of matched partemes for this?
				// The tougher problem is the while lemma instead of parteme is
				// being searched, since the partemes have to be queried in any case...]
				SearchResult fellowPartemeResult=null;
				// There is no cache for partemes, so each repeated parteme costs a linear scan of
				// the results.
				foreach(SearchResult priorResult in resultList) {
					if (priorResult.LocalLexeme==potentialResult.LocalLexeme) {
						fellowPartemeResult=priorResult;
						break;
					}
				}
				if (fellowPartemeResult!=null) {
					if (dynamicMediaSorter.CompareResults(potentialResult,fellowPartemeResult)<0) {
						fellowPartemeResult.MatchScore=matchScore;
						fellowPartemeResult.LocalSymbol=symbol;
						fellowPartemeResult.LocalSense=sense;
						fellowPartemeResult.BestString=bestLabel;
						fellowPartemeResult.HasCapitalizationMismatch=hasCapitalizationMismatch;
					}
					// Whether better or not, this new match should not
					// be added to the results list to avoid redundancy:
					succeedsOrRedundant=true;
				}
			} else {
				parteme.IsMarked=true;
			}
		}
	}

	// The new object is returned even when it was merged. In that case it is not in resultList, so
	// changes to it have no effect on the results.
	if (!succeedsOrRedundant) {
		if (symbol!=null) {
			symbol.BestResult=potentialResult;
		}
		resultList.Add(potentialResult);
	}

	return potentialResult;
}

/// <summary>
/// This is for search by label content (symbol name, penumbral label).
/// </summary>
/// <param name="sense">Sense whose labels are scored against the current search term</param>
public bool SearchSenseForSense(Sense sense) {
	// If local sense not viable, move on //
	if (!SensePassesFilters(sense)) {
		return false;
	}

	// Test sense for match, cache best match //
	float bestScore=1;
	// The sense label is always displayed, even when one of its other labels scored higher.
	string bestSearchLabel=sense.SafetyLabel;

	if (CurrentSearchTerm.Length>0) {
		bestScore=ScoreLabel(sense.SafetyLabel.ToLower(),
				currentSearchTerm,currentSearchType,currentSearchRegex);

		List<string> labelList=sense.GetLabelList();

		if (labelList.Count>0) {
			foreach(string label in labelList) {
				float tempScore=ScoreLabel(label.ToLower(),
						currentSearchTerm,currentSearchType,currentSearchRegex);
				if (tempScore>bestScore) {
					bestScore=tempScore;
				}
			}
		}
	}

	// Apply all symbolic units to results list //
	if (bestScore>=0) {
		// Create a searchresult that associates this symbol with this search //
		SearchResult searchResult=new SearchResult(null,sense);
		searchResult.MatchScore=bestScore;
		searchResult.BestString=bestSearchLabel;
		searchResult.SearchSource=this.currentSearchSource;

		// When symbol marking is in use, avoid duplicates (and weigh down the
		// preferred label variant for a given symbol) to assure proper search
		// ordering.
		bool succeedsOrRedundant=false;
		// Sense results are merged only when sense, symbol and display string are all the same. A
		// merge keeps the higher score, and the sorter plays no part here.
		if (sense.IsMarked) {
			foreach(SearchResult priorResult in resultList) {
				if (priorResult.LocalSense==searchResult.LocalSense
						&& priorResult.LocalSymbol==searchResult.LocalSymbol
						&& priorResult.BestString==searchResult.BestString) {
					if (searchResult.MatchScore>priorResult.MatchScore) {
						priorResult.MatchScore=bestScore;
					}
					succeedsOrRedundant=true;
					break;
				}
			}
		}

		sense.IsMarked=true;

		if (!succeedsOrRedundant) {
			resultList.Add(searchResult);
		}
		return true;
	}
	return false;
}


/// <summary>
/// Reorders the sort rules so that the indicated sort type takes priority, then rescores
/// and resorts the current results.
/// </summary>
/// <param name="primarySortType">Type of sort against which preference will now be calculated</param>
/// <param name="primaryTagClass">Tag class against which preference will now be calculated</param>
/// <param name="isReversible">If true, a new trial of a prior setting results in a reverse sort</param>
public void ResetSearchOrder(SortTypeEnum primarySortType,TagClass primaryTagClass,bool isReversible) {
	SortRule preferredSortRule=null;
	// The current first rule is recorded before new rules are added, so choosing the same sort
	// again can reverse it.
	if (dynamicMediaSorter.SortRuleList.Count>0) {
		preferredSortRule=dynamicMediaSorter.SortRuleList[0];
	}

	// The fallback sort types and every symbol-focused class of interest are added once. Repeat
	// calls do not stack duplicates.
	dynamicMediaSorter.AddSortTypeIfNovel(SortTypeEnum.Alphabetic,null);
	dynamicMediaSorter.AddSortTypeIfNovel(SortTypeEnum.SymbolID,null);

	foreach (TagClass tagClass in TagBoss.Instance.TagClassList) {
		// NOTE Similar code in TagBrowser and SearchBoss
		if (tagClass.HasFocus(TagFocusEnum.Symbol) && tagClass.IsInteresting) {
			if (tagClass.SupportsCompound) {
				dynamicMediaSorter.AddSortTypeIfNovel(SortTypeEnum.TagClassPlus,tagClass);
			} else {
				dynamicMediaSorter.AddSortTypeIfNovel(SortTypeEnum.TagClass,tagClass);
			}
		}
	}

	// Choosing the same primary sort and tag class a second time reverses the order.
	if (isReversible && preferredSortRule!=null && preferredSortRule.SortType==primarySortType
			&& preferredSortRule.TagCore==primaryTagClass
			) {

		dynamicMediaSorter.ReverseSort();
	}

	// Now sort preferred sort type to the front; result is that the first nearly-final sort
	// rule is the one used for sorting (or equivalence, if nothing applicable exists).
	dynamicMediaSorter.PrioritizeSortRule(primarySortType,primaryTagClass);

	dynamicMediaSorter.ScoreResults(resultList,this);

	resultList.Sort(new Comparison<SearchResult>(dynamicMediaSorter.CompareResults));
}

/// <summary>
/// True if the indicated tag passes the complex static filtering engine (which considers
/// family and category tags).
/// </summary>
public bool IsLibraryPassedStatically(TagCore tagCore) {
	// An empty static filter passes no library.
	if (staticMediaFilter.SymbolFilterList.Count==0) {return false;}

	// Only search so long as the Page is passing //
	foreach(Filter pageList in staticMediaFilter.SymbolFilterList) {
		foreach(FilterRule filterRule in pageList.FilterRuleList) {
			if (filterRule.FilterType==FilterTypeEnum.FamilyTag
					&& !filterRule.IsNegated
					&& filterRule.TagCore==tagCore) {
				return true;
			}
		}
	}
	return false;
}

public bool RemoveLibrary(TagCore tagCore) {
	foreach(Filter filterList in staticMediaFilter.SymbolFilterList) {
		foreach(FilterRule filterRule in filterList.FilterRuleList) {
			if (filterRule.FilterType==FilterTypeEnum.FamilyTag
					&& !filterRule.IsNegated
					&& filterRule.TagCore==tagCore) {
				// Only the first matching rule is removed. The method returns right away, so the
				// list is never changed after enumeration continues.
				filterList.FilterRuleList.Remove(filterRule);
				return true;
			}
		}
	}
	return false;
}

public void PassLibrary(TagCore tagCore) {
	staticMediaFilter.AddFamilyTag(tagCore);
}

/// <summary>
/// Set a specific tag into the basic three-field filter, replacing the existing tag if
/// it is from the same tag class.
/// </summary>
public void AddSimpleFilterComponent(TagCore tagCore) {
	// This works only on a rudimentary filter, where each page's first rule holds that page's tag
	// class.
	if (!dynamicMediaFilter.IsRudimentary) {return;}

	foreach(Filter pageList in dynamicMediaFilter.SymbolFilterList) {
		FilterRule filterRule=pageList.FilterRuleList[0];
		if (filterRule.TagCore.TagClass==tagCore.TagClass) {
			filterRule.TagCore=tagCore;
			return;
		}
	}

	dynamicMediaFilter.AddFamilyTag(tagCore);
	// Newly added simple components reject tokens that lack the tag, unlike missing-tag-pass
	// rules.
	dynamicMediaFilter.MostRecentFilterRule.PassMissingTags=false;
}

/// <summary>
/// Remove all tags of a given tag class from the dynamic media filter; this brings the
/// search back to "all tags of this class are present" (default behavior).
/// </summary>
public bool RemoveSimpleFilterComponent(TagCore tagCore) {
	if (!dynamicMediaFilter.IsRudimentary) {return false;}
	for(int i=0; i<dynamicMediaFilter.SymbolFilterList.Count; i++) {
		if (dynamicMediaFilter.SymbolFilterList[i].FilterRuleList[0].TagCore.TagClass==tagCore.TagClass) {
			dynamicMediaFilter.SymbolFilterList.RemoveAt(i);
			// The pass-all flags are recalculated because a tag class was removed from the page
			// list.
			dynamicMediaFilter.ResetPassAllFlags();
			return true;
		}
	}
	return false;
}

/// <summary>
/// Determines best next search label; called by search...()
/// </summary>
/// <param name="labels">List of labels to search</param>
/// <param name="searchTerm">Label sought</param>
/// <param name="searchType">Type of search being performed</param>
/// <param name="searchRegex">Prepared regular expression object for use in terms of search is not Label or Word exact</param>
/// <param name="bestLabel">Label post-search that allows target search case to be factored against search term</param>
/// <returns>Best score returned from the list of strings</returns>
public float ScoreLabels(string[] labels,
		string searchTerm,SearchTypeEnum searchType,Regex searchRegex,
		out string bestLabel) {
	bestLabel="";
	if (labels==null) {return -1;}

	float bestScore=-1;
	float tempScore=-1;

	for (int i=0; i<labels.Length; i++) {
		tempScore=ScoreLabel(labels[i],searchTerm,searchType,searchRegex);
		if (tempScore>bestScore) {
			bestScore=tempScore;
			bestLabel=labels[i];
		}
	}

	return bestScore;
}

/// <summary>
/// Generic single-label search scoring routine for all search types.
/// </summary>
/// <param name="label">Label sought</param>
/// <param name="searchTerm">Label sought</param>
/// <param name="searchType">Type of search being performed</param>
/// <param name="searchRegex">Prepared regular expression object for use in terms of search is not Label or Word exact</param>
/// <returns>Score of the search for this label</returns>
public static float ScoreLabel(string label,string searchTerm,SearchTypeEnum searchType,Regex searchRegex) {
	// Every search type returns -1 when nothing matches, so callers test for a negative score to
	// mean "no match". A match normally scores between 0 and 5, and the capitalization tweak can
	// add 0.001 to a score of 4 or more. An empty or null label never matches, even for Anything.
	if (label==null || label.Length==0) {return -1;}

	float score=-1;

	int index;

	switch(searchType) {
		// Anything and IDList accept every non-empty label at full score. For IDList the ID filter
		// set in PrepareSearchSettings decides which tokens remain.
		case SearchTypeEnum.Anything:
		case SearchTypeEnum.IDList:
			score=5;
			break;
		case SearchTypeEnum.LabelAnywhere:
			index=label.IndexOf(searchTerm);
			if (index>=0) {
				score=GetFastMatchScore(label,searchTerm,index);
			}
			break;
		case SearchTypeEnum.LabelStart:
			if (label.StartsWith(searchTerm)) {
				score=GetFastMatchScore(label,searchTerm,0);
			}
			break;
		case SearchTypeEnum.LabelExact:
			if (label.Equals(searchTerm)) {
				score=GetMatchScore(label,searchTerm,searchType);
			}
			break;
		case SearchTypeEnum.LabelEnd:
			if (label.EndsWith(searchTerm)) {
				score=GetMatchScore(label,searchTerm,searchType);
			}
			break;
		// WordStart needs the term to begin a word, meaning it sits at index 0 or just after a
		// space or hyphen. The loop moves to the next occurrence until it finds one that
		// qualifies, and it ends at -1 if none does.
		case SearchTypeEnum.WordStart:
			index=label.IndexOf(searchTerm);
			while(index>=0) {
				if (index==0) {break;}
				if (label[index-1]==' ' || label[index-1]=='-') {break;}
				index=label.IndexOf(searchTerm,index+1);
			}
			if (index>=0) {
				score=GetFastMatchScore(label,searchTerm,index);
			}
			break;
		// WordExact needs a boundary on both sides. Before the term there must be the label start
		// or a space; a hyphen does not count here, unlike WordStart. After the term there must be
		// the label end, a space or punctuation. For example, "ball" matches "ball, red" but not
		// "football".
		case SearchTypeEnum.WordExact:
			index=label.IndexOf(searchTerm);
			while(index>=0) {
				if (index==0 || label[index-1]==' ') {
					int ix=index+searchTerm.Length;
					if (ix>=label.Length || label[ix]==' ' || char.IsPunctuation(label[ix])) {
						break;
					}
				}
				index=label.IndexOf(searchTerm,index+1);
			}
			if (index>=0) {
				score=GetFastMatchScore(label,searchTerm,index);
			}
			break;
		// WordEnd checks only the boundary after the term, so "ball" also matches inside
		// "football".
		case SearchTypeEnum.WordEnd:
			index=label.IndexOf(searchTerm);
			while(index>=0) {
				int ix=index+searchTerm.Length;
				if (ix>=label.Length || label[ix]==' ' || char.IsPunctuation(label[ix])) {
					break;
				}
				index=label.IndexOf(searchTerm,index+1);
			}
			if (index>=0) {
				score=GetFastMatchScore(label,searchTerm,index);
			}
			break;
		case SearchTypeEnum.LabelWildcard:
		case SearchTypeEnum.LabelExpression:
			// The regex for the wildcard and expression types is built in TweakSearchType. If it
			// is missing, this throws instead of reporting no match.
			if (searchRegex==null) {throw new Exception("Missing searchRegex.");}
			if (searchRegex.IsMatch(label)) {
				score=GetMatchScore(label,searchTerm,searchType);
			}
			break;
		case SearchTypeEnum.WordWildcard:
		case SearchTypeEnum.WordExpression:
			if (searchRegex==null) {throw new Exception("Missing searchRegex.");}
				// Each word split on spaces and commas is tested alone against the anchored regex,
				// and any word that matches scores a flat 5.
				foreach(string word in label.Split(new char[] {' ',','})) {
					if (searchRegex.IsMatch(word)) {
						score=5;
						break;
					}
				}
			break;
	}
	return score;
}

/// <summary>
/// For wildard searching: determine place of highest match; used to sort.
/// </summary>
public static float GetFastMatchScore(string label,string searchTerm,int index) {
	// NOTE: As of [1.3.4], this no longer needs to call GetMatchScore (0.0 fix)
	// because the GetMatchScore routine does not properly calculate the wildcard
	// match score. The main idea is to use the wildcard search results as a first
	// pass, and to sort that first pass based on the other match types, so best to let
	// the wildcard routines return the best match.
	if (searchTerm.Length<3) {
		if (index==0) {
			if (searchTerm.Length==label.Length) {
				return 5;
			}
			return 2+(float)searchTerm.Length/label.Length;
		}
		return (float)searchTerm.Length/label.Length;
	}

	// When the term starts a word, iy marks the end of that word, and the score depends on whether
	// the term fills the whole word. For example, "book" in "book bag" gives iy = 4, which fills
	// the word at index 0, so the score is 4 + 4/8 = 4.5.
	if (index==0 || label[index-1]==' ') {
		int iy=label.IndexOf(' ',index+searchTerm.Length);
		if (iy<0) {iy=label.Length;}
		if (index+searchTerm.Length==iy) {
			if (index==0) {
				return 4+(float)searchTerm.Length/label.Length;
			} else {
				return 3+(float)searchTerm.Length/label.Length;
			}
		}
		if (index==0) {
			// In this case the term is only a prefix of its word. For example, "boo" at index 4 of
			// "big book" gives iy = 8, so the score is 1 + 0.8*3/4 + 0.2*3/8 = 1.675. The
			// word-fill ratio carries most of the weight.
			return 2+0.8f*searchTerm.Length/(iy-index)+0.2f*searchTerm.Length/label.Length;
		}
		return 1+0.8f*searchTerm.Length/(iy-index)+0.2f*searchTerm.Length/label.Length;
	}
	// A match in the middle of a word gets only the length ratio, which is always below 1, so it
	// sorts below any word-start match.
	return (float)searchTerm.Length/label.Length;
}

/// <summary>
/// For non-wildard searching: score ability to match criteria
/// within a given label
/// </summary>
public static float GetMatchScore(string label,string searchTerm,SearchTypeEnum searchType) {
	if (label==null || label.Length==0) {return 0;}
	// An empty term counts as a perfect match, and so does any term with the same length as the
	// label. That length test assumes the caller has already confirmed a match.
	if (searchTerm==null || searchTerm.Length==0) {return 5;}
	if (searchTerm.Length==label.Length) {return 5;}
	switch(searchType) {
		case SearchTypeEnum.Anything:
		case SearchTypeEnum.IDList:
			return 1;
		case SearchTypeEnum.LabelAnywhere:
		case SearchTypeEnum.LabelStart:
		case SearchTypeEnum.WordStart:
			// Short terms repeat the prefix rule from GetFastMatchScore. Longer terms defer to it,
			// and for LabelStart they use index 0 without searching.
			if (searchTerm.Length<3) {
				if (label.StartsWith(searchTerm)) {
					return 2+(float)searchTerm.Length/label.Length;
				}
				return (float)searchTerm.Length/label.Length;
			} else {
				int index=0;
				if (searchType!=SearchTypeEnum.LabelStart) {
					index=label.IndexOf(searchTerm);
				}
				return GetFastMatchScore(label,searchTerm,index);
			}
		case SearchTypeEnum.LabelExact:
			return 5;
		case SearchTypeEnum.LabelEnd:
			return (float)searchTerm.Length/label.Length;
		case SearchTypeEnum.WordExact:
			// For WordExact a whole-word match gets 4 or more when the label starts with the term
			// and 3 or more otherwise. This keeps it above partial matches.
			if (label.StartsWith(searchTerm)) {
				return 4+(float)searchTerm.Length/label.Length;
			} else {
				return 3+(float)searchTerm.Length/label.Length;
			}
		case SearchTypeEnum.WordEnd:
			if (label.StartsWith(searchTerm)) {
				// For WordEnd a match at the start of the label gets a 0.3 bonus. For example,
				// "ball" in "ball game" scores 0.3 + 4/9, about 0.74.
				return 0.3f+(float)searchTerm.Length/label.Length;
			}
			return (float)searchTerm.Length/label.Length;
		case SearchTypeEnum.LabelWildcard:
		case SearchTypeEnum.LabelExpression:
			// NOTE - the returned score is of questionable value since it marks every
			// sense as a great match. There is a better approach, in which what should be returned
			// is the best score from within the raw list of potential hits for the given label.
			// That  way, if you search for M1*M3, then M123 becomes the highest match and M12345
			// is poorest; M1*M3 will be the highest matched score for both instances.
			return 5;
		case SearchTypeEnum.WordWildcard:
		case SearchTypeEnum.WordExpression:
			return 5;
	}
	return 0;
}

/// <summary>
/// Constructs the search engine for fast BNF isolation of search-able strings.
/// </summary>
public void PrepareSearchParameters(string searchTerm,SearchTypeEnum searchType) {
	// These raw values are saved before any lowercasing or marker stripping.
	// SearchEntry.LiteralSearchTerm and the capitalization logic depend on them.
	if(searchTerm==null) searchTerm = "";
	currentRawSearchTerm=searchTerm;
	currentRawSearchType=searchType;
	currentChangedCapitalization=false;

	// CurrentChangedCapitalization records whether the typed text had any uppercase letters. The
	// scoring code uses it to decide whether a case-insensitive hit should be flagged as a
	// capitalization mismatch or given the 0.001 bonus.
	if (UseLowercaseSearch && searchTerm.Length>0) {
		searchTerm=searchTerm.ToLower();

		if (string.CompareOrdinal(searchTerm,currentRawSearchTerm)!=0) {
			currentChangedCapitalization=true;
		}
	}

	currentSearchTerm=searchTerm;
	currentSearchType=searchType;
	currentSearchSource=SearchSourceEnum.Raw;
	currentSearchRegex=null;
	currentSearchIDList=null;
	currentTargetPOS=PartOfSpeech.All;

	// This clears the ID filters left by an earlier entry, so an ID search does not limit the next
	// text search.
	dynamicMediaFilter.ResetIDFilters();

	TweakSearchType();
}

/// <summary>
/// Modifies searchType settings according to preferences for the search into the BNF engine.
/// </summary>
private void TweakSearchType() {
	// Shortcut markers within the search term (%, quotes, brackets, wildcards) can
	// override the selected search type.
	if (AllowWildcardsAlways) {
		// Marker characters override only the Label types and the Word types. Types that are
		// already Wildcard, Alphacard, Expression or IDList keep the term as it stands.
		switch(currentSearchType) {
			case SearchTypeEnum.LabelAnywhere:
			case SearchTypeEnum.LabelStart:
			case SearchTypeEnum.LabelExact:
			case SearchTypeEnum.LabelEnd:
				// A leading "%" selects an alphacard search. The term is taken from the raw text,
				// which keeps its original casing, so the C, V and D markers are not lowercased
				// away.
				if (currentSearchTerm.StartsWith("%") && currentSearchTerm.Length>1) {
					currentSearchType=SearchTypeEnum.LabelAlphacard;
					currentSearchTerm=currentRawSearchTerm.Substring(1);
					// Both fields lose the "%" so that later LiteralSearchTerm checks see the same
					// text as the search.
					currentRawSearchTerm=currentRawSearchTerm.Substring(1);
				} else if (currentSearchTerm.Length>2 && currentSearchTerm.StartsWith("\"") && currentSearchTerm.EndsWith("\"")) {
					currentSearchType=SearchTypeEnum.LabelExact;
					currentSearchTerm=currentSearchTerm.Substring(1,currentSearchTerm.Length-2);
					currentRawSearchTerm=currentRawSearchTerm.Substring(1,currentRawSearchTerm.Length-2);
				} else if (currentSearchTerm.Length>2 && currentSearchTerm.StartsWith("'") && currentSearchTerm.EndsWith("'")) {
					currentSearchType=SearchTypeEnum.WordExact;
					currentSearchTerm=currentSearchTerm.Substring(1,currentSearchTerm.Length-2);
					currentRawSearchTerm=currentRawSearchTerm.Substring(1,currentRawSearchTerm.Length-2);
				} else if (currentSearchTerm.Contains("*")) {
					// A single trailing "*" on a LabelStart or LabelExact term is dropped, and the
					// search becomes a plain LabelStart search with no regex. For example, "book*"
					// becomes LabelStart "book". Any other "*" makes it a wildcard search.
					if ((currentSearchType==SearchTypeEnum.LabelStart || currentSearchType==SearchTypeEnum.LabelExact)
							&& currentSearchTerm.IndexOf('*')==currentSearchTerm.Length-1) {
						currentSearchTerm=currentSearchTerm.Substring(0,currentSearchTerm.Length-1);
						currentSearchType=SearchTypeEnum.LabelStart;
					} else {
						currentSearchType=SearchTypeEnum.LabelWildcard;
					}
				}
				break;
			case SearchTypeEnum.WordStart:
			case SearchTypeEnum.WordExact:
			case SearchTypeEnum.WordEnd:
				if (currentSearchTerm.StartsWith("%") && currentSearchTerm.Length>1) {
					currentSearchType=SearchTypeEnum.WordAlphacard;
					currentSearchTerm=currentRawSearchTerm.Substring(1);
					currentRawSearchTerm=currentRawSearchTerm.Substring(1);
				} else if (currentSearchTerm.Length>2 && ((currentSearchTerm.StartsWith("\"") && currentSearchTerm.EndsWith("\""))
						|| (currentSearchTerm.StartsWith("'") && currentSearchTerm.EndsWith("'")))) {
					currentSearchType=SearchTypeEnum.WordExact;
					currentSearchTerm=currentSearchTerm.Substring(1,currentSearchTerm.Length-2);
					currentRawSearchTerm=currentRawSearchTerm.Substring(1,currentRawSearchTerm.Length-2);
				} else if ((currentSearchTerm.Length>2 && currentSearchTerm.StartsWith("[") && currentSearchTerm.EndsWith("]"))
						|| (currentSearchTerm.StartsWith("{") && currentSearchTerm.EndsWith("}"))) {
					currentSearchType=SearchTypeEnum.WordExpression;
					currentSearchTerm=currentSearchTerm.Substring(1,currentSearchTerm.Length-2);
					currentRawSearchTerm=currentRawSearchTerm.Substring(1,currentRawSearchTerm.Length-2);
				} else if (currentSearchTerm.Contains("*")
						|| (currentSearchTerm.Contains("?") && currentSearchTerm[currentSearchTerm.Length-1]!='?')) {
					if ((currentSearchType==SearchTypeEnum.WordStart || currentSearchType==SearchTypeEnum.WordExact)
							&& currentSearchTerm.IndexOf('*')==currentSearchTerm.Length-1) {
						currentSearchTerm=currentSearchTerm.Substring(0,currentSearchTerm.Length-1);
						currentRawSearchTerm=currentRawSearchTerm.Substring(0,currentRawSearchTerm.Length-1);
						currentSearchType=SearchTypeEnum.WordStart;
					} else {
						currentSearchType=SearchTypeEnum.WordWildcard;
					}
				}
				break;
		}
	}

	switch(currentSearchType) {
		case SearchTypeEnum.LabelWildcard:
		case SearchTypeEnum.WordWildcard:
			// A wildcard type left without any "*" or "?" falls back to the matching exact type,
			// and no regex is built for it.
			if (currentSearchTerm.IndexOf('*')<0 && currentSearchTerm.IndexOf('?')<0) {
				if (currentSearchType==SearchTypeEnum.LabelWildcard) {
					currentSearchType=SearchTypeEnum.LabelExact;
				} else {
					currentSearchType=SearchTypeEnum.WordExact;
				}
				return;
			}

			// This turns the wildcard term into an anchored regex after escaping everything else.
			// For example, "b?ok*" becomes ^b.ok.*$, so "*" matches any run of characters and "?"
			// matches exactly one.
			currentSearchRegex=new Regex("^"+
					Regex.Escape(currentSearchTerm)
						.Replace("\\*",".*")
						.Replace("\\?",".")+"$");

			break;
		case SearchTypeEnum.LabelAlphacard:
		case SearchTypeEnum.WordAlphacard:
			// In alphacard terms the capital letters C, V and DD stand for classes. C is a
			// consonant, V is a vowel and DD is a doubled consonant. Because UseLowercaseSearch
			// lowercases the term, these markers survive only when lowercasing is off or the "%"
			// path has restored the raw casing.
			if (currentSearchTerm.IndexOfAny(new char[]{'*','?','C','V','D'})<0) {
				if (currentSearchType==SearchTypeEnum.LabelAlphacard) {
					currentSearchType=SearchTypeEnum.LabelExact;
				} else {
					currentSearchType=SearchTypeEnum.WordExact;
				}
				return;
			}
			// The class letters are replaced only after escaping, so the inserted brackets and
			// bars are not escaped. The alphacard type then runs as the matching wildcard type
			// with this regex.
			string escapedString=Regex.Escape(currentSearchTerm)
					.Replace("\\*",".*")
					.Replace("\\?",".");
			// The non-English classes add accented vowels and "ß" to the doubled-consonant group.
			if (SearchLanguage.IsEnglish) {
				currentSearchRegex=new Regex("^"+
					escapedString.Replace("C","[bcçdfghjklmnñpqrstvwxyz]")
						.Replace("V","[aeéiou]")
						.Replace("DD","(bb|cc|dd|ff|gg|hh|jj|kk|ll|mm|nn|pp|qq|rr|ss|tt|vv|ww|xx|zz)")+"$");
			} else {
				currentSearchRegex=new Regex("^"+
					escapedString.Replace("C","[bcçdfghjklmnñpqrstvwxyz]")
						.Replace("V","[aáàâäåeéèêëiíìîïoóòôöuúùûü]")
						.Replace("DD","(bb|cc|dd|ff|gg|hh|jj|kk|ll|mm|nn|pp|qq|rr|ss|ß|tt|vv|ww|xx|zz)")+"$");
			}
			if (currentSearchType==SearchTypeEnum.LabelAlphacard) {
				currentSearchType=SearchTypeEnum.LabelWildcard;
			} else {
				currentSearchType=SearchTypeEnum.WordWildcard;
			}
			break;
		case SearchTypeEnum.LabelExpression:
		case SearchTypeEnum.WordExpression:
			try {
				// If the typed expression is invalid, the user sees a message and a fallback regex
				// is used. That fallback matches any label containing a word character.
				currentSearchRegex=new Regex(currentSearchTerm);
			} catch {
				System.Windows.Forms.MessageBox.Show("Illegal regular expression","Charity",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Error);
				currentSearchRegex=new Regex(@"[\w]");
			}
			break;
		default:
			// An empty term becomes Anything, so every token that passes the filters is returned.
			if (this.currentSearchTerm.Length==0) {
				currentSearchType=SearchTypeEnum.Anything;
				return;
			}

			// A "#" followed by a digit starts an ID list, with entries separated by tabs, spaces
			// or commas. Each entry is either an ID or a range "low-high". For example, "#3-5 8"
			// gives 3, 4, 5 and 8. An entry that cannot be parsed is skipped without any message.
			if (currentSearchTerm.Length>1 && currentSearchTerm.StartsWith("#") && Char.IsNumber(currentSearchTerm[1])) {
				string[] idStrings=currentSearchTerm.Substring(1).Split(new char[]{'\t',' ',','},StringSplitOptions.RemoveEmptyEntries);
				currentSearchIDList=new List<int>();
				foreach(string idString in idStrings) {
					try {
						if (idString.Contains("-")) {
							// Range of values
							string[] bounds=idString.Split(new char[]{'-'});
							if (bounds.Length==2) {
								int lowSense=Convert.ToInt32(bounds[0]);
								int highSense=Convert.ToInt32(bounds[1]);
								for(int iSense=lowSense; iSense<=highSense; iSense++) {
									currentSearchIDList.Add(iSense);
								}
							}
						} else {
							// Individual value
							currentSearchIDList.Add(Convert.ToInt32(idString));
						}
					} catch {
					}
				}
				currentSearchType=SearchTypeEnum.IDList;

				// Don't try to predict the first parteme or lexeme; single parteme will be
				// bogus in the case of senses with multiple partemes or partemes with multiple
				// lexemes.
			} else if (currentSearchTerm.Length>1 && currentSearchTerm[0]=='@') {
				// An "@" term must be one ID or one range. With an open upper bound, as in "@12-",
				// the range runs to the ID of the last sense in the list. A reversed range such as
				// "@15-10" shrinks to 15 alone.
				if (Char.IsNumber(currentSearchTerm[1])) {
					Regex regex=new Regex(@"^@[0-9]+(-[0-9]*)?$");
					if (regex.IsMatch(currentSearchTerm)) {
						string[] bounds=currentSearchTerm.Substring(1).Split(new char[]{'-'});
						int lowSense=Convert.ToInt32(bounds[0]);
						int highSense=lowSense;
						if (bounds.Length>1) {
							if (bounds[1].Length>0) {
								highSense=Convert.ToInt32(bounds[1]);
							} else {
								highSense=localSenseBoss.SenseList[localSenseBoss.SenseList.Count-1].ID;
							}
							if (highSense<lowSense) {
								highSense=lowSense;
							}
						}
						currentSearchIDList=new List<int>();
						for(int iSense=lowSense; iSense<=highSense; iSense++) {
							currentSearchIDList.Add(iSense);
						}
						currentSearchType=SearchTypeEnum.IDList;
					}
				}
			}
			break;
	}
}


public string GetCaseCorrectedLabel(string label) {
	// Casing is copied from what the user typed onto a lowered label that matches it. For example,
	// with "Bo", "book" becomes "Book", and with "BOO", it becomes "BOOK". Regex searches and
	// one-letter inputs are left alone.
	string searchTerm=literalSearchTerm.ToLower();
	// Make it possible for the prediction engine to use a different word case than the user
	// specifies during search (which is typically all lower-case) //
	if (UseLowercaseSearch && literalSearchTerm.Length>1 && label.Length>1
			&& currentSearchRegex==null) {
		if (label.Equals(searchTerm) || label.StartsWith(searchTerm)) {
			if (Char.IsUpper(literalSearchTerm[0]) && !Char.IsUpper(literalSearchTerm[1])) {
				label=Char.ToUpper(label[0])+label.Substring(1);
			} else if (literalSearchTerm.Length>2) {
				string literalUpper=literalSearchTerm.ToUpper();
				if (literalSearchTerm.Equals(literalUpper)) {
					label=label.ToUpper();
				}
			}
		}
	}

	return label;
}

public void SetSearchLanguage(Language searchLanguage) {
	this.searchLanguage=searchLanguage;
	// Changing the language also changes the lemma store used for parteme, lexeme and root
	// searches.
	this.searchLemmaBoss=searchLanguage.LemmaBoss;
}

/// <summary>
/// Notes that symbol, sense, and parteme sorting will occur.
/// </summary>
public void SetStandardSenseSort() {
	dynamicMediaSorter.ClearAll();
	dynamicMediaSorter.AddSortType(SortTypeEnum.Alphabetic);
}

public void SetStandardPartemeSort() {
	dynamicMediaSorter.ClearAll();
	dynamicMediaSorter.AddSortType(SortTypeEnum.Alphabetic);
	dynamicMediaSorter.AddSortType(SortTypeEnum.PartemeFrequency);
}

/// <summary>
/// Constructs sort rules that mimics that presold for the first version
/// of Version 1.5, and applies it as the preferred sort.
/// Uses style list.
/// </summary>
public void SetStandardSort(List<string> styleList) {
	dynamicMediaSorter.ClearAll();

	// The rule order sets the priority: match quality and origin first, then text, then the word
	// structure, then library styles and tertiary tags, with symbol ID last as a stable
	// tie-breaker.
	dynamicMediaSorter.AddSortType(SortTypeEnum.MatchPerfect);
	dynamicMediaSorter.AddSortType(SortTypeEnum.Origin);
	dynamicMediaSorter.AddSortType(SortTypeEnum.MatchClass);
	dynamicMediaSorter.AddSortType(SortTypeEnum.Source);
	dynamicMediaSorter.AddSortType(SortTypeEnum.Alphabetic);
	dynamicMediaSorter.AddSortType(SortTypeEnum.PartemeInLemmaOrder);
	dynamicMediaSorter.AddSortType(SortTypeEnum.LexemeInPartemeOrder);
	dynamicMediaSorter.AddSortType(SortTypeEnum.SenseID);

	// Each style adds a rule scoped to the "Library" tag class, in the order given.
	foreach(string str in styleList) {
		SortRule sortRule=new SortRule(SortTypeEnum.TagClassStyle);
		sortRule.Style=str;
		sortRule.TagCore=TagBoss.Instance.GetTagClass("Library");
		dynamicMediaSorter.AddSortRule(sortRule);
	}

	if (tertiaryOrderList!=null) {
		foreach(string path in tertiaryOrderList) {
			dynamicMediaSorter.AddSortExactTag(path);
		}
	}

	dynamicMediaSorter.AddSortType(SortTypeEnum.SymbolInSenseOrder);
	dynamicMediaSorter.AddSortType(SortTypeEnum.SymbolID);
}

public void SetStandardSort(List<TagCore> libraryTagCoreList) {
	dynamicMediaSorter.ClearAll();

	dynamicMediaSorter.AddSortType(SortTypeEnum.MatchPerfect);
	dynamicMediaSorter.AddSortType(SortTypeEnum.Origin);
	dynamicMediaSorter.AddSortType(SortTypeEnum.MatchClass);
	dynamicMediaSorter.AddSortType(SortTypeEnum.Source);
	dynamicMediaSorter.AddSortType(SortTypeEnum.Alphabetic);
	dynamicMediaSorter.AddSortType(SortTypeEnum.PartemeInLemmaOrder);
	dynamicMediaSorter.AddSortType(SortTypeEnum.LexemeInPartemeOrder);
	dynamicMediaSorter.AddSortType(SortTypeEnum.SenseID);

	foreach(TagCore tagCore in libraryTagCoreList){
		// Library tags are added in list order, so earlier libraries sort first.
		dynamicMediaSorter.AddSortTag(tagCore,true);
	}

	if (tertiaryOrderList!=null) {
		foreach(string path in tertiaryOrderList) {
			dynamicMediaSorter.AddSortExactTag(path);
		}
	}

	dynamicMediaSorter.AddSortType(SortTypeEnum.SymbolInSenseOrder);
	dynamicMediaSorter.AddSortType(SortTypeEnum.SymbolID);
}

}}
