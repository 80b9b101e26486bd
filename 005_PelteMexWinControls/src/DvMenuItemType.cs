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
        Toggle,
        Toolbar,
        DropDown,
    }

    #endregion
}
