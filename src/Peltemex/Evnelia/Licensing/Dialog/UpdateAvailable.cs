/*
 * Shows a web page describing the update for the current SKU and version, and reports through
 * CheckForUpdatesNextTime whether the user wants future update checks.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    public class UpdateAvailable : Form
    {
        private IContainer components;
        private WebBrowser webBrowser1;
        private CheckBox CheckForUpdates;
        
        /// <summary>
        /// Defaults to true to match the initially checked box. Callers can read it after the
        /// dialog closes.
        /// </summary>
        public Boolean CheckForUpdatesNextTime { get; set; }

        public UpdateAvailable()
        {
            InitializeComponent();
            CheckForUpdatesNextTime = true;
            // The query carries the SKU and version so the page matches the installed product.
            webBrowser1.Navigate("http://www.vendor-updates.example/connect/ViewProductUpdateFeatures.aspx?ProductId=" + ProductRegistration.ProductSkuid + "&Version=" + ProductRegistration.SoftwareVersion);
        }

        /// <summary>
        /// Keeps the property in step with the checkbox on every toggle.
        /// </summary>
        private void CheckForUpdates_CheckedChanged(object sender, EventArgs e)
        {
            CheckForUpdatesNextTime = CheckForUpdates.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            webBrowser1 = new WebBrowser();
            CheckForUpdates = new CheckBox();
            SuspendLayout();
            // 
            // webBrowser1
            // 
            webBrowser1.Dock = DockStyle.Top;
            webBrowser1.Location = new Point(0, 0);
            webBrowser1.MinimumSize = new Size(20, 20);
            webBrowser1.Name = "webBrowser1";
            webBrowser1.ScrollBarsEnabled = false;
            webBrowser1.Size = new Size(464, 338);
            webBrowser1.TabIndex = 0;
            // 
            // CheckForUpdates
            // 
            CheckForUpdates.AutoSize = true;
            CheckForUpdates.Checked = true;
            CheckForUpdates.CheckState = CheckState.Checked;
            CheckForUpdates.Font = new Font("Arial", 9F);
            CheckForUpdates.ImeMode = ImeMode.NoControl;
            CheckForUpdates.Location = new Point(12, 344);
            CheckForUpdates.Name = "CheckForUpdates";
            CheckForUpdates.Size = new Size(180, 19);
            CheckForUpdates.TabIndex = 3;
            CheckForUpdates.Text = "Always Check For Updates?";
            CheckForUpdates.UseVisualStyleBackColor = true;
            CheckForUpdates.CheckedChanged += new EventHandler(CheckForUpdates_CheckedChanged);
            // 
            // UpdateAvailable
            // 
            AutoScaleMode = AutoScaleMode.None;
            ClientSize = new Size(464, 372);
            Controls.Add(CheckForUpdates);
            Controls.Add(webBrowser1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "UpdateAvailable";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Software Update Available";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
