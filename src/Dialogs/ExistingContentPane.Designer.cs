namespace PelteMex.Dialogs
{
    partial class ExistingContentPane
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._browseBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._fileTB = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // _browseBtn
            // 
            this._browseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._browseBtn.Location = new System.Drawing.Point(295, 18);
            this._browseBtn.Name = "_browseBtn";
            this._browseBtn.Size = new System.Drawing.Size(75, 23);
            this._browseBtn.TabIndex = 2;
            this._browseBtn.Text = "Browse...";
            this._browseBtn.UseVisualStyleBackColor = true;
            this._browseBtn.Click += new System.EventHandler(this._browseBtn_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "File Name:";
            // 
            // _fileTB
            // 
            this._fileTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._fileTB.Location = new System.Drawing.Point(66, 20);
            this._fileTB.Name = "_fileTB";
            this._fileTB.Size = new System.Drawing.Size(223, 20);
            this._fileTB.TabIndex = 1;
            this._fileTB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._fileTB_KeyPress);
            // 
            // ExistingContentPane
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this._fileTB);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._browseBtn);
            this.Name = "ExistingContentPane";
            this.Size = new System.Drawing.Size(383, 154);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button _browseBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _fileTB;

    }
}
