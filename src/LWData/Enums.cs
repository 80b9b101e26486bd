/*
 * Enumerations for search results, symbols, tags, languages, parts of speech, dictionary lookups
 * and stored object kinds, plus the two delegates that search uses. Members without explicit
 * values number from 0 in declaration order, so inserting one shifts every later value. Enums with
 * explicit numbers, such as SearchResultType, SymbolImageType and the object-type sets, keep their
 * values. Several enums define aliases that share a number with an earlier member.
 */
using System;

namespace PelteMex.LWData
{
    public enum MaturityFilterEnum
    {
        None,
        Explicit,
        Mature
    }

    #region Search

    public enum ResultOriginEnum
    {
        Unknown,
        NameMatch,          // Name had the text match
        ContentMatch,       // Hard match on tags
        SpeculativeTagMatch,// Soft match on tags different match than TagText.
        CurrentTagMatch     // Matched a known tag against its tag(s).

    };

    /// <summary>
    /// Top, Project and String are aliases that share 0, 1 and 3 with TopLevel, Folder and Search.
    /// </summary>
    public enum SearchEntryType
    {
        TopLevel,
        Folder,
        Tag,
        Search,
        Browser,
        Custom,
        Top = TopLevel,
        Project = Folder,
        String = Search
    }

    /// <summary>
    /// Values are explicit. Category, Gadget and SymbolSet reuse 2, 19 and 5, so a Gadget result
    /// cannot be told apart from a Project result, and 20 is left unused.
    /// </summary>
    public enum SearchResultType
    {
        NoneItem = 0,
        Unknown = 1,
        Folder = 2,
        Tag = 3,
        Symbol = 4,
        Page = 5,
        MyPhrase = 6,
        Vocabulary = 7,
        SlotFillerString = 8,
        SlotFillerSearch = 9,
        SlotFillerSlot = 10,
        Audio = 11,
        Video = 12,
        Text = 13,
        Ebook = 14,
        Action = 15,
        Macro = 16,
        Browser = 17,
        Remote = 18,
        Project = 19,
        /// <summary>
        /// The symbol panel's name for the category folders the language manager's browse gives.
        /// </summary>
        Category = Folder,
        SubCategory = 21,
        Gadget = Project,
        SymbolSet = Page
    }

    /// <summary>
    /// ISearchable.GetMatches receives these two: one returns whether text matches a SearchEntry,
    /// and the other scores text against a search term, each taking both the plain and the literal
    /// form.
    /// </summary>
    public delegate bool IsSearchMatchDelegate(string text, SearchEntry searchEntry);
    public delegate float ScoreTextDelegate(string text, string literalText, string searchTerm, string literalSearchTerm);
    #endregion
     
    public enum SymbolOrigin
    {
        Library,
        User
    };

    public enum SymbolImageType
    {
        WMF = 0,
        EMF = 1,
        JPG = 2,
        BAML = 3,
        PNG = 4,
		Unknown = 5,
        UnknownAllowAnimations = 6,
        GIF = 7
    };

    // This enum fixes the number and ordering of tag types used for display,
    public enum TagRefType
    {
        /// <summary>
        /// BadTag is 0 and ProjectTag 14, which leaves 14 usable tag types after BadTag.
        /// </summary>
        BadTag,
        SymbolTag,
        VocabularyTag,
        MyPhrasesTag,
        PageTag,
        FileTag,
        ContactTag,
        VideoTag,
        AudioTag,
        TextTag,
        EbookTag,
        ImageTag,
        ActionTag,
        MacroTag,
        ProjectTag
    };

    public enum TagSourceEnum
    {
        UserGenerated,
        Core
    };

    /// <summary>
    /// Implicit values run from English_US at 0 to English_NZ at 54; Max is 55, the count of real
    /// entries.
    /// </summary>
    public enum TitanLanguageID
    {
        English_US,
        Norwegian,
        Spanish,
        French,
        German,
        Portuguese_Euro,
        Swedish,
        Dutch,
        Italian,
        Danish,
        Catalan,
        English_UK,
        Finnish,
        Hmong,
        English_Australia,
        Hungarian,
        Polish,
        Russian,
        Turkish,
        Czech,
		User_1,
		User_2,
		User_3,
		User_4,
		User_5,
		Korean,
		Hebrew,
		Arabic,
		Icelandic,
		Japanese,
		Japanese_2,
		Japanese_3,
		Chinese_Simplified,
		Thai,
		Vietnamese,
		Hindi,
		Urdu,
		Chinese_Cantonese,
		Swahili,
		Portuguese_Brazil,
		Maltese,
		Tagalog,
		Farsi,
		Bengali,
        Punjabi,
		Greek,
		Ukrainian,
		Slovak,
		Croatian,
		Serbian,
		Afrikaans,
		Zulu,
        Barcode,
        Spanish_Castilian,
        English_NZ,
        Max
    }

    /// <summary>
    /// BadLanguage is 0 and Max is 45. The order differs from TitanLanguageID (Norwegian is 5 here
    /// but 1 there), so a number from one enum names a different language in the other.
    /// </summary>
    public enum LanguageID
    {
        BadLanguage,
        English,
        Spanish,
        German,
        French,
        Norwegian,
        Dutch,
        Polish,
        Portuguese,
        Swedish,
        Italian,
        Danish,
        Catalan,
        English_UK,
        Finnish,
        Hmong,
        English_AU,
		Hungarian,
		Russian,
		Turkish,
		Czech,
		Korean,
		Hebrew,
		Arabic,
		Japanese,
		Chinese_Simplified,
		Vietnamese,
		Chinese_Cantonese,
		Swahili,
		Portuguese_Brazil,
		Tagalog,
		Farsi,
		Greek,
		Ukrainian,
		Slovak,
		Croatian,
		Serbian,
		Afrikaans,
		Zulu,
        Spanish_Castilian,
        English_NZ,
        Hindi,
        Bengali,
        Punjabi,
        Urdu,
        Max
    }

    /// <summary>
    /// The uint base is needed because All is 0xFFFFFFFF. Unknown is bit 0 rather than zero, so no
    /// member stands for "no part of speech".
    /// </summary>
    [Flags]
    public enum PartOfSpeech : uint
    {
        Unknown         = 0x00000001,
        Noun            = 0x00000002,
        Verb            = 0x00000004,
        Adjective       = 0x00000008,
        Adverb          = 0x00000010,
        Article         = 0x00000020,
        Auxiliary		= 0x00000040,
        Preposition     = 0x00000080,
        Conjunction     = 0x00000100,
        Number          = 0x00000200,
        Pronoun         = 0x00000400,
        Interjection    = 0x00000800,
        Contraction     = 0x00001000,
        Other           = 0x00002000,
        ProperNoun      = 0x00004000,
        PluralNoun      = 0x00008000,
        Abbreviation    = 0x00010000,
        Phrase          = 0x00020000,
        Sentence        = 0x00040000,
        Song            = 0x00080000,
        Prefix          = 0x00100000,
        Suffix          = 0x00200000,
        Letter          = 0x00400000,
		Function        = 0x00800000,
		VerbTense       = 0x01000000,

		/// <summary>
		/// 0x0FFFFFFF sets bits 0 to 27: every single part of speech (the highest is VerbTense, bit
		/// 24) plus spare bits.
		/// </summary>
		Multiple		= 0x0FFFFFFF,
		/// <summary>
		/// 0xFFFE is Noun through PluralNoun (bits 1 to 15) and 0x01000000 is VerbTense, so Unknown
		/// and Abbreviation through Function are left out.
		/// </summary>
		ActualWord      = 0x0100FFFE,
        All             = 0xFFFFFFFF

    };

    /// <summary>
    /// Any is 0, the default; IDictionaryBoss lookups take this as their part-of-speech argument.
    /// </summary>
    public enum HeritagePOSEnum
    {
        Any,

        Adjective,

        Adverb,

        Article,

        Conjunction,

        Contraction,

        Interjection,

        Noun,

        PluralNoun,

        ProperNoun,

        Prefix,

        Preposition,

        Pronoun,

        Suffix,

        Verb,

        TransitiveVerb,

        IntransitiveVerb
    };

    /// <summary>
    /// IDictionaryBoss takes these as the source for definitions, and it reports or updates a
    /// default one.
    /// </summary>
    public enum HeritageSourceEnum
    {
        Default,

        First,

        Child,

        Student
    };

    public enum ColorPreferenceEnum
    {
        Color,
        MonoOnly,
        MonoThenColor

    };

    public enum TokenType
    {
        NoMoreTokens,
        BadToken,
        String,
        Number,
        Atom,
        Equals,
        Semicolon,
        Colon,
        Comma,
        Period
    }


    #region Code for ObjectId Enums

    /// <summary>
    /// Object-type numbers sit in the 2000s and 3000s across these three enums. Apart from Unknown,
    /// which the heritage and symbol sets both give 2000, no two members share a number.
    /// </summary>
    public enum HeritageObjectType
    {
        Unknown = 2000,
        Recording = 2030,
        RecordingCluster = 2031,
        Lemma = 2032,
        LemmaCluster = 2033

    }

    public enum ImageCacheObjectType
    {
        ImageCacheRecord = 3000,
        ImageCacheFolder = 3001
    }

    public enum SymbolObjectType
    {
        Unknown = 2000,
        SymbolRecord = 2035,
        SymbolFolder = 2036,
        CustomLanguageRecord = 2037,
        LanguageRecord = 2038
    }

    /// <summary>
    /// 0 to 2, from system objects left as they are to objects the user made.
    /// </summary>
    public enum ObjectCreatedBy
    {
        SystemClean = 0,
        SystemModified = 1,
        UserCreated = 2
    }


    #endregion // Enums for Object IDs

	#region Parting Enums
	/// <summary>
	/// IAtomSymbolatable.SymbolateWhat holds one of these; implicit values run from All at 0 to
	/// NonCommonWords at 7.
	/// </summary>
	public enum SymbolateWordType
	{
		All,
		Nouns,
		Verbs,
		Adjectives,
		ContentWords,
		WordsOnList,
		WordsNotOnList,
		NonCommonWords
	}
	#endregion
}
