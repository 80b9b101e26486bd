using System;
using System.Windows.Forms;
using PelteMex.DesignerCore.Presentation;
using PelteMex.DesignerCore;
using PelteMex.DesignerCore.PelteMexTalkingOverlay;
using PelteMex.Atlas.Events;
using PelteMex.CommonControls;
using PelteMex.Core;
using PelteMex.Interfaces;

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
				Atlas theForm = new Atlas();

				// The handler is set before init so requests passed on from a second copy reach
				// this window.
				singleton.AppVerbHandler = theForm.OnIncomingAppVerb;
				ISplashScreen splash = new Splash(null, null, PelteMex.DesignerCore.Properties.Resources.splash);

				theForm.init(ProductType.BMS, splash);

				theForm.initComplete(splash);

				Application.Run(theForm);
			}
			finally
			{
				// Runs on every exit path, including the early return, so the single-instance hold
				// is released.
				singleton.Dispose();
			}
		}

		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			MessageBox.Show(e.ExceptionObject.ToString(), "Global Unhandled Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
