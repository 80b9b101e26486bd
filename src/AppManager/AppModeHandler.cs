/*
 * Base class for the per-mode input handlers of an application window. Each handler keeps its
 * owning window and mode, and receives lifecycle, page, popup, drawing and menu callbacks as empty
 * virtuals that subclasses override. It reaches back to the window through small helpers for the
 * cursor, focus and invalidation. AppWindow builds one handler per mode and calls Load once. On
 * every mode change it calls OnStop on the outgoing handler and OnStart on the incoming one, and
 * it calls Save at shutdown.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.WinControls;
namespace PelteMex.AppManager
{
	public class AppModeHandler : InputHandler
	{
		protected AppWindow _owner;
		protected ApplicationMode _modeType;

		/// <summary>
		/// Private, so every handler is built with an owner window and a mode.
		/// </summary>
		private AppModeHandler()
		{
		}
		public AppWindow Owner { get { return _owner; } }
		public ApplicationMode ModeType { get { return _modeType; } }

		public AppModeHandler(AppWindow owner, ApplicationMode type)
		{
			_owner = owner;
			_modeType = type;
		}

		public virtual void Load() { }
		public virtual void Save() { }

		public virtual void OnStart(ApplicationMode prevMode) { }
		public virtual void OnStop(ApplicationMode newMode) { }

		public virtual void OnLostFocus() { }

		public virtual void OnPrePageChanged(Page curPage, bool isEdit) { }
		public virtual void OnPostPageChanged(Page newPage, bool isEdit) { }
		public virtual void OnPopupChanged(Page popup, bool opened) { }
		public virtual void OnPropertyChange(object[] changedObjects, PropertyUndoType undoType) { }

		/// <summary>
		/// Called when mode handler is active and a request to switch modes has been made
		/// </summary>
		/// <param name="newMode">Requested new mode</param>
		/// <returns>Whether the mode handler allows the mode switch</returns>
		public virtual bool OnModeSwitch(ApplicationMode newMode)
		{
			// Returning false makes AppWindow's Mode setter abandon the switch before OnStop runs.
			return true;
		}

		public virtual void OnChildTransformChanged(Atom.Atom child, AtomTransformType type) { }

		public virtual void PreDraw(Graphics g) { }
		public virtual void PostDraw(Graphics g) { }

		public virtual void OnContextMenu(ToolStripDropDown menu) { }

		protected internal void CursorSet(Cursor cursor)
		{
			_owner.MainWindow.Cursor = cursor;
		}
		protected internal new void Focus()
		{
			_owner.Focus();
		}
		protected internal void Invalidate(Rectangle rect)
		{
			_owner.Invalidate(rect);
		}
	}
}
