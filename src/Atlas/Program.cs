using System;
using System.Windows.Forms;
using PelteMex.DesignerCore;
using PelteMex.Core;
using PelteMex.Interfaces;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;

namespace PelteMex.Atlas
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			SingletonAppHelper singleton = new SingletonAppHelper("BMS_APPLICATION");
			try
			{
				if (singleton.CheckForOtherInstances())
				{
					// Another instance already exists, so we can exit.
					Application.ExitThread();
					return;
				}

				// ThrowException stops WinForms from showing its own dialog for UI-thread errors,
				// so they reach the AppDomain handler below and show there.
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
				AppDomain.CurrentDomain.UnhandledException +=new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
				Application.EnableVisualStyles();
				Application.SetCompatibleTextRenderingDefault(false);

				// The licence check: the program runs only where it lets it.
				ProductRegistration.RunRegistrationLoop(Application.ProductVersion, EvneliaStudioProductId, "Evnelia Studio");
				if (!ProductRegistration.AllowedToRun)
					return;

				Application.Run(OpenMainWindow(singleton, Environment.GetCommandLineArgs()));
				ProductRegistration.EndSession();
			}
			finally
			{
				// Runs on every exit path, including the early return, so the single-instance hold
				// is released.
				singleton.Dispose();
			}
		}

		/// <summary>The licensing product id of this program.</summary>
		private const long EvneliaStudioProductId = 9;

		/// <summary>
		/// What the start does behind the licence check: creates the main window and sets it going.
		/// </summary>
		internal static Atlas OpenMainWindow(SingletonAppHelper singleton, string[] commandLine)
		{
			Atlas theForm = new Atlas();
			theForm.CommandLine = commandLine;

			// The handler is set before init so requests passed on from a second copy reach
			// this window.
			singleton.AppVerbHandler = theForm.OnIncomingAppVerb;
			ISplashScreen splash = new Splash(null, null, PelteMex.DesignerCore.Properties.Resources.splash);

			theForm.init(ProductType.BMS, splash);

			theForm.initComplete(splash);
			return theForm;
		}

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			MessageBox.Show(e.ExceptionObject.ToString(), "Global Unhandled Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
