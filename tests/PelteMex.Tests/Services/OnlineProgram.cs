using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.DesignerCore.Dashboard;
using PelteMex.Services;
using Xunit;

namespace PelteMex.Tests.Services
{
	/// <summary>
	/// The started program as it joins the online services: its app manager, the Dashboard's start
	/// (which starts the health check, takes refreshed tokens and starts the sync loop) and the
	/// classes the Dashboard calls for its online tab, sign-in, Move and download. The Dashboard's
	/// own tiles and dialogs are not driven: under libgdiplus their font, a private font
	/// collection, can't be measured, so its display stops at its first list.
	/// </summary>
	internal static class OnlineProgram
	{
		/// <summary>The started program's app manager, once the Dashboard's start has reached its first list.</summary>
		public static AppMngr App
		{
			get
			{
				Control count = StartedProgram.Atlas.Dashboard.Controls.Find("activitiesLabel", true)[0];
				WaitFor(() => count.Text.StartsWith("Activities ("));
				return StartedProgram.AppMngr;
			}
		}

		/// <summary>Lets the program run until done holds, for at most the given time.</summary>
		public static void WaitFor(Func<bool> done, int seconds = 60)
		{
			DateTime until = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < until)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done(), "timed out");
		}

		/// <summary>Lets the program run until the task is done, and gives its result.</summary>
		public static T Await<T>(Task<T> task)
		{
			WaitFor(() => task.IsCompleted);
			return task.GetAwaiter().GetResult();
		}

		public static void Await(Task task)
		{
			WaitFor(() => task.IsCompleted);
			task.GetAwaiter().GetResult();
		}

		/// <summary>Signs in as "My Evnelia" and Move do: the sign-in window, then the tokens kept by the app manager.</summary>
		public static AppMngr SignIn()
		{
			AppMngr app = App;
			Assert.Equal(LoginRequiredResult.NotRequired, Await(new BrowserLogin(app).Login()));
			return app;
		}

		/// <summary>Signs out as the Dashboard does where the stored account has no online account.</summary>
		public static void SignOut()
		{
			Await(new BrowserLogout(App).Logout());
		}

		public static List<Folder> Folders(ServicesStatus status)
		{
			return Await(new PelteMex.Atlas.FolderList().LoadOnline(App, CancellationToken.None, status));
		}

		/// <summary>The local projects folder, the Dashboard's "On This Computer".</summary>
		public static string ProjectsFolder
		{
			get { return App.AppUI.AppStrings[(int)AppString.UserProjectsDir]; }
		}

		/// <summary>The online tab's activities, as the Dashboard loads them.</summary>
		public static PelteMex.Atlas.OnlineActivityResult OnlineTab(List<Folder> folders, ServicesStatus status)
		{
			var list = new PelteMex.Atlas.ActivityList(App, StartedProgram.Atlas.RecentProjects);
			return Await(list.LoadOnline(ProjectsFolder, folders, CancellationToken.None, false, status));
		}
	}
}
