/*
 * Numbers-only text editor: key-down events other than digits, period, minus, editing and
 * navigation keys are suppressed before the base editor handles them.
 */
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	// A text-base property editor for numbers only.
	public class ValuePropertyEditor : TextPropertyEditor
	{
		protected override void OnKeyDown(KeyEventArgs e)
		{
			bool allow = true;

			// Allow cursor keys and backspace/delete, and control keys?
			bool isNumeric = (((e.KeyCode >= Keys.D0) && (e.KeyCode <= Keys.D9)) ||
							 ((e.KeyCode >= Keys.NumPad0) && (e.KeyCode <= Keys.NumPad9)) ||
						      (e.KeyCode == Keys.OemPeriod) || (e.KeyCode == Keys.OemMinus))
							 && !(e.Modifiers == Keys.Shift);
						
			bool isShortcut = (e.KeyCode == Keys.A) && (e.Modifiers == Keys.Control);

			// && binds tighter than ||, so Delete and Back pass with any modifiers, while Z, X, C
			// and V need Ctrl alone.
			bool isText = (e.KeyCode == Keys.Z || e.KeyCode == Keys.X || e.KeyCode == Keys.C || e.KeyCode == Keys.V)
							&& (e.Modifiers == Keys.Control)
							|| (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back);

			bool isArrow = (e.KeyCode == Keys.Up || e.KeyCode == Keys.Right || e.KeyCode == Keys.Down || e.KeyCode == Keys.Left
							|| e.KeyCode == Keys.Home || e.KeyCode == Keys.End);

			if (!(isNumeric || isText || isArrow)) {
				// Ctrl+A is not an allowed key, so it selects all text here and is then still
				// suppressed.
				if (isShortcut)
					SelectAll();
				allow = false;
			}

			if (!allow) {
				e.SuppressKeyPress = true;
				e.Handled = true;
			} else {
				base.OnKeyDown(e);
			}
		}

	}
}
