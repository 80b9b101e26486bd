/*
 * Shows a fixed-size notice, centred on its parent, saying the account administrator ended the
 * session; with no control box, its single button (also the Enter key's accept button) is the way
 * to close it, returning DialogResult.OK.
 */
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
    public class SessionTerminatedDlg : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// This is the "Exit Application" button; it only sets the dialog result, so the caller
        /// decides what to do after the dialog closes.
        /// </summary>
        private Button _saveBtn;
        public SessionTerminatedDlg()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this._saveBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(347, 47);
            this.label1.TabIndex = 0;
            this.label1.Text = "Your session has been terminated by the administrator of the account for re-use o" +
                "n another computer.";
            // 
            // _saveBtn
            // 
            this._saveBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._saveBtn.Location = new System.Drawing.Point(127, 52);
            this._saveBtn.Name = "_saveBtn";
            this._saveBtn.Size = new System.Drawing.Size(120, 23);
            this._saveBtn.TabIndex = 1;
            this._saveBtn.Text = "Exit Application";
            this._saveBtn.UseVisualStyleBackColor = true;
            // 
            // SessionTerminatedDlg
            // 
            this.AcceptButton = this._saveBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(374, 85);
            this.ControlBox = false;
            this.Controls.Add(this._saveBtn);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "SessionTerminatedDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Session Terminated";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
