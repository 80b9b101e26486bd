namespace PelteMex.AppManager
{
	using System.Drawing;
	using System.Windows.Forms;

	using PelteMex.Atom;
	using PelteMex.Core;

	/// <summary>
	/// Handles the modify mode.
	/// </summary>
	public class ModifyMode : AppModeHandler
	{
		public ModifyMode(AppWindow owner, ApplicationMode type) : base(owner, type)
		{
		}

		/// <summary>
		/// A null selection is ignored; only an actual atom goes to the base handler.
		/// </summary>
		public override void OnSelect(OnSelectType type, Atom selected, int id, MouseEventArgs e)
		{
			if (selected != null)
			{
				base.OnSelect(type, selected, id, e);
			}
		}

		/// <summary>
		/// Two hit tests: a ModifySelectable atom that is not a top atom keeps normal mouse-up
		/// handling. Otherwise the Modifiable hit, which may be null, is opened for editing.
		/// </summary>
		public override void OnMouseUp(MouseEventArgs e)
		{
			// eventually forward to the target atom
			Atom hitAtom; 
			
			// SelectableChildren only
			hitAtom  = _targetAtom.HitTest(
				e.Location, 
				Capability.ModifySelectable | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, 
				PelteMex.Atom.HitTestContext.Unspecified);

			// A hit that is its own TopAtom falls through to the modify path.
			if ((hitAtom != null) && (hitAtom != hitAtom.TopAtom))
			{
				base.OnMouseUp(e);
				return;
			}

			// All children
			hitAtom  = _targetAtom.HitTest(
				e.Location, 
				Capability.Modifiable | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, 
				PelteMex.Atom.HitTestContext.Unspecified);

			ModifyAtom(hitAtom, e);
		}

		public override void OnMouseDown(MouseEventArgs e)
		{
			Atom hitAtom;
			hitAtom  = _targetAtom.HitTest(
				e.Location, 
				(Capability.ModifySelectable | PelteMex.Atom.Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden), 
				PelteMex.Atom.HitTestContext.Unspecified);

			// Mouse-down only reaches the base handler for selectable non-top atoms; other presses
			// are ignored so that the mouse-up can pick the atom to modify.
			if ((hitAtom != null) && (hitAtom != hitAtom.TopAtom))
			{
				base.OnMouseDown(e);
			}
		}

		public override void OnMouseMove(MouseEventArgs e)
		{
			Atom hitAtom;

			hitAtom  = _targetAtom.HitTest(
				e.Location, 
				Capability.ModifySelectable | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, 
				PelteMex.Atom.HitTestContext.Unspecified);

			if ((hitAtom != null) && (hitAtom  != hitAtom.TopAtom))
			{
				base.OnMouseMove(e);
				return;
			}

			// Update Cursor
			hitAtom  = _targetAtom.HitTest(
				e.Location, Capability.Modifiable | Capability.HitTestAllowDisabled | Capability.HitTestAllowHidden, 
				PelteMex.Atom.HitTestContext.Unspecified);
	
			// A hand cursor shows where a mouse-up would start a modify.
			if (hitAtom != null) 
 				CursorSet(Cursors.Hand);
 			else
 			    CursorSet(Cursors.Default);
		}

		public override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// ignore this message
		}

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// change back to use mode and dump any additional user data
				// entered.
				_owner.Mode = ApplicationMode.Use;
			}
		}

    	public override void OnSysButtonDown(SysButton eBtn)
    	{
			if (eBtn == SysButton.Help)
			{
				// cancel modify
				_owner.Mode = ApplicationMode.Use;
			}
		}

		/// <summary>
		/// Modifies the atom chosen by ShowEditWindow
		/// </summary>
		/// <param name="atomToModify">the atom chosen</param>
		/// <param name="e">the mouse event whose location, in window coordinates,
		/// chose the intended atom</param>
		public void ModifyAtom(Atom atomToModify, MouseEventArgs e)
		{
			// A null target does nothing and keeps modify mode on; any hit first switches back to
			// Use mode, even a system button.
			if (atomToModify != null)
			{
				// change back to use mode and dump any additional user data
				// entered.
				_owner.Mode = ApplicationMode.Use;

				//relax
				if (atomToModify.HasCapability(Capability.SystemButton))
					return;

				Page page = atomToModify.PageOf();
				MessageWindowState msgWindowStateBak = null;

				// hit-passion is defined in logic coordiantes
				Point pt = new Point(e.Location.X, e.Location.Y);
				atomToModify.ScreenToLocal(ref pt);
				// AtomToModify receives the point in the hit atom's local coordinates and may
				// return a different atom.
				atomToModify = atomToModify.AtomToModify(pt);
				
				// if modify a page we need to revert the changes made to all the other pages
				if (page != null)
				{
					_owner.OnPrePageEdit(page, "Modify");
					
					MessageWindow msgWindow = page.FindMessageWindow();
					if (msgWindow != null && msgWindow.GetsOrSetsState())
						msgWindowStateBak = msgWindow.GetState();
					
					// The UniqueId is saved because Restore or Revert can replace the atom
					// objects; the atom is then looked up again by this id, and the method returns
					// if it no longer exists.
					string uniqueId = atomToModify.UniqueId; // get current item backup it because it may get deference during revert

					// The page is reset through the current undo item if there is one; otherwise
					// page.Revert() is used.
					HistoryStackItem historyStackItem = _owner.UndoStack.CurrentItem;
					if (historyStackItem != null)
					{
						historyStackItem.Restore();
					} 
					else
					{
						page.Revert();
					}

					// get the atom we just modified referencing the backup unique ID string
					atomToModify = page.FindUniqueId(uniqueId);
					if (atomToModify == null)
						return;
				}
				// if the modify returns TRUE then the operation really
				// did something (like move something)
				if (atomToModify.Modify())
				{
					// OnPostPageEdit and the PageOpen event only run when Modify reports a change.
					// Page may be null at this point.
					_owner.OnPostPageEdit(page, "Modify");
					// let page handle PageOpen script event
					if (page != null)
						page.HandleEvent(
							ScriptEventType.PageOpen, 
							new EventObjectSetting[] { new EventObjectSetting(EventObjectType.ThisObject, page) }
						);							
				}
				
				// if we make any change to the page we should re-activate the page
				if (page != null)
					page.OnActivate(true);
				
				// since the length of the message may suddenly change we need to refire action
				if (msgWindowStateBak != null)
				{	
					// The message window is looked up again because the revert may have replaced
					// it; its saved state is then restored.
					MessageWindow msgWindow = page.FindMessageWindow();
					if (msgWindow != null && msgWindow.GetsOrSetsState())
						msgWindow.SetState(msgWindowStateBak);
					_owner.MainWindow.ResetPrediction();
				}						
			}
		}
	}
}
