using System;
using System.Windows.Forms;

namespace PelteMex.WinControls {
	/// <summary>
	/// Add support for clickthrough and cancelling activation.
	/// </summary>
	public class ToolStripEx : ToolStrip {
		public bool ClickThrough = false;
		public bool AllowActivate = true;
		public event EventHandler ChildActivate;

		protected override void WndProc(ref Message m) {
			// The base handler runs first, so its WM_MOUSEACTIVATE answer can be checked and
			// replaced.
			base.WndProc(ref m);
			// Do clickthrough
			if (ClickThrough && (m.Msg == 0x21 && (int)m.Result == 2)) {
				// Causes control under mouse to be activated.
				m.Result = AllowActivate ? (IntPtr)1 : (IntPtr)3;
			}
			// Notify of activation
			if (m.Msg == 0x21 && (int)m.Result == 1) {
				if (ChildActivate != null) {
					ChildActivate(this, EventArgs.Empty);
				}
			}
		}
	}
}
