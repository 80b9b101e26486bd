namespace PelteMex.Dialogs
{
	partial class AccessMethodSettings
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label _methodLabel;
        private PelteMex.WinControls.DvComboBox _selMethCombo;
        private System.Windows.Forms.Label label3;
        private PelteMex.WinControls.DvComboBox _switch1Combo;
		private PelteMex.WinControls.ColorButton _clrBtn;
        private PelteMex.WinControls.DvComboBox _highlightCombo;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox _speakCueCheck;
        private PelteMex.WinControls.DvComboBox _switch2Combo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button _testSpeechBtn;
		private System.Windows.Forms.Label _testLabel;
		private System.Windows.Forms.TextBox _sampleTxt;
		private System.Windows.Forms.Label _rateLbl;
		private System.Windows.Forms.Label _rateLabel;
		private System.Windows.Forms.Label _voiceLabel;
		private System.Windows.Forms.TrackBar _rateSlider;
        private PelteMex.WinControls.DvComboBox _voiceCombo;
		private System.Windows.Forms.Label _volumeLbl;
		private System.Windows.Forms.Label _volLabel;
		private System.Windows.Forms.TrackBar _volumeSlider;
		private System.Windows.Forms.Label _accessMethodHelpText;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._methodLabel = new System.Windows.Forms.Label();
            this._selMethCombo = new PelteMex.WinControls.DvComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this._switch1Combo = new PelteMex.WinControls.DvComboBox();
            this._clrBtn = new PelteMex.WinControls.ColorButton();
            this._highlightCombo = new PelteMex.WinControls.DvComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._switch2Combo = new PelteMex.WinControls.DvComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this._speakCueCheck = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._volumeLbl = new System.Windows.Forms.Label();
            this._volLabel = new System.Windows.Forms.Label();
            this._volumeSlider = new System.Windows.Forms.TrackBar();
            this._testSpeechBtn = new System.Windows.Forms.Button();
            this._testLabel = new System.Windows.Forms.Label();
            this._sampleTxt = new System.Windows.Forms.TextBox();
            this._rateLbl = new System.Windows.Forms.Label();
            this._rateLabel = new System.Windows.Forms.Label();
            this._voiceLabel = new System.Windows.Forms.Label();
            this._rateSlider = new System.Windows.Forms.TrackBar();
            this._voiceCombo = new PelteMex.WinControls.DvComboBox();
            this._accessMethodHelpText = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._volumeSlider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._rateSlider)).BeginInit();
            this.SuspendLayout();
            // 
            // _methodLabel
            // 
            this._methodLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._methodLabel.Location = new System.Drawing.Point(6, 14);
            this._methodLabel.Name = "_methodLabel";
            this._methodLabel.Size = new System.Drawing.Size(121, 17);
            this._methodLabel.TabIndex = 1;
            this._methodLabel.Text = "Access Method:";
            this._methodLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _selMethCombo
            // 
            this._selMethCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._selMethCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._selMethCombo.FormattingEnabled = true;
            this._selMethCombo.Location = new System.Drawing.Point(132, 10);
            this._selMethCombo.Name = "_selMethCombo";
            this._selMethCombo.SelectedItemValue = null;
            this._selMethCombo.Size = new System.Drawing.Size(108, 21);
            this._selMethCombo.TabIndex = 0;
            this._selMethCombo.SelectedIndexChanged += new System.EventHandler(this._selMethCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(6, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(112, 17);
            this.label3.TabIndex = 9;
            this.label3.Text = "Switch 1 Input:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _switch1Combo
            // 
            this._switch1Combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._switch1Combo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._switch1Combo.FormattingEnabled = true;
            this._switch1Combo.Location = new System.Drawing.Point(123, 23);
            this._switch1Combo.Name = "_switch1Combo";
            this._switch1Combo.SelectedItemValue = null;
            this._switch1Combo.Size = new System.Drawing.Size(163, 21);
            this._switch1Combo.TabIndex = 0;
            this._switch1Combo.SelectedIndexChanged += new System.EventHandler(this._switch1Combo_SelectedIndexChanged);
            // 
            // _clrBtn
            // 
            this._clrBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._clrBtn.Location = new System.Drawing.Point(292, 77);
            this._clrBtn.Name = "_clrBtn";
            this._clrBtn.PreviewColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(255)))));
            this._clrBtn.Size = new System.Drawing.Size(21, 21);
            this._clrBtn.TabIndex = 2;
            this._clrBtn.UseVisualStyleBackColor = true;
            this._clrBtn.Click += new System.EventHandler(this._clrBtn_Click);
            // 
            // _highlightCombo
            // 
            this._highlightCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._highlightCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this._highlightCombo.FormattingEnabled = true;
            this._highlightCombo.Location = new System.Drawing.Point(123, 77);
            this._highlightCombo.Name = "_highlightCombo";
            this._highlightCombo.SelectedItemValue = null;
            this._highlightCombo.Size = new System.Drawing.Size(163, 21);
            this._highlightCombo.TabIndex = 1;
            this._highlightCombo.SelectedIndexChanged += new System.EventHandler(this._highlightCombo_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label2.Location = new System.Drawing.Point(9, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 18);
            this.label2.TabIndex = 24;
            this.label2.Text = "Highlight Style:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._switch2Combo);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this._switch1Combo);
            this.groupBox1.Controls.Add(this._clrBtn);
            this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this._highlightCombo);
            this.groupBox1.Location = new System.Drawing.Point(8, 53);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(412, 120);
            this.groupBox1.TabIndex = 28;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "General Settings";
            // 
            // _switch2Combo
            // 
            this._switch2Combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._switch2Combo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._switch2Combo.FormattingEnabled = true;
            this._switch2Combo.Location = new System.Drawing.Point(123, 50);
            this._switch2Combo.Name = "_switch2Combo";
            this._switch2Combo.SelectedItemValue = null;
            this._switch2Combo.Size = new System.Drawing.Size(163, 21);
            this._switch2Combo.TabIndex = 25;
            this._switch2Combo.SelectedIndexChanged += new System.EventHandler(this._switch2Combo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 54);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 17);
            this.label1.TabIndex = 26;
            this.label1.Text = "Switch 2 Input:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _speakCueCheck
            // 
            this._speakCueCheck.AutoSize = true;
            this._speakCueCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this._speakCueCheck.Location = new System.Drawing.Point(9, 19);
            this._speakCueCheck.Name = "_speakCueCheck";
            this._speakCueCheck.Size = new System.Drawing.Size(109, 17);
            this._speakCueCheck.TabIndex = 3;
            this._speakCueCheck.Text = "Speak Audio Cue";
            this._speakCueCheck.UseVisualStyleBackColor = true;
            this._speakCueCheck.CheckedChanged += new System.EventHandler(this._speakCueCheck_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._volumeLbl);
            this.groupBox2.Controls.Add(this._volLabel);
            this.groupBox2.Controls.Add(this._volumeSlider);
            this.groupBox2.Controls.Add(this._testSpeechBtn);
            this.groupBox2.Controls.Add(this._testLabel);
            this.groupBox2.Controls.Add(this._sampleTxt);
            this.groupBox2.Controls.Add(this._rateLbl);
            this.groupBox2.Controls.Add(this._rateLabel);
            this.groupBox2.Controls.Add(this._voiceLabel);
            this.groupBox2.Controls.Add(this._rateSlider);
            this.groupBox2.Controls.Add(this._voiceCombo);
            this.groupBox2.Controls.Add(this._speakCueCheck);
            this.groupBox2.Location = new System.Drawing.Point(8, 185);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(412, 240);
            this.groupBox2.TabIndex = 29;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Audio Cue Settings";
            // 
            // _volumeLbl
            // 
            this._volumeLbl.AutoSize = true;
            this._volumeLbl.Location = new System.Drawing.Point(180, 115);
            this._volumeLbl.Name = "_volumeLbl";
            this._volumeLbl.Size = new System.Drawing.Size(73, 13);
            this._volumeLbl.TabIndex = 19;
            this._volumeLbl.Text = "_volumeLabel";
            // 
            // _volLabel
            // 
            this._volLabel.AutoSize = true;
            this._volLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._volLabel.Location = new System.Drawing.Point(9, 85);
            this._volLabel.Name = "_volLabel";
            this._volLabel.Size = new System.Drawing.Size(45, 13);
            this._volLabel.TabIndex = 18;
            this._volLabel.Text = "Volume:";
            // 
            // _volumeSlider
            // 
            this._volumeSlider.LargeChange = 10;
            this._volumeSlider.Location = new System.Drawing.Point(62, 85);
            this._volumeSlider.Maximum = 100;
            this._volumeSlider.Name = "_volumeSlider";
            this._volumeSlider.Size = new System.Drawing.Size(247, 45);
            this._volumeSlider.TabIndex = 10;
            this._volumeSlider.TickFrequency = 10;
            this._volumeSlider.Value = 100;
            this._volumeSlider.Scroll += new System.EventHandler(this._volumeSlider_Scroll);
            // 
            // _testSpeechBtn
            // 
            this._testSpeechBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._testSpeechBtn.Location = new System.Drawing.Point(315, 205);
            this._testSpeechBtn.Name = "_testSpeechBtn";
            this._testSpeechBtn.Size = new System.Drawing.Size(88, 23);
            this._testSpeechBtn.TabIndex = 14;
            this._testSpeechBtn.Text = "Test Voice";
            this._testSpeechBtn.UseVisualStyleBackColor = true;
            this._testSpeechBtn.Click += new System.EventHandler(this._testSpeechBtn_Click);
            // 
            // _testLabel
            // 
            this._testLabel.AutoSize = true;
            this._testLabel.Location = new System.Drawing.Point(5, 211);
            this._testLabel.Name = "_testLabel";
            this._testLabel.Size = new System.Drawing.Size(71, 13);
            this._testLabel.TabIndex = 16;
            this._testLabel.Text = "Test Speech:";
            // 
            // _sampleTxt
            // 
            this._sampleTxt.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._sampleTxt.Location = new System.Drawing.Point(80, 208);
            this._sampleTxt.Name = "_sampleTxt";
            this._sampleTxt.Size = new System.Drawing.Size(230, 20);
            this._sampleTxt.TabIndex = 12;
            this._sampleTxt.Text = "This is how the voice currently sounds.";
            // 
            // _rateLbl
            // 
            this._rateLbl.AutoSize = true;
            this._rateLbl.Location = new System.Drawing.Point(179, 171);
            this._rateLbl.Name = "_rateLbl";
            this._rateLbl.Size = new System.Drawing.Size(45, 13);
            this._rateLbl.TabIndex = 15;
            this._rateLbl.Text = "_rateLbl";
            // 
            // _rateLabel
            // 
            this._rateLabel.AutoSize = true;
            this._rateLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._rateLabel.Location = new System.Drawing.Point(8, 141);
            this._rateLabel.Name = "_rateLabel";
            this._rateLabel.Size = new System.Drawing.Size(33, 13);
            this._rateLabel.TabIndex = 13;
            this._rateLabel.Text = "Rate:";
            // 
            // _voiceLabel
            // 
            this._voiceLabel.AutoSize = true;
            this._voiceLabel.Location = new System.Drawing.Point(8, 50);
            this._voiceLabel.Name = "_voiceLabel";
            this._voiceLabel.Size = new System.Drawing.Size(37, 13);
            this._voiceLabel.TabIndex = 11;
            this._voiceLabel.Text = "Voice:";
            // 
            // _rateSlider
            // 
            this._rateSlider.LargeChange = 1;
            this._rateSlider.Location = new System.Drawing.Point(61, 141);
            this._rateSlider.Minimum = -10;
            this._rateSlider.Name = "_rateSlider";
            this._rateSlider.Size = new System.Drawing.Size(247, 45);
            this._rateSlider.TabIndex = 10;
            this._rateSlider.Scroll += new System.EventHandler(this._rateSlider_Scroll);
            // 
            // _voiceCombo
            // 
            this._voiceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._voiceCombo.FormattingEnabled = true;
            this._voiceCombo.Location = new System.Drawing.Point(61, 47);
            this._voiceCombo.Name = "_voiceCombo";
            this._voiceCombo.SelectedItemValue = null;
            this._voiceCombo.Size = new System.Drawing.Size(243, 21);
            this._voiceCombo.TabIndex = 9;
            this._voiceCombo.SelectedIndexChanged += new System.EventHandler(this._voiceCombo_SelectedIndexChanged);
            // 
            // _accessMethodHelpText
            // 
            this._accessMethodHelpText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._accessMethodHelpText.Location = new System.Drawing.Point(245, 5);
            this._accessMethodHelpText.Name = "_accessMethodHelpText";
            this._accessMethodHelpText.Size = new System.Drawing.Size(175, 45);
            this._accessMethodHelpText.TabIndex = 30;
            // 
            // AccessMethodSettings
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this._accessMethodHelpText);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._selMethCombo);
            this.Controls.Add(this._methodLabel);
            this.Name = "AccessMethodSettings";
            this.Size = new System.Drawing.Size(427, 474);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._volumeSlider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._rateSlider)).EndInit();
            this.ResumeLayout(false);
        }

		#endregion
	}
}
