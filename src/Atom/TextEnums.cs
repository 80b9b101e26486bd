using System;
using PelteMex.Core; // HorizontalJust, VerticalJust
namespace PelteMex.Atom
{
	public enum GetTextType
	{
		Plain,
		PlainText = Plain,
		TextMarkup,
		Speaking,
		DocumentMarkup
	};

	public enum TextMarkupTagType
	{
		/// <summary>
		/// Negative values lie outside the real tag range: AnyTag matches any tag in a search and
		/// BadTag marks one that could not be parsed.
		/// </summary>
		AnyTag = -2,
		BadTag = -1,
		Paragraph,
		Face,
		PointSize,
		Bold,
		Italic,
		Strike,
		Underline,
		Color,
		BkgColor,
		Sound,
		Slot,
		Button,
		Tab,
		VerticalJust,
		SlotButton,
		Code,
		Silence,
		Voice,
		Volume,
		Speed,
		Pitch,
		Emph,
		Spell,
		Context,
		EndVoice,
		EndVolume,
		EndSpeed,
		EndPitch,
		EndContext,
		SpeechStyle,
		SpeechEffect,
		KeyboardKey,
		PageBreak,
		Image,
		ImageRef,
		Atom
	};

	public enum TextFontStyle
	{
		Bold,
		Italic,
		Underline,
		Strikeout
	};

	// bit mask values used when modifying text decorations
	public enum TextFormatChange 
	{
		ChangeSize = 1,
		SetSize = 2,
		SetFace = 4,
		AddStyle = 8,
		RemoveStyle = 16,
		SetColor = 32,
		SetBackgroundColor = 64,
	};

	// structure holding all the text properties,
	[Serializable]
	public struct TextProperties
	{
		public bool _bold;				// Text style flags
		public bool _italic;
		public bool _underline;
		public bool _strikeout;
		public bool _speechStyle;
		public bool _symbolate;
		public bool _slot;
		public float _fontSize;			// text point size
		public string _fontName;		// font face
		public HorizontalJust _hJust;
		public VerticalJust _vJust;
		public bool _hasBullet;
		/// <summary>
		/// Read only when _hasBullet is true.
		/// </summary>
		public char _bulletChar;
	};

	/// <summary>
	/// Enums used for determining the visibility of the text position indicator.
	/// </summary>
	public enum TextPositionVisibility
	{
		BeforeDisplay,
		Visible,
		AfterDisplay
	}

	// used to indicate which of 9 areas of atom is being indicated in the 
	// ResizeFrame for example
	public enum ResizeFramePartType
	{
		UpperLeft,
		UpperMiddle,
		UpperRight,
		MiddleLeft,
		MiddleRight,
		LowerLeft,
		LowerMiddle,
		LowerRight,
		Intermediate
	};

} //end namespace PelteMex.Atom
