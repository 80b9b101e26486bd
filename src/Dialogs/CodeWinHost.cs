/*
 * Hosts the script code window and supplies the popups and dialogs it opens when a parameter is
 * edited. The constructor builds a CodeWin that calls back into this host, and most public members
 * pass straight through to that window. DisplayBrowser picks an editor from the parameter's
 * ActionParamType. Modal dialogs return a code literal at once with Done. The expression popup,
 * the string menu and the atom picker instead return null with Pending, and their event handlers
 * later deliver the value through CodeWin.FinishEdit. The two shared popups are created once in
 * Init and reused for every edit, and _quoteMenuSelection carries the quoting choice from showing
 * the menu to its selection handler.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

using PelteMex.WinControls;
using PelteMex.Core;
using PelteMex.CoreDialogs;

using PelteMex.AppManager;
using PelteMex.AseCodeGenerator;
using PelteMex.AseCodeEditor;
using PelteMex.AseActionCommon;
using PelteMex.AseActions;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;
using PelteMex.Atom;

using PelteMex.LWData;

using DataManager;
using ProjectSys;


namespace PelteMex.Dialogs
{
    // CodeWinHost - the code editor host - manages interactions with the host and with editing popups. This
    // is the main connection point to Evnelia for these features.
    public class CodeWinHost : ControlHost, ICodeEditor, ICodeWinHost
    {
        protected AppMngr _appMngr;
        /// <summary>
        /// Taken from the app manager in the constructor and handed to the expression popup, the
        /// rich text dialog and anything else that needs the action set.
        /// </summary>
        protected AseActionManager _actionMngr;

        protected CodeWin _codeWin;
        /// <summary>
        /// Folder the edited script belongs to; DisplayBrowser makes page paths relative to it, or
        /// to its parent when it is a macro. May be null, in which case page paths are absolute.
        /// </summary>
        protected MpsFolder _context;

        /// <summary>
        /// Created once in Init and reused for every expression edit; its ButtonClicked and Closed
        /// handlers finish the edit that DisplayEditor left pending.
        /// </summary>
        protected ScriptExpressionEditorPopup _editPopup;
        /// <summary>
        /// Shared list popup for enum and boolean choices; DisplayBrowserMenu clears and refills it
        /// on each use.
        /// </summary>
        protected StringPickerPopup _editMenu;
        /// <summary>
        /// Set by DisplayBrowserMenu when the menu is shown and read by _editMenu_Selected, so the
        /// wrapping choice survives until the asynchronous selection arrives.
        /// </summary>
        protected bool _quoteMenuSelection;

        /// <summary>
        /// Fills the shared menu with entries; lets each parameter type supply its own list while
        /// DisplayBrowserMenu handles clearing, showing and the pending result.
        /// </summary>
        protected delegate void FillMenuDelegate(StringPickerPopup menu);

        /// <summary>
        /// Stays null unless the context's DataManager is an MpsManager; the symbol, audio and
        /// image pickers receive it as is.
        /// </summary>
        private MpsMediaCacheManager _mediaManager;

        public CodeWinHost(AppMngr appMngr, AseCodeGen codeGen, MpsFolder context)
        {
            _appMngr = appMngr;
            _actionMngr = _appMngr.ActionMngr;
            _context = context;

            // BM ONLY - make sure we can access the shared media folder.
            if (_context != null && _context.DataManager != null)
            {
                MpsManager manager = _context.DataManager as MpsManager;
                if (manager != null)
                {
                    _mediaManager = manager.MediaManager;
                }
            }

            // The code window gets this host as its callback target, so it must exist before Init
            // wires the popups and hosts it.
            Init(new CodeWin(this, codeGen));  
        }

        /// <summary>
        /// Always true, so a key press in the editor may open the search box.
        /// </summary>
        public bool ShouldOpenSearchBoxOnKeyDown
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds both popups and subscribes their handlers before the code window is hosted, so
        /// any edit the window starts already has popups to show.
        /// </summary>
        protected void Init(CodeWin codeWin)
        {
            _codeWin = codeWin;

            _editPopup = new ScriptExpressionEditorPopup(_actionMngr);
            _editPopup.ButtonClicked += new ScriptExpressionEditorPopup.ButtonEventHandler(_editPopup_ButtonClicked);
            _editPopup.Closed += new ScriptExpressionEditorPopup.ClosedEventHandler(_editPopup_Closed);

            _editMenu = new StringPickerPopup();
            // Caps the menu at 200 by 400 pixels so long enum lists scroll instead of growing past
            // the screen.
            _editMenu.MaximumSize = new Size(200, 400);
            _editMenu.Selected += new StringPickerPopup.SelectedEventHandler(_editMenu_Selected);
            _editMenu.Closed += new StringPickerPopup.ClosedEventHandler(editMenu_Closed); 

            base.SetHostedControl(_codeWin);
        }

        /// <summary>
        /// Unsubscribes the popup handlers before releasing the popups, so no late Closed or
        /// Selected event reaches a disposed host.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_editPopup != null)
            {
                _editPopup.ButtonClicked -= new ScriptExpressionEditorPopup.ButtonEventHandler(_editPopup_ButtonClicked);
                _editPopup.Closed -= new ScriptExpressionEditorPopup.ClosedEventHandler(_editPopup_Closed);
                _editPopup.Dispose();
                _editPopup = null;
            }

            if (_editMenu != null)
            {
                _editMenu.Selected -= new StringPickerPopup.SelectedEventHandler(_editMenu_Selected);
                _editMenu.Closed -= new StringPickerPopup.ClosedEventHandler(editMenu_Closed); 
                _editMenu = null;
            }

            base.Dispose(disposing);
        }

        public bool AutoEditParam
        {
            get { return _codeWin.AutoEditParam; }
            set { _codeWin.AutoEditParam = value; }
        }

        public void CopyToClipboard()
        {
            _codeWin.CopyToClipboard();
        }

        public int CurrentLine
        {
            get { return _codeWin.CurrentLine; }
            set { _codeWin.CurrentLine = value; }
        }

        public void CutToClipboard()
        {
            _codeWin.CutToClipboard();
        }

        public void DeleteLine()
        {
            _codeWin.DeleteLine();
        }

        public AseEvaluator Evaluator
        {
            get { return _codeWin.Evaluator; }
        }

        /// <summary>
        /// Hides Control.Font and forwards to the code window. SetFont, by contrast, changes only
        /// the expression popup.
        /// </summary>
        public new Font Font
        {
            get { return _codeWin.Font; }
            set { _codeWin.Font = value; }
        }

        /// <summary>
        /// Returns the host control itself, not the hosted CodeWin, so callers place and size the
        /// whole host.
        /// </summary>
        public Control WinControl
        {
            get { return this; }
        }

        public string GetSelectionText()
        {
            return _codeWin.GetSelectionText();
        }

        public bool HasLineNumbers
        {
            get { return _codeWin.HasLineNumbers; }
            set { _codeWin.HasLineNumbers = value; }
        }

        public bool HasUnfinishedParams()
        {
            return _codeWin.HasUnfinishedParams();
        }

        public void InsertBlock(string codeLines)
        {
            _codeWin.InsertBlock(codeLines);
        }

        public void InsertLine(object actionData, ActionFlags flags)
        {
            _codeWin.InsertLine(actionData, flags);
        }

        public bool IsCurrentLineMarkerOn
        {
            get { return _codeWin.IsCurrentLineMarkerOn; }
            set { _codeWin.IsCurrentLineMarkerOn = value; }
        }

        public int ItemsCount
        {
            // Counts the code window's items, which may differ from its text line count.
            get { return _codeWin.Items.Count; }
        }

        public string ItemsGenCode(AseCodeGen codeGen)
        {
            return _codeWin.Items.GenCode(codeGen);
        }

        public int MinSelectionIndex
        {
            get { return _codeWin.MinSelectionIndex; }
        }

        public bool Modified
        {
            get { return _codeWin.Modified; }
        }

        public void MoveDown()
        {
            _codeWin.MoveDown();
        }

        public void MoveUp()
        {
            _codeWin.MoveUp();
        }

        public void PasteFromClipboard()
        {
            _codeWin.PasteFromClipboard();
        }

        /// <summary>
        /// Only the script text reaches the code window; the event and macro arguments are not
        /// forwarded.
        /// </summary>
        public void SetEditCode(string script, ScriptEvent atomEvent, MpsMacro macro)
        {
            _codeWin.SetEditCode(script);
        }

        public void SetModified()
        {
            _codeWin.SetModified();
        }

        public bool SimpleMode
        {
            get { return _codeWin.SimpleMode; }
            set { _codeWin.SimpleMode = value; }
        }

        public new Image Watermark
        {
            get { return _codeWin.Watermark; }
            set { _codeWin.Watermark = value; }
        }

        public void CommentSelection(bool comment)
        {
            _codeWin.CommentSelection(comment);
        }

        /// <summary>
        /// Subscriptions are attached directly to the code window's event, so handlers are stored
        /// there rather than on this host.
        /// </summary>
        public new event ContextMenuEventHandler ContextMenu
        {
            add { _codeWin.ContextMenu += value; }
            remove { _codeWin.ContextMenu -= value; }
        }

        public new event ModifiedChangedEventHandler ModifiedChanged
        {
            add { _codeWin.ModifiedChanged += value; }
            remove { _codeWin.ModifiedChanged -= value; }
        }

        public void SetFont(System.Drawing.Font font)
        {
            if (_editPopup != null)
                _editPopup.Font = font;
        }

        public void NotifyMsg(string title, string msg)
        {
            // Modal error box owned by this host, so it stays above the editor until dismissed.
            MessageBox.Show(this, msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // ICodeWinHost.DisplayEditor
        public string DisplayEditor(CodeParamChunk param, int x, int y, out CodeWinHostResult res)
        {
            // Stays 0 when the parameter has no attribute, which counts as an ordinary expression.
            ActionParamType type = 0;
            if (param != null && param.Param != null)
            {
                AseParamInfo info = param.Param;
                if (info.Attribute != null)
                {
                    type = info.Attribute.ParamType;
                }
            }
            // Long text gets a plain text editor with the function list disabled; every other type
            // gets full expression editing.
            bool restrictedEditor = (type == ActionParamType.LongText);
           
            
            // Copied on each call so the popup follows any font change made to the code window
            // since the last edit.
            _editPopup.Font = _codeWin.Font;

            if (restrictedEditor)
            {
                _editPopup.Title = "Enter text for: " + param.Name;
            }
            else
            {
                _editPopup.Title = "Enter expression for: " + param.Name;
            }

            // A string literal is loaded as its raw NodeString so the user edits the text itself;
            // any other node is regenerated as code text, so an expression like a + 1 appears as
            // source.
            if (param != null && param.Node != null && param.Node is AstLiteral && ((AstLiteral)param.Node).LiteralType == AstLiteralType.String)
            {
                _editPopup.Text = param.Node.NodeString;
            }
            else
            {
                _editPopup.Text = _codeWin.CodeGen.GenCodeText(param.Node, false);
            }
            _editPopup.SelectionStart = _editPopup.Text.Length + 1;
            _editPopup.EnableFunctions(!restrictedEditor);
            _editPopup.Show(this, x, y);
            _editPopup.Focus();

            res = CodeWinHostResult.Pending;
            return null;
        }

        /// <summary>
        /// Shared path for list-style browsers. A null callback returns null and leaves res
        /// unchanged. Otherwise the menu is refilled, the quoting choice is stored for
        /// _editMenu_Selected, and Pending is reported, because the choice arrives later through
        /// the menu's events.
        /// </summary>
        protected string DisplayBrowserMenu(int x, int y, bool encloseResultInQuotes, ref CodeWinHostResult res,
            FillMenuDelegate callback)
        {
            if (callback == null)
            {
                return null;
            }

            _editMenu.Clear();
            callback(_editMenu);

            _quoteMenuSelection = encloseResultInQuotes;
            _editMenu.Show(this, x, y);
            res = CodeWinHostResult.Pending;
            return null;
        }

        // ICodeWinHost.DisplayBrowser
        public string DisplayBrowser(CodeParamChunk param, int x, int y, out CodeWinHostResult res)
        {
            // Default result, so every branch that neither succeeds nor sets res reports that
            // nothing was edited.
            res = CodeWinHostResult.None;

            if (param == null || param.Param == null)
            {
                return null;
            }

            AseParamInfo paramInfo = param.Param;
            ActionParamType paramType = (paramInfo.Attribute != null ? paramInfo.Attribute.ParamType : 0);

            if (paramType == ActionParamType.Enum)
            {
                // enumeration browser
                if (paramInfo.Type != typeof(System.Enum) && !paramInfo.Type.IsSubclassOf(typeof(System.Enum)))
                {
                    return null;
                }

                // Enum names are inserted wrapped in quotes, so picking Red yields "Red".
                return DisplayBrowserMenu(x, y, true, ref res, delegate(StringPickerPopup menu)
                {
                    string[] names = Enum.GetNames(paramInfo.Type);
                    for (int i = 0; i < names.Length; i++)
                    {
                        if (names[i][0] != '_')   // Don't list anything that starts with underscore (_)
                        {
                            menu.Add(names[i]);
                        }
                    }
                });
            }
            else if (paramType == ActionParamType.Boolean)
            {
                // Boolean choices are not quoted, so True goes in as a bare keyword rather than a
                // string.
                return DisplayBrowserMenu(x, y, false, ref res, delegate(StringPickerPopup menu)
                {
                    menu.Add("True");
                    menu.Add("False");
                });
            }
            else if (paramType == ActionParamType.Page || paramType == ActionParamType.Page2)
            {
                // Only a valid page ID that resolves to a page produces a result; any other
                // outcome falls through to null with None.
                OpenPage openPageDlg = new OpenPage(_appMngr);
                if (openPageDlg.ShowDialog() == DialogResult.OK)
                {
                    if (openPageDlg.PageID >= 0)
                    {
                        MpsPage page = _appMngr.AppUI.CurrentWindow.MainWindow.ProjectContext.GetPage(openPageDlg.PageID);
                        if (page != null)
                        {
                            res = CodeWinHostResult.Done;
                            string result;
                            if (_context != null)
                            {
                                DataFolder folder = _context;

                                // A macro is itself a folder, so the path is made relative to the
                                // macro's parent, where its pages live.
                                if (_context.ObjectTypeID == (int)MpsObjectType.Macro)
                                {
                                    folder = _context.FirstParent;
                                }

                                result = (page).GetRelativePathName(folder);
                            }
                            else
                            {
                                result = (page).GetFullPathName();
                            }

                            return "\"" + result + "\"";
                        }
                    }
                }
            }
            else if (paramType == ActionParamType.Symbol)
            {
                // The picker starts with no preselected symbol; the chosen symbol's identifier is
                // inserted as a quoted string.
                OpenSymbol openSymbolDlg = new OpenSymbol(_mediaManager, (SymbolReference)null);

                if (openSymbolDlg.ShowDialog() == DialogResult.OK)
                {
                    SymbolReference symbolRef = openSymbolDlg.CurrentSymbolRef;
                    if (symbolRef != null)
                    {
                        res = CodeWinHostResult.Done;
                        return "\"" + symbolRef.Identifier + "\"";
                    }
                }
            }
            else if (paramType == ActionParamType.Key)
            {
                // The current value is parsed into modifier keys to preset the editor, and the
                // chosen keys are encoded back into the same string form.
                KeyboardKeyEditor dlg = new KeyboardKeyEditor(SystemKeyboardManager.ParseModifierKeys(param.Node.NodeString));

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    res = CodeWinHostResult.Done;
                    string expr = SystemKeyboardManager.EncodeModifierKeys(dlg.ModKeys);
                    return "\"" + expr + "\"";
                }
            }
            else if (paramType == ActionParamType.MorphVariant)
            {
                // Returns the variant key rather than its display label, or null if the user
                // cancelled.
                string result = GetMorphVariant(param.Node.NodeString);
                if (result != null)
                {
                    res = CodeWinHostResult.Done;
                    return "\"" + result + "\"";
                }
            }
            else if (paramType == ActionParamType.StringPicker)
            {
                // No browser is shown for this type; the caller gets null with None.
                return null;
            }
            else if (paramType == ActionParamType.NumberSlider)
            {   
                ActionParam attr = paramInfo.Attribute;
                double dval;
                // An unparsable current value starts the slider at 0 instead of failing.
                if (!double.TryParse(param.Node.NodeString, NumberStyles.Float, CultureInfo.InvariantCulture, out dval))
                    dval = 0;
                // The slider works in whole numbers, so seconds are scaled to milliseconds on the
                // way in and back on the way out: 1.5 becomes 1500 and returns as 1.5.
                int val = ConvertSliderValueIn(attr.NumSliderType, dval);

                NumberSlider dlg = new NumberSlider
                    (
                    attr.NumTitle,
                    val,
                    attr.NumLowRange,
                    attr.NumHiRange,
                    attr.NumIncrement,
                    attr.NumLowLabel,
                    attr.NumHiLabel
                    );

                // Only the seconds type has a label formatter; ResetValueLabel redraws the label
                // with it at once rather than waiting for the first move.
                NumberSliderValueFn fn = GetSliderValueFn(attr.NumSliderType);
                if (fn != null)
                {
                    dlg.SliderValue += fn;
                    dlg.ResetValueLabel();
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    res = CodeWinHostResult.Done;
                    double res2 = ConvertSliderOut(attr.NumSliderType, dlg.CurrentValue);
                    // Rounds to one decimal with halves away from zero, so 1.25 is written as 1.3
                    // and -1.25 as -1.3.
                    res2 = Math.Round(res2, 1, MidpointRounding.AwayFromZero);
                    return res2.ToString(CultureInfo.InvariantCulture);
                }
            }
            else if (paramType == ActionParamType.RichTextParser)
            {
                // Disposed by the using block once the result is read.
                using (RichTextEditorDialog dlg = new RichTextEditorDialog(
                    _appMngr,
                    param.Node.NodeString,
                    false,
                    _actionMngr,
                    param.Name))
                {
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        res = CodeWinHostResult.Done;
                        // Backslashes and tildes are doubled before EscapeQuotes puts a tilde in
                        // front of each quote. For example a"b\c~ becomes a~"b\\c~~. The order
                        // matters: doubling tildes after EscapeQuotes would also double the tildes
                        // it added.
                        string result = EscapeQuotes(dlg.ContentText.Replace(@"\", @"\\").Replace("~", "~~"));
                        return "\"" + result + "\"";
                    }
                }
            }
            else if (paramType == ActionParamType.Color)
            {
                ColorPicker dlg = new ColorPicker();
                // Always starts from white; the parameter's current value is not read.
                dlg.Color = Color.White;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Color c = dlg.Color;

                    // The products are integers, so each channel is truncated to a whole
                    // percentage before becoming a float: a red of 128 gives 12800 / 255 = 50, and
                    // 255 gives 100.
                    float r = c.R * 100 / 255;
                    float g = c.G * 100 / 255;
                    float b = c.B * 100 / 255;
                    float al = c.A * 100 / 255;

                    res = CodeWinHostResult.Done;
                    // Produces a NewColor call with four percentages, for example NewColor(100,
                    // 50, 0, 100).
                    return string.Format("NewColor({0:F0}, {1:F0}, {2:F0}, {3:F0})", r, g, b, al);
                }

                res = CodeWinHostResult.None;
                return null;
            }
            else if (paramType == ActionParamType.Audio)
            {
                string audioFilePath;
                // Audio paths are quoted without doubling their backslashes, unlike the
                // executable, video and file-dialog branches.
                if (RecordAudioDlg.SelectFileOrRecord(_appMngr, _mediaManager, out audioFilePath) == DialogResult.OK)
                {
                    res = CodeWinHostResult.Done;
                    return "\"" + audioFilePath + "\"";
                }
                else
                {
                    res = CodeWinHostResult.None;
                    return null;
                }
            }
            else if (paramType == ActionParamType.Image)
            {
                // Image paths are quoted as returned by the selector, with no backslash doubling.
                string imageFilePath = FileSelector.SelectFile(FileType.Image, _mediaManager, true,
                    _appMngr.AppUI.AppStrings[(int)SID.SelectMediaTitle]);
                if (!string.IsNullOrEmpty(imageFilePath))
                {
                    res = CodeWinHostResult.Done;
                    return "\"" + imageFilePath + "\"";
                }
                else
                {
                    res = CodeWinHostResult.None;
                    return null;
                }
            }
            else if (paramType == ActionParamType.ExecutableFile)
            {
                string exeFilePath = FileSelector.SelectFile(FileType.ExecutableFile, null, true, null);
                if (!string.IsNullOrEmpty(exeFilePath))
                {
                    res = CodeWinHostResult.Done;
                    // Backslashes are doubled inside the literal, so C:\a\b.exe is written as
                    // "C:\\a\\b.exe".
                    return "\"" + exeFilePath.Replace(@"\", @"\\") + "\"";
                }
            }
            else if (paramType == ActionParamType.Video)
            {
                string exeFilePath = FileSelector.SelectFile(
                    FileType.Video, 
                    null, 
                    true,
                    _appMngr.AppUI.AppStrings[(int)SID.CategoryVideo]);
                if (!string.IsNullOrEmpty(exeFilePath))
                {
                    res = CodeWinHostResult.Done;
                    return "\"" + exeFilePath.Replace(@"\", @"\\") + "\"";
                }
            }
            else if (paramType == ActionParamType.InputFile || paramType == ActionParamType.DataFile 
                || paramType == ActionParamType.OutputFile)
            {
                FileDialog dlg = null;

                // Output files get a save dialog that accepts names not yet on disk; input and
                // data files must exist.
                if (paramType != ActionParamType.OutputFile)
                {
                    dlg = new OpenFileDialog();
                    dlg.RestoreDirectory = true;
                }
                else
                {
                    dlg = new SaveFileDialog();
                    dlg.RestoreDirectory = true;
                }

                dlg.CheckFileExists = paramType != ActionParamType.OutputFile;

                if (dlg is OpenFileDialog)
                {
                    ((OpenFileDialog)dlg).Multiselect = false;
                }

                // Data files are filtered to input data types; other file types start in the
                // user's documents folder with every known type listed.
                if (paramType == ActionParamType.DataFile)
                {
                    string filter = FileExtensionManager.GetWinFileDlgFilter(FileType.InputDataFile);
                    dlg.Filter = filter;
                }
                else
                {
                    dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                    dlg.Filter = FileExtensionManager.GetWinFileDlgFilter(FileType.All);
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    res = CodeWinHostResult.Done;
                    // The file dialog path goes into the literal with the backslash doubling used
                    // for executable and video files.
                    return "\"" + dlg.FileName.Replace(@"\", @"\\") + "\"";
                }
                else
                {
                    res = CodeWinHostResult.None;
                    return null;
                }
            }
            else if (paramType == ActionParamType.Atom)
            {
                // atom picker as a context popup
                AtomPickerPopup menu = new AtomPickerPopup(_appMngr, null);
                menu.Show(this, x, y);
                menu.Selected += new AtomPickerPopup.SelectedEventHandler(picker_Selected);
                menu.Closed += new AtomPickerPopup.ClosedEventHandler(picker_Closed); 

                res = CodeWinHostResult.Pending;
                return null;
            }
            else
            {
                return DisplayEditor(param, x, y, out res);
            }
                  
            return null;
        }

        /// <summary>
        /// Puts a tilde in front of each double quote and copies every other character unchanged:
        /// say "hi" becomes say ~"hi~".
        /// </summary>
        protected static string EscapeQuotes(string code)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < code.Length; i++)
            {
                if (code[i] == '"')
                {
                    sb.Append('~');
                }

                sb.Append(code[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Seconds are scaled to milliseconds and truncated, so 2.5 becomes 2500. Other types are
        /// truncated as is, so 7.9 becomes 7.
        /// </summary>
        private int ConvertSliderValueIn(ActionNumberSliderType sliderType, double dval)
        {
            switch (sliderType)
            {
                case ActionNumberSliderType.Seconds: // seconds come in as seconds and go out as milliseconds
                    return (int) (1000 * dval);
                default:
                    return (int) dval;
            }
        }

        /// <summary>
        /// Convert the slider value back to the parameter's units.
        /// </summary>
        private double ConvertSliderOut(ActionNumberSliderType sliderType, int ival)
        {
            switch (sliderType)
            {
                case ActionNumberSliderType.Seconds: // slider in milliseconds goes out as seconds
                    return ival / 1000.0;
                default:
                    return ival;
            }
        }

        /// <summary>
        /// Returns a label formatter only for seconds sliders; null leaves the slider's own label
        /// in place.
        /// </summary>
        private NumberSliderValueFn GetSliderValueFn(ActionNumberSliderType sliderType)
        {
            switch (sliderType)
            {
                case ActionNumberSliderType.Seconds:
                    return new NumberSliderValueFn(PauseValueFn);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Shows a millisecond slider value as seconds with one decimal and an s suffix: 1500
        /// becomes 1.5s.
        /// </summary>
        private static string PauseValueFn(int val)
        {
            double d = val / 1000.0;
            return string.Format("{0:0.0}s", d);
        }

        // Using a comma-separated lists as a somewhat primitive form of serialization.  This is not ideal
        // - a pluggable string converter could be a better approach. But it works here. If the tags have
        // a comma in them, they'll parse the list of tags wrong later.
        private string EncodeTagList(List<string> list)
        {
            string result = "";

            if (list == null || list.Count == 0)
            {
                return result;
            }

            foreach (string item in list)
            {
                if (result.Length > 0)
                {
                    result += ",";
                }
                result += item;
            }

            return result;
        }

        /// <summary>
        /// Inverse of EncodeTagList. The input is trimmed, split on commas, each piece trimmed, and
        /// empty pieces dropped, so " x, ,y " gives [x, y]. A null input gives an empty list.
        /// </summary>
        private List<string> ParseTagList(string str)
        {
            List<string> result = new List<string>();

            if (str != null)
            {
                str = str.Trim();
                if (str.Length > 0)
                {
                    foreach (string tag in str.Split(','))
                    {
                        string t = tag.Trim();
                        if (t.Length > 0)
                        {
                            result.Add(t);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lets the user pick a word form by its localized label and returns the matching variant
        /// key. Labels and keys are matched by position, so if the variants are [V1, V2] with
        /// labels [L1, L2], picking L2 returns V2.
        /// </summary>
        private string GetMorphVariant(string inPOS)
        {
            string current;
            List<string> allVariants = PelteMex.LWData.CultureBoss.AllVariants();
            List<string> allVariantLabels = GetVariantLabels(allVariants, inPOS, out current);

            // A null or empty label list means a resource lookup failed, which ends the edit with
            // an exception instead of showing an empty chooser.
            if (allVariantLabels == null || allVariantLabels.Count == 0)
            {
                throw new Exception("Missing variant label resources in MorphologyAction.ShowEditor");
            }

            if (current == null)
            {
                current = "";
            }

            using (StringListChooser dialog = new StringListChooser("Choose Word Form", allVariantLabels,
                        current, false))
            {
                // Cancel, or an empty choice, returns null, so DisplayBrowser leaves the parameter
                // untouched.
                if (dialog.ShowDialog() != DialogResult.OK || dialog.Current == null || dialog.Current.Length == 0)
                {
                    return null;
                }

                int resultIndex = -1;
                // Takes the first matching label, so if two variants share a label the earlier
                // variant wins.
                for (int i = 0; i < allVariantLabels.Count; i++)
                {
                    if (dialog.Current == allVariantLabels[i])
                    {
                        resultIndex = i;
                        break;
                    }
                }

                if (resultIndex >= 0 && resultIndex < allVariants.Count)
                {
                    return allVariants[resultIndex];
                }
                else
                {
                    return null;
                }               
            }
        }

        /// <summary>
        /// Looks up each variant's display label in the atom resources and reports the label of the
        /// variant equal to the target as current. Returns null when the resource manager is
        /// missing or any single variant has no label, so callers never get a partial list.
        /// </summary>
        private List<string> GetVariantLabels(List<string> allVariants,
            string _targetPOS, out string current)
        {
            System.Resources.ResourceManager resManager = PelteMex.AtlasCore.Atom.Res.ResourceManager;
            current = null;

            if (resManager == null)
            {
                return null;
            }

            List<string> result = new List<string>();
            foreach (string variant in allVariants)
            {
                string label = resManager.GetString(variant);
                if (label == null)
                {
                    return null;
                }

                result.Add(label);
                if (_targetPOS != null && variant == _targetPOS)
                {
                    current = label;
                }
            }

            return result;
        }

        /// <summary>
        /// Closes caused by a click on an atom are skipped because picker_Selected already finished
        /// the edit. Any other close cancels it and passes on whether the user clicked elsewhere in
        /// the application.
        /// </summary>
        private void picker_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                _codeWin.FinishEdit(CodeWinHostResult.None, null, e.CloseReason == ToolStripDropDownCloseReason.AppClicked);
                _codeWin.ControlHost.Focus();
            }
        }

        /// <summary>
        /// Focus returns to the host before FinishEdit so the code window regains input; the atom
        /// name is inserted as a quoted string.
        /// </summary>
        private void picker_Selected(Atom.Atom curAtom)
        {
            Focus();
            string result = "\"" + curAtom.Name + "\"";
            _codeWin.FinishEdit(CodeWinHostResult.Done, result, false);
            _codeWin.ControlHost.Focus();
        }

        /// <summary>
        /// Same rule as picker_Closed: an item click is completed by _editMenu_Selected, so only
        /// other closes cancel the edit here.
        /// </summary>
        private void editMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                _codeWin.FinishEdit(CodeWinHostResult.None, null, e.CloseReason == ToolStripDropDownCloseReason.AppClicked);
                _codeWin.ControlHost.Focus();
            }
        }

        /// <summary>
        /// Selections that carry a tag are ignored and leave the edit unfinished. Plain entries are
        /// quoted only when the menu was opened with quoting on, so an enum name comes back as
        /// "Red" and a boolean as True.
        /// </summary>
        private void _editMenu_Selected(string text, object tag)
        {
            if (tag != null)
            {
                return;
            }

            if (_quoteMenuSelection)
            {
                text = "\"" + text + "\"";
            }

            _codeWin.FinishEdit(CodeWinHostResult.Done, text, false);
            _codeWin.ControlHost.Focus();
        }

        /// <summary>
        /// Closing first means the Closed handler sees CloseCalled and returns, so FinishEdit runs
        /// exactly once per button press with the popup's final text.
        /// </summary>
        private void _editPopup_Exit(CodeWinHostResult result, bool doClick)
        {
            // Close now before raising events, but don't hide, we want to allow code to run that can focus 
            // another window, changing ZOrder.
            _editPopup.Close();
            _codeWin.FinishEdit(result, _editPopup.Text, doClick);
            _codeWin.ControlHost.Focus();
        }

        // ScriptExpressionEditorPopup.ButtonClicked
        private void _editPopup_ButtonClicked(ScriptExpressionEditor.Button button)
        {
            CodeWinHostResult res = CodeWinHostResult.None;
            if (button == ScriptExpressionEditor.Button.Ok)
            {
                res = CodeWinHostResult.Done;
            }
            else if (button == ScriptExpressionEditor.Button.Next)
            {
                res = CodeWinHostResult.GoToNext;
            }
            else if (button == ScriptExpressionEditor.Button.Prev)
            {
                res = CodeWinHostResult.GoToPrev;
            }

            _editPopup_Exit(res, false);
        }

        // ScriptExpressionEditorPopup.Closed
        private void _editPopup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.CloseCalled)
            {
                // User clicked button - this is handled by the event.
                return;
            }

            if (e.CloseReason == ToolStripDropDownCloseReason.Keyboard)
            {
                _editPopup_Exit(CodeWinHostResult.None, false);
            }
            else
            {
                _editPopup_Exit(_editPopup.Modified ? CodeWinHostResult.Done : CodeWinHostResult.None, true);
            }
        }
    }
}
