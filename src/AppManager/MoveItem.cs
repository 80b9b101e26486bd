using System;
using System.Drawing;
using System.Drawing.Imaging;
using PelteMex.Atom;
using PelteMex.AtlasCore.AppManager.Ops;

namespace PelteMex.AppManager
{
	using Atom = PelteMex.Atom.Atom;

	/*
	* MoveItem.cs  Represents a single atom being used in the move.
	*
	* Abstracts the hit-testing and placeholder functionality from the move op
	* Raw pointer handling is not done here
	*/

	/// <summary> Represents an atom that is being moved or copied </summary>
	public class MoveItem
	{
		protected Atom					_atom;
		protected AtomOpen				_origParent;
		protected bool					_origParentLocked = false;	//< if parent layout was initially enabled (before any placeholder) we lock it, and remember to set it back
		protected AtomInsertPos			_origPos;
		protected Rectangle				_origRect;
		protected AtomOpen				_curParent;
		protected bool					_curParentAllowPlaceholder;
		protected Rectangle				_curRect;					//< current rectangle
		protected Point					_dragOffset;				//< offset to drag point
		protected Point					_testPoint;
		protected Bitmap				_dragImage	= null;
		protected ApplicationMode		_mode;		//< the cached application mode
		protected PlaceholderAtom		_placeholder = null;		//< this is only created if we need to draw the placeholder rectangle or do value arbitration on insertion points
		protected AtomInsertPos			_curPlaceholderPos;
		protected AppModeHandler		_modeHandler;

		public Atom						Atom				{ get { return _atom; } }
		public AtomOpen					OrigParent			{ get { return _origParent; } set { _origParent = value; } }
		public AtomOpen					CurParent			{ get { return _curParent; } }
		public Rectangle				CurRect				{ get { return _curRect; } }
		public Point					TestPoint			{ get { return _testPoint; } }
		private bool					_removeParent;
		/// <summary></summary>
		/// <param name="isCopy">// true means doing a copy</param>
		/// <param name="inEligibleParent">// true if in an acceptable parent container</param>
		public MoveItem(Atom atom, Point dragPos, ApplicationMode mode, bool isCopy, bool inEligibleParent, AppModeHandler modeHandler)
		{
			_atom = atom;
			_mode = mode;
			_modeHandler = modeHandler;
			_testPoint = Point.Empty;
			_origParent = atom.Parent;

			// With no parent the default insert position is kept, so a cancelled move has nowhere
			// to reinsert the atom.
			_origPos = _origParent != null ? _origParent.GetInsertPos(atom) : new AtomInsertPos();
			
			// rect is in screen rect
			_curRect = atom.ScreenRect;
			// The current rect is in screen coordinates, but the original rect is the bounding
			// box, which CancelMove restores as the size.
			_origRect = atom.BoundingBox;
			
			// when the mouse is outside of a valid parent, don't even try to do reparenting or anything
			// we used to let this case go through, and just highlighted the old parents border
			// in an attempt to make it possible to drop it back in its original location.
			// But this goes against our principle of always doing a "no-op" for "bad" drags
			// so in the name of consistency we just say forget it
			_curParent = inEligibleParent ? _origParent : null;
            
			Page pg;
			pg = atom.PageOf();
			if( pg == null) {
				pg = atom.MainWindow.TopPage;
			}
			
			// Falls back to a scale of 1,1 when neither the atom's page nor the top page exists,
			// so the drag bitmap still renders.
			PointF scale = new PointF(pg != null ? pg.Scale.X : 1, pg != null ? pg.Scale.Y : 1);

			// Example: a drag at (120, 80) on an item whose rect starts at (100, 50) gives an
			// offset of (20, 30), kept for the whole drag.
			_dragOffset = new Point(dragPos.X - _curRect.X, dragPos.Y - _curRect.Y);
			
			DesignMode modeDesign = _modeHandler as DesignMode;

			if (modeDesign != null) {
				// Label text selection is switched off only while the drag bitmap is captured,
				// then switched back on.
				modeDesign.SetLabelTextSelection(false);
			}

			_dragImage = atom.CreateBitmap(true, scale);

			if (modeDesign != null) {
				modeDesign.SetLabelTextSelection(true);
			}

			_curParentAllowPlaceholder = DoPlaceholder(_origParent);
			// Auto-layout parents that get no placeholder have layout turned off, so the remaining
			// children don't reflow while the item is away.
			if (!_curParentAllowPlaceholder && DoSuspendLayout(_origParent)) {
				_origParent.LayoutEnabled = false;
				_origParentLocked = true;
			}
			if (_curParentAllowPlaceholder) {
				SetPlaceholder(_origParent, _origPos);
			} 
			else {
				// Without a placeholder the insert position is still tracked here, because EndMove
				// reads it.
				_curPlaceholderPos = _origPos;
			}
			_removeParent = false;
			if (!isCopy) {
				// A move detaches the atom from its parent on the first Move call, not here, so a
				// click with no drag leaves the tree unchanged.
				_removeParent = true;
			}
		}

		#pragma warning disable 0109
		public virtual void Draw(Graphics g, ImageAttributes attr)
		#pragma warning restore 0109
		{
			if (_dragImage != null) {
				g.DrawImage(_dragImage, _curRect, 0, 0, _curRect.Width, _curRect.Height, GraphicsUnit.Pixel, attr);
			}
		}

		public void Invalidate()
		{
			if (_atom != null) {
				_atom.MainWindow.Invalidate(_curRect);
			}
		}

		/// <summary> Compute where the parent will be when moved </summary>
		/// <param name="p">Point</param>
		/// <param name="pointIsCenter">whether p is the drag point or the drag center</param>
		/// <returns>the parent it hit, for use after the drag for addition.</returns>
		public Atom HitTestForMoveParent(Point p, bool pointIsCenter)
		{
			// The point is converted back to the item's top left corner using the offset from the
			// grab point.
			int x = p.X - _dragOffset.X;
			int y = p.Y - _dragOffset.Y;
			Rectangle testRect = _curRect;
			testRect.X = x;
			testRect.Y = y;

			// The rect is clamped to the current page before comparing, so dragging past the edge
			// counts as staying put.
			Atom.ValidateBoundingBox(ref testRect, _atom.MainWindow.CurrentPage.ScreenRect);
			x = testRect.X;
			y = testRect.Y;

			if (_curRect.X == x && _curRect.Y == y) {
				// A null result here means "unchanged", not "no parent".
				return null; //we're still in the previous spot
			}

			// testpoint is our center
			if (pointIsCenter) {
				_testPoint = p;

			} 
			else {
				// The hit test uses the center of the item's clamped rect, not the cursor, unless
				// the caller passes the center itself.
				_testPoint = new Point(x + _curRect.Width / 2, y + _curRect.Height / 2);
			}
			// we always need to call this regradless of the before, because our hittest window could have changed
			return HitTestForParent(_atom.MainWindow, _testPoint, _atom, null) as AtomOpen;
		}

		/// <summary> Compute where the parent will be when moved </summary>
		/// <param name="p">Point</param>
		/// <param name="pointIsCenter">whether p is the drag point or the drag center</param>
		public bool Move(Point p, bool pointIsCenter, Atom.AtomCallbackDelegate eligibleParent)
		{
			//this if is only run the first time
			if (_removeParent) {
				_atom.Parent = null;
				_removeParent = false;
			}
			int x = p.X - _dragOffset.X;
			int y = p.Y - _dragOffset.Y;

			Rectangle testRect = _curRect;
			testRect.X = x;
			testRect.Y = y;
			// Same clamping as in the hit test, with an extra 0 argument.
			Atom.ValidateBoundingBox(ref testRect, _atom.MainWindow.CurrentPage.ScreenRect, 0);

			x = testRect.X;
			y = testRect.Y;

			if (_curRect.X == x && _curRect.Y == y) {
				return false; //we're still in the previous spot
			}

			// testpoint is our center
			if (pointIsCenter) {
				_testPoint = p;

			} 
			else {
				_testPoint = new Point(x + _curRect.Width / 2, y + _curRect.Height / 2);
			}

			// we always need to call this regradless of the before, because our hittest window could have changed
			AtomOpen newParent = HitTestForParent(_atom.MainWindow, _testPoint, _atom, eligibleParent) as AtomOpen;

			// Invalidates the old rect before it changes, then the new rect at the end, so no
			// stale image stays on screen.
			Invalidate(); //because in some rare cases you get a no-op, BUT you also need to clean up the previous dragged point (e.g., index '5' type messes)
						
			_curRect.X = x;
			_curRect.Y = y;
			
			if (newParent != _curParent) {
				LeaveParent(_curParent);

				if (_curParentAllowPlaceholder) {
					// The placeholder is pulled out of the old parent before the new parent is
					// evaluated.
					SetPlaceholder(null, new AtomInsertPos());
				}
				_curParent = newParent;
				_curParentAllowPlaceholder = DoPlaceholder(_curParent);
				EnterParent(_curParent);
			}

			// update placeholder
			AtomInsertPos insertPos = newParent != null ? newParent.GetInsertPos(_curRect) : new AtomInsertPos();

			if (_curParentAllowPlaceholder) {
				SetPlaceholder(_curParent, insertPos);
			} 
			else {
				_curPlaceholderPos = insertPos;
			}
			Invalidate();
			return true;
		}

		/// <summary> End the move op, adding the new parent.
		/// <param name="isCopy">// true means doing a copy</param> </summary>
		public bool EndMove(bool isCopy, bool isDynamic)
		{
			AtomInsertPos insertPos = _curPlaceholderPos;

			// Grid parents report a negative X for a spot outside any cell, and that cancels the
			// drop.
			if (_curParent == null || (_curParent != null && _curParent.LayoutType == AtomLayoutType.Grid && insertPos.X < 0)) {
				CancelMove(isCopy);
				return false;
			}
			
			// If the current parent is the original parent and this is edit mode,
			// we need to ensure our position in the Z-Index doesn't change
			// unless the layout is auto-arrange.  In auto-arrange layouts, we don't care
			// about the Z-Index.
			// Need to clear the placeholder first so that we don't have extra items
			// in the atom container that get considered when computing layout.
			if (_curParent == _origParent && _modeHandler.ModeType == ApplicationMode.Design && !_curParent.IsAutoArrange()) {
				// Z is restored to the original before Clear runs; the placeholder has to be gone
				// before layout is recomputed on insert.
				insertPos.Z = _origPos.Z;
			}
			Clear();
			
			Atom newAtom = null;

			if (isCopy) {
				newAtom = (Atom)_atom.Clone();			

				if(_mode == ApplicationMode.Design) {
					// Only design mode renames the clone, so a copy doesn't reuse the original's
					// name.
					newAtom.ValidateName();
				}

				if (isDynamic) {
					newAtom.RemoveCapabilities(Capability.Saveable);
					newAtom.AddCapabilities(Capability.Dynamic);
					newAtom.DragType = MovableObjectType.Move;
				}	
			} 
			else {
				newAtom = _atom;
			}

			// removing the item from its old spot only needs to be done once per parenting.
			// in n * m it's possible for m to be zero at any given instant because the parents mouse isn't over any layout area
			if (!isCopy && _curParent == _origParent && _curParent.Children.Contains(newAtom)) {
				// A move within the same parent removes the atom first, so InsertAtPos doesn't
				// leave a duplicate.
				_curParent.RemoveChild(newAtom);
			}

			//if we're moving a symbol to a button, we need to handle some special case insert stuff
			Button newParentButton = _curParent as Button;
			// Symbols dropped on Single or Group buttons need a placement choice; None cancels.
			// Any other result skips the insert but still finishes the move.
			if (_mode != ApplicationMode.Use && newParentButton != null && newAtom.GetType() == typeof(SmartSym)) {
				if (newParentButton.ButtonType == ButtonType.Standard || newParentButton.ButtonType == ButtonType.Group) {
					ButtonSymbolPlacementOp buttonPlacementOp = new ButtonSymbolPlacementOp(newParentButton, (SmartSym)newAtom, _origParent);
					ButtonPlacementOpResult dialogResult = buttonPlacementOp.ExecuteOp();
					if (dialogResult == ButtonPlacementOpResult.Replace) {
						if (_curParent.InsertAtPos(newAtom, insertPos, _origParent) == false) {
							CancelMove(isCopy);
							return false;
						}
					}
					else if (dialogResult == ButtonPlacementOpResult.Canceled) {
						CancelMove(isCopy);
						return false;
					}
					else if (dialogResult == ButtonPlacementOpResult.AddTo) {
						if (_curParent.InsertAtPos(newAtom, insertPos, _origParent) == false) {
							CancelMove(isCopy);
							return false;
						}
					}
				}
				else {
					if (_curParent.InsertAtPos(newAtom, insertPos, _origParent) == false) {
						CancelMove(isCopy);
						return false;
					}
				}
			} 
			else {
				if (_curParent.InsertAtPos(newAtom, insertPos, _origParent) == false) {
					CancelMove(isCopy);
					return false;
				}
			}
			// invalidate the parent -- not only to show the new thing, but to hide our placeholder
			_curParent.Invalidate();

			_atom = newAtom;
			
			if (_origParent != null) {
				if (_origParentLocked && _origParentLocked) {
					// Turns layout back on only if the constructor locked it.
					_origParent.LayoutEnabled = true;
				}
				_origParent.Invalidate();
			}
			newAtom.AfterMove();
			// AfterResize runs only when the parent's layout changed the atom's size.
			if( newAtom.BoundingBox.Size != _origRect.Size) {
				newAtom.AfterResize();
			}

			return true;
		}

		public void CancelMove(bool isCopy)
		{
			Clear();
			// The rect returns to the original bounding box; a copy leaves the source untouched,
			// so there is nothing to reinsert.
			_curRect = _origRect;

			if (isCopy) return;

			// we don't add back into the old container if its a copy! We only add back in if its a real move!
			if (_origParent != null) {
				Rectangle boundingBox = _atom.BoundingBox;
				if (_origRect.Width != boundingBox.Width || _origRect.Height != boundingBox.Height) {
					boundingBox.Width = _origRect.Width;
					boundingBox.Height = _origRect.Height;
					// Restores the original size in case a layout parent resized the atom during
					// the drag.
					_atom.BoundingBox = boundingBox;
				}
				if (_atom.Parent != null && _atom.Parent != _origParent) {
					_atom.Parent.Invalidate();
				}
				// The atom goes back at its original position, including its Z order.
				_origParent.InsertAtPos(_atom, _origPos, _origParent);

				if (_origParentLocked && _origParentLocked) {
					_origParent.LayoutEnabled = true;
				}
				_origParent.Invalidate();
			}
		}

		protected virtual void Clear()
		{
			// Removing the placeholder is a no-op when none was ever created.
			SetPlaceholder(null, new AtomInsertPos());
			Invalidate();
		}

		/// <summary> a subclass may do some drawing stuff </summary>
		protected virtual void EnterParent(AtomOpen newParent)
		{
		}

		/// <summary> a subclass may do some drawing stuff </summary>
		protected virtual void LeaveParent(AtomOpen oldParent)
		{
		}

		protected Atom HitTestForParent(Atom parent, Point point, Atom dragAtom, Atom.AtomCallbackDelegate eligibleParent)
		{
			if (parent == null) {
				return null;
			}
			// Only design mode filters hit targets by the ParentIsEligible capability.
			return UiOp.HitTestForParent(parent, point, _mode == ApplicationMode.Design ? Capability.AcceptChildren : 0, dragAtom, eligibleParent);
		}

		private bool DoSuspendLayout(AtomOpen parent)
		{
			if (parent != null) {
				// we can get away with putting the laying in an 1-? too.
				// however, adding placeholders in those types of modes causes problems currently
				// in Control, so we will not do this at the moment
				if (parent.LayoutType == AtomLayoutType.AutoCenter || parent.LayoutType == AtomLayoutType.AutoCircular ||	parent.LayoutType == AtomLayoutType.AutoGrid) {
					return true;
				}
			}
			return false;
		}

		private bool DoPlaceholder(AtomOpen parent)
		{
			if (parent == null) {
				return false;
			}
			if (!parent.IsAutoArrange()) {
				return false;
			}
			// A placeholder is used only for auto-arrange parents whose DynamicInsert option is
			// visible.
			if (parent.IsOptionVisible(parent.DynamicInsert)) {
				return true;
			}
			return false;
		}
		
		private void SetPlaceholder(AtomOpen parent, AtomInsertPos pos)
		{
			if (parent == null && _placeholder == null) {
				return;
			}
			
			if (_placeholder == null) {
				// The placeholder is created lazily, on the first call with a parent.
				_placeholder = new PlaceholderAtom(_atom.MainWindow);
			}

			if (parent == _placeholder.Parent) {
				// An X of 100000 from the same parent never overwrites a real position already
				// shown, which prevents flicker.
				if (pos == _curPlaceholderPos || (pos.X == 100000 && _curPlaceholderPos.X != 100000)) {
					return;
				}
			} else {
				// When the placeholder changes parent, it takes the dragged atom's size.
				_placeholder.BoundingBox = _atom.BoundingBox;
			}

			if (parent == null) {
				if (_placeholder.Parent != null) {
					_placeholder.Parent.Invalidate();
				}
				_placeholder.Parent = null;
			} else {
				// Layout is disabled around the reinsert so removing and re-adding the placeholder
				// triggers only one layout pass.
				parent.LayoutEnabled = false;
	
				if (parent == _placeholder.Parent) {
					// Detaching from the same parent first stops InsertAtPos from adding the
					// placeholder twice.
					_placeholder.Parent = null;
				}

				parent.InsertAtPos(_placeholder, pos, _origParent);
				parent.LayoutEnabled = true;
				parent.Invalidate();
			}
			_curPlaceholderPos = pos;
		}
	}
}
