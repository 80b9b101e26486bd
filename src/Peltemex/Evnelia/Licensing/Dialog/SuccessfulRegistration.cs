/*
 * Confirms a finished registration, with the product named from ProductRegistration.SoftwareTitle
 * in both the caption and the heading. Closing through its button clears the restart flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    /// <summary>
    /// Last step of the registration wizard once a full license has been written.
    /// </summary>
    public class SuccessfulRegistration : Form
    {
        public SuccessfulRegistration()
        {
            InitializeComponent();
            this.TopMost = true;
            GeneralDialogHeader header = new GeneralDialogHeader(GeneralDialogHeader.RegistrationWizardStep.Finished, GeneralDialogHeader.HeaderType.RegistrationWizard, string.Empty);
            this.Controls.Add(header);
            // SoftwareTitle is read once, at construction. titleLbl has UseMnemonic off, so an
            // ampersand in the title is shown as itself rather than taken as an access key.
            this.Text = "Registration of " + ProductRegistration.SoftwareTitle;
            titleLbl.Text = "Registered " + ProductRegistration.SoftwareTitle;
        }

        private void doDone_Click(object sender, EventArgs e)
        {
            // Only this button clears RestartRegistrationProcress. The form has no FormClosed
            // handler, so closing from the title bar leaves the flag as it was.
            ProductRegistration.RestartRegistrationProcress = false;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.titleLbl = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.backgroundBox = new System.Windows.Forms.PictureBox();
            this.doDone = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLbl
            // 
            this.titleLbl.BackColor = System.Drawing.Color.White;
            this.titleLbl.Font = new System.Drawing.Font("Arial", 16F);
            this.titleLbl.Location = new System.Drawing.Point(26, 165);
            this.titleLbl.Name = "titleLbl";
            this.titleLbl.Size = new System.Drawing.Size(563, 65);
            this.titleLbl.TabIndex = 0;
            this.titleLbl.UseMnemonic = false;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.White;
            this.label4.Font = new System.Drawing.Font("Arial", 9F);
            this.label4.Location = new System.Drawing.Point(28, 250);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(563, 50);
            this.label4.TabIndex = 1;
            this.label4.Text = "Thank you for registering. The software is licensed on this computer.";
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
            // doDone
            // 
            this.doDone.Font = new System.Drawing.Font("Arial", 9F);
            this.doDone.Location = new System.Drawing.Point(427, 427);
            this.doDone.Name = "doDone";
            this.doDone.Size = new System.Drawing.Size(162, 43);
            this.doDone.TabIndex = 3;
            this.doDone.Text = "Close";
            this.doDone.UseVisualStyleBackColor = true;
            this.doDone.Click += new System.EventHandler(this.doDone_Click);
            // 
            // SuccessfulRegistration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 500);
            this.Controls.Add(this.doDone);
            this.Controls.Add(this.titleLbl);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.backgroundBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SuccessfulRegistration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label titleLbl;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox backgroundBox;
        private System.Windows.Forms.Button doDone;
    }
}
