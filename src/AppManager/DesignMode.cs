/*
 * Implements the design-mode input handler for an application window. It routes mouse, key, drag
 * and system-button events to a current UI op and keeps an ordered selection list whose first
 * entry is the primary selection. It also builds the right-click menu, whose items spawn one-shot
 * ops. Results from the current op and from spawned ops pass through HandleOpResult, which swaps
 * in a new UI op or runs a plain op at once, sets undo points, reverts to the default tool and
 * recreates the tool's op. Page, popup and mode changes cancel the op and clear or rebuild the
 * selection, while edits mark the owning page dirty and feed the window's undo stack.
 */
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.WinControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Linq;
using Button = PelteMex.Atom.Button;
using Label = PelteMex.Atom.Label;
using TabControl = PelteMex.Atom.TabControl;

namespace PelteMex.AppManager
{
    /// <summary>
    /// Acts as its own IDesignToolProvider: the provider falls back to this instance. Its
    /// ToolOpCompleted handles the symbol tool, and its GetToolAtoms supplies a clone of the
    /// current tool's template atom.
    /// </summary>
    public class DesignMode : AppModeHandler, IDesignToolProvider
    {
        /// <summary>
        /// Step added to or subtracted from both page scale axes by the zoom-in and zoom-out menu
        /// items, so zooming in from scale 1.0 gives 1.25. It is public, static and mutable, so a
        /// change affects every instance.
        /// </summary>
        public static float SCALE_INC = 0.25f;
        /// <summary>
        /// Inclusive bounds used by ChangeFontSize: a step that would leave the 4..96 point range
        /// returns the font unchanged. For example, 96 plus 1 gives 97, and the size stays 96.
        /// </summary>
        const float _minFontSize = 4f;
        const float _maxFontSize = 96f;
        DesignManager _designMngr;
        /// <summary>
        /// Ordered selections. Entry 0 is the primary selection and gets the First* frame style,
        /// and several helpers act only on it: copy style, fill, edit-in-place and next/previous
        /// stepping.
        /// </summary>
        protected DesignSelectionList _selectionList;
        /// <summary>
        /// Op that receives input, and it may be null, which the handlers check for. HandleOpResult
        /// replaces it, and the CurrentTool setter cancels and recreates it.
        /// </summary>
        protected UiOp _currentUiOp;
        /// <summary>
        /// Tool enum value, also used as an index into DesignManager.ToolList, so the list order
        /// has to follow the enum.
        /// </summary>
        protected DesignToolType _currentTool;
        /// <summary>
        /// Supplies the cursor, the placement atoms and the completion callback to tool ops. The
        /// Provider setter maps null back to this instance.
        /// </summary>
        protected IDesignToolProvider _provider;

        /// <summary>
        /// Starts in the manager's default tool with a fresh op and an empty selection list. The
        /// provider is this instance until a tool change assigns the tool's own provider.
        /// </summary>
        public DesignMode(AppWindow owner, ApplicationMode type)
            : base(owner, type)
        {
            _designMngr = owner.AppMngr.DesignManager;
            _selectionList = new DesignSelectionList();
            _currentTool = _designMngr.DefaultTool;
            _currentUiOp = CreateToolOp(_designMngr.DefaultTool);
            _provider = this;
        }

        #region Properties

        public DesignManager DesignMngr { get { return _designMngr; } }

        public IDesignToolProvider Provider
        {
            get { return _provider; }
            // Null maps to this instance, so Provider is non-null after any assignment. The
            // CurrentTool setter relies on this when a tool has no provider of its own.
            set { _provider = value ?? this; }
        }

        public DesignTool CurrentDesignTool
        {
            // Indexes ToolList by the enum's integer value.
            get { return _designMngr.ToolList[(int)_currentTool]; }
        }

        public DesignSelectionList SelectionList { get { return _selectionList; } }

        /// <summary>
        /// Switching tools through this setter cancels the running op with ToolChange, takes the
        /// new tool's provider and builds a fresh op. It does not check whether the tool actually
        /// changed and does not notify the AppUI, so the menu tool handlers report the change
        /// themselves.
        /// </summary>
        public DesignToolType CurrentTool
        {
            get { return _currentTool; }
            set
            {
                _currentTool = value;

                // When the manager's RevertToSelectorTool flag is set and the chosen tool is
                // marked as a default tool, the choice becomes the manager's default, which
                // HandleOpResult later reverts to.
                if ((_designMngr.RevertToSelectorTool) && (CurrentDesignTool.IsDefaultTool))
                    _designMngr.DefaultTool = _currentTool;

                // The old op is cancelled before it is replaced, and the cancel reason tells it
                // why it is ending.
                if (_currentUiOp != null)
                    _currentUiOp.Cancel(OpCancelReason.ToolChange);

                Provider = _designMngr.ToolList[(int)_currentTool].Provider;
                _currentUiOp = CreateToolOp(_currentTool);
            }
        }

        #endregion

        #region Event Handlers

        public override void Load()
        {
        }

        public override void Save()
        {
        }

        const string _openPageSig = "OpenPage(\"";

        /// <summary>
        /// Runs when the application enters design mode, and focus is cleared before any page is
        /// reverted. The undo point below is named after the op current at entry; the tool reset at
        /// the end then replaces that op through the setter.
        /// </summary>
        public override void OnStart(ApplicationMode prevMode)
        {
            _owner.MainWindow.Focus = null;

            // Revert all open pages
            foreach (Page pg in _owner.MainWindow.GetOpenPages())
                pg.Revert();

            // Set an undo point
            if (_owner.MainWindow.CurrentPage != null)
                SetUndoPoint(_currentUiOp.Name, null);

            // Always default back to the default tool
            CurrentTool = _designMngr.DefaultTool;
        }

        /// <summary>
        /// Leaving design mode cancels the op and drops every selection, which also clears each
        /// atom's Selected flag. This happens with notification but without a redraw, and the
        /// default cursor is restored.
        /// </summary>
        public override void OnStop(ApplicationMode newMode)
        {
            CancelCurOp(OpCancelReason.ModeChanged);
            SelectionsRemoveAll(true, false);
            CursorSet(Cursors.Default);
        }

        /// <summary>
        /// Before the page changes, the op is cancelled and the list is emptied with
        /// SelectionsClear. That leaves each atom's Selected flag set, so OnPostPageChanged can
        /// rebuild the list from those flags.
        /// </summary>
        public override void OnPrePageChanged(Page curPage, bool isEdit)
        {
            CancelCurOp(OpCancelReason.PageChanged);
            SelectionsClear(false, false);
        }

        /// <summary>
        /// Rebuilds the selection list by walking the whole main window for atoms whose Selected
        /// flag is set.
        /// </summary>
        public override void OnPostPageChanged(Page newPage, bool isEdit)
        {
            SelectionsRebuild(_owner.MainWindow, true, true);

            // A page change that is not an edit starts a fresh undo history with one baseline
            // point for the new page; an edit keeps the existing history.
            if (!isEdit)
            {
                _owner.UndoStack.Clear();
                if (_owner.MainWindow.CurrentPage != null)
                    SetUndoPoint(_currentUiOp.Name, null);
            }
        }

        public override void OnChildTransformChanged(Atom.Atom child, AtomTransformType type)
        {
            // A transform change on the current page moves where the selection frames belong, so
            // they are recomputed from the main window. The op is told about the change for any
            // child.
            if (child == _owner.MainWindow.CurrentPage)
                _selectionList.Update(_owner.MainWindow);

            if (_currentUiOp != null)
                _currentUiOp.OnChildTransformChanged(child, type);
        }

        /// <summary>
        /// Opening or closing a popup cancels the op and drops all selections, with notification
        /// and no redraw.
        /// </summary>
        public override void OnPopupChanged(Page popup, bool opened)
        {
            CancelCurOp(OpCancelReason.PageChanged);
            SelectionsRemoveAll(false);
        }

        /// <summary>
        /// Called after a property edit, and null input does nothing. Selection frames are
        /// refreshed and each changed Atom marks its page dirty. Incremental folds the change into
        /// the current undo item, Normal pushes a new 'Property Change' point, and any other undo
        /// type records nothing.
        /// </summary>
        public override void OnPropertyChange(object[] changedObjects, PelteMex.WinControls.PropertyUndoType undoType)
        {
            if (changedObjects == null)
                return;

            SelectionsUpdate();

            foreach (Object changedObject in changedObjects)
            {
                if (changedObject is Atom.Atom)
                    MakeDirty(changedObject as Atom.Atom);
            }

            if (undoType == PropertyUndoType.Incremental)
                UpdateUndoPoint();
            else if (undoType == PropertyUndoType.Normal)
                SetUndoPoint("Property Change", null);
        }

        /// <summary>
        /// Returns whether the mode switch may go ahead, and with no current page it is allowed at
        /// once. An open edit-in-place is cancelled, not saved, before the pages are saved.
        /// </summary>
        public override bool OnModeSwitch(ApplicationMode newMode)
        {
            if (_owner.MainWindow.CurrentPage == null)
                return true;

            CompleteOpenEditInPlace(false);

            // The non-short-circuit & makes EnsureOpenPage run even when saving fails; the switch
            // is allowed only if both calls return true.
            return
                (_owner.MainWindow.PageSaveAll(false, true) // returns true on success
                & _owner.MainWindow.EnsureOpenPage());      // return true if a page is open
        }

        /// <summary>
        /// Closes an edit-in-place op only if one is active and has an editor; a MessageWindow
        /// editor that says it cannot end its edit is left open. The owning page is marked dirty in
        /// both outcomes. doSave ends the edit and reports DoneEdit, which sets an undo point when
        /// text changed; false cancels as for Escape and reports Cancel. Either result makes
        /// HandleOpResult rebuild the tool op.
        /// </summary>
        public void CompleteOpenEditInPlace(bool doSave)
        {
            if (!(_currentUiOp is UiEditInPlaceOp))
                return;

            UiEditInPlaceOp editOp = _currentUiOp as UiEditInPlaceOp;

            if (editOp.Editor == null)
                return;

            if (editOp.Editor is MessageWindow && !((MessageWindow)editOp.Editor).CanEndEditInPlace)
                return;

            Page page = editOp.Atom.PageOf();
            if (page != null)
                page.IsDirty = true;

            if (doSave)
            {
                editOp.EndEdit();
                HandleOpResult(OpResult.DoneEdit, null);
            }
            else
            {
                editOp.Cancel(OpCancelReason.EscapePressed);
                HandleOpResult(OpResult.Cancel, null);
            }
        }

        #endregion

        #region Window Events

        /// <summary>
        /// Draws in layer order: the grid first, then the selection frames, then the op's own
        /// overlay on top.
        /// </summary>
        public override void PostDraw(System.Drawing.Graphics g)
        {
            if (_designMngr.GridVisible && (_owner.MainWindow.CurrentPage != null))
            {
                Page cp = _owner.MainWindow.CurrentPage;
                // Grid spacing is scaled to screen size. With GridSize 8 and page scale 0.1, a
                // cell is 0.8 px, rounds to 1 and fails the >1 test, so no grid is drawn; at scale
                // 0.25 a cell is 2 px and the grid is drawn.
                System.Drawing.SizeF sz = new System.Drawing.SizeF(_designMngr.GridSize * cp.Scale.X, _designMngr.GridSize * cp.Scale.Y);
                System.Drawing.Rectangle r = cp.ScreenRect;
                System.Drawing.Size szn = System.Drawing.Size.Round(sz);
                if (szn.Height > 1 && szn.Width > 1)
                {
                    ControlPaint.DrawGrid(g, r, System.Drawing.Size.Round(sz), System.Drawing.Color.White);
                }
            }

            _selectionList.Draw(g);
            if (_currentUiOp != null)
                _currentUiOp.OnDraw(g);
        }

        #endregion

        #region Input Events

        public override void OnContextMenu(ToolStripDropDown menu)
        {
            SelectionMenu(menu);
        }

        /// <summary>
        /// Mouse positions are converted from screen to current-page local coordinates before the
        /// op sees them. The op may hand back a new op through newOp, and HandleOpResult applies
        /// the returned result.
        /// </summary>
        public override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (_currentUiOp == null)
                return;

            // Focus is taken on press only, not on move or release.
            Focus();

            Op newOp = null;
            HandleOpResult(_currentUiOp.OnMouseDown(ScreenToPage(e), ref newOp), newOp);
        }

        public override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (_currentUiOp == null)
                return;

            Op newOp = null;
            HandleOpResult(_currentUiOp.OnMouseMove(ScreenToPage(e), ref newOp), newOp);
        }

        public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if (_currentUiOp == null)
                return;

            Op newOp = null;
            HandleOpResult(_currentUiOp.OnMouseUp(ScreenToPage(e), ref newOp), newOp);
        }

        public override void OnMouseDoubleClick(System.Windows.Forms.MouseEventArgs e)
        {
            if (_currentUiOp == null)
                return;

            Op newOp = null;
            HandleOpResult(_currentUiOp.OnMouseDoubleClick(ScreenToPage(e), ref newOp), newOp);
        }

        /// <summary>
        /// Wheel events reach the op in the original window coordinates, unlike the other mouse
        /// events.
        /// </summary>
        public override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
        {
            if (_currentUiOp == null)
                return;

            Op newOp = null;
            HandleOpResult(_currentUiOp.OnMouseWheel(e, ref newOp), newOp);
        }

        /// <summary>
        /// Returns the single selected MessageWindow when keystrokes should go straight to it. It
        /// must be the only selection, be in a design edit mode and accept focus now, and the key
        /// must pass IsBypassKey. Any other case yields null, and the current op handles the key
        /// instead.
        /// </summary>
        Atom.Atom GetBypassAtom(KeyEventArgs e)
        {
	        if (_selectionList.Count != 1 || !IsBypassKey(e))
                return null;

            MessageWindow msg = _selectionList[0].Atom as MessageWindow;
	        if (msg != null) 
            {
                if ((msg.EditMode == MessageWindowEditMode.DesignMode || msg.EditMode == MessageWindowEditMode.PlayAndDesignMode) && msg.AcceptsFocusNow())
			        return msg;
            }

            return null;
        }

        /// <summary>
        /// Decides whether a key may be passed to the message window, and null passes (key presses
        /// and system buttons use null). Escape passes only with Ctrl held and Return only with
        /// Shift held, so plain Escape and plain Return stay with the op. For example, Shift+Return
        /// passes and Return alone does not.
        /// </summary>
        bool IsBypassKey(KeyEventArgs e)
        {
	        if (e == null)
		        return true;

	        if (e.KeyCode == Keys.Escape && (Control.ModifierKeys & Keys.Control) != Keys.Control)
		        return false;

	        if (e.KeyCode == Keys.Return && (Control.ModifierKeys & Keys.Shift) != Keys.Shift)
		        return false;

            return true;
        }

        /// <summary>
        /// Flags the current edit-in-place op as edited, so that a later DoneEdit result sets an
        /// undo point. It does nothing when no such op is active.
        /// </summary>
        void EditInPlaceUndoUpdate()
        {
            if (_currentUiOp == null)
                return;

            UiEditInPlaceOp editOp = _currentUiOp as UiEditInPlaceOp;
            if (editOp == null)
                return;

            editOp.DidEdit = true;
        }

        /// <summary>
        /// Key down and key up go to the bypass message window when there is one; otherwise they go
        /// through the op and HandleOpResult.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            Atom.Atom bypassAtom = GetBypassAtom(e);
            if (bypassAtom != null)
                bypassAtom.OnKeyDown(e);
            else if (_currentUiOp != null)
            {
                Op newOp = null;
                HandleOpResult(_currentUiOp.OnKeyDown(e, ref newOp), newOp);
            }
        }

        public override void OnKeyPress(KeyPressEventArgs e)
        {
            // Passing null skips the key test, so every key press goes to an eligible message
            // window.
            Atom.Atom bypassAtom = GetBypassAtom(null);
            if (bypassAtom != null)
            {
                // The edit is flagged before the key reaches the window, so it is recorded for
                // undo when the op completes.
                EditInPlaceUndoUpdate();
                bypassAtom.OnKeyPress(e);
            }
            else if (_currentUiOp != null)
            {
                // Runs first because it may start an edit-in-place op. The key press below is then
                // delivered to that new op rather than the selection op, so the typed character
                // goes into the new edit.
                MaybeStartEditingLabel(e);

                Op newOp = null;
                HandleOpResult(_currentUiOp.OnKeyPress(e, ref newOp), newOp);
            }
        }

        public override void OnKeyUp(KeyEventArgs e)
        {
            Atom.Atom bypassAtom = GetBypassAtom(e);
            if (bypassAtom != null)
                bypassAtom.OnKeyUp(e);
            else if (_currentUiOp != null)
            {
                Op newOp = null;
                HandleOpResult(_currentUiOp.OnKeyUp(e, ref newOp), newOp);
            }
        }

        /// <summary>
        /// System buttons go to the message window when one is the bypass target. Otherwise undo,
        /// redo, save, selection stepping and select/deselect all are handled here, and any other
        /// button goes to the op.
        /// </summary>
        public override void OnSysButtonDown(SysButton eBtn)
        {
            Atom.Atom bypassAtom = GetBypassAtom(null);
            if (bypassAtom != null)
	        {
		        bypassAtom.OnSysButtonDown(eBtn);
		        return;
	        }

            switch (eBtn)
            {
                case SysButton.Undo:    // undo
                    // An open edit is cancelled before moving through the undo stack. Save below
                    // commits the edit instead, so the typed text is in place before the page is
                    // saved.
                    CompleteOpenEditInPlace(false);
                    _owner.UndoStack.Back();
                    break;

                case SysButton.Redo:    // redo
                    CompleteOpenEditInPlace(false);
                    _owner.UndoStack.Forward();
                    break;

                case SysButton.Save:    // save
                    CompleteOpenEditInPlace(true);
                    _owner.MainWindow.PageSave();
                    break;

                case SysButton.SelectNext:
                    // Stepping commits any open edit first, then replaces the selection with the
                    // next atom in reading order.
                    Atom.Atom next = GetNextSelectedItem();
                    if (next != null)
		            {
                        CompleteOpenEditInPlace(true);
			            SelectionAdd(next, false, true);
		            }
                    break;

                case SysButton.SelectPrevious:
                    Atom.Atom prev = GetPrevSelectedItem();
                    if (prev != null)
		            {
                        CompleteOpenEditInPlace(true);
			            SelectionAdd(prev, false, true);
		            }
                    break;

                case SysButton.SelectAll:
                    SelectAll();
                    break;

                case SysButton.DeselectAll:
                    DeselectAll();
                    break;

                default:
                    if (_currentUiOp != null)
                    {
                        Op newOp = null;
                        HandleOpResult(_currentUiOp.OnSysButtonDown(eBtn, ref newOp), newOp);
                    }
                    break;
            }
        }

        public override void OnSysButtonUp(SysButton eBtn)
        {
            Atom.Atom bypassAtom = GetBypassAtom(null);
            if (bypassAtom != null)
                bypassAtom.OnSysButtonUp(eBtn);
        }

        #endregion

        #region Selection Helpers

        /// <summary>
        /// Returns the atom after the primary selection in the reading order from GetSortedAtoms,
        /// wrapping at the end. With atoms A, B, C: selection B gives C, selection C falls through
        /// the loop and gives A, and no selection gives A. Returns null when there is no top page.
        /// </summary>
        Atom.Atom GetNextSelectedItem()
        {
            List<Atom.Atom> atoms = GetSortedAtoms();

            // Null atoms indicates an page should have been there. If non is there then return null
            if (atoms == null)
                return null;

            // If nothing's selected, then get the first one
            if (_selectionList.Count == 0)
                return atoms[0];

            Atom.Atom cur = _selectionList[0].Atom;
            if (cur == null)
                return atoms[0];
            for (int i = 0; i < atoms.Count - 1; i++)
            {
                if (atoms[i] == cur)
                    return atoms[i + 1];
            }

            // If we reached here then, fall to return the first atom
            return atoms[0];
        }

        /// <summary>
        /// Selects the next blank button (IsBlankButton) in reading order after the given atom,
        /// searching to the end of the list and then from its start. A null atom, or one not in the
        /// list, starts the search at index 0. For example, with A, B, C, D where B and D are blank
        /// and atom B, the search starts at C and selects D. If the searches find none, the
        /// selection is unchanged.
        /// </summary>
        public void SelectNextBlankButton(Atom.Atom atom)
        {
            List<Atom.Atom> atoms = GetSortedAtoms();

            if (atoms == null || atoms.Count == 0)
                return;

            int startIndex;
            if (atom == null)
                startIndex = 0;
            else
            {
                startIndex = -1;
                for (int i = 0; i < atoms.Count; i++)
                {
                    if (atoms[i] == atom)
                    {
                        startIndex = i + 1;
                        break;
                    }
                }

                if (startIndex < 0)
                    startIndex = 0;
            }

            for (int i = startIndex; i < atoms.Count; i++)
            {
                if (atoms[i].IsBlankButton())
                {
                    SelectionAdd(atoms[i], false, true);
                    return;
                }
            }

            // Wrapped search over the entries before the start point.
            for (int i = 0; i  < startIndex - 1; i++)
            {
                if (atoms[i].IsBlankButton())
                {
                    SelectionAdd(atoms[i], false, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Mirror of GetNextSelectedItem: returns the atom before the primary selection, wrapping
        /// from the first entry to the last. With A, B, C, selection A falls through the loop and
        /// gives C, and no selection also gives C.
        /// </summary>
        Atom.Atom GetPrevSelectedItem()
        {
            List<Atom.Atom> atoms = GetSortedAtoms();

            // Null atoms indicates an page should have been there. If non is there then return null
            if (atoms == null)
                return null;

            int len = atoms.Count - 1;

            // If nothing's selected, then get the last one
            if (_selectionList.Count == 0)
                return atoms[len];

            Atom.Atom cur = _selectionList[0].Atom;
            if (cur == null)
                return atoms[len];
            for (int i = 1; i < atoms.Count; i++)
            {
                if (atoms[i] == cur)
                    return atoms[i - 1];
            }

            // If we reached here then, fall to return the last atom
            return atoms[len];
        }

        /// <summary>
        /// Collects the top page's design-mode atoms and sorts them in reading order: by screen
        /// top, then by left on ties. For example, a at top 10, left 50 and b at top 10, left 20
        /// give a top difference of 0, then 50-20=30 &gt; 0, so b sorts first. Returns null when
        /// there is no top page.
        /// </summary>
        List<Atom.Atom> GetSortedAtoms()
        {
            if (_owner.MainWindow.TopPage == null)
                return null;

            // Get a list based on position
            List<Atom.Atom> atoms = new List<Atom.Atom>();
            _owner.MainWindow.TopPage.RecurAddingDesignModeAtoms(ref atoms);
            atoms.Sort(delegate(Atom.Atom a, Atom.Atom b)
            {
                System.Drawing.Rectangle ar = a.ScreenRect;
                System.Drawing.Rectangle br = b.ScreenRect;

                int diff = ar.Top - br.Top;

                if (diff != 0)
                    return diff;
                else
                    return ar.Left - br.Left;
            });
            return atoms;
        }

        /// <summary>
        /// True for atoms whose text can be edited in place: any Label or MessageWindow, an atom of
        /// exact type FreeformButton, or an exact Button whose ButtonType is Standard or Symbolate.
        /// Other subclasses of Button do not qualify.
        /// </summary>
        bool TextEditInPlaceType(Atom.Atom atom)
        {
            return
                (atom is Label)
                || (atom is MessageWindow)
                || ((atom is Button)
                   && atom.GetType() == typeof(FreeformButton)
                   || (atom.GetType() == typeof(Button) && ((Button)atom).ButtonType == ButtonType.Standard)
                   || (atom.GetType() == typeof(Button) && ((Button)atom).ButtonType == ButtonType.Symbolate));
        }

        /// <summary>
        /// Handles a key press aimed at a single selected text-editable atom while no editor is
        /// open. A printable key starts edit-in-place and a formatting control key changes the
        /// font. Enter assigns a symbol and moves to the next blank button, and Tab only moves on.
        /// With any other selection count, or with an editor already open, it returns at once.
        /// </summary>
        void MaybeStartEditingLabel(KeyPressEventArgs e)
        {
            if (_currentUiOp is UiEditInPlaceOp && ((UiEditInPlaceOp)_currentUiOp).Editor != null
                || _selectionList.Count != 1 || !TextEditInPlaceType(_selectionList[0].Atom))
                return;

            if (IsStartEditInPlaceKey(e))
            {
                Op newOpObj;
                if ((newOpObj = MakeEditInPlaceOp(_selectionList[0].Atom, new System.Drawing.Point(-1, -1), false)) != null)
                {
                    UiEditInPlaceOp newOp = newOpObj as UiEditInPlaceOp;
                    Atom.Atom atom = newOp.Atom;
                    if (atom != null)
                    {
                        // The editor is cleared and given the atom's text formatting, so the typed
                        // character replaces the old text in the same style.
                        TextFormatting textFormat = atom.GetTextFormattingStyle();
                        MessageWindow messageWindow = newOp.Editor as MessageWindow;
                        if (messageWindow != null)
                        {
                            messageWindow.Clear();
                            messageWindow.SetAllTextFormat(textFormat);
                        }
                    }
                    // NewOp with a UiOp makes it the current op directly, without cursor, focus or
                    // undo handling.
                    HandleOpResult(OpResult.NewOp, newOp);
                    return;
                }
            }

            if (IsFormattingKey(e))
            {
                ApplyFormatting(_selectionList[0].Atom, e);
                SelectionChangeNotify();
            }
            else if (IsOpenSymbolKey(e))
            {
                if (_selectionList.Count == 1)
                {
                    TryOpenSymbol();
                    SelectNextBlankButton(_selectionList[0].Atom);
                }
            }
            else if (e.KeyChar == '\t')
                SelectNextBlankButton(_selectionList[0].Atom);
        }

        /// <summary>
        /// Builds an edit-in-place op and returns null when the op reports AbortImmediately, so
        /// callers read null as no edit being possible.
        /// </summary>
        public Op MakeEditInPlaceOp(Atom.Atom atom, System.Drawing.Point point, bool dynamic)
        {
	        Op newOp = new UiEditInPlaceOp(this, atom, point, dynamic);
	        if (newOp != null && ((UiEditInPlaceOp)newOp).AbortImmediately)
		        newOp = null;
	        return newOp;
        }

        public void DeleteSelected()
        {
            OnDelete(null, null);
        }

        /// <summary>
        /// Selects the top page alone, then runs SelectContentsOp on that selection.
        /// </summary>
        public void SelectAll()
        {
            Page currentPage = _owner.MainWindow.TopPage;
            if (currentPage != null)
            {
                SelectionAdd(currentPage, false, false);
                OnSelectContents(null, null);
            }
        }

        /// <summary>
        /// Replaces the selection with the top page, so the page itself stays selected.
        /// </summary>
        public void DeselectAll()
        {
            Page currentPage = _owner.MainWindow.TopPage;
            if (currentPage != null)
            {
                SelectionAdd(currentPage, false, true);
            }
        }

        /// <summary>
        /// 0x0D is the carriage return produced by Enter.
        /// </summary>
        bool IsOpenSymbolKey(KeyPressEventArgs e)
        {
	        return e.KeyChar == 0x0D;
        }

        /// <summary>
        /// Formatting keys are control characters read through the CtrlKey enum. LeftBracket counts
        /// only while Ctrl is physically held.
        /// </summary>
        bool IsFormattingKey(KeyPressEventArgs e)
        {
	        switch ((CtrlKey)e.KeyChar)
	        {
	        case CtrlKey.B:
	        case CtrlKey.I:
	        case CtrlKey.U:
	        case CtrlKey.RightBracket:
		        return true;

	        case CtrlKey.LeftBracket:
		        return ((Control.ModifierKeys & Keys.Control) == Keys.Control);
	        }
	        return false;
        }

        /// <summary>
        /// Letters, digits, separators, symbols and punctuation start an edit, except '+' and '-'.
        /// For example, 'a' or '?' starts one, '+' does not, and control characters such as the
        /// formatting keys fall through.
        /// </summary>
        bool IsStartEditInPlaceKey(KeyPressEventArgs e)
        {
            return ((Char.IsLetterOrDigit(e.KeyChar) || Char.IsSeparator(e.KeyChar) || Char.IsSymbol(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
	            && (e.KeyChar != '+') && (e.KeyChar != '-'));
        }

        /// <summary>
        /// Prompts for a symbol with no search text and assigns it only when the query answers Yes.
        /// </summary>
        public void TrySetSymbol(SmartSym symbol)
        {
	        if (symbol == null)
		        return;

	        QuerySymbolData queryData = new QuerySymbolData();
            if (_owner.AppMngr.AppUI.QuerySymbol(null, queryData) == QueryResult.Yes)
                symbol.SymbolRef = queryData.SymbolRef;
        }

        /// <summary>
        /// Works only on a single selected Button whose DoAutoSymbol is true. The button's text is
        /// offered as the query; a Yes answer sets the symbol, notifies selection listeners and
        /// marks the page dirty.
        /// </summary>
        void TryOpenSymbol()
        {
	        if (_selectionList.Count != 1)
		        return;

	        Button button = _selectionList[0].Atom as Button;

	        if (button != null && button.DoAutoSymbol())
	        {
                CompleteOpenEditInPlace(true); // don't want to get interrupted by symbol query while editing the text

                QuerySymbolData queryData = new QuerySymbolData();
                if (_owner.AppMngr.AppUI.QuerySymbol(button.Text, queryData) == QueryResult.Yes)
                {
                    button.SymbolRef = queryData.SymbolRef;
                    SelectionChangeNotify();
                    MakeDirty(button);
                }
	        }
        }

        /// <summary>
        /// Applies a formatting control key to a Button's or Label's font; other atom types and
        /// other keys change nothing. The font is replaced with a new one rather than modified, and
        /// the page is then marked dirty.
        /// </summary>
        void ApplyFormatting(Atom.Atom atom, KeyPressEventArgs e)
        {
            System.Drawing.Font font = null;

            if (atom is Button)
	        {
                font = ((Button)atom).Font;
            }
            else if (atom is Label)
	        {
		        font = ((Label)atom).Font;
	        }
            else
            {
    		    return;
            }

	        switch ((CtrlKey)e.KeyChar)
	        {
	        case CtrlKey.B:
		        font = ToggleFontStyle(font, System.Drawing.FontStyle.Bold);
		        break;

	        case CtrlKey.I:
		        font = ToggleFontStyle(font, System.Drawing.FontStyle.Italic);
		        break;

	        case CtrlKey.U:
		        font = ToggleFontStyle(font, System.Drawing.FontStyle.Underline);
		        break;

	        case CtrlKey.LeftBracket:
		        if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
			        font = ChangeFontSize(font, -1);
		        break;

	        case CtrlKey.RightBracket:
			    font = ChangeFontSize(font, +1);
		        break;

	        default:
		        return;
	        }

	        if (atom is Button)
		        ((Button)atom).Font = font;
	        else if (atom is Label)
		        ((Label)atom).Font = font;

	        MakeDirty(atom);
        }

        /// <summary>
        /// Flips one style bit. For example, Bold|Italic toggled with Bold gives Italic, and Italic
        /// toggled with Bold gives Bold|Italic. The new font is obtained from SystemFontManager.
        /// </summary>
        System.Drawing.Font ToggleFontStyle(System.Drawing.Font font, System.Drawing.FontStyle fontStyle)
        {
	        System.Drawing.FontStyle fs = font.Style;

	        if ((fs & fontStyle) != 0)
		        fs &= ~fontStyle;
	        else
		        fs |= fontStyle;

	        return SystemFontManager.GetFont(font.Name, font.Size, fs);
        }

        /// <summary>
        /// Steps the size by amount points within the _minFontSize.._maxFontSize range. For
        /// example, 4 minus 1 gives 3, which is below the minimum, so the same font is returned.
        /// </summary>
        System.Drawing.Font ChangeFontSize(System.Drawing.Font font, float amount)
        {
	        float size = font.Size + amount;
	        if (size < _minFontSize || size > _maxFontSize)
		        return font;

	        return SystemFontManager.GetFont(font.Name, font.Size + amount, font.Style);
        }

        /// <summary>
        /// Drag events go to the op only if it supports drag and drop, otherwise to the base
        /// handler. The args are copied into page coordinates, so the op's chosen Effect is copied
        /// back onto the caller's original args.
        /// </summary>
        public override void OnDragEnter(System.Windows.Forms.DragEventArgs e)
        {
            if (_currentUiOp == null || !_currentUiOp.SupportDragDrop())
            {
                base.OnDragEnter(e);
                return;
            }

            Op newOp = null;
            DragEventArgs de = ScreenToPage(e);
            HandleOpResult(_currentUiOp.OnDragEnter(de, ref newOp), newOp);
            e.Effect = de.Effect;
        }

        public override void OnDragOver(System.Windows.Forms.DragEventArgs e)
        {
            if (_currentUiOp == null || !_currentUiOp.SupportDragDrop())
            {
                base.OnDragOver(e);
                return;
            }

            Op newOp = null;
            DragEventArgs de = ScreenToPage(e);
            HandleOpResult(_currentUiOp.OnDragOver(de, ref newOp), newOp);
            e.Effect = de.Effect;
        }

        public override void OnDragDrop(System.Windows.Forms.DragEventArgs e)
        {
            if (_currentUiOp == null || !_currentUiOp.SupportDragDrop())
            {
                base.OnDragDrop(e);
                return;
            }

            Op newOp = null;
            DragEventArgs de = ScreenToPage(e);
            HandleOpResult(_currentUiOp.OnDragDrop(de, ref newOp), newOp);
            e.Effect = de.Effect;
        }

        /// <summary>
        /// Leave events carry no coordinates, so the original args are passed on.
        /// </summary>
        public override void OnDragLeave(EventArgs e)
        {
            if (_currentUiOp == null || !_currentUiOp.SupportDragDrop())
            {
                base.OnDragLeave(e);
                return;
            }

            Op newOp = null;
            HandleOpResult(_currentUiOp.OnDragLeave(e, ref newOp), newOp);
        }

        #endregion

        #region Window Events

        /// <summary>
        /// Focus loss is passed to the op, which may end or replace itself through the returned
        /// result.
        /// </summary>
        public override void OnLostFocus()
        {
            if (_currentUiOp == null)
                return;

            Op newOp = null;
            HandleOpResult(_currentUiOp.OnLostFocus(ref newOp), newOp);
        }

        #endregion

        #region Util ops

        /// <summary>
        /// Finds the topmost atom at p that accepts children and was hit in its client rect, and
        /// returns p relative to that parent's client area. p is mapped into the parent's
        /// coordinates and the ClientRect origin is subtracted: a mapped (50,40) with ClientRect at
        /// (5,20) gives (45,20). With no parent, clientOfs is (0,0) and null is returned.
        /// </summary>
        protected internal Atom.Atom GetParentAtom(System.Drawing.Point p, out System.Drawing.Point clientOfs)
        {
            Atom.Atom parent = HitTest(p, Capability.AcceptChildren | Capability.HitTestClientRect);
            if (parent != null)
            {
                System.Drawing.Point parentClientOfs = p;
                Atom.Atom.MapPoint(null, false, parent, false, ref parentClientOfs);
                System.Drawing.Rectangle rect = parent.ClientRect;
                parentClientOfs.X -= rect.X;
                parentClientOfs.Y -= rect.Y;

                clientOfs = parentClientOfs;
                return parent;
            }

            clientOfs = new System.Drawing.Point();
            return null;
        }

        protected internal void AtomAdd(Atom.Atom atom, System.Drawing.Point p, bool bSelect)
        {
            AtomAdd(atom, p, false, bSelect, false, true);
        }

        /// <summary>
        /// Picks the parent by a hit test at p: only a page when bOnlyParentToPage is set,
        /// otherwise any parent eligible for the atom.
        /// </summary>
        protected internal void AtomAdd(Atom.Atom atom, System.Drawing.Point p, bool bOnlyParentToPage, bool bSelect, bool bAppend, bool bNotify)
        {
            Atom.Atom parent;
            if (bOnlyParentToPage)
                parent = HitTestForPage(p, Capability.None, atom);
            else
                parent = HitTestForParent(p, Capability.None, atom, null);

            AtomAdd(atom, p, (AtomOpen)parent, bSelect, bAppend, bNotify);
        }

        /// <summary>
        /// Inserts the atom into newParent at the position GetInsertPos chooses for a rectangle at
        /// p with the atom's size, passing the atom's current parent along. With a null parent
        /// nothing is inserted, and the atom is selected only after an insert.
        /// </summary>
        protected internal void AtomAdd(Atom.Atom atom, System.Drawing.Point p, AtomOpen newParent, bool bSelect, bool bAppend, bool bNotify)
        {
            if (newParent != null)
            {
                AtomInsertPos insertPos = newParent.GetInsertPos(new System.Drawing.Rectangle(p.X, p.Y, atom.BoundingBox.Width, atom.BoundingBox.Height));
                newParent.InsertAtPos(atom, insertPos, atom.Parent);
            }

            if (bSelect && newParent != null)
                SelectionAdd(atom, bAppend, bNotify, true);
        }

        protected internal Atom.Atom HitTest(System.Drawing.Point point, Capability eCapabilities)
        {
            return _targetAtom.HitTest(point, eCapabilities, HitTestContext.Unspecified);
        }

        protected internal Atom.Atom HitTestForParent(System.Drawing.Point point, Capability eCapabilities, Atom.Atom child, Atom.Atom.AtomCallbackDelegate eligibleParent)
        {
            // Hidden atoms are allowed as parents here.
            return UiOp.HitTestForParent(_targetAtom, point, eCapabilities | Capability.HitTestAllowHidden, child, eligibleParent);
        }

        /// <summary>
        /// Returns the atom at point that accepts children, was hit in its client rect, is a Page
        /// and can take child.
        /// </summary>
        protected internal Atom.Atom HitTestForPage(System.Drawing.Point point, Capability eCapabilities, Atom.Atom child)
        {
            System.Drawing.Point parentClientOfs = new System.Drawing.Point();
            return _targetAtom.HitTest(point, ref parentClientOfs, eCapabilities | Capability.AcceptChildren | Capability.HitTestClientRect,
                HitTestContext.Unspecified, delegate(Atom.Atom checkAtom)
                {
                    return (checkAtom is Page && checkAtom.CanAddChild(child));
                });
        }

        public void SetLabelTextSelection(bool select)
        {
        }

        #endregion

        #region Selection

        /// <summary>
        /// Deselects every selected descendant of atom, at any depth, without notification but with
        /// redraw.
        /// </summary>
        protected bool SelectionValidateChildren(Atom.Atom atom)
        {
            bool bChange = false;

            if (atom.HasChildren)
            {
                AtomOpen open = (AtomOpen)atom;
                ReadOnlyCollection<Atom.Atom> children = open.Children;
                for (int i = 0; i < children.Count; i++)
                {
                    if (children[i].Selected && SelectionRemove(children[i], false, true))
                        bChange = true;

                    SelectionValidateChildren(children[i]);
                }
            }

            return bChange;
        }

        /// <summary>
        /// Keeps the list free of ancestor/descendant pairs. Before atom is appended, its selected
        /// ancestors and descendants are deselected, and listeners are notified only if something
        /// was removed.
        /// </summary>
        protected void SelectionValidate(Atom.Atom atom)
        {
            if (atom == null)
                return;

            bool bChange = false;

            for (Atom.Atom curParent = atom.Parent; curParent != null; curParent = curParent.Parent)
            {
                if (curParent.Selected && SelectionRemove(curParent, false, true))
                    bChange = true;
            }

            if (SelectionValidateChildren(atom))
                bChange = true;

            SelectionChangeNotify(bChange);
        }

        public DesignSelection SelectionAdd(Atom.Atom atom, bool bAppend, bool bDraw)
        {
            return SelectionAdd(atom, bAppend, true, bDraw);
        }

        /// <summary>
        /// Without bAppend, the list is emptied quietly first, so the atom becomes the sole
        /// selection. Returns null for a null atom or one already in the list; SelectionToggle
        /// relies on this to know it must remove the atom instead. The frame style depends on
        /// position, with the first entry taking the primary style.
        /// </summary>
        public DesignSelection SelectionAdd(Atom.Atom atom, bool bAppend, bool bNotify, bool bDraw)
        {
            if (!bAppend)
                SelectionsRemoveAll(false, bDraw);
            else
                SetLabelTextSelection(false);

            if (atom == null || _selectionList.Contains(atom))
                return null;

            if (bAppend)
                SelectionValidate(atom);

            atom.Selected = true;
            SelectionFrame.Style style = GetSelectionStyle(atom, _selectionList.Count);
            DesignSelection sel = _selectionList.Add(style, atom);

            SetLabelTextSelection(true);

            if (sel != null && bDraw)
                SelectionInvalidate(sel);

            SelectionChangeNotify(bNotify);
            return sel;
        }

        /// <summary>
        /// Index 0 gives the primary style, and a Sizable atom gets the resize-handle variant.
        /// </summary>
        SelectionFrame.Style GetSelectionStyle(Atom.Atom atom, int index)
        {
            if (atom.HasCapability(Capability.Sizable))
                return index == 0 ? SelectionFrame.Style.FirstSelectionResize : SelectionFrame.Style.SelectionResize;
            else
                return index == 0 ? SelectionFrame.Style.FirstSelection : SelectionFrame.Style.Selection;
        }

        protected internal bool SelectionAdd(System.Drawing.Rectangle rect, Capability eCapabilities, bool bAppend, bool bDraw)
        {
            return SelectionAdd(rect, typeof(Atom.Atom), eCapabilities, bAppend, bDraw);
        }

        /// <summary>
        /// Rectangle selection. The hit test uses crossing mode when the manager's SelectionType is
        /// Crossing and keeps atoms whose type is type or a subclass of it, appending each one
        /// quietly. Listeners are notified once at the end, when the list was replaced or something
        /// was added.
        /// </summary>
        protected internal bool SelectionAdd(System.Drawing.Rectangle rect, Type type, Capability eCapabilities, bool bAppend, bool bDraw)
        {
            if (!bAppend)
                SelectionsRemoveAll(false, bDraw);

            bool bAdded = _targetAtom.HitTest(rect, eCapabilities, _designMngr.SelectionType == SelectionType.Crossing,
                delegate(Atom.Atom atom)
                {
                    Type curType = atom.GetType();
                    if (curType != type && !curType.IsSubclassOf(type))
                        return false;

                    if (SelectionAdd(atom, true, false, bDraw) == null)
                        return false;

                    return true;
                }) > 0;

            SelectionChangeNotify(!bAppend || bAdded);
            return bAdded;
        }

        protected internal bool SelectionRemove(Atom.Atom atom, bool bDraw)
        {
            return SelectionRemove(atom, true, bDraw);
        }

        /// <summary>
        /// Clears the atom's Selected flag even when it is not in the list, then returns false in
        /// that case. When the primary entry is removed with drawing on, the next entry is restyled
        /// as primary before the removal.
        /// </summary>
        public bool SelectionRemove(Atom.Atom atom, bool bNotify, bool bDraw)
        {
            if (atom == null)
                return false;

            atom.Selected = false;

            DesignSelection sel = _selectionList.Find(atom);
            if (sel == null)
                return false;

            if (_selectionList.Count == 1)
                SetLabelTextSelection(false);

            if (bDraw)
            {
                SelectionInvalidate(sel);
                if (_selectionList.Count > 1 && sel == _selectionList[0])
                {
                    _selectionList[1].Set(GetSelectionStyle(_selectionList[1].Atom, 0));
                    SelectionInvalidate(_selectionList[1]);
                }
            }
            _selectionList.Remove(sel);

            SetLabelTextSelection(true);

            SelectionChangeNotify(bNotify);
            return true;
        }

        public void SelectionsRemoveAll(bool bDraw)
        {
            SelectionsRemoveAll(true, bDraw);
        }

        /// <summary>
        /// Unlike SelectionsClear, this also clears every atom's Selected flag, so a later
        /// SelectionsRebuild will not bring them back.
        /// </summary>
        public void SelectionsRemoveAll(bool bNotify, bool bDraw)
        {
            SetLabelTextSelection(false);

            foreach (DesignSelection sel in _selectionList)
                sel.Atom.Selected = false;

            if (bDraw)
                SelectionsInvalidate();
            _selectionList.Clear();

            SelectionChangeNotify(bNotify);
        }

        /// <summary>
        /// Adds the atom when it is not yet selected. Otherwise SelectionAdd returns null, and the
        /// atom is removed instead.
        /// </summary>
        protected internal void SelectionToggle(Atom.Atom atom, bool bDraw)
        {
            if (SelectionAdd(atom, true, bDraw) == null)
                SelectionRemove(atom, bDraw);
        }

        /// <summary>
        /// Moves atom's entry to index 0. The old primary is restyled as a secondary, then the
        /// entry is removed, reinserted at the front and restyled as primary, so promoting C in
        /// [A,B,C] gives [C,A,B]. Returns false if atom is not selected, and true with no change if
        /// it is already first.
        /// </summary>
        protected internal bool SelectionPromote(Atom.Atom atom, bool bDraw)
        {
            if (atom == null)
                return false;

            DesignSelection sel = _selectionList.Find(atom);
            if (sel == null)
                return false;

            if (sel == _selectionList[0])
                return true;

            _selectionList[0].Set(GetSelectionStyle(_selectionList[0].Atom, 1));
            if (bDraw)
                SelectionInvalidate(_selectionList[0]);

            _selectionList.Remove(sel);
            _selectionList.Insert(0, sel);

            _selectionList[0].Set(GetSelectionStyle(_selectionList[0].Atom, 0));
            if (bDraw)
                SelectionInvalidate(_selectionList[0]);

            SelectionChangeNotify(true);
            return true;
        }

        protected internal void SelectionInvalidate(DesignSelection sel)
        {
            if (sel == null)
                return;

            sel.Invalidate(_targetAtom);
        }

        protected internal void SelectionUpdate(DesignSelection sel)
        {
            if (sel == null)
                return;

            sel.Update(_targetAtom);
        }

        /// <summary>
        /// Empties the list but leaves each atom's Selected flag as it is, which lets
        /// SelectionsRebuild restore the selection after a page change.
        /// </summary>
        protected void SelectionsClear(bool bNotify, bool bDraw)
        {
            SetLabelTextSelection(false);

            if (bDraw)
                SelectionsInvalidate();
            _selectionList.Clear();

            SelectionChangeNotify(bNotify);
        }

        protected void SelectionsRebuild(Atom.Atom atom, bool bNotify, bool bDraw)
        {
            SetLabelTextSelection(false);

            SelectionsDoRebuild(atom, bDraw);

            SetLabelTextSelection(true);
            if (bNotify)
                SelectionChangeNotify(true);
        }

        /// <summary>
        /// Depth-first walk that appends each atom with Selected set. Appending runs
        /// SelectionValidate, so if a parent P and its child C are both flagged, P is added first
        /// and then removed when C is added, leaving only C.
        /// </summary>
        protected void SelectionsDoRebuild(Atom.Atom atom, bool bDraw)
        {
            if (atom == null)
                return;

            if (atom.Selected)
                SelectionAdd(atom, true, false, bDraw);

            if (atom.HasChildren)
            {
                AtomOpen open = (AtomOpen)atom;
                ReadOnlyCollection<Atom.Atom> children = open.Children;
                for (int i = 0; i < children.Count; i++)
                    SelectionsDoRebuild(children[i], bDraw);
            }
        }

        /// <summary>
        /// Marks the page dirty and refreshes selection listeners after an op has edited a page.
        /// </summary>
        protected internal void PostPageEdit(Page pg)
        {
            MakeDirty(pg);

            SelectionChangeNotify();
        }

        protected internal void SelectionChangeNotify()
        {
            SelectionChangeNotify(true);
        }

        /// <summary>
        /// Refreshing the status-bar coordinates with null makes them show the current selection
        /// before the AppUI receives the list.
        /// </summary>
        protected void SelectionChangeNotify(bool bNotify)
        {
            if (!bNotify)
                return;

            SetCoordinateText(null);
            _owner.AppMngr.AppUI.OnSelectionListChanged(this, _selectionList);
        }

        protected void SelectionsInvalidate()
        {
            _selectionList.Invalidate(_targetAtom);
        }

        protected internal void SelectionsUpdate()
        {
            _selectionList.Update(_targetAtom);
        }

        /// <summary>
        /// With updateStyles, frame styles are reassigned by position, so entry 0 takes the primary
        /// style.
        /// </summary>
        protected internal void SelectionsUpdate(bool updateStyles)
        {
            if (updateStyles)
            {
                int index = 0;
                foreach (DesignSelection sel in _selectionList)
                    sel.Update(_targetAtom, GetSelectionStyle(sel.Atom, index++));
            }
            else
                _selectionList.Update(_targetAtom);
        }

        /// <summary>
        /// Deletes each selected atom that is not top-level. MakeDirty runs while the atom is still
        /// attached, so PageOf can reach its page; then the atom is detached and disposed. The list
        /// is then cleared with notification and redraw.
        /// </summary>
        protected internal void SelectionsDelete()
        {
            for (int i = 0; i < _selectionList.Count; i++)
            {
                Atom.Atom atom = _selectionList[i].Atom;
                if (!atom.HasCapability(Capability.TopLevel))
                {
                    MakeDirty(atom);
                    atom.BeforeDelete();
                    atom.Parent = null;
                    atom.Dispose();
                }
            }
            SelectionsClear(true, true);
        }

        /// <summary>
        /// Makes the primary selection fill its parent; it does nothing without a selection or a
        /// parent.
        /// </summary>
        protected internal void SelectionFill()
        {
            if (_selectionList.Count <= 0 || _selectionList[0].Atom.Parent == null)
                return;

            DesignSelection sel = _selectionList[0];
            sel.Atom.Parent.FillWith(sel.Atom);
            MakeDirty(sel.Atom.Parent);
            SelectionUpdate(sel);
        }

        protected internal void SelectionsShow(bool show)
        {
            _selectionList.Show(_targetAtom, show);
        }

        #endregion

        #region Copy/Paste

        /// <summary>
        /// Copying a style needs exactly one selection. Pasting needs a stored style and at least
        /// one selection, and applies the style to every selected atom.
        /// </summary>
        protected internal bool ClipboardCanCopyStyle()
        {
            return (_selectionList.Count == 1);
        }

        protected internal bool ClipboardCanPasteStyle()
        {
            return (_selectionList.Count > 0 && _designMngr.ClipboardStyle != null);
        }

        protected internal void ClipboardCopyStyle()
        {
            if (!ClipboardCanCopyStyle())
                return;

            _designMngr.ClipboardStyle = _selectionList[0].Atom.CopyStyle();
        }

        protected internal void ClipboardPasteStyle()
        {
            if (!ClipboardCanPasteStyle())
                return;

            foreach (DesignSelection sel in _selectionList)
                sel.Atom.PasteStyle(_designMngr.ClipboardStyle);
        }

        /// <summary>
        /// True when at least one selected atom is not top-level, so an empty selection gives
        /// false.
        /// </summary>
        protected internal bool ClipboardCanCopySelections()
        {
            for (int i = 0; i < _selectionList.Count; i++)
            {
                if (!_selectionList[i].Atom.HasCapability(Capability.TopLevel))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Cut moves the atoms themselves to the clipboard rather than clones. Each one's page is
        /// marked dirty, its box is re-expressed in top-page client coordinates, and it is
        /// detached. It is stored with bWithPage false when its parent is top-level. The selection
        /// is then dropped with a notification.
        /// </summary>
        protected internal void ClipboardCutSelections()
        {
            if (!ClipboardCanCopySelections() || !CanDeleteSelections())
                return;

            _designMngr.ClipboardClear();
            for (int i = 0; i < _selectionList.Count; i++)
            {
                Atom.Atom atom = _selectionList[i].Atom;

                MakeDirty(atom);
                if (!atom.HasCapability(Capability.TopLevel))
                {
                    if (atom.Parent == null)
                        System.Console.WriteLine("ClipboardCopySelections -> atom.Parent == null");

                    bool bWithPage = true;
                    if (atom.Parent != null && atom.Parent.HasCapability(Capability.TopLevel))
                        bWithPage = false;

                    // Converted before Parent is cleared, because BoundingBoxToTopPage works from
                    // the atom's screen rect and main window.
                    atom.BoundingBox = BoundingBoxToTopPage(atom);
                    atom.Parent = null;
                    _designMngr.ClipboardList.Add(new ClipboardItem(atom, _owner, bWithPage));
                }
            }

            SelectionsRemoveAll(true);
        }

        /// <summary>
        /// Copy stores clones, so the originals stay on the page, and also places a picture of the
        /// copied area on the system clipboard. Each atom's rect in top-page coordinates is unioned
        /// into bounds. Atoms directly on the page use their BoundingBox, and nested ones use their
        /// screen rect mapped into the page.
        /// </summary>
        protected internal void ClipboardCopySelections()
        {
            if (!ClipboardCanCopySelections())
                return;

            _designMngr.ClipboardClear();

            Page page = _owner.MainWindow.TopPage;
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, 0, 0);
            System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0, 0, 0, 0);
            for (int i = 0; i < _selectionList.Count; i++)
            {
                Atom.Atom atom = _selectionList[i].Atom;

                if (!atom.HasCapability(Capability.TopLevel))
                {
                    if (atom.Parent == null)
                        System.Console.WriteLine("ClipboardCopySelections -> atom.Parent == null");

                    bool bWithPage = true;
                    if (atom.Parent != null && atom.Parent.HasCapability(Capability.TopLevel))
                        bWithPage = false;

                    Atom.Atom clip = (Atom.Atom)atom.Clone();
                    _designMngr.ClipboardList.Add(new ClipboardItem(clip, _owner, bWithPage));

                    if (atom.Parent != null && atom.Parent != page)
                    {
                        rect = atom.ScreenRect;
                        page.ScreenToLocal(ref rect);
                    }
                    else
                    {
                        rect = atom.BoundingBox;
                    }

                    if (i == 0)
                        bounds = rect;
                    else
                        bounds = System.Drawing.Rectangle.Union(bounds, rect);
                }
            }

            // Copy to system clipboard
            System.Drawing.Bitmap image;
            if ((image = page.CreateBitmap()) == null)
                return;

            // Inflate grows bounds by one pixel on each side, so a union of (10,10,50,20) becomes
            // (9,9,52,22). That region of the page bitmap is then cropped into the image.
            bounds.Inflate(1, 1);

            System.Drawing.Bitmap cropImage;
            if ((cropImage = new System.Drawing.Bitmap(bounds.Width, bounds.Height)) == null)
                return;

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(cropImage))
            {
                g.DrawImage(image, new System.Drawing.Rectangle(0, 0, cropImage.Width, cropImage.Height),
                    bounds, System.Drawing.GraphicsUnit.Pixel);
            }

            Clipboard.SetImage(cropImage);
        }

        /// <summary>
        /// The atom's screen rect mapped into the top page's client coordinates.
        /// </summary>
        protected System.Drawing.Rectangle BoundingBoxToTopPage(Atom.Atom atom)
        {
            System.Drawing.Rectangle rect = atom.ScreenRect;
            atom.MainWindow.TopPage.ScreenToClient(ref rect);
            return rect;
        }

        /// <summary>
        /// Pastes clones of each clipboard item, replacing the selection. Each box is clamped into
        /// the current page, turned into a screen position and hit-tested for a page. If that page
        /// is the item's containing page, the paste shifts by CopyPasteOffset times the item's
        /// multiplier, which is then incremented, so repeat pastes step diagonally. Otherwise the
        /// item is rebound to this window, its multiplier reset to 1, and no shift is applied.
        /// </summary>
        protected internal void ClipboardPaste()
        {
            if (!_designMngr.ClipboardCanPaste())
                return;

            SelectionsRemoveAll(true, true);
            for (int i = 0; i < _designMngr.ClipboardList.Count; i++)
            {
                ClipboardItem clip = _designMngr.ClipboardList[i];
                Atom.Atom atom = clip.Atom;
                Page curPage = _owner.MainWindow.TopPage;

                System.Drawing.Rectangle rect = atom.BoundingBox;
                Atom.Atom.ValidateBoundingBox(ref rect, curPage.ClientRect, rect.Size);

                System.Drawing.Point pos = rect.Location;
                System.Drawing.Rectangle posRect = rect;

                curPage.ClientToScreen(ref posRect);
                pos = posRect.Location;

                // Offset pasted atom if it is on the same page
                bool bSameAppWindow = true;
                // A window-sized rectangle shrunk by the paste size, so a top-left point clamped
                // into it keeps the whole atom inside. For example, an 800x600 window and a 100x50
                // atom give a 700x550 range.
                System.Drawing.Rectangle validContainer = new System.Drawing.Rectangle(new System.Drawing.Point(), clip.AppWindow.Bounds.Size);
                validContainer.Size = validContainer.Size - posRect.Size;    // adjust for paste position to top-left corner style
                Atom.Atom parent = HitTestForPage(BoundToRect(pos, validContainer), Capability.None, atom);
                if (parent == null)
                    parent = curPage;
                if (clip.ContainingPage != parent)
                {
                    bSameAppWindow = false;
                    clip.AppWindow = _owner;    // in case
                    clip.OffsetMultiplier = 1;
                }
                if (bSameAppWindow)
                {
                    pos.X += DesignManager.CopyPasteOffset * clip.OffsetMultiplier;
                    pos.Y += DesignManager.CopyPasteOffset * clip.OffsetMultiplier;
                    clip.OffsetMultiplier++;
                }

                Atom.Atom newAtom = (Atom.Atom)atom.Clone();

                // The shifted position is converted to the parent's client space, clamped into its
                // client rect and converted back, so the offset cannot push the atom outside its
                // parent.
                System.Drawing.Point parentClient = pos;
                parent.ScreenToClient(ref parentClient);
                rect.Location = parentClient;
                Atom.Atom.ValidateBoundingBox(ref rect, parent.ClientRect, new System.Drawing.Size(rect.Width, rect.Height));

                posRect = rect;
                parent.ClientToScreen(ref posRect);
                pos = posRect.Location;

                // Appended to the selection without a per-item notification; one notification
                // follows the loop. When clip.HitTestForParent is false, the parent is limited to
                // a page.
                AtomAdd(newAtom, BoundToRect(pos, validContainer), !clip.HitTestForParent, true, true, false);
                newAtom.ValidateName();
                MakeDirty(newAtom);
            }

            SelectionChangeNotify(true);
        }

        /// <summary>
        /// Clamps each axis into rect inclusively, so (-5,300) with (0,0,200,100) gives (0,100).
        /// </summary>
        protected System.Drawing.Point BoundToRect(System.Drawing.Point pt, System.Drawing.Rectangle rect)
        {
            if (pt.X < rect.Left)
                pt.X = rect.Left;
            else if (pt.X > rect.Right)
                pt.X = rect.Right;

            if (pt.Y < rect.Top)
                pt.Y = rect.Top;
            else if (pt.Y > rect.Bottom)
                pt.Y = rect.Bottom;

            return pt;
        }

        #endregion

        #region Statuses

        protected internal void SetStatusText(string statusText, StatusTextType type)
        {
            _owner.AppMngr.AppUI.SetStatusText(statusText, type);
        }

        protected internal void SetStatusTextForSelection()
        {
            if (SingleButtonSelected())
                SetStatusText("Type to set the button's label.  <Alt> Drag to copy.", StatusTextType.StatusHelp);
            else
                SetStatusText("Click or Click-and-Drag to select objects.  <Ctrl> Click to select multiple objects.  <Alt> Drag to copy.", StatusTextType.StatusHelp);
        }

        /// <summary>
        /// Matches exact type Button only, so FreeformButton and other subclasses get the general
        /// help text.
        /// </summary>
        private bool SingleButtonSelected()
        {
            return (_selectionList.Count == 1
                && _selectionList[0].Atom != null
                && _selectionList[0].Atom.GetType() == typeof(Button));
        }

        /// <summary>
        /// Formats a rectangle for the status bar in the user's unit. Any field equal to unk prints
        /// as '?', and the others print with up to two decimals, so 12.5 shows as 12.5 and 3 as 3.
        /// </summary>
        string MakeCoordinateString(System.Drawing.Rectangle r, UnitType unit, int unk)
        {
            Unit x = new Unit(r.X, UnitType.Pixels);
            Unit y = new Unit(r.Y, UnitType.Pixels);
            Unit w = new Unit(r.Width, UnitType.Pixels);
            Unit h = new Unit(r.Height, UnitType.Pixels);

            Unit dispX = x.To(unit);
            Unit dispY = y.To(unit);
            Unit dispW = w.To(unit);
            Unit dispH = h.To(unit);

            return
                "X: " + (r.X == unk ? "?" : dispX.Value.ToString("0.##")) + "  " +
                "Y: " + (r.Y == unk ? "?" : dispY.Value.ToString("0.##")) + "  " +
                "W: " + (r.Width == unk ? "?" : dispW.Value.ToString("0.##")) + "  " +
                "H: " + (r.Height == unk ? "?" : dispH.Value.ToString("0.##"));
        }

        /// <summary>
        /// Null shows the coordinates of the current selection, or clears them when nothing is
        /// selected.
        /// </summary>
        public void SetCoordinateText(System.Drawing.Rectangle? rect)
        {
            if (!rect.HasValue)
                SetCoordinateTextDirect(null);
            else
            {
                List<System.Drawing.Rectangle> rectList = new List<System.Drawing.Rectangle>(1);
                rectList.Add(rect.Value);
                SetCoordinateTextDirect(rectList);
            }
        }

        /// <summary>
        /// Fields that differ across the rectangles are set to the sentinel unk and print as '?'.
        /// For example, (10,20,50,30) and (10,25,50,40) keep X and W, while Y and H show '?'. With
        /// no rectangles, the selected atoms' bounding boxes are combined the same way, and with
        /// neither the coordinate text is cleared.
        /// </summary>
        protected internal void SetCoordinateTextDirect(List<System.Drawing.Rectangle> rects)
        {
            UnitType unit = _owner.AppMngr.SettingsCache.UnitType;
            int unk = -1000000;

            if (rects != null && rects.Count > 0)
            {
                System.Drawing.Rectangle mixed = rects[0];

                for (int i = 1; i < rects.Count; i++)
                {
                    System.Drawing.Rectangle cur = rects[i];

                    if (cur.X != mixed.X)
                        mixed.X = unk;
                    if (cur.Y != mixed.Y)
                        mixed.Y = unk;
                    if (cur.Width != mixed.Width)
                        mixed.Width = unk;
                    if (cur.Height != mixed.Height)
                        mixed.Height = unk;
                }
                _owner.AppMngr.AppUI.SetStatusText(MakeCoordinateString(mixed, unit, unk), StatusTextType.StatusCoords);
                return;
            }
            else if (_selectionList.Count > 0)
            {
                System.Drawing.Rectangle mixed = _selectionList[0].Atom.BoundingBox;
                for (int i = 1; i < _selectionList.Count; i++)
                {
                    System.Drawing.Rectangle cur = _selectionList[i].Atom.BoundingBox;
                    if (cur.X != mixed.X)
                        mixed.X = unk;
                    if (cur.Y != mixed.Y)
                        mixed.Y = unk;
                    if (cur.Width != mixed.Width)
                        mixed.Width = unk;
                    if (cur.Height != mixed.Height)
                        mixed.Height = unk;
                }
                _owner.AppMngr.AppUI.SetStatusText(MakeCoordinateString(mixed, unit, unk), StatusTextType.StatusCoords);
                return;
            }

            _owner.AppMngr.AppUI.SetStatusText(null, StatusTextType.StatusCoords);
        }

        #endregion

        #region Tool Changes

        /// <summary>
        /// Tool change used by HandleOpResult. It returns at once if the tool is unchanged, updates
        /// the default-tool setting as the CurrentTool setter does, and notifies the AppUI. It
        /// neither cancels nor creates an op and leaves the provider alone, so the caller builds
        /// the next op.
        /// </summary>
        protected void InternalChangeTool(DesignToolType type)
        {
            if (_currentTool == type)
                return;

            DesignToolType oldTool = _currentTool;
            _currentTool = type;

            if ((_designMngr.RevertToSelectorTool) && (CurrentDesignTool.IsDefaultTool))
                _designMngr.DefaultTool = _currentTool;

            _owner.AppMngr.AppUI.OnCurrentToolChanged(this, oldTool, _currentTool);
        }

        #endregion

        #region Page Events

        public void MakeSelectionsDirty()
        {
            foreach (DesignSelection sel in _selectionList)
            {
                if (sel.Atom != null)
                    MakeDirty(sel.Atom);
            }
        }

        /// <summary>
        /// Marks the atom's page dirty and tells the AppUI only on the clean-to-dirty transition,
        /// so repeated edits raise a single notification.
        /// </summary>
        public void MakeDirty(Atom.Atom atom)
        {
            if (atom != null)
            {
                Page pg = atom.PageOf();

                if (pg != null && !pg.IsDirty)
                {
                    pg.IsDirty = true;
                    _owner.AppMngr.AppUI.OnEditStatusChanged(_owner.MainWindow, true);
                }
            }
        }

        /// <summary>
        /// Records an undo point on the owner window, then marks the atom's page dirty when an atom
        /// is given.
        /// </summary>
        public void SetUndoPoint(string name, Atom.Atom atom)
        {
            _owner.SetUndoPoint(name);
            if (atom != null)
                MakeDirty(atom);
        }

        /// <summary>
        /// Replaces the current undo item with a snapshot frame of the top page instead of pushing
        /// a new one, so a run of incremental property edits folds into one undo step.
        /// </summary>
        protected internal void UpdateUndoPoint()
        {
            UndoFrame frame = new UndoFrame(null);
            frame.Add(_owner.MainWindow.TopPage);
            _owner.UndoStack.UpdateCurrentItem(frame);
        }

        #endregion

        #region Op Helpers

        /// <summary>
        /// Central step after any op result. NoResult leaves the op running, and NewOp with a UiOp
        /// makes it current and returns. NewOp with a plain Op executes it now and handles its
        /// result, turning a nested NewOp into Cancel. After that the cursor is reset; Cancel, Done
        /// and DoneEdit take focus, and DoneEdit also calls the provider and may set an undo point.
        /// Finally the tool may revert to the default, and a fresh op is built.
        /// </summary>
        protected internal void HandleOpResult(OpResult opResult, Op newOp)
        {
            Op oldOp = _currentUiOp;
            if (opResult == OpResult.NoResult)
                return;
            else if (opResult == OpResult.NewOp)
            {
                if (newOp is UiOp)
                {
                    _currentUiOp = newOp as UiOp;
                    return;
                }

                opResult = newOp.Execute();
                // From here the executed op, not the previous UI op, names the undo point.
                oldOp = newOp;

                // Spawned op immediately cancelled, so continue this op
                if (opResult == OpResult.NewOp)
                    opResult = OpResult.Cancel;
            }

            CursorSet(Cursors.Default);
            if (opResult == OpResult.Cancel)
            {
                Focus();
            }
            else if (opResult == OpResult.Done)
            {
                Focus();
            }
            else if (opResult == OpResult.DoneEdit)
            {
                if (Provider != null)
                    Provider.ToolOpCompleted();
                Focus();

                UiEditInPlaceOp inPlaceOp = oldOp as UiEditInPlaceOp;
                // An edit-in-place op with no recorded edit sets no undo point; any other op sets
                // one.
                if (inPlaceOp == null || inPlaceOp.DidEdit)
                    SetUndoPoint(oldOp.Name, null);
            }

            _currentUiOp = null;

            // Revert to default tool if requested
            if (DesignMngr.DefaultTool != DesignToolType.MAX_DESIGN_TOOL
                && !CurrentDesignTool.IsRepeatable)
            {
                InternalChangeTool(DesignMngr.DefaultTool);
            }
            // When DefaultTool is MAX_DESIGN_TOOL or the current tool is repeatable, the tool is
            // kept and only gets a fresh op here.
            _currentUiOp = CreateToolOp(_currentTool);
        }

        /// <summary>
        /// Tool types index ToolList by their integer value.
        /// </summary>
        protected UiOp CreateToolOp(DesignToolType toolType)
        {
            return CreateToolOp(_owner.AppMngr.DesignManager.ToolList[(int)toolType]);
        }

        /// <summary>
        /// Maps the tool's op type to a new UI op, and a null tool gives null. A freeform tool
        /// clones its template FreeformButton and validates the clone's name, so each creation
        /// works on its own atom. A freeform tool without a template, or an unmatched op type,
        /// falls back to a non-dynamic selection op.
        /// </summary>
        protected UiOp CreateToolOp(DesignTool tool)
        {
            if (tool == null)
                return null;

            UiOp op = null;
            switch (tool.OpType)
            {
                case DesignOpType.Selection:
                    op = new UiSelectionOp(this, false);
                    break;

                case DesignOpType.DynamicSelection:
                    op = new UiSelectionOp(this, true);
                    break;

                case DesignOpType.RectArray:
                    op = new UiArrayOp(this, UiArrayOp.Type.Rectangular);
                    break;

                case DesignOpType.CircArray:
                    op = new UiArrayOp(this, UiArrayOp.Type.Circular);
                    break;

                case DesignOpType.GenericPlacement:
                    op = new UiAtomPlacementOp(this, _provider);
                    break;
                case DesignOpType.FreeformCreation:
                    if (tool.Atom != null)
                    {
                        FreeformButton atm = (FreeformButton)tool.Atom.Clone();
                        atm.ValidateName();
                        op = new UiFreeformCreationOp(this, atm);
                    }
                    break;
                case DesignOpType.Zoom:
                    op = new ZoomOp(this);
                    break;

                case DesignOpType.Pan:
                    op = new PanOp(this);
                    break;

                case DesignOpType.ScanOrder:
                    op = new ScanOrderOp(this, _owner.MainWindow);
                    break;
            }

            if (op == null)
                op = new UiSelectionOp(this, false);
            return op;
        }

        protected void CancelCurOp(OpCancelReason reason)
        {
            if (_currentUiOp == null)
                return;
            _currentUiOp.Cancel(reason);
        }

        /// <summary>
        /// Returns new args with the location in current-page local coordinates; without a current
        /// page, the original args are returned unchanged.
        /// </summary>
        MouseEventArgs ScreenToPage(MouseEventArgs e)
        {
            Page curPage = _owner.MainWindow.CurrentPage;

            if (curPage == null)
                return e;

            System.Drawing.Point loc = e.Location;
            curPage.ScreenToLocal(ref loc);
            return new MouseEventArgs(e.Button, e.Clicks, loc.X, loc.Y, e.Delta);
        }

        DragEventArgs ScreenToPage(DragEventArgs e)
        {
            Page curPage = _owner.MainWindow.CurrentPage;

            if (curPage == null)
                return e;

            System.Drawing.Point loc = new System.Drawing.Point(e.X, e.Y);
            curPage.ScreenToLocal(ref loc);
            return new DragEventArgs(e.Data, e.KeyState, loc.X, loc.Y, e.AllowedEffect, e.Effect);
        }

        /// <summary>
        /// Inverse of ScreenToPage. Points and rectangles pass through unchanged when no page is
        /// current.
        /// </summary>
        public System.Drawing.Point PageToScreen(System.Drawing.Point pt)
        {
            Page curPage = _owner.MainWindow.CurrentPage;
            if (curPage == null)
                return pt;

            curPage.LocalToScreen(ref pt);

            return pt;
        }

        public System.Drawing.Rectangle PageToScreen(System.Drawing.Rectangle rect)
        {
            Page curPage = _owner.MainWindow.CurrentPage;
            if (curPage == null)
                return rect;

            curPage.LocalToScreen(ref rect);

            return rect;
        }

        public System.Drawing.Rectangle ScreenToPage(System.Drawing.Rectangle rect)
        {
            Page curPage = _owner.MainWindow.CurrentPage;
            if (curPage == null)
                return rect;

            curPage.ScreenToLocal(ref rect);

            return rect;
        }

        #endregion

        #region Menu Ops

        private void OnCreatePopupLink(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The page URI is carried in the menu item's Tag.
        /// </summary>
        private void OnOpenPage(object sender, EventArgs e)
        {
            string uri = (string)((ToolStripItem)sender).Tag;
            if (uri != null)
                _owner.ContextMenuOpenPage(uri);
        }

        /// <summary>
        /// The tab menu handlers find the TabControl in the clicked item's Tag, which
        /// AddContextMenuItems sets.
        /// </summary>
        private void OnTabAdd(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null)
                return;

            TabControl tabControl = item.Tag as TabControl;

            if (tabControl == null)
                return;

            tabControl.TabPageCollection.Add("New Tab");
            SetUndoPoint("New Tab", tabControl);
        }

        private void OnTabRemove(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null)
                return;

            TabControl tabControl = item.Tag as TabControl;

            if (tabControl == null)
                return;
            
            // Removes the currently active tab.
            tabControl.TabPageCollection.Remove(tabControl.GetActiveTab());
            SetUndoPoint("Remove Tab", tabControl);
        }

        private void OnTabSelect(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null)
                return;

            TabControl tabControl = item.Tag as TabControl;

            if (tabControl == null)
                return;

            // The item's position in the Select Tab submenu is used as the tab index. That holds
            // because the submenu lists the tabs in child order and contains nothing else.
            int index = item.Owner.Items.IndexOf(item);
            tabControl.SetActiveTab(index);
            MakeDirty(tabControl);
        }

        private void OnEditInEditor(object sender, EventArgs e)
        {
            ToolStripItem item = sender as ToolStripItem;
            if (item == null)
                return;

            SmartSym smartsym = item.Tag as SmartSym;

            if (smartsym == null)
                return;

            // The undo point is set before the new reference is assigned, and only when the editor
            // returns a reference.
            if (smartsym.SymbolRef != null)
            {
                SymbolReference newRef = _owner.AppMngr.AppUI.EditSymbolImage(smartsym.SymbolRef, true);
                if (newRef != null)
                {
                    SetUndoPoint("Edit Symbol", smartsym);
                    smartsym.SymbolRef = newRef;
                }
            }
        }

        /// <summary>
        /// Adds items for the single selected atom and returns whether it did, so the caller knows
        /// to add a separator. A TabControl gets Add Tab, and with more than one child also Remove
        /// Tab and a numbered Select Tab submenu, plus symbol editing for its active tab. It
        /// returns true even when only Add Tab was added. A SmartSym, or a Button, with a symbol
        /// gets Edit in Symbol Editor.
        /// </summary>
        private bool AddContextMenuItems(ToolStripDropDown menu, Atom.Atom atom)
        {
            if (menu == null || atom == null)
                return false;

            if (atom is TabControl)
            {
                TabControl tabControl = atom as TabControl;
                if (tabControl == null)
                    return false;

                menu.Items.Add("Add Tab", null, OnTabAdd).Tag = tabControl;
                if (tabControl.Children.Count > 1)
                {
                    menu.Items.Add("Remove Tab", null, OnTabRemove).Tag = tabControl;

                    ToolStripMenuItem tabMenu = new ToolStripMenuItem("Select Tab", null);

                    for (int i = 0; i < tabControl.Children.Count; i++)
                    {
                        Tab tab = tabControl.Children[i] as Tab;
                        // Numbering starts at 1, so the first tab shows as "(1) " followed by its
                        // text.
                        tabMenu.DropDownItems.Add("(" + (i + 1) + ") " + tab.SmartSymbol.Text, null, OnTabSelect).Tag = tabControl;
                    }

                    menu.Items.Add(tabMenu);
                }

                Tab activeTab = tabControl.GetActiveTab();
                if (activeTab.SmartSymbol.SymbolRef != null)
                {
                    menu.Items.Add("Edit in Symbol Editor", null, OnEditInEditor).Tag = activeTab.SmartSymbol;
                }

                return true;
            }
            else if (atom is SmartSym)
            {
                SmartSym smartsym = atom as SmartSym;
                if (smartsym.SymbolRef != null)
                {
                    menu.Items.Add("Edit in Symbol Editor", null, OnEditInEditor).Tag = smartsym;
                    return true;
                }
            }

            if (atom is Button)
            {
                Button button = atom as Button;
                if (button.SymbolRef != null && button.SmartSymbol != null)
                {
                    menu.Items.Add("Edit in Symbol Editor", null, OnEditInEditor).Tag = button.SmartSymbol;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Selects the atom alone and opens the script editor on its default event. On success the
        /// page is marked dirty, listeners are refreshed and true is returned.
        /// </summary>
        public bool EditAtom(Atom.Atom atom)
        {
            if (atom == null)
                return false;

            SelectionAdd(atom, false, true);
            if (_owner.AppMngr.EditActionScript(atom, atom.Events.Default))
            {
                MakeDirty(atom);
                SelectionChangeNotify();
                return true;
            }
            return false;
        }

        public void DesignToolsContextMenu(ToolStripDropDown menu)
        {
            if (menu == null)
                return;

            menu.Items.Add("Selector Tool", PelteMex.AtlasCore.AppManager.Resources.tool_selector, OnMenuSelectorTool);
            menu.Items.Add("Quick Selection Tool", PelteMex.AtlasCore.AppManager.Resources.tool_dynamic_selector, OnMenuDynamicSelectorTool);
            menu.Items.Add("Rectangular Spray Tool", PelteMex.AtlasCore.AppManager.Resources.tool_spray, OnMenuSpayTool);
            menu.Items.Add("Circular Spray Tool", PelteMex.AtlasCore.AppManager.Resources.tool_circular_spray, OnMenuCircSprayTool);
            menu.Items.Add("Scan Order Tool", PelteMex.AtlasCore.AppManager.Resources.tool_scanorder, OnMenuScanOrderTool);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Pan Tool", PelteMex.AtlasCore.AppManager.Resources.pan_tool, OnMenuPanTool);
            menu.Items.Add("Zoom Tool", PelteMex.AtlasCore.AppManager.Resources.zoom_tool, OnMenuZoomTool);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Zoom In", PelteMex.AtlasCore.AppManager.Resources.magnifying_glass_inc16, OnMenuZoomIn);
            menu.Items.Add("Zoom Out", PelteMex.AtlasCore.AppManager.Resources.magnifying_glass_dec16, OnMenuZoomOut);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Actual Size", PelteMex.AtlasCore.AppManager.Resources.fit_size16, OnMenuActualSize);
            menu.Items.Add("Fit To Screen", PelteMex.AtlasCore.AppManager.Resources.fit_screen16, OnMenuFitScreen);
        }

        /// <summary>
        /// Builds the context menu from the current selection in groups: atom-specific items,
        /// Tools, edit actions, clipboard and style, fill, reordering, z-order, locking and
        /// arrangement submenus. The counting loop below decides which groups apply.
        /// </summary>
        public void SelectionMenu(ToolStripDropDown menu)
        {
            if (menu == null)
                return;

            int count = _selectionList.Count;

            Atom.Atom curAtom = null;
            if (count == 1)
                curAtom = _selectionList[0].Atom;

            if (AddContextMenuItems(menu, curAtom))
                menu.Items.Add(new ToolStripSeparator());

            ToolStripMenuItem toolMenu = new ToolStripMenuItem("Tools", PelteMex.AtlasCore.AppManager.Resources.tool_selector);
            DesignToolsContextMenu(toolMenu.DropDown);
            menu.Items.Add(toolMenu);

            bool bEndsep = false;
            int moveCount = 0;
            int sizeCount = 0;
            int nonPageCount = 0;
            int lockCount = 0;
            int unlckCount = 0;
            // Set when any selected atom sits in a grid-layout parent. It hides the z-order,
            // align, center, size and spacing items.
            bool arrayPosMoves = false;

            for (int i = 0; i < count; i++)
            {
                Atom.Atom atom = _selectionList[i].Atom;

                if (atom.HasCapability(Capability.Movable))
                    moveCount++;
                if (atom.HasCapability(Capability.Sizable))
                    sizeCount++;
                if (!atom.HasCapability(Capability.TopLevel))
                    nonPageCount++;

                if (atom.Parent != null
                    && atom.Parent.LayoutType == AtomLayoutType.Grid)
                    arrayPosMoves = true;

                if (atom.Locked)
                    lockCount++;
                else
                    unlckCount++;
            }

            menu.Items.Add("Edit Actions", null, OnEditActions);

            if (CanHaveContents())
            {
                menu.Items.Add("Select Contents", null, OnSelectContents);
                menu.Items.Add("Clear Contents", null, OnClearContents);
            }
            if (CanSelectParent())
            {
                menu.Items.Add("Select Parent", null, OnSelectParent);
            }

            // deleteBreak records whether a separator already opens the delete and clipboard
            // group; bEndsep records whether a closing separator is still owed.
            bool deleteBreak = false;
            if (CanDeleteSelections())
            {
                menu.Items.Add(new ToolStripSeparator());
                deleteBreak = true;
                menu.Items.Add("Delete", PelteMex.AtlasCore.AppManager.Resources.DeleteHS, OnDelete);
            }

            if (ClipboardCanCopySelections())
            {
                if (!deleteBreak)
                    menu.Items.Add(new ToolStripSeparator());
                deleteBreak = true;
                menu.Items.Add("Cut", PelteMex.AtlasCore.AppManager.Resources.CutHS, OnMenuCut);
                menu.Items.Add("Copy", PelteMex.AtlasCore.AppManager.Resources.CopyHS, OnMenuCopy);
                bEndsep = true;
            }
            if (_designMngr.ClipboardCanPaste())
            {
                if (!deleteBreak)
                    menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add("Paste", PelteMex.AtlasCore.AppManager.Resources.PasteHS, OnMenuPaste);
                bEndsep = true;
            }

            if (ClipboardCanCopyStyle())
            {
                if (!deleteBreak)
                    menu.Items.Add(new ToolStripSeparator());
                deleteBreak = true;
                menu.Items.Add("Copy Style", PelteMex.AtlasCore.AppManager.Resources.CopyHS_style, OnMenuCopyStyle);
                bEndsep = true;
            }
            if (ClipboardCanPasteStyle())
            {
                if (!deleteBreak)
                    menu.Items.Add(new ToolStripSeparator());
                menu.Items.Add("Paste Style", PelteMex.AtlasCore.AppManager.Resources.PasteHS_style, OnMenuPasteStyle);
                bEndsep = true;
            }

            // Fill Parent is offered for a single atom whose parent auto-arranges or uses grid
            // layout.
            if (count == 1)
            {
                AtomOpen parent = _selectionList[0].Atom.Parent;
                if (parent != null)
                {
                    if (parent.IsAutoArrange() || (parent.LayoutType == AtomLayoutType.Grid))
                    {
                        if (!deleteBreak)
                            menu.Items.Add(new ToolStripSeparator());
                        menu.Items.Add("Fill Parent", PelteMex.AtlasCore.AppManager.Resources.fill, OnMenuFill);
                        bEndsep = true;
                    }
                }
            }

            if (bEndsep)
            {
                menu.Items.Add(new ToolStripSeparator());
                bEndsep = false;
            }

            if (count > 0)
            {
                if (count > 1 && RepositionOp.CanAlphabetize(SelectionList, false))
                {
                    menu.Items.Add("Alphabetize", PelteMex.AtlasCore.AppManager.Resources.SortHS, OnAlphabetizePos);
                    bEndsep = true;
                }
                if (count == 2 && RepositionOp.CanSwap(SelectionList, false))
                {
                    menu.Items.Add("Swap", PelteMex.AtlasCore.AppManager.Resources.swap, OnSwapPos);
                    bEndsep = true;
                }
                if (count > 1 && RepositionOp.CanShuffle(SelectionList, false))
                {
                    menu.Items.Add("Shuffle", PelteMex.AtlasCore.AppManager.Resources.shuffle, OnShufflePos);
                    bEndsep = true;
                }
                if (bEndsep && !arrayPosMoves)
                {
                    if (moveCount > 0 || nonPageCount > 0)
                    {
                        menu.Items.Add(new ToolStripSeparator());
                        bEndsep = false;
                    }
                }

                if (!arrayPosMoves && nonPageCount > 0)
                {
                    ToolStripMenuItem front = new ToolStripMenuItem("Bring to Front", PelteMex.AtlasCore.AppManager.Resources.BringToFrontHS, OnBringToFront);
                    front.DropDownItems.Add("Bring to Front", PelteMex.AtlasCore.AppManager.Resources.BringToFrontHS, OnBringToFront);
                    front.DropDownItems.Add("Bring Forward", PelteMex.AtlasCore.AppManager.Resources.BringForwardHS, OnBringForward);
                    menu.Items.Add(front);

                    ToolStripMenuItem back = new ToolStripMenuItem("Send to Back", PelteMex.AtlasCore.AppManager.Resources.SendToBackHS, OnSendToBack);
                    back.DropDownItems.Add("Send to Back", PelteMex.AtlasCore.AppManager.Resources.SendToBackHS, OnSendToBack);
                    back.DropDownItems.Add("Send Backward", PelteMex.AtlasCore.AppManager.Resources.SendBackwardHS, OnSendBackward);
                    menu.Items.Add(back);
                }

                // The lock items follow the mix. Some locked and some unlocked gives both Lock All
                // and UnLock All, all locked gives Unlock, and all unlocked gives Lock.
                if (lockCount > 0)
                {
                    if (unlckCount > 0)
                    {
                        menu.Items.Add("Lock All", PelteMex.AtlasCore.AppManager.Resources.Lock, OnLock);
                        menu.Items.Add("UnLock All", PelteMex.AtlasCore.AppManager.Resources.Unlock, OnUnlock);
                    }
                    else
                        menu.Items.Add("Unlock", PelteMex.AtlasCore.AppManager.Resources.Unlock, OnUnlock);
                }
                else if (unlckCount > 0)
                {
                    menu.Items.Add("Lock", PelteMex.AtlasCore.AppManager.Resources.Lock, OnLock);
                }

                menu.Items.Add(new ToolStripSeparator());

                if (!arrayPosMoves && moveCount > 0)
                {
                    ToolStripMenuItem align = new ToolStripMenuItem("Align", PelteMex.AtlasCore.AppManager.Resources.align);

                    align.DropDownItems.Add("Left" + (count == 1 ? "" : "s"), PelteMex.AtlasCore.AppManager.Resources.AlignObjectsLeftHS, OnLeftAlign);
                    align.DropDownItems.Add("Right" + (count == 1 ? "" : "s"), PelteMex.AtlasCore.AppManager.Resources.AlignObjectsRightHS, OnRightAlign);
                    align.DropDownItems.Add("Top" + (count == 1 ? "" : "s"), PelteMex.AtlasCore.AppManager.Resources.AlignObjectsTopHS, OnTopAlign);
                    align.DropDownItems.Add("Bottom" + (count == 1 ? "" : "s"), PelteMex.AtlasCore.AppManager.Resources.AlignObjectsBottomHS, OnBottomAlign);

                    if (count == 1)
                    {
                        align.DropDownItems.Add("Horizontal Center", PelteMex.AtlasCore.AppManager.Resources.center_horizontal, OnHCenterAlign);
                        align.DropDownItems.Add("Vertical Center", PelteMex.AtlasCore.AppManager.Resources.center_vertical, OnVCenterAlign);
                        align.DropDownItems.Add("Center", PelteMex.AtlasCore.AppManager.Resources.center, OnCenterAlign);
                    }
                    else
                    {
                        align.DropDownItems.Add("Horizontal Centers", PelteMex.AtlasCore.AppManager.Resources.AlignObjectsCenteredHorizontalHS, OnHCenterAlign);
                        align.DropDownItems.Add("Vertical Centers", PelteMex.AtlasCore.AppManager.Resources.AlignObjectsCenteredVerticalHS, OnVCenterAlign);
                    }

                    align.DropDownItems.Add("To Grid", PelteMex.AtlasCore.AppManager.Resources.AlignToGridHS, OnGridAlign);
                    menu.Items.Add(align);

                    ToolStripMenuItem center = new ToolStripMenuItem("Center", PelteMex.AtlasCore.AppManager.Resources.center);

                    center.DropDownItems.Add("Horizontal", PelteMex.AtlasCore.AppManager.Resources.center_horizontal, OnHCenterPos);
                    center.DropDownItems.Add("Vertical", PelteMex.AtlasCore.AppManager.Resources.center_vertical, OnVCenterPos);
                    center.DropDownItems.Add("Both", PelteMex.AtlasCore.AppManager.Resources.center, OnCenterPos);
                    menu.Items.Add(center);

                    ToolStripMenuItem tsm = new ToolStripMenuItem("Size", PelteMex.AtlasCore.AppManager.Resources.size);

                    if (count == 1)
                    {
                        tsm.DropDownItems.Add("Full Width", PelteMex.AtlasCore.AppManager.Resources.size_full_width, OnWidthPos);
                        tsm.DropDownItems.Add("Full Height", PelteMex.AtlasCore.AppManager.Resources.size_full_height, OnHeightPos);
                        tsm.DropDownItems.Add("Full Size", PelteMex.AtlasCore.AppManager.Resources.size_full_size, OnSizePos);
                    }
                    else
                    {
                        tsm.DropDownItems.Add("Same Width", PelteMex.AtlasCore.AppManager.Resources.size_same_width, OnWidthPos);
                        tsm.DropDownItems.Add("Same Height", PelteMex.AtlasCore.AppManager.Resources.size_same_height, OnHeightPos);
                        tsm.DropDownItems.Add("Same Size", PelteMex.AtlasCore.AppManager.Resources.size_same_size, OnSizePos);
                        tsm.DropDownItems.Add("Fill in Parent", PelteMex.AtlasCore.AppManager.Resources.size_full_size, OnSizeFill);
                        tsm.DropDownItems.Add("Gridify", PelteMex.AtlasCore.AppManager.Resources.AlignToGridHS, OnSizeGridify);
                        tsm.DropDownItems.Add("Gridify in Parent", PelteMex.AtlasCore.AppManager.Resources.AlignToGridHS, OnSizeGridifyInParent);
                    }
                    tsm.DropDownItems.Add("To Grid", PelteMex.AtlasCore.AppManager.Resources.AlignToGridHS, OnGridAlignSize);

                    menu.Items.Add(tsm);

                    // Spacing needs at least three movable atoms.
                    if (moveCount > 2)
                    {
                        ToolStripMenuItem space = new ToolStripMenuItem("Spacing", PelteMex.AtlasCore.AppManager.Resources.SpacingEvenHorizontal);

                        space.DropDownItems.Add("Make Horizontal Spacing Even", PelteMex.AtlasCore.AppManager.Resources.SpacingEvenHorizontal, OnSpaceHorizontalSame);
                        space.DropDownItems.Add("Increase Horizontal Spacing", PelteMex.AtlasCore.AppManager.Resources.SpacingIncreaseHorizontal, OnSpaceHorizontalInc);
                        space.DropDownItems.Add("Decrease Horizontal Spacing", PelteMex.AtlasCore.AppManager.Resources.SpacingDecreaseHorizontal, OnSpaceHorizontalDec);
                        space.DropDownItems.Add("Remove Horizontal Spacing", PelteMex.AtlasCore.AppManager.Resources.SpacingRemoveHorizontal, OnSpaceHorizontalRemove);
                        space.DropDownItems.Add(new ToolStripSeparator());
                        space.DropDownItems.Add("Make Vertical Spacing Even", PelteMex.AtlasCore.AppManager.Resources.SpacingEvenVertical, OnSpaceVerticalSame);
                        space.DropDownItems.Add("Increase Vertical Spacing", PelteMex.AtlasCore.AppManager.Resources.SpacingIncreaseVertical, OnSpaceVerticalInc);
                        space.DropDownItems.Add("Decrease Vertical Spacing", PelteMex.AtlasCore.AppManager.Resources.SpacingDecreaseVertical, OnSpaceVerticalDec);
                        space.DropDownItems.Add("Remove Vertical Spacing", PelteMex.AtlasCore.AppManager.Resources.SpacingRemoveVertical, OnSpaceVerticalRemove);

                        menu.Items.Add(space);
                    }
                }
                // Only a single selected atom that is not top-level can become a gadget.
                if (curAtom != null && !curAtom.HasCapability(Capability.TopLevel))
                {
                    menu.Items.Add(new ToolStripSeparator());
                    menu.Items.Add("Add to Gadgets", null, OnNewGadget);
                }
            }
            // Handles a menu dismissed without a click by re-syncing the op with the pointer.
            menu.Closed += new ToolStripDropDownClosedEventHandler(menu_Closed);
        }

        /// <summary>
        /// False if any selected atom is top-level, so an empty selection gives true.
        /// </summary>
        private bool CanDeleteSelections()
        {
            for (int i = 0; i < _selectionList.Count; i++)
            {
                if (_selectionList[i].Atom.HasCapability(Capability.TopLevel))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True if any selected atom accepts children.
        /// </summary>
        private bool CanHaveContents()
        {
            for (int i = 0; i < _selectionList.Count; i++)
            {
                if (_selectionList[i].Atom.HasCapability(Capability.AcceptChildren))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when every selected atom shares one non-null parent and none is a Page.
        /// </summary>
        private bool CanSelectParent()
        {
            if (_selectionList.Count == 0)
                return false;

            AtomOpen commonParent = null;
            for (int i = 0; i < _selectionList.Count; i++)
            {
                Atom.Atom atom = _selectionList[i].Atom;
                if (atom is Page)
                    return false;

                if (commonParent == null)
                {
                    commonParent = atom.Parent;
                    if (commonParent == null)
                        return false;
                }
                else
                {
                    if (commonParent != atom.Parent)
                        return false;
                }
            }
            return true;
        }

        void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripItem item = e.ClickedItem;
        }

        /// <summary>
        /// When the menu closes without an item click, a synthetic mouse move at the current
        /// pointer position, in window client coordinates, lets the op refresh its hover state.
        /// </summary>
        void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked)
            {
                // Check if hovering over any ui specific stuff; if so, update op
                System.Drawing.Point screenPos = Control.MousePosition;
                System.Drawing.Point appPos = _owner.PointToClient(screenPos);
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, appPos.X, appPos.Y, 0));
            }
        }

        // Atom Op Handlers
        private void SpawnNewOp(Op op)
        {
            // Cancels the running op with NewOpSpawned, then passes op to HandleOpResult. A plain
            // op is executed at once, and the tool op is rebuilt afterwards.
            CancelCurOp(OpCancelReason.NewOpSpawned);
            HandleOpResult(OpResult.NewOp, op);
        }

        private void OnSelectContents(object sender, EventArgs e)
        {
            SpawnNewOp(new SelectContentsOp(this));
        }

        private void OnSelectParent(object sender, EventArgs e)
        {
            SpawnNewOp(new SelectParentOp(this));
        }

        private void OnEditActions(object sender, EventArgs e)
        {
            List<Atom.IScriptEventOwner> scriptOwners = new List<Atom.IScriptEventOwner>();

            foreach (DesignSelection sel in _selectionList)
            {
                if (sel.Atom != null)
                    scriptOwners.Add(sel.Atom);
            }

            if (_owner.AppMngr.EditActionScript(scriptOwners))
            {
                foreach (DesignSelection sel in _selectionList)
                {
                    if (sel.Atom != null)
                        MakeDirty(sel.Atom);
                }
                SelectionChangeNotify();
            }
        }

        private void OnNewGadget(object sender, EventArgs e)
        {
            foreach (DesignSelection sel in _selectionList)
            {
                if (sel.Atom != null)
                    _owner.AppMngr.AppUI.TryCreateGadget(sel.Atom);
            }
        }

        private void OnClearContents(object sender, EventArgs e)
        {
            SpawnNewOp(new ClearContentsOp(this));
        }

        private void OnDelete(object sender, EventArgs e)
        {
            SpawnNewOp(new DeleteOp(this));
        }

        // Cut/Copy/Paste Ops
        private void OnMenuEdit(object sender, EventArgs e)
        {
        }

        private void OnMenuCut(object sender, EventArgs e)
        {
            SpawnNewOp(new CutOp(this));
        }

        private void OnMenuCopy(object sender, EventArgs e)
        {
            SpawnNewOp(new CopyOp(this));
        }

        private void OnMenuPaste(object sender, EventArgs e)
        {
            SpawnNewOp(new PasteOp(this));
        }

        private void OnMenuCopyStyle(object sender, EventArgs e)
        {
            SpawnNewOp(new CopyStyleOp(this));
        }

        private void OnMenuPasteStyle(object sender, EventArgs e)
        {
            SpawnNewOp(new PasteStyleOp(this));
        }

        private void OnLock(object sender, EventArgs e)
        {
            // The selection list is sent to the AppUI again after the lock op has run.
            SpawnNewOp(new LockOp(this));
            _owner.AppMngr.AppUI.OnSelectionListChanged(this, _selectionList);
        }

        private void OnUnlock(object sender, EventArgs e)
        {
            SpawnNewOp(new UnlockOp(this));
            _owner.AppMngr.AppUI.OnSelectionListChanged(this, _selectionList);
        }

        private void OnMenuFill(object sender, EventArgs e)
        {
            SpawnNewOp(new FillOp(this));
        }

        // Alignment Ops

        private void OnLeftAlign(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.Left));
        }

        private void OnRightAlign(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.Right));
        }

        private void OnHCenterAlign(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.HCenter));
        }

        private void OnTopAlign(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.Top));
        }

        private void OnBottomAlign(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.Bottom));
        }

        private void OnGridAlign(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.Grid));
        }

        private void OnGridAlignSize(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.GridSize));
        }

        private void OnVCenterAlign(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.VCenter));
        }

        private void OnCenterAlign(object sender, EventArgs e)
        {
            SpawnNewOp(new AlignmentOp(this, AlignmentType.Center));
        }

        // Position Ops
        private void OnBringToFront(object sender, EventArgs e)
        {
            // This item is both a submenu parent and clickable itself. The drop-down that owns it
            // is hidden before the op runs.
            ToolStripMenuItem tsm = sender as ToolStripMenuItem;
            if (tsm != null)
                tsm.Owner.Hide();
            SpawnNewOp(new RepositionOp(this, RepositionType.BringToFront));
        }

        private void OnBringForward(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.BringForward));
        }

        private void OnSendToBack(object sender, EventArgs e)
        {
            ToolStripMenuItem tsm = sender as ToolStripMenuItem;
            if (tsm != null)
                tsm.Owner.Hide();
            SpawnNewOp(new RepositionOp(this, RepositionType.SendToBack));
        }

        private void OnSendBackward(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.SendBackward));
        }

        private void OnWidthPos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.Width));
        }

        private void OnHeightPos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.Height));
        }

        private void OnSizePos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.Size));
        }

        private void OnSizeFill(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.FillInParent));
        }

        private void OnSizeGridify(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.Gridify));
        }

        private void OnSizeGridifyInParent(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.GridifyInParent));
        }

        private void OnHCenterPos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.HCenter));
        }

        private void OnVCenterPos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.VCenter));
        }

        private void OnCenterPos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.Center));
        }

        private void OnSwapPos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.SwapPositions));
        }

        private void OnAlphabetizePos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.AlphabetizePositions));
        }

        private void OnShufflePos(object sender, EventArgs e)
        {
            SpawnNewOp(new RepositionOp(this, RepositionType.ShufflePositions));
        }

        // Spacing Ops

        private void OnSpaceHorizontalSame(object sender, EventArgs e)
        {
            SpawnNewOp(new SpacingOp(this, SpacingType.HorzSame));
        }

        private void OnSpaceHorizontalInc(object sender, EventArgs e)
        {
            SpawnNewOp(new SpacingOp(this, SpacingType.HorzInc));
        }

        private void OnSpaceHorizontalDec(object sender, EventArgs e)
        {
            SpawnNewOp(new SpacingOp(this, SpacingType.HorzDec));
        }

        private void OnSpaceHorizontalRemove(object sender, EventArgs e)
        {
            SpawnNewOp(new SpacingOp(this, SpacingType.HorzRemove));
        }

        private void OnSpaceVerticalSame(object sender, EventArgs e)
        {
            SpawnNewOp(new SpacingOp(this, SpacingType.VertSame));
        }

        private void OnSpaceVerticalInc(object sender, EventArgs e)
        {
            SpawnNewOp(new SpacingOp(this, SpacingType.VertInc));
        }

        private void OnSpaceVerticalDec(object sender, EventArgs e)
        {
            SpawnNewOp(new SpacingOp(this, SpacingType.VertDec));
        }

        private void OnSpaceVerticalRemove(object sender, EventArgs e)
        {
            SpawnNewOp(new SpacingOp(this, SpacingType.VertRemove));
        }

        // Default Tool Handlers

        private bool CanSetDefault(List<DesignSelection> selectionList)
        {
            // True when exactly one atom is given and some tool's template atom has exactly the
            // same type as the selected atom.
            if (selectionList.Count != 1)
                return false;

            Type t = _selectionList[0].Atom.GetType();
            foreach (DesignTool tool in _owner.AppMngr.DesignManager.ToolList)
            {
                if (tool.Atom != null && tool.Atom.GetType() == t)
                    return true;
            }

            return false;
        }

        private void OnSetDefault(object sender, EventArgs e)
        {
            // Offers the selected atom as the template of the first tool whose template has the
            // same exact type. Any answer other than Yes stops without a change, and later
            // matching tools are never asked.
            Atom.Atom atom = _selectionList[0].Atom;
            Type t = atom.GetType();
            foreach (DesignTool tool in _owner.AppMngr.DesignManager.ToolList)
            {
                if (tool.Atom == null || tool.Atom.GetType() != t)
                    continue;

                if (MessageBox.Show("Set default for " + tool.Name + " tool?", "Set Default", MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes)
                {
                    break;
                }

                tool.SetAtom(atom);
                break;
            }
        }

        // Tool

        private void OnMenuSelectorTool(object sender, EventArgs e)
        {
            // The CurrentTool setter does not notify, so each menu tool handler reports the old
            // and new tool to the AppUI itself.
            DesignToolType oldTool = _currentTool;
            CurrentTool = DesignToolType.Selector;
            _owner.AppMngr.AppUI.OnCurrentToolChanged(this, oldTool, _currentTool);
        }

        private void OnMenuDynamicSelectorTool(object sender, EventArgs e)
        {
            DesignToolType oldTool = _currentTool;
            CurrentTool = DesignToolType.DynamicSelector;
            _owner.AppMngr.AppUI.OnCurrentToolChanged(this, oldTool, _currentTool);
        }

        private void OnMenuSpayTool(object sender, EventArgs e)
        {
            DesignToolType oldTool = _currentTool;
            CurrentTool = DesignToolType.RectArray;
            _owner.AppMngr.AppUI.OnCurrentToolChanged(this, oldTool, _currentTool);
        }

        private void OnMenuCircSprayTool(object sender, EventArgs e)
        {
            DesignToolType oldTool = _currentTool;
            CurrentTool = DesignToolType.CircArray;
            _owner.AppMngr.AppUI.OnCurrentToolChanged(this, oldTool, _currentTool);
        }

        private void OnMenuScanOrderTool(object sender, EventArgs e)
        {
            DesignToolType oldTool = _currentTool;
            CurrentTool = DesignToolType.ScanOrder;
            _owner.AppMngr.AppUI.OnCurrentToolChanged(this, oldTool, _currentTool);
        }

        private void OnMenuPanTool(object sender, EventArgs e)
        {
            DesignToolType oldTool = _currentTool;
            CurrentTool = DesignToolType.Pan;
            _owner.AppMngr.AppUI.OnCurrentToolChanged(this, oldTool, _currentTool);
        }

        private void OnMenuZoomTool(object sender, EventArgs e)
        {
            DesignToolType oldTool = _currentTool;
            CurrentTool = DesignToolType.Zoom;
            _owner.AppMngr.AppUI.OnCurrentToolChanged(this, oldTool, _currentTool);
        }

        // Scale

        private void OnMenuZoomIn(object sender, EventArgs e)
        {
            // Adds SCALE_INC to both axes of the current page's scale; nothing happens without a
            // current page.
            Page cp = _owner.MainWindow.CurrentPage;
            if (cp != null)
                _owner.MainWindow.ScaleCurrentPage(new System.Drawing.PointF(cp.Scale.X + SCALE_INC, cp.Scale.Y + SCALE_INC));
        }

        private void OnMenuZoomOut(object sender, EventArgs e)
        {
            Page cp = _owner.MainWindow.CurrentPage;
            if (cp != null)
                _owner.MainWindow.ScaleCurrentPage(new System.Drawing.PointF(cp.Scale.X - SCALE_INC, cp.Scale.Y - SCALE_INC));
        }

        private void OnMenuActualSize(object sender, EventArgs e)
        {
            _owner.MainWindow.ScaleCurrentPage(new System.Drawing.PointF(1, 1));
        }

        private void OnMenuFitScreen(object sender, EventArgs e)
        {
            _owner.MainWindow.FitCurrentPage();
        }

        #endregion

        #region IDesignToolProvider Members

        public System.Windows.Forms.Cursor Cursor { get { return Cursors.Cross; } }

        /// <summary>
        /// Called by HandleOpResult on DoneEdit. With the Symbol tool and one selected SmartSym, it
        /// prompts the user for that atom's symbol.
        /// </summary>
        public void ToolOpCompleted()
        {
            if (CurrentTool == DesignToolType.Symbol
                && _selectionList.Count == 1)
            {
                SmartSym smartsym = _selectionList[0].Atom as SmartSym;
                if (smartsym != null)
                    TrySetSymbol(smartsym);
            }
        }

        /// <summary>
        /// Returns a one-item array whose atom is a fresh clone of the current tool's template. The
        /// offset is minus half the clone's size on each axis, so an 80x40 box gives (-40,-20).
        /// Replace is false, and the clone's name is validated.
        /// </summary>
        public ToolItem[] GetToolAtoms()
        {
            ToolItem item;
            ToolItem[] items = new ToolItem[]{item = new ToolItem()};

            Atom.Atom atm = item.TargetAtom = (Atom.Atom)CurrentDesignTool.Atom.Clone();
            item.AtomOffset = new System.Drawing.Point(
                -atm.BoundingBox.Width / 2,
                -atm.BoundingBox.Height / 2);
            item.Replace = false;
            atm.ValidateName();
            return items;
        }

        #endregion
    }
}
