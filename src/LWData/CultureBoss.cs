using System;
using System.Collections.Generic;
using System.IO;
using PelteMex.AppManager;
using Charity;

namespace PelteMex.LWData
{
    public static class CultureBoss
    {
        /// <summary>
        /// Starts as English (US) from the static constructor and is replaced by Initialize or the
        /// CurrentLanguageID setter; CurrentLanguageID and the null-language fallbacks in the path
        /// helpers dereference it, so a null value makes them throw NullReferenceException.
        /// </summary>
        public static Language CurrentLanguage { get; set; } 
        /// <summary>
        /// Can become null after LoadSettings when the saved name matches no registered English
        /// name; ActiveLanguage and PrimaryLanguage then fall back to CurrentLanguage.
        /// </summary>
        public static Language Line1Language { get; set; } 
        /// <summary>
        /// Starts null, and LoadSettings defaults it to the name "None", which no registered
        /// language has, so the lookup leaves it null unless a real language name was saved.
        /// </summary>
        public static Language Line2Language { get; set; } 
        public static Language SearchLanguage { get; set; } 
        /// <summary>
        /// Read only by EffectiveSearchLanguage; while it is null that property returns
        /// SearchLanguage.
        /// </summary>
        public static AppMngr AppManager { get; set; }

        /// <summary>
        /// The setter looks the ID up in the array, so an ID with no registered language sets
        /// CurrentLanguage to null; BadLanguage resolves to "User Language 5", the last of the
        /// entries registered under that shared ID.
        /// </summary>
        public static LanguageID CurrentLanguageID
        {
            get { return CurrentLanguage.ID; }
            set { CurrentLanguage = GetLanguageFromLanguageID(value); }
        }
        public static Language ActiveLanguage
        {
            get { if( Line1Language != null ) return Line1Language; return CurrentLanguage; }
        }
        /// <summary>
        /// Always the same object as CurrentLanguage, with no line-1 fallback.
        /// </summary>
        public static Language DefaultLanguage
        {
            get { return CurrentLanguage; }
        }
        public static Language PrimaryLanguage
        {
            get { if( Line1Language != null ) return Line1Language; return CurrentLanguage; }
        }
        /// <summary>
        /// In Use mode searches go to the current language; in any other mode, or when any link in
        /// the AppManager → AppUI → CurrentWindow chain is null, SearchLanguage is returned, which
        /// itself may be null after LoadSettings.
        /// </summary>
        public static Language EffectiveSearchLanguage
        {
            get
            {
                if (AppManager == null || AppManager.AppUI == null || AppManager.AppUI.CurrentWindow == null)
                    return SearchLanguage;
                PelteMex.Atom.ApplicationMode LaunchpadMode = AppManager.AppUI.CurrentWindow.Mode;
                if (LaunchpadMode == PelteMex.Atom.ApplicationMode.Use)
                    return CurrentLanguage;
                return SearchLanguage;
            }
        }

        /// <summary>
        /// These file names are joined under a per-language folder: the inflector, spelling and
        /// prediction files under the source folder, the symbolate file under the user folder.
        /// </summary>
        private const string InflectorFile  = "Inflector.Data";

        private const string SpellingFile = "Spelling.Data";
        private const string PredictionFile = "Prediction.Data";
        private const string SymbolateFile = "Symbolate.Data";

        /// <summary>
        /// Both folders are set only by SetCapabilities; until then they are null and Path.Combine
        /// throws ArgumentNullException, so every path helper depends on SetCapabilities having
        /// run.
        /// </summary>
        private static string _sourceFolderPath;
        private static string _userFolderPath;

        /// <summary>
        /// Holds every registered language in registration order, including the ones registered
        /// under BadLanguage, which GetLanguageList filters out.
        /// </summary>
        public static List<Language> _languageList = new List<Language>( );
        /// <summary>
        /// Indexed by (int)LanguageID, so every ID passed to AddLanguage must cast to 0..44; a
        /// later registration with the same ID silently replaces the earlier one in its slot.
        /// </summary>
        private static Language[] _languages = new Language[ 45 ];
        /// <summary>
        /// Both dictionaries use the default ordinal, case-sensitive string comparer, so "en-us"
        /// does not find "en-US" and "english" does not find "English".
        /// </summary>
        private static Dictionary<string, Language> _isoLanguageNameToLanguageDictionary = new Dictionary<string, Language>( );
        private static Dictionary<string, Language> _englishLanguageNameToLanguageDictionary = new Dictionary<string, Language>( );

		/// <summary>
		/// Runs once before the first use of any member; the default selections at the end depend
		/// on "en-US" already being registered above them.
		/// </summary>
		static CultureBoss( )
        {
            AddLanguage( "en-US", "English", LanguageID.English, TitanLanguageID.English_US );
            AddLanguage( "es-MX", "Spanish", LanguageID.Spanish, TitanLanguageID.Spanish );
            AddLanguage( "de", "German", LanguageID.German, TitanLanguageID.German );
            AddLanguage( "fr", "French", LanguageID.French, TitanLanguageID.French );
            AddLanguage( "no", "Norwegian", LanguageID.Norwegian, TitanLanguageID.Norwegian );
            AddLanguage( "nl", "Dutch", LanguageID.Dutch, TitanLanguageID.Dutch );
            AddLanguage( "pl", "Polish", LanguageID.Polish, TitanLanguageID.Polish );
            AddLanguage( "pt", "Portuguese", LanguageID.Portuguese, TitanLanguageID.Portuguese_Euro );
            AddLanguage( "sv", "Swedish", LanguageID.Swedish, TitanLanguageID.Swedish );
            AddLanguage( "it", "Italian", LanguageID.Italian, TitanLanguageID.Italian );
            AddLanguage( "da", "Danish", LanguageID.Danish, TitanLanguageID.Danish );
            AddLanguage( "ca", "Catalan", LanguageID.Catalan, TitanLanguageID.Catalan );
            AddLanguage( "en-GB", "English (UK)", LanguageID.English_UK, TitanLanguageID.English_UK );
            AddLanguage( "fi", "Finnish", LanguageID.Finnish, TitanLanguageID.Finnish );
            AddLanguage( "hmn", "Hmong", LanguageID.Hmong, TitanLanguageID.Hmong );
            AddLanguage( "en-AU", "English (Australia)", LanguageID.English_AU, TitanLanguageID.English_Australia );
            AddLanguage( "hu", "Hungarian", LanguageID.Hungarian, TitanLanguageID.Hungarian );
            AddLanguage( "ru", "Russian", LanguageID.Russian, TitanLanguageID.Russian );
            AddLanguage( "tr", "Turkish", LanguageID.Turkish, TitanLanguageID.Turkish );
            AddLanguage( "cs", "Czech", LanguageID.Czech, TitanLanguageID.Czech );
            AddLanguage( "ko", "Korean", LanguageID.Korean, TitanLanguageID.Korean );
            AddLanguage( "he", "Hebrew", LanguageID.Hebrew, TitanLanguageID.Hebrew );
            AddLanguage( "ar", "Arabic", LanguageID.Arabic, TitanLanguageID.Arabic );
            AddLanguage( "ja", "Japanese", LanguageID.Japanese, TitanLanguageID.Japanese );
            AddLanguage( "zh-CHS", "Chinese (Simplified)", LanguageID.Chinese_Simplified, TitanLanguageID.Chinese_Simplified );
            AddLanguage( "vi", "Vietnamese", LanguageID.Vietnamese, TitanLanguageID.Vietnamese );
            AddLanguage( "zh-CHT", "Chinese (Cantonese)", LanguageID.Chinese_Cantonese, TitanLanguageID.Chinese_Cantonese );
            AddLanguage( "sw", "Swahili", LanguageID.Swahili, TitanLanguageID.Swahili );
            AddLanguage( "pt-BR", "Portuguese (Brazil)", LanguageID.Portuguese_Brazil, TitanLanguageID.Portuguese_Brazil );
            AddLanguage( "tl", "Tagalog", LanguageID.Tagalog, TitanLanguageID.Tagalog );
            AddLanguage( "fa", "Farsi", LanguageID.Farsi, TitanLanguageID.Farsi );
            AddLanguage( "el", "Greek", LanguageID.Greek, TitanLanguageID.Greek );
            AddLanguage( "uk", "Ukrainian", LanguageID.Ukrainian, TitanLanguageID.Ukrainian );
            AddLanguage( "sk", "Slovak", LanguageID.Slovak, TitanLanguageID.Slovak );
            AddLanguage( "hr", "Croatian", LanguageID.Croatian, TitanLanguageID.Croatian );
            AddLanguage( "sr", "Serbian", LanguageID.Serbian, TitanLanguageID.Serbian );
            AddLanguage( "af", "Afrikaans", LanguageID.Afrikaans, TitanLanguageID.Afrikaans );
            AddLanguage( "zu", "Zulu", LanguageID.Zulu, TitanLanguageID.Zulu );
            AddLanguage( "es-ES", "Spanish (Castilian)", LanguageID.Spanish_Castilian, TitanLanguageID.Spanish_Castilian );
            AddLanguage( "en-NZ", "English (New Zealand)", LanguageID.English_NZ, TitanLanguageID.English_NZ );
            AddLanguage( "hi", "Hindi", LanguageID.Hindi, TitanLanguageID.Hindi );
            AddLanguage( "bn", "Bengali", LanguageID.Bengali, TitanLanguageID.Bengali );
            AddLanguage( "pa", "Punjabi", LanguageID.Punjabi, TitanLanguageID.Punjabi );
            AddLanguage( "ur", "Urdu", LanguageID.Urdu, TitanLanguageID.Urdu );
            // The entries from here down share the BadLanguage ID, so they remain reachable by ISO
            // or English name and through _languageList, but share one array slot and are hidden
            // by GetLanguageList.
            AddLanguage( "is", "Icelandic", LanguageID.BadLanguage, TitanLanguageID.Icelandic );
            AddLanguage( "ja2", "Japanese 2", LanguageID.BadLanguage, TitanLanguageID.Japanese_2 );
            AddLanguage( "ja3", "Japanese 3", LanguageID.BadLanguage, TitanLanguageID.Japanese_3 );
            AddLanguage( "mt", "Maltese", LanguageID.BadLanguage, TitanLanguageID.Maltese );
            AddLanguage( "th", "Thai", LanguageID.BadLanguage, TitanLanguageID.Thai );
            AddLanguage( "bar", "Barcode", LanguageID.BadLanguage, TitanLanguageID.Barcode );
            AddLanguage( "us1", "User Language 1", LanguageID.BadLanguage, TitanLanguageID.User_1 );
            AddLanguage( "us2", "User Language 2", LanguageID.BadLanguage, TitanLanguageID.User_2 );
            AddLanguage( "us3", "User Language 3", LanguageID.BadLanguage, TitanLanguageID.User_3 );
            AddLanguage( "us4", "User Language 4", LanguageID.BadLanguage, TitanLanguageID.User_4 );
            AddLanguage( "us5", "User Language 5", LanguageID.BadLanguage, TitanLanguageID.User_5 );
          
            CurrentLanguage = GetLanguageFromISOLanguageName( "en-US" );
            Line1Language = CurrentLanguage;
            Line2Language = null;
            SearchLanguage = CurrentLanguage;
        }

        /// <summary>
        /// Updates all four indexes together; a repeated ISO or English name makes Dictionary.Add
        /// throw ArgumentException after the language has already been appended to _languageList,
        /// while a repeated ID only overwrites the array slot.
        /// </summary>
        public static void AddLanguage( string isoLanguageName, string englishLanguageName, LanguageID languageID, TitanLanguageID legacyLanguageID )
        {
            Language language = new Language( isoLanguageName, englishLanguageName, languageID, legacyLanguageID );
            _languageList.Add( language );
            _isoLanguageNameToLanguageDictionary.Add( isoLanguageName, language );
            _englishLanguageNameToLanguageDictionary.Add( englishLanguageName, language );
            _languages[ (int) languageID ] = language;
        }

        /// <summary>
        /// Returns null for an unregistered name; a null argument makes TryGetValue throw
        /// ArgumentNullException.
        /// </summary>
        public static Language GetLanguageFromISOLanguageName( string isoLanguageName )
        {
            Language language;
            if (_isoLanguageNameToLanguageDictionary.TryGetValue(isoLanguageName, out language))
                return language;
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive match on the English display name, e.g. "English (UK)"; unknown
        /// names give null.
        /// </summary>
        public static Language GetLanguageFromEnglishLanguageName(string englishLanguageName)
        {
            Language language;
            if (_englishLanguageNameToLanguageDictionary.TryGetValue(englishLanguageName, out language))
                return language;
            return null;
        }

        /// <summary>
        /// No registration check: an ID within the array bounds that was never registered returns
        /// null, and one outside 0..44 throws IndexOutOfRangeException.
        /// </summary>
        public static Language GetLanguageFromLanguageID( LanguageID languageID )
        {
            return _languages[ (int) languageID ];
        }

        /// <summary>
        /// Builds a new list on each call, so callers may change it freely; the ordinal sort puts a
        /// name before its longer variants, e.g. "English" before "English (Australia)" before
        /// "English (New Zealand)".
        /// </summary>
        public static List<Language> GetLanguageList( )
        {
            List<Language> list = new List<Language>();
            foreach (Language language in _languageList)
                if (language.ID != LanguageID.BadLanguage)
                    list.Add(language);
            list.Sort(delegate(Language language1, Language language2) { return String.CompareOrdinal(language1.EnglishName, language2.EnglishName); });
            return list;
        }

        /// <summary>
        /// Must be called before any path is built; GetInflectorPath already returns null for a
        /// missing file and File.Exists(null) is false, so HasInflector is true only when the
        /// inflector file exists in that language's source folder.
        /// </summary>
        public static void SetCapabilities(string sourceFolderPath, string userFolderPath)
        {
            _sourceFolderPath = sourceFolderPath;
            _userFolderPath = userFolderPath;
            foreach (Language language in _languageList)
            {
                string path = GetInflectorPath( language );
                language.HasInflector = File.Exists( path );
                // Only English (US) gets senses; the flag is never cleared, so calling this again
                // leaves it set.
                if (language.ID == LanguageID.English)
                    language.HasSenses = true;
            }
        }

        /// <summary>
        /// Changes only the current language; the line and search choices keep their values, and an
        /// unregistered ID makes CurrentLanguage null.
        /// </summary>
        public static void Initialize( LanguageID languageId )
        {
            CurrentLanguage = GetLanguageFromLanguageID( languageId );
        }

        public static string GetSymbolatePath( Language language )
        {
            return GetUserPath( language, SymbolateFile );
        }

        /// <summary>
        /// A null language means the current one; unlike GetSharedPath this does not check that the
        /// file exists. Example: user folder U and language Spanish give U\Spanish\Symbolate.Data.
        /// </summary>
        public static string GetUserPath(Language language, string name)
        {
            if (language == null)
                language = CurrentLanguage;
            return Path.Combine(Path.Combine(_userFolderPath, language.EnglishName), name);
        }

        /// <summary>
        /// Like the spelling and inflector helpers below, returns null rather than a path when the
        /// file is missing from the language's source folder.
        /// </summary>
        public static string GetPredictionPath( Language language )
        {
            return GetSharedPath( language, PredictionFile );
        }
        public static string GetSpellingPath( Language language )
        {
            return GetSharedPath(language, SpellingFile);
        }
        public static string GetInflectorPath( Language language )
        {
            return GetSharedPath(language, InflectorFile);
        }
        /// <summary>
        /// Returns a path only when the file already exists, so callers must treat null as "this
        /// language lacks the file". Example: source folder S, French, Spelling.Data gives
        /// S\French\Spelling.Data or null.
        /// </summary>
        public static string GetSharedPath(Language language, string name)
        {
            string path = Path.Combine( GetLanguagePath(language), name);
            if (!File.Exists(path))
                return null;
            return path;
        }

        /// <summary>
        /// The folder name is the English display name, spaces and parentheses included, e.g.
        /// S\Portuguese (Brazil).
        /// </summary>
        public static string GetLanguagePath( Language language )
        {
            if (language == null)
                language = CurrentLanguage;
            return Path.Combine( _sourceFolderPath, language.EnglishName );
        }

        /// <summary>
        /// Only nouns, verbs and adjectives count as inflectable; proper and plural nouns are
        /// distinct values and return false.
        /// </summary>
        public static bool IsPartOfSpeechInflectable( PartOfSpeech pos )
        {
            return (pos == PartOfSpeech.Noun || pos == PartOfSpeech.Verb || pos == PartOfSpeech.Adjective);
        }
        /// <summary>
        /// Maps a variant tag to its word class, e.g. "VBD" to Verb and "JJS" to Adjective; any
        /// unlisted tag, including null, gives Other.
        /// </summary>
        public static PartOfSpeech POSFromVariant(string variant)
        {
            switch (variant)
            {
                case "VB": return PartOfSpeech.Verb;
                case "VBZ": return PartOfSpeech.Verb;
                case "VBD": return PartOfSpeech.Verb;
                case "VBN": return PartOfSpeech.Verb;
                case "VBG": return PartOfSpeech.Verb;
                case "NN": return PartOfSpeech.Noun;
                case "NNS": return PartOfSpeech.Noun;
                case "NNV": return PartOfSpeech.Noun;
                case "NNSV": return PartOfSpeech.Noun;
                case "JJ": return PartOfSpeech.Adjective;
                case "JJR": return PartOfSpeech.Adjective;
                case "JJS": return PartOfSpeech.Adjective;
                case "RB": return PartOfSpeech.Adverb;
                case "CNTR": return PartOfSpeech.Contraction;
                case "AUX": return PartOfSpeech.Auxiliary;
                case "PN": return PartOfSpeech.Pronoun;
            }
            return PartOfSpeech.Other;
        }
        /// <summary>
        /// Base forms are the uninflected tags; AUX, PN and RB count as base here although
        /// BaseVariantOf never produces them.
        /// </summary>
        public static bool IsBaseVariant(string variant)
        {
            return (variant == "VB" || variant == "JJ" || variant == "NN" || variant == "AUX" || variant == "PN" || variant == "RB");
        }
        /// <summary>
        /// Proper nouns share the plain noun tag "NN"; parts of speech other than noun, proper
        /// noun, verb and adjective give null.
        /// </summary>
        public static string BaseVariantOf(PartOfSpeech pos)
        {
            switch (pos)
            {
                case PartOfSpeech.Noun:
                case PartOfSpeech.ProperNoun:
                    return "NN";
                case PartOfSpeech.Verb:
                    return "VB";
                case PartOfSpeech.Adjective:
                    return "JJ";
            }
            return null;
        }
        /// <summary>
        /// "Mixed" and "Negative" both collapse to Other, and "Noun + Verb" is treated as just
        /// Noun; unlisted names give Unknown.
        /// </summary>
        public static PartOfSpeech MapPOSTagNameToEnumeration(string posTagName)
        {
            if (posTagName == null)
                return PartOfSpeech.Unknown;
            switch (posTagName)
            {
                case "Adjective": return PartOfSpeech.Adjective;
                case "Adverb": return PartOfSpeech.Adverb;
                case "Article": return PartOfSpeech.Article;
                case "Auxiliary": return PartOfSpeech.Auxiliary;
                case "Conjunction": return PartOfSpeech.Conjunction;
                case "Function": return PartOfSpeech.Function;
                case "Interjection": return PartOfSpeech.Interjection;
                case "Letter": return PartOfSpeech.Letter;
                case "Mixed": return PartOfSpeech.Other;
                case "Negative": return PartOfSpeech.Other;
                case "Noun": return PartOfSpeech.Noun;
                case "Noun (Plural)": return PartOfSpeech.PluralNoun;
                case "Noun (Proper)": return PartOfSpeech.ProperNoun;
                case "Noun + Verb": return PartOfSpeech.Noun;
                case "Number": return PartOfSpeech.Number;
                case "Phrase": return PartOfSpeech.Phrase;
                case "Preposition": return PartOfSpeech.Preposition;
                case "Pronoun": return PartOfSpeech.Pronoun;
                case "Sentence": return PartOfSpeech.Sentence;
                case "Song": return PartOfSpeech.Song;
                case "Verb": return PartOfSpeech.Verb;
            }
            return PartOfSpeech.Unknown;
        }
        /// <summary>
        /// Only English (US) has a variant list; every other language, including the other English
        /// variants, gets null. Each call returns a new list.
        /// </summary>
        public static List<string> AllVariants()
        {
            LanguageID id = CurrentLanguageID;
            if (id == LanguageID.English)
                return new List<string>(new string[] { "VB", "VBZ", "VBD", "VBN", "VBG", "NN", "NNS", "NNV", "NNSV", "JJ", "JJR", "JJS" });
            return null;
        }
        /// <summary>
        /// Treats PartOfSpeech as bit flags: each comma-separated token ORs in its value, so
        /// "Verb,Noun" gives Verb | Noun. Tokens are not trimmed, so "Verb, Noun" throws on "
        /// Noun"; an empty string splits to one empty token and throws too, and a null argument
        /// throws NullReferenceException.
        /// </summary>
        public static PartOfSpeech GetDVXPartOfSpeech(string compositePOS)
        {
            PartOfSpeech pos = 0;
            string[] tokens = compositePOS.Split(new char[] { ',' });
            foreach (string token in tokens)
            {
                switch (token)
                {
                    case "Verb":
                        pos |= PartOfSpeech.Verb;
                        break;
                    case "Adj":
                        pos |= PartOfSpeech.Adjective;
                        break;
                    case "Aux":
                        pos |= PartOfSpeech.Auxiliary;
                        break;
                    case "Complex":
                    case "MultiWord":
                        pos |= PartOfSpeech.Other;
                        break;
                    case "Conjunction":
                        pos |= PartOfSpeech.Conjunction;
                        break;
                    case "Det":
                        pos |= PartOfSpeech.Article;
                        break;
                    case "Adv":
                    case "Not":
                        pos |= PartOfSpeech.Adverb;
                        break;
                    case "Preposition":
                        pos |= PartOfSpeech.Preposition;
                        break;
                    case "Noun":
                        pos |= PartOfSpeech.Noun;
                        break;
                    case "Pron":
                        pos |= PartOfSpeech.Pronoun;
                        break;
                    case "Intj":
                        pos |= PartOfSpeech.Interjection;
                        break;
                    case "Num":
                        pos |= PartOfSpeech.Number;
                        break;
                    default:
                        throw new ArgumentException("Unknown Series 5 part-of-speech : " + pos);
                }
            }
            return pos;
        }
        /// <summary>
        /// Inverse of GetPartOfSpeech for the same twelve values; any other value, including a
        /// combination of flags, returns null. Note that "Conj", "Art" and "Prep" differ from the
        /// tokens GetDVXPartOfSpeech accepts.
        /// </summary>
        public static string GetPartOfSpeechAbbreviation(PartOfSpeech pos)
        {
            switch (pos)
            {
                case PartOfSpeech.Verb:
                    return "Verb";
                case PartOfSpeech.Adjective:
                    return "Adj";
                case PartOfSpeech.Auxiliary:
                    return "Aux";
                case PartOfSpeech.Conjunction:
                    return "Conj";
                case PartOfSpeech.Article:
                    return "Art";
                case PartOfSpeech.Adverb:
                    return "Adv";
                case PartOfSpeech.Preposition:
                    return "Prep";
                case PartOfSpeech.Noun:
                    return "Noun";
                case PartOfSpeech.Pronoun:
                    return "Pron";
                case PartOfSpeech.Interjection:
                    return "Intj";
                case PartOfSpeech.Number:
                    return "Num";
                case PartOfSpeech.Other:
                    return "Other";
            }
            return null;
        }
        /// <summary>
        /// Values not listed, such as a combination of flags produced by GetDVXPartOfSpeech, fall
        /// back to the enum's own ToString text.
        /// </summary>
        public static string GetReadablePartOfSpeech(PartOfSpeech pos)
        {
            switch (pos)
            {
                case PartOfSpeech.Abbreviation: return "Abbreviation";
                case PartOfSpeech.Adjective: return "Adjective";
                case PartOfSpeech.Adverb: return "Adverb";
                case PartOfSpeech.Article: return "Article";
                case PartOfSpeech.Auxiliary: return "Auxiliary Verb";
                case PartOfSpeech.Conjunction: return "Conjunction";
                case PartOfSpeech.Contraction: return "Contraction";
                case PartOfSpeech.Function: return "Function";
                case PartOfSpeech.Interjection: return "Interjection";
                case PartOfSpeech.Letter: return "Letter";
                case PartOfSpeech.Number: return "Number";
                case PartOfSpeech.Noun: return "Noun";
                case PartOfSpeech.Other: return "Other";
                case PartOfSpeech.Phrase: return "Phrase";
                case PartOfSpeech.PluralNoun: return "Plural Noun";
                case PartOfSpeech.Prefix: return "Prefix";
                case PartOfSpeech.Preposition: return "Preposition";
                case PartOfSpeech.Pronoun: return "Pronoun";
                case PartOfSpeech.ProperNoun: return "Proper Noun";
                case PartOfSpeech.Sentence: return "Sentence";
                case PartOfSpeech.Song: return "Song";
                case PartOfSpeech.Suffix: return "Suffix";
                case PartOfSpeech.Unknown: return "Unknown";
                case PartOfSpeech.Verb: return "Verb";
                case PartOfSpeech.VerbTense: return "Verb Tense";
            }
            return pos.ToString();
        }
        /// <summary>
        /// Accepts exactly the abbreviations that GetPartOfSpeechAbbreviation produces, so a value
        /// converted to its abbreviation and back comes out the same; anything else gives Unknown.
        /// </summary>
        public static PartOfSpeech GetPartOfSpeech(string pos)
        {
            switch (pos)
            {
                case "Verb": return PartOfSpeech.Verb;
                case "Adj": return PartOfSpeech.Adjective;
                case "Aux": return PartOfSpeech.Auxiliary;
                case "Conj": return PartOfSpeech.Conjunction;
                case "Art": return PartOfSpeech.Article;
                case "Adv": return PartOfSpeech.Adverb;
                case "Prep": return PartOfSpeech.Preposition;
                case "Noun": return PartOfSpeech.Noun;
                case "Pron": return PartOfSpeech.Pronoun;
                case "Intj": return PartOfSpeech.Interjection;
                case "Num": return PartOfSpeech.Number;
                case "Other": return PartOfSpeech.Other;
            }
            return PartOfSpeech.Unknown;
        }
        public static void LoadSettings()
        {
            Line1Language = GetLanguageFromEnglishLanguageName(LWDataManager.Settings.GetString("Line1Language", "English"));
            Line2Language = GetLanguageFromEnglishLanguageName(LWDataManager.Settings.GetString("Line2Language", "None"));
            SearchLanguage = GetLanguageFromEnglishLanguageName(LWDataManager.Settings.GetString("SearchLanguage", "English"));
        }
        /// <summary>
        /// Looks only at the first character, so "iPhone" is false and "ABC" is true; null or empty
        /// is false.
        /// </summary>
        public static bool IsCapitalized(string word)
        {
            if (String.IsNullOrEmpty(word))
                return false;
            return Char.IsUpper(word[0]);
        }
        /// <summary>
        /// Accepts any character Char.IsNumber reports as numeric, with no sign and no length
        /// limit, so "007" and "0" return true while "-5" and "1.5" return false.
        /// </summary>
        public static bool IsPositiveInteger(string entry)
        {
            if (String.IsNullOrEmpty(entry))
                return false;
            for (int i = 0; i < entry.Length; i++)
                if (!Char.IsNumber(entry[i]))
                    return false;
            return true;
        }
        /// <summary>
        /// Walks the ID-indexed array, so among languages sharing the BadLanguage slot only the
        /// last registered one is reached; only prefs created by LoadSymbolatePrefs are closed.
        /// </summary>
        public static void Close()
        {
            foreach (Language lang in _languages)
            {
                if (lang.SymbolatePrefs != null)
                    lang.SymbolatePrefs.Close();
            }
        }
        /// <summary>
        /// Same walk as Close, but flushes without closing, so the prefs stay usable afterwards.
        /// </summary>
        public static void FlushAll()
        {
            foreach (Language lang in _languages)
            {
                if (lang.SymbolatePrefs != null)
                    lang.SymbolatePrefs.Flush();
            }
        }
    }

    /// <summary>
    /// One supported language: its names, its two IDs, its capability flags set by SetCapabilities,
    /// and its LemmaBoss and SymbolatePrefs objects, which are created only when first requested.
    /// </summary>
    public class Language
    {
        public String ISOName
        {
            get { return ISOName_; }
            set { ISOName_ = value; }
        }
        private string ISOName_;
        public String EnglishName
        {
            get { return EnglishName_; }
            set { EnglishName_ = value; }
        }
        private string EnglishName_;
        public LanguageID ID
        {
            get { return ID_; }
            set { ID_ = value; }
        }
        private LanguageID ID_;
        public TitanLanguageID TitanID
        {
            get { return TitanID_; }
            set { TitanID_ = value; }
        }
        private TitanLanguageID TitanID_;
        public LemmaBoss LemmaBoss
        {
            get { return LemmaBoss_; }
            set { LemmaBoss_ = value; }
        }
        private LemmaBoss LemmaBoss_;
        public SymbolatePrefs SymbolatePrefs
        {
            get { return SymbolatePrefs_; }
            set { SymbolatePrefs_ = value; }
        }
        private SymbolatePrefs SymbolatePrefs_;
        public bool HasSenses
        {
            get { return HasSenses_; }
            set { HasSenses_ = value; }
        }
        private bool HasSenses_;
        public bool HasInflector
        {
            get { return HasInflector_; }
            set { HasInflector_ = value; }
        }
        private bool HasInflector_;
        /// <summary>
        /// True for all four English variants, whereas AllVariants and SetCapabilities single out
        /// English (US) alone.
        /// </summary>
        public bool IsEnglish
        {
            get 
            {
                if ((ID == LanguageID.English) ||
                    (ID == LanguageID.English_AU) ||
                    (ID == LanguageID.English_NZ) ||
                    (ID == LanguageID.English_UK))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// True for Hindi, Bengali, Punjabi, Urdu and every language registered under BadLanguage.
        /// </summary>
        public bool IsProblematic
        {
            get
            {
                if ((ID == LanguageID.Hindi) ||
                    (ID == LanguageID.Bengali) ||
                    (ID == LanguageID.Punjabi) ||
                    (ID == LanguageID.Urdu) ||
                    (ID == LanguageID.BadLanguage))
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Builds a tag from the ISO name, e.g. "fr" gives Legacy:Label\fr.
        /// </summary>
        public String CompositeTagName
        {
            get { return string.Format( "Legacy:Label\\{0}", ISOName ); }
        }

        public Language( string isoName, string englishName, LanguageID id, TitanLanguageID titanID )
        {
            ISOName = isoName;
            EnglishName = englishName;
            ID = id;
            TitanID = titanID;
        }

        /// <summary>
        /// Creates and opens the prefs only once. The path comes from the user folder, so
        /// SetCapabilities must have run. SymbolatePrefs is assigned before Open, so if Open
        /// throws, later calls still return early.
        /// </summary>
        public void LoadSymbolatePrefs( )
        {
            if (SymbolatePrefs != null)
                return;
            SymbolatePrefs = new SymbolatePrefs( );
            string path = CultureBoss.GetSymbolatePath(this);
            SymbolatePrefs.Open( path );
        }

        /// <summary>
        /// Creates the LemmaBoss once, keyed by the ISO name; later calls keep the existing
        /// instance.
        /// </summary>
        public void LoadLemmaBoss()
        {
            if( LemmaBoss != null )
                return;
            LemmaBoss = new LemmaBoss( ISOName );
            if( !HasInflector && !HasSenses )
                return;
        }
    }
}
