using System;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;          // For the DashStyle enumeration.
using System.Windows.Forms;
using System.Diagnostics;

using PelteMex.Atom;
using PelteMex.AppManager;


namespace PelteMex.AppManager
{
	using Atom = PelteMex.Atom.Atom;

	public class ScanOrderOp : UiOp
	{
		//
		// CONSTRUCTORS
		//

		public ScanOrderOp (
			DesignMode owner,
			MainWindow mainWnd)
			: base (owner)
		{
			_defFont = SystemFonts.CaptionFont;
			// Existing selections are removed so that only this tool's frames and overlays are
			// drawn.
			_owner.SelectionsRemoveAll (true);
			_mainWnd = mainWnd;
			UpdateShiftState (false);

			//
			// Prompt
			// Make the scan order user friendly.  Set a mouse-says-where message.
			//  
			_owner.SetStatusText ("Click a group to set the scan order.  Right click for more options.", StatusTextType.StatusHelp);

			SetActiveGroup (mainWnd.TopPage);
		}

		//
		// PUBLIC PROPERTIES
		//

		public override string Name
		{
			get { return "Scan Order"; }
		}

		//
		// PUBLIC METHODS
		//

		public override void OnDraw (Graphics g)
		{
			//
			// Draw the hot group.
			//
			if (_hotGroup != null) { 
				_hotGroup.Draw (g);
				DrawOverlays (g, HotGroupAtom, false);
			}

			//
			// Draw the active group. 
			//
			if (_activeGroup != null) {
				_activeGroup.Draw (g);
				DrawOverlays (g, ActiveGroupAtom, true);
			}
		}


		public override void OnChildTransformChanged (
			Atom child, 
			AtomTransformType type)
		{
			//
			// Update selections to look like children changed.
			//
			if (_hotGroup != null)
				_hotGroup.Update (_mainWnd);
            
			if (_activeGroup != null)
				_activeGroup.Update (_mainWnd);
		}


		public override OpResult OnMouseMove (
			MouseEventArgs e, 
			ref Op newOp)
		{
			//
			// Get the hit-test point.
			//
			Point pt = _owner.PageToScreen (e.Location);

			//
			// Determine if we have a hit.
			//
			Atom hotAtom = OverlayHitTest (pt);

			// When the pointer is over a numbered overlay, the ghost frame is cleared so that only
			// the active group stays highlighted while renumbering.
			if (hotAtom != null)
			{
				//
				// Change cursor.
				//  - clear hot group
				//  - return
				//
				_owner.CursorSet (Cursors.Hand);
				if (_hotGroup != null) _hotGroup.Invalidate (_mainWnd);
				_hotGroup = null;
				return OpResult.Continue;
			}
			else
			{
				//
				// We did not have a hit on the overlay.
				// Attempt to hit a group.
				//
				_owner.CursorSet (Cursors.Default);

				//
				// Get the active and hot group Atoms.
				//
				Atom activeAtom = ActiveGroupAtom;
				Atom oldHotAtom = HotGroupAtom;

				//
				// Hit test for a new hot group.
				//
				hotAtom = _mainWnd.ScanGroupHitTest (pt);
				
				if (hotAtom == oldHotAtom)
				{
					//
					// Do nothing if the hot atom has not changed.
					//
					return OpResult.Continue;
				}
				else if (hotAtom == null || hotAtom == activeAtom)
				{
					//
					// If no hit:
					//  - unselect any old _hotGroup
					//  - clear _hotGroup
					//
					if (_hotGroup != null) _hotGroup.Invalidate (_mainWnd);
					_hotGroup = null;
				}
				else
				{
					//
					// Otherwise:
					//  - unselect old _hotGroup
					//  - make a new selection _hotGroup
					//  - select new _hotGroup
					//
					if (_hotGroup != null) _hotGroup.Invalidate (_mainWnd);
					_hotGroup = new DesignSelection (SelectionFrame.Style.Ghost, hotAtom);
					_hotGroup.Invalidate (_mainWnd);
				}
			}

			return OpResult.Continue;
		}


		public override OpResult OnMouseUp ( 
			MouseEventArgs e,
			ref Op newOp)
		{
			//
			// Get point for hit-test.
			//
			Point pt = _owner.PageToScreen(e.Location);

			if (e.Button == MouseButtons.Right)
			{
				//
				// Process a right click.
				//
				ObjectMenu (e);
				return OpResult.Continue;
			}

			//
			// Really, we have no where else to go, process the click.
			//
			Atom hotAtom = OverlayHitTest (pt);

			if (hotAtom != null)
			{
				//
				// We got a hit on an overlay...
				// bump the scan order and then update the graphics.
				//
				SetScanOrder (hotAtom);
				return OpResult.Continue;
			}
			else
			{
				//
				// We have no hit on an overlay, see if we have a hit
				// a group.
				//

				//
				// Get the active and hot group Atoms.
				//
				Atom activeAtom = ActiveGroupAtom;
				Atom hotAtomTest = HotGroupAtom;

				//
				// If:
				//  - no hit
				//  - same as the activeAtom
				//
				if (hotAtomTest == null || hotAtomTest == activeAtom)
				{
					//
					// Nothing to do.
					//
					return OpResult.Continue;
				}
				else
				{
					//
					// Otherwise:
					//  - setActive()
					//  - clear the hot group
					//
					SetActiveGroup (_hotGroup);
					_hotGroup = null;
				}
			}
			return OpResult.Continue;
		}


		public override OpResult OnKeyDown (
			KeyEventArgs e, 
			ref Op newOp)
		{
			if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return) 
			{
				Cancel (OpCancelReason.EscapePressed);				
				return OpResult.Done;
			}

			UpdateShiftState (true);

			return OpResult.Continue;
		}


		public override OpResult OnKeyUp (
			KeyEventArgs e, 
			ref Op newOp)
		{
			UpdateShiftState (true);

			return OpResult.Continue;
		}


		/// <summary>
		/// One undo point covers every change made while this tool was open, and it is recorded
		/// only if something was marked dirty.
		/// </summary>
		public override void Cancel (OpCancelReason reason)
		{
			if (_internalDirty)
				_owner.SetUndoPoint ("Scan Order", null);
			
			_owner.Invalidate (_mainWnd.ScreenRect);
        }

		//
		// PROTECTED METHODS
		//

		protected void DrawOverlays (Graphics g, AtomOpen atom, bool active)
		{
			//
			// Draw the verlays.
			//
			if (atom != null)
			{
				foreach (Atom childAtom in _scanableChildren)
				{
					//
					// Draw overlay.
					//
					if (childAtom.IsScannable())
						DrawOverlay (g, childAtom, active, atom.GroupScanType);
				}
			}
		}


		protected void DrawOverlay (
			Graphics g, 
			Atom atom, 
			bool active, 
			GroupScanType scanType)
		{
			//
			// Get rectangle and setup brushes.
			//
			if (atom == null) return;

			Rectangle rect = GetOverlayRect (atom);
			SolidBrush backBrush = null;
			SolidBrush foreBrush = null;
			string orderStr;

			// Numbers are shown only for a custom order. Other scan types show "?" because their
			// order is not taken from ScanOrder.
			if (scanType == GroupScanType.Custom)
				orderStr = atom.ScanOrder.ToString();
			else
				orderStr = "?";

			if (active)
			{
				//
				// Active group.
				//
				if (atom.IsScanGroup (ScreenModelFlags.Selectable))
					backBrush = new SolidBrush (Color.FromArgb (255, 200, 64, 64));
				else
					backBrush = new SolidBrush(SystemColors.ActiveCaption);
				
				foreBrush = new SolidBrush (SystemColors.ActiveCaptionText);
			}
			else
			{
				//
				// Inactive group.
				//
				if (atom.IsScanGroup (ScreenModelFlags.Selectable))
					backBrush = new SolidBrush (Color.FromArgb (255, 200, 128, 128));
				else
					backBrush = new SolidBrush (SystemColors.InactiveCaption);

				foreBrush = new SolidBrush (SystemColors.InactiveCaptionText);
			}

			//
			// Draw rect.
			//
			g.FillRectangle (backBrush, rect);
			g.DrawRectangle (Pens.White, rect);

			//
			// Draw string.
			//
			rect.Inflate (-3, -3);

			StringFormat format = new StringFormat ();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = StringTrimming.Character;

			g.DrawString (orderStr, _defFont, foreBrush, rect, format);

			//
			// Cleanup.
			//
			backBrush.Dispose ();
			foreBrush.Dispose ();
		}


		protected void SetActiveGroup (DesignSelection group)
		{
			if (group == null) return;

			SetActiveGroup (group.Atom as AtomOpen);
		}


		protected void SetActiveGroup (AtomOpen atom)
		{
			//
			// Update all the overlays
			//
			if (_scanableChildren == null) 
			{
				_scanableChildren = new List<Atom>();
			}
			else
			{
				_scanableChildren.Clear();
			}

			foreach (Atom childAtom in atom.Children)
			{
				//
				// Put atoms that can scan into the list.
				//
				if (childAtom.IsScannable())
				{
					_scanableChildren.Add (childAtom);
				}
			}
			// Each newly activated group starts numbering again at 1.
			_currentOrderIdx = 1;

			//
			// Make sure the old one gets redrawn.
			//
			if (_activeGroup != null)
				_activeGroup.Invalidate (_mainWnd);

			//
			// Set the new active and invalidate it.
			//
			if (atom == null)
			{
				_activeGroup = null;
				return;
			}

			// Unnumbered buttons get numbers before the selection is drawn, so every overlay shows
			// a value.
			RemoveEmpties ();

			_activeGroup = new DesignSelection (SelectionFrame.Style.Selection, atom);
			_activeGroup.Invalidate (_mainWnd);
		}


		/// <summary>
		/// Returns the scannable child of the active group whose overlay contains the point. Only
		/// the active group's overlays respond to clicks.
		/// </summary>
		protected Atom OverlayHitTest (Point pt)
		{
			//
			// Hit test the overlay buttons.
			//
			AtomOpen activeAtom = ActiveGroupAtom;

			if (activeAtom != null && activeAtom.HasChildren)
			{
				//
				// Hit test the overlay buttons.
				//
				foreach (Atom childAtom in activeAtom.Children)
				{
                    if (childAtom.IsScannable())
                    {
                        Rectangle rect = GetOverlayRect(childAtom);
								
                        if (rect.Contains(pt))
                        {
                            return childAtom;
                        }
                    }
                }
			}

			return null;
		}


		/// <summary>
		/// Plain subtraction. This is fine for the small positive scan numbers used here.
		/// </summary>
		protected int SortScanOrder (Atom item1, Atom item2)
		{
			return item1.ScanOrder - item2.ScanOrder;
		}


		/// <summary>
		/// Sorts by current order, then rewrites the orders as 1..n with no gaps or duplicates,
		/// keeping their relative order.
		/// </summary>
		protected void ConsolidateIndexes ()
		{
			//
			// First sort the array by scan order.
			//
			_scanableChildren.Sort (new Comparison<Atom> (SortScanOrder));

			//
			// Second consolidate the scan order.
			//
			int scanIdx = 1;
			foreach (Atom searchAtom in _scanableChildren)
			{
				//
				// Consolidate the ScanOrder.
				//
				searchAtom.ScanOrder = scanIdx;
				scanIdx += 1;
			}
		}


		/// <summary>
		/// Orders rows first by top edge, then by left edge. Differences are truncated to int, so
		/// two edges less than one unit apart compare as equal on that axis.
		/// </summary>
		protected int SortTLBR (Atom item1, Atom item2)
		{
			//
			// Get the points to sort.
			//
			float x1 = item1.BoundingBox.X;
			float y1 = item1.BoundingBox.Y;
			
			float x2 = item2.BoundingBox.X;
			float y2 = item2.BoundingBox.Y;

			//
			// If the top edges are different then sort it one way.
			//
			float dy = y1 - y2;

			if (dy != 0)
				return (int) dy;

			//
			// Really, just sort it so that we have the left items first.
			//
			return (int) (x1 - x2);
		}


		//
		// Purpose : Give the atoms without a scan order the next scan orders after
		//           the highest one, in top-left to bottom-right order.
		//
		protected void RemoveEmpties ()
		{
			//
			// Figure out the scan group size.
			//
			List<Atom> emptyBits = new List<Atom> ();
			int groupSize = 0;
		
			foreach (Atom childAtom in _scanableChildren)
			{
				if (childAtom.ScanOrder <= 0) emptyBits.Add (childAtom);
				if (childAtom.ScanOrder > groupSize) groupSize = childAtom.ScanOrder;
			}

			if (emptyBits.Count <= 0) return;
			// The first free number is one past the highest order present, or 1 when every button
			// is unnumbered.
			groupSize += 1;

			//
			// Sort empties into TL-BR order.
			//
			emptyBits.Sort (SortTLBR);

			//
			// Set the empty buttons scan order.
			//
			foreach (Atom emptyAtom in emptyBits)
			{
				emptyAtom.ScanOrder = groupSize;
				groupSize += 1;
			}
		}


		/// <summary>
		/// Renumbers the clicked button to _currentOrderIdx and shifts the buttons between its old
		/// and new number by one, so the numbers stay a permutation. For example, with orders 1..5
		/// and _currentOrderIdx 2, clicking the button showing 4 moves 2 and 3 up to 3 and 4, and
		/// the clicked button takes 2.
		/// </summary>
		protected void SetScanOrder (Atom atomToSet)
		{
			AtomOpen parent = atomToSet.Parent;
			if (parent == null) return;

			//
			// If the group's ScanType is not custom, set it to custom.
			//
			if (parent.GroupScanType != GroupScanType.Custom)
			{
				parent.GroupScanType = GroupScanType.Custom;
				_owner.Invalidate (parent.ScreenRect);
			}

			//
			// If the newScanIdx is greater then the _currentOrderIdx, go up the scan order.
			//
			int newScanIdx = atomToSet.ScanOrder;

			// Upward case: buttons numbered from _currentOrderIdx up to (but not including) the
			// clicked one's old number move up by one to fill the gap it leaves. Buttons with no
			// order (zero or below) are never shifted.
			if (newScanIdx > _currentOrderIdx)
			{
				foreach (Atom searchAtom in _scanableChildren)
				{
					//
					// Decide on things to modify..
					//
					int scanOrder = searchAtom.ScanOrder;

					if (scanOrder >= _currentOrderIdx && 
						scanOrder > 0 && 
						scanOrder < newScanIdx)
					{
						//
						// Go to the next scan value.
						//
						searchAtom.ScanOrder += 1;
						_owner.Invalidate (GetOverlayRect (searchAtom));
					}
				}
			}

			//
			// If the newScanIdx is less then the _currentOrderIdx, go down the scan order.
			//
			else
			{
				//
				// Go down a scan order.
				//
				foreach (Atom searchAtom in _scanableChildren)
				{
					//
					// Decide on things to modify..
					//
					int scanOrder = searchAtom.ScanOrder;

					if (scanOrder <= _currentOrderIdx && 
						scanOrder > 0 && 
						scanOrder > newScanIdx)
					{
						//
						// Go to the previous scan value.
						//
						searchAtom.ScanOrder -= 1;
						_owner.Invalidate (GetOverlayRect (searchAtom));
					}
				}
			}

			//
			// Get the scan order on.
			//
			atomToSet.ScanOrder = _currentOrderIdx;
			// _currentOrderIdx is the number the next clicked overlay will receive, so clicking
			// buttons in turn numbers them 1, 2, 3 and so on.
			_currentOrderIdx += 1;

			//
			// If we hit the count increment so wrap around.
			//
			if (_currentOrderIdx > _scanableChildren.Count)
			{
				_currentOrderIdx = 1;
			}

			//
			// Invalidate the button with the scan order overlay.
			//
			_owner.Invalidate (GetOverlayRect (atomToSet));
		    
			//
			// Make the atom dirty.
			//
			MakeDirty (atomToSet);
		}


		/// <summary>
		/// The overlay is a fixed 35 by 20 box at the top-left corner of the button's screen
		/// rectangle, regardless of the button's own size.
		/// </summary>
		protected Rectangle GetOverlayRect (Atom atom)
		{
			//
			// Get the bounding rectangle and fixup its size.
			//
			if (atom == null) 
				return Rectangle.Empty;

			Rectangle rect = atom.ScreenRect;

			rect.Width = _overlayWidth;
			rect.Height = _overlayHeigth;

			return rect;
		}


		protected void UpdateShiftState (bool doResize)
		{
			bool shiftState = ((Control.ModifierKeys & Keys.Shift) != 0);
			bool ctrlState = ((Control.ModifierKeys & Keys.Control) != 0);

			if (shiftState != _shiftState || ctrlState != _ctrlState)
			{
				_shiftState = shiftState;
				_ctrlState = ctrlState;
			}
		}


		/// <summary>
		/// When a group is under the pointer, the design tools go into a "Tools" submenu under the
		/// scan order items. Otherwise they fill the top-level menu.
		/// </summary>
		protected void ObjectMenu (MouseEventArgs e)
		{
			//
			// Construct the menu.
			//
			Point pt = _owner.PageToScreen (e.Location);
			ContextMenuStrip menu = new ContextMenuStrip();
			ToolStripDropDown toolsMenu = menu;

			//
			// Handle the scan groups.
			//
			Atom hotAtom = _mainWnd.ScanGroupHitTest (pt);

			if (hotAtom != null)
			{
				//
				// Set/Disable/Reset the scan group based on the flags.
				//
				if (hotAtom.GroupScanType == GroupScanType.Custom)
				{
					// The group atom travels in Tag so the handlers know which group was
					// right-clicked.
					menu.Items.Add ("Disable Scan Order", null, OnMenuDisableScanGroup).Tag = hotAtom;
					menu.Items.Add ("Reset Scan Order", null, OnMenuResetScanGroup).Tag = hotAtom;
				}
				else
				{
					menu.Items.Add ("Set Scan Order", null, OnMenuMakeScanGroup).Tag = hotAtom;
				}

				//
				// Make the tools submenu.
				//
				ToolStripMenuItem toolsItem = new ToolStripMenuItem ("Tools");
				menu.Items.Add (toolsItem);
				toolsMenu = toolsItem.DropDown;
			};
            
			//
			// Add the tools menu.
			//
			_owner.DesignToolsContextMenu(toolsMenu ) ;  

			//
			// Show the menu.
			//
			menu.Show (_owner.Owner, pt);
		}
		

		/// <summary>
		/// Gives every scannable child a fresh order 1..n in top-left to bottom-right order,
		/// discarding the custom numbering.
		/// </summary>
		protected void OnMenuResetScanGroup (object sender, System.EventArgs e)
		{
			//
			// Cast the tag to out group atom.
			//
			ToolStripItem item = sender as ToolStripItem;
			
			if (item == null)
				return;

			// Only an AtomOpen group can be reset, because its children are needed.
			AtomOpen hotAtom = item.Tag as AtomOpen;

			if (hotAtom == null)
				return;

			//
			// Go through the list of it's children.
			//	- removing any atoms that cannot scan
			//
			List<Atom> scanAtoms = new List<Atom> ();

			foreach (Atom child in hotAtom.Children)
			{
				if (child.IsScannable())
				{
					scanAtoms.Add (child);
				}
			}

			//
			// Sort the atoms.
			//
			scanAtoms.Sort (new Comparison<Atom> (SortTLBR));

			//
			// Assign each atom it's own scan order..
			//
			int scanOrder = 1;
			foreach (Atom scanAtom in scanAtoms)
			{
				scanAtom.ScanOrder = scanOrder;
				scanOrder += 1;
			}

			//
			// Invalidate the selections.
			//
			if (HotGroupAtom == hotAtom)
			{
				_hotGroup.Invalidate (_mainWnd);
			}
			else if (ActiveGroupAtom == hotAtom)
			{
				_activeGroup.Invalidate (_mainWnd);
			}			
			
			MakeDirty (hotAtom);

		}

		protected void OnMenuDisableScanGroup (object sender, System.EventArgs e)
		{
			//
			// Cast the tag to out group atom.
			//
			ToolStripItem item = sender as ToolStripItem;
			
			if (item == null)
				return;

			Atom hotAtom = item.Tag as Atom;

			if (hotAtom == null)
				return;

			// Switching to Default keeps the stored ScanOrder values, and the overlays then show
			// "?".
			hotAtom.GroupScanType = GroupScanType.Default;

			//
			// Invalidate the selections.
			//
			if (HotGroupAtom == hotAtom)
			{
				_hotGroup.Invalidate (_mainWnd);
			}
			else if (ActiveGroupAtom == hotAtom)
			{
				_activeGroup.Invalidate (_mainWnd);
			}			

			MakeDirty (hotAtom);
		}

		protected void OnMenuMakeScanGroup (object sender, System.EventArgs e)
		{
			//
			// Cast the tag to out group atom.
			//
			ToolStripItem item = sender as ToolStripItem;
			
			if (item == null)
				return;

			Atom hotAtom = item.Tag as Atom;

			if (hotAtom == null)
				return;

			hotAtom.GroupScanType = GroupScanType.Custom;

			//
			// Select the active/hot group atom.
			//
			if (HotGroupAtom == hotAtom)
			{
				SetActiveGroup (_hotGroup);
				_hotGroup = null;
			}
			else if (ActiveGroupAtom == hotAtom)
			{
				_activeGroup.Invalidate (_mainWnd);
			}
	
			MakeDirty (hotAtom);
	
		}

		/// <summary>
		/// Marks the atom for saving and records that the session needs an undo point on exit.
		/// </summary>
		protected void MakeDirty (Atom atom)
		{
			//
			// Make the atom dirty.
			//
			_owner.MakeDirty (atom);
			_internalDirty = true;
		}

		//
		// PROTECTED CONSTANTS
		//
		protected const int			_overlayWidth = 35;
		protected const int			_overlayHeigth = 20;

		//
		// PROTECTED FIELDS
		//

		// Cache default font instead of create
		// new one every time already exist one.
		protected Font				_defFont;
		//
		// MainWindow that this scan order is working on.
		//
		protected MainWindow		_mainWnd;

		//
		// Keyboard append states.
		//
		protected bool				_shiftState;
		protected bool				_ctrlState;

		// 
		// Edit members     
		//       
		protected DesignSelection	_hotGroup;
		protected DesignSelection	_activeGroup;
		/// <summary>
		/// Next order to assign, 1-based, in the range 1 to the number of scannable children.
		/// </summary>
		protected int				_currentOrderIdx = 1;
		protected bool				_internalDirty;

		protected List<Atom>		_scanableChildren;


		//
		// PROTECTED PROPERTIES
		//
		protected AtomOpen
			ActiveGroupAtom
		{
			get { return _activeGroup == null ? null : _activeGroup.Atom as AtomOpen; }
		}

		protected AtomOpen
			HotGroupAtom
		{
			get { return _hotGroup == null ? null : _hotGroup.Atom as AtomOpen; }
		}
	}
}
