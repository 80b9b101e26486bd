/*
 * Runs a project's designer LCL scripts: it opens the project file for read-write access, starts
 * an AppMngr with FakeAppManager and FakeSplashScreen, runs the page generator's LCL events with
 * the last flag set to false, and waits for them to finish. Trace output is appended to the given
 * log file through a listener that exists only for the run. The URL-taking entry points first
 * store the LCL data and media URLs in LCL_Helpers, and the two-argument run logs whatever URLs
 * LCL_Helpers holds at that point. The constructors do the whole job, so creating an instance, for
 * example across a remoting boundary, runs it; errors are logged and rethrown, and the project,
 * writer and listener are released on every path.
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
    /// Designer Command-Line Run-Events.
    /// Pass in a project path and a log file.
	/// </summary>
	public sealed class LCL_DesignScript : MarshalByRefObject
	{
        /// <summary>
        /// Runs with whatever LCL URLs LCL_Helpers already holds.
        /// </summary>
        public LCL_DesignScript(string projectPath, string logFileName)
        {
            LCL_DesignScript.RunDesignerScriptsOnProject(projectPath, logFileName);
        }

        /// <summary>
        /// Stores both URLs in LCL_Helpers before the run so the scripts and the log use them.
        /// </summary>
        public LCL_DesignScript(string projectPath, string logFileName, 
            string lclDataUrl, 
            string lclMediaUrl)
        {
            LCL_Helpers.SetLclDataUrl(lclDataUrl);
            LCL_Helpers.SetLclMediaUrl(lclMediaUrl);

            LCL_DesignScript.RunDesignerScriptsOnProject(projectPath, logFileName, lclDataUrl, lclMediaUrl);
        }

        /// <summary>
        /// Static entry point that stores both URLs and then runs the two-argument version, for
        /// callers that do not need an instance.
        /// </summary>
        public static void RunDesignerScriptsOnProject(string projectPath, string logFileName,
            string lclDataUrl,
            string lclMediaUrl)
        {
            LCL_Helpers.SetLclDataUrl(lclDataUrl);
            LCL_Helpers.SetLclMediaUrl(lclMediaUrl);

            LCL_DesignScript.RunDesignerScriptsOnProject(projectPath, logFileName);
        }

		/// <summary>
		/// The listener is attached first so the URL and path lines and any failure all go into the
		/// log, which is opened for append in UTF-8.
		/// </summary>
		public static void RunDesignerScriptsOnProject(string projectPath, string logFileName)
		{
            TextWriter tw = null;
            MpsManager manager = null;
            TextWriterTraceListener twListener = null;
			try
			{
                tw = new StreamWriter(logFileName, true, Encoding.UTF8);
                twListener = new TextWriterTraceListener(tw);
                Trace.Listeners.Add(twListener);

                // Logs the URLs as currently held in LCL_Helpers, not values passed to this
                // method.
                Trace.WriteLine( string.Format("RunDesignerScriptsOnProject: Using LCL Data URL '{0}' and media URL '{1}' (URLS should be merely http://host:port - no trailing slash)", LCL_Helpers.GetLclDataUrl(), LCL_Helpers.GetLclMediaUrl()) );
                Trace.WriteLine( string.Format("RunDesignerScriptsOnProject: projectPath='{0}', logFileName='{1}'", projectPath, logFileName) );

                // A missing file throws before MpsManager exists, so the finally block only closes
                // the writer and removes the listener.
                if (! File.Exists(projectPath))
                {
                    throw new Exception(string.Format("LCL_DesignScript.RunDesignerScriptsOnProject() : Could not open project at path {0} - file does not exist.", projectPath));
                }

                manager = new MpsManager();
                bool result = manager.Open(projectPath, FileAccess.ReadWrite, true);

                if (! result)
                {
                    throw new Exception(string.Format("LCL_DesignScript.RunDesignerScriptsOnProject() : Could not open project at path {0} - MpsManager.Open() returned false", projectPath));
                }

                Trace.WriteLine(string.Format("LCL_DesignScript.RunDesignerScriptsOnProject() : Opened project at path {0}", projectPath));

                using (FakeAppManager uiManager = new FakeAppManager())
                {
                    string recoveryMessage;
                    AppMngr appManager = null;
                    // The app manager is shut down in its own finally, before the UI manager is
                    // disposed and before the project is closed.
                    try
                    {
                        appManager = new AppMngr(uiManager, ProductType.ESA);
                        appManager.CorrelationId = "99";
                        appManager.InitApp(new FakeSplashScreen(), out recoveryMessage, true);
                        Trace.WriteLine( string.Format( "LCL_DesignScript.RunDesignerScriptsOnProject() : AppMngr.InitApp() - Recovery Message was: {0}", recoveryMessage ) );

                        PageGenerator generator = new PageGenerator();

                        // Passing false as the last argument is what separates a normal run from
                        // LCL_DeleteDesignScript, which passes true. The wait keeps the project
                        // open until the scripts are done.
                        generator.RunEventsLCL(appManager, manager, null, false);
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
                // Logged while the listener is still attached; the bare throw keeps the original
                // stack trace for the caller.
                Trace.WriteLine( string.Format("LCL_DesignScript.RunDesignerScriptsOnProject() - Exception: {0}", ex.ToString()) );
                throw;
			}
			finally
			{
				// Clean-up order: close the project, close the writer, then remove the listener
				// from Trace.Listeners.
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
