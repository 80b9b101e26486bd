/*
 * Shows a page as a popup, either inside its own SysPopupHost window or through the base Page
 * popup path. ShowPopup takes the host-window route when the main window is itself hosted by a
 * SysPopupHost or the page is in design mode. Close then closes that host with a Cancel return;
 * without a host it uses the base close.
 */
using System.Xml.XPath;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.LWData;
using PelteMex.Interfaces;

namespace PelteMex.Atom
{
	public class SysPopupHost : MainWndHost
	{
		public SysPopupHost(AppMngr appMngr, Atom atom, int x, int y, int width, int height, FormBorderStyle borderStyle, string title) :
			base(appMngr, null, atom, x, y, width, height, borderStyle, title)
		{
		}
	}


	public class SystemPopup : Page
	{

		#region Fields..

		protected SysPopupHost _atomHost;

		#endregion Fields..

		#region Properties...

		// title of popup
		public virtual string Title
		{
			get {return Name;}
		}

		public override bool UseCaching
		{
			get
			{
				return false;
			}
		}

		#endregion Properties...

		#region Constructors...
		public SystemPopup(MainWindow mainWindow) : base(mainWindow)
		{
		}
		#endregion Constructors...

		public override bool ShowPopup(bool bModal, Color overlayColor, Point offset, HorizontalJust hJust, VerticalJust vJust)
		{
			return ShowPopup(bModal, overlayColor, offset, hJust, vJust, FormBorderStyle.None);
		}

		public bool ShowPopup(bool bModal, Color overlayColor, Point offset,
			HorizontalJust hJust, VerticalJust vJust, FormBorderStyle borderStyle)
		{
			// Only this branch sets _atomHost, and Close relies on that field to tell which of the
			// two paths opened the popup.
			if (_mainWindow.MainWindowHost is SysPopupHost || this.Mode == ApplicationMode.Design)
			{
				// The host window is sized to the page's bounding box, takes the page title, and
				// gets the requested border style (None when called through the override).
				_atomHost = new SysPopupHost(AppMngr, this, 0, 0, this.BoundingBox.Width, this.BoundingBox.Height, borderStyle, this.Title);
				_atomHost.StartPosition = FormStartPosition.CenterParent;
				_atomHost.ShowInTaskbar = false;
				// kluge to overcome MainWindowHost setting this
				_atomHost.StartPosition = FormStartPosition.CenterParent;
				_atomHost.ShowInTaskbar = false;
                // A modal show blocks until the host closes, while a non-modal show makes the host
                // visible and returns at once; both report success.
                if (bModal)
                    _atomHost.ShowDialog();
                else
                    _atomHost.Visible = true;

                return true;
			}
			else
				return base.ShowPopup(bModal, overlayColor, offset, hJust, vJust);
		}


		public override void PositionPageInMainWindow(Point offset, HorizontalJust hJust, VerticalJust vJust)
		{
			SetPosition(offset, hJust, vJust);
		}

		public override void Close()
		{
			if (_atomHost != null)
			{
				DialogReturn  = DialogReturn.Cancel;
				_atomHost.Close();
			}
			else
				base.Close ();
		}
	}
}
