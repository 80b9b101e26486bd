using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.Atom;

namespace PelteMex.Atlas
{
	/// <summary>The action script editor, and the script console that the app manager reports to as its debugger.</summary>
	public partial class Atlas
	{
		private Dialogs.ScriptConsole _scriptConsole;
		private Timer _idleTimer = new Timer() { Interval = 1 };

		partial void InitScripting()
		{
			_scriptConsole = new Dialogs.ScriptConsole(_appMngr);
			_appMngr.SetDebugger(_scriptConsole);
			_toolsMenu.DropDownItems.Add("Script &Console", null, delegate { _scriptConsole.Show(this); _scriptConsole.Activate(); });

			// The program's own loop drives the open project's window as Page.ShowDialog's modal loop
			// does: at each tick, a millisecond apart as that loop sleeps, whatever it answers, OnIdle runs
			// the queued scripts and steps the access method and the animations.
			_idleTimer.Tick += delegate { if (CurrentWindow != null) CurrentWindow.OnIdle(); };
			_idleTimer.Start();
		}

		partial void ShowScriptEditor(List<IScriptEventOwner> eventOwnerList, ScriptEvent editEvent, bool isDifScripts, ref bool edited)
		{
			using (Dialogs.ScriptEditor dlg = new Dialogs.ScriptEditor(_appMngr, eventOwnerList, editEvent, isDifScripts))
				edited = dlg.ShowDialog(this) == DialogResult.OK;
		}
	}
}
