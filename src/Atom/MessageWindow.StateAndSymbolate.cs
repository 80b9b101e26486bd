/*
 * Takes and restores snapshots of the message window's editing state, reacts to changes in symbol
 * settings, and defines small helper types used around the editor. GetState turns the caret and
 * selection into paragraph index and offset pairs and stores them with the document markup and the
 * window's mode, clipboard and undo fields; SetState and SetStateForCopy rebuild the content from
 * that markup, then restore caret, selection and the other fields in that order. The Symbolate
 * setters store a value and then call Resymbolate, which re-lays out the content while keeping the
 * caret through an embedded marker. The file also defines a multiple-choice answer checkbox, the
 * ordered collection that owns those answers, and a divider strip that can be hit-tested and saved
 * to XML.
 */
namespace PelteMex.Atom
{
	using System;
	using System.Xml;
	using System.Xml.XPath;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using PelteMex.Core;
	using PelteMex.Native;
	using Microsoft.Win32;
    using PelteMex.LWData;
    using PelteMex.Interfaces;
    using PelteMex.Themes;

	public partial class MessageWindow : AtomOpen, IThemeable, IAtomSymbolatable
	{
        #region XML identifiers

        public static string XmlNode_Object = "messageWindow";

        #endregion

        #region Delegates

        public delegate void AfterSysKeyboardHandler(object sender);
        public delegate void TextChangeHandler(object sender);
		public delegate void SelectionChangedHandler(object sender, TextPosition selectionStart, TextPosition selectionEnd);
		public delegate void CurrentPosChangedHandler(object sender, TextPosition pos);

		#endregion Delegates
		#region Interface

        /// <summary>
        /// Positions are stored as paragraph index plus offset, not as TextPosition objects, so
        /// SetState can find them again in content rebuilt from the saved markup. The snapshot's
        /// UndoStack holds the result of CreateCopy(this), not the live _undoStack reference.
        /// </summary>
        public MessageWindowState GetState()
        {
            MessageWindowState state = new MessageWindowState();
            
            // The content is saved as document markup, which is the form SetState passes back to
            // InsertText.
            state.Content = GetText(GetTextType.DocumentMarkup, true, true,true);

            int paraIdx, offset;
            PositionToParaOffset(CurrentPosition, out paraIdx, out offset);
            state.CurrentPara = paraIdx;
            state.CurrentParaOffset = offset;

            if (!HasSelection())
            {
                // A paragraph index of -1 stands for "no selection"; SetSelectionFromState checks
                // for it, and the selection offsets keep their default of 0.
                state.StartSelPara = -1;
                state.EndSelPara = -1;
              
            }
            else
            {
                PositionToParaOffset(_selectionStart, out paraIdx, out offset);
                state.StartSelPara = paraIdx;
                state.StartSelParaOffset = offset;

                PositionToParaOffset(_selectionEnd, out paraIdx, out offset);
                state.EndSelPara = paraIdx;
                state.EndSelParaOffset = offset;
            }

            state.InChatMode = InChatMode;
            state.ChatSavedContent = ChatSavedContent;
            state.ChatParaIndex = ChatParaIndex;
            state.ChatParaOffset = ChatParaOffset;
            state.ClearNext = ClearNext;
            state.IsModified = IsModified;
            state.Filename = Filename;
            state.ClipboardMarkup = _clipboardMarkup;
            state.LastSystemClipboard = _lastSystemClipboard;
            state.UndoStack = _undoStack.CreateCopy (this);
            state.IsSelecting = _isSelecting;
            
            return state;
        }

        public void SetState(MessageWindowState state)
        {
            // Clear comes first so the inserted markup replaces the current text instead of being
            // added to it. With null Content the document stays cleared, but the state variables
            // are still applied.
            Clear();
            if (state.Content != null)
            {
                // SuppressSpeech is set only while the restored text is inserted and is reset
                // straight afterwards.
                SuppressSpeech = true;
                InsertText(state.Content);
                SuppressSpeech = false;
                MoveToParaOffset(state.CurrentPara, state.CurrentParaOffset);
                // The caret is moved before the selection is restored; if the selection cannot be
                // resolved, the caret stays where MoveToParaOffset put it.
                SetSelectionFromState(state);
            }
            SetStateVariables(state);
        }

        /// <summary>
        /// Returns true only when the window is in PlayMode and _saveInPlayMode is false.
        /// </summary>
        public virtual bool GetsOrSetsState()
        {
            // Save/restore only in Compose when not saving in play mode
            return EditMode == MessageWindowEditMode.PlayMode && !_saveInPlayMode;
        }
        
        /// <summary>
        /// Differs from SetState: it re-initialises the text content and inserts into _textContent
        /// directly instead of calling Clear and InsertText, it does not touch SuppressSpeech, and
        /// it places the caret through SetPositionFromParaOffset. The checkEmbed result from
        /// InsertText is not used.
        /// </summary>
        private void SetStateForCopy(MessageWindowState state)
        {
            InitializeTextContent();

            if (state.Content != null)
            {
                bool checkEmbed;
                _textContent.InsertText(state.Content, null, out checkEmbed);
                SetPositionFromParaOffset(state.CurrentPara, state.CurrentParaOffset);
                SetSelectionFromState(state);
            }
            SetStateVariables(state);
        }

        /// <summary>
        /// The selection is applied only if both paragraph indices are non-negative and both
        /// paragraph/offset pairs resolve to positions. If any lookup gives null, the method
        /// returns quietly and the selection is left as it was.
        /// </summary>
        private void SetSelectionFromState(MessageWindowState state)
        {
            if (state.StartSelPara < 0 || state.EndSelPara < 0)
            {
                return;
            }

            Paragraph para = _textContent.NthParagraph(state.StartSelPara);
            if (para == null)
            {
                return;
            }
            TextPosition startPos = TextContent.ParaOffsetToPosition(para, state.StartSelParaOffset);
            if (startPos == null)
            {
                return;
            }
            
            para = _textContent.NthParagraph(state.EndSelPara);
            if (para == null)
            {
                return;
            }
            TextPosition endPos = TextContent.ParaOffsetToPosition(para, state.EndSelParaOffset);
            if (endPos == null)
            {
                return;
            }
            
            SetSelection(startPos, endPos, true);
        }

        /// <summary>
        /// _isModified is assigned directly rather than through IsModified. The undo stack is
        /// copied again with CreateCopy(this), so the window holds the result of that call and not
        /// the stack object stored in the state.
        /// </summary>
        private void SetStateVariables(MessageWindowState state)
        {
            InChatMode          = state.InChatMode;
            ChatSavedContent    = state.ChatSavedContent;
            ChatParaIndex       = state.ChatParaIndex;
            ChatParaOffset      = state.ChatParaOffset;
            ClearNext           = state.ClearNext;
            _isModified         = state.IsModified;
            Filename            = state.Filename;
            _clipboardMarkup    = state.ClipboardMarkup;
            _lastSystemClipboard = state.LastSystemClipboard;
            _undoStack          = state.UndoStack.CreateCopy (this);
            _isSelecting        = state.IsSelecting;
        }
        
        /// <summary>
        /// Unlike SetPositionFromParaOffset, this passes NthParagraph's result straight to
        /// ParaOffsetToPosition without checking it for null, and skips the move only when the
        /// returned position is null.
        /// </summary>
        private void MoveToParaOffset(int paraIdx, int offset)
        {
            TextPosition pos = TextContent.ParaOffsetToPosition(_textContent.NthParagraph(paraIdx), offset);
            if (pos != null)
            {
                SafeMoveTo(false, pos);
            }
        }
        
        /// <summary>
        /// Does nothing if the paragraph index or offset cannot be resolved; otherwise it moves
        /// through SafeMoveToPosition and ignores the movedAncest result.
        /// </summary>
        private void SetPositionFromParaOffset(int paraIdx, int offset)
        {
            Paragraph para = _textContent.NthParagraph(paraIdx);
            if (para == null)
            {
                return;
            }
            TextPosition pos = TextContent.ParaOffsetToPosition(para, offset);
            if (pos != null)
            {
                bool movedAncest;
                SafeMoveToPosition(pos, out movedAncest);
            }
        }

        /// <summary>
        /// With no text content the result is (0, 0). Otherwise the offset comes from
        /// _textContent.PositionToParaOffset, while the paragraph index is read from pos.ParaIdx;
        /// the Paragraph out value is not used.
        /// </summary>
        private void PositionToParaOffset(TextPosition pos, out int paraIdx, out int offset)
        {
            if (_textContent == null)
            {
                paraIdx = 0;
                offset = 0;
                return;
            }
            
            Paragraph para;
            _textContent.PositionToParaOffset(pos, out para, out offset);
            paraIdx = pos.ParaIdx;
        }
			
		#endregion Interface
        #region Events

        /// <summary>
        /// base.Dispose runs first, and the _disposed flag makes any later call do nothing. Managed
        /// objects are released only when disposing is true, but the native GDI pen handle is freed
        /// on both paths, because a finalizer call must still release it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!_disposed)
            {
                if (disposing)
                {
                    CloseSymbolWindow();
                    if (_symbolWindowTimer != null)
                    {
                        _symbolWindowTimer.Dispose();
                        _symbolWindowTimer = null;
                    }
                    if (_bkgBrush != null)
                    {
                        _bkgBrush.Dispose();
                        _bkgBrush = null;
                    }
                    if (_cursorPen != null)
                    {
                        _cursorPen.Dispose();
                        _cursorPen = null;
                    }
                    if (_textContent != null)
                    {
                        _textContent.Dispose();
                        _textContent = null;
                    }
                    if (_ScrollV != null)
                    {
                        _ScrollV.Dispose();
                        _ScrollV = null;
                    }
                    // The handler is removed only in Defer mode. A newly built delegate can remove
                    // the old subscription because delegates compare equal when they have the same
                    // target and method.
                    if (_messageWindowSymbolMode == SymbolMode.Defer)
                    {
                        LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);
                    }
                }
                if (_gdiCursorPen != IntPtr.Zero)
                {
                    GDI.DeleteObject (_gdiCursorPen);
                    _gdiCursorPen = IntPtr.Zero;
                }
                
                _disposed = true;
            }
        }

		#endregion
        #region Symbolate

        /// <summary>
        /// Reports the _disposed flag that Dispose sets after cleanup.
        /// </summary>
        public bool IsDisposed { get { return _disposed; } }

        /// <summary>
        /// Changing the height, location or same-width option re-lays out the symbols with
        /// Resymbolate(false), so the words do not have to be fetched again.
        /// </summary>
        public int SymbolateHgt
        {
            get { return _symbolateSymHt; }
            set
            {
                _symbolateSymHt = value;
                Resymbolate(false);
            }
        }
        public PelteMex.Interfaces.SymbolateLocation SymbolateLoc
        {
            get { return _symbolateLocation; }
            set
            {
                _symbolateLocation = value;
                Resymbolate(false);
            }
        }
        public bool SymbolateAllSameWidth
        {
            get { return _symbolateSameWidth; }
            set
            {
                _symbolateSameWidth = value;
                Resymbolate(false);
            }
        }

        /// <summary>
        /// Changing which words get symbols passes true, so the symbols are fetched again.
        /// </summary>
        public SymbolateWordType SymbolateWhat
        {
            get { return _symbolateWhat; }
            set
            {
                _symbolateWhat = value;
                Resymbolate (true);
            }
        }

        /// <summary>
        /// A new word list forces a refetch only when SymbolateWhat is one of the two list-based
        /// modes; in any other mode the list is stored and nothing is laid out again.
        /// </summary>
        public List<string> SymbolateWords
        {
            get { return _symbolateWordList; }
            set
            {
                _symbolateWordList = value;
                if (SymbolateWhat == SymbolateWordType.WordsOnList || SymbolateWhat == SymbolateWordType.WordsNotOnList)
                {
                    Resymbolate (true);
                }
            }
        }
        /// <summary>
        /// The getter builds a new SymbolateProperties from this window on every read. The setter
        /// must call DoSymbolsChange before it overwrites the fields, because that method compares
        /// the incoming values with the current ones.
        /// </summary>
        public PelteMex.Interfaces.SymbolateProperties SymbolateProps
        {
            get { return new PelteMex.Interfaces.SymbolateProperties (this); }
            set
            {
                // see if the words should be refetched
                bool refetchSymbols = DoSymbolsChange (value);

                _symbolateSymHt = value.height;
                _symbolateLocation = value.location;
                _symbolateSameWidth = value.symsAllSameWidth;
                _symbolateWordList = value.wordList;
                _symbolateWhat = value.symbolateWhat;
                Resymbolate (refetchSymbols);
            }
        }

        /// <summary>
        /// Returns true when the word-selection mode changes, or when a list-based mode is active
        /// and the lists differ in nullness, in count, or in membership. Order is ignored: current
        /// {"cat","dog"} against new {"dog","cat"} passes both checks and gives false. Membership
        /// is checked in one direction only, so {"a","a"} against {"a","b"} also gives false.
        /// </summary>
        private bool DoSymbolsChange (PelteMex.Interfaces.SymbolateProperties props)
        {
            // if the checking for words has changed, we need to refetch words
            if (_symbolateWhat != props.symbolateWhat)
            {
                return true;
            }

            // if the check isnt looking at the word list, we are ok
            if (_symbolateWhat != SymbolateWordType.WordsNotOnList && _symbolateWhat != SymbolateWordType.WordsOnList)
            {
                return false;
            }

            // if the check for lists is the same, make sure the list isnt null
            // and we need to refetch the words if it is null
            if (_symbolateWordList == null)
            {
                // Both null means nothing changed; an old null list with a new non-null list needs
                // a refetch.
                return props.wordList != null;
            }

            // at this point, we know our list isnt null, but we still need to refetch if
            // the new ones are so
            if (props.wordList == null)
            {
                return true;
            }

            // if the count of the list changed, refetch
            if (_symbolateWordList.Count != props.wordList.Count)
            {
                return true;
            }

            // compare the words in both the lists, and if they dont all match, we
            // need to refetch
            foreach (string word in _symbolateWordList)
            {
                if (!props.wordList.Contains (word))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing when there is no text content. The caret is stored as a named marker
        /// embedded in the content, and read back after the rebuild, so it follows its text through
        /// the re-layout instead of keeping an outdated position.
        /// </summary>
        private void Resymbolate (bool refetchSymbol)
        {
            // resymbolate
            if (_textContent != null)
            {
                // make sure an embedded LWsymbol isnt selected
                ClearSelection();

                _textContent.EmbedPositionMarker(_currentPosition, "ResizeCurPosition");

                _textContent.Resymbolate (refetchSymbol);

                _currentPosition = _textContent.ExtractPositionMarker("ResizeCurPosition");

                // After the re-layout, the start line is worked out again so the caret is visible;
                // the scroll bar is resized to the new content height before the start line is
                // applied and the window is repainted.
                _startLine = MakePositionVisible(null, _currentPosition);

                ResizeScrollBar();
                ResetStartLine(_startLine);
                Invalidate();
            }
        }
        #endregion
        #region Delticon properties

        /// <summary>
        /// These overrides pass through to the public Symbolate properties, so setting them has the
        /// same Resymbolate side effects.
        /// </summary>
        public override int PropertySymbolateHgt { 
            get 
			{ 
                return SymbolateHgt; 
			}
			
			set 
			{
				SymbolateHgt = value; 
			}
		}
        public override PelteMex.Interfaces.SymbolateLocation PropertySymbolateLoc { 
            get
            { 
                return SymbolateLoc; 
            }
			
			set 
			{
				SymbolateLoc = value;
			}
		}
        public override SymbolateWordType PropertySymbolateWhat { 
            get 
			{ 
                return SymbolateWhat; 
			}
			
			set 
			{
				SymbolateWhat = value;
			}
		}
        public override List<string> PropertySymbolateWords { 
            get 
			{ 
                return SymbolateWords; 
			}
			
			set 
			{
				SymbolateWords = value;
			}
		}

        public override int PropertyLineLeading
        {
            // Reads the leading of the paragraph at the caret. This requires _textContent to be
            // non-null.
            get { return ((int)_textContent.ParaFormatAt (CurrentPosition).LineLeading); }
            set { SetLineAndParaLeading (value); }
        }

        /// <summary>
        /// Sets the mode before acting on a select-all. The whole document is left selected
        /// afterwards.
        /// </summary>
        public override void DoSymbolateAll()
        {
            SymbolMode = SymbolMode.On;
            SelectAll();
            SymbolateSelection();
        }

        public override void DoDesymbolateAll()
		{
            SymbolMode = SymbolMode.Off;
            SelectAll();
            DesymbolateSelection();
        }

        /// <summary>
        /// Speaks the whole document: GetSpeakingText is called with two nulls, and highlighting
        /// starts at the content's start position.
        /// </summary>
        public override void ReadAndHighlightYourText(
			TTSHighlightType hType,
			TTSRangeHighlightType highlightStyle1,
			Color highlightColor1,
			TTSRangeHighlightType highlightStyle2,
			Color highlightColor2,
			SoundFinishedCallback finishedCallback)
        {
            string strToSpeak = _textContent.GetSpeakingText(null, null);
            SpeakTextAndHighlight(
				strToSpeak,
				_textContent.StartPositionOf(),
				null,
				hType,
				highlightStyle1,
				highlightColor1,
				highlightStyle2,
				highlightColor2,
				finishedCallback);
        }
		#endregion
		#region Support Code

		// Map from unaccented character and accent to accented character
		private static AccentKeyMap[]	_accentKeys =
		{
			new AccentKeyMap('a', AccentKey.Grave, 'à'),
			new AccentKeyMap('a', AccentKey.Acute, 'á'),
			new AccentKeyMap('a', AccentKey.Umlaut, 'ä'),
			new AccentKeyMap('a', AccentKey.Circumflex, 'â'),
			new AccentKeyMap('c', AccentKey.Cedilla, 'ç'),
			new AccentKeyMap('e', AccentKey.Grave, 'è'),
			new AccentKeyMap('e', AccentKey.Acute, 'é'),
			new AccentKeyMap('e', AccentKey.Umlaut, 'ë'),
			new AccentKeyMap('e', AccentKey.Circumflex, 'ê'),
			new AccentKeyMap('i', AccentKey.Grave, 'ì'),
			new AccentKeyMap('i', AccentKey.Acute, 'í'),
			new AccentKeyMap('i', AccentKey.Umlaut, 'ï'),
			new AccentKeyMap('i', AccentKey.Circumflex, 'î'),
			new AccentKeyMap('n', AccentKey.Tilde, 'ñ'),
			new AccentKeyMap('o', AccentKey.Grave, 'ò'),
			new AccentKeyMap('o', AccentKey.Acute, 'ó'),
			new AccentKeyMap('o', AccentKey.Umlaut, 'ö'),
			new AccentKeyMap('o', AccentKey.Circumflex, 'ô'),
			new AccentKeyMap('u', AccentKey.Grave, 'ù'),
			new AccentKeyMap('u', AccentKey.Acute, 'ú'),
			new AccentKeyMap('u', AccentKey.Umlaut, 'ü'),
			new AccentKeyMap('u', AccentKey.Circumflex, 'û'),
			new AccentKeyMap('A', AccentKey.Grave, 'À'),
			new AccentKeyMap('A', AccentKey.Acute, 'Á'),
			new AccentKeyMap('A', AccentKey.Umlaut, 'Ä'),
			new AccentKeyMap('A', AccentKey.Circumflex, 'Â'),
			new AccentKeyMap('C', AccentKey.Cedilla, 'Ç'),
			new AccentKeyMap('E', AccentKey.Grave, 'È'),
			new AccentKeyMap('E', AccentKey.Acute, 'É'),
			new AccentKeyMap('E', AccentKey.Umlaut, 'Ë'),
			new AccentKeyMap('E', AccentKey.Circumflex, 'Ê'),
			new AccentKeyMap('I', AccentKey.Grave, 'Ì'),
			new AccentKeyMap('I', AccentKey.Acute, 'Í'),
			new AccentKeyMap('I', AccentKey.Umlaut, 'Ï'),
			new AccentKeyMap('I', AccentKey.Circumflex, 'Î'),
			new AccentKeyMap('N', AccentKey.Tilde, 'Ñ'),
			new AccentKeyMap('O', AccentKey.Grave, 'Ò'),
			new AccentKeyMap('O', AccentKey.Acute, 'Ó'),
			new AccentKeyMap('O', AccentKey.Umlaut, 'Ö'),
			new AccentKeyMap('O', AccentKey.Circumflex, 'Ô'),
			new AccentKeyMap('U', AccentKey.Grave, 'Ù'),
			new AccentKeyMap('U', AccentKey.Acute, 'Ú'),
			new AccentKeyMap('U', AccentKey.Umlaut, 'Ü'),
			new AccentKeyMap('U', AccentKey.Circumflex, 'Û')
		};

		#endregion
	}

    /// <summary>
    /// One accent table entry: an unaccented character combined with an accent gives OutChar. The
    /// constructor takes the base character first, then the accent, then the result.
    /// </summary>
    public class AccentKeyMap
    {
        public AccentKey Accent { get; set; }
		public char InChar { get; set; }
		public char OutChar { get; set; }

        public AccentKeyMap(char inChar, AccentKey acc, char outChar)
        {
			Accent	= acc;
			InChar	= inChar;
			OutChar	= outChar;
        }
    }

    /// <summary>
    /// A plain property bag filled by GetState and read by SetState and SetStateForCopy.
    /// StartSelPara and EndSelPara are -1 when there is no selection.
    /// </summary>
    public class MessageWindowState
    {
        // public because LW lets you access all of them
        public string Content { get; set; }
        public int CurrentPara { get; set; }
        public int CurrentParaOffset { get; set; }
        public int StartSelPara { get; set; }
        public int StartSelParaOffset { get; set; }
        public int EndSelPara { get; set; }
        public int EndSelParaOffset { get; set; }
        public bool InChatMode { get; set; }
        public bool ClearNext { get; set; }
        public bool IsModified { get; set; }
        public string Filename { get; set; }
        public string ClipboardMarkup { get; set; }
        public string LastSystemClipboard { get; set; }
        public string ChatSavedContent { get; set; }
        public int ChatParaIndex { get; set; }
        public int ChatParaOffset { get; set; }
        public MWUndoStack UndoStack { get; set; }
        public bool IsSelecting { get; set; }
    }

    /// <summary>
    /// The constructor stores new TextPosition objects built from the arguments, not the references
    /// passed in.
    /// </summary>
    public class TextRange
    {
        public TextPosition StartPos;
        public TextPosition EndPos;

        public TextRange (TextPosition startPos, TextPosition endPos)
        {
            StartPos = new TextPosition (startPos);
            EndPos = new TextPosition (endPos);
        }

        // find the pos of the cursor when it is at startPos
        // find the pos of the cursor when it is at endPos
        public bool GetXYs(MessageWindow mw, out float x1, out float y1, out float x2, out float y2)
        {
            // Only StartPos's line is looked up; its height is added to both y values, so y2 uses
            // that height even if EndPos lies on another line. The y values therefore mark the
            // bottom of the line, not its top.
            TextLine line = mw.TextContent.LineFromPosition (StartPos);

            if (line != null)
            {
                float lineHeight = line.GetHeight();
                mw.TextContent.PositionToXY(mw.StartLine, StartPos, out x1, out y1);
                mw.TextContent.PositionToXY(mw.StartLine, EndPos, out x2, out y2);
				x1 = x1 + 1;	// this looks better
                y1 += lineHeight;
                y2 += lineHeight;
                return true;
            }
            // When StartPos has no line, all four coordinates are zero and false is returned.
            x1 = y1 = x2 = y2 = 0;
            return false;
        }
    }

	#region MultipleChoice

    // represents one answer in a collection of answers
    public class MultipleChoiceAnswer : Checkbox
    {
        /// <summary>
        /// Set by the collection's Add, which assigns its owning question.
        /// </summary>
        public MultipleChoiceQuestion   Question;       // which question you're part of - you may not have been loaded yet
        public bool                     Correct;        // whether current choice is the correct one

        public static   string XmlNode_Object = "MultipleChoiceAnswer";

        private         string XmlVersion              = "1.0";
        private         string XmlNode_Correct          = "correct";

        public MultipleChoiceAnswer(MainWindow mainWindow) : base (mainWindow)
        {
            Correct = false;
        }

        public MultipleChoiceAnswer(MainWindow mainWindow, bool correct) : base(mainWindow)
        {
            Correct = correct;
        }

        public override string XmlNode_ObjectProp
        {
            get
            {
                return XmlNode_Object;
            }
        }

        public override string FriendlyObjectName
        {
            get
            {
                return "Multiple Choice Answer";
            }
        }

        /// <summary>
        /// Each child element is handled by name: "correct" sets Correct, and an element named like
        /// the base checkbox is passed whole to base.Load, mirroring Save, which nests the base
        /// output inside this element. Other children are ignored, and the method returns true
        /// whatever it finds.
        /// </summary>
        public override bool Load(XPathNavigator node, bool bDisplay)
        {
            string version = node.GetAttribute("version", string.Empty);
            XPathNodeIterator iterChildren = node.SelectChildren(XPathNodeType.Element);
            while (iterChildren.MoveNext())
            {
                XPathNavigator nav = iterChildren.Current;

                string name = nav.Name;
                string val = nav.GetAttribute(XmlAttr_Value, string.Empty);
                if (name.Equals(XmlNode_Correct, StringComparison.OrdinalIgnoreCase))
                {
                    // XmlConvert.ToBoolean accepts "true", "false", "1" or "0" and throws
                    // FormatException for anything else.
                    Correct = XmlConvert.ToBoolean(val);
                }
                else if (name.Equals(base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    base.Load(nav, bDisplay);
                }
            }
            return true;
        }

        public override void Save(XmlWriter writer)
        {
            writer.WriteStartElement(XmlNode_Object);
            writer.WriteAttributeString("version", XmlVersion);
            writer.WriteAttributeString(XmlNode_Name, _name);

            // specific
            WriteXmlValue (writer, XmlNode_Correct, XmlConvert.ToString (Correct));

            // parent
            base.Save(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// A source that is a plain Checkbox provides only the base checkbox fields, and Correct
        /// keeps its current value; a source of any other type copies nothing.
        /// </summary>
        protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            MultipleChoiceAnswer src = sourceAtom as MultipleChoiceAnswer;
            if (src == null)
            {
                Checkbox checkboxSource = sourceAtom as Checkbox;
                if (checkboxSource != null)
                {
                    base.CopyOrClone(checkboxSource, isCopy, fullCopy);
                }
                return;
            }
            base.CopyOrClone(src, isCopy, fullCopy);
            Correct = src.Correct;
        }

        /// <summary>
        /// A radio-button answer notifies its question on every check change, while a plain
        /// checkbox answer does so only when it becomes checked. It then records itself as
        /// SelectedAnswer before raising Selected.
        /// </summary>
        protected override void PostCheckChanged()
        {
            if (Question != null && (CheckboxType == CheckboxType.RadioButton || Checked))
            {
                Question.SelectedAnswer = this;
                Question.HandleEvent(ScriptEventType.Selected);
            }
        }
    }
    
	/// <summary>
	/// Container class for multiple choice answers. A question can have an arbitrary number of answers.
	/// </summary>
	public class MultipleChoiceAnswerCollection : IEnumerable
	{
		#region Global Data

		/// <summary>
		/// One generator is shared by all collections and used only by Randomize.
		/// </summary>
		private static Random	_rand = new Random();	// random number generator

		#endregion

		// Class Data
		private List<MultipleChoiceAnswer>	_answers;
		private MultipleChoiceQuestion		_owner;
		/// <summary>
		/// A saved copy of the answer order, filled by TagVisibility and read by ResetVisibility
		/// and ZOrderedAnswers.
		/// </summary>
		private List<MultipleChoiceAnswer>	_zOrderStart;

		// Access
		public MultipleChoiceQuestion Owner { get { return _owner; } }

		// Constructor
		public MultipleChoiceAnswerCollection(MultipleChoiceQuestion owner)
		{
			_owner		= owner;
			_answers	= new List<MultipleChoiceAnswer>();
			_zOrderStart = new List<MultipleChoiceAnswer>();
		}

		#region Interface

		public MultipleChoiceAnswer Add(string text)
		{
			return Add(text, false);
		}

		/// <summary>
		/// Create a new answer with the given text, and add it to the collection
		/// </summary>
		public MultipleChoiceAnswer Add(string markup, bool correct)
		{
			// The first answer starts from a fresh checkbox; later answers copy the settings of
			// answer 0, after which text, correctness, symbol references, frame and aspect are
			// overwritten. The value returned is the last list entry, which is the answer just
			// added.
			MultipleChoiceAnswer m = null;
			// Set defaults
			if (_answers.Count == 0)
			{
				// No answers yet, create a blank staate
				m = new MultipleChoiceAnswer(_owner.MainWindow);
			}
			else
			{
				// One (or more) answers already defined, copy first one
				m = new MultipleChoiceAnswer(_answers[0].MainWindow);
				m.Copy(_answers[0]);
            }

			// Now assign incoming properties
			m.MarkedUpText = markup;
			m.Correct = correct;
            m.CheckedSymbolRef = null;
            m.UncheckedSymbolRef = null;
			m.ShowFrame = true;
            m.MaintainAspect = true;

			// Add it
            Add(m);
			return _answers[_answers.Count - 1];
		}

		/// <summary>
		/// Sets the answer's Question to this collection's owner. Nothing stops the same answer
		/// from being added twice.
		/// </summary>
		public void Add(MultipleChoiceAnswer added)
		{
			added.Question = _owner;
			_answers.Add(added);
		}

		/// <summary>
		/// Removes the first answer that Equals the argument; a null argument or one with no match
		/// changes nothing.
		/// </summary>
		public void Remove(MultipleChoiceAnswer answerIn)
		{
			if (answerIn != null)
			{
				MultipleChoiceAnswer answerToRemove = null;
				foreach (var answer in _answers)
				{
					if (answer.Equals(answerIn))
					{
						answerToRemove = answer;
						break;
					}
				}

				if (answerToRemove != null)
				{
					_answers.Remove(answerToRemove);
				}
			}
		}

		public int Count
		{
			get { return _answers.Count; }
		}

		public void Clear()
		{
			_answers.Clear();
		}

		/// <summary>
		/// Compares each answer's Text, not its markup, using ordinal case-sensitive string
		/// equality, and returns the first match or -1.
		/// </summary>
		public int IndexOf(string answerText)
		{
			for (int i = 0; i < _answers.Count; i++)
			{
				if (_answers[i].Text == answerText)
				{
					return i;
				}
			}
			return -1;
		}

		public int IndexOf(MultipleChoiceAnswer answer)
		{
			for (int i = 0; i < _answers.Count; i++)
			{
				if (_answers[i].Equals(answer))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Picks a random remaining answer, moves it to the new list, and repeats until every
		/// answer is moved, so each answer appears once. Example with A, B, C: Next(3)=1 takes B,
		/// Next(2)=0 takes A, Next(1)=0 takes C, giving B, A, C.
		/// </summary>
		public void Randomize()
		{
			if (_answers.Count > 0)
			{
				int count = _answers.Count;
				List<MultipleChoiceAnswer> newAnswers = new List<MultipleChoiceAnswer>();
				while (newAnswers.Count != count)
				{
					MultipleChoiceAnswer m = _answers[_rand.Next(_answers.Count)];
					newAnswers.Add(m);
					_answers.Remove(m);
				}
				_answers = newAnswers;
			}
		}

		/// <summary>
		/// Records the current order so ResetVisibility and ZOrderedAnswers can use it later.
		/// </summary>
		public void TagVisibility()
		{
			_zOrderStart.Clear();
			foreach (var answer in _answers)
			{
				_zOrderStart.Add(answer);
			}
		}

		public void ResetVisibility()
		{
            // If answers were added or removed since the order was recorded, the counts differ and
            // the current order is kept.
            if (_zOrderStart.Count != _answers.Count)
                return;

            _answers.Clear();
			foreach (var answer in _zOrderStart)
			{
				_answers.Add(answer);
			}
		}

		public MultipleChoiceAnswerCollection ZOrderedAnswers
		{
			get
			{
				// Builds a new collection from the recorded order; Add sets each answer's Question
				// to this collection's owner again.
				MultipleChoiceAnswerCollection orderedAnswers = new MultipleChoiceAnswerCollection(_owner);
				foreach (var answer in _zOrderStart)
				{
					orderedAnswers.Add(answer);
				}
				return orderedAnswers;
			}
		}
			

		#region Indexer

		public MultipleChoiceAnswer this[int index]
		{
			get
			{
				// An out-of-range read returns null instead of throwing, and an out-of-range write
				// is ignored.
				if (index < 0 || index > _answers.Count - 1)
				{
					return null;
				}
				return _answers[index];
			}
			set
			{
				if (index >= 0 && index < _answers.Count)
				{
					_answers[index] = value;
				}
			}
		}

		#endregion

		public void Copy(MultipleChoiceAnswerCollection copy)
		{
			// Copying into itself is skipped, because Clear would otherwise empty the source
			// before it is read.
			if (ReferenceEquals(this, copy))
                return;

            Clear();
			// The owner is taken from the source, so the copies added below get the source's owner
			// as their Question. The recorded z-order is not copied.
			_owner = copy._owner;
			foreach (MultipleChoiceAnswer src in copy._answers)
			{
				MultipleChoiceAnswer a = new MultipleChoiceAnswer(src.MainWindow);
				a.Copy(src);
				Add(a);
			}
		}

		public string PropRepresentation()
		{
			// Returns "No Answers" for zero answers, otherwise a count such as "3 Answers" (one
			// answer gives "1 Answers").
			if (_answers.Count == 0)
			{
				return "No Answers";
			}
			return _answers.Count.ToString() + " Answers";
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Enumerates the live list, so adding or removing answers during the loop makes
		/// List&lt;T&gt;'s enumerator throw InvalidOperationException.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return _answers.GetEnumerator();
		}

		#endregion
	}

	#endregion
	#region Divider

    public class Divider
    {
		/// <summary>
		/// Hit-testing adds this many pixels on each side of the divider rectangle.
		/// </summary>
		private const int NUDGE_WIDTH = 3;

		// instance variables
		private Atom						_owner;

		// drawing aids
		private Pen							_pen;
	
		// serialized props
		public int							Thickness;
		public int							Location;
		public Orientation					Orientation;

		// xml tags
		private string XmlNode_Version		= "version";
		private string XmlNode_Orientation	= "orientation";
		private string XmlNode_Thickness	= "thickness";
		private string XmlNode_Location		= "location";

		private string XmlVersion			= "1.0";

		// xml identifier
		public static string	XmlNode_Object = "divider";
		
		/// <summary>
		/// A Location of -1 marks a divider that has not been placed, and a Thickness of 0 hides
		/// it.
		/// </summary>
		public Divider(Atom owner)
		{
			_owner		= owner;
			Location	= -1;		// uninitialized position
			Thickness	= 0;		// hidden

			// init the drawing aids
			_pen					= new Pen(Color.Red);
			_pen.DashStyle			= DashStyle.Dash;
			_pen.Color				= Color.Red;
		}

		public bool Contains(Point p)
		{
			return Rectangle.Inflate(ToRect, NUDGE_WIDTH, NUDGE_WIDTH).Contains(p);
		}

		#region Coordinates

		/// <summary>
		/// Location is the centre line and the edges sit Thickness/2 away from it, using integer
		/// division. For example, Thickness 5 at Location 10 gives Top 8 and Bottom 12. Left and
		/// Right are the same values as Top and Bottom, whatever the orientation.
		/// </summary>
		public int Top
		{
			get { return Location - (Thickness/2); }
			set	{ Location = value + (Thickness/2); }
		}

		public int Bottom
		{
			get	{ return Location + (Thickness/2); }
			set	{ Location = value - (Thickness/2); }
		}

		public int Left
		{
			get { return Top; }
			set { Top = value; }
		}

		public int Right
		{
			get { return Bottom; }
			set { Bottom = value; }
		}

		#endregion
		#region Rendering

		// Convert to drawable/selectable rectangle
		public Rectangle ToRect
		{
			// A vertical divider is a full-height strip around Location; a horizontal one is a
			// full-width strip. Example: vertical, Thickness 4, Location 100, client rect
			// (0,0,300,200) gives (98,0,4,200), and Contains inflates it to (95,-3,10,206). A
			// zero-thickness divider still gets a 6-pixel-wide hit area.
			get
			{
				Rectangle r				= Rectangle.Empty;
				Rectangle cr			= _owner.ClientRect;

				int half = Thickness / 2;
				if (Orientation == Orientation.Vertical)
				{	// Left/right divider
					r.X					= Location - half;
					r.Y					= cr.Y;
					r.Width				= Thickness;
					r.Height			= cr.Height;
				}
				else
				{	// Top/bottom divider
					r.X					= cr.X;
					r.Y					= Location - half;
					r.Width				= cr.Width;
					r.Height			= Thickness;
				}
				return r;
			}
		}

		public void Draw() {}
		public void Invalidate() {}

		#endregion  Rendering
		#region Serialization

		/// <summary>
		/// Reads the "value" attribute of each known child element and passes Vertical and 0 to
		/// TextConverter as the defaults. Unknown elements and the version attribute are not read.
		/// </summary>
		public void Load(XPathNavigator node)
		{
			XPathNodeIterator iterChildren	= node.SelectChildren(XPathNodeType.Element);
			while (iterChildren.MoveNext())
			{
				XPathNavigator nav			= iterChildren.Current;

				// Get the attributes for this node
				string name					= nav.Name;
				string val					= nav.GetAttribute("value", string.Empty);

			    if (name.Equals(XmlNode_Orientation, StringComparison.OrdinalIgnoreCase))
					{
						Orientation			= (Orientation)(TextConverter.Enum(typeof(Orientation), val, Orientation.Vertical));
					}
				else if (name.Equals(XmlNode_Thickness, StringComparison.OrdinalIgnoreCase))
				{
					Thickness		= TextConverter.Int(val, 0);
				}
				else if (name.Equals(XmlNode_Location, StringComparison.OrdinalIgnoreCase))
				{
					Location		= TextConverter.Int(val, 0);
				}
			}
		}

		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement(XmlNode_Object);

			writer.WriteAttributeString(XmlNode_Version, XmlVersion);

			// Orientation is written by its enum name, the form Load parses back through
			// TextConverter.Enum.
			Atom.WriteXmlValue(writer, XmlNode_Orientation, Orientation.ToString());
			Atom.WriteXmlValue(writer, XmlNode_Thickness, Thickness.ToString());
			Atom.WriteXmlValue(writer, XmlNode_Location, Location.ToString());

			writer.WriteEndElement();
		}

		#endregion Serialization
		#region Support Code

	    private Rectangle OverlayDCMappedRect
		{
			get { return ToRect; }
		}

		/// <summary>
		/// Clamps along the axis the divider moves in: between Top and Bottom for a horizontal
		/// divider, and between Left and Right for a vertical one. With a client rect of Y 0 and
		/// height 200, a horizontal value of 250 becomes 200 and -5 becomes 0.
		/// </summary>
		private int ConstrainToOwner(int value)
		{
			Rectangle r					= _owner.ClientRect;

			if (Orientation == Orientation.Horizontal)
			{	// Top/bottom divider
				if (value < r.Top) value = r.Top;
				if (value > r.Bottom) value = r.Bottom;
			}
			else
			{	// Left/right divider
				if (value < r.Left) value = r.Left;
				if (value > r.Right) value = r.Right;
			}
			return value;
		}
		#endregion
    }
	#endregion
}
