using System.Windows.Forms;

namespace PelteMex.WinControls {
	/// <summary>
	/// Add support for disabling keyboard input.
	/// </summary>
	public class TextBoxEx : TextBox {
		/// <summary>
		/// Whether or not user can type in the textbox.
		/// </summary>
		public bool Editable = true;

		/// <summary>
		/// Interception override.
		/// </summary>
		protected override void WndProc(ref Message m) {
			// Only the keyboard messages are dropped. Paste by mouse menu and setting Text in code
			// still work.
			if (!Editable) {
				if (m.Msg == 0x100 || m.Msg == 0x101 || m.Msg == 0x102) {
					// Intercept: WM_KEYDOWN(0x100) WM_KEYUP(0x101) WM_CHAR(0x102)
					return;
				}
			}

			base.WndProc(ref m);
		}
	}
}
