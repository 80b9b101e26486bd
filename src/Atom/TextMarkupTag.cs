using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using PelteMex.Core;
using PelteMex.LWData;
using ProjectSys;

namespace PelteMex.Atom
{
	/// <summary>
	/// One tag of the rich-text markup, "{:name=value attr=value ...}", as the chunks and formats
	/// write it. Plain text doubles each '{' ("{{"). A value is bare (up to a space or the closing
	/// brace) or quoted with ' or ", where a backslash before a quote or a backslash stands for that
	/// character. A '-' after the name turns a style off, as in "{:b-}".
	/// </summary>
	public class TextMarkupTag
	{
		private static readonly Dictionary<string, TextMarkupTagType> _tagNames =
			new Dictionary<string, TextMarkupTagType>(StringComparer.OrdinalIgnoreCase)
		{
			{ "p", TextMarkupTagType.Paragraph }, { "face", TextMarkupTagType.Face },
			{ "ptSz", TextMarkupTagType.PointSize }, { "b", TextMarkupTagType.Bold },
			{ "i", TextMarkupTagType.Italic }, { "strike", TextMarkupTagType.Strike },
			{ "u", TextMarkupTagType.Underline }, { "color", TextMarkupTagType.Color },
			{ "bkgColor", TextMarkupTagType.BkgColor }, { "sound", TextMarkupTagType.Sound },
			{ "slot", TextMarkupTagType.Slot }, { "button", TextMarkupTagType.Button },
			{ "t", TextMarkupTagType.Tab }, { "vjust", TextMarkupTagType.VerticalJust },
			{ "slotButton", TextMarkupTagType.SlotButton }, { "code", TextMarkupTagType.Code },
			{ "silence", TextMarkupTagType.Silence }, { "voice", TextMarkupTagType.Voice },
			{ "volume", TextMarkupTagType.Volume }, { "speed", TextMarkupTagType.Speed },
			{ "pitch", TextMarkupTagType.Pitch }, { "emph", TextMarkupTagType.Emph },
			{ "spell", TextMarkupTagType.Spell }, { "context", TextMarkupTagType.Context },
			{ "voiceEnd", TextMarkupTagType.EndVoice }, { "volumeEnd", TextMarkupTagType.EndVolume },
			{ "speedEnd", TextMarkupTagType.EndSpeed }, { "pitchEnd", TextMarkupTagType.EndPitch },
			{ "contextEnd", TextMarkupTagType.EndContext }, { "speechStyle", TextMarkupTagType.SpeechStyle },
			{ "speechEffect", TextMarkupTagType.SpeechEffect }, { "keyboardKey", TextMarkupTagType.KeyboardKey },
			{ "pb", TextMarkupTagType.PageBreak }, { "image", TextMarkupTagType.Image },
			{ "imageRef", TextMarkupTagType.ImageRef }, { "atom", TextMarkupTagType.Atom },
		};

		private string _value = "";
		private bool _off;
		private readonly Dictionary<string, string> _attrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public TextMarkupTagType TagType { get; private set; }

		private TextMarkupTag(string body)
		{
			int i = 0;
			string name = ReadName(body, ref i);
			if (name.EndsWith("-"))
			{
				_off = true;
				name = name.Substring(0, name.Length - 1);
			}
			TextMarkupTagType type;
			TagType = _tagNames.TryGetValue(name, out type) ? type : TextMarkupTagType.BadTag;
			if (i < body.Length && body[i] == '=')
			{
				i++;
				_value = ReadValue(body, ref i);
			}
			while (i < body.Length)
			{
				if (char.IsWhiteSpace(body[i]))
				{
					i++;
					continue;
				}
				string attr = ReadName(body, ref i);
				string value = "";
				if (i < body.Length && body[i] == '=')
				{
					i++;
					value = ReadValue(body, ref i);
				}
				else if (attr.Length == 0)
					i++;
				_attrs[attr] = value;
			}
		}

		#region Values
		/// <summary>
		/// The text a tag carries: a slot's or slot button's value, a button's label, else the
		/// tag's own value.
		/// </summary>
		public string StringValue
		{
			get
			{
				switch (TagType)
				{
					case TextMarkupTagType.Slot:
					case TextMarkupTagType.SlotButton:
						return Attr("value");
					case TextMarkupTagType.Button:
						return Attr("label");
					default:
						return _value;
				}
			}
		}

		public string SlotName
		{
			get { return TagType == TextMarkupTagType.SlotButton ? Attr("slot") : _value; }
		}

		public string CodeValue
		{
			get { return _value; }
		}

		/// <summary>
		/// True unless the name ended in '-'.
		/// </summary>
		public bool BoolValue
		{
			get { return !_off; }
		}

		public int IntValue
		{
			get { return ToInt(_value, 0); }
		}

		/// <summary>
		/// Sizes are written in the culture of the machine that wrote them; the invariant form is
		/// read too.
		/// </summary>
		public float FloatValue
		{
			get
			{
				float f;
				if (float.TryParse(_value, NumberStyles.Float, CultureInfo.CurrentCulture, out f) ||
					float.TryParse(_value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
					return f;
				return 0;
			}
		}

		/// <summary>
		/// "A,R,G,B", or "R,G,B" for an opaque colour.
		/// </summary>
		public Color ColorValue
		{
			get
			{
				string[] parts = _value.Split(',');
				if (parts.Length == 4)
					return Color.FromArgb(ToInt(parts[0], 255), ToInt(parts[1], 0), ToInt(parts[2], 0), ToInt(parts[3], 0));
				if (parts.Length == 3)
					return Color.FromArgb(ToInt(parts[0], 0), ToInt(parts[1], 0), ToInt(parts[2], 0));
				return Color.Black;
			}
		}

		public MPIContextType MPIContextValue
		{
			get
			{
				MPIContextType context;
				return Enum.TryParse(_value, true, out context) ? context : default(MPIContextType);
			}
		}

		/// <summary>
		/// What the tag does not give is left to inherit: no justification, and -1 for the
		/// indentation and the leadings.
		/// </summary>
		public ParaFormatting ParaFormatValue
		{
			get
			{
				HorizontalJust just = HorizontalJust.None;
				switch (Attr("just").ToLowerInvariant())
				{
					case "left": just = HorizontalJust.Left; break;
					case "center": just = HorizontalJust.Center; break;
					case "right": just = HorizontalJust.Right; break;
				}
				ParaFormatting format = new ParaFormatting(ToFloat(Attr("linelead")), ToFloat(Attr("paralead")),
					just, ToFloat(Attr("indent")));
				string bullet = Attr("bullet");
				if (bullet.Length > 0)
					format.BulletChar = (char)ToInt(bullet, 0);
				return format;
			}
		}
		#endregion

		#region Kinds
		public bool IsChunkMaker()
		{
			switch (TagType)
			{
				case TextMarkupTagType.Sound:
				case TextMarkupTagType.Slot:
				case TextMarkupTagType.Button:
				case TextMarkupTagType.Tab:
				case TextMarkupTagType.SlotButton:
				case TextMarkupTagType.Code:
				case TextMarkupTagType.Silence:
				case TextMarkupTagType.SpeechStyle:
				case TextMarkupTagType.SpeechEffect:
				case TextMarkupTagType.KeyboardKey:
				case TextMarkupTagType.Image:
				case TextMarkupTagType.ImageRef:
				case TextMarkupTagType.Atom:
					return true;
			}
			return false;
		}

		public bool IsTextFormatting()
		{
			return TagType >= TextMarkupTagType.Face && TagType <= TextMarkupTagType.BkgColor;
		}

		public bool IsSpeechStyle()
		{
			return (TagType >= TextMarkupTagType.Voice && TagType <= TextMarkupTagType.EndContext);
		}

		public bool IsContentScope()
		{
			return TagType == TextMarkupTagType.VerticalJust;
		}

		public void ApplyToContent(TextContent content)
		{
			if (TagType != TextMarkupTagType.VerticalJust || content == null)
				return;
			switch (_value.ToLowerInvariant())
			{
				case "center": content.VJust = VerticalJust.Center; break;
				case "bottom": content.VJust = VerticalJust.Bottom; break;
				default: content.VJust = VerticalJust.Top; break;
			}
		}

		/// <summary>
		/// The chunk this tag stands for in the given line, or null when it makes none (an atom
		/// needs a line whose text belongs to a page object).
		/// </summary>
		public ContentChunk MakeChunk(TextLine line, TextFormatting format, SpeechStyle style, bool showCodes)
		{
			switch (TagType)
			{
				case TextMarkupTagType.Sound:
					return new SoundChunk(line, format, style, _value);
				case TextMarkupTagType.Slot:
					return new SlotChunk(line, format, style, SlotName, StringValue);
				case TextMarkupTagType.Button:
					return new SymButtonChunk(line, format, style, Attr("label"), SymbolRefOf(line),
						NullIfEmpty(Attr("sound")), NullIfEmpty(Attr("speech")), -1);
				case TextMarkupTagType.Tab:
					return new TabChunk(line, format, style);
				case TextMarkupTagType.SlotButton:
					return new SlotButtonChunk(line, format, style, Attr("label"), SymbolRefOf(line), SlotName, StringValue);
				case TextMarkupTagType.Code:
					return new CodeChunk(line, format, style, _value, showCodes);
				case TextMarkupTagType.Silence:
					return new SilenceChunk(line, format, style, IntValue);
				case TextMarkupTagType.SpeechStyle:
					return new SpeechStyleChunk(line, format, style);
				case TextMarkupTagType.SpeechEffect:
					return new SpeechEffectChunk(line, format, style, _value);
				case TextMarkupTagType.KeyboardKey:
					return new KeyChunk(line, format, style, showCodes);
				case TextMarkupTagType.Image:
					return new ImageChunk(line, format, style, _value, ToInt(Attr("width"), -1), ToInt(Attr("height"), -1));
				case TextMarkupTagType.ImageRef:
					return new ImageChunk(line, format, style,
						new SymbolReference(_value, ToInt(Attr("sense"), 0), GetMediaMngr(line)),
						ToInt(Attr("width"), -1), ToInt(Attr("height"), -1));
				case TextMarkupTagType.Atom:
					Atom owner = OwnerOf(line);
					if (owner == null || owner.MainWindow == null)
						return null;
					return new AtomChunk(line, format, style, _value, owner);
			}
			return null;
		}
		#endregion

		#region Scanning
		/// <summary>
		/// Takes the text before the first tag of the given type (any tag for AnyTag) off the
		/// front of text, leaving text at that tag, or null when there is none. Tags of other types
		/// stay in the result as written. With unescape, "{{" comes back as "{".
		/// </summary>
		public static string ConsumeUpToTag(TextMarkupTagType type, bool unescape, ref string text)
		{
			if (text == null)
				return null;
			StringBuilder sb = new StringBuilder();
			int i = 0;
			while (i < text.Length)
			{
				if (text[i] == '{' && i + 1 < text.Length && text[i + 1] == '{')
				{
					sb.Append(unescape ? "{" : "{{");
					i += 2;
					continue;
				}
				if (text[i] == '{' && i + 1 < text.Length && text[i + 1] == ':')
				{
					if (type == TextMarkupTagType.AnyTag || TypeOfTagAt(text, i) == type)
					{
						text = text.Substring(i);
						return sb.ToString();
					}
					int end = FindTagEnd(text, i);
					int next = end < 0 ? text.Length : end + 1;
					sb.Append(text, i, next - i);
					i = next;
					continue;
				}
				sb.Append(text[i]);
				i++;
			}
			text = null;
			return sb.ToString();
		}

		/// <summary>
		/// Reads the tag at the front of text and leaves text after it (null at the end).
		/// </summary>
		public static TextMarkupTag ParseOne(ref string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				text = null;
				return null;
			}
			int start = text.StartsWith("{:") ? 2 : 0;
			int end = FindTagEnd(text, 0);
			string body = end < 0 ? text.Substring(start) : text.Substring(start, Math.Max(0, end - start));
			text = (end < 0 || end + 1 >= text.Length) ? null : text.Substring(end + 1);
			return new TextMarkupTag(body);
		}

		public static string SkipPastTag(string text)
		{
			ParseOne(ref text);
			return text;
		}

		public static bool HasTag(string text, TextMarkupTagType type)
		{
			ConsumeUpToTag(type, false, ref text);
			return text != null;
		}

		/// <summary>
		/// The media of the project whose page holds the line, or null.
		/// </summary>
		public static MpsMediaCacheManager GetMediaMngr(TextLine line)
		{
			Atom owner = OwnerOf(line);
			return (owner == null || owner.MainWindow == null) ? null : owner.MainWindow.MediaManager;
		}

		private static Atom OwnerOf(TextLine line)
		{
			if (line == null || line.OwningParagraph == null || line.OwningParagraph.OwningContent == null)
				return null;
			return line.OwningParagraph.OwningContent.Owner;
		}

		private static TextMarkupTagType TypeOfTagAt(string text, int start)
		{
			int i = start + 2;
			string name = ReadName(text, ref i).TrimEnd('-');
			TextMarkupTagType type;
			return _tagNames.TryGetValue(name, out type) ? type : TextMarkupTagType.BadTag;
		}

		/// <summary>
		/// The index of the brace closing the tag that starts at start, skipping quoted values;
		/// -1 when it is not closed.
		/// </summary>
		private static int FindTagEnd(string text, int start)
		{
			char quote = '\0';
			for (int i = start + 1; i < text.Length; i++)
			{
				char c = text[i];
				if (quote != '\0')
				{
					if (c == '\\')
						i++;
					else if (c == quote)
						quote = '\0';
				}
				else if (c == '\'' || c == '"')
					quote = c;
				else if (c == '}')
					return i;
			}
			return -1;
		}

		private static string ReadName(string text, ref int i)
		{
			int start = i;
			while (i < text.Length && text[i] != '=' && text[i] != '}' && !char.IsWhiteSpace(text[i]))
				i++;
			return text.Substring(start, i - start);
		}

		private static string ReadValue(string text, ref int i)
		{
			if (i >= text.Length)
				return "";
			char quote = text[i];
			if (quote != '\'' && quote != '"')
			{
				int start = i;
				while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '}')
					i++;
				return text.Substring(start, i - start);
			}
			StringBuilder sb = new StringBuilder();
			for (i++; i < text.Length; i++)
			{
				char c = text[i];
				if (c == quote)
				{
					i++;
					break;
				}
				if (c == '\\' && i + 1 < text.Length &&
					(text[i + 1] == '\\' || text[i + 1] == '\'' || text[i + 1] == '"'))
					c = text[++i];
				sb.Append(c);
			}
			return sb.ToString();
		}
		#endregion

		private SymbolReference SymbolRefOf(TextLine line)
		{
			string symbol = Attr("symbol");
			if (symbol.Length == 0)
				return null;
			return new SymbolReference(symbol, ToInt(Attr("sense"), 0), GetMediaMngr(line));
		}

		private string Attr(string name)
		{
			string value;
			return _attrs.TryGetValue(name, out value) ? value : "";
		}

		private static string NullIfEmpty(string s)
		{
			return s.Length == 0 ? null : s;
		}

		private static int ToInt(string s, int fallback)
		{
			int n;
			return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : fallback;
		}

		private static float ToFloat(string s)
		{
			float f;
			if (float.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out f) ||
				float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			return -1;
		}
	}
}
