namespace PelteMex.WinControls
{
    partial class StringRequest
    {
        public enum InputType { Text, AutoCompleteText, Password, Numeric }

        System.ComponentModel.IContainer components = null;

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
            this._comboBox = new System.Windows.Forms.ComboBox();
            this._textLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this._textBox = new System.Windows.Forms.TextBox();
            this._numberBox = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this._numberBox)).BeginInit();
            this.SuspendLayout();
            // 
            // _comboBox
            // 
            this._comboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._comboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this._comboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
            this._comboBox.FormattingEnabled = true;
            this._comboBox.Location = new System.Drawing.Point(100, 15);
            this._comboBox.Name = "_comboBox";
            this._comboBox.Size = new System.Drawing.Size(235, 21);
            this._comboBox.TabIndex = 1;
            // 
            // _textLabel
            // 
            this._textLabel.Location = new System.Drawing.Point(5, 20);
            this._textLabel.Name = "_textLabel";
            this._textLabel.Size = new System.Drawing.Size(89, 17);
            this._textLabel.TabIndex = 5;
            this._textLabel.Text = "String";
            this._textLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(178, 53);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(259, 53);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // _textBox
            // 
            this._textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._textBox.Location = new System.Drawing.Point(100, 15);
            this._textBox.Name = "_textBox";
            this._textBox.Size = new System.Drawing.Size(235, 20);
            this._textBox.TabIndex = 2;
            // 
            // _numberBox
            // 
            this._numberBox.Location = new System.Drawing.Point(100, 15);
            this._numberBox.Name = "_numberBox";
            this._numberBox.Size = new System.Drawing.Size(235, 20);
            this._numberBox.TabIndex = 0;
            // 
            // StringRequest
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(346, 88);
            this.ControlBox = false;
            this.Controls.Add(this._numberBox);
            this.Controls.Add(this._textBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this._textLabel);
            this.Controls.Add(this._comboBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StringRequest";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enter String";
            ((System.ComponentModel.ISupportInitialize)(this._numberBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private InputType _type;
        private System.Windows.Forms.ComboBox _comboBox;
        private System.Windows.Forms.Label _textLabel;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox _textBox;
        private System.Windows.Forms.NumericUpDown _numberBox;
    }
}
