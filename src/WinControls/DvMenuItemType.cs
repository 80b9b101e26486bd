using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
    #region MenuItem

    public enum DvMenuItemType
    {
        Normal,
        RoundedWithImage,
        FlatWithImage,
        BUTTON,

        // Names the callers use for the same kinds: the notifications' items, and the items of a
        // flat split button (Toolbar) and of another split button (DropDown).
        Toggle = RoundedWithImage,
        Toolbar = FlatWithImage,
        DropDown = RoundedWithImage,
    }

    #endregion
}
