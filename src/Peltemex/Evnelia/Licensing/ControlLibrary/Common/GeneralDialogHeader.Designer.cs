namespace Peltemex.Evnelia.Licensing.ControlLibrary.Common
{
    partial class GeneralDialogHeader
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
            this.registerStatusBar = new System.Windows.Forms.PictureBox();
            this.HeaderImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.registerStatusBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.HeaderImage)).BeginInit();
            this.SuspendLayout();
            // 
            // registerStatusBar
            // 
            this.registerStatusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.registerStatusBar.Image = global::Peltemex.Evnelia.Licensing.Properties.Resources.navbar;
            this.registerStatusBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.registerStatusBar.Location = new System.Drawing.Point(0, 77);
            this.registerStatusBar.Margin = new System.Windows.Forms.Padding(2);
            this.registerStatusBar.Name = "registerStatusBar";
            this.registerStatusBar.Size = new System.Drawing.Size(640, 48);
            this.registerStatusBar.TabIndex = 6;
            this.registerStatusBar.TabStop = false;
            this.registerStatusBar.Paint += new System.Windows.Forms.PaintEventHandler(this.registerStatusBar_Paint);
            // 
            // HeaderImage
            // 
            this.HeaderImage.BackColor = System.Drawing.Color.Transparent;
            this.HeaderImage.Dock = System.Windows.Forms.DockStyle.Top;
            this.HeaderImage.Image = global::Peltemex.Evnelia.Licensing.Properties.Resources.banner_top;
            this.HeaderImage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.HeaderImage.Location = new System.Drawing.Point(0, 0);
            this.HeaderImage.Margin = new System.Windows.Forms.Padding(2);
            this.HeaderImage.Name = "HeaderImage";
            this.HeaderImage.Size = new System.Drawing.Size(640, 77);
            this.HeaderImage.TabIndex = 5;
            this.HeaderImage.TabStop = false;
            // 
            // GeneralDialogHeader
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.registerStatusBar);
            this.Controls.Add(this.HeaderImage);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "GeneralDialogHeader";
            this.Size = new System.Drawing.Size(640, 125);
            ((System.ComponentModel.ISupportInitialize)(this.registerStatusBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.HeaderImage)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox registerStatusBar;
        private System.Windows.Forms.PictureBox HeaderImage;
    }
}
