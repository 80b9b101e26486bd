using System;
using System.Windows.Forms;

namespace PelteMex.WinControls {
	/// <summary>
	/// Add support for cancelling activation.
	/// </summary>
	public class ToolStripDropDownMenuEx : ToolStripDropDownMenu {
		public bool AllowActivate = true;

		protected override void WndProc(ref Message m) {
			base.WndProc(ref m);
			// Cancel activation
			if (m.Msg == 0x21 && (int)m.Result == 0x01) {
				m.Result = AllowActivate ? (IntPtr)1 : (IntPtr)3;
			}
		}
	}
}
