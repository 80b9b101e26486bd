/*
 * Exposes a set of static actions that scripts can call, each marked with ActionAttr and grouped
 * under a category such as System, Speech, DateTime or Vocabulary. Most actions take an
 * AtomContext to reach the main window, project context and application manager, while others go
 * straight to the static LWDataManager and CultureBoss. Short overloads forward to fuller ones
 * with fixed defaults, so behaviour lives in the longest form. No state is kept here; calls share
 * state only through the settings store, the project's variables and the current language's
 * symbolate preferences. Vocabulary actions convert between engine lists and tables, which are
 * 1-based, and ordinary .NET lists.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Media;
using System.Windows.Forms;
using System.Diagnostics;
using PelteMex.Atom;
using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.AseActionCommon;
using PelteMex.LWData;
using PelteMex.Core;
using ProjectSys;
using Charity;

namespace PelteMex.AseAtom
{
    /// <summary>
    /// The class has no fields and every member is static. Methods whose attribute names a category
    /// of their own, such as Speech, DateTime or Vocabulary, pass it as a third attribute argument;
    /// the rest leave it out.
    /// </summary>
    [ActionAttr(null, null, null, ActionCategory.System)]
    public class AtomSystem
    {
#region run mode actions

        [ActionAttr(null, @"Evaluate1_DescriptionKey")]
        static public object Evaluate(AtomContext context, 
            [ActionParam("Evaluate_expression_desc")] string expression)
        {
            // Hands the expression text to the project context's evaluator and returns whatever
            // value comes back; the two extra arguments are passed as null.
            return context.MainWindow.ProjectContext.Evaluate(expression, null, null);
        }

        [ActionAttr(null, @"GetVariable1_DescriptionKey")]
        static public object GetVariable(AtomContext context, 
            [ActionParam("GetVariable_varName_desc")] string varName)
        {
            // The name is resolved relative to the project context rather than looked up globally.
            AseVarRef result = context.MainWindow.ProjectContext.GetVariableRelative(varName);
            // A missing reference and a reference with no variable both give null, so neither case
            // can be told apart from a variable whose value is null.
            return (result == null) ? null : (result.Var == null ? null : result.Var.Value);
        }

        [ActionAttr(null, @"SetVariable2_DescriptionKey")]
        static public void SetVariable(AtomContext context, 
            [ActionParam("SetVariable_varName_desc")] string varName,
            [ActionParam("SetVariable_value_desc")] object value)
        {
            // Uses the same relative name resolution as GetVariable.
            context.MainWindow.ProjectContext.SetVariableRelative(varName, value);
        }

        [ActionAttr(null, @"GetStringSetting_DescriptionKey")]
        static public string GetStringSetting(
            [ActionParam("GetStringSetting_settingName_desc")] string settingName)
        {
            // The read is guarded so that a missing or unreadable setting yields null instead of
            // throwing into the script; SetStringSetting has no such guard and lets any exception
            // through.
            try
            {
                return LWDataManager.Settings.GetString(settingName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        [ActionAttr(null, @"SetStringSetting_DescriptionKey")]
        static public void SetStringSetting(
            [ActionParam("SetStringSetting_settingName_desc")] string settingName,
            [ActionParam("SetStringSetting_value_desc")] string value)
        {
            LWDataManager.Settings.SetString(settingName, value);
        }

        [ActionAttr(null, @"GetBooleanSetting_DescriptionKey")]
        static public bool GetBooleanSetting(
            [ActionParam("GetBooleanSetting_settingName_desc")] string settingName)
        {
            // Same guard as GetStringSetting, with false as the fallback, so a failed read and a
            // setting stored as false look the same to the caller.
            try
            {
                return LWDataManager.Settings.GetBoolean(settingName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        [ActionAttr(null, @"SetBooleanSetting_DescriptionKey")]
        static public void SetBooleanSetting(
            [ActionParam("SetBooleanSetting_settingName_desc")] string settingName,
            [ActionParam(ActionParamType.Bool, "SetBooleanSetting_value_desc")] bool value)
        {
            LWDataManager.Settings.SetBoolean(settingName, value);
        }

        [ActionAttr(null, @"GetNumberSetting_DescriptionKey")]
        static public double GetNumberSetting(
            [ActionParam("GetNumberSetting_settingName_desc")] string settingName)
        {
            try
            {
                // The value is read through the integer accessor and widened to double, so the
                // result is always a whole number; any exception gives 0.0.
                return LWDataManager.Settings.GetInteger(settingName);
            }
            catch (Exception)
            {
                return 0.0;
            }
        }

        [ActionAttr(null, @"SetNumberSetting_DescriptionKey")]
        static public void SetNumberSetting(
            [ActionParam("SetNumberSetting_settingName_desc")] string settingName,
            [ActionParam("SetNumberSetting_value_desc")] double value)
        {
            // The cast truncates toward zero before storing, so 3.7 is saved as 3 and -2.5 as -2;
            // for values beyond the int range the unchecked C# conversion result is unspecified.
            LWDataManager.Settings.SetInteger(settingName, (int)value);
        }

        [ActionAttr(null, @"ShowMessage_DescriptionKey")]
        static public void ShowMessage(AtomContext context,
            [ActionParam(ActionParamType.RichText, "ShowMessage_messageText_desc")] string messageText, 
            [ActionParam(ActionParamType.RichText, "ShowMessage_buttonText_desc")] string buttonText)
        {
            // Both texts are rich-text parameters passed unchanged to a message box owned by the
            // main window.
            AtomMessageBox.Show(context.MainWindow, messageText, buttonText);
        }

        [ActionAttr(null, @"ExitRunMode0_DescriptionKey")]
        static public void ExitRunMode(AtomContext context)
        {
            // The parameterless form exits without asking, whereas the parameterless
            // ExitApplication asks first.
            ExitRunMode(context, false);
        }

        [ActionAttr(null, @"ExitRunMode1_DescriptionKey")]
        static public void ExitRunMode(AtomContext context,
            [ActionParam(ActionParamType.Bool, "ExitRunMode1_boolean")] bool confirm)
        {
            ExitRunMode(context.MainWindow, confirm);
        }

        /// <summary>
        /// Shared by both context overloads and callable with only a main window. With confirm
        /// false no dialog appears; with confirm true any answer other than Yes returns before
        /// anything else happens.
        /// </summary>
        static public void ExitRunMode(MainWindow mainWindow, bool confirm)
        {
            if ((confirm) &&
                (AtomMessageBox.AskYesNo(mainWindow, "Are you sure you want to exit?") != PelteMex.Interfaces.DialogReturn.Yes))
                return;

            mainWindow.AppMngr.AppUI.TryExitRun();
        }

        [ActionAttr(null, @"ExitApplication0_DescriptionKey")]
        static public void ExitApplication(AtomContext context)
        {
            // Defaults to asking for confirmation, with alwaysExit false.
            ExitApplication(context, true, false);
        }

        [ActionAttr(null, @"ExitApplication1_DescriptionKey")]
        static public void ExitApplication(AtomContext context,
            [ActionParam(ActionParamType.Bool, "ExitApplication1_boolean1")] bool confirm,
            [ActionParam(ActionParamType.Bool, "ExitApplication1_boolean2")] bool alwaysExit)
        {
            ExitApplication(context.MainWindow, confirm, alwaysExit);
        }

        /// <summary>
        /// Follows the same confirmation rule as ExitRunMode; alwaysExit is passed straight through
        /// to ExitApp.
        /// </summary>
        static public void ExitApplication(MainWindow mainWindow, bool confirm, bool alwaysExit)
        {
            if ((confirm) &&
                (AtomMessageBox.AskYesNo(mainWindow, "Are you sure you want to exit?") != PelteMex.Interfaces.DialogReturn.Yes))
                return;

            mainWindow.AppMngr.AppUI.ExitApp(alwaysExit);
        }

        [ActionAttr(null, @"AskForString_DescriptionKey")]
        static public string AskForString(AtomContext context,
            [ActionParam(ActionParamType.RichText, "AskForString_prompt_desc")] string prompt)
        {
            // A null prompt is replaced by a default label; an empty prompt is kept as it is.
            if (prompt == null)
                prompt = "Enter Text";

            string resultStr;
            // The dialog starts with empty text. A false return yields null rather than an empty
            // string, so callers can tell that case apart from an entered empty string.
            if (!context.MainWindow.KeyboardManager.GetStringWithSysKeyboard(prompt, "", false, out resultStr))
                return null;
            return resultStr;
        }

        [ActionAttr(null, @"RefreshAllVariables_DescriptionKey")]
        static public void RefreshAllVariables(AtomContext context)
        {
            context.MainWindow.RecomputeEmbeddedCode();
        }

        [ActionAttr(null, @"AddVariable_DescriptionKey")]
        static public void AddVariable(AtomContext context,
            [ActionParam(ActionParamType.PlainText, "AddVariable_var_name")] string varName, 
            [ActionParam(ActionParamType.PlainText, "AddVariable_var_path")] string varPath, 
            [ActionParam(ActionParamType.Bool, "AddVariable_is_persistent")] bool isPersistent)
        {
            // A null name or path, or a path that resolves to no project, makes the action return
            // without any error reaching the script.
            if ((varName == null) || (varPath == null))
                return;
            MpsProject parent = context.MainWindow.ProjectContext.GetProjectRelative(varPath);
            if (parent == null)
                return;

            // Every added variable carries the Setup flag; SaveToProject is added only when
            // isPersistent is true.
            MpsVarFlags flags = MpsVarFlags.Setup;
            if (isPersistent)
                flags |= MpsVarFlags.SaveToProject;

            // The new variable starts as an AseSingleVar built with "text", is wrapped with its
            // name and flags, and goes into the store of the project that varPath resolved to.
            AseVariable variable = new AseSingleVar("text");
            MpsVariable mpsVariable = new MpsVariable(varName, variable, flags);
            
            
            parent.VariableStore.AddVariable(mpsVariable);
        }

        //Sets the init of a variable
        [ActionAttr(null, @"SetInitialValue_DescriptionKey")]
        static public void SetInitialValue(AtomContext context,
            [ActionParam(ActionParamType.PlainText, "SetInitialValue_var_name")] string varName,
            [ActionParam(ActionParamType.Expression, "SetInitialValue_value")] object value)
        {
            // A null name is ignored. The value arrives as an expression parameter and is set as
            // the initial value through the same relative lookup used by SetVariable.
            if (varName == null)
                return;
            context.MainWindow.ProjectContext.SetVariableInitRelative(varName, value);
        }

        [ActionAttr(null, @"SpeakText1_DescriptionKey", ActionCategory.Speech)]
        static public void SpeakText(AtomContext context, 
            [ActionParam(ActionParamType.RichText, "SpeakText1_text_desc")] string text)
        {
            // Speaks without making the script wait.
            SpeakText(context, text, false);
        }

        [ActionAttr(null, @"SpeakText2_DescriptionKey", ActionCategory.Speech)]
        static public void SpeakText(AtomContext context, 
            [ActionParam(ActionParamType.RichText, "SpeakText2_text_desc")] string text, 
            [ActionParam(ActionParamType.Bool, "SpeakText2_wait_desc")] bool wait)
        {
            // The wait is started before speech begins, so EndWait, handed over as the finish
            // callback, cannot run ahead of StartWait. With wait false no callback is passed and
            // the script continues at once.
            if (wait)
                context.StartWait();
            context.MainWindow.AppMngr.SpeakText(context.MainWindow.MediaManager, text,
                (!wait) ? null : new SoundFinishedCallback(context.EndWait));
        }

        [ActionAttr(null, @"StopAllSound_DescriptionKey", ActionCategory.Speech)]
        static public void StopAllSound(AtomContext context)
        {
            context.MainWindow.AppMngr.SoundManager.HaltAllSounds();
        }

        [ActionAttr(null, @"GetVoice_DescriptionKey")]
        static public string GetVoice(AtomContext context)            
        {
                // Reads the same "SpeechVoice" key that SetVoice writes, but without the try/catch
                // that GetStringSetting uses.
                return LWDataManager.Settings.GetString("SpeechVoice");
        }

        [ActionAttr(null, @"SetVoice_DescriptionKey")]
        static public void SetVoice(AtomContext context, 
            [ActionParam("SetVoice_value_desc")] string value)
        {
            // The voice is both saved to settings and pushed to the live sound manager, so it
            // persists and is also in effect without settings being read again.
            LWDataManager.Settings.SetString("SpeechVoice", value);
            context.MainWindow.AppMngr.SoundManager.TTSVoice = value;
        }

        [ActionAttr(null, @"GetAccessMethod_DescriptionKey")]
        static public string GetAccessMethod(AtomContext context)            
        {
            // The cached input method type is turned into its name; SetAccessMethod does the
            // reverse mapping.
            return InputMethod.InputMethodName(context.MainWindow.AppMngr.SettingsCache.InputMethodType);
        }

        [ActionAttr(null, @"SetAccessMethod_DescriptionKey")]
        static public void SetAccessMethod(AtomContext context, 
            [ActionParam("SetAccessMethod_value_desc")] string value)
        {
            // The cache is updated first and its value then copied to the current window, so both
            // hold the type that InputMethodFromName returned for the name.
            context.MainWindow.AppMngr.SettingsCache.InputMethodType = InputMethod.InputMethodFromName(value);
            context.MainWindow.AppMngr.AppUI.CurrentWindow.InputType = context.MainWindow.AppMngr.SettingsCache.InputMethodType;
        }

        [ActionAttr(null, @"LoadTextFromFile_DescriptionKey")]
        static public string LoadTextFromFile(
            [ActionParam(ActionParamType.FilePicker, "LoadTextFromFile_file_desc")] string file)
        {
            // Thin wrapper; all checks and failure handling live in ExtractTextFromFile.
            return ExtractTextFromFile(file);
        }

        [ActionAttr(null, @"WriteTextToFile_DescriptionKey")]
        static public void WriteTextToFile( 
            [ActionParam(ActionParamType.FileSaver, "WriteTextToFile_file_desc")] string file, 
            [ActionParam("WriteTextToFile_text_desc")] string text, 
            [ActionParam(ActionParamType.Bool, "WriteTextToFile_append_desc")] bool append)
        {
            try
            {
                // A file not recognised as a text type is skipped without error, as is any
                // exception raised below.
                if (!FileExtensionManager.IsFileType(FileType.Txt, file))
                    return;

                FileStream stream;

                // A missing file is created; an existing one is either appended to or truncated,
                // depending on append.
                if (!File.Exists(file))
                    stream = File.Open(file, FileMode.Create, FileAccess.Write);
                else 
                    stream = File.Open(file, (append) ? FileMode.Append: FileMode.Truncate, FileAccess.Write);
                
                // Disposing the writer also closes the underlying file stream.
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // Escape sequences typed as literal backslash text become real CRLF pairs. The
                    // \r\n replacement must run first, because replacing \n first would turn the
                    // four characters \ r \ n into a stray \r followed by CRLF. A null text throws
                    // here after the file is already open, and the catch below swallows it.
                    text = text.Replace("\\r\\n","\r\n").Replace("\\n","\r\n");
                    writer.Write(text);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns "" rather than null for a non-text file or a failed read, so LoadTextFromFile
        /// never hands a null to the script.
        /// </summary>
        static string ExtractTextFromFile(string file)
        {
            string result = "";

            if (!FileExtensionManager.IsFileType(FileType.Txt, file))
                return result;

            try 
            {
                // ReadAllText still honours a byte order mark if one is present; Encoding.Default
                // applies only when there is none.
                result = File.ReadAllText(file, System.Text.Encoding.Default);
            } 
            catch (Exception) 
            {
                result = "";
            }
            
            return result;
        }

        [ActionAttr(null, @"ResetPrediction_DescriptionKey")]
        static public void ResetPrediction(AtomContext context)
        {
            context.MainWindow.ResetPrediction();
        }

        /// <summary>
        /// Sleeps for indicated # of seconds.
        /// </summary>
        [ActionAttr(null, "Sleep_DescriptionKey")]
        static public void Sleep(AtomContext context,
            [ActionParam("Sleep_seconds_desc")] double seconds)
        {
            // Negative durations are clamped before conversion to milliseconds, so a value of -1
            // sleeps for 0 ms.
            if (seconds < 0)
                seconds = 0;
            context.Sleep(EngineFuncs.DoubleToMsec(seconds));
        }

        [ActionAttr(null, @"CancelDragDrop_DescriptionKey")]
        static public void CancelDragDrop(AtomContext context)
        {
            // The drag is cancelled first and the input method reset afterwards.
            context.MainWindow.MainWindowHost.CancelLastDragDrop();
            context.MainWindow.MainWindowHost.ResetInputMethod();
        }

        /// <summary>
        /// Gets current day of week as capitalized string.
        /// </summary>
        [ActionAttr(null, "CurrentDay_DescriptionKey", ActionCategory.DateTime)]
        static public string CurrentDay()
        {
            return PelteMex.Atom.DateAndTime.Day;
        }

        /// <summary>
        /// Gets current date as capitalized month name plus day #.
        /// </summary>
        [ActionAttr(null, "CurrentDate_DescriptionKey", ActionCategory.DateTime)]
        static public string CurrentDate()
        {
            return PelteMex.Atom.DateAndTime.Date;
        }

        /// <summary>
        /// Gets current month long string.
        /// </summary>
        [ActionAttr(null, "CurrentMonth_DescriptionKey", ActionCategory.DateTime)]
        static public string CurrentMonth()
        {
            return PelteMex.Atom.DateAndTime.Month;
        }

        /// <summary>
        /// Returns current year as a string (YYYY).
        /// </summary>
        [ActionAttr(null, "CurrentYear_DescriptionKey", ActionCategory.DateTime)]
        static public string CurrentYear()
        {
            // Year is converted to a string here, while the day, date and month properties are
            // returned as they are.
            return PelteMex.Atom.DateAndTime.Year.ToString();
        }

        /// <summary>
        /// Reutrns Current Time as a string (in 12 hour format).
        /// </summary>
        /// <returns> Current Time as a string</returns>
        [ActionAttr(null, "CurrentTime12_DescriptionKey", ActionCategory.DateTime)]
        static public string CurrentTime12()
        {
            int hour = PelteMex.Atom.DateAndTime.Hour;
            int min = PelteMex.Atom.DateAndTime.Minute;
            // Maps hours 0 to 23 into 12-hour form with no AM/PM marker: 0 becomes 12, 12 stays 12
            // and 15 becomes 3. Because minutes are zero-padded, 15:07 gives "3:07" and 00:05
            // gives "12:05".
            if (hour == 0) hour = 12;
            if (hour > 12) hour -= 12;
            string timeStr = hour + ":" + min.ToString("D2");
            return timeStr;
        }

        /// <summary>
        /// Reutrns Current Time as a string (in 24 hour format).
        /// </summary>
        /// <returns> Current Time as a string</returns>
        [ActionAttr(null, "CurrentTime24_DescriptionKey", ActionCategory.DateTime)]
        static public string CurrentTime24()
        {
            int hour = PelteMex.Atom.DateAndTime.Hour;
            int min = PelteMex.Atom.DateAndTime.Minute;
            // The hour is not padded while the minutes are, so 9:05 gives "9:05" and 21:30 gives
            // "21:30".
            string timeStr = hour + ":" + min.ToString("D2");
            return timeStr;
        }
        
        /// <summary>
        /// Inflect a word so that it matches a specified POSMorph.
        /// </summary>
        /// <param name="word">The starting word to inflect, like "cheer" or "cheered"</param>
        /// <param name="targetPOS">The target POSMorph string, from LexemeBoss.Verb, for example.  
        /// Created via LexemeBoss.POSMorph("POS.MinorPOS.Morph#").</param>
        /// <returns>An inflected version of the word, or an empty string ("") if there is not
        /// a valid inflection.  For example, TransformWord("cheer", lb.Verb("PastTense")) returns "cheered",
        /// but TransformWord("cheer", lb.Verb("PresentParticiple")) returns "".</returns>
        [ActionAttr(null, "TransformWord_DescriptionKey", ActionCategory.Vocabulary)]
        static public string TransformWord(
            [ActionParam("TransformWord_word_desc")] string word,
            [ActionParam(ActionParamType.Morph, "TransformWord_targetPOS_desc")] string targetPOS)
        {
            // Null or empty input returns "" at once, which matches the result when no inflection
            // exists.
            if (String.IsNullOrEmpty(word))
                return "";

            string result = LWDataManager.ActiveLemmaBoss.GetInflectedWord(word, targetPOS);
            // The phrase lookup runs only when the single-word lookup returned null and the input
            // contains a space. If both lookups give null, the result becomes "".
            if (result == null && word.Contains(" "))
                result = LWDataManager.ActiveLemmaBoss.GetInflectedWordPhrase(word, targetPOS);
            if (result == null)
                result = "";
            return result;
        }

        /// <summary>
        /// Determines whether a word is of a given part of speech.
        /// </summary>
        [ActionAttr(null, "IsPartOfSpeech_DescriptionKey", ActionCategory.Vocabulary)]
        static public bool IsPartOfSpeech(
            [ActionParam("IsPartOfSpeech_word_desc")] string word,
            [ActionParam(ActionParamType.Enum, "IsPartOfSpeech_pos_desc")] PartOfSpeech pos)
        {
            // The word is passed straight to LWDataManager with no null check here.
            return LWDataManager.WordMatchesPOSLiteral(word, pos);
        }

        /// <summary>
        /// Determines whether a word occurs in the active dictionaries.
        /// </summary>
        [ActionAttr(null, "IsWordInDictionary_DescriptionKey", ActionCategory.Vocabulary)]
        static public bool IsWordInDictionary(
            [ActionParam("IsWordInDictionary_word_desc")] string word)
        {
            // Null or empty words are never reported as known.
            if (String.IsNullOrEmpty(word))
                return false;

            // The word is tried as typed first, then in lower case, so "Dog" matches an entry
            // "dog". ToLower uses the current culture.
            bool result = LWDataManager.ActiveLemmaBoss.IsKnownWord(word, PartOfSpeech.ActualWord);
            if (!result)
            {
                string lcWord = word.ToLower();
                // An ordinal comparison detects input that is already lower case, which avoids
                // repeating an identical lookup.
                if (String.CompareOrdinal(lcWord, word) == 0)
                    return false; // already lc
                result = LWDataManager.ActiveLemmaBoss.IsKnownWord(lcWord, PartOfSpeech.ActualWord);
            }
            return result;        
        }

        [ActionAttr(null, "WordsFromTag_DescriptionKey", ActionCategory.Vocabulary)]
        static public AseListVar WordsFromTag(
            [ActionParam("WordsFromTag_tag_desc")] string tag)
        {
            // Several partemes can share one lemma, so the Contains check keeps only the first of
            // each. The later sort means the output order comes from the default string comparer,
            // not from the order returned for the tag.
            List<Parteme> partemeListFromTag = LWDataManager.LanguageManager.GetPartemeListFromTag(tag);
            List<string> lemmaList = new List<string>();
            foreach (Parteme parteme in partemeListFromTag)
            {
                if (!lemmaList.Contains(parteme.Lemma))
                    { lemmaList.Add(parteme.Lemma); }
            }
            lemmaList.Sort();
            return new AseListVar(lemmaList);
        }

        /// <summary>
        /// Generate a symbolated text message, consisting of pairs: (word, symbol ID).
        /// The word can be an empty string, which indicates that no symbol was generated,
        /// because the preceding word was part of a multi-word sequence with a single symbol.
        /// </summary>
        [ActionAttr(null, "SymbolateText2_DescriptionKey", ActionCategory.Vocabulary)]
        static public AseTableVar SymbolateText(AtomContext context,
            [ActionParam("SymbolateText2_text_desc")] string text,
            [ActionParam(ActionParamType.Enum, "SymbolateText2_symbolateType_desc")] SymbolateWordType symbolateType)
        {
            // Empty text, and a null or empty pair list, both give null rather than an empty
            // table.
            if (string.IsNullOrEmpty(text))
                return null;

            List<SymbolatedTextPair> pairList = MessageWindow.GetSymbolatedText(
                text, symbolateType, null, context.MainWindow);
            if (pairList == null || pairList.Count == 0)
                return null;

            // Each pair becomes one row of three strings: a null word is stored as "", and the
            // part of speech is worked out for each pair by PartOfSpeechFromPair.
            AseTableVar tableResult = new AseTableVar();
            tableResult.AddColumn("word");
            tableResult.AddColumn("symbol");
            tableResult.AddColumn("part of speech");
            foreach (SymbolatedTextPair pair in pairList)
            {
                List<string> row = new List<string>(3);
                row.Add(pair.Word == null ? "" : pair.Word);
                row.Add(pair.SymbolID);
                row.Add(PartOfSpeechFromPair(pair));
                tableResult.AddRow(null, row);
            }
            return tableResult;
        }

        /// <summary>
        /// Generate a symbolated text message, consisting of pairs: (word, symbol ID).
        /// The word can be an empty string, which indicates that no symbol was generated,
        /// because the preceding word was part of a multi-word sequence with a single symbol.
        /// </summary>
        [ActionAttr(null, "SymbolateText3_DescriptionKey", ActionCategory.Vocabulary)]
        static public AseTableVar SymbolateText(AtomContext context, 
            [ActionParam("SymbolateText3_text_desc")] string text,
            [ActionParam(ActionParamType.Enum, "SymbolateText3_symTypesymbolateType_desc")] SymbolateWordType symbolateType,
            [ActionParam("SymbolateText3_symbolateWords_desc")] AseListVar symbolateWords)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            // A null list stays null after conversion, so this call then behaves like the
            // two-argument overload, which passes null.
            List<string> wordsToSymbolate = AseStringListToStringList(symbolateWords);
            List<SymbolatedTextPair> pairList = MessageWindow.GetSymbolatedText(text, symbolateType, wordsToSymbolate, context.MainWindow);
            if (pairList == null || pairList.Count == 0)
                return null;

            // Rows are built exactly as in the two-argument overload.
            AseTableVar tableResult = new AseTableVar();
            tableResult.AddColumn("word");
            tableResult.AddColumn("symbol");
            tableResult.AddColumn("part of speech");
            foreach (SymbolatedTextPair pair in pairList)
            {
                List<string> row = new List<string>(3);
                row.Add(pair.Word == null ? "" : pair.Word);
                row.Add(pair.SymbolID);
                row.Add(PartOfSpeechFromPair(pair));
                tableResult.AddRow(null, row);
            }

            return tableResult;
        }

        /// <summary>
        /// Removes all overrides
        /// </summary>
        [ActionAttr(null, "ClearSymbolateOverrides_DescriptionKey", ActionCategory.Vocabulary)]
        static public void ClearSymbolateOverrides()
        {
            CultureBoss.CurrentLanguage.SymbolatePrefs.ClearOverrides();
        }

        /// <summary>
        /// SetSymbolateOverrides accepts an AseTableVar.  The table should contain Rows of
        /// pairs, each holding (Word, Symbol), specifying exactly what Symbol will be used when
        /// generating a Symbolated sentence, such as PelteMex.AseAtom.AtomSystem.SymbolateText()
        /// </summary>
        [ActionAttr(null, "SetSymbolateOverrides_DescriptionKey", ActionCategory.Vocabulary)]
        static public void SetSymbolateOverrides(
            [ActionParam("SetSymbolateOverrides_overrides_desc")] AseTableVar overrides)
        {
            // Existing overrides are cleared first, so the table replaces earlier overrides rather
            // than merging with them.
            CultureBoss.CurrentLanguage.SymbolatePrefs.ClearOverrides();

            // Both table rows and row elements are 1-based: rows run from 1 to Count, and each
            // row's word and symbol are elements 1 and 2.
            for (int rowNum = 1; rowNum <= overrides.Count; rowNum++)
            {
                AseListVar row = overrides.GetRow(rowNum);
                if (row == null)
                    continue;
                // Elements that are not strings become null through the as cast.
                string word = row.GetElement(1) as string;
                string symbol = row.GetElement(2) as string;

                if (string.IsNullOrEmpty(word))
                    continue;   // symbol can be empty, which indicates the default symbol

                CultureBoss.CurrentLanguage.SymbolatePrefs.AddOverride(word, symbol);
            }
        }
        
        [ActionAttr(null, @"LaunchWebSite_DescriptionKey")]
        static public void LaunchWebSite(
            [ActionParam(ActionParamType.RichText, "LaunchWebSite_webAddress_desc")] string webAddress)
        {
            // Atom Expressions messed up our URLs, and due to the placeholders they provided for the 
            // inserted strings, the URLs are extra long. This makes sure we start with a clean, ASCII
            // compatible URL
            string cleanURL = TextContent.MakeASCIIViewableText(webAddress);
            // The cleaned address is started like any application, with no arguments.
            LaunchApplication(cleanURL, null);
        }
        
        [ActionAttr(null, @"LaunchFile1_DescriptionKey")]
        static public void LaunchFile(
            [ActionParam(ActionParamType.FilePicker, "LaunchFile1_fileName_desc")] string fileName)
        {
            LaunchApplication(fileName, null);
        }
        
        [ActionAttr(null, @"LaunchFile2_DescriptionKey")]
        static public void LaunchFile(
            [ActionParam(ActionParamType.FilePicker, "LaunchFile2_fileName_desc")] string fileName, 
            [ActionParam("LaunchFile2_arguments_desc")] string arguments)
        {
            LaunchApplication(fileName, arguments);
        }

        [ActionAttr(null, "LaunchApplication1_DescriptionKey")]
        static public void LaunchApplication(
            [ActionParam(ActionParamType.ExeFilePicker, "LaunchApplication1_applicationName_desc")] string applicationName)
        {
            LaunchApplication(applicationName, null);
        }
        
        [ActionAttr(null, @"LaunchApplication2_DescriptionKey")]
        static public void LaunchApplication(
            [ActionParam(ActionParamType.ExeFilePicker, "LaunchApplication2_applicationName_desc")] string applicationName, 
            [ActionParam("LaunchApplication2_arguments_desc")] string arguments)
        {
            // A null or empty name does nothing; arguments may be null.
            if (String.IsNullOrEmpty(applicationName))
                return;
            Process AppProcess = new Process();
            AppProcess.StartInfo.FileName = applicationName;
            AppProcess.StartInfo.Arguments = arguments;
            // Start returns once the process is launched, without waiting for it. A failure to
            // start is not caught here and reaches the caller.
            AppProcess.Start();
        }

        [ActionAttr(null, @"PrintProject0_DescriptionKey")]
        static public void PrintProject(AtomContext context)
        {
            // A null main window ends the action quietly. Otherwise the root project is printed
            // scaled and in landscape through the application's print manager.
            MainWindow mainWin = context.MainWindow;
            if (mainWin == null) 
                return;
            
            PrintProject(context, mainWin.AppMngr.PrintMngr, 
                mainWin.ProjectContext.RootProject, PrintType.Scale, true);
        }

        static void PrintProject(AtomContext context, PrintManager printMngr, 
            MpsProject project, PrintType printType, bool landscape)
        {            
            // A null print manager or project skips printing entirely.
            if (printMngr == null || project == null) 
                return;

            // Fresh printer settings are built on each call and initialised by PrintManager before
            // landscape is applied, so that initialisation cannot replace the landscape choice.
            PrinterSettings printerSettings = new PrinterSettings();
            PrintManager.InitPrinterSettings(printerSettings);
            printerSettings.DefaultPageSettings.Landscape = landscape;

            // Printing changes our focus.  We need to set it back to the console afterwards.
            // This is a problem, because the Engine is generally not aware that the focus has changed.
            PelteMex.Atom.Atom focus = context.MainWindow.Focus;

            printMngr.PrintProject(project, true, printType, printerSettings, false, true);

            context.MainWindow.Focus = focus;
        }

        [ActionAttr(null, "LoadWordList_DescriptionKey")]
        static public AseListVar LoadWordList(
            [ActionParam("LoadWordList_fileName_desc")] string fileName)
        {
            // A missing file yields null rather than an empty list.
            if (!File.Exists(fileName))
                return null;

            List<string> wordList = new List<string>();
            StreamReader stream = null;

            try
            {
                string wordLine;
                // The reader detects the encoding from a byte order mark. Each line is trimmed,
                // and blank lines are kept as empty strings.
                stream = new StreamReader(fileName, true);
                while ((wordLine = stream.ReadLine()) != null)
                    wordList.Add(wordLine.Trim());

                return new AseListVar(wordList);
            }
            catch (IOException)
            {
                // Only IOException is caught here. The finally block closes the reader on every
                // path, including the return inside try.
                return null;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }
 
        [ActionAttr(null, "SaveWordList_DescriptionKey")]
        static public void SaveWordList(
            [ActionParam("SaveWordList_filename_desc")] string filename, 
            [ActionParam("SaveWordList_words_desc")] AseListVar words)
        {
            StreamWriter stream = null;

            try
            {
                // The file is overwritten, not appended, and written as UTF-16 with a byte order
                // mark, which LoadWordList's reader can detect.
                stream = new StreamWriter(filename, false, Encoding.Unicode);

                if (stream == null)
                    return;

                // The counter is zero-based while list elements are 1-based, hence wordCtr + 1.
                // Elements that are not strings are skipped, and only IOException is caught.
                for (int wordCtr = 0; wordCtr < words.Count; wordCtr++)
                {
                    string wordLine = words.GetElement(wordCtr + 1) as string;
                    if (wordLine != null)
                        stream.WriteLine(wordLine);
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
        }

        /// <summary>
        /// Checks the symbol side first and falls back to the dictionary only if the part of speech
        /// is still Unknown. The result is formatted by StringFromPOS, so an unresolved pair comes
        /// out as the name of Unknown.
        /// </summary>
        private static string PartOfSpeechFromPair(SymbolatedTextPair pair)
        {
            PartOfSpeech pos = PartOfSpeech.Unknown;

            // Get POS from Symbol
            if (pair.SymbolRef != null && !string.IsNullOrEmpty(pair.SymbolID))
            {
                Lexeme lexeme = null;

                // first, see if we have a Sense with a DefaultLexeme
                Sense sense = pair.SymbolRef.GetSense();
                if (sense != null)
                {
                    // Lexeme lookup order is the sense's DefaultLexeme, then the DefaultLexeme of
                    // the sense linked by SymbolOf, then the symbol's best lexeme for the pair's
                    // word. The first non-null lexeme wins.
                    lexeme = sense.DefaultLexeme;
                    if (lexeme == null)
                    {
                        // see if the Symbol.Sense has a DefaultLexeme
                        Sense symbolSense = (Sense)sense.GetLinkedToken(TagRelationEnum.SymbolOf);
                        if (symbolSense != null)
                            lexeme = symbolSense.DefaultLexeme;
                    }
                }

                // get lexeme directly from Symbol
                if (lexeme == null)
                {
                    // Reached when there was no sense or neither sense supplied a lexeme.
                    Symbol symbol = pair.SymbolRef.GetSymbol();
                    if (symbol != null)
                        lexeme = symbol.GetBestLexeme(pair.Word);
                }

                if (lexeme != null)
                    pos = lexeme.ParentParteme.POS;
            }

            // Get POS from dictionary
            if (pos == PartOfSpeech.Unknown)
            {
                // An inexact dictionary lookup on the word itself. It also covers pairs that have
                // no symbol reference or an empty symbol ID.
                List<Parteme> partemeList = LWDataManager.ActiveLemmaBoss.GetInexactPartemeList(pair.Word);
                if (partemeList != null && partemeList.Count > 0)
                {
                    // sort parteme list by highest frequency
                    partemeList.Sort(delegate(Parteme parteme1, Parteme parteme2) 
                                        {return parteme2.Frequency - parteme1.Frequency;});
                    pos = partemeList[0].POS;
                }
            }

            return StringFromPOS(pos);
        }

        private static string StringFromPOS(PartOfSpeech pos)
        {
            // When the enum value prints as comma-separated names, only the first is kept, so a
            // value printing as "A, B" yields "A".
            string str = pos.ToString();
            string[] parts = str.Split(new char[] {','});
            if (parts.Length == 0)
                return str;

            return parts[0].Trim();
        }

        private static PartOfSpeech PartOfSpeechFromDictList(List<Parteme> partemeList)
        {
            // Sorts the caller's list in place by descending frequency and returns the first
            // entry's part of speech; an empty list throws on the index.
            partemeList.Sort(delegate(Parteme a, Parteme b) {return b.Frequency - a.Frequency;});
            return partemeList[0].POS;
        }

        /// <summary>
        /// Convert AseListVar to List<string>
        /// </summary>
        private static List<string> AseStringListToStringList(AseListVar aseList)
        {
            // Null input gives null, not an empty list. Elements are read from 1 to Count, and any
            // entry that is not a string or is empty is dropped.
            List<string> wordList = null;

            if (aseList != null)
            {
                wordList = new List<string>();
                for (int wordCtr = 1; wordCtr <= aseList.Count; wordCtr++)
                {
                    string wordStr = aseList.GetElement(wordCtr) as string;
                    if (!string.IsNullOrEmpty(wordStr))
                        wordList.Add(wordStr);
                }
            }

            return wordList;
        }


        [ActionAttr(null, "SymbolsForWord1_DescriptionKey", ActionCategory.Vocabulary)]
        static public AseListVar SymbolsForWord(
            [ActionParam("SymbolsForWord1_label_desc")] string label)
        {
            // Defaults are exactMatch true and library null.
            return SymbolsForWord(label, true, null);
        }

        [ActionAttr(null, "SymbolsForWord2_DescriptionKey", ActionCategory.Vocabulary)]
        static public AseListVar SymbolsForWord(
            [ActionParam("SymbolsForWord2_label_desc")] string label, 
            [ActionParam("SymbolsForWord2_exactMatch_desc")] bool exactMatch)
        {
            return SymbolsForWord(label, exactMatch, null);
        }

        [ActionAttr(null, "SymbolsForWord3_DescriptionKey", ActionCategory.Vocabulary)]
        static public AseListVar SymbolsForWord(
            [ActionParam("SymbolsForWord3_label_desc")] string label, 
            [ActionParam("SymbolsForWord3_exactMatch_desc")] bool exactMatch,
            [ActionParam("SymbolsForWord3_library_desc")] string library)
        {

            List<SymbolReference> symbolRefList = 
                LWDataManager.LanguageManager.GetSymbolRefListFromExactLabel(label, exactMatch, library);

            // No matches give null rather than an empty list.
            if (symbolRefList == null || symbolRefList.Count == 0)
                return null;

            List<string> identifierList = new List<string>();
            // Identifiers are deduplicated, keeping the order in which they are first seen.
            foreach (SymbolReference symbolRef in symbolRefList)
            {
                if (!identifierList.Contains(symbolRef.Identifier))
                    identifierList.Add(symbolRef.Identifier);
            }

            return new AseListVar(identifierList);
        }

        [ActionAttr(null, "SymbolsFromTag1_DescriptionKey", ActionCategory.Vocabulary)]
        static public AseListVar SymbolsFromTag(
            [ActionParam("SymbolsFromTag1_tag_desc")] string tag)
        {
            // Library defaults to null.
            return SymbolsFromTag(tag, null);
        }

        [ActionAttr(null, "SymbolsFromTag2_DescriptionKey", ActionCategory.Vocabulary)]
        static public AseListVar SymbolsFromTag(
            [ActionParam("SymbolsFromTag2_tag_desc")] string tag, 
            [ActionParam("SymbolsFromTag2_library_desc")] string library)
        {
            List <Symbol> symbolList = 
                LWDataManager.LanguageManager.GetSymbolListFromTag(tag, library);

            if (symbolList == null || symbolList.Count == 0)
                return null;

            List<string> identifierList = new List<string>();
            foreach (Symbol symbol in symbolList)
            {
                // SymbolsForWord returns reference identifiers unchanged, but these identifiers
                // get a "SYM:" prefix here. Duplicates are checked on the prefixed form.
                string symbolId = String.Format("SYM:{0}", symbol.Identifier);
                if (!identifierList.Contains(symbolId))
                    identifierList.Add(symbolId);
            }

            return new AseListVar(identifierList);
        }

        /// <summary>
        /// Returns the best symbol to represent the given word.
        /// </summary>
        [ActionAttr(null, "BestSymbolForWord_DescriptionKey", ActionCategory.Vocabulary)]
        static public string BestSymbolForWord(AtomContext context,
            [ActionParam("BestSymbolForWord_word_desc")] string word)
        {
            SymbolReference symbolRef = LWDataManager.GetBestSymbolRef(word, context.MainWindow.MediaManager);
            // Null when no reference is found; otherwise the result is the reference's identifier
            // string.
            if (symbolRef == null)
                return null;
            return symbolRef.Identifier;
        }

#endregion
    }
}
