/*
 * Shows the last registration-wizard step, confirming that a trial has started, as an
 * always-on-top fixed dialog. The constructor builds the designer layout, adds a header at the
 * Finished step, and then replaces the designer's placeholder title and headline with text built
 * from ProductRegistration.SoftwareTitle. Closing through the Close button clears the static
 * RestartRegistrationProcress flag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    public class TrialSuccessfulRegistration : Form
    {
        public TrialSuccessfulRegistration()
        {
            InitializeComponent();
            this.TopMost = true;
            GeneralDialogHeader header = new GeneralDialogHeader(GeneralDialogHeader.RegistrationWizardStep.Finished, GeneralDialogHeader.HeaderType.RegistrationWizard, string.Empty);
            this.Controls.Add(header);
            // These assignments must come after InitializeComponent, which sets placeholder text.
            // For a SoftwareTitle of "Studio", the window title becomes "Trial of Studio" and the
            // label becomes "Starting Trial of Studio".
            this.Text = "Trial of " + ProductRegistration.SoftwareTitle;
            StartTrialLbl.Text = "Starting Trial of " + ProductRegistration.SoftwareTitle;
        }

        private void launchStudio_Click(object sender, EventArgs e)
        {
            ProductRegistration.RestartRegistrationProcress = false;
            this.Close();
        }

        private void doDone_Click(object sender, EventArgs e)
        {
            ProductRegistration.RestartRegistrationProcress = false;
            this.Close();
        }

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
        /// The Close button is a local variable here, not a field. After construction the form
        /// reaches it only through its Controls collection and its Click wiring.
        /// </summary>
        private void InitializeComponent()
        {
            this.label4 = new System.Windows.Forms.Label();
            this.backgroundBox = new System.Windows.Forms.PictureBox();
            this.StartTrialLbl = new System.Windows.Forms.Label();
            System.Windows.Forms.Button doDone = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).BeginInit();
            this.SuspendLayout();
            // 
            // doDone
            // 
            doDone.Font = new System.Drawing.Font("Arial", 9F);
            doDone.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            doDone.Location = new System.Drawing.Point(427, 427);
            doDone.Margin = new System.Windows.Forms.Padding(4);
            doDone.Name = "doDone";
            doDone.Size = new System.Drawing.Size(162, 43);
            doDone.TabIndex = 26;
            doDone.Text = "Close";
            doDone.UseVisualStyleBackColor = true;
            doDone.Click += new System.EventHandler(this.doDone_Click);
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.Color.White;
            this.label4.Font = new System.Drawing.Font("Arial", 9F);
            this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label4.Location = new System.Drawing.Point(28, 250);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(563, 50);
            this.label4.TabIndex = 16;
            this.label4.Text = "You will be able to run the software until your license has expired at which time you will need to purchase a full copy.";
            // 
            // backgroundBox
            // 
            this.backgroundBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.backgroundBox.Image = global::Peltemex.Evnelia.Licensing.Properties.Resources.content_background;
            this.backgroundBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.backgroundBox.Location = new System.Drawing.Point(0, 125);
            this.backgroundBox.Name = "backgroundBox";
            this.backgroundBox.Size = new System.Drawing.Size(634, 375);
            this.backgroundBox.TabIndex = 20;
            this.backgroundBox.TabStop = false;
            // 
            // StartTrialLbl
            // 
            this.StartTrialLbl.BackColor = System.Drawing.Color.White;
            this.StartTrialLbl.Font = new System.Drawing.Font("Arial", 16F);
            this.StartTrialLbl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.StartTrialLbl.Location = new System.Drawing.Point(26, 165);
            this.StartTrialLbl.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.StartTrialLbl.Name = "StartTrialLbl";
            this.StartTrialLbl.Size = new System.Drawing.Size(563, 65);
            this.StartTrialLbl.TabIndex = 27;
            this.StartTrialLbl.Text = "Stating Trial of Evnelia Studio";
            this.StartTrialLbl.UseMnemonic = false;
            // 
            // TrialSuccessfulRegistration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 500);
            this.Controls.Add(this.StartTrialLbl);
            this.Controls.Add(doDone);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.backgroundBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrialSuccessfulRegistration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Trial of Evnelia Studio";
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.PictureBox backgroundBox;
        private System.Windows.Forms.Label StartTrialLbl;
    }
}
