using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using PelteMex.Atom;

namespace PelteMex.AppManager
{
	using Atom = PelteMex.Atom.Atom;

		#region
		#region UiEditInPlaceOp
		/// <summary>
		/// Design mode operation which, basically, passes all UI messages
		/// to an atom's EditInPlace method.
		/// </summary>
		/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp"]/*'/>
		public class UiEditInPlaceOp : UiSelectionOp
		{
			protected Atom _atom;
			protected Atom _editor;
			public bool DidEdit = false;

			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp.Editor"]/*'/>
			public Atom Editor { get { return _editor; } }

			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp.Atom"]/*'/>
			public Atom Atom { get { return _atom; } }

			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp.AbortImmediately"]/*'/>
			public bool AbortImmediately { get { return _editor == null || !_editor.EditInPlacePersists(); } }
			
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp.ctor"]/*'/>
			public UiEditInPlaceOp(DesignMode owner, Atom atom, 
				Point p, bool dynamic) : base(owner, dynamic)
			{
				_atom = atom;
				if (_atom != null)
				{
					// use global coords to make sure we get the same values
					// even if the atom's been moved in design mode.
					Point atomP = owner.PageToScreen(p);
					_atom.ScreenToLocal(ref atomP);								
					// The editor can be null; the op then selects the atom itself and hands events
					// to the base selection op.
					_editor = _atom.EditInPlace(EditInPlaceCmd.Start, atomP);

					if (_editor != null)
					{	_owner.SelectionAdd(_editor, false, true);	}
					else{	_owner.SelectionAdd(_atom, false, true);	}
				}
			}

			/// <summary>
			/// System buttons go to the editor only, and the op always continues.
			/// </summary>
			public override OpResult OnSysButtonDown(SysButton eBtn, ref Op newOp)
			{
				if (_editor != null)
					_editor.OnSysButtonDown(eBtn);

				return OpResult.Continue;
			}


			public override string Name
			{
				get { return "Edit in Place"; }
			}

			/// <summary>
			/// Send the editor a mouse down event
			/// </summary>
			/// <param name="e">The mouse arguments</param>
			/// <param name="newOp">The op to be started after mouse, if any</param>
			/// <returns>OpResult</returns>
			public override OpResult OnMouseDown(MouseEventArgs e, ref Op newOp)
			{
				if (PointInEditor(e.Location))
				{
					_editor.OnMouseDown(this.EditorMouseArg(e));
					// After the editor takes the click, it is reselected only if it is already the
					// sole selection.
					if (_owner.SelectionList.Count==1&&_owner.SelectionList[0].Atom==_editor)
						_owner.SelectionAdd(_editor, false, true);
				}
				else if (_editor != null)
				{
					Point pt = GetEditorLocalPoint(e.Location);
					// A click outside the editor's client area ends the edit and passes the click
					// on as an ordinary selection click; a plain Continue becomes DoneEdit because
					// this op is finished.
					if (!_editor.EditInPlaceClientContains(pt.X, pt.Y))
					{
						//Make sure we still reference something
						if (_curAtom==_editor)
							_curAtom=_atom;
						EndEdit();
						OpResult rt=base.OnMouseDown(e, ref newOp);
						if (rt==OpResult.Continue)
							return OpResult.DoneEdit;
						else
							return rt;
					}
				}
				else
					return base.OnMouseDown(e, ref newOp);

				// A click that is not in the editor but is still inside its client area is
				// swallowed so that editing goes on.
				return OpResult.Continue;
			}

			/// <summary>
			/// Send the editor a mouse move event
			/// </summary>
			/// <param name="e">The mouse arguments</param>
			/// <param name="newOp">The op to be started after mouse, if any</param>
			/// <returns>OpResult</returns>
			public override OpResult OnMouseMove(MouseEventArgs e, ref Op newOp)
			{
				if (!PointInEditor(e.Location))
					return base.OnMouseMove(e, ref newOp);
				
				_editor.OnMouseMove(this.EditorMouseArg(e));
				return OpResult.Continue;
			}

			/// <summary>
			/// Send the editor a mouse up event
			/// </summary>
			/// <param name="e">The mouse arguments</param>
			/// <param name="newOp">The op to be started after mouse, if any</param>
			/// <returns>OpResult</returns>
			public override OpResult OnMouseUp(MouseEventArgs e, ref Op newOp)
			{
				// A release outside the editor ends the edit and is passed to the base mouse-down
				// handler, not mouse-up, so it acts as a new selection click.
				if (!PointInEditor(e.Location))
				{
					EndEdit();
					OpResult rt=base.OnMouseDown(e, ref newOp);
					if (rt==OpResult.Continue)
						return OpResult.DoneEdit;
					else
						return rt;
				}
				_editor.OnMouseUp(this.EditorMouseArg(e));
				return OpResult.Continue;
			}

			/// <summary>
			/// Send the editor a mouse double click event
			/// </summary>
			/// <param name="e">The mouse arguments</param>
			/// <param name="newOp">The op to be started after mouse, if any</param>
			/// <returns>OpResult</returns>
			public override OpResult OnMouseDoubleClick(MouseEventArgs e, ref Op newOp)
			{


				if (!PointInEditor(e.Location))
					return base.OnMouseDoubleClick(e, ref newOp);

				_editor.OnMouseDoubleClick(EditorMouseArg(e));

				return OpResult.Continue;
			}
			
			/// <summary>
			/// Send the editor a key press event
			/// </summary>
			/// <param name="e">The key press arguments</param>
			/// <param name="newOp">The op to be started, if any</param>
			/// <returns>OpResult</returns>
			public override OpResult OnKeyPress(KeyPressEventArgs e, ref Op newOp)
			{
				if (_editor == null)
					return base.OnKeyPress (e, ref newOp);

				_editor.OnKeyPress(e);
				// Only key presses set DidEdit; key down and key up alone never mark the atom as
				// changed or create an undo point.
				DidEdit = true;
				return OpResult.Continue;
			}

			/// <summary>
			/// Send the editor a key down event
			/// </summary>
			/// <param name="e">The key arguments</param>
			/// <param name="newOp">The op to be started after key, if any</param>
			/// <returns>OpResult</returns>
			public override OpResult OnKeyDown(KeyEventArgs e, ref Op newOp)
			{
				if (_editor == null)
					return base.OnKeyDown (e, ref newOp);

				// The cancel test runs before the complete test, so a key that matches both
				// cancels.
				if (_editor.KeyCancelsEditInPlace(e))
				{
					Cancel(OpCancelReason.EscapePressed);
					return OpResult.DoneEdit;
				}
				else if (_editor.KeyCompletesEditInPlace(e))
				{
					EndEdit();
					return OpResult.DoneEdit;
				}
				_editor.OnKeyDown(e);
				return OpResult.Continue;
			}

			/// <summary>
			/// Send the editor a key up event
			/// </summary>
			/// <param name="e">The key event arguments</param>
			/// <param name="newOp">The op to handle the key event</param>
			/// <returns>OpResult</returns>
			public override OpResult OnKeyUp(KeyEventArgs e, ref Op newOp)
			{
				if (_editor == null)
					return base.OnKeyUp (e, ref newOp);

				_editor.OnKeyUp(e);
				return OpResult.Continue;
			}

			public override void Cancel(OpCancelReason reason)
			{
				// Done records an undo point only when a key press reached the editor, then
				// finishes the edit rather than cancelling it.
				if (reason==OpCancelReason.Done)
				{
					if (DidEdit)
						_owner.SetUndoPoint(Name, _atom);
					EndEdit();
					return;
				}
				else if (reason == OpCancelReason.EscapePressed)
				{
					// Escape drops any edits, so a later Done cannot record an undo point for
					// them.
					DidEdit = false;
				}
				if (_atom!=null)
				{
					_atom.EditInPlace(EditInPlaceCmd.Cancel,new Point(0,0));
					// After a page change the atom is not reselected.
					if ((_editor!=null) && (reason != OpCancelReason.PageChanged))
					{
						_owner.SelectionAdd(_atom, false, true);
					}
					_editor=null;
					_atom=null;
				}

				// The reason goes on to the base op only on the paths that do not return early
				// above.
				base.Cancel (reason);
			}


			/// Finish editing the atom in place.
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp.EndEdit"]/*'/>
			public void EndEdit()
			{	
				if (_atom != null)
				{
					_atom.EditInPlace(EditInPlaceCmd.Finish,new Point(0,0));
					// The atom is marked dirty only when DidEdit is set.
					if (DidEdit)
						_owner.MakeDirty(_atom);

					if (_atom!=null)
						_owner.SelectionAdd(_atom, false, true);

					// Clearing the references makes a second call do nothing.
					_editor=null;
					_atom=null;
					_curAtom=null;
				}
			}


			/// <summary>
			/// Return a new mouse event at the block editor's local coordinates
			/// </summary>
			/// <param name="e">Mouse arguments</param>
			/// <returns>requested mouse event</returns>
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp.EditorMouseArg"]/*'/>
			protected MouseEventArgs EditorMouseArg(MouseEventArgs e)
			{
				Point screenP=GetEditorLocalPoint(e.Location);
				return new MouseEventArgs(e.Button, e.Clicks, screenP.X, screenP.Y, e.Delta); 
			}

			/// <summary>
			/// Determine whether the editor's mouse capture is on or the given
			/// point is in the editor.
			/// </summary>
			/// <param name="p">Requested local point</param>
			/// <returns>True if editor has captures or has point</returns>
			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp.PointInEditor"]/*'/>
			protected bool PointInEditor(Point p)
			{
				if (_editor==null)
					return false;
				// While the editor holds mouse capture, every point counts as inside it, so a drag
				// that leaves the editor still reaches it.
				if (_editor.MouseCapture)
					return true;
				bool inClient=false;
				Cursor c=Cursors.IBeam;
				Point screenP=GetEditorLocalPoint(p);				
				// The I-beam cursor is a default that ClientCursor can replace, and the cursor is
				// set only when the point lies in the client area.
				_editor.ClientCursor(screenP, true, ref c, ref inClient);
				if (inClient)
					_owner.CursorSet(c);
				return inClient;
			}

			/// <include file='DesignMode.doc.xml' path='//Design[@name="UiEditInPlaceOp.GetEditorLocalPoint"]/*'/>
			protected Point GetEditorLocalPoint(Point p) 
			{ 
				// With no editor the point is returned as it came, still in page coordinates.
				if (_editor == null)
					return p;
				Point pt = _owner.PageToScreen(p);
				if (_editor != null)
					_editor.ScreenToLocal(ref pt);
				return pt;
			}
		}
		#endregion
		#endregion
}
