/*
 * Exposes a message window to an attribute-driven action system, where each property accessor and
 * method carries resource keys and parameter metadata describing it as an action. An instance
 * wraps one MessageWindow and its instance members act on that window directly. The static members
 * take an AtomContext and resolve the main window's MsgWnd through MsgWin on every call; when none
 * is found, void actions do nothing and value-returning ones fall back to an empty string, -1 or
 * false. Shorter overloads forward to the fullest overload with fixed defaults, and page numbers
 * are shifted between the 1-based values actions use and the 0-based values the window uses.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.AseCore;
using PelteMex.AseCore.Engine;
using PelteMex.AseActionCommon;


namespace PelteMex.AseAtom
{
    /// <summary>
    /// Tags the whole class with the MessageWindow action category and a description key; the first
    /// attribute argument is null here, as on most members below.
    /// </summary>
    [ActionAttr(null, "this_DescriptionKey", ActionCategory.MessageWindow)]
    public class AtomMessageWindowRef : AtomRef
    {
        /// <summary>
        /// The window that every instance member reads or writes; it is assigned once, in the
        /// constructor, and the instance members other than ClearMessagewindow call it without a
        /// null check.
        /// </summary>
        public MessageWindow _msgWin;

        /// <summary>
        /// Hands the window to the AtomRef base as well and keeps a typed MessageWindow reference,
        /// so members can call window-specific methods without casting back from the base.
        /// </summary>
        public AtomMessageWindowRef(MessageWindow mw) : base(mw) { _msgWin = mw; }

        /// <summary>
        /// Each accessor carries its own ActionAttr, so getting and setting become two separate
        /// actions, both with a ScreenObject parameter for the target object; the setter's param:
        /// target attaches Enum metadata to the implicit value parameter, and the value goes to the
        /// window unchanged.
        /// </summary>
        public MsgWndResponse ResponseToSelection
        {
            [ActionAttr(null, "GetResponseToSelection_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "GetResponseToSelection_object_desc")]
            get { return _msgWin.ResponseType; }

            [ActionAttr(null, "SetResponseToSelection_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "SetResponseToSelection_object_desc")]
            [param: ActionParam(ActionParamType.Enum, "SetResponseToSelection_value_desc")]
            set { _msgWin.ResponseType = value; }
        }

        /// <summary>
        /// Same get/set pass-through pattern as ResponseToSelection, applied to the window's
        /// SpellMode.
        /// </summary>
        public MessageWindowSpellMode SpellMode
        {
            [ActionAttr(null, "GetSpellMode_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "GetSpellMode_object_desc")]
            get { return _msgWin.SpellMode; }

            [ActionAttr(null, "SetSpellMode_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "SetSpellMode_object_desc")]
            [param: ActionParam(ActionParamType.Enum, "SetSpellMode_value_desc")]
            set { _msgWin.SpellMode = value; }
        }

        /// <summary>
        /// Same pass-through pattern for SymbolMode; the property's name matches its type, which C#
        /// permits.
        /// </summary>
        public SymbolMode SymbolMode
        {
            [ActionAttr(null, "GetSymbolMode_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "GetSymbolMode_object_desc")]
            get { return _msgWin.SymbolMode; }

            [ActionAttr(null, "SetSymbolMode_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "SetSymbolMode_object_desc")]
            [param: ActionParam(ActionParamType.Enum, "SetSymbolMode_value_desc")]
            set { _msgWin.SymbolMode = value; }
        }

        /// <summary>
        /// Same pass-through pattern for EditMode.
        /// </summary>
        public MessageWindowEditMode EditMode
        {
            [ActionAttr(null, "GetEditMode_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "GetEditMode_object_desc")]
            get { return _msgWin.EditMode; }

            [ActionAttr(null, "SetEditMode_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "SetEditMode_object_desc")]
            [param: ActionParam(ActionParamType.Enum, "SetEditMode_value_desc")]
            set { _msgWin.EditMode = value; }
        }

        /// <summary>
        /// Unlike the other properties, both KeyboardIntent accessors are flagged PowerUser rather
        /// than passing null as the first ActionAttr argument.
        /// </summary>
        public KeyboardIntent KeyboardIntent
        {
            [ActionAttr(ActionFlags.PowerUser, "GetKeyboardIntent_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "GetKeyboardIntent_object_desc")]
            get { return _msgWin.KeyboardIntent; }

            [ActionAttr(ActionFlags.PowerUser, "SetKeyboardIntent_DescriptionKey")]
            [ActionParam(ActionParamType.ScreenObject, "SetKeyboardIntent_object_desc")]
            [param: ActionParam(ActionParamType.Enum, "SetKeyboardIntent_value_desc")]
            set { _msgWin.KeyboardIntent = value; }
        }

        /// <summary>
        /// Builds a window attached to context.MainWindow, gives it a name and bounds, adds it to
        /// the current page and returns a wrapper for it; setting name and bounds before
        /// AddAtomToCurrentPage means the page receives an already configured window.
        /// </summary>
        [ActionAttr(null, "NewMessageWindow_DescriptionKey")]
        public static AtomMessageWindowRef NewMessageWindow(AtomContext context,
                [ActionParam("NewMessageWindow_name_desc")] string name, [ActionParam("NewMessageWindow_rect_desc")] AseRectangle rect)
        {
            MessageWindow mw = new MessageWindow(context.MainWindow);

            mw.Name = name;
            // Converts the action's AseRectangle to a System.Drawing.Rectangle through an explicit
            // conversion, since BoundingBox takes the drawing type.
            mw.BoundingBox = (Rectangle)rect;

            AddAtomToCurrentPage(context, mw);

            return new AtomMessageWindowRef(mw);
        }

        /// <summary>
        /// Wraps an existing atom only when it is a MessageWindow; the as-cast yields null both for
        /// other atom types and for a null atom, and in either case null is returned rather than a
        /// wrapper.
        /// </summary>
        public static AtomMessageWindowRef CreateFromAtom(Atom.Atom atom)
        {
            MessageWindow mw = atom as MessageWindow;
            if (mw == null)
                return null;

            return new AtomMessageWindowRef(mw);
        }

        /// <summary>
        /// Finds the window that every static action targets: the main window's MsgWnd, not a
        /// window created by NewMessageWindow unless it is that same object. Returns null when
        /// there is no main window, and whatever MsgWnd holds otherwise, so every caller checks the
        /// result for null.
        /// </summary>
        static MessageWindow MsgWin(AtomContext context)
        {
            if (context.MainWindow == null)
                return null;

            return context.MainWindow.MsgWnd;
        }

        /// <summary>
        /// Like most static actions below, this resolves the window, does nothing if none exists,
        /// and otherwise makes one call on it.
        /// </summary>
        [ActionAttr(null, "DeSelect_DescriptionKey")]
        public static void DeSelect(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.ClearSelection();
        }

        /// <summary>
        /// BeginSelection and EndSelection are separate actions; this class keeps no state between
        /// them, so any pairing between the two calls is left to the window.
        /// </summary>
        [ActionAttr(null, "BeginSelection_DescriptionKey")]
        public static void BeginSelection(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.BeginSelection();
        }

        [ActionAttr(null, "EndSelection_DescriptionKey")]
        public static void EndSelection(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.EndSelection();
        }

        /// <summary>
        /// Symbolate and Desymbolate both act on the window's current selection, through
        /// SymbolateSelection and DesymbolateSelection.
        /// </summary>
        [ActionAttr(null, "Symbolate_DescriptionKey")]
        public static void Symbolate(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SymbolateSelection();
        }

        [ActionAttr(null, "Desymbolate_DescriptionKey")]
        public static void Desymbolate(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.DesymbolateSelection();
        }

        /// <summary>
        /// Font-size changes apply to the selection via IncreaseSelectedFontSize and
        /// DecreaseSelectedFontSize, not to the window as a whole.
        /// </summary>
        [ActionAttr(null, "IncreaseFontSize_DescriptionKey")]
        public static void IncreaseFontSize(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.IncreaseSelectedFontSize();
        }

        [ActionAttr(null, "DecreaseFontSize_DescriptionKey")]
        public static void DecreaseFontSize(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.DecreaseSelectedFontSize();
        }

        [ActionAttr(null, "SelectAll_DescriptionKey")]
        public static void SelectAll(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SelectAll();
        }

        [ActionAttr(null, "SelectWord_DescriptionKey")]
        public static void SelectWord(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SelectWord();
        }

        /// <summary>
        /// The CursorMove value is passed through unchanged; this class does not interpret the
        /// direction.
        /// </summary>
        [ActionAttr(null, "MoveCursor_DescriptionKey")]
        public static void MoveCursor(AtomContext context, [ActionParam(ActionParamType.Enum, "MoveCursor_cursorMove_desc")] CursorMove cursorMove)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.MoveCursor(cursorMove);
        }

        /// <summary>
        /// Short form of InsertText: InsertText(ctx, text) behaves exactly like InsertText(ctx,
        /// text, false, SymbolateType.Default).
        /// </summary>
        [ActionAttr(null, "InsertText1_DescriptionKey")]
        public static void InsertText(AtomContext context, [ActionParam(ActionParamType.RichText, "InsertText1_text_desc")] string text)
        {
            InsertText(context, text, false, SymbolateType.Default);
        }

        /// <summary>
        /// Full form; the text is described as RichText, and isUserText and symbolateType go to the
        /// window as given.
        /// </summary>
        [ActionAttr(null, "InsertText2_DescriptionKey")]
        public static void InsertText(AtomContext context, 
                    [ActionParam(ActionParamType.RichText, "InsertText2_text_desc")] string text, 
                    [ActionParam(ActionParamType.Bool, "InsertText2_isUserText_desc")] bool isUserText, 
                    [ActionParam(ActionParamType.Enum, "InsertText2_symbolateType_desc")] SymbolateType symbolateType)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertText(text, isUserText, symbolateType);
        }

        [ActionAttr(null, "InsertNewLine_DescriptionKey")]
        public static void InsertNewLine(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertNewLine();
        }

        [ActionAttr(null, "InsertPageBreak_DescriptionKey")]
        public static void InsertPageBreak(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertPageBreak();
        }

        /// <summary>
        /// The slider metadata describes how the pause length is picked in the editor; the value
        /// received is scaled by 1000 and truncated toward zero before it reaches the window, so
        /// 1.5 becomes 1500 and 0.0004 becomes 0.
        /// </summary>
        [ActionAttr(null, "InsertPause_DescriptionKey")]
        public static void InsertPause(AtomContext context, [ActionParam("InsertPause_pauseLen_desc", 0, 10000, 100, "Select Pause Time", "0s", "10s", ActionNumberSliderType.Pause)] double pauseLen)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertPause((int)(pauseLen * 1000));
        }

        [ActionAttr(null, "InsertSoundFile_DescriptionKey")]
        public static void InsertSoundFile(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertSoundFile();
        }

        /// <summary>
        /// Only the Style member of the AseSpeechStyle argument is handed to the window's
        /// InsertSpeechStyle.
        /// </summary>
        [ActionAttr(null, "ApplySpeechStyle_DescriptionKey")]
        public static void ApplySpeechStyle(AtomContext context, [ActionParam("ApplySpeechStyle_style_desc")] AseSpeechStyle style)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertSpeechStyle(style.Style);
        }

        /// <summary>
        /// Three InsertImage overloads: this one lets the window ask for the image through
        /// AskAndInsertImage, the next inserts by symbol id, and the third also passes a width and
        /// height.
        /// </summary>
        [ActionAttr(null, "InsertImage0_DescriptionKey")]
        public static void InsertImage(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.AskAndInsertImage();
        }

        [ActionAttr(null, "InsertImage1_DescriptionKey")]
        public static void InsertImage(AtomContext context, [ActionParam(ActionParamType.Symbol, "InsertImage1_imageId_desc")] string imageId)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertImage(imageId);
        }

        [ActionAttr(null, "InsertImage3_DescriptionKey")]
        public static void InsertImage(AtomContext context, 
                [ActionParam(ActionParamType.Symbol, "InsertImage3_param")] string imageId,
                [ActionParam("InsertImage3_width_desc")] int width, [ActionParam("InsertImage3_height_desc")] int height)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertImage(imageId, width, height);
        }

        /// <summary>
        /// The enum value is converted with ToString, so the window receives the member's name as a
        /// string rather than its numeric value.
        /// </summary>
        [ActionAttr(null, "InsertSpeechEffect_DescriptionKey")]
        public static void InsertSpeechEffect(AtomContext context, [ActionParam(ActionParamType.Enum, "InsertSpeechEffect_effect_desc")] SpeechEffect effect)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.InsertSpeechEffect(effect.ToString());
        }

         /// <summary>
         /// Static form prints the context's main message window.
         /// </summary>
         [ActionAttr(null, "PrintMessageWindow0_DescriptionKey")]
        public static void PrintMessageWindow(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.Print();
        }

        /// <summary>
        /// Instance form prints the wrapped window, which need not be the main window's MsgWnd.
        /// </summary>
        [ActionAttr(null, "PrintMessageWindow1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "PrintMessageWindow1_object_desc")]
        public void PrintMessageWindow()
        {
            _msgWin.Print();
        }

        // V 1.0
        [ActionAttr(null, "Speak0_DescriptionKey", ActionCategory.MessageWindow | ActionCategory.Speech)]
        public static void Speak(AtomContext context)
        {
            // Speak overloads chain toward the four-argument form; with no arguments beyond the
            // context, all content is spoken with advance and wait both false.
            Speak(context, ContentType.All, false, false);
        }

        // V 1.0
        [ActionAttr(null, "Speak1_DescriptionKey", ActionCategory.MessageWindow | ActionCategory.Speech)]
        public static void Speak(AtomContext context, [ActionParam(ActionParamType.Enum, "Speak1_contentType_desc")] ContentType contentType)
        {
            // Keeps advance and wait false and varies only the content type.
            Speak(context, contentType, false, false);
        }

        // V 2.0
        [ActionAttr(null, "Speak2_DescriptionKey", ActionCategory.MessageWindow | ActionCategory.Speech)]
        public static void Speak(AtomContext context, [ActionParam(ActionParamType.Enum, "Speak2_contentType_desc")] ContentType contentType,
             [ActionParam(ActionParamType.Bool, "Speak2_advance_desc")] bool advance)
        {
            // Adds the advance flag; wait stays false.
            Speak(context, contentType, advance, false);
        }

        /// <summary>
        /// Full Speak: picks a window speak method from contentType and optionally blocks the
        /// action sequence until speech ends.
        /// </summary>
        [ActionAttr(null, "Speak3_DescriptionKey", ActionCategory.MessageWindow | ActionCategory.Speech)]
        public static void Speak(AtomContext context, 
            [ActionParam(ActionParamType.Enum, "Speak3_contentType_desc")] ContentType contentType,
            [ActionParam(ActionParamType.Bool, "Speak3_advance_desc")] bool advance,
            [ActionParam(ActionParamType.Bool, "Speak3_wait_desc")] bool wait)
        {
            MessageWindow mw = MsgWin(context);
            if (mw == null)
                return;

            // StartWait runs before any speech starts, so the wait is already open when the speech
            // that will end it begins.
            if (wait)
                context.StartWait();

            // With wait set, context.EndWait becomes the completion callback that closes the wait
            // when the window reports the sound finished; without it the window gets null and no
            // wait is involved.
            SoundFinishedCallback finish = wait ? new SoundFinishedCallback(context.EndWait) : null;

            // Only Paragraph, Sentence and Word use the advance flag; All and Selection ignore it.
            // A contentType matching none of the cases starts no speech.
            switch (contentType)
            {
                case ContentType.All:
                    mw.SpeakAll(finish);
                    break;

                case ContentType.Paragraph:
                    mw.SpeakParagraph(advance, finish);
                    break;

                case ContentType.Selection:
                    mw.SpeakSelection(finish);
                    break;

                case ContentType.Sentence:
                    mw.SpeakSentence(advance, finish);
                    break;

                case ContentType.Word:
                    mw.SpeakCurrentWord(advance, finish);
                    break;
            }
        }

        /// <summary>
        /// Static form clears the main message window.
        /// </summary>
        [ActionAttr(null, "ClearMessagewindow0_DescriptionKey")]
        public static void ClearMessagewindow(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.Clear();
        }

        /// <summary>
        /// Unlike the other instance members, this one checks _msgWin for null before calling it.
        /// </summary>
        [ActionAttr(null, "ClearMessagewindow1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "ClearMessagewindow1_object_desc")]
        public void ClearMessagewindow()
        {
            if (_msgWin != null)
                _msgWin.Clear();
        }

        /// <summary>
        /// Backspace and Delete map to the window's DoBackspace and DoDelete.
        /// </summary>
        [ActionAttr(null, "Backspace_DescriptionKey")]
        public static void Backspace(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.DoBackspace();
        }

        [ActionAttr(null, "Delete0_DescriptionKey")]
        public static void Delete(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.DoDelete();
        }

        /// <summary>
        /// Deleting by content type; ContentType.All goes to Clear, the same call
        /// ClearMessagewindow makes, and a value outside the listed cases deletes nothing.
        /// </summary>
        [ActionAttr(null, "Delete1_DescriptionKey")]
        public static void Delete(AtomContext context, [ActionParam(ActionParamType.Enum, "Delete1_contentType_desc")] ContentType contentType)
        {
            MessageWindow mw = MsgWin(context);
            if (mw == null)
                return;

            switch (contentType)
            {
                case ContentType.Word:
                    mw.DeleteWord();
                    break;

                case ContentType.All:
                    mw.Clear();
                    break;

                case ContentType.Paragraph:
                    mw.DeleteParagraph();
                    break;

                case ContentType.Selection:
                    mw.DeleteSelection();
                    break;

                case ContentType.Sentence:
                    mw.DeleteSentence();
                    break;
            }
        }

        /// <summary>
        /// Copy, Cut and Paste use the window's own clipboard methods, whereas GetClipboardText
        /// below reads the Windows Forms clipboard directly.
        /// </summary>
        [ActionAttr(null, "Copy_DescriptionKey")]
        public static void Copy(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.CopyToClipboard();
        }

        [ActionAttr(null, "Cut_DescriptionKey")]
        public static void Cut(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.CutToClipboard();
        }

        [ActionAttr(null, "Paste_DescriptionKey")]
        public static void Paste(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.PasteFromClipboard();
        }

        /// <summary>
        /// Undo and Redo are delegated entirely to the window, which holds whatever history they
        /// use.
        /// </summary>
        [ActionAttr(null, "Undo_DescriptionKey")]
        public static void Undo(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.Undo();
        }

        [ActionAttr(null, "Redo_DescriptionKey")]
        public static void Redo(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.Redo();
        }

        /// <summary>
        /// The file actions map one to one onto window methods: NewFile, SaveFile, SaveFileAs and
        /// SaveAsText.
        /// </summary>
        [ActionAttr(null, "FileNew_DescriptionKey")]
        public static void FileNew(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.NewFile();
        }

        [ActionAttr(null, "SaveText_DescriptionKey")]
        public static void SaveText(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SaveFile();
        }

        [ActionAttr(null, "SaveTextAs_DescriptionKey")]
        public static void SaveTextAs(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SaveFileAs();
        }

        // V1.0
        [ActionAttr(null, "SaveToTextFile_DescriptionKey")]
        public static void SaveToTextFile(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SaveAsText();
        }

        /// <summary>
        /// LoadText and LoadTextAndSymbolate call the same ChooseAndLoadFile; the only difference
        /// is the flag, false here and true in LoadTextAndSymbolate.
        /// </summary>
        [ActionAttr(null, "LoadText0_DescriptionKey")]
        public static void LoadText(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.ChooseAndLoadFile(false);
        }

        /// <summary>
        /// Instance form loads into the wrapped window without symbolating.
        /// </summary>
        [ActionAttr(null, "LoadText1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "LoadText1_object_desc")]
        public void LoadText()
        {
            _msgWin.ChooseAndLoadFile(false);
        }

        [ActionAttr(null, "LoadTextAndSymbolate_DescriptionKey")]
        public static void LoadTextAndSymbolate(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.ChooseAndLoadFile(true);
        }

        /// <summary>
        /// The TextFontStyle value is passed to the window's ToggleFontStyle unchanged.
        /// </summary>
        [ActionAttr(null, "ToggleFontStyle_DescriptionKey")]
        public static void ToggleFontStyle(AtomContext context, [ActionParam(ActionParamType.Enum, "ToggleFontStyle_style_desc")] TextFontStyle style)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.ToggleFontStyle(style);
        }

        /// <summary>
        /// Actions count pages from 1 while the window counts from 0, so page 1 becomes
        /// GoToPage(0); a page number of 0 is passed on as -1 without a range check here.
        /// </summary>
        [ActionAttr(null, "GoToPage1_DescriptionKey")]
        public static void GoToPage(AtomContext context, [ActionParam("GoToPage1_pageNumber_desc")] int pageNumber)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.GoToPage(pageNumber - 1);
        }

        /// <summary>
        /// Instance form applies the same 1-based to 0-based shift to the wrapped window.
        /// </summary>
        [ActionAttr(null, "GoToPage2_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "GoToPage2_object_desc")]
        public void GoToPage([ActionParam("GoToPage2_pageNumber_desc")] int pageNumber)
        {
            _msgWin.GoToPage(pageNumber - 1);
        }

        /// <summary>
        /// Converts the window's 0-based page index to a 1-based number: 0 becomes 1 and 4 becomes
        /// 5. Negative results pass through unchanged, so -1 from the window stays -1, which is
        /// also what this returns when there is no window.
        /// </summary>
        [ActionAttr(null, "CurrentPageNumber0_DescriptionKey")]
        public static int CurrentPageNumber(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
            {
                int pageNumber = mw.CurrentPageNumber();
                if (pageNumber >= 0)
                    pageNumber++;

                return pageNumber;
            }

            return -1;
        }

        /// <summary>
        /// Instance form uses the same conversion on the wrapped window's page index.
        /// </summary>
        [ActionAttr(null, "CurrentPageNumber1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "CurrentPageNumber1_object_desc")]
        public int CurrentPageNumber()
        {
            int pageNumber = _msgWin.CurrentPageNumber();
            if (pageNumber >= 0)
                pageNumber++;

            return pageNumber;
        }

        /// <summary>
        /// Returns the window's Filename as it is, or an empty string when there is no window.
        /// </summary>
        [ActionAttr(null, "GetMessageFileName_DescriptionKey")]
        public static string GetMessageFileName(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                return mw.Filename;
            else
                return "";   // Action can't return null
        }

        /// <summary>
        /// Default form returns text only; the fuller overload takes an ActionTextType.
        /// </summary>
        [ActionAttr(null, "GetMessageWindowText0_DescriptionKey")]
        public static string GetMessageWindowText(AtomContext context)
        {
            return GetMessageWindowText(context, ActionTextType.TextOnly);
        }

        /// <summary>
        /// Extracting text in the requested format is handed to GetAtomText together with the
        /// window.
        /// </summary>
        [ActionAttr(null, "GetMessageWindowText1_DescriptionKey")]
        public static string GetMessageWindowText(AtomContext context, [ActionParam("GetMessageWindowText1_type_desc")] ActionTextType type)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                return GetAtomText(mw, type);

            return "";   // Action can't return null
        }

        // Simplified form of the above
        [ActionAttr(null, "GetSelectedText0_DescriptionKey")]
        public static string GetSelectedText(AtomContext context)
        {
            return GetSelectedText(context, ActionTextType.TextOnly);
        }

        // Added in Version 2.0 to support symbol keyboard interactions
        [ActionAttr(null, "GetSelectedText1_DescriptionKey")]
        public static string GetSelectedText(AtomContext context, [ActionParam(ActionParamType.Enum, "GetSelectedText1_type_desc")] ActionTextType type)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
            {
                bool speechCodes = false;
                bool symbolOptions = false;
                bool usePreferredSymbolForm = false;

                GetTextType textType = GetTextType.Plain;
                ConvertTextType(type, out textType, out speechCodes, out symbolOptions, out usePreferredSymbolForm);
                return mw.GetSelectedText(textType, speechCodes, symbolOptions, usePreferredSymbolForm);
            }

            return "";   // Action can't return null
        }

        /// <summary>
        /// Reads the system clipboard through Windows Forms, which requires the calling thread to
        /// be STA; context is not used. Text is returned only when ContainsText is true and the
        /// text is non-empty, otherwise an empty string.
        /// </summary>
        [ActionAttr(null, "GetClipboardText_DescriptionKey")]
        public static string GetClipboardText(AtomContext context)
        {
            if (System.Windows.Forms.Clipboard.ContainsText())
            {
                string cliptext = System.Windows.Forms.Clipboard.GetText();
                if (cliptext != null && cliptext.Length != 0)
                    return cliptext;
            }

            return "";   // Action can't return null
        }

        /// <summary>
        /// Static form returns the main window's current word, or an empty string when there is no
        /// window.
        /// </summary>
        [ActionAttr(null, "GetCurrentWord0_DescriptionKey")]
        public static string GetCurrentWord(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                return mw.GetCurrentWord();

            return "";
        }

        /// <summary>
        /// Instance form calls the wrapped window without a null check.
        /// </summary>
        [ActionAttr(null, "GetCurrentWord1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "GetCurrentWord1_object_desc")]
        public string GetCurrentWord()
        {
            return _msgWin.GetCurrentWord();
        }

        /// <summary>
        /// Opens the symbol window at the cursor position read from the same window.
        /// </summary>
        [ActionAttr(null, "ShowSymbolWindow0_DescriptionKey")]
        public static void ShowSymbolWindow(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.OpenSymbolWindow(mw.CurrentPosition);
        }

        [ActionAttr(null, "ShowSymbolWindow1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "ShowSymbolWindow1_object_desc")]
        public void ShowSymbolWindow()
        {
            _msgWin.OpenSymbolWindow(_msgWin.CurrentPosition);
        }

        /// <summary>
        /// Returns the page count as the window reports it, with no +1 shift, since this is a count
        /// rather than an index; -1 means there is no window.
        /// </summary>
        [ActionAttr(null, "GetNumberOfPages0_DescriptionKey")]
        public static int GetNumberOfPages(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                return mw.NumPages();
            
            return -1;
        }

        /// <summary>
        /// Instance form returns the wrapped window's NumPages directly.
        /// </summary>
        [ActionAttr(null, "GetNumberOfPages1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "GetNumberOfPages1_object_desc")]
        public int GetNumberOfPages()
        {
            return _msgWin.NumPages();
        }

        /// <summary>
        /// PageDown and PageUp each come as a static action on the main window and as an instance
        /// action on the wrapped window.
        /// </summary>
        [ActionAttr(null, "PageDown0_DescriptionKey")]
        public static void PageDown(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.PageDown();
        }

        [ActionAttr(null, "PageDown1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "PageDown1_object_desc")]
        public void PageDown()
        {
            _msgWin.PageDown();
        }

        [ActionAttr(null, "PageUp0_DescriptionKey")]
        public static void PageUp(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.PageUp();
        }

        [ActionAttr(null, "PageUp1_DescriptionKey")]
        [ActionParam(ActionParamType.ScreenObject, "PageUp1_object_desc")]
        public void PageUp()
        {
            _msgWin.PageUp();
        }

        /// <summary>
        /// Justification enums go straight to SetHorzJust and SetVertJust.
        /// </summary>
        [ActionAttr(null, "SetHorzJustification_DescriptionKey")]
        public static void SetHorzJustification(AtomContext context, [ActionParam(ActionParamType.Enum, "SetHorzJustification_justification_desc")] HorizontalJust justification)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SetHorzJust(justification);
        }

        [ActionAttr(null, "SetVertJustification_DescriptionKey")]
        public static void SetVertJustification(AtomContext context, [ActionParam(ActionParamType.Enum, "SetVertJustification_justification_desc")] VerticalJust justification)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SetVertJust(justification);
        }

        /// <summary>
        /// Search and SearchAgain are separate actions; any search state between them is held by
        /// the window, not by this class.
        /// </summary>
        [ActionAttr(null, "Search_DescriptionKey")]
        public static void Search(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.Search();
        }

        [ActionAttr(null, "SearchAgain_DescriptionKey")]
        public static void SearchAgain(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SearchAgain();
        }

        /// <summary>
        /// ChangeWordVariant has the window show the morphological variants, while ChangeWordForm
        /// applies a given part-of-speech string directly.
        /// </summary>
        [ActionAttr(null, "ChangeWordVariant_DescriptionKey")]
        public static void ChangeWordVariant(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.ShowMorphVariants();
        }

        [ActionAttr(null, "ChangeWordForm_DescriptionKey")]
        public static void ChangeWordForm(AtomContext context, [ActionParam(ActionParamType.Morph,  "ChangeWordForm_partOfSpeech_desc")] string partOfSpeech)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.ChangeMorphVariant(partOfSpeech);
        }

        /// <summary>
        /// SpellCheck runs on the main message window only; there is no instance form.
        /// </summary>
        [ActionAttr(null, "SpellCheck_DescriptionKey")]
        public static void SpellCheck(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.SpellCheck();
        }

        /// <summary>
        /// Chat mode actions are flagged PowerUser; toggling flips whatever state the window keeps.
        /// </summary>
        [ActionAttr(ActionFlags.PowerUser, "ToggleChatMode_DescriptionKey")]
        public static void ToggleChatMode(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);
            if (mw != null)
                mw.ToggleChatMode();
        }

        /// <summary>
        /// Returns false when there is no window, so a missing window and a window not in chat mode
        /// give the same result.
        /// </summary>
        [ActionAttr(ActionFlags.PowerUser, "IsInChatMode_DescriptionKey")]
        public static bool IsInChatMode(AtomContext context)
        {
            MessageWindow mw = MsgWin(context);

            return mw != null ? mw.InChatMode : false;
        }
    }
}
