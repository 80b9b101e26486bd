/*
 * Shows a fixed-size, always-on-top dialog telling the user that registration was not completed
 * and must be done on the next run. The constructor builds the designer layout and then adds a
 * registration-wizard header at the Register step. The Close button clears the static
 * ProductRegistration.RestartRegistrationProcress flag before closing the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;

using System.Windows.Forms;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    public class CancelledRegistration : Form
    {
        public CancelledRegistration()
        {
            InitializeComponent();
            this.TopMost = true;

            GeneralDialogHeader header = new GeneralDialogHeader(GeneralDialogHeader.RegistrationWizardStep.Register, GeneralDialogHeader.HeaderType.RegistrationWizard, string.Empty);
            this.Controls.Add(header);
        }

        private void okClose_Click(object sender, EventArgs e)
        {
            // Only this handler clears the flag; closing the dialog with the title-bar close box
            // skips it and leaves the flag as it was.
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
        /// Places every control at fixed pixel positions with auto-scaling off. The background is
        /// docked to the bottom and is 375 pixels high in a 500-pixel client area, so it starts at
        /// y 125 (500 − 375).
        /// </summary>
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
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(12, 162);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(228, 25);
            this.label1.TabIndex = 18;
            this.label1.Text = "Cancelled Registration";
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label4.Location = new System.Drawing.Point(14, 206);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(565, 46);
            this.label4.TabIndex = 19;
            this.label4.Text = "The registration process was not completed.  You will be required to register the next time that you run the program.";
            // 
            // backgroundBox
            // 
            this.backgroundBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.backgroundBox.Image = global::Peltemex.Evnelia.Licensing.Properties.Resources.content_background;
            this.backgroundBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.backgroundBox.Location = new System.Drawing.Point(0, 125);
            this.backgroundBox.Name = "backgroundBox";
            this.backgroundBox.Size = new System.Drawing.Size(634, 375);
            this.backgroundBox.TabIndex = 16;
            this.backgroundBox.TabStop = false;
            // 
            // okClose
            // 
            this.okClose.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okClose.Location = new System.Drawing.Point(442, 419);
            this.okClose.Name = "okClose";
            this.okClose.Size = new System.Drawing.Size(163, 43);
            this.okClose.TabIndex = 20;
            this.okClose.Text = "Close";
            this.okClose.UseVisualStyleBackColor = true;
            this.okClose.Click += new System.EventHandler(this.okClose_Click);
            // 
            // CancelledRegistration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 500);
            this.Controls.Add(this.okClose);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.backgroundBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CancelledRegistration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Cancelled Registration";
            ((System.ComponentModel.ISupportInitialize)(this.backgroundBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.PictureBox backgroundBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button okClose;
    }
}
