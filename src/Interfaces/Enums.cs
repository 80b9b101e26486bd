/*
 * Shared enumerations and two delegates for the interface layer. Search categories and product
 * kinds are bit flags that combine with bitwise OR. The rest cover dialog results, computer-access
 * modes, special keys, and the top-or-bottom placement that IAtomSymbolatable.SymbolateLoc holds.
 * ShowDialogDelegate returns a DialogReturn, so a caller can run a dialog later and then read its
 * result.
 */
using System;


namespace PelteMex.Interfaces
{
    /// <summary>
    /// Each category owns one bit, so a mask such as Symbol | Page (1 | 2 = 3) selects both; bit 13
    /// has no member of its own.
    /// </summary>
    [Flags]
    public enum SearchType
    {
        None = 0,

        // Core Contents
        Symbol = 1 << 0,
        Page = 1 << 1,

        // The Big ones
        Vocabulary = 1 << 2,
        MyPhrases = 1 << 3,
        Slots = 1 << 4,
        Audio = 1 << 5,
        Text = 1 << 6,
        Video = 1 << 7,
        EBook = 1 << 8,

        // User Generated
        Actions = 1 << 9,
        Macros = 1 << 10,
        Remotes = 1 << 11,
        Project = 1 << 12,

        // Prediction
        PartemeToken = 1 << 14,
		/// <summary>
		/// 0x6000 is 0x2000 | 0x4000, so it carries the PartemeToken bit, and a test for
		/// PartemeToken on a SenseToken value comes out true.
		/// </summary>
		SenseToken = 0x6000,
		ProjectTemplate = 1 << 15,
		/// <summary>
		/// The script actions the action manager lists.
		/// </summary>
		ActionItems = 1 << 16,
		Gadget = 1 << 17,
		/// <summary>
		/// Gadgets and SymbolsOnly only rename Gadget and Symbol; values that are equal cannot be
		/// told apart at run time.
		/// </summary>
		Gadgets = Gadget,
		SymbolsOnly = Symbol,
        /// <summary>
        /// 0xFFFFFF sets bits 0 to 23, covering every named category (the highest is bit 17) and
        /// the spare bits up to 23.
        /// </summary>
        All = 0xFFFFFF
    }

    /// <summary>
    /// Powers of two from 1 to 256, so IAtomSystemDialog.AppliesToProductType can name several
    /// products at once; Unknown (0) names none.
    /// </summary>
    [Flags]
    public enum ProductType
    {
        Unknown = 0,
        Xpress = 1,
        XpressDesktopEditor = 2,
        Series6 = 4,
		Atlas = 8,
		AtlasPlayer = 16,
		AtlasUI = 32,
		BMS = 64,
		ESA = 128,
		Designer = 256,
    };

    public enum DialogReturn
    {
        None,
        Ok,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        Button1,
        Button2,
        Button3,
        SystemClose,
        YesToAll,
        NoToAll,
        /// <summary>
        /// Alias of Ok with the value 1, so either spelling compares equal.
        /// </summary>
        OK = Ok
    }

    public enum ComputerAccessType
    {
        None,
        AccessIT,
        BluetoothAccessIT
    }

    public enum ComputerAccessSpecialKey
    {
        Enter,
        Escape,
        F1,
        F2,
        F3,
        F4,
        F5,
        F6,
        F7,
        F8,
        F9,
        F10,
        F11,
        F12,
        PrintScr,
        SysRq,
        ScrollLock,
        Pause,
        Break,
        Backspace,
        CapsLock,
        LeftShift,
        RightShift,
        LeftCtrl,
        RightCtrl,
        LeftAlt,
        RightAlt,
        Ins,
        NumKeypadIns,
        Home,
        NumKeypadHome,
        PageUp,
        NumKeypadPageUp,
        Del,
        NumKeypadDel,
        End,
        NumKeypadEnd,
        PageDown,
        NumKeypadPageDown,
        Up,
        NumKeypadUp,
        Left,
        NumKeypadLeft,
        Right,
        NumKeypadRight,
        Down,
        NumKeypadDown,
        NumLock,
        NumKeypadDivide,
        NumKeypadMultiply,
        NumKeypadSubtract,
        NumKeypadAdd,
        NumKeypadEnter,
        NumKeypad0,
        NumKeypad1,
        NumKeypad2,
        NumKeypad3,
        NumKeypad4,
        NumKeypad5,
        NumKeypad6,
        NumKeypad7,
        NumKeypad8,
        NumKeypad9,
        NumKeypadDecimal,
        NumKeypadEqual,
        Option,
        Command,
        F13,
        F14,
        F15,
        Tab,
        Clear
    }

    public enum SymbolateLocation
    {
        OnTop,
        OnBottom
    }


    public delegate DialogReturn ShowDialogDelegate();
    public delegate void UnpackCompleteCallbackDelegate();
}
