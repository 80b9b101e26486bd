using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
    #region GenericBoolYesNo

    /// <summary>
    /// A True/False value that is displayed as Yes/No.
    /// </summary>
    public enum GenericBoolYesNo
    {
        /// <summary>
        /// The numeric values match false (0) and true (1).
        /// </summary>
        No = 0,
        Yes = 1
    }

    #endregion

    public delegate void DvListViewItemSelectionChangedEventHandler( object sender, DvListViewItemSelectionChangedEventArgs e );
}
