namespace PelteMex.Atom
{
    /// <summary>
    /// A = 1 through Z = 26 follow the alphabet order, so each letter's value is its position; the
    /// brackets are pinned at 27 and 29, leaving 28 unused.
    /// </summary>
    public enum CtrlKey
    {
        A = 1, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        LeftBracket = 27,
        RightBracket = 29
    };

    public enum CursorMove
    {
        Left,
        Right,
        Up,
        Down,
        Home,
        End,
        WordForward,
        WordBack,
        SentenceForward,
        SentenceBack,
        ParagraphForward,
        ParagraphBack,
        DocumentBegin,
        DocumentEnd,
        ParagraphBegin,
        ParagraphEnd,
        SelectionStart,
        SelectionEnd,
        PageUp,
        PageDown,
        First = DocumentBegin
    };

    /// <summary>
    /// Hold modifier  keys
    /// Public Service note
    /// As this is a bit mask:
    /// The values should be in increasing order
    /// New values should come with a new number. i.e. 1, 2, 4, I don't think 2.5 has meaning in this one
    /// 
    /// Lastly, the UI currently supports shift control and alt. These values are sent to various systems
    /// such as the UI which interprets the data and objects based on it. Be sure you add the new
    /// key modifier to those other locations so the system is in alignment.
    /// </summary>
    public enum ModifierKeys : int
    {
        /// <summary>
        /// Each modifier owns one bit, so combinations are sums, for example Shift | Alt gives 5.
        /// </summary>
        None = 0, // No modifiers as found in SendKeyCommand
        Shift = 1 << 0,
        Control = 1 << 1,
        Alt = 1 << 2,
        AltGr = 1 << 3,
        CapsLock = 1 << 4
    }

    /// <summary>
    /// Values are the matching character codes, so a char can be cast straight to this enum.
    /// </summary>
    public enum SpecialKey
    {
        Enter = 13,
        Escape = 27,
        Tab = 9,
    }
}
