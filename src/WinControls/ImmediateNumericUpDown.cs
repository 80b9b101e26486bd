using System;
using System.Globalization;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// A NumericUpDown whose Value follows the text as it is typed, so ValueChanged fires on each
	/// keystroke that leaves a number within Minimum and Maximum, not only when focus leaves.
	/// </summary>
	public class ImmediateNumericUpDown : NumericUpDown
	{
		private bool _inSetValue;

		protected override void OnTextBoxTextChanged(object source, EventArgs e)
		{
			base.OnTextBoxTextChanged(source, e);

			decimal value;
			if (_inSetValue || !decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value)
				|| value < Minimum || value > Maximum)
				return;

			// Value is only set here, never read: reading it mid-edit would parse the text itself.
			// Setting a new Value rewrites the text, which would move the caret to the start.
			TextBox edit = source as TextBox;
			int caret = (edit != null) ? edit.SelectionStart : 0;
			_inSetValue = true;
			Value = value;
			_inSetValue = false;
			if (edit != null)
				edit.SelectionStart = Math.Min(caret, edit.TextLength);
		}

		/// <summary>
		/// Text the control writes itself shows its Value rounded to DecimalPlaces: it is not taken
		/// back as the value (a 0.052 shown with no decimals would become 0).
		/// </summary>
		protected override void UpdateEditText()
		{
			bool inSetValue = _inSetValue;
			_inSetValue = true;
			base.UpdateEditText();
			_inSetValue = inSetValue;
		}
	}
}
