/*
 * Provides a user control that shows a message window inside an embedded borderless host form.
 * After construction, Init must be called with an app manager: it creates the host, attaches a
 * cleared message window to it, and adds the host as a non-top-level child. If the owner object is
 * an Atom, its background colour, gradient colour and gradient style are copied onto the message
 * window. A size handler keeps the host filling the control.
 */
namespace PelteMex.Dialogs {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using ProjectSys;
	using PelteMex.AppManager;
	using PelteMex.Atom;
	using PelteMex.Atlas;
	using PelteMex.Dialogs;
	using PelteMex.WinControls;
	using DataManager;
	using PelteMex.Themes;
	using System.ComponentModel;

	public class MessageWindowControl : System.Windows.Forms.UserControl {
		private MainWndHost _mainWndHost;
		private MessageWindow _msgWnd;
		private AppMngr _appMngr;
		private IContainer components;

		public MessageWindowControl() {
			InitializeComponent();
			this.SizeChanged += new EventHandler(MessageWindowControl_SizeChanged);
		}

		public MessageWindow MessageWindow {
			get { return _msgWnd; }
		}

		public MainWndHost MainWndHost {
			get { return _mainWndHost; }
		}

		public void Init(AppMngr appMngr) {
			Init(appMngr, null);
		}

		public void Init(AppMngr appMngr, object ownerObj) {
			_appMngr = appMngr;
			CreateAndHostMessageWindow(ownerObj);
		}

		/// <summary>
		/// With no app manager this returns early, so both public properties stay null. Each call
		/// with one creates a new host and adds it to Controls.
		/// </summary>
		private void CreateAndHostMessageWindow(object ownerObj) {
			if (_appMngr == null) {
				return;
			}
			_mainWndHost = new MainWndHost(_appMngr, null, null, 0, 0, 0, 0, FormBorderStyle.None, "");
			_mainWndHost.DialogMode = MainWindowDialogRetrievalMode.Child;

			_msgWnd = new MessageWindow(_mainWndHost.MainWindow);
			_msgWnd.SymbolMode = SymbolMode.On;
			_msgWnd.BoundingBox = new Rectangle(0, 0, 0, 0);
			_msgWnd.Clear();
			_msgWnd.AudioCue = " ";
			// An owner that is not an Atom is ignored, and the message window keeps its default
			// background.
			if (ownerObj != null) {
				Atom ownerAtom = ownerObj as Atom;
				if (ownerAtom != null) {
					_msgWnd.BgColor = (ThemeColorRef)ownerAtom.BgColor.CurVal;
					_msgWnd.BgGradientColor = (ThemeColorRef)ownerAtom.BgGradientColor.CurVal;
					_msgWnd.BgGradient = (ThemeEnumRef<ThemeGradient>)ownerAtom.BgGradient.CurVal;
				}
			}
			_mainWndHost.SetHostedAtom(_msgWnd);

			// A Form must have TopLevel set to false before WinForms lets it be added to another
			// control's Controls collection.
			_mainWndHost.TopLevel = false;
			_mainWndHost.Visible = true;
			this.Controls.Add(_mainWndHost);
			// This sizes the host at once, because SizeChanged fires only when the control's size
			// changes later.
			MessageWindowControl_SizeChanged(this, EventArgs.Empty);
		}

		private void MessageWindowControl_SizeChanged(object sender, System.EventArgs e) {
			// Resizes that happen before Init, or after an Init without an app manager, find no
			// host and change nothing.
			if (_mainWndHost == null) {
				return;
			}
			_mainWndHost.Location = this.ClientRectangle.Location;
			_mainWndHost.Size = this.Size;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// MessageWindowControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Name = "MessageWindowControl";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
