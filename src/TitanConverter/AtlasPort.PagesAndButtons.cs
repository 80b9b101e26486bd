/*
 * Converts Titan boards and their buttons into Atlas pages and button atoms, and supplies the
 * helpers that conversion uses. Those helpers turn brace-embedded text into script expressions,
 * collect popup board paths, keep a stack of open script blocks, and map fonts, layouts and
 * regions. ExportPage drives one board: it resolves the target project, creates and names the
 * page, and exports variables, macros, background and page scripts. It then calls ExportGroup,
 * which walks the button tree recursively and dispatches each button by type. The export methods
 * pass their work along through the shared CurrentAtlasPage, CurrentAtlasParent,
 * CurrentAtlasButton and CurrentAtlasAtom fields, so per-button helpers depend on
 * ExportActionButton having set the current button first. The block helpers treat TitanBlockList
 * as a stack whose last entry is the innermost open block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Text;
using System.Text.RegularExpressions;
using PelteMex;
using PelteMex.Themes;
using PelteMex.Atom;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.TitanConverter
{
    /// <summary>
    /// Port Titan content to Atlas.
    /// </summary>
    public partial class AtlasPort
    {
        #region Scripting Tools

        /// <summary>
        /// Shorthand for ConvertEmbeddedToX with useEmbedded false and isVariable true, so plain
        /// text pieces are passed through CleanVariableName before being quoted.
        /// </summary>
        public string ConvertEmbeddedToVariable(string embeddedText, TitanButton titanButton, TitanBoard titanBoard)
        {
            return ConvertEmbeddedToX(embeddedText, titanButton, titanBoard, false, true);
        }

        /// <summary>
        /// Builds one expression from text containing {name} placeholders. Placeholders become
        /// variable or system expressions, and the literal pieces between them are quoted unless
        /// numeric, with pieces joined by " + ". Trace for "Hi {x} there" with both flags false:
        /// the literal "Hi " becomes "\"Hi \"", then " + " and the cleaned x, then " + \" there\"".
        /// With useEmbedded true, placeholders instead become {:code='...'} markup and literal text
        /// is copied unchanged.
        /// </summary>
        public string ConvertEmbeddedToX(string embeddedText, TitanButton titanButton, TitanBoard titanBoard, bool useEmbedded, bool isVariable)
        {
            StringBuilder sb = new StringBuilder(2 * embeddedText.Length);
            int currentIndex = 0;
            // Only the presence of an opening brace is tested here; text without one is handled as
            // a single literal.
            int startIndex = embeddedText.IndexOf("{");
            int endIndex = 0;

            if (startIndex < 0)
            {
                // Without placeholders the result is the text unchanged in embedded mode, a bare
                // number such as 42, a cleaned name in variable mode, or otherwise the text
                // wrapped in double quotes.
                if (useEmbedded)
                {
                    return embeddedText;
                }

                if (IsNumber(embeddedText))
                {
                    return embeddedText;
                }
                if (isVariable)
                {
                    return CleanVariableName(embeddedText);
                }
                return string.Format("\"{0}\"", embeddedText);
            }

            // Each pass consumes one placeholder together with the literal text in front of it.
            while (startIndex >= 0)
            {
                // An opening brace with no closing brace after it ends the loop, and the rest of
                // the text is handled by the trailing-literal step after the loop.
                endIndex = embeddedText.IndexOf("}", startIndex + "{".Length);
                if (endIndex < 0)
                {
                    break;
                }
                string varName = embeddedText.Substring(startIndex + "{".Length, endIndex - startIndex - "{".Length);
                // Remove label for expression ::
                int gropuIndex = varName.IndexOf("::");
                // Everything from the first "::" onward is dropped and a DefaultVariable warning
                // is recorded. For example, "{count::grp}" yields the name "count".
                if (gropuIndex >= 0)
                {
                    AddWarning(WarningTypeEnum.DefaultVariable, titanBoard);
                    varName = varName.Substring(0, gropuIndex);
                }
                // A nested placeholder means the first '}' closed an inner brace, so the text is
                // rescanned from the outer '{' counting depth. For "{a{b}}" the depth runs 1, 2,
                // 1, 0, which moves endIndex to the last brace and makes the name "a{b}".
                if (varName.Contains("{"))
                {
                    // find matching bracket
                    int nMatchingBrackets = 1;
                    for (int ii = startIndex + 1; ii < embeddedText.Length; ii++)
                    {
                        if (embeddedText[ii] == '{')
                        {
                            nMatchingBrackets++;
                        }
                        else if (embeddedText[ii] == '}')
                        {
                            nMatchingBrackets--;
                        }

                        if (nMatchingBrackets == 0)
                        {
                            endIndex = ii;
                            varName = embeddedText.Substring(startIndex + "{".Length, endIndex - startIndex - "{".Length);
                            break;
                        }
                    }

                    // When the braces never balance, the remaining braces are replaced with X, and
                    // endIndex stays at the first '}' found.
                    if (0 != nMatchingBrackets)
                    {
                        varName = varName.Replace("}", "X").Replace("{", "X");
                    }
                    else
                    {
                        // A balanced inner expression is converted recursively in variable mode
                        // and wrapped in literal braces again; the doubled braces in the format
                        // string produce single '{' and '}'.
                        varName = string.Format("{{{0}}}", this.ConvertEmbeddedToX(varName, titanButton, titanBoard, false, true));
                    }
                }
                else
                {
                    // Names that IsSystemVariable recognises are turned into an expression for the
                    // board; all other names go through CleanVariableName.
                    if (IsSystemVariable(varName))
                    {
                        varName = ConvertSystemVariableToExpression(varName, titanBoard);
                    }
                    else
                    {
                        varName = CleanVariableName(varName);
                    }
                }
                // Literal text between the previous placeholder and this one; when nothing has
                // been written yet, it is emitted without a leading " + ".
                if (startIndex > currentIndex)
                {
                    string str = embeddedText.Substring(currentIndex, startIndex - currentIndex);
                    if (sb.Length == 0)
                    {
                        if (useEmbedded)
                        {
                            sb.Append(str);
                        }
                        else if (IsNumber(str))
                        {
                            sb.Append(str);
                        }
                        else
                        {
                            // Variable mode still quotes the literal, but only after cleaning it
                            // as a name.
                            if (isVariable)
                            {
                                sb.AppendFormat("\"{0}\"", CleanVariableName(str));
                            }
                            else
                            {
                                sb.AppendFormat("\"{0}\"", str);
                            }
                        }
                    }
                    else
                    {
                        // In embedded mode literals are concatenated directly as markup text, with
                        // no operator.
                        if (useEmbedded)
                        {
                            sb.Append(str);
                        }
                        else if (IsNumber(str))
                        {
                            sb.AppendFormat(" + {0}", str);
                        }
                        else
                        {
                            if (isVariable)
                            {
                                sb.AppendFormat(" + \"{0}\"", CleanVariableName(str));
                            }
                            else
                            {
                                sb.AppendFormat(" + \"{0}\"", str);
                            }
                        }
                    }
                }
                // Moves past the closing brace and finds the next placeholder; the next startIndex
                // is needed below to tell whether this placeholder is the whole text.
                currentIndex = endIndex + "}".Length;
                startIndex = embeddedText.IndexOf("{", currentIndex);

                // Embedded mode emits the converted name as a code markup tag instead of an
                // expression term.
                if (useEmbedded)
                {
                    sb.AppendFormat("{{:code='{0}'}}", varName);
                }
                else
                {
                    // The placeholder opens the expression, so no " + " goes in front of it.
                    if (sb.Length == 0)
                    {
                        if (AtlasPort.UseTypeCoercion)
                        {
                            // Use type coercion only when text consists of a value and nothing else.
                            if (startIndex < 0 && embeddedText.Length == currentIndex)
                            {
                                // No type coercion
                                sb.Append(varName);
                            }
                            else
                            {
                                // With coercion enabled and more text around the value, the
                                // leading value is wrapped. For example, "{n} items" gives
                                // ToString(n) + " items", while "{n}" alone stays n.
                                sb.AppendFormat("ToString({0})", varName);
                            }
                        }
                        else
                        {
                            sb.Append(varName);
                        }
                    }
                    else
                    {
                        // Later placeholders are joined to the expression with " + ".
                        sb.AppendFormat(" + {0}", varName);
                    }
                }
            }
            // Literal text after the last closed placeholder, or after an unclosed brace, is
            // appended. It is quoted unless it is numeric or embedded mode is on.
            if (embeddedText.Length > currentIndex)
            {
                string str = embeddedText.Substring(currentIndex);
                if (useEmbedded)
                {
                    sb.Append(str);
                }
                else if (IsNumber(str))
                {
                    sb.AppendFormat(" + {0}", str);
                }
                else
                {
                    if (isVariable)
                    {
                        sb.AppendFormat(" + \"{0}\"", CleanVariableName(str));
                    }
                    else
                    {
                        sb.AppendFormat(" + \"{0}\"", str);
                    }
                }
            }
            return sb.ToString();
        }

        #endregion

        #region Popup Boards

        /// <summary>
        /// Appends the lowercased target paths of the board's PopUpBoard actions to the caller's
        /// list, adding each path once. The caller owns the list, so it can collect paths across
        /// several boards.
        /// </summary>
        public void AddPopups(TitanBoard titanBoard, List<string> popupBoardPathList)
        {
            List<TitanAction> popupActionList = this.GetSpecificActionList(titanBoard, TitanActionEnum.PopUpBoard);
            foreach (TitanAction titanAction in popupActionList)
            {
                string boardPath = titanAction.GetString().ToLower();
                // Do not add variable popup board pathes.
                if (this.ContainsVariable(boardPath))
                {
                    continue; 
                }
                // The duplicate test compares the already lowercased strings, so two paths that
                // differ only in case count as one entry.
                if (!popupBoardPathList.Contains(boardPath))
                {
                    popupBoardPathList.Add(boardPath);
                }
            }
        }

        /// <summary>
        /// Compares boards by file name without directory or extension. Only the candidate is
        /// lowercased, while list entries are compared as stored, and AddPopups stores them
        /// lowercased. For example, "Boards\Menu.bm2" becomes "menu" and matches the entry
        /// "x\menu.bm2".
        /// </summary>
        public bool IsBoardPathInList(string boardPath, List<string> popupBoardPathList)
        {
            string boardPathCompare = Path.GetFileNameWithoutExtension(boardPath).ToLower();
            foreach (string popupBoardPath in popupBoardPathList)
            {
                string boardLookup = Path.GetFileNameWithoutExtension(popupBoardPath);
                if (boardPathCompare == boardLookup)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends every .bm2 file found under basePath, including subfolders when useRecursion is
        /// set. A missing directory leaves the list unchanged.
        /// </summary>
        public void FillBoardPathList(string basePath, List<string> boardPathList, bool useRecursion)
        {
            if (!Directory.Exists(basePath))
            {
                return;
            }
            string[] titanFileList = Directory.GetFiles(basePath, "*.bm2", useRecursion ? System.IO.SearchOption.AllDirectories : System.IO.SearchOption.TopDirectoryOnly);
            if (titanFileList != null && titanFileList.Length > 0)
            {
                boardPathList.AddRange(titanFileList);
            }
        }

        #endregion

        #region Block Tools

        /// <summary>
        /// Empties the block stack, discarding every open block.
        /// </summary>
        public void RemoveBlocks()
        {
            this.TitanBlockList.Clear();
        }

        /// <summary>
        /// Removes and returns the innermost block. When BlockTail reports Null, nothing is removed
        /// and Null is returned, which ClearBlock uses as its stop signal.
        /// </summary>
        public TitanBlockEnum PopBlock()
        {
            TitanBlockEnum tbe = this.BlockTail;
            if (TitanBlockEnum.Null != tbe)
            {
                this.TitanBlockList.RemoveAt(this.TitanBlockList.Count - 1);
            }
            return tbe;
        }

        /// <summary>
        /// The pushed block becomes the innermost entry, the one that PopBlock and BlockTail look
        /// at.
        /// </summary>
        public void PushBlock(TitanBlockEnum blockType)
        {
            this.TitanBlockList.Add(blockType);
        }

        /// <summary>
        /// Reports whether any open block matches the target, searching from innermost to outermost
        /// with IsBlockMatch. With All as the target, any open block at all is enough.
        /// </summary>
        public bool InBlock(TitanBlockEnum targetBlockType)
        {
            if (!this.InAnyBlock)
            {
                return false;
            }

            if (targetBlockType == TitanBlockEnum.All)
            {
                return true;
            }

            for (int index = TitanBlockList.Count - 1; index >= 0; index--)
            {
                TitanBlockEnum currentBlockType = TitanBlockList[index];
                if (this.IsBlockMatch(targetBlockType, currentBlockType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Group targets match several concrete block kinds: AnyIf matches If and ElseIf,
        /// AnyConditional also matches Else, and AnyRandom matches both random kinds. Every other
        /// target needs exact equality. Group values are only expanded on the target side, so
        /// IsBlockMatch(AnyIf, Else) is false.
        /// </summary>
        public bool IsBlockMatch(TitanBlockEnum targetBlockType, TitanBlockEnum currentBlockType)
        {
            if (targetBlockType == TitanBlockEnum.AnyIf)
            {
                // Output string arrangment for if block.
                // if-block & elseif-block have a lot in common with each other
                if (currentBlockType == TitanBlockEnum.If || currentBlockType == TitanBlockEnum.ElseIf)
                {
                    return true;
                }
            }
            else if (targetBlockType == TitanBlockEnum.AnyConditional)
            {
                // all conditionals are compatible with each other
                if (currentBlockType == TitanBlockEnum.If || currentBlockType == TitanBlockEnum.ElseIf || currentBlockType == TitanBlockEnum.Else)
                {
                    return true;
                }
            }
            else if (targetBlockType == TitanBlockEnum.AnyRandom)
            {
				// all random blocks are compatible with each other
				if (currentBlockType == TitanBlockEnum.RandomWithOption || currentBlockType == TitanBlockEnum.RandomWithoutOption)
                {
                    return true;
                }
            }
            else if (currentBlockType == targetBlockType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pops blocks up to and including the innermost matching one, so blocks opened inside it
        /// are discarded too. For example, [If, RandomWithOption, Else] cleared with AnyIf pops
        /// Else, then RandomWithOption, then If, leaving the stack empty. With no match the stack
        /// is left untouched, and with All only an entry equal to All stops the popping.
        /// </summary>
        public void ClearBlock(TitanBlockEnum targetBlockType)
        {
            if (!this.InBlock(targetBlockType))
            {
                return;
            }
            TitanBlockEnum currentBlockType = TitanBlockEnum.Null;
            do
            {
                currentBlockType = this.PopBlock();
                // Stops once the stack is empty, so the loop cannot spin on Null.
                if (TitanBlockEnum.Null == currentBlockType)
                {
                    break;
                }
            }
            while (!this.IsBlockMatch(targetBlockType, currentBlockType));
        }

        /// <summary>
        /// Replaces the innermost matching block in place and returns true. For example, [If,
        /// RandomWithOption] with SwapBlock(AnyIf, Else) becomes [Else, RandomWithOption]. Returns
        /// false, with nothing changed, when no block matches.
        /// </summary>
        public bool SwapBlock(TitanBlockEnum oldBlockType, TitanBlockEnum newBlockType)
        {
            for (int index = TitanBlockList.Count - 1; index >= 0; index--)
            {
                TitanBlockEnum currentBlockType = TitanBlockList[index];
                if (this.IsBlockMatch(oldBlockType, currentBlockType))
                {
                    TitanBlockList[index] = newBlockType;
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Export Tools

        public void ExportPageFolder(TitanBoard titanBoard)
        {
            // Not sure what the import folder export stuff was for so doing nothing here
        }

        /// <summary>
        /// Converts one board into one saved Atlas page. The whole conversion runs under the static
        /// MyExportPageLock, so exports from any instance run one at a time while they change the
        /// current-page fields and the project.
        /// </summary>
        public void ExportPage(TitanBoard titanBoard)
        {
            lock (AtlasPort.MyExportPageLock)
            {
                string targetFolderPath = this.GetAtlasPageFolder(titanBoard);
                // Forward slashes are turned into backslashes before the relative project lookup.
                targetFolderPath = targetFolderPath.Replace("/", "\\");
                MpsProject targetProject = this.ParentProject;
                // An empty folder path leaves the parent project as the target.
                if ((null != targetFolderPath) && (0 < targetFolderPath.Length))
                {
                    targetProject = this.ParentProject.GetProjectRelative(targetFolderPath);
                }
                // A missing subproject is created, and if creating it also yields null, the parent
                // project is used.
                if (null == targetProject)
                {
                    targetProject = this.ParentProject.AddRelativeProject(targetFolderPath);
                }
                if (null == targetProject)
                {
                    targetProject = this.ParentProject;
                }

                // A fresh page is created for each board and prepared from the board's full path
                // before it is named.
                this.CurrentAtlasPage = Page.Factory(this.LocalMainWindow);
                CurrentAtlasPage.PreparePageForEvneliaImport(titanBoard.FullPath);
                string worthyPath = titanBoard.Name;
                // Finds a free name by trying "Name", then "Name 1", "Name 2" and so on. Once
                // suffix reaches 1000, the loop stops and "Name 999" is used even if it is taken.
                int suffix = 1;
                while (targetProject.Contains(worthyPath) && suffix < 1000)
                {
                    worthyPath = string.Format("{0} {1}", titanBoard.Name, suffix++);
                }
                CurrentAtlasPage.Name = worthyPath;
                // If the page cannot be added, the export ends here and nothing is saved.
                if (!Page.AddPage(this.LocalMainWindow.ProjectContext, this.CurrentAtlasPage, targetProject, null, false)) return;

                // The page becomes the parent of top-level buttons, and the current button and
                // atom are cleared so that values from the previous page are not reused.
                this.CurrentAtlasParent = this.CurrentAtlasPage;
                this.CurrentAtlasButton = null;
                this.CurrentAtlasAtom = null;

                AnalyzeMovableButtons(titanBoard);

                // With snapback off, the whole page acts as a drop target.
                if (this.SnapbackMethod == TitanSnapbackEnum.SnapbackOff)
                {
                    this.CurrentAtlasPage.IsTarget = true;
                }

                FindEmbeddedVariables(titanBoard);
                ExportLocalMacros(titanBoard);
                ExportLocalVariables(titanBoard);

                // The page takes the background button's view bounds. EstablishButtonNames runs
                // before ExportGroup, which later copies each button's Name through
                // ExportButtonName.
                this.CurrentAtlasPage.BoundingBox = titanBoard.BackgroundButton.ViewBoundingBox;
                EstablishButtonNames(titanBoard);

                // The page background comes from the background button's body colour, and the
                // border is hidden by making it transparent with zero width.
                this.CurrentAtlasPage.BgColor = ConvertColor(titanBoard.BackgroundButton.BodyColor);
                this.CurrentAtlasPage.BorderColor = System.Drawing.Color.Transparent;
                this.CurrentAtlasPage.BorderWidth = 0;

                // A background image is attached only when the option is on and the board has a
                // background graphic; the image is stretched to fill the page.
                if (UseBackgroundImages)
                {
                    if (this.HasBackgroundImage(titanBoard))
                    {
                        TitanItem graphicItem = this.GetBackgroundGraphic(titanBoard);
                        if (graphicItem != null)
                        {
                            this.CurrentAtlasPage.BkgImage = this.CreateSymbolRef(graphicItem);
                            this.CurrentAtlasPage.BkgImageWrap = AtomImageWrap.Stretch;
                        }
                    }
                }

                TitanButton selectButton = this.GetSpecificButton(titanBoard, TitanButtonType.Message);

                // Quick-mode pages declare quickMode and quickOption, and quickSource only when
                // the board has a quick picture. They reset these both when the page opens and
                // when it closes, so each visit starts at "None" or "Default".
                if (titanBoard.HasQuickMode)
                {
                    // Main window variables
                    this.ExportLocalVariable("quickMode", "None");
                    this.ExportLocalVariable("quickOption", "Default");
                    if (titanBoard.HasQuickPicture)
                    {
                        this.ExportLocalVariable("quickSource", "Default");
                    }

                    // Start page scripting
                    this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.PageOpen, "quickMode = \"None\"");
                    this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.PageOpen, "quickOption = \"Default\"");
                    if (titanBoard.HasQuickPicture)
                    {
                        this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.PageOpen, "quickSource = \"Default\"");
                    }

                    // End page scripting
                    this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.PageClose, "quickMode = \"None\"");
                    this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.PageClose, "quickOption = \"Default\"");
                    if (titanBoard.HasQuickPicture)
                    {
                        this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.PageClose, "quickSource = \"Default\"");
                    }

                    // When a QuickText action exists, SaveChanges() runs on close only if every
                    // quick picture saves its changes; otherwise a QuickTextSave warning is
                    // recorded instead.
                    if (this.HasSpecificAction(titanBoard, TitanActionEnum.QuickText))
                    {
                        if (AllQuickPicturesSaveChanges(titanBoard))
                        {
                            this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.PageClose, "SaveChanges()");
                        }
                        else
                        {
                            AddWarning(WarningTypeEnum.QuickTextSave, titanBoard);
                        }
                    }
                }

                if (titanBoard.HasPreviewDisplay)
                {
                    // With a preview display, a highlight clears the preview button's text.
                    this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.Highlighted, "if isHighLight\nSetText(\"preview_button\", \"\")\nend");
                }

                // The background button's actions and items go onto the page itself, because
                // CurrentAtlasParent is still the page at this point. ExportGroup(null, ...) then
                // exports the top-level buttons.
                if (titanBoard.BackgroundButton.HasActions)
                {
                    this.ExportButtonActions(titanBoard.BackgroundButton, titanBoard);
                }
                if (titanBoard.BackgroundButton.HasItems)
                {
                    this.ExportButtonItems(titanBoard.BackgroundButton, titanBoard);
                }
                this.ExportGroup(null, titanBoard);
                // On a target page with snapback on, dropping onto the page cancels the drag and
                // returns.
                if (this.CurrentAtlasPage.IsTarget && this.SnapbackMethod == TitanSnapbackEnum.SnapbackOn)
                {
                    this.ImportSimpleScript(this.CurrentAtlasPage, ScriptEventType.TargetAdd, "CancelDragDrop()\r\nRETURN");
                }

                // Save and close board
                this.CurrentAtlasPage.Parent = this.LocalMainWindow;
                // The parent window is attached only for the duration of each Save. The page is
                // saved, reset with false, saved again the same way, and then closed.
                this.CurrentAtlasPage.Save();
                this.CurrentAtlasPage.Parent = null;

                this.CurrentAtlasPage.Reset(false);
                this.CurrentAtlasPage.Parent = this.LocalMainWindow;
                this.CurrentAtlasPage.Save();
                this.CurrentAtlasPage.Parent = null;

                this.CurrentAtlasPage.Close();
            }
        }

        /// <summary>
        /// Exports the children of parentButton in list order, where null means the board's top
        /// level, creating one atom per handled type. A child that has its own ChildButton is
        /// exported recursively with the atom just created as CurrentAtlasParent, and the previous
        /// parent is restored afterwards. An exception ends the current group with a ButtonExport
        /// warning. Because each recursive call catches its own exceptions, a failure inside a
        /// nested group does not stop its siblings at this level.
        /// </summary>
        public void ExportGroup(TitanButton parentButton, TitanBoard titanBoard)
        {
            try
            {
                List<TitanButton> buttonList = this.GenerateChildList(parentButton, titanBoard, false);
                // A parent that has a child button but yields an empty child list produces
                // nothing.
                if ((null != parentButton) && (null != parentButton.ChildButton) && (0 == buttonList.Count))
                {
                    return;
                }
                // The custom scan sequence is decided from the first child only and applied to the
                // current Atlas parent.
                if ((0 < buttonList.Count) && (buttonList[0].InCustomSequence))
                {
                    this.CurrentAtlasParent.GroupScanType = GroupScanType.Custom;
                }
                foreach (TitanButton thisButton in buttonList)
                {
                    switch (thisButton.ButtonType)
                    {
                        case TitanButtonType.Message:
                            this.ExportMessageDisplay(thisButton, parentButton, titanBoard);
                            break;
                        case TitanButtonType.Preview:
                            this.ExportPreviewDisplay(thisButton, parentButton, titanBoard);
                            break;
                        case TitanButtonType.Action:
                        case TitanButtonType.Symbolate:
                            this.ExportActionButton(thisButton, parentButton, titanBoard);
                            break;
                        case TitanButtonType.Prediction:
                            this.ExportPredictionButton(thisButton, parentButton, titanBoard);
                            break;
                    }
                    if (null != thisButton.ChildButton)
                    {
                        // The atom most recently stored in CurrentAtlasButton becomes the parent
                        // for the nested group.
                        AtomOpen saveAtlasParent = this.CurrentAtlasParent;
                        this.CurrentAtlasParent = this.CurrentAtlasButton;
                        this.ExportGroup(thisButton, titanBoard);
                        this.CurrentAtlasParent = saveAtlasParent;
                    }
                }
            }
            catch (Exception ex)
            {
                AddWarning(WarningTypeEnum.ButtonExport, titanBoard);
            }
        }


        /// <summary>
        /// Regular is the empty flag set, so a font with no options stays Regular. Bold plus
        /// underline, for example, gives Bold | Underline.
        /// </summary>
        public FontStyle GetFontStyle(TitanFont titanFont)
        {
            FontStyle fontStyle = FontStyle.Regular;
            if (titanFont.UseBold)
            {
                fontStyle = fontStyle | FontStyle.Bold;
            }
            if (titanFont.UseItalics)
            {
                fontStyle = fontStyle | FontStyle.Italic;
            }
            if (titanFont.UseStrikeOut)
            {
                fontStyle = fontStyle | FontStyle.Strikeout;
            }
            if (titanFont.UseUnderline)
            {
                fontStyle = fontStyle | FontStyle.Underline;
            }
            return fontStyle;
        }

        /// <summary>
        /// A null or empty font name falls back to Arial; the size is passed through unchanged.
        /// </summary>
        public PelteMex.Atom.FontDescr ExportFont(TitanFont titanFont)
        {
            string fontName = titanFont.Name;
            if (string.IsNullOrEmpty(fontName))
            {
                fontName = "Arial";
            }
            return new PelteMex.Atom.FontDescr(fontName, titanFont.Size, this.GetFontStyle(titanFont));
        }

        public void ExportBox(TitanButton titanButton, TitanButton parentButton, TitanBoard titanBoard)
        {
            return;
        }

        /// <summary>
        /// Creates one of four atom classes from the freeform and hotspot flags and adds it under
        /// the current parent, then sets its type, name, region, states, graphics, style, drag and
        /// target behaviour, scan, preview and content. Order matters: the type starts as Symbolate
        /// or Group, ExportButtonType may change it to Standard, and the later branches on
        /// ButtonType choose which content exporter runs. Actions are exported last for every
        /// button.
        /// </summary>
        public void ExportActionButton(TitanButton titanButton, TitanButton parentButton, TitanBoard titanBoard)
        {
            if (titanButton.IsFreeform)
            {
                if (titanButton.IsHotspot)
                {
                    FreeformHotspot freeformHotspot = new FreeformHotspot(this.LocalMainWindow);
                    this.CurrentAtlasButton = freeformHotspot;
                }
                else
                {
                    FreeformButton freeformButton = new FreeformButton(this.LocalMainWindow);
                    this.CurrentAtlasButton = freeformButton;
                }
            }
            else if (titanButton.IsHotspot)
            {
                Hotspot button = new Hotspot(this.LocalMainWindow);
                this.CurrentAtlasButton = button;
            }
            else
            {
                Button button = new Button(this.LocalMainWindow);
                this.CurrentAtlasButton = button;
            }
            // CurrentAtlasAtom is pointed at the same object because ExportButtonName and
            // ExportButtonRegion write through it.
            this.CurrentAtlasAtom = this.CurrentAtlasButton;
            this.CurrentAtlasParent.AddChild(CurrentAtlasButton);

            // Symbolate buttons stay Symbolate only when SymbolateFidelityLevel is below 50. A
            // level of 40 keeps Symbolate, while 50 makes a freeform group.
            if ((titanButton.ButtonType == TitanButtonType.Symbolate) && (this.SymbolateFidelityLevel < 50))
            {
                this.CurrentAtlasButton.ButtonType = ButtonType.Symbolate;
            }
            else
            {
                this.CurrentAtlasButton.ButtonType = ButtonType.Group;
                this.CurrentAtlasButton.LayoutType = AtomLayoutType.FreeForm;
            }
            // Can replace either Group or Symbolate with Standard, so the type tests further down
            // must come after this call.
            this.ExportButtonType(titanButton, titanBoard);
            this.CurrentAtlasButton.Shape = ShapeType.Rectangle;

            this.ExportButtonName(titanButton, titanBoard);
            this.ExportButtonRegion(titanButton, parentButton);
            if (titanButton.IsHidden)
            {
                this.CurrentAtlasButton.Hidden = true;
            }

            // Parent buttons are never selectable themselves. An unselectable parent is also
            // disabled and records a ScanUnselectable warning, while an unselectable non-parent is
            // only made non-selectable.
            if (titanButton.IsParent)
            {
                this.CurrentAtlasButton.Selectable = false;
                if (titanButton.IsUnselectable)
                {
                    this.AddWarning(WarningTypeEnum.ScanUnselectable, titanBoard);
                    this.CurrentAtlasButton.Disabled = true;
                }
            }
            else if (titanButton.IsUnselectable)
            {
                this.CurrentAtlasButton.Selectable = false;
            }
            // Hotspots get no graphics exported, but they still receive style below.
            if (titanButton.IsHotspot == false)
            {
                this.ExportButtonGraphics(titanButton, titanBoard);
            }
            this.ExportButtonStyle(titanButton, titanBoard);
            // A movable sprite cloner drags a copy of itself; any other movable button is moved.
            if (titanButton.IsMovable)
            {
                // Sprite Cloner needs to be handled
                if (titanButton.HasFlag(TitanButtonFlag.SpriteCloner))
                {
                    this.CurrentAtlasButton.DragType = MovableObjectType.Copy;
                }
                else
                {
                    this.CurrentAtlasButton.DragType = MovableObjectType.Move;
                }
            }
            // Target layout overrides the FreeForm layout set earlier. With UseScriptedCentering,
            // AutoCenter needs TargetCenter and no items; without it, TargetCenter alone is
            // enough. A TargetCenter button with one item therefore gets FreeForm with scripted
            // centering and AutoCenter without.
            if (titanButton.IsTarget)
            {
                this.CurrentAtlasButton.IsTarget = true;
                if (UseScriptedCentering)
                {
                    if (titanButton.HasFlag(TitanButtonFlag.TargetCenter) && titanButton.ItemCount == 0)
                    {
                        this.CurrentAtlasButton.LayoutType = AtomLayoutType.AutoCenter;
                    }
                    else
                    {
                        this.CurrentAtlasButton.LayoutType = AtomLayoutType.FreeForm;
                    }
                }
                else
                {
                    if (titanButton.HasFlag(TitanButtonFlag.TargetCenter))
                    {
                        this.CurrentAtlasButton.LayoutType = AtomLayoutType.AutoCenter;
                    }
                    else
                    {
                        this.CurrentAtlasButton.LayoutType = AtomLayoutType.FreeForm;
                    }
                }
            }
            // For button keys only a ButtonKey warning is recorded here.
            if (titanButton.HasButtonKey)
            {
                AddWarning(WarningTypeEnum.ButtonKey, titanBoard);
            }

            this.ExportButtonScan(titanButton, titanBoard);

            this.ExportButtonPreview(titanButton, titanBoard);

            // A quick label, which needs both an AnyQuickLabel action and a Status, takes
            // precedence over symbolate details.
            TitanAction titanAction = this.GetSpecificAction(titanButton, TitanActionEnum.AnyQuickLabel);
            if ((null != titanAction) && (null != titanButton.Status))
            {
                this.ExportQuickLabel(titanAction, titanButton, titanBoard);
            }
            else if (this.CurrentAtlasButton.ButtonType == ButtonType.Symbolate)
            {
                this.ExportSymbolateButtonDetails(titanButton, titanBoard);
            }
            // Group and Symbolate buttons clip their content with Fill.
            if ((this.CurrentAtlasButton.ButtonType == ButtonType.Group) || (this.CurrentAtlasButton.ButtonType == ButtonType.Symbolate))
            {
                this.CurrentAtlasButton.ClipContent = ThemeClipContent.Fill;
            }
            // Standard buttons get a label and symbol, and Group buttons get their items as child
            // atoms; Symbolate buttons already received their content above.
            if (this.CurrentAtlasButton.ButtonType == ButtonType.Standard)
            {
                this.ExportNormalButton(titanButton, titanBoard);
            }
            else if (this.CurrentAtlasButton.ButtonType == ButtonType.Group)
            {
                this.ExportButtonItems(titanButton, titanBoard);
            }

            this.ExportButtonActions(titanButton, titanBoard);
        }

        /// <summary>
        /// Decides whether the current button can become a Standard button with a smart symbol
        /// layout; every early return leaves the type as it was. Targets, buttons with children,
        /// freeform buttons, buttons with more than two items, FidelityLevel 100, and two-item
        /// buttons above fidelity 45 are left alone. A button with no items always becomes Standard
        /// with TopCenter layout.
        /// </summary>
        public void ExportButtonType(TitanButton titanButton, TitanBoard titanBoard)
        {
            // Don't affect targets
            if (titanButton.IsTarget)
            {
                return;
            }

            // Affect ordinary buttons only. NEVER affect any button that has a child
            if (null != titanButton.ChildButton)
            {
                return;
            }

            // ? : replaced null items with simple buttons
            if (0 == titanButton.ItemCount)
            {
                this.CurrentAtlasButton.ButtonType = ButtonType.Standard;
                this.CurrentAtlasButton.SymbolLayout = SmartSymLayout.TopCenter;
                return;
            }

            // Freeform on import button aligned to top making none aligned to left/right. Marked this out for now.
            if (titanButton.IsFreeform)
            {
                return;
            }

            // Don't try to make symlit buttons when there are more than two items.
            if (titanButton.ItemCount > 2)
            {
                return;
            }

            // ? : Don't make symlit buttons unless relatively sure that Atlas can decode the button properly
            if (this.FidelityLevel == 100)
            {
                return;
            }

            // Leave multi-item buttons to their own devices
            if ((this.FidelityLevel > 45) && (2 == titanButton.ItemCount))
            {
                return;
            }

            TitanTextItem textItem0 = titanButton.GetTextItem(0);
            TitanTextItem textItem1 = titanButton.GetTextItem(1);
            TitanItem graphicItem0 = titanButton.GetGraphicItem(0);

            // should either have a text item or a graphic item (not both)
            if (1 == titanButton.ItemCount)
            {
                // A single text item must be vertically centred. If it is also horizontally
                // centred it becomes LabelOnlyCenter, and in every other case the type is left
                // unchanged.
                if (null != textItem0)
                {
                    // vertical alignment -- text has to be vertically within 10000 wu (~.1mm) of the center
                    if (!this.IsTitanItemCenteredVertically(textItem0, titanButton))
                    {
                        return;
                    }

                    // horizontal alignment -- text has to be horizontally within 10000 of the center
                    if (this.IsTitanItemCenteredHorizontally(textItem0, titanButton))
                    {
                        this.CurrentAtlasButton.ButtonType = ButtonType.Standard;
                        this.CurrentAtlasButton.SymbolLayout = SmartSymLayout.LabelOnlyCenter;
                        return;
                    }
                    else if (textItem0.HorizontalAlign != StringAlignment.Near)
                    {
                        return;
                    }
                }
                else if (null != graphicItem0)
                {
                    // vertical alignment -- text has to be vertically within 10000 wu (~.1mm) of the center
                    if (!this.IsTitanItemCenteredVertically(graphicItem0, titanButton))
                    {
                        return;
                    }

                    // horizontal alignment -- text has to be horizontally within 10000 of the center
                    if (!this.IsTitanItemCenteredHorizontally(graphicItem0, titanButton))
                    {
                        return;
                    }
                    this.CurrentAtlasButton.ButtonType = ButtonType.Standard;
                    this.CurrentAtlasButton.SymbolLayout = SmartSymLayout.SymbolOnly;
                    return;
                }
            }
            else if (2 == titanButton.ItemCount)
            {
                // A text item and a graphic must both be horizontally centred and must not overlap
                // vertically too much before the TopCenter or BottomCenter layout is used.
                if ((null != textItem0) && (null != graphicItem0))
                {
                    // This is no good for symlight top, if the arrows are at the very bottom, their vertical center will
                    // be lower than the label text.
                    if (!this.IsTitanItemCenteredHorizontally(textItem0, titanButton))
                    {
                        return;
                    }
                    if (!this.IsTitanItemCenteredHorizontally(graphicItem0, titanButton))
                    {
                        return;
                    }

                    // Rejects the pair when they overlap by more than 10000 units from both sides.
                    // With text Top 0 and Bottom 50000 and graphic Top 30000 and Bottom 90000,
                    // 50000 >= 40000 and 0 <= 80000, so it is rejected. With graphic Top 45000,
                    // 50000 >= 55000 fails, so the pair is accepted.
                    if (textItem0.BoundingBox.Bottom >= graphicItem0.BoundingBox.Top + 10000 &&
                        textItem0.BoundingBox.Top <= graphicItem0.BoundingBox.Bottom - 10000)
                    {
                        // not seem right
                        return;
                    }

                    this.CurrentAtlasButton.ButtonType = ButtonType.Standard;
                    // Text whose top edge lies above the graphic's top edge gives TopCenter;
                    // otherwise the layout is BottomCenter.
                    if (textItem0.BoundingBox.Top < graphicItem0.BoundingBox.Top)
                    {
                        this.CurrentAtlasButton.SymbolLayout = SmartSymLayout.TopCenter;
                    }
                    else
                    {
                        this.CurrentAtlasButton.SymbolLayout = SmartSymLayout.BottomCenter;
                    }
                    return;
                }
            }
            else if ((null != textItem0) && (null != textItem1) && (null != graphicItem0))
            {
                if ((!this.IsTitanItemCenteredHorizontally(textItem0, titanButton)) || (!this.IsTitanItemCenteredHorizontally(textItem1, titanButton)))
                {
                    return;
                }
                this.CurrentAtlasButton.ButtonType = ButtonType.Standard;
                this.CurrentAtlasButton.SymbolLayout = SmartSymLayout.TopCenter;
            }
        }

        // these methods with their complicated offsetting are probably unnecessary. Using Titan values directly since Atlas button width is the same as titan width
        private bool IsTitanItemCenteredHorizontally(TitanItem titanItem, TitanButton titanButton)
        {
            // The starting offset of 500000 lies outside the ±10000 tolerance, so text that is not
            // Center-aligned always counts as off-centre. For centred text, the text box's left
            // edge is compared with the button's centre, while other items compare centre with
            // centre. Example: button Left 0, Width 200000 (centre 100000) and graphic Left 90000,
            // Width 30000 (centre 105000) give xOff 5000, which counts as centred.
            int xOff = 500000;
            if (titanItem is TitanTextItem)
            {
                TitanTextItem textItem = (TitanTextItem)titanItem;
                if (textItem.HorizontalAlign == StringAlignment.Center)
                {
                    xOff = textItem.BoundingBox.Left - (titanButton.BoundingBox.Left + titanButton.BoundingBox.Width / 2);
                }
                else
                {
                    // don't allow non center aligned text for symlight top
                }
            }
            else
            {
                xOff = (titanItem.BoundingBox.Left + titanItem.BoundingBox.Width / 2) - (titanButton.BoundingBox.Left + titanButton.BoundingBox.Width / 2);
            }
            if ((xOff >= -10000) && (xOff <= 10000))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both branches measure the same centre-to-centre offset, using integer division, and
        /// accept anything within ±10000 inclusive. Example: button Top 0, Height 100000 (centre
        /// 50000) and item Top 40000, Height 30000 (centre 55000) give yOff 5000, which counts as
        /// centred.
        /// </summary>
        private bool IsTitanItemCenteredVertically(TitanItem titanItem, TitanButton titanButton)
        {
            int yOff = 500000;
            if (titanItem is TitanTextItem)
            {
                TitanTextItem textItem = (TitanTextItem)titanItem;
                // text box should be taller than the actual text which makes symlight top alignments not work if
                // the text is at the very bottom bc the centers won't match. Balance scan text being at bottom
                // of button bc the textbox is really tall broke this.
                yOff = titanItem.BoundingBox.Top + titanItem.BoundingBox.Height / 2 - (titanButton.BoundingBox.Top + titanButton.BoundingBox.Height / 2);
                
            }
            else
            {
                // but use the center of the bounding rect for everything else since Atlas seems to like that more
                yOff = titanItem.BoundingBox.Top + titanItem.BoundingBox.Height / 2 - (titanButton.BoundingBox.Top + titanButton.BoundingBox.Height / 2);
            }
            if ((yOff >= -10000) && (yOff <= 10000))
            {
                return true;
            }
            return false;
        }

        public void ExportNormalButton(TitanButton titanButton, TitanBoard titanBoard)
        {
            // Label
            TitanTextItem firstTextItem = titanButton.GetFirstTextItem();
            // The first text item supplies the marked-up label, its colour, and a font built from
            // the exported FontDescr.
            if (null != firstTextItem)
            {
                string atlasMarkedUp = ConvertTitanTextToAtlasText(firstTextItem.Text, titanButton, titanBoard);
                // These are unsupported by Atlas - Symlight isn't really part of Atlas, it's a generic control
                this.CurrentAtlasButton.MarkedUpText = atlasMarkedUp;
                this.CurrentAtlasButton.TextColor = ConvertColor(firstTextItem.ItemColor);
                this.CurrentAtlasButton.Font = this.ExportFont(firstTextItem.Font).GetFont();
            }

            // Alternative label - no equivalent
            firstTextItem = titanButton.GetTextItem(1);
            if (null != firstTextItem)
            {
                this.ConvertTitanTextToAtlasText(firstTextItem.Text, titanButton, titanBoard);
            }

            // Symbol
            TitanItem firstGraphicItem = titanButton.GetFirstGraphicItem();
            // A symbol reference is set only when the button has a graphic item.
            if (null != firstGraphicItem)
            {
                this.CurrentAtlasButton.SymbolRef = this.CreateSymbolRef(firstGraphicItem);
            }

            // Set up smartsymlit layout
            this.CurrentAtlasButton.SymbolLayout = CurrentAtlasButton.SymbolLayout;
        }

        /// <summary>
        /// Fills the current symbolate button from the button's Status, which must be non-null here
        /// because its SymbolateInfo, Font and Color are all read. It sets symbol size, location,
        /// spacing, font, justification and colour. It then builds markup from the item list and
        /// derives line leading from the font height.
        /// </summary>
        public void ExportSymbolateButtonDetails(TitanButton titanButton, TitanBoard titanBoard)
        {
            TitanSymbolateInfo titanInfo = titanButton.Status.SymbolateInfo;

            // process info
            PelteMex.Interfaces.SymbolateProperties symInfo = new PelteMex.Interfaces.SymbolateProperties();

            // symbolate symbol height - percent screen height - need to get screen up and down scales for Symlit
            symInfo.height = this.ConvertDimension(titanInfo.GraphicHeight);

            // text location
            symInfo.location = titanInfo.TextOnBottom ? PelteMex.Interfaces.SymbolateLocation.OnTop : PelteMex.Interfaces.SymbolateLocation.OnBottom;

            // words to symbolate
            symInfo.symbolateWhat = SymbolateWordType.All;

            // equal spacing of symbols -- should this make it symsbolate specific?
            if (titanInfo.UseFixedWidth)
                symInfo.symsAllSameWidth = true;

            this.CurrentAtlasButton.SymbolateProps = symInfo;
            // text font
            FontDescr titleFont = this.ExportFont(titanButton.Status.Font);
            this.CurrentAtlasButton.PropertyFont = titleFont;

            // text alignment
            if (titanInfo.HorizontalAlign == StringAlignment.Near)
            {
                this.CurrentAtlasButton.HorzJust = PelteMex.Core.HorizontalJust.Left;
            }
            else if (titanInfo.HorizontalAlign == StringAlignment.Far)
            {
                this.CurrentAtlasButton.HorzJust = PelteMex.Core.HorizontalJust.Right;
            }
            else
            {
                this.CurrentAtlasButton.HorzJust = PelteMex.Core.HorizontalJust.Center;
            }

            // Doesn't seem to exist in Symbolate properties in Evnelia
            this.CurrentAtlasButton.VertJust = PelteMex.Core.VerticalJust.Top;

            // text color
            this.CurrentAtlasButton.PropertyTextColor = this.ConvertColor(titanButton.Status.Color);

            // Reads the items as text entries, each optionally followed by a metafile or bitmap
            // graphic that is consumed in the same pass. For items [T "cat", G, T "dog"], the
            // first pass emits cat with G's symbol and skips over G; the second pass emits dog
            // with "::".
            StringBuilder symString = new StringBuilder(100);
            for (int iItem = 0; iItem < titanButton.ItemCount; iItem++)
            {
                // The loop relies on the item at iItem being a text item, since textItem.Text is
                // read below.
                TitanTextItem textItem = titanButton.ItemList[iItem] as TitanTextItem;
                TitanItem graphicItem = null;
                TitanBitmapItem bitmapItem = null;
                if (iItem + 1 < titanButton.ItemCount)
                {
                    graphicItem = titanButton.ItemList[iItem + 1];
                    TitanMetafileItem metafileItem = graphicItem as TitanMetafileItem;
                    // Only metafile or bitmap items count as graphics; any other item is left for
                    // the next pass.
                    if (!(graphicItem is TitanMetafileItem))
                    {
                        bitmapItem = graphicItem as TitanBitmapItem;
                    }
                    if ((null == metafileItem) && (null == bitmapItem))
                    {
                        graphicItem = null;
                    }
                    if (null != graphicItem)
                    {
                        iItem++;
                    }
                }
                TitanTextItem nextTextItem = null;
                if (iItem + 1 < titanButton.ItemCount)
                {
                    nextTextItem = titanButton.ItemList[iItem + 1] as TitanTextItem;
                }
                // Single quotes are escaped with a backslash because the label is placed inside
                // single quotes in the markup.
                string symText = textItem.Text.Replace("'", "\\'");
                // "::" is the symbol written when no graphic follows the text.
                string symSymbol = "::";
                if (null != graphicItem)
                {
                    symSymbol = this.GetSymbolIdentifier(graphicItem);
                    // When the graphic has no identifier, or its identifier starts with "IMAGE:",
                    // a symbol reference is created and its identifier is used instead.
                    if ((string.IsNullOrEmpty(symSymbol)) || (symSymbol.StartsWith("IMAGE:")))
                    {
                        symSymbol = this.CreateSymbolRef(graphicItem).Identifier;
                    }
                }
                // A text item that is exactly a newline becomes a paragraph tag whose
                // justification follows the symbolate alignment, instead of a label.
                if (symText == "\n")
                {
                    string hAlignment = "center";
                    if (titanInfo.HorizontalAlign == StringAlignment.Near)
                    {
                        hAlignment = "left";
                    }
                    else if (titanInfo.HorizontalAlign == StringAlignment.Far)
                    {
                        hAlignment = "right";
                    }
                    symString.AppendFormat("{{:p just={0} indent=0 linelead=1 paralead=1}}", hAlignment);
                }
                else
                {
                    bool appendedColor = false;
                    // An item coloured differently from the status colour is wrapped in colour
                    // tags, switching to its own colour before the label and back to the status
                    // colour after it, so later labels keep the default. Alpha is always 255.
                    if (textItem.ItemColor != titanButton.Status.Color)
                    {
                        Color color = this.ConvertColor(textItem.ItemColor);
                        symString.AppendFormat("{{:color=255,{0},{1},{2}}}", color.R, color.G, color.B);
                        appendedColor = true;
                    }
                    // VOX-5190, button keyword not required
                    symString.AppendFormat("{{:button label='{0}' symbol='{1}'}}", symText, symSymbol);
                    if (appendedColor)
                    {
                        Color color = this.ConvertColor(titanButton.Status.Color);
                        symString.AppendFormat("{{:color=255,{0},{1},{2}}}", color.R, color.G, color.B);
                    }
                }
                // Whenever the next item is text other than a newline, a blank label with "::" is
                // inserted between the two entries.
                if ((null != nextTextItem) && (nextTextItem.Text != "\n"))
                {
                    // BMPC-2668, "button " added.
                    symString.Append("{:button label=' ' symbol='::'}");
                }
            }

            // important to dispose of Fonts created with new Font
            Font tempFont = new Font(titanButton.Status.Font.Name, titanButton.Status.Font.Size, this.GetFontStyle(titanButton.Status.Font));
            // Only the font height is needed, so the temporary font is disposed of right after
            // reading it.
            int fontHeight = tempFont.Height;
            tempFont.Dispose();
            // LineBuffer is scaled by 100000 relative to the font height and rounded half up. For
            // example, LineBuffer 50000 with a font height of 19 gives 9.5 + 0.5, which is 10.
            int lineSpacing = (int)(titanInfo.LineBuffer / 100000.0 * fontHeight + .5);

            this.CurrentAtlasButton.PropertyLineLeading = lineSpacing;

            // The markup string is assigned last, after the font, justification, colour and
            // leading it depends on have been set.
            this.CurrentAtlasButton.MarkedUpText = symString.ToString();
        }

        public void ExportButtonName(TitanButton titanButton, TitanBoard titanBoard)
        {
            // The Titan name is copied unchanged onto the current atom, whatever its Atlas type.
            this.CurrentAtlasAtom.Name = titanButton.Name;
        }

        public void ExportButtonRegion(TitanButton titanButton, TitanButton parentButton)
        {
            // Child buttons are positioned relative to their parent's view box, minus the origin
            // of the current Atlas parent's client rectangle. Example: child Left 150, parent Left
            // 100 and client Left 10 give 40. Top-level buttons keep their view box unchanged, and
            // width and height are never altered.
            if (null != parentButton)
            {
                int clipLeft = 0, clipTop = 0;
                if (null != this.CurrentAtlasParent)
                {
                    clipLeft = CurrentAtlasParent.ClientRect.Left;
                    clipTop = CurrentAtlasParent.ClientRect.Top;
                }
                // VOX-4947, no idea, htis is messed up.
                this.CurrentAtlasAtom.BoundingBox = new Rectangle(
                    titanButton.ViewBoundingBox.Left - parentButton.ViewBoundingBox.Left - clipLeft,
                    titanButton.ViewBoundingBox.Top - parentButton.ViewBoundingBox.Top - clipTop,
                    titanButton.ViewBoundingBox.Width, titanButton.ViewBoundingBox.Height);
            }
            else
            {
                this.CurrentAtlasAtom.BoundingBox = titanButton.ViewBoundingBox;
            }
        }
        #endregion
    }
}
