using System;
using System.Windows;

namespace PelteMex.Interfaces
{
    /// <summary>
    /// Base contract for system dialogs. Callers read the result of ShowDlg as a DialogReturn.
    /// </summary>
    public interface IAtomSystemDialog : IAtom, IDisposable
    {
        /// <summary>
        /// The result can also be a custom button (Button1 to Button3) or SystemClose, not only Ok
        /// or Cancel.
        /// </summary>
        DialogReturn ShowDlg();
        // List of Product Types that this dialog will show for
        ProductType AppliesToProductType { get; }
    }
}
