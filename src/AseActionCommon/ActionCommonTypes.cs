using System;

namespace PelteMex.AseActionCommon
{
	/// <summary>
	/// Each category is a distinct power-of-two bit, so one action can belong to several
	/// categories.
	/// </summary>
	[Flags]
	public enum ActionCategory : long
	{
		None			= 0L,
		/// <summary>
		/// The attribute gives the resource key for the display name and the group the category is
		/// listed under.
		/// </summary>
		[CategoryAttr("AtomButtonRef_CategoryKey", CategoryGroup.ScreenObject)]
		Buttons			= 1L,
		[CategoryAttr("AtomCheckboxRef_CategoryKey", CategoryGroup.ScreenObject)]
		CheckRadio		= 2L,
		[CategoryAttr("Color_CategoryKey", CategoryGroup.Appearance)]
		Color			= 4L,
		[CategoryAttr("DateTimeClassCategory", CategoryGroup.Programming)]
		DateTime		= 8L,
		[CategoryAttr("Dict_CategoryKey", CategoryGroup.Programming)]
		Dictionary		= 16L,
		[CategoryAttr("Font_CategoryKey", CategoryGroup.Appearance)]
		Font			= 32L,
		[CategoryAttr("AtomLabelRef_CategoryKey", CategoryGroup.ScreenObject)]
		Label			= 64L,
		[CategoryAttr("AtomLineRef_CategoryKey", CategoryGroup.ScreenObject)]
		Line			= 128L,
		[CategoryAttr("AtomMessageWindowRef_CategoryKey", CategoryGroup.ScreenObject)]
		MessageWindow	= 256L,
		[CategoryAttr("MCQ_CategoryKey", CategoryGroup.ScreenObject)]
		MultipleChoice	= 512L,
		[CategoryAttr("AtomPageRef_CategoryKey", CategoryGroup.ScreenObject)]
		PagePopup		= 1024L,
		[CategoryAttr("Programming_CategoryKey", CategoryGroup.Programming)]
		Programming		= 2048L,
		[CategoryAttr("AseType_CategoryKey", CategoryGroup.ScreenObject)]
		ScreenObjects	= 4096L,
		[CategoryAttr("SizePositionClassCategory", CategoryGroup.Appearance)]
		SizePosition	= 8192L,
		[CategoryAttr("AudioVideoActions_CategoryKey", CategoryGroup.AudioVideoSpeech)]
		Sound			= 16384L,
		[CategoryAttr("SpeakTextCategory_DescriptionKey", CategoryGroup.AudioVideoSpeech)]
		Speech			= 32768L,
		[CategoryAttr("SpeechStyle_CategoryKey", CategoryGroup.Programming)]
		SpeechStyle		= 65536L,
		[CategoryAttr("AtomSymbolRef_CategoryKey", CategoryGroup.ScreenObject)]
		Symbol			= 131072L,
		[CategoryAttr("AtomSystem_CategoryKey", CategoryGroup.Programming)]
		System			= 262144L,
		[CategoryAttr("AtomSystemKeyboard_CategoryKey", CategoryGroup.ScreenObject)]
		SystemKeyboard	= 524288L,
		[CategoryAttr("AtomTabControlRef_CategoryKey", CategoryGroup.ScreenObject)]
		TabControl		= 1048576L,
		[CategoryAttr("Variable_CategoryKey", CategoryGroup.Programming)]
		Variable		= 2097152L,
		[CategoryAttr("AtomVideoRef_CategoryKey", CategoryGroup.AudioVideoSpeech)]
		VideoControl	= 4194304L,
		[CategoryAttr("VocabularyCategory", CategoryGroup.Programming)]
		Vocabulary		= 8388608L,
		[CategoryAttr("StringClassCategory", CategoryGroup.Programming)]
		String			= 16777216L,
		[CategoryAttr("ComputerAccessActions_CategoryKey", CategoryGroup.Programming)]
		ComputerAccess	= 33554432L,
		[CategoryAttr("AtomVocabularyListRef_CategoryKey", CategoryGroup.Programming)]
		VocabularyList	= 67108864L,
		[CategoryAttr("MathClassCategory", CategoryGroup.Programming)]
		Math			= 134217728L,
		[CategoryAttr("Crawler_CategoryKey", CategoryGroup.Programming)]
		Crawler			= 268435456L,
		[CategoryAttr("Database_CategoryKey", CategoryGroup.Programming)]
		Database		= 536870912L,
		[CategoryAttr("Xml_CategoryKey", CategoryGroup.Programming)]
		Xml				= 1073741824L,
		/// <summary>
		/// Bit 31 and above exceed Int32, which is why the enum is based on long; 2147483648 is
		/// 2^31.
		/// </summary>
		[CategoryAttr("AtomSearchBoxRef_CategoryKey", CategoryGroup.ScreenObject)]
		SearchBox		= 2147483648L,
		[CategoryAttr("AtomGroupBoxRef_CategoryKey", CategoryGroup.ScreenObject)]
		GroupBox		= 4294967296L
	}

	public enum CategoryGroup
	{
		[CategoryGroupAttr("Group_ScreenObjs")]
		ScreenObject		= 0,
		[CategoryGroupAttr("Group_Appearance")]
		Appearance			= 1,
		[CategoryGroupAttr("Group_Programming")]
		Programming			= 2,
		[CategoryGroupAttr("Group_AudVidSpeech")]
		AudioVideoSpeech	= 3
	}

	/// <summary>
	/// Flags combine with |, e.g. Default | Builtin is 33.
	/// </summary>
	[Flags]
	public enum ActionFlags
	{
		/// <summary>
		/// Builtin actions come with the engine rather than from user macros.
		/// </summary>
		Builtin		= 1,
		Function	= 2,
		Macro		= 4,
		LH			= 8,
		RH			= 16,
		Default		= 32,
		Hidden		= 64,
		/// <summary>
		/// Used with the isPowerUser argument of EnumActions to filter what is listed.
		/// </summary>
		PowerUser	= 128,
		/// <summary>
		/// The action returns a value, so it can stand in an expression or a condition.
		/// </summary>
		Conditional	= 256,
		/// <summary>
		/// The action returns nothing and can only stand as a statement.
		/// </summary>
		NonConditional	= 512,
		/// <summary>
		/// Usable in a script: as a statement or as a value (the editors list only these).
		/// </summary>
		Support		= LH | RH,
		/// <summary>
		/// Gives a value; the name the expression editor asks by.
		/// </summary>
		CF_HasReturnValue	= Conditional,
		/// <summary>
		/// A macro call that may give a value, as the script editor inserts one.
		/// </summary>
		Returns		= Macro | Conditional
	}

	public enum ActionNumberSliderType
	{
		None	= 0,
		/// <summary>
		/// A pause: the slider counts milliseconds, the parameter seconds; Seconds is the same.
		/// </summary>
		Pause	= 1,
		Seconds	= Pause
	}

	public enum ActionParamType
	{
		Expression		= 0,
		Variable		= 1,
		Enum			= 2,
		Verbose			= 3,
		This			= 4,
		Bool			= 5,
		PlainText		= 6,
		ScreenObject	= 7,
		Page			= 8,
		Popup			= 9,
		Symbol			= 10,
		VideoFile		= 11,
		AudioFile		= 12,
		TextFile		= 13,
		ImageFile		= 14,
		MacroName		= 15,
		Slot			= 16,
		Tag				= 17,
		Tags			= 18,
		Key				= 19,
		Morph			= 20,
		NumSlider		= 21,
		RichText		= 22,
		RemoteName		= 23,
		Color			= 24,
		Activity		= 25,
		FilePicker		= 26,
		ExeFilePicker	= 27,
		FileSaver		= 28,
		Recording		= 29,
		/// <summary>
		/// A parameter declared without an ActionParam attribute.
		/// </summary>
		Object			= 30,
		/// <summary>
		/// A parameter the engine fills from its heap; the expression editor does not list it.
		/// </summary>
		AP_HEAP			= 31,
		/// <summary>
		/// The names the designer's code window host asks by.
		/// </summary>
		LongText		= PlainText,
		Boolean			= Bool,
		Page2			= Popup,
		MorphVariant	= Morph,
		StringPicker	= Slot,
		NumberSlider	= NumSlider,
		RichTextParser	= RichText,
		Audio			= AudioFile,
		Image			= ImageFile,
		ExecutableFile	= ExeFilePicker,
		Video			= VideoFile,
		InputFile		= FilePicker,
		DataFile		= TextFile,
		OutputFile		= FileSaver,
		Atom			= ScreenObject
	}

	/// <summary>
	/// Callback invoked once per action during enumeration; tag carries caller data.
	/// </summary>
	public delegate void ActionEnumDelegate(string name, string description, string prototype, string uid, ActionCategory categories, ActionFlags flags, object tag);

	public interface IActionMacro
	{
		string		Name			{ get; }
		string		Description		{ get; }
	}

	public interface IActionStore
	{
		void		EnumActions(ActionEnumDelegate callback, bool isPowerUser);
	}
}
