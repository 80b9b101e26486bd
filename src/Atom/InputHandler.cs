/*
 * Forms a chain of input handlers. Each mouse, key, drag, selection and transport-button event
 * goes forward to the next handler (the target) when one is set, while screen updates travel the
 * other way, back to the previous handler. SetTarget keeps the backward links consistent as
 * handlers are linked in. A subclass overrides only the events it wants, and calling the base
 * method keeps the chain moving.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using PelteMex.Core;
using System.Drawing;

namespace PelteMex.Atom
{
	/// <summary>
	/// Input handler. Default implementation passes all events directly
	/// on to the target Atom.
	/// </summary>
	public abstract class InputHandler : IInputHandler
	{
		#region IInputHandler Members
		/// <summary>
		/// Next handler in the chain. All input events are forwarded here, and none are passed on
		/// while it is null.
		/// </summary>
		protected IInputHandler _targetHandler;
		/// <summary>
		/// Handler that named this one as its target. Only OnScreenUpdate uses it.
		/// </summary>
		protected IInputHandler _prevHandler;
		protected Atom _targetAtom;
		public virtual void SetTarget(IInputHandler targetHandler, Atom targetAtom)
		{
			// Before switching targets, the old target's back link is pointed at this handler's
			// own previous handler, so the old target links back past this handler rather than to
			// it. Back links are set only when the target is an InputHandler, because only that
			// type has the field.
			InputHandler targetInputHandler;
			targetInputHandler = _targetHandler as InputHandler;
			if(targetInputHandler != null)
			{
				targetInputHandler._prevHandler = _prevHandler as InputHandler;
			}
			_targetHandler = targetHandler;
			targetInputHandler = _targetHandler as InputHandler;
			if(targetInputHandler != null)
			{
				// The new target now links back to this handler, which is where its OnScreenUpdate
				// calls will arrive.
				targetInputHandler._prevHandler = this;
			}
			_targetAtom = targetAtom;
		}

		public virtual void OnMouseDown(MouseEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnMouseDown(e);
		}

		public virtual void OnMouseMove(MouseEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnMouseMove(e);
		}

		public virtual void OnMouseUp(MouseEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnMouseUp(e);
		}

		public virtual void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnMouseDoubleClick(e);
		}

		public virtual void OnMouseWheel(MouseEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnMouseWheel(e);
		}

		public virtual void OnSelect(OnSelectType type, Atom selected, int id, MouseEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnSelect(type, selected, id, e);
		}

		public virtual void OnKeyDown(KeyEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnKeyDown(e);
		}

		public virtual void OnKeyUp(KeyEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnKeyUp(e);
		}

		public virtual void OnKeyPress(KeyPressEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnKeyPress(e);
		}

		public virtual void OnDragEnter(DragEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnDragEnter(e);
		}

		public virtual void OnDragOver(DragEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnDragOver(e);
		}

		public virtual void OnDragDrop(DragEventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnDragDrop(e);
		}

		public virtual void OnDragLeave(EventArgs e)
		{
			if (_targetHandler != null)
				_targetHandler.OnDragLeave(e);
		}

		/// <summary>
		/// Transport controls button down
		/// </summary>
		public virtual void OnSysButtonDown(SysButton eBtn)
		{
			if (_targetHandler != null)
				_targetHandler.OnSysButtonDown(eBtn);
		}

		/// <summary>
		/// Transport controls button up.
		/// </summary>
		public virtual void OnSysButtonUp(SysButton eBtn)
		{
			if (_targetHandler != null)
				_targetHandler.OnSysButtonUp(eBtn);
		}

		/// <summary>
		/// Runs opposite to the input events: it climbs toward the head of the chain and stops at
		/// the first handler that has no previous handler.
		/// </summary>
		public virtual void OnScreenUpdate(AtomDC dc, Rectangle rect)
		{
			if (_prevHandler != null)
				_prevHandler.OnScreenUpdate(dc, rect);
		}
		#endregion
	}
}
