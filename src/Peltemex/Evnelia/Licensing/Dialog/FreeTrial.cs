/*
 * Builds its message from the license's termination date measured against the server's clock, not
 * the local one. Register hides this form, runs the terms dialog modally and closes once that
 * dialog returns; Continue only closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    /// <summary>
    /// Reminds the user that the license ends within 30 days, or has ended, and offers to register
    /// a full copy. Continuing changes nothing: an expired license still does not run.
    /// </summary>
    public class FreeTrial : Form
    {
        public FreeTrial()
        {
            InitializeComponent();
            this.TopMost = true;
            GeneralDialogHeader header = new GeneralDialogHeader(GeneralDialogHeader.RegistrationWizardStep.Welcome, GeneralDialogHeader.HeaderType.RegistrationWizard, string.Empty);
            this.Controls.Add(header);
            DateTime terminationDate = ProductRegistration.CheckIfLicensed().TerminationDate;
            // Ceiling counts any part of a day as a whole day: 2.1 days left shows 3 and half a
            // day shows 1, while zero or less picks the ended message.
            int daysLeft = (int)Math.Ceiling((terminationDate - ProductRegistration.GetServerTime()).TotalDays);
            // The :d format writes the date in the current culture's short form.
            label4.Text = daysLeft > 0
                ? string.Format("Your license of {0} ends in {1} day(s), on {2:d}. Register a full copy to keep using it.", ProductRegistration.SoftwareTitle, daysLeft, terminationDate)
                : string.Format("Your license of {0} ended on {1:d}. Register a full copy to use it again.", ProductRegistration.SoftwareTitle, terminationDate);
        }

        private void register_Click(object sender, EventArgs e)
        {
            this.Visible = false;
            using (TermsConditions terms = new TermsConditions())
            {
                terms.ShowDialog();
            }
            this.Close();
        }

        private void continueTrial_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.backgroundBox = new System.Windows.Forms.PictureBox();
            this.register = new System.Windows.Forms.Button();
            this.continueTrial = new System.Windows.Forms.Button();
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
            this.label1.Text = "License Ending";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Arial", 9F);
            this.label4.Location = new System.Drawing.Point(14, 206);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(565, 46);
            this.label4.TabIndex = 1;
            this.label4.UseMnemonic = false;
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
            // register
            // 
            this.register.Font = new System.Drawing.Font("Arial", 9F);
            this.register.Location = new System.Drawing.Point(269, 419);
            this.register.Name = "register";
            this.register.Size = new System.Drawing.Size(163, 43);
            this.register.TabIndex = 3;
            this.register.Text = "Register";
            this.register.UseVisualStyleBackColor = true;
            this.register.Click += new System.EventHandler(this.register_Click);
            // 
            // continueTrial
            // 
            this.continueTrial.Font = new System.Drawing.Font("Arial", 9F);
            this.continueTrial.Location = new System.Drawing.Point(442, 419);
            this.continueTrial.Name = "continueTrial";
            this.continueTrial.Size = new System.Drawing.Size(163, 43);
            this.continueTrial.TabIndex = 4;
            this.continueTrial.Text = "Continue";
            this.continueTrial.UseVisualStyleBackColor = true;
            this.continueTrial.Click += new System.EventHandler(this.continueTrial_Click);
            // 
            // FreeTrial
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 500);
            this.Controls.Add(this.continueTrial);
            this.Controls.Add(this.register);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.backgroundBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FreeTrial";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "License Ending";
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox backgroundBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button register;
        private System.Windows.Forms.Button continueTrial;
    }
}
