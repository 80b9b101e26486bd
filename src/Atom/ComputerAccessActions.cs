using System.Windows.Forms;
using PelteMex.AseActionCommon;
using PelteMex.Core;

namespace PelteMex.Atom
{
    /// <summary>
    /// These are the computer-access actions. MainWindow must be assigned before any action that
    /// needs the window runs.
    /// </summary>
    [ActionAttr(null, null, null, ActionCategory.ComputerAccess)]
    public static class ComputerAccessActions
    {
        // Number of milliseconds to wait between sending mouse event sequences
        const int _moveDelay = 100;
        // Number of points to move for slow, medium and fast moves
        const int _slowDelta = 1;
        const int _mediumDelta = 10;
        const int _fastDelta = 25;

        private static MainWindow _mainWnd;

        public static MainWindow MainWindow
        {
            get { return _mainWnd; }
            set 
            {
                _mainWnd = value;
            }
        }
    }
}
