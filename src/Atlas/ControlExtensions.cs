using System;
using System.Windows.Forms;

namespace PelteMex.Atlas
{
    /// <summary>
    /// Lets callbacks from sync and download threads update the dashboard's controls.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action on the control's own thread, waiting for it; a control already disposed
        /// is left alone.
        /// </summary>
        public static void SafeInvoke(this Control control, Action action)
        {
            if (control.IsDisposed || control.Disposing)
                return;
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
    }
}
