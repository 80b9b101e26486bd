using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.DesignerCore
{
	/// <summary>
	/// A modal progress window for work that runs elsewhere: the owner sets the message and the bar,
	/// and closes it when the work ends. Cancel, when permitted, raises CancelClicked and leaves the
	/// window open until the owner closes it.
	/// </summary>
	public class ProgressDlg : Form
	{
		private Label _messageLbl;
		private ProgressBar _progressBar;
		private Button _cancelBtn;

		public event EventHandler CancelClicked;

		public ProgressDlg()
		{
			_messageLbl = new Label { AutoEllipsis = true, Location = new Point(12, 9), Size = new Size(360, 23) };
			_progressBar = new ProgressBar { Location = new Point(12, 35), Size = new Size(360, 23) };
			_cancelBtn = new Button { Location = new Point(297, 67), Size = new Size(75, 23), Text = "Cancel", Visible = false };
			_cancelBtn.Click += (s, e) => { _cancelBtn.Enabled = false; CancelClicked?.Invoke(this, EventArgs.Empty); };
			Controls.AddRange(new Control[] { _messageLbl, _progressBar, _cancelBtn });
			ClientSize = new Size(384, 102);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Progress";
		}

		public ProgressBar ProgressBar { get { return _progressBar; } }

		public string ProgressMessage
		{
			get { return _messageLbl.Text; }
			set { _messageLbl.Text = value; }
		}

		public bool PermitCancel
		{
			get { return _cancelBtn.Visible; }
			set { _cancelBtn.Visible = value; }
		}
	}
}
