/*
 * Builds a resizable dialog that hosts one browser control, chosen by search type, and titles the
 * window to match. The control fills the client area. A view mode saved by the control is used
 * first, and the per-type default applies only when no saved setting loads.
 */
using System.Windows.Forms;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.AppManager;


namespace PelteMex.Dialogs
{
	public class Browser : Form
	{
		private BrowserCtrlBase    _browser;

		public Browser(SearchType searchType, AppMngr appMngr)
		{
            InitializeComponent();             
            // Default view when no saved setting exists; only the Vocabulary case replaces large
            // icons with details.
            View view = View.LargeIcon;

			string strTitle = null;

			switch (searchType)
			{
				case SearchType.Page:
					strTitle = "Page Browser";
					_browser = new PageBrowser();
					break;

				case SearchType.Symbol:
					strTitle = "Symbol Manager";
                    _browser = new SymbolBrowser(appMngr);
					break;

                case SearchType.Vocabulary:
                    strTitle = "Dictionary Manager";
					_browser = new DictionaryBrowser();
                    view = View.Details;
                	break;

				case SearchType.All:
					_browser = new BrowserCtrl(SearchType.All);
					strTitle = "Browser";
					break;

                // Unlisted search types fall back to the same general browser and title as All.
                default:
                    _browser = new BrowserCtrl(SearchType.All);
                    strTitle = "Browser";
                	break;
			}

			this.Text = strTitle;
            // This is set after the switch so that every branch's control gets the manager,
            // including controls whose constructor did not take it.
            _browser.AppManager = appMngr;
			_browser.Dock = DockStyle.Fill;
            View searchView;
            // A true result means searchView holds a stored view that overrides the type's
            // default.
            if (_browser.LoadViewSetting(out searchView))
            {
                _browser.View = searchView;
            }
            else
            {
                _browser.View = view;
            }
			
			this.Controls.Add(_browser);
		}

		
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private System.ComponentModel.IContainer components;

		
		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // Browser
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "Browser";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Browser";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
