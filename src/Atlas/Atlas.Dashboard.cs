using System.Linq;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Services.Extensions;

namespace PelteMex.Atlas
{
	/// <summary>
	/// The Dashboard: the home screen of local, online and recent activities. It fills the window in
	/// place of the page designer and hands the projects it opens to the designer. It is made when
	/// first shown: it starts the online services as it loads.
	/// </summary>
	public partial class Atlas
	{
		private Dashboard _dashboard;

		public Dashboard Dashboard { get { return _dashboard; } }

		private void CreateDashboard()
		{
			_dashboard = new Dashboard(_appMngr, _recentProjects) { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill };
			_dashboard.OnProjectEdit += delegate(string path, string name) { OpenProject(path); };
			_dashboard.OnProjectPlay += delegate(string path, string name) { if (OpenProject(path)) SetMode(ApplicationMode.Use); };
			_dashboard.OnOpenProject += delegate { string file; if (OpenProjectDlg(out file)) OpenProject(file); };
			_dashboard.OnNewProject += delegate { ShowNewProject(); };
			Controls.Add(_dashboard);
		}

		partial void ShowDashboard(bool show)
		{
			if (show && _dashboard == null)
				CreateDashboard();
			_pageDesignCtrl.Visible = !show;
			_toolPanel.Visible = !show && CurrentWindow != null && CurrentWindow.Mode == ApplicationMode.Design && _toolPanel.Controls.Count > 0;
			if (_dashboard != null)
				_dashboard.Visible = show;
			if (show)
				_dashboard.BringToFront();
		}

		/// <summary>
		/// An online activity asked for from the command line (bmo://edit/ID): the request goes to the app
		/// manager, and the Dashboard takes it on its online tab, at its start or, where it runs, now. The
		/// link's numbers end with the account's id and the activity's, as in
		/// BmoEditActivityRequest-[version]-[user id]-[activity id]; a link with the activity's alone is
		/// for the account signed in here, taken once signed in where nobody is yet (ToggleLoginText).
		/// </summary>
		partial void OnOnlineRequest(string url)
		{
			long id;
			long[] ids = url.Split('/', '-').Where(s => long.TryParse(s, out id)).Select(long.Parse).ToArray();
			if (ids.Length > 0)
				_appMngr.FireBmoEditActivityRequestEvent(ids[ids.Length - 1], ids.Length > 1 ? ids[ids.Length - 2] : _appMngr.GetBmoUserID());
			ShowDashboard(true);
			_dashboard.ExternalHandleInitialOnlineActivity(false).DoNotWait();
		}
	}
}
