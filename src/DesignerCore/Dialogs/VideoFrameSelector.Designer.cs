namespace PelteMex.DesignerCore.Dialogs
{
    partial class VideoFrameSelector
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
            this._pictureBox = new PelteMex.DesignerCore.Dialogs.VideoPictureBox();
            this._trackBar = new System.Windows.Forms.TrackBar();
            this._browseButton = new System.Windows.Forms.Button();
            this._fileName = new System.Windows.Forms.TextBox();
            this._fromVideoFrame = new System.Windows.Forms.RadioButton();
            this._fromFile = new System.Windows.Forms.RadioButton();
            this._frameNumber = new System.Windows.Forms.TextBox();
            this._playButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._trackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // _cancelButton
            // 
            this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(538, 513);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 25);
            this._cancelButton.TabIndex = 7;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _okButton
            // 
            this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._okButton.Location = new System.Drawing.Point(457, 513);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 25);
            this._okButton.TabIndex = 6;
            this._okButton.Text = "Ok";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _pictureBox
            // 
            this._pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._pictureBox.BackColor = System.Drawing.Color.Transparent;
            this._pictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._pictureBox.Location = new System.Drawing.Point(5, 5);
            this._pictureBox.Name = "_pictureBox";
            this._pictureBox.Size = new System.Drawing.Size(607, 400);
            this._pictureBox.TabIndex = 8;
            this._pictureBox.TabStop = false;
            this._pictureBox.Resize += new System.EventHandler(this._pictureBox_Resize);
            // 
            // _trackBar
            // 
            this._trackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._trackBar.Location = new System.Drawing.Point(100, 410);
            this._trackBar.Name = "_trackBar";
            this._trackBar.Size = new System.Drawing.Size(510, 45);
            this._trackBar.TabIndex = 9;
            this._trackBar.TickStyle = System.Windows.Forms.TickStyle.None;
            this._trackBar.Scroll += new System.EventHandler(this._trackBar_Scroll);
            // 
            // _browseButton
            // 
            this._browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._browseButton.Location = new System.Drawing.Point(545, 470);
            this._browseButton.Name = "_browseButton";
            this._browseButton.Size = new System.Drawing.Size(60, 25);
            this._browseButton.TabIndex = 6;
            this._browseButton.Text = "Browse...";
            this._browseButton.UseVisualStyleBackColor = true;
            this._browseButton.Click += new System.EventHandler(this._browseButton_Click);
            // 
            // _fileName
            // 
            this._fileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._fileName.Location = new System.Drawing.Point(95, 470);
            this._fileName.Name = "_fileName";
            this._fileName.Size = new System.Drawing.Size(445, 20);
            this._fileName.TabIndex = 10;
            // 
            // _fromVideoFrame
            // 
            this._fromVideoFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._fromVideoFrame.Location = new System.Drawing.Point(10, 415);
            this._fromVideoFrame.Name = "_fromVideoFrame";
            this._fromVideoFrame.Size = new System.Drawing.Size(85, 15);
            this._fromVideoFrame.TabIndex = 11;
            this._fromVideoFrame.TabStop = true;
            this._fromVideoFrame.Text = "Video Frame";
            this._fromVideoFrame.UseVisualStyleBackColor = true;
            this._fromVideoFrame.Click += new System.EventHandler(this._fromVideoFrame_Click);
            // 
            // _fromFile
            // 
            this._fromFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._fromFile.Location = new System.Drawing.Point(10, 475);
            this._fromFile.Name = "_fromFile";
            this._fromFile.Size = new System.Drawing.Size(85, 15);
            this._fromFile.TabIndex = 11;
            this._fromFile.TabStop = true;
            this._fromFile.Text = "Image File";
            this._fromFile.UseVisualStyleBackColor = true;
            this._fromFile.Click += new System.EventHandler(this._fromFile_Click);
            // 
            // _frameNumber
            // 
            this._frameNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._frameNumber.Location = new System.Drawing.Point(80, 520);
            this._frameNumber.Name = "_frameNumber";
            this._frameNumber.Size = new System.Drawing.Size(100, 20);
            this._frameNumber.TabIndex = 12;
            // 
            // _playButton
            // 
            this._playButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._playButton.Image = PelteMex.DesignerCore.Properties.Resources.PlayHS;
            this._playButton.Location = new System.Drawing.Point(10, 515);
            this._playButton.Name = "_playButton";
            this._playButton.Size = new System.Drawing.Size(60, 25);
            this._playButton.TabIndex = 6;
            this._playButton.UseVisualStyleBackColor = true;
            this._playButton.Click += new System.EventHandler(this._playButton_Click);
            // 
            // VideoFrameSelector
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(620, 547);
            this.Controls.Add(this._frameNumber);
            this.Controls.Add(this._fromFile);
            this.Controls.Add(this._fromVideoFrame);
            this.Controls.Add(this._fileName);
            this.Controls.Add(this._trackBar);
            this.Controls.Add(this._pictureBox);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._playButton);
            this.Controls.Add(this._browseButton);
            this.Controls.Add(this._okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VideoFrameSelector";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Video Frame";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.VideoFrameSelector_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._trackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.Button _okButton;
        private VideoPictureBox _pictureBox;
        private System.Windows.Forms.TrackBar _trackBar;
        private System.Windows.Forms.Button _browseButton;
        private System.Windows.Forms.TextBox _fileName;
        private System.Windows.Forms.RadioButton _fromVideoFrame;
        private System.Windows.Forms.RadioButton _fromFile;
        private System.Windows.Forms.TextBox _frameNumber;
        private System.Windows.Forms.Button _playButton;
    }
}
