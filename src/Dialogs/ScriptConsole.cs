/*
 * Runs a script debugger window that the script engine asks, before each AST node runs, whether
 * that context may go on. Buttons and keys set one shared action field, and ShouldExecute reads
 * and advances it. Break pauses the next context that reaches a node. The step actions release the
 * paused context until a depth or line condition is met, then turn back into Break. Go runs
 * freely, except for an optional run-to-line target. SwitchToContext records where the pause
 * happened and refreshes the code view and the visible tab. Engine callbacks that reach their end
 * refresh the buttons, tabs and status text, so the UI follows the state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AseAtom;
using PelteMex.AseCore.Base;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.DesignerCore.Properties;
using Resources = PelteMex.DesignerCore.Properties.Resources;
using PelteMex.WinControls;
using ProjectSys;
using System.ComponentModel.Design.Serialization;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Debugger window that the script engine queries before each node runs. Returning false from
	/// ShouldExecute holds that context on its current node, and true lets it go on.
	/// </summary>
	public class ScriptConsole : Form, IAseDebugger
	{
		// Constants
		private enum DebugAction
		{
			/// <summary>
			/// The next eligible context to reach a node is paused. ShouldExecute then calls
			/// SwitchToContext, which changes the action to Waiting.
			/// </summary>
			Break,
			/// <summary>
			/// Set only by SwitchToContext. The paused context is refused every node until a button
			/// changes the action.
			/// </summary>
			Waiting,
			Go,
			/// <summary>
			/// The three step actions are chosen only from Waiting, and they turn back into Break
			/// once their stopping rule is met.
			/// </summary>
			StepOver,
			StepInto,
			StepOut
		}

		// Fields
		private AppMngr _appMngr = null;
		/// <summary>
		/// The paused context, or the one whose last answer other contexts copy. Null means nothing
		/// is paused.
		/// </summary>
		private AseContext _dbgContext = null;
		/// <summary>
		/// The last answer ShouldExecute gave _dbgContext. Other contexts get this same value while
		/// _dbgContext is set.
		/// </summary>
		private bool _dbgContextWasAllowedToRun = false;
		private DebugAction _dbgAction = DebugAction.Go;
		/// <summary>
		/// Line and call depth where the pause happened. Step rules compare against them, and -1
		/// means no position is recorded.
		/// </summary>
		private int _dbgLineNumber = -1;
		private int _dbgCallDepth = -1;

		/// <summary>
		/// Run-to-line target, taken from the pause position when Run to Line is pressed. Null and
		/// -1 mean no target.
		/// </summary>
		private AseContext _runToContext = null;
		private int _runToLineNumber=-1;
		private int _runToCallDepth=-1;
		/// <summary>
		/// True while the target line is the line that was paused on, so that line can run once
		/// before the target is watched.
		/// </summary>
		private bool _allowRunToLineToExecute = false;

		/// <summary>
		/// Hash of the status text last written to the label. It starts at 0.
		/// </summary>
		private int _statusTextHashCode = 0;

		private DebugCodeWinHost _codeWinHost;

		/// <summary>
		/// Script text now loaded in the editor, compared so the editor is reloaded only on a
		/// change.
		/// </summary>
		private string _scriptText;

		/// <summary>
		/// This object whose watermark is shown. It is compared to decide when to rebuild the
		/// bitmap.
		/// </summary>
		private object _thisObject;

		public ScriptConsole(AppMngr appMngr)
		{
			InitializeComponent();
			debugToolStrip.ClickThrough = true;
			outputToolStrip.ClickThrough = true;
			toolStrip1.ClickThrough = true;

			_appMngr = appMngr;

			// The code view is built in code from the app manager's CodeGen and fills panel1,
			// which the designer leaves empty.
			_codeWinHost = new DebugCodeWinHost(_appMngr.CodeGen);
			_codeWinHost.BorderStyle = BorderStyle.Fixed3D;
			_codeWinHost.Dock = DockStyle.Fill;
			panel1.Controls.Add(_codeWinHost);

			// The button's check state mirrors the text box, which the designer creates with word
			// wrap off.
			toggleWordWrapButton.Checked = _outputText.WordWrap;

			// No ProjectContext is set yet, so this first refresh disables everything except Pause
			// Next.
			EnableDisableTabContents();
			EnableDisableDebuggerButtons();
			UpdateStatusText();
		}

		/// <summary>
		/// Set from outside. While it is null or not running, the step buttons and the variables
		/// and contexts grids stay disabled.
		/// </summary>
		public  MpsContext ProjectContext {get; set;}

		/// <summary>
		/// Pause the running project from outside the window. The buttons are refreshed first
		/// because breakButton.Enabled is the test for "running and not already paused".
		/// </summary>
		public void BreakScriptExecution()
		{
			//only break if the debugger is up...
			if (ProjectContext == null || !ProjectContext.IsRunning)
				return;

			EnableDisableDebuggerButtons();
			if (!breakButton.Enabled)
				return;

			// The window is shown first because ShouldExecute lets every node run while the window
			// is hidden.
			if (!Visible)
				Show();
			// PerformClick does nothing on a disabled button, and it runs the same path as a user
			// click.
			breakButton.PerformClick();
		}

		public void DebugPrint(string str)
		{
			// Output goes to the window only while it is visible. The trace always gets it.
			if (Visible)
				_outputText.AppendText(str + Environment.NewLine);
			Trace.WriteLine("DbPrint: " + str);
		}

		/// <summary>
		/// Called for each node about to run. Returns false to keep the context paused on
		/// currentNode. While one context is paused, other contexts get the same answer that
		/// context last got, so all of them stop together.
		/// </summary>
		public bool ShouldExecute(AseContext context, AstNode currentNode)
		{
			// Never break in the debugger context...
			if (context is MpsContext.MpsDebuggerContext)
				return true;

			// If the debugger isn't up just let code run...
			if (!Visible)
				return true;

			// Let them run...
			if (currentNode==null)
				return true;

			// Contexts with no description are never paused and do not change any debugger state.
			if (context!=null && context.Description==null)
				return true;

			// Contexts other than the paused one take the branches below Go, where they copy the
			// paused context's last answer.
			bool ret=true;
			bool sameContext=(context==_dbgContext);

            //note: this is lame. actions can be set as highlighted evens but the Highlighted suffix is not appended
            //to the event name...
            if (context != null && toolStripButtonIgnoreHighlight.Checked && context.Description != null && context.Description.EndsWith(".Highlighted"))
                return true;

			// The first eligible context to arrive here becomes the paused one, whichever it is.
			// The action becomes Waiting, so its next calls take the sameContext branch.
			if (_dbgAction == DebugAction.Break)
			{
				SwitchToContext(context);
				ret=false;
				this.Activate();
			}
			else if (_dbgAction == DebugAction.Go)
			{
				// This is the run-to-line stop. It fires only in the context, call depth and line
				// chosen when the run began. It is skipped while _allowRunToLineToExecute is set,
				// so the paused line can run before the target is watched again.
				if (context == _runToContext && context.CurrentNode!=null && context.CurrentNode.LineNumber==_runToLineNumber && context.CallDepth==_runToCallDepth && !_allowRunToLineToExecute)
				{
					SwitchToContext(context);
					// The target is cleared so the run-to stop fires only once.
					_runToContext=null;
					_runToCallDepth=-1;
					_runToLineNumber=-1;
					ret=false;
				}
				else
				{
					// No stop here, so the paused state and the inspection views are cleared.
					// Otherwise they would keep showing a context that is running again.
					_dbgLineNumber=-1;
					_dbgCallDepth=-1;
					_dbgContext=null;
					ret=true;
					contextsGridView.ClearContexts();
					evaluatorGridView.UpdateExpressions(null, null);
					variablesGridView.ClearVariables();
					_codeWinHost.CodeWin.IsCurrentLineMarkerOn=false;
					_codeWinHost.Enabled=false;
                    _codeWinHost.Invalidate();
                }
				// If we are in the run to context, and we hit the run-to-line
				// again, allow it to execute so we step past it then.
				if (context==_runToContext && context.CallDepth == _runToCallDepth && context.CurrentNode!=null && context.CurrentNode.LineNumber!=_runToLineNumber)
					_allowRunToLineToExecute=false;
			}
			else if (sameContext)
			{
				// A node counts as the same line only if its context, call depth and line number
				// all match where the pause happened. Several nodes on one line therefore run
				// without stopping again.
				bool sameLine=context==_dbgContext && context.CallDepth==_dbgCallDepth && currentNode.LineNumber==_dbgLineNumber;
				// Reached only for the paused context while it is waiting or stepping.
				switch (_dbgAction)
				{
					// Held on the same node until a button changes the action.
					case DebugAction.Waiting:
						ret=false;
						break;
					case DebugAction.StepOver:
						// In this case we are paused on the current line; step over it,
						// but then break on the next line.
						if (!sameLine && context.CallDepth <= _dbgCallDepth)
						{
							ret=false;
							_dbgAction = DebugAction.Break;
						}
						break;
					case DebugAction.StepInto:
						// In this case we are paused on the current line; step into it,
						// but then break on the next line.
						if (context.CallDepth>_dbgCallDepth || !sameLine)
						{
							ret=false;
							_dbgAction=DebugAction.Break;
						}
						break;
					case DebugAction.StepOut:
						// In this case we are paused on the current line; if it's the same
						// line we are paused at, then just step over it, which will cause
						// us to return back out, then break on the next line.  If it's a
						// different line, then we are paused on the completion of a script,
						// so we should return, then continue to execute normally.
						if (_dbgCallDepth == 0)
						{
							ret = false;
							_dbgAction = DebugAction.StepOver;
						}
						else if (context.CallDepth < _dbgCallDepth)
						{
							ret = false;
							_dbgAction = DebugAction.Break;
						}
						break;
				}
				// Remembered so that other contexts can be held or released to match this one.
				_dbgContextWasAllowedToRun=ret;
			}
			else if (_dbgContext!=null)
				ret=_dbgContextWasAllowedToRun;
			else
				ret=true;

			// These refreshes run on every node that is not filtered out above, so they must stay
			// cheap.
			EnableDisableDebuggerButtons();
			EnableDisableTabContents();
			UpdateStatusText();
			return ret;
		}

		public void NotifyContextChanged(DebuggerContextChangeType changeType, AseContext context)
		{
			if (changeType==DebuggerContextChangeType.Added)
			{
				// With Pause Next checked, a new context is paused before it runs any node, and
				// the window is brought up.
				if (breakNewTaskButton.Checked)
				{
                    //what makes a context a highlighted context is not just the event name having .Highlighted suffix
                    //but also the option being there...
                    if ((toolStripButtonIgnoreHighlight.Checked == false || context.Description == null || context.Description.EndsWith(".Highlighted") == false))
                    {
                        SwitchToContext(context);
                        if (Visible == false)
                        {
                            Visible = true;
                            this.Activate();
                        }
                    }
				}
			}
			else if (changeType==DebuggerContextChangeType.Removed)
			{
				// If we are paused and our context has been removed, resume execution.
				if (context==_dbgContext)
				{
					// The paused context is gone, so the debugger goes back to Go. With
					// _dbgContext null, other contexts no longer copy a stale answer.
					_dbgContext=null;
					_dbgLineNumber=-1;
					_dbgCallDepth=-1;
					_dbgAction=DebugAction.Go;
					contextsGridView.ClearContexts();
					evaluatorGridView.UpdateExpressions(null, null);
					variablesGridView.ClearVariables();
					_codeWinHost.CodeWin.IsCurrentLineMarkerOn=false;
					_codeWinHost.Enabled=false;
					_scriptText=null;
					_codeWinHost.CodeWin.SetEditCode("");
					_codeWinHost.Invalidate();
				}
			}

			EnableDisableDebuggerButtons();
			EnableDisableTabContents();
			UpdateStatusText();
		}

		/// <summary>
		/// Makes context the paused one: records its line and depth as the reference for later step
		/// checks, sets Waiting, and refreshes the code view. It also refreshes only the inspection
		/// tab currently shown.
		/// </summary>
		public void SwitchToContext(AseContext context)
		{
			// Pause execution of the current context
			_dbgContext=context;
			// A context with no current node records line -1, so no line in the code view is
			// marked.
			_dbgLineNumber=(context.CurrentNode==null)?-1:context.CurrentNode.LineNumber;
			_dbgCallDepth=context.CallDepth;
			_dbgAction=DebugAction.Waiting;
			// A new pause starts with every other context held.
			_dbgContextWasAllowedToRun=false;

				// Update display
				AtomContext atomContext=_dbgContext as AtomContext;
				object thisObj=null;
				if (atomContext!=null)
					thisObj=atomContext.ThisObject;
				// The watermark bitmap is rebuilt only when the script's this object changes,
				// which avoids redrawing it at every pause.
				if (thisObj!=_thisObject)
				{
					_thisObject=thisObj;
					AtomRef atomRef=_thisObject as AtomRef;
					// Only AtomRef this objects get a watermark.
					if (atomRef==null)
						_codeWinHost.CodeWin.Watermark = null;
					else
					{
						try
						{
							// If the 75 by 75 bitmap cannot be created, the view shows no
							// watermark rather than failing the pause.
							_codeWinHost.CodeWin.Watermark = atomRef._atom.CreateBitmap(75, 75);
						}
						catch
						{
							_codeWinHost.CodeWin.Watermark = null;
						}
					}
				}

			_codeWinHost.Enabled=true;
			_codeWinHost.CodeWin.IsCurrentLineMarkerOn=true;
			// GetSourceScript can return null when the node has no enclosing script block. That
			// null is then loaded as the editor text.
			DisplayScriptLine(GetSourceScript(_dbgContext.CurrentNode), _dbgLineNumber);
			_codeWinHost.Invalidate();

			// Only the visible tab is refreshed. inspectionTabControl_Selected fills the other
			// tabs when they are chosen.
			if (inspectionTabControl.SelectedTab == variablesTabPage)
				variablesGridView.UpdateVariables(context.GetVariablesEnumerator());
			else if (inspectionTabControl.SelectedTab == contextsTabPage)
				contextsGridView.UpdateContexts(ProjectContext, _dbgContext);
			else if (inspectionTabControl.SelectedTab==watchTabPage)
				evaluatorGridView.UpdateExpressions(ProjectContext, _dbgContext as MpsContext.MpsExecContext);

			_dbgContext.UpdateScreen();
			Activate();
		}

		public void ClearOutputText()
		{
			_outputText.Clear();
		}

		/// <summary>
		/// Closing only hides the window, so the form and its state can be reused. Execution is set
		/// to Go so that no script stays held by a hidden debugger.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// The close is cancelled, so the form is never disposed by the user closing it.
			Hide();
			_dbgAction=DebugAction.Go;
			e.Cancel=true;
		}

		private void EnableDisableDebuggerButtons()
		{
			bool projectIsRunning = ProjectContext != null && ProjectContext.IsRunning;

			// Always enable 'break next task'.
			breakNewTaskButton.Enabled=true;
			// Pause is available only while running freely, and the step controls only while
			// paused. During a step action all of them are disabled.
			breakButton.Enabled=projectIsRunning && _dbgAction==DebugAction.Go;
			goButton.Enabled=projectIsRunning && _dbgAction==DebugAction.Waiting;
			runToSelectedButton.Enabled=projectIsRunning && _dbgAction==DebugAction.Waiting;
			stepInButton.Enabled=projectIsRunning && _dbgAction==DebugAction.Waiting;
			stepOutButton.Enabled=projectIsRunning && _dbgAction==DebugAction.Waiting;
			stepOverButton.Enabled=projectIsRunning && _dbgAction==DebugAction.Waiting;
		}

		private void EnableDisableTabContents()
		{
			bool projectIsRunning = ProjectContext != null && ProjectContext.IsRunning;

			// Always enable the watch window; this allows users to add watches when
			// the debugger is running to evalute whenever the project is paused.
			evaluatorGridView.Enabled=true;
			// The variables and contexts grids are usable only while paused.
			variablesGridView.Enabled=projectIsRunning && _dbgAction==DebugAction.Waiting;
			contextsGridView.Enabled=projectIsRunning && _dbgAction==DebugAction.Waiting;
		}

		private void UpdateUIForRunState(bool isRunning)
		{
			_codeWinHost.CodeWin.IsCurrentLineMarkerOn=!isRunning;
			_codeWinHost.Enabled=!isRunning;
			if (isRunning)
			{
				// Clearing the cached text makes the next DisplayScriptLine reload the editor even
				// for the same script.
				_scriptText=null;
				_codeWinHost.CodeWin.SetEditCode("");
			}
			_codeWinHost.Invalidate();

			variablesGridView.Enabled=!isRunning;
			if (isRunning)
				variablesGridView.InitVariables(null);

			contextsGridView.Enabled=!isRunning;
			if (isRunning)
				contextsGridView.InitContexts(null);

			EnableDisableDebuggerButtons();
		}

		/// <summary>
		/// Walks up the parent chain to the nearest enclosing script block. Returns null when the
		/// node is null or has no script block above it.
		/// </summary>
		private string GetSourceScript(AstNode node)
		{
			AstNode curNode=node;
			AstScriptBlock script=null;
			
			// Climbs one parent at a time. A node that is itself a script block is returned at
			// once.
			while (curNode!=null)
			{
				script=curNode as AstScriptBlock;
				if (script!=null)
					break;
				curNode=curNode.Parent;
			}

			if (script!=null)
				return script.ScriptText;
			return null;
		}

		private void DisplayScriptLine(string scriptText, int curLine)
		{
			// The editor text is reloaded only when the script changes. Stepping within one script
			// just moves the current-line marker.
			if (_scriptText!=scriptText)
			{
				// String inequality in C# compares by value, so an equal script text does not
				// reload the editor.
				_codeWinHost.CodeWin.SetEditCode(scriptText);
				_scriptText=scriptText;
			}
			_codeWinHost.CodeWin.CurrentLine=curLine;
		}

		private void UpdateStatusText()
		{
			string statusText;
			Image img;

			if (ProjectContext != null && ProjectContext.IsRunning)
			{
				// Status text has three states: paused on an event, running events, or waiting
				// because Pause Next is checked. When none applies, the idle message is shown.
				if (_dbgAction == DebugAction.Waiting)
				{
					// Waiting is set only through SwitchToContext, which always sets _dbgContext.
					// A null CurrentNode means the event has no script line to name.
					if (_dbgContext.CurrentNode == null)
						statusText = string.Format("Paused in event \"{0}\"", _dbgContext.Description);
					else
						statusText = string.Format("Paused in event \"{0}\" in script \"{1}\"", _dbgContext.Description, _dbgContext.CurrentNode.ScriptNode.ScriptName);
					img = Resources.PauseHS;
				}
				else
				{
					statusText = "Running events...";
					img = Resources.PlayHS;
				}
			}
			else if (breakNewTaskButton.Checked)
			{
				statusText = "Waiting to pause at start of next event...";
				img = Resources.PauseNextTask;
			}
			else
			{
				statusText = "No events are currently executing.";
				img = Resources.info16;
			}
			// The label is rewritten only when the text's hash changes, since this runs for every
			// node executed. The image is chosen together with the text, so it follows the same
			// check.
			int hash = statusText.GetHashCode();
			if (hash!=_statusTextHashCode)
			{
				statusLabel.Text=statusText;
				statusLabel.Image=img;				
				_statusTextHashCode=hash;
			}
		}

		private void _cleearButton_Click(object sender, EventArgs e)
		{
			ClearOutputText();
		}

		private void _closeButton_Click(object sender, EventArgs e)
		{
            _dbgAction = DebugAction.Go;
            Hide();
		}

		private void breakButton_Click(object sender, EventArgs e)
		{
			// Break pauses whichever context reaches a node next, so the previous pause position
			// is dropped.
			_dbgAction = DebugAction.Break;
			_dbgLineNumber=-1;
			_dbgCallDepth=-1;
			_dbgContext=null;
		}

		/// <summary>
		/// Go drops the pause position. On the next node, ShouldExecute's Go branch clears the
		/// views.
		/// </summary>
		private void goButton_Click(object sender, EventArgs e)
		{
			_dbgAction=DebugAction.Go;
			_dbgLineNumber=-1;
			_dbgCallDepth=-1;
			_dbgContext=null;
		}

		/// <summary>
		/// CheckOnClick has already toggled the button when Click fires, so only the status text
		/// needs refreshing.
		/// </summary>
		private void breakNewTaskButton_Click(object sender, EventArgs e)
		{
			UpdateStatusText();
		}

		private void runToSelectedButton_Click(object sender, EventArgs e)
		{
			_dbgAction=DebugAction.Go;
			// The first selected line in the code window is the target. The call depth and context
			// of the current pause are kept, so the same line reached at another depth or in
			// another event does not stop.
			_runToLineNumber=_codeWinHost.CodeWin.MinSelectionIndex;
			_runToCallDepth=_dbgCallDepth;
			_runToContext=_dbgContext;
			// If the target is the paused line itself, it has to run once first. Otherwise the run
			// would stop on it at once without moving.
			_allowRunToLineToExecute=(_runToLineNumber==_dbgLineNumber);
		}

		private void stepOverButton_Click(object sender, EventArgs e)
		{
			// Step clicks are ignored unless a context is paused. This also covers clicks that
			// reach here through PerformClick.
			if (_dbgAction!=DebugAction.Waiting)
				return;
			_dbgAction=DebugAction.StepOver;
		}

		private void stepInButton_Click(object sender, EventArgs e)
		{
			if (_dbgAction!=DebugAction.Waiting)
				return;
			_dbgAction=DebugAction.StepInto;
		}

		private void stepOutButton_Click(object sender, EventArgs e)
		{
			if (_dbgAction!=DebugAction.Waiting)
				return;
			_dbgAction=DebugAction.StepOut;
		}

		private void clearOutputButton_Click(object sender, EventArgs e)
		{
			ClearOutputText();
		}

		private void toggleWordWrapButton_Click(object sender, EventArgs e)
		{
			_outputText.WordWrap=!_outputText.WordWrap;
			toggleWordWrapButton.Checked=_outputText.WordWrap;
		}

		private void contextsGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			// The context is looked up by the row that was clicked.
			AseContext ctx=contextsGridView.GetContextForRow(e.RowIndex);
			// Switching is refused, with a beep, for the context already shown or for one that has
			// no current node to display.
			if (ctx!=_dbgContext && ctx.CurrentNode!=null)
				SwitchToContext(ctx);
			else
				System.Media.SystemSounds.Beep.Play();
		}

		private void addExpressionButton_Click(object sender, EventArgs e)
		{
			evaluatorGridView.AddExpression("");
		}

		private void removeExpressionButton_Click(object sender, EventArgs e)
		{
			evaluatorGridView.RemoveSelectedExpressions();
		}

		private void ScriptConsole_KeyDown(object sender, KeyEventArgs e)
		{
			// Each key works only through an enabled button, so keys follow the same state rules
			// as clicks.
			switch (e.KeyCode)
			{
				case Keys.Pause:
					// Shift+Pause toggles "pause next event", and plain Pause breaks. Keys arrive
					// here before child controls because KeyPreview is set.
					if (e.Shift && breakNewTaskButton.Enabled)
					{
						breakNewTaskButton.PerformClick();
						e.Handled=true;
					}
					else if (breakButton.Enabled)
					{
						breakButton.PerformClick();
						e.Handled=true;
					}
					break;
				case Keys.F5:
					if (goButton.Enabled)
					{
						goButton.PerformClick();
						e.Handled=true;
					}
					break;
				case Keys.F10:
					// Ctrl+F10 runs to the selected line, and F10 alone steps over.
					if (e.Control && runToSelectedButton.Enabled)
					{
						runToSelectedButton.PerformClick();
						e.Handled=true;
					}
					else if (stepOverButton.Enabled)
					{
						stepOverButton.PerformClick();
						e.Handled=true;
					}
					break;
				case Keys.F11:
					// Shift+F11 steps out, and F11 alone steps in.
					if (e.Shift && stepOutButton.Enabled)
					{
						stepOutButton.PerformClick();
						e.Handled=true;
					}
					else if (stepInButton.Enabled)
					{
						stepInButton.PerformClick();
						e.Handled=true;
					}
					break;
			}
		}

		private void inspectionTabControl_Selected(object sender, TabControlEventArgs e)
		{
			// The newly shown tab is filled from the current pause, or cleared when nothing is
			// paused.
			if (e.TabPage == variablesTabPage)
			{
				if (_dbgContext == null)
					variablesGridView.ClearVariables();
				else
					variablesGridView.UpdateVariables(_dbgContext.GetVariablesEnumerator());
			}
			else if (e.TabPage == contextsTabPage)
			{
				if (_dbgContext == null || ProjectContext == null)
					contextsGridView.ClearContexts();
				else
					contextsGridView.UpdateContexts(ProjectContext, _dbgContext);
			}
			else if (e.TabPage == watchTabPage)
			{
				if (_dbgContext == null || ProjectContext == null)
					evaluatorGridView.UpdateExpressions(null, null);
				else
					evaluatorGridView.UpdateExpressions(ProjectContext, _dbgContext as MpsContext.MpsExecContext);
			}
		}

		#region Windows Form Designer generated code
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer's component container, which holds the tab image list.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: a status strip and debug toolbar above a split of the code panel and
		/// the inspection tabs. KeyPreview lets ScriptConsole_KeyDown see keys first. The close
		/// button is the CancelButton, so Escape hides the window through _closeButton_Click. The
		/// ignore-highlight button starts checked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptConsole));
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this._closeButton = new System.Windows.Forms.Button();
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.inspectionTabControl = new System.Windows.Forms.TabControl();
			this.outputTabPage = new System.Windows.Forms.TabPage();
			this.outputToolStrip = new PelteMex.WinControls.ToolStripEx();
			this.clearOutputButton = new System.Windows.Forms.ToolStripButton();
			this.toggleWordWrapButton = new System.Windows.Forms.ToolStripButton();
			this._outputText = new System.Windows.Forms.TextBox();
			this.variablesTabPage = new System.Windows.Forms.TabPage();
			this.variablesGridView = new PelteMex.Dialogs.VariablesGridView();
			this.watchTabPage = new System.Windows.Forms.TabPage();
			this.evaluatorGridView = new PelteMex.DesignerCore.EvaluatorGridView();
			this.toolStrip1 = new PelteMex.WinControls.ToolStripEx();
			this.addExpressionButton = new System.Windows.Forms.ToolStripButton();
			this.removeExpressionButton = new System.Windows.Forms.ToolStripButton();
			this.contextsTabPage = new System.Windows.Forms.TabPage();
			this.contextsGridView = new PelteMex.Dialogs.ContextsGridView();
			this.tabImages = new System.Windows.Forms.ImageList(this.components);
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.debugToolStrip = new PelteMex.WinControls.ToolStripEx();
			this.breakNewTaskButton = new System.Windows.Forms.ToolStripButton();
			this.breakButton = new System.Windows.Forms.ToolStripButton();
			this.goButton = new System.Windows.Forms.ToolStripButton();
			this.runToSelectedButton = new System.Windows.Forms.ToolStripButton();
			this.stepOverButton = new System.Windows.Forms.ToolStripButton();
			this.stepInButton = new System.Windows.Forms.ToolStripButton();
			this.stepOutButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonIgnoreHighlight = new System.Windows.Forms.ToolStripButton();
			this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn7 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn9 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dataGridViewTextBoxColumn10 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.inspectionTabControl.SuspendLayout();
			this.outputTabPage.SuspendLayout();
			this.outputToolStrip.SuspendLayout();
			this.variablesTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.variablesGridView)).BeginInit();
			this.watchTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.evaluatorGridView)).BeginInit();
			this.toolStrip1.SuspendLayout();
			this.contextsTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.contextsGridView)).BeginInit();
			this.statusStrip1.SuspendLayout();
			this.debugToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// _closeButton
			// 
			this._closeButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this._closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._closeButton.Location = new System.Drawing.Point(609, 639);
			this._closeButton.Name = "_closeButton";
			this._closeButton.Size = new System.Drawing.Size(80, 25);
			this._closeButton.TabIndex = 2;
			this._closeButton.Text = "Close";
			this._closeButton.UseVisualStyleBackColor = true;
			this._closeButton.Click += new System.EventHandler(this._closeButton_Click);
			// 
			// toolStripContainer1
			// 
			this.toolStripContainer1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
			this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(684, 570);
			this.toolStripContainer1.Location = new System.Drawing.Point(5, 3);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.Size = new System.Drawing.Size(684, 630);
			this.toolStripContainer1.TabIndex = 5;
			this.toolStripContainer1.Text = "toolStripContainer1";
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.statusStrip1);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.debugToolStrip);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.panel1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.panel2);
			this.splitContainer1.Size = new System.Drawing.Size(684, 570);
			this.splitContainer1.SplitterDistance = 372;
			this.splitContainer1.TabIndex = 2;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.Control;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(684, 372);
			this.panel1.TabIndex = 3;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel2.Controls.Add(this.inspectionTabControl);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(684, 194);
			this.panel2.TabIndex = 0;
			// 
			// inspectionTabControl
			// 
			this.inspectionTabControl.Controls.Add(this.outputTabPage);
			this.inspectionTabControl.Controls.Add(this.variablesTabPage);
			this.inspectionTabControl.Controls.Add(this.watchTabPage);
			this.inspectionTabControl.Controls.Add(this.contextsTabPage);
			this.inspectionTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.inspectionTabControl.ImageList = this.tabImages;
			this.inspectionTabControl.Location = new System.Drawing.Point(0, 0);
			this.inspectionTabControl.Name = "inspectionTabControl";
			this.inspectionTabControl.SelectedIndex = 0;
			this.inspectionTabControl.Size = new System.Drawing.Size(680, 190);
			this.inspectionTabControl.TabIndex = 1;
			this.inspectionTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.inspectionTabControl_Selected);
			// 
			// outputTabPage
			// 
			this.outputTabPage.Controls.Add(this.outputToolStrip);
			this.outputTabPage.Controls.Add(this._outputText);
			this.outputTabPage.Location = new System.Drawing.Point(4, 23);
			this.outputTabPage.Name = "outputTabPage";
			this.outputTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.outputTabPage.Size = new System.Drawing.Size(672, 163);
			this.outputTabPage.TabIndex = 0;
			this.outputTabPage.Text = "Output";
			this.outputTabPage.UseVisualStyleBackColor = true;
			// 
			// outputToolStrip
			// 
			this.outputToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.outputToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearOutputButton,
            this.toggleWordWrapButton});
			this.outputToolStrip.Location = new System.Drawing.Point(3, 3);
			this.outputToolStrip.Name = "outputToolStrip";
			this.outputToolStrip.Size = new System.Drawing.Size(666, 25);
			this.outputToolStrip.Stretch = true;
			this.outputToolStrip.TabIndex = 2;
			this.outputToolStrip.Text = "toolStrip1";
			// 
			// clearOutputButton
			// 
			this.clearOutputButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.clearOutputButton.Image = ((System.Drawing.Image)(resources.GetObject("clearOutputButton.Image")));
			this.clearOutputButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.clearOutputButton.Name = "clearOutputButton";
			this.clearOutputButton.Size = new System.Drawing.Size(38, 22);
			this.clearOutputButton.Text = "Clear";
			this.clearOutputButton.Click += new System.EventHandler(this.clearOutputButton_Click);
			// 
			// toggleWordWrapButton
			// 
			this.toggleWordWrapButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.toggleWordWrapButton.Image = ((System.Drawing.Image)(resources.GetObject("toggleWordWrapButton.Image")));
			this.toggleWordWrapButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toggleWordWrapButton.Name = "toggleWordWrapButton";
			this.toggleWordWrapButton.Size = new System.Drawing.Size(111, 22);
			this.toggleWordWrapButton.Text = "Toggle Word Wrap";
			this.toggleWordWrapButton.Click += new System.EventHandler(this.toggleWordWrapButton_Click);
			// 
			// _outputText
			// 
			this._outputText.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
			this._outputText.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this._outputText.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._outputText.Location = new System.Drawing.Point(1, 31);
			this._outputText.Multiline = true;
			this._outputText.Name = "_outputText";
			this._outputText.ReadOnly = true;
			this._outputText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this._outputText.Size = new System.Drawing.Size(671, 129);
			this._outputText.TabIndex = 0;
			this._outputText.WordWrap = false;
			// 
			// variablesTabPage
			// 
			this.variablesTabPage.Controls.Add(this.variablesGridView);
			this.variablesTabPage.Location = new System.Drawing.Point(4, 23);
			this.variablesTabPage.Name = "variablesTabPage";
			this.variablesTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.variablesTabPage.Size = new System.Drawing.Size(672, 163);
			this.variablesTabPage.TabIndex = 1;
			this.variablesTabPage.Text = "Variables";
			this.variablesTabPage.UseVisualStyleBackColor = true;
			// 
			// variablesGridView
			// 
			this.variablesGridView.AllowUserToAddRows = false;
			this.variablesGridView.AllowUserToDeleteRows = false;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlLight;
			this.variablesGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
			this.variablesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.variablesGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.variablesGridView.Location = new System.Drawing.Point(3, 3);
			this.variablesGridView.Name = "variablesGridView";
			this.variablesGridView.ReadOnly = true;
			this.variablesGridView.RowHeadersVisible = false;
			this.variablesGridView.Size = new System.Drawing.Size(666, 157);
			this.variablesGridView.TabIndex = 0;
			// 
			// watchTabPage
			// 
			this.watchTabPage.Controls.Add(this.evaluatorGridView);
			this.watchTabPage.Controls.Add(this.toolStrip1);
			this.watchTabPage.Location = new System.Drawing.Point(4, 23);
			this.watchTabPage.Name = "watchTabPage";
			this.watchTabPage.Size = new System.Drawing.Size(672, 163);
			this.watchTabPage.TabIndex = 2;
			this.watchTabPage.Text = "Evaluator";
			this.watchTabPage.UseVisualStyleBackColor = true;
			// 
			// evaluatorGridView
			// 
			this.evaluatorGridView.AllowUserToAddRows = false;
			this.evaluatorGridView.AllowUserToDeleteRows = false;
			this.evaluatorGridView.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
			this.evaluatorGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.evaluatorGridView.DefaultCellStyle = dataGridViewCellStyle2;
			this.evaluatorGridView.Location = new System.Drawing.Point(0, 26);
			this.evaluatorGridView.Name = "evaluatorGridView";
			this.evaluatorGridView.RowHeadersVisible = false;
			this.evaluatorGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.evaluatorGridView.Size = new System.Drawing.Size(669, 137);
			this.evaluatorGridView.TabIndex = 1;
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addExpressionButton,
            this.removeExpressionButton});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(672, 25);
			this.toolStrip1.Stretch = true;
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// addExpressionButton
			// 
			this.addExpressionButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.addExpressionButton.Image = ((System.Drawing.Image)(resources.GetObject("addExpressionButton.Image")));
			this.addExpressionButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.addExpressionButton.Name = "addExpressionButton";
			this.addExpressionButton.Size = new System.Drawing.Size(23, 22);
			this.addExpressionButton.Text = "Add Expression";
			this.addExpressionButton.Click += new System.EventHandler(this.addExpressionButton_Click);
			// 
			// removeExpressionButton
			// 
			this.removeExpressionButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.removeExpressionButton.Image = ((System.Drawing.Image)(resources.GetObject("removeExpressionButton.Image")));
			this.removeExpressionButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.removeExpressionButton.Name = "removeExpressionButton";
			this.removeExpressionButton.Size = new System.Drawing.Size(23, 22);
			this.removeExpressionButton.Text = "Remove Expression";
			this.removeExpressionButton.Click += new System.EventHandler(this.removeExpressionButton_Click);
			// 
			// contextsTabPage
			// 
			this.contextsTabPage.Controls.Add(this.contextsGridView);
			this.contextsTabPage.ImageKey = "TaskHS";
			this.contextsTabPage.Location = new System.Drawing.Point(4, 23);
			this.contextsTabPage.Name = "contextsTabPage";
			this.contextsTabPage.Padding = new System.Windows.Forms.Padding(3);
			this.contextsTabPage.Size = new System.Drawing.Size(672, 163);
			this.contextsTabPage.TabIndex = 3;
			this.contextsTabPage.Text = "Running Events";
			this.contextsTabPage.UseVisualStyleBackColor = true;
			// 
			// contextsGridView
			// 
			this.contextsGridView.AllowUserToAddRows = false;
			this.contextsGridView.AllowUserToDeleteRows = false;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.ControlLight;
			this.contextsGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle3;
			this.contextsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.contextsGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contextsGridView.Location = new System.Drawing.Point(3, 3);
			this.contextsGridView.Name = "contextsGridView";
			this.contextsGridView.ReadOnly = true;
			this.contextsGridView.RowHeadersVisible = false;
			this.contextsGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.contextsGridView.Size = new System.Drawing.Size(666, 157);
			this.contextsGridView.TabIndex = 0;
			this.contextsGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.contextsGridView_CellDoubleClick);
			// 
			// tabImages
			// 
			this.tabImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("tabImages.ImageStream")));
			this.tabImages.TransparentColor = System.Drawing.Color.Transparent;
			this.tabImages.Images.SetKeyName(0, "TaskHS");
			// 
			// statusStrip1
			// 
			this.statusStrip1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.statusStrip1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
			this.statusStrip1.Location = new System.Drawing.Point(0, 0);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(684, 22);
			this.statusStrip1.SizingGrip = false;
			this.statusStrip1.TabIndex = 1;
			// 
			// statusLabel
			// 
			this.statusLabel.Image = global::PelteMex.DesignerCore.Properties.Resources.PlayHS;
			this.statusLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(669, 17);
			this.statusLabel.Spring = true;
			this.statusLabel.Text = "toolStripStatusLabel1";
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// debugToolStrip
			// 
			this.debugToolStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.debugToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.debugToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.breakNewTaskButton,
            this.breakButton,
            this.goButton,
            this.runToSelectedButton,
            this.stepOverButton,
            this.stepInButton,
            this.stepOutButton,
            this.toolStripButtonIgnoreHighlight});
			this.debugToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.debugToolStrip.Location = new System.Drawing.Point(0, 22);
			this.debugToolStrip.Name = "debugToolStrip";
			this.debugToolStrip.Size = new System.Drawing.Size(684, 38);
			this.debugToolStrip.Stretch = true;
			this.debugToolStrip.TabIndex = 0;
			// 
			// breakNewTaskButton
			// 
			this.breakNewTaskButton.CheckOnClick = true;
			this.breakNewTaskButton.Image = global::PelteMex.DesignerCore.Properties.Resources.PauseNextTask;
			this.breakNewTaskButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.breakNewTaskButton.Name = "breakNewTaskButton";
			this.breakNewTaskButton.Size = new System.Drawing.Size(69, 35);
			this.breakNewTaskButton.Text = "Pause Next";
			this.breakNewTaskButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.breakNewTaskButton.ToolTipText = "Pause When a New Event Starts (Shift+Break)";
			this.breakNewTaskButton.Click += new System.EventHandler(this.breakNewTaskButton_Click);
			// 
			// breakButton
			// 
			this.breakButton.Image = global::PelteMex.DesignerCore.Properties.Resources.PauseHS;
			this.breakButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.breakButton.Name = "breakButton";
			this.breakButton.Size = new System.Drawing.Size(42, 35);
			this.breakButton.Text = "Pause";
			this.breakButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.breakButton.ToolTipText = "Pause Current Event (Break)";
			this.breakButton.Click += new System.EventHandler(this.breakButton_Click);
			// 
			// goButton
			// 
			this.goButton.Image = global::PelteMex.DesignerCore.Properties.Resources.PlayHS;
			this.goButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.goButton.Name = "goButton";
			this.goButton.Size = new System.Drawing.Size(32, 35);
			this.goButton.Text = "Run";
			this.goButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.goButton.ToolTipText = "Run (F5)";
			this.goButton.Click += new System.EventHandler(this.goButton_Click);
			// 
			// runToSelectedButton
			// 
			this.runToSelectedButton.Image = global::PelteMex.DesignerCore.Properties.Resources.RunToSelected;
			this.runToSelectedButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.runToSelectedButton.Name = "runToSelectedButton";
			this.runToSelectedButton.Size = new System.Drawing.Size(71, 35);
			this.runToSelectedButton.Text = "Run to Line";
			this.runToSelectedButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.runToSelectedButton.ToolTipText = "Run to Selected Script Line (Ctrl+F10)";
			this.runToSelectedButton.Click += new System.EventHandler(this.runToSelectedButton_Click);
			// 
			// stepOverButton
			// 
			this.stepOverButton.Image = global::PelteMex.DesignerCore.Properties.Resources.StepOver;
			this.stepOverButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.stepOverButton.Name = "stepOverButton";
			this.stepOverButton.Size = new System.Drawing.Size(34, 35);
			this.stepOverButton.Text = "Step";
			this.stepOverButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.stepOverButton.ToolTipText = "Execute the Current Line (F10)";
			this.stepOverButton.Click += new System.EventHandler(this.stepOverButton_Click);
			// 
			// stepInButton
			// 
			this.stepInButton.Image = global::PelteMex.DesignerCore.Properties.Resources.StepIn;
			this.stepInButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.stepInButton.Name = "stepInButton";
			this.stepInButton.Size = new System.Drawing.Size(47, 35);
			this.stepInButton.Text = "Step In";
			this.stepInButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.stepInButton.ToolTipText = "Step Into a Script (F11)";
			this.stepInButton.Click += new System.EventHandler(this.stepInButton_Click);
			// 
			// stepOutButton
			// 
			this.stepOutButton.Image = global::PelteMex.DesignerCore.Properties.Resources.StepOut;
			this.stepOutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.stepOutButton.Name = "stepOutButton";
			this.stepOutButton.Size = new System.Drawing.Size(57, 35);
			this.stepOutButton.Text = "Step Out";
			this.stepOutButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			this.stepOutButton.ToolTipText = "Step Out of the Current Script (Shift+F11)";
			this.stepOutButton.Click += new System.EventHandler(this.stepOutButton_Click);

            this.toolStripButtonIgnoreHighlight.Checked = true;
            this.toolStripButtonIgnoreHighlight.CheckOnClick = true;
            this.toolStripButtonIgnoreHighlight.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonIgnoreHighlight.Image = global::PelteMex.DesignerCore.Properties.Resources.pan_tool_highlight;
            this.toolStripButtonIgnoreHighlight.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonIgnoreHighlight.Name = "toolStripButtonIgnoreHighlight";
            this.toolStripButtonIgnoreHighlight.Size = new System.Drawing.Size(66, 35);
            this.toolStripButtonIgnoreHighlight.Text = "No Hi-Lite";
            this.toolStripButtonIgnoreHighlight.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButtonIgnoreHighlight.ToolTipText = "When set does not Debug Highlight Events";

			// 
			// dataGridViewTextBoxColumn1
			// 
			this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.dataGridViewTextBoxColumn1.HeaderText = "Expression";
			this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
			// 
			// dataGridViewTextBoxColumn2
			// 
			this.dataGridViewTextBoxColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
			this.dataGridViewTextBoxColumn2.HeaderText = "Value";
			this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
			this.dataGridViewTextBoxColumn2.ReadOnly = true;
			// 
			// dataGridViewTextBoxColumn3
			// 
			this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn3.HeaderText = "Expression";
			this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
			// 
			// dataGridViewTextBoxColumn4
			// 
			this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn4.HeaderText = "Value";
			this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
			this.dataGridViewTextBoxColumn4.ReadOnly = true;
			// 
			// dataGridViewTextBoxColumn5
			// 
			this.dataGridViewTextBoxColumn5.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn5.HeaderText = "Expression";
			this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
			// 
			// dataGridViewTextBoxColumn6
			// 
			this.dataGridViewTextBoxColumn6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn6.HeaderText = "Value";
			this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
			this.dataGridViewTextBoxColumn6.ReadOnly = true;
			// 
			// dataGridViewTextBoxColumn7
			// 
			this.dataGridViewTextBoxColumn7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn7.HeaderText = "Expression";
			this.dataGridViewTextBoxColumn7.Name = "dataGridViewTextBoxColumn7";
			// 
			// dataGridViewTextBoxColumn8
			// 
			this.dataGridViewTextBoxColumn8.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn8.HeaderText = "Value";
			this.dataGridViewTextBoxColumn8.Name = "dataGridViewTextBoxColumn8";
			this.dataGridViewTextBoxColumn8.ReadOnly = true;
			// 
			// dataGridViewTextBoxColumn9
			// 
			this.dataGridViewTextBoxColumn9.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn9.HeaderText = "Expression";
			this.dataGridViewTextBoxColumn9.Name = "dataGridViewTextBoxColumn9";
			// 
			// dataGridViewTextBoxColumn10
			// 
			this.dataGridViewTextBoxColumn10.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.dataGridViewTextBoxColumn10.HeaderText = "Value";
			this.dataGridViewTextBoxColumn10.Name = "dataGridViewTextBoxColumn10";
			this.dataGridViewTextBoxColumn10.ReadOnly = true;
			// 
			// ScriptConsole
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._closeButton;
			this.ClientSize = new System.Drawing.Size(692, 669);
			this.Controls.Add(this.toolStripContainer1);
			this.Controls.Add(this._closeButton);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "ScriptConsole";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Action Script Debugger";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ScriptConsole_KeyDown);
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.inspectionTabControl.ResumeLayout(false);
			this.outputTabPage.ResumeLayout(false);
			this.outputTabPage.PerformLayout();
			this.outputToolStrip.ResumeLayout(false);
			this.outputToolStrip.PerformLayout();
			this.variablesTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.variablesGridView)).EndInit();
			this.watchTabPage.ResumeLayout(false);
			this.watchTabPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.evaluatorGridView)).EndInit();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.contextsTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.contextsGridView)).EndInit();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.debugToolStrip.ResumeLayout(false);
			this.debugToolStrip.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Container created by InitializeComponent and disposed in Dispose.
		/// </summary>
		private IContainer components;

		private TextBox _outputText;
		private Button _closeButton;
		private ToolStripContainer toolStripContainer1;
		private ToolStripEx debugToolStrip;
		private ToolStripButton breakButton;
		private ToolStripButton stepOverButton;
		private ToolStripButton stepInButton;
		private ToolStripButton stepOutButton;
		private SplitContainer splitContainer1;
		private TabControl inspectionTabControl;
		private TabPage outputTabPage;
		private TabPage variablesTabPage;
		private TabPage watchTabPage;
		private Panel panel1;
		private Panel panel2;
		private ToolStripEx outputToolStrip;
		private ToolStripButton clearOutputButton;
		private ToolStripButton toggleWordWrapButton;
		private TabPage contextsTabPage;
		private PelteMex.Dialogs.VariablesGridView variablesGridView;
		private PelteMex.Dialogs.ContextsGridView contextsGridView;
		private ToolStripButton goButton;
		private ImageList tabImages;
		/// <summary>
		/// When checked, NotifyContextChanged pauses each newly added context at once.
		/// </summary>
		private ToolStripButton breakNewTaskButton;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
		private DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
		private ToolStripEx toolStrip1;
		private ToolStripButton addExpressionButton;
		private ToolStripButton removeExpressionButton;
		private PelteMex.DesignerCore.EvaluatorGridView evaluatorGridView;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private ToolStripStatusLabel statusLabel;
		/// <summary>
		/// Enabled only while paused. Its click turns the current code-window selection into the
		/// run-to target.
		/// </summary>
		private ToolStripButton runToSelectedButton;
        /// <summary>
        /// When checked, contexts whose description ends in ".Highlighted" are neither paused by
        /// ShouldExecute nor switched to when they are added.
        /// </summary>
        private ToolStripButton toolStripButtonIgnoreHighlight;
	}
}
