using System;
using PelteMex.Core;
using System.Windows.Forms;
using System.Runtime.Serialization; // Serializable
using PelteMex.Interfaces;

using PelteMex.CoreDialogs;
using PelteMex.AppManager;
using PelteMex.AseCore.Ast;
using PelteMex.LWData; 

namespace PelteMex.Atom
{
    public enum HitTestContext
    {
        Unspecified = 0,
        MouseDown,
        MouseMove,
        MouseUp,
        MouseDoubleClick,
        SelectDown,
        SelectUp
    }



    /// <summary>
    /// Flags indicating additional specific abilities of an object.
    /// </summary>
    [Flags]
    public enum ScreenModelFlags : int
    {
        Selectable = 1,				// can participate in selection
        DragSource = 1 << 1,		// can start drag operation
        DragTarget = 1 << 2,		// can be destination of a drag operation
        /// <summary>
        /// Bits 3 to 11 are unused, leaving room for more flags between DragTarget and GroupScan.
        /// </summary>
        GroupScan = 1 << 12,        // item in group scan
    }
}
