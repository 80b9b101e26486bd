/*
 * Lists the sides a dropper header can align to. Default shares Right's value 0, so a
 * zero-initialized field reads as Right.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
    public enum DvControlDropperHeaderAlignment
    {
        Default = Right,
        Right = 0,
        Left
    }
}
