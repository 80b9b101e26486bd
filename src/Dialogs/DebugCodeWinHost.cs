using System.Windows.Forms;
using PelteMex.AseCodeEditor;
using PelteMex.AseCodeGenerator;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Hosts the script console's code window: it shows the script being debugged and marks the
	/// current line. Parameters are not edited here, so the editor and browser requests change
	/// nothing.
	/// </summary>
	public class DebugCodeWinHost : ControlHost, ICodeWinHost
	{
		private CodeWin _codeWin;

		public CodeWin CodeWin { get { return _codeWin; } }

		public DebugCodeWinHost(AseCodeGen codeGen)
		{
			_codeWin = new CodeWin(this, codeGen);
			SetHostedControl(_codeWin);
		}

		public void SetFont(System.Drawing.Font font)
		{
		}

		public void NotifyMsg(string title, string msg)
		{
			MessageBox.Show(this, msg, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public string DisplayEditor(CodeParamChunk param, int x, int y, out CodeWinHostResult res)
		{
			res = CodeWinHostResult.None;
			return null;
		}

		public string DisplayBrowser(CodeParamChunk param, int x, int y, out CodeWinHostResult res)
		{
			res = CodeWinHostResult.None;
			return null;
		}
	}
}
