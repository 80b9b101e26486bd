#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.XPath;

using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex.WinControls;

#endregion

namespace PelteMex.Atom
{
   /// <summary>
   /// Atom used to display a block of text.
   /// </summary>
   public partial class MessageWindow : AtomOpen, IThemeable, IAtomSymbolatable
   {
      #region Constants

      private readonly float _minFontSize = 5.0F;
      private readonly float _maxFontSize = 72.0F; // if this is changed, update the readme in the API folder
      private readonly string _ourTextId = "{:vjust";
      private readonly string _currentVersion = "1.0";
      private readonly string ASK_TEXT_PROMPT = "Save Text as...";

      public const int MAX_DROP_IMAGE_SIZE = 100;

      /// <summary>
      /// Standard symbol button size for the buttons in the compose window and symbol/speak window
      /// </summary>
      private const int SymbolButtonHeight = 60;

      private const int _defaultPhraseRank = 50;

      private const int SlotBaseId = 1000;
      private const int SpellBaseId = 2000;

      #endregion

      #region Fields

      /// <summary>
      /// Text formatted for display.
      /// </summary>
      private TextContent _textContent;

      /// <summary>
      /// First visible line (first line displayed)
      /// </summary>
      private TextLine _startLine;

      /// <summary>
      /// Last visible line in atom (last line displayed)
      /// </summary>
      private TextLine _endLine;

      private Color _bkgColor; // Background color

      /// <summary>
      /// Current cursor position
      /// </summary>
      private TextPosition _currentPosition;

      /// <summary>
      /// If selecting, _currentPosition is the start of the selection and _selection end is the endpoint.
      /// </summary>
      private TextPosition _selectionStart;

      /// <summary>
      /// Is the same as _selectionStart unless the selection has negative directionality.  Use GetOrderedSelection to fetch the valid selection points
      /// </summary>
      private TextPosition _selectionEnd; // 

      /// <summary>
      /// Used to track which end of the highlighted range very last shift moved through.  Only used to track stuff between key events as the selection is being grown/shrunk
      /// </summary>
      private TextPosition _highlightStartPosition;

      /// <summary>
      /// This value is used to figure out where to start text access script functions.  It indicates that directionally, what is selected
      /// is infront of the origin selection.  This value can always be predicated from the highlightstartposition as it is either before
      /// or after it
      /// </summary>
      private TextPosition _afterHighlightPos;

      /// <summary>
      /// Current symbol chunk
      /// </summary>
      private SymButtonChunk _symbolChunk;

      /// <summary>
      /// The start position of the most recently relevant word - may be an end position instead, depending on the keystrokes since the last word
      /// </summary>
      private TextPosition _currentWordPos;

      /// <summary>
      /// End position of the most recently touched word(s)
      /// </summary>
      private TextPosition _currentWordEnd;

      /// <summary>
      /// Current buffered text format
      /// </summary>
      private TextFormatting _defaultTextFormat;

      /// <summary>
      /// True, if a selectio.active
      /// </summary>
      private bool _isSelecting;

      /// <summary>
      /// If the focus is on this control
      /// </summary>
      protected bool _hasFocus = false;

      /// <summary>
      /// If the mouse is down on this control
      /// </summary>
      protected bool _iIsDown = false;

      /// <summary>
      /// Current filename
      /// </summary>
      private string _filename = null;

      private HorizontalJust _hJust;
      private VerticalJust _vJust;

      private static string _clipboardMarkup;
      private static string _lastSystemClipboard;

      #endregion Fields

      /// <summary>
      /// Keeps track of editing operations so they can be undone
      /// </summary>
      private MWUndoStack _undoStack;
      private MsgWndResponse _responseType;
      private Timer _symbolWindowTimer;

      private SymbolWindow _symbolWindow = null;
      private const int SymbolWindowDelay = 2000;

      /// <summary>
      /// Indicates the type of accent marking the last letter was made with
      /// </summary>
      private AccentKey _accent;

      /// <summary>
      /// True if changes to the text have occurred since the last save
      /// </summary>
      private bool _isModified;

      /// <summary>
      /// Current string that we are searching with
      /// </summary>
      private string _searchString;

      /// <summary>
      /// True, if text should never span multiple lines
      /// </summary>
      private bool _noWrap;

      private int _contentXOffset;

      #region Private GDI Objects (not to be used directly)
      //------------------------------------------------------------------------

      /// <summary>
      /// Background brush for the message window control
      /// </summary>
      private SolidBrush _bkgBrush;

      /// <summary>
      /// Cursor pen for the message window
      /// </summary>
      private Pen _cursorPen;

      /// <summary>
      /// Cursor pen for the gdi32 drawing code.  This selects directly into
      /// the drawing area, and NOT into a context.
      /// </summary>
      private IntPtr _gdiCursorPen = IntPtr.Zero; // Pointer to GDI cursor pen
      #endregion GDI

      /// <summary>
      /// List of TextRanges that point to spelling errors - i.e. "spelling highlights" that we are drawing
      /// </summary>
      private List<TextRange> _misspellings;

      /// <summary>
      /// Vertical scrollbar
      /// </summary>
      private DvScrollBar _ScrollV;

      /// <summary>
      /// Width of the vertical scrollbar
      /// </summary>
      private int _ScrollBarWidth = 45;

      /// <summary>
      /// Should we show the scrollbar?
      /// </summary>
      private bool _noScrollBar;

      protected string _designModeTitle;

      /// <summary>
      /// Force highlights to be displayed even if showcode is false (what is highlighted is managed by 
      /// controlling outside of the text content, and may not be a script place holder ({:tag}))
      /// </summary>
      private bool _forceHighlight;

      /// <summary>
      /// If force highlight is on, all highlights will be in this list, which will be checked by the draw
      /// </summary>
      private List<TextHighlightRange> _highlights;

      /// <summary>
      /// Tell whether we are editing in place
      /// </summary>
      protected bool _editingInPlace;

      public bool CanEndEditInPlace=true;
      
      /// <summary>
      /// Editor taskbar (OKAY, Cancel toolbar)
      /// </summary>
      protected IEditorTaskbar _editorTaskbar;

      #region Public properties


      private bool AllowEndEditInPlace
      {
          set
          {
              CanEndEditInPlace = value;
              if (_editorTaskbar != null)
              {
                  // When ending edit in place is not allowed, the taskbar is hidden by making it
                  // fully transparent.
                  _editorTaskbar.Opacity = (CanEndEditInPlace ? 1.0F : 0.0F);
              }
          }
      }

      public KeyboardIntent KeyboardIntent { get; set; }


      /// <summary>
      /// Disables symbolation of the contents of the message window
      /// when true
      /// </summary>
      public bool DontAllowSymbols;
      private bool _globalSymbolateSetting;
      private SymbolMode _messageWindowSymbolMode;

      private MessageWindowScrollMode _scrollMode;
      private MessageWindowSpellMode _spellMode;
      private MessageWindowEditMode _editMode;
      private bool _isPassword;
      private bool _saveInPlayMode;

      /// <summary>
      /// If TRUE, autospace etc processing disabled
      /// </summary>
      private bool _suspendAuto;
      private bool _capitalizeNext;

      /// <summary>
      /// True when the content has to be reformatted to the window size
      /// </summary>
      private bool _contentResizeDirty;

      private TextContent _printTextContent;
      private TextLine _printCurrentLine;
      private AtomDC _printDC;
      protected Font designModeFont;
      private MessageWindowSpellMode _saveSpellMode;
      private bool _disposed;

      private SymbolateLocation _symbolateLocation;
      private bool _symbolateSameWidth;
      private List<string> _symbolateWordList;
      private SymbolateWordType _symbolateWhat;
      private int _symbolateSymHt = SymbolateProperties.DefaultSymbolateHeight;

      public event TextChangeHandler TextChanged;
      public event AfterSysKeyboardHandler AfterSysKeyboard;
      public event SelectionChangedHandler SelectionChanged;
      public event CurrentPosChangedHandler CurrentPosChanged;

      /// <summary>
      /// Symbolate Calendar Text?
      /// </summary>
      public bool Symbolate
      {
         get
         {
            // Any mode other than On, Off or Defer is treated as On.
            switch ( _messageWindowSymbolMode )
            {
               case SymbolMode.On:
                 return true;

               case SymbolMode.Off:
                 return false;

               case SymbolMode.Defer:
                 return _globalSymbolateSetting;

               default:
                 return true;
            }
         }
      }

      private void HandleGlobalSymbolateSettingChange(object sender, PropertyChangedEventArgs e)
      {
         _globalSymbolateSetting = LWDataManager.Settings.GetBoolean("MsgWndUseSymbols", false);
         // Only Defer mode reacts to the global setting, and each change re-symbolates or
         // desymbolates the whole text.
         if (_messageWindowSymbolMode == SymbolMode.Defer
            && _textContent != null)
         {
            _textContent.AlwaysSymbolate = _globalSymbolateSetting;
            SelectAll();
            if (_globalSymbolateSetting)
               SymbolateSelection();
            else
               DesymbolateSelection();
         }
      }


    /// <summary>
    /// Indicates how the message window does symbolation
    /// </summary>
    public SymbolMode SymbolMode
      {
         get
         {
            return _messageWindowSymbolMode;
         }
         set
         {
            _messageWindowSymbolMode = value;
            // Defer mode subscribes to changes in the global setting, and every other mode
            // unsubscribes. Setting Defer more than once adds the handler more than once.
            if (_messageWindowSymbolMode == SymbolMode.Defer)
               LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged +=
                    new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);
            else
               LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged -=
                    new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);


            // A change of mode reapplies itself to all text. This leaves the whole text selected.
            if (_textContent != null)
            {
               _textContent.AlwaysSymbolate = Symbolate;
               if (Symbolate)
               {
                  this.SelectAll();
                  this.SymbolateSelection();
               }
               else
               {
                  this.SelectAll();
                  this.DesymbolateSelection();
               }
            }
         }
      }

      /// <summary>
      /// Indicates how the message window is scrolling.  Page mode suppresses the scroll bar.
      /// </summary>
      public MessageWindowScrollMode ScrollMode
      {
         get
         {
            return _scrollMode;
         }
         set
         {
            if (_scrollMode != value)
            {
               _scrollMode = value;

               // Page mode shows one page at a time and drops the scroll bar. Switching to Page
               // also snaps the view to the page holding the cursor.
               SetNoScrollBar(value == MessageWindowScrollMode.Page);

               if (value == MessageWindowScrollMode.Page)
               {
                  OrientLinesForPageMode();
               }
               Invalidate();
            }
         }
      }

      public MessageWindowSpellMode SpellMode
      {
         get
         {
            return _spellMode;
         }
         set
         {
            _spellMode = value;
            UpdateSpelling(MsgWndActionType.Refresh, null);
            Invalidate();
         }
      }

      public int NumberOfLines()
      {
         return this._textContent.NumberOfLines();
      }

      /// <summary>
      ///Orient StartLine and EndLine to show the page that includes CurrentPosition.
      /// </summary>
      private void OrientLinesForPageMode()
      {
         TextLine start, end;
         // When there is no page, because there are no lines, the start and end lines are left
         // unchanged.
         if (!GoToNthPage(0, out start, out end))
            return;
         do
         {
            if (CurrentPosition >= start.StartPositionOf() && CurrentPosition <= end.EndPositionOf())
            {
               _startLine = start;
               _endLine = end;
               return;
            }
         } while (this.NextPage(ref start, ref end));
      }

      /// <summary>
      /// Indicates the authoring mode of the MessageWindow
      /// </summary>
      public MessageWindowEditMode EditMode
      {
         get
         {
            return _editMode;
         }
         set
         {
            _editMode = value;
            // In PublishedValues mode child atoms cannot be dropped in. All other modes accept
            // them.
            if (value == MessageWindowEditMode.PublishedValues)
            {
               Capabilities &= ~Capability.AcceptChildren;
            }
            else
            {
               Capabilities |= Capability.AcceptChildren;
            }
            Invalidate();
         }
      }

      /// <summary>
      /// saves user text in the edit mode
      /// </summary>
      public bool SaveUserText { get; set; }

      public bool NoScrollBar
      {
         get { return _noScrollBar; }
      }

      public override string XmlNode_ObjectProp
      {
         get { return XmlNode_Object; }
      }

      public override string FriendlyObjectName
      {
         get
         {
            return "Message Window";
         }
      }

      public override ScriptEventType SupportedEventTypes
      {
         get { return base.SupportedEventTypes | ScriptEventType.Selected | ScriptEventType.RightSelected; }
      }

      public override ScriptEventType DefaultEventType
      {
         get { return ScriptEventType.Selected; }
      }
      public override void OnTransformChanged(AtomTransformType type)
      {
         base.OnTransformChanged(type);
         if ((type & AtomTransformType.Size) != 0)
            ResizeContent();

         _mainWindow.SetCaretRect(this, GetCursorRect());
      }

      protected override void OnUpdateLayout()
      {
         ResizeContent();
         base.OnUpdateLayout();
      }

      public string GetSelectedText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
      {
         TextPosition start, end;
         GetOrderedSelection(out start, out end);
         // A null start means there is nothing selected, so null is returned and not an empty
         // string.
         if (start == null)
         {
            return null;
         }

         return _textContent.GetText(start, end, type, includeFormatting, includeCode, includeSpeech);
      }

      public string GetText(TextPosition pos1, TextPosition pos2, GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
      {
         if (_textContent == null)
            return null;

         return _textContent.GetText(pos1, pos2, type, includeFormatting, includeCode, includeSpeech);
      }

      public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
      {
         return GetText(null, null, type, includeFormatting, includeCode, includeSpeech);
      }

      public override void SetText(string text, bool isUserText, SymbolateType symbolateType)
      {
         Clear();
         // Speech is muted only while the new text is inserted. Clear runs first, so the old text
         // is removed before it.
         SuppressSpeech = true;
         this.InsertText(text, isUserText, symbolateType);
         SuppressSpeech = false;
      }

      public override string PropertySpeakText
      {
         get { return _textContent.GetSpeakingText(null, null); }
      }

      public override Color PropertyTextColor
      {
         get { return TextColor; }
         set { TextColor = value; }
      }

      public override Color PropertyTextBackgroundColor
      {
         get { return TextBackgroundColor; }
         set { TextBackgroundColor = value; }
      }

      public override FontDescr PropertyFont
      {
         get { return new FontDescr(Font); }
         set { Font = value.GetFont(); }
      }

      /// <summary>
      /// Property Editor element for HorzJust property
      /// </summary>
      public override HorizontalJust PropertyHorzJust
      {
         get { return HorzJust; }
         set { HorzJust = value; }
      }

      /// <summary>
      /// Property Editor element for VertJust property
      /// </summary>
      public override VerticalJust PropertyVertJust
      {
         get { return VertJust; }
         set { VertJust = value; }
      }

      public override string AudioCue
      {
         get
         {
            // If no audio cue has been set, the generic "message window" cue is used.
            if (_audioCue == null || _audioCue.Length == 0)
            {
               return "message window";
            }
            return base.AudioCue;
         }
         set { base.AudioCue = value; }
      }

      public override Theme.Class ClassType
      {
         get
         {
            return Theme.Class.Edit;
         }
      }
      #endregion

      public Color Color
      {
         get { return _textContent.Color; }
         set
         {
            // With a selection only the selected text is recoloured. Without one, the format at
            // the start of the text is copied with the new colour and applied to all text.
            if (HasSelection())
            {
               TextPosition start, end;
               GetOrderedSelection(out start, out end);

               TextFormatting tf = new TextFormatting(_textContent.TextFormatAt(start));
               tf.TheColor = value;
               SetTextFormat(tf);
            }
            else
            {
               TextFormatting tf = new TextFormatting(_textContent.TextFormatAt(_textContent.StartPositionOf()));
               tf.TheColor = value;
               SetAllTextFormat(tf);
               Invalidate();
            }
         }
      }

      #region Font

      /// <summary>
      /// Current font to use for displaying text
      /// </summary>
      public override Font Font
      {
         get { return GetTextFormattingStyle().FontDescr.GetFont(); }
         set { SetDefaultTFFont(value); }
      }

      public override Color TextColor
      {
         get { return this.GetTextFormattingStyle().TheColor; }
         set { SetDefaultTFTextColor(value); }
      }

      public override Color TextBackgroundColor
      {
         get { return this.GetTextFormattingStyle().BackgroundColor; }
         set { SetDefaultTFTextBkgColor(value); }
      }

      #endregion
      #region Attributes

      public HorizontalJust HorzJust
      {
         get
         {

            return _textContent.HorzJust;
         }
         set
         {

            _hJust = value;
            _textContent.HorzJust = value;
            Invalidate();
         }
      }

      public VerticalJust VertJust
      {
         get { return _textContent.VJust; }
         set
         {
            _vJust = value;
            _textContent.VJust = value;
            Invalidate();
         }
      }


      public TextContent TextContent
      {
         get { return _textContent; }
         set
         {
            // The old content is disposed when it is replaced, so callers must not keep using the
            // previous TextContent.
            if (_textContent != null)
            {
               _textContent.Dispose();
            }

            _textContent = value;
         }
      }

      /// <summary>
      /// First line in window
      /// </summary>
      public TextLine StartLine
      {
         get { return _startLine; }
      }

      /// <summary>
      /// Last visible line in window - not necessarily the last line in the contents
      /// </summary>
      public TextLine EndLine
      {
         get { return _endLine; }
      }

      /// <summary>
      /// if true, the window behaves like a password field
      /// </summary>
      public virtual bool IsPassword
      {
         get { return _isPassword; }
         set { _isPassword = value; }
      }

      /// <summary>
      /// if true, text is saved in play mode (as opposed to design mode)
      /// </summary>
      public bool SaveInPlayMode
      {
         get { return _saveInPlayMode; }
         set { _saveInPlayMode = value; }
      }

      /// <summary>
      /// The variable name to used when persisting the window
      /// </summary>
      public string PersistenceVariableName
      {
         get
         {
            string name = Name;
            // With no Name set, the variable becomes "msgWndContent".
            if (String.IsNullOrEmpty(name))
               name = "msgWnd";
            return name + "Content";
         }
      }

      public Color BkgColor
      {
         get { return _bkgColor; }

         set
         {
            if (_bkgBrush != null)
            {
               // Nothing changes if the color and the brush already match. Otherwise the brush is
               // dropped, and a new one is expected to be created for the new color.
               if (_bkgColor == value && _bkgBrush.Color == value)
               {
                  return;
               }
               _bkgBrush.Dispose();
               _bkgBrush = null;
            }
            _bkgColor = value;
         }
      }


      /// <summary>
      /// Current cursor position
      /// </summary>
      public TextPosition CurrentPosition
      {
         get { return _currentPosition; }
         set
         {
            _currentPosition = value;

            _mainWindow.SetCaretRect(this, GetCursorRect());

            if (CurrentPosChanged != null)
            {
               CurrentPosChanged(this, _currentPosition);
            }
         }
      }

      /// <summary>
      /// Filename that will be used in save operations
      /// </summary>
      public string Filename
      {
         get { return _filename; }
         set { _filename = value; }
      }

      /// <summary>
      /// Type of response, used by process
      /// </summary>
      public MsgWndResponse ResponseType
      {
         get { return _responseType; }
         set { _responseType = value; }
      }

      /// <summary>
      /// True, if changes have been made since the last save
      /// </summary>
      public bool IsModified
      {
         get { return _isModified; }
      }
      #endregion Attributes

      /// <summary>
      /// True, if the window is selecting
      /// </summary>
      public bool IsSelecting
      {
         get { return _isSelecting; }
         set { _isSelecting = value; }
      }
      #region CHAT content

      /// <summary>
      /// The current chat mode of the window.  Chat also requires a chat name right
      /// </summary>
      internal bool InChatMode { get; set; }

      private string ChatSavedContent { get; set; }

      /// <summary>
      /// Where the user is currently in the message window
      /// </summary>
      private int ChatParaIndex { get; set; }
      private int ChatParaOffset { get; set; }
      #endregion
      #region Ready structure autospace, autocapitalize

      public bool Autospace { get; set; }

      public bool Autocapitalize { get; set; }

      public bool AutoExpandAbbrs { get; set; }
      public bool ClearAfterSpeech { get; set; }

      public bool SpeakOnEntry { get; set; }

      public bool StripSpeech
      {
         get { return _textContent.StripSpeech; }
         set { _textContent.StripSpeech = value; }
      }

      /// <summary>
      /// Current setting of the SuspendAuto property (subclasses use SuspendAuto)
      /// </summary>
      protected virtual bool Autoprocessing { get { return !_suspendAuto && _mainWindow != null && !_mainWindow.InSystemDialog(); } }

      /// <summary>
      /// If true,, indicates that the next key stroke will clear the MessageWindow's content
      /// </summary>
      public bool ClearNext { get; set; }

      /// <summary>
      /// If true, indicates that the message window should not speak text
      /// </summary>
      public bool SuppressSpeech { get; set; }

      #endregion
      #region Property pane

      /// <summary>
      /// Return list of ILWProperty to display in the Property Editor.  You only need to redefine this if necessary
      /// </summary>
      /// <returns>
      /// Returns the list of properties appropriate for this Atom type.  Use the yield statement to return the properties
      /// </returns>
      /// <remarks>
      /// This version produces a list of properties appropriate for a generic Atom.
      /// </remarks>
      public override System.Collections.IEnumerator GetPropertyEnumerator()
      {
         yield return new PropertyPaneProperty("Text", 0);
         yield return new PropertyPaneProperty("BgColor", 7);
         yield return new PropertyPaneProperty("BgGradient", 8);
         yield return new PropertyPaneProperty("BgGradientColor", 9);
         yield return new PropertyPaneProperty("BorderColor", 10);
         yield return new PropertyPaneProperty("BorderWidth", 11);
         yield return new PropertyPaneProperty("BorderStyle", 12);
         yield return new PropertyPaneProperty("Hidden", 14);
         yield return new PropertyPaneProperty("Disabled", 15);
         yield return new PropertyPaneProperty(XmlNode_Locked, 20);
         // The power-user-only entries are returned between the common ones. Their order here is
         // the order in which they are listed.
         if (LWDataManager.IsPowerUser)
         {
            yield return new PropertyPaneProperty(XmlNode_Scannable, 59);
            yield return new PropertyPaneProperty("RowColAudioCue", 1000);
         }
         yield return new PropertyPaneProperty("Name", 16);
         yield return new PropertyPaneProperty("Events", 17);
         yield return new PropertyPaneProperty("AudioCue", 1000);
         yield return new PropertyPaneProperty("ResponseType", 1000);
         yield return new PropertyPaneProperty("HorzJust", 1000);
         yield return new PropertyPaneProperty("VertJust", 1000);
         yield return new PropertyPaneProperty("SymbolMode", 51);
         yield return new PropertyPaneProperty("ScrollMode", 1000);
         yield return new PropertyPaneProperty("EditMode", 1000);
         yield return new PropertyPaneProperty("SpellMode", 1000);
         yield return new PropertyPaneProperty("SaveInPlayMode", 1000);

         yield return new PropertyPaneProperty("SymbolateProps", 27);

         yield return new PropertyPaneProperty("Font", 1);
         yield return new PropertyPaneProperty("TextColor", 28);
         yield return new PropertyPaneProperty("TextBackgroundColor", 39);

         yield return new PropertyPaneProperty(XmlNode_ClientMargin, 63);
        
         if (LWDataManager.IsPowerUser)
         {
            yield return new PropertyPaneProperty("PropertyLineLeading", 64);
            yield return new PropertyPaneProperty("KeyboardIntent", 1000);
         }

         yield return new PropertyPaneProperty("HorizontalAlignment", 57);
         yield return new PropertyPaneProperty("VerticalAlignment", 58);
      }

      #endregion

      #region Constructor/copy

      /// <summary>
      /// Copies the message window settings from another message window
      /// </summary>
      protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
      {
         // Only another MessageWindow is copied. Any other atom type leaves this one unchanged,
         // and the base copy is skipped as well.
         MessageWindow source = sourceAtom as MessageWindow;
         if (source == null)
            return;

         base.CopyOrClone(sourceAtom, isCopy, fullCopy);
         BkgColor = source.BkgColor;
         _noScrollBar = source.NoScrollBar;
         _responseType = source._responseType;
         _noWrap = source._noWrap;
         _messageWindowSymbolMode = source._messageWindowSymbolMode;
         // Defer mode follows the global "MsgWndUseSymbols" setting. The copy subscribes here,
         // because the field is set directly without going through the SymbolMode setter.
         if (_messageWindowSymbolMode == SymbolMode.Defer)
            LWDataManager.Settings.GetSetting("MsgWndUseSymbols").PropertyChanged +=
                 new PropertyChangedEventHandler(HandleGlobalSymbolateSettingChange);

         _globalSymbolateSetting = source._globalSymbolateSetting;
         _scrollMode = source.ScrollMode;
         _symbolateLocation = source.SymbolateLoc;
         _symbolateSameWidth = source.SymbolateAllSameWidth;
         _symbolateSymHt = source.SymbolateHgt;
         _symbolateWhat = source.SymbolateWhat;
         _symbolateWordList = SymbolateProperties.CopySymbolateWords(source.SymbolateWords);
         _editMode = source.EditMode;
         _spellMode = source._spellMode;
         KeyboardIntent = source.KeyboardIntent;
         _hJust = source._hJust;
         _vJust = source._vJust;
         DontAllowSymbols = source.DontAllowSymbols;
         SetStateForCopy(source.GetState());
      }

      /// <summary>
      /// Called to create the object from scratch.  The object will generally be layed out
      /// from here and a save to the xml file format will be done.
      /// </summary>
      /// <remarks>
      /// NOTE - the assumption is that this constructor will be called only if the object is
      /// being added to the window programatically.  No children will be loaded ever from
      /// this constructor.
      /// </remarks>
      public MessageWindow(MainWindow mainWindow)
         : base(mainWindow)
      {
         InitValues();
         this.InitializeTextContent();
         _undoStack = new MWUndoStack(this);
      }

      public MessageWindow(MainWindow mainWindow, XPathNavigator node, bool bDisplay)
         : base(mainWindow)
      {
         InitValues();
         // The undo stack is created before Load, in case loading records edits. The content is
         // only created here when the loaded data did not supply one.
         _undoStack = new MWUndoStack(this);
         this.Load(node, bDisplay);
         if (_textContent == null)
            this.InitializeTextContent();
         _textContent.ShowCode = false;
      }

      private void InitValues()
      {
         // The default is a narrow bar. The Xpress product uses a wider bar.
         _ScrollBarWidth = 17;
         if (AppMngr != null && AppMngr.Product == ProductType.Xpress)
         {
            _ScrollBarWidth = 45;
         }

         _designModeTitle = "Message Window";
         BkgColor = Color.White;

         _responseType = MsgWndResponse.MoveCursor;
         _accent = AccentKey.None;
         _isModified = false;
         _searchString = null;
         _contentXOffset = 0;
         _noWrap = false;


         _capitalizeNext = true;
         ClearNext = false;
         InChatMode = false;
         ChatSavedContent = null;
         SuppressSpeech = false;

         _isSelecting = false;
         _suspendAuto = false;
         _isPassword = false;
         _misspellings = new List<TextRange>();

         DontAllowSymbols = false;
         _messageWindowSymbolMode = SymbolMode.Defer;
         KeyboardIntent = KeyboardIntent.None;
         _globalSymbolateSetting = LWDataManager.Settings.GetBoolean("MsgWndUseSymbols", false);

         Capability flags =
            Capability.Selectable | Capability.Editable |
            Capability.Modifiable | Capability.Movable | Capability.Saveable |
            Capability.EditInPlace | Capability.Focusable | Capability.Sizable;

         // _editMode still holds its default at this point, because InitValues runs before any
         // loading. The EditMode setter adjusts AcceptChildren later.
         if (_editMode == MessageWindowEditMode.DesignMode ||
            _editMode == MessageWindowEditMode.PlayAndDesignMode)
         {
            flags |= Capability.AcceptChildren;
         }

         Capabilities = flags;
      }


      private void InitScrollBar()
      {
         _ScrollV = new DvScrollBar(_mainWindow, DvScrollBar.ScrollStyle.Vertical);

         //cannot accept children nor be modifyable
         _ScrollV.Capabilities = Capability.Selectable;

         AddChild(_ScrollV);

         _ScrollV.ValueChanged += _ScrollV_ValueChanged;
         ResizeScrollBar();
      }

      private void ResizeScrollBar()
      {
         if (_ScrollV != null)
         {
            int w = ContentWidth();
            // The bar sits just to the right of the content area, and it is as tall as the
            // content.
            _ScrollV.BoundingBox = new Rectangle(w, 0, _ScrollBarWidth, ContentHeight());
         }
      }
      #endregion Constructor/copy

      public void SetNoScrollBar(bool noScrollBar)
      {
         if (noScrollBar == _noScrollBar)
            return;

         // The bar is only removed when it is being turned off. When it is turned back on, it is
         // created lazily by ResetScrollBar once the text overflows.
         if ( noScrollBar && _ScrollV != null )
         {
            RemoveChild( _ScrollV );
            _ScrollV.Dispose();
            _ScrollV = null;
         }

         _noScrollBar = noScrollBar;
         ResizeContent();
      }

      private void _ScrollV_ValueChanged( object sender, EventArgs e )
      {
         // The scroll value is a global line index. This matches the range set in ResetScrollBar.
         ScrollToLine( _textContent.NthGlobalLine( _ScrollV.Value ) );
      }

      private void ScrollToLine(TextLine newStart)
      {
         if (newStart != null)
         {
            float cx, cy;
            // The cursor's screen offset is taken relative to the old start line, before
            // _startLine changes, so it can be mapped again onto the new view.
            _textContent.PositionToXY(_startLine, CurrentPosition, out cx, out cy);
            _startLine = newStart;
            _endLine = _textContent.GetLastVisibleLine(_startLine, false);

            // Reset cursor position
            ContentChunk chunk;
            float x, y;
            TextPosition pos = _textContent.XYToPosition(_startLine, cx, cy, true, out chunk, out x, out y);
            // If no position lies at that offset in the new view, the cursor falls back to the
            // start of the new top line.
            if (pos == null)
            {
               pos = _startLine.StartPositionOf();
            }

            SafeMoveTo(true, pos);

            ResetScrollBar();
            Invalidate();
         }
      }


      public bool GetTextProperties(out TextProperties textProperties)
      {
         if (HasSelection())
         {
            return GetSelectedTextProperties(out textProperties);
         }

         TextPosition start, end;
         // Without a selection this uses GetOrderedSelection with true, and the properties are
         // read at the cursor.
         GetOrderedSelection(out start, out end, true);
         return _textContent.GetTextProperties(start, end, out textProperties);
      }

      public bool GetSelectedTextProperties(out TextProperties textProperties)
      {
         if (!HasSelection())
         {
            textProperties = new TextProperties();
            return false;
         }

         TextPosition start, end;
         GetOrderedSelection(out start, out end);
          return _textContent.GetTextProperties(start, end, out textProperties);
      }

      #region Private style routines

      #region content size
      /// <summary>
      /// Resize the content based on the visisble content window size.
      /// </summary>
      private void ResizeContent()
      {
         // This overload only marks the content as needing a reflow. The work is done later by
         // ResizeContent(bool), which skips it unless this flag is set or it is forced.
         _contentResizeDirty = true;
      }

      /// <summary>
      /// Resize the content based on the visisble content window size.
      /// - handles the internal part of resizing the content
      /// </summary>
      private void ResizeContent( bool bForce )
      {
         if ( !_contentResizeDirty && !bForce )
         {
            return;
         }

         if ( _textContent != null )
         {
            // The selection is cleared before resizing, because reflowing the lines would leave
            // the selection positions pointing into the old layout.
            ClearSelection();

            // Reset moves the cursor.  We needs to save it and restore it after the reset is done.
            _textContent.EmbedPositionMarker( _currentPosition, "ResizeCurPosition" );

            // Resize
            _textContent.Resize( ContentWidth(), ContentHeight() );

            // The name must match the one given to EmbedPositionMarker above, or the cursor
            // position is not found again.
            _currentPosition = _textContent.ExtractPositionMarker( "ResizeCurPosition" );

            // The start line is worked out again from the restored cursor, because the old
            // _startLine may not exist after the reflow.
            _startLine = MakePositionVisible( null, _currentPosition );
            ResizeScrollBar();
            ResetStartLine( _startLine );
         }
         // The dirty flag is cleared even when there is no content, so later calls without force
         // do nothing until ResizeContent() marks it again.
         _contentResizeDirty = false;
      }
      #endregion

      /// <summary>
      /// In NoScroll mode the content picks the start line. Otherwise the text is split into fixed
      /// pages and the page holding pos is returned, or null if none holds it.
      /// </summary>
      private TextLine MakePositionVisible(TextLine curStart, TextPosition pos)
      {
         if (ScrollMode == MessageWindowScrollMode.Scroll)
            return _textContent.MakePositionVisible(curStart, pos);
         else
         {
            // The current page is kept if it already shows pos, so the view does not jump to a
            // page boundary while the cursor stays on screen.
            if (pos >= _startLine.StartPositionOf() && pos <= _endLine.EndPositionOf())
               return _startLine;

            TextLine start, end;
            if (!GoToNthPage(0, out start, out end))
            {
               return null;
            }
            do
            {
               if (pos >= start.StartPositionOf() && pos <= end.EndPositionOf())
               {
                  return start;
               }
               // NextPage sets start to null when there is no further page, and that ends the
               // loop.
               NextPage(ref start, ref end);
            } while (start != null);
         }
         return null;
      }

      /// <summary>
      /// Set the lines to be the nth page (reckoning from 0).  Returns false if n is past the last page
      /// </summary>
      /// <param name="n"></param>
      private bool GoToNthPage(int n, out TextLine startLine, out TextLine endLine)
      {
         // Page 0 always starts at the first line. Each later page starts at the line after the
         // previous page's last visible line, so page breaks depend on the current content height.
         startLine = _textContent.GetFirstLine();
         endLine = _textContent.GetLastVisibleLine(startLine, false);
         while (startLine != null)
         {
            // n is counted down once per page. For n = 2 the loop stops on the third page, after
            // two NextPage calls.
            if (n-- == 0)
            {
               return true;
            }
            this.NextPage(ref startLine, ref endLine);
         }

         // This is reached when n is negative or past the last page. In both cases the out lines
         // end up null.
         return false;
      }

      /// <summary>
      /// Move to the next page, or if it doesn't exist, return false.
      /// </summary>
      /// <param name="startLine"></param>
      /// <param name="endLine"></param>
      /// <returns></returns>
      private bool NextPage(ref TextLine startLine, ref TextLine endLine)
      {
         // The next page begins right after endLine. startLine is set to null when endLine is the
         // last line, even though this returns false.
         startLine = _textContent.NextLine(endLine);
         if (startLine == null)
            return false;
         endLine = _textContent.GetLastVisibleLine(startLine, false);
         return true;
      }

      /// <summary>
      /// Return the previous page(s) of info
      /// </summary>
      /// <param name="startLine"></param>
      /// <param name="endLine"></param>
      /// <returns></returns>
      private bool PreviousPage(ref TextLine startLine, ref TextLine endLine)
      {
         // The previous page ends just before startLine, and its first line is found by filling
         // the view backwards from there.
         endLine = _textContent.PrevLine(startLine);
         if (endLine == null)
            return false;
         startLine = _textContent.GetFirstVisibleLine(endLine);
         return true;
      }

      public void PageUp()
      {
         // Nothing happens at the top. This also keeps PreviousPage from setting _endLine to null.
         if (_startLine == _textContent.GetFirstLine())
            return;

         float mx, my;
         // The cursor's x/y offset relative to the old start line is recorded, so the cursor can
         // be placed at the same spot on screen after the page change.
         _textContent.PositionToXY(_startLine, CurrentPosition, out mx, out my);

         if (ScrollMode == MessageWindowScrollMode.Page)
         {
            PreviousPage(ref _startLine, ref _endLine);
         }
         else
         {
            // In scroll mode the line just after the old top line becomes the end of the previous
            // page. Paging up then keeps one line of overlap on screen, and _endLine falls back to
            // _startLine when there is no next line.
            if (_startLine != _endLine)
            {
               _endLine = _textContent.NextLine(_startLine);
               if (_endLine == null)
                  _endLine = _startLine;
            }
            PreviousPage(ref _startLine, ref _endLine);
         }

         ContentChunk chunksFound;
         float cx, cy;
         TextPosition pos = _textContent.XYToPosition(_startLine, mx, my, true, out chunksFound, out cx, out cy);
         SafeMoveTo(true, pos);

         ResetScrollBar();
         Invalidate();
      }

      public void PageDown()
      {
         // Nothing happens at the bottom, because NextPage would otherwise set _startLine to null.
         if ( _endLine == _textContent.GetLastLine() )
            return;

         float mx, my;
         _textContent.PositionToXY(_startLine, CurrentPosition, out mx, out my);

         if (ScrollMode == MessageWindowScrollMode.Page)
         {
            NextPage(ref _startLine, ref _endLine);
         }
         else
         {
            // In scroll mode the paging starts from the line just before the last visible line.
            // That line then becomes the one above the new top, giving one line of overlap. For
            // example, if lines 0–9 are visible, the next view starts at line 9.
            if (_startLine != _endLine)
            {
               _startLine = _textContent.PrevLine(_endLine);
               if (_startLine == null)
                  _startLine = _endLine;
            }
            NextPage(ref _startLine, ref _endLine);
         }

         ContentChunk chunksFound;
         float cx, cy;
         TextPosition pos = _textContent.XYToPosition(_startLine, mx, my, true, out chunksFound, out cx, out cy);
         SafeMoveTo( true, pos );

         ResetScrollBar();
         Invalidate();
      }

      /// <summary>
      /// n=0 means the first page
      /// asking for a n greater than the last page does nothing
      /// </summary>
      /// <param name="n"></param>
      public void GoToPage(int n)
      {
         if (ScrollMode == MessageWindowScrollMode.Scroll)
            return;

         TextLine start, end;
         if (!GoToNthPage(n, out start, out end))
         {
            return;
         }

         //move CurrentPosition to the start of the new page
         float dx, dy;
         // The offset is measured from the old _startLine before it is replaced, so the cursor
         // lands at the same screen spot on the new page.
         _textContent.PositionToXY(_startLine, CurrentPosition, out dx, out dy);
         _startLine = start;
         _endLine = end;

         ContentChunk chunk;
         float mx, my;
         TextPosition pos = _textContent.XYToPosition(_startLine, dx, dy, true, out chunk, out mx, out my);
         SafeMoveTo(true, pos);
         Invalidate();
      }

      public int CurrentPageNumber()
      {
         // -1 means paging is not used or there is no content. Valid page numbers start at 0.
         if (ScrollMode == MessageWindowScrollMode.Scroll)
            return -1;

         TextLine start, end;
         if (!GoToNthPage(0, out start, out end))
         {
            return -1;
         }

         int i = 0;
         do
         {
            if (CurrentPosition >= start.StartPositionOf() && CurrentPosition <= end.EndPositionOf())
            {
               return i;
            }
            ++i;
         } while (NextPage(ref start, ref end));
         // -1 is also returned when the cursor is outside every page.
         return -1;
      }

      public int NumPages()
      {
         if (ScrollMode == MessageWindowScrollMode.Scroll)
            return -1;

         TextLine start, end;
         if (!GoToNthPage(0, out start, out end))
         {
            return -1;
         }

         // The count starts at 1 because GoToNthPage(0) already found the first page.
         int i = 1;
         while (this.NextPage(ref start, ref end))
         {
            ++i;
         }

         return i;
      }

      private void ResetStartLine( TextLine line )
      {
         _startLine = line;
         _endLine = _textContent.GetLastVisibleLine( line, false );
         ResetScrollBar();
      }

      private void ResetScrollBar()
      {
         // Pages and NoScrollBar never show the bar, so the bar is not created or updated.
         if ( _noScrollBar !=false ) return;

         // The bar is hidden, not removed, when everything fits. If it was never created, nothing
         // needs to be done.
         if ( _textContent.GetFirstLine() == _startLine && _textContent.GetLastLine() == _endLine )
         {
            // See if we can just hide it.
            if ( _ScrollV != null )
            {
               _ScrollV.Visible = false;
               return;
            }
         }
         else
         {
            // We need to show or display it.
            if ( _ScrollV == null )
            {
               InitScrollBar();
            }

            // Reset info
            int curLine, linesOnScreen, Total;
            _textContent.GetLineInfo( _startLine, _endLine, out curLine, out linesOnScreen, out Total );
            // The range is 0 to Total-1 line indexes, and the page size is the number of visible
            // lines. The value is the index of the top line, which _ScrollV_ValueChanged turns
            // back into a line.
            _ScrollV.Set( curLine, 0, Total - 1, 1, linesOnScreen, false );
            _ScrollV.Visible = true;
         }
      }

      #endregion

      public override void BeforeDelete()
      {
         // Focus is released before deletion, so the main window does not keep a reference to a
         // deleted atom.
         if ( _mainWindow.Focus == this )
         {
            _mainWindow.Focus = null;
         }

         base.BeforeDelete();
      }
   };
};
