namespace PelteMex.Dialogs
{
	partial class MessageWindowSettings
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._thickCursorCheck = new System.Windows.Forms.CheckBox();
            this._symbolsCheck = new System.Windows.Forms.CheckBox();
            this._marginsGroup = new System.Windows.Forms.GroupBox();
            this._bottomMarginUpDown = new PelteMex.WinControls.ImmediateNumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this._topMarginUpDown = new PelteMex.WinControls.ImmediateNumericUpDown();
            this._leftMarginUpDown = new PelteMex.WinControls.ImmediateNumericUpDown();
            this._rightMarginUpDown = new PelteMex.WinControls.ImmediateNumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this._orientationPic = new System.Windows.Forms.PictureBox();
            this._landscapeBtn = new System.Windows.Forms.RadioButton();
            this._portraitBtn = new System.Windows.Forms.RadioButton();
            this._autoCapChk = new System.Windows.Forms.CheckBox();
            this._autoSpaceChk = new System.Windows.Forms.CheckBox();
            this._speakEntryChk = new System.Windows.Forms.CheckBox();
            this._clearAfterChk = new System.Windows.Forms.CheckBox();
            this._marginsGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._bottomMarginUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._topMarginUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._leftMarginUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._rightMarginUpDown)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._orientationPic)).BeginInit();
            this.SuspendLayout();
            // 
            // _thickCursorCheck
            // 
            this._thickCursorCheck.AutoSize = true;
            this._thickCursorCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._thickCursorCheck.Location = new System.Drawing.Point(7, 27);
            this._thickCursorCheck.Name = "_thickCursorCheck";
            this._thickCursorCheck.Size = new System.Drawing.Size(86, 17);
            this._thickCursorCheck.TabIndex = 1;
            this._thickCursorCheck.Text = "Thick Cursor";
            this._thickCursorCheck.UseVisualStyleBackColor = true;
            this._thickCursorCheck.CheckedChanged += new System.EventHandler(this._thickCursorCheck_CheckedChanged);
            // 
            // _symbolsCheck
            // 
            this._symbolsCheck.AutoSize = true;
            this._symbolsCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._symbolsCheck.Location = new System.Drawing.Point(7, 4);
            this._symbolsCheck.Name = "_symbolsCheck";
            this._symbolsCheck.Size = new System.Drawing.Size(87, 17);
            this._symbolsCheck.TabIndex = 0;
            this._symbolsCheck.Text = "Use Symbols";
            this._symbolsCheck.UseVisualStyleBackColor = true;
            this._symbolsCheck.CheckedChanged += new System.EventHandler(this._symbolsCheck_CheckedChanged);
            // 
            // _marginsGroup
            // 
            this._marginsGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._marginsGroup.Controls.Add(this._bottomMarginUpDown);
            this._marginsGroup.Controls.Add(this.label6);
            this._marginsGroup.Controls.Add(this._topMarginUpDown);
            this._marginsGroup.Controls.Add(this._leftMarginUpDown);
            this._marginsGroup.Controls.Add(this._rightMarginUpDown);
            this._marginsGroup.Controls.Add(this.label5);
            this._marginsGroup.Controls.Add(this.label4);
            this._marginsGroup.Controls.Add(this.label3);
            this._marginsGroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._marginsGroup.Location = new System.Drawing.Point(7, 197);
            this._marginsGroup.Name = "_marginsGroup";
            this._marginsGroup.Size = new System.Drawing.Size(539, 111);
            this._marginsGroup.TabIndex = 20;
            this._marginsGroup.TabStop = false;
            this._marginsGroup.Text = "-set in code-";
            // 
            // _bottomMarginUpDown
            // 
            this._bottomMarginUpDown.DecimalPlaces = 2;
            this._bottomMarginUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._bottomMarginUpDown.Location = new System.Drawing.Point(189, 71);
            this._bottomMarginUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._bottomMarginUpDown.Name = "_bottomMarginUpDown";
            this._bottomMarginUpDown.Size = new System.Drawing.Size(75, 20);
            this._bottomMarginUpDown.TabIndex = 3;
            this._bottomMarginUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._bottomMarginUpDown.ValueChanged += new System.EventHandler(this._bottomMarginUpDown_ValueChanged);
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(131, 74);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(56, 17);
            this.label6.TabIndex = 7;
            this.label6.Text = "Bottom:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _topMarginUpDown
            // 
            this._topMarginUpDown.DecimalPlaces = 2;
            this._topMarginUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._topMarginUpDown.Location = new System.Drawing.Point(43, 71);
            this._topMarginUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._topMarginUpDown.Name = "_topMarginUpDown";
            this._topMarginUpDown.Size = new System.Drawing.Size(75, 20);
            this._topMarginUpDown.TabIndex = 2;
            this._topMarginUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._topMarginUpDown.ValueChanged += new System.EventHandler(this._topMarginUpDown_ValueChanged);
            // 
            // _leftMarginUpDown
            // 
            this._leftMarginUpDown.DecimalPlaces = 2;
            this._leftMarginUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._leftMarginUpDown.Location = new System.Drawing.Point(43, 29);
            this._leftMarginUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._leftMarginUpDown.Name = "_leftMarginUpDown";
            this._leftMarginUpDown.Size = new System.Drawing.Size(75, 20);
            this._leftMarginUpDown.TabIndex = 0;
            this._leftMarginUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._leftMarginUpDown.ValueChanged += new System.EventHandler(this._leftMarginUpDown_ValueChanged);
            // 
            // _rightMarginUpDown
            // 
            this._rightMarginUpDown.DecimalPlaces = 2;
            this._rightMarginUpDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._rightMarginUpDown.Location = new System.Drawing.Point(189, 29);
            this._rightMarginUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this._rightMarginUpDown.Name = "_rightMarginUpDown";
            this._rightMarginUpDown.Size = new System.Drawing.Size(75, 20);
            this._rightMarginUpDown.TabIndex = 1;
            this._rightMarginUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this._rightMarginUpDown.ValueChanged += new System.EventHandler(this._rightMarginUpDown_ValueChanged);
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(5, 75);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(37, 17);
            this.label5.TabIndex = 6;
            this.label5.Text = "Top:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(140, 33);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(45, 17);
            this.label4.TabIndex = 5;
            this.label4.Text = "Right:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(6, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 17);
            this.label3.TabIndex = 4;
            this.label3.Text = "Left:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this._orientationPic);
            this.groupBox3.Controls.Add(this._landscapeBtn);
            this.groupBox3.Controls.Add(this._portraitBtn);
            this.groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox3.Location = new System.Drawing.Point(7, 102);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(539, 89);
            this.groupBox3.TabIndex = 21;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Print Orientation";
            // 
            // _orientationPic
            // 
            this._orientationPic.Location = new System.Drawing.Point(6, 19);
            this._orientationPic.Name = "_orientationPic";
            this._orientationPic.Size = new System.Drawing.Size(72, 62);
            this._orientationPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this._orientationPic.TabIndex = 2;
            this._orientationPic.TabStop = false;
            // 
            // _landscapeBtn
            // 
            this._landscapeBtn.AutoSize = true;
            this._landscapeBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._landscapeBtn.Location = new System.Drawing.Point(92, 53);
            this._landscapeBtn.Name = "_landscapeBtn";
            this._landscapeBtn.Size = new System.Drawing.Size(78, 17);
            this._landscapeBtn.TabIndex = 1;
            this._landscapeBtn.TabStop = true;
            this._landscapeBtn.Text = "Landscape";
            this._landscapeBtn.UseVisualStyleBackColor = true;
            this._landscapeBtn.CheckedChanged += new System.EventHandler(this._landscapeBtn_CheckedChanged);
            // 
            // _portraitBtn
            // 
            this._portraitBtn.AutoSize = true;
            this._portraitBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._portraitBtn.Location = new System.Drawing.Point(92, 30);
            this._portraitBtn.Name = "_portraitBtn";
            this._portraitBtn.Size = new System.Drawing.Size(58, 17);
            this._portraitBtn.TabIndex = 0;
            this._portraitBtn.TabStop = true;
            this._portraitBtn.Text = "Portrait";
            this._portraitBtn.UseVisualStyleBackColor = true;
            this._portraitBtn.CheckedChanged += new System.EventHandler(this._portraitBtn_CheckedChanged);
            // 
            // _autoCapChk
            // 
            this._autoCapChk.AutoSize = true;
            this._autoCapChk.Location = new System.Drawing.Point(134, 4);
            this._autoCapChk.Name = "_autoCapChk";
            this._autoCapChk.Size = new System.Drawing.Size(96, 17);
            this._autoCapChk.TabIndex = 4;
            this._autoCapChk.Text = "Auto-Capitalize";
            this._autoCapChk.UseVisualStyleBackColor = true;
            this._autoCapChk.CheckedChanged += new System.EventHandler(this._autoCapChk_CheckedChanged);
            // 
            // _autoSpaceChk
            // 
            this._autoSpaceChk.AutoSize = true;
            this._autoSpaceChk.Location = new System.Drawing.Point(134, 27);
            this._autoSpaceChk.Name = "_autoSpaceChk";
            this._autoSpaceChk.Size = new System.Drawing.Size(82, 17);
            this._autoSpaceChk.TabIndex = 5;
            this._autoSpaceChk.Text = "Auto-Space";
            this._autoSpaceChk.UseVisualStyleBackColor = true;
            this._autoSpaceChk.CheckedChanged += new System.EventHandler(this._autoSpaceChk_CheckedChanged);
            // 
            // _speakEntryChk
            // 
            this._speakEntryChk.AutoSize = true;
            this._speakEntryChk.Location = new System.Drawing.Point(7, 73);
            this._speakEntryChk.Name = "_speakEntryChk";
            this._speakEntryChk.Size = new System.Drawing.Size(101, 17);
            this._speakEntryChk.TabIndex = 3;
            this._speakEntryChk.Text = "Speak On Entry";
            this._speakEntryChk.UseVisualStyleBackColor = true;
            this._speakEntryChk.CheckedChanged += new System.EventHandler(this._speakEntryChk_CheckedChanged);
            // 
            // _clearAfterChk
            // 
            this._clearAfterChk.AutoSize = true;
            this._clearAfterChk.Location = new System.Drawing.Point(7, 50);
            this._clearAfterChk.Name = "_clearAfterChk";
            this._clearAfterChk.Size = new System.Drawing.Size(115, 17);
            this._clearAfterChk.TabIndex = 2;
            this._clearAfterChk.Text = "Clear After Speech";
            this._clearAfterChk.UseVisualStyleBackColor = true;
            this._clearAfterChk.CheckedChanged += new System.EventHandler(this._clearAfterChk_CheckedChanged);
            // 
            // MessageWindowSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._clearAfterChk);
            this.Controls.Add(this._speakEntryChk);
            this.Controls.Add(this._autoSpaceChk);
            this.Controls.Add(this._autoCapChk);
            this.Controls.Add(this._marginsGroup);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this._symbolsCheck);
            this.Controls.Add(this._thickCursorCheck);
            this.Name = "MessageWindowSettings";
            this.Size = new System.Drawing.Size(549, 336);
            this._marginsGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._bottomMarginUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._topMarginUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._leftMarginUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._rightMarginUpDown)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._orientationPic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private System.Windows.Forms.CheckBox _thickCursorCheck;
		private System.Windows.Forms.CheckBox _symbolsCheck;
		private System.Windows.Forms.GroupBox _marginsGroup;
		private PelteMex.WinControls.ImmediateNumericUpDown _bottomMarginUpDown;
		private System.Windows.Forms.Label label6;
		private PelteMex.WinControls.ImmediateNumericUpDown _topMarginUpDown;
		private PelteMex.WinControls.ImmediateNumericUpDown _leftMarginUpDown;
		private PelteMex.WinControls.ImmediateNumericUpDown _rightMarginUpDown;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.PictureBox _orientationPic;
		private System.Windows.Forms.RadioButton _landscapeBtn;
		private System.Windows.Forms.RadioButton _portraitBtn;
		private System.Windows.Forms.CheckBox _autoCapChk;
		private System.Windows.Forms.CheckBox _autoSpaceChk;
		private System.Windows.Forms.CheckBox _speakEntryChk;
		private System.Windows.Forms.CheckBox _clearAfterChk;
	}
}
