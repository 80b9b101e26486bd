/*
 * Shows the given warning text in a read-only, scrolling box. SetText moves the caret to the
 * start, and OK, Enter or Escape all give DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.TitanConverter
{
	/// <summary>
	/// Shows the conversion warnings after an import.
	/// </summary>
	public class WarningForm : Form
	{
		public WarningForm()
		{
			InitializeComponent();
		}

		public void SetText(string text)
		{
			warningTextBox.Text = text;
			warningTextBox.Select(0, 0);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			warningTextBox = new TextBox();
			okButton = new Button();
			this.SuspendLayout();
			//
			// warningTextBox
			//
			warningTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			warningTextBox.Location = new Point(12, 12);
			warningTextBox.Multiline = true;
			warningTextBox.Name = "warningTextBox";
			warningTextBox.ReadOnly = true;
			warningTextBox.ScrollBars = ScrollBars.Vertical;
			warningTextBox.Size = new Size(460, 300);
			warningTextBox.TabIndex = 1;
			//
			// okButton
			//
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.DialogResult = DialogResult.OK;
			okButton.Location = new Point(397, 322);
			okButton.Name = "okButton";
			okButton.Size = new Size(75, 23);
			okButton.TabIndex = 0;
			okButton.Text = "OK";
			okButton.UseVisualStyleBackColor = true;
			//
			// WarningForm
			//
			this.AcceptButton = okButton;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = okButton;
			this.ClientSize = new Size(484, 357);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.warningTextBox);
			this.Name = "WarningForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Evnelia Conversion Warnings";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private TextBox warningTextBox;
		private Button okButton;
		#endregion
	}
}
