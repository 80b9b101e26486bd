/*
 * Turns raw text into a flat list of token strings through one shared singleton whose lookup
 * tables drive every step. Cleaning resolves markup entity references, maps selected non-ASCII
 * characters to ASCII forms, optionally strips accents, and spaces out dash runs and ellipses.
 * Tokenizing then splits on whitespace and recursively peels brackets, quotes, guillemets,
 * contractions and trailing punctuation off each piece, keeping words and abbreviations whole.
 * Tables come from built-in lists chosen by Language or from tab-separated files, and several
 * lookups build their table lazily on first use. Side helpers classify numbers and letters and
 * gather StringCounter statistics on entities, characters and tags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using System.Text.RegularExpressions;

namespace PelteMex.Prediction
{
    /// <summary>
    /// Every lookup table is a public settable property, so a caller can assign its own table
    /// instead of calling a Prepare method; within the class only the Prepare methods, which
    /// Initialize and a few lazy builds call, assign them.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// Maps an entity name without the leading '&amp;' and trailing ';' (for example "amp" or
        /// "eacute") to its replacement text. Lookups are case-sensitive, so "Agrave" and "agrave"
        /// are separate keys. Numeric references such as "#233" are decoded in
        /// ReplaceEntityReferences when no key matches.
        /// </summary>
        public Dictionary<string, string> EntityReferenceDictionary { get; set; }
        /// <summary>
        /// One-character keys mapped to replacement text for NormalizeUnicode; since lookups are
        /// made one character at a time, a key longer than one character can never match.
        /// </summary>
        public Dictionary<string, string> UnicodeNormalizationDictionary { get; set; }
        /// <summary>
        /// Accent-stripping table with the same one-character key shape. Initialize does not build
        /// it, and CleanText and ConvertTextToWDL skip CollapseAccents while it is null, so accents
        /// survive unless PrepareAccentReplacementDictionary runs or a table is assigned.
        /// </summary>
        public Dictionary<string, string> AccentReplacementDictionary { get; set; }
        /// <summary>
        /// Tokens ending in '.' that ParseEntry keeps whole instead of splitting off the period;
        /// only keys are read, the values are placeholders. While this is null IsAbbreviation
        /// returns false for everything, including its dotted-capital and vowel-less patterns.
        /// </summary>
        public Dictionary<string, string> AbbreviationDictionary { get; set; }
        /// <summary>
        /// Lower-case words that IgnoreWord reports; only keys are read. Null until
        /// PrepareIgnoreDictionary runs, and IgnoreWord then answers false.
        /// </summary>
        public Dictionary<string, string> IgnoreDictionary { get; set; }
        /// <summary>
        /// Lower-case source word to replacement word, read by ReplaceWord; while null, ReplaceWord
        /// returns its input unchanged.
        /// </summary>
        public Dictionary<string, string> WordReplacementDictionary { get; set; }
        /// <summary>
        /// Set of one-character strings that IsLetter accepts; only keys are read. IsLetter builds
        /// the built-in table on first use if this is null.
        /// </summary>
        public Dictionary<string, string> LetterDictionary { get; set; }
        /// <summary>
        /// Optional sink: when non-null, ParseEntry passes every abbreviation it keeps whole to
        /// StringCounter.AddText with this dictionary. Null by default.
        /// </summary>
        public Dictionary<string, StringCounter> CounterDictionary { get; set; }
        /// <summary>
        /// Culture-style tag. Its prefix ("en", "de", "fr", "es") selects single-letter word rules,
        /// the trailing-apostrophe rule and the built-in abbreviation, ignore and replacement
        /// lists; a "-US" suffix makes IsNumber read '.' as the decimal separator, while any other
        /// suffix swaps the roles of ',' and '.'.
        /// </summary>
        public string Language { get; set; }
        /// <summary>
        /// Added as the first entry by GetEntryList when isSentence is true, so the entry list
        /// records where a sentence starts.
        /// </summary>
        public const string SentenceMarker = "@@@@@@@@@@@@@@@@@@@@@@@@@";
        /// <summary>
        /// Text substituted for an entity reference that is neither in EntityReferenceDictionary
        /// nor a decodable numeric reference, so an unrecognised "&amp;name;" shrinks to one
        /// character instead of staying in the text.
        /// </summary>
        public const string UnknownEntityReference = "*";

        /// <summary>
        /// Single shared instance created at type initialization with the private constructor;
        /// every caller of Instance sees the same tables and Language, so a Prepare call or a
        /// Language change affects all users.
        /// </summary>
        private static readonly Parser _instance = new Parser();
        public static Parser Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Only sets Language; no table is built here, so without Initialize or the Prepare methods
        /// CleanText skips unicode normalization and ParseEntry finds no abbreviations.
        /// </summary>
        private Parser()
        {
            this.Language = "en-US";
        }

        /// <summary>
        /// Builds the built-in unicode, entity, abbreviation and letter tables for the current
        /// Language, replacing any existing ones; accent, ignore and word-replacement tables are
        /// left as they are. Set Language first: for a Language other than en or de the
        /// abbreviation table comes out empty, leaving only IsAbbreviation's dotted-capital and
        /// vowel-less patterns.
        /// </summary>
        public void Initialize()
        {
            PrepareUnicodeNormalizationDictionary(null, true);
            PrepareEntityReferenceDictionary(null, true);
            PrepareAbbreviationDictionary(null, true);
            PrepareLetterDictionary(null, true);
        }

        /// <summary>
        /// Cleans without collecting statistics; the same pipeline as the three-argument overload
        /// with both counter dictionaries null.
        /// </summary>
        public string CleanText(string rawText)
        {
            return CleanText(rawText, null, null);
        }

        /// <summary>
        /// Runs entity replacement, optional cataloguing, unicode normalization, accent collapsing
        /// and ASCII spacing in that order. The order matters: entity replacement can yield
        /// characters such as '“' or '…' that NormalizeUnicode maps to '"' and "...", and
        /// NormalizeAscii then spaces the ellipsis apart. A non-null dictionary turns on the
        /// matching catalogue; reassigning the parameters is not seen by the caller, only changes
        /// made to the passed dictionary objects are.
        /// </summary>
        public string CleanText(string rawText, Dictionary<string, StringCounter> entityDictionary, Dictionary<string, StringCounter> unicodeDictionary)
        {
            // Entities are catalogued on the raw text because the replacement step below removes
            // them.
            if (entityDictionary != null)
            {
                entityDictionary = CatalogEntityReferences(rawText, true, entityDictionary);
            }

            String cleanedText = ReplaceEntityReferencesRecursively(rawText);

            // Character cataloguing sees the entity-resolved text, so characters produced by
            // references such as "&eacute;" are recorded too.
            if (unicodeDictionary != null)
            {
                unicodeDictionary = CatalogUnicodeCharacters(cleanedText, unicodeDictionary);
            }

            // Skipped while the table is null; Initialize builds it.
            if (this.UnicodeNormalizationDictionary != null)
            {
                cleanedText = NormalizeUnicode(cleanedText);
            }

            if (this.AccentReplacementDictionary != null)
            {
                cleanedText = CollapseAccents(cleanedText);
            }

            // Always runs, but it returns the text unchanged unless a '’' or a doubled '.' or '-'
            // is present.
            cleanedText = NormalizeAscii(cleanedText);
            return cleanedText;
        }

        /// <summary>
        /// Applies the same cleaning steps as CleanText, inlined, then tokenizes with isSentence
        /// false and no contraction splitting, writing each entry on its own line. The whole input
        /// is read into memory as UTF-8, and StreamWriter(path) writes UTF-8 by default.
        /// </summary>
        public void ConvertTextToWDL(string inputPath, string outputPath)
        {
            Dictionary<string, StringCounter> unicodeDictionary = null;
            Dictionary<string, StringCounter> entityDictionary = null;

            StreamReader sr = new StreamReader(inputPath, System.Text.Encoding.UTF8);

            // With no output path one is derived by putting ".wdl" in place of ".txt" or ".xtk",
            // e.g. "corpus.txt" becomes "corpus.wdl"; a path containing neither throws.
            if (outputPath == null || outputPath.Length == 0)
            {
                if (!inputPath.Contains(".txt") && !inputPath.Contains(".xtk"))
                {
                    throw new Exception("No output path specified");
                }
                else
                {
                    outputPath = inputPath.Replace(".txt", ".wdl");
                    outputPath = outputPath.Replace(".xtk", ".wdl");
                }
            }

            StreamWriter sw = new StreamWriter(outputPath);
            string rawText = sr.ReadToEnd();

            if (entityDictionary != null)
            {
                entityDictionary = CatalogEntityReferences(rawText, true, entityDictionary);
            }
            // Same steps and order as CleanText, so entity output such as "&rsquo;" is normalized
            // by the later stages.
            rawText = ReplaceEntityReferencesRecursively(rawText);

            if (unicodeDictionary != null)
            {
                unicodeDictionary = CatalogUnicodeCharacters(rawText, unicodeDictionary);
            }

            if (this.UnicodeNormalizationDictionary != null)
            {
                rawText = NormalizeUnicode(rawText);
            }

            if (this.AccentReplacementDictionary != null)
            {
                rawText = CollapseAccents(rawText);
            }
            rawText = NormalizeAscii(rawText);

            // No SentenceMarker is written, and the last whitespace-separated piece of the whole
            // file is the only terminal entry, so only there is the period of an abbreviation
            // split off.
            List<string> entryList = GetEntryList(rawText, false);
            foreach (string entry in entryList)
            {
                sw.WriteLine(entry);
            }
            sr.Close();
            sw.Close();
        }

        /// <summary>
        /// Goes from raw text straight to tokens, using the one-argument CleanText (no statistics)
        /// and no contraction splitting.
        /// </summary>
        public List<String> GetEntryListFromRawText(string rawText, bool isSentence)
        {
            String cleanedText = CleanText(rawText);
            return GetEntryList(cleanedText, isSentence);
        }

        public List<String> GetEntryList(string cleanedText, bool isSentence)
        {
            return GetEntryList(cleanedText, isSentence, false, false);
        }

        /// <summary>
        /// Splits cleaned text into whitespace-separated pieces and lets ParseEntry append each
        /// piece's tokens to one list in reading order. Example with the English tables: "Mr. Smith
        /// left." gives "Mr.", "Smith", "left", "." because "Mr." is not terminal and is an
        /// abbreviation, while "left." is terminal and loses its period.
        /// </summary>
        public List<String> GetEntryList(string cleanedText, bool isSentence, bool isUnfinished, bool splitContractions)
        {
            List<string> entryList = new List<string>();
            if (isSentence)
            {
                // The marker is added even when the text holds no pieces, so an empty sentence
                // still yields a one-entry list.
                entryList.Add(SentenceMarker);
            }

            // Only space, tab, LF and CR separate pieces; other whitespace such as a no-break
            // space stays inside a piece unless NormalizeUnicode has turned it into a space.
            string[] phrases = cleanedText.Split(new char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (phrases.Length == 0)
            {
                return entryList;
            }
            for (int i = 0; i < phrases.Length; i++)
            {
                // Only the last piece can be terminal or unfinished; every earlier piece passes
                // false for both.
                bool isTerminalEntry = (i == phrases.Length - 1);
                ParseEntry(entryList, phrases[i], isTerminalEntry, isTerminalEntry && isUnfinished, splitContractions);
            }
            return entryList;
        }

        /// <summary>
        /// Recursive tokenizer for one whitespace-free piece. Each branch peels one token off the
        /// front or back (an opening bracket or quote, "&lt;&lt;", a closing bracket or quote,
        /// "&gt;&gt;", "...", or one trailing mark) and recurses on the rest, so tokens stay in
        /// reading order. Stripping a leading token keeps the flags; stripping a trailing one
        /// passes false, so only the outermost end of the last piece counts as terminal. Example:
        /// "(Hello," gives "(", then "Hello," ends as "Hello" and ",".
        /// </summary>
        public void ParseEntry(List<string> entryList, string text, bool isTerminalEntry, bool isUnfinishedEntry, bool splitContractions)
        {
            if (text.Length == 0)
            {
                return;
            }
            // A single character is always its own token, before any word or punctuation test, so
            // IsWord's one-letter rules are never reached from here.
            if (text.Length == 1)
            {
                entryList.Add(text);
                return;
            }
            // Contractions are tried before the word test because IsWord accepts forms like
            // "don't" whole; with splitting on, "don't" becomes "do" and "n't". An unfinished last
            // piece is never split this way.
            if (splitContractions && text.Contains("'") && !isUnfinishedEntry && ParseContractionEntry(entryList, text))
            {
                return;
            }
            // A piece IsWord accepts (letters with inner apostrophes or hyphens, or an English
            // form ending in "s'") stays whole, so "well-known" and "dogs'" are single tokens when
            // contractions are not split.
            if (IsWord(text))
            {
                entryList.Add(text);
                return;
            }
            char startChar = text[0];
            char endChar = text[text.Length - 1];
            // A piece wrapped in apostrophes, like "'yes'", gives the opening quote, the inner
            // text parsed as non-terminal, and the closing quote; the length test keeps "''" out
            // of this branch, and it is then split by the opening-quote branch instead.
            if (startChar == '\'' && endChar == '\'' && text.Length > 2)
            {
                entryList.Add(text.Substring(0, 1));
                ParseEntry(entryList, text.Substring(1, text.Length - 2), false, false, splitContractions);
                entryList.Add(text.Substring(text.Length - 1, 1));
            }
            else if (startChar == '(' || startChar == '\"' || startChar == '{' || startChar == '[' || startChar == '\'' || startChar == '¿' || startChar == '»')
            {
                // Opening brackets, quotes, '¿' and '»' are split off one at a time with the flags
                // kept for the remainder, so "[(word" gives "[", "(", "word".
                entryList.Add(text.Substring(0, 1));
                ParseEntry(entryList, text.Substring(1), isTerminalEntry, isUnfinishedEntry, splitContractions);
            }
            else if (text.Length > 2 && startChar == '<' && text[1] == '<')
            {
                // Two '<' at the start form one token, matching the "<<" that NormalizeUnicode
                // produces for '«'; the length test needs at least one character after them.
                entryList.Add(text.Substring(0, 2));
                ParseEntry(entryList, text.Substring(2), isTerminalEntry, isUnfinishedEntry, splitContractions);
            }
            else if (endChar == ')' || endChar == '"' || endChar == '}' || endChar == ']' || endChar == '«' || endChar == '\'')
            {
                // An unfinished last piece ending in an apostrophe is emitted whole; every other
                // closing bracket or quote is split off after the rest is parsed as non-terminal.
                if (isUnfinishedEntry && endChar == '\'')
                {
                    entryList.Add(text);
                }
                else
                {
                    ParseEntry(entryList, text.Substring(0, text.Length - 1), false, false, splitContractions);
                    entryList.Add(text.Substring(text.Length - 1, 1));
                }
            }
            else if (text.Length > 2 && endChar == '>' && text[text.Length - 2] == '>')
            {
                // Mirror of the "<<" case: a trailing ">>" becomes one token after the rest is
                // parsed.
                ParseEntry(entryList, text.Substring(0, text.Length - 2), false, false, splitContractions);
                entryList.Add(text.Substring(text.Length - 2, 2));
            }
            else if (text.EndsWith("..."))
            {
                // Text that is only "..." yields just the ellipsis token, while "wait..." gives
                // "wait" then "...". This branch comes before the abbreviation test, so "etc..."
                // is not read as the abbreviation "etc.".
                if (text.Length > 3)
                {
                    ParseEntry(entryList, text.Substring(0, text.Length - 3), false, false, splitContractions);
                }
                entryList.Add("...");
            }
            else if (endChar == '.' && IsLetter(text[text.Length - 2]) && !isTerminalEntry && IsAbbreviation(text))
            {
                // Abbreviation branch: it needs a letter before the final period, a piece that is
                // not terminal, and an IsAbbreviation match, so "Dr." mid-text stays whole but at
                // the very end of the text its period is split off.
                if (this.CounterDictionary != null)
                {
                    StringCounter.AddText(this.CounterDictionary, text);
                }
                entryList.Add(text);
            }
            else if (endChar == '.' || endChar == '!' || endChar == '?' || endChar == ':' || endChar == ',' || endChar == ';')
            {
                // Any other single trailing mark among . ! ? : , ; is split off after parsing the
                // rest, e.g. "Yes?!" gives "Yes", "?", "!" through two recursions.
                ParseEntry(entryList, text.Substring(0, text.Length - 1), false, false, splitContractions);
                entryList.Add(text.Substring(text.Length - 1, 1));
            }
            else
            {
                // Pieces with no recognised leading or trailing mark, such as "3.5" or "a+b", stay
                // whole.
                entryList.Add(text);
            }
        }

        /// <summary>
        /// Splits one known clitic off the end and parses the stem with contraction splitting
        /// turned off, so the stem is not split again. Returns false when no suffix matches,
        /// letting ParseEntry continue with its other rules. The suffixes are tested in the order
        /// written: "s'" comes before "'s", and "can't" yields "ca" and "n't" because "n't" is cut
        /// as a unit.
        /// </summary>
        public bool ParseContractionEntry(List<string> entryList, string text)
        {
            if (text.EndsWith("s'"))
            {
                // Plural possessive: "dogs'" becomes "dogs" and "'".
                ParseEntry(entryList, text.Substring(0, text.Length - 1), false, false, false);
                entryList.Add("'");
                return true;
            }
            if (text.EndsWith("'s"))
            {
                ParseEntry(entryList, text.Substring(0, text.Length - 2), false, false, false);
                entryList.Add("'s");
                return true;
            }
            if (text.EndsWith("'d"))
            {
                ParseEntry(entryList, text.Substring(0, text.Length - 2), false, false, false);
                entryList.Add("'d");
                return true;
            }
            if (text.EndsWith("'ll"))
            {
                ParseEntry(entryList, text.Substring(0, text.Length - 3), false, false, false);
                entryList.Add("'ll");
                return true;
            }
            if (text.EndsWith("'ve"))
            {
                ParseEntry(entryList, text.Substring(0, text.Length - 3), false, false, false);
                entryList.Add("'ve");
                return true;
            }
            if (text.EndsWith("'m"))
            {
                ParseEntry(entryList, text.Substring(0, text.Length - 2), false, false, false);
                entryList.Add("'m");
                return true;
            }
            if (text.EndsWith("n't"))
            {
                ParseEntry(entryList, text.Substring(0, text.Length - 3), false, false, false);
                entryList.Add("n't");
                return true;
            }
            if (text.EndsWith("'re"))
            {
                ParseEntry(entryList, text.Substring(0, text.Length - 3), false, false, false);
                entryList.Add("'re");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Letter test by table lookup rather than char.IsLetter, so only characters in
        /// LetterDictionary count; the built-in table is created on first call if none exists.
        /// </summary>
        public bool IsLetter(char ch)
        {
            if (LetterDictionary == null)
                PrepareLetterDictionary(null, true);

            return LetterDictionary.ContainsKey(new string(ch, 1));
        }

        /// <summary>
        /// Accepts letters, with apostrophes and hyphens only where a letter sits on each side,
        /// plus, in English, a trailing apostrophe after 's'. Digits or any other symbol make it
        /// false. For a Language outside en, de, fr and es a single character falls through to the
        /// letter loop, so any one letter passes.
        /// </summary>
        public bool IsWord(string entry)
        {
            if (entry == null || entry.Length == 0)
            {
                return false;
            }
            char ch;
            // Single-character rules ignore case: in English "A" and "I" are words, in German no
            // single character is, in French only "a", in Spanish only "y".
            if (entry.Length == 1)
            {
                ch = entry.ToLower()[0];
                if (this.Language.StartsWith("en"))
                {
                    if (ch == 'a' || ch == 'i')
                    {
                        return true;
                    }
                    return false;
                }
                else if (this.Language.StartsWith("de"))
                {
                    return false;
                }
                else if (this.Language.StartsWith("fr"))
                {
                    if (ch == 'a')
                    {
                        return true;
                    }
                    return false;
                }
                else if (this.Language.StartsWith("es"))
                {
                    if (ch == 'y')
                    {
                        return true;
                    }
                    return false;
                }
            }

            for (int i = 0; i < entry.Length; i++)
            {
                ch = entry[i];
                if (!IsLetter(ch))
                {
                    // Apostrophe rules: never first; last only after a letter and, in English,
                    // only after 's' (so "dogs'" passes but "o'" fails); anywhere else it needs a
                    // letter on both sides, so "rock'n'roll" passes.
                    if (ch == '\'')
                    {
                        if (i == 0)
                        {
                            return false;
                        }
                        else if (i == entry.Length - 1)
                        {
                            if (!IsLetter(entry[i - 1]))
                            {
                                return false;
                            }
                            else if (this.Language.StartsWith("en"))
                            {
                                if (entry[i - 1] != 's')
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (!IsLetter(entry[i - 1]) || !IsLetter(entry[i + 1]))
                        {
                            return false;
                        }
                    }
                    else if (ch == '-')
                    {
                        // A hyphen needs a letter on each side, so "well-known" passes while
                        // "-ish", "x-" and "a--b" fail.
                        if (i == 0 || i == entry.Length - 1)
                        {
                            return false;
                        }
                        else if (!IsLetter(entry[i - 1]) || !IsLetter(entry[i + 1]))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True only for a non-empty run of characters that char.IsNumber accepts, with no sign or
        /// separator; char.IsNumber also accepts non-ASCII numeric characters such as '²'.
        /// </summary>
        public bool IsPositiveInteger(string entry)
        {
            if (string.IsNullOrEmpty(entry))
            {
                return false;
            }
            for (int i = 0; i < entry.Length; i++)
            {
                if (!char.IsNumber(entry[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsInteger(string entry)
        {
            return IsNumber(entry, true);
        }

        public bool IsDecimal(string entry)
        {
            return IsNumber(entry, false);
        }

        /// <summary>
        /// Judges a number with optional group and decimal separators by counting characters:
        /// anything other than a number character, ',' or '.' fails at once, and a string of number
        /// characters alone passes for both kinds. Only the separator counts are tested, not where
        /// they sit.
        /// </summary>
        public bool IsNumber(string entry, bool checkForInteger)
        {
            int commaCount = 0;
            int periodCount = 0;
            int numberCount = 0;

            if (entry == null || entry.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < entry.Length; i++)
            {
                char ch = entry[i];
                if (char.IsNumber(ch))
                {
                    numberCount++;
                }
                else if (ch == ',')
                {
                    commaCount++;
                }
                else if (ch == '.')
                {
                    periodCount++;
                }
                else
                {
                    return false;
                }
            }

            // All-numeric strings pass even for IsDecimal, which otherwise requires a decimal
            // separator.
            if (numberCount == entry.Length)
                return true; // all digits

            if (!Language.EndsWith("-US")) // assume other languages use a comma decimal separator
            {
                // Example for "de-DE": "1.234,5" has one '.' and one ',', which after the swap
                // count as one group separator and one decimal separator, just as "1,234.5" does
                // for "en-US".
                int temp = commaCount;
                commaCount = periodCount;
                periodCount = temp;
            }

            // More than one decimal separator fails; an integer may have none and a decimal needs
            // exactly one.
            if (periodCount > 1)
            {
                return false;
            }
            if (checkForInteger && periodCount > 0)
            {
                return false;
            }
            else if (!checkForInteger && periodCount == 0)
            {
                return false;
            }

            // Grouping limit with n number characters: "1,234.5" has n = 5, allowing (5 - 1) / 3 =
            // 1 comma, so it passes; "1,2,3" has n = 3, allowing 0, so its two commas fail.
            if (commaCount > ((numberCount - 1) / 3))
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// Replaces each character found in AccentReplacementDictionary with its mapped text, e.g.
        /// "café" becomes "cafe" and "ß" becomes "ss". Characters below 128 are never looked up.
        /// The StringBuilder is made only at the first replacement, so text with nothing to replace
        /// comes back as the same string instance. The default table is built first if none is set.
        /// </summary>
        public string CollapseAccents(string text)
        {
            StringBuilder buffer = null;
            int segmentStart = 0;
            if (this.AccentReplacementDictionary == null)
            {
                PrepareAccentReplacementDictionary(null, true);
            }
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch >= 128)
                {
                    string replacement;
                    if (this.AccentReplacementDictionary.TryGetValue(new string(ch, 1), out replacement))
                    {
                        if (buffer == null)
                        {
                            buffer = new StringBuilder(text.Length);
                        }
                        // Copies the unchanged run since the previous replacement; for "café" the
                        // run "caf" is appended when i reaches 3.
                        if (segmentStart != i)
                        {
                            buffer.Append(text.Substring(segmentStart, i - segmentStart));
                        }
                        segmentStart = i + 1;
                        buffer.Append(replacement);
                    }
                }
            }
            if (buffer == null)
            {
                return text;
            }
            // Appends whatever follows the last replaced character; nothing is left when the text
            // ends with a replaced one.
            if (segmentStart < text.Length)
            {
                buffer.Append(text.Substring(segmentStart));
            }
            return buffer.ToString();
        }

        /// <summary>
        /// Spaces out dash runs and ellipses, joins lines with spaces and turns '’' into an ASCII
        /// apostrophe. A first scan looks for '’' or a doubled '.' or '-'; without one the text is
        /// returned untouched, so line breaks are replaced only when such a trigger is present.
        /// </summary>
        public string NormalizeAscii(string text)
        {
            bool containsOddCharacters = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == '’')
                {
                    containsOddCharacters = true;
                    break;
                }
                if (ch == '.' || ch == '-')
                {
                    if (i < (text.Length - 1) && text[i + 1] == ch)
                    {
                        containsOddCharacters = true;
                        break;
                    }
                }
            }
            if (!containsOddCharacters)
            {
                return text;
            }
            // replace CR/LF pairs with spaces
            text = text.Replace("\r\n", " ");
            text = text.Replace("\r", " ");
            text = text.Replace("\n", " ");

            // add spaces around mdash
            text = text.Replace(" --- ", " - ");
            // Replacements run from the longest dash run to the shortest so "---" is not first
            // consumed as "--" plus a stray '-'; "a---b" and "a--b" both become "a - b".
            text = text.Replace("---", " - ");
            text = text.Replace(" -- ", " - ");
            text = text.Replace("--", " - ");

            // add spaces around ellipsis
            text = text.Replace("...", " ... ");

            // replace curly quote with ascii quote
            text = text.Replace('’', '\'');

            // Example: "wait...now" becomes "wait ... now", so GetEntryList later sees "..." as a
            // piece of its own.
            return text;
        }

        /// <summary>
        /// Maps each character found in UnicodeNormalizationDictionary to its replacement, which
        /// may be longer ('…' to "...", '«' to "&lt;&lt;") or empty (soft hyphen removed). Works
        /// like CollapseAccents: characters below 128 are skipped, the buffer is made lazily, and
        /// unchanged text comes back as the same instance. The default table is built first if none
        /// is set.
        /// </summary>
        public string NormalizeUnicode(string text)
        {
            if (this.UnicodeNormalizationDictionary == null)
            {
                PrepareUnicodeNormalizationDictionary(null, true);
            }

            StringBuilder buffer = null;
            int segmentStart = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch >= 128)
                {
                    string replacement;
                    if (this.UnicodeNormalizationDictionary.TryGetValue(new string(ch, 1), out replacement))
                    {
                        if (buffer == null)
                        {
                            buffer = new StringBuilder(text.Length + 100); // allow for slightly longer length in a new buffer
                        }
                        if (segmentStart != i)
                        {
                            buffer.Append(text.Substring(segmentStart, i - segmentStart));
                        }
                        segmentStart = i + 1;
                        buffer.Append(replacement);
                    }
                }
            }
            if (buffer == null)
            {
                return text;
            }
            if (segmentStart < text.Length)
            {
                buffer.Append(text.Substring(segmentStart));
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Repeats entity replacement while a pass produced a bare '&amp;', for at most four
        /// passes, so double-encoded text resolves: "&amp;amp;amp;lt;" becomes "&amp;amp;lt;", then
        /// "&amp;lt;", then "&lt;".
        /// </summary>
        public string ReplaceEntityReferencesRecursively(string text)
        {
            bool containsAmpersandEntity = false;

            text = ReplaceEntityReferences(text, out containsAmpersandEntity);
            for (int i = 0; containsAmpersandEntity && i < 3; i++)
            {
                text = ReplaceEntityReferences(text, out containsAmpersandEntity);
            }
            return text;
        }

        /// <summary>
        /// Replaces every "&amp;name;" match in one left-to-right pass, copying the text between
        /// matches unchanged. A name is resolved from EntityReferenceDictionary first, then as a
        /// decimal or hex numeric reference, else it becomes UnknownEntityReference.
        /// containsAmpersandEntity reports whether any replacement was exactly "&amp;", which tells
        /// the recursive caller another pass may find new references.
        /// </summary>
        public string ReplaceEntityReferences(string text, out bool containsAmpersandEntity)
        {
            containsAmpersandEntity = false;
            // Quick exit without running the regex, taken only when the text has neither '&' nor
            // ';'.
            if (!text.Contains("&") && !text.Contains(";"))
            {
                return text;
            }
            // The pattern allows only letters, digits and '#' between '&' and ';', so "&x-y;" or
            // "& amp;" stays plain text. IgnoreCase does not affect the dictionary lookup below,
            // which stays case-sensitive.
            MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(text, @"&[a-zA-Z0-9#]+;", System.Text.RegularExpressions.RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
            if (matches.Count <= 0)
            {
                return text;
            }
            if (EntityReferenceDictionary == null)
            {
                PrepareEntityReferenceDictionary(null, true);
            }
            StringBuilder buf = new StringBuilder(text.Length);
            int start = 0;
            foreach (Match match in matches)
            {
                if (start != match.Index)
                {
                    buf.Append(text.Substring(start, (match.Index - start)));
                }
                start = match.Index + match.Length;
                // Strips the '&' and ';', e.g. "&eacute;" gives "eacute".
                string entityContent = text.Substring(match.Index + 1, match.Length - 2);

                string replacement;
                if (!EntityReferenceDictionary.TryGetValue(entityContent, out replacement))
                {
                    // Numeric references: "#x41" or "#X41" is read as hexadecimal and "#65" as
                    // decimal, both giving "A". Values a conversion rejects, such as hex beyond
                    // the Unicode range, become UnknownEntityReference in the catch blocks.
                    if (System.Text.RegularExpressions.Regex.IsMatch(entityContent, @"#((\d+)|[xX][\da-fA-f]+)"))
                    {
                        if (entityContent[1] == 'x' || entityContent[1] == 'X')
                        {
                            try
                            {
                                // ConvertFromUtf32 returns two UTF-16 characters for code points
                                // above U+FFFF, so this replacement is not always one char.
                                replacement = System.Char.ConvertFromUtf32(System.Convert.ToInt32(entityContent.Substring(2), 16));
                            }
                            catch
                            {
                                replacement = UnknownEntityReference;
                            }
                        }
                        else
                        {
                            try
                            {
                                // Decimal values are parsed as a 16-bit signed integer and cast to
                                // one char, so a value too large for Int16 lands in the catch and
                                // becomes UnknownEntityReference.
                                replacement = new string((char)System.Convert.ToInt16(entityContent.Substring(1)), 1);
                            }
                            catch
                            {
                                replacement = UnknownEntityReference;
                            }
                        }
                    }
                    else
                    {
                        replacement = UnknownEntityReference;
                    }
                }
                // Only a replacement of exactly "&" asks for another pass; an '&' inside a longer
                // replacement does not.
                if (replacement.Length == 1 && replacement[0] == '&')
                {
                    containsAmpersandEntity = true;
                }
                buf.Append(replacement);
            }
            if (start < text.Length)
            {
                buf.Append(text.Substring(start));
            }

            return buf.ToString();
        }

        /// <summary>
        /// Records entity names found in text through StringCounter.AddText and returns the
        /// dictionary, creating one when null. With includeKnownEntities true every match is
        /// recorded, numeric ones included; with it false numeric references are skipped and only
        /// names missing from EntityReferenceDictionary are recorded, the one path where the lazily
        /// built table is consulted.
        /// </summary>
        public Dictionary<string, StringCounter> CatalogEntityReferences(string text, bool includeKnownEntities, Dictionary<string, StringCounter> counterDictionary)
        {
            if (counterDictionary == null)
            {
                counterDictionary = new Dictionary<string, StringCounter>();
            }
            MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(text, @"&[a-zA-Z0-9#]+;", System.Text.RegularExpressions.RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
            if (matches.Count <= 0)
            {
                return counterDictionary;
            }
            if (EntityReferenceDictionary == null)
            {
                PrepareEntityReferenceDictionary(null, true);
            }
            foreach (Match match in matches)
            {
                bool addString = false;
                string entityContent = text.Substring(match.Index + 1, match.Length - 2);
                if (System.Text.RegularExpressions.Regex.IsMatch(entityContent, @"#((\d+)|[xX][\da-fA-f]+)"))
                {
                    if (includeKnownEntities)
                    {
                        addString = true;
                    }
                }
                else if (includeKnownEntities)
                {
                    addString = true;
                }
                else if (!EntityReferenceDictionary.ContainsKey(entityContent))
                {
                    addString = true;
                }
                if (addString)
                {
                    StringCounter.AddText(counterDictionary, entityContent);
                }
            }
            return counterDictionary;
        }

        /// <summary>
        /// Prints one console line per counter, sorted by text or by count through StringCounter's
        /// comparisons. A first pass finds the longest text and the highest count so every line is
        /// formatted by GetString against the same two maxima.
        /// </summary>
        public void DisplayStringCounterInfo(Dictionary<string, StringCounter> counterDictionary, bool useAlphabeticSort)
        {
            List<StringCounter> list = new List<StringCounter>(counterDictionary.Values);
            if (useAlphabeticSort)
            {
                list.Sort(new Comparison<StringCounter>(StringCounter.CompareByText));
            }
            else
            {
                list.Sort(new Comparison<StringCounter>(StringCounter.CompareByCount));
            }
            int maxTextLength = 0;
            int maxCount = 0;
            foreach (StringCounter counter in list)
            {
                if (counter.Text.Length > maxTextLength)
                {
                    maxTextLength = counter.Text.Length;
                }
                if (counter.Count > maxCount)
                {
                    maxCount = counter.Count;
                }
            }
            foreach (StringCounter counter2 in list)
            {
                Console.WriteLine(counter2.GetString(maxTextLength, maxCount));
            }
        }

        /// <summary>
        /// Records one occurrence of tag and attaches word as an example until ExampleCount reaches
        /// exampleLimit; returns the dictionary, creating one when null.
        /// </summary>
        public Dictionary<string, StringCounter> CatalogTags(string tag, string word, Dictionary<string, StringCounter> counterDictionary, int exampleLimit)
        {
            if (counterDictionary == null)
            {
                counterDictionary = new Dictionary<string, StringCounter>();
            }
            StringCounter counter = StringCounter.AddText(counterDictionary, tag);
            if (counter.ExampleCount < exampleLimit)
            {
                counter.AddExample(word);
            }
            return counterDictionary;
        }

        /// <summary>
        /// Records every character of text, ASCII and whitespace included, each with at most five
        /// example contexts from GetWordContext; a whitespace character's examples are empty
        /// strings.
        /// </summary>
        public Dictionary<string, StringCounter> CatalogUnicodeCharacters(string text, Dictionary<string, StringCounter> counterDictionary)
        {
            if (counterDictionary == null)
            {
                counterDictionary = new Dictionary<string, StringCounter>();
            }

            for (int i = 0; i < text.Length; i++)
            {
                string chars = new string(text[i], 1);
                StringCounter counter = StringCounter.AddText(counterDictionary, chars);
                if (counter.ExampleCount < 5)
                {
                    counter.AddExample(GetWordContext(text, i));
                }
            }
            return counterDictionary;
        }

        /// <summary>
        /// Returns up to count characters on each side of index, clamped to the text: for
        /// "abcdefgh", index 3 and count 2 the range 1..5 gives "bcde", the character at index +
        /// count being excluded.
        /// </summary>
        public string GetTextContext(string text, int index, int count)
        {
            int firstIndex = index - count;
            if (firstIndex < 0)
            {
                firstIndex = 0;
            }
            int lastIndex = index + count;
            if (lastIndex > text.Length)
            {
                lastIndex = text.Length;
            }
            return text.Substring(firstIndex, lastIndex - firstIndex);
        }

        /// <summary>
        /// Returns the whitespace-free run that contains index. Example: in "the café is", index 7
        /// ('é') scans back to the space at 3, steps forward to 4, scans ahead to the space at 8
        /// and returns "café". When index itself is whitespace both scans stop at once and the
        /// result is empty.
        /// </summary>
        public string GetWordContext(string text, int index)
        {
            int firstIndex;
            for (firstIndex = index; firstIndex > 0 && !char.IsWhiteSpace(text[firstIndex]); firstIndex--)
            {
                //nothing
            }
            // The step forward is needed only when the backward scan stopped on whitespace; a scan
            // that reached position 0 on a non-space character keeps it.
            if (char.IsWhiteSpace(text[firstIndex]) && firstIndex != index)
            {
                firstIndex++;
            }
            int lastIndex;
            for (lastIndex = index; lastIndex < text.Length && !char.IsWhiteSpace(text[lastIndex]); lastIndex++)
            {
                //nothing
            }
            return text.Substring(firstIndex, lastIndex - firstIndex);
        }

        /// <summary>
        /// A consonant is any character IsLetter accepts that IsVowel rejects; only plain a, e, i,
        /// o, u and y, in either case, count as vowels.
        /// </summary>
        public bool IsConsonant(char ch)
        {
            if (!IsLetter(ch))
            {
                return false;
            }
            return !IsVowel(ch);
        }

        /// <summary>
        /// Because 'y' counts, IsAbbreviation does not treat a stem like "Ply." as vowel-less.
        /// </summary>
        public bool IsVowel(char ch)
        {
            ch = char.ToLower(ch);
            switch (ch)
            {
                case 'a':
                case 'e':
                case 'i':
                case 'o':
                case 'u':
                case 'y':
                    {
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Three tests in order: an exact key in AbbreviationDictionary; an even length of at least
        /// 4 made of alternating capitals and periods, such as "U.S." or "U.S.A."; or text longer
        /// than 2 whose characters before the last hold no vowel, such as "Dr." or "Blvd.". The
        /// last character is not examined, which for ParseEntry's input is the period.
        /// </summary>
        public bool IsAbbreviation(string text)
        {
            if (this.AbbreviationDictionary == null)
            {
                return false;
            }
            if (this.AbbreviationDictionary.ContainsKey(text))
            {
                return true;
            }
            // Example: "U.S." has length 4, capitals at positions 0 and 2 and periods at 1 and 3,
            // so it passes; odd lengths such as "U.S" never reach the loop.
            if (text.Length > 3 && (text.Length % 2) == 0)
            {
                bool isAllDotted = true;
                for (int i = 0; i < text.Length; i += 2)
                {
                    if (!char.IsUpper(text[i]) || text[i + 1] != '.')
                    {
                        isAllDotted = false;
                        break;
                    }
                }
                if (isAllDotted)
                {
                    return true;
                }
            }
            if (text.Length > 2)
            {
                bool hasNoVowels = true;
                // Example: "Blvd." checks 'B', 'l', 'v', 'd', finds no vowel and returns true;
                // "Mrs." also passes this way even without its table entry.
                for (int i = 0; i < text.Length - 1; i++)
                {
                    if (IsVowel(text[i]))
                    {
                        hasNoVowels = false;
                        break;
                    }
                }
                if (hasNoVowels)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive membership test against the lower-case keys; false while no ignore
        /// table has been prepared.
        /// </summary>
        public bool IgnoreWord(string word)
        {
            if (this.IgnoreDictionary == null)
            {
                return false;
            }
            return this.IgnoreDictionary.ContainsKey(word.ToLower());
        }

        /// <summary>
        /// Create-or-merge pattern shared by the Prepare methods: a new table is made when none
        /// exists, when replaceExistingDictionary is set, or when path is null, so built-ins never
        /// hit Add's duplicate-key exception. A path loads a tab-separated file, merging into the
        /// current table only when one exists and replacement is off; otherwise the built-in list
        /// for Language is used, and here languages other than English get an empty table.
        /// </summary>
        public void PrepareIgnoreDictionary(string path, bool replaceExistingDictionary)
        {
            if (this.IgnoreDictionary == null || replaceExistingDictionary || path == null)
            {
                this.IgnoreDictionary = new Dictionary<string,string>();
            }
            if (path != null)
            {
                LoadDictionary(path, this.IgnoreDictionary);
            }
            else
            {
                if (this.Language.StartsWith("en"))
                {
                    this.IgnoreDictionary.Add("um", "x");
                    this.IgnoreDictionary.Add("uh", "x");
                    this.IgnoreDictionary.Add("er", "x");
                    this.IgnoreDictionary.Add("erm", "x");
                    this.IgnoreDictionary.Add("mm", "x");
                    this.IgnoreDictionary.Add("uh-huh", "x");
                    this.IgnoreDictionary.Add("um-hum", "x");
                    this.IgnoreDictionary.Add("uh-uh", "x");
                    this.IgnoreDictionary.Add("uhuh", "x");
                    this.IgnoreDictionary.Add("huh", "x");
                    this.IgnoreDictionary.Add("oh", "x");
                    this.IgnoreDictionary.Add("mhm", "x");
                    this.IgnoreDictionary.Add("hm", "x");
                    this.IgnoreDictionary.Add("hmm", "x");
                    this.IgnoreDictionary.Add("ah", "x");
                    this.IgnoreDictionary.Add("heh", "x");
                }
            }
        }

        /// <summary>
        /// Looks the word up in lower case and returns the mapped word, or the input when there is
        /// no table or no entry. Only the first letter's case is carried over, so "COLOUR" gives
        /// "Color".
        /// </summary>
        public string ReplaceWord(string word)
        {
            if (this.WordReplacementDictionary == null)
            {
                return word;
            }
            string lower = word.ToLower();
            string replacement;
            if (this.WordReplacementDictionary.TryGetValue(lower, out replacement))
            {
                //fix capitalization of first letter, e.g., "This" -> "That", not "tHat"
                if (lower[0] != word[0])
                {
                    replacement = string.Format("{0}{1}", char.ToUpper(replacement[0]), replacement.Substring(1));
                }
                return replacement;
            }
            return word;
        }

        public void LoadDictionary(string path, Dictionary<string, string> dictionary)
        {
            LoadDictionaryFromUTF8(path, dictionary, false);
        }

        /// <summary>
        /// reverseEntries swaps the two columns, so the file's second field becomes the key.
        /// </summary>
        public void LoadDictionary(string path, Dictionary<string, string> dictionary, bool reverseEntries)
        {
            LoadDictionaryFromUTF8(path, dictionary, reverseEntries);
        }

        /// <summary>
        /// Reads a UTF-8 text file of tab-separated lines into dictionary. Empty lines and lines
        /// starting with '#' are skipped, fields after the second are ignored, and a missing second
        /// field gives the value "x".
        /// </summary>
        public void LoadDictionaryFromUTF8(string path, Dictionary<string, string> dictionary, bool reverseEntries)
        {
            StreamReader sr = File.OpenText(path);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                string[] contents = line.Split(new char[] { '\t' });
                string key;
                string value;
                // Reverse mode reads the key from the second field, so each non-comment line then
                // needs at least two fields or the indexing throws.
                if (reverseEntries)
                {
                    key = contents[1];
                    value = contents[0];
                }
                else
                {
                    key = contents[0];
                    value = contents.Length > 1 ? contents[1] : "x";
                }
                // The first value for a key wins, whether it came from earlier in the file or was
                // already in the table; later duplicates are dropped instead of throwing as Add
                // would.
                if (!dictionary.ContainsKey(key))
                {
                    if (contents.Length == 1)
                    {
                        dictionary.Add(key, "x");
                    }
                    else
                    {
                        dictionary.Add(key, value);
                    }
                }
            }
            sr.Close();
        }

        /// <summary>
        /// Same create-or-merge pattern; the English built-ins map a few British spellings to
        /// American ones, looked up by ReplaceWord in lower case.
        /// </summary>
        public void PrepareWordReplacementDictionary(string path, bool replaceExistingDictionary)
        {
            if (this.WordReplacementDictionary == null || replaceExistingDictionary || path == null)
            {
                this.WordReplacementDictionary = new Dictionary<string, string>();
            }
            if (path != null)
            {
                LoadDictionary(path, this.WordReplacementDictionary);
            }
            else
            {
                if (this.Language.StartsWith("en"))
                {
                    this.WordReplacementDictionary.Add("colour", "color");
                    this.WordReplacementDictionary.Add("colours", "colors");
                    this.WordReplacementDictionary.Add("grey", "gray");
                    this.WordReplacementDictionary.Add("aluminium", "aluminum");
                }
            }
        }

        /// <summary>
        /// Unlike the other tables, the built-in letters are always added to a new table, even after
        /// a file has been loaded into it. Add throws on a duplicate key, so a loaded file must not
        /// contain any of these letters.
        /// </summary>
        public void PrepareLetterDictionary(string path, bool replaceExistingDictionary)
        {
            if (this.LetterDictionary == null || replaceExistingDictionary || path == null)
            {
                this.LetterDictionary = new Dictionary<string, string>();
            }
            else
            {
                // Only case that keeps the existing table: the file is merged in, keys already
                // present keep their values, and the built-in letters are not added.
                LoadDictionary(path, this.LetterDictionary);
                return;
            }
            if (path != null)
            {
                LoadDictionary(path, this.LetterDictionary);
            }
            // Built-in letters: ASCII a-z and A-Z, then a fixed set of accented Latin letters and
            // ligatures; only the key matters to IsLetter.
            for (char letter = 'a'; letter <= 'z'; letter++)
            {
                this.LetterDictionary.Add(new string(letter, 1), "y");
            }
            for (char letter = 'A'; letter <= 'Z'; letter++)
            {
                this.LetterDictionary.Add(new string(letter, 1), "y");
            }

            this.LetterDictionary.Add("ñ", "y");
            this.LetterDictionary.Add("Ñ", "y");
            this.LetterDictionary.Add("ç", "y");
            this.LetterDictionary.Add("Ç", "y");

            this.LetterDictionary.Add("á", "y");
            this.LetterDictionary.Add("é", "y");
            this.LetterDictionary.Add("í", "y");
            this.LetterDictionary.Add("ó", "y");
            this.LetterDictionary.Add("ú", "y");
            this.LetterDictionary.Add("Á", "y");
            this.LetterDictionary.Add("É", "y");
            this.LetterDictionary.Add("Í", "y");
            this.LetterDictionary.Add("Ó", "y");
            this.LetterDictionary.Add("Ú", "y");

            this.LetterDictionary.Add("à", "y");
            this.LetterDictionary.Add("è", "y");
            this.LetterDictionary.Add("ì", "y");
            this.LetterDictionary.Add("ò", "y");
            this.LetterDictionary.Add("ù", "y");
            this.LetterDictionary.Add("À", "y");
            this.LetterDictionary.Add("È", "y");
            this.LetterDictionary.Add("Ì", "y");
            this.LetterDictionary.Add("Ò", "y");
            this.LetterDictionary.Add("Ù", "y");


            this.LetterDictionary.Add("â", "y");
            this.LetterDictionary.Add("ê", "y");
            this.LetterDictionary.Add("î", "y");
            this.LetterDictionary.Add("ô", "y");
            this.LetterDictionary.Add("û", "y");
            this.LetterDictionary.Add("Â", "y");
            this.LetterDictionary.Add("Ê", "y");
            this.LetterDictionary.Add("Î", "y");
            this.LetterDictionary.Add("Ô", "y");
            this.LetterDictionary.Add("Û", "y");

            this.LetterDictionary.Add("ä", "y");
            this.LetterDictionary.Add("ë", "y");
            this.LetterDictionary.Add("ï", "y");
            this.LetterDictionary.Add("ö", "y");
            this.LetterDictionary.Add("ü", "y");
            this.LetterDictionary.Add("ÿ", "y");
            this.LetterDictionary.Add("Ä", "y");
            this.LetterDictionary.Add("Ë", "y");
            this.LetterDictionary.Add("Ï", "y");
            this.LetterDictionary.Add("Ö", "y");
            this.LetterDictionary.Add("Ü", "y");
            this.LetterDictionary.Add("Ÿ", "y");

            this.LetterDictionary.Add("ß", "y");
            this.LetterDictionary.Add("æ", "y");
            this.LetterDictionary.Add("Æ", "y");
            this.LetterDictionary.Add("œ", "y");
            this.LetterDictionary.Add("Œ", "y");
        }

        /// <summary>
        /// Same create-or-merge pattern; built-in lists exist for en and de only, and other
        /// languages get an empty table.
        /// </summary>
        public void PrepareAbbreviationDictionary(string path, bool replaceExistingDictionary)
        {
            if (this.AbbreviationDictionary == null || replaceExistingDictionary || path == null)
            {
                this.AbbreviationDictionary = new Dictionary<string, string>();
            }
            if (path != null)
            {
                LoadDictionary(path, this.AbbreviationDictionary);
            }
            else
            {
                // English list: common titles and street or company abbreviations, plus every
                // capital followed by a period, so initials like "J." stay whole mid-text.
                if (this.Language.StartsWith("en"))
                {
                    this.AbbreviationDictionary.Add("Mr.", "x");
                    this.AbbreviationDictionary.Add("Mrs.", "x");
                    this.AbbreviationDictionary.Add("Ms.", "x");
                    this.AbbreviationDictionary.Add("St.", "x");
                    this.AbbreviationDictionary.Add("Rd.", "x");
                    this.AbbreviationDictionary.Add("Ave.", "x");
                    this.AbbreviationDictionary.Add("i.e.", "x");
                    this.AbbreviationDictionary.Add("e.g.", "x");
                    this.AbbreviationDictionary.Add("Co.", "x");
                    this.AbbreviationDictionary.Add("Jr.", "x");
                    this.AbbreviationDictionary.Add("etc.", "x");
                    this.AbbreviationDictionary.Add("A.", "x");
                    this.AbbreviationDictionary.Add("B.", "x");
                    this.AbbreviationDictionary.Add("C.", "x");
                    this.AbbreviationDictionary.Add("D.", "x");
                    this.AbbreviationDictionary.Add("E.", "x");
                    this.AbbreviationDictionary.Add("F.", "x");
                    this.AbbreviationDictionary.Add("G.", "x");
                    this.AbbreviationDictionary.Add("H.", "x");
                    this.AbbreviationDictionary.Add("I.", "x");
                    this.AbbreviationDictionary.Add("J.", "x");
                    this.AbbreviationDictionary.Add("K.", "x");
                    this.AbbreviationDictionary.Add("L.", "x");
                    this.AbbreviationDictionary.Add("M.", "x");
                    this.AbbreviationDictionary.Add("N.", "x");
                    this.AbbreviationDictionary.Add("O.", "x");
                    this.AbbreviationDictionary.Add("P.", "x");
                    this.AbbreviationDictionary.Add("Q.", "x");
                    this.AbbreviationDictionary.Add("R.", "x");
                    this.AbbreviationDictionary.Add("S.", "x");
                    this.AbbreviationDictionary.Add("T.", "x");
                    this.AbbreviationDictionary.Add("U.", "x");
                    this.AbbreviationDictionary.Add("V.", "x");
                    this.AbbreviationDictionary.Add("W.", "x");
                    this.AbbreviationDictionary.Add("X.", "x");
                    this.AbbreviationDictionary.Add("Y.", "x");
                    this.AbbreviationDictionary.Add("Z.", "x");

                }
                else if (this.Language.StartsWith("de"))
                {
                    //Abkuerzungs-Woerterbuch
                    this.AbbreviationDictionary.Add("Mrd.", "x");
                    // Keys match exactly and case-sensitively, so both "Jr." and "jr." appear;
                    // entries that are whole words with a period, such as "schön.", keep that
                    // token whole when it is not terminal.
                    this.AbbreviationDictionary.Add("St.", "x");
                    this.AbbreviationDictionary.Add("Dr.", "x");
                    this.AbbreviationDictionary.Add("Co.", "x");
                    this.AbbreviationDictionary.Add("bzw.", "x");
                    this.AbbreviationDictionary.Add("Nr.", "x");
                    this.AbbreviationDictionary.Add("Str.", "x");
                    this.AbbreviationDictionary.Add("Kl.", "x");
                    this.AbbreviationDictionary.Add("z.B.", "x");
                    this.AbbreviationDictionary.Add("Mr.", "x");
                    this.AbbreviationDictionary.Add("vgl.", "x");
                    this.AbbreviationDictionary.Add("Ltd.", "x");
                    this.AbbreviationDictionary.Add("Sch.", "x");
                    this.AbbreviationDictionary.Add("Fr.", "x");
                    this.AbbreviationDictionary.Add("Mrs.", "x");
                    this.AbbreviationDictionary.Add("Chr.", "x");
                    this.AbbreviationDictionary.Add("K.o.", "x");
                    this.AbbreviationDictionary.Add("Hrsg.", "x");
                    this.AbbreviationDictionary.Add("jr.", "x");
                    this.AbbreviationDictionary.Add("Spvgg.", "x");
                    this.AbbreviationDictionary.Add("d.h.", "x");
                    this.AbbreviationDictionary.Add("Bd.", "x");
                    this.AbbreviationDictionary.Add("Jr.", "x");
                    this.AbbreviationDictionary.Add("rd.", "x");
                    this.AbbreviationDictionary.Add("ff.", "x");
                    this.AbbreviationDictionary.Add("A.M.", "x");
                    this.AbbreviationDictionary.Add("S.A.", "x");
                    this.AbbreviationDictionary.Add("schön.", "x");
                    this.AbbreviationDictionary.Add("km/h.", "x");
                    this.AbbreviationDictionary.Add("L.A.", "x");
                    this.AbbreviationDictionary.Add("wg.", "x");
                    this.AbbreviationDictionary.Add("Hg.", "x");
                    this.AbbreviationDictionary.Add("Pkw.", "x");
                    this.AbbreviationDictionary.Add("läßt.", "x");
                    this.AbbreviationDictionary.Add("SPD.", "x");
                    this.AbbreviationDictionary.Add("DM.", "x");
                    this.AbbreviationDictionary.Add("Glück.", "x");
                    this.AbbreviationDictionary.Add("GmbH.", "x");
                    this.AbbreviationDictionary.Add("spät.", "x");
                    this.AbbreviationDictionary.Add("Bf.", "x");
                    this.AbbreviationDictionary.Add("n.V.", "x");
                    this.AbbreviationDictionary.Add("B.Z.", "x");
                    this.AbbreviationDictionary.Add("hält.", "x");
                    this.AbbreviationDictionary.Add("führt.", "x");
                    this.AbbreviationDictionary.Add("Lkw.", "x");
                    this.AbbreviationDictionary.Add("D.C.", "x");
                    this.AbbreviationDictionary.Add("mbH.", "x");
                    this.AbbreviationDictionary.Add("Süd.", "x");
                    this.AbbreviationDictionary.Add("FDP.", "x");
                    this.AbbreviationDictionary.Add("J.P.", "x");
                    this.AbbreviationDictionary.Add("M.M.", "x");
                    this.AbbreviationDictionary.Add("Vj.", "x");
                    this.AbbreviationDictionary.Add("WM.", "x");
                    this.AbbreviationDictionary.Add("DDR.", "x");
                    this.AbbreviationDictionary.Add("E.T.", "x");
                    this.AbbreviationDictionary.Add("ggf.", "x");
                    this.AbbreviationDictionary.Add("Ms.", "x");
                    this.AbbreviationDictionary.Add("P.S.", "x");
                    this.AbbreviationDictionary.Add("Sbd.", "x");
                    this.AbbreviationDictionary.Add("tägl.", "x");
                    this.AbbreviationDictionary.Add("U.S.", "x");
                    this.AbbreviationDictionary.Add("v.l.", "x");
                    this.AbbreviationDictionary.Add("wächst.", "x");
                    this.AbbreviationDictionary.Add("Ch.", "x");
                    this.AbbreviationDictionary.Add("dt.", "x");
                    this.AbbreviationDictionary.Add("Hl.", "x");
                    this.AbbreviationDictionary.Add("Th.", "x");
                    this.AbbreviationDictionary.Add("Tür.", "x");
                    this.AbbreviationDictionary.Add("Jg.", "x");
                    this.AbbreviationDictionary.Add("lässt.", "x");
                    this.AbbreviationDictionary.Add("C.H.", "x");
                    this.AbbreviationDictionary.Add("Jh.", "x");
                    this.AbbreviationDictionary.Add("km.", "x");
                    this.AbbreviationDictionary.Add("n-tv.", "x");
                    this.AbbreviationDictionary.Add("PDS.", "x");
                    this.AbbreviationDictionary.Add("B.V.", "x");
                    this.AbbreviationDictionary.Add("Gr.", "x");
                    this.AbbreviationDictionary.Add("Köln.", "x");
                    this.AbbreviationDictionary.Add("d.R.", "x");
                    this.AbbreviationDictionary.Add("H.O.T.", "x");
                    this.AbbreviationDictionary.Add("Hm.", "x");
                    this.AbbreviationDictionary.Add("plc.", "x");
                    this.AbbreviationDictionary.Add("fährt.", "x");
                    this.AbbreviationDictionary.Add("O.J.", "x");
                    this.AbbreviationDictionary.Add("Std.", "x");
                    this.AbbreviationDictionary.Add("trägt.", "x");
                    this.AbbreviationDictionary.Add("XV.", "x");
                    this.AbbreviationDictionary.Add("zzgl.", "x");
                    this.AbbreviationDictionary.Add("fühlt.", "x");
                    this.AbbreviationDictionary.Add("J.R.", "x");
                    this.AbbreviationDictionary.Add("O.k.", "x");
                    this.AbbreviationDictionary.Add("Plc.", "x");
                    this.AbbreviationDictionary.Add("z.T.", "x");
                    this.AbbreviationDictionary.Add("zählt.", "x");
                    this.AbbreviationDictionary.Add("N.V.", "x");
                    this.AbbreviationDictionary.Add("qm.", "x");
                    this.AbbreviationDictionary.Add("S.p.A.", "x");
                    this.AbbreviationDictionary.Add("tgl.", "x");
                    this.AbbreviationDictionary.Add("F.A.Z.", "x");
                    this.AbbreviationDictionary.Add("hrsg.", "x");
                    this.AbbreviationDictionary.Add("kl.", "x");
                    this.AbbreviationDictionary.Add("Zt.", "x");
                    this.AbbreviationDictionary.Add("hängt.", "x");
                    this.AbbreviationDictionary.Add("hl.", "x");
                    this.AbbreviationDictionary.Add("kg.", "x");
                    this.AbbreviationDictionary.Add("Z.B.", "x");
                    this.AbbreviationDictionary.Add("ddp.", "x");
                    this.AbbreviationDictionary.Add("fällt.", "x");
                    this.AbbreviationDictionary.Add("Ffm.", "x");
                    this.AbbreviationDictionary.Add("Müll.", "x");
                    this.AbbreviationDictionary.Add("n.P.", "x");
                    this.AbbreviationDictionary.Add("NRW.", "x");
                    this.AbbreviationDictionary.Add("O.K.", "x");
                    this.AbbreviationDictionary.Add("Pf.", "x");
                    this.AbbreviationDictionary.Add("Pkt.", "x");
                    this.AbbreviationDictionary.Add("R.E.M.", "x");
                    this.AbbreviationDictionary.Add("RTL.", "x");
                    this.AbbreviationDictionary.Add("Spfr.", "x");
                    this.AbbreviationDictionary.Add("Sr.", "x");
                    this.AbbreviationDictionary.Add("TV.", "x");
                    this.AbbreviationDictionary.Add("VfB.", "x");
                    this.AbbreviationDictionary.Add("Vgl.", "x");
                    this.AbbreviationDictionary.Add("ws.", "x");
                    this.AbbreviationDictionary.Add("A.S.", "x");
                    this.AbbreviationDictionary.Add("BGB.", "x");
                    this.AbbreviationDictionary.Add("Bhf.", "x");
                    this.AbbreviationDictionary.Add("früh.", "x");
                    this.AbbreviationDictionary.Add("grün.", "x");
                    this.AbbreviationDictionary.Add("H.C.", "x");
                    this.AbbreviationDictionary.Add("HSV.", "x");
                    this.AbbreviationDictionary.Add("J.M.", "x");
                    this.AbbreviationDictionary.Add("Sp.", "x");
                    this.AbbreviationDictionary.Add("Stück.", "x");
                    this.AbbreviationDictionary.Add("SZ.", "x");
                    this.AbbreviationDictionary.Add("v.Chr.", "x");
                }
            }
        }

        /// <summary>
        /// Same create-or-merge pattern; the built-in list maps accented and special Latin letters
        /// to plain ASCII, using two letters for ligatures and 'ß' ("æ" to "ae", "ß" to "ss").
        /// </summary>
        public void PrepareAccentReplacementDictionary(string path, bool replaceExistingDictionary)
        {
            if (this.AccentReplacementDictionary == null || replaceExistingDictionary || path == null)
            {
                this.AccentReplacementDictionary = new Dictionary<string, string>();
            }
            if (path != null)
            {
                LoadDictionary(path, this.AccentReplacementDictionary);
            }
            else
            {
                this.AccentReplacementDictionary.Add("á", "a");
                this.AccentReplacementDictionary.Add("à", "a");
                this.AccentReplacementDictionary.Add("â", "a");
                this.AccentReplacementDictionary.Add("ä", "a");
                this.AccentReplacementDictionary.Add("å", "a");
                this.AccentReplacementDictionary.Add("ã", "a");
                this.AccentReplacementDictionary.Add("ą", "a");
                this.AccentReplacementDictionary.Add("Á", "A");
                this.AccentReplacementDictionary.Add("À", "A");
                this.AccentReplacementDictionary.Add("Â", "A");
                this.AccentReplacementDictionary.Add("Ä", "A");
                this.AccentReplacementDictionary.Add("Å", "A");
                this.AccentReplacementDictionary.Add("Ã", "A");
                this.AccentReplacementDictionary.Add("Ą", "A");
                this.AccentReplacementDictionary.Add("æ", "ae");
                this.AccentReplacementDictionary.Add("ǽ", "ae");
                this.AccentReplacementDictionary.Add("Æ", "AE");
                this.AccentReplacementDictionary.Add("Ǽ", "AE");
                this.AccentReplacementDictionary.Add("ç", "c");
                this.AccentReplacementDictionary.Add("ć", "c");
                this.AccentReplacementDictionary.Add("Ç", "C");
                this.AccentReplacementDictionary.Add("Ć", "C");
                this.AccentReplacementDictionary.Add("é", "e");
                this.AccentReplacementDictionary.Add("è", "e");
                this.AccentReplacementDictionary.Add("ê", "e");
                this.AccentReplacementDictionary.Add("ë", "e");
                this.AccentReplacementDictionary.Add("ę", "e");
                this.AccentReplacementDictionary.Add("É", "E");
                this.AccentReplacementDictionary.Add("È", "E");
                this.AccentReplacementDictionary.Add("Ê", "E");
                this.AccentReplacementDictionary.Add("Ë", "E");
                this.AccentReplacementDictionary.Add("Ę", "E");
                this.AccentReplacementDictionary.Add("ì", "i");
                this.AccentReplacementDictionary.Add("í", "i");
                this.AccentReplacementDictionary.Add("î", "i");
                this.AccentReplacementDictionary.Add("ï", "i");
                this.AccentReplacementDictionary.Add("Í", "I");
                this.AccentReplacementDictionary.Add("Ì", "I");
                this.AccentReplacementDictionary.Add("Î", "I");
                this.AccentReplacementDictionary.Add("Ï", "I");
                this.AccentReplacementDictionary.Add("ł", "l");
                this.AccentReplacementDictionary.Add("Ł", "L");
                this.AccentReplacementDictionary.Add("ñ", "n");
                this.AccentReplacementDictionary.Add("ń", "n");
                this.AccentReplacementDictionary.Add("Ñ", "N");
                this.AccentReplacementDictionary.Add("Ń", "N");
                this.AccentReplacementDictionary.Add("ó", "o");
                this.AccentReplacementDictionary.Add("ò", "o");
                this.AccentReplacementDictionary.Add("ô", "o");
                this.AccentReplacementDictionary.Add("ö", "o");
                this.AccentReplacementDictionary.Add("õ", "o");
                this.AccentReplacementDictionary.Add("ø", "o");
                this.AccentReplacementDictionary.Add("Ó", "O");
                this.AccentReplacementDictionary.Add("Ò", "O");
                this.AccentReplacementDictionary.Add("Ô", "O");
                this.AccentReplacementDictionary.Add("Ö", "O");
                this.AccentReplacementDictionary.Add("Õ", "O");
                this.AccentReplacementDictionary.Add("Ø", "O");
                this.AccentReplacementDictionary.Add("œ", "oe");
                this.AccentReplacementDictionary.Add("Œ", "OE");
                this.AccentReplacementDictionary.Add("ś", "s");
                this.AccentReplacementDictionary.Add("š", "s");
                this.AccentReplacementDictionary.Add("Ś", "S");
                this.AccentReplacementDictionary.Add("Š", "S");
                this.AccentReplacementDictionary.Add("ß", "ss");
                this.AccentReplacementDictionary.Add("ú", "u");
                this.AccentReplacementDictionary.Add("ù", "u");
                this.AccentReplacementDictionary.Add("û", "u");
                this.AccentReplacementDictionary.Add("ü", "u");
                this.AccentReplacementDictionary.Add("Ú", "U");
                this.AccentReplacementDictionary.Add("Ù", "U");
                this.AccentReplacementDictionary.Add("Û", "U");
                this.AccentReplacementDictionary.Add("Ü", "U");
                this.AccentReplacementDictionary.Add("ý", "y");
                this.AccentReplacementDictionary.Add("ÿ", "y");
                this.AccentReplacementDictionary.Add("Ý", "Y");
                this.AccentReplacementDictionary.Add("Ÿ", "Y");
                this.AccentReplacementDictionary.Add("ź", "z");
                this.AccentReplacementDictionary.Add("ż", "z");
                this.AccentReplacementDictionary.Add("ž", "z");
                this.AccentReplacementDictionary.Add("Ź", "Z");
                this.AccentReplacementDictionary.Add("Ż", "Z");
                this.AccentReplacementDictionary.Add("Ž", "Z");
                this.AccentReplacementDictionary.Add("ð", "d");
                this.AccentReplacementDictionary.Add("Ð", "D");
                this.AccentReplacementDictionary.Add("þ", "p");
                this.AccentReplacementDictionary.Add("Þ", "P");
            }
        }

        /// <summary>
        /// Same create-or-merge pattern; with a path only the file's entries are used.
        /// </summary>
        public void PrepareUnicodeNormalizationDictionary(string path, bool replaceExistingDictionary)
        {
            if (this.UnicodeNormalizationDictionary == null || replaceExistingDictionary || path == null)
            {
                this.UnicodeNormalizationDictionary = new Dictionary<string, string>();
            }
            if (path != null)
            {
                LoadDictionary(path, this.UnicodeNormalizationDictionary);
                return;
            }
            // Built-in map: ligatures to letter pairs, dashes and minus to '-' or a spaced " - ",
            // soft hyphen removed, no-break space to a space, curly and low quotes to ASCII quote
            // characters, single guillemets to '<' and '>', double ones to "<<" and ">>" (which
            // ParseEntry treats as single tokens), and '…' to "...". The en dash gets no spaces,
            // so "1–2" stays one piece "1-2".
            this.UnicodeNormalizationDictionary.Add("æ", "ae");
            // Accented ligatures keep the accent on the first letter ("áe"); CollapseAccents, when
            // enabled, later reduces it to "ae".
            this.UnicodeNormalizationDictionary.Add("ǽ", "áe");
            this.UnicodeNormalizationDictionary.Add("Æ", "AE");
            this.UnicodeNormalizationDictionary.Add("Ǽ", "ÁE");
            this.UnicodeNormalizationDictionary.Add("œ", "oe");
            this.UnicodeNormalizationDictionary.Add("Œ", "OE");
            this.UnicodeNormalizationDictionary.Add("ﬁ", "fi");
            this.UnicodeNormalizationDictionary.Add("ﬂ", "fl");
            this.UnicodeNormalizationDictionary.Add("–", "-");
            this.UnicodeNormalizationDictionary.Add("—", " - ");
            this.UnicodeNormalizationDictionary.Add(new string('−', 1), " - ");
            this.UnicodeNormalizationDictionary.Add(new string('\u00AD', 1), "");  // soft hyphen
            this.UnicodeNormalizationDictionary.Add(new string('\u00A0', 1), " ");  // non-breaking space
            this.UnicodeNormalizationDictionary.Add("‘", "`");
            this.UnicodeNormalizationDictionary.Add(new string('‚', 1), "`");
            this.UnicodeNormalizationDictionary.Add("’", "'");
            this.UnicodeNormalizationDictionary.Add("“", "\"");
            this.UnicodeNormalizationDictionary.Add("”", "\"");
            this.UnicodeNormalizationDictionary.Add(new string('„', 1), "\"");
            this.UnicodeNormalizationDictionary.Add("‹", "<");
            this.UnicodeNormalizationDictionary.Add("›", ">");
            this.UnicodeNormalizationDictionary.Add("«", "<<");
            this.UnicodeNormalizationDictionary.Add("»", ">>");
            this.UnicodeNormalizationDictionary.Add("…", "...");
        }

        /// <summary>
        /// Same create-or-merge pattern as the unicode table; the built-in list covers names for
        /// quotes, dashes, spaces, symbols and Latin-1 letters, and replacements may be non-ASCII,
        /// which NormalizeUnicode and CollapseAccents handle later in CleanText.
        /// </summary>
        public void PrepareEntityReferenceDictionary(string path, bool replaceExistingDictionary)
        {
            if (this.EntityReferenceDictionary == null || replaceExistingDictionary || path == null)
            {
                this.EntityReferenceDictionary = new Dictionary<string, string>();
            }
            if (path != null)
            {
                LoadDictionary(path, this.EntityReferenceDictionary);
                return;
            }
            // "amp" yields a bare '&', the case that makes ReplaceEntityReferencesRecursively run
            // another pass.
            this.EntityReferenceDictionary.Add("amp", "&");
            this.EntityReferenceDictionary.Add("lt", "<");
            this.EntityReferenceDictionary.Add("gt", ">");
            this.EntityReferenceDictionary.Add("quot", "\"");
            this.EntityReferenceDictionary.Add("bquo", "“");
            this.EntityReferenceDictionary.Add("equo", "”");
            this.EntityReferenceDictionary.Add("lsquo", "‘");
            this.EntityReferenceDictionary.Add("rsquo", "’");
            this.EntityReferenceDictionary.Add("lsqb", "[");
            this.EntityReferenceDictionary.Add("rsqb", "]");

            this.EntityReferenceDictionary.Add("ndash", "–");
            this.EntityReferenceDictionary.Add("mdash", "—");

            this.EntityReferenceDictionary.Add("nbsp", " ");
            this.EntityReferenceDictionary.Add("tilde", "~");

            this.EntityReferenceDictionary.Add("lsaquo", "‹");
            this.EntityReferenceDictionary.Add("rsaquo", "›");
            this.EntityReferenceDictionary.Add("laquo", "«");
            this.EntityReferenceDictionary.Add("raquo", "»");
            this.EntityReferenceDictionary.Add("middot", "·");
            this.EntityReferenceDictionary.Add("bull", "•");
            this.EntityReferenceDictionary.Add("times", "×");
            this.EntityReferenceDictionary.Add("divide", "÷");
            this.EntityReferenceDictionary.Add("plusmn", "±");
            this.EntityReferenceDictionary.Add("percnt", "%");
            this.EntityReferenceDictionary.Add("deg", "°");
            this.EntityReferenceDictionary.Add("frac", "/");
            this.EntityReferenceDictionary.Add("frac14", "¼");
            this.EntityReferenceDictionary.Add("frac12", "½");
            this.EntityReferenceDictionary.Add("frac34", "¾");
            this.EntityReferenceDictionary.Add("sup1", "¹");
            this.EntityReferenceDictionary.Add("sup2", "²");
            this.EntityReferenceDictionary.Add("sup3", "³");
            this.EntityReferenceDictionary.Add("sbquo", "‚");
            this.EntityReferenceDictionary.Add("dbquo", "„");
            this.EntityReferenceDictionary.Add("dagger", "†");
            this.EntityReferenceDictionary.Add("Dagger", "‡");
            this.EntityReferenceDictionary.Add("micro", "µ");
            this.EntityReferenceDictionary.Add("hellip", "…");
            this.EntityReferenceDictionary.Add("iexcl", "¡");
            this.EntityReferenceDictionary.Add("iquest", "¿");
            this.EntityReferenceDictionary.Add("cent", "¢");
            this.EntityReferenceDictionary.Add("dollar", "$");
            this.EntityReferenceDictionary.Add("pound", "£");
            this.EntityReferenceDictionary.Add("curren", "¤");
            this.EntityReferenceDictionary.Add("yen", "¥");
            this.EntityReferenceDictionary.Add("euro", "€");
            this.EntityReferenceDictionary.Add("para", "¶");
            this.EntityReferenceDictionary.Add("sect", "§");

            // includes latin-1 (iso 8859-1)
            this.EntityReferenceDictionary.Add("agrave", "à");
            this.EntityReferenceDictionary.Add("aacute", "á");
            this.EntityReferenceDictionary.Add("acirc", "â");
            this.EntityReferenceDictionary.Add("atilde", "ã");
            this.EntityReferenceDictionary.Add("auml", "ä");
            this.EntityReferenceDictionary.Add("aring", "å");
            this.EntityReferenceDictionary.Add("Agrave", "À");
            this.EntityReferenceDictionary.Add("Aacute", "Á");
            this.EntityReferenceDictionary.Add("Acirc", "Â");
            this.EntityReferenceDictionary.Add("Atilde", "Ã");
            this.EntityReferenceDictionary.Add("Auml", "Ä");
            this.EntityReferenceDictionary.Add("Aring", "Å");
            this.EntityReferenceDictionary.Add("aelig", "æ");
            this.EntityReferenceDictionary.Add("AElig", "Æ");
            this.EntityReferenceDictionary.Add("ccedil", "ç");
            this.EntityReferenceDictionary.Add("Ccedil", "Ç");
            this.EntityReferenceDictionary.Add("egrave", "è");
            this.EntityReferenceDictionary.Add("eacute", "é");
            this.EntityReferenceDictionary.Add("ecirc", "ê");
            this.EntityReferenceDictionary.Add("euml", "ë");
            this.EntityReferenceDictionary.Add("Egrave", "È");
            this.EntityReferenceDictionary.Add("Eacute", "É");
            this.EntityReferenceDictionary.Add("Ecirc", "Ê");
            this.EntityReferenceDictionary.Add("Euml", "Ë");
            this.EntityReferenceDictionary.Add("igrave", "ì");
            this.EntityReferenceDictionary.Add("iacute", "í");
            this.EntityReferenceDictionary.Add("icirc", "î");
            this.EntityReferenceDictionary.Add("iuml", "ï");
            this.EntityReferenceDictionary.Add("Igrave", "Ì");
            this.EntityReferenceDictionary.Add("Iacute", "Í");
            this.EntityReferenceDictionary.Add("Icirc", "Î");
            this.EntityReferenceDictionary.Add("Iuml", "Ï");
            this.EntityReferenceDictionary.Add("eth", "ð");
            this.EntityReferenceDictionary.Add("ETH", "Ð");
            this.EntityReferenceDictionary.Add("ntilde", "ñ");
            this.EntityReferenceDictionary.Add("Ntilde", "Ñ");
            this.EntityReferenceDictionary.Add("ograve", "ò");
            this.EntityReferenceDictionary.Add("oacute", "ó");
            this.EntityReferenceDictionary.Add("ocirc", "ô");
            this.EntityReferenceDictionary.Add("otilde", "õ");
            this.EntityReferenceDictionary.Add("ouml", "ö");
            this.EntityReferenceDictionary.Add("oslash", "ø");
            this.EntityReferenceDictionary.Add("Ograve", "Ò");
            this.EntityReferenceDictionary.Add("Oacute", "Ó");
            this.EntityReferenceDictionary.Add("Ocirc", "Ô");
            this.EntityReferenceDictionary.Add("Otilde", "Õ");
            this.EntityReferenceDictionary.Add("Ouml", "Ö");
            this.EntityReferenceDictionary.Add("Oslash", "Ø");
            this.EntityReferenceDictionary.Add("szlig", "ß");
            this.EntityReferenceDictionary.Add("ugrave", "ù");
            this.EntityReferenceDictionary.Add("uacute", "ú");
            this.EntityReferenceDictionary.Add("ucirc", "û");
            this.EntityReferenceDictionary.Add("uuml", "ü");
            this.EntityReferenceDictionary.Add("Ugrave", "Ù ");
            this.EntityReferenceDictionary.Add("Uacute", "Ú");
            this.EntityReferenceDictionary.Add("Ucirc", "Û");
            this.EntityReferenceDictionary.Add("Uuml", "Ü");
            this.EntityReferenceDictionary.Add("yacute", "ý");
            this.EntityReferenceDictionary.Add("yuml", "ÿ");
            this.EntityReferenceDictionary.Add("Yacute", "Ý");
            this.EntityReferenceDictionary.Add("Yuml", "Ÿ");
            this.EntityReferenceDictionary.Add("thorn", "þ");
            this.EntityReferenceDictionary.Add("THORN", "Þ");
        }
    }
}
