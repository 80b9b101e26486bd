/*
 * Shows an always-on-top, fixed-size dialog saying the license on this computer is invalid. Its
 * single button only closes the form, and the real work happens when the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    /// <summary>
    /// Shown for a license file that is damaged, belongs to another computer or product, or that
    /// the license server turned down. However it is closed, the license file is removed and the
    /// registration process is restarted, so the software never runs on that license.
    /// </summary>
    public class InvalidLicense : Form
    {
        public InvalidLicense()
        {
            InitializeComponent();
            this.TopMost = true;
            // The wizard header is built in code at the Register step with no extra text, and is
            // added after the designer's controls.
            GeneralDialogHeader header = new GeneralDialogHeader(GeneralDialogHeader.RegistrationWizardStep.Register, GeneralDialogHeader.HeaderType.RegistrationWizard, string.Empty);
            this.Controls.Add(header);
        }

        private void okClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This handler is wired to FormClosed rather than to the button, so closing from the title
        /// bar also removes the license and sets the restart flag.
        /// </summary>
        private void InvalidLicense_FormClosed(object sender, FormClosedEventArgs e)
        {
            ProductRegistration.RemoveLicense();
            ProductRegistration.RestartRegistrationProcress = true;
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.backgroundBox = new System.Windows.Forms.PictureBox();
            this.okClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 16F);
            this.label1.Location = new System.Drawing.Point(12, 162);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Invalid License";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Arial", 9F);
            this.label4.Location = new System.Drawing.Point(14, 206);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(565, 46);
            this.label4.TabIndex = 1;
            this.label4.Text = "The license on this computer is not valid. It will be removed, and the registration starts again.";
            // 
            // backgroundBox
            // 
            this.backgroundBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.backgroundBox.Image = global::Peltemex.Evnelia.Licensing.Properties.Resources.content_background;
            this.backgroundBox.Location = new System.Drawing.Point(0, 125);
            this.backgroundBox.Name = "backgroundBox";
            this.backgroundBox.Size = new System.Drawing.Size(634, 375);
            this.backgroundBox.TabIndex = 2;
            this.backgroundBox.TabStop = false;
            // 
            // okClose
            // 
            this.okClose.Font = new System.Drawing.Font("Arial", 9F);
            this.okClose.Location = new System.Drawing.Point(442, 419);
            this.okClose.Name = "okClose";
            this.okClose.Size = new System.Drawing.Size(163, 43);
            this.okClose.TabIndex = 3;
            this.okClose.Text = "Register";
            this.okClose.UseVisualStyleBackColor = true;
            this.okClose.Click += new System.EventHandler(this.okClose_Click);
            // 
            // InvalidLicense
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 500);
            this.Controls.Add(this.okClose);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.backgroundBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InvalidLicense";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Invalid License";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.InvalidLicense_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox backgroundBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button okClose;
    }
}
