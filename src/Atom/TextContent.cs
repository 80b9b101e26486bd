using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Interfaces;

namespace PelteMex.Atom
{
	public class TextContent : ICloneable, IDisposable
	{
		/// <summary>
		/// Shared, mutable static colour with alpha 128, so anything filled with it lets what is
		/// beneath show through at about half opacity.
		/// </summary>
		public static Color  HighlightColor = Color.FromArgb(128, 100, 130, 255);
		#region Private member variables
		private List<Paragraph>			_paragraphs; // paragraphs of lines of text chunks of various types
		/// <summary>
		/// Chunks floated beside the text at a fixed x,y; the list is created lazily by
		/// AddWraparoundChunk and stays null until the first one, so every reader checks for null
		/// first.
		/// </summary>
		private List<WraparoundChunk>	_wraparoundChunks;
		/// <summary>
		/// Width of the layout box; AllowableLineWidth and TooWideForWraparound measure against it,
		/// and Resize passes it on to every paragraph.
		/// </summary>
		private float					_maxWidth;
		/// <summary>
		/// Height of the layout box; it decides the vertical-justification offset, how many lines
		/// count as visible and where scrolling stops.
		/// </summary>
		private float					_maxHeight;
		private VerticalJust			_vJust = VerticalJust.Top;
		/// <summary>
		/// Spacing between tab stops used by WidthToNextTabStop; the layout constructor sets it to
		/// 25.
		/// </summary>
		private float					_hTabSize;
		private Atom					_owner;
		private AtomDC					_drawingDC; // only valid for duration of draw
		/// <summary>
		/// Format against which markup can be written by GetMarkUpMinusBaseStyle;
		/// CanSaveAsQuickText may also replace it with the single text chunk's format.
		/// </summary>
		private TextFormatting			_baseTextFormat;
		private bool					_disposed;

		/// <summary>
		/// Field indexes into a quick-text string split on '|': version, text, vertical and
		/// horizontal justification, then optionally colour, background colour, font name, point
		/// size and font style.
		/// </summary>
		private const int QTVersionField = 0;
		private const int QTTextField = 1;
		private const int QTVertJustField = 2;
		private const int QTHorzJustField = 3;
		private const int QTColorField = 4;
		private const int QTBkgColorField = 5;
		private const int QTFontNameField = 6;
		private const int QTPtSizeField = 7;
		private const int QTFontStyleField = 8;
		/// <summary>
		/// A quick-text string is accepted only with exactly 4 or exactly 9 fields; any other count
		/// fails parsing.
		/// </summary>
		private const int QTMinFields = 4;
		private const int QTTextFormatFields = 9;
		public const int MAX_IMAGE_SIZE = 100;
		/// <summary>
		/// Gap kept on the text side between a wraparound chunk and the lines that flow past it.
		/// </summary>
		private const float WraparoundMargin = 3f;
		#endregion
		#region Public member variables

		/// <summary>
		/// Device context for measuring and drawing: the one set during an active draw if any, else
		/// the owner's, else null when there is no owner.
		/// </summary>
		internal AtomDC DC
		{
			get 
			{
				if (_drawingDC != null) 
					return _drawingDC;

				if (_owner != null)
					return _owner.DC;

				return null;
			}
		}

		/// <summary>
		/// Single-line mode: inserted text loses its paragraph tags, multi-paragraph inserts are
		/// refused unless the content is one empty paragraph, and deleting the final
		/// end-of-paragraph marker is prevented.
		/// </summary>
		internal bool		NoWrap;
		public bool			ShowCode = false; // If true, always show unadorned link code
		/// <summary>
		/// When set, DoInsertSymButton inserts the button's label as plain text instead of a symbol
		/// button chunk.
		/// </summary>
		public bool			DontAllowSymbols = false;
		public bool			AlwaysSymbolate = false; // For when DontAllowSymbols is false, but we always want to render as Text. Used in page preview.
		public bool			IsPassword {get; set;}
		#endregion

		#region Chunk resizing variables
		/// <summary>
		/// Chunk selected for resizing; whenever it is non-null Draw adds its resize frame on top
		/// of the text.
		/// </summary>
		private ContentChunk _resizingChunk;
		/// <summary>
		/// True only between a successful BeginResizing and the following EndResizing.
		/// </summary>
		private bool _weAreResizing;
		/// <summary>
		/// Handle grabbed at the start of the drag; it decides which pivot is fixed and which axes
		/// follow the mouse.
		/// </summary>
		private ResizeFramePartType _resizingDragPoint;
		/// <summary>
		/// Side or corner opposite the grabbed handle; it stays fixed while the rest of the
		/// rectangle follows the mouse.
		/// </summary>
		private float _resizingPivotX, _resizingPivotY;
		/// <summary>
		/// Current rectangle of the chunk during a drag, in the same coordinates that PositionToXY
		/// returns.
		/// </summary>
		private RectangleF _resizingRect;
		/// <summary>
		/// Snapshot of the owner drawn without the selected chunk, copied back on each mouse move
		/// to erase the previous frame.
		/// </summary>
		private Bitmap _resizingDblBuff;
		#endregion
		#region Properties
		public TextFormatting BaseTextFormat {
			get {return _baseTextFormat;}
			set { _baseTextFormat = value; }
		}

		/// <summary>
		/// Font at the first position; setting it applies its name, size and style to the whole
		/// content.
		/// </summary>
		public	Font Font {
			get {return GetFont(null);}
			set {SetFont(value, null, null);}
		}

		/// <summary>
		/// Reads the colour at the first position. Setting it takes that position's whole format,
		/// changes only the colour and applies it to the entire content, so the first position's
		/// font also spreads to all text.
		/// </summary>
		public	Color Color				{	get { return this.TextFormatAt(StartPositionOf()).TheColor; }
											set { TextFormatting tf = this.TextFormatAt(StartPositionOf());
												  tf.TheColor = value;
												  SetTextFormat(tf);
												}}
		public	Color BackgroundColor	{	get { return this.TextFormatAt(StartPositionOf()).BackgroundColor; }
											set { TextFormatting tf = this.TextFormatAt(StartPositionOf());
												  tf.BackgroundColor = value;
												  SetTextFormat(tf);
												}}

		/// <summary>
		/// Reads the first paragraph's justification, Left when there is none; setting it goes
		/// through SetHorzJust for every paragraph without rewrapping.
		/// </summary>
		public HorizontalJust HorzJust { get { Paragraph p = ParagraphFromPosition(StartPositionOf());
											   if (p == null) return HorizontalJust.Left;
											   return p.Formatting.HorzJust;
											 }
										 set {SetHorzJust(StartPositionOf(), EndPositionOf(), value);}}

		public float MaxHeight
		{
			get { return _maxHeight; }
			set { _maxHeight = value; }
		}

		public float MaxWidth
		{
			get { return _maxWidth; }
			set { _maxWidth = value; }
		}

		public VerticalJust VJust
		{
			get { return _vJust; }
			set { _vJust = value; }
		}

		public bool StripSpeech { get; set; }

		public float HorzTabSize
		{
			get { return _hTabSize; }
			set { _hTabSize = value; }
		}

		public List<Paragraph> Paragraphs
		{
			get { return _paragraphs; }
			set { _paragraphs = value; }
		}

		public Atom Owner
		{
			get { return _owner; }
			set { _owner = value; }
		}

		#endregion
		#region ICloneable Members
		/// <summary>
		/// Creates a new content with the same owner and fills it through DeepCopyFrom.
		/// </summary>
		public Object Clone()
		{
			TextContent tc = new TextContent(_owner);
			tc.DeepCopyFrom(this);
			return tc;
		}
		#endregion
		/// <summary>
		/// Disposes each paragraph, empties the list and leaves _paragraphs null; only
		/// Dispose(true) calls it.
		/// </summary>
		private void DisposeParagraphsMember()
		{
			if(_paragraphs != null)
			{
				foreach(Paragraph p in _paragraphs)
				{
					p.Dispose();
				}

				_paragraphs.Clear();
				_paragraphs.Capacity = 0;
				_paragraphs = null;
			}
		}

		/// <summary>
		/// Copies the layout settings and a deep copy of each paragraph, pointing each copy's
		/// OwningContent at this instance. If the source has no paragraph list, the current one is
		/// kept. Wraparound chunks, AlwaysSymbolate, StripSpeech and resize state are not copied.
		/// </summary>
		public void DeepCopyFrom(TextContent tc)
		{
			_maxWidth			= tc._maxWidth;
			_maxHeight			= tc._maxHeight;
			_vJust				= tc._vJust;
			_hTabSize			= tc.HorzTabSize;
			_baseTextFormat		= new TextFormatting(tc._baseTextFormat);
			NoWrap				= tc.NoWrap;
			ShowCode			= tc.ShowCode;
			DontAllowSymbols	= tc.DontAllowSymbols;
			IsPassword			= tc.IsPassword;

			if (tc.Paragraphs != null)
			{
				_paragraphs = new List<Paragraph>(tc.Paragraphs.Count);
				for (int i = 0; i < tc.Paragraphs.Count; i++)
				{
					Paragraph p = tc.Paragraphs[i].DeepCopyOf();
					p.OwningContent = this;
					_paragraphs.Add(p);
				}
			}
		}

		#region Static String utilities
		/// <summary>
		/// Measures markup by laying it out in a temporary content of the given width and height
		/// 500, then rounds each dimension to the nearest whole number, e.g. 12.4 by 30.6 gives 12
		/// by 31. With no atom both are 0.
		/// </summary>
		public static void GetTextExtent(Atom atom, string text, TextFormatting format, float maxWd, bool showCode, out float wd, out float hgt)
		{
			if (atom == null)
			{
				wd = hgt = 0;
				return;
			}
			ParaFormatting pf = new ParaFormatting(1, 1, HorizontalJust.Left, 0);
			TextContent tc = new TextContent(atom, text, maxWd, 500, format, pf, VerticalJust.Top, showCode,false);
			float localwd, localhgt;
			tc.GetFullExtent(out localwd, out localhgt);
			wd =(int)(localwd + .5);
			hgt = (int)(localhgt + .5);
		}

		/// <summary>
		/// Turns plain text into markup: every '{' is doubled so it reads as a literal brace,
		/// carriage returns are dropped and each newline becomes a paragraph tag, so "a{b\r\nc"
		/// becomes "a{{b{:p}c". Doubling comes first so the inserted tags are not doubled. Null
		/// gives an empty string.
		/// </summary>
		public static string ConvertRawText(string text)
		{
			if (text == null)
				return "";

			text = text.Replace("{", "{{");
			text = text.Replace("\r", "");
			return text.Replace("\n", "{:p}");
		}

		public static string ConvertParaToNewline(string str)
		{
			if (str == null)
				return "";

			return str.Replace("{:p}", "\n");
		}

		/// <summary>
		/// Order matters: slot, code and other tags are first rewritten into readable text and
		/// paragraph tags into newlines, because StripMarkup then deletes every remaining brace
		/// run.
		/// </summary>
		public static string MakeASCIIViewableText(string str)
		{
			if (str == null)
				return null;

			str = ConvertSlotsToASCII(str);
			str = ConvertCodeToASCII(str);
			str = ConvertOthersToASCII(str);
			str = ConvertParaToNewline(str);
			return StripMarkup(str);
		}
        /// <summary>
        /// Rewrites keyboard, silence, sound, speech-effect and button tags into readable text;
        /// e.g. {:silence=2} becomes [pause:2], and a button keeps only its label.
        /// </summary>
        private static string ConvertOthersToASCII(string str)
        {
            str = Regex.Replace(str, "{:keyboardKey}", "[key]");
            str = Regex.Replace(str, @"{:silence=(.+?)}", "[pause:$1]");
            str = Regex.Replace(str, @"{:sound=['""](.+?)['""]}", "[$1]");
            str = Regex.Replace(str, @"{:speechEffect=['""](.+?)['""]}", "[$1]");
            str = System.Text.RegularExpressions.Regex.Replace(str, @"{:button label=['""](.+?)['""].+?}", "$1");
            return str;
        }

        /// <summary>
        /// Uses the same button pattern as ConvertOthersToASCII; null or empty input gives false.
        /// </summary>
        public static bool ContainsButton(string str)
        {
            if (String.IsNullOrEmpty(str))
                return false;

            return Regex.IsMatch(str, @"{:button label=['""](.+?)['""].+?}");
        }


		/// <summary>
		/// Shows a slot or slot button by its value in angle brackets, e.g. {:slot='name'
		/// value='Bob'} becomes &lt;Bob&gt;; null stays null.
		/// </summary>
		public static string ConvertSlotsToASCII(string str)
		{
			if (str == null)
				return null;
			str = Regex.Replace(str, @"{:slot=['""].+?['""]\s+value=['""](.+?)['""]}", "<$1>");
			str = Regex.Replace(str, @"{:slotButton=.+? value=['""](.+?)['""]}", "<$1>");
			return str;
		}

		/// <summary>
		/// The caller must pass a non-null string, since Regex.Replace throws on null input; e.g.
		/// {:code='x+1'} becomes [x+1].
		/// </summary>
		public static string ConvertCodeToASCII(string str)
		{
			return Regex.Replace(str, @"{:code=['""](.+?)['""]}", "[$1]");
		}

		/// <summary>
		/// Removes each brace run lazily, from a '{' to the nearest '}', so "a{:b}c{:d}" becomes
		/// "ac"; null gives an empty string.
		/// </summary>
		public static string StripMarkup(string str)
		{
			if (str == null)
				return "";

			return Regex.Replace(str, @"\{.+?\}", "");
		}

		/// <summary>
		/// Same match as the one-argument form, but each removed run is replaced by repl.
		/// </summary>
		public static string StripMarkup(string str, string repl)
		{
			if (str == null)
				return "";

			return Regex.Replace(str,@"\{.+?\}", repl);
		}

		public static string EmbeddableLabel(string label)
		{
			if (label==null || label.Length==0)
				return "";
			
			// Reverses brace doubling, turns newlines into spaces and escapes backslashes and single
			// quotes, so the label can sit inside a quoted markup attribute.
			return label.Replace("{{", "{").Replace("\n", " ").Replace(@"\", @"\\").Replace("'", @"\'");
		}

		/// <summary>
		/// Compares the exact runtime type, so an instance of any type derived from TextChunk gives
		/// false.
		/// </summary>
		public static bool IsReallyTextChunk(ContentChunk chunk)
		{
			return chunk.GetType() == typeof(TextChunk);
		}

		public static TextChunk ToRealTextChunk(ContentChunk chunk)
		{
			if (!IsReallyTextChunk(chunk))
				return null;

			return chunk as TextChunk;
		}

		/// <summary>
		/// Splits off the first run of text: a maximal run of word characters or a maximal run of
		/// other characters, as judged by LWDataManager.IsWordCharacter. The run goes to textChunk
		/// and is removed from text; e.g. "ab, c" yields "ab" and leaves ", c". Returns false only
		/// for null or empty input.
		/// </summary>
		public static bool GetTextChunk(ref string text, out string textChunk, out bool isWord)
		{
			textChunk = "";
			if (text == null || text.Length == 0)
			{
				isWord = false;
				return false;
			}
			isWord = LWDataManager.IsWordCharacter(text[0]);
			// Be careful not to call LWDataManager.IsWordCharacter with text[i] when i >= text.Length!
			int i = 0;
			if (isWord)
			{
				do
				{
					textChunk += text[i++].ToString();
					if (i >= text.Length)
						break;
				} while(LWDataManager.IsWordCharacter(text[i]));
			}
			else
			{
				do
				{
					textChunk += text[i++].ToString();
				} while (i < text.Length && !LWDataManager.IsWordCharacter(text[i]));
			}
			// Fully consumed input becomes null rather than an empty string.
			if (i == text.Length)
				text = null;
			else
				text = text.Substring(i);
			return true;
		}

		#endregion Static String utilities

		#region Private constructor
		private TextContent()
		{
		}
		#endregion Private constructor

		#region Public constructors

		/// <summary>
		/// Minimal constructor: leaves _paragraphs null, so the content has no paragraphs until
		/// DeepCopyFrom or a caller assigns Paragraphs.
		/// </summary>
		public TextContent(Atom owner)
		{
			_owner = owner;
			StripSpeech = false;
			DontAllowSymbols = false;
		}

		public TextContent(Atom owner, string markedUpText, float wd, float hgt, TextFormatting textForm, ParaFormatting paraForm, VerticalJust vJust) :
			this(owner, markedUpText, wd, hgt, textForm, paraForm, vJust, false, false)
		{
		}

		public TextContent(Atom owner, string markedUpText, float wd, float hgt, TextFormatting textForm, ParaFormatting paraForm, VerticalJust vJust, bool showCode, bool isPassword) :
			this(owner, markedUpText, wd, hgt, textForm, paraForm, vJust, showCode, isPassword, false)
		{
		}

		/// <summary>
		/// Builds one empty paragraph with the given formats, then parses markedUpText into it
		/// through InsertText with a null position, which means the end.
		/// </summary>
		public TextContent(Atom owner, string markedUpText, float wd, float hgt, TextFormatting textForm, ParaFormatting paraForm, VerticalJust vJust, bool showCode, bool isPassword, bool singleLine) :
			this(owner, wd, hgt, showCode, isPassword, singleLine, textForm)
		{
			_vJust = vJust;
			_paragraphs.Add(new Paragraph(this, wd, paraForm, textForm, null));
			bool wrapped;
			InsertText(markedUpText, null, out wrapped);
		}

		/// <summary>
		/// Shared layout setup: an empty paragraph list, the box size, a tab size of 25 and a new
		/// TextFormatting built from baseForm. Callers must add the first paragraph themselves.
		/// </summary>
		private TextContent(Atom owner, float wd, float hgt, bool showCode, bool isPassword, bool singleLine, TextFormatting baseForm) : this(owner)
		{
			_paragraphs = new List<Paragraph>();
			_maxWidth = wd;
			_maxHeight = hgt;
			_hTabSize = 25;
			_baseTextFormat = new TextFormatting(baseForm);
			ShowCode = showCode;
			IsPassword = isPassword;
			NoWrap = singleLine;
		}

		/// <summary>
		/// Builds content from a quick-text string. If parsing fails, the content is one empty
		/// paragraph, top-aligned and left-justified, in format tf. On success the text goes in as
		/// one raw TextChunk formatted with qtf, without markup parsing; a nine-field string's own
		/// format is used only as the paragraph's text format.
		/// </summary>
		public TextContent(Atom owner, float wd, float hgt, string quickText, TextFormatting tf, TextFormatting qtf) :
			this(owner, wd, hgt, false, false, false, tf)
		{
			string text;
			VerticalJust vJust;
			ParaFormatting paraForm;
			TextFormatting textForm;
			bool showPass = true;

			if (!ParseQuickText(quickText, out text, out vJust, out paraForm, out textForm))
			{
				showPass = false;
				vJust = VerticalJust.Top;
				paraForm = new ParaFormatting(1, 1, HorizontalJust.Left, 0);
				textForm = tf;
				text = null;
			}
			else if (textForm == null)
				textForm = tf;

			_vJust = vJust;
			_paragraphs.Add(new Paragraph(this, wd, paraForm, textForm, null));
			if (text != null && text.Length > 0)
			{
				Paragraph para = _paragraphs[0];
				ContentChunk content;
				if (AlwaysSymbolate)
					content = new SymButtonChunk(para.Lines[0],textForm, null,text,null,-1);
				else if (showPass)
					content = new TextChunk(para.Lines[0], qtf, null, text);
				else
					content = new TextChunk(para.Lines[0], textForm, null, text);

				// Inserted at index 0, ahead of whatever chunks the new paragraph already holds;
				// no wrap is run here.
				para.Lines[0].Chunks.Insert(0, content);
			}
		}
		#endregion

		#region Public methods
		public bool GetTextProperties(TextPosition pos, out TextProperties textProperties)
		{
			return GetTextProperties(pos, pos, out textProperties);
		}

		/// <summary>
		/// Sums up formatting over a range. Each style flag starts true and is cleared by any
		/// position that lacks it, and symbolate turns true if any position is a symbol button.
		/// Font size and name start unset (0 and "") and become -1 or null once two positions
		/// differ. Bullet fields reflect only the last position visited, and the end position
		/// itself is examined only when the range is empty.
		/// </summary>
		public bool GetTextProperties(TextPosition pos1, TextPosition pos2, out TextProperties textProperties)
		{
			if (pos1 == null || pos2 == null)
			{
				textProperties = new TextProperties();
				return false;
			}

			textProperties._bold       = textProperties._italic = textProperties._underline = textProperties._strikeout = textProperties._speechStyle = textProperties._slot = true;
			textProperties._symbolate  = false;
			textProperties._fontName   = "";
			textProperties._fontSize   = 0;
			textProperties._hJust      = this.HorzJust;
			textProperties._vJust      = this.VJust;
			textProperties._hasBullet   = true;
			TextPosition startPos, endPos;
			if (pos1 > pos2)
			{
				startPos = pos2;
				endPos = pos1;
			}
			else 
			{
				startPos = pos1;
				endPos = pos2;
			}

			TextPosition textPos = startPos;
			do
			{
				ContentChunk firstChunk = ChunkFromPosition(textPos);
				if (firstChunk != null)
				{
					if (firstChunk.TheSpeechStyle == null || !firstChunk.TheSpeechStyle.AnyStyles())
						textProperties._speechStyle = false;
					if (firstChunk is SymButtonChunk)
						textProperties._symbolate = true;
					if (!(firstChunk is SlotChunk))
						textProperties._slot = false;
				}

				TextFormatting format = TextFormatAt(textPos);
				if (format != null)
				{
					if ((format.FontDescr.Style & FontStyle.Bold) == 0)
						textProperties._bold = false;
					if ((format.FontDescr.Style & FontStyle.Italic) == 0)
						textProperties._italic = false;
					if ((format.FontDescr.Style & FontStyle.Underline) == 0)
						textProperties._underline = false;
					if ((format.FontDescr.Style & FontStyle.Strikeout) == 0)
						textProperties._strikeout = false;
					if (textProperties._fontSize != -1)
					{
						if (textProperties._fontSize == 0)
							textProperties._fontSize = format.FontDescr.PtSize;
						else if (textProperties._fontSize != format.FontDescr.PtSize)
							textProperties._fontSize = -1;
					}
					if (textProperties._fontName != null)
					{
						if (textProperties._fontName == "")
							textProperties._fontName = format.FontDescr.Name;
						else if (textProperties._fontName != format.FontDescr.Name)
							textProperties._fontName = null;
					}
				}

				ParaFormatting paraFormat = ParaFormatAt(textPos);
				textProperties._hasBullet = paraFormat.HasBullet;
				textProperties._bulletChar = paraFormat.BulletChar;

				// An empty range examines exactly one position.
				if (startPos == endPos)
					break;

				textPos = NextPosition(textPos);
			} while (textPos != null && textPos != endPos);

			return true;
		}

		/// <summary>
		/// Parses "version|text|vjust|hjust", e.g. "1|Hello|Center|Left", or the nine-field form
		/// that adds colour, background, font name, size and style. The version must be "1" and
		/// both justifications must be exact enum names; any failure sets all outputs through
		/// FailQuickText. The four-field form yields a null textForm, which tells the caller to use
		/// its own.
		/// </summary>
		private bool ParseQuickText(string quickText, out string text, out VerticalJust vJust, out ParaFormatting paraForm, out TextFormatting textForm)
		{
			if (quickText == null)
				return FailQuickText(out text, out vJust, out paraForm, out textForm);

			string[] comps = quickText.Split('|');
			if (comps.Length != QTMinFields && comps.Length != QTTextFormatFields)
			{
				return FailQuickText(out text, out vJust, out paraForm, out textForm);
			}

			Color forColor = Color.Black;
			Color backColor = Color.Transparent;
			FontStyle style = FontStyle.Regular;

			if (comps[QTVersionField] != "1" ||
				!Enum.IsDefined(typeof(VerticalJust), comps[QTVertJustField]) ||
				!Enum.IsDefined(typeof(HorizontalJust), comps[QTHorzJustField]))
			{
				return FailQuickText(out text, out vJust, out paraForm, out textForm);
			}

			if (comps.Length == QTTextFormatFields)
			{
				if (!ParseColor(comps[QTColorField], out forColor) ||
					!ParseColor(comps[QTBkgColorField], out backColor) ||
					!ParseFontStyle(comps[QTFontStyleField], out style))
				{
					return FailQuickText(out text, out vJust, out paraForm, out textForm);
				}
			}

			text = comps[QTTextField];
			vJust = (VerticalJust)TextConverter.Enum(typeof(VerticalJust), comps[QTVertJustField], VerticalJust.Top);
			paraForm = new ParaFormatting(1, 1, (HorizontalJust)TextConverter.Enum(typeof(HorizontalJust), comps[QTHorzJustField], HorizontalJust.Left), 0);
			if (comps.Length == QTTextFormatFields)
				textForm = new TextFormatting(new FontDescr(
				comps[QTFontNameField],
				TextConverter.Float(comps[QTPtSizeField], 0),
				style),
				forColor,
				backColor);
			else
				textForm = null;

			return true;
		}

		/// <summary>
		/// Accepts only integers 0 to 15, the combinations of the four FontStyle flags; e.g. 3 is
		/// Bold with Italic.
		/// </summary>
		private bool ParseFontStyle(string str, out FontStyle fontStyle)
		{
			int ord = TextConverter.Int(str, 0);
			if (ord < 0 || ord > 15)
			{
				fontStyle = FontStyle.Regular;
				return false;
			}

			fontStyle = (FontStyle)ord;
			return true;
		}

		/// <summary>
		/// Reads a signed 32-bit ARGB integer, e.g. -16777216 is opaque black; it always returns
		/// true.
		/// </summary>
		private bool ParseColor(string p, out Color color)
		{
			int argb = TextConverter.Int(p, 0);
			color = Color.FromArgb(argb);
			return true;
		}

		private bool FailQuickText(out string text, out VerticalJust vJust, out ParaFormatting paraForm, out TextFormatting textForm)
		{
			text = null;
			vJust = VerticalJust.Top;
			paraForm = null;
			textForm = null;
			return false;
		}

		/// <summary>
		/// Quick text can hold only one paragraph of one line whose content is either a single
		/// chunk or a TextChunk followed by exactly one more chunk. The text may not contain '|',
		/// which separates quick-text fields. As a side effect, _baseTextFormat is replaced by that
		/// chunk's format when they differ.
		/// </summary>
		public bool CanSaveAsQuickText()
		{
			if (_paragraphs.Count != 1)
				return false;

			if (_paragraphs[0].Lines.Count != 1)
				return false;

			if (_paragraphs[0].Lines[0].Chunks.Count == 1)
			{
				if (_paragraphs[0].Lines[0].Chunks[0].TextFormat != _baseTextFormat)
					_baseTextFormat = _paragraphs[0].Lines[0].Chunks[0].TextFormat;
				return true;
			}

			if (_paragraphs[0].Lines[0].Chunks.Count != 2)
				return false;

			ContentChunk chunk0 = _paragraphs[0].Lines[0].Chunks[0];
			if (chunk0.GetType() != typeof(TextChunk))
				return false;

			TextChunk tc = chunk0 as TextChunk;
			if (tc.Text == null || tc.Text.Length == 0)
				return true;

			if (tc.Text.Contains(@"|"))
				return false;

			if (tc.TextFormat != _baseTextFormat)
				_baseTextFormat = tc.TextFormat;

			return true;
		}

		/// <summary>
		/// Writes the four-field form "1|text|vjust|hjust"; when the first chunk is not a TextChunk
		/// the text field is empty, e.g. "1||Top|Left".
		/// </summary>
		public string MakeQuickText()
		{
			if (!CanSaveAsQuickText())
				return null;

			Paragraph para = _paragraphs[0];
			TextChunk tc = para.Lines[0].Chunks[0] as TextChunk;
			string marked = @"1|";
			if (tc != null)
				marked += tc.Text;
			marked += @"|" + _vJust.ToString() + @"|" + para.Formatting.HorzJust.ToString();
			return marked;
		}

		/// <summary>
		/// Replaces all paragraphs with one empty paragraph that keeps the first paragraph's text
		/// and paragraph formats; wraparound chunks stay. Does nothing when there is no paragraph.
		/// </summary>
		internal void Clear()
		{
			Paragraph para = NthParagraph(0);
			if (para == null)
				return;

			TextFormatting format = para.TextFormat;
			ParaFormatting pFormat = para.Formatting;
			_paragraphs = new List<Paragraph>();
			_paragraphs.Add(new Paragraph(this, _maxWidth, pFormat, format, null));
		}

		#region IncrementReferences utilities
		/// <summary>
		/// Registers, under refPath, the media each chunk depends on: a sound chunk's sound id, a
		/// symbol button's symbol or an image's symbol. The types are tried in that order, so each
		/// chunk adds at most one reference.
		/// </summary>
		public virtual void IncrementReferences(ProjectSys.MpsMediaCacheManager mngr, string refPath)
		{
			foreach (Paragraph para in _paragraphs)
			{
				foreach (TextLine line in para.Lines)
				{
					foreach (ContentChunk cc in line.Chunks)
					{
						SoundChunk sc = cc as SoundChunk;
						if (sc != null)
							mngr.AddReference(sc.SoundId,refPath);
						else
						{
							SymButtonChunk sbc = cc as SymButtonChunk;
							if (sbc != null && sbc.SymbolRef != null)
								mngr.AddReference(sbc.SymbolRef.Identifier,refPath);
							else
							{
								ImageChunk ic = cc as ImageChunk;
								if (ic != null)
									mngr.AddReference(ic.SymbolRef.Identifier,refPath);
							}
						}
					}
				}
			}
		}
		#endregion

		#region Export dependency utilities
		/// <summary>
		/// Reports each slot name, slot-button slot and symbol-button symbol identifier to
		/// exportDiscovery; every chunk is tested against all three types.
		/// </summary>
		public void DiscoverExportDependencies(IExportDiscovery exportDiscovery)
		{
			foreach (Paragraph para in _paragraphs)
			{
				foreach (TextLine line in para.Lines)
				{
					foreach (ContentChunk cc in line.Chunks)
					{
						SlotChunk slCh = cc as SlotChunk;
						if (slCh != null)
							exportDiscovery.AddSlot(slCh.SlotName);
						SlotButtonChunk sbc = cc as SlotButtonChunk;
						if (sbc != null)
							exportDiscovery.AddSlot(sbc.Slot);
						SymButtonChunk sbc2 = cc as SymButtonChunk;
						if (sbc2 != null)
							exportDiscovery.AddSymbol(sbc2.SymbolRef.Identifier);
					}
				}
			}
		}
		#endregion

		#region Symbolate status methods
		public int GetTotalLines()
		{
			int nLines = 0;
			foreach (Paragraph para in Paragraphs)
				nLines += para.Lines.Count;
			return nLines;
		}

		/// <summary>
		/// Returns -1 when there is no symbol button, so the before and after values compared by
		/// PostChangeSymbolateCheck stay equal for content without buttons.
		/// </summary>
		public float GetWidestSymButtonWidth()
		{
			float widest = -1;
			foreach (Paragraph para in _paragraphs)
			{
				foreach (TextLine line in para.Lines)
				{
					foreach (ContentChunk cc in line.Chunks)
					{
						if (cc is SymButtonChunk)
						{
							SymButtonChunk sc = cc as SymButtonChunk;
							float wd = sc.GetLocalWidth();
							if (wd > widest)
								widest = wd;
						}
					}
				}
			}
			return widest;
		}

		/// <summary>
		/// Only owners that keep all symbol buttons the same width need the check; the widest width
		/// before an edit is captured so a change can be detected afterwards.
		/// </summary>
		public bool PreChangeSymbolateCheck(out float prevWd)
		{
			if (Owner != null && Owner is IAtomSymbolatable && (Owner as IAtomSymbolatable).SymbolateAllSameWidth)
			{
				prevWd = GetWidestSymButtonWidth();
				return true;
			}

			prevWd = 0;
			return false;
		}

		/// <summary>
		/// If the edit changed the widest button width, every paragraph is resymbolated; since that
		/// can rewrap lines, newPos is parked as a marker named Resymbolate and read back
		/// afterwards.
		/// </summary>
		public TextPosition PostChangeSymbolateCheck(float prevWd, TextPosition newPos, out bool changed)
		{
			if (prevWd != GetWidestSymButtonWidth())
			{
				EmbedPositionMarker(newPos, "Resymbolate");
				Resymbolate(false);
				newPos = ExtractPositionMarker("Resymbolate");
				changed = true;
			}
			else
				changed = false;

			return newPos;
		}

		#endregion

		#region Editing methods
		/// <summary>
		/// Wraps the insertion in the symbolate width check, and a resymbolate counts as wrapping.
		/// A null pos inserts at the end.
		/// </summary>
		public TextPosition InsertText(string text, TextPosition pos, out bool wrapped)
		{
			float prevWd;
			bool needChecking = PreChangeSymbolateCheck(out prevWd);
			TextPosition result = DoInsertTextWithPageBreaks(text, pos, out wrapped);
			if (needChecking)
			{
				bool dummy;
				result = PostChangeSymbolateCheck(prevWd, result, out dummy);
				if (dummy)
					wrapped = true;
			}
			return result;
		}

		/// <summary>
		/// Consumes text up to each page-break tag, inserts that run, then drops the tag and
		/// inserts a page-break paragraph; text, a break tag and more text inserts the first run, a
		/// break paragraph, then the second run. Any page break makes wrapped true.
		/// </summary>
		private TextPosition DoInsertTextWithPageBreaks(string text, TextPosition pos, out bool wrapped)
		{
			wrapped = false;
			while (true)
			{
				string textChunk = TextMarkupTag.ConsumeUpToTag(TextMarkupTagType.PageBreak, false, ref text);
				if (!String.IsNullOrEmpty(textChunk))
				{
					bool wrap2;
					pos = DoInsertText(textChunk, pos, out wrap2);
					if (wrap2)
						wrapped = true;
				}
				if (text == null)
					break;
				wrapped = true;
				TextMarkupTag.ParseOne(ref text);
				pos = InsertPageBreak(pos);
			}
			return pos;
		}

		/// <summary>
		/// A page break is a paragraph of its own flagged IsPageBreak. If pos is inside a
		/// paragraph, that paragraph is split first so the break lands between the halves. The
		/// break goes in at the second half's index and the post-increment moves pos on to that
		/// half, so the returned position is the start of the text that followed.
		/// </summary>
		private TextPosition InsertPageBreak(TextPosition pos)
		{
			if (pos == null)
				pos = EndPositionOf();
			Paragraph para = ParagraphFromPosition(pos);
			if (pos != para.StartPositionOf())
			{
				para = NewParagraph(pos);
				pos = para.StartPositionOf();
			}

			Paragraph pgBkPara = new Paragraph(this, para.MaxWidth, ParaFormatAt(pos), TextFormatAt(pos), SpeechStyleAt(pos));
			pgBkPara.IsPageBreak = true;
			_paragraphs.Insert(pos.ParaIdx++, pgBkPara);
			return pos;
		}

		private TextPosition DoInsertText(string text, TextPosition pos, out bool wrapped)
		{
			wrapped = false;

			text = PreprocessInputText(text, NoWrap);
			if (text == null || text.Length == 0)
			{
				if (pos == null)
					return null;

				return new TextPosition(pos);
			}

			if (pos == null)
			{
				pos = EndPositionOf();
			}

			Paragraph para = NthParagraph(pos.ParaIdx);
			if (para == null)
				return new TextPosition(pos);

			// Text cannot go into a page-break paragraph; a new paragraph with the formats at pos
			// is inserted in front of it, at the same index, and receives the text.
			if (para.IsPageBreak)
			{
				para = new Paragraph(this, para.MaxWidth, ParaFormatAt(pos), TextFormatAt(pos), SpeechStyleAt(pos));
				_paragraphs.Insert(pos.ParaIdx, para);
			}
			TextPosition pos2;
			if (!HasParaBreaks(text))
			{
				int lineIdx = pos.LineIdx;
				// Comparing the line height before and after lets wrapped report a taller line,
				// e.g. from a larger font, even when no words move to another line.
				float ht = para.Lines[lineIdx].GetHeight();
				pos2 = para.InsertText(text, pos);
				if (ht < para.Lines[lineIdx].GetHeight())
					wrapped = true;
				// Positions are index-based, so the caret is stored as a marker inside the
				// paragraph before wrapping and read back after it.
				para.EmbedPositionMarker(pos2, "PositionMarker");
				if (lineIdx > 0)
					lineIdx--;
				bool wrap2 = para.WrapFrom(lineIdx);
				wrapped |= wrap2;
				return para.ExtractPositionMarker("PositionMarker");
			}

			// In single-line mode, multi-paragraph text is accepted only into a content that is
			// still one empty paragraph; otherwise nothing is inserted.
			if (NoWrap)
			{
				if (_paragraphs.Count != 1 || !_paragraphs[0].IsEmpty())
					return new TextPosition(pos);
			}

			wrapped = true;
			// initChunk is the part before the first paragraph tag; text keeps the rest, starting
			// at that tag, or becomes null.
			string initChunk = ConsumeUpToPara(ref text);
			if (initChunk.Length == 0)
				initChunk = null;
			if (initChunk == null && text == null)
				return new TextPosition(pos);

			int paraIdx = pos.ParaIdx;
			if (initChunk != null)
			{
				pos2 = para.InsertText(initChunk, pos);
				para.EmbedPositionMarker(pos2, "PositionMarker");
				int lineIdx = pos.LineIdx;
				if (lineIdx > 0)
					lineIdx--;
				para.WrapFrom(lineIdx);
				pos2 = para.ExtractPositionMarker("PositionMarker");
			}
			else
				pos2 = new TextPosition(pos);

			// isPrimary lets the first tag reuse the only paragraph when the content is empty,
			// applying the tag's format instead of leaving a blank paragraph before the text.
			bool isPrimary = true;
			while (text != null)
			{
				ParaFormatting newParaFormat = CreateParaFormat(para.Formatting, ref text);
				if (isPrimary && _paragraphs.Count == 1 && _paragraphs[0].IsEmpty())
				{
					para = _paragraphs[0];
					para.SetParaFormat(newParaFormat);
				}
				else
				{
					TextPosition newPos = para.EndPositionOf();
					TextFormatting textFormat = para.TextFormatAt(newPos);
					SpeechStyle speechStyle = para.SpeechStyleAt(newPos);
					// Each new paragraph starts with the text format and speech style in force at
					// the end of the previous one and is inserted right after it.
					para = new Paragraph(this, _maxWidth, newParaFormat, textFormat, speechStyle);
					_paragraphs.Insert(++paraIdx, para);
				}
				isPrimary = false;
				initChunk = ConsumeUpToPara(ref text);
				if (initChunk != null)
				{
					pos2 = para.InsertText(initChunk, null);
					para.EmbedPositionMarker(pos2, "PositionMarker");
					para.WrapFrom(0);
					pos2 = para.ExtractPositionMarker("PositionMarker");
				}
				else
				{
					// A tag with no text after it leaves the caret at the start of the new, empty
					// paragraph.
					pos2 = new TextPosition(this, paraIdx, 0, 0, 0);
				}
			}
			return pos2;
		}

		/// <summary>
		/// Turns line endings into paragraph tags; in single-line mode it then deletes every tag
		/// that begins with {:p, including the ones it has just made.
		/// </summary>
		private string PreprocessInputText(string text, bool noWrap)
		{
			if (text == null)
				return null;

			string temp1 = text.Replace("\r", "");
			string temp2 = temp1.Replace("\n", @"{:p}");
			if (noWrap)
				temp2 = Regex.Replace(temp2, @"{:p.*?}", "");
			return temp2;
		}

		/// <summary>
		/// Inserts one chunk at pos (the end when null) and rewraps from pos's line; throws when
		/// pos names no paragraph.
		/// </summary>
		private TextPosition InsertChunk(ContentChunk chunk, TextPosition pos)
		{
			if (pos == null)
				pos = EndPositionOf();

			Paragraph para = NthParagraph(pos.ParaIdx);
			if (para == null)
				throw new ArgumentException("Bad insertion position in TextContent.InsertChunk");

			TextPosition newPos = para.InsertChunk(chunk, pos);
			para.EmbedPositionMarker(newPos, "PositionMarker");
			para.WrapFrom(pos.LineIdx);
			return para.ExtractPositionMarker("PositionMarker");
		}

		/// <summary>
		/// Takes the current markup with offsetFromBase set, so its formatting is written against
		/// the old base, then clears the content, applies the new base and re-inserts the markup at
		/// the start.
		/// </summary>
		public void ResetBaseTextFormatting(TextFormatting newBaseTF)
		{
			string oldMarkup = GetMarkUpMinusBaseStyle();
			Clear();
			_baseTextFormat = newBaseTF;
			SetTextFormat(newBaseTF);
			if (oldMarkup != null)
			{
				bool twoWrapped;
				InsertText(oldMarkup, this.StartPositionOf(), out twoWrapped);
			}
		}

		public TextPosition InsertSymButton(string label, SymbolReference symbolRef, int height, TextPosition pos, string soundFile, string speechText)
		{
			float prevWd;
			bool needChecking = PreChangeSymbolateCheck(out prevWd);
			TextPosition result = DoInsertSymButton(label, symbolRef, height, pos, soundFile, speechText);
			if (needChecking)
			{
				bool dummy;
				result = PostChangeSymbolateCheck(prevWd, result, out dummy);
			}
			return result;
		}

		/// <summary>
		/// Symbol height comes from a symbolatable owner, otherwise -1. When symbols are disallowed
		/// the label goes through InsertText, which runs the symbolate width check a second time.
		/// </summary>
		private TextPosition DoInsertSymButton(string label, SymbolReference symbolRef, int height, TextPosition pos, string soundFile, string speechText)
		{
			if (DontAllowSymbols)
			{ 
				bool wrap;
				return InsertText(label, pos, out wrap);
			}

			IAtomSymbolatable symbolatable = Owner as IAtomSymbolatable;
			int hgt = symbolatable == null ? -1 : symbolatable.SymbolateHgt;

			SymButtonChunk sc = new SymButtonChunk(null, TextFormatAt(pos), SpeechStyleAt(pos), label, symbolRef, soundFile, speechText, hgt);
			return InsertChunk(sc, pos);
		}

		public TextPosition InsertInlineImage(SymbolReference symRef, int wd, int hgt, TextPosition pos)
		{
			ImageChunk ic = new ImageChunk(null, TextFormatAt(pos), SpeechStyleAt(pos), symRef, wd, hgt);
			return InsertChunk(ic, pos);
		}

		public TextPosition InsertInlineAtom(Atom atom, TextPosition pos)
		{
			AtomChunk c = new AtomChunk(null, TextFormatAt(pos), SpeechStyleAt(pos), atom, Owner);
			return InsertChunk(c, pos);
		}

		/// <summary>
		/// Refuses images wider than two thirds of MaxWidth; otherwise floats the image at x,y and
		/// rewraps from the paragraph holding the line at y through the last paragraph.
		/// </summary>
		public bool InsertWraparoundImage(SymbolReference symRef, int x, int y, int wd, int hgt)
		{
			if (TooWideForWraparound(wd))
				return false;

			ImageChunk ic = new ImageChunk(null, null, null, symRef, wd, hgt);
			AddWraparoundChunk(ic, x, y);
			TextLine tl = LineFromGlobalY(y);
			if (tl != null && tl.OwningParagraph != null)
				WrapParasFrom(tl.OwningParagraph);
			return true;
		}

		/// <summary>
		/// Moves an inline chunk out of its line into a wraparound chunk flush with the right edge
		/// at that line's y, then rewraps from its paragraph onward; e.g. a 60-wide chunk in a
		/// 300-wide box sits at x 240. Returns false when it is too wide or not in a paragraph.
		/// </summary>
		public bool ConvertChunkToWraparound(ContentChunk chunk)
		{
			if (TooWideForWraparound(chunk.GetWidth()))
				return false;

			TextLine orgLine = chunk.OwningLine;
			if (orgLine == null || orgLine.OwningParagraph == null)
				return false;

			float y = GlobalYOfLine(orgLine);

			AddWraparoundChunk(chunk, _maxWidth - chunk.GetWidth(), y);
			orgLine.Chunks.Remove(chunk);
			WrapParasFrom(orgLine.OwningParagraph);
			return true;
		}

		private void WrapParasFrom(Paragraph para)
		{
			int paraIdx = _paragraphs.IndexOf(para);
			if (paraIdx < 0)
				return;

			for (int i = paraIdx; i < _paragraphs.Count; i++)
			{
				_paragraphs[i].WrapFrom(0);
			}
		}

		/// <summary>
		/// Starts at the vertical-justification offset, adds full line heights and returns the
		/// first line whose bottom reaches y. Past the end it returns the last line, and with no
		/// lines null.
		/// </summary>
		private TextLine LineFromGlobalY(float y)
		{
			float runningY = GetTopYOffset();
			TextLine line = GetFirstLine();
			TextLine prevLine = line;
			while (line != null)
			{
				float htWithLeading = FullLineHeight(line);
				if (runningY + htWithLeading >= y)
					break;
				prevLine = line;
				line = NextLine(line);
				runningY += htWithLeading;
			}
			if (line == null)
				line = prevLine;

			return line;
		}

		/// <summary>
		/// Sum of the full heights of the lines before the given one, plus the top offset; for a
		/// line that is never found, the walk ends with the total height of all lines.
		/// </summary>
		private float GlobalYOfLine(TextLine line)
		{
			float runningY = GetTopYOffset();
			for (	TextLine curr = GetFirstLine();
					curr != line;
					curr = NextLine(curr))
			{
				if (curr == null)
					break;

				runningY += FullLineHeight(curr);
			}
			return runningY;
		}

		public float AllowableLineWidth(TextLine line)
		{
			float x;
			return AllowableLineWidth(line, out x);
		}

		/// <summary>
		/// Width available to a line, and the x where it starts. If the line's vertical span
		/// overlaps a wraparound chunk, text takes the wider side: more room on the left gives x 0
		/// and the chunk's X minus 3, otherwise it starts 3 past the chunk's right edge; e.g. a
		/// chunk at 200..260 in a 300 box leaves 197 on the left. Only the first overlapping chunk
		/// counts. Without an overlap, the indentation is taken off the paragraph width.
		/// </summary>
		public float AllowableLineWidth(TextLine line, out float x)
		{
			if (_wraparoundChunks != null)
			{
				float top = GlobalYOfLine(line);
				float bottom = top + line.GetHeight();
				foreach (WraparoundChunk wc in _wraparoundChunks)
				{
					if (top <= wc.Bottom && bottom >= wc.Y)
					{
						if (wc.X > (_maxWidth - wc.Right))
						{
							x = 0;
							return wc.X - WraparoundMargin;
						}
						else
						{
							x = (float)(wc.Right + WraparoundMargin);
							return _maxWidth - x;
						}
					}
				}
			}
			x = line.OwningParagraph.Formatting.Indentation;
			return line.OwningParagraph.MaxWidth - line.OwningParagraph.Formatting.Indentation;
		}

		/// <summary>
		/// E.g. with MaxWidth 300, anything wider than 200 is too wide.
		/// </summary>
		public bool TooWideForWraparound(float wd)
		{
			return wd > 2 * (_maxWidth / 3);
		}

		private void AddWraparoundChunk(ContentChunk chunk, float x, float y)
		{
			if (_wraparoundChunks == null)
				_wraparoundChunks = new List<WraparoundChunk>();

			_wraparoundChunks.Add(new WraparoundChunk(chunk, x, y));
		}

		/// <summary>
		/// Deletes between two positions and reports whether lines rewrapped. startLine is the
		/// caller's top visible line; if it was deleted, or the resymbolate check changed the
		/// layout, it is replaced by the line at the returned position.
		/// </summary>
		public TextPosition DeleteText(TextPosition ipos1, TextPosition ipos2, ref TextLine startLine, out bool wrapped)
		{
			float prevWd;
			bool needChecking = PreChangeSymbolateCheck(out prevWd);
			TextPosition result = DoDeleteText(ipos1, ipos2, out wrapped, ref startLine);
			if (needChecking)
			{
				bool wrappped;
				result = PostChangeSymbolateCheck(prevWd, result, out wrappped);
				if (wrappped)
				{
					wrapped = true;
					startLine = LineFromPosition(result);
				}
			}
			return result;
		}

		/// <summary>
		/// Order matters: speech-style runs that start in the range are cleared before the text
		/// goes, and the deletion point is kept as a character offset within the first paragraph,
		/// because index-based positions no longer match once lines are deleted and joined.
		/// </summary>
		private TextPosition DoDeleteText(TextPosition ipos1, TextPosition ipos2, out bool wrapped, ref TextLine startLine)
		{
			wrapped = false;

			TextPosition pos1, pos2;
			if (!AdjustRange(ipos1, ipos2, out pos1, out pos2))
				return null;

			ClearSpeechStylesInRange(pos1, pos2);

			bool deletedStart = false;
			// Only a range that overlaps the top visible line can remove it, so the later IndexOf
			// check runs only in that case.
			bool checkForDeletedStart = (pos1 <= startLine.EndPositionOf()) && (pos2 >= startLine.StartPositionOf());

			Paragraph para1 = NthParagraph(pos1.ParaIdx);
			if (para1 == null)
				throw new ArgumentException("Bad text position in TextContent.DeleteText");

			int charOffset = para1.CharOffsetOf(pos1);
			if (pos1.ParaIdx == pos2.ParaIdx)
			{
				ContentChunk pos2Chunk = ChunkFromPosition(pos2);
				// Deleting the end-of-paragraph marker merges in the next paragraph; in
				// single-line mode the range is shortened by one so the final marker survives.
				bool isEndPara = pos2Chunk is EndOfParaChunk;
				if (isEndPara && this.NoWrap)
				{
					// Keep this last character!
					isEndPara = false;
					pos2 = PrevPosition(pos2);
				}
				// Format and speech style are captured before the delete so a re-created end
				// marker gets the style of the one that was removed.
				TextFormatting format = pos2Chunk.TextFormat;
				SpeechStyle spStyle = pos2Chunk.TheSpeechStyle;
				para1.DeleteText(pos1, pos2);

				// If we deleted an end of para, we need to append an end of para chunk to the end of this para
				if (isEndPara)
				{
					ReappendEndPara(pos1, para1, format, spStyle);
					wrapped = true;
				}
				else
				{
					int wrapLine = pos1.LineIdx == 0 ? pos1.LineIdx : pos1.LineIdx - 1;
					wrapped = para1.WrapFrom(wrapLine);
				}
				if (checkForDeletedStart)
					deletedStart = para1.Lines.IndexOf(startLine) < 0;
			}
			else
			{
				wrapped = true;
				Paragraph para2 = NthParagraph(pos2.ParaIdx);
				if (para2 == null)
					throw new ArgumentException("Bad text position in TextContent.DeleteText");

				// Across paragraphs: the first paragraph loses everything from pos1, the whole
				// paragraphs between are removed, the last loses everything up to pos2, and the
				// two remainders are joined.
				para1.DeleteText(pos1, null);

				ContentChunk pos2Chunk = ChunkFromPosition(pos2);
				bool isEndPara = pos2Chunk is EndOfParaChunk;
				TextFormatting format = pos2Chunk.TextFormat;
				SpeechStyle spStyle = pos2Chunk.TheSpeechStyle;

				// Delete intermediate paragraphs
				if (pos2.ParaIdx > pos1.ParaIdx + 1)
					_paragraphs.RemoveRange(pos1.ParaIdx + 1, pos2.ParaIdx - (pos1.ParaIdx + 1));

				para2.DeleteText(null, pos2);
				JoinParagraphs(para1, para2, format, spStyle);

				// If pos2 sat on the end marker, that marker was deleted too, so ReappendEndPara
				// joins the following paragraph or restores a marker at the end.
				if (isEndPara)
					ReappendEndPara(pos1, para1, format, spStyle);

				if (checkForDeletedStart)
					deletedStart = para1.Lines.IndexOf(startLine) < 0;
			}

			// Rebuilt from the saved character offset, because the old indexes do not fit the
			// joined and rewrapped lines.
			TextPosition pos = para1.PositionFromOffset(charOffset);

			if (deletedStart)
			{
				TextLine tempLine = LineFromPosition(pos);
				if (tempLine != startLine)
				{
					startLine = tempLine;
					wrapped = true;
				}
			}

			return pos;
		}

		/// <summary>
		/// For each speech-style chunk from pos1 up to the chunk that reaches pos2, clears that
		/// style from the run of following chunks that carry it, so the text after a deleted style
		/// chunk no longer has its style.
		/// </summary>
		private void ClearSpeechStylesInRange(TextPosition pos1, TextPosition pos2)
		{
			for (ContentChunk chunk = ChunkFromPosition(pos1); chunk != null; chunk = NextChunk(chunk))
			{
				SpeechStyleChunk ssc = chunk as SpeechStyleChunk;
				if (ssc != null)
					ResetSpeechStyleRun(NextChunk(chunk), ((SpeechStyleChunk)chunk).TheSpeechStyle, null);

				if (ChunkEndsAtOrAfter(chunk, pos2))
					break;
			}
		}

		public void ResetSpeechStyles(ContentChunk chunk, SpeechStyle oldStyle, SpeechStyle newStyle)
		{
			ContentChunk origChunk = chunk;
			while (chunk != null && chunk.TheSpeechStyle == oldStyle)
			{
				chunk.TheSpeechStyle = newStyle;
				chunk = NextChunk(chunk);
			}
			if (origChunk != null && origChunk.OwningLine != null && origChunk.OwningLine.OwningParagraph != null)
				origChunk.OwningLine.OwningParagraph.WrapFrom(0);
		}

		// Same as ResetSpeechStyle, but doesn't wrap (for use mid-loop)
		private void ResetSpeechStyleRun(ContentChunk chunk, SpeechStyle oldStyle, SpeechStyle newStyle)
		{
			while (chunk != null && chunk.TheSpeechStyle == oldStyle)
			{
				chunk.TheSpeechStyle = newStyle;
				chunk = NextChunk(chunk);
			}
		}

		/// <summary>
		/// Builds the position at the chunk's last index and compares it with pos2;
		/// ClearSpeechStylesInRange stops once this reaches the range end.
		/// </summary>
		private bool ChunkEndsAtOrAfter(ContentChunk chunk, TextPosition pos2)
		{
			int idxOfLastChar = chunk.LastIndex();
			TextPosition posAfterChunk = new TextPosition(chunk, idxOfLastChar);
			return posAfterChunk >= pos2;
		}

		/// <summary>
		/// If a paragraph follows, it is joined on instead and brings its own end marker; only for
		/// the last paragraph is a new marker appended to its final line.
		/// </summary>
		private void ReappendEndPara(TextPosition pos1, Paragraph para1, TextFormatting format, SpeechStyle style)
		{
			if (pos1.ParaIdx < _paragraphs.Count - 1)
			{
				JoinParagraphs(para1, _paragraphs[pos1.ParaIdx + 1], format, style);
				return;
			}

			if (para1.Lines.Count > 0)
				para1.Lines[para1.Lines.Count - 1].AppendEndOfPara(format, style);
		}

		/// <summary>
		/// A null start becomes the content start and a null end the content end; new TextPosition
		/// objects are built so the caller's positions are not changed. Fails when either position
		/// does not pass ValidatePosition, and otherwise swaps the pair into document order.
		/// </summary>
		private bool AdjustRange(TextPosition ipos1, TextPosition ipos2, out TextPosition pos1, out TextPosition pos2)
		{
			if (ipos1 == null)
				pos1 = StartPositionOf();
			else
				pos1 = new TextPosition(ipos1);

			if (ipos2 == null)
				pos2 = EndPositionOf();
			else
				pos2 = new TextPosition(ipos2);

			if (!ValidatePosition(pos1) || !ValidatePosition(pos2))
				return false;

			OrderPositions(ref pos1, ref pos2);
			return true;
		}

		/// <summary>
		/// The font comes from SystemFontManager, keyed by the format at pos (the start when null),
		/// rather than from a Font stored in the content.
		/// </summary>
		public Font GetFont(TextPosition pos)
		{
			if (pos == null)
				pos = StartPositionOf();

			TextFormatting tf = TextFormatAt(pos);
			return SystemFontManager.GetFont(tf.FontDescr.Name, tf.FontDescr.PtSize, tf.FontDescr.Style);
		}

		/// <summary>
		/// Takes the format at p1, overwrites its font name, size and style and applies it to the
		/// range; null ends default to the content's ends.
		/// </summary>
		public void SetFont(Font font, TextPosition p1, TextPosition p2)
		{
			if (font == null)
				return;
			if (p1 == null) p1 = StartPositionOf();
			if (p2 == null) p2 = EndPositionOf();
			TextFormatting tf = TextFormatAt(p1);
			tf.FontDescr.Name = font.Name;
			tf.FontDescr.PtSize = font.Size;
			tf.FontDescr.Style = font.Style;
			SetTextFormat(p1,p2,tf);
		}

		public void SetTextFormat(TextFormatting tf)
		{
			SetTextFormat(StartPositionOf(), EndPositionOf(), tf);
		}

		/// <summary>
		/// A range inside one paragraph is formatted and rewrapped from pos1's line. Otherwise the
		/// first paragraph is done from pos1 on, each middle paragraph whole and the last up to
		/// pos2, each rewrapped in turn. SetSpeechStyle and ChangeTextFormatting follow the same
		/// pattern.
		/// </summary>
		internal void SetTextFormat(TextPosition ipos1, TextPosition ipos2, TextFormatting format)
		{
			TextPosition pos1, pos2;
			if (!AdjustRange(ipos1, ipos2, out pos1, out pos2))
				return;
			Paragraph para1 = NthParagraph(pos1.ParaIdx);

			if (pos1.ParaIdx == pos2.ParaIdx)
			{
				para1.SetTextFormat(pos1, pos2, format);
				para1.WrapFrom(pos1.LineIdx);
				return;
			}
			Paragraph para2 = NthParagraph(pos2.ParaIdx);

			para1.SetTextFormat(pos1, null, format);
			para1.WrapFrom(pos1.LineIdx);

			for (int iPara = (pos1.ParaIdx + 1); iPara < pos2.ParaIdx; iPara++)
			{
				Paragraph p = _paragraphs[iPara];
				p.SetTextFormat(null, null, format);
				p.WrapFrom(0);
			}

			para2.SetTextFormat(null, pos2, format);
			para2.WrapFrom(0);
		}

		internal void SetSpeechStyle(TextPosition ipos1, TextPosition ipos2, SpeechStyle style)
		{
			if (!AdjustRange(ipos1, ipos2, out TextPosition pos1, out TextPosition pos2))
				return;

			Paragraph para1 = NthParagraph(pos1.ParaIdx);

			if (pos1.ParaIdx == pos2.ParaIdx)
			{
				para1.SetSpeechStyle(pos1, pos2, style);
				para1.WrapFrom(pos1.LineIdx);
				return;
			}
			Paragraph para2 = NthParagraph(pos2.ParaIdx);

			para1.SetSpeechStyle(pos1, null, style);
			para1.WrapFrom(pos1.LineIdx);

			for (int iPara = (pos1.ParaIdx + 1); iPara < pos2.ParaIdx; iPara++)
			{
				Paragraph p = _paragraphs[iPara];
				p.SetSpeechStyle(null, null, style);
				p.WrapFrom(0);
			}

			para2.SetSpeechStyle(null, pos2, style);
			para2.WrapFrom(0);
		}

		/// <summary>
		/// changeType selects which of face, sz, style and clr the paragraph applies; the
		/// one-purpose helpers below pass filler values for the others.
		/// </summary>
		public void ChangeTextFormatting(TextPosition ipos1, TextPosition ipos2, TextFormatChange changeType, string face, float sz, FontStyle style, Color clr)
		{
			if (!AdjustRange(ipos1, ipos2, out TextPosition pos1, out TextPosition pos2))
				return;

			Paragraph para1 = NthParagraph(pos1.ParaIdx);

			if (pos1.ParaIdx == pos2.ParaIdx)
			{
				para1.ChangeTextFormatting(pos1, pos2, changeType, face, sz, style, clr);
				para1.WrapFrom(pos1.LineIdx);
				return;
			}
			Paragraph para2 = NthParagraph(pos2.ParaIdx);

			para1.ChangeTextFormatting(pos1, null, changeType, face, sz, style, clr);
			para1.WrapFrom(pos1.LineIdx);

			for (int iPara = (pos1.ParaIdx + 1); iPara < pos2.ParaIdx; iPara++)
			{
				Paragraph p = _paragraphs[iPara];
				p.ChangeTextFormatting(null, null, changeType, face, sz, style, clr);
				p.WrapFrom(0);
			}

			para2.ChangeTextFormatting(null, pos2, changeType, face, sz, style, clr);
			para2.WrapFrom(0);
		}

		public void ChangeFontSize(TextPosition p1, TextPosition p2, double amount)
		{
			ChangeTextFormatting(p1, p2, TextFormatChange.ChangeSize, null, (float)amount, FontStyle.Regular, Color.Black);
		}

		public void SetFontSize(TextPosition p1, TextPosition p2, double sz)
		{
			ChangeTextFormatting(p1, p2, TextFormatChange.SetSize, null, (float)sz, FontStyle.Regular, Color.Black);
		}

		public void AddFontStyle(TextPosition p1, TextPosition p2, FontStyle style)
		{
			ChangeTextFormatting(p1, p2, TextFormatChange.AddStyle, null, 0, style, Color.Black);
		}

		public void RemoveFontStyle(TextPosition p1, TextPosition p2, FontStyle style)
		{
			ChangeTextFormatting(p1, p2, TextFormatChange.RemoveStyle, null, 0, style, Color.Black);
		}

		public void SetFontFace(TextPosition p1, TextPosition p2, string face)
		{
			ChangeTextFormatting(p1, p2, TextFormatChange.SetFace, face, 0, FontStyle.Regular, Color.Black);
		}

		public void ChangeTextColor(TextPosition p1, TextPosition p2, Color clr)
		{
			ChangeTextFormatting(p1, p2, TextFormatChange.SetColor, null, 0, FontStyle.Regular, clr);
		}

		/// <summary>
		/// Applies format to every paragraph from pos1's through pos2's, inclusive.
		/// </summary>
		public void SetParaFormat(TextPosition ipos1, TextPosition ipos2, ParaFormatting format)
		{
			if (!AdjustRange(ipos1, ipos2, out TextPosition pos1, out TextPosition pos2))
				return;

			for (int iPara = pos1.ParaIdx; iPara <= pos2.ParaIdx; iPara++)
			{
				_paragraphs[iPara].SetParaFormat(format);
				_paragraphs[iPara].WrapFrom(0); // This wrap is needed to recreate bullets
			}
		}

		/// <summary>
		/// Each paragraph gets a new ParaFormatting built from its own format with only the line
		/// leading changed, so its other settings stay as they were; no rewrap runs here.
		/// </summary>
		public void SetLineLeading(TextPosition ipos1, TextPosition ipos2, int leading)
		{
			if (!AdjustRange(ipos1, ipos2, out TextPosition pos1, out TextPosition pos2))
				return;

			for (int iPara = pos1.ParaIdx; iPara <= pos2.ParaIdx; iPara++)
			{
				ParaFormatting newFormat = new ParaFormatting(_paragraphs[iPara].Formatting);
				newFormat.LineLeading = leading;
				_paragraphs[iPara].SetParaFormat(newFormat);
			}
		}

		/// <summary>
		/// Same as SetLineLeading, but for the space after each paragraph.
		/// </summary>
		public void SetParaLeading(TextPosition ipos1, TextPosition ipos2, int leading)
		{
			if (!AdjustRange(ipos1, ipos2, out TextPosition pos1, out TextPosition pos2))
				return;

			for (int iPara = pos1.ParaIdx; iPara <= pos2.ParaIdx; iPara++)
			{
				ParaFormatting newFormat = new ParaFormatting(_paragraphs[iPara].Formatting);
				newFormat.ParaLeading = leading;
				_paragraphs[iPara].SetParaFormat(newFormat);
			}
		}

		/// <summary>
		/// wrapped is true if any paragraph in the range reports a rewrap.
		/// </summary>
		public void SetBullet(TextPosition ipos1, TextPosition ipos2, bool doBullet, char bulletChar, out bool wrapped)
		{
			wrapped = false;
			if (!AdjustRange(ipos1, ipos2, out TextPosition pos1, out TextPosition pos2))
				return;

			for (int iPara = pos1.ParaIdx; iPara <= pos2.ParaIdx; iPara++)
			{
				_paragraphs[iPara].SetBullet(doBullet, bulletChar, out bool wrap);
				if (wrap)
					wrapped = true;
			}
		}

		/// <summary>
		/// delta is handed to each paragraph; wrapped is true if any of them reports a rewrap.
		/// </summary>
		public void ChangeIndent(TextPosition ipos1, TextPosition ipos2, int delta, out bool wrapped)
		{
			wrapped = false;
			if (!AdjustRange(ipos1, ipos2, out TextPosition pos1, out TextPosition pos2))
				return;

			for (int iPara = pos1.ParaIdx; iPara <= pos2.ParaIdx; iPara++)
			{
				bool wrap = _paragraphs[iPara].ChangeIndent(delta);
				if (wrap)
					wrapped = true;
			}
		}

		// Lets you set the horiz just for a run at once instead of going through
		// all the line wrapping machinery...good for preview Safezone
		public void SetHorzJust(TextPosition p1, TextPosition p2, HorizontalJust just)
		{
			// Unlike the other range methods it neither validates nor orders p1 and p2, so both
			// must be non-null and p1 must not come after p2.
			for (int iPara = p1.ParaIdx; iPara <= p2.ParaIdx; iPara++)
			{
				Paragraph p = NthParagraph(iPara);
				if (p != null)
					p.Formatting.HorzJust = just;
			}
		}
		#endregion

		#region Modeless methods
		/// <summary>
		/// This lookup and the three after it throw ArgumentException for a paragraph index out of
		/// range rather than returning a default.
		/// </summary>
		public char CharacterAt(TextPosition pos)
		{
			Paragraph para = NthParagraph(pos.ParaIdx);
			if (para == null)
				throw new ArgumentException("Bad text position in TextContent.CharacterAt");

			return para.CharacterAt(pos);
		}

		public TextFormatting TextFormatAt(TextPosition pos)
		{
			Paragraph para = NthParagraph(pos.ParaIdx);
			if (para == null)
				throw new ArgumentException("Bad text position in TextContent.TextFormatAt");

			return para.TextFormatAt(pos);
		}

		public SpeechStyle SpeechStyleAt(TextPosition pos)
		{
			Paragraph para = NthParagraph(pos.ParaIdx);
			if (para == null)
				throw new ArgumentException("Bad text position in TextContent.SpeechStyleAt");

			return para.SpeechStyleAt(pos);
		}

		public ParaFormatting ParaFormatAt(TextPosition pos)
		{
			Paragraph para = NthParagraph(pos.ParaIdx);
			if (para == null)
				throw new ArgumentException("Bad text position in TextContent.ParaFormatAt");

			return para.Formatting;
		}

		/// <summary>
		/// Whole-content markup with formatting, code and speech, written relative to
		/// _baseTextFormat.
		/// </summary>
		public string GetMarkUpMinusBaseStyle()
		{
			return GetTextHelper(StartPositionOf(),
				EndPositionOf(),
				GetTextType.DocumentMarkup,
				true,
				true,
				true,
				true);
		}

		public string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			return GetText(null, null, type, includeFormatting, includeCode, includeSpeech);
		}

		public string GetText(TextPosition ipos1, TextPosition ipos2)
		{
			return GetText(ipos1, ipos2, GetTextType.Plain, false, false, false);
		}

		public string GetText(TextPosition ipos1, TextPosition ipos2, GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			if (!AdjustRange(ipos1, ipos2, out TextPosition pos1, out TextPosition pos2))
				return null;

			return GetTextHelper(pos1, pos2, type, includeFormatting, includeCode, includeSpeech, false);
		}

		public string GetSpeakingText(TextPosition ipos1, TextPosition ipos2)
		{
			return GetText(ipos1, ipos2, GetTextType.Speaking, false, false, true);
		}

		/// <summary>
		/// Searches from startSearch (content start when null) to endSearch (one position before
		/// the end when null), paragraph by paragraph, and returns the first match. The search text
		/// is lowercased up front when case does not matter, and Paragraph.Find also gets
		/// bMatchCase.
		/// </summary>
		public bool Find(string text, bool bMatchCase, TextPosition startSearch, TextPosition endSearch, out TextPosition startMatch, out TextPosition endMatch)
		{
			startMatch = endMatch = null;

			if (text == null || text.Length == 0)
				return false;

			TextPosition s1;
			if (startSearch == null)
				s1 = new TextPosition(StartPositionOf());
			else
				s1 = new TextPosition(startSearch);

			TextPosition s2;
			if (endSearch == null)
			{
				s2 = new TextPosition(EndPositionOf());
				s2 = PrevPosition(s2);
			}
			else
				s2 = endSearch;

			Paragraph para1 = NthParagraph(s1.ParaIdx);
			if (para1 == null)
				return false;

			string textToFind = bMatchCase ? text : text.ToLower();

			if (s1.ParaIdx == s2.ParaIdx)
				return para1.Find(textToFind, bMatchCase, s1, s2, out startMatch, out endMatch);

			Paragraph para2 = NthParagraph(s2.ParaIdx);
			if (para2 == null)
				return false;

			if (para1.Find(textToFind, bMatchCase, s1, null, out startMatch, out endMatch))
				return true;

			for (int iPara = (s1.ParaIdx + 1); iPara < s2.ParaIdx; iPara++)
			{
				Paragraph p = NthParagraph(iPara);
				if (p == null)
					continue;

				if (p.Find(textToFind, bMatchCase, null, null, out startMatch, out endMatch))
					return true;
			}
			return para2.Find(textToFind, bMatchCase, null, s2, out startMatch, out endMatch);
		}
		#endregion Modeless methods

		#region Display methods
		/// <summary>
		/// Draws startLine through endLine (all lines when null) into iBounds shifted down by the
		/// vertical-justification offset: wraparound chunks first, then text, then the resize
		/// frame. _drawingDC is set for the duration so that DC returns dc. Returns the y just
		/// below the last line drawn.
		/// </summary>
		public float Draw(AtomDC dc, RectangleF iBounds, TextLine startLine, TextLine endLine,List<TextHighlightRange> highlights)
		{
			_drawingDC = dc;
			if (startLine == null)
				startLine = this.GetFirstLine();
			if (endLine == null)
				endLine = this.GetLastLine();

			Paragraph startPara = startLine.OwningParagraph;
			Paragraph endPara = endLine.OwningParagraph;

			RectangleF bounds = iBounds;
			float topYOffset = GetTopYOffset();
			bounds.Y += topYOffset;
			bounds.Height -= topYOffset;
			DrawWraparound(dc, startLine, bounds);
			if (startPara == endPara)
			{
				bounds.Y = startPara.Draw(dc, bounds, startLine, endLine,highlights);
				DrawResizeFrame(dc, startLine, _resizingChunk);
			}
			else
			{
				int startParaIdx = _paragraphs.IndexOf(startPara);
				int endParaIdx = _paragraphs.IndexOf(endPara);
				if (startParaIdx >= 0 && endParaIdx >= 0)
				{
					if (endParaIdx < startParaIdx)
					{
						int temp = startParaIdx;
						startParaIdx = endParaIdx;
						endParaIdx = temp;
					}
					bounds.Y = startPara.Draw(dc, bounds, startLine, null,highlights);
					for (int iPara = (startParaIdx + 1); iPara < endParaIdx; iPara++)
					{
						Paragraph p = _paragraphs[iPara];
						bounds.Y = p.Draw(dc, bounds, null, null,highlights);
					}
					bounds.Y = endPara.Draw(dc, bounds, null, endLine,highlights);
					DrawResizeFrame(dc, startLine, _resizingChunk);
				}
			}
			_drawingDC = null;
			return bounds.Y;
		}

		/// <summary>
		/// Draws each wraparound chunk whose vertical span meets the MaxHeight window starting at
		/// startLine, shifted up by startLine's global y so the chunk scrolls with the text.
		/// </summary>
		private void DrawWraparound(AtomDC dc, TextLine startLine, RectangleF bounds)
		{
			if (_wraparoundChunks == null)
				return;

			float offset = GlobalYOfLine(startLine);
			foreach (WraparoundChunk wc in _wraparoundChunks)
			{
				if (wc.Y <= (offset + _maxHeight) && wc.Bottom >= offset)
				{
					wc.Chunk.Draw(dc, wc.X, (wc.Y - offset) + bounds.Y, wc.Width, null);
				}
			}
		}

		/// <summary>
		/// Uses a fixed 5000 by 5000 rectangle at x,y as the bounds.
		/// </summary>
		public void Draw(AtomDC dc, int x, int y, TextLine startLine, TextLine endLine,List<TextHighlightRange> highlights)
		{
			Draw(dc, new Rectangle(x, y, 5000, 5000), startLine, endLine, highlights);
		}
		#endregion Display methods

		#region Public Hit-Testing methods
		/// <summary>
		/// First line of the first paragraph that has a line; null when no paragraph does.
		/// </summary>
		public TextLine GetFirstLine()
		{
			for(int i=0; i<_paragraphs.Count; i++)
			{
				if(_paragraphs[i].GetFirstLine() != null)
				{
					return _paragraphs[i].GetFirstLine();
				}
			}
			return null;
		}

		public TextLine GetLastLine()
		{
			for (int i=_paragraphs.Count-1; i>=0; i--)
			{
				if (_paragraphs[i].GetLastLine() != null)
				{
					return _paragraphs[i].GetLastLine();
				}
			}
			return null;
		}

		/// <summary>
		/// True as soon as any chunk reports CanEvaluate.
		/// </summary>
		public bool HasCode()
		{
			for(int ipara = 0; ipara < _paragraphs.Count; ++ipara)
			{
				Paragraph para = _paragraphs[ipara];
				for(int iline = 0; iline < para.Lines.Count; ++iline)
				{
					TextLine line = para.Lines[iline];
					for(int ichunk = 0; ichunk < line.Chunks.Count; ++ichunk)
					{
						if(line.Chunks[ichunk].CanEvaluate()) return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Evaluates every evaluable chunk, then rewraps each affected paragraph once, from the
		/// first line in it where a chunk was evaluated.
		/// </summary>
		public void ExecuteCode(out bool wrapped)
		{
			wrapped = false;

			for(int ipara = 0; ipara < _paragraphs.Count; ++ipara)
			{
				Paragraph para = _paragraphs[ipara];
				int wrapLine = -1;
				for(int iline = 0; iline < para.Lines.Count; ++iline)
				{
					TextLine line = para.Lines[iline];
					bool chunkChanged = false;
					for(int ichunk = 0; ichunk < line.Chunks.Count; ++ichunk)
					{
						if (line.Chunks[ichunk].CanEvaluate())
						{
							line.Chunks[ichunk].Evaluate();
							chunkChanged = true;
						}
					}
					if (chunkChanged && wrapLine < 0)
						wrapLine = iline;
				}
				if (wrapLine >= 0)
				{
					para.WrapFrom(wrapLine);
					wrapped = true;
				}
			}
		}

		public TextLine GetLastVisibleLine(TextLine topVizLine)
		{
			return GetLastVisibleLine(topVizLine, false);
		}

		/// <summary>
		/// Adds full line heights from topVizLine until the next line would overflow MaxHeight by
		/// more than half a unit, or a page-break paragraph is reached. E.g. MaxHeight 100 with
		/// 30-high lines fits three (90), since a fourth makes 120. With allowPartial and a
		/// following line found, that line is returned instead.
		/// </summary>
		public TextLine GetLastVisibleLine(TextLine topVizLine, bool allowPartial)
		{
			TextLine bottomVizLine = topVizLine;
			float runningHgt = FullLineHeight(bottomVizLine);
			TextLine next = null;
			while (!LineInPageBreak(bottomVizLine) && (next = NextLine(bottomVizLine)) != null)
			{
				float lineHgt = FullLineHeight(next);
				if (runningHgt + lineHgt - _maxHeight > .5)
					break;

				runningHgt += lineHgt;
				bottomVizLine = next;
			}
			if (allowPartial && next != null)
				return next;

			return bottomVizLine;
		}

		private bool LineInPageBreak(TextLine line)
		{
			if (line == null)
				return false;

			return (line.OwningParagraph != null && line.OwningParagraph.IsPageBreak);
		}

		/// <summary>
		/// Walks back from bottomVizLine while the lines still fit in MaxHeight, stopping before a
		/// page-break paragraph, and returns the topmost line that fits.
		/// </summary>
		public TextLine GetFirstVisibleLine(TextLine bottomVizLine)
		{
			TextLine topVizLine = bottomVizLine;

			float runningHgt = FullLineHeight(topVizLine);
			TextLine prev;
			while ((prev = PrevLine(topVizLine)) != null && !LineInPageBreak(prev))
			{
				float lineHgt = FullLineHeight(prev);
				if (runningHgt + lineHgt > _maxHeight)
					break;

				runningHgt += lineHgt;
				topVizLine = prev;
			}
			return topVizLine;
		}

		/// <summary>
		/// Maps a point, measured from the top of startLine's view, to a position: finds the line
		/// whose band holds y, then asks that line for the position at x minus the line's start x.
		/// Below the last line, bClosest uses the last line but returns chunk null to mark the
		/// point as past the end; without bClosest the result is null.
		/// </summary>
		public TextPosition XYToPosition(TextLine startLine, float x, float y, bool bClosest, out ContentChunk chunk, out float offX, out float offY)
		{
			float runningHgt = GetTopYOffset();
			TextLine prevLine = startLine;
			TextLine line = prevLine;
			while (line != null)
			{
				float lineHgt = FullLineHeight(line);
				if (runningHgt + lineHgt > y)
					break;

				prevLine = line;
				line = NextLine(line);
				runningHgt += lineHgt;
			}
			bool pastEnd = line == null;
			offY = y - runningHgt;
			if (line == null)
			{
				if (!bClosest || (line = prevLine) == null)
				{
					chunk = null;
					offX = 0;
					offY = 0;
					return null;
				}
			}

			float startX = line.OwningParagraph.CalculateLineX(line);

			TextPosition pos = line.PosFromX(x - startX, bClosest, out chunk, out offX);
			if (pastEnd)
				chunk = null;
			return pos;
		}

		/// <summary>
		/// Converts y to global coordinates by adding startLine's y and returns the first
		/// wraparound chunk whose rectangle holds the point, edges included.
		/// </summary>
		public ContentChunk XYToWraparoundChunk(TextLine startLine, float x, float y)
		{
			if (_wraparoundChunks == null)
				return null;

			y += GlobalYOfLine(startLine);
			foreach (WraparoundChunk wc in _wraparoundChunks)
			{
				if (y >= wc.Y && y <= wc.Bottom &&
					x >= wc.X && x <= wc.Right)
				{
					return wc.Chunk;
				}
			}

			return null;
		}

		/// <summary>
		/// Extra top space from vertical justification: 0 once the lines fill MaxHeight, otherwise
		/// Center gives half the slack and Bottom all of it; e.g. a box 100 high with 60 of lines
		/// gives 20 centred and 40 at the bottom.
		/// </summary>
		private float GetTopYOffset()
		{
			float totalHgt = 0;
			TextLine line;
			for (line = GetFirstLine(); line != null; line = NextLine(line))
			{
				totalHgt += FullLineHeight(line);
				if (totalHgt >= _maxHeight)
					return 0;
			}

			switch (_vJust)
			{
				case VerticalJust.Center:
					return (_maxHeight - totalHgt) / 2;
				case VerticalJust.Bottom:
					return _maxHeight - totalHgt;
			}
			return 0;
		}

		/// <summary>
		/// Gives the x,y of pos in the view starting at topVizLine, with y at the top of its line.
		/// Returns false with y at the top offset when pos lies before the view, and false with y
		/// below the lines examined when pos is past the bottom; the top line is always examined
		/// even if it is taller than the box.
		/// </summary>
		public bool PositionToXY(TextLine topVizLine, TextPosition pos, out float x, out float y)
		{
			int iLineDisplayed = LineIndexOf(topVizLine);
			int iParaDisplayed = ParagraphIndexOf(topVizLine.OwningParagraph);
			float topYOffset = GetTopYOffset();

			if (iLineDisplayed < 0 || iParaDisplayed < 0 || iParaDisplayed > pos.ParaIdx || (iParaDisplayed == pos.ParaIdx && iLineDisplayed > pos.LineIdx))
			{
				x = 0;
				y = topYOffset;
				return false;
			}

			for (TextLine line = topVizLine; line != null; line = NextLine(line))
			{
				float h = FullLineHeight(line);
				if (topYOffset + h > _maxHeight && line != topVizLine)
					break;

				if (ParagraphIndexOf(line.OwningParagraph) == pos.ParaIdx && LineIndexOf(line) == pos.LineIdx)
				{
					y = topYOffset;
					float paraStartX = line.OwningParagraph.CalculateLineX(line);
					x = line.XFromPos(pos) + paraStartX;
					return true;
				}
				topYOffset += h;
			}

			y = topYOffset;
			x = 0;
			return false;
		}

		/// <summary>
		/// Width of the widest line and the sum of full line heights, leading included.
		/// </summary>
		internal void GetFullExtent(out float wd, out float hgt)
		{
			wd = hgt = 0;
			TextLine line;
			for (line = GetFirstLine(); line != null; line = NextLine(line))
			{
				float lineWd = line.GetWidth();
				if (lineWd > wd)
					wd = lineWd;
				hgt += FullLineHeight(line);
			}
		}

		private int ParagraphIndexOf(Paragraph para)
		{
			return Paragraphs.IndexOf(para);
		}

		/// <summary>
		/// A null line counts as index 0.
		/// </summary>
		private static int LineIndexOf(TextLine line)
		{
			if (line == null)
				return 0;

			return line.OwningParagraph.Lines.IndexOf(line);
		}

		public bool IsPositionVisible(TextLine startLine, TextPosition pos)
		{
			return PositionToXY(startLine, pos, out float x, out float y);
		}

		/// <summary>
		/// Returns the top line that brings pos into view: startLine if pos is already visible,
		/// pos's own line if pos is below the view, otherwise the highest top line that still shows
		/// pos at the bottom. With no startLine it scrolls so pos's line sits at the bottom.
		/// </summary>
		public TextLine MakePositionVisible(TextLine startLine, TextPosition pos)
		{
			if (startLine == null)
			{
				Paragraph para = NthParagraph(pos.ParaIdx);
				return GetFirstVisibleLine(para.NthLine(pos.LineIdx));
			}

			TextPositionVisibility visibility = GetTextPositionVisibility(startLine, pos);
			if (visibility == TextPositionVisibility.Visible)
				return startLine;

			Paragraph p = NthParagraph(pos.ParaIdx);
			TextLine line = p.NthLine(pos.LineIdx);
			if (visibility == TextPositionVisibility.AfterDisplay)
				return line;

			return GetFirstVisibleLine(line);
		}

		/// <summary>
		/// BeforeDisplay when pos's line comes before startLine, Visible when it is reached while
		/// the running height stays within MaxHeight, otherwise AfterDisplay.
		/// </summary>
		public TextPositionVisibility GetTextPositionVisibility(TextLine startLine, TextPosition pos)
		{
			Paragraph p = NthParagraph(pos.ParaIdx);
			if (p == null || p.NthLine(pos.LineIdx) == null)
				return TextPositionVisibility.AfterDisplay;	// Kind of a lie

			int iLineDisplayed = LineIndexOf(startLine);
			int iParaDisplayed = ParagraphIndexOf(startLine.OwningParagraph);

			if (iLineDisplayed < 0 || iParaDisplayed < 0 || iParaDisplayed > pos.ParaIdx || (iParaDisplayed == pos.ParaIdx && iLineDisplayed > pos.LineIdx))
				return TextPositionVisibility.BeforeDisplay;

			TextLine line = startLine;
			float runningHgt = 0;
			while (line != null)
			{
				runningHgt += FullLineHeight(line);
				if (runningHgt > _maxHeight)
					break;

				if (ParagraphIndexOf(line.OwningParagraph) == pos.ParaIdx && LineIndexOf(line) == pos.LineIdx)
					return TextPositionVisibility.Visible;

				line = NextLine(line);
			}

			return TextPositionVisibility.AfterDisplay;
		}

		/// <summary>
		/// Throws when pos's paragraph index is out of range.
		/// </summary>
		public void EmbedPositionMarker(TextPosition pos, string name)
		{
			Paragraph para = NthParagraph(pos.ParaIdx);
			if (para == null)
				throw new ArgumentException("Bad position in TextContent.EmbedPositionMarker");

			para.EmbedPositionMarker(pos, name);
		}

		/// <summary>
		/// Searches the paragraphs in order and returns the first match, or null when no paragraph
		/// holds the marker.
		/// </summary>
		public TextPosition ExtractPositionMarker(string name)
		{
			for (int i = 0; i < _paragraphs.Count; i++)
			{
				TextPosition pos;
				if ((pos = _paragraphs[i].ExtractPositionMarker(name)) != null)
					return pos;
			}

			return null;
		}
		#endregion Public Hit-Testing methods

		#region Display update methods
		/// <summary>
		/// Stores the new box and passes only the width to each paragraph; the height affects
		/// visibility, not wrapping.
		/// </summary>
		public void Resize(float newWd, float newHgt)
		{
			_maxWidth = newWd;
			_maxHeight = newHgt;
			for (int iPara = 0; iPara < _paragraphs.Count; iPara++)
				_paragraphs[iPara].Resize(newWd);
		}

		public void Resymbolate(bool refetchSymbol)
		{
			for (int iPara = 0; iPara < _paragraphs.Count; iPara++)
				_paragraphs[iPara].Resymbolate(refetchSymbol);
		}

		#endregion Display update methods

		#region Information methods
		/// <summary>
		/// With no paragraphs it yields paragraph 0 with line, chunk and offset -1, which
		/// ValidatePosition rejects, while EndPositionOf throws instead.
		/// </summary>
		public TextPosition StartPositionOf()
		{
			if (_paragraphs.Count == 0)
				return new TextPosition(this, 0, -1, -1, -1);

			return _paragraphs[0].StartPositionOf();
		}

		public TextPosition EndPositionOf()
		{
			if (_paragraphs.Count == 0)
				throw new InvalidOperationException("TextContent has no paragraphs");

			Paragraph para = _paragraphs[_paragraphs.Count - 1];
			return para.EndPositionOf();
		}

		/// <summary>
		/// Counts lines across all paragraphs: nStart is startLine's global index and nDisplayed
		/// the count from it through endLine inclusive, e.g. start 3 and end 7 give 5; both missing
		/// or either missing gives 0 displayed.
		/// </summary>
		public void GetLineInfo(TextLine startLine, TextLine endLine, out int nStart, out int nDisplayed, out int nTotal)
		{
			nStart = -1;
			nDisplayed = 0;
			nTotal = 0;

			int iLastLine = -1;

			for (int iPara = 0; iPara < _paragraphs.Count; iPara++)
			{
				Paragraph para = _paragraphs[iPara];
				for (int iLine = 0; iLine < para.Lines.Count; iLine++)
				{
					TextLine line = para.Lines[iLine];
					if (line == startLine)
						nStart = nTotal;
					if (line == endLine)
						iLastLine = nTotal;

					nTotal++;
				}
			}
			if (nStart < 0 || iLastLine < 0)
				nDisplayed = 0;
			else
				nDisplayed = iLastLine + 1 - nStart;
		}

		public int NumberOfLines()
		{
			int lines = 0;
			for (int iPara = 0; iPara < _paragraphs.Count; iPara++)
				lines += _paragraphs[iPara].Lines.Count;
			return lines;
		}

		/// <summary>
		/// Converts a global line index to a line by subtracting each paragraph's line count in
		/// turn; null past the end.
		/// </summary>
		public TextLine NthGlobalLine(int nth)
		{
			for (int iPara = 0; iPara < _paragraphs.Count; iPara++)
			{
				Paragraph para = _paragraphs[iPara];
				if (nth < para.Lines.Count)
					return para.NthLine(nth);

				nth -= para.Lines.Count;
			}
			return null;
		}

		/// <summary>
		/// True when only whitespace separates pos from a sentence-ending character or from its
		/// paragraph's start; e.g. after "Hi. " the next position is a beginning, after "Hi " it is
		/// not.
		/// </summary>
		public bool IsSentenceBeginning(TextPosition iPos)
		{
			TextPosition curPos = new TextPosition(iPos);
			Paragraph curPara = ParagraphFromPosition(curPos);
			if (curPara == null)
				return false;

			TextPosition paraStart = curPara.StartPositionOf();

			while (curPos > paraStart)
			{
				TextPosition prevPos = PrevPosition(curPos);
				if (prevPos == null)
					return true;

				char prevCh = CharacterAt(prevPos);
				if (LWDataManager.IsEndSentenceCharacter(prevCh))
					break;

				if (!Char.IsWhiteSpace(prevCh))
					return false;

				curPos = prevPos;
			}
			return true;
		}

		/// <summary>
		/// The start is pos or the previous sentence start; the end moves forward to just past the
		/// first sentence-ending character, or stops at the content end.
		/// </summary>
		public void SentenceBoundaryFromPosition(TextPosition pos, out TextPosition startSentPos, out TextPosition endSentPos)
		{
			startSentPos = new TextPosition(pos);
			if (!IsSentenceBeginning(startSentPos))
			{
				startSentPos = MoveBackSentence(startSentPos);
				if (startSentPos == null)
					startSentPos = new TextPosition(pos);
			}

			endSentPos = new TextPosition(startSentPos);
			TextPosition lastPos = EndPositionOf();
			while (endSentPos < lastPos)
			{
				char ch = CharacterAt(endSentPos);
				if (LWDataManager.IsEndSentenceCharacter(ch))
				{
					endSentPos = NextPosition(endSentPos);
					break;
				}

				endSentPos = NextPosition(endSentPos);
			}
		}

		public TextPosition MoveBackParagraph(TextPosition pos)
		{
			Paragraph pCurrPara = ParagraphFromPosition(pos);
			TextPosition paraStartPos = pCurrPara.StartPositionOf();

			// If we're anywhere not at the start of a paragraph, we just move to the start of this paragraph. If we're at
			// the start of a paragraph, we skip back to the start of the previous one.
			if (pos != paraStartPos)
				return paraStartPos;

			// There's no previous paragraph
			if (pos.ParaIdx == 0)
				return null;

			pCurrPara = NthParagraph(pos.ParaIdx - 1);
			if (pCurrPara == null)
				return null;

			return pCurrPara.StartPositionOf();
		}

		/// <summary>
		/// Goes to the next paragraph's start, or to the end of the current paragraph when it is
		/// the last.
		/// </summary>
		public TextPosition MoveForwardParagraph(TextPosition pos)
		{
			Paragraph pNextPara = NthParagraph(pos.ParaIdx + 1);
			if (pNextPara != null)
				return pNextPara.StartPositionOf();

			// Move to the end of the last paragraph -- we're already in the last one
			Paragraph pCurrPara = ParagraphFromPosition(pos);
			if (pCurrPara == null)
				return null;

			return pCurrPara.EndPositionOf();
		}

		/// <summary>
		/// Advances to the next sentence-ending character, then past any following characters that
		/// are neither word characters nor embedded objects; null when already at the end.
		/// </summary>
		public TextPosition MoveForwardSentence(TextPosition pos)
		{
			TextPosition forwardPos = new TextPosition(pos);
			TextPosition endPos = EndPositionOf();
			if (forwardPos == endPos)
				return null;
			while (forwardPos != endPos && (!LWDataManager.IsEndSentenceCharacter(CharacterAt(forwardPos))))
			{
				forwardPos = NextPosition(forwardPos);
			}
			// If we find at least one word character or if we get to the end and only have to move
			// past white space, then use that position
			char ch = CharacterAt(forwardPos);
			while (forwardPos != endPos && (!LWDataManager.IsWordCharacter(ch) && !IsEmbeddedObject(ch)))
			{
				forwardPos = NextPosition(forwardPos);
				ch = CharacterAt(forwardPos);
			}
			return forwardPos;
		}

		/// <summary>
		/// At a sentence beginning it first steps back over the previous sentence's terminator, so
		/// the next scan finds the sentence before. It then scans back to the prior terminator and
		/// steps forward to the first word character or embedded object.
		/// </summary>
		public TextPosition MoveBackSentence(TextPosition pos)
		{
			TextPosition backwardPos = new TextPosition(pos);
			TextPosition startPos = StartPositionOf();
			if (backwardPos == startPos)
				return null;
			if (IsSentenceBeginning(backwardPos))
			{
				do
				{
					backwardPos = PrevPosition(backwardPos);
				} while (backwardPos != startPos && (!LWDataManager.IsEndSentenceCharacter(CharacterAt(backwardPos))));
				if (backwardPos == startPos)
					return backwardPos;
			}
			do
			{
				backwardPos = PrevPosition(backwardPos);
			} while (backwardPos != startPos && (!LWDataManager.IsEndSentenceCharacter(CharacterAt(backwardPos))));

			TextPosition endPos = new TextPosition(this.EndPositionOf());
			// If we find at least one word character or if we get to the end and only have to move
			// past white space, then use that position
			char ch = CharacterAt(backwardPos);
			while (backwardPos != endPos && (!LWDataManager.IsWordCharacter(ch) && !IsEmbeddedObject(ch)))
			{
				backwardPos = NextPosition(backwardPos);
				ch = CharacterAt(backwardPos);
			}
			return backwardPos;
		}

		/// <summary>
		/// Skips the rest of the current word (word characters and embedded objects), then the gap
		/// after it, landing on the first position of the next word; null at the end.
		/// </summary>
		public TextPosition MoveForwardWord(TextPosition pos)
		{
			TextPosition forwardPos = new TextPosition(pos);
			TextPosition endPos = this.EndPositionOf();
			if (forwardPos == endPos)
				return null;
			char ch = CharacterAt(forwardPos);
			while (forwardPos != endPos && (LWDataManager.IsWordCharacter(ch) || IsEmbeddedObject(ch)))
			{
				forwardPos = NextPosition(forwardPos);
				ch = CharacterAt(forwardPos);
			}
			while (forwardPos != endPos && (!LWDataManager.IsWordCharacter(ch) && !IsEmbeddedObject(ch)))
			{
				forwardPos = NextPosition(forwardPos);
				ch = CharacterAt(forwardPos);
			}
			return forwardPos;
		}

		/// <summary>
		/// Steps back over non-word characters to the previous word and stops at once on an
		/// embedded object; otherwise it keeps going back to the word's first character, e.g. from
		/// after "one two" it lands on 't'.
		/// </summary>
		public TextPosition MoveBackWord(TextPosition pos)
		{
			TextPosition backwardPos = new TextPosition(pos);
			TextPosition startPos = this.StartPositionOf();
			if (backwardPos == startPos)
				return null;
			char ch;
			do
			{
				backwardPos = PrevPosition(backwardPos);
				ch = CharacterAt(backwardPos);
			} while (backwardPos != startPos && (!LWDataManager.IsWordCharacter(ch) && !IsEmbeddedObject(ch)));

			if (IsEmbeddedObject(ch))
				return backwardPos;

			do
			{
				if (backwardPos == startPos)
					return backwardPos;

				backwardPos = PrevPosition(backwardPos);
			} while (LWDataManager.IsWordCharacter(CharacterAt(backwardPos)));

			return NextPosition(backwardPos);
		}

		/// <summary>
		/// First position at or after pos holding a word character, a symbol button or an inline
		/// atom, or with alsoSlots a slot or slot button; null if none comes before the end.
		/// </summary>
		public TextPosition MoveToStartOfWord(TextPosition pos, bool alsoSlots)
		{
			TextPosition curPos = new TextPosition(pos);
			TextPosition endPos = this.EndPositionOf();
			while (curPos != null && curPos < endPos)
			{
				char ch = CharacterAt(curPos);
				if (LWDataManager.IsWordCharacter(ch) || 
					(IsEmbeddedObject(ch) && ChunkFromPosition(curPos) is SymButtonChunk) ||
					(IsEmbeddedObject(ch) && ChunkFromPosition(curPos) is AtomChunk) ||
					(alsoSlots && IsEmbeddedObject(ch) && (ChunkFromPosition(curPos) is SlotChunk || ChunkFromPosition(curPos) is SlotButtonChunk)))
				{
					return curPos;
				}
				curPos = NextPosition(curPos);
			}
			return null;
		}

		/// <summary>
		/// Walks forward while the next character is a word character and returns the last position
		/// reached; null if the walk reaches the end. With checkPictureSound, a symbol button with
		/// a sound counts as a word by itself.
		/// </summary>
		public TextPosition FindWordEnd(TextPosition pos, bool checkPictureSound)
		{
			if (checkPictureSound)
			{
				SymButtonChunk sbc = this.ChunkFromPosition(pos) as SymButtonChunk;
				if (sbc != null && !String.IsNullOrEmpty(sbc.SoundFile))
					return new TextPosition(sbc, sbc.LastIndex());
			}

			TextPosition curPos = new TextPosition(pos);
			TextPosition endPos = this.EndPositionOf();

			while (curPos < endPos)
			{
				if (!LWDataManager.IsWordCharacter(NextCharacter(curPos)))
					return curPos;

				curPos = NextPosition(curPos);
			}
			return null;
		}

		/// <summary>
		/// From a word character it widens both ways over word characters. From any other character
		/// it searches back to the nearest word and returns that word, or a single embedded object
		/// when symbolOK. Returns false when it reaches the content start without finding either.
		/// </summary>
		public bool FindWordAtPosition(TextPosition pos, bool symbolOK, out TextPosition startWordPos, out TextPosition endWordPos)
		{
			startWordPos = new TextPosition(pos);
			TextPosition startPos = StartPositionOf();
			char here;

			if (!LWDataManager.IsWordCharacter(CharacterAt(startWordPos)))
			{
				do
				{
					if (startWordPos == startPos)
					{
						// We have an empty word consisting of a space at the end of a text block. Return the last position.
						endWordPos = null;
						return false;
					}
					startWordPos = PrevPosition(startWordPos);

					char ch = CharacterAt(startWordPos);
					here = ch;
					if (symbolOK && IsEmbeddedObject(ch))
					{
						endWordPos = startWordPos;
						return true;
					}
				} while (!LWDataManager.IsWordCharacter(here));

				endWordPos = new TextPosition(startWordPos);
				while (startWordPos != startPos && LWDataManager.IsWordCharacter(PrevCharacter(startWordPos)))
				{
					startWordPos = PrevPosition(startWordPos);
				}
				return true;
			}
			while (startWordPos != startPos && LWDataManager.IsWordCharacter(PrevCharacter(startWordPos)))
			{
				startWordPos = PrevPosition(startWordPos);
			}
			endWordPos= new TextPosition(startWordPos);
			while (LWDataManager.IsWordCharacter(NextCharacter(endWordPos)))
			{
				endWordPos = NextPosition(endWordPos);
			}
			return true;
		}

		/// <summary>
		/// Gives '\0' when there is no next position, which IsEmbeddedObject also treats as an
		/// embedded object.
		/// </summary>
		private char NextCharacter(TextPosition pos)
		{
			TextPosition curPos = NextPosition(pos);
			if (curPos == null)
				return '\0';

			return CharacterAt(curPos);
		}
		private char PrevCharacter(TextPosition pos)
		{
			TextPosition curPos = PrevPosition(pos);
			if (curPos == null)
				return '\0';

			return CharacterAt(curPos);
		}

		public bool IsEmbeddedObject(char ch)
		{
			return ch == '\0';
		}

		/// <summary>
		/// Appends para2's lines to para1 and removes para2 from the list. Empty lines are cleared
		/// first and para1's end marker is removed; if para2 is empty, a new end marker with tf and
		/// style takes its place. para1 is then rewrapped from the line where its old end marker
		/// was.
		/// </summary>
		public void JoinParagraphs(Paragraph para1, Paragraph para2, TextFormatting tf, SpeechStyle style)
		{
			ClearBlankLines(para1);
			ClearBlankLines(para2);
			#region Remove the end paragraph marker
			TextPosition pos1 = para1.EndPositionOf();

			// Remove the end paragraph marker
			if (pos1 == null)
			{
				if (para1.Lines.Count > 0)
					para1.Lines.RemoveRange(0, para1.Lines.Count);
			}
			else
				para1.RemoveEndPara();
			#endregion

			#region Join the paragraphs
			if (!para2.IsEmpty())
			{
				for(int i=0; i<para2.Lines.Count; i++)
				{
					para1.Lines.Add(para2.Lines[i]);
					para2.Lines[i].OwningParagraph = para1;
					para2.Lines[i] = null;
				}
			}
			else
				para1.AppendEndPara(tf, style);

			int idx = _paragraphs.IndexOf(para2);
			_paragraphs.RemoveAt(idx);
			#endregion
			#region Wrap the first new line
			if (pos1 == null)
				pos1 = para1.StartPositionOf();

			para1.WrapFrom(pos1.LineIdx);
			#endregion
		}

		/// <summary>
		/// Removes every line that has no chunks.
		/// </summary>
		private void ClearBlankLines(Paragraph para)
		{
			int i = 0;
			while(i < para.Lines.Count)
			{
				if(para.Lines[i].Chunks.Count == 0)
					para.Lines.RemoveAt(i);
				else
					i++;
			}
		}

		public Paragraph NthParagraph(int nth)
		{
			if (nth < 0 || nth >= _paragraphs.Count)
				return null;

			return _paragraphs[nth];
		}

		#region Layering methods
		/// <summary>
		/// Line height plus paragraph leading for a paragraph's last line, or line leading
		/// otherwise; e.g. a 20-high line with line leading 2 and paragraph leading 8 counts 22
		/// mid-paragraph and 28 at its end. Null counts 0.
		/// </summary>
		private static float FullLineHeight(TextLine line)
		{
			if (line == null)
				return 0f;

			float htWithLeading = line.GetHeight();
			if (line == line.OwningParagraph.GetLastLine())
				htWithLeading += line.OwningParagraph.Formatting.ParaLeading;
			else
				htWithLeading += line.OwningParagraph.Formatting.LineLeading;
			return htWithLeading;
		}

		/// <summary>
		/// Next line in reading order, skipping paragraphs with no lines; null at the end or for a
		/// line its paragraph does not list.
		/// </summary>
		public TextLine NextLine(TextLine line)
		{
			if (line == null)
				return null;

			Paragraph para = line.OwningParagraph;
			int nLine = para.Lines.IndexOf(line);
			if (nLine < 0)
				return null;

			if (nLine < (para.Lines.Count - 1))
				return para.Lines[nLine + 1];

			int nPara = _paragraphs.IndexOf(para);
			for (int i = (nPara + 1); i < _paragraphs.Count; i++)
			{
				Paragraph p = _paragraphs[i];
				if (p.GetFirstLine() != null)
					return p.GetFirstLine();
			}
			return null;
		}

		public TextLine PrevLine(TextLine line)
		{
			if (line == null)
				return null;

			Paragraph para = line.OwningParagraph;
			int nLine = para.Lines.IndexOf(line);
			if (nLine < 0)
				return null;

			if (nLine > 0)
				return para.Lines[nLine - 1];

			int nPara = _paragraphs.IndexOf(para);
			for (int i = (nPara - 1); i >= 0; i--)
			{
				Paragraph p = _paragraphs[i];
				if(p.GetLastLine() != null)
					return p.GetLastLine();
			}
			return null;
		}
		#endregion Layering methods

		#region Position methods
		private static void OrderPositions(ref TextPosition pos1, ref TextPosition pos2)
		{
			if (pos1 > pos2)
			{
				TextPosition temp = pos1;
				pos1 = pos2;
				pos2 = temp;
			}
		}

		/// <summary>
		/// Builds the text from pos1 to pos2. Markup types write each paragraph's format markup or
		/// marker before its text and hand the last text format and speech style of one paragraph
		/// to the next. Plain and speaking types join paragraphs with newlines. The
		/// vertical-justification tag is added only for whole-content document markup.
		/// </summary>
		private string GetTextHelper(TextPosition pos1, TextPosition pos2, GetTextType gtType,
			bool includeFormatting, bool includeCode, bool includeSpeech, bool offsetFromBase)
		{
			TextFormatting baseFormat = offsetFromBase ? (_baseTextFormat) : null;
			TextFormatting textFormat = null;
			SpeechStyle spStyle = null;

			Paragraph	para1 = NthParagraph(pos1.ParaIdx);
			string		text;
			if (gtType == GetTextType.DocumentMarkup)
				text = GetTextContentMarkup(pos1, pos2);
			else
				text = "";

			if (pos1.ParaIdx == pos2.ParaIdx) // Put this in Paragraph & ignore if start of para but not end
			{
				switch (gtType)
				{
					#region DocumentMarkup
					case GetTextType.TextMarkup:
					case GetTextType.DocumentMarkup:
						if (pos1 == para1.StartPositionOf() && pos2 == para1.EndPositionOf())
						{
							if (gtType == GetTextType.DocumentMarkup)
								text += para1.Formatting.GetMarkup();
						}
						return text + para1.GetText(baseFormat, null, pos1, pos2, gtType, includeFormatting, includeCode, includeSpeech, out textFormat, out spStyle);
					#endregion
					case GetTextType.Plain:
						return para1.GetText(pos1, pos2);
					case GetTextType.Speaking:
						return para1.GetSpeakingText(pos1, pos2);
				}
			}

			Paragraph para2 = NthParagraph(pos2.ParaIdx);

			switch (gtType)
			{
				case GetTextType.TextMarkup:
				case GetTextType.DocumentMarkup:
					// The first paragraph's format markup is written only when the range starts at
					// its beginning.
					if (pos1 == para1.StartPositionOf())
					{
						if (gtType == GetTextType.DocumentMarkup)
							text += para1.Formatting.GetMarkup();
					}
					text += para1.GetText(baseFormat, null, pos1, null, gtType, includeFormatting, includeCode, includeSpeech, out textFormat, out spStyle);
					break;
				case GetTextType.Plain:
					text = para1.GetText(pos1, null);
					break;
				case GetTextType.Speaking:
					text = para1.GetSpeakingText(pos1, null);
					break;
			}

			switch (gtType)
			{
				case GetTextType.TextMarkup:
				case GetTextType.DocumentMarkup:
					break;
				default:
					text += "\n";
					break;
			}

			TextFormatting curFormat = textFormat;
			SpeechStyle curStyle = spStyle;
			for (int iLine = (pos1.ParaIdx + 1); iLine < pos2.ParaIdx; iLine++)
			{
				Paragraph para = _paragraphs[iLine];
				switch (gtType)
				{
					case GetTextType.TextMarkup:
					case GetTextType.DocumentMarkup:
						text += (gtType == GetTextType.DocumentMarkup) ? para.Formatting.GetMarkup() : para.Formatting.GetParagraphMarker();
						text += para.GetText(curFormat, curStyle, null, null, gtType, includeFormatting, includeCode, includeSpeech, out textFormat, out spStyle);
						break;
					case GetTextType.Plain:
						text += para.GetText(null, null);
						break;
					case GetTextType.Speaking:
						text += para.GetSpeakingText(null, null);
						break;
				}

				switch (gtType)
				{
					case GetTextType.TextMarkup:
					case GetTextType.DocumentMarkup:
						break;
					default:
						text += "\n";
						break;
				}

				curFormat = textFormat;
				curStyle = spStyle;
			}
			switch (gtType)
			{
				case GetTextType.TextMarkup:
				case GetTextType.DocumentMarkup:
					text += (gtType == GetTextType.DocumentMarkup) ? para2.Formatting.GetMarkup() : para2.Formatting.GetParagraphMarker();
					text += para2.GetText(curFormat, curStyle, null, pos2, gtType, includeFormatting, includeCode, includeSpeech, out textFormat, out spStyle);
					break;
				case GetTextType.Plain:
					text += para2.GetText(null, pos2);
					break;
				case GetTextType.Speaking:
					text += para2.GetSpeakingText(null, pos2);
					break;
			}

			return text;
		}

		/// <summary>
		/// Only a range covering the whole content gets the vertical-justification tag, e.g.
		/// {:vjust=center}.
		/// </summary>
		private string GetTextContentMarkup(TextPosition p1, TextPosition p2)
		{
			if (p1 != this.StartPositionOf() || p2 != this.EndPositionOf())
				return "";

			switch (this.VJust)
			{
				case VerticalJust.Center:
					return @"{:vjust=center}";
				case VerticalJust.Bottom:
					return @"{:vjust=bottom}";
				default:
					return @"{:vjust=top}";
			}
		}

		/// <summary>
		/// Consumes one paragraph tag from text; each field the tag leaves unset (None or -1) is
		/// taken from prevFormat. Throws when text does not start with a paragraph tag.
		/// </summary>
		private static ParaFormatting CreateParaFormat(ParaFormatting prevFormat, ref string text)
		{
			TextMarkupTag tag = TextMarkupTag.ParseOne(ref text);
			if (tag == null || tag.TagType != TextMarkupTagType.Paragraph)
				throw new ArgumentException("Bad paragraph tag");
			
			ParaFormatting pf = new ParaFormatting(tag.ParaFormatValue);
			if (pf.HorzJust == HorizontalJust.None)
				pf.HorzJust = prevFormat.HorzJust;
			if (pf.Indentation == -1)
				pf.Indentation = prevFormat.Indentation;
			if (pf.LineLeading == -1)
				pf.LineLeading = prevFormat.LineLeading;
			if (pf.ParaLeading == -1)
				pf.ParaLeading = prevFormat.ParaLeading;
			return pf;
		}

		private static string ConsumeUpToPara(ref string text)
		{
			if (text == null)
				return null;

			return TextMarkupTag.ConsumeUpToTag(TextMarkupTagType.Paragraph, false, ref text);
		}

		private static bool HasParaBreaks(string text)
		{
			return TextMarkupTag.HasTag(text, TextMarkupTagType.Paragraph);
		}

		/// <summary>
		/// Checks each index level in turn; the in-chunk index may equal the chunk's LastIndex but
		/// not exceed it.
		/// </summary>
		internal bool ValidatePosition(TextPosition pos)
		{
			if (pos == null)
				return false;

			Paragraph para = NthParagraph(pos.ParaIdx);
			if (para == null)
				return false;

			TextLine line = para.NthLine(pos.LineIdx);
			if (line == null)
				return false;

			ContentChunk chunk = line.NthChunk(pos.ChunkIdx);
			if (chunk == null)
				return false;

			if (pos.InChunkIdx < 0 || pos.InChunkIdx > chunk.LastIndex())
				return false;

			return true;
		}

		/// <summary>
		/// Advances one step: within the chunk, then to the next chunk, line or paragraph, setting
		/// the lower indexes to 0 each time; null at the last position or for an invalid one.
		/// </summary>
		public TextPosition NextPosition(TextPosition pos)
		{
			if (!ValidatePosition(pos))
				return null;

			ContentChunk chunk = ChunkFromPosition(pos);

			if (chunk == null)
				return null;

			TextPosition newPos = new TextPosition(pos);

			if (pos.InChunkIdx < chunk.LastIndex())
			{
				newPos.InChunkIdx++;
				return newPos;
			}

			TextLine line = chunk.OwningLine;

			if (pos.ChunkIdx < line.Chunks.Count - 1)
			{
				newPos.ChunkIdx++;
				newPos.InChunkIdx = 0;
				return newPos;
			}

			Paragraph para = line.OwningParagraph;

			if (pos.LineIdx < para.Lines.Count - 1)
			{
				newPos.LineIdx++;
				newPos.ChunkIdx = 0;
				newPos.InChunkIdx = 0;
				return newPos;
			}

			if (pos.ParaIdx < _paragraphs.Count - 1)
			{
				newPos.ParaIdx++;
				newPos.LineIdx = 0;
				newPos.ChunkIdx = 0;
				newPos.InChunkIdx = 0;
				return newPos;
			}
			return null;
		}

		/// <summary>
		/// Steps back one position, landing on the last index of the previous chunk, line or
		/// paragraph; null at the first position or for an invalid one.
		/// </summary>
		public TextPosition PrevPosition(TextPosition pos)
		{
			if (!ValidatePosition(pos))
				return null;

			ContentChunk chunk = ChunkFromPosition(pos);

			if (chunk == null)
				return null;

			TextPosition newPos = new TextPosition(pos);

			if (pos.InChunkIdx > 0)
			{
				newPos.InChunkIdx--;
				return newPos;
			}

			TextLine line = chunk.OwningLine;

			if (pos.ChunkIdx > 0)
			{
				newPos.ChunkIdx--;
				chunk = ChunkFromPosition(newPos);
				newPos.InChunkIdx = chunk.LastIndex();
				return newPos;
			}

			Paragraph para = line.OwningParagraph;

			if (pos.LineIdx > 0)
			{
				newPos.LineIdx--;
				line = LineFromPosition(newPos);
				newPos.ChunkIdx = line.Chunks.Count - 1;
				chunk = line.NthChunk(newPos.ChunkIdx);
				if (chunk != null)
					newPos.InChunkIdx = chunk.LastIndex();
				return newPos;
			}

			if (pos.ParaIdx > 0)
			{
				newPos.ParaIdx--;
				para = NthParagraph(newPos.ParaIdx);
				newPos.LineIdx = para.Lines.Count - 1;
				line = para.NthLine(newPos.LineIdx);
				newPos.ChunkIdx = line.Chunks.Count - 1;
				chunk = line.NthChunk(newPos.ChunkIdx);
				newPos.InChunkIdx = chunk.LastIndex();
				return newPos;
			}
			return null;
		}

		/// <summary>
		/// Chunk after this one across lines and paragraphs; null at the end, for a chunk outside a
		/// line, or when the next line or paragraph has no chunks.
		/// </summary>
		public ContentChunk NextChunk(ContentChunk chunk)
		{
			TextLine line = chunk.OwningLine;
			if (line == null)
				return null;

			int iChunk = line.Chunks.IndexOf(chunk);
			if (iChunk < 0)
				return null;

			if (iChunk < (line.Chunks.Count - 1))
				return line.Chunks[iChunk + 1];

			Paragraph para = line.OwningParagraph;
			if (para == null)
				return null;

			iChunk = para.Lines.IndexOf(line);
			if (iChunk < 0)
				return null;

			if (iChunk < (para.Lines.Count - 1))
			{
				line = para.Lines[iChunk + 1];
				if (line.Chunks == null || line.Chunks.Count == 0)
					return null;

				return line.Chunks[0];
			}

			int iPara;
			iChunk = iPara = _paragraphs.IndexOf(para);
			if ((iPara < 0) || (iChunk >= this._paragraphs.Count - 1))
				return null;

			para = _paragraphs[iChunk + 1];
			if (para.Lines == null || para.Lines.Count == 0 || para.Lines[0].Chunks == null || para.Lines[0].Chunks.Count == 0)
				return null;

			return para.Lines[0].Chunks[0];
		}
		#endregion Position methods

		#region Editing utilities
		internal TextPosition LineStart(TextPosition pos)
		{
			TextLine line = LineFromPosition(pos);
			if (line == null)
				throw new ArgumentException("Bad position in TextContent.LineStart");

			return line.StartPositionOf();
		}

		internal TextPosition LineEnd(TextPosition pos)
		{
			TextLine line = LineFromPosition(pos);
			if (line == null)
				throw new ArgumentException("Bad position in TextContent.LineEnd");

			return line.EndPositionOf();
		}

		/// <summary>
		/// Splits the paragraph at pos and inserts the second half right after it.
		/// </summary>
		internal Paragraph NewParagraph(TextPosition pos)
		{
			Paragraph para = ParagraphFromPosition(pos);
			if (para == null)
				throw new ArgumentException("Bad position in TextContent.NewParagraph");

			Paragraph newPara = para.SplitAt(pos);
			_paragraphs.Insert(pos.ParaIdx + 1, newPara);
			return newPara;
		}

		#region Position extraction utilities
		public Paragraph ParagraphFromPosition(TextPosition pos)
		{
			if (pos == null)
				return null;
			return NthParagraph(pos.ParaIdx);
		}

		public TextLine LineFromPosition(TextPosition pos)
		{
			Paragraph para = ParagraphFromPosition(pos);
			if (para == null)
				return null;
			return para.NthLine(pos.LineIdx);
		}

		public ContentChunk ChunkFromPosition(TextPosition pos)
		{
			TextLine line = LineFromPosition(pos);
			if (line == null)
				return null;
			return line.NthChunk(pos.ChunkIdx);
		}

		/// <summary>
		/// Together with ParaOffsetToPosition it turns a position into a paragraph and character
		/// offset and back, which stays meaningful while that paragraph rewraps.
		/// </summary>
		public void PositionToParaOffset(TextPosition pos, out Paragraph para, out int off)
		{
			para = ParagraphFromPosition(pos);
			off = para.CharOffsetOf(pos);
		}

		public static TextPosition ParaOffsetToPosition(Paragraph para, int off)
		{
			return para.PositionFromOffset(off);
		}

		#endregion Position extraction utilities
		#endregion Editing utilities

		#region Private render methods
		/// <summary>
		/// Sets _drawingDC for this one line so DC returns dc, then clears it.
		/// </summary>
		internal void DrawLineFrom(AtomDC dc, TextLine line, TextPosition pos, int x, int y, int baseX)
		{
			_drawingDC = dc;
			line.DrawFrom(dc, pos, x, y, baseX);
			_drawingDC = null;
		}

		/// <summary>
		/// Distance to the next multiple of the tab size; e.g. tab 25 at x 60 gives 15, and at x 50
		/// a full 25.
		/// </summary>
		internal float WidthToNextTabStop(float x)
		{
			return _hTabSize - x % _hTabSize;
		}
		#endregion Private render methods
		#endregion
		#endregion

		#region Resizing chunk methods

		public bool HasResizingChunk
		{
			get {return _resizingChunk != null;}
		}

		public bool CurrentlyResizing
		{
			get { return _weAreResizing; }
		}

		internal void ClearResizeChunk()
		{
			_resizingChunk = null;
			_weAreResizing = false;
		}

		internal ContentChunk GetResizeChunk()
		{
			return _resizingChunk;
		}

		internal void SetResizeChunk(ContentChunk chunk)
		{
			_resizingChunk = chunk;
		}

		/// <summary>
		/// Ignores chunks that cannot resize or sit in no paragraph; otherwise resizes the chunk
		/// and rewraps its whole paragraph.
		/// </summary>
		public void ResizeChunk(ContentChunk chunk, float wd, float hgt)
		{
			if (!chunk.CanResize())
				return;

			Paragraph para = chunk.OwningLine == null ? null : chunk.OwningLine.OwningParagraph;
			if (para == null)
				return;
			chunk.Resize(wd, hgt);
			para.WrapFrom(0);
		}

		/// <summary>
		/// Rectangle of the chunk in the view starting at topVizLine, from its first position plus
		/// its width and height; returns false and leaves rect unchanged when that position is not
		/// visible.
		/// </summary>
		public bool ChunkRectangle(TextLine topVizLine, ContentChunk chunk, ref RectangleF rect)
		{
			TextPosition chunkPos = new TextPosition(chunk, 0);
			float x, y;
			if (!this.PositionToXY(topVizLine, chunkPos, out x, out y))
				return false;

			rect.X = x;
			rect.Y = y;
			rect.Width = chunk.GetWidth();
			rect.Height = chunk.GetHeight();

			return true;
		}

		#region Resizing methods
		/// <summary>
		/// Starts a drag only when the point hits a corner or middle handle of the selected chunk,
		/// not an edge strip. It records the handle, the starting rectangle, the fixed pivot and a
		/// background snapshot.
		/// </summary>
		internal bool BeginResizing(int x, int y, TextLine startLine)
		{
			if (_resizingChunk == null)
				return false;

			ResizeFramePart rp = ResizePartFromXY(startLine, _resizingChunk, x, y);
			if (rp == null || rp.PartType == ResizeFramePartType.Intermediate)
				return false;

			_weAreResizing = true;
			_resizingDragPoint = rp.PartType;
			ChunkRectangle(startLine, _resizingChunk, ref _resizingRect);
			InitPivotPoint();

			InitResizeDoubleBuffer();
			return true;
		}

		/// <summary>
		/// _resizingChunk is cleared while the bitmap is made so a draw during CreateBitmap skips
		/// the frame, and the chunk's own drawing is suppressed, giving a background without the
		/// chunk.
		/// </summary>
		internal void InitResizeDoubleBuffer()
		{
			ContentChunk chunk = _resizingChunk;
			_resizingChunk = null;
			chunk.SuppressDraw(true);
			_resizingDblBuff = _owner.CreateBitmap();
			chunk.SuppressDraw(false);
			_resizingChunk = chunk;
		}

		/// <summary>
		/// Redraws the union of the old and new rectangles grown by ResizeFramePartSize on every
		/// side, e.g. with size 10 a 50 by 40 union becomes 70 by 60, starting 10 up and 10 to the
		/// left.
		/// </summary>
		internal void UpdateResizing(int x, int y)
		{
			RectangleF newR = UpdateResizeRectangle(x, y);
			RectangleF refreshR = UnionRects(newR, _resizingRect);
			_resizingRect = newR;
			refreshR.X -= TextContent.ResizeFramePartSize;
			refreshR.Y -= TextContent.ResizeFramePartSize;
			refreshR.Width += 2 * TextContent.ResizeFramePartSize;
			refreshR.Height += 2 * TextContent.ResizeFramePartSize;
			DrawForResize(_resizingRect, refreshR, _resizingChunk);
		}

		/// <summary>
		/// Copies the matching part of the snapshot back over refreshRect, offset by the owner's
		/// client origin within the bitmap, then draws the frame and the chunk at rect and restores
		/// the DC's earlier state.
		/// </summary>
		internal void DrawForResize(RectangleF rect, RectangleF refreshRect, ContentChunk chunk)
		{
			AtomDcState prevState;
			AtomDC dc = _owner.GetClientDC(out prevState);
			_drawingDC = dc;
			RectangleF srcRect = new RectangleF(refreshRect.X + _owner.ClientRect.X, refreshRect.Y + _owner.ClientRect.Y, refreshRect.Width, refreshRect.Height);
			dc.Graphics.DrawImage(_resizingDblBuff, refreshRect.X, refreshRect.Y, srcRect, GraphicsUnit.Pixel);
			DrawResizeFrame(dc, rect);
			chunk.DrawTo(dc, rect);
			dc.SetState(prevState);
			_drawingDC = null;
		}

		/// <summary>
		/// Applies the dragged width and height unless cancelled, keeping the caret as a marker
		/// across the resulting rewrap. Returns null when cancelled or when there is no caret;
		/// _resizingChunk stays selected.
		/// </summary>
		internal TextPosition EndResizing(TextPosition currentPosition, bool cancelResize)
		{
			_weAreResizing = false;
			if (cancelResize)
				return null;

			if (currentPosition != null)
			{
				EmbedPositionMarker(currentPosition, "EndResizing");
				ResizeChunk(_resizingChunk, _resizingRect.Width, _resizingRect.Height);
				return ExtractPositionMarker("EndResizing");
			}
			ResizeChunk(_resizingChunk, _resizingRect.Width, _resizingRect.Height);
			return null;
		}

		/// <summary>
		/// Rewraps a chunk's paragraph after its size changed, keeping currentPosition valid
		/// through a marker.
		/// </summary>
		internal TextPosition AfterChunkResize(ContentChunk chunk, TextPosition currentPosition)
		{
			Paragraph para = chunk.OwningLine == null ? null : chunk.OwningLine.OwningParagraph;
			if (para == null)
				return currentPosition;

			if (currentPosition != null)
				EmbedPositionMarker(currentPosition, "EndResizing");
			para.WrapFrom(0);

			if (currentPosition == null)
				return null;

			return ExtractPositionMarker("EndResizing");
		}

		/// <summary>
		/// The pivot is the side or corner opposite the grabbed handle; middle handles set only one
		/// axis, e.g. MiddleLeft pins x to the right edge and the y pivot is not consulted for it.
		/// </summary>
		internal void InitPivotPoint()
		{
			switch (_resizingDragPoint)
			{
				case ResizeFramePartType.LowerLeft:
					_resizingPivotX = _resizingRect.Right;
					_resizingPivotY = _resizingRect.Top;
					break;
				case ResizeFramePartType.LowerRight:
					_resizingPivotX = _resizingRect.Left;
					_resizingPivotY = _resizingRect.Top;
					break;
				case ResizeFramePartType.UpperLeft:
					_resizingPivotX = _resizingRect.Right;
					_resizingPivotY = _resizingRect.Bottom;
					break;
				case ResizeFramePartType.UpperRight:
					_resizingPivotX = _resizingRect.Left;
					_resizingPivotY = _resizingRect.Bottom;
					break;
				case ResizeFramePartType.MiddleLeft:
					_resizingPivotX = _resizingRect.Right;
					break;
				case ResizeFramePartType.MiddleRight:
					_resizingPivotX = _resizingRect.Left;
					break;
				case ResizeFramePartType.LowerMiddle:
					_resizingPivotY = _resizingRect.Top;
					break;
				case ResizeFramePartType.UpperMiddle:
					_resizingPivotY = _resizingRect.Bottom;
					break;
			}
		}

		/// <summary>
		/// Bounding rectangle of both, one unit wider and taller; e.g. (0,0,10,10) and (5,5,10,10)
		/// give (0,0,16,16).
		/// </summary>
		internal RectangleF UnionRects(RectangleF r1, RectangleF r2)
		{
			RectangleF r = new RectangleF(Math.Min(r1.Left, r2.Left), Math.Min(r1.Top, r2.Top), 0, 0);
			r.Width = Math.Max(r1.Right - r.Left, r2.Right - r.Left) + 1;
			r.Height = Math.Max(r1.Bottom - r.Top, r2.Bottom - r.Top) + 1;
			return r;
		}

		/// <summary>
		/// Rectangle between the pivot and the mouse, normalised so width and height are not
		/// negative, which lets a drag past the pivot flip sides. Middle handles change only one
		/// axis. E.g. pivot (100,50) with the mouse at (80,90) gives (80,50,20,40).
		/// </summary>
		internal RectangleF UpdateResizeRectangle(int x, int y)
		{
			float left, right, top, bottom;

			switch (_resizingDragPoint)
			{
				case ResizeFramePartType.LowerMiddle:
				case ResizeFramePartType.UpperMiddle:
					left = _resizingRect.Left;
					right = _resizingRect.Right;
					if (y < _resizingPivotY)
					{
						top = y;
						bottom = _resizingPivotY;
					}
					else
					{
						top = _resizingPivotY;
						bottom = y;
					}
					break;
				case ResizeFramePartType.MiddleLeft:
				case ResizeFramePartType.MiddleRight:
					top = _resizingRect.Top;
					bottom = _resizingRect.Bottom;
					if (x < _resizingPivotX)
					{
						left = x;
						right = _resizingPivotX;
					}
					else
					{
						left = _resizingPivotX;
						right = x;
					}
					break;
				default:
					if (x < _resizingPivotX)
					{
						left = x;
						right = _resizingPivotX;
					}
					else
					{
						left = _resizingPivotX;
						right = x;
					}
					if (y < _resizingPivotY)
					{
						top = y;
						bottom = _resizingPivotY;
					}
					else
					{
						top = _resizingPivotY;
						bottom = y;
					}
					break;
			}

			return new RectangleF(left, top, right - left, bottom - top);
		}
		#endregion
		#region Drawing methods
		/// <summary>
		/// Nothing is drawn without a selected chunk; the frame is placed through ChunkRectangle.
		/// </summary>
		internal void DrawResizeFrame(AtomDC dc, TextLine startLine, ContentChunk chunk)
		{
			if (chunk == null)
				return;
			RectangleF r = new RectangleF();
			this.ChunkRectangle(startLine, chunk, ref r);
			DrawResizeFrame(dc, r);
		}

		/// <summary>
		/// Fills each handle and edge strip with its own colour and outlines it in black.
		/// </summary>
		internal void DrawResizeFrame(AtomDC dc, RectangleF r)
		{
			List<ResizeFramePart> parts = GetResizeFrameParts(r);
			if (parts == null)
				return;

			foreach (ResizeFramePart part in parts)
			{
				dc.Graphics.FillRectangle(new SolidBrush(part.FillColorOf), part.Rect);
				dc.Graphics.DrawRectangle(new Pen(Color.Black), part.Rect.X, part.Rect.Y, part.Rect.Width, part.Rect.Height);
			}
		}
		#endregion
		#region Hit-Testing methods
		internal List<ResizeFramePart> GetResizeFrameParts(TextLine startLine, ContentChunk chunk)
		{
			if (chunk == null)
				return null;
			RectangleF r = new RectangleF();
			if (!this.ChunkRectangle(startLine, chunk, ref r))
				return null;
			return GetResizeFrameParts(r);
		}

		/// <summary>
		/// Splits the frame into square handles of ResizeFramePartSize and Intermediate strips
		/// between them. The four corners are always present; top and bottom middle handles appear
		/// only when the width is at least ResizeMinMiddleSize, side middle handles only when the
		/// height is above it, otherwise one strip spans each edge. E.g. a 50-wide chunk at left 0
		/// puts the top middle handle at x 20.
		/// </summary>
		private List<ResizeFramePart> GetResizeFrameParts(RectangleF chunkR)
		{
			List<ResizeFramePart> parts = new List<ResizeFramePart>();
			parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left, chunkR.Top, TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize), ResizeFramePartType.UpperLeft));
			parts.Add(new ResizeFramePart(new RectangleF(chunkR.Right - TextContent.ResizeFramePartSize, chunkR.Top, TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize), ResizeFramePartType.UpperRight));
			parts.Add(new ResizeFramePart(new RectangleF(chunkR.Right - TextContent.ResizeFramePartSize, chunkR.Bottom - TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize), ResizeFramePartType.LowerRight));
			parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left, chunkR.Bottom - TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize), ResizeFramePartType.LowerLeft));
			if (chunkR.Width >= TextContent.ResizeMinMiddleSize)
			{
				float y = chunkR.Left + chunkR.Width / 2 - TextContent.ResizeFramePartSize / 2;
				parts.Add(new ResizeFramePart(new RectangleF(y, chunkR.Top, TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize), ResizeFramePartType.UpperMiddle));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left + TextContent.ResizeFramePartSize, chunkR.Top, y - (chunkR.Left + TextContent.ResizeFramePartSize), TextContent.ResizeFramePartSize), ResizeFramePartType.Intermediate));
				parts.Add(new ResizeFramePart(new RectangleF(y + TextContent.ResizeFramePartSize, chunkR.Top, chunkR.Right - TextContent.ResizeFramePartSize - (y + TextContent.ResizeFramePartSize), TextContent.ResizeFramePartSize), ResizeFramePartType.Intermediate));
				parts.Add(new ResizeFramePart(new RectangleF(y, chunkR.Bottom - TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize), ResizeFramePartType.LowerMiddle));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left + TextContent.ResizeFramePartSize, chunkR.Bottom - TextContent.ResizeFramePartSize, y - (chunkR.Left + TextContent.ResizeFramePartSize), TextContent.ResizeFramePartSize), ResizeFramePartType.Intermediate));
				parts.Add(new ResizeFramePart(new RectangleF(y + TextContent.ResizeFramePartSize, chunkR.Bottom - TextContent.ResizeFramePartSize, chunkR.Right - TextContent.ResizeFramePartSize - (y + TextContent.ResizeFramePartSize), TextContent.ResizeFramePartSize), ResizeFramePartType.Intermediate));
			}
			else
			{
				float width = chunkR.Width - 2 * TextContent.ResizeFramePartSize;
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left + TextContent.ResizeFramePartSize, chunkR.Top, width, TextContent.ResizeFramePartSize), ResizeFramePartType.Intermediate));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left + TextContent.ResizeFramePartSize, chunkR.Bottom -TextContent.ResizeFramePartSize, width, TextContent.ResizeFramePartSize), ResizeFramePartType.Intermediate));
			}

			if (chunkR.Height > TextContent.ResizeMinMiddleSize)
			{
				float x = chunkR.Top + chunkR.Height / 2 - TextContent.ResizeFramePartSize / 2;
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left, x, TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize), ResizeFramePartType.MiddleLeft));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left, chunkR.Top + TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, x - (chunkR.Top + TextContent.ResizeFramePartSize)), ResizeFramePartType.Intermediate));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left, x + TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, chunkR.Bottom - TextContent.ResizeFramePartSize - (x + TextContent.ResizeFramePartSize)), ResizeFramePartType.Intermediate));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Right - TextContent.ResizeFramePartSize, x, TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize), ResizeFramePartType.MiddleRight));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Right - TextContent.ResizeFramePartSize, chunkR.Top + TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, x - (chunkR.Top + TextContent.ResizeFramePartSize)), ResizeFramePartType.Intermediate));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Right - TextContent.ResizeFramePartSize, x + TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, chunkR.Bottom - TextContent.ResizeFramePartSize - (x + TextContent.ResizeFramePartSize)), ResizeFramePartType.Intermediate));
			}
			else
			{
				float y = chunkR.Height - 2 * TextContent.ResizeFramePartSize;
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Left, chunkR.Top + TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, y), ResizeFramePartType.Intermediate));
				parts.Add(new ResizeFramePart(new RectangleF(chunkR.Right - TextContent.ResizeFramePartSize, chunkR.Top + TextContent.ResizeFramePartSize, TextContent.ResizeFramePartSize, y), ResizeFramePartType.Intermediate));
			}

			return parts;
		}

		/// <summary>
		/// IBeam when no chunk is selected or the point is off the frame, otherwise the cursor of
		/// the part under the point.
		/// </summary>
		internal Cursor ResizeCursorFromXY(TextLine startLine, int x, int y)
		{
			if (_resizingChunk == null)
				return Cursors.IBeam;

			ResizeFramePart rp = ResizePartFromXY(startLine, _resizingChunk, x, y);

			return rp == null ? Cursors.IBeam : rp.CursorOf;
		}

		/// <summary>
		/// Returns the first part in list order whose rectangle holds the point, so corners are
		/// tested first; null when none does.
		/// </summary>
		internal ResizeFramePart ResizePartFromXY(TextLine startLine, ContentChunk chunk, int x, int y)
		{
			List<ResizeFramePart> rps = GetResizeFrameParts(startLine, chunk);
			if (rps != null)
			{
				foreach (ResizeFramePart rp in rps)
				{
					if (rp.Rect.Contains(x, y))
						return rp;
				}
			}
			return null;
		}
		#endregion
		#endregion

		#region IDisposable Members
		/// <summary>
		/// The finalizer path only marks the object disposed; paragraphs are disposed only through
		/// Dispose().
		/// </summary>
		~TextContent()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Runs once; any later call does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
					DisposeParagraphsMember();
				_disposed = true;
			}
		}

		public bool IsDisposed
		{
			get { return _disposed; }
		}
		#endregion

		#region Character constants
		/// <summary>
		/// Public static fields rather than constants, so they can be reassigned at run time; the
		/// default and filled-circle bullets use the same character.
		/// </summary>
		public static char NoBulletChar = '\0';
		public static char DefaultBulletCharacter = '•';
		public static char FilledCircleBulletCharacter = '•';
		public static char OpenCircleBulletCharacter = '◦';
		public static char FilledSquareBulletCharacter = '▪';
		public static char OpenSquareBulletCharacter = '▫';
		public static char DashBulletCharacter = '−';

		#endregion Character constants

		#region Resize frame sizes
		/// <summary>
		/// Handle size and the minimum side length for middle handles, in drawing units and shared
		/// by all instances.
		/// </summary>
		public static float ResizeFramePartSize = 10;
		public static float ResizeMinMiddleSize = 30;
		#endregion Resize frame sizes
	}
}
