using System.Windows.Forms;
using PelteMex.Native;

namespace PelteMex.WinControls
{
	// Forward handing of return keypresses to generate lost focus para. reaction - see also code is TextPropertyEditor class
	public class PropertyNumericUpDown : NumericUpDown
	{
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if ((msg.Msg == NativeMethods.WM_KEYDOWN) && (keyData == Keys.Return))
			{
				// Enter is sent on as Tab, as in TextPropertyEditor, so leaving the field commits
				// the value.
				SendKeys.Send("\t");
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
