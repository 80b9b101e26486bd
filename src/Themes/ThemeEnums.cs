/*
 * Theme enumerations for shape drawing commands, button content layout, line styles, clipping,
 * gradients and shape kinds. Every member has an explicit number starting at 0. So the first
 * member is each enum's default, and reordering the file leaves stored values unchanged.
 */
namespace PelteMex.Themes
{
    public enum ShapeCmd
    {
        None    = 0,
        Close   = 1,
        Start   = 2
    }

    /// <summary>
    /// Values 0 to 5 and 6 to 11 form the two groups the inner comments describe, so any value
    /// below 6 belongs to the first group.
    /// </summary>
    public enum ButtonLayout
    {
        // Subclass of ShapeElement and have an image pos based on outerrect also clip outer to inner
        TopLeft = 0,
        TopCenter = 1,
        TopRight = 2,
        BottomLeft = 3,
        BottomCenter = 4,
        BottomRight = 5,

        // Subclass of ShapeElement
        LabelOnlyLeft = 6,
        LabelOnlyCenter = 7,
        LabelOnlyRight = 8,
        LabelLeftSymbolRight = 9,
        SymbolOnly = 10,
        LabelRightSymbolLeft = 11
    }

    public enum ShapeElement
    {
        Line    = 0,
        Arc     = 1,
        Ellipse = 2
    }

    /// <summary>
    /// Maybe is 0, so an unset field means Maybe rather than Always or Never.
    /// </summary>
    public enum ThemePropDefer
    {
        Maybe = 0,
        Always = 1,
        Never = 2
    }

    public enum ThemeRect
    {
        Client = 0,
        Window = 1
    }

    public enum ThemeSubClassGroup
    {
        System  = 0,
        User    = 1,
        Generic = 2
    }

    public enum ThemeLineStyle
    {
        Solid = 0,
        SquareDot = 1,
        SquareDash = 2,
        SquareDashDot = 3,
        RoundDot = 4,
        RoundDash = 5,
        RoundDashDot = 6,
        Round = 7,
    }

    public enum ThemeClipContent
    {
        Fit     = 0,
        Fill    = 1,
        None    = 2
    }

    /// <summary>
    /// Folder2 sits at 23, after Frame3, rather than beside Folder (6), so every other shape keeps
    /// its number.
    /// </summary>
    public enum ShapeType
    {
        Rectangle       = 0,
        RoundedRect1    = 1,
        RoundedRect2    = 2,
        RoundedRect3    = 3,
        RoundedRect4    = 4,
        RectangleChiseledEdge    = 5,
        Folder          = 6,
        Circle          = 7,
        Capsule         = 8,
        Triangle        = 9,
        Hexagon         = 10,
        Octagon         = 11,
        Explosion       = 12,
        SpeechBubble    = 13,
        Cloud           = 14,
        LeftArrow       = 15,
        RightArrow      = 16,
        UpArrow         = 17,
        DownArrow       = 18,
        Checkmark       = 19,
        Frame1          = 20,
        Frame2          = 21,
        Frame3          = 22,
        Folder2         = 23
    }

    /// <summary>
    /// Right/Left (1–2) and Down/Up (3–4) are opposite pairs, 5–8 are the four diagonals, and 9–14
    /// are In/Out pairs; Glass is 15.
    /// </summary>
    public enum ThemeGradient
    {
        None            = 0,    // Pick a safe color for border.
        Right           = 1,
        Left            = 2,
        Down            = 3,
        Up              = 4,
        DownRight       = 5,
        DownLeft        = 6,
        UpRight         = 7,
        UpLeft          = 8,
        CircleIn        = 9,
        CircleOut       = 10,
        HorizontalIn    = 11,
        HorizontalOut   = 12,
        VerticalIn      = 13,
        VerticalOut     = 14,
        Glass           = 15
    
    }
}
