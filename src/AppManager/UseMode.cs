using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using PelteMex.AseAtom;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.Native;

namespace PelteMex.AppManager
{
	//-------------------------------------------------------------------------
	// class that handles mode for applications

	// use mode
	public class UseMode : AppModeHandler
	{

		//---------------------------------------------------------------------
        // constants

        const float _atomPlacementMargin = 10;

        // pixel distance that mouse must move after mouse down before go into drag mode
        const int _dragMoveThreshold = 1;

        //---------------------------------------------------------------------
        // private data

        UseModeMoveItem _moveItem;                      // what object we are dragging/moving
        /// <summary>
        /// Moves from None to MouseStart on a mouse down or to SelectStart on a select key, then to
        /// MouseDragging or SelectTarget; every cancel or drop returns it to None.
        /// </summary>
        DragState _dragState;               // current drag state
        MovableObjectType _dragType;        // current drag type

        /// <summary>
        /// Set by InitDrag and read by StartDrag, so StartDrag must only run after InitDrag has
        /// returned true.
        /// </summary>
        Atom.Atom _dragAtom;             // current drag object
        Page _dragAtomPage;         // the page current drag objects lives on

        /// <summary>
        /// Holds the mouse-down point for a mouse drag or the atom centre for a key drag; it is the
        /// anchor of the move item and the start value of the drop animation.
        /// </summary>
        Point _dragStartPos;                        // initial coords of drag/move

        /// <summary>
        /// Toggled by the timer while a target is being chosen by key, so the dragged item is drawn
        /// alternately normal and with disabled image attributes.
        /// </summary>
        bool _dragBlinkState;
        System.Windows.Forms.Timer _dragBlinkTimer;

        /// <summary>
        /// True while the exit prompt is running, so a second Escape that arrives during that
        /// prompt does not start another exit.
        /// </summary>
        bool _inAskExit;

		//---------------------------------------------------------------------
		// construction/destruction

		// constructor
		public UseMode(AppWindow owner, ApplicationMode type)
			: base(owner,type)
		{
			_dragBlinkTimer = new System.Windows.Forms.Timer();
			// Blink period in milliseconds; each tick flips the blink state and repaints the move
			// item.
			_dragBlinkTimer.Interval = 300;
			_dragBlinkTimer.Tick += new EventHandler( _dragBlinkTimer_Tick );
		}

		void _dragBlinkTimer_Tick( object sender, EventArgs e )
		{
			_dragBlinkState = !_dragBlinkState;

			if ( _moveItem != null ) {
				_moveItem.Invalidate();
			}
		}

		/// <summary>
		/// Undoes the current drag and fires the cancel scripts. For a copy drag the temporary copy
		/// is then detached and disposed, so no stray duplicate stays on the page.
		/// </summary>
		public void CancelLastDragDrop() {
			if ( _moveItem == null )
				return;

			// Read before CancelDrag, because CancelDrag clears the move item and drag state.
			bool isCopy = _dragType == MovableObjectType.Copy;

			// save the moved atom
			Atom.Atom draggedAtom = _moveItem.Atom;

			// cancel the move
			CancelDrag( true, true );

			// remove the copy if it was a copy
			if ( isCopy && draggedAtom != null ) {
				// Keep the parent before detaching, so the area the copy occupied can still be
				// repainted afterwards.
				AtomOpen topLevelParent = draggedAtom.Parent;

				draggedAtom.Parent = null;
				draggedAtom.Dispose();

				if ( topLevelParent != null )
					topLevelParent.Invalidate();
			}
		}

		//---------------------------------------------------------------------
		// startup/shutdown

		// starting up
		public override void OnStart( ApplicationMode prevMode )
		{
			// if came from design mode
			if ( prevMode != ApplicationMode.None ) {
				// init our dragging state
				_dragState = DragState.None;
				// Clear any move item left from an earlier session, so that no stale drag is drawn
				// or dropped.
				_moveItem = null;

				// handle mouse events
				_owner.MainWindow.MouseAction += new MainWindow.MouseActionEvent( MainWindow_MouseAction );
			}
		}

		// ending
		public override void OnStop( ApplicationMode newMode )
		{
			// stop handling mouse events
			_owner.MainWindow.MouseAction -= new MainWindow.MouseActionEvent( MainWindow_MouseAction );

			// cancel any drag in progress
			CancelDrag( true, false );

			// Leaving for Modify keeps the page unsaved; any other new mode saves it if it is
			// dirty or always-save.
			if ( newMode != ApplicationMode.Modify )
				SavePage( _owner.MainWindow.CurrentPage );
		}

		/// <summary>
		/// An edit change keeps the page unsaved; a real navigation saves the page being left.
		/// </summary>
		public override void OnPrePageChanged( Page curPage, bool isEdit )
		{
			// cancel any drag in progress
			CancelDrag( true, false );

			if ( ! isEdit ) {
				if ( curPage != null )
					SavePage( curPage );
			}
		}

		/// <summary>
		/// An edit change keeps the undo history and reruns the page-open script on the refreshed
		/// page; a real navigation clears undo, because its entries refer to the page being left.
		/// </summary>
		public override void OnPostPageChanged( Page newPage, bool isEdit )
		{
			if ( isEdit ) {
				// force a refresh of the page
				if ( newPage != null ) {
					// Marked dirty so RefreshPage redraws it completely.
					newPage.IsDirty = true;

					this._owner.MainWindow.RefreshPage( newPage );

					newPage.HandleEvent( ScriptEventType.PageOpen, new EventObjectSetting[] { new EventObjectSetting( EventObjectType.ThisObject, newPage ) } );
				}
			} else {
				if ( _owner.UndoStack.Size > 0 )
					_owner.UndoStack.Clear();

				this._owner.OnPostPageChanged( newPage );
			}
		}

		//---------------------------------------------------------------------
		// draw stuff

		// override for postdraw
		public override void PostDraw( System.Drawing.Graphics g )
		{
			// Draws the dragged item on top of the page. A mouse drag draws it plainly; key target
			// selection draws it blinking.
			if ( _moveItem == null )
				return;

			if ( _dragState == DragState.MouseDragging ) {
				_moveItem.Draw( g, null );
				return;
			}

			if ( _dragState == DragState.SelectTarget ) {
				ImageAttributes attr = null;
				if ( _dragBlinkState )
					attr = Atom.Atom.GetDisabledImageAttributes();

				_moveItem.Draw( g, attr );
			}
		}

		/// <summary>
		/// Escape cancels an active drag first. With no drag it is offered to the base handler, and
		/// only if still unhandled does it leave use mode.
		/// </summary>
		public override void OnKeyDown( KeyEventArgs e ) {
			if ( e.KeyCode == Keys.Escape ) {
				if ( _dragState != DragState.None ) {
					CancelDrag( true, true );
					return;
				}

				// Disallow reentrance
				if ( _inAskExit )
					return;

				base.OnKeyDown( e );
				if ( e.Handled )
					return;

				ExitUseMode();
			} else {
				base.OnKeyDown( e );
			}
		}

		/// <summary>
		/// Cancels any drag, then asks to exit. The flag is set for the length of the prompt and
		/// restored afterwards, so nested exits are refused.
		/// </summary>
		private void ExitUseMode() {
			// Don't allow user to exit use mode if a system dialog or other UI is showing
			// This prevents us from possibly getting into a state where we exit use mode and another
			// application (loaded from a gadget) continues to present a dialog.  That dialog
			// will then be unavailable to the user because they cannot reinvoke the dialog by
			// trying to access or exit the other app (because they're not in use mode).
			if ( _owner.MainWindow.InSystemDialog() ) {
				MessageBox.Show( "Cannot switch to design mode now.", "Busy", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return;
			}

			CancelDrag( true, false );

			// Temporarily save and reset _inAskExit
			bool prevInAskExit = _inAskExit;
			_inAskExit = true;

			AtomSystem.ExitApplication( _owner.MainWindow, true, false );

			_inAskExit = prevInAskExit;
		}

		public override void OnSysButtonDown( SysButton eBtn ) {
			if ( _owner.MainWindow.Focus != null )
				_owner.MainWindow.Focus.OnSysButtonDown( eBtn );
		}

		//---------------------------------------------------------------------
		// drag/drop stuff

		private bool MainWindow_MouseAction( MouseActionType type, Atom.Atom atom, MouseEventArgs atomArgs, MouseEventArgs origArgs )
		{
			// special case for canceling
			if ( type == MouseActionType.SelectCancel ) {
				CancelDrag( true, false );
				return true;
			}

			// if we are starting
			if ( _dragState == DragState.SelectStart ) {
				// if the space bar was released
				if ( type == MouseActionType.SelectUp ) {
					// The select key is up after picking the item, so the next press-and-release
					// chooses the target.
					_dragState = DragState.SelectTarget;

					_owner.ResetInputMethod( ScreenModelFlags.DragTarget );
				}

				return true;
			}

			// if we are targetting
			if ( _dragState == DragState.SelectTarget ) {
				// if the space bar was released
				if ( type == MouseActionType.SelectUp && atom != null && atom.IsTarget ) {
					// A drop is tried only on a target atom on key release; other actions while
					// targeting are swallowed.
					_owner.ResetInputMethod( InputMethod.DEFAULT_SCREENMODEL_FLAGS );

					// Disable dynamic insertion points; not wanted here.
					AtomOptionVisibility visible = AtomOptionVisibility.Never;

					// Dynamic insertion is turned off during the drop and then restored to its
					// earlier value, so the drop lands where the item was aimed.
					AtomOpen tmpSequence = atom as AtomOpen;
					if ( tmpSequence != null ) {
						visible = tmpSequence.DynamicInsert;
						tmpSequence.DynamicInsert = AtomOptionVisibility.Never;
					}

					bool succeeded = EndDrag( atom, atomArgs, origArgs.Location );

					// restore insertion point
					if ( tmpSequence != null )
						tmpSequence.DynamicInsert = visible;

					// When the drop is refused, input goes back to the drag-source model so the
					// user can pick again.
					if ( ! succeeded ) {
						_owner.ResetInputMethod( ScreenModelFlags.DragSource );
					}
				}

				return true;
			}

			// if we get a space key while the mouse is still down...change things over to drag mode
			if ( type == MouseActionType.SelectDown ) {
				if ( _dragState == DragState.None ) {
					// compute atom center location
					Point atomCenter = new Point();
					// A key drag anchors at the atom centre, e.g. a rectangle at (10,20) sized
					// 40x30 gives (30,35). A null atom keeps (0,0), but InitDrag then fails.
					if ( atom != null ) {
						Rectangle r = atom.ScreenRect;
						atomCenter.X = r.X + r.Width/2;
						atomCenter.Y = r.Y + r.Height/2;
					}

					// try to initialize the drag
					if ( ! InitDrag( atom, atomCenter ) )
						return false;

					// move into drag mode
					StartDrag( false );

					// starting state
					_dragBlinkState = true;
					_dragBlinkTimer.Start();

					_dragState = DragState.SelectStart;

					return true;
				}
			} else if ( type == MouseActionType.Down ) {
				// A mouse down only arms the drag; the drag starts once the pointer moves past the
				// threshold.
				return InitDrag( atom, origArgs.Location );
			} else if ( _dragState != DragState.MouseStart && _dragState != DragState.MouseDragging )
				return false;

			// handle movement
			if ( type == MouseActionType.Move ) {
				// if we are still waiting for the initial movement...
				if ( _dragState == DragState.MouseStart ) {
					// if the mouse has started moving
					if ( Math.Abs( origArgs.X - _dragStartPos.X ) > _dragMoveThreshold ||
						Math.Abs( origArgs.Y - _dragStartPos.Y ) > _dragMoveThreshold )
						StartDrag( true );
				}

				// if we are now doing a drag...
				if ( _dragState == DragState.MouseDragging &&
					_moveItem != null )
					UpdateMoveItem( origArgs.Location );
			} else if ( type == MouseActionType.Up )
				return EndDrag( atom, atomArgs, origArgs.Location );

			// While a mouse drag is armed or running, all other mouse actions are consumed.
			return true;
		}

		//---------------------------------------------------------------------
		// drag support functions

		// update the move item
		private bool UpdateMoveItem( Point p ) {
			if ( _moveItem == null )
				return false;

			// The move item may be re-parented only under an atom that is a target.
			return _moveItem.Move( p, false, delegate( Atom.Atom newParent ) {
				if ( !newParent.IsTarget )
					return false;

				return true;
			} );
		}

		// helper function to check if return value from event execution was a cancel
		private bool IsCancelReturnValue( object obj ) {
			if ( obj == null )
				return false;

			try {
				return !Convert.ToBoolean( obj );
			} catch {
				return false;
			}
		}

		private bool ToBoolean( object obj ) {
			if ( obj == null )
				return false;

			try {
				return Convert.ToBoolean( obj );
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Runs the dragged atom's script for the event, with the dragged atom as this object. With
		/// wait set it returns the script result; otherwise it queues the script and returns true.
		/// It returns null when no event is defined.
		/// </summary>
		private object FireDragAction( ScriptEventType eventType, Atom.Atom dragObject, Atom.Atom targetObject, bool wait ) {
			ScriptEvent e = dragObject.Events.GetValidEvent( eventType );
			if ( e == null )
				return null;

			EventObjectSetting[] objects = new EventObjectSetting[] {
				new EventObjectSetting( EventObjectType.ThisObject, dragObject ),
				new EventObjectSetting( EventObjectType.DragObject, dragObject ),
				new EventObjectSetting( EventObjectType.TargetObject, targetObject )
			};

			if ( wait )
				return _owner.MainWindow.EvaluateEvent( e, objects );

			_owner.MainWindow.ExecuteEvent( e, objects );
			return true;
		}

		/// <summary>
		/// Same as FireDragAction, but the script and this object are the target's.
		/// </summary>
		private object FireTargetAction( ScriptEventType eventType, Atom.Atom dragObject, Atom.Atom targetObject, bool wait ) {
			ScriptEvent e = targetObject.Events.GetValidEvent( eventType );
			if ( e == null )
				return null;

			EventObjectSetting[] objects = new EventObjectSetting[] {
				new EventObjectSetting( EventObjectType.ThisObject, targetObject ),
				new EventObjectSetting( EventObjectType.DragObject, dragObject ),
				new EventObjectSetting( EventObjectType.TargetObject, targetObject )
			};

			if ( wait )
				return _owner.MainWindow.EvaluateEvent( e, objects );

			_owner.MainWindow.ExecuteEvent( e, objects );
			return true;
		}

		// try to initialize a drag
		private bool InitDrag( Atom.Atom atom, Point dragOfs ) {
			// Don't allow dragging of the browser layout deck
			if ( atom == null || atom.DragType == MovableObjectType.None ||
				atom.MainWindow.ProjectContext.IsExecutingExclusive )
				return false;

			_dragState = DragState.MouseStart;
			_dragAtom = atom;
			_dragType = atom.DragType;
			_dragAtomPage = _dragAtom.PageOf();
			_dragStartPos = dragOfs;

			return true;
		}

		// prepare to start a drag
		private void StartDrag( bool fireEnterLeaveEvents ) {
			// Assumes the dragged atom has a parent. Start scripts get the parent as target only
			// when that parent is a target.
			bool inTarget = _dragAtom.Parent.IsTarget;
			FireDragAction( ScriptEventType.DragStart, _dragAtom, inTarget ? _dragAtom.Parent : null, false );
			if ( inTarget )
				FireTargetAction( ScriptEventType.TargetStart, _dragAtom, _dragAtom.Parent, false );

			// create the move item
			_moveItem = new UseModeMoveItem( this, _dragAtom, _dragStartPos, ( _dragAtom.DragType == MovableObjectType.Copy ), inTarget, fireEnterLeaveEvents );

			// start moving
			_dragState = DragState.MouseDragging;
		}

		// try to close off a drag
		private bool EndDrag( Atom.Atom atom, MouseEventArgs atomArgs, Point toPos ) {
			// if we get here wthout actually starting a drag, then call the underlying function
			if ( _dragState == DragState.MouseStart ) {
				// Press and release without movement is a plain click, so it goes to the atom as a
				// mouse down.
				CancelDrag( false, false );

				if ( atom != null )
					atom.OnMouseDown( atomArgs );

				return false;
			}

			_dragBlinkTimer.Stop();
			_dragBlinkState = false;

			// if a mouse drag, then we cannot drop to nowhere
			if ( _dragState == DragState.MouseDragging ) {
				if ( _moveItem.CurParent == null ) {
					CancelDrag( true, true );
					return true;
				}
			} else if ( _dragState == DragState.SelectTarget ) {
				// A key drop first animates the item to the release point; if the animation
				// cancelled the drag, the move item is gone, so nothing more is done.
				if ( !AnimateDrag( toPos ) )
					return true;
			}

			bool isCopy = _dragType == MovableObjectType.Copy;
			// A refused drop leaves the move item set, so a later cancel can still undo it.
			if ( !_moveItem.EndMove( isCopy, isCopy ) ) {
				_dragState = DragState.None;
				return false;
			}

			_dragState = DragState.None;

			// A copy always adds to its destination. A move fires add and remove only when the
			// parent changed, so dropping back in place fires neither.
			FireDragAction( ScriptEventType.DragDrop, _moveItem.Atom, _moveItem.CurParent, false );

			// handle the two different adds/removes
			if ( _moveItem.OrigParent != _moveItem.CurParent || isCopy )
				FireTargetAction( ScriptEventType.TargetAdd, _moveItem.Atom, _moveItem.CurParent, false );
			if ( _moveItem.OrigParent != _moveItem.CurParent && !isCopy )
				FireTargetAction( ScriptEventType.TargetRemove, _moveItem.Atom, _moveItem.OrigParent, false );

			return true;
		}

		// try to animate a drag
		private bool AnimateDrag( Point endPos ) {
			DragAnimator animator = new DragAnimator( this );
			animator.Animate( endPos );

			// determine if the move have succeeded
			if ( _moveItem == null )
				return false;

			return true;
		}

		// cancel a drag
		private void CancelDrag( bool cancelMove, bool runScript ) {
			if ( _dragState == DragState.SelectTarget )
				_owner.ResetInputMethod( InputMethod.DEFAULT_SCREENMODEL_FLAGS );

			_dragState = DragState.None;
			_dragBlinkTimer.Stop();
			_dragBlinkState = false;

			if ( _moveItem == null )
				return;

			if ( cancelMove )
				_moveItem.CancelMove( _dragAtom != null && _dragAtom.DragType == MovableObjectType.Copy );

			// handle script
			if ( runScript ) {
				Atom.Atom origParent = _moveItem.OrigParent;
				if ( !_moveItem.OrigParent.IsTarget )
					origParent = null;

				FireDragAction( ScriptEventType.DragCancel, _moveItem.Atom, origParent, false );

				if ( origParent != null )
					FireTargetAction( ScriptEventType.TargetCancel, _moveItem.Atom, origParent, false );
			}

			// Cleared last, because the script calls above still read the move item.
			_moveItem = null;
		}

		private void SavePage( Page page ) {
			// Saves only pages that are dirty or marked always-save; null pages are skipped.
			if ( page != null && ( page.IsDirty || page.AlwaysSave ) ) {
				page.Save();
			}
		}

		//---------------------------------------------------------------------
		// handle a move item

		// move item for this mode
		private class UseModeMoveItem : MoveItem
		{
			private UseMode _owner;
			private bool _fireEnterLeaveEvents;

			public UseModeMoveItem( UseMode owner, Atom.Atom atom, Point dragPos, bool isCopy, bool inEligibleParent,
                                    bool fireEnterLeaveEvents )
				: base( atom, dragPos, ApplicationMode.Use, isCopy, inEligibleParent, owner ) 
			{
				_owner = owner;
				_fireEnterLeaveEvents = fireEnterLeaveEvents;
			}

			protected override void EnterParent( AtomOpen newParent ) {
				if ( !_fireEnterLeaveEvents || newParent == null || !newParent.IsTarget )
					return;

				_owner.FireDragAction( ScriptEventType.DragEnter, _atom, newParent, false );
				_owner.FireTargetAction( ScriptEventType.TargetEnter, _atom, newParent, false );
			}

			protected override void LeaveParent( AtomOpen oldParent ) {
				if ( !_fireEnterLeaveEvents || oldParent == null || !oldParent.IsTarget )
					return;

				_owner.FireDragAction( ScriptEventType.DragLeave, _atom, oldParent, false );
				_owner.FireTargetAction( ScriptEventType.TargetLeave, _atom, oldParent, false );
			}
		}

		// drag animator
		private class DragAnimator : IAnimatable
		{
			private UseMode _owner;

			private Point _endPos;
			private Dragimator _animator;
			private bool _running;

			public DragAnimator( UseMode owner ) {
				_owner = owner;
			}

			public void Animate( Point endPos ) {
				_endPos = endPos;
				_running = true;

				// create an animation instance
				_animator = new Dragimator( this );
				// Loops only if the animation starts. Mouse messages are dropped so a click cannot
				// begin another drag during the loop; other messages are still dispatched so
				// painting keeps going.
				if ( _animator.AnimateTo( endPos, 1, AnimFlag.Linear | AnimFlag.Absolute ) ) {
					NativeMethods.MSG msg = new NativeMethods.MSG();
					int startTick = System.Environment.TickCount;

					while ( _running ) {
						if ( NativeMethods.PeekMessage( ref msg, 0, 0, 0, NativeMethods.PeekMessageOption.PM_REMOVE ) ) {
							// skip most mouse events after the up event
							if ( msg.message == NativeMethods.WM_MOUSEACTIVATE || msg.message == NativeMethods.WM_MOUSEMOVE ||
								msg.message == NativeMethods.WM_NCMOUSEMOVE || msg.message == NativeMethods.WM_LBUTTONDOWN ||
								msg.message == NativeMethods.WM_LBUTTONDBLCLK || msg.message == NativeMethods.WM_LBUTTONUP ||
								msg.message == NativeMethods.WM_SETCURSOR )
								continue;

							NativeMethods.TranslateMessage( ref msg );
							NativeMethods.DispatchMessage( ref msg );
						}

						System.Threading.Thread.Sleep( 1 );

						// don't allow animation to take over 3 seconds
						if ( ( System.Environment.TickCount - startTick ) >= 3000 ) {
							break;
						}
					}
				}
			}

			/// <summary>
			/// Each animated value moves the item, so the animation drives the drop path starting
			/// from the drag anchor.
			/// </summary>
			public Point AnimatableValue {
				get {
					return _owner._dragStartPos;
				}

				set {
					_owner.UpdateMoveItem( value );
				}
			}

			public Point AnimatableMinValue {
				get {
					return new Point();
				}
			}

			public Point AnimatableMaxValue {
				get {
					// The animation is clamped to the area from the origin to the owner's size.
					return new Point( _owner._owner.Size );
				}
			}

			public void AnimatableDone( AnimResult result, object tag ) {
				_running = false;
			}
		}

		//---------------------------------------------------------------------
		// types

		private enum DragState {
			None,			// no drag active
			MouseStart,		// a mouse down, waiting to see if we initiate a drag
			MouseDragging,	// dragging with the mouse
			SelectStart,	// pressed space while mouse was down, waiting to see if we initiate a drag
			SelectTarget,	// selecting a target for drag via space/nav keys
			/// <summary>
			/// Never assigned in this class.
			/// </summary>
			SelectAnim,
		};
	}
}
