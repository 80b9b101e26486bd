using System;
using System.ComponentModel;
using System.Resources;
using System.Xml.Schema;

namespace Charity
{
	///<summary> Sort orders, grouping tags, for SearchResult instances. </summary>
	public enum SortTypeEnum { 
		///<summary> Absolute position in tag class group. </summary>
		TagClass=0, 
		///<summary> Absolute position in tag class group plus tag class order. </summary>
		TagClassPlus=1, 
		///<summary> Exact tag match preceding family tag match, tag core sorting. </summary>
		ExactTagCore=2,
		///<summary> Exact tag match followed by family tag match, tag core sorting. </summary>
		ExactTagCorePlus=3,
		///<summary> Conventional "exact match sorting before family match" sorting. </summary>
		ExactTag=4,
		///<summary> Family tag match preceding exact tag match, tag core sorting. </summary>
		FamilyTagCore=5, 
		///<summary> Family tag match followed by exact tag match, tag core sorting. </summary>
		FamilyTagCorePlus=6,
		///<summary> Sorting by MatchScore, the "relevance" criterion is primary, followed by tag class position. </summary>
		MatchScore=7,
		///<summary> Sorting by MatchPerfect and MatchScore. </summary>
		MatchPerfect=8,
		///<summary> Sorting by MatchClass and MatchScore. </summary>
		MatchClass=9,
		///<summary> Sorting by symbol ID. </summary>
		SymbolID=10,
		///<summary> Sorting by sense ID. </summary>
		SenseID=11,
		///<summary> Sorting by parteme ID. </summary>
		PartemeID=12,
		///<summary> Sorting by lexeme ID. </summary>
		LexemeID=13,
		///<summary> Primary sort by symbol label, tie breaker: symbol label with numerics. </summary>
		Alphabetic=14,
		///<summary> Primary sort by artificial symbol label numbers, tie breaker: symbol ID. </summary>
		AlphabeticValue=15,
		///<summary> Primary sort by membership tags, followed by %Alphabetic %SortType. </summary>
		NumericValue=16, 
		///<summary> Primary sort by membership tags, followed by %NumericValue %SortType. </summary>
		Membership=17, 
		///<summary> Primary sort by related tags, followed by %Alphabetic %SortType. </summary>
		Relation=18,
		///<summary> Primary sort by library tags, followed by %TagClass, %Alphabetic and %MatchPerfect %SortType.s </summary>
		Library=19, 
		///<summary> Primary sort by category tags, followed by %TagClass, %Alphabetic and %MatchPerfect %SortType.s </summary>
		Category=20,
		///<summary> Sort by approximate part of speech, tie breaker; capitalization preference and symbol ID. </summary>
		POS=21, 
		///<summary> Sort by parteme part of speech. </summary>
		PartemePOS=22,
		///<summary> Sort by result origins, tie breaker = Alphabetic Sort. </summary>
		Source=23, 
		///<summary> Sort by rating values, tie breaker = "count" of tags. </summary>
		Rating=24,
		///<summary> Sort by symbol tag count. </summary>
		SymbolCount=25, 
		///<summary> Sort by sense tag count. </summary>
		SenseCount=26,
		///<summary> Sort by sense lexeme count. </summary>
		SenseLexemeCount=27,
		///<summary> Sort by parteme lexeme count. </summary>
		PartemeLexemeCount=28,
		///<summary> Sort by alphabetical order of legacy sense descriptions, tie breaker: legacy sense IDs. </summary>
		SenseDescription=29,
		///<summary> Sort by symbol and then sense. </summary>
		SymbolSenseID=30,
		///<summary> Sort by parteme and then sense. </summary>
		PartemeSenseID=31,
		///<summary> Sort by lexeme and then sense. </summary>
		LexemeSenseID=32,
		///<summary> Sort by sense and then symbol. </summary>
		SenseSymbolID=33,
		///<summary> Sort by parteme and lexeme. </summary>
		PartemeLexemeID=34,
		///<summary> Sort by sense and then parteme. </summary>
		SensePartemeID=35,
		///<summary> Sort by sense and lexeme. </summary>
		SenseLexemeID=36,
		///<summary> Sort lexeme and parteme. </summary>
		LexemePartemeID=37,
		///<summary> Sort by count of all visible symbol tags. </summary>
		SymbolTagCount=38,
		///<summary> Sort by count of all visible sense tags. </summary>
		SenseTagCount=39,
		///<summary> Sort by origin name. </summary>
		Origin=40,
		///<summary> Sort by capitalization agreement. </summary>
		CapitalizationAgreement=41,
		///<summary> Sort symbols in sense order. </summary>
		SymbolInSenseOrder=42,
		///<summary> Sort lexemes in parteme order. </summary>
		LexemeInPartemeOrder=43,
		///<summary> Sort partemes in lemma order. </summary>
		PartemeInLemmaOrder=44,
		///<summary> Sort lexemes by SenseLexeme.Rank (frequency rank). </summary>
		LexemeFrequency=45,
		///<summary> Sort partemes by SenseParteme.Rank (frequency rank). </summary>
		PartemeFrequency=46,
		///<summary> Sort by Library and Category tags. </summary>
		TagClassStyle=47,
	}


	// search stuff -----------------------------------------------------------

	///<summary> TagReference reference types for SearchResult instances. </summary>
	public enum TagReferenceType { 
		///<summary> Unknown. </summary>
		Unknown=0, 
		///<summary> Symbol. </summary>
		Symbol=1, 
		///<summary> Sense. </summary>
		Sense=2, 
		///<summary> Lemma. </summary>
		Lemma=3, 
		///<summary> Sound. </summary>
		Sound=4 
	}


	///<summary> Tag identification for SearchResult instances. </summary>
	public enum ResultOriginEnum { 
		///<summary> No results. </summary>
		Unknown=0, 
		///<summary> Matching on Label instances. </summary>
		SymbolateMatch=1, 
		///<summary> Matching on Label and Tag instances. </summary>
		NameMatch=2, 
		///<summary> Matching on Sense and Tag instances. </summary>
		ContentMatch=3,
		///<summary> Matching on Tag instances. </summary>
		SpeculativeTagMatch=4,
		///<summary> Matching for current category tags, no symbolates or tag names. </summary>
		CurrentCategoryMatch=5,
		///<summary> Matching for current tags, no symbolates or tag names used in cataloging. </summary>
		CurrentTagMatch=6,
	}


	///<summary> Search module capabilities. </summary>
	public enum SearchMethodEnum { 
		///<summary> Search for symbols via symbolates and symbol tags. </summary>
		SymbolsViaSymbols=0, 
		///<summary> Search for symbols via lemmas without symbolates and symbol tags. </summary>
		SymbolsViaLemmas=1, 
		///<summary> Search for symbols via lemmas, lexemes, symbolates, and symbol tags. </summary>
		SymbolsViaLemmasAndSymbols=2,
		///<summary> Search for senses via sense tags without symbolates and sense lemmas. </summary>
		SensesViaSenses=3,
		///<summary> Search for senses via lemmas, lexemes, symbolates, and sense tags. </summary>
		SensesViaLemmas=4,
		///<summary> Search for senses via symbols, symbolates, and sense tags. </summary>
		SensesViaSymbols=5,
		///<summary> Search for lexemes via lemmas without symbolates or symbol lexemes. </summary>
		LexemesViaLemmas=6,
		///<summary> Search for grammes via lemmas without symbolates or symbol lexemes. </summary>
		PartemesViaLemmas=7,
	}


	///<summary> Browse module capabilities. </summary>
	public enum BrowseMethodEnum {
		/// <summary>
		/// Each value names the result kind followed by the data source browsed, in the manner of
		/// SearchMethodEnum.
		/// </summary>
		SymbolsViaSenses=0,
		SymbolsViaSensesAndSymbols=1,
		SymbolsViaSymbols=2,
		LexemesViaSenses=3,
		PartemesViaSenses=4,
		LemmaViaSenses=5,
		SensesViaSenses=6,
	}


	///<summary> Search parameters. </summary>
	public enum SearchTypeEnum { 
		///<summary> Label anywhere. </summary>
		LabelAnywhere=0, 
		///<summary> Label 'at' start, beginning, left syllables. </summary>
		LabelStart=1, 
		///<summary> Label exact match. </summary>
		LabelExact=2, 
		///<summary> Label 'at' end, finishing, right syllables. </summary>
		LabelEnd=3, 
		///<summary> Label wildcard matches. </summary>
		LabelWildcard=4, 
		///<summary> Label regular expression matches. </summary>
		LabelExpression=5, 
		///<summary> One word anywhere. </summary>
		WordStart=6, 
		///<summary> One word exact match. </summary>
		WordExact=7, 
		///<summary> One word 'at' end, finishing. </summary>
		WordEnd=8, 
		///<summary> One word wildcard matches. </summary>
		WordWildcard=9, 
		///<summary> One word regular expression matches. </summary>
		WordExpression=10, 
		///<summary> Lable characters set anywhere. </summary>
		LabelAlphacard=11, 
		///<summary> Word characters set anywhere. </summary>
		WordAlphacard=12,
		///<summary> Single word, punctuated or not, singly or in combinations, in any order. </summary>
		Anything=13,
		///<summary> Match any of list of ID numbers. </summary>
		IDList=14
	}


	///<summary> Order of occurrence of search terms in instances of SearchResult. </summary>
	public enum SearchSequenceEnum { 
		///<summary> In any order. </summary>
		TermOnly=0, 
		///<summary> Search term strictly before search sentence. </summary>
		TermThenSentence=1,
		///<summary> Search sentence strictly before search term. </summary>
		SentenceOnly=2, 
	}


	///<summary> Sources of search terms. </summary>
	public enum SearchSourceEnum {
		/// <summary>
		/// Ordered variants are adjacent to their unordered forms and come just before them.
		/// </summary>
		Symbolate=0,
		RawOrdered=1,
		Raw=2,
		SynonymOrdered=3,
		Synonym=4,
		RootOrdered=5,
		Root=6,
		SynonymRootOrdered=7,
		SynonymRoot=8,
	}


	///<summary> Kinds of search groupings. </summary>
	public enum SearchGenreEnum {
		/// <summary>
		/// The values are fixed and likely stored, so reordering or renumbering would change their
		/// meaning.
		/// </summary>
		TopLevel=0,
		Folder=1,
		Tag=2,
		Search=3,
		Browser=4,
		Custom=5,
	}


	///<summary> Identifies file as merely SearchResult... code or full meta encoding. </summary>
	public enum SearchResultType {
		///<summary> SearchResult constants. </summary>
		NoneItem=0, 
		///<summary> SearchResult constants. </summary>
		Unknown=1,
		///<summary> SearchResult constants. </summary>
		Folder=2, 
		///<summary> SearchResult constants. </summary>
		Tag=3,
		///<summary> SearchResult constants. </summary>
		Symbol=4, 
		///<summary> SearchResult constants. </summary>
		Page=5, 
		///<summary> SearchResult constants. </summary>
		MyPhrase=6, 
		///<summary> SearchResult constants. </summary>
		Vocabulary=7,
		///<summary> SearchResult constants. </summary>
		SlotFillerString=8, 
		///<summary> SearchResult constants. </summary>
		SlotFillerSearch=9, 
		///<summary> SearchResult constants. </summary>
		SlotFillerSlot=10, 
		///<summary> SearchResult constants. </summary>
		Audio=11,
		///<summary> SearchResult constants. </summary>
		Video=12, 
		///<summary> SearchResult constants. </summary>
		Text=13, 
		///<summary> SearchResult constants. </summary>
		Ebook=14,
		///<summary> SearchResult constants. </summary>
		Action=15, 
		///<summary> SearchResult constants. </summary>
		Macro=16, 
		///<summary> SearchResult constants. </summary>
		Browser=17, 
		///<summary> SearchResult constants. </summary>
		Remote=18,
	}


	///<summary> Flags on search results. </summary>
	public enum ResultFlagEnum {
		/// <summary>
		/// Marked and CapitalizationMismatch are 1 and 2, so a stored value could hold both; the
		/// type carries no Flags attribute.
		/// </summary>
		NoFlags=0,
		Marked=1,
		CapitalizationMismatch=2,
	}


	///<summary> Dictionary styles. </summary>
	public enum DictionaryStyleEnum {
		None=0,
		Label=1,
		Word=2,
		Default=3,
	}


	///<summary> Filter grab modes. </summary>
	public enum FilterGrabEnum {
		New=0,
		RecentTagClass=1,
		RecentTagType=2,
		Recent=3,
	}


	///<summary> Filter types. </summary>
	public enum FilterTypeEnum {
		ExactTag=0,
		FamilyTag=1,
		MembershipTag=2,
		ValueTag=3,
		ExactRelationTag=4,
		FamilyRelationTag=5,
		SenseID=6,
		SymbolID=7,
		Mixed=8,
		Search=9,
	}


	///<summary> Sense label sort options. </summary>
	public enum SenseLabelSortEnum {
		UseSenseOrder=0,
		UseLegacyInfo=1,
		UseAlphabetic=2,
	}


	// tag stuff --------------------------------------------------------------

	///<summary> Tag flavors. </summary>
	public enum TagFlavorEnum {
		Normal=1,
		Membership=2,
		Value=3,
		Relation=4,
		Link=5,
	}


	///<summary> Tag focus. </summary>
	[Flags]
	public enum TagFocusEnum {
		/// <summary>
		/// Single-bit values that combine. Generic sets the low 16 bits, so it includes every focus
		/// above.
		/// </summary>
		Sense=0x1,
		Symbol=0x2,
		Lemma=0x4,
		Tag=0x8,
		Generic=0xFFFF,
	}


	///<summary> Tag helper types. </summary>
	public enum TagHelperTypeEnum {
		Normal=0,
		FromSymbol=1,
	}


	///<summary> Tag name types. </summary>
	public enum TagNameTypeEnum {
		Full=0,
		Short=1,
		Brief=2,
		Static=3,
		/// <summary>
		/// Fourth value after Full, Short and Brief, numbered 4.
		/// </summary>
		Series5=4,
		Series8=5,
	}


	///<summary> Tag relation classes. </summary>
	public enum TagRelationClassEnum {
		Unknown=0,
		Categorical=1,
		Any=2,
	}


	///<summary> Tag relations. </summary>
	public enum TagRelationEnum {
		/// <summary>
		/// None (0) and Unknown (1) are distinct; relations proper start at 2.
		/// </summary>
		None=0,
		Unknown=1,
		KindOf=2,
		SymbolOf=3,
		PartOf=4,
		InstanceOf=5,
		MemberOf=6,
		DoneBy=7,
		DoneIn=8,
		UsedBy=9,
		UsedIn=10,
		FoundIn=11,
		RelatedTo=12,
		SimilarTo=13,
		SeeAlso=14,
		PluralOf=15,
		SingularOf=16,
		TetheredTo=17,
		Synonym=18,
		Antonym=19,
		Pertainym=20,
		AttributeOf=21,
		MeasureOf=22,
		Is=23,
		/// <summary>
		/// The Has and Does forms from here mirror the relations above them in order, e.g. KindOf
		/// (2) and HasKind (24).
		/// </summary>
		HasKind=24,
		HasSymbol=25,
		HasPart=26,
		HasInstance=27,
		HasMember=28,
		Does=29,
		HasDoneIn=30,
		Uses=31,
		HasUsedIn=32,
		HasFoundIn=33,
		HasAttribute=34,
		HasMeasure=35,
		/// <summary>
		/// Variant and grammatical relations added after the inverse pairs; new values go after 45.
		/// </summary>
		FormVariant=36,
		SkinVariant=37,
		GenderVariant=38,
		AgeVariant=39,
		CultureVariant=40,
		LanguageVariant=41,
		LibraryVariant=42,
		Duplicate=43,
		TenseOf=44,
		InfinitiveOf=45,
	}


	///<summary> Tag types. </summary>
	public enum TagTypeEnum {
		Generic=0,
		Category=1,
		Library=2,
		Special=3,
		None=4,
		Mixed=5,
		Any=6,
	}


	// token stuff ------------------------------------------------------------

	///<summary> Token flags. </summary>
	public enum TokenFlagsEnum {
		/// <summary>
		/// Mostly single bits; Searchable (6) equals Viable plus Active, so testing for it needs
		/// both bits.
		/// </summary>
		Marked=1,
		Viable=2,
		Active=4,
		Searchable=6,
		Outdated=8,
		/// <summary>
		/// 16 is not used.
		/// </summary>
		Disabled=32,
		Flagged=64,
		Placeholder=128,
		HasCapital=256,
		IsNormalized=512,
		IsEditable=1024,
	}


	///<summary> Token types. </summary>
	public enum TokenTypeEnum {
		/// <summary>
		/// Numbering follows TagReferenceType for Symbol, Sense and Lemma (1 to 3).
		/// </summary>
		Unknown=0,
		Symbol=1,
		Sense=2,
		Lemma=3,
		Parteme=4,
		Lexeme=5,
		Media=6,
	}


	///<summary> Tool tip styles. </summary>
	public enum ToolTipEnum {
		None=0,
		Succinct=1,
		Verbose=2,
	}
}
