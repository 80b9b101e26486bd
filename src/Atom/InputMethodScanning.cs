/*
 * Drives switch-access scanning: screen items are grouped into rows, columns or a linear sequence,
 * highlighted one step at a time, and chosen with one or two switches. BuildScanModel turns the
 * screen model into the 2D _scanModel (group by item). MoveScanNext advances the highlight through
 * groups, then through the items of the chosen group. It is driven by the OnUpdate timer in
 * Autoscan mode, or by switch 1 in TwoSwitch mode. A stack of ScanStateItem snapshots lets the
 * user drill into group atoms and climb back out. At the end of a pass, an on-screen menu offering
 * Up, Reset or Cancel Drag can be scanned and chosen like any other item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using PelteMex.LWData;
using PelteMex.Native;
using PelteMex.Themes;
using PelteMex.AtlasCore.Atom;
namespace PelteMex.Atom
{
    /// <summary>
    /// Input method that replaces pointing with timed or switch-stepped highlighting; the selected
    /// item is activated by a synthetic left click at its centre, or entered when it is a group.
    /// </summary>
    public class InputMethodScanning : InputMethod
    {
        /// <summary>
        /// Scanning phase. GetNextState moves Groups to GroupItems to Select, and Menu to
        /// MenuSelect; any other state maps to None, which makes OnSwitch reset.
        /// </summary>
        protected enum ScanningState {
            None,
            Groups,
            GroupItems,
            Item,
            Select,
            Menu,
            MenuSelect
        }

        /// <summary>
        /// Which physical switch was pressed; in TwoSwitch mode Switch1 steps and Switch2 selects,
        /// while in Autoscan mode either switch selects.
        /// </summary>
        protected enum ScanningInput
        {
            Switch1,
            Switch2
        }

        /// <summary>
        /// RowColumn groups items into horizontal rows (sorted top to bottom), ColumnRow into
        /// vertical columns (sorted left to right), and Linear puts every item in its own group
        /// ordered by ScanOrder.
        /// </summary>
        public enum ScanPattern
        {
            RowColumn,
            ColumnRow,
            Linear
        }

        /// <summary>
        /// Autoscan advances on a timer in OnUpdate; TwoSwitch advances only when switch 1 is
        /// pressed.
        /// </summary>
        public enum ScanType {
            Autoscan,
            TwoSwitch
        }

        /// <summary>
        /// Which navigation entries BuildMenu adds to the end-of-pass menu; BuildMenu downgrades it
        /// according to how deep the state stack is.
        /// </summary>
        public enum ScanMenuLayout
        {
            None,
            Up,
            Reset,
            Both
        }

        /// <summary>
        /// Action of a menu entry; Up and Reset are also used as _postPassAction after the pass
        /// limit, where any value other than Up resets.
        /// </summary>
        public enum ScanAction
        {
            Up,
            Reset,
            Cancel
        }

        /// <summary>
        /// One screen item plus its assigned group and position within that group; RESET_VAL in
        /// either index means not yet assigned.
        /// </summary>
        protected class ScanModelItem {
            public int GroupIndex { get; set; }
            public int ItemIndex { get; set; }
            public ScreenModelItem ScreenItem { get; set; }
            
            public ScanModelItem() {
            }

            public ScanModelItem( int groupIdx, int itemIdx, ScreenModelItem screenItem ) {
                GroupIndex = groupIdx;
                ItemIndex = itemIdx;
                ScreenItem = screenItem;
            }
        }

        /// <summary>
        /// Snapshot pushed onto _stateStack so PopState can restore the scan root, phase and
        /// position of an outer level.
        /// </summary>
        protected class ScanStateItem
        {
            public Atom TopScanAtom { get; set; }
            public ScanningState State { get; set; }
            public int GroupIndex { get; set; }
            public int ItemIndex { get; set; }
          
            public ScanStateItem( Atom topScanAtom, ScanningState state, int groupIndex, int itemIndex ) {
                TopScanAtom = topScanAtom;
                State = state;
                GroupIndex = groupIndex;
                ItemIndex = itemIndex;
            }
        }

        /// <summary>
        /// One entry of the scan menu: the action it runs, the icon drawn by DrawMenu and the text
        /// spoken when it is highlighted.
        /// </summary>
        protected class ScanMenuItem {
            public ScanAction Action { get; set; }
            public Image Image { get; set; }
            public string SpeakingText { get; set; }

            public ScanMenuItem(ScanAction action, Image img, string speakingText)
            {
                Action = action;
                Image = img;
                SpeakingText = speakingText;
            }
        }

        /// <summary>
        /// Keys under which ReloadSettings reads the scanning configuration from
        /// LWDataManager.Settings.
        /// </summary>
        public const string SETTING_TYPE = "ScanType";
        public const string SETTING_PATTERN = "ScanningPattern";
        public const string SETTING_SPEED = "ScanningSpeedMSec";
        public const string SETTING_NUMPASSES = "ScanningNumPasses";
        public const string SETTING_ZOOM = "ScanningZoom";
        public const string SETTING_MENULAYOUT = "ScanningMenuLayout";
        public const string SETTING_POSTPASSACTION = "ScanningPostPassAction";

        /// <summary>
        /// Fallback values used when a setting is absent.
        /// </summary>
        public const ScanType        DEFAULT_SCANTYPE = ScanType.Autoscan;
        public const ScanPattern     DEFAULT_PATTERN = ScanPattern.RowColumn;
        public const ScanMenuLayout  DEFAULT_MENULAYOUT = ScanMenuLayout.Up;
        public const ScanAction      DEFAULT_POSTPASSACTION = ScanAction.Up;
        public const int             DEFAULT_SPEED = 1500; // milliseconds
        public const int             DEFAULT_NUMPASSES = 2;
        public const bool            DEFAULT_ZOOM = false;

        /// <summary>
        /// After entering a new level, the pause before autoscan resumes is _scanInterval clamped
        /// to this range; with the default 1500 ms the pause is 750 ms, and with 300 ms it is 500
        /// ms.
        /// </summary>
        public const int MIN_LEVELINTERVAL = 500; // milliseconds
        public const int MAX_LEVELINTERVAL = 750; // milliseconds

        /// <summary>
        /// Sentinel for "unset" in indexes, in the tick-count timers and in GetNumGroupItems'
        /// failure result.
        /// </summary>
        protected const int RESET_VAL = -1;

        /// <summary>
        /// Fractions of the seed item's height (rows) or width (columns) bounding the band
        /// FindWithinThreshold uses to collect group members.
        /// </summary>
        protected float _rangeStart = 0.05f;
        protected float _rangeEnd = 0.95f;

        /// <summary>
        /// Rows are groups and columns are item slots; shorter groups are padded with null, and
        /// GetNumGroupItems counts up to the first null.
        /// </summary>
        protected ScreenModelItem[,] _scanModel;

        /// <summary>
        /// Tick counts at which the current step and the level-entry pause began; RESET_VAL
        /// disables each timer.
        /// </summary>
        protected int _clickStart;
        protected int _levelDelayStart;

        /// <summary>
        /// _prevMenuScanState holds the phase that was active when the menu opened, so that
        /// ShowMenu(false) can restore it.
        /// </summary>
        protected ScanningState _scanState = ScanningState.None;
        protected ScanningState _prevMenuScanState = ScanningState.None;

        
        /// <summary>
        /// Configured menu layout; _scanMenu is the entry list BuildMenu builds for the current
        /// menu.
        /// </summary>
        protected ScanMenuLayout _menuLayout = ScanMenuLayout.Up;
        protected ScanMenuItem[] _scanMenu;
        /// <summary>
        /// BuildMenu picks entries by position, so the order Up, Reset, Cancel must stay in step
        /// with indexes 0, 1 and 2 there.
        /// </summary>
        protected ScanMenuItem[] _scanMenuOptions = {
            new ScanMenuItem(ScanAction.Up, PelteMex.AtlasCore.Atom.Res.scanning_up, "Up one level"),
            new ScanMenuItem(ScanAction.Reset, PelteMex.AtlasCore.Atom.Res.scanning_reset, "Reset"),
            new ScanMenuItem(ScanAction.Cancel, PelteMex.AtlasCore.Atom.Res.scanning_cancel_drag, "Cancel Drag")};

        /// <summary>
        /// Index of the highlighted menu entry; null means no entry is highlighted yet, or the menu
        /// is closed.
        /// </summary>
        protected int? _curMenuIdx;
        protected Size _menuItemSize = new Size(100, 100);
        /// <summary>
        /// Screen rectangle of the atom highlighted last, used to anchor the menu; a width of 0
        /// makes DrawMenu centre it instead.
        /// </summary>
        private Rectangle _menuAtomRect = new Rectangle();

        /// <summary>
        /// Root atom the current level scans from; null means the main window. _curItem is the item
        /// a switch press would act on.
        /// </summary>
        protected Atom _topScanAtom;
        protected ScreenModelItem _curItem;
        protected int _curGroupIndex;
        protected int _curItemIndex;

        /// <summary>
        /// Count how many times the group list and the item list have wrapped, checked against
        /// _numPasses in UpdateScanLocation.
        /// </summary>
        protected int _curRowPass;
        protected int _curColPass;

        protected ScanType _scanType = ScanType.Autoscan;
        protected ScanPattern _initScanPattern;
        protected int _scanInterval; // milliseconds
        protected int _numPasses;
        protected bool _zoom = false;

        protected bool _speakCue = false;
        protected ScanAction _postPassAction = ScanAction.Up;

        /// <summary>
        /// One entry per level; Reset(null) leaves a single base entry, so a Count above 1 means
        /// the scan is inside a drilled-down group.
        /// </summary>
        protected Stack<ScanStateItem> _stateStack;
        /// <summary>
        /// Each timer counts as running only while its start tick differs from RESET_VAL.
        /// </summary>
        private bool WaitingOnLevelDelay { get { return ( _levelDelayStart != RESET_VAL ); } }
        private bool ClickInProgress { get { return ( _clickStart != RESET_VAL ); } }

        /// <summary>
        /// Both timers start disabled; the pattern, speed and hotkeys come from ReloadSettings.
        /// </summary>
        public InputMethodScanning( IInputHandler inputHandler, Atom atom ) : base( inputHandler, atom ) {
            _type = InputMethodType.Scanning;
            _clickStart = RESET_VAL;
            _levelDelayStart = RESET_VAL;
            _stateStack = new Stack<ScanStateItem>();
            ReloadSettings();
        }

        /// <summary>
        /// Refreshes every scanning setting and re-registers the switch hotkeys, then lets the base
        /// class reload its own settings.
        /// </summary>
        public override void ReloadSettings() {
            _scanInterval = LWDataManager.Settings.GetInteger( SETTING_SPEED, DEFAULT_SPEED );
            _initScanPattern = (ScanPattern)LWDataManager.Settings.GetInteger( SETTING_PATTERN, (int)DEFAULT_PATTERN );
            _numPasses = LWDataManager.Settings.GetInteger( SETTING_NUMPASSES, DEFAULT_NUMPASSES );
            _zoom = LWDataManager.Settings.GetBoolean( SETTING_ZOOM, DEFAULT_ZOOM );
            _scanType = (ScanType)LWDataManager.Settings.GetInteger( SETTING_TYPE, (int)DEFAULT_SCANTYPE );
            _menuLayout = (ScanMenuLayout)LWDataManager.Settings.GetInteger( SETTING_MENULAYOUT, (int)DEFAULT_MENULAYOUT );
            _postPassAction = (ScanAction)LWDataManager.Settings.GetInteger( SETTING_POSTPASSACTION,
                (int)DEFAULT_POSTPASSACTION );

            // The spoken-cue flag is kept from the previous load when the main window or its app
            // manager is not yet available.
            if ( _mainWindow != null && _mainWindow.AppMngr != null ) {
                _speakCue = _mainWindow.AppMngr.SettingsCache.SpeakAudioCue;
            }
            // Hotkeys need the target atom's main window; switch 1 defaults to the Left key.
            if ( _targetAtom != null ) {
                Keys hk1 = (Keys)LWDataManager.Settings.GetInteger( SETTING_SWITCH1KEY,
                    (int)Keys.Left );
                // Outside TwoSwitch mode, switch 2 is registered with Keys.None.
                Keys hk2 = Keys.None;
                if ( _scanType == ScanType.TwoSwitch ) {
                    hk2 = (Keys)LWDataManager.Settings.GetInteger( SETTING_SWITCH2KEY,
                        (int)Keys.Right );
                }

                _targetAtom.MainWindow.AppMngr.SetHotKey( hk1, Keys.None, SysButton.ScanSelect1, true, out _switch1HotKey );
                _targetAtom.MainWindow.AppMngr.SetHotKey( hk2, Keys.None, SysButton.ScanSelect2, true, out _switch2HotKey );
            }

            base.ReloadSettings();
        }

        /// <summary>
        /// Autoscan clock, polled by the base class: first it waits out any level-entry pause, then
        /// advances one step every _scanInterval ms.
        /// </summary>
        protected override void OnUpdate() {
            if ( _scanType != ScanType.Autoscan ) { 
                return;
            }

            int tickCount = Environment.TickCount;

            // When the pause ends, the step timer starts from that moment, so the first step after
            // drilling in comes one full interval later.
            if ( WaitingOnLevelDelay ) {
                int delay = _scanInterval;
                if ( delay < MIN_LEVELINTERVAL ) {
                    delay = MIN_LEVELINTERVAL;
                }
                if ( delay > MAX_LEVELINTERVAL ) {
                    delay = MAX_LEVELINTERVAL;
                }
                // Subtracting two tick counts keeps the elapsed time correct across a TickCount
                // wrap.
                if ( tickCount - _levelDelayStart >= delay ) {
                    _clickStart = Environment.TickCount;
                    _levelDelayStart = RESET_VAL;
                }
                else {
                    return;
                }
            }

            // A null _clickStart, as set by OnSwitch before a level change, means no stepping
            // until the pause completes.
            if ( !ClickInProgress ) {
                return;
            }
            if ( tickCount - _clickStart >= _scanInterval ) {
                _clickStart = Environment.TickCount;
                // The scan model is built lazily here when the screen model is empty, e.g. after a
                // full Reset or a PopState.
                if ( _screenModel.Count == 0 ) {
                    BuildScanModel();
                }

                MoveScanNext();
            }
        }

        /// <summary>
        /// A public reset always returns to the top level with an empty stack.
        /// </summary>
        public override void Reset( ScreenModelFlags flags ) {
            Reset( null, flags );
        }

        private void Reset( ScreenModelItem startItem ) {
            Reset( startItem, _modelFlags );
        }

        /// <summary>
        /// A null startItem means a full reset to the main window; otherwise it drills into
        /// _curItem (not startItem), which callers pass as the same item, and rebuilds the model at
        /// once.
        /// </summary>
        private void Reset( ScreenModelItem startItem, ScreenModelFlags flags ) {
            bool reset = startItem == null;
          
            base.Reset( flags );

            if ( reset ) {
                _stateStack.Clear();
                _topScanAtom = null;
            }
            else {
                // The new scan root is the group atom being entered.
                _topScanAtom = _curItem.TargetAtom;
            }

            // ShowMenu(false) also restores _scanState from _prevMenuScanState, so the base entry
            // pushed next records that phase; ResetScanState then sets Groups.
            ShowMenu( false );

            if ( reset ) {
                PushState();
            }

            // The model is dropped here; on a full reset it is rebuilt lazily by OnUpdate or
            // OnSwitch, while drilling in rebuilds it at the end of this method.
            _scanModel = null;
            _curItem = null;

            _curRowPass = 0; 
            _curColPass = 0;
            _curGroupIndex = RESET_VAL;
            _curItemIndex = RESET_VAL;
            // Restarting the step timer makes autoscan run again immediately after a reset.
            _clickStart = Environment.TickCount;
            ResetScanState();

            if ( !reset ) {
                BuildScanModel();
            }
        }

        /// <summary>
        /// Maps the two scan hotkeys to OnSwitch; every other system button keeps its base
        /// behaviour.
        /// </summary>
        public override void OnSysButtonDown( SysButton eBtn ) {
            if ( eBtn == SysButton.ScanSelect1 ) {
                OnSwitch( ScanningInput.Switch1 );
            }
            else if ( eBtn == SysButton.ScanSelect2 ) {
                OnSwitch( ScanningInput.Switch2 );
            }
            else {
                base.OnSysButtonDown( eBtn );
            }
        }

        /// <summary>
        /// Any real mouse press or release abandons the scan in progress before normal mouse
        /// handling.
        /// </summary>
        public override void OnMouseDown( MouseEventArgs e ) {
            Reset();
            base.OnMouseDown( e );
        }

        public override void OnMouseUp( MouseEventArgs e ) {
            Reset();
            base.OnMouseUp( e );
        }

        /// <summary>
        /// The menu is painted over the base drawing only while it is being scanned.
        /// </summary>
        protected override void OnPostDraw( Graphics g ) {
            base.OnPostDraw( g );

            if ( _scanState == ScanningState.Menu ) {
                DrawMenu( g );
            }
        }

        #region Switch Handling

        /// <summary>
        /// Handles a switch press. In TwoSwitch mode it builds the model on demand and lets switch
        /// 1 step, then every other press advances the phase via GetNextState; entering GroupItems
        /// pushes state and pauses autoscan.
        /// </summary>
        protected void OnSwitch( ScanningInput inputType ) {
            if ( _scanType == ScanType.TwoSwitch ) {
                // A first press of switch 2 with no model is ignored, so a selection can never
                // happen before anything has been highlighted.
                if ( _screenModel.Count == 0 ) {
                    if ( inputType == ScanningInput.Switch2 ) {
                        return; // can't select first item if model isn't built (don't want mutliple input to take affect)
                    }
                    BuildScanModel();
                    if ( _screenModel.Count == 0 ) { // still 0?
                        return; // everything must be a NOP-NOP atom or something
                    }
                }
                if ( inputType == ScanningInput.Switch1 ) {
                    MoveScanNext();
                    return;
                }
            }
            else { // model should already be built in autoscan mode
                // Autoscan builds the model on its first tick; an empty model here means there is
                // nothing to act on.
                if ( _screenModel.Count == 0 ) {
                    return;
                }
            }

            // For example, a press in Groups goes to GroupItems, a press in GroupItems selects
            // _curItem, and a press in Menu runs the highlighted entry.
            ScanningState newScanState = GetNextState();

            if ( newScanState == ScanningState.None ) {
                Reset();
            }
            else if ( newScanState == ScanningState.Select ) {
                SelectCurrent( true );
            }
            else if ( newScanState == ScanningState.MenuSelect ) {
                SelectCurMenuItem();
            }
            else {
                // Saving the Groups position lets PopState return to this level; after PopState,
                // group scanning restarts from the first group.
                PushState();

                _scanState = newScanState;
                // The step timer is stopped and the level pause started, so OnUpdate waits out the
                // pause and only then restarts stepping; the first item of the group is
                // highlighted at once by MoveScanNext.
                _clickStart = RESET_VAL;
                
                MoveScanNext();
                _levelDelayStart = Environment.TickCount;
            }
        }

        /// <summary>
        /// Acts on _curItem: an item without a target atom resets the scan, a group item is entered
        /// as a new level, and anything else receives a synthetic left click.
        /// </summary>
        protected void SelectCurrent( bool pushState ) {
            if ( _curItem == null ) {
                return;
            }

            if ( _curItem.TargetAtom == null ) {
                Reset();
                return;
            }
                // drill down if it's a group
            if ( _curItem.Flags == ScreenModelItem.ItemFlags.IsGroup ) {
                // pushState is false when MoveScanNext auto-selects a single-item group, so no
                // extra level is recorded.
                if ( pushState ) {
                    PushState();
                }
                Reset( _curItem );
                MoveScanNext();
                _levelDelayStart = Environment.TickCount;
                return;
            }
            // The click goes to the centre of the bounding box; a box at (100, 50) sized 40 by 20
            // is clicked at (120, 60).
            Rectangle b = _curItem.BoundingBox;
            int mouseX = b.X + b.Width / 2;
            int mouseY = b.Y + b.Height / 2;

            DoSelection( _curItem, new MouseEventArgs( MouseButtons.Left, 0, mouseX, mouseY, 0 ) );
        }  

        #endregion

        #region Scanning
        /// <summary>
        /// Advances the highlight one step: the menu if it is open, else the next group or the next
        /// item in the current group. AutoUpdateHighlight is off while highlights change and is set
        /// back to true before every return after the null-model check.
        /// </summary>
        protected void MoveScanNext() {
            
            if ( _scanModel == null ) {
                return;
            }
            AutoUpdateHighlight = false;
            // The outgoing item's atom rectangle is kept for DrawMenu, because a menu opened
            // during this step is placed next to it.
            if ( _curItem != null ) {
                if ( _curItem.TargetAtom != null ) {
                    _menuAtomRect = _curItem.TargetAtom.ScreenRect;
                }
                else {
                    _menuAtomRect.Width = 0;
                }
                HighlightItem( _curItem, false, true );
                _curItem = null;
            }
            UnhighlightAll();


            // While the menu is open, steps go to its entries; a false result means the menu has
            // just closed and scanning resumes in this same call.
            if ( MoveMenuNext() ) {
                AutoUpdateHighlight = true;
                return;
            }
            // With a single group holding more than one item, the group level is skipped and its
            // items are scanned directly.
            if ( _scanState == ScanningState.Groups &&
                _scanModel.GetUpperBound(0) == 0 &&
                GetNumGroupItems(0) > 1 ) {
              
                _curGroupIndex = 0;
                _scanState = ScanningState.GroupItems;
            }

            // All items of the next group are highlighted together; only a single-item group also
            // sets _curItem.
            if ( _scanState == ScanningState.Groups ) {
                if ( !UpdateScanLocation( ref _curRowPass, ref _curGroupIndex, _scanModel.GetUpperBound( 0 ) ) ) {
                    AutoUpdateHighlight = true;
                    return;
                }

                int numItems = GetNumGroupItems( _curGroupIndex );

                for ( int i = 0; i < numItems; i++ ) {
                    ScreenModelItem item = _scanModel[_curGroupIndex, i];

                    if ( item == null ) {
                        break;
                    }

                    // Zoom is applied only to the first item of the group.
                    if ( i == 0 && _zoom ) {
                        item.HighlightStyleOverride = HighlightStyle.Zoom;
                    }

                    if ( numItems == 1 ) {
                        _curItem = item;

                    }

                    HighlightItem( item, true, ( numItems == 1 ) );
                }
            }
            else if ( _scanState == ScanningState.GroupItems ) {
                // -1 means no model or an invalid group index; 0 cannot advance.
                int numGroupItems = GetNumGroupItems( _curGroupIndex );
                if ( numGroupItems < 0 ) {
                    AutoUpdateHighlight = true;
                    return;
                }
                // Item indexes run from 0 to count minus 1; a false result means the pass limit or
                // the menu has taken over.
                if ( !UpdateScanLocation( ref _curColPass, ref _curItemIndex, numGroupItems - 1 ) ) {
                    AutoUpdateHighlight = true;
                    return;
                }

                ScreenModelItem item = _scanModel[_curGroupIndex, _curItemIndex];
                if ( item == null ) {
                    AutoUpdateHighlight = true;
                    return;
                }
                _curItem = item;
                // A lone item needs no second choice and is selected straight away, without
                // pushing state.
                if ( numGroupItems > 1 ) {
                    if ( _zoom ) {
                        item.HighlightStyleOverride = HighlightStyle.Zoom;
                    }
                    HighlightItem( item, true, true );
                }
                else { // there's only one item in this group, so just select it
                    AutoUpdateHighlight = true;
                    SelectCurrent( false );
                }
            }
            else {
                // Any other phase (e.g. None or Item) cannot be stepped, so the scan restarts.
                Reset();
            }

            AutoUpdateHighlight = true;
        }

        /// <summary>
        /// Advances curLocIdx within 0..maxLocIdx. On wrap it counts a pass and may leave the level
        /// or open the menu, returning false when the caller must not highlight anything this step.
        /// </summary>
        private bool UpdateScanLocation( ref int curPass, ref int curLocIdx, int maxLocIdx ) {
            curLocIdx++;
            if ( curLocIdx <= maxLocIdx ) {
                return true;
            }

            // With _numPasses = 2, the first wrap makes curPass 1 and scanning continues; the
            // second makes it 2, which is above 1, so the post-pass action runs. The pass limit
            // applies only inside a nested level, and zero or less means unlimited.
            curLocIdx = 0;
            curPass++;
            if ( _numPasses > 0 && curPass > _numPasses - 1 && _stateStack.Count > 1 ) {
                if ( _postPassAction == ScanAction.Up ) {
                    PopState();
                }
                else {
                    Reset();
                }
                return false;
            }

            // The index is parked at RESET_VAL so that, once the menu closes, the next increment
            // lands on 0.
            if ( ShouldShowMenu() ) {
                curLocIdx = RESET_VAL;
                ShowMenu( true );
                return false;
            }
            return true;
        }

        protected void ResetScanState() {
            _scanState = ScanningState.Groups;
        }

        /// <summary>
        /// Maps the current phase to the one a switch press should move to; see ScanningState.
        /// </summary>
        protected ScanningState GetNextState() {
            ScanningState nextState = ScanningState.None;
            if ( _scanState == ScanningState.None ) {
                nextState = ScanningState.Groups;
            }
            else if ( _scanState == ScanningState.Groups ) {
                nextState = ScanningState.GroupItems;
            }
            else if ( _scanState == ScanningState.GroupItems ) {
                nextState = ScanningState.Select;
            }
            else if ( _scanState == ScanningState.Menu ) {
                nextState = ScanningState.MenuSelect;
            }
            return nextState;
        }
        #endregion

        #region State stuff
        /// <summary>
        /// The menu is offered when navigation entries make sense (below the top level) or when a
        /// drag is in progress, so Cancel Drag is available.
        /// </summary>
        private bool ShouldShowMenu() {
            return ( _menuLayout != ScanMenuLayout.None && _stateStack.Count > 1 )
                || ( _modelFlags & ScreenModelFlags.DragTarget ) != 0;
        }

        /// <summary>
        /// Records the current root, phase and indexes; PopState is its inverse.
        /// </summary>
        private void PushState() {
            _stateStack.Push( new ScanStateItem( _topScanAtom, _scanState, _curGroupIndex, _curItemIndex ) );
        }

        /// <summary>
        /// Returns to the previous level. The scan model is discarded and rebuilt lazily in
        /// OnUpdate or OnSwitch, because MoveScanNext does nothing while _scanModel is null.
        /// </summary>
        private void PopState() {
            ShowMenu( false );
            ClearScreenModel();
            _scanModel = null;
            _curItem = null;
            _curRowPass = 0;
            _curColPass = 0;

            // Expects at least one entry; callers use it only when the stack holds more than one.
            ScanStateItem lastState = _stateStack.Pop();
            _curGroupIndex = lastState.GroupIndex;
            _curItemIndex = lastState.ItemIndex;
            _scanState = lastState.State;
            _topScanAtom = lastState.TopScanAtom;

            // The index of the restored phase is cleared so that scanning starts over at that
            // level, e.g. restoring Groups restarts from the first group.
            if (_scanState == ScanningState.GroupItems) {
                _curItemIndex = RESET_VAL;
            }
            else if (_scanState == ScanningState.Groups) {
                _curGroupIndex = RESET_VAL;
            }
            else if (_scanState == ScanningState.Item) {
                _curItemIndex = RESET_VAL;
                _curGroupIndex = RESET_VAL;
            }
            
            // Restarting the step timer resumes autoscan at once.
            _clickStart = Environment.TickCount;
        }
        #endregion

        #region Menu Stuff
        /// <summary>
        /// Opening builds the entries, saves the phase and highlights the first entry; closing
        /// restores the saved phase.
        /// </summary>
        private void ShowMenu( bool show ) {
            if ( show ) {
                BuildMenu();
                _prevMenuScanState = _scanState;
                _scanState = ScanningState.Menu;
                _curMenuIdx = null;
                MoveMenuNext();
            }
            else {
                _curMenuIdx = null;
                _scanState = _prevMenuScanState;
            }
        }

        /// <summary>
        /// Builds _scanMenu from Cancel Drag (when dragging) followed by Up and/or Reset. For
        /// example, with a drag, layout Both and 3 stack entries, it gives Cancel, Up, Reset.
        /// </summary>
        private void BuildMenu()
        {
            int numItems = 0;
            if ((_modelFlags & ScreenModelFlags.DragTarget) != 0)
            {
                numItems++;
            }

            // At the top level there is nothing to go up to, and at depth 2 Up and Reset would
            // reach the same level, so Both shrinks to Up.
            ScanMenuLayout menuLayout = _menuLayout;
            if (_stateStack.Count <= 1)
            {
                menuLayout = ScanMenuLayout.None;
            }
            else if (_stateStack.Count <= 2 && menuLayout == ScanMenuLayout.Both)
            {
                menuLayout = ScanMenuLayout.Up;
            }

            if (menuLayout == ScanMenuLayout.Both)
            {
                numItems += 2;
            }
            else if (menuLayout != ScanMenuLayout.None)
            {
                numItems++;
            }
            _scanMenu = null;
            if (numItems <= 0) {
                return;
            }

            // The array is first sized, then filled in the fixed order Cancel, Up, Reset.
            _scanMenu = new ScanMenuItem[numItems];
            numItems = 0;
            if ((_modelFlags & ScreenModelFlags.DragTarget) != 0) {
                _scanMenu[numItems++] = _scanMenuOptions[2];
            }
            if (menuLayout == ScanMenuLayout.Both ||
                menuLayout == ScanMenuLayout.Up) {
                _scanMenu[numItems++] = _scanMenuOptions[0];
            }
            if ( menuLayout == ScanMenuLayout.Both ||
                menuLayout == ScanMenuLayout.Reset ) {
                    _scanMenu[numItems++] = _scanMenuOptions[1];
            }
        }

        /// <summary>
        /// Moves to the next menu entry, starting at 0 from null. Stepping past the last entry
        /// closes the menu and returns false, so the caller falls back to normal scanning.
        /// </summary>
        private bool MoveMenuNext() {
            if ( _scanState != ScanningState.Menu || _scanMenu == null ) {
                return false;
            }
            if ( !_curMenuIdx.HasValue ) {
                _curMenuIdx = 0;
            }
            else {
                _curMenuIdx++;
                if ( _curMenuIdx >= _scanMenu.Length ) {
                    _curMenuIdx = null;
                    ShowMenu( false );
                    return false;
                }
            }

            if ( _speakCue ) {
                SpeakMenuItem( _scanMenu[_curMenuIdx.Value] );
            }
            
            // The menu is painted in OnPostDraw, so a redraw is needed for the new highlight to
            // show.
            UpdateScreen();
            return true;
        }

        /// <summary>
        /// Runs the highlighted entry: Up pops a level, Reset goes to the top and Cancel sends a
        /// cancel selection; with nothing highlighted it resets.
        /// </summary>
        private void SelectCurMenuItem() {
            if ( !_curMenuIdx.HasValue || _scanMenu == null ) {
                Reset();
                return;
            }
            ScanMenuItem curItem = _scanMenu[_curMenuIdx.Value];
            if ( curItem.Action == ScanAction.Up ) {
                PopState();
            }
            else if ( curItem.Action == ScanAction.Reset ) {
                Reset();
            }
            else if ( curItem.Action == ScanAction.Cancel ) {
                OnSelect( OnSelectType.Cancel, null, 0, null );
            }
        }

        /// <summary>
        /// Draws the menu as a row of 100 by 100 cells with the highlighted cell styled like
        /// scanned items, clamped inside the target atom's screen rectangle.
        /// </summary>
        private void DrawMenu(Graphics g)
        {
            if (_scanMenu == null)
            {
                return;
            }

            // Three entries make a 300 px wide strip.
            int menuWidth = (_scanMenu.Length * _menuItemSize.Width);
            Rectangle targetRect = _targetAtom.ScreenRect;

            int menuRectLeft;
            int menuRectTop;
            // The strip's top-left is placed 30 px inside the bottom-right corner of the atom
            // highlighted last.
            if (_menuAtomRect.Width > 0)
            {
                int buffer = 30;
                menuRectLeft = _menuAtomRect.Right - buffer;
                menuRectTop = _menuAtomRect.Bottom - buffer;
            } 
            else
            {
                // Centring uses only the target's size; on an 800 by 600 target a 300 px strip
                // goes to (250, 250).
                menuRectLeft = (targetRect.Width - menuWidth) / 2;
                menuRectTop = (targetRect.Height - _menuItemSize.Height) / 2;

            }

            // Clamping keeps the strip within the target rectangle, with right and bottom edges
            // checked after the left and top.
            if (menuRectLeft < 0)
            {
                menuRectLeft = 0;
            }
            if (menuRectLeft + menuWidth > targetRect.Right)
            {
                menuRectLeft = targetRect.Right - menuWidth;
            }
            if (menuRectTop < 0)
            {
                menuRectTop = 0;
            }
            if (menuRectTop + _menuItemSize.Height > targetRect.Bottom)
            {
                menuRectTop = targetRect.Bottom - _menuItemSize.Height;
            }

            Rectangle menuRect = new Rectangle(menuRectLeft, menuRectTop, menuWidth, _menuItemSize.Height);

            Brush b = new SolidBrush(Color.White);
            g.FillRectangle(b, menuRect);
            b.Dispose();

            for (int idx = 0; idx < _scanMenu.Length; idx++)
            {
                // Each cell's icon is scaled into the cell inset by 10 px, i.e. an 80 by 80 area.
                Rectangle rect = new Rectangle(menuRectLeft, menuRectTop, _menuItemSize.Width, _menuItemSize.Height);
                Rectangle imageRect = rect;
                imageRect.Inflate(-10, -10);
                
                g.DrawImage(_scanMenu[idx].Image, imageRect, new Rectangle(0, 0, _scanMenu[idx].Image.Width, _scanMenu[idx].Image.Height), GraphicsUnit.Pixel);
                ThemeHelper.DrawBorder(g, rect, Pens.Black);

                // The current cell reuses the base class highlight style: a border for Outline and
                // Zoom, a fill for Overlay, and a GDI colour inversion for Invert.
                if (_curMenuIdx.HasValue && idx == _curMenuIdx.Value)
                {
                    if (_highlightInfo.Style == HighlightStyle.Outline ||
                        _highlightInfo.Style == HighlightStyle.Zoom)
                    {
                        ThemeHelper.DrawBorder(g, rect, _highlightInfo.OutlinePen);
                    }
                    else if (_highlightInfo.Style == HighlightStyle.Overlay)
                    {
                        g.FillRectangle(_highlightInfo.OverlayBrush, rect);
                    }
                    else if (_highlightInfo.Style == HighlightStyle.Invert)
                    {
                        // InvertRect works on a native device context, so the HDC is taken from
                        // Graphics and must be released before further Graphics drawing.
                        IntPtr hDC = g.GetHdc();
                        GDI.RECT r = new GDI.RECT(rect.X, rect.Y, rect.Width, rect.Height);
                        GDI.InvertRect(hDC, ref r);
                        g.ReleaseHdc(hDC);
                    }
                }
                menuRectLeft += _menuItemSize.Width;
            }
        }
        #endregion

        /// <summary>
        /// Speaks the entry's text through the main window's sound manager; a null entry is
        /// ignored.
        /// </summary>
        private void SpeakMenuItem( ScanMenuItem menuItem ) {
            if ( menuItem == null ) {
                return;
            }

            _mainWindow.AppMngr.SoundManager.SpeakAudioCue( menuItem.SpeakingText );
        }

        #region Build Scan Model
        /// <summary>
        /// Items of one page (or of all non-custom pages together) with the number of groups they
        /// produced and whether any of them is a target.
        /// </summary>
        private class PageScanItem {
            public Page Page;
            public List<ScanModelItem> ScanItemList;
            public int NumGroups;
            public bool ContainsTargets;

            public PageScanItem( Page page, int numItems ) {
                Page = page;
                if ( numItems > 0 ) {
                    ScanItemList = new List<ScanModelItem>( numItems ); 
                }
                else {
                    ScanItemList = new List<ScanModelItem>();
                }
            }
        }

        /// <summary>
        /// Rebuilds _screenModel under the scan root and packs it into _scanModel. The items are
        /// split into pages, each page is sorted and grouped by its pattern, and the pages' groups
        /// are stacked row after row.
        /// </summary>
        private void BuildScanModel() {
            ScanPattern scanPattern = _initScanPattern;
            Atom topAtom = _topScanAtom;
            bool nopNopSelectable = true;
            bool isMainWindow = false;

            // Without a scan root the whole main window is scanned; if there is no main window
            // either, nothing is built.
            if ( topAtom == null ) {
                topAtom = _mainWindow;
                isMainWindow = true;
                if (topAtom == null) {
                    return;
                }
            }
            else if ( topAtom.GroupScanType == GroupScanType.Custom ) {
                // A root whose GroupScanType is Custom is always scanned linearly.
                scanPattern = ScanPattern.Linear;
            }
            RebuildScreenModel( topAtom, nopNopSelectable, _modelFlags );
            // An empty screen model leaves _scanModel as it was.
            if ( _screenModel.Count == 0 )
                return;

            bool moreThanOnePage = false;
            bool isCustomGroup = false;
            List<PageScanItem> pageScanList = new List<PageScanItem>( 10 );
            Page prevPage = null;
            // Detects whether the main-window items span more than one page and whether any of
            // those pages uses Custom group scanning; only then are pages split.
            if ( isMainWindow ) {
                foreach ( ScreenModelItem item in _screenModel ) {
                    Page itemPage = item.TargetAtom.PageOf();
                    if ( itemPage != prevPage ) {
                        if ( prevPage != null ) {
                            moreThanOnePage = true;
                        }
                        if ( itemPage.GroupScanType == GroupScanType.Custom ) {
                            isCustomGroup = true;
                        }
                        prevPage = itemPage;
                    }
                }
            }
            if ( isMainWindow && moreThanOnePage && isCustomGroup ) {
                PageScanItem curCustomPage = null;
                PageScanItem curNormalPage = null;
                prevPage = null;
                foreach ( ScreenModelItem item in _screenModel ) {
                    Page itemPage = item.TargetAtom.PageOf();
                    if ( itemPage != prevPage ) {
                        // Each run of consecutive items on a Custom page gets its own list, while
                        // items from every other page share the first normal page's list.
                        if ( itemPage.GroupScanType == GroupScanType.Custom ) {
                            curCustomPage = new PageScanItem( itemPage, 0 );
                            pageScanList.Add( curCustomPage );
                        }
                        else {
                            if ( curNormalPage == null ) {
                                curNormalPage = new PageScanItem( itemPage, 0 );
                                pageScanList.Add( curNormalPage );
                            }
                            curCustomPage = curNormalPage;
                        }
                        prevPage = itemPage;
                    }
                    if ( curCustomPage == null ) {
                        continue;
                    }
                    if ( item.Flags == ScreenModelItem.ItemFlags.IsTarget ) {
                        curCustomPage.ContainsTargets = true;
                    }
                    curCustomPage.ScanItemList.Add( new ScanModelItem( RESET_VAL, RESET_VAL, item ) );
                }
            }
            else {
                // Otherwise all items form one list, labelled with the first item's page.
                prevPage = _screenModel[0].TargetAtom.PageOf();
                pageScanList.Add( new PageScanItem( prevPage, _screenModel.Count ) );
                PageScanItem scanPage = pageScanList[0];
                foreach ( ScreenModelItem item in _screenModel ) {
                    if ( item.Flags == ScreenModelItem.ItemFlags.IsTarget ) {
                        scanPage.ContainsTargets = true;
                    }
                    scanPage.ScanItemList.Add( new ScanModelItem( RESET_VAL, RESET_VAL, item ) );
                }
            }

            int totalNumGroups = 0;
            int totalNumItems = 0;
            // Picks a pattern per list, then fills in group and item indexes for it.
            foreach ( PageScanItem scanPage in pageScanList ) {
                List<ScanModelItem> itemList = scanPage.ScanItemList;
                // A list containing targets always uses the configured pattern; at the main
                // window, Custom pages scan linearly.
                if ( scanPage.ContainsTargets ) {
                    scanPattern = _initScanPattern;
                }
                else if ( isMainWindow ) {
                    if ( scanPage.Page != null && scanPage.Page.GroupScanType == GroupScanType.Custom ) {
                        scanPattern = ScanPattern.Linear;
                    }
                    else {
                        scanPattern = _initScanPattern;
                    }
                }
                // The sort defines the order FindWithinThreshold seeds groups in: top to bottom
                // for rows, left to right for columns.
                if ( scanPattern == ScanPattern.ColumnRow ) {
                    itemList.Sort( SortTLTR );
                }
                else if ( scanPattern == ScanPattern.RowColumn ) {
                    itemList.Sort( SortTLBR );
                }
                else if (scanPattern == ScanPattern.Linear) {
                    itemList.Sort(SortLinear);
                }
                // Linear gives each item its own group of one, so a group step reaches a single
                // item.
                if ( scanPattern == ScanPattern.Linear ) {
                    // assuming every thing goes in it's own group
                    int idx = 0;
                    foreach ( ScanModelItem item in itemList ) {
                        item.GroupIndex = idx++;
                        item.ItemIndex = 0;
                    }
                }
                else {
                    // Grouping starts from the first item in sorted order as group 0 and recurses
                    // until every item has a group.
                    FindWithinThreshold( itemList, itemList[0], 0, scanPattern == ScanPattern.ColumnRow );
                }

                // Groups are summed across lists because they are stacked, while the item slot
                // count is the widest group of any list.
                scanPage.NumGroups = GetMaxGroups( itemList );
                int numItemsInGroup = GetMaxGroupItems( itemList );

                totalNumGroups += scanPage.NumGroups;
                if ( numItemsInGroup > totalNumItems ) {
                    totalNumItems = numItemsInGroup;
                }
            }
            _scanModel = new ScreenModelItem[totalNumGroups, totalNumItems];
            int curTotalNumGroups = 0;
            foreach ( PageScanItem scanPage in pageScanList ) {
                foreach ( ScanModelItem item in scanPage.ScanItemList ) {
                    // Each list's group indexes are offset by the groups of earlier lists; if the
                    // first list has 3 groups, the second list's group 0 goes to row 3.
                    _scanModel[curTotalNumGroups + item.GroupIndex, item.ItemIndex] = item.ScreenItem;
                }
                curTotalNumGroups += scanPage.NumGroups;
            }
        }
        
        /// <summary>
        /// Assigns group number group to the seed item and to every ungrouped item that overlaps
        /// its band, drops members that lie beyond or inside other members, orders the rest, then
        /// recurses with the next ungrouped item.
        /// </summary>
        private void FindWithinThreshold( List<ScanModelItem> scanItemList, ScanModelItem item, int group, bool byCol ) {
            if ( item == null || scanItemList == null ) {
                return;
            }

            item.GroupIndex = group;
            Rectangle itemRect = item.ScreenItem.BoundingBox;
            float startDist = byCol ? itemRect.X : itemRect.Y;
            float dim = byCol ? itemRect.Width : itemRect.Height;
            // For rows, a seed at Y = 100 with height 40 gives the band Y 102..138; items touching
            // that band join the row.
            int thresholdStart = (int)(startDist + ( dim * _rangeStart ));
            int thresholdEnd = (int)(startDist + ( dim * _rangeEnd ));
            // Only items without a group can join, so earlier groups are never disturbed.
            foreach ( ScanModelItem scanAtomItem in scanItemList ) {
                if ( scanAtomItem.GroupIndex == RESET_VAL ) {
                    Rectangle atomRect = scanAtomItem.ScreenItem.BoundingBox;
                    Rectangle intersectRect = byCol ? new Rectangle( 
                        thresholdStart,
                        atomRect.Y,
                        thresholdEnd - thresholdStart,
                        atomRect.Height
                    ) : new Rectangle ( 
                        atomRect.X,
                        thresholdStart,
                        atomRect.Width, 
                        thresholdEnd - thresholdStart
                    );

                    // The test strip uses the candidate's own extent on the cross axis, so only
                    // the band's range decides membership.
                    if ( !Rectangle.Intersect( atomRect, intersectRect ).IsEmpty ) {
                        scanAtomItem.GroupIndex = group;
                    }
                }
            }

                // chop off everything to the right/top of things in the group.
            for ( int i = 0; i < scanItemList.Count; i++ ) {
                // When a tall seed at Y 100 with height 100 collects a small item at Y 100 with
                // height 20 (ending at 120) and another at Y 150, the one at 150 starts past 120
                // and is released to a later row.
                ScanModelItem scanAtomItem = scanItemList[i];
                if ( scanAtomItem.GroupIndex == group ) {
                    int atomEnd = byCol ? scanAtomItem.ScreenItem.BoundingBox.X + scanAtomItem.ScreenItem.BoundingBox.Width :
                        scanAtomItem.ScreenItem.BoundingBox.Y + scanAtomItem.ScreenItem.BoundingBox.Height;
                    for ( int j = 0; j < scanItemList.Count; j++ ) {
                        ScanModelItem otherScanAtomItem = scanItemList[j];
                        if ( otherScanAtomItem.GroupIndex == group && otherScanAtomItem != scanAtomItem ) {
                            int otherStart = byCol ? otherScanAtomItem.ScreenItem.BoundingBox.X :
                                otherScanAtomItem.ScreenItem.BoundingBox.Y;
                            if ( otherStart >= atomEnd ) {
                                scanItemList[j].GroupIndex = RESET_VAL;
                            }
                        }
                    }
                }
            }

            // Members lying wholly inside another member's box are released, so nested items are
            // grouped separately.
            for ( int i = 0; i < scanItemList.Count; i++ ) {
                ScanModelItem scanAtomItem = scanItemList[i];
                if ( scanAtomItem.GroupIndex == group ) {
                    Rectangle atomRect = scanAtomItem.ScreenItem.BoundingBox;
                    for ( int j = 0; j < scanItemList.Count; j++ ) {
                        ScanModelItem otherScanAtomItem = scanItemList[j];
                        if ( otherScanAtomItem.GroupIndex == group && otherScanAtomItem != scanAtomItem 
                            && atomRect.Contains( otherScanAtomItem.ScreenItem.BoundingBox ) ) {
                                otherScanAtomItem.GroupIndex = RESET_VAL;                    
                        }
                    }
                }
            }

            // Items from the current group still have GroupIndex attribute set
            List<ScanModelItem> subItemList = new List<ScanModelItem>();
            foreach ( ScanModelItem scanAtomItem in scanItemList ) {
                if ( scanAtomItem.GroupIndex == group ) {
                    subItemList.Add( scanAtomItem );
                }
            }
            if ( subItemList.Count > 0 ) {
                // Members are numbered along the cross axis: left to right in a row, top to bottom
                // in a column.
                subItemList.Sort( ( item1, item2 ) => {
                        int item1Pos = byCol ? item1.ScreenItem.BoundingBox.Y : item1.ScreenItem.BoundingBox.X;
                        int item2Pos = byCol ? item2.ScreenItem.BoundingBox.Y : item2.ScreenItem.BoundingBox.X;
                        return item1Pos - item2Pos;
                    }
                );
                for ( int i = 0; i < subItemList.Count; i++ ) {
                    subItemList[i].ItemIndex = i;
                }
            }
            // The first ungrouped item in sorted order seeds the next group; recursion ends when
            // none remain.
            foreach ( ScanModelItem scanAtomItem in scanItemList ) {
                if ( scanAtomItem.GroupIndex == RESET_VAL ) {
                    FindWithinThreshold( scanItemList, scanAtomItem, group + 1, byCol );
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the number of leading non-null cells in the group's row, the full row width if
        /// none is null, or -1 when there is no model or the index is out of range.
        /// </summary>
        private int GetNumGroupItems( int groupIndex ) {
            if ( _scanModel == null ) {
                return RESET_VAL;
            } 

            if ( groupIndex < 0 || groupIndex > _scanModel.GetUpperBound( 0 ) ) {
                return RESET_VAL;
            }

            int i = 0;
            for ( ; i <= _scanModel.GetUpperBound( 1 ); i++ ) {
                if ( _scanModel[groupIndex, i] == null ) {
                    return i;
                }
            }
            return i;
        }

        /// <summary>
        /// Returns the highest assigned group index plus one, i.e. 0 for an empty list;
        /// GetMaxGroupItems does the same for item indexes.
        /// </summary>
        private int GetMaxGroups( List<ScanModelItem> scanItemList ) {
            int max = RESET_VAL;
            foreach ( ScanModelItem itemModel in scanItemList ) {
                if ( itemModel.GroupIndex > max ) {
                    max = itemModel.GroupIndex;
                }
            }
            return max + 1;
        }

        private int GetMaxGroupItems( List<ScanModelItem> scanItemList ) {
            int max = RESET_VAL;
            foreach ( ScanModelItem itemModel in scanItemList ) {
                if ( itemModel.ItemIndex > max ) {
                    max = itemModel.ItemIndex;
                }
            }
            return max + 1;
        }
        #endregion

        #region Sort Callbacks
        /// <summary>
        /// Orders by ScanOrder when both items have one. An item with ScanOrder -1 goes after an
        /// ordered one; otherwise position decides, top to bottom, then left to right.
        /// </summary>
        private int SortLinear( ScanModelItem item1, ScanModelItem item2 ) {
            ScreenModelItem smi1 = item1.ScreenItem;
            ScreenModelItem smi2 = item2.ScreenItem;

            // if there is a set scanorder, use that
            if ( smi1.TargetAtom.ScanOrder != -1 && smi2.TargetAtom.ScanOrder != -1 ) {
                // When both items have a set ScanOrder, only ScanOrder decides; equal values
                // compare equal.
                if ( smi1.TargetAtom.ScanOrder > smi2.TargetAtom.ScanOrder ) {
                    return 1;
                }
                if ( smi1.TargetAtom.ScanOrder < smi2.TargetAtom.ScanOrder ) {
                    return -1;
                }
                return 0;
            }
    
            // arbitrarily bump non-ordered items to the end. odd but shouldn't really happen
            if ( smi1.TargetAtom.ScanOrder == -1 && smi2.TargetAtom.ScanOrder >= 0 ) {
                // A ScanOrder of -1 counts as unset, and such an item sorts after any item with a
                // non-negative ScanOrder.
                return 1;
            }
            if ( smi1.TargetAtom.ScanOrder >= 0 && smi2.TargetAtom.ScanOrder == -1 ) {
                return -1;
            }

            // Both unordered: compared by position, Y first, then X.
            Int32 itemX1 = smi1.BoundingBox.X;
            Int32 itemY1 = smi1.BoundingBox.Y;
            Int32 itemX2 = smi2.BoundingBox.X;
            Int32 itemY2 = smi2.BoundingBox.Y;

            Int32 yValue = itemY1 - itemY2;
            if ( yValue != 0 ) {
                return yValue;
            }

            return itemX1 - itemX2;
        }

        /// <summary>
        /// Row-major order, Y first and then X, used for RowColumn.
        /// </summary>
        private int SortTLBR( ScanModelItem item1, ScanModelItem item2 ) {
            ScreenModelItem smi1 = item1.ScreenItem;
            ScreenModelItem smi2 = item2.ScreenItem;

            Int32 itemX1 = smi1.BoundingBox.X;
            Int32 itemY1 = smi1.BoundingBox.Y;
            Int32 itemX2 = smi2.BoundingBox.X;
            Int32 itemY2 = smi2.BoundingBox.Y;

            Int32 yValue = itemY1 - itemY2;
            if ( yValue != 0 ) {
                return yValue;
            }

            return itemX1 - itemX2;
        }

        /// <summary>
        /// Column-major order, X first and then Y, used for ColumnRow.
        /// </summary>
        private int SortTLTR( ScanModelItem item1, ScanModelItem item2 ) {
            ScreenModelItem smi1 = item1.ScreenItem;
            ScreenModelItem smi2 = item2.ScreenItem;

            Int32 itemX1 = smi1.BoundingBox.X;
            Int32 itemY1 = smi1.BoundingBox.Y;
            Int32 itemX2 = smi2.BoundingBox.X;
            Int32 itemY2 = smi2.BoundingBox.Y;

            Int32 xValue = itemX1 - itemX2;
            if ( xValue != 0 ) {
                return xValue;
            }

            return itemY1 - itemY2;
        }
        #endregion

    }
}
