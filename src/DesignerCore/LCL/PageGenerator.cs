/*
 * Builds and scripts pages inside a project on one of two background workers. The interactive job
 * asks for an XML settings file and connects to a content database. For each top-level hierarchy
 * node it copies a template page, runs that page's script with database and settings variables,
 * and recurses on any rows the script adds to a ChildPages table. The other job walks every page
 * under the root project and runs one script event per page. It then drains a stack of
 * template-copy requests that scripts push through EngineFuncs, and finally deletes queued
 * design-mode folders and pages. Both jobs share the _appMngr, _mpsManager, _context and _mainWin
 * fields, which the public entry method sets before the worker starts; page opening, event
 * handling and saving are marshalled onto the UI form with Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DataManager;
using PelteMex.CoreDialogs;
using PelteMex.Dialogs;
using PelteMex.Atom;
using PelteMex.AseAtom;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;
using PelteMex.AseCore.Base;
using PelteMex.AppManager;
using PelteMex.LWData;
using ProjectSys;


namespace PelteMex.DesignerCore.LCL
{
	/// <summary>
	/// Per-run state lives in fields rather than parameters, so only one job per instance should
	/// run at a time; the LCL completion handler clears those fields so that RunEventsLCL can set
	/// them again.
	/// </summary>
	internal class PageGenerator
	{
		#region Constructor and Destructor


		/// <summary>
		/// Creates both workers once; the entry methods reuse them for every run.
		/// </summary>
		public PageGenerator()
		{
			// Create a background worker thread that ReportsProgress &
			// SupportsCancellation




			_worker = new BackgroundWorker();
			// Progress drives the ProgressDlg text; cancellation lets the dialog's Cancel button
			// stop CreateAllPages between top-level nodes.
			_worker.WorkerReportsProgress = true;
			_worker.WorkerSupportsCancellation = true;
			
			
			
			

			// Attach event handlers to the worker thread
			_worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
			// BackgroundWorker raises these two events through the synchronization context of the
			// thread that calls RunWorkerAsync, so on the UI thread they may touch _progressDlg
			// directly.
			_worker.ProgressChanged +=new ProgressChangedEventHandler(_worker_ProgressChanged);
			_worker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);

			// Create a background worker thread for LCL.
			_workerLcl = new BackgroundWorker();
			// The LCL job reports through ThreadSafeSetStatusText and ThreadSafeDebugPrint instead
			// of ReportProgress.
			_workerLcl.WorkerReportsProgress = false;
			_workerLcl.WorkerSupportsCancellation = true;
            
			
			
			
			

			// Attach event handlers to the LCL worker thread
			_workerLcl.DoWork += new DoWorkEventHandler(_workerLcl_DoWork);
			_workerLcl.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(_workerLcl_RunWorkerCompleted);
		}

		#endregion


		#region LCL Specific Area

		/// <summary>
		/// Guarantee leading path seperator char is present regardless if the caller forgot.
		///    So just pass in either "MyFolderName" or "\MyFolderName"
		///    root\GetRecordAbsolute(path);
		/// </summary>
		private DataRecord GetRecordAbsolute(string path)
		{
			// Adds a leading separator so the lookup starts at the root: "Pages\A" becomes
			// "\Pages\A", and an empty string becomes "\", the root itself.
			if (path.Length == 0 || ( path[0] != '\\' && path[0] != '/' ))
				path = "\\" + path;
			return _mpsManager.RootProject.GetRecordRelative(path);
		}
		#endregion

		#region


		/// <summary>
		/// Must run on the UI thread, since it shows dialogs and blocks in ShowDialog. projectTree
		/// is dereferenced at once, so unlike in RunEventsLCL it cannot be null here.
		/// </summary>
		public void GeneratePagesInteractive(AppMngr appMngr, ProjectTree projectTree)
		{
			if (appMngr == null)
				throw new ArgumentNullException("appMngr", "Cannot generate pages without an AppMngr.");

			_appMngr = appMngr;
			_projectTree = projectTree;

			_mpsManager = _projectTree.ProjectRootTreeNode.ProjectFile;
			_context = new MpsContext(_mpsManager, _appMngr.ScriptEngine, null);
			_mainWin = new MainWindow(_appMngr, _context, new BasicMainWndHost(ApplicationMode.Presentation));
			_pageCount = 0;

			// Filled from the database in CreateAllPages and read by GetPageTemplateSettings to
			// map a node's type id to a type description.
			_elementTypesById = new Dictionary<int, LanguageElementType>();

			// Prompt user to load the settings into memory
			_settings = PromptForSettings();
			// A cancelled file dialog or a file that fails to load ends the call before the worker
			// starts.
			if (_settings == null)
				return;

			// Start Page generation on background worker thread
			_worker.RunWorkerAsync();


			// Bring up the Progress Dialog (blocking operation on main thread)
			_progressDlg = new ProgressDlg();
			// Progress and completion events are posted to this thread's message loop, which is
			// first pumped inside ShowDialog, so those handlers see _progressDlg already assigned.
			_progressDlg.ProgressBar.Style = ProgressBarStyle.Marquee;
			_progressDlg.CancelClicked += new EventHandler(_progressDlg_CancelClicked);
			_progressDlg.PermitCancel = true;
			// ShowDialog returns OK when _worker_RunWorkerCompleted closes the dialog, or Cancel
			// when the user dismisses it; only the latter asks the worker to stop.
			if (_progressDlg.ShowDialog() == DialogResult.Cancel)
				_worker.CancelAsync();
			_progressDlg.Dispose();

			// Refreshes the tree once generation has ended, so it shows the new pages.
			_projectTree.ProjectRootTreeNode.ProjectFileChanged();
		}

		/// <summary>
		/// Returns as soon as the worker starts; callers learn of completion through
		/// LclWorkerCompletedEvent or WaitForLclScriptCompletion. projectTree may be null, which
		/// marks a command-line run.
		/// </summary>
		public void RunEventsLCL(AppMngr appMngr, MpsManager mpsManager, ProjectTree projectTree, bool lclDeleteScriptsOnly)
		{
			if (appMngr == null)
				throw new ArgumentNullException("appMngr", "Cannot run events without an AppMngr.");

			if (mpsManager == null)
				throw new ArgumentNullException("mpsManager", "Cannot run events without an MpsManager.");

			// Clears the deletion lists and the shared template stack so that nothing left from an
			// earlier run is created or deleted again.
			_projectsToDelete.Clear();
			_pagesToDelete.Clear();
			PelteMex.AseCore.Engine.EngineFuncs.NewPageFromTemplateStackClear();
			_lclDeleteScriptsOnly = lclDeleteScriptsOnly;
			_projectTree = projectTree;
			_appMngr = appMngr;
			_mpsManager = mpsManager;
			_context = new MpsContext(_mpsManager, _appMngr.ScriptEngine, null);
			BasicMainWndHost host = new BasicMainWndHost(ApplicationMode.Presentation);
			_mainWin = new MainWindow(_appMngr, _context, host);
			
			// Start LCL run on background worker thread.
			_workerLcl.RunWorkerAsync();
		}

		/// <summary>
		/// The order matters: variables are saved and the project written first, then variables are
		/// reset, every page's script runs, and the requests those scripts pushed are drained. A
		/// second save then keeps whatever the scripts stored.
		/// </summary>
		private void _workerLcl_DoWork(object sender, DoWorkEventArgs e)
		{
			//For LCL, fire 1st onPageRun script of certain name in Root folder.  Recursive, potentally multiple scripts.
				
			// Propagate any variables that should be saved to disk.
			_mpsManager.RootProject.VariableStore.SaveData();
			_mpsManager.RootProject.Save();
			
			_mpsManager.RootProject.ResetAllVariables(true);
			RunEventsLCLRecurse(_mpsManager.RootProject, _mpsManager.RootProject.GetFullPathName());
			ProcessQueuedPages();
			
			// Propagate any variables that should end up in the final project.
			_mpsManager.RootProject.VariableStore.SaveData();
			_mpsManager.RootProject.Save();
		}

        /// <summary>
        /// Raised on both completion paths after the final status text and before the shared fields
        /// are cleared.
        /// </summary>
        public event LclWorkerCompleted LclWorkerCompletedEvent;

        /// <summary>
        /// e.Error holds any exception thrown in _workerLcl_DoWork; every status message reports it
        /// instead of "Done.".
        /// </summary>
        private void _workerLcl_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			_appMngr.AppUI.SetStatusText(e.Error != null ? "Script processing failed: " + e.Error.Message : "Scripts (if any) have been processed.");
			
			// Since _projectTree is null when run from command line, we can test for it to determine
			// whether to do these two things which don't happen when running from the command line,
			// or could be run from the command line instead.
			if (_projectTree == null)
			{
				// Command-line path: no tree to refresh, so the project is cleaned and compacted
				// here instead.
				_appMngr.AppUI.SetStatusText("Cleaning/Compacting project.");
				_mpsManager.CleanProjectFile(_appMngr, true, true, true, null);
				_appMngr.AppUI.SetStatusText(e.Error != null ? "Script processing failed: " + e.Error.Message : "Done.");
                if (LclWorkerCompletedEvent != null)
                    LclWorkerCompletedEvent(this);

                // Drops the run's references and disposes the off-screen main window created in
                // RunEventsLCL.
                _appMngr = null;
                _mpsManager = null;
                _context = null;
                if (_mainWin != null)
                {
                    _mainWin.Dispose();
                    _mainWin = null;
                }

                return;
			}

			// When the worker was started without a UI synchronization context this handler can
			// arrive on a pool thread, so it re-enters itself on the tree's thread and returns.
			if (_projectTree.InvokeRequired)
			{
				_projectTree.Invoke(new MethodInvoker(delegate() 
				{
					_workerLcl_RunWorkerCompleted(sender, e);
				}));

				return;
			}
			// Unhook the context from the scriptdebugger
			ScriptConsole scriptConsole = _appMngr.ScriptEngine.Debugger as ScriptConsole;
			// Detaches the context that RunScript_LCL attached to the script console.
			if (scriptConsole != null)
			{
				scriptConsole.ProjectContext = null;
				scriptConsole.NotifyContextChanged(DebuggerContextChangeType.ProjectContextDetached, null);
			}

			_projectTree.ProjectRootTreeNode.ProjectFileChanged();
			
			_appMngr.AppUI.SetStatusText(e.Error != null ? "Script processing failed: " + e.Error.Message : "Done.");
            if (LclWorkerCompletedEvent != null)
                LclWorkerCompletedEvent(this);

            _appMngr = null;
            _mpsManager = null;
            _projectTree = null;
            _context = null;
            if (_mainWin != null)
            {
                _mainWin.Dispose();
                _mainWin = null;
            }
        }

        /// <summary>
        /// Pumps messages instead of blocking. The worker's Invoke calls and the completion handler
        /// both need this UI thread, so a plain wait on it would never finish.
        /// </summary>
        public void WaitForLclScriptCompletion()
        {
            while (_workerLcl.IsBusy)
                Application.DoEvents();
        }

        /// <summary>
        /// Recurse on project folders
        /// </summary>
        private void RunEventsLCLRecurse(DataFolder dataFolder, string path)
        {
            //For LCL, fire 1st onPageRun script of certain name in Root folder.  Recursive, potentally multiple scripts.
            for (int i = 0; i < dataFolder.Count; ++i)
            {
				// Cancellation is checked before each child, so a run stops between pages and
				// never inside one.
				if (_workerLcl.CancellationPending)
				{
					return;
				}

				// Pages either have their script event cleared (delete-only mode) or have it run;
				// both paths reset the page's variables first.
				if (dataFolder[i].ObjectTypeID == MpsPage.TREE_ID)
				{
					((MpsFolder)dataFolder[i]).ResetAllVariables(true);
					MpsPage mpsPage = (MpsPage)dataFolder[i];
					// Delete-only mode blanks the event and saves the page without running
					// anything.
					if (_lclDeleteScriptsOnly)
					{
						using (Page atomPage = PageOpen(mpsPage.RecordID))
						{
							atomPage.Events[_scriptEventToRun] = string.Empty;
							// Saving is marshalled to the UI form, as in RunScript_LCL.
							_appMngr.AppUI.GetWindowsForm().Invoke(new MethodInvoker(delegate() 
							{
								atomPage.IsDirty = true;
								atomPage.Save();
							}));
						}
					}
					else
					{
						// Pages named DesignModePage still run their script, and are deleted only
						// after the queue is drained.
						if( string.Equals(mpsPage.Name, "DesignModePage", StringComparison.OrdinalIgnoreCase) )
						{
							_pagesToDelete.Add(mpsPage);
						}
						RunScript_LCL(mpsPage, path, null, false);
					}
				}
				else if (dataFolder[i].ObjectTypeID == MpsProject.TREE_ID)
				{
					((MpsProject)dataFolder[i]).ResetAllVariables(true);
					// This branch does not check _lclDeleteScriptsOnly, so such folders are queued
					// in either mode. Their contents are not recursed into, and they stay in place
					// while queued pages are built, so they remain usable as templates.
					if( string.Equals(dataFolder[i].Name, "DesignModeTemplates", StringComparison.OrdinalIgnoreCase) )
					{
						_projectsToDelete.Add((MpsProject)dataFolder[i]);
					}
					else
					{
						// Child path is built with Path.Combine, so "\Root" and "Sub" give
						// "\Root\Sub" for the status and debug text.
						RunEventsLCLRecurse((MpsProject)dataFolder[i], Path.Combine(path, dataFolder[i].Name));
					}
				}
			}
		}



		/// <summary>
		/// This should be called on the context that RanEvents()
		///    so that project paths are identical inside the sandbox,
		///    (not just names).
		/// verifies path / creates folders,
		///    parses name,
		///    copies template,
		///    fires 1st onPageLoad script with "designVar" set;
		/// </summary>
		private void ProcessQueuedPages()
		{
			// Take a new page from the stack and create it
			while ( EngineFuncs.NewPageFromTemplateStackCount > 0 )
			{
				// Checked once per popped request; the script run by an earlier request can still
				// push more.
				if (_workerLcl.CancellationPending)
				{
					return;
				}
				// Stack order, so the most recent request is built first. Requests pushed by the
				// script at the bottom of this loop are picked up by the same while loop, so
				// nested template pages are built until the stack is empty.
				NewPageFromTemplateData data = EngineFuncs.NewPageFromTemplateStackPop();

				// Sanitize the page name
				string sanitizedPageName = SanitizePageOrActivityName(data.NewPageName);

				// Get the project to place the page into
				MpsProject project = GetCreateProjectFolderIfNecessary(data.NewPagePath);

				// Create the page 
				MpsPage ourPage = null;
				try
				{
					// replaceExisting is true, so a page of the same name in the target project is
					// deleted before the copy.
					ourPage = CreatePageFromTemplate(data.TemplatePagePathAndName, project, sanitizedPageName, true);
					if (ourPage == null)
					{
						ThreadSafeSetStatusText(String.Format("ERROR Creating path: '{0}' page: '{1}' from template '{2}'.", 
							data.NewPagePath, data.NewPageName, data.TemplatePagePathAndName));
						// A failed import or a missing template is reported and skipped; the
						// remaining requests are still processed.
						continue; // continue attempting to make pages on the stack...
					}
				}
				catch (Exception ex)
				{
					ThreadSafeSetStatusText(String.Format("ERROR Creating path: '{0}' page: '{1}' from template '{2}': {3}", 
						data.NewPagePath, data.NewPageName, data.TemplatePagePathAndName, ex.Message));
					continue;  // Exception, perhaps missing template.
				}

				ThreadSafeSetStatusText(String.Format("Created path: '{0}' page: '{1}' from template '{2}'.", 
					data.NewPagePath, data.NewPageName, data.TemplatePagePathAndName));
						
				// wasMadeFromTemplate is true, so the new page's event is blanked after it runs
				// even when DeleteScriptsWhenRun is false. The request's value becomes designVar.
				RunScript_LCL(ourPage, project.GetFullPathName(), data.VariableValue, true);
			}

			// Deletion waits until every queued page has been built, because those pages may have
			// been copied from the templates being removed.
			if (_deleteScriptsWhenRun)
			{
				foreach (var item in _projectsToDelete)
				{
					ThreadSafeSetStatusText(String.Format("Deleting project '{0}'.", item.Name));
					item.Delete();
				}
				foreach (var item in _pagesToDelete)
				{
					ThreadSafeSetStatusText(String.Format("Deleting page '{0}'.", item.Name));
					item.Delete();
				}
				// Removes the root-level lclData variable and persists the store and the project
				// without it.
				_mpsManager.RootProject.VariableStore.RemoveVariable("lclData");
				_mpsManager.RootProject.VariableStore.SaveData();
				_mpsManager.RootProject.Save();
			}
			// Does nothing on the command-line path, where _projectTree is null.
			ThreadSafeReloadProjectTree();
		}


		private MpsProject GetCreateProjectFolderIfNecessary(string newPathName)
		{
			// Create the folder if necessary.
			if (string.IsNullOrEmpty(newPathName))
			{
				// No path means the page goes straight into the root project.
				return _mpsManager.RootProject;
			}
            
			// The next level of folders we are dealing with
			string[] nextLevelFolderNames = newPathName.Split(new char[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            
			// Walks down from the root one segment at a time. "A\\B/C" splits into A, B and C, and
			// empty segments from doubled or trailing separators are dropped.
			MpsProject parentProject = _mpsManager.RootProject;

			// Starting from the root project we iteratively create new projects as needed by making sure each project folder exists inside of its parent
			for (int i = 0; i < nextLevelFolderNames.Length; i++)
			{
				// Each segment is sanitized the same way page names are, so the lookup and the
				// created folder use the same name.
				string nextFolderName = SanitizePageOrActivityName(nextLevelFolderNames[i]);

				DataFolder currentProjectFolder = parentProject.GetFolder(nextFolderName);
                if (currentProjectFolder != null)
                {
                    parentProject = currentProjectFolder as MpsProject;
                }
                else
                {
                    // A missing level is created, added under its parent, and becomes the parent
                    // for the next segment.
                    MpsProject newProject = new MpsProject(nextFolderName);
                    parentProject.Add(newProject);
                    parentProject.SetOrderOf(newProject, null);
                    parentProject = newProject;
                }
			}
			// Returns the deepest folder, found or created.
			return parentProject;
		}

		private string SanitizePageOrActivityName(string pageOrActivityName)
		{
			// Empty or null names become "_" so a page or folder always gets a usable name.
			if (string.IsNullOrEmpty(pageOrActivityName))
			{
				return "_";
			}
			pageOrActivityName = pageOrActivityName.Trim();

			// Replace these as an array of chars.
			// '&' & '/' are special characters in menu items.
			// '\' is a file system path sep char
			// '~' is a special va printing char
			pageOrActivityName = pageOrActivityName.Replace('&', '_');
			pageOrActivityName = pageOrActivityName.Replace('/', '_');
			pageOrActivityName = pageOrActivityName.Replace('\\', '_');
			// Worked example: "  A&B/C~\"x\"  " trims and becomes "A_B_C-'x'".
			pageOrActivityName = pageOrActivityName.Replace('~', '-');
			pageOrActivityName = pageOrActivityName.Replace('\"', '\'');

			// Next, ensure something is left
			if (pageOrActivityName.Length == 0)
			{
				// Covers input that was only whitespace and trimmed to nothing.
				return "_";
			}
			return pageOrActivityName;
		}


		private void ThreadSafeSetStatusText(string message)
		{
			// Invoke is synchronous, so the worker waits until the status bar has been updated.
			_appMngr.AppUI.GetWindowsForm().Invoke(new MethodInvoker(delegate
			{
				_appMngr.AppUI.SetStatusText(message);
			}));
		}

		private void ThreadSafeReloadProjectTree()
		{
			// Null on the command-line path, where there is no tree to reload.
			if (_projectTree == null)
				return;

			_appMngr.AppUI.GetWindowsForm().Invoke(new MethodInvoker(delegate
			{
				_projectTree.ProjectRootTreeNode.ProjectFileChanged();
			}));
		}

		private void ThreadSafeDebugPrint(string message)
		{
			// Output goes to the script engine's debugger when one exists, and to Trace otherwise.
			if (_appMngr != null && _appMngr.ScriptEngine != null && _appMngr.ScriptEngine.Debugger != null)
			{
				_appMngr.AppUI.GetWindowsForm().Invoke(new MethodInvoker(delegate
				{
					_appMngr.ScriptEngine.Debugger.DebugPrint(message);
				}));
			}
			else
			{
				// When running from the command line there is no ScriptConsole/LogForm
				Trace.WriteLine("DbPrint: " + message);
			}
		}

		/// <summary>
		/// For LCL, run onPageGenerated event with named var decl'd so scripter 
		///     can create offscreen buttons that navigate to pages referenced in go-to-page actions in script.
		///     
		/// called recursively for pages with templates created on template stack.
		/// </summary>
		private void RunScript_LCL(MpsPage mpsPage, string folderPath, object variableValue, bool wasMadeFromTemplate)
		{
			// Builds the debug label: an int 5 gives "(Int32) '5'", and labels over 60 characters
			// are cut to 60 and end with "...".
			string valueString = "NULL";
			if (variableValue != null)
			{
				valueString = "(" + variableValue.GetType().Name + ") '" + variableValue + "'";
				if (valueString != null && valueString.Length > 60)
				{
					valueString = valueString.Substring(0, 60) + "...";
				}
			}
			string message = string.Format("Running Scripts on page '{0}\\{1}' var:{2})", folderPath, mpsPage.Name, valueString);
			ThreadSafeDebugPrint(message);

			using (Page page = PageOpen(mpsPage.RecordID))
			{
				// A page that cannot be opened is reported and skipped without saving.
				if( page == null )
				{
					ThreadSafeSetStatusText(String.Format("Could not open page with record id {0}, path {1}/{2}", mpsPage.RecordID, folderPath, mpsPage.Name));
					return;
				}
				// Sets the context's current page before the event fires.
				_context.SetCurrentPage(mpsPage);

				// Pages without a valid handler for the chosen event are left unchanged.
				if (page.Events.GetValidEvent(_scriptEventToRun) == null)
				{
					ThreadSafeSetStatusText(String.Format("No script found on page {0}\\{1}", folderPath, page.Name));
					return;
				}
				else
				{
					ThreadSafeSetStatusText(String.Format("Running script on page {0}\\{1}", folderPath, page.Name));
					ScriptConsole scriptConsole = _appMngr.ScriptEngine.Debugger as ScriptConsole;
					if (scriptConsole != null)
					{
						scriptConsole.ProjectContext = _context;
					}

					// set the variable conditionally.
					MpsVariableStore mpsVariableStore = null;
					if (variableValue != null)
					{
						// designVar is set only for pages built from queued requests; the store
						// that received it is kept so the variable can be removed from the same
						// place.
						mpsVariableStore = SetScriptVariable("designVar", variableValue) as MpsVariableStore;
					}

					_appMngr.AppUI.GetWindowsForm().Invoke(new MethodInvoker(delegate
					{
						// Sizes the off-screen main window to the page before firing the event on
						// the UI form.
						page.MainWindow.Size = page.BoundingBox.Size;
						page.HandleEvent(_scriptEventToRun);
					}));

					// Update the applications until there's nothing to update
					AseUpdateResult result = AseUpdateResult.Updated;
					// Calls _context.Update on the UI form until it returns NoUpdate or any result
					// other than Updated. Cancellation is checked only while updates continue, and
					// returning there skips the event clearing, designVar removal and save below.
					while (true)
					{
						_appMngr.AppUI.GetWindowsForm().Invoke(new MethodInvoker(delegate
						{
							result = _context.Update();
						}));

						if (result == AseUpdateResult.NoUpdate)
						{
							break;
						}
						else if (result == AseUpdateResult.Updated)
						{
							if (_workerLcl.CancellationPending)
							{
								return;
							}
							else
							{
								// keep going...
							}
						}
						else
						{
							//done
							break;
						}
					}

					// The non-short-circuit | evaluates both flags; either one being true blanks
					// the event, so the script is not saved with the page.
					if (_deleteScriptsWhenRun | wasMadeFromTemplate)
						page.Events[_scriptEventToRun] = string.Empty;


					// Every nested atom flagged DynamicArea is reflagged Savable before the save.
					RecurseOnAtomOpen(page, ChangeDynamicToSavable );

					// unset if set
					if (mpsVariableStore != null)
					{
						mpsVariableStore.RemoveVariable("designVar");
					}

					// Save the dirty page.
					_appMngr.AppUI.GetWindowsForm().Invoke(new MethodInvoker( delegate
					{
						// IsDirty is set explicitly so Save writes the page.
						page.IsDirty = true;
						page.Save();
					}));
				}
			}
		}		


		private void ApplyScriptVariables(Dictionary<string, object> vars)
		{
			// A settings section with no variables is skipped.
			if (vars == null)
				return;

			foreach (KeyValuePair<string, object> varSetting in vars)
			{
				SetScriptVariable(varSetting.Key, varSetting.Value);
			}
		}

		private IAseVariableStore SetScriptVariable(string varName, object var)
		{
			// AseVariable values, such as the ChildPages table, are stored as they are; anything
			// else, including null, is wrapped in an AseSingleVar. ClearScriptVariables and
			// RunScript rely on the wrapped null to blank a variable.
			if (var is AseVariable)
				return _context.SetVariable(varName, var as AseVariable);
			else
				return _context.SetVariable(varName, new AseSingleVar(var));
		}

		private object GetScriptVariable(string varName)
		{
			// Returns null when the name is not defined in the context.
			AseVarRef varRef = _context.GetVariable(varName);
			if (varRef != null)
				return varRef.Var;
			else
				return null;
		}

		private MpsPage CreatePageFromTemplate(string templatePath, MpsProject project, string pageName, bool replaceExisting)
		{
			MpsPage page = null;
			// Template paths are resolved from the root whether or not they start with a
			// separator.
			MpsPage template = GetRecordAbsolute(templatePath) as MpsPage;
			// Throws rather than returning null. ProcessQueuedPages catches it per request, but
			// CreateAndPopulatePage lets it reach CreateAllPages, which ends the whole run.
			if (template == null)
				throw new Exception(string.Format(CultureInfo.InvariantCulture,
					"Cannot find template page: \"{0}\"", templatePath));

			// Removing the old page first means the import can use pageName unchanged.
			if (replaceExisting)
			{
				//delete page before importing, page gets selected after import so we don't deal with names that exist
				MpsPage pageToRemove = project.GetPage(pageName);
				if(pageToRemove != null)
					pageToRemove.Delete();
			}
			DataRecord importedRecord;
			if (project.Import(_appMngr, template, pageName,out importedRecord ))
			{
				project.SetOrderOf(importedRecord, null);
				page = importedRecord as MpsPage;
				// Counts only successful imports; the count appears in the completion message and
				// numbers unnamed pages.
				++_pageCount;
			}
			else
			{
				page = null;
			}
			return page;
		}

		private void CreateAllPages()
		{
			// Connect to Database
			PelteMex.AseAtom.AseDbConnection dbClient = AseDbConnection.NewDbConnection(_settings.DbProviderType, _settings.DbConnectString);
			// The finally block closes the connection on success, on cancellation and on error.
			try
			{
				ReportProgress(0, "Connecting to database...");
				// A null client or a failed open becomes an exception, so e.Error carries the
				// message to the completion dialog.
				if (dbClient == null || !dbClient.OpenConnection())
				{
					throw new Exception("Unable to connect database.");
				}

				// Read hierarchy from database
				ContentDbHelper dbHelper = new ContentDbHelper(dbClient);

				// Later rows with a duplicate id overwrite earlier ones.
				foreach (var element in dbHelper.GetLanguageElementTypes())
				{
					_elementTypesById[element.LanguageElementTypeId] = element;
				}

				List<HierarchyNode> topLevelNodes = dbHelper.GetTopLevelNodes(_settings.HierarchyName);

                int i = 0;
				foreach (var topLevelNode in topLevelNodes)
				{
                    // Updating progess and creating page
                    ReportProgress(i / topLevelNodes.Count, "Create page for node " + topLevelNode.Name);
					// Top-level pages go into the configured output folder with no parent page; a
					// null name makes CreateAndPopulatePage read the name from the database.
					CreateAndPopulatePage(topLevelNode, _settings.OutputDirectory, null, dbClient, null);
                    i++;

					// Check and see if we are done
                    if (_worker.CancellationPending)
					{
						// Cancellation is seen only after a top-level node and its whole subtree
						// have been generated.
						return;
					}
				}
			}
			catch (Exception ex)
			{
				LogManager.LogSoftwareError(ex.ToString());
				// Logs the failure, then lets it propagate so the worker's completion handler
				// reports it.
				throw ex; // re-throw the exception after logging
			}
			finally
			{
				// Close Database
				if (dbClient != null)
					dbClient.CloseConnection();
			}
		}

		/// <summary>
		/// Depth-first. Each page is created from its template and its script runs; then the same
		/// steps repeat for every row the script added to ChildPages.
		/// </summary>
		private bool CreateAndPopulatePage(HierarchyNode node, string folderPath, string parentPagePath, AseDbConnection dbClient, string pageName)
		{
			// Read the page name from the database if not explicitly provided
            if (String.IsNullOrEmpty(pageName))
                pageName = GetNewPageDefaultName(node, dbClient);
			
			// Initialize folder path if null to indicate root
			if (String.IsNullOrEmpty(folderPath))
                folderPath = String.Empty;

			// Calculate the full path
			string fullPath = Path.Combine(folderPath, pageName);

			// Prepare the progress bar
			ReportProgress(
				string.Format(CultureInfo.InvariantCulture, "Generating page: \"{0}\"", fullPath));

			// Get the folder
			MpsProject project = GetRecordAbsolute(folderPath) as MpsProject;
			// The target folder must already exist; unlike the LCL path, folders are not created
			// here.
			if (project == null)
				throw new Exception(string.Format(CultureInfo.InvariantCulture,
					"Cannot find target folder : \"{0}\"", folderPath));
			
			// With overwriting on, an existing page at fullPath (for example "Out\Home") is
			// deleted before the template is copied.
			if (_settings.OverwriteExistingPages)
			{
				MpsPage page = GetRecordAbsolute(fullPath) as MpsPage;
				// Delete any existing page with the same name
				if (page != null)
				{
					page.Delete();
				}
			}


			// Get settings of the page template to be used
			var templateSettings = GetPageTemplateSettings(node);
			// Node name, then node type, then the default settings; a null result leaves no
			// template path.
			string templatePath = templateSettings == null ? null : templateSettings.TemplatePath;

			// Create new page from the template
			MpsPage mpsPage = CreatePageFromTemplate(templatePath, project, pageName, false);
			// A failed import stops this branch; no script runs and no children are built.
			if (mpsPage == null)
				return false;

			// Run script on page for customization 
			// This will populate some variables for us.
			AseTableVar childPagesTable = RunScript(mpsPage, node, templateSettings, folderPath, parentPagePath);

			// If the script requested, we build a list of new pages
			if (childPagesTable != null)
			{
				// ChildPages rows are read 1-based, hence i + 1 in CreateChildNode and below.
				for (int i = 0; i < childPagesTable.Count; ++i)
				{
					HierarchyNode childNode = CreateChildNode(childPagesTable, i);

                    // Check for page path from script or use the folder path if none is set.
					object pathData = childPagesTable.GetElement(i + 1, "PagePath");
					// A non-empty PagePath in the row overrides the parent's folder for that
					// child.
					string pagePath = pathData == null ? string.Empty : pathData.ToString();
					string currentFolderPath = string.IsNullOrEmpty(pagePath) ? folderPath : pagePath;

                    // **** Recursively do the same process for each child page
                    CreateAndPopulatePage(childNode, currentFolderPath, fullPath, dbClient, childNode.Name);
				}
			}

			return true;
		}

		/// <summary>
		/// Reads table row i + 1; the column names match those RunScript gives the ChildPages
		/// table.
		/// </summary>
		private static HierarchyNode CreateChildNode(AseTableVar childPagesTable, int i)
		{
			// Retrieve the name, node ID, and element ID
			HierarchyNode childNode = new HierarchyNode
			{
				NodeId = GetNullableInt(childPagesTable.GetElement(i + 1, "NodeId")),
				LanguageElementId = GetNullableInt(childPagesTable.GetElement(i + 1, "LanguageElementId")),
				LanguageElementTypeId = GetNullableInt(childPagesTable.GetElement(i + 1, "LanguageElementTypeId")),
				Name = Convert.ToString(childPagesTable.GetElement(i + 1, "PageName"), CultureInfo.InvariantCulture)
			};
			return childNode;
		}

		private static int? GetNullableInt(object element)
		{
			// A missing cell gives null; otherwise Convert.ToInt32 converts numbers and numeric
			// strings, such as "12", to 12.
			if (element == null)
			{
				return null;
			}
			else
			{
				return Convert.ToInt32(element,CultureInfo.InvariantCulture);
			}
		}

		private string GetNewPageDefaultName(HierarchyNode node, AseDbConnection dbClient)
		{
			// An unnamed node becomes "UnnamedPage_5" when four pages have been created so far.
			string pageName = string.IsNullOrEmpty(node.Name) ?
				string.Format(CultureInfo.InvariantCulture,"UnnamedPage_{0}", _pageCount + 1) : node.Name;
            // A localized label, chosen by the target culture, age range and zone, replaces the
            // name when the element and a matching text expression both exist.
            if (node.LanguageElementId != null)
            {
				ContentDbHelper dbHelper = new ContentDbHelper(dbClient);
                int ageRangeBit = dbHelper.GetAgeRangeBit(_settings.TargetAgeRange);
                int zoneBit = dbHelper.GetZoneBit(_settings.TargetZone);

                LanguageElement element = dbHelper.GetLanguageElementById((int)node.LanguageElementId);
                TextExpression textExpression = element == null ? null : dbHelper.GetTextExpression(element,
                    _settings.TargetCulture, ageRangeBit, zoneBit);
                if (textExpression != null)
                    pageName = textExpression.Label;
            }
            // The suffix is appended last, so "Home" with suffix "_en" gives "Home_en".
            if (!String.IsNullOrEmpty(_settings.PageNameSuffix))
                pageName += _settings.PageNameSuffix;
			return pageName;
		}

		private Page PageOpen(int recordID)
		{
            Page page = null;
			// The off-screen main window is used only on the UI form's thread; the caller disposes
			// the returned page.
			_appMngr.AppUI.GetWindowsForm().Invoke(new MethodInvoker(delegate
			{
				page = _mainWin.PageOpen(recordID);
			}));
			return page;
		}

		private AseTableVar RunScript(MpsPage mpsPage, HierarchyNode node, PageTemplateSettings templateSettings, string folderPath, string parentPagePath)
		{
			AseTableVar childPagesTable = null;
			using (Page atomPage = PageOpen(mpsPage.RecordID))
			{
				_context.SetCurrentPage(mpsPage);

				// Pages without a valid handler return null, so they get no children.
				ScriptEvent scriptEvent = atomPage.Events.GetValidEvent(_scriptEventToRun);
				if (scriptEvent == null)
				{
					ThreadSafeSetStatusText(string.Format(CultureInfo.InvariantCulture,
						"No script found on page {0}\\{1}", folderPath, atomPage.Name));
					return null;
				}
				else
				{
					ThreadSafeSetStatusText(string.Format(CultureInfo.InvariantCulture,
						"Running script on page {0}\\{1}", folderPath, atomPage.Name));
					// Database, audience and naming settings are exposed to the script before the
					// settings-file variables.
					SetScriptVariable("ContentDbConnectString", _settings.DbConnectString);
					SetScriptVariable("ContentDbProviderType", _settings.DbProviderType);
					SetScriptVariable ("AgeGroup", _settings.TargetAgeRange);
					SetScriptVariable ("Culture", _settings.TargetCulture);
					SetScriptVariable ("SymbolSetID", _settings.TargetSymbolSet);
					SetScriptVariable ("UserZone", _settings.TargetZone);
					SetScriptVariable ("PageNameSuffix", string.IsNullOrEmpty(_settings.PageNameSuffix) ? "" : _settings.PageNameSuffix);

					// Global variables are applied before template variables, so a template
					// variable with the same name wins.
					ApplyScriptVariables(_settings.GlobalScriptVariables);

					// Set the: PageFolderPath to u. 
					SetScriptVariable("PageFolderPath", folderPath);
					SetScriptVariable("ParentPagePath", parentPagePath);

					SetScriptVariable("PageLangEleID", node.LanguageElementId);
					SetScriptVariable("PageNodeID", node.NodeId);

					if (templateSettings != null)
						ApplyScriptVariables(templateSettings.ScriptVariables);

					// A fresh table per page, so rows from one page never leak into another page's
					// children.
					childPagesTable = new AseTableVar ("NodeId", "LanguageElementId", "LanguageElementTypeId", "PagePath", "PageName");
					SetScriptVariable ("ChildPages", childPagesTable);

					// Runs the script directly on the worker thread, not through Invoke as
					// RunScript_LCL does.
					_mainWin.EvaluateEvent(scriptEvent, new EventObjectSetting(EventObjectType.Page, atomPage));

					// Read back by name, since the script may have replaced the variable with a
					// new table.
					childPagesTable = GetScriptVariable("ChildPages") as AseTableVar;

					// Blanks the per-page and database variables. AgeGroup, Culture, SymbolSetID,
					// UserZone, PageNameSuffix and ParentPagePath stay set until the next page
					// overwrites them.
					SetScriptVariable("ChildPages", null);
					SetScriptVariable("PageNodeID", null);
					SetScriptVariable("PageLangEleID", null);
					SetScriptVariable("ContentDbConnectString", null);
					SetScriptVariable("ContentDbProviderType", null);
					SetScriptVariable("PageFolderPath", null);

					ClearScriptVariables(_settings.GlobalScriptVariables);
					if (templateSettings != null)
						ClearScriptVariables(templateSettings.ScriptVariables);

					// Blanks the handler so the saved copy no longer carries the generation
					// script.
					atomPage.Events[_scriptEventToRun]="";

                    RecurseOnAtomOpen(atomPage, ChangeDynamicToSavable);

					// Save Page
					atomPage.IsDirty = true;
					atomPage.Save();
					atomPage.Parent = null;  // Yes, needed to prevent the AtomOpen from trying to remove itself from parent's children.
				}
			}

			return childPagesTable;
		}

		private static void ChangeDynamicToSavable(Atom.Atom atom)
		{
			// Clears only the DynamicArea bit and sets Savable, keeping every other capability
			// bit.
			if ((atom).HasCapability(Capability.DynamicArea))
				atom.Capabilities = (atom.Capabilities & ~Capability.DynamicArea) | Capability.Savable;
		}

		private static void RecurseOnAtomOpen(AtomOpen openAtom, Action<Atom.Atom> atomAction)
		{
			// Pre-order: the action sees each atom before its children.
			foreach (var atom in openAtom.Children)
			{
				atomAction(atom);
				if (atom is AtomOpen)
				{
					RecurseOnAtomOpen(atom as AtomOpen, atomAction);
				}
			}
		}

		private void ClearScriptVariables(Dictionary<string, object> vars)
		{
			if (vars == null)
				return;
			foreach (KeyValuePair<string, object> varSetting in vars)
			{
				// Sets each named variable to a wrapped null instead of removing it.
				SetScriptVariable(varSetting.Key, null);
			}
		}

		/// <summary>
		/// Builds and opens a provider connection from the settings; any failure, including a
		/// failed Open, returns null.
		/// </summary>
		private DbConnection CreateDbConnection()
		{
			try
			{
				DbProviderFactory dbFactory = DbProviderFactories.GetFactory(_settings.DbProviderType);
				DbConnection conn = dbFactory.CreateConnection();
				if (conn != null)
				{
					conn.ConnectionString = _settings.DbConnectString;
					conn.Open();
				}
				return conn;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private PageTemplateSettings GetPageTemplateSettings(HierarchyNode node)
		{
			// An exact element-name match wins over a type match.
			string elementName = node.Name;
			PageTemplateSettings result = GetPageTemplateSettingsByElementName(elementName);
			if (result != null)
			{
				return result;
			}

			if (node.LanguageElementTypeId != null)
			{
				LanguageElementType element = null;
				// Type ids missing from the database map fall through to the default.
				if (_elementTypesById.TryGetValue((int)node.LanguageElementTypeId, out element))
				{
					result = GetPageTemplateSettingsByElementType(element.Description);
					if (result != null)
					{
						return result;
					}
				}
			}

			return _settings.DefaultTemplateSettings;
		}

		private PageTemplateSettings GetPageTemplateSettingsByElementType(string langEleTypeID)
		{
			PageTemplateSettings setting = null;
			_settings.PageTemplatesSettingsByElementType.TryGetValue(langEleTypeID, out setting);
			return setting;
		}

		private PageTemplateSettings GetPageTemplateSettingsByElementName(string langEleName)
		{
			PageTemplateSettings setting = null;
			_settings.PageTemplatesSettingsByElementName.TryGetValue(langEleName, out setting);
			return setting;
		}
		private void ReportProgress(int percent, string message)
		{
			// Stores the percentage so the message-only overload can repeat it.
			_percentDone = percent;
			_worker.ReportProgress(percent, message);
		}

		private void ReportProgress(string message)
		{
			_worker.ReportProgress(_percentDone, message);
		}

		static private PageGeneratorSettings PromptForSettings()
		{
			OpenFileDialog selectFileDlg = new OpenFileDialog();
			selectFileDlg.Title = "Locate Page Generator Settings";
			selectFileDlg.Filter = "Settings files (*.xml)|*.xml";
			// A cancelled dialog gives null, and GeneratePagesInteractive then returns without
			// starting the worker.
			if (selectFileDlg.ShowDialog() != DialogResult.OK)
				return null;

			PageGeneratorSettings settings = PageGeneratorSettings.LoadXml(selectFileDlg.FileName);
			// A file that loads as null is reported here, and the null still returns to the
			// caller.
			if (settings == null)
			{
				MessageBox.Show(string.Format(CultureInfo.InvariantCulture,
					"Failed to load page generator settings from path:\r\n\t\"{0}\"", 
					selectFileDlg.FileName));
			}
			return settings;
		}

		private void _progressDlg_CancelClicked(object sender, EventArgs e)
		{
			// Calls the progress handler directly, so the "waiting for worker" text shows at once
			// instead of at the next report.
			_worker.CancelAsync();
			_worker_ProgressChanged(this, new ProgressChangedEventArgs(0, ""));
		}
		#endregion


		#region Thread operations
		private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Closing with OK makes ShowDialog return OK, so GeneratePagesInteractive does not
			// call CancelAsync again.
			if (!_progressDlg.IsDisposed)
			{
				_progressDlg.DialogResult = DialogResult.OK;
				_progressDlg.Close();
			}

			// An error takes precedence over cancellation in the message shown.
			if (e.Error != null)
			{
				MessageBox.Show(e.Error.Message, "An error occurred while generating pages.");
			}
			else if (e.Cancelled)
			{
				MessageBox.Show("Page generation was canceled.");
			}
			else
			{
				MessageBox.Show(string.Format(CultureInfo.InvariantCulture,
					"Page generation completed!\r\nA total of {0} pages were created in:\r\n{1}",
					_pageCount, _settings.OutputDirectory),
					"Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Late progress events can arrive after GeneratePagesInteractive has disposed the
			// dialog.
			if (_progressDlg.IsDisposed)
				return;

			// Once cancellation is pending, the cancel notice replaces every later message.
			_progressDlg.ProgressMessage = _worker.CancellationPending ?
				"Page generation canceled.  Waiting for worker to quit..." : e.UserState.ToString();
			_progressDlg.ProgressBar.Value = e.ProgressPercentage;
		}

		private void _worker_DoWork(object sender, DoWorkEventArgs e)
		{
			CreateAllPages();
		}
		#endregion


		#region members

		/// <summary>
		/// Default true. When set, the LCL job also blanks every page's event after running it and
		/// deletes queued design-mode folders, pages and lclData at the end.
		/// </summary>
		public bool DeleteScriptsWhenRun
		{
			get { return _deleteScriptsWhenRun; }
			set { _deleteScriptsWhenRun = value; }
		}
		bool _deleteScriptsWhenRun = true;

		/// <summary>
		/// Event type used by both jobs; defaults to OnPageGenerated.
		/// </summary>
		public ScriptEventType ScriptEventToRun
		{
			get { return _scriptEventToRun; }
			set { _scriptEventToRun = value; }
		}
		ScriptEventType _scriptEventToRun = ScriptEventType.OnPageGenerated;


		private ProjectTree _projectTree;
		private AppMngr _appMngr;
		private MpsManager _mpsManager;
		private MpsContext _context;
		private MainWindow _mainWin;
		private PageGeneratorSettings _settings;
		/// <summary>
		/// Reset in GeneratePagesInteractive and incremented only by successful imports.
		/// </summary>
		private int _pageCount;
		private Dictionary<int, LanguageElementType> _elementTypesById;

		BackgroundWorker _worker;
		BackgroundWorker _workerLcl;
		/// <summary>
		/// Set per run by RunEventsLCL; true blanks events without running them.
		/// </summary>
		bool _lclDeleteScriptsOnly;

		/// <summary>
		/// Filled during the LCL walk and deleted only after queued pages are built, and only when
		/// DeleteScriptsWhenRun is set.
		/// </summary>
		private List<MpsProject> _projectsToDelete = new List<MpsProject>();
		private List<MpsPage> _pagesToDelete = new List<MpsPage>();
		
		/// <summary>
		/// Last explicit percentage, reused by message-only progress reports.
		/// </summary>
		private int _percentDone;
		private ProgressDlg _progressDlg;
		#endregion LCL area

		/// <summary>
		/// Signature of LclWorkerCompletedEvent; the sender is the generator whose LCL run
		/// finished.
		/// </summary>
		public delegate void LclWorkerCompleted(PageGenerator sender);
	}
}
