namespace PelteMex.Dialogs
{
    partial class CdKeyDisabledDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._saveBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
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
            // label1
            // 
            this.label1.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(347, 40);
            this.label1.TabIndex = 0;
            this.label1.Text = "Your Product Key has been disabled.  Please contact customer service:  555-010-01" +
    "00.";
            // 
            // CdKeyDisabledDlg
            // 
            this.AcceptButton = this._saveBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(374, 85);
            this.ControlBox = false;
            this.Controls.Add(this._saveBtn);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CdKeyDisabledDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "CD Key Disabled";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button _saveBtn;
        private System.Windows.Forms.Label label1;

    }
}
