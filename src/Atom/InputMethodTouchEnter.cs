/*
 * Turns touch presses into selections of screen items, either at the moment of contact or after
 * the finger rests on one item for a hold time. Presses and moves hit-test the pointer and start a
 * hold timer in _clickStart, and the periodic OnUpdate calls DoSelection when that timer runs out.
 * After each selection, a release timer in _releaseStart blocks new presses and moves until it
 * expires. Both timers hold TickCount readings in milliseconds, and RESET_VAL means the timer is
 * not running.
 */
using System.Windows.Forms;
using PelteMex.LWData;

namespace PelteMex.Atom
{
    public class InputMethodTouchEnter : InputMethod
    {
        public const string SETTING_HOLDTIME    = "TouchEnterHoldTime";
        public const string SETTING_RELEASETIME = "TouchEnterReleaseTime";
        public const int DEFAULT_HOLDTIME       = 0;
        public const int DEFAULT_RELEASETIME    = 0;
        private const int RESET_VAL             = -1;


        
        private int _holdTime;
        private int _releaseTime;
        /// <summary>
        /// TickCount at which the finger came to rest on _curItem; OnUpdate selects once _holdTime
        /// ms have passed since then.
        /// </summary>
        private int _clickStart;
        /// <summary>
        /// TickCount of the last selection; while it is set, presses and moves are ignored until
        /// _releaseTime ms have passed.
        /// </summary>
        private int _releaseStart;
        private bool _mouseDown;
        private ScreenModelItem _curItem;
        private MouseEventArgs _curArgs;

        
        private bool WaitingOnReleaseTime
        {
            get { return (_releaseStart != RESET_VAL); }
        }
        
        private bool ClickInProgress
        {
            get { return (_clickStart != RESET_VAL); }
        }
        

        public InputMethodTouchEnter(IInputHandler inputHandler, Atom atom) :
            base(inputHandler, atom)
        {
            _type = InputMethodType.TouchEnter;
            _clickStart = RESET_VAL;
            _releaseStart = RESET_VAL;
        }

        public override void Reset(ScreenModelFlags flags)
        {
            _clickStart = RESET_VAL;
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
                // Binds both scan-select buttons to Keys.None and stores the results in the
                // hot-key fields of the base class.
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
            // A press during the release wait restarts the wait instead of counting as a touch.
            // Example: release time 1000, selection at 5000, press at 5800; the wait now ends at
            // 6800 instead of 6000.
            if (WaitingOnReleaseTime == true)
            {
                if (_releaseTime > 0)
                {
                    _releaseStart = System.Environment.TickCount;
                }
                return;
            }

            _mouseDown = true;
            _curItem = HitTest(e.Location);
            _curArgs = e;

            // With a hold time, OnUpdate makes the selection; with none, the item under the finger
            // is selected at once, and a press on empty space does nothing.
            if (_holdTime > 0)
            {
                _clickStart = System.Environment.TickCount;
            }
            else if ((_curItem != null) && (_curArgs != null))
            {
                DoSelection(_curItem, e);

                if (_releaseTime > 0)
                {
                    _releaseStart = System.Environment.TickCount;
                }
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if ((_mouseDown == false) || (WaitingOnReleaseTime == true))
            {
                return;
            }

            _curArgs = e;
            ScreenModelItem curItem = HitTest(e.Location);
            // Small motions inside the same item keep the running hold timer.
            if (curItem == _curItem)
            {
                return;
            }

            // Entering another item restarts the hold time from now, so with a zero hold time only
            // a press selects.
            _clickStart = RESET_VAL;
            if ((curItem != null) && (_holdTime > 0))
            {
                _clickStart = System.Environment.TickCount;
            }

            _curItem = curItem;
        }
        
        public override void OnMouseUp(MouseEventArgs e)
        {
            if (_mouseDown == false)
            {
                return;
            }

            // Lifting the finger cancels a pending hold.
            _mouseDown = false;
            _clickStart = RESET_VAL;
        }

        protected override void OnUpdate()
        {
            int	curTime = System.Environment.TickCount;

            if (WaitingOnReleaseTime == true)
            {
                if ((curTime - _releaseStart) >= _releaseTime)
                {
                    _releaseStart = RESET_VAL;
                }
                else
                {
                    return;
                }
            }
        
            if (ClickInProgress == false)
            {
                return;
            }
    
            // Example: hold time 500, finger lands at 1000; an update at 1400 waits, and one at
            // 1500 or later selects. Clearing _clickStart first makes the selection fire once per
            // stay on an item.
            if ((curTime - _clickStart) >= _holdTime)
            {
                _clickStart = RESET_VAL;
                
                if ((_curItem != null) && (_curArgs != null))
                {
                    DoSelection(_curItem, _curArgs);

                    if (_releaseTime > 0)
                    {
                        _releaseStart = System.Environment.TickCount;
                    }
                }
            }
        }
    }
}
