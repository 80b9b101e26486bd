using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// Shows the steps of an import that runs on a background worker; Cancel asks the worker to
	/// stop between boards.
	/// </summary>
	public class ProgressForm : Form
	{
		private BackgroundWorker _worker;

		public ProgressForm(BackgroundWorker worker)
		{
			InitializeComponent();
			_worker = worker;
		}

		public void SetMaximum(int maximum)
		{
			progressBar.Maximum = maximum;
		}

		/// <summary>
		/// The worker reports the step number as its progress and the step's text as its state.
		/// </summary>
		public void UpdateProgress(object sender, ProgressChangedEventArgs e)
		{
			progressBar.Value = System.Math.Min(e.ProgressPercentage, progressBar.Maximum);
			messageLabel.Text = e.UserState as string;
		}

		/// <summary>
		/// Closes the form once the work is done.
		/// </summary>
		public void Dismiss()
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			cancelButton.Enabled = false;
			messageLabel.Text = "Cancelling...";
			_worker.CancelAsync();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			messageLabel = new Label();
			progressBar = new ProgressBar();
			cancelButton = new Button();
			this.SuspendLayout();
			//
			// messageLabel
			//
			messageLabel.AutoEllipsis = true;
			messageLabel.Location = new Point(12, 9);
			messageLabel.Name = "messageLabel";
			messageLabel.Size = new Size(360, 23);
			messageLabel.TabIndex = 0;
			//
			// progressBar
			//
			progressBar.Location = new Point(12, 35);
			progressBar.Name = "progressBar";
			progressBar.Size = new Size(360, 23);
			progressBar.TabIndex = 1;
			//
			// cancelButton
			//
			cancelButton.Location = new Point(297, 67);
			cancelButton.Name = "cancelButton";
			cancelButton.Size = new Size(75, 23);
			cancelButton.TabIndex = 2;
			cancelButton.Text = "Cancel";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			//
			// ProgressForm
			//
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(384, 102);
			this.ControlBox = false;
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.messageLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Evnelia Import";
			this.ResumeLayout(false);
		}
		private Label messageLabel;
		private ProgressBar progressBar;
		private Button cancelButton;
		#endregion
	}
}
