/*
 * Simulates typing a tokenized text on a chosen keyboard layout and measures how many keystrokes
 * word prediction saves. Text reaches EntryList from raw text through the shared Parser, from a
 * one-token-per-line .wdl file, or as a fixed sample sentence. ComputeKeystrokeSavings walks that
 * list twice through ComputeKeystrokeCount: once typing every character, and once asking
 * BaselinePrediction before each character whether the whole word is offered. Each character's
 * cost comes from GetKeystrokeCount, which looks the character up in a table that the KeyboardType
 * setter rebuilds and then adjusts for auto-shift and IgnoreCapitalization. Results stay in the
 * count and savings properties, and ShowResults can print them with an optional annotated trace
 * from DiagnosticText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace PelteMex.Prediction
{
   public class Emulator
   {
      #region Public Event Handlers
      #endregion

      #region Public Data Members

      /// <summary>
      /// When true, each punctuation token is followed by a space the keyboard inserts, so no space
      /// keystroke is charged before the next word, and trailing spaces in the context are trimmed
      /// before the mark is appended.
      /// </summary>
      public bool
         UseAutospace { get; set; }

      /// <summary>
      /// When true, the first character of each context, and of each word after '.', '?' or '!', is
      /// priced with auto-shift on, which makes capitals cheaper and lowercase letters dearer.
      /// </summary>
      public bool
         UseAutocap { get; set; }

      /// <summary>
      /// Makes keystroke costs ignore the shift state, and makes ComputeKeystrokeCount match
      /// predictions case-insensitively.
      /// </summary>
      public bool
         IgnoreCapitalization { get; set; }

      /// <summary>
      /// Tokens typed in order: words, single punctuation marks, and marker tokens longer than ten
      /// characters that start with "@@@@@", which reset the typing state for a new context.
      /// </summary>
      public List<string>
         EntryList { get; set; }

      /// <summary>
      /// Supplies the prediction lists that CheckPredictionList searches; LoadNewPredictions
      /// replaces it.
      /// </summary>
      public PredictBoss
         BaselinePrediction { get; set; }

      /// <summary>
      /// Annotated trace of both counting passes. ComputeKeystrokeSavings(bool) recreates it, and
      /// it is null until that runs or it is assigned, so ComputeKeystrokeCount with diagnostics on
      /// needs it set first.
      /// </summary>
      public StringBuilder
         DiagnosticText { get; set; }

      public int
         BaselineKeystrokeCount { get; set; }

      public int
         AugmentedKeystrokeCount { get; set; }

      /// <summary>
      /// Percentage of baseline keystrokes saved by prediction, or the mean over files after
      /// EvaluateTextFromFiles.
      /// </summary>
      public double
         KeystrokeSavings { get; set; }

      /// <summary>
      /// Reading returns the stored layout; assigning stores the value and rebuilds the
      /// character-cost table through PrepareCharacterDictionary.
      /// </summary>
      public KeyboardTypeEnum
         KeyboardType { 
            get {
               return (_keyboardType);
            }
            set {
               PrepareCharacterDictionary(value);
            }
         }

      public KeyboardLanguageEnum
         KeyboardLanguage {
            get {
               // Derives the language from the lowercased enum name. For example, QwertyGerman
               // becomes "qwertygerman", which contains "german"; names holding none of the three
               // languages, such as Qwerty or Simple, fall back to English.
               string s = KeyboardType.ToString().ToLower();
               if (s.Contains("german")) {
                  return (KeyboardLanguageEnum.German);
               }
               if (s.Contains("french")) {
                  return (KeyboardLanguageEnum.French);
               }
               if (s.Contains("spanish")) {
                  return (KeyboardLanguageEnum.Spanish);
               }
               return (KeyboardLanguageEnum.English);
            }
         }
      #endregion

      #region Public Methods

      // ********************************************************************
      public Emulator (PredictBoss baselinePrediction)
      {
         BaselinePrediction = baselinePrediction;

         UseAutocap = true;
         UseAutospace = true;
         IgnoreCapitalization = false;

         // Assigning the property rather than the field builds the Qwerty cost table; otherwise
         // _characterDictionary stays null and every character is priced as Shifted.
         KeyboardType = KeyboardTypeEnum.Qwerty;

         // Starts the entry list as a five-token sentence so a count can run before any text is
         // loaded. With these defaults it costs 15 keystrokes: "This" 4 (the auto-shifted capital
         // costs 1), " is" 3, " a" 2, " test" 5 and "." 1.
         InitializeEntryListFromText("No text defined.");

         // Readies the shared parser instance that EvaluateText and EvaluateTextFromFile use to
         // split raw text into tokens.
         Parser.Instance.Initialize();
      }

      // ********************************************************************
      public void LoadNewPredictions (string path)
      {
         // A missing file returns before anything is replaced, so the current BaselinePrediction
         // stays in use.
         if (File.Exists(path) == false) {
            return;
         }

         BaselinePrediction = new PredictBoss();
         BaselinePrediction.InitializeBasicPrediction(path);

         // Length is set before PrepareFinal receives the new lexicon, and then context is
         // switched on and recency off, so every load ends with the same settings whatever the
         // previous object used.
         BaselinePrediction.WordModel.Length = 10;
         BaselinePrediction.WordModel.PrepareFinal(BaselinePrediction.WordLexicon);

         BaselinePrediction.EnableContext(true);
         BaselinePrediction.EnableRecency(false);
      }

      // ********************************************************************
      public double EvaluateTextFromFiles (List<string> pathList)
      {
         double totalSavings = 0;

         List<double> savingsList = new List<double>();

         foreach (string path in pathList) {
            // Diagnostics are off for each file, so DiagnosticText is left as an empty builder.
            EvaluateTextFromFile(path, false);
            savingsList.Add(KeystrokeSavings);
            totalSavings += KeystrokeSavings;
         }

         // Averages the per-file percentages without weighting by length: files saving 20% and 40%
         // give 30% even if one file is far longer. An empty list gives 0/0, which is NaN for a
         // double.
         KeystrokeSavings = totalSavings / pathList.Count;

         return (KeystrokeSavings);
      }

      // ********************************************************************
      public double EvaluateTextFromFile (string path, bool useDiagnostics)
      {
         // The extension test is case-insensitive, so "a.WDL" is read as one token per line; any
         // other file is read whole and tokenized by the parser.
         if (Path.GetExtension(path).ToLower() == ".wdl") {
            InitializeEntryListFromFile(path);
         }
         else {
            string text = File.ReadAllText(path);
            EntryList = Parser.Instance.GetEntryListFromRawText(text, false);
         }
         
         ComputeKeystrokeSavings(useDiagnostics);

         return (KeystrokeSavings);
      }

      // ********************************************************************
      public double EvaluateText (string rawText, bool useDiagnostics)
      {
         EntryList = Parser.Instance.GetEntryListFromRawText(rawText, false);

         ComputeKeystrokeSavings(useDiagnostics);

         return (KeystrokeSavings);
      }

      // ********************************************************************
      public bool CheckPredictionList(string context, string word, bool ignoreCase)
      {
         // Gets the list offered after the given context text and reports whether the target word
         // is in it. string.Compare returns 0 on a match, so "The" matches "the" only when
         // ignoreCase is true.
         List<string> predictionList = BaselinePrediction.GetPredictionList(context);
         bool inList = false;

         foreach (string item in predictionList) {
            if (string.Compare(item, word, ignoreCase) == 0) {
               inList = true;
               break;
            }
         }

         return (inList);
      }

      // ********************************************************************
      public double ComputeKeystrokeSavings()
      {
         // Shorthand that always records the diagnostic trace.
         return(ComputeKeystrokeSavings(true));
      }

      // ********************************************************************
      public void ShowResults (bool useDiagnostics)
      {
         // Prints the baseline count first and the count with prediction second, both under the
         // same label, then the savings to two decimals; DiagnosticText follows only when
         // requested.
         Console.WriteLine("Keystrokes: {0}", BaselineKeystrokeCount);
         Console.WriteLine("Keystrokes: {0}", AugmentedKeystrokeCount);
         Console.WriteLine("Savings: {0:F2}%", KeystrokeSavings);
         if (useDiagnostics) {
            Console.WriteLine("");
            Console.WriteLine(DiagnosticText);
         }
      }

      // ********************************************************************
      public double ComputeKeystrokeSavings(bool useDiagnostics)
      {
         // A fresh builder per call keeps earlier traces out, and it must exist before either pass
         // because ComputeKeystrokeCount appends to it.
         DiagnosticText = new StringBuilder(16535);

         // The baseline pass types every character, and the second pass lets prediction complete
         // words; the separator marks where the second pass begins in the trace.
         BaselineKeystrokeCount = ComputeKeystrokeCount(false, useDiagnostics);

         if (useDiagnostics) {
            DiagnosticText.Append("\r\n*********************************************************************************\r\n\r\n");
         }

         AugmentedKeystrokeCount = ComputeKeystrokeCount(true, useDiagnostics);

         // Multiplying by 100d first makes the division floating point: a baseline of 200 and 150
         // with prediction gives 100 * 50 / 200 = 25. An entry list with nothing to type gives a
         // baseline of 0 and a NaN result.
         KeystrokeSavings = 100d * (BaselineKeystrokeCount - AugmentedKeystrokeCount) / BaselineKeystrokeCount;

         return (KeystrokeSavings);
      }

      //*********************************************************************
      public int ComputeKeystrokeCount (bool usePrediction, bool useDiagnostics)
      {
         // Simulates typing EntryList once and returns the keystrokes spent. sb holds the text
         // typed in the current context and serves as the prediction context; autospaceNeeded says
         // whether the next word must first pay for a space; autoshiftIsActive says whether the
         // next character is auto-capitalized. With usePrediction, the word is looked up before
         // each of its characters, so a word offered after its first letter costs 1 + 1 keystrokes
         // instead of its full length.
         char     ch;
         int      keystrokeCount;
         StringBuilder sb = new StringBuilder(1024 / 2);
         bool     autospaceNeeded = false;
         int      totalKeystrokes = 0;
         bool     autoshiftIsActive = UseAutocap;

         foreach (string word in EntryList) {
            if (word.Length > 10 && word.StartsWith("@@@@@")) { // New context starting
               // A marker resets all three pieces of state, so prediction sees an empty context
               // and the next character is auto-shifted again when UseAutocap is on.
               autoshiftIsActive = UseAutocap;
               autospaceNeeded = false;
               sb = new StringBuilder(1024 / 2);
               continue;
            }

            // A space is charged before every token except the four punctuation marks, which
            // attach to the preceding word without one.
            if (autospaceNeeded) {
               if (word.Length != 1 || (word != "." && word != "?" && word != "!" && word != ",")) {
                  // Autospace needed, so count it, and add it to the content being appended
                  totalKeystrokes++;
                  sb.Append(" ");
                  if (useDiagnostics) {
                     DiagnosticText.Append(" ");
                  }
               }
            }

            // Only the four single-character marks take this branch; any other one-character
            // token, such as "a" or "I", is typed as a word below.
            if (word.Length == 1) {
               if (word == "." || word == "?" || word == "!" || word == ",") {
                  // Non-letter terminal 
                  keystrokeCount = GetKeystrokeCount(word[0], autoshiftIsActive);
                  totalKeystrokes += keystrokeCount;
                  if (UseAutospace) {
                     // Remove any built-in autospaces that may have been generated
                     while (sb.Length > 0 && sb[sb.Length - 1] == ' ') {
                        sb.Remove(sb.Length - 1, 1);
                     }
                  }

                  // Mirrors the trim above in the trace. The space inside a trailing "[word ]"
                  // bracket is removed, even before a line break; otherwise bare trailing spaces
                  // are stripped. For example, "[test ]" followed by "." becomes "[test][. ]".
                  if (useDiagnostics) {
                     // Remove any built-in autospaces that may have been generated
                     if (DiagnosticText.Length > 2 && DiagnosticText.ToString(DiagnosticText.Length - 2, 2) == " ]") {
                        DiagnosticText.Replace(" ]", "]", DiagnosticText.Length - 2, 2);
                     }
                     else if (DiagnosticText.Length > 4 && DiagnosticText.ToString(DiagnosticText.Length - 4, 4) == " ]\r\n") {
                        DiagnosticText.Replace(" ]\r\n", "]\r\n", DiagnosticText.Length - 4, 4);
                     }
                     else {
                        while (DiagnosticText.Length > 1 && DiagnosticText[DiagnosticText.Length - 1] == ' ') {
                           DiagnosticText.Remove(DiagnosticText.Length - 1, 1);
                        }
                     }
                  }

                  // This loop was added because PelteMex seems to only complete a single character when tapping long on
                  // a character that has more than one hidden character below it. We thought that we could pick up
                  // an additional character when a timed out word pot was displayed.
                  if (useDiagnostics) {
                     // Writes one '^' per keystroke beyond the first, so a mark costing 2 appears
                     // as "^." in the trace.
                     for (; keystrokeCount > 1; keystrokeCount--) {
                        DiagnosticText.Append("^");
                     }
                  }

                  // With UseAutospace the mark is bracketed together with its inserted space, as
                  // "[. ]"; every mark except a comma ends its trace line.
                  if (useDiagnostics) {
                     if (UseAutospace) {
                        DiagnosticText.AppendFormat("[{0} ]", word);
                     }
                     else {
                        DiagnosticText.Append(word);
                     }
                     if (word != ",") {
                        DiagnosticText.Append("\r\n");
                     }
                  }

                  // After a mark, the next word pays for a space only when the keyboard does not
                  // insert one itself.
                  autospaceNeeded = UseAutospace ? false : true;

                  // Sentence-ending marks turn auto-shift on for the next character; with
                  // UseAutocap off the state is left as it was.
                  if (UseAutocap) {
                     if (word == ",") {
                        // A terminating comma leaves us in limbo, so we could go either way
                        autoshiftIsActive = false;
                     }
                     else {
                        autoshiftIsActive = true;
                     }
                  }
                  // The mark and any inserted space join the context so later predictions see
                  // them.
                  sb.Append(word);
                  if (UseAutospace) {
                     sb.Append(" ");
                  }
                  continue;
               }
            }

            // Set before typing so a fully typed word leaves the next token owing a space;
            // selecting a prediction clears it, because the selection appends its own space.
            autospaceNeeded = true;

            for (int i = 0; i < word.Length; i++) {
               // The lookup uses the context plus the prefix typed so far, for example "the " and
               // then "the q" for "quick". A hit costs one keystroke for the selection, appends
               // the rest of the word and a space to the context, turns auto-shift off, and ends
               // the word.
               if (usePrediction && CheckPredictionList(sb.ToString(), word, IgnoreCapitalization)) {
                  totalKeystrokes++;
                  autospaceNeeded = false;
                  autoshiftIsActive = false;
                  sb.Append(word.Substring(i));
                  sb.Append(' ');
                  if (useDiagnostics) {
                     DiagnosticText.AppendFormat("[{0} ]", word.Substring(i));
                  }
                  break;
               }

               // Without a hit, the character is typed at its layout cost in the current shift
               // state, and the shift is used up after that first character.
               ch = word[i];
               keystrokeCount = GetKeystrokeCount(ch, autoshiftIsActive);
               totalKeystrokes += keystrokeCount;

               if (useDiagnostics) {
                  // This loop was added because PelteMex seems to only complete a single character when tapping long on
                  // a character that has more than one hidden character below it. We thought that we could pick up
                  // an additional character when a timed out word pot was displayed.
                  for (; keystrokeCount > 1; keystrokeCount--) {
                     DiagnosticText.Append("^");
                  }
                  // Each typed character is preceded in the trace by its extra keystrokes; for
                  // example, an auto-shifted 't' costing 2 appears as "^t".
                  DiagnosticText.Append(ch);
               }

               autoshiftIsActive = false;
               sb.Append(ch);
            }

            // Caps the context: once it exceeds 500 characters, the first 256 are dropped, so 501
            // characters shrink to 245 and prediction sees only recent text.
            if (sb.Length > 500) {
               sb = new StringBuilder(sb.ToString().Substring(256), 512);
            }
         }

         return (totalKeystrokes);
      }

      // ********************************************************************
      public void LoadText (string path)
      {
         // EntryList is cleared before the file check, so a missing file leaves it null.
         if (EntryList != null) {
            EntryList = null;
         }

         if (File.Exists(path) == false) {
            return;
         }

         StringBuilder text = new StringBuilder(512);

         StreamReader sr = File.OpenText(path);
         string s;

         while ((s = sr.ReadLine()) != null) {
            // Lines are joined with one space unless the text so far is under two characters or
            // already ends in a space. "Hello" and "world" give "Hello world", while a first line
            // "A" followed by "b" gives "Ab".
            if (text.Length < 2) {
               text.Append(s);
            }
            else if (text[text.Length - 1] == ' ') {
               text.Append(s);
            }
            else {
               text.Append(" ");
               text.Append(s);
            }
         }

         sr.Close();

         LoadEntryList(text.ToString());
      }

      // ********************************************************************
      public void InitializeEntryListFromText (string text)
      {
         // The list is rebuilt as a five-token sentence whose final "." token takes the counter's
         // punctuation branch.
         EntryList = new List<string>();

         EntryList.Add("This");
         EntryList.Add("is");
         EntryList.Add("a");
         EntryList.Add("test");
         EntryList.Add(".");
      }

      // ********************************************************************
      public void InitializeEntryListFromFile (string path)
      {
         // Each line becomes one token exactly as read, including empty lines.
         EntryList = new List<string>();

         string s;
         StreamReader sr = File.OpenText(path);

         while ((s = sr.ReadLine()) != null) {
            // Marker lines are dropped here, so a .wdl file is counted as one continuous context.
            if (s.Length > 10 && s.StartsWith("@@@@@")) {
               continue;
            }

            EntryList.Add(s);
         }

         sr.Close();

         return;
      }

      // ********************************************************************
      public void LoadEntryList (string text)
      {
      }
      #endregion

      #region Protected Methods (Keystroke Counting)

      // ********************************************************************
      protected KeypressTypeEnum GetKeypressType (char ch)
      {
         // Before any table exists, and for characters missing from it, the type falls back to
         // Shifted, which GetKeystrokeCount prices at 2.
         if (_characterDictionary == null) {
            return (KeypressTypeEnum.Shifted);
         }

         KeypressTypeEnum keyPressType;
         if (_characterDictionary.TryGetValue(ch, out keyPressType)) {
            return (keyPressType);
         }

         return (KeypressTypeEnum.Shifted);
      }

      // ********************************************************************
      protected int GetKeystrokeCount (char ch, bool autoshiftIsActive)
      {
         // Prices one character from its layout type and the auto-shift state.
         KeypressTypeEnum keyPressType = GetKeypressType(ch);

         // When capitalization is ignored, the shift state is not consulted: plain, Double and
         // Triple types cost 1, 2 and 3 in either case, and Shifted or unknown types cost 2.
         if (IgnoreCapitalization) {
            if (keyPressType == KeypressTypeEnum.Lowercase ||
                keyPressType == KeypressTypeEnum.Uppercase ||
                keyPressType == KeypressTypeEnum.Unshifted) {
               return (1);
            }
            else if (keyPressType == KeypressTypeEnum.LowercaseDouble ||
                     keyPressType == KeypressTypeEnum.UppercaseDouble) {
               return (2);
            }
            else if (keyPressType == KeypressTypeEnum.LowercaseTriple ||
                     keyPressType == KeypressTypeEnum.UppercaseTriple) {
               return (3);
            }
            else {
               return (2);
            }
         }


         // Otherwise auto-shift adds a keystroke to lowercase types and saves one on uppercase
         // types: 'a' costs 1 normally but 2 with auto-shift on, while 'A' costs 2 normally but 1
         // with it on. Double and Triple types follow the same pattern, one and two keystrokes
         // higher.
         if (keyPressType == KeypressTypeEnum.Lowercase) {
            if (autoshiftIsActive == false) {
               return (1);
            }
            else {
               return (2);
            }
         }
         else if (keyPressType == KeypressTypeEnum.Uppercase) {
            if (autoshiftIsActive == false) {
               return (2);
            }
            else {
               return (1);
            }
         }
         else if (keyPressType == KeypressTypeEnum.LowercaseDouble) {
            if (autoshiftIsActive == false) {
               return (2);
            }
            else {
               return (3);
            }
         }
         else if (keyPressType == KeypressTypeEnum.UppercaseDouble) {
            if (autoshiftIsActive == false) {
               return (3);
            }
            else {
               return (2);
            }
         }
         else if (keyPressType == KeypressTypeEnum.LowercaseTriple) {
            if (autoshiftIsActive == false) {
               return (3);
            }
            else {
               return (4);
            }
         }
         else if (keyPressType == KeypressTypeEnum.UppercaseTriple) {
            if (autoshiftIsActive == false) {
               return (4);
            }
            else {
               return (3);
            }
         }
         else if (keyPressType == KeypressTypeEnum.Unshifted) {
            return (1);
         }

         // Shifted types, and any type not matched above, cost 2 regardless of auto-shift.
         return (2);
      }

      // ********************************************************************
      protected void PrepareCharacterDictionary (KeyboardTypeEnum keyboardType)
      {
         // The layout is stored and the table replaced before the switch. A layout that throws or
         // reaches the default therefore leaves an empty table, in which every character is priced
         // as Shifted.
         _keyboardType = keyboardType;
         _characterDictionary = new Dictionary<char,KeypressTypeEnum>();

         switch (keyboardType) {
            default:
               return;

            case KeyboardTypeEnum.Qwerty:
               PrepareQwertyCharacterDictionary();
               return;

            case KeyboardTypeEnum.QwertyGerman:
               PrepareQwertyGermanCharacterDictionary();
               return;

            case KeyboardTypeEnum.QwertyFrench:
               throw (new Exception("Not yet implemented."));

            case KeyboardTypeEnum.QwertySpanish:
               throw (new Exception("Not yet implemented."));

            case KeyboardTypeEnum.Simple:
               PrepareSimpleCharacterDictionary();
               return;

            case KeyboardTypeEnum.SimpleGerman:
               PrepareSimpleGermanCharacterDictionary();
               return;

            case KeyboardTypeEnum.SimpleFrench:
               throw (new Exception("Not yet implemented."));

            case KeyboardTypeEnum.SimpleSpanish:
               throw (new Exception("Not yet implemented."));
         }
      }

      // ********************************************************************
      protected void PrepareQwertyCharacterDictionary()
      {
         // Letters take the lowercase and uppercase types, digits and the unshifted punctuation
         // cost 1, and the shifted symbols cost 2, so '?' costs 2 here. Entries are set through
         // the indexer, so a repeated key overwrites instead of throwing.
         for (char c = 'a'; c <= 'z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Lowercase;
         }

         for (char c = 'A'; c <= 'Z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Uppercase;
         }

         // Unshifted
         for (char c = '0'; c <= '9'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Unshifted;
         }

         _characterDictionary[','] = KeypressTypeEnum.Unshifted;
         _characterDictionary['.'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['/'] = KeypressTypeEnum.Unshifted;
         _characterDictionary[';'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['\''] = KeypressTypeEnum.Unshifted;
         _characterDictionary['['] = KeypressTypeEnum.Unshifted;
         _characterDictionary[']'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['\\'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['-'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['='] = KeypressTypeEnum.Unshifted;
         _characterDictionary['`'] = KeypressTypeEnum.Unshifted;

         // Shifted
         _characterDictionary['~'] = KeypressTypeEnum.Shifted;
         _characterDictionary['!'] = KeypressTypeEnum.Shifted;
         _characterDictionary['@'] = KeypressTypeEnum.Shifted;
         _characterDictionary['#'] = KeypressTypeEnum.Shifted;
         _characterDictionary['$'] = KeypressTypeEnum.Shifted;
         _characterDictionary['%'] = KeypressTypeEnum.Shifted;
         _characterDictionary['^'] = KeypressTypeEnum.Shifted;
         _characterDictionary['&'] = KeypressTypeEnum.Shifted;
         _characterDictionary['*'] = KeypressTypeEnum.Shifted;
         _characterDictionary['('] = KeypressTypeEnum.Shifted;
         _characterDictionary[')'] = KeypressTypeEnum.Shifted;
         _characterDictionary['_'] = KeypressTypeEnum.Shifted;
         _characterDictionary['+'] = KeypressTypeEnum.Shifted;
         _characterDictionary['{'] = KeypressTypeEnum.Shifted;
         _characterDictionary['}'] = KeypressTypeEnum.Shifted;
         _characterDictionary['|'] = KeypressTypeEnum.Shifted;
         _characterDictionary[':'] = KeypressTypeEnum.Shifted;
         _characterDictionary['"'] = KeypressTypeEnum.Shifted;
         _characterDictionary['<'] = KeypressTypeEnum.Shifted;
         _characterDictionary['>'] = KeypressTypeEnum.Shifted;
         _characterDictionary['?'] = KeypressTypeEnum.Shifted;
      }

      // ********************************************************************
      protected void PrepareQwertyGermanCharacterDictionary()
      {
         for (char c = 'a'; c <= 'z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Lowercase;
         }

         // The umlauts and ß are priced as single plain letters alongside a-z.
         _characterDictionary['ä'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['ö'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['ß'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['ü'] = KeypressTypeEnum.Lowercase;

         for (char c = 'A'; c <= 'Z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Uppercase;
         }

         _characterDictionary['Ä'] = KeypressTypeEnum.Uppercase;
         _characterDictionary['Ö'] = KeypressTypeEnum.Uppercase;
         _characterDictionary['Ü'] = KeypressTypeEnum.Uppercase;

         // Unshifted
         for (char c = '0'; c <= '9'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Unshifted;
         }

         // '+', '#' and '<' cost 1 here, while '/', '=', ';' and '?' are in the shifted group.
         _characterDictionary['+'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['#'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['<'] = KeypressTypeEnum.Unshifted;
         _characterDictionary[','] = KeypressTypeEnum.Unshifted;
         _characterDictionary['.'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['-'] = KeypressTypeEnum.Unshifted;

         // Shifted
         _characterDictionary['°'] = KeypressTypeEnum.Shifted;
         _characterDictionary['!'] = KeypressTypeEnum.Shifted;
         _characterDictionary['"'] = KeypressTypeEnum.Shifted;
         _characterDictionary['§'] = KeypressTypeEnum.Shifted;
         _characterDictionary['$'] = KeypressTypeEnum.Shifted;
         _characterDictionary['%'] = KeypressTypeEnum.Shifted;
         _characterDictionary['&'] = KeypressTypeEnum.Shifted;
         _characterDictionary['/'] = KeypressTypeEnum.Shifted;
         _characterDictionary['('] = KeypressTypeEnum.Shifted;
         _characterDictionary[')'] = KeypressTypeEnum.Shifted;
         _characterDictionary['='] = KeypressTypeEnum.Shifted;
         _characterDictionary['?'] = KeypressTypeEnum.Shifted;
         _characterDictionary['*'] = KeypressTypeEnum.Shifted;
         _characterDictionary['\''] = KeypressTypeEnum.Shifted;
         _characterDictionary[';'] = KeypressTypeEnum.Shifted;
         _characterDictionary[':'] = KeypressTypeEnum.Shifted;
         _characterDictionary['_'] = KeypressTypeEnum.Shifted;
         _characterDictionary['{'] = KeypressTypeEnum.Shifted;
         _characterDictionary['['] = KeypressTypeEnum.Shifted;
         _characterDictionary[']'] = KeypressTypeEnum.Shifted;
         _characterDictionary['}'] = KeypressTypeEnum.Shifted;
         _characterDictionary['\\'] = KeypressTypeEnum.Shifted;
         _characterDictionary['@'] = KeypressTypeEnum.Shifted;
         _characterDictionary['€'] = KeypressTypeEnum.Shifted;
         _characterDictionary['|'] = KeypressTypeEnum.Shifted;
         _characterDictionary['μ'] = KeypressTypeEnum.Shifted;

         // Circumflex and acute vowels take the Double types and grave vowels the Triple types,
         // costing 2 and 3 keystrokes in lowercase without auto-shift.
         _characterDictionary['â'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['ê'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['î'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['ô'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['û'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['Â'] = KeypressTypeEnum.UppercaseDouble;
         _characterDictionary['Ê'] = KeypressTypeEnum.UppercaseDouble;
         _characterDictionary['Î'] = KeypressTypeEnum.UppercaseDouble;
         _characterDictionary['Ô'] = KeypressTypeEnum.UppercaseDouble;
         _characterDictionary['Û'] = KeypressTypeEnum.UppercaseDouble;

         _characterDictionary['á'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['é'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['í'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['ó'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['ú'] = KeypressTypeEnum.LowercaseDouble;
         _characterDictionary['Á'] = KeypressTypeEnum.UppercaseDouble;
         _characterDictionary['É'] = KeypressTypeEnum.UppercaseDouble;
         _characterDictionary['Í'] = KeypressTypeEnum.UppercaseDouble;
         _characterDictionary['Ó'] = KeypressTypeEnum.UppercaseDouble;
         _characterDictionary['Ú'] = KeypressTypeEnum.UppercaseDouble;

         _characterDictionary['à'] = KeypressTypeEnum.LowercaseTriple;
         _characterDictionary['è'] = KeypressTypeEnum.LowercaseTriple;
         _characterDictionary['ì'] = KeypressTypeEnum.LowercaseTriple;
         _characterDictionary['ò'] = KeypressTypeEnum.LowercaseTriple;
         _characterDictionary['ù'] = KeypressTypeEnum.LowercaseTriple;
         _characterDictionary['À'] = KeypressTypeEnum.UppercaseTriple;
         _characterDictionary['È'] = KeypressTypeEnum.UppercaseTriple;
         _characterDictionary['Ì'] = KeypressTypeEnum.UppercaseTriple;
         _characterDictionary['Ò'] = KeypressTypeEnum.UppercaseTriple;
         _characterDictionary['Ù'] = KeypressTypeEnum.UppercaseTriple;
      }

      // ********************************************************************
      protected void PrepareSimpleCharacterDictionary()
      {
         // Only letters and five punctuation marks are listed, so digits and all other symbols
         // fall back to Shifted. Unlike Qwerty, '!' and '?' cost 1 here.
         for (char c = 'a'; c <= 'z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Lowercase;
         }

         for (char c = 'A'; c <= 'Z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Uppercase;
         }

         // Unshifted
         _characterDictionary[','] = KeypressTypeEnum.Unshifted;
         _characterDictionary['.'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['\''] = KeypressTypeEnum.Unshifted;
         _characterDictionary['!'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['?'] = KeypressTypeEnum.Unshifted;
      }

      // ********************************************************************
      protected void PrepareSimpleGermanCharacterDictionary()
      {
         // Adds the umlauts and ß to the simple layout as single plain letters.
         for (char c = 'a'; c <= 'z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Lowercase;
         }

         _characterDictionary['ä'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['ö'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['ß'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['ü'] = KeypressTypeEnum.Lowercase;

         for (char c = 'A'; c <= 'Z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Uppercase;
         }

         _characterDictionary['Ä'] = KeypressTypeEnum.Uppercase;
         _characterDictionary['Ö'] = KeypressTypeEnum.Uppercase;
         _characterDictionary['Ü'] = KeypressTypeEnum.Uppercase;

         // Unshifted
         _characterDictionary[','] = KeypressTypeEnum.Unshifted;
         _characterDictionary['.'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['\''] = KeypressTypeEnum.Unshifted;
         _characterDictionary['!'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['?'] = KeypressTypeEnum.Unshifted;
      }

      // ********************************************************************
      protected void PrepareSimpleFrenchCharacterDictionary()
      {
         // Builds the simple layout with four accented French letters and their capitals priced as
         // plain letters.
         for (char c = 'a'; c <= 'z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Lowercase;
         }

         _characterDictionary['à'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['é'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['è'] = KeypressTypeEnum.Lowercase;
         _characterDictionary['ç'] = KeypressTypeEnum.Lowercase;

         for (char c = 'A'; c <= 'Z'; c++) {
            _characterDictionary[c] = KeypressTypeEnum.Uppercase;
         }

         _characterDictionary['À'] = KeypressTypeEnum.Uppercase;
         _characterDictionary['É'] = KeypressTypeEnum.Uppercase;
         _characterDictionary['È'] = KeypressTypeEnum.Uppercase;
         _characterDictionary['Ç'] = KeypressTypeEnum.Uppercase;

         // Unshifted
         _characterDictionary[','] = KeypressTypeEnum.Unshifted;
         _characterDictionary['.'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['\''] = KeypressTypeEnum.Unshifted;
         _characterDictionary['!'] = KeypressTypeEnum.Unshifted;
         _characterDictionary['?'] = KeypressTypeEnum.Unshifted;
      }

      #endregion

      #region Helper Methods
      #endregion

      #region Private Data Members

      /// <summary>
      /// Starts as Qwerty, matching what the constructor assigns through KeyboardType.
      /// </summary>
      private KeyboardTypeEnum
         _keyboardType = KeyboardTypeEnum.Qwerty;

      /// <summary>
      /// Character-to-type table, rebuilt whenever KeyboardType is assigned and null only until the
      /// first assignment.
      /// </summary>
      private Dictionary<char, KeypressTypeEnum>
         _characterDictionary = null;

      #endregion
   }
}
