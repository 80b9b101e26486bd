namespace PelteMex.WinControls
{
    partial class ColorPicker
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
            this._preview = new System.Windows.Forms.PictureBox();
            this._hue = new System.Windows.Forms.PictureBox();
            this._hueLabel = new System.Windows.Forms.Label();
            this._intensityLabel = new System.Windows.Forms.Label();
            this._opacityLabel = new System.Windows.Forms.Label();
            this._intensity = new System.Windows.Forms.TrackBar();
            this._opacity = new System.Windows.Forms.TrackBar();
            this._red = new PelteMex.WinControls.ColorTrackBar();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._green = new PelteMex.WinControls.ColorTrackBar();
            this._blue = new PelteMex.WinControls.ColorTrackBar();
            this._redEdit = new System.Windows.Forms.TextBox();
            this._greenEdit = new System.Windows.Forms.TextBox();
            this._blueEdit = new System.Windows.Forms.TextBox();
            this._intensityText = new System.Windows.Forms.TextBox();
            this._opacityText = new System.Windows.Forms.TextBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._colorsCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._preview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._hue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._intensity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._opacity)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._red)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._green)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._blue)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _preview
            // 
            this._preview.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._preview.Location = new System.Drawing.Point(413, 10);
            this._preview.Name = "_preview";
            this._preview.Size = new System.Drawing.Size(100, 100);
            this._preview.TabIndex = 0;
            this._preview.TabStop = false;
            this._preview.Paint += new System.Windows.Forms.PaintEventHandler(this._preview_Paint);
            // 
            // _hue
            // 
            this._hue.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this._hue.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._hue.Location = new System.Drawing.Point(108, 60);
            this._hue.Name = "_hue";
            this._hue.Size = new System.Drawing.Size(290, 30);
            this._hue.TabIndex = 1;
            this._hue.TabStop = false;
            this._hue.MouseMove += new System.Windows.Forms.MouseEventHandler(this._hue_MouseMove);
            this._hue.MouseDown += new System.Windows.Forms.MouseEventHandler(this._hue_MouseDown);
            this._hue.MouseUp += new System.Windows.Forms.MouseEventHandler(this._hue_MouseUp);
            // 
            // _hueLabel
            // 
            this._hueLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._hueLabel.Location = new System.Drawing.Point(38, 65);
            this._hueLabel.Name = "_hueLabel";
            this._hueLabel.Size = new System.Drawing.Size(65, 20);
            this._hueLabel.TabIndex = 0;
            this._hueLabel.Text = "Hue:";
            this._hueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _intensityLabel
            // 
            this._intensityLabel.Location = new System.Drawing.Point(38, 110);
            this._intensityLabel.Name = "_intensityLabel";
            this._intensityLabel.Size = new System.Drawing.Size(65, 20);
            this._intensityLabel.TabIndex = 1;
            this._intensityLabel.Text = "Intensity:";
            this._intensityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _opacityLabel
            // 
            this._opacityLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._opacityLabel.Location = new System.Drawing.Point(38, 155);
            this._opacityLabel.Name = "_opacityLabel";
            this._opacityLabel.Size = new System.Drawing.Size(65, 20);
            this._opacityLabel.TabIndex = 3;
            this._opacityLabel.Text = "Opacity:";
            this._opacityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _intensity
            // 
            this._intensity.AutoSize = false;
            this._intensity.Location = new System.Drawing.Point(103, 105);
            this._intensity.Maximum = 510;
            this._intensity.Name = "_intensity";
            this._intensity.Size = new System.Drawing.Size(240, 25);
            this._intensity.TabIndex = 1;
            this._intensity.TickFrequency = 10;
            this._intensity.TickStyle = System.Windows.Forms.TickStyle.None;
            this._intensity.ValueChanged += new System.EventHandler(this._intensity_ValueChanged);
            // 
            // _opacity
            // 
            this._opacity.AutoSize = false;
            this._opacity.Location = new System.Drawing.Point(103, 150);
            this._opacity.Maximum = 255;
            this._opacity.Name = "_opacity";
            this._opacity.Size = new System.Drawing.Size(240, 25);
            this._opacity.TabIndex = 2;
            this._opacity.TickFrequency = 10;
            this._opacity.TickStyle = System.Windows.Forms.TickStyle.None;
            this._opacity.ValueChanged += new System.EventHandler(this._opacity_ValueChanged);
            // 
            // _red
            // 
            this._red.AutoSize = false;
            this._red.BackColor = System.Drawing.SystemColors.Control;
            this._red.Color = System.Drawing.Color.Empty;
            this._red.Location = new System.Drawing.Point(10, 35);
            this._red.Maximum = 255;
            this._red.Name = "_red";
            this._red.Orientation = System.Windows.Forms.Orientation.Vertical;
            this._red.Size = new System.Drawing.Size(25, 100);
            this._red.TabIndex = 0;
            this._red.TickFrequency = 10;
            this._red.TickStyle = System.Windows.Forms.TickStyle.None;
            this._red.ValueChanged += new System.EventHandler(this._red_ValueChanged);
            this._red.Scroll += new System.EventHandler(this._red_Scroll);
            // 
            // _okButton
            // 
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Location = new System.Drawing.Point(205, 225);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 25);
            this._okButton.TabIndex = 3;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this._okButton_MouseClick);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(285, 225);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 25);
            this._cancelButton.TabIndex = 4;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this._cancelButton_MouseClick);
            // 
            // _green
            // 
            this._green.AutoSize = false;
            this._green.BackColor = System.Drawing.SystemColors.Control;
            this._green.Color = System.Drawing.Color.Empty;
            this._green.Location = new System.Drawing.Point(40, 35);
            this._green.Maximum = 255;
            this._green.Name = "_green";
            this._green.Orientation = System.Windows.Forms.Orientation.Vertical;
            this._green.Size = new System.Drawing.Size(25, 100);
            this._green.TabIndex = 1;
            this._green.TickFrequency = 10;
            this._green.TickStyle = System.Windows.Forms.TickStyle.None;
            this._green.ValueChanged += new System.EventHandler(this._green_ValueChanged);
            this._green.Scroll += new System.EventHandler(this._green_Scroll);
            // 
            // _blue
            // 
            this._blue.AutoSize = false;
            this._blue.BackColor = System.Drawing.SystemColors.Control;
            this._blue.Color = System.Drawing.Color.Empty;
            this._blue.Location = new System.Drawing.Point(70, 35);
            this._blue.Maximum = 255;
            this._blue.Name = "_blue";
            this._blue.Orientation = System.Windows.Forms.Orientation.Vertical;
            this._blue.Size = new System.Drawing.Size(25, 100);
            this._blue.TabIndex = 2;
            this._blue.TickFrequency = 10;
            this._blue.TickStyle = System.Windows.Forms.TickStyle.None;
            this._blue.ValueChanged += new System.EventHandler(this._blue_ValueChanged);
            this._blue.Scroll += new System.EventHandler(this._blue_Scroll);
            // 
            // _redEdit
            // 
            this._redEdit.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._redEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._redEdit.Location = new System.Drawing.Point(5, 15);
            this._redEdit.Name = "_redEdit";
            this._redEdit.ReadOnly = true;
            this._redEdit.Size = new System.Drawing.Size(30, 13);
            this._redEdit.TabIndex = 2;
            this._redEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _greenEdit
            // 
            this._greenEdit.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._greenEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._greenEdit.Location = new System.Drawing.Point(35, 15);
            this._greenEdit.Name = "_greenEdit";
            this._greenEdit.ReadOnly = true;
            this._greenEdit.Size = new System.Drawing.Size(30, 13);
            this._greenEdit.TabIndex = 3;
            this._greenEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _blueEdit
            // 
            this._blueEdit.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._blueEdit.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._blueEdit.Location = new System.Drawing.Point(65, 15);
            this._blueEdit.Name = "_blueEdit";
            this._blueEdit.ReadOnly = true;
            this._blueEdit.Size = new System.Drawing.Size(30, 13);
            this._blueEdit.TabIndex = 4;
            this._blueEdit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // _intensityText
            // 
            this._intensityText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._intensityText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._intensityText.Location = new System.Drawing.Point(353, 105);
            this._intensityText.Name = "_intensityText";
            this._intensityText.ReadOnly = true;
            this._intensityText.Size = new System.Drawing.Size(30, 13);
            this._intensityText.TabIndex = 5;
            // 
            // _opacityText
            // 
            this._opacityText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._opacityText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._opacityText.Location = new System.Drawing.Point(353, 150);
            this._opacityText.Name = "_opacityText";
            this._opacityText.ReadOnly = true;
            this._opacityText.Size = new System.Drawing.Size(30, 13);
            this._opacityText.TabIndex = 5;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._red);
            this.groupBox1.Controls.Add(this._blueEdit);
            this.groupBox1.Controls.Add(this._green);
            this.groupBox1.Controls.Add(this._greenEdit);
            this.groupBox1.Controls.Add(this._blue);
            this.groupBox1.Controls.Add(this._redEdit);
            this.groupBox1.Location = new System.Drawing.Point(413, 115);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(100, 140);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            // 
            // _colorsCombo
            // 
            this._colorsCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._colorsCombo.FormattingEnabled = true;
            this._colorsCombo.Location = new System.Drawing.Point(108, 21);
            this._colorsCombo.Name = "_colorsCombo";
            this._colorsCombo.Size = new System.Drawing.Size(175, 21);
            this._colorsCombo.TabIndex = 0;
            this._colorsCombo.SelectedIndexChanged += new System.EventHandler(this._colorsCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "Standard Colors:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ColorPicker
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(567, 280);
            this.Controls.Add(this._colorsCombo);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._opacityText);
            this.Controls.Add(this._intensityText);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._opacity);
            this.Controls.Add(this._intensity);
            this.Controls.Add(this._opacityLabel);
            this.Controls.Add(this._intensityLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this._hueLabel);
            this.Controls.Add(this._hue);
            this.Controls.Add(this._preview);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ColorPicker";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Color Selector";
            ((System.ComponentModel.ISupportInitialize)(this._preview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._hue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._intensity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._opacity)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._red)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._green)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._blue)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
