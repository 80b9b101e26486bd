using System;
using System.ComponentModel.Design;

namespace PelteMex.Atom
{
    /// <summary>
    /// Flags indicating additional specific abilities of an object.
    /// </summary>
    //
    // releated class : HitTestableFlags
    /*
     * Please keep the describing comments above each enum field.
     * 
     * When someone goes to modify this enum,
     * they should also update SelectionCursor.cs:SelectionCursor(AsIsDC AsIs,...)
     * to support the new selection cursor type:
     * 
     *  o   Selectable atoms use the "selectable" cursor.
     *  o   Atoms with Capability.Selectable and Capability.Editable enabled
     *      use the "accept-children selectable" cursor.
     *  o   Atoms with Capability.Selectable and Capability.AcceptChildren enabled
     *      use the "editable selectable" cursor.
     *  o   Atoms with Capability.Selectable, Capability.Editable, and Capability.AcceptChildren
     *      enabled use the "editable, accept-children selectable" cursor.
     *  o   Otherwise, the "selectable" cursor is used.
     */
    [Flags]
    public enum Capability : uint
    {
        /// <summary>
        /// Flags fit into 32 unsigned bits; bits 14 to 24 are free for more abilities.
        /// </summary>
        None = 0U, // empty flags value, use when a capability needs no flags
        Selectable = 1 << 0, // object may be selected
        Editable = 1 << 1, // contents may be edited
        Modifiable = 1 << 2, // object size, position, rotation may be edited
        AcceptChildren = 1 << 3, // container object will accept atom children
        ModifySelectable = 1 << 4, // object may be selected and modified
        Movable = 1 << 5, // mark an object as non-movable relative to its' parent 
        // in container != movable, page objects cannot be moved but may be selectable

        Saveable = 1 << 6, // mark an object as able to be saved to disk
        // ie: dynamic objects cannot be saved as part of a page definition
        Savable = Saveable,

        EditInPlace = 1 << 7, // mark an object as able to switch to edit mode at runtime
        Focusable = 1 << 8, // object can get focus
        TopLevel = 1 << 9, // object can be at top level, or may need to be contained
        Swappable = 1 << 10, // object can have its contents swapped at runtime
        SystemButton = 1 << 11, // object has unconfigurable background and borders, treated like a button
        Dynamic = 1 << 12, // object can adapt to changes in parents or final rendering environment
        DynamicArea = Dynamic,
        Sizable = 1 << 13, // object may resized
        // Flags that the system pickers set or clear; no atom reads them yet.
        AutoSelect = 1 << 14, // button scan setting
        HasVertScroll = 1 << 15,
        HasHorzScroll = 1 << 16,
        HasSelectedFeedback = 1 << 17,
        Interaction = 1 << 18, // object may be picked as a target of scripted interaction

        HitTestIgnoreSelf = 1 << 25, // ignore self object in a hit test
        HitTestClientRect = 1 << 26, // hit test the client rect instead of the bounding rect
        HitTestAllowDisabled = 1 << 27, // mark an object as able to be selected when disabled
        HitTestAllowHidden = 1 << 28, // mark an object as able to be selected when hidden
        HitTestAllowLocked = 1 << 29, // mark an object as able to be selected when locked

        /// <summary>
        /// Covers bits 24 to 31, so it also includes bits 30, 31 and 24 that no named flag uses
        /// yet; it holds hit-test flags only and no ability flags.
        /// </summary>
        HitTestAllFlags = 0xFF000000U
    }

    public enum OnSelectType
    {
        Down,
        Up,
        Cancel,
        Hold,
        Self,
        Hover
    }

    public enum MouseActionType
    {
        Down,
        Move,
        Up,
        DoubleClick,
        Wheel,
        SelectDown,
        SelectUp,
        SelectCancel
    }

    public enum InputMethodType
    {
        Null,
        TouchEnter,
        TouchExit,
        Scanning,
        MousePause,
        MAX_SelectionMethod
    }

    public enum MousePauseSelectType
    {
        Pause,
        ExternalSwitch
    }

    public enum SysButton
    {
        Dashboard,
        Copy,
        Cut,
        Paste,
        Save,
        Undo,
        Redo,
        ScanSelect1,
        ScanSelect2,
        SelectAll,
        DeselectAll,
        SelectNext,
        SelectPrevious,
        VolumeDown,
        VolumeUp,
        ZoomIn,
        ZoomOut,
        Run,
        Preview,
        ProjectSetup,
        Help,
        End
    }

    public enum ResizeMode
    {
        ResizeNone,
        ResizeNW,
        ResizeN,
        ResizeNE,
        ResizeE,
        ResizeSE,
        ResizeS,
        ResizeSW,
        ResizeW
    }

    /// <summary>
    /// Enum of possible movable object grab operations.
    /// </summary>
    public enum MovableObjectType
    {
        None, Move, Copy
    }

    #region ATOM ASSOCIATED ENUMS

    // For when to Draw an atom's highlight backgrounds.
    internal enum HighlightDrawTime
    {
        BeforeContent,
        AfterContent,
        All,
        Editing
    }

    /// <summary>
    /// Flags specifying which elements of a scroll host-view should be ignored for a
    /// given view look-up process.
    /// </summary>
    [Flags]
    public enum HostOverrideFlags : uint
    {
        None = 0U,

        SwipeStyle = 1 << 0,
        ScrollVis = 1 << 1,
        ScrollSize = 1 << 2,

        /// <summary>
        /// Combines all three flags (value 7) so that every scroll setting is ignored at once.
        /// </summary>
        All = SwipeStyle | ScrollVis | ScrollSize
    }
    #endregion
}
