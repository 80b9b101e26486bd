/*
 * Handles the message window's editing commands: typing text, inserting markup such as slots,
 * pauses, speech effects, sounds, code and tabs, control-key shortcuts, font and justification
 * changes, the clipboard, selection, undo and redo, and speaking text as it is entered. Most
 * markup insertions go through the main window, either by handing it the text through
 * InsertMsgWndText or by wrapping InsertText between PreMsgWndInsert and PostMsgWndInsert. Typed
 * text goes through DoInsertText, which applies automatic capitalization and spacing and records
 * each insertion on _undoStack. Formatting changes save the caret and selection as
 * paragraph-and-offset pairs before changing the content, then rebuild them afterwards. Compound
 * commands run inside OpenUndoFrame/CloseUndoFrame, and spelling updates are suppressed while text
 * is being changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using ICSharpCode.SharpZipLib.Zip;

using Bitmap = System.Drawing.Bitmap;
using Pen = System.Drawing.Pen;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;

using PelteMex.LWData;
using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.AppManager;

using PelteMex.Interfaces;

namespace PelteMex.Atom
{
    public partial class MessageWindow : AtomOpen, IThemeable, IAtomSymbolatable
    {
        /// <summary>
        /// Inserts str at the caret, replacing any selection first, then picks a redraw strategy,
        /// registers the insertion for undo and refreshes spelling. When Autoprocessing is on it
        /// may clear the window, capitalize the first letter and adjust spacing around punctuation.
        /// Passing doAutospace as false skips the punctuation spacing, which is what markup
        /// insertions and SmartAddSpace need.
        /// </summary>
        public void DoInsertText( string str, bool doAutospace )
        {
            SuppressSpelling();
            if( HasSelection() ) DeleteSelection();

            // A null or empty string still deletes the selection above, so this call also works as
            // "delete selection". Spelling is restored before the early return so the
            // suppress/restore pair stays balanced.
            if( str == null || str.Length == 0 )
            {
                RestoreSpelling();
                return;
            }

            // Captured before any clear or autospace backspace moves the caret, so the undo record
            // and the spelling update start from where the caret was on entry.
            MWUndoPosition posBefore = new MWUndoPosition( CurrentPosition );

            // ClearNext is a one-shot flag: it is reset even when ClearAfterSpeech or
            // Autoprocessing stops the clear from happening.
            if( ClearNext )
            {
                if( ClearAfterSpeech && Autoprocessing ) DoClear();
                ClearNext = false;
            }

            // The flag is used up even when the first character is not lowercase, so "5 apples"
            // clears it and stays as it is. Only the first character changes, so "hello world"
            // becomes "Hello world".
            if( Autocapitalize && _capitalizeNext && Autoprocessing )
            {
                _capitalizeNext = false;
                if( char.IsLower( str[0] ) )
                {
                    string first = new string( char.ToUpper( str[0] ), 1 );
                    if( str.Length > 1 )
                        str = first + str.Substring( 1 );
                    else
                        str = first;
                }
            }

            Paragraph tmpPara;
            int ofs;
            // The caret's paragraph and offset before insertion are kept so the no-scroll branch
            // below can redraw from that point once the content has changed.
            _textContent.PositionToParaOffset( CurrentPosition, out tmpPara, out ofs );

            bool extraBackspace = false;
            // Case one: a single punctuation character typed after whitespace. The caret steps
            // back before the whitespace, so the punctuation lands before the space: "word |" plus
            // "." gives "word.| ", and the caret is then moved over the space. Case two: text
            // ending in punctuation, with a non-space character at the caret, gets a space
            // appended, so inserting "Hi," before "there" gives "Hi, there".
            if( doAutospace && Autospace && Autoprocessing )
            {
                if( str.Length == 1 &&
                    (LWDataManager.IsEndSentenceCharacter( str[0] ) ||
                    LWDataManager.IsMidSentenceCharacter( str[0] )) &&
                    char.IsWhiteSpace( PrevCharacter( CurrentPosition ) ) )
                {
                    CurrentPosition = _textContent.PrevPosition( CurrentPosition );
                    extraBackspace = true;
                }
                else if( (LWDataManager.IsEndSentenceCharacter( str[str.Length - 1] ) ||
                    LWDataManager.IsMidSentenceCharacter( str[str.Length - 1] )) &&
                    !char.IsWhiteSpace( _textContent.CharacterAt( CurrentPosition ) ) )
                    str += ' ';
            }

            // Speaks the stem together with the new text before the content changes; speech stops
            // at the last non-word character (see EntrySpeakStemPlusText).
            EntrySpeakStemPlusText( str );
            bool overflow;
            // tmpPos is the position just after the inserted text; when overflow is set, the full
            // relayout branch below is used.
            TextPosition tmpPos = _textContent.InsertText( str,
                CurrentPosition, out overflow );
            // After the autospace backspace the caret is moved past the space that now follows the
            // punctuation. Text before the original caret changed, so overflow is forced to take
            // the full relayout path.
            if( extraBackspace )
            {
                tmpPos = _textContent.NextPosition( tmpPos );
                overflow = true;
            }

            // There are three ways to redraw. On overflow, the caret moves and layout is redone
            // from _startLine. In no-wrap mode, if the caret left the horizontal view, the caret
            // moves and the view scrolls. Otherwise only the lines from the original paragraph
            // offset are laid out again.
            if( overflow )
            {
                SafeMoveTo( false, tmpPos );
                ResetStartLine( _startLine );
                Invalidate();
            }
            else if( _noWrap && MustScrollLeftOrRight( tmpPos ) )
            {
                SafeMoveTo( false, tmpPos );
                Invalidate();
            }
            else
            {
                // No text scrolling is needed. DisplayLineFrom is
                // more efficient than ResetStartLine in this case because
                // it can quit at the first display line for this
                // paragraph so we don't have to wait for the layout
                // of the rest of the window to complete once
                // this paragraph is laid out.

                TextPosition tmpPos2 =
                    TextContent.ParaOffsetToPosition( tmpPara, ofs );
                // The caret is set directly because this branch needs no scrolling, unlike the
                // SafeMoveTo calls above.
                CurrentPosition = tmpPos;
                DisplayLineFrom( tmpPos2 );
            }

            // str is recorded after autocapitalization and any appended space, so undo removes
            // exactly what was inserted.
            _undoStack.RegisterInsert( str, posBefore, new MWUndoPosition( tmpPos ) );
            EvaluatePosition( true );
            RestoreSpelling();
            UpdateSpelling( MsgWndActionType.InsertText, posBefore.TextPositionOf( this ) );
            MarkAsModified();
        }

        /// <summary>
        /// Keeps a single space between the caret and the next word. If a space sits at the caret,
        /// the caret steps over it. Otherwise a space is inserted unless the previous character is
        /// already a space. At the very start of the content PrevPosition gives null, so a space is
        /// inserted there. Example: "word|next" becomes "word |next", while "word| next" only moves
        /// the caret.
        /// </summary>
        public void SmartAddSpace()
        {
            if( !Autospace || !Autoprocessing ) return;

            if( _textContent.CharacterAt( CurrentPosition ) == ' ' )
            {
                // if the space comes after the cursor, move to the right of
                // the space and don't add a space
                TextPosition p = NewCursorPos( CursorMove.Right, CurrentPosition );
                if( p != null ) SafeMoveTo( false, p );
            }
            else
            {
                // space comes before the cursor, add a space if there isn't one.
                TextPosition p = _textContent.PrevPosition( CurrentPosition );
                if( p == null || _textContent.CharacterAt( p ) != ' ' )
                    DoInsertText( " ", false );
            }
        }

        /// <summary>
        /// Uses the current culture's ToTitleCase, which capitalizes the first letter of every
        /// word, so "hello world" becomes "Hello World"; words written entirely in uppercase are
        /// left as they are.
        /// </summary>
        public static string Capitalize( string value )
        {
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value);
        }

        /// <summary>
        /// Expects a non-empty string because value[0] is read before any length check. Only the
        /// first character is lowered: "ABC" becomes "aBC".
        /// </summary>
        public static string Uncapitalize( string value )
        {
            if( char.IsUpper( value[0] ) )
            {
                string first = new string( char.ToLower( value[0] ), 1 );
                if( value.Length > 1 )
                    value = first + value.Substring( 1 );
                else
                    value = first;
            }
            return value;
        }

        /// <summary>
        /// Rebuilds text with each button tag replaced by the tag's StringValue. Each pass takes
        /// the run before the next button tag, then parses one tag; the loop ends once
        /// ConsumeUpToTag or ParseOne leaves text null.
        /// </summary>
        private string RemoveButtonsFromText( string text )
        {
            string s = "";
            do
            {
                string tmp = TextMarkupTag.ConsumeUpToTag
                    ( TextMarkupTagType.Button, false, ref text );
                if( tmp != null && tmp.Length > 0 ) s += tmp;
                if( text != null )
                {
                    TextMarkupTag tag = TextMarkupTag.ParseOne( ref text );
                    s += tag.StringValue;
                }
            }
            while( text != null );
            return s;
        }

        /// <summary>
        /// Lays pos out from _startLine and checks whether its x lies outside the visible
        /// horizontal band. Example: with _contentXOffset 100 and ContentWidth() 400, an x of 550
        /// or 90 means a scroll is needed.
        /// </summary>
        private bool MustScrollLeftOrRight( TextPosition pos )
        {
            float x, y;
            TextPosition tempPos = pos == null ? pos : pos;
            _textContent.PositionToXY( _startLine, tempPos, out x, out y );
            return x < _contentXOffset || x > _contentXOffset + ContentWidth();
        }

        #region Slot and Symbol Definition

        /// <summary>
        /// A null name or value does nothing; otherwise the slot is encoded as markup and inserted
        /// like typed text.
        /// </summary>
        public void InsertSlot( string slotName, string value )
        {
            if( slotName == null || value == null ) return;
            InsertText( SlotChunk.EncodeMarkup( slotName, value ) );
        }

        public void InsertSlotButton( string slotName, string value,
            SymbolReference symbolRef )
        {
            // Checked before the null test, so a null symbolRef still gives a plain slot when
            // symbols are not allowed.
            if( DontAllowSymbols ) { InsertSlot( slotName, value ); return; }
            if( slotName == null || value == null || symbolRef == null ) return;
            EntrySpeakStem();
            // Speech is muted while the encoded button markup is inserted, so that markup is not
            // spoken; the plain value is spoken afterwards instead.
            SuppressSpeech = true;
            InsertText( SlotButtonChunk.EncodeMarkup( value, symbolRef,
                SymbolButtonHeight, slotName, value ) );
            SuppressSpeech = false;
            EntrySpeakText( value );
        }

        /// <summary>
        /// These insertions go through the main window's InsertMsgWndText instead of inserting into
        /// this window directly.
        /// </summary>
        public void InsertPageBreak()
        {
            _mainWindow.InsertMsgWndText( "{:pb}", "" );
        }

        /// <summary>
        /// msecs is encoded as given; the dialog in AskAndInsertPause limits it to the range 0 to
        /// 10000.
        /// </summary>
        public void InsertPause( int msecs )
        {
            _mainWindow.InsertMsgWndText( SilenceChunk.EncodeMarkup( msecs ), "" );
        }

        public void InsertSpeechEffect( string effect )
        {
            _mainWindow.InsertMsgWndText( SpeechEffectChunk.EncodeMarkup( effect ), "" );
        }

        public void AskAndInsertSpeechEffect()
        {
            // Interactive dialogs only open when DoInteractiveCommAction allows them; a cancelled
            // dialog gives null and nothing is inserted.
            if( !DoInteractiveCommAction() ) return;
            string effect = GetSpeechEffect( _mainWindow );
            if( effect != null ) InsertSpeechEffect( effect );
        }

        /// <summary>
        /// Offers every SpeechEffect enum name, in declaration order, and returns the chosen name,
        /// or null when the dialog is not confirmed.
        /// </summary>
        public static string GetSpeechEffect( MainWindow mainWnd )
        {
            List<string> effectStrings = new List<string>();
            string[] names = Enum.GetNames( typeof( SpeechEffect ) );
            for( int i = 0; i < names.Length; i++ )
                effectStrings.Add( names[i] );

            using( IStringListPickerDialog aceDlg = mainWnd.AppMngr.GetSystemDialog<IStringListPickerDialog>(mainWnd) )
            {
                aceDlg.InitializeDialog( "Select Speech Effect", effectStrings, false );
                if( aceDlg.ShowDlg() == DialogReturn.Ok )
                {
                    return aceDlg.CurrentValue;
                }
            }
            return null;
        }

        public void AskAndInsertPause()
        {
            if( !DoInteractiveCommAction() ) return;

            using( ISliderNumberPicker dlg = AppMngr.GetSystemDialog<ISliderNumberPicker>(_mainWindow)
                )
            {
                // The slider runs from 0 to 10000 milliseconds, labelled "0" and "10" as seconds;
                // PauseValueCallback formats the value shown while the slider moves.
                dlg.InitializeDialog( "Select Pause Time", "0", "10", 0, 10000, SlotBaseId, MAX_DROP_IMAGE_SIZE, MAX_DROP_IMAGE_SIZE,
                    PauseValueCallback );

                if( dlg.ShowDlg() == DialogReturn.Ok )
                    InsertPause( dlg.IntResult );
            }
        }

        private string PauseValueCallback( int val )
        {
            // convert from ms to seconds, display with one decimal place.
            double secs = (double) val / 1000;
            // Formatted with the current culture: 2500 gives "2.5 seconds" and 1234 gives "1.2
            // seconds".
            return String.Format( "{0:0.0} seconds", secs );
        }

        /// <summary>
        /// Applies a speech style to the selection and brackets it with style markup. The new
        /// style's markup goes at the start. If the text right after the selection had a different
        /// style, that style's markup is inserted again after the selection so the text that
        /// follows keeps it. A position marker brings the caret back after the selection once the
        /// insertions have shifted the content.
        /// </summary>
        public void InsertSpeechStyle( SpeechStyle style )
        {
            if( !HasSelection() ) return;
            // A style with no attributes counts as clearing the style: null is applied and no
            // opening markup is inserted.
            if( !style.AnyStyles() ) style = null;

            TextPosition startPos;
            TextPosition endPos;
            GetOrderedSelection( out startPos, out endPos );
            // The selection is cleared first, because DoInsertText deletes any active selection
            // before inserting.
            SetSelection( null, null, true );
            if( startPos != null )
            {
                _mainWindow.PreMsgWndInsert( this, null );
                Paragraph startPara, endPara;
                int startOfs, endOfs;
                _textContent.PositionToParaOffset( startPos, out startPara, out startOfs );
                _textContent.PositionToParaOffset( endPos, out endPara, out endOfs );
                _undoStack.RegisterSpeechStyle( startPos, endPos, style );
                _textContent.SetSpeechStyle( startPos, endPos, style );

                // Rebuilt from the offsets saved before SetSpeechStyle, so the positions match the
                // content as it is after that change.
                startPos = TextContent.ParaOffsetToPosition( startPara, startOfs );
                endPos = TextContent.ParaOffsetToPosition( endPara, endOfs );
                // Embed a position marker after the selected text.
                TextPosition p = _textContent.NextPosition( endPos );

                // _suspendAuto stays set for the whole compound edit and is cleared only after the
                // caret is restored.
                _suspendAuto = true;
                _textContent.EmbedPositionMarker( p, "InsertSpeechStyle" );

                // If there are any old speech styles between what we're inserting
                // and the end of the selection, insert the old style at the end of the
                // selection.
                if( p != null )
                {
                    ContentChunk cc1 = _textContent.ChunkFromPosition( endPos );
                    ContentChunk cc2 = _textContent.ChunkFromPosition( p );
                    if( cc1 != null && cc2 != null &&
                        cc2.TheSpeechStyle != null &&
                        cc2.TheSpeechStyle != cc1.TheSpeechStyle )
                    {
                        SafeMoveTo( false, p );
                        DoInsertText( SpeechStyleChunk.EncodeMarkup( cc2.TheSpeechStyle ), false );
                    }
                }

                SafeMoveTo( false, startPos );
                if( style != null )
                {
                    DoInsertText( SpeechStyleChunk.EncodeMarkup( style ), false );
                }

                _mainWindow.PostMsgWndInsert( this, false, true );

                // Move cursor back to after selected text.
                TextPosition tmpPos = _textContent.ExtractPositionMarker( "InsertSpeechStyle" );
                SafeMoveTo( false, tmpPos );

                _suspendAuto = false;
            }
        }

        public void AskAndInsertSpeechStyle()
        {
            if( !DoInteractiveCommAction() ) return;
            // Needs a selection. A null dialog means nothing happens, and the editor starts with
            // no style.
            if( !HasSelection() ) return;

            using( ISpeechStyleEditor dlg = AppMngr
                .GetSystemDialog<ISpeechStyleEditor>(_mainWindow) )
            {
                if( dlg == null ) return;

                dlg.InitializeDialog( null );
                if( dlg.ShowDlg() == DialogReturn.Ok )
                    InsertSpeechStyle( dlg.CurrentStyle );
            }
        }

        #endregion

        #region Individual Ctrl Key Handlers

        /// <summary>
        /// ch is the control character for the pressed key, cast to CtrlKey. Any code without a
        /// case is ignored.
        /// </summary>
        private void HandleControlKeys(char ch)
        {
            switch((CtrlKey)ch)
            {
                case CtrlKey.A:
                    SelectAll();
                    break;
                case CtrlKey.B:
                    ToggleFontStyle(TextFontStyle.Bold);
                    break;
                case CtrlKey.C:
                    CopyToClipboard();
                    break;
                case CtrlKey.D:
                    InsertVariable();
                    break;
                case CtrlKey.E:
                    // For E, L and R, Shift is tested first, so Ctrl+Shift gives vertical
                    // justification; Control without Shift gives horizontal justification.
                    if((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                        SetVertJust(VerticalJust.Center);
                    else if((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        SetHorzJust(HorizontalJust.Center);
                    break;
                case CtrlKey.F:
                    // The font chooser opens only with Shift held while interactive actions are
                    // allowed; in every other case this key searches.
                    if((Control.ModifierKeys & Keys.Shift) == Keys.Shift
                        && DoInteractiveWritingSupportAction())
                        ChooseAndSetFont();
                    else
                        Search();
                    break;
                case CtrlKey.G:
                    AskAndInsertSpeechStyle();
                    break;
                case CtrlKey.I:
                    if(_iIsDown)
                        ToggleFontStyle(TextFontStyle.Italic);
                    else
                        InsertTab();
                    break;
                case CtrlKey.J:
                    if(!DoInteractiveCommAction())
                        break;
                    InsertKeyboardKey();
                    break;
                case CtrlKey.L:
                    if((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                        SetVertJust(VerticalJust.Bottom);
                    else if((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        SetHorzJust(HorizontalJust.Left);
                    break;
                case CtrlKey.N:
                    Clear();
                    break;
                case CtrlKey.O:
                    ChooseAndLoadFile(false);
                    break;
                case CtrlKey.P:
                    AskAndInsertPause();
                    break;
                case CtrlKey.Q:
                    AskAndInsertSpeechEffect();
                    break;
                case CtrlKey.R:
                    if((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                        SetVertJust(VerticalJust.Top);
                    else if((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        SetHorzJust(HorizontalJust.Right);
                    break;
                case CtrlKey.S:
                    SaveFile();
                    break;
                case CtrlKey.U:
                    ToggleFontStyle(TextFontStyle.Underline);
                    break;
                case CtrlKey.V:
                    PasteFromClipboard();
                    break;
                case CtrlKey.W:
                    InsertSoundFile();
                    break;
                case CtrlKey.X:
                    CutToClipboard();
                    break;
                case CtrlKey.Y:
                    Redo();
                    break;
                case CtrlKey.Z:
                    Undo();
                    break;
                case CtrlKey.LeftBracket:
                    // Ctrl+[ produces the same control character as Escape, so the Control check
                    // keeps a plain Escape from shrinking the font.
                    if((Control.ModifierKeys & Keys.Control) == Keys.Control)
                        DecreaseSelectedFontSize();
                    break;

                case CtrlKey.RightBracket:
                    IncreaseSelectedFontSize();
                    break;

                default:
                    break;
            }
        }
        #endregion
        
        #region Write Methods

        public void InsertSoundFile(String soundRef)
        {
            // A null or empty reference does nothing.
            if( string.IsNullOrEmpty( soundRef ) ) return;
            _mainWindow.InsertMsgWndText( SoundChunk.EncodeMarkup( soundRef ), "" );
        }

        public void InsertSoundFile()
        {
            // Without a MediaManager no dialog is shown. The chosen file becomes an embedded link
            // through CreateEmbeddedLink, and that link, not the raw path, is encoded.
            if( _mainWindow.MediaManager == null ) return;
            using(IFileBrowserDialog pickDlg = AppMngr.GetSystemDialog<IFileBrowserDialog>( _mainWindow ))
            {
                pickDlg.InitializeDialog( FilePickerOperation.OpenFile,
                    AppMngr.AppUI.AppStrings[28],
                    new[] { FileExtensionManager.GetFileInfo( FileType.AudioFile ) }, null, "Select File" );
                if( pickDlg.ShowDlg() == DialogReturn.Ok && !string.IsNullOrEmpty( pickDlg.Current[0] ) )
                    InsertSoundFile( _mainWindow.MediaManager.CreateEmbeddedLink( pickDlg.Current[0] ) );
            }
        }

        public void InsertKeyboardKey()
        {
            _mainWindow.InsertMsgWndText( KeyChunk.EncodeMarkup(), "" );
        }

        /// <summary>
        /// A linear search that returns the first entry whose ModKeys equals mk exactly, or null.
        /// An entry for Shift alone does not match when Shift and Control are both held.
        /// </summary>
        public static KeyModifierMapping GetKeyModMap( List<KeyModifierMapping> modKeys, ModifierKeys mk )
        {
            foreach( KeyModifierMapping ent in modKeys )
                if( ent.ModKeys == mk )
                    return ent;
            return null;
        }

        public void InsertKey( List<KeyModifierMapping> modKeys )
        {
            // Uses the live modifier state; AfterKeyInsert runs only when a mapping with at least
            // one key was inserted.
            ModifierKeys mk = _mainWindow.KeyboardManager.ModifierKeyState();
            KeyModifierMapping ent = GetKeyModMap( modKeys, mk );
            if( ent != null && ent.Keys != null && ent.Keys.Length > 0 )
            {
                _mainWindow.InsertMsgWndKey( ent.Keys );
                _mainWindow.KeyboardManager.AfterKeyInsert();
            }
        }

        private bool ReallyInDesignMode()
        {
            // True in Design mode or when the host retrieves dialogs as Windows. The
            // interactive-action checks below return this value, and the entry-speaking methods
            // stay silent when it is true.
            return this.Mode == ApplicationMode.Design ||
                this.MainWindow.MainWindowHost.DialogMode == MainWindowDialogRetrievalMode.Windows;
        }

        private bool DoInteractiveWritingSupportAction()
        {
            return ReallyInDesignMode();
        }
        private bool DoInteractiveCommAction()
        {
            return ReallyInDesignMode();
        }

        private bool DoInteractiveSlotAction()
        {
            return false;
        }

        public void InsertVariable()
        {
            // If the expression dialog is cancelled, the method returns before PreMsgWndInsert, so
            // the main window sees no insert bracket.
            if( !DoInteractiveCommAction() ) return;

            string code = null;
            using( IExpressionPicker dlg = AppMngr.GetSystemDialog<IExpressionPicker>(_mainWindow) )
            {
                if( dlg.ShowDlg() != DialogReturn.Ok ) return;
                code = dlg.Script;
            }
            _mainWindow.PreMsgWndInsert( this, "" );
            InsertText( CodeChunk.EncodeMarkup( code ) );
            _mainWindow.PostMsgWndInsert( this, true, true );

            // Walks back from the caret to the nearest CodeChunk, which is the one just inserted,
            // and speaks its code. The loop stops before the start position itself.
            if( SpeakOnEntry && Autoprocessing )
            {
                TextPosition p = CurrentPosition;
                p = _textContent.PrevPosition( p );
                if( p != null )
                {
                    for( ; p > _textContent.StartPositionOf();
                        p = _textContent.PrevPosition( p ) )
                    {
                        CodeChunk cc = _textContent.ChunkFromPosition( p ) as CodeChunk;
                        if( cc != null )
                        {
                            EntrySpeakText( cc.Code );
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same bracketed insertion as InsertVariable, without the dialog and without speaking.
        /// </summary>
        public void InsertCode( string code )
        {
            _mainWindow.PreMsgWndInsert( this, "" );
            InsertText( CodeChunk.EncodeMarkup( code ) );
            _mainWindow.PostMsgWndInsert( this, true, true );
        }

        #endregion

        #region Text Formatting

        public void IncreaseSelectedFontSize()
        {
            // Each step changes the size by one point inside its own undo frame; Ctrl+] and Ctrl+[
            // lead here.
            OpenUndoFrame();
            ChangeSelectedFontSize( 1 );
            CloseUndoFrame();
        }

        public void DecreaseSelectedFontSize()
        {
            OpenUndoFrame();
            ChangeSelectedFontSize( -1 );
            CloseUndoFrame();
        }

        public void ChangeSelectedFontSize(float amount)
        {
            ChangeSelectedTextFormatting( TextFormatChange.ChangeSize, null, amount,
                FontStyle.Regular, Color.White );
        }

        public void SetSelectedFontSize(float sz)
        {
            ChangeSelectedTextFormatting( TextFormatChange.SetSize, null, sz,
                FontStyle.Regular, Color.White );
        }

        public void AddSelectedFontStyle( FontStyle style )
        {
            ChangeSelectedTextFormatting( TextFormatChange.AddStyle, null, 0,
                style, Color.White );
        }

        public void RemoveSelectedFontStyle( FontStyle style )
        {
            ChangeSelectedTextFormatting( TextFormatChange.RemoveStyle, null, 0,
                style, Color.White );
        }

        public void SetSelectedFontFace( string face )
        {
            ChangeSelectedTextFormatting( TextFormatChange.SetFace, face, 0,
                FontStyle.Regular, Color.White );
        }

        public void SetSelectedTextColor( Color clr )
        {
            ChangeSelectedTextFormatting( TextFormatChange.SetColor, null, 0,
                FontStyle.Regular, clr );
        }

        public void SetSelectedTextBkgColor( Color clr )
        {
            ChangeSelectedTextFormatting( TextFormatChange.SetBackgroundColor, null, 0,
                FontStyle.Regular, clr );
        }

        /// <summary>
        /// Does nothing when there is no position range or when validation fails. Validation runs
        /// before RegisterChangeTextFormat, so a rejected change leaves no undo entry. The caret
        /// and selection are saved as paragraph offsets, the format is changed, and then both are
        /// rebuilt, the caret is scrolled into view and the window is redrawn.
        /// </summary>
        public void ChangeSelectedTextFormatting( TextFormatChange changeType,
            string face, float sz, FontStyle style, Color clr )
        {
            TextPosition p1 = null; TextPosition p2 = null;
            GetOrderedSelection( out p1, out p2, true );
            if( p1 == null ) return;
            if( !ValidateTextFormatChange( p1, p2, changeType, face, sz, style, clr ) ) return;

            _undoStack.RegisterChangeTextFormat( p1, p2 );

            Paragraph selStart = null;
            Paragraph selEnd = null;
            Paragraph para; int curOfs;
            int selStartOfs = 0; int selEndOfs = 0;

            // Save current selection and caret position
            _textContent.PositionToParaOffset( CurrentPosition, out para, out curOfs );
            if( HasSelection() )
            {
                _textContent.PositionToParaOffset( _selectionStart, out selStart, out selStartOfs );
                _textContent.PositionToParaOffset( _selectionEnd, out selEnd, out selEndOfs );
            }

            _textContent.ChangeTextFormatting( p1, p2, changeType, face, sz, style, clr );

            // Restore caret position and current selection
            CurrentPosition = TextContent.ParaOffsetToPosition( para, curOfs );
            // The start line is adjusted to keep the restored caret visible before layout is reset
            // from it.
            _startLine = MakePositionVisible( _startLine, CurrentPosition );
            ResetStartLine( _startLine );
            if( HasSelection() )
                SetSelection( TextContent.ParaOffsetToPosition( selStart, selStartOfs ),
                    TextContent.ParaOffsetToPosition( selEnd, selEndOfs ), true );

            Invalidate();
            MarkAsModified();
        }

        private bool ValidateTextFormatChange( TextPosition p1, TextPosition p2,
            TextFormatChange changeType, 
            string face, float sz, FontStyle style, Color clr )
        {
            // Tested as a bit flag: any change type without the ChangeSize bit passes unchecked.
            if( (changeType & TextFormatChange.ChangeSize) == 0 )
                return true;

            // Every position in the range is checked, and one out-of-range result rejects the
            // whole change instead of clamping it. Example: with _minFontSize 8, text at 8pt and
            // sz -1 gives 7, so the change is refused.
            while( p1 != null && p1 <= p2 )
            {
                float tmpSz =
                    _textContent.TextFormatAt( p1 ).FontDescr.PtSize + sz;
                if( tmpSz < _minFontSize || tmpSz > _maxFontSize ) return false;
                p1 = _textContent.NextPosition( p1 );
            }

            return true;
        }

        public void InsertTab()
        {
            // The stem is spoken first, then speech is muted so the tab markup itself is not
            // spoken; the whole insertion is one undo step.
            OpenUndoFrame();
            EntrySpeakStem();
            SuppressSpeech = true;
            InsertText( TabChunk.EncodeMarkup() );
            SuppressSpeech = false;
            CloseUndoFrame();
        }
        #endregion Text Formatting

        #region Entry Speaking
        private void EntrySpeakStem()
        {
            // Speaks the current stem only when speak-on-entry is on, speech is not suppressed,
            // autoprocessing is on and the window is not in design mode.
            if( !SpeakOnEntry || SuppressSpeech || !Autoprocessing || ReallyInDesignMode() ) return;
            string tmp = GetStem( false );
            if( tmp != null && tmp.Length > 0 )
                AppMngr.ProcessAndSpeakText( _mainWindow.MediaManager, tmp, true, false );
        }
        public void EntrySpeakText( string text )
        {
            if( text == null || text.Length == 0 || !SpeakOnEntry || SuppressSpeech ||
                !Autoprocessing || ReallyInDesignMode() ) return;
            AppMngr.ProcessAndSpeakText( _mainWindow.MediaManager, text, true, false );
        }
        /// <summary>
        /// Joins the stem and the new text, drops the trailing run of word characters and speaks
        /// the rest. Example: "hello" plus " wor" gives "hello wor"; scanning back stops at the
        /// space (a non-word character), so "hello " is spoken. If every character is a word
        /// character, nothing is spoken.
        /// </summary>
        public void EntrySpeakStemPlusText( string newText )
        {
            if( newText == null || !SpeakOnEntry || SuppressSpeech || !Autoprocessing ||
                ReallyInDesignMode() ) return;
            string text = GetStem( false );
            if(text == null) text = newText;
            else text += newText;
            if( text == null || text.Length == 0 ) return;
            int i = text.Length - 1;
            for( ; i >= 0 && LWDataManager.IsWordCharacter( text[i] ); i-- )
            { }
            if( i < 0 ) return;
            AppMngr.ProcessAndSpeakText( _mainWindow.MediaManager, text.Substring( 0, i + 1 ), true, false );
        }
        #endregion
        #region Slot Insertion

        public static string GetNewSlotValue( MainWindow mainWindow, string slotName, string slotValue, out SymbolReference symbolRef )
        {
            symbolRef = null;

            return null;
        }

        public void InsertNewSlot()
        {
            if( !DoInteractiveSlotAction() ) return;

            string slotName = GetSlotName();
            if( slotName == null ) return;
            SymbolReference symbolRef;

            string filler = GetNewSlotValue( _mainWindow, slotName, null, out symbolRef );
            if( filler == null ) return;

            _mainWindow.PreMsgWndInsert( this, filler );
            InsertSlotAndSymbol( slotName, filler, symbolRef );
            _mainWindow.PostMsgWndInsert( this, true, false );
        }

        public void InsertNewTextSlot()
        {
            string slotName = GetSlotName();
            if( slotName == null ) return;
            SymbolReference symbolRef;

            string filler = GetNewSlotValue( _mainWindow, slotName, null, out symbolRef );
            if( filler == null ) return;

            _mainWindow.PreMsgWndInsert( this, filler );
            // A null symbol reference is passed, so this path inserts a plain slot.
            InsertSlotAndSymbol( slotName, filler, null );
            _mainWindow.PostMsgWndInsert( this, true, false );
        }

        private void InsertSlotAndSymbol( string slotName, string filler, SymbolReference symbolRef )
        {
            // Inserts a plain slot when there is no symbol reference or the main window declines
            // symbol-button insertion; otherwise it inserts a slot button.
            if( symbolRef == null || !_mainWindow
                .DoSymbolButtonTextInsertion( true, "" ) )
            {
                InsertSlot( slotName, filler );
            }
            else
            {
                InsertSlotButton( slotName, filler, symbolRef );
            }
        }

	    public string GetSlotName()
        {
            return null;
        }

        public void MakeSlotFromSelection()
        {
        }
        #endregion

        #region Clipboard Operations
        public void CopyToClipboard()
        {
            // Puts the plain text on the system clipboard and keeps the rich markup privately in
            // _clipboardMarkup for PasteFromClipboard.
            if( !HasSelection() ) return;

            TextPosition start;
            TextPosition end;
            GetOrderedSelection( out start, out end );

            _lastSystemClipboard = _textContent.GetText( start, end );
            // Clipboard.SetText rejects an empty string, so a selection with no plain text, such
            // as pure markup, is stored as a single space.
            if( string.IsNullOrEmpty( _lastSystemClipboard ) )
                _lastSystemClipboard = " ";

            _clipboardMarkup = _textContent.GetText( start, end, GetTextType.DocumentMarkup,
                true, true, true );

            Clipboard.SetText( _lastSystemClipboard, TextDataFormat.UnicodeText );
        }

        public void CutToClipboard()
        {
            if( !HasSelection() ) return;

            // The selection is copied before it is deleted, and the deletion is its own undo step.
            CopyToClipboard();
            OpenUndoFrame();
            DeleteSelection();
            CloseUndoFrame();
        }

        public void PasteFromClipboard()
        {
            // Use the system clipboard text if it has changed since
            // the last copy; otherwise paste the stored markup.

            if( Clipboard.ContainsText() )
            {
                string tmpStr = Clipboard.GetText();
                // Clipboard text that differs from what this window last copied is pasted as plain
                // or symbolated text. Matching text pastes the stored markup instead, so
                // formatting survives a copy within the window; identical text copied from another
                // program also matches.
                if( !string.IsNullOrEmpty( tmpStr ) &&
                    (_lastSystemClipboard != tmpStr ||
                    _clipboardMarkup == null) )
                {
                    _mainWindow.PreMsgWndInsert( this, tmpStr );
                    if( Symbolate )
                        InsertSymbolatedText( tmpStr );
                    else
                        InsertText( tmpStr );
                    _mainWindow.PostMsgWndInsert( this, false, false );
                    return;
                }
            }

            string tmpStr0 = _clipboardMarkup;
            if( !string.IsNullOrEmpty( tmpStr0 ) )
            {
                _mainWindow.PreMsgWndInsert( this, tmpStr0 );
                if( Symbolate )
                    InsertSymbolatedText( tmpStr0 );
                else
                    DoInsertText( tmpStr0, false );
                _mainWindow.PostMsgWndInsert( this, false, false );
            }
        }
        #endregion

        #region CursonscrollMarkupControl Scrolling and Selection Methods
        public void Select(TextPosition p1, TextPosition p2)
        {
            // Invalid positions are ignored. Equal positions only move the caret. Otherwise the
            // caret goes to p2, which may come before p1, so a backward selection keeps its
            // direction.
            if(! _textContent.ValidatePosition(p1) ||
                ! _textContent.ValidatePosition(p2)) return;
            if(p1 == p2) {
                MoveTo(p1);
                return;
            }

            SetSelection(p1, p2, true);
            SafeMoveTo(false, p2);
            Invalidate();
        }

        public void SelectAll()
        {
            SetSelection(_textContent.StartPositionOf(), _textContent.EndPositionOf());
        }
        #endregion

        #region Text Justification
        
        public void SetHorzJust(HorizontalJust horizontalJust)
        {
            OpenUndoFrame();
            DoSetHorzJust(horizontalJust);
            CloseUndoFrame();
        }
        public void DoSetHorzJust(HorizontalJust horizontalJust)
        {
            // Does nothing in no-wrap mode. Without a selection, start and end are both the caret,
            // so the caret's paragraph is justified.
            if(_noWrap) return;
            TextPosition start;
            TextPosition end;
            if(HasSelection())
                GetOrderedSelection(out start, out end);
            else
                start = end = CurrentPosition;
            _undoStack.RegisterHorzJust(start, end, horizontalJust);
            _textContent.SetHorzJust(start, end, horizontalJust);
            MarkAsModified();
            Invalidate();
        }

        public void SetVertJust(VerticalJust vJust)
        {
            OpenUndoFrame();
            DoSetVertJust(vJust);
            CloseUndoFrame();
        }
        public void DoSetVertJust(VerticalJust vJust)
        {
            // Vertical justification is one value for the whole content; the old and new values
            // are recorded for undo.
            _undoStack.RegisterVertJust(_textContent.VJust, vJust);
            _textContent.VJust = vJust;
            MarkAsModified();
            Invalidate();
        }

        // scrolls stuff
        public void MoveTo(TextPosition pos)
        {
            // An invalid position is ignored without any error.
            if( _textContent.ValidatePosition( pos ) )
                SafeMoveTo( false, pos );
        }
        #endregion

        #region Undo/Redo
        public bool CanUndo()
        {
            return _undoStack.CanUndo();
        }

        public bool CanRedo()
        {
            return _undoStack.CanRedo();
        }

        public void Undo()
        {
            // Spelling is suppressed while the stack replays the change, then refreshed with a
            // null position.
            if(CanUndo())
            {
                SuppressSpelling();
                _undoStack.Undo();
                EvaluatePosition( false );
                RestoreSpelling();
                UpdateSpelling( MsgWndActionType.UndoRedo, null );
            }
        }

        public void Redo()
        {
            if(CanRedo())
            {
                SuppressSpelling();
                _undoStack.Redo();
                EvaluatePosition( false );
                RestoreSpelling();
                UpdateSpelling( MsgWndActionType.UndoRedo, null );
            }
        }
        #endregion

        public void ToggleFontStyle(TextFontStyle style)
        {
            OpenUndoFrame();
            // TextFontStyle values without a case change nothing, but an empty undo frame is still
            // opened and closed.
            switch(style)
            {
                case TextFontStyle.Bold:
                    ToggleSelectionStyle(FontStyle.Bold);
                    break;
                case TextFontStyle.Italic:
                    ToggleSelectionStyle(FontStyle.Italic);
                    break;
                case TextFontStyle.Underline:
                    ToggleSelectionStyle(FontStyle.Underline);
                    break;
                case TextFontStyle.Strikeout:
                    ToggleSelectionStyle(FontStyle.Strikeout);
                    break;
            }
            CloseUndoFrame();
        }

        public void ToggleSelectionStyle(FontStyle style)
        {
            // FontStyle.Regular is the zero flag and has nothing to toggle.
            if( style == FontStyle.Regular) return;
            TextPosition startPos; TextPosition endPos;
            GetOrderedSelection(out startPos, out endPos, true);
            if(startPos == null) return;

            // Only the first selected character decides: if it already has the style, the style is
            // removed from the whole range; otherwise it is added to all of it. Example: "ab" with
            // only b bold becomes all bold.
            if(_textContent.TextFormatAt(startPos).FontDescr.GetStyleAttribute(style))
                RemoveSelectedFontStyle(style);
            else
                AddSelectedFontStyle(style);
        }

        public void SetSelectionStyle(FontStyle style)
        {
            TextPosition startPos; TextPosition endPos;
            GetOrderedSelection(out startPos, out endPos);
            if(startPos == null) return;
            // Copies every attribute of the first character, not only its style. Applying this to
            // the whole selection makes mixed sizes, faces or colours take the first character's
            // values.
            TextFormatting fmt = new TextFormatting(_textContent.TextFormatAt(startPos));
            fmt.FontDescr.SetStyleAttribute(style,true);
            _undoStack.RegisterTextFormat(startPos, endPos, fmt);
            SetTextFormat(fmt);
        }

        public void ChooseAndSetFont()
        {
        }

        public void SetTextFormat(TextFormatting format)
        {
            TextPosition start;
            TextPosition end;
            GetOrderedSelection(out start, out end);
            if(start == null) return;
            // The caret and selection are saved as paragraph offsets before SetTextFormat changes
            // the content, then rebuilt from those offsets afterwards.
            _undoStack.RegisterTextFormat(start, end, format);
            // Save current selection and caret position
            Paragraph selStart;
            Paragraph selEnd;
            _textContent.PositionToParaOffset(_selectionStart,
                out selStart, out int selStartOfs);
            _textContent.PositionToParaOffset(_selectionEnd,
                out selEnd, out int selEndOfs);
            _textContent.PositionToParaOffset(CurrentPosition,
                out Paragraph para, out int curOfs);
            _textContent.SetTextFormat(start, end, format);
            TextPosition tmpPos =
                TextContent.ParaOffsetToPosition(para, curOfs);

            // Visibility is worked out from the rebuilt caret position before the selection is
            // restored.
            _startLine = MakePositionVisible( _startLine, tmpPos );
            ResetStartLine( _startLine );

            // Restore caret position and current selection
            SetSelection(TextContent.ParaOffsetToPosition(selStart, selStartOfs),
                TextContent.ParaOffsetToPosition(selEnd, selEndOfs), true);
            CurrentPosition =
                TextContent.ParaOffsetToPosition(para, curOfs);
            Invalidate();
            MarkAsModified();
        }
    }
}
