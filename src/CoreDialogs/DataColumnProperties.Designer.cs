namespace PelteMex.CoreDialogs
{
	partial class DataColumnProperties
	{
		private System.ComponentModel.IContainer components = null;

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
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this._name = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this._typeList = new ScriptValueTypeComboBox();
			this._description = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this._constraintEditor = new ScriptVariableConstraintEditor();
			this._warningLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _cancelButton
			// 
			this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Location = new System.Drawing.Point(340, 290);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new System.Drawing.Size(75, 25);
			this._cancelButton.TabIndex = 4;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// _okButton
			// 
			this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Location = new System.Drawing.Point(260, 290);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(75, 25);
			this._okButton.TabIndex = 3;
			this._okButton.Text = "OK";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(10, 95);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(70, 20);
			this.label2.TabIndex = 9;
			this.label2.Text = "Type:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _name
			// 
			this._name.Location = new System.Drawing.Point(80, 15);
			this._name.Name = "_name";
			this._name.Size = new System.Drawing.Size(335, 20);
			this._name.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(10, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(70, 20);
			this.label1.TabIndex = 6;
			this.label1.Text = "Name:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _typeList
			// 
			this._typeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this._typeList.FormattingEnabled = true;
			this._typeList.Location = new System.Drawing.Point(80, 95);
			this._typeList.Name = "_typeList";
			this._typeList.SelectedItemValue = null;
			this._typeList.Size = new System.Drawing.Size(335, 21);
			this._typeList.Sorted = true;
			this._typeList.TabIndex = 1;
			this._typeList.SelectedIndexChanged += new System.EventHandler(this._typeList_SelectedIndexChanged);
			// 
			// _description
			// 
			this._description.Location = new System.Drawing.Point(80, 45);
			this._description.Name = "_description";
			this._description.Size = new System.Drawing.Size(335, 20);
			this._description.TabIndex = 2;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(10, 45);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(70, 35);
			this.label3.TabIndex = 11;
			this.label3.Text = "Description: (optional)";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _constraintEditor
			// 
			this._constraintEditor.Location = new System.Drawing.Point(85, 130);
			this._constraintEditor.Name = "_constraintEditor";
			this._constraintEditor.Size = new System.Drawing.Size(330, 150);
			this._constraintEditor.TabIndex = 12;
			// 
			// _warningLabel
			// 
			this._warningLabel.ForeColor = System.Drawing.Color.Red;
			this._warningLabel.Location = new System.Drawing.Point(80, 75);
			this._warningLabel.Name = "_warningLabel";
			this._warningLabel.Size = new System.Drawing.Size(290, 20);
			this._warningLabel.TabIndex = 13;
			this._warningLabel.Text = "* Changing the type will erase the data in this column";
			this._warningLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._warningLabel.Visible = false;
			// 
			// DataColumnProperties
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._cancelButton;
			this.ClientSize = new System.Drawing.Size(423, 323);
			this.Controls.Add(this._warningLabel);
			this.Controls.Add(this._constraintEditor);
			this.Controls.Add(this._description);
			this.Controls.Add(this.label3);
			this.Controls.Add(this._typeList);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._name);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataColumnProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Column Properties";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox _name;
		private System.Windows.Forms.Label label1;
		private ScriptValueTypeComboBox _typeList;
		private System.Windows.Forms.TextBox _description;
		private System.Windows.Forms.Label label3;
		private ScriptVariableConstraintEditor _constraintEditor;
		private System.Windows.Forms.Label _warningLabel;
	}
}
