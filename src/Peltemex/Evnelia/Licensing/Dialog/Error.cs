/*
 * Fixed-size dialog that stays above other windows and shows the message given to its constructor;
 * OK is also the accept button, so Enter closes it as well.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    /// <summary>
    /// Tells the user what went wrong during registration; OK closes it.
    /// </summary>
    public class Error : Form
    {
        public Error(string message)
        {
            InitializeComponent();
            this.TopMost = true;
            // Set after InitializeComponent, which creates the label.
            messageLbl.Text = message;
        }

        private void okClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.messageLbl = new System.Windows.Forms.Label();
            this.okClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLbl
            // 
            this.messageLbl.Font = new System.Drawing.Font("Arial", 9F);
            this.messageLbl.Location = new System.Drawing.Point(14, 14);
            this.messageLbl.Name = "messageLbl";
            this.messageLbl.Size = new System.Drawing.Size(406, 80);
            this.messageLbl.TabIndex = 0;
            // 
            // okClose
            // 
            this.okClose.Font = new System.Drawing.Font("Arial", 9F);
            this.okClose.Location = new System.Drawing.Point(300, 104);
            this.okClose.Name = "okClose";
            this.okClose.Size = new System.Drawing.Size(120, 32);
            this.okClose.TabIndex = 1;
            this.okClose.Text = "OK";
            this.okClose.UseVisualStyleBackColor = true;
            this.okClose.Click += new System.EventHandler(this.okClose_Click);
            // 
            // Error
            // 
            this.AcceptButton = this.okClose;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(434, 150);
            this.Controls.Add(this.okClose);
            this.Controls.Add(this.messageLbl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Error";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Error";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label messageLbl;
        private System.Windows.Forms.Button okClose;
    }
}
