/*
 * The constructor adds the wizard header and then appends the computer names from
 * ProductRegistration.GetInUseOn to the message. End Other Session hides the form, calls
 * ProductRegistration.TerminateSessionInUse and closes it; Close only closes it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;
using Peltemex.Evnelia.Licensing.PeltemexLicensingService;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    /// <summary>
    /// Shown when every session of the license is in use: names the computers that hold them and
    /// lets the user end the session on one of them. The software does not run this time either way.
    /// </summary>
    public class ExceedConcurrentSessions : Form
    {
        public ExceedConcurrentSessions()
        {
            InitializeComponent();
            this.TopMost = true;
            GeneralDialogHeader header = new GeneralDialogHeader(GeneralDialogHeader.RegistrationWizardStep.Register, GeneralDialogHeader.HeaderType.RegistrationWizard, string.Empty);
            this.Controls.Add(header);
            RegistrationInfo[] inUseOn = ProductRegistration.GetInUseOn();
            if (inUseOn != null && inUseOn.Length > 0)
            {
                // Extends the sentence set in InitializeComponent, giving for example "In use on:
                // PC1, PC2."; UseMnemonic is off on this label, so an ampersand in a name prints
                // as typed.
                label4.Text += " In use on: " + string.Join(", ", inUseOn.Select(r => r.ComputerName).ToArray()) + ".";
            }
        }

        private void endSession_Click(object sender, EventArgs e)
        {
            // The form is hidden while the session call runs and closed once it returns.
            this.Visible = false;
            ProductRegistration.TerminateSessionInUse();
            this.Close();
        }

        private void okClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.backgroundBox = new System.Windows.Forms.PictureBox();
            this.endSession = new System.Windows.Forms.Button();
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
            this.label1.Text = "All Sessions In Use";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Arial", 9F);
            this.label4.Location = new System.Drawing.Point(14, 206);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(565, 80);
            this.label4.TabIndex = 1;
            this.label4.Text = "This license is already running on as many computers as it allows.";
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
            // endSession
            // 
            this.endSession.Font = new System.Drawing.Font("Arial", 9F);
            this.endSession.Location = new System.Drawing.Point(269, 419);
            this.endSession.Name = "endSession";
            this.endSession.Size = new System.Drawing.Size(163, 43);
            this.endSession.TabIndex = 3;
            this.endSession.Text = "End Other Session";
            this.endSession.UseVisualStyleBackColor = true;
            this.endSession.Click += new System.EventHandler(this.endSession_Click);
            // 
            // okClose
            // 
            this.okClose.Font = new System.Drawing.Font("Arial", 9F);
            this.okClose.Location = new System.Drawing.Point(442, 419);
            this.okClose.Name = "okClose";
            this.okClose.Size = new System.Drawing.Size(163, 43);
            this.okClose.TabIndex = 4;
            this.okClose.Text = "Close";
            this.okClose.UseVisualStyleBackColor = true;
            this.okClose.Click += new System.EventHandler(this.okClose_Click);
            // 
            // ExceedConcurrentSessions
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 500);
            this.Controls.Add(this.okClose);
            this.Controls.Add(this.endSession);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.backgroundBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExceedConcurrentSessions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "All Sessions In Use";
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox backgroundBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button endSession;
        private System.Windows.Forms.Button okClose;
    }
}
