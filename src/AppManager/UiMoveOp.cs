using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PelteMex.Atom;

namespace PelteMex.AppManager
{
	using Atom = PelteMex.Atom.Atom;

// move(s) / copy(ies) selected / clicked objects
	public class UiMoveOp : UiOp
	{
		/// <summary>
		/// This constant is not read anywhere in this class.
		/// </summary>
		protected const int							_minMoveDelta = 3;
		protected Point								_startPoint;
		protected List<MoveOpItem>					_items;
		
		// Used to keep track of the top left corner with regards to the grid-snap
		protected Point								_mouseOfs;
		protected bool								_isCopy;	// copy if true else move

		public UiMoveOp(DesignMode owner, Point p, List<DesignSelection> selections, bool isCopy) : base(owner)
		{
			_startPoint = p;
			_isCopy = isCopy;			

			_items = new List<MoveOpItem>();
			if (selections != null) {
				if (_owner.DesignMngr.GridSnap) {
					// Only the first selection sets the snap offset; the others keep their
					// positions relative to it.
					_mouseOfs = selections[0].Atom.ScreenRect.Location;
					int half = _owner.DesignMngr.GridSize / 2;
					// Rounds to the nearest grid line: with grid 10 and X 23, (23+5)/10*10 = 20,
					// giving an offset of -3.
					_mouseOfs.X = (_mouseOfs.X + half) / _owner.DesignMngr.GridSize * _owner.DesignMngr.GridSize - _mouseOfs.X;
					_mouseOfs.Y = (_mouseOfs.Y + half) / _owner.DesignMngr.GridSize * _owner.DesignMngr.GridSize - _mouseOfs.Y;
				}
				foreach (DesignSelection selection in selections) {
					if (selection.Atom.HasCapability(Capability.Movable)) {
						// call parent HitTest for both ParentIsEligible
                        _items.Add(new MoveOpItem(selection.Atom, (_owner).PageToScreen(_startPoint), _isCopy, true, _owner));
					}
				}
			}

			// hide selections while moving!!!!!!!
			_owner.SelectionsShow(false);
			_owner.SetCoordinateText(null);
		}
		
		public override string Name
		{
			get { return "Move"; }
		}

		public override void OnDraw(Graphics g)
		{
			ImageAttributes attr = null;
			if (_isCopy) {
				attr = GhostImageAttributes();
			}
			for (int i = 0; i < _items.Count; i++) {
				_items[i].Draw(g, attr);
			}
		}

		public override void OnChildTransformChanged(Atom child, AtomTransformType type)
		{
			for (int i = 0; i < _items.Count; i++) {
				_items[i].OnChildTransformChanged(child, type);
			}
		}

		public override OpResult OnMouseMove(MouseEventArgs e, ref Op newOp)
		{
			DoMove(e.Location);
			return OpResult.Continue;
		}

		public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
		{
			// A right-button drop keeps the op running until a menu choice or the menu closing
			// ends it.
			if (e.Button == MouseButtons.Right) {
				// post a context menu as we've set preventctxtmenu=true
				ContextMenuStrip menu = new ContextMenuStrip {
					Items = {
						{ "Move Here", null, OnMenuMove },
						{ "Copy Here", null, OnMenuCopy },
						{ "Cancel", null, OnMenuCancel }
					}
				};
				menu.Closed += menu_Closed;
				menu.Show(_owner.Owner, e.Location);
			} else {
				DoDone();
				// recompute to get cliprect, etc.
				_owner.MakeSelectionsDirty();
				return OpResult.DoneEdit;
			}
			return OpResult.Continue;
		}

		private void menu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// Closing the menu any way other than by clicking an item cancels the whole move.
			if (e.CloseReason != ToolStripDropDownCloseReason.ItemClicked) {
				Cancel(OpCancelReason.EscapePressed);
				_owner.HandleOpResult(OpResult.Cancel, null);
			}
		}

		void OnMenuMove(object sender, EventArgs e)
		{
			// The menu decides move versus copy, no matter which one started the drag.
			_isCopy = false; // the only difference
			DoDone();
			// recompute to get cliprect, etc.
			_owner.HandleOpResult(OpResult.DoneEdit, null);
		}

		void OnMenuCopy(object sender, EventArgs e)
		{
			DoDone();
			// recompute to get cliprect, etc.
			_owner.HandleOpResult(OpResult.DoneEdit, null);
		}

		void OnMenuCancel(object sender, EventArgs e)
		{
			Cancel(OpCancelReason.EscapePressed);
			_owner.HandleOpResult(OpResult.Cancel, null);
		}

		public override OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
		{
			if (e.KeyCode == Keys.Escape) {
				Cancel(OpCancelReason.EscapePressed);
				return OpResult.Cancel;
			}
			return OpResult.Continue;
		}

		public override void Cancel(OpCancelReason reason)
		{
			for (int i = 0; i < _items.Count; i++) {
				_items[i].CancelMove(_isCopy);
			}
			_owner.SelectionsShow(true);
			_owner.SetCoordinateText(null);
		}

		private void DoDone()
		{
			if (_isCopy) {
				// For a copy the selection is replaced by the new clones.
				_owner.SelectionsRemoveAll(true);
			}

			for (int i = 0; i < _items.Count; ++i) {
				MoveOpItem moveItem = _items[i];
				moveItem.EndMove(_isCopy, false);
				// An item left without a parent was cancelled, so it drops out of the selection.
				if (moveItem.Atom.Parent == null) {
					_owner.SelectionRemove(moveItem.Atom, false);
				} else if (_isCopy) {
					_owner.SelectionAdd(moveItem.Atom, true, false, false);
				}
			}
			if (_isCopy) {
				_owner.SelectionChangeNotify();
			} else {
				_owner.SelectionsUpdate(true);
			}
			_owner.SelectionsShow(true);
			_owner.SetCoordinateText(null);
		}

		private void DoMove(Point p)
		{
			if (_owner.DesignMngr.GridSnap) {
				Point startPoint;
				// Need to add the offset to the starting point so we don't snap exactly to the mouse pos
				startPoint = new Point(p.X - _startPoint.X, p.Y - _startPoint.Y);
				// Subtracts the remainder of the drag distance. Example: grid 10, start 100, mouse
				// 127 gives 127-7 = 120, then the offset is added.
				p.X -= startPoint.X % _owner.DesignMngr.GridSize;
				p.Y -= startPoint.Y % _owner.DesignMngr.GridSize;
				p.X += _mouseOfs.X;
				p.Y += _mouseOfs.Y;
			}

			List<Rectangle> rects = new List<Rectangle>(_items.Count);
			for (int i = 0; i < _items.Count; ++i)
			{
				MoveOpItem moveItem = _items[i];
				// note that converting from window to page seems to introduce a +1 error
				moveItem.Move(_owner.PageToScreen(p), i == 0, delegate(Atom atom)
						{ // only atoms of 'i' can reject all others...
							AtomOpen he = atom as AtomOpen;
							
							if (he!=null)
							{
								int count = 0;
								for (int ii = 0; ii < _items.Count; ++ii)
								{
									// dont let anything go into itself (note the i... dont overlap the first object)
									if (_isCopy && he == _items[ii].Atom)
									{ // in copy mode, the atom currently under consideration might need to move, and we allow it
										// because moving on top of yourself doesn't remove the original
										return false; // false means reject me
									}
									
									if( he.ScreenRect.Contains(_items[ii].TestPoint) && he.CanAddChild(_items[ii].Atom))
									{	// this restriction should go in control, and not here
										count++;
									}
									
									// A Fill container rejects the drop when more than one dragged
									// item would land in it.
									if (count > 1 && he.LayoutType == AtomLayoutType.Fill)
									{
										return false;
									}
								}
							}
							return true;
						});
				// The coordinate text shows every item's rect in page coordinates.
				rects.Add(_owner.ScreenToPage(moveItem.CurRect));
			}
			_owner.SetCoordinateTextDirect(rects);
		}
	}
}
