/*
 * Turns each TitanAction into lines of script text, split across exporters by action family:
 * variables and macros, infrared, text insertion, speech, navigation and the message display. Each
 * exporter switches on ActionType. Multi-line output is added to the result list as it is built,
 * and the single scriptCommand, if set, is appended last, so lines keep their emitted order.
 * Action types with no script form call AddWarning with the board and emit nothing. The
 * programming exporter also declares globals through ExportGlobalVariable and sets
 * NeedsVariableRefresh when a changed variable is embedded in a label, and the static flags here
 * change the text it produces.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using ProjectSys;
using PelteMex.Atom;
using ICSharpCode.SharpZipLib.Zip;


namespace PelteMex.TitanConverter
{
	public partial class AtlasPort
	{
        #region Properties

        /// <summary>
        /// Set this to true to use the old Atlas 3.21 behavior of using the text property of a cell
        /// when there are actions that need the text (speech, infrared, insert text)
        /// </summary>
        public static bool UseEmbeddedTextForActions = false;

        /// <summary>
        /// Read by the AdjustVariable export: when true, the adjusted variable is wrapped in
        /// ToNumber or ToString before the addition or subtraction; when false, the plain "x = x +
        /// y" or "x = x - y" form is written.
        /// </summary>
        public static bool UseTypeCoercion = true;

        public static bool UseBackgroundImages = false;

        /// <summary>
        /// Set this to true to use script to adjust the position of background images.
        /// </summary>
        public static bool UseScriptedCentering = false;

        public static bool UseProgressBar = true;

        #endregion Properties

        /// <summary>
        /// Callback signature that carries a progress message together with a correlation
        /// identifier string.
        /// </summary>
        public delegate void ProgressEventHandler(string message, string CorrelationID);

        #region Exporters

        /// <summary>
        /// Exports the passed in titanAction to script code that executes the action programmatically.
        /// </summary>
        /// <param name="titanAction">The atlasAction.</param>
        /// <returns></returns>
        public List<string> ExportActionProgramming(TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard)
        {
            // Hold the two strings unpacked from the action's data buffer for the assign and
            // adjust cases. The single-string cases also reuse leftSide.
            string leftSide = null;
            string rightSide = null;

            // The last line of output. It is appended after the switch only when non-null, so any
            // lines a case adds to returnValue directly always come before it.
            string scriptCommand = null;

            List<string> returnValue = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.AssignVariable:
                    // Unpacks the target variable text and the value text from the action's raw
                    // Data bytes.
                    GetTwoStringsFromDataBuffer(titanAction.Data, out leftSide, out rightSide);
                    // Keeps the value text as it was before conversion, because the
                    // plain-assignment branch passes this text, not the converted expression, as
                    // the initial value of the declared global.
                    string rightSideNoComment = rightSide;

                    rightSide = ConvertEmbeddedToExpression(rightSide, titanButton, titanBoard);
                    // A trailing "<#>" on the target asks for the value to be spread into one
                    // variable per character, plus a length variable, instead of a single
                    // assignment.
                    if (leftSide.EndsWith("<#>"))
                    {
                        // Removes the three-character "<#>" marker, so "word<#>" becomes "word"
                        // before name conversion.
                        leftSide = leftSide.Substring(0, leftSide.Length - "<#>".Length);
                        leftSide = ConvertLeftSideVariable(leftSide);
                        //test to see if it's atlas vars vs. explicit, bc curly bracket case needs the name adjusted
                        //afterward (no closing discard "}" required)
                        string lengthVar = null;
                        // A name wrapped in braces is a computed variable reference, so the suffix
                        // must be joined inside the braces. For "{x}" the closing brace is dropped
                        // and the format yields {x + "_length"}; a plain name "word" simply yields
                        // word_length.
                        if (leftSide.StartsWith("{") && leftSide.EndsWith("}"))
                        {
                            lengthVar = string.Format("{0} + \"_length\"}}", leftSide.Substring(0, leftSide.Length - "}".Length));
                        }
                        else
                        {
                            lengthVar = string.Format("{0}_length", leftSide);
                        }
                        // Declares the length variable as a global with an empty initial value, so
                        // the StringLength assignment below has a declared target.
                        ExportGlobalVariable(lengthVar, "");

                        // The first emitted line stores the character count of the converted value
                        // in the length variable.
                        returnValue.Add(string.Format("{0} = StringLength({1})", lengthVar, rightSide));

                        //export out the individual variables to move the array out to
                        if (!ContainsVariable(leftSide)) //this check is important so we don't
                        {                                //overwrite our newly 'exploded' vars
                            // Declares leftSide1 through leftSide{ExplosionLimit}. For example,
                            // with "word" and a limit of 3 this declares word1, word2 and word3.
                            for (int i = 1; i <= ExplosionLimit; i++)
                            {
                                ExportGlobalVariable(string.Format("{0}{1}", leftSide, i), "");
                            }
                        }

                        // Runtime loop over each character position. For a value "cat", the length
                        // is 3 and the loop sets word1 = "c", word2 = "a", word3 = "t".
                        returnValue.Add(string.Format(@"LOOP indexer FROM 1 TO {0} STEP 1", lengthVar));                        
                            if (leftSide.StartsWith("{") && leftSide.EndsWith("}"))
                            {//should test for internal enclosing brackets, and combine them like this
                                // For a braced name "{x}", this emits {x + indexer} = Mid(value,
                                // indexer, 1), so the index is concatenated inside the existing
                                // computed reference.
                                returnValue.Add(string.Format(@"{0} + indexer}} = Mid({1}, indexer, 1)", leftSide.Substring(0, leftSide.Length - "}".Length), rightSide));
                            }
                            else
                            {//else, combine the brackets correctly, like this
                                // For a plain name, the doubled braces in the format produce
                                // literal braces: {"word" + indexer} = Mid(value, indexer, 1).
                                returnValue.Add(string.Format(@"{{""{0}"" + indexer}} = Mid({1}, indexer, 1)", leftSide, rightSide));
                            }
                        // Closes the fill loop. Every LOOP line emitted here is paired with its
                        // own END line.
                        returnValue.Add("END");

                        ////discarding logic: loops through the remaining indexed variables and clears them out.  This is needed because the
                        ////variables can be exercised out of order and we can't just stop at a NULL value.
                        returnValue.Add(string.Format(@"LOOP indexer FROM {0} + 1 TO {1} STEP 1", lengthVar, ExplosionLimit));

                            if (leftSide.StartsWith("{") && leftSide.EndsWith("}"))
                            {
                                // Same concatenation rule as the fill loop, for braced names,
                                // assigning NULL instead of a character.
                                returnValue.Add(string.Format(@"{0} + indexer}} = NULL", leftSide.Substring(0, leftSide.Length - "}".Length)));
                            }
                            else
                            {
                                // Same literal-brace form as the fill loop, for plain names,
                                // assigning NULL.
                                returnValue.Add(string.Format(@"{{""{0}"" + indexer}} = NULL", leftSide));
                            }
                        returnValue.Add("END");
                    }
                    else
                    {
                        // Plain assignment: one "name = expression" line is emitted, using the
                        // converted value.
                        leftSide = ConvertLeftSideVariable(leftSide);
                        // Only names without a brace are declared as globals. A braced name is
                        // resolved at run time, so there is no fixed name to declare.
                        if (!leftSide.Contains("{"))
                        {
                            ExportGlobalVariable(leftSide, rightSideNoComment);
                        }
                        // Becomes the single output line for the plain-assignment path, appended
                        // after the switch.
                        scriptCommand = string.Format("{0} = {1}", leftSide, rightSide);

                        //check to see if any labels have had their variables changed
                        if (VariableEmbeddedInLabel(leftSide))
                            NeedsVariableRefresh = true;
                    }
                    break;

                // Picks the arithmetic form from the shape of the value text. The checks run in
                // order: a positive number, a negative number, a negated braced variable, then
                // general text with or without variables.
                case TitanActionEnum.AdjustVariable:
                    GetTwoStringsFromDataBuffer(titanAction.Data, out leftSide, out rightSide);
                    leftSide = ConvertLeftSideVariable(leftSide);
                    // A numeric literal is written as is. With coercion on, "5" on variable x
                    // gives x = ToNumber(x) + 5.
                    if (IsPositiveNumber(rightSide))
                    {
                        if (UseTypeCoercion)
                        {
                            scriptCommand = string.Format("{0} = ToNumber({0}) + {1}", leftSide, rightSide);
                        }
                        else
                        {
                            scriptCommand = string.Format("{0} = {0} + {1}", leftSide, rightSide);
                        }
                    }
                    else if (IsNegativeNumber(rightSide))
                    {
                        // Substring(1) drops the minus sign so the value is subtracted. With
                        // coercion on, "-5" on x gives a line that subtracts 5 from ToNumber(x).
                        if (UseTypeCoercion)
                        {
                            scriptCommand = string.Format("{0} =\tToNumber({0}) - {1}", leftSide, rightSide.Substring(1));
                        }
                        else
                        {
                            scriptCommand = string.Format("{0} = {0} - {1}", leftSide, rightSide.Substring(1));
                        }
                    }
                    //handle case where curly brackets are present around int var in subtract case
                    else if (rightSide[0] == '-' && rightSide.Substring(1).StartsWith("{") && rightSide.EndsWith("}"))
                    {
                        // Handles a value like "-{n}". The sign is removed before conversion, so
                        // only the braced reference is turned into an expression and then
                        // subtracted.
                        if (UseTypeCoercion)
                        {
                            scriptCommand = string.Format("{0} = ToNumber({0}) - {1}", leftSide, ConvertEmbeddedToExpression(rightSide.Substring(1), titanButton, titanBoard));
                        }
                        else
                        {
                            scriptCommand = string.Format("{0} = {0} - {1}", leftSide, ConvertEmbeddedToExpression(rightSide.Substring(1), titanButton, titanBoard));
                        }
                    }
                    else if (UseTypeCoercion && !ContainsVariable(rightSide))
                    {
                        // With coercion on and no variable in the value, the target is turned to
                        // text with ToString and the converted value is joined onto it.
                        scriptCommand = string.Format("{0} = ToString({0}) + {1}", leftSide, ConvertEmbeddedToExpression(rightSide, titanButton, titanBoard));
                    }
                    else if (UseTypeCoercion)
                    {
                        // With coercion on and a variable in the value, the target goes through
                        // ToNumber and the converted value is added.
                        scriptCommand = string.Format("{0} = ToNumber({0}) + {1}", leftSide, ConvertEmbeddedToExpression(rightSide, titanButton, titanBoard));
                    }
                    else
                    {
                        // With coercion off, every value that is not a numeric literal or a
                        // negated braced variable lands here, with no conversion call around the
                        // target.
                        scriptCommand = string.Format("{0} = {0} + {1}", leftSide, ConvertEmbeddedToExpression(rightSide, titanButton, titanBoard));
                    }

                    //check to see if any labels have had their variables changed
                    if (VariableEmbeddedInLabel(leftSide))
                        NeedsVariableRefresh = true;
                    break;

                // If the macro name contains a variable, the call is made through CallMacro with
                // thisObject, because the macro to call is only known at run time.
                case TitanActionEnum.RunMacro:
                    if (ContainsVariable(titanAction.GetString()))
                    {
                        scriptCommand = string.Format("CallMacro({0}, thisObject)", GetMacroName(titanAction.GetString(), titanButton, titanBoard));
                    }
                    else
                    {
                        string macroName = GetMacroName(titanAction.GetString(), titanButton, titanBoard);
                        // Looks up the named macro in the current page's record. If it is not
                        // found, or has no parameters, the call is written with empty parentheses.
                        MpsMacro macro = CurrentAtlasPage.PageRecord.GetMacro(macroName);
                        if (macro != null && macro.Params.Length > 0)
                        {
                            // Builds a comma-separated list of the macro's own parameter names to
                            // pass through. Parameters a and b give "Name(a, b)".
                            string parameterList = macro.Params[0].Name;
                            for (int i = 1; i < macro.Params.Length; ++i)
                            {
                                parameterList = string.Format("{0}, {1}", parameterList, macro.Params[i].Name);
                            }
                            scriptCommand = string.Format("{0}({1})", macroName, parameterList);
                        }
                        else
                        {
                            scriptCommand = string.Format("{0}()", macroName);
                        }
                    }
                    break;

                case TitanActionEnum.SpeakVariable:
                    leftSide = titanAction.GetString();
                    // The name is converted from the action's string. System variables are then
                    // replaced by the expression produced for them with this board.
                    leftSide = ConvertLeftSideVariable(titanAction.GetString());

                    if (IsSystemVariable(leftSide))
                    {
                        leftSide = ConvertSystemVariableToExpression(leftSide, titanBoard);
                    }

                    scriptCommand = string.Format("SpeakText({0})", leftSide);
                    
                    break;

                case TitanActionEnum.DisplayVariable:
                    leftSide = titanAction.GetString();
                    // Unlike SpeakVariable, assignment markers are removed from the string before
                    // name conversion.
                    leftSide = RemoveVariableAssignmentMarkers(leftSide);
                    leftSide = ConvertLeftSideVariable(leftSide);
                    if (IsSystemVariable(leftSide))
                    {
                        leftSide = ConvertSystemVariableToExpression(leftSide, titanBoard);
                    }
                    // Inserts the variable's value as text.
                    scriptCommand = string.Format("InsertText({0})", leftSide);
                    break;

                case TitanActionEnum.Comment:
                    // Emitted as a script comment line starting with an apostrophe.
                    scriptCommand = string.Format("' {0}", titanAction.GetString());
                    break;

                case TitanActionEnum.Delay:
                    // When Data is present, the delay comes from a converted text value in
                    // milliseconds and is divided by 1000 at run time. Otherwise Flags holds the
                    // milliseconds, so a Flags value of 1500 gives Sleep(1.5).
                    if (titanAction.Data != null)
                    {//it's a variable, so use that string for the delay action
                        scriptCommand = string.Format("Sleep(ToNumber({0}) / 1000)", ConvertEmbeddedToAction(titanAction.GetString(), titanButton, titanBoard));
                    }
                    else
                    {
                        scriptCommand = string.Format("Sleep({0})", titanAction.Flags / 1000.0f);
                    }
                    break;

                case TitanActionEnum.AssignFromDisplay:
                    leftSide = titanAction.GetString();
                    leftSide = ConvertLeftSideVariable(leftSide);
                    // Copies the current message window text into the converted variable.
                    scriptCommand = string.Format("{0} = GetMessageWindowText()", leftSide);
                    //check to see if any labels have had their variables changed
                    if (VariableEmbeddedInLabel(leftSide))
                        NeedsVariableRefresh = true;
                    break;

                case TitanActionEnum.WriteVariable:
                case TitanActionEnum.ReadVariables:
                    // Reading and writing variables has no script form. Both types only add a
                    // ReadWriteVariables warning, and the list comes back empty.
                    AddWarning(WarningTypeEnum.ReadWriteVariables, titanBoard);
                    break;
            }
            // Shared tail: appending the single command last keeps it after any lines a case added
            // earlier.
            if (scriptCommand != null)
            {
                returnValue.Add(scriptCommand);
            }

            return returnValue;
        }

        /// <summary>
        /// Exports the passed in atlasAction to script code that executes an infrared signal.
        /// </summary>
        /// <param name="titanAction">The atlasAction.</param>
        /// <returns></returns>
        public List<string> ExportActionInfrared(TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard)
        {
            // No case assigns this, so the method always returns an empty list. Its only effect is
            // the warning.
            string scriptCommand = null;
            List<string> returnValue = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.SendInfrared:
                case TitanActionEnum.SendX10:
                case TitanActionEnum.SendTash:
                case TitanActionEnum.SendGewa:
                case TitanActionEnum.EnqueueInfrared:
                case TitanActionEnum.FlushInfraredQueue:
                case TitanActionEnum.ClearInfraredQueue:
                {
                    // Every infrared, X10 and switch-output action type listed records one
                    // Infrared warning for the board.
                    AddWarning(WarningTypeEnum.Infrared, titanBoard);
                    break;
                }
            }

            if (scriptCommand != null)
            {
                returnValue.Add(scriptCommand);
            }

            return returnValue;
        }

        /// <summary>
        /// Exports the passed in atlasAction to script code that executes an insertion action.
        /// </summary>
        /// <param name="titanAction">The atlasAction.</param>
        /// <returns></returns>
        public List<string> ExportActionInsert(TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard)
        {
            string scriptCommand = null;
            List<string> returnValue = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.Type:
                    {
                        // Gets the text the key is meant to produce, taken from the action and the
                        // button.
                        string actionString = GetIndicatedText(titanAction, titanButton);

                        bool isSingleCharacter = false;
                        if (actionString.Length == 1)
                            isSingleCharacter = true;
                        // Short path for a single character, used unless the action is both glued
                        // to the next one and marked DoNotBackspace.
                        if (isSingleCharacter && (!titanAction.HasFlag(ActionFlags.GlueToNext) || (titanAction.HasFlag(ActionFlags.GlueToNext) && !titanAction.HasFlag(ActionFlags.DoNotBackspace))))
                        {
                                char c = actionString[0];
                                if (Char.IsLetter(c))
                                {
                                    if (Char.IsUpper(c))
                                    {
                                        // A letter gives two lines: the character as written with
                                        // no modifier, then the shifted form of its other case.
                                        // "A" gives None:A then Shift:a, and "a" gives None:a then
                                        // Shift:A.
                                        scriptCommand = string.Format(@"InsertKey(""None:{0}"")", c);
                                        returnValue.Add(scriptCommand);
                                        scriptCommand = string.Format(@"InsertKey(""Shift:{0}"")", Char.ToLower(c));
                                    }
                                    else
                                    {
                                        scriptCommand = string.Format(@"InsertKey(""None:{0}"")", c);
                                        returnValue.Add(scriptCommand);
                                        scriptCommand = string.Format(@"InsertKey(""Shift:{0}"")", Char.ToUpper(c));
                                    }
                                }
                                else
                                {
                                    // Non-letters are paired with their shifted symbol from the US
                                    // keyboard layout, so "1" gives None:1 then Shift:!.
                                    char shiftedChar = c;
                                    switch (c)
                                    {
                                        case '1': shiftedChar = '!'; break;
                                        case '2': shiftedChar = '@'; break;
                                        case '3': shiftedChar = '#'; break;
                                        case '4': shiftedChar = '$'; break;
                                        case '5': shiftedChar = '%'; break;
                                        case '6': shiftedChar = '^'; break;
                                        case '7': shiftedChar = '&'; break;
                                        case '8': shiftedChar = '*'; break;
                                        case '9': shiftedChar = '('; break;
                                        case '0': shiftedChar = ')'; break;
                                        case '-': shiftedChar = '_'; break;
                                        case '=': shiftedChar = '+'; break;
                                        case '[': shiftedChar = '{'; break;
                                        case ']': shiftedChar = '}'; break;
                                        case ';': shiftedChar = ':'; break;
                                        case '\'': shiftedChar = '"'; break;
                                        case ',': shiftedChar = '<'; break;
                                        case '.': shiftedChar = '>'; break;
                                        case '/': shiftedChar = '?'; break;
                                        case '`': shiftedChar = '~'; break;
                                    }
                                    scriptCommand = string.Format(@"InsertKey(""None:{0}"")", c);
                                    // A character missing from the table, such as a space, keeps
                                    // shiftedChar equal to c, so only the None line is emitted.
                                    if (shiftedChar != c)
                                    {
                                        returnValue.Add(scriptCommand);
                                        scriptCommand = string.Format(@"InsertKey(""Shift:{0}"")", shiftedChar);
                                    }
                                }
                        }
                        else if (actionString == "\r\n")
                        {
                            // A CRLF pair becomes a single new-line call instead of inserted text.
                            scriptCommand = "InsertNewLine()";
                        }
                        else
                        {
                            // Glued text inserts the button label instead of the literal text.
                            if (titanAction.HasFlag(ActionFlags.GlueToNext))
                            {
                                scriptCommand = "InsertLabel()";
                                if (!titanAction.HasFlag(ActionFlags.DoNotBackspace))
                                {
                                    // An empty string leaves lastChar as '\0', which falls to the
                                    // default case and so adds a Backspace.
                                    char lastChar = '\0';
                                    if (actionString.Length > 0)
                                    {
                                        lastChar = actionString[actionString.Length - 1];
                                    }
                                    // If the text ends in a space or one of the listed punctuation
                                    // marks, only InsertLabel() is written. Otherwise
                                    // InsertLabel() is followed by Backspace(). For example,
                                    // "hello" gives both lines and "hello " gives one.
                                    switch (lastChar)
                                    {
                                        case ' ':
                                        case '.':
                                        case '?':
                                        case '!':
                                        case ',':
                                        case ';':
                                        case ':':
                                            break;
                                        default:
                                            returnValue.Add(scriptCommand);
                                            scriptCommand = "Backspace()";
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Plain text: embedded references are converted, and line breaks
                                // are then turned into markup inside InsertText.
                                actionString = ConvertEmbeddedToAction(actionString, titanButton, titanBoard);
                                scriptCommand = string.Format("InsertText({0})", ConvertReturnsToMarkup(actionString));
                            }
                        }
                        break;
                    }
                case TitanActionEnum.WriteText:
                    string filename;
                    string text;
                    // The data buffer holds the target file name, followed by the text to write.
                    GetTwoStringsFromDataBuffer(titanAction.Data, out filename, out text);

                    // fix errant newline commands
                    text = text.Replace("\r\n", "\\r\\n");

                    // CRLF pairs in the text become the literal escape \r\n before conversion, and
                    // "\n" is added after the text. The last argument is FALSE when
                    // DoNotOverwriteExistingFiles is set and TRUE otherwise.
                    scriptCommand = string.Format("WriteTextToFile({0}, {1} + \"\\n\", {2})",
                        ConvertEmbeddedToAction(filename, titanButton, titanBoard),
                        ConvertEmbeddedToAction(text, titanButton, titanBoard),
                        titanAction.HasFlag(ActionFlags.DoNotOverwriteExistingFiles) ? "FALSE" : "TRUE");
                    break;
            }

            if (scriptCommand != null)
            {
                returnValue.Add(scriptCommand);
            }

            return returnValue;
        }

        /// <summary>
        /// Exports the passed in atlasAction to script code that executes a speech action.
        /// </summary>
        /// <param name="titanAction">The atlasAction.</param>
        /// <returns></returns>
        public List<string> ExportActionSpeech(TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard)
        {
            string scriptCommand = null;
            List<string> returnValue = new List<string>();

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.Speak:
                    // With SpeakWord set, the button label is spoken. Otherwise the action text is
                    // converted and spoken, with line breaks turned into markup (second argument
                    // true).
                    if (titanAction.HasFlag(ActionFlags.SpeakWord))
                    {
                        scriptCommand = "SpeakLabel()";
                    }
                    else
                    {
                        string actionString = ConvertEmbeddedToAction(titanAction.GetString(), titanButton, titanBoard);
                        scriptCommand = string.Format("SpeakText({0})", ConvertReturnsToMarkup(actionString, true));
                    }
                    break;
                case TitanActionEnum.ReadWithHighlighting:
                {
                    // Words and symbols are highlighted unless HighlightWordOnly is set, in which
                    // case only words are.
                    string highlightMode = "HighlightWordAndSymbol";
                    if (titanAction.HasFlag(ActionFlags.HighlightWordOnly))
                    {
                        highlightMode = "HighlightWord";
                    }
                    scriptCommand = string.Format(@"ReadAndHighlight(thisObject, ""{0}"", TRUE)", highlightMode);
                    break;
                }
                case TitanActionEnum.SpeakFile:
                    // Resolves the text source path for this board. Both branches below use it.
                    string path = GetTextSourcePath(titanAction.GetString(), titanBoard);

                    if (titanAction.HasFlag(ActionFlags.SpeakRandomLine))
                    {
                        // Random-line mode reads the file now, during export. A missing file adds
                        // only a SpeakFileRandomMissing warning and emits nothing.
                        if (!File.Exists(path))
                        {
                            AddWarning(WarningTypeEnum.SpeakFileRandomMissing, titanBoard);
                        }
                        else
                        {
                            // Decoded with Windows code page 1252. Each non-empty trimmed line
                            // becomes one SpeakText inside a RANDOM ... END block, with double
                            // quotes backslash-escaped. A file of blank lines yields an empty
                            // block.
                            string[] contents = File.ReadAllLines(path, Encoding.GetEncoding(1252));
                            returnValue.Add("RANDOM");                         
                            {
                                foreach (string s in contents)
                                {
                                    string temp = s.Trim().Replace("\"","\\\"");
                                    if (temp.Length > 0)
                                        returnValue.Add(string.Format("SpeakText(\"{0}\")", temp));
                                }
                            }
                            returnValue.Add("END");                            
                        }
                    }
                    else
                    {
                        // Whole-file speech is loaded at run time by LoadTextFromFile, but a
                        // SpeakFile warning is still recorded.
                        AddWarning(WarningTypeEnum.SpeakFile, titanBoard);
                        scriptCommand = string.Format("SpeakText(LoadTextFromFile({0}))", ConvertEmbeddedToAction(path, titanButton, titanBoard));
                    }
                    break;
                case TitanActionEnum.CancelSpeech:
                    // Cancel and pause have no script form here, so each only adds its warning.
                    AddWarning(WarningTypeEnum.CancelSpeech, titanBoard);
                    break;
                case TitanActionEnum.PauseSpeech:
                    AddWarning(WarningTypeEnum.PauseSpeech, titanBoard);
                    break;
            }

            if (scriptCommand != null)
            {
                returnValue.Add(scriptCommand);
            }

            return returnValue;
        }

        /// <summary>
        /// Exports the passed in atlasAction to script code that executes a navigation action.
        /// </summary>
        /// <param name="titanAction">The atlasAction.</param>
        /// <returns></returns>
        public List<string> ExportActionNavigation(TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard)
        {
            string scriptCommand = null;
            List<string> returnValue = new List<string>();            

            switch (titanAction.ActionType)
            {                
                case TitanActionEnum.ChangeBoard:
                case TitanActionEnum.PopUpBoard:
                case TitanActionEnum.ReturnToBookmark:
                case TitanActionEnum.Return:
                    // Runs before the type switch, so for these four types ClearMessageWindow()
                    // comes first in the output, ahead of any ClosePopup() or page call, unless
                    // DoNotClearMessageDisplay is set.
                    if (!titanAction.HasFlag(ActionFlags.DoNotClearMessageDisplay))
                    {
                        returnValue.Add("ClearMessageWindow()");
                    }
                    break;
            }

            switch (titanAction.ActionType)
            {
                case TitanActionEnum.ChangeBoard:
                    // When leaving from a popup board, the popup is closed first, then the target
                    // page is opened.
                    if (titanBoard.IsPopup)
                    {
                        returnValue.Add("ClosePopup()");
                    }
                    scriptCommand = string.Format("OpenPage({0})", GetPageIdentifier(titanAction.GetString(), titanButton, titanBoard));
                    break;
                case TitanActionEnum.PopUpBoard:
                    // The Data layout is the board name ending in the first zero byte, then two
                    // 32-bit integers in the machine's byte order: width at offset nul+1 and
                    // height at nul+5. Each is passed through ConvertDimension.
                    int nulIndex = Array.IndexOf(titanAction.Data, (byte)0);
                    int width = ConvertDimension(BitConverter.ToInt32(titanAction.Data, nulIndex + 1));
                    int height = ConvertDimension(BitConverter.ToInt32(titanAction.Data, nulIndex + 5));
                    scriptCommand = string.Format("OpenPopup({0}, TRUE, {1}, {2})", GetPageIdentifier(titanAction.GetString(), titanButton, titanBoard), width, height);
                    break;
                case TitanActionEnum.SetBookmark:
                    // Saves the current page path under the "PageBookmark" string setting.
                    // ReturnToBookmark reads the same key back.
                    scriptCommand = "SetStringSetting(\"PageBookmark\", GetCurrentPagePath())";
                    break;
                case TitanActionEnum.ReturnToBookmark:
                    if (titanBoard.IsPopup)
                    {
                        returnValue.Add("ClosePopup()");
                    }
                    scriptCommand = "OpenPage(GetStringSetting(\"PageBookmark\"))";
                    break;
                case TitanActionEnum.Return:
                case TitanActionEnum.ChangeBoardBack://made change to make back greedy and handle popups.
                    // A back or return from a popup closes the popup instead of moving back in
                    // page history.
                    if (titanBoard.IsPopup)
                    {
                        scriptCommand = "ClosePopup()";
                    }
                    else
                    {
                        scriptCommand = "BackPage()";
                    }
                    break;
                case TitanActionEnum.ChangeBoardForward:
                    scriptCommand = "ForwardPage()";
                    break;
            }

            if (scriptCommand != null)
            {
                returnValue.Add(scriptCommand);
            }
            return returnValue;
        }

        /// <summary>
        /// Exports the passed in atlasAction to script code that manipulates the message display.
        /// </summary>
        /// <param name="titanAction">The atlasAction.</param>
        /// <returns></returns>
        public List<string> ExportActionMessageDisplay(TitanAction titanAction, TitanButton titanButton, TitanBoard titanBoard)
        {
            string scriptCommand = null;
            List<string> returnValue = new List<string>();

            // Simple editing and cursor actions map one-to-one to a single script call.
            switch (titanAction.ActionType)
            {
                case TitanActionEnum.Cut:
                    scriptCommand = "Cut()";
                    break;
                case TitanActionEnum.Copy:
                    scriptCommand = "Copy()";
                    break;
                case TitanActionEnum.Paste:
                    scriptCommand = "Paste()";
                    break;
                case TitanActionEnum.Delete:
                    scriptCommand = "Backspace()";
                    break;
                case TitanActionEnum.Clear:
                    scriptCommand = "ClearMessageWindow()";
                    break;
                case TitanActionEnum.SelectAll:
                    scriptCommand = "SelectAll()";
                    break;
                case TitanActionEnum.SayMessageDisplay:
                    scriptCommand = "Speak()";
                    break;
                case TitanActionEnum.SaySelection:
                    scriptCommand = "Speak(\"Selection\")";
                    break;
                case TitanActionEnum.PrintMessageDisplay:
                    scriptCommand = "PrintMessageWindow()";
                    break;
                case TitanActionEnum.ScrollUp:
                    scriptCommand = "MoveCursor(\"PageDown\")";
                    break;
                case TitanActionEnum.ScrollDown:
                    scriptCommand = "MoveCursor(\"PageUp\")";
                    break;
                case TitanActionEnum.MoveUp:
                    scriptCommand = "MoveCursor(\"Up\")";
                    break;
                case TitanActionEnum.MoveDown:
                    scriptCommand = "MoveCursor(\"Down\")";
                    break;
                case TitanActionEnum.LeftChar:
                    scriptCommand = "MoveCursor(\"Left\")";
                    break;
                case TitanActionEnum.LeftWord:
                    scriptCommand = "MoveCursor(\"WordBack\")";
                    break;
                case TitanActionEnum.LeftSentence:
                    scriptCommand = "MoveCursor(\"SentenceBack\")";
                    break;
                case TitanActionEnum.LeftReturn:
                    scriptCommand = "MoveCursor(\"ParagraphBack\")";
                    break;
                case TitanActionEnum.LeftBegin:
                    scriptCommand = "MoveCursor(\"DocumentBegin\")";
                    break;
                case TitanActionEnum.RightChar:
                    scriptCommand = "MoveCursor(\"Right\")";
                    break;
                case TitanActionEnum.RightWord:
                    scriptCommand = "MoveCursor(\"WordForward\")";
                    break;
                case TitanActionEnum.RightSentence:
                    scriptCommand = "MoveCursor(\"SentenceForward\")";
                    break;
                case TitanActionEnum.RightReturn:
                    scriptCommand = "MoveCursor(\"ParagraphForward\")";
                    break;
                case TitanActionEnum.RightEnd:
                    scriptCommand = "MoveCursor(\"DocumentEnd\")";
                    break;
                case TitanActionEnum.RemoveLast:
                    scriptCommand = "Undo()";
                    break;
                //Atlas' definition for selection left char : select text from the insertion point to the left by 1 character
                // script definition of selection (from script reference): selection is the currently selected text, or from the cursor to the beginning/end of document if no selection
                case TitanActionEnum.SelectLeftChar:
                    // Each selection case emits the same four lines: begin a selection, move to
                    // the start or end edge of the selection, move one unit, then end the
                    // selection. Left selections move the start edge backward, and right
                    // selections move the end edge forward.
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"Left\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectLeftWord:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"WordBackward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectLeftSentence:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"SentenceBackward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectLeftReturn:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"ParagraphBackward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectLeftBegin:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"DocumentBegin\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectRightChar:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"Right\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectRightWord:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"WordForward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectRightSentence:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"SentenceForward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectRightReturn:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"ParagraphForward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.SelectRightEnd:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"DocumentEnd\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.RetractLeftChar:
                    // Retract cases move the same edge the opposite way: the start edge moves
                    // forward, or the end edge moves backward, so the selection shrinks by one
                    // unit.
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"Right\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.RetractLeftWord:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"WordForward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.RetractLeftSentence:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"SentenceForward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.RetractLeftReturn:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionStart\")");
                    returnValue.Add("MoveCursor(\"ParagraphForward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.RetractRightChar:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"Left\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.RetractRightWord:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"WordBackward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.RetractRightSentence:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"SentenceBackward\")");
                    returnValue.Add("EndSelection()");
                    break;
                case TitanActionEnum.RetractRightReturn:
                    returnValue.Add("BeginSelection()");
                    returnValue.Add("MoveCursor(\"SelectionEnd\")");
                    returnValue.Add("MoveCursor(\"ParagraphBackward\")");
                    returnValue.Add("EndSelection()");
                    break;
                // The types listed from here down emit nothing from this exporter and return an
                // empty list. The bookmark and speech types also appear in the navigation and
                // speech exporters.
                case TitanActionEnum.CapsNext:
                    break;
                case TitanActionEnum.CapsOn:
                    break;
                case TitanActionEnum.CapsOff:
                    break;
                case TitanActionEnum.NormalVolumeUp:
                    break;
                case TitanActionEnum.NormalVolumeDown:
                    break;
                case TitanActionEnum.Quit:
                    break;
                case TitanActionEnum.Shutdown:
                    break;
                case TitanActionEnum.Picture:
                    break;
                case TitanActionEnum.PictureSpeech:
                    break;
                case TitanActionEnum.PictureSound:
                    break;
                case TitanActionEnum.PictureMovie:
                    break;
                case TitanActionEnum.Random:
                    break;
                case TitanActionEnum.EndRandom:
                    break;
                case TitanActionEnum.X10:
                    break;
                case TitanActionEnum.Animate:
                    break;
                case TitanActionEnum.LaunchApplication:
                    break;
                case TitanActionEnum.PlayMovie:
                    break;
                case TitanActionEnum.PreviewText:
                    break;
                case TitanActionEnum.PreviewSpoken:
                    break;
                case TitanActionEnum.PreviewSound:
                    break;
                case TitanActionEnum.AccessMethod:
                    break;
                case TitanActionEnum.SetBookmark:
                    break;
                case TitanActionEnum.ReturnToBookmark:
                    break;
                case TitanActionEnum.PauseSpeech:
                    break;
                case TitanActionEnum.CancelSpeech:
                    break;
                case TitanActionEnum.Design:
                    break;
            }
            if (scriptCommand != null)
            {
                returnValue.Add(scriptCommand);
            }

            return returnValue;
        }
        

        #endregion Exporters

        /// <summary>
        /// Static, so this single object is shared by every AtlasPort instance.
        /// </summary>
        private static object MyExportPageLock = new object();

        /// <summary>
        /// Also static and shared by all instances, separate from the page-export object above.
        /// </summary>
        private static object exportTextLock = new object();
	}
}
