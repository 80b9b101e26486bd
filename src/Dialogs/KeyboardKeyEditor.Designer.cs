namespace PelteMex.Dialogs
{
	partial class KeyboardKeyEditor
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
			this._cancelBtn = new System.Windows.Forms.Button();
			this._okBtn = new System.Windows.Forms.Button();
			this.shiftCB = new System.Windows.Forms.CheckBox();
			this.ctrlCB = new System.Windows.Forms.CheckBox();
			this.altCB = new System.Windows.Forms.CheckBox();
			this.capsLockCB = new System.Windows.Forms.CheckBox();
			this.altGrCB = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.letterTB = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _cancelBtn
			// 
			this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelBtn.Location = new System.Drawing.Point(208, 238);
			this._cancelBtn.Name = "_cancelBtn";
			this._cancelBtn.Size = new System.Drawing.Size(75, 23);
			this._cancelBtn.TabIndex = 3;
			this._cancelBtn.Text = "Cancel";
			this._cancelBtn.UseVisualStyleBackColor = true;
			this._cancelBtn.Click += new System.EventHandler(this._cancelBtn_Click);
			// 
			// _okBtn
			// 
			this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okBtn.Location = new System.Drawing.Point(130, 238);
			this._okBtn.Name = "_okBtn";
			this._okBtn.Size = new System.Drawing.Size(75, 23);
			this._okBtn.TabIndex = 2;
			this._okBtn.Text = "OK";
			this._okBtn.UseVisualStyleBackColor = true;
			this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
			// 
			// shiftCB
			// 
			this.shiftCB.AutoSize = true;
			this.shiftCB.Location = new System.Drawing.Point(15, 27);
			this.shiftCB.Name = "shiftCB";
			this.shiftCB.Size = new System.Drawing.Size(47, 17);
			this.shiftCB.TabIndex = 0;
			this.shiftCB.Text = "Shift";
			this.shiftCB.UseVisualStyleBackColor = true;
			this.shiftCB.CheckedChanged += new System.EventHandler(this.shiftCB_CheckedChanged);
			// 
			// ctrlCB
			// 
			this.ctrlCB.AutoSize = true;
			this.ctrlCB.Location = new System.Drawing.Point(15, 62);
			this.ctrlCB.Name = "ctrlCB";
			this.ctrlCB.Size = new System.Drawing.Size(41, 17);
			this.ctrlCB.TabIndex = 1;
			this.ctrlCB.Text = "Ctrl";
			this.ctrlCB.UseVisualStyleBackColor = true;
			this.ctrlCB.CheckedChanged += new System.EventHandler(this.ctrlCB_CheckedChanged);
			// 
			// altCB
			// 
			this.altCB.AutoSize = true;
			this.altCB.Location = new System.Drawing.Point(15, 134);
			this.altCB.Name = "altCB";
			this.altCB.Size = new System.Drawing.Size(38, 17);
			this.altCB.TabIndex = 3;
			this.altCB.Text = "Alt";
			this.altCB.UseVisualStyleBackColor = true;
			this.altCB.CheckedChanged += new System.EventHandler(this.altCB_CheckedChanged);
			// 
			// capsLockCB
			// 
			this.capsLockCB.AutoSize = true;
			this.capsLockCB.Location = new System.Drawing.Point(15, 97);
			this.capsLockCB.Name = "capsLockCB";
			this.capsLockCB.Size = new System.Drawing.Size(74, 17);
			this.capsLockCB.TabIndex = 2;
			this.capsLockCB.Text = "CapsLock";
			this.capsLockCB.UseVisualStyleBackColor = true;
			this.capsLockCB.CheckedChanged += new System.EventHandler(this.capsLockCB_CheckedChanged);
			// 
			// altGrCB
			// 
			this.altGrCB.AutoSize = true;
			this.altGrCB.Location = new System.Drawing.Point(15, 171);
			this.altGrCB.Name = "altGrCB";
			this.altGrCB.Size = new System.Drawing.Size(49, 17);
			this.altGrCB.TabIndex = 4;
			this.altGrCB.Text = "AltGr";
			this.altGrCB.UseVisualStyleBackColor = true;
			this.altGrCB.CheckedChanged += new System.EventHandler(this.altGrCB_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.altGrCB);
			this.groupBox1.Controls.Add(this.capsLockCB);
			this.groupBox1.Controls.Add(this.altCB);
			this.groupBox1.Controls.Add(this.ctrlCB);
			this.groupBox1.Controls.Add(this.shiftCB);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(159, 205);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Modifiers";
			// 
			// letterTB
			// 
			this.letterTB.Location = new System.Drawing.Point(201, 61);
			this.letterTB.Name = "letterTB";
			this.letterTB.Size = new System.Drawing.Size(54, 20);
			this.letterTB.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(200, 39);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(53, 13);
			this.label1.TabIndex = 13;
			this.label1.Text = "Character";
			// 
			// KeyboardKeyEditor
			// 
			this.AcceptButton = this._okBtn;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._cancelBtn;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.letterTB);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this._cancelBtn);
			this.Controls.Add(this._okBtn);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "KeyboardKeyEditor";
			this.ShowIcon = false;
			this.Text = "Insert Key Editor";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button _cancelBtn;
		private System.Windows.Forms.Button _okBtn;
		private System.Windows.Forms.CheckBox shiftCB;
		private System.Windows.Forms.CheckBox ctrlCB;
		private System.Windows.Forms.CheckBox altCB;
		private System.Windows.Forms.CheckBox capsLockCB;
		private System.Windows.Forms.CheckBox altGrCB;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox letterTB;
		private System.Windows.Forms.Label label1;
	}
}
