/*
 * Handles pointer and keyboard input on the design surface. It tracks the atom under the pointer,
 * picks a cursor and a pending action for it, and on a press selects atoms, or starts a marquee,
 * an edit-in-place op, or a move or resize op. The flow is: OnMouseMove hit-tests and calls
 * SetCursor, which sets _selectionType and _resizeMode. OnMouseDown uses those values to select
 * and to arm _pendingMove. A later OnMouseMove past the drag threshold returns a UiMoveOp or
 * UiResizeOp as the new op. Arrow-key nudges share one undo point until FinishNudge closes it,
 * which happens before other selection changes and before handing off to a new op.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.WinControls;
using PelteMex.AtlasCore.AppManager;

namespace PelteMex.AppManager
{
    public class UiSelectionOp : UiMarqueeOp
    {
        /// <summary>
        /// Cursors shared by every instance, created on first use by GetLockCursor and
        /// GetDynamicSelCursor and then reused.
        /// </summary>
        static CustomCursor _lockCursor = null;
        static CustomCursor _dynamicSelCursor = null;

        /// <summary>
        /// Drag threshold in page units on either axis: moving 3 from _clickPoint stays a click,
        /// moving 4 starts a move or resize.
        /// </summary>
        protected const int _minMoveDelta = 3;
        /// <summary>
        /// Flags for hover and click hit tests; the hover test in OnMouseMove also adds
        /// HitTestAllowLocked so locked atoms get the lock cursor, while the click re-tests in
        /// OnMouseUp leave it out.
        /// </summary>
        protected const Capability _hitTestCaps = Capability.Editable | Capability.HitTestIgnoreSelf | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden;
        /// <summary>
        /// Written by SetCursor from where the pointer sits over the current frame, and read by
        /// OnMouseDown and OnMouseMove to decide what a press or drag does.
        /// </summary>
        protected enum SelectionType
        {
            None,
            Move,
            Resize,
            EditInPlace,
            AddSelection
        }
        protected SelectionType _selectionType = SelectionType.None;
        protected ResizeMode _resizeMode = ResizeMode.ResizeNone;
        /// <summary>
        /// Atom under the pointer as of the last hover hit test, or null over empty space.
        /// </summary>
        protected Atom.Atom _curAtom = null;
        /// <summary>
        /// Ghost frame reused for an unselected hovered atom; SetHoverRect re-targets it instead of
        /// allocating a new one.
        /// </summary>
        protected DesignSelection _hoverFrame;
        /// <summary>
        /// Frame used for hit-testing _curAtom: a real selection from SelectionList when the
        /// pointer hit one, otherwise _hoverFrame.
        /// </summary>
        protected DesignSelection _curSelFrame;
        /// <summary>
        /// Last pointer position in screen coordinates, kept so ShiftState can refresh the cursor
        /// on a key change without a mouse event.
        /// </summary>
        protected Point _curPoint;
        /// <summary>
        /// Button held since the last accepted mouse down; None means no press is in progress.
        /// </summary>
        protected MouseButtons _clickButton = MouseButtons.None;
        protected Point _clickPoint;
        /// <summary>
        /// True after a press on a movable atom in Move or Resize state, until the drag starts or
        /// the button is released.
        /// </summary>
        protected bool _pendingMove = false;
        protected bool _dynamic;
        /// <summary>
        /// True between the first Nudge of a run and FinishNudge.
        /// </summary>
        protected bool _didNudge = false;
        /// <summary>
        /// Holds whether the Control modifier was down at the last ShiftState call.
        /// </summary>
        protected bool _shiftState = false;

        public UiSelectionOp(DesignMode owner, bool dynamic) : base(owner)
        {
            // Starts with no atom; SetHoverRect attaches one when an unselected atom is hovered.
            _hoverFrame = new DesignSelection(SelectionFrame.Style.Ghost, null);
            _dynamic = dynamic;
        }

        public override string Name
        {
            get
            {
                return "Select Objects";
            }
        }

        Cursor GetLockCursor()
        {
            if(_lockCursor == null)
            {
                _lockCursor = new CustomCursor();
                _lockCursor.Create(PelteMex.AtlasCore.AppManager.Resources.cursor_lock, 2, 2);
            }
            return _lockCursor.Cursor;
        }

        Cursor GetDynamicSelCursor()
        {
            if(_dynamicSelCursor == null)
            {
                _dynamicSelCursor = new CustomCursor();
                _dynamicSelCursor.Create(PelteMex.AtlasCore.AppManager.Resources.cursor_dynamic_selector, 12, 8);
            }
            return _dynamicSelCursor.Cursor;
        }

        Cursor SelectionCursor
        {
            // The idle cursor is the default arrow unless in dynamic mode, which uses the custom
            // dynamic cursor.
            get { return _dynamic ? GetDynamicSelCursor() : Cursors.Default; }
        }

        public override void OnDraw(Graphics g)
        {
            // Paints the hover ghost first so the base drawing lands on top of it.
            DrawHoverRect(g, true);
            base.OnDraw(g);
        }

        /// <summary>
        /// When a child moves or resizes, both frames recompute from its main window so the ghost
        /// and the hit-test frame keep tracking the atom.
        /// </summary>
        public override void OnChildTransformChanged(Atom.Atom child, AtomTransformType type)
        {
            if(child == null)
            {
                return;
            }

            if(_hoverFrame != null)
            {
                _hoverFrame.Update(child.MainWindow);
            }

            if(_curSelFrame != null)
            {
                _curSelFrame.Update(child.MainWindow);
            }
        }

        public override OpResult OnMouseDown(MouseEventArgs e, ref Op newOp)
        {
            // A second button pressed while one is held is ignored; the first press owns the
            // gesture until its own mouse up.
            if(_clickButton != MouseButtons.None)
            {
                return OpResult.Continue;
            }

            _clickButton = e.Button;

            // Non-dynamic mode: a press acts on the hovered atom only if it is already selected;
            // any other press starts a marquee.
            if(_dynamic == false)
            {
                if(_curAtom != null && _curAtom.Selected)
                {
                    // A press inside the inner area of a selected top-level atom starts a marquee
                    // instead of a move, so children within it can be rubber-banded.
                    if(_curAtom.HasCapability(Capability.TopLevel) == true &&
                        _curSelFrame != null && _curSelFrame.ContainsInner(_owner.PageToScreen(e.Location)) == true)
                    {
                        // Marquee select
                        base.OnMouseDown(e, ref newOp);
                    }
                    else
                    {
                        if(e.Button == MouseButtons.Left)
                        {
                            _owner.SelectionPromote(_curAtom, true);
                        }

                        if(e.Button == MouseButtons.Left && _selectionType == SelectionType.EditInPlace)
                        {
                            newOp = _owner.MakeEditInPlaceOp(_curAtom, e.Location, _dynamic);
                            if(newOp != null)
                            {
                                FinishNudge();
                                return OpResult.NewOp;
                            }
                        }
                    
                        // Only Move or Resize states arm a drag, and only for Movable atoms; the
                        // drag itself is started by OnMouseMove.
                        if(_selectionType == SelectionType.Move ||
                            _selectionType == SelectionType.Resize)
                        {
                            _clickPoint = e.Location;
                            if(_curAtom.HasCapability(Capability.Movable))
                            {
                                _pendingMove = true;
                            }
                        }
                    }
                }
                else
                {
                    base.OnMouseDown(e, ref newOp);
                }
                return OpResult.Continue;
            }

            // Dynamic mode from here on: the press acts on whatever is hovered, selected or not.
            bool shiftState = ShiftState();

            // None means the pointer was not over a move, resize, edit or add region of any frame.
            if(_selectionType == SelectionType.None)
            {
                if(_curAtom == null)
                {
                    // Clicking empty space without the modifier clears the selection; the marquee
                    // then starts below in either case.
                    if(!shiftState)
                    {
                        FinishNudge();
                        _owner.SelectionsRemoveAll(true);
                    }
                }
                else
                {
                    if(shiftState)
                    {
                        FinishNudge();
                        _owner.SelectionToggle(_curAtom, true);
                    }
                    else if(_curAtom.Selected == false && _curAtom.HasCapability(Capability.TopLevel) == false)
                    {
                        FinishNudge();
                        if(e.Button == MouseButtons.Right || !_curAtom.Locked)
                        {
                            _owner.SelectionAdd(_curAtom, false, true);
                        }
                    }
                    else
                    {
                        // Already-selected or top-level atoms under a plain press fall through to
                        // a marquee.
                        base.OnMouseDown(e, ref newOp);
                    }
                    return OpResult.Continue;
                }
                base.OnMouseDown(e, ref newOp);
            }
            else if(_curAtom != null)
            {
                // Invalidates the ghost because the atom is about to become selected and will draw
                // its own frame.
                DrawHoverRect(null, false);

                // A modifier-click toggles the atom and ends this op with Done.
                if(_selectionType == SelectionType.AddSelection)
                {
                    FinishNudge();
                    _owner.SelectionToggle(_curAtom, true);
                    return OpResult.Done;
                }
                        
                if(e.Button == MouseButtons.Left && _selectionType == SelectionType.EditInPlace)
                {
                    newOp = _owner.MakeEditInPlaceOp(_curAtom, e.Location, _dynamic);
                    if(newOp != null)
                    {
                        FinishNudge();
                        return OpResult.NewOp;
                    }
                }

                if(_curAtom.Selected == false)
                {
                    FinishNudge();
                    if(e.Button == MouseButtons.Right || !_curAtom.Locked)
                    {
                        _owner.SelectionAdd(_curAtom, false, true);
                    }
                }
                else if(e.Button == MouseButtons.Left)
                {
                    _owner.SelectionPromote(_curAtom, true);
                }

                // The press point is stored in page coordinates, the same space as later e.X and
                // e.Y, for the drag threshold test.
                _clickPoint = e.Location;
                if(_curAtom.HasCapability(Capability.Movable))
                {
                    _pendingMove = true;
                }
            }

            return OpResult.Continue;
        }

        public override OpResult OnMouseMove(MouseEventArgs e, ref Op newOp)
        {
            // Stored in screen coordinates, which the frame hit tests in SetCursor expect.
            Point screenPoint = _owner.PageToScreen(e.Location);
            _curPoint = screenPoint;

            if(_inMarquee == true)
            {
                base.OnMouseMove(e, ref newOp);
            }
            else if(_pendingMove == true)
            {
                // Example: press at (10,10), move to (12,14); the Y delta of 4 exceeds 3, so the
                // drag op starts.
                if(Math.Abs(e.X - _clickPoint.X) > _minMoveDelta || Math.Abs(e.Y - _clickPoint.Y) > _minMoveDelta)
                {
                    if(_selectionType == SelectionType.Move)
                    {
                        if(!_dynamic)
                        {
                            _owner.CursorSet(Cursors.SizeAll);
                        }
                        // The final flag is true when dragging with the right button or with Alt
                        // held.
                        newOp = new UiMoveOp(_owner, _clickPoint, _owner.SelectionList, 
                            (e.Button == MouseButtons.Right || (Control.ModifierKeys & Keys.Alt) != 0));
                    }
                    else if(_selectionType == SelectionType.Resize)
                    {
                        newOp = new UiResizeOp(_owner, _resizeMode, e.Location);
                    }
                    else
                    {
                        // A pending move in any other state keeps waiting without starting an op.
                        return OpResult.Continue;
                    }
                    FinishNudge();
                    return OpResult.NewOp;
                }
            }
            else
            {
                // Hover priority: selection frames first, so handles and borders of selected atoms
                // win, then a plain atom hit test.
                Atom.Atom newAtom = null;
                ResizeMode dummy = ResizeMode.ResizeNone;
                DesignSelection hitSel = _owner.SelectionList.HitTest(screenPoint, ref dummy);

                if(hitSel != null)
                {
                    // The inner area of a selected top-level atom is not treated as a hit, so
                    // atoms inside it can be hovered.
                    if(hitSel.Atom.HasCapability(Atom.Capability.TopLevel) == true && hitSel.ContainsInner(screenPoint) == true)
                    {
                        hitSel = null;
                    }
                    else
                    {
                        newAtom = hitSel.Atom;
                    }
                }

                if(newAtom == null)
                {
                    newAtom = _owner.HitTest(screenPoint, _hitTestCaps | Capability.HitTestAllowLocked);

                    // In dynamic mode the current atom is kept while the pointer stays inside its
                    // frame, unless the hit test found a descendant, which takes over.
                    if(_curAtom != null && _dynamic)
                    {
                        if(newAtom == null || (newAtom != null && !newAtom.IsDescendantOf(_curAtom)))
                        {
                            if(_curSelFrame.Contains(screenPoint))
                            {
                                newAtom = _curAtom;
                            }
                        }
                    }
                }

                if(_curAtom != newAtom)
                {
                    // Invalidates the old ghost before switching atoms, then invalidates the new
                    // one after the frame is set.
                    DrawHoverRect(null, false);

                    _curAtom = newAtom;

                    if(_curAtom != null)
                    {
                        if(hitSel != null)
                        {
                            _curSelFrame = hitSel;
                        }
                        else
                        {
                            // SetHoverRect reads _curAtom, so _curAtom must be assigned before
                            // this call.
                            SetHoverRect(_curAtom);
                        }
                        DrawHoverRect(null, false);
                    }
                }

                // Runs on every hover move and resets _selectionType and _resizeMode from scratch.
                SetCursor(_curAtom, screenPoint);
            }
            return OpResult.Continue;
        }

        public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
        {
            Point screenPoint = _owner.PageToScreen(e.Location);
            bool shiftState = ShiftState();

            // Allow an unselectable atom to be selected
            if(_clickButton == MouseButtons.None && _curAtom != null && _curAtom.Selected == false &&
                _inMarquee == false)
            {
                // No press was recorded by this op, yet an unselected atom is hovered and no
                // marquee is active: the release selects it, adding to the selection when the
                // modifier is held.
                FinishNudge();
                if(e.Button == MouseButtons.Right || !_curAtom.Locked)
                {
                    _owner.SelectionAdd(_curAtom, shiftState ? true : false, true);
                }
            }
            else if(e.Button != _clickButton)
            {
                // Releasing a different button from the one pressed leaves the gesture running.
                return OpResult.Continue;
            }

            // Clears the press so the next mouse down is accepted.
            _clickButton = MouseButtons.None;

            if(_inMarquee == true)
            {
                base.OnMouseUp(e, ref newOp);

                bool addResult = false;
                // The release point differs from the anchor, so this was a real marquee drag. It
                // selects the atoms in the rectangle, and the right button also includes locked
                // ones.
                if(screenPoint.X != _marqueeAnchor.X || screenPoint.Y != _marqueeAnchor.Y)
                {
                    FinishNudge();
                    Capability addCaps = Capability.Editable | Capability.HitTestIgnoreSelf | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden;
                    if(e.Button == MouseButtons.Right)
                    {
                        addCaps |= Capability.HitTestAllowLocked;
                    }
                    addResult = _owner.SelectionAdd(_marqueeRect, addCaps, shiftState ? true : false, true);
                }
                else if(_dynamic == false || (_curAtom != null && _curAtom.HasCapability(Capability.TopLevel) == true))
                {
                    // A zero-size marquee acts as a click: in non-dynamic mode, or over a
                    // top-level atom, the hovered atom is selected.
                    if(_curAtom != null)
                    {
                        FinishNudge();
                        Atom.Atom newClickAtom = _curAtom;
                        
                        // A left click on a locked atom hit-tests again without
                        // HitTestAllowLocked, so an unlocked atom under it gets selected, or
                        // nothing.
                        if(e.Button == MouseButtons.Left && _curAtom.Locked)
                        {
                            newClickAtom = _owner.HitTest(screenPoint, _hitTestCaps);
                        }

                        if(newClickAtom != null)
                        {
                            _curSelFrame = _owner.SelectionAdd(newClickAtom, shiftState ? true : false, true);
                        }
                        if(e.Button == MouseButtons.Right)
                        {
                            ObjectMenu(e);
                        }
                    }
                    else
                    {
                        // A click on empty space clears the selection.
                        FinishNudge();
                        _owner.SelectionsRemoveAll(true);
                    }
                }

                _owner.SetStatusTextForSelection();

                // The op ends with Done only when the marquee SelectionAdd returned true;
                // otherwise it stays active.
                if(addResult)
                {
                    FinishNudge();
                    return OpResult.Done;
                }
            }
            else
            {
                // Non-dynamic release inside a selected atom's inner area: the modifier deselects
                // it, and a plain left click looks for another atom at the same point.
                if(_dynamic == false  && _curAtom != null && _curAtom.Selected && _curSelFrame != null && _curSelFrame.ContainsInner(screenPoint))
                {
                    if(shiftState)
                    {
                        FinishNudge();
                        _owner.SelectionRemove(_curAtom, true);
                    }
                    else if(e.Button == MouseButtons.Left)
                    {
                        // Selected is cleared only for the HitTest call and then restored. If the
                        // test returns a different atom, that atom replaces _curAtom and is
                        // selected unless locked.
                        _curAtom.Selected = false;
                        Atom.Atom newAtom = _owner.HitTest(screenPoint, _hitTestCaps);
                        _curAtom.Selected = true;
                        if(newAtom != _curAtom)
                        {
                            FinishNudge();
                            _curAtom = newAtom;
                            if(_curAtom != null && _curAtom.Locked == false)
                            {
                                _curSelFrame = _owner.SelectionAdd(_curAtom, false, true);
                            }
                        }
                    }
                }
                // The button came up before the drag threshold, so the armed move is dropped.
                _pendingMove = false;

                if(e.Button == MouseButtons.Right)
                {
                    ObjectMenu(e);
                    return OpResult.Continue;
                }
            }

            return OpResult.Continue;
        }

        public override OpResult OnMouseDoubleClick(MouseEventArgs e, ref Op newOp)
        {
            if(_curAtom != null)
            {
                _owner.EditAtom(_curAtom);
            }
            return OpResult.Continue;
        }

        public override OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
        {
            // With the modifier held, a nudge steps by the designer grid size; otherwise it steps
            // by 1. ShiftState also refreshes the cursor.
            int gridSize = (ShiftState() ? _owner.DesignMngr.GridSize : 1);

            if(e.KeyCode == Keys.Delete)
            {
                newOp = new DeleteOp(_owner);
            }
            else if(e.KeyCode == Keys.Up)
            {
                // Arrow keys return Continue so this op stays active and repeated presses join the
                // same nudge undo point.
                return Nudge(0, -gridSize);
            }
            else if(e.KeyCode == Keys.Down)
            {
                return Nudge(0, gridSize);
            }
            else if(e.KeyCode == Keys.Left)
            {
                return Nudge(-gridSize, 0);
            }
            else if(e.KeyCode == Keys.Right)
            {
                return Nudge(gridSize, 0);
            }
            else
            {
                return base.OnKeyDown(e, ref newOp);
            }
            // Only Delete reaches here; the nudge run is closed before DeleteOp takes over.
            FinishNudge();
            return OpResult.NewOp;
        }
        public override OpResult OnKeyUp(KeyEventArgs e, ref Op newOp)
        {
            // Re-reads the modifier on key up so the cursor reverts when it is released.
            ShiftState();
            return base.OnKeyUp(e, ref newOp);
        }

        /// <summary>
        /// Copy, Cut and Paste system buttons each spawn the matching clipboard op; other buttons
        /// are ignored.
        /// </summary>
        public override OpResult OnSysButtonDown(SysButton eBtn, ref Op newOp)
        {
            if(eBtn == SysButton.Copy)
            {
                newOp = new CopyOp(_owner);
            }
            else if(eBtn == SysButton.Cut)
            {
                newOp = new CutOp(_owner);
            }
            else if(eBtn == SysButton.Paste)
            {
                newOp = new PasteOp(_owner);
            }
            else
            {
                return OpResult.Continue;
            }
            FinishNudge();
            return OpResult.NewOp;
        }

        protected bool ShiftState()
        {
			bool newState = ((Control.ModifierKeys & Keys.Control) == 0) ? false : true;

            if(newState != _shiftState)
            {
                _shiftState = newState;
                // On a modifier change the cursor is recomputed at the last pointer position,
                // which also updates _selectionType.
                SetCursor(_curAtom, _curPoint);
            }
            return newState;
        }

        protected OpResult Nudge(int x, int y)
        {
            // Only the first nudge of a run sets an undo point; later nudges move atoms under that
            // same point.
            if(!_didNudge)
            {
                _owner.SetUndoPoint("Nudge", null);
                _didNudge = true;
            }

            for(int i = 0; i < _owner.SelectionList.Count; i++)
            {
                Atom.Atom atom = _owner.SelectionList[i].Atom;
                // Atoms without Movable are skipped, so a mixed selection nudges only its movable
                // members.
                if(atom.HasCapability(Capability.Movable))
                {
                    Rectangle r = atom.BoundingBox;
                    r.X += x;
                    r.Y += y;
                    r.Location = Point.Round(r.Location);

                    // Clamps the moved box to the parent's client rect; an atom with no parent is
                    // not clamped.
                    if(atom.Parent != null)
                    {
                        Atom.Atom.ValidateBoundingBox(ref r, atom.Parent.ClientRect);
                    }
                    atom.BoundingBox = r;
                    _owner.MakeDirty(atom);
                }
            }
            _owner.SelectionsUpdate();
            _owner.SetCoordinateText(null);
            return OpResult.Continue;
        }

        protected void FinishNudge()
        {
            // Does nothing unless a nudge run is open. Otherwise UpdateUndoPoint records the run
            // before the next action.
            if(!_didNudge)
            {
                return;
            }

            _owner.UpdateUndoPoint();
            _didNudge = false;
        }

        public override void Cancel(OpCancelReason reason)
        {
            // Closes an open nudge run before the op is cancelled.
            FinishNudge();
            base.Cancel(reason);
        }

        protected void DrawHoverRect(Graphics g, bool bDraw)
        {
            // The ghost is shown only for an unselected, non-top-level atom while no marquee is
            // active.
            if(_inMarquee || _curAtom == null || _curAtom.Selected || _curAtom.HasCapability(Atom.Capability.TopLevel))
            {
                return;
            }

            // With graphics and bDraw it paints the ghost; otherwise it invalidates the ghost's
            // area on the atom's main window so the next paint updates it.
            if(bDraw && g != null)
            {
                _hoverFrame.Draw(g);
            }
            else
            {
                _hoverFrame.Invalidate(_curAtom.MainWindow);
            }
        }

        protected void SetHoverRect(Atom.Atom atom)
        {
            // The ghost shows resize handles only in dynamic mode, for an atom that is sizable and
            // not locked.
            SelectionFrame.Style style = (_dynamic && atom.HasCapability(Capability.Sizable) && !atom.Locked) ? SelectionFrame.Style.GhostResize : SelectionFrame.Style.Ghost;
            // The top-level flag comes from _curAtom, so callers must set _curAtom to atom first,
            // as OnMouseMove does.
            _hoverFrame.Set(style, atom, (_curAtom.HasCapability(Capability.TopLevel)) ? true : false);
            // The ghost becomes the frame SetCursor hit-tests against.
            _curSelFrame = _hoverFrame;
        }

        protected void SetCursor(Atom.Atom atom, Point point)
        {
            Cursor newCursor = SelectionCursor;
            _selectionType = SelectionType.None;
            _resizeMode = ResizeMode.ResizeNone;
            Atom.Atom cursorAtom = atom;

            if(atom != null)
            {
                // A locked atom gets the lock cursor with _selectionType left at None, so a press
                // on it neither moves nor resizes it.
                if(atom.Locked)
                {
                    _owner.CursorSet(GetLockCursor());
                    return;
                }

                if(_shiftState)
                {
                    cursorAtom = null;
                    _selectionType = SelectionType.AddSelection;
                    newCursor = Cursors.Hand;
                }
                else if(_dynamic || atom.Selected)
                {
                    // Selected or dynamic-mode atoms: a non-movable atom shows a hand (top-level
                    // ones keep the default cursor), and a movable one is tested against its
                    // frame.
                    if(atom.HasCapability(Capability.Movable) == false)
                    {
                        if(atom.HasCapability(Capability.TopLevel) == false)
                        {
                            newCursor = Cursors.Hand;
                        }
                    }
                    else if((_dynamic || atom.Selected))
                    {
                        ResizeMode newMode = ResizeMode.ResizeNone;
                        
                        // A point outside the frame leaves the current cursor as it is, with
                        // _selectionType left at None.
                        if(_curSelFrame.HitTest(point, ref newMode) == false)
                        {
                            return;
                        }

                        if(newMode == ResizeMode.ResizeNone)
                        {
                            // The inner area of a top-level atom is not a move region, which
                            // matches the marquee behaviour in OnMouseDown.
                            if(atom.HasCapability(Capability.TopLevel) == false ||
                                _curSelFrame.ContainsInner(point) == false)
                            {
                                _selectionType = SelectionType.Move;
                                newCursor = Cursors.SizeAll;
                            }
                        }
                        else
                        {
                            cursorAtom = null;
                            _selectionType = SelectionType.Resize;
                            _resizeMode = newMode;

                            // Example: a hit on the north or south edge gives ResizeN or ResizeS
                            // and the vertical sizing cursor.
                            if(newMode == ResizeMode.ResizeN || newMode == ResizeMode.ResizeS)
                            {
                                newCursor = Cursors.SizeNS;
                            }
                            else if(newMode == ResizeMode.ResizeE || newMode == ResizeMode.ResizeW)
                            {
                                newCursor = Cursors.SizeWE;
                            }
                            else if(newMode == ResizeMode.ResizeNW || newMode == ResizeMode.ResizeSE)
                            {
                                newCursor = Cursors.SizeNWSE;
                            }
                            else if(newMode == ResizeMode.ResizeNE || newMode == ResizeMode.ResizeSW)
                            {
                                newCursor = Cursors.SizeNESW;
                            }
                        }
                    }
                }
                else if(!_dynamic)
                {
                    // Unselected atoms in non-dynamic mode cannot start edit-in-place.
                    cursorAtom = null;
                }
            }

            // Maps the point into the atom's own coordinates and asks the atom whether it can edit
            // there. If so, EditInPlace overrides a Move state and the atom's cursor is used.
            if(cursorAtom != null && cursorAtom.HasCapability(Capability.EditInPlace))
            {
                bool bCanEdit = false;
                Cursor outCursor = Cursors.IBeam;
                Point editInPlacePoint = point;
                PelteMex.Atom.Atom.MapPoint(null, false, cursorAtom, false, ref editInPlacePoint);
                cursorAtom.ClientCursor(editInPlacePoint, true, ref outCursor, ref bCanEdit);
                if(bCanEdit)
                {
                    _selectionType = SelectionType.EditInPlace;
                    newCursor = outCursor;
                }
            }

            _owner.CursorSet(newCursor);
        }

        private void ObjectMenu(MouseEventArgs e)
        {
            // A fresh menu is built each time; the owner fills it from the current selection and
            // it opens at the release point in screen coordinates.
            ContextMenuStrip menu = new ContextMenuStrip();
            _owner.SelectionMenu(menu);
            menu.Show(_owner.Owner, _owner.PageToScreen(e.Location));
        }

        private void menu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
        }

        private void SpawnNewOp(Op op)
        {
            FinishNudge();
            _owner.HandleOpResult(OpResult.NewOp, op);
        }

        private void OnMarqueeButtons(object sender, EventArgs e)
        {
            FinishNudge();
            _owner.SelectionAdd(_marqueeRect, typeof(PelteMex.Atom.Button), 
                Capability.Editable | Capability.HitTestIgnoreSelf | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, 
                (_shiftState) ? true : false, true);
        }

        private void OnMarqueeLabels(object sender, EventArgs e)
        {
            FinishNudge();
            _owner.SelectionAdd(_marqueeRect, typeof(PelteMex.Atom.Label), 
                Capability.Editable | Capability.HitTestIgnoreSelf | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, 
                (_shiftState) ? true : false, true);
        }

        private void OnMarqueeSymbols(object sender, EventArgs e)
        {
            FinishNudge();
            _owner.SelectionAdd(_marqueeRect, typeof(PelteMex.Atom.SmartSym), 
                Capability.Editable | Capability.HitTestIgnoreSelf | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, 
                (_shiftState) ? true : false, true);
        }
    }
}
