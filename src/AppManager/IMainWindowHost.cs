/*
 * Defines what a main window must offer: a WinForms-style control surface (handle, focus, capture,
 * cursor, invalidation, coordinate mapping, BeginInvoke), control over the input method,
 * notifications about page edits and atom transforms, and screen updates. It also declares two
 * enums, one for the result of a window change and one for how dialogs are obtained.
 */
using System;
using System.Drawing;

using PelteMex.Atom;

namespace PelteMex.AppManager
{
	public enum MainWindowChangeResult
	{
		None			= 0,
		AtomDcCreated	= 1
	}

	/// <summary>
	/// Defer has the value 0, so a DialogMode field that is never set defaults to Defer.
	/// </summary>
	public enum MainWindowDialogRetrievalMode
	{
		Defer			= 0,
		Windows			= 1,
		System			= 2,
		Modeless		= 3,
		Child			= 4
	}

	public interface IMainWindowHost
	{
		System.Windows.Forms.Control	Control					{ get; }
		InputMethodType					InputType				{ get; set; }
		ApplicationMode					Mode					{ get; set; }
		IntPtr							Handle					{ get; }
		System.Windows.Forms.Control.ControlCollection
										Controls				{ get; }
		bool							Capture					{ get; set; }
		System.Windows.Forms.Cursor		Cursor					{ get; set; }
		MainWindowDialogRetrievalMode	DialogMode				{ get; set; }

		bool							Focus();
		void							Update();
		void							BringToFront();
		void							Invalidate();
		void							Invalidate(Rectangle rect);
		void							Select();
		Point							PointToClient(Point p);
		Point							PointToScreen(Point p);
		System.Windows.Forms.Screen		MainScreen();
		IAsyncResult					BeginInvoke(Delegate method);

		bool							OnIdle();
		void							ReloadInputMethod();
		void							ResetInputMethod();
		/// <summary>
		/// Suspend and resume form a pair, IsInputMethodSuspended reports the current state, and
		/// the caller passes a rebuild flag when resuming.
		/// </summary>
		void							SuspendInputMethod();
		void							ResumeInputMethod(bool rebuild);
		bool							IsInputMethodSuspended();

		void							OnPrePageEdit(Page page, string name);
		void							OnPostPageEdit(Page page, string name);
		void							UpdateScreen();
		void							OnChildTransformChanged(Atom.Atom child, AtomTransformType type);
		void							CancelLastDragDrop();
		void							UpdateMousePosition(System.Windows.Forms.MouseEventArgs e);
	}
}
