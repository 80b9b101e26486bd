/*
 * Opens a project file for read-write access, starts an AppMngr with FakeAppManager and
 * FakeSplashScreen, runs the page generator's LCL events with the last flag set to true, and waits
 * for the scripts to finish. Trace output for the run is appended to the given log file through a
 * listener added at the start and removed at the end. The class derives from MarshalByRefObject
 * and does all its work in its constructor, so creating an instance runs the job. Any failure is
 * logged and rethrown, and the finally block closes the project and the writer and removes the
 * listener.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;

using PelteMex.AppManager;
using PelteMex.AtlasCore.AppManager;
using ProjectSys;

using PelteMex.DesignerCore.LCL;
using PelteMex.Interfaces;

using PelteMex.AtlasCore;
using PelteMex.Atom;
using TextWriterTraceListener = System.Diagnostics.TextWriterTraceListener;

namespace PelteMex.DesignerCore
{
	/// <summary>
	/// Loosely-wrapped designer scripts that (currently) we call via remoting.
	/// </summary>
	public sealed class LCL_DeleteDesignScript : MarshalByRefObject
	{
        /// <summary>
        /// Runs the whole job synchronously, so any exception comes out of the constructor.
        /// </summary>
        public LCL_DeleteDesignScript(string projectPath, string logFileName)
        {
            LCL_DeleteDesignScript.DeleteDesignerScriptsOnProject(projectPath, logFileName);
        }

		/// <summary>
		/// The listener is attached before anything else so every later step, failures included,
		/// reaches the log, which is opened for append in UTF-8.
		/// </summary>
		private static void DeleteDesignerScriptsOnProject(string projectPath, string logFileName)
		{
            TextWriter tw = null;
            MpsManager manager = null;
            TextWriterTraceListener twListener = null;
			try
			{
                tw = new StreamWriter(logFileName, true, Encoding.UTF8);
                twListener = new TextWriterTraceListener(tw);
                Trace.Listeners.Add(twListener);

                Trace.WriteLine( string.Format("DeleteDesignerScriptsOnProject: projectPath='{0}', logFileName='{1}'", projectPath, logFileName) );

                // A missing file is logged and thrown before MpsManager is created, so the finally
                // block has no project to close.
                if (! File.Exists(projectPath))
                {
                    string msg = string.Format("LCL_DeleteDesignScript.DeleteDesignerScriptsOnProject() : Could not open project at path {0} - file does not exist.", projectPath);
                    Trace.WriteLine(msg);
                    throw new Exception(msg);
                }

                manager = new MpsManager();
                bool result = manager.Open(projectPath, FileAccess.ReadWrite, true);

                if (! result)
                {
                    throw new Exception(string.Format("LCL_DeleteDesignScript.DeleteDesignerScriptsOnProject() : Could not open project at path {0} - MpsManager.Open() returned false", projectPath));
                }

                Trace.WriteLine(string.Format("LCL_DeleteDesignScript.DeleteDesignerScriptsOnProject() : Opened project at path {0}", projectPath));

                // The inner finally shuts the app manager down even if generation throws. That
                // happens before the UI manager is disposed and before the outer finally closes
                // the project.
                using (FakeAppManager uiManager = new FakeAppManager())
                {
                    string recoveryMessage;
                    AppMngr appManager = null;
                    try
                    {
                        appManager = new AppMngr(uiManager, ProductType.ESA);
                        appManager.CorrelationId = "99";
                        appManager.InitApp(new FakeSplashScreen(), out recoveryMessage, true);
                        Trace.WriteLine( string.Format( "LCL_DeleteDesignScript.DeleteDesignerScriptsOnProject() : AppMngr.InitApp() - Recovery Message was: {0}", recoveryMessage ) );

                        PageGenerator generator = new PageGenerator();

                        // The true last argument is what sets this run apart from
                        // LCL_DesignScript's, which passes false. WaitForLclScriptCompletion holds
                        // the call until the started scripts finish.
                        generator.RunEventsLCL(appManager, manager, null, true);
                        generator.WaitForLclScriptCompletion();
                    }
                    finally
                    {
                        if (appManager != null)
                        {
                            appManager.Shutdown();
                        }
                    }
                }
			}
			catch(Exception ex)
			{
                // The failure is written while the listener is still attached. A bare throw keeps
                // the original stack trace.
                Trace.WriteLine( string.Format("LCL_DeleteDesignScript.DeleteDesignerScriptsOnProject() - Exception: {0}", ex.ToString()) );
                throw;
			}
			finally
			{
				// The project is closed first, then the writer, and the listener is removed from
				// Trace.Listeners last.
				if (manager != null)
				{
					manager.Close();
				}

                if (tw != null)
                {
                    tw.Close();
                }

                if (twListener != null)
                {
                    Trace.Listeners.Remove(twListener);
                }
			}
		}
    }
}
