using System;
namespace PelteMex.Atom
{
	/// <summary>
	/// None is zero, so a default-initialised value means no accent.
	/// </summary>
	public enum AccentKey
	{
		None,
		Acute,
		Grave,
		Cedilla,
		Umlaut,
		Tilde,
		Circumflex
	}

	public enum AtomArrangeType
	{
		Row,
		Column,
	}

	public enum AtomLayoutType
	{
		FreeForm,
		Fill,
		AutoCenter,
		AutoGrid,
		AutoCircular,
		Grid
	}

	/// <summary>
	/// MAX_APP_MODE equals None, so it gives the count of real modes (4) and can bound a per-mode
	/// array.
	/// </summary>
	public enum ApplicationMode
	{
		Use,
		Design,
		Modify,
		Swap,
		/// <summary>
		/// Sits after the real modes so that MAX_APP_MODE can alias it without renumbering them.
		/// </summary>
		None,	// Used by PageRef to represent that no association is currently made
		MAX_APP_MODE = None,
		Presentation = Design	// pages shown for design-time runs, whose use-mode events stay quiet
	}


	public enum AtomScrollType
	{
		None,
		Horizontal,
		Vertical,
		Both
	}

	public enum AtomScrollVisibility
	{
		Off,
		On,
		Auto
	}

	public enum AtomSwipeStyle
	{
		None,
		Free,
		Page
	}


	// This enum is used in the AtomProps class and then
	// in Atom.GetProperties, all in a generic manner, so the values
	// here will map to specific Atoms indirectly through property names
	// at runtime
	public enum AtomPropertyType
	{
		Text = 0,
		Font = 1,
		SubClassId = 5,
		Shape,
		BgColor,
		BgGradient,
		BgGradientColor,
		BorderColor,
		BorderWidth,
		BorderStyle,
		SymLayout,
		Hidden,
		Disabled,
		ObjectName,
		Events,
		Symbol,
		VocabularyList,
		Locked,
		Video,
		VideoPreview,
		BasicColor,
		TagList,
		RichText,
		RawText,
		Symbolate,
		FontColor,
		AtomLayoutType,
        GridRows,
        GridCols,
        GridMargin,
        GridInsert,
        GridSnap,
        GridVisible,
        AutoArrange,
        AutoInsert,
        ButtonType,
		FontBackgroundColor,
		HorizontalJust,
		VerticalJust,
        CheckStateSymbol,
        UncheckStateSymbol,
        CheckboxType,
		MultipleChoiceAnswers,
		Selectable,
		Theme,
		SymbolSearch,
		IsTarget,
		DragType,
		SymbolateMode,
		BkgImage,
		BkgImagePressed,
		BkgImageHot,
		BkgImageWrap,
		TargetScanType,
		HorizontalAlignment,
		VerticalAlignment,
		Scannable,
		HorizontalPages,
		VerticalPages,
		DataBinding,
		ClientMargin,
        LineLeading,
		SymEdit,

		/// <summary>
		/// Pinned well above the implicit run so that adding new named properties never collides
		/// with it.
		/// </summary>
		Generic = 1000, // Used by AsProperties to denote a custom property, not one of the above
	};


    // this enum controls which window is used for a given AtomPropertyType
    // does not include an entry for properties that are handled in the AtomGeneralPropertyGrid
    public enum AtomPropertyGroup
    {
        Type,
        Layout,
        Content,
        Background,
        Font,
        Symbolate,
        Theme,
        Style,
        StyleOverride,
        Status,
        Programming,
        DragNDrop
    };


	public enum AtomSelectType
	{
		None,
		Rectangle,
		Content
	};

	/// <summary>
	/// Bit values so that several transforms can be combined, for example Position | Size gives 3.
	/// </summary>
	[Flags]
	public enum AtomTransformType
	{
		None = 0,
		Position = 1,
		Size = 2,
		Scale = 4,
		Scroll = 8,
		Offset = 16,
		Rotation = 32
	};

	public enum AtomOptionVisibility
	{
		DesignOnly,
		Always,
		Never
	}

	/// <summary>
	/// _Max equals the number of image types (3), so it can size an array indexed by this enum.
	/// </summary>
	public enum AtomImageType
	{
		Normal,
		Pressed,
		Hot,

		_Max, // Don't add types after this
	}

	public enum AtomImageWrap
	{
		Actual,
		Stretch,
		Tile
	};

    public enum AtomGridSnapType
    {
        Fill,
        Center
    }

    public enum AtomGridInsertType
    {
        ShiftRight,
        ShiftDown,
        Replace,
        EmptyOnly,
        Swap
    }

    public enum AutogrowLabel
    {
        None,
        Width,
        Height,
        Both
    }

    public enum FillOrder
    {
        RowCol,
        ColRow
    }

    public enum GroupScanType
    {
        Default,
        Custom,
        PassThrough,
        AlwaysScan
    }

    public enum EditInPlaceCmd
    {
        Start,
        Cancel,
        Finish
    }

    public enum EventObjectType
    {
        ThisObject,
        DragObject,
        TargetObject,
        IsMouse,
        IsHighlight,
        ActivityName,
        MAX_OBJECT_TYPE,
        Page = ThisObject
    }

    public enum MultipleChoiceLayout
    {
        QuestionLeftOfAnswers,
        QuestionRightOfAnswers,
        QuestionAboveAnswers,
        QuestionBelowAnswers
    }

    public enum SmartSymLayout
    {
        TopCenter,			// Top, Center - original Smartsymbols appearance
        BottomCenter,		// Bottom, Center
        SymbolOnly,			// Covers entire button area
        LabelRightSymbolLeft,	// Symbol on left, Text on right
        LabelLeftSymbolRight, // Symbol on right, Text on left
        LabelOnlyCenter		// Text only, no symbol
    };

	public enum ButtonType
	{
		Standard,
		Symbolate,
		WordPredictor,
		Group,
		PhrasePredictor,
		CharPredictor
	};

	public enum ButtonTypeForPicker
	{
		Standard,
		Symbolate,
		WordPredictor,
		Group
	};

    public enum CheckboxType
    {
        CheckBox,
        RadioButton
    };


    /// <summary>
    /// target scan types.
    /// </summary>
	public enum AtomTargetScanType
	{
		Scan,
		ScanAndPosition,
		Disable
	};
};
