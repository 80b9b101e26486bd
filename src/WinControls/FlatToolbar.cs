/*
 * Declares the enums used to draw toolbars: button states, button kinds with caller aliases, and
 * toolbar layouts. The aliases add no new values, so button kinds collapse to seven distinct
 * values.
 */
using System.Drawing.Drawing2D;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Security.Permissions;
using Microsoft.Win32;

namespace PelteMex.WinControls
{
    #region Enumerations

    public enum State
    {
        Normal,
        Pressed,
        Hot,
        Disabled
    }

    public enum DvToolbarButtonType
    {
        Normal,
        Drop,
        Split,
        Close,
        FlatNormal,
        FlatSplit,
        GradTextOnly,

        // Names the callers use for the same kinds: every type from Flat up draws flat.
        Flat = FlatNormal,
        /// <summary>
        /// Each alias shares its target's value, so Button, Toggle and CheckBox are the same value
        /// as Normal at run time, and a switch on this enum cannot give them separate cases.
        /// </summary>
        Button = Normal,
        PUSH_BUTTON = Normal,
        Toggle = Normal,
        CheckBox = Normal,
        DropDown = Drop,
        SPLIT_BUTTON = Split,
        SplitToggle = Split,
        SplitDown = FlatSplit,
        Text = GradTextOnly
    }

    public enum DvToolbarType
    {
        Normal,
        Flat,
        Fixed
    }

    #endregion
}
