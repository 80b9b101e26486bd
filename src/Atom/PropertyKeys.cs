/*
 * Gives each kind of page object its own named set of property-pane keys, all taken from
 * AtomPropertyType, so one key value appears under different names in different classes. Every
 * member is an int constant, and the C# compiler builds const values into the code that reads
 * them, so changing an AtomPropertyType value means rebuilding its readers too. Keys are shared
 * rather than unique, so a key tells a reader which editor to show, not which property of the
 * object it came from.
 */
namespace PelteMex.Atom
{
	// Keys that page objects give their properties in the design property pane: each is the
	// property's AtomPropertyType, which the main window's pane maps to an editor. A key with no
	// editor there (Generic, -1 for None and Default) gets one chosen by the property's value type.

	/// <summary>
	/// Property-pane keys of check boxes and hotspots.
	/// </summary>
	public static class PropertyDescId
	{
		/// <summary>
		/// The casts make each key a plain int that compares equal to an AtomPropertyType value
		/// cast the same way; the Str suffix is only part of the name, and every value is an int.
		/// </summary>
		public const int TextStr = (int)AtomPropertyType.Text;
		public const int RteStr = (int)AtomPropertyType.RichText;
		public const int SymbolStr = (int)AtomPropertyType.Symbol;
		public const int FontStr = (int)AtomPropertyType.Font;
		public const int TextColorStr = (int)AtomPropertyType.FontColor;
		public const int TextBgColorStr = (int)AtomPropertyType.FontBackgroundColor;
		public const int LayoutStr = (int)AtomPropertyType.SymLayout;
		public const int HorzJustStr = (int)AtomPropertyType.HorizontalJust;
		public const int VertJustStr = (int)AtomPropertyType.VerticalJust;
		public const int CheckedSymbolStr = (int)AtomPropertyType.CheckStateSymbol;
		public const int UncheckedSymbolStr = (int)AtomPropertyType.UncheckStateSymbol;
		public const int SubClassIdStr = (int)AtomPropertyType.SubClassId;
		public const int ShapeStr = (int)AtomPropertyType.Shape;
		public const int BgColorStr = (int)AtomPropertyType.BgColor;
		public const int BgGradientStr = (int)AtomPropertyType.BgGradient;
		public const int BgGradientColorStr = (int)AtomPropertyType.BgGradientColor;
		public const int BorderColorStr = (int)AtomPropertyType.BorderColor;
		public const int BorderWidthStr = (int)AtomPropertyType.BorderWidth;
		public const int BorderStyleStr = (int)AtomPropertyType.BorderStyle;
		public const int HiddenStr = (int)AtomPropertyType.Hidden;
		public const int DisabledStr = (int)AtomPropertyType.Disabled;
		public const int SelectableStr = (int)AtomPropertyType.Selectable;
		public const int LockedStr = (int)AtomPropertyType.Locked;
		public const int ScannableStr = (int)AtomPropertyType.Scannable;
		/// <summary>
		/// None is the only key in this class not taken from AtomPropertyType, and it has the same
		/// value, -1, as BasicProperty.Default.
		/// </summary>
		public const int None = -1;
		public const int NameStr = (int)AtomPropertyType.ObjectName;
		public const int EventStr = (int)AtomPropertyType.Events;
		public const int CheckBoxTypeStr = (int)AtomPropertyType.CheckboxType;
		/// <summary>
		/// Here HAlignStr and VAlignStr hold the position alignment keys, while in Res the names
		/// HAlign and VAlign hold text justification keys, so similar short names lead to different
		/// editors in the two classes.
		/// </summary>
		public const int HAlignStr = (int)AtomPropertyType.HorizontalAlignment;
		public const int VAlignStr = (int)AtomPropertyType.VerticalAlignment;
	}

	/// <summary>
	/// Property-pane keys of the multiple-choice question.
	/// </summary>
	public static class PropertyId
	{
		/// <summary>
		/// The ButtonStyle keys reuse the subclass, shape, background and border keys, which Res
		/// offers for buttons as Appearance, Shape, Bg and its border keys.
		/// </summary>
		public const int ButtonStyle = (int)AtomPropertyType.SubClassId;
		public const int ButtonStyleShape = (int)AtomPropertyType.Shape;
		public const int ButtonStyleBgColor = (int)AtomPropertyType.BgColor;
		public const int ButtonStyleBgGradient = (int)AtomPropertyType.BgGradient;
		public const int ButtonStyleBgGradientColor = (int)AtomPropertyType.BgGradientColor;
		public const int ButtonStyleBorderColor = (int)AtomPropertyType.BorderColor;
		public const int ButtonStyleBorderWidth = (int)AtomPropertyType.BorderWidth;
		public const int ButtonStyleBorderStyle = (int)AtomPropertyType.BorderStyle;
		public const int Hidden = (int)AtomPropertyType.Hidden;
		public const int Disabled = (int)AtomPropertyType.Disabled;
		public const int Selectable = (int)AtomPropertyType.Selectable;
		public const int Locked = (int)AtomPropertyType.Locked;
		public const int Name = (int)AtomPropertyType.ObjectName;
		public const int Events = (int)AtomPropertyType.Events;
		/// <summary>
		/// AudioCue and the five Multichoice keys below all equal Generic, so a reader can't tell
		/// them apart by key alone, and a switch naming more than one of them as case labels won't
		/// compile, since C# rejects duplicate constant case labels.
		/// </summary>
		public const int AudioCue = (int)AtomPropertyType.Generic;
		/// <summary>
		/// Count is a key like the others, not a number of answers: it carries the
		/// MultipleChoiceAnswers value.
		/// </summary>
		public const int Count = (int)AtomPropertyType.MultipleChoiceAnswers;
		public const int CheckboxSymbolLayout = (int)AtomPropertyType.SymLayout;
		public const int MultichoiceQuestionLayout = (int)AtomPropertyType.Generic;
		public const int MultichoiceQuestionAnswerOrientation = (int)AtomPropertyType.Generic;
		public const int MultichoiceQuestionAnswerImageSize = (int)AtomPropertyType.Generic;
		public const int MultichoiceQuestionAnswersVisible = (int)AtomPropertyType.Generic;
		public const int MultichoiceQuestionRandomOrder = (int)AtomPropertyType.Generic;
		public const int Text = (int)AtomPropertyType.Text;
		public const int TextMarkup = (int)AtomPropertyType.RichText;
		public const int HorzTextJust = (int)AtomPropertyType.HorizontalJust;
		public const int VertTextJust = (int)AtomPropertyType.VerticalJust;
		public const int Font = (int)AtomPropertyType.Font;
		public const int TextColor = (int)AtomPropertyType.FontColor;
		public const int TextBackgroundColor = (int)AtomPropertyType.FontBackgroundColor;
	}

	/// <summary>
	/// Property-pane keys of video and list view objects.
	/// </summary>
	public static class PropertyType
	{
		public const int Hidden = (int)AtomPropertyType.Hidden;
		public const int Disabled = (int)AtomPropertyType.Disabled;
		public const int Selectable = (int)AtomPropertyType.Selectable;
		public const int Scannable = (int)AtomPropertyType.Scannable;
		public const int Locked = (int)AtomPropertyType.Locked;
		public const int Name = (int)AtomPropertyType.ObjectName;
		public const int AtomEvents = (int)AtomPropertyType.Events;
		/// <summary>
		/// FileId and ImageFileId take the Video and VideoPreview keys, so these ids get whatever
		/// editors the pane maps to those two types.
		/// </summary>
		public const int FileId = (int)AtomPropertyType.Video;
		public const int ImageFileId = (int)AtomPropertyType.VideoPreview;
		public const int Custom = (int)AtomPropertyType.Generic;
		/// <summary>
		/// Each Position-prefixed name holds the same value as the unprefixed name below it, so
		/// either one reaches the same editor.
		/// </summary>
		public const int PositionHorizontalAlignment = (int)AtomPropertyType.HorizontalAlignment;
		public const int PositionVerticalAlignment = (int)AtomPropertyType.VerticalAlignment;
		public const int HorizontalAlignment = (int)AtomPropertyType.HorizontalAlignment;
		public const int VerticalAlignment = (int)AtomPropertyType.VerticalAlignment;
	}

	/// <summary>
	/// Property-pane keys of labels.
	/// </summary>
	public static class BasicProperty
	{
		public const int Text = (int)AtomPropertyType.Text;
		public const int RichTextEditorMarkedUpText = (int)AtomPropertyType.RichText;
		public const int HorzJust = (int)AtomPropertyType.HorizontalJust;
		public const int VertJust = (int)AtomPropertyType.VerticalJust;
		public const int Font = (int)AtomPropertyType.Font;
		public const int TextColor = (int)AtomPropertyType.FontColor;
		public const int TextBackgroundColor = (int)AtomPropertyType.FontBackgroundColor;
		public const int Hidden = (int)AtomPropertyType.Hidden;
		public const int Disabled = (int)AtomPropertyType.Disabled;
		public const int Locked = (int)AtomPropertyType.Locked;
		public const int Name = (int)AtomPropertyType.ObjectName;
		public const int Events = (int)AtomPropertyType.Events;
		/// <summary>
		/// Default is not cast from AtomPropertyType and has the same value as PropertyDescId.None.
		/// </summary>
		public const int Default = -1;
		public const int DragType = (int)AtomPropertyType.DragType;
		/// <summary>
		/// Symbolate maps to SymbolateMode while SymbolateProps maps to Symbolate; Res.Symbolate
		/// uses the Symbolate value, so it matches SymbolateProps here and not this key.
		/// </summary>
		public const int Symbolate = (int)AtomPropertyType.SymbolateMode;
		public const int SymbolateProps = (int)AtomPropertyType.Symbolate;
		public const int LineLeading = (int)AtomPropertyType.LineLeading;
		public const int HorizontalAlignment = (int)AtomPropertyType.HorizontalAlignment;
		public const int VerticalAlignment = (int)AtomPropertyType.VerticalAlignment;
	}

	/// <summary>
	/// Property-pane keys of scroll bars.
	/// </summary>
	public static class PropertyItem
	{
		public const int SubclassID = (int)AtomPropertyType.SubClassId;
		public const int Hidden = (int)AtomPropertyType.Hidden;
		public const int Disabled = (int)AtomPropertyType.Disabled;
		public const int Locked = (int)AtomPropertyType.Locked;
		public const int Name = (int)AtomPropertyType.ObjectName;
		/// <summary>
		/// Tag is the only key in this class that takes Generic.
		/// </summary>
		public const int Tag = (int)AtomPropertyType.Generic;
		public const int HorizontalAlignment = (int)AtomPropertyType.HorizontalAlignment;
		public const int VerticalAlignment = (int)AtomPropertyType.VerticalAlignment;
	}

	/// <summary>
	/// Property-pane keys of search boxes.
	/// </summary>
	public static class DisplayGroup
	{
		/// <summary>
		/// These names don't follow their keys: Basic, State, Security, Identity and Actions carry
		/// the Hidden, Disabled, Locked, ObjectName and Events keys, so choose a member by its
		/// value when wiring a property.
		/// </summary>
		public const int Basic = (int)AtomPropertyType.Hidden;
		public const int State = (int)AtomPropertyType.Disabled;
		public const int Security = (int)AtomPropertyType.Locked;
		public const int Identity = (int)AtomPropertyType.ObjectName;
		public const int Actions = (int)AtomPropertyType.Events;
		public const int TextControl = (int)AtomPropertyType.VocabularyList;
		/// <summary>
		/// Hidden carries Generic, not AtomPropertyType.Hidden; in this class the Hidden key is
		/// held by Basic.
		/// </summary>
		public const int Hidden = (int)AtomPropertyType.Generic;
	}
}

namespace PelteMex.AtlasCore.Atom
{
	using PelteMex.Atom;

	/// <summary>
	/// Property-pane keys of buttons.
	/// </summary>
	public partial class Res
	{
		/// <summary>
		/// Res is partial, so a member added in another declaration of it must not reuse any of
		/// these names.
		/// </summary>
		public const int Type = (int)AtomPropertyType.ButtonType;
		public const int Symbol = (int)AtomPropertyType.Symbol;
		/// <summary>
		/// CaptionText takes RawText, while the plain text keys of the other classes take Text, so
		/// a button caption uses whatever editor RawText maps to, not the one for Text.
		/// </summary>
		public const int CaptionText = (int)AtomPropertyType.RawText;
		public const int CaptionRichText = (int)AtomPropertyType.RichText;
		public const int Image = (int)AtomPropertyType.SymEdit;
		public const int SoundCaption = (int)AtomPropertyType.SymbolSearch;
		public const int Symbolate = (int)AtomPropertyType.Symbolate;
		public const int SymbolLayout = (int)AtomPropertyType.SymLayout;
		/// <summary>
		/// HAlign and VAlign are text justification keys; the position alignment keys of buttons
		/// are HorzAlign and VertAlign below.
		/// </summary>
		public const int HAlign = (int)AtomPropertyType.HorizontalJust;
		public const int VAlign = (int)AtomPropertyType.VerticalJust;
		public const int Font = (int)AtomPropertyType.Font;
		public const int TextColor = (int)AtomPropertyType.FontColor;
		public const int TextBackground = (int)AtomPropertyType.FontBackgroundColor;
		public const int Appearance = (int)AtomPropertyType.SubClassId;
		public const int Shape = (int)AtomPropertyType.Shape;
		public const int BkgImageNormal = (int)AtomPropertyType.BkgImage;
		public const int Bg = (int)AtomPropertyType.BgColor;
		public const int BgGradient = (int)AtomPropertyType.BgGradient;
		public const int BgGradientColor = (int)AtomPropertyType.BgGradientColor;
		public const int Border = (int)AtomPropertyType.BorderColor;
		public const int BorderWidth = (int)AtomPropertyType.BorderWidth;
		public const int BorderLine = (int)AtomPropertyType.BorderStyle;
		/// <summary>
		/// Show and Active carry the Hidden and Disabled keys, so despite their names they select
		/// the same pane properties as Hidden and Disabled in the other classes.
		/// </summary>
		public const int Show = (int)AtomPropertyType.Hidden;
		public const int Active = (int)AtomPropertyType.Disabled;
		public const int Selectable = (int)AtomPropertyType.Selectable;
		public const int Locked = (int)AtomPropertyType.Locked;
		public const int Name = (int)AtomPropertyType.ObjectName;
		public const int Events = (int)AtomPropertyType.Events;
		public const int DragType = (int)AtomPropertyType.DragType;
		public const int HorzAlign = (int)AtomPropertyType.HorizontalAlignment;
		public const int VertAlign = (int)AtomPropertyType.VerticalAlignment;
		/// <summary>
		/// ContentMargin reuses ClientMargin, and RowSpacing below reuses LineLeading, the same key
		/// as BasicProperty.LineLeading.
		/// </summary>
		public const int ContentMargin = (int)AtomPropertyType.ClientMargin;
		public const int RowSpacing = (int)AtomPropertyType.LineLeading;
	}
}
