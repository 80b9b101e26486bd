/*
 * Selects screen items when the finger lifts rather than when it lands, so the user can slide
 * across the screen and choose the item under the point of release. Presses and moves hit-test the
 * pointer and highlight the item under it. When a hold time is set, _okToSelect becomes true only
 * after OnUpdate sees the finger rest that long on one item. OnMouseUp then selects at once or
 * starts a release timer, and OnUpdate selects when that timer expires unless a new press cancels
 * it first.
 */
using System.Windows.Forms;
using PelteMex.LWData;

namespace PelteMex.Atom
{
    public class InputMethodTouchExit : InputMethod
    {
        public const string SETTING_HOLDTIME		= "TouchExitHoldTime";
        public const string SETTING_RELEASETIME     = "TouchExitReleaseTime";
        public const int DEFAULT_HOLDTIME			= 0;
        public const int DEFAULT_RELEASETIME        = 0;
        private const int RESET_VAL                 = -1;


        
        private int _holdTime;
        private int _releaseTime;
        private int _clickStart;
        private int _releaseStart;
        /// <summary>
        /// True once lifting may select _curItem: at the press when there is no hold time, or after
        /// the hold time has passed.
        /// </summary>
        private bool _okToSelect;
        private bool _mouseDown;
        private ScreenModelItem _curItem;
        private MouseEventArgs _curArgs;

        
        private bool ClickInProgress
        {
            get { return (_clickStart != RESET_VAL); }
        }
        private bool WaitingOnReleaseTime
        {
            get { return (_releaseStart != RESET_VAL); }
        }
        

        public InputMethodTouchExit(IInputHandler inputHandler, Atom atom) :
            base(inputHandler, atom)
        {
            _type = InputMethodType.TouchExit;
            _clickStart = RESET_VAL;
            _releaseStart = RESET_VAL;
        }

        public override void Reset(ScreenModelFlags flags)
        {
            _clickStart = RESET_VAL;
            _releaseStart = RESET_VAL;
            _okToSelect = false;
            _mouseDown = false;
            _curItem = null;
            _curArgs = null;
            base.Reset(flags);
        }

        public override void ReloadSettings()
        {
            _holdTime = LWDataManager.Settings.GetInteger(SETTING_HOLDTIME, DEFAULT_HOLDTIME);
            _releaseTime = LWDataManager.Settings.GetInteger(SETTING_RELEASETIME, DEFAULT_RELEASETIME);

            if (_targetAtom != null)
            {
                Keys dummyKey1 = Keys.None;
                Keys dummyKey2 = Keys.None;
                _targetAtom.MainWindow.AppMngr.SetHotKey(dummyKey1, Keys.None,
                                                         SysButton.ScanSelect1, true,
                                                         out _switch1HotKey);
                _targetAtom.MainWindow.AppMngr.SetHotKey(dummyKey2, Keys.None,
                                                         SysButton.ScanSelect2, true,
                                                         out _switch2HotKey);
            }

            base.ReloadSettings();
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            if (WaitingOnReleaseTime == true)
            {
                // A press during the release wait cancels the pending selection. Example: release
                // time 300, lift at 2000, press at 2200 calls Reset and nothing is selected; if
                // there is no press by 2300, OnUpdate selects.
                Reset();
                return;
            }

            _mouseDown = true;
            _curItem = HitTest(e.Location);
            _curArgs = e;

            // With no hold time, the press can select at once and its item is highlighted;
            // otherwise both wait for OnUpdate.
            if (_holdTime > 0)
            {
                _clickStart = System.Environment.TickCount;
            }
            else
            {
                _okToSelect = true;
                if (_curItem != null)
                {
                    HighlightItem(_curItem, true, true);
                }
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (_mouseDown == false)
            {
                return;
            }

            ScreenModelItem curItem = HitTest(e.Location);
            if ((curItem == _curItem) &&
                ((curItem == null) || (_curItem == null) || (curItem.Identifier == _curItem.Identifier)))
               
            {
                return;
            }

            _curArgs = e;
            _clickStart = RESET_VAL;
    
            // Leaving an item always removes its highlight, so only the item under the finger
            // stays lit.
            if (_curItem != null)
            {
                HighlightItem(_curItem, false, true);
            }

            if (curItem != null)
            {
                // Each newly entered item needs its own hold time. With no hold time, _okToSelect
                // keeps the value set at the press, so sliding and then lifting selects the item
                // under the finger.
                if (_holdTime > 0)
                {	 
                    _okToSelect = false;
                    _clickStart = System.Environment.TickCount;
                }
                else
                {
                    HighlightItem(curItem, true, true);
                }
            }

            _curItem = curItem;
        }
        
        public override void OnMouseUp(MouseEventArgs e)
        {
            _mouseDown = false;

            // Lifting over empty space, or before the hold time is over, selects nothing and stops
            // any running hold timer.
            if ((_okToSelect == true) && (_curItem != null))
            {
                if (_releaseTime > 0)
                {
                    // Delays the selection so that OnUpdate makes it after _releaseTime ms, using
                    // the args stored by the last press or move.
                    _releaseStart = System.Environment.TickCount;
                }
                else
                {
                    DoSelection(_curItem, e);
                }
            }
            else
            {
                _clickStart = RESET_VAL;
            }
        }

        protected override void OnUpdate()
        {
            int	curTime = System.Environment.TickCount;

            if (WaitingOnReleaseTime == true)
            {
                if ((_curItem != null) && ((curTime - _releaseStart) >= _releaseTime))
                {
                    DoSelection(_curItem, _curArgs);
                }
            }
            else if (ClickInProgress == true)
            {
                // Example: hold time 400, item entered at 3000; the first update at or after 3400
                // makes it selectable and highlights it, even if the finger stays down.
                if ((curTime - _clickStart) >= _holdTime)
                {
                    _okToSelect = true;
                    _clickStart = RESET_VAL;
                    
                    if ((_curItem != null)&&(_curItem.Highlighted ==false))
                    {
                        HighlightItem(_curItem, true, true);
                    }
                }
            }
        }
    }
}
