/*
 * Two hosts answer the IMainWindowHost calls. NullMainWndHost forwards each call to an optional
 * Control and returns neutral values when there is none: zero handle, null, false, point (0,0),
 * the primary screen or the default cursor. BasicMainWndHost is itself the Form and forwards the
 * interface to its own inherited members. In both, the input-method, idle, page-edit, drag-drop,
 * transform and mouse hooks do nothing and their queries return false; BasicMainWndHost makes them
 * virtual so subclasses can replace them. DialogMode is stored as given, while the InputType and
 * Mode setters discard their value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

using PelteMex.Atom;

namespace PelteMex.AppManager
{
	public class NullMainWndHost : IMainWindowHost
	{
		/// <summary>
		/// May be null. Every member checks it before use, so a host built without a control still
		/// answers each call.
		/// </summary>
		Control					_control;
		MainWindowDialogRetrievalMode _dialogMode;
		#region Properties
		public Control				Control							{ get { return _control; } }
		public InputMethodType		InputType						{ get { return InputMethodType.Null; } set { } }
		public ApplicationMode		Mode							{ get { return ApplicationMode.Use; } set { } }
		public IntPtr				Handle							{ get { return _control != null ? _control.Handle : IntPtr.Zero; } }
		public Control.ControlCollection Controls					{ get { return _control != null ? _control.Controls : null; } }
		/// <summary>
		/// With no control, Capture reads false and setting it has no effect.
		/// </summary>
		public bool					Capture							{ get { return _control != null && _control.Capture; } set { if (_control != null) _control.Capture = value; } }
		public Cursor				Cursor							{ get { return _control != null ? _control.Cursor : Cursors.Default; } set { if (_control != null) _control.Cursor = value; } }
		public MainWindowDialogRetrievalMode	DialogMode				{ get { return _dialogMode; } set { _dialogMode = value; } }
		#endregion Properties

		#region Construction
		public NullMainWndHost(Control control)
		{
			_control = control;	// allow the control to be null
		}
		#endregion Construction

		#region IMainWindowHost Members
		public bool Focus											() { return _control != null && _control.Focus(); }
		public void Update											() { if (_control != null) _control.Update(); }
		public void BringToFront									() { if (_control != null) _control.BringToFront(); }
		public void Invalidate										() { if (_control != null) _control.Invalidate(); }
		public void Invalidate										(Rectangle rect) { if (_control != null) _control.Invalidate(rect); }
		public void Select											() { if (_control != null) _control.Select(); }
		/// <summary>
		/// With no control, both conversions give (0,0) whatever point is passed, not the point
		/// unchanged.
		/// </summary>
		public Point PointToClient									(Point p) { return _control != null ? _control.PointToClient(p) : new Point(0, 0); }
		public Point PointToScreen									(Point p) { return _control != null ? _control.PointToScreen(p) : new Point(0, 0); }
		/// <summary>
		/// Screen.FromControl picks the screen holding the largest part of the control; with no
		/// control, the primary screen stands in.
		/// </summary>
		public Screen MainScreen									() { return _control != null ? Screen.FromControl(_control) : Screen.PrimaryScreen; }

		/// <summary>
		/// With no control, the delegate is never queued and the caller gets null instead of an
		/// IAsyncResult to wait on.
		/// </summary>
		public IAsyncResult BeginInvoke								(Delegate method) { return _control != null ? _control.BeginInvoke(method) : null; }
		public void ResetInputMethod								() { }
		public void ReloadInputMethod								() { }
		public void SuspendInputMethod								() { }
		public void ResumeInputMethod								(bool rebuild) { }
		public bool OnIdle											() { return false; }
		public bool IsInputMethodSuspended							() { return false; }
		public void OnPrePageEdit									(Page page, string name) { }
		public void OnPostPageEdit									(Page page, string name) { }
		/// <summary>
		/// Same as Update here: it repaints areas already invalidated, synchronously.
		/// </summary>
		public void UpdateScreen									() { if (_control != null) _control.Update(); }
		public void OnChildTransformChanged							(Atom.Atom child, AtomTransformType type) { }
		public void CancelLastDragDrop								() { }
		public virtual void UpdateMousePosition						(MouseEventArgs e) { }
		#endregion IMainWindowHost Members
	}

	// Implement what operations this control can do
	public class BasicMainWndHost : Form, IMainWindowHost
	{
		MainWindowDialogRetrievalMode _dialogMode;
		/// <summary>
		/// Set only by a constructor, because the Mode setter ignores its value.
		/// </summary>
		ApplicationMode				_mode;

		#region Properties
		public Control				Control							{ get { return this; } }
		public virtual InputMethodType InputType					{ get { return InputMethodType.Null; } set { } }
		public virtual ApplicationMode	Mode						{ get { return _mode; } set { } }
		#endregion Properties

		public Screen MainScreen									() { return Screen.FromControl(this); }
		#region Construction
		public MainWindowDialogRetrievalMode	DialogMode			{ get { return _dialogMode; } set { _dialogMode = value; } }
		/// <summary>
		/// The parameterless form runs in Use mode, as NullMainWndHost always does.
		/// </summary>
		public BasicMainWndHost										() { _mode = ApplicationMode.Use; }
		public BasicMainWndHost										(ApplicationMode mode) { _mode = mode; }
		#endregion Construction

		#region IMainWindowHost Members
		public virtual void ResetInputMethod						() {}
		public virtual void ResetInputMethod						(ScreenModelFlags flags) {}
		public virtual void SuspendInputMethod						() {}
		public virtual void ResumeInputMethod						(bool rebuild) {}
		public virtual void ReloadInputMethod						() {}
		public virtual bool OnIdle									() { return false; }
		public virtual bool IsInputMethodSuspended					() { return false; }
		public virtual void OnPrePageEdit							(Page page, string name) {}
		public virtual void OnPostPageEdit							(Page page, string name) {}
		/// <summary>
		/// Form.Update paints the invalidated parts of the form at once.
		/// </summary>
		public virtual void UpdateScreen							() { Update(); }
		public virtual void CancelLastDragDrop						() { }
		public virtual void OnChildTransformChanged					(Atom.Atom child, AtomTransformType type) {}
		public virtual void UpdateMousePosition						(MouseEventArgs e) { }
		#endregion IMainWindowHost Members
		/// <summary>
		/// These explicit implementations forward to the members the Form inherits from Control.
		/// Calls through the interface and calls on the form therefore reach the same behaviour,
		/// and the inherited public members keep their own signatures.
		/// </summary>
		System.Windows.Forms.Control.ControlCollection IMainWindowHost.Controls { get { return Controls; } }
		bool IMainWindowHost.Capture								{ get { return Capture; } set { Capture = value; } }
		bool IMainWindowHost.Focus									() { return Focus(); }
		void IMainWindowHost.Update									() { Update(); }
		void IMainWindowHost.BringToFront							() { BringToFront(); }
		void IMainWindowHost.Invalidate								() { Invalidate(); }
		void IMainWindowHost.Invalidate								(Rectangle rect) { Invalidate(rect); }
		/// <summary>
		/// base.Select is Control.Select, which activates the form.
		/// </summary>
		void IMainWindowHost.Select									() { base.Select(); }
		Point IMainWindowHost.PointToClient							(Point p) { return PointToClient(p); }
		Point IMainWindowHost.PointToScreen							(Point p) { return PointToScreen(p); }
		IAsyncResult IMainWindowHost.BeginInvoke					(Delegate method) { return BeginInvoke(method); }
	}
}
