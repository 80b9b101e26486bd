/*
 * Wraps a font description and a speech style as AseType values whose creation overloads and
 * property accessors carry ActionAttr and ActionParam description keys. AseFont holds one
 * FontDescr that every property reads and edits in place. Load and Save turn that descriptor to
 * and from a single string through FontDescr.SafelyParse and FontDescr.ToString. AseSpeechStyle
 * forwards each property to one SpeechStyle, pairing most settings with a Has flag, and narrows
 * incoming doubles to int.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Drawing;

using PelteMex.AseActionCommon;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.AseCore;
using PelteMex.Core;

namespace PelteMex.AseAtom
{
	[ActionAttr(null, "this_DescriptionKey", ActionCategory.Font)]
	public class AseFont : AseType
	{
		/// <summary>
		/// ToString and Clone accept a null descriptor; every other member reads it directly, so
		/// they expect it to be set.
		/// </summary>
		private FontDescr _descr;
		public FontDescr FontDescriptor { get { return _descr; } }

		public AseFont()
			: base()
		{
			// The default takes its face, point size and style from the system default font, so
			// the result depends on the machine, unlike the parameterless NewFont, which always
			// gives Arial 12 Regular.
			Font fnt = SystemFonts.DefaultFont;
			_descr = new FontDescr(fnt.Name, fnt.SizeInPoints, fnt.Style);
		}
		/// <summary>
		/// Stores the given descriptor as is, so whoever passed it sees every later setter change
		/// made through this instance.
		/// </summary>
		public AseFont(FontDescr descr)
			: base() { _descr = descr; }
		public override string ToString()
		{
			// A null descriptor gives an empty string rather than an exception.
			if (_descr == null)
				return "";
			// Arial at 12 points, bold and italic, prints as "Arial, 12, Bold, Italic", because
			// the style enum lists each combined flag.
			return _descr.Name + ", " + _descr.PtSize.ToString() + ", " + _descr.Style.ToString();
		}
		/// <summary>
		/// Builds a new FontDescr from the three fields, so setters on the clone leave the original
		/// unchanged.
		/// </summary>
		public override AseType Clone() { return new AseFont(_descr == null ? null : new FontDescr(_descr.Name, _descr.PtSize, _descr.Style)); }
		/// <summary>
		/// The XML node is ignored: the font comes from valStr alone, and the method returns true
		/// whatever SafelyParse yields.
		/// </summary>
		public override bool Load(XPathNavigator node, String valStr)
		{
			_descr = FontDescr.SafelyParse(valStr);
			return true;
		}
		/// <summary>
		/// The writer and className are left untouched; only the descriptor's own string form is
		/// returned, which may differ from this class's ToString.
		/// </summary>
		public override bool Save(XmlWriter writer, out String valStr, ref String className)
		{
			valStr = _descr.ToString();
			return true;
		}

		[ActionAttr(null, "NewFont0_DescriptionKey")]
		static public AseFont NewFont()
		{
			return new AseFont(new FontDescr("Arial", 12, FontStyle.Regular));
		}
		[ActionAttr(null, "NewFont1_DescriptionKey")]
		static public AseFont NewFont([ActionParam("NewFont1_font_desc")] AseFont font)
		{
			return new AseFont(new FontDescr(font.FontDescriptor.Name, font.FontDescriptor.PtSize, font.FontDescriptor.Style));
		}
		[ActionAttr(null, "NewFont4_DescriptionKey")]
		static public AseFont NewFont( [ActionParam("NewFont4_face_desc")] String face,
									   [ActionParam("NewFont4_ptSize_desc")] double ptSize,
									   [ActionParam("NewFont4_bold_desc")] bool bold,
									   [ActionParam("NewFont4_italic_desc")] bool italic)
		{
			// Flags are combined with OR: bold true and italic false gives Regular | Bold, which
			// equals Bold.
			FontStyle fs = FontStyle.Regular;
			if (bold)
				fs |= FontStyle.Bold;
			if (italic)
				fs |= FontStyle.Italic;
			// The double size is narrowed to float here.
			return new AseFont(new FontDescr(face, (float)ptSize, fs));
		}

		override public String FontFace
		{
			[ActionAttr(null, "GetFontFace_DescriptionKey")]
			[ActionParam("GetFontFace_object_desc")]
			get { return _descr.Name; }
			[ActionAttr(null, "SetFontFace_DescriptionKey")]
			[ActionParam("SetFontFace_object_desc")]
			[param: ActionParam("SetFontFace_value_desc")]
			set { _descr.Name = value; }
		}
		/// <summary>
		/// Sizes are exposed as double but kept as float, so a value like 12.3 is stored as the
		/// nearest float.
		/// </summary>
		override public double FontSize
		{
			[ActionAttr(null, "GetFontSize_DescriptionKey")]
			[ActionParam("GetFontSize_object_desc")]
			get { return _descr.PtSize; }
			[ActionAttr(null, "SetFontSize_DescriptionKey")]
			[ActionParam("SetFontSize_object_desc")]
			[param: ActionParam("SetFontSize_value_desc")]
			set { _descr.PtSize = (float)value; }
		}
		override public bool FontBold
		{
			[ActionAttr(null, "GetFontBold_DescriptionKey")]
			[ActionParam("GetFontBold_object_desc")]
			get { return (_descr.Style & FontStyle.Bold) != 0; }
			[ActionAttr(null, "SetFontBold_DescriptionKey")]
			[ActionParam("SetFontBold_object_desc")]
			[param: ActionParam(ActionParamType.Bool, "SetFontBold_value_desc")]
			set {
					  // OR sets Bold, and AND with the complement clears only Bold: Bold | Italic
					  // cleared of Bold leaves Italic.
					  if (value)
						  _descr.Style |= FontStyle.Bold;
					  else
						  _descr.Style &= ~FontStyle.Bold; }
		}
		override public bool FontItalic
		{
			[ActionAttr(null, "GetFontItalic_DescriptionKey")]
			[ActionParam("GetFontItalic_object_desc")]
			get { return (_descr.Style & FontStyle.Italic) != 0; }
			[ActionAttr(null, "SetFontItalic_DescriptionKey")]
			[ActionParam("SetFontItalic_object_desc")]
			[param: ActionParam(ActionParamType.Bool, "SetFontItalic_value_desc")]
			set {
					  // Same bit handling as FontBold, applied to the Italic flag.
					  if (value)
						  _descr.Style |= FontStyle.Italic;
					  else
						  _descr.Style &= ~FontStyle.Italic; }
		}
		override public bool FontUnderline
		{
			[ActionAttr(null, "GetFontUnderline_DescriptionKey")]
			[ActionParam("GetFontUnderline_object_desc")]
			get { return (_descr.Style & FontStyle.Underline) != 0; }
			[ActionAttr(null, "SetFontUnderline_DescriptionKey")]
			[ActionParam("SetFontUnderline_object_desc")]
			[param: ActionParam(ActionParamType.Bool, "SetFontUnderline_value_desc")]
			set {
				  // Same bit handling as FontBold, applied to the Underline flag.
				  if (value)
						_descr.Style |= FontStyle.Underline;
					else
						_descr.Style &= ~FontStyle.Underline; }
		}
		override public bool FontStrikethrough
		{
			[ActionAttr(null, "GetFontStrikethrough_DescriptionKey")]
			[ActionParam("GetFontStrikethrough_object_desc")]
			get { return (_descr.Style & FontStyle.Strikeout) != 0; }
			[ActionAttr(null, "SetFontStrikethrough_DescriptionKey")]
			[ActionParam("SetFontStrikethrough_object_desc")]
			[param: ActionParam(ActionParamType.Bool, "SetFontStrikethrough_value_desc")]
			set {
					  if (value)
						  _descr.Style |= FontStyle.Strikeout;
					  else
						  _descr.Style &= ~FontStyle.Strikeout; }
		}
	}

	[ActionAttr(null, "this_DescriptionKey", ActionCategory.SpeechStyle)]
	public class AseSpeechStyle : AseType
	{
		/// <summary>
		/// Every property below reads or writes this one SpeechStyle.
		/// </summary>
		private SpeechStyle _style;
		public SpeechStyle Style { get { return _style; } }

		public AseSpeechStyle(SpeechStyle style) { _style = style; }

		[ActionAttr(null, "NewSpeechStyle0_DescriptionKey")]
		static public AseSpeechStyle NewSpeechStyle() { return new AseSpeechStyle(new SpeechStyle()); }
		[ActionAttr(null, "NewSpeechStyle1_DescriptionKey")]
		static public AseSpeechStyle NewSpeechStyle([ActionParam("NewSpeechStyle1_style_desc")] AseSpeechStyle style)
		{
			// Passes the other wrapper's SpeechStyle directly, with no copy step in this method.
			return new AseSpeechStyle(style._style);
		}

		/// <summary>
		/// Each Do flag maps to a Has field of the style and is paired with a value property,
		/// except DoEmphasis and DoSpell, which are flags alone.
		/// </summary>
		public bool DoVoice { [ActionAttr(null, "GetDoVoice_DescriptionKey")]
							  [ActionParam("GetDoVoice_object_desc")]
							  get { return _style.HasVoice; }
							  [ActionAttr(null, "SetDoVoice_DescriptionKey")]
							  [ActionParam("SetDoVoice_object_desc")]
							  [param: ActionParam("SetDoVoice_value_desc")]
							  set {
					_style.HasVoice = value; } }
		public string Voice { [ActionAttr(null, "GetVoice_DescriptionKey")]
							  [ActionParam("GetVoice_object_desc")]
							  get { return _style.Voice; }
							  [ActionAttr(null, "SetVoice_DescriptionKey")]
							  [ActionParam("SetVoice_object_desc")]
							  [param: ActionParam("SetVoice_value_desc")]
							  set {
					_style.Voice = value; } }

		public bool DoVolume { [ActionAttr(null, "GetDoVolume_DescriptionKey")]
							   [ActionParam("GetDoVolume_object_desc")]
							   get { return _style.HasVolume; }
							   [ActionAttr(null, "SetDoVolume_DescriptionKey")]
							   [ActionParam("SetDoVolume_object_desc")]
							   [param: ActionParam("SetDoVolume_value_desc")]
							   set {
					_style.HasVolume = value; } }
		public double SpeechVolume { [ActionAttr(null, "GetSpeechVolume_DescriptionKey")]
									 [ActionParam("GetSpeechVolume_object_desc")]
									 get { return _style.Volume; }
									 [ActionAttr(null, "SetSpeechVolume_DescriptionKey")]
									 [ActionParam("SetSpeechVolume_object_desc")]
									 [param: ActionParam("SetSpeechVolume_value_desc")]
									 set {
					// The cast to int drops the fraction toward zero: 55.9 becomes 55 and -1.5
					// becomes -1.
					_style.Volume = (int)value; } }

		public bool DoRate { [ActionAttr(null, "GetDoRate_DescriptionKey")]
							 [ActionParam("GetDoRate_object_desc")]
							 get { return _style.HasSpeed; }
							 [ActionAttr(null, "SetDoRate_DescriptionKey")]
							 [ActionParam("SetDoRate_object_desc")]
							 [param: ActionParam("SetDoRate_value_desc")]
							 set {
					_style.HasSpeed = value; } }
		public double Rate { [ActionAttr(null, "GetRate_DescriptionKey")]
							 [ActionParam("GetRate_object_desc")]
							 get { return _style.Speed; }
							 [ActionAttr(null, "SetRate_DescriptionKey")]
							 [ActionParam("SetRate_object_desc")]
							 [param: ActionParam("SetRate_value_desc")]
							 set {
					// Rate is stored through the Speed field and is truncated to int the same way
					// as the volume.
					_style.Speed = (int)value; } }

		public bool DoPitch { [ActionAttr(null, "GetDoPitch_DescriptionKey")]
							  [ActionParam("GetDoPitch_object_desc")]
							  get { return _style.HasPitch; }
							  [ActionAttr(null, "SetDoPitch_DescriptionKey")]
							  [ActionParam("SetDoPitch_object_desc")]
							  [param: ActionParam("SetDoPitch_value_desc")]
							  set {
					_style.HasPitch = value; } }
		public double Pitch { [ActionAttr(null, "GetPitch_DescriptionKey")]
							  [ActionParam("GetPitch_object_desc")]
							  get { return _style.Pitch; }
							  [ActionAttr(null, "SetPitch_DescriptionKey")]
							  [ActionParam("SetPitch_object_desc")]
							  [param: ActionParam("SetPitch_value_desc")]
							  set {
					// Pitch is truncated to int in the same way.
					_style.Pitch = (int)value; } }

		public bool DoEmphasis { [ActionAttr(null, "GetDoEmphasis_DescriptionKey")]
								 [ActionParam("GetDoEmphasis_object_desc")]
								 get { return _style.HasEmphasis; }
								 [ActionAttr(null, "SetDoEmphasis_DescriptionKey")]
								 [ActionParam("SetDoEmphasis_object_desc")]
								 [param: ActionParam("SetDoEmphasis_value_desc")]
								 set {
					_style.HasEmphasis = value; } }
		/// <summary>
		/// DoSpell, like DoEmphasis, only toggles a flag and has no value to go with it.
		/// </summary>
		public bool DoSpell { [ActionAttr(null, "GetDoSpell_DescriptionKey")]
							  [ActionParam("GetDoSpell_object_desc")]
							  get { return _style.HasSpell; }
							  [ActionAttr(null, "SetDoSpell_DescriptionKey")]
							  [ActionParam("SetDoSpell_object_desc")]
							  [param: ActionParam("SetDoSpell_value_desc")]
							  set {
					_style.HasSpell = value; } }
	}
}
