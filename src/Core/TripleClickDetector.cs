/*
 * Counts left-button-up messages seen by a Windows Forms message filter and raises tripleClick
 * when three arrive with each gap within the system double-click time; returning false lets every
 * message through.
 */
using System;
using SpeechLib;
using Microsoft.Win32;

namespace PelteMex.Core
{
    public class TripleClickDetector : System.Windows.Forms.IMessageFilter
    {
        public event TripleClickHandler tripleClick;
        public delegate void TripleClickHandler();

        DateTime _lastClick = DateTime.MinValue;
        Int32 _clickCount = 0;

        public bool PreFilterMessage(ref System.Windows.Forms.Message m)
        {
            if (m.Msg == 514) //WM_LBUTTONUP
            {
                // A slow click restarts the count at 1, since it begins a new sequence; with a 500
                // ms limit, clicks at 0, 200 and 900 ms leave the count at 1.
                if (_clickCount == 0
                    || DateTime.Now.Subtract(_lastClick).TotalMilliseconds <= System.Windows.Forms.SystemInformation.DoubleClickTime)
                {
                    _clickCount++;

                    if (_clickCount == 3)
                    {
                        if (tripleClick != null)
                            tripleClick();

                        _clickCount = 0;
                    }
                }
                else
                    _clickCount = 1;

                _lastClick = DateTime.Now;
            }
            return false;
        }
    }
}
