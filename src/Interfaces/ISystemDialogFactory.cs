/*
 * Returns a dialog of type T, constrained to IAtomSystemDialog, for a main window, with a flag for
 * displaying it.
 */
using System.Windows;

namespace PelteMex.Interfaces
{
    public interface ISystemDialogFactory
    {
        T GetSystemDialog<T>(IMainWindow mainWindow, bool display) where T : IAtomSystemDialog;
    }
}
