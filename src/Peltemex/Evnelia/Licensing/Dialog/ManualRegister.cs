/*
 * Lets the user register the product offline. The constructor builds a read-only reference code
 * from the first entry of ProductRegistration.GetListOfMacs plus a CRC-16 checksum, and it
 * prefills the product ID. The Register handler checks a four-part license key against
 * ProductRegistration.GenerateLicenseVerification, then calls CreateLicense. The same _macs[0] is
 * used for both the reference code and the verification string, so a key only passes on a machine
 * reporting that entry first. Any failure while checking shows an error dialog and leaves the form
 * open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using Peltemex.Evnelia.Licensing.Properties;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    public class ManualRegister : Form
    {
        /// <summary>
        /// Filled once in the constructor. Only index 0 is ever read, and an empty list makes the
        /// constructor throw on the first access.
        /// </summary>
        private readonly List<string> _macs;
        private IContainer components;
        private Label label4;
        private Label label3;
        private Label label6;
        private Label label7;
        private TextBox productID;
        private TextBox firstMacAddress;
        private Label label8;
        private TextBox confirmLicenseData;
        private Button activateLicense;
        private Button closeDialog;
        private PictureBox backgroundBox;
        private Label label1;
        private Label label9;
        private Panel panel1;
        private Panel panel2;
        private TextBox ComputerName;
        private Label label2;
        private TextBox StudioVersion;
        private Label label10;
        private Label label11;
        private Label label14;
        private Label label15;
        private Label label12;
        private Label label13;

        public ManualRegister()
        {
            InitializeComponent();
            _macs = ProductRegistration.GetListOfMacs();
            // The CRC is at most 65535, so the "D5" format always gives exactly five digits, zero
            // padded.
            var strCRC = GenerateCRC16(_macs[0] + "PRDS" + ProductRegistration.ProductSkuid).ToString("D5");
            var strchecksum = _macs[0] + strCRC;
            var strCheckSumConverted = string.Empty;
            // Inserts a dash before every fourth character after the first. For example,
            // "001122334455" plus "01234" gives 17 characters, which become
            // "0011-2233-4455-0123-4" before the "-PRDS" suffix is added.
            for (var i = 0; i < strchecksum.Length; i++)
            {
                if (i % 4 == 0 && i != 0)
                {
                    strCheckSumConverted += "-";
                    strCheckSumConverted += strchecksum[i];
                }
                else
                    strCheckSumConverted += strchecksum[i];
            }
            strCheckSumConverted = strCheckSumConverted + "-PRDS" + ProductRegistration.ProductSkuid;
            firstMacAddress.Text = strCheckSumConverted;
            productID.Text = ProductRegistration.LastCdKey;
            TopMost = true;
            var headerPanel = new GeneralDialogHeader(GeneralDialogHeader.RegistrationWizardStep.Register, GeneralDialogHeader.HeaderType.RegistrationWizard, String.Empty);
            Controls.Add(headerPanel);
            ComputerName.Text = System.Environment.MachineName;
            StudioVersion.Text = ProductRegistration.SoftwareVersion;
            // Sets the product ID in order of precedence: a non-empty registry value replaces the
            // LastCdKey set above, and if the result is blank it falls back to LastCdKey again.
            if (ProductRegistration.GetPidFromRegistry() != String.Empty)
                productID.Text = ProductRegistration.GetPidFromRegistry();
            if (productID.Text.Trim() == String.Empty)
                productID.Text = ProductRegistration.LastCdKey;
        }

        /// <summary>
        /// Computes a bitwise reflected CRC-16 over the upper-cased text, which makes the checksum
        /// case-insensitive. The register starts at 0xFFFF, and each character code is XORed into
        /// it. Eight shift steps follow, each XORing with 0xA001 whenever the bit shifted out was
        /// 1. There is no final XOR, so the result stays within 0..65535.
        /// </summary>
        public int GenerateCRC16(string text)
        {
            text = text.ToUpper();
            var crc = ((UInt32)0xffff); // 1111 1111 1111 1111  register
            foreach (var cur in text)
            {
                crc = crc ^ cur; // XOR every bit
                for (var i = 0; i < 8; i++)
                {
                    if ((crc & 1) == 1) // masking right most one
                        crc = (crc >> 1) ^ 0xA001;
                    else
                        crc >>= 1;
                }
            }
            return (int)crc;
        }

        /// <summary>
        /// Expects the key, after spaces are removed and it is upper-cased, to be exactly four
        /// dash-separated parts: name, school, expiry as MMDDYYYY, and a verification code. It
        /// recomputes GenerateLicenseVerification over SKU_productId_name_school_mac_expiry and
        /// compares the result's first eight plus last eight characters with the fourth part. Any
        /// exception is swallowed and treated as a wrong key, such as a short result, a non-numeric
        /// or impossible date, or CreateLicense failing.
        /// </summary>
        private void activateLicense_Click(object sender, EventArgs e)
        {
            var status = false;
            var codes = confirmLicenseData.Text.Replace(" ", string.Empty).ToUpper().Split('-');
            var productId = productID.Text.Replace(" ", string.Empty);
            productId = productId.ToUpper();
            // Strips spaces and dashes so the product ID enters the verification string in one
            // form, however it was typed.
            productId = productId.Replace("-", "").ToUpper();
            if (codes.Length == 4)
            {
                try
                {
                    var tmp = ProductRegistration.GenerateLicenseVerification(ProductRegistration.ProductSkuid + "_" + productId.ToUpper() + "_" + codes[0].ToUpper() + "_" + codes[1].ToUpper() + "_" + _macs[0].ToUpper() + "_" + codes[2].ToUpper());
                    if (codes[3].ToUpper() == (tmp.Substring(0, 8).ToUpper() + tmp.Substring(tmp.Length - 8, 8)).ToUpper())
                    {
                        DateTime expDate;
                        var name = codes[0];
                        var school = codes[1];
                        // "12319999" means no expiry. Any other value is split into month from
                        // characters 0-1, day from 2-3 and year from 4-7.
                        if (codes[2] == "12319999")
                        {
                            expDate = DateTime.MaxValue;
                        }
                        else
                        {
                            var month = Convert.ToInt32(codes[2].Substring(0, 2));
                            var year = Convert.ToInt32(codes[2].Substring(4, 4));
                            var day = Convert.ToInt32(codes[2].Substring(2, 2));
                            expDate = new DateTime(year, month, day);
                        }
                        // Stores productID.Text as typed, not the normalized form used in the
                        // check above.
                        ProductRegistration.CreateLicense(productID.Text, name, school, expDate, _macs[0], String.Empty);
                        status = true;
                    }
                }
                catch
                {
                }
            }
            if (status)
            {
                // Hides the form while the success dialog is shown modally, and closes it only
                // after that dialog is dismissed.
                Visible = false;
                var successfulDialog = new SuccessfulRegistration();
                successfulDialog.ShowDialog();
                Close();
            }
            else
            {
                var errorDialog = new Error("Please check the product id and license code that you entered.");
                errorDialog.ShowDialog();
            }
        }

        private void closeDialog_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Opens a registration page chosen by SKU. "10" and "9" each have their own page, and any
        /// other SKU is appended to a generic path. Errors launching the browser are ignored.
        /// </summary>
        private void onlineRegLbl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (ProductRegistration.ProductSkuid == "10")
            {
                try
                {
                    System.Diagnostics.Process.Start("http://www.vendor-support.example/support/register/bsp/");
                }
                catch { }
            }
            else if (ProductRegistration.ProductSkuid == "9")
            {
                try
                {
                    System.Diagnostics.Process.Start("http://www.vendor-support.example/support/register/bs/");
                }
                catch { }
            }
            else
            {
                try
                {
                    System.Diagnostics.Process.Start("http://www.vendor-support.example/support/register/bookshelf/id/" + ProductRegistration.ProductSkuid);
                }
                catch { }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout. The reference code, computer name and version boxes are
        /// read-only, so only the product ID and license key accept input. Layout stays suspended
        /// until every control is added.
        /// </summary>
        private void InitializeComponent()
        {
            label4 = new Label();
            label3 = new Label();
            label6 = new Label();
            label7 = new Label();
            productID = new TextBox();
            firstMacAddress = new TextBox();
            label8 = new Label();
            confirmLicenseData = new TextBox();
            activateLicense = new Button();
            closeDialog = new Button();
            backgroundBox = new PictureBox();
            label1 = new Label();
            label9 = new Label();
            panel1 = new Panel();
            label14 = new Label();
            label15 = new Label();
            label12 = new Label();
            label13 = new Label();
            label11 = new Label();
            panel2 = new Panel();
            ComputerName = new TextBox();
            label2 = new Label();
            StudioVersion = new TextBox();
            label10 = new Label();
            ((ISupportInitialize)backgroundBox).BeginInit();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // label4
            // 
            label4.Font = new Font("Arial", 9F);
            label4.ImeMode = ImeMode.NoControl;
            label4.Location = new Point(15, 204);
            label4.Margin = new Padding(4, 0, 4, 0);
            label4.Name = "label4";
            label4.Size = new Size(353, 63);
            label4.TabIndex = 13;
            label4.Text = "We are unable to connect to the registration server.  You can complete the registration process manually by requesting a license key online or by calling customer support.";
            // 
            // label3
            // 
            label3.BackColor = Color.FromArgb(255, 255, 204);
            label3.Font = new Font("Arial Narrow", 9.75F, FontStyle.Bold);
            label3.ImeMode = ImeMode.NoControl;
            label3.Location = new Point(14, 48);
            label3.Margin = new Padding(4, 0, 4, 0);
            label3.Name = "label3";
            label3.Size = new Size(99, 21);
            label3.TabIndex = 16;
            label3.Text = "North America";
            // 
            // label6
            // 
            label6.Font = new Font("Arial", 9F);
            label6.ImeMode = ImeMode.NoControl;
            label6.Location = new Point(35, 336);
            label6.Margin = new Padding(4, 0, 4, 0);
            label6.Name = "label6";
            label6.Size = new Size(81, 25);
            label6.TabIndex = 18;
            label6.Text = "* Product ID:";
            // 
            // label7
            // 
            label7.Font = new Font("Arial", 9F);
            label7.ImeMode = ImeMode.NoControl;
            label7.Location = new Point(7, 365);
            label7.Margin = new Padding(4, 0, 4, 0);
            label7.Name = "label7";
            label7.Size = new Size(117, 25);
            label7.TabIndex = 19;
            label7.Text = "Reference Code:";
            // 
            // productID
            // 
            productID.Font = new Font("Arial", 9F);
            productID.Location = new Point(124, 333);
            productID.Margin = new Padding(4);
            productID.Name = "productID";
            productID.Size = new Size(282, 21);
            productID.TabIndex = 20;
            // 
            // firstMacAddress
            // 
            firstMacAddress.Font = new Font("Arial", 9F);
            firstMacAddress.Location = new Point(124, 362);
            firstMacAddress.Margin = new Padding(4);
            firstMacAddress.Name = "firstMacAddress";
            firstMacAddress.ReadOnly = true;
            firstMacAddress.Size = new Size(282, 21);
            firstMacAddress.TabIndex = 21;
            // 
            // label8
            // 
            label8.Font = new Font("Arial", 9F);
            label8.ImeMode = ImeMode.NoControl;
            label8.Location = new Point(23, 397);
            label8.Margin = new Padding(4, 0, 4, 0);
            label8.Name = "label8";
            label8.Size = new Size(93, 25);
            label8.TabIndex = 22;
            label8.Text = "* License Key:";
            // 
            // confirmLicenseData
            // 
            confirmLicenseData.Font = new Font("Arial", 9F);
            confirmLicenseData.Location = new Point(124, 394);
            confirmLicenseData.Margin = new Padding(4);
            confirmLicenseData.Name = "confirmLicenseData";
            confirmLicenseData.Size = new Size(282, 21);
            confirmLicenseData.TabIndex = 23;
            // 
            // activateLicense
            // 
            activateLicense.Font = new Font("Arial", 9F);
            activateLicense.Location = new Point(324, 444);
            activateLicense.Margin = new Padding(4);
            activateLicense.Name = "activateLicense";
            activateLicense.Size = new Size(169, 43);
            activateLicense.TabIndex = 24;
            activateLicense.Text = "Register";
            activateLicense.UseVisualStyleBackColor = true;
            activateLicense.Click += new EventHandler(activateLicense_Click);
            // 
            // closeDialog
            // 
            closeDialog.Font = new Font("Arial", 9F);
            closeDialog.Location = new Point(506, 444);
            closeDialog.Margin = new Padding(4);
            closeDialog.Name = "closeDialog";
            closeDialog.Size = new Size(93, 43);
            closeDialog.TabIndex = 25;
            closeDialog.Text = "Exit";
            closeDialog.UseVisualStyleBackColor = true;
            closeDialog.Click += new EventHandler(closeDialog_Click);
            // 
            // backgroundBox
            // 
            backgroundBox.Dock = DockStyle.Bottom;
            backgroundBox.Image = Resources.content_background;
            backgroundBox.ImeMode = ImeMode.NoControl;
            backgroundBox.Location = new Point(0, 125);
            backgroundBox.Name = "backgroundBox";
            backgroundBox.Size = new Size(635, 375);
            backgroundBox.TabIndex = 27;
            backgroundBox.TabStop = false;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = Color.White;
            label1.Font = new Font("Arial", 16F);
            label1.ImeMode = ImeMode.NoControl;
            label1.Location = new Point(13, 163);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(203, 25);
            label1.TabIndex = 28;
            label1.Text = "Manual Registration";
            // 
            // label9
            // 
            label9.BackColor = Color.FromArgb(255, 255, 204);
            label9.Font = new Font("Arial", 9.75F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 0);
            label9.ImeMode = ImeMode.NoControl;
            label9.Location = new Point(13, 14);
            label9.Margin = new Padding(4, 0, 4, 0);
            label9.Name = "label9";
            label9.Size = new Size(165, 38);
            label9.TabIndex = 30;
            label9.Text = "Request License using Customer Support";
            // 
            // panel1
            // 
            panel1.BackColor = Color.FromArgb(255, 255, 204);
            panel1.Controls.Add(label14);
            panel1.Controls.Add(label15);
            panel1.Controls.Add(label12);
            panel1.Controls.Add(label13);
            panel1.Controls.Add(label11);
            panel1.Controls.Add(label3);
            panel1.Controls.Add(label9);
            panel1.Location = new Point(1, 1);
            panel1.Name = "panel1";
            panel1.Size = new Size(193, 246);
            panel1.TabIndex = 32;
            // 
            // label14
            // 
            label14.BackColor = Color.FromArgb(255, 255, 204);
            label14.Font = new Font("Arial", 9.75F);
            label14.ImeMode = ImeMode.NoControl;
            label14.Location = new Point(4, 147);
            label14.Margin = new Padding(4, 0, 4, 0);
            label14.Name = "label14";
            label14.Size = new Size(185, 21);
            label14.TabIndex = 36;
            label14.Text = "support@vendor-support.example";
            // 
            // label15
            // 
            label15.BackColor = Color.FromArgb(255, 255, 204);
            label15.Font = new Font("Arial Narrow", 9.75F, FontStyle.Bold);
            label15.ImeMode = ImeMode.NoControl;
            label15.Location = new Point(13, 127);
            label15.Margin = new Padding(4, 0, 4, 0);
            label15.Name = "label15";
            label15.Size = new Size(147, 21);
            label15.TabIndex = 35;
            label15.Text = "Australia / New Zealand";
            // 
            // label12
            // 
            label12.BackColor = Color.FromArgb(255, 255, 204);
            label12.Font = new Font("Arial", 9.75F);
            label12.ImeMode = ImeMode.NoControl;
            label12.Location = new Point(13, 105);
            label12.Margin = new Padding(4, 0, 4, 0);
            label12.Name = "label12";
            label12.Size = new Size(147, 21);
            label12.TabIndex = 34;
            label12.Text = "+44 (0)808 555 0199";
            // 
            // label13
            // 
            label13.BackColor = Color.FromArgb(255, 255, 204);
            label13.Font = new Font("Arial Narrow", 9.75F, FontStyle.Bold);
            label13.ImeMode = ImeMode.NoControl;
            label13.Location = new Point(13, 87);
            label13.Margin = new Padding(4, 0, 4, 0);
            label13.Name = "label13";
            label13.Size = new Size(99, 21);
            label13.TabIndex = 33;
            label13.Text = "United Kingdom";
            // 
            // label11
            // 
            label11.BackColor = Color.FromArgb(255, 255, 204);
            label11.Font = new Font("Arial", 9.75F);
            label11.ImeMode = ImeMode.NoControl;
            label11.Location = new Point(14, 66);
            label11.Margin = new Padding(4, 0, 4, 0);
            label11.Name = "label11";
            label11.Size = new Size(131, 21);
            label11.TabIndex = 32;
            label11.Text = "800 555 0100";
            // 
            // panel2
            // 
            panel2.BackColor = Color.LightGray;
            panel2.Controls.Add(panel1);
            panel2.Location = new Point(424, 169);
            panel2.Name = "panel2";
            panel2.Size = new Size(195, 248);
            panel2.TabIndex = 33;
            // 
            // ComputerName
            // 
            ComputerName.Font = new Font("Arial", 9F);
            ComputerName.Location = new Point(124, 271);
            ComputerName.Margin = new Padding(4);
            ComputerName.Name = "ComputerName";
            ComputerName.ReadOnly = true;
            ComputerName.Size = new Size(284, 21);
            ComputerName.TabIndex = 34;
            // 
            // label2
            // 
            label2.Font = new Font("Arial", 9F);
            label2.ImeMode = ImeMode.NoControl;
            label2.Location = new Point(10, 271);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(106, 25);
            label2.TabIndex = 35;
            label2.Text = "Computer Name:";
            // 
            // StudioVersion
            // 
            StudioVersion.Font = new Font("Arial", 9F);
            StudioVersion.Location = new Point(124, 304);
            StudioVersion.Margin = new Padding(4);
            StudioVersion.Name = "StudioVersion";
            StudioVersion.ReadOnly = true;
            StudioVersion.Size = new Size(282, 21);
            StudioVersion.TabIndex = 36;
            // 
            // label10
            // 
            label10.Font = new Font("Arial", 9F);
            label10.ImeMode = ImeMode.NoControl;
            label10.Location = new Point(15, 304);
            label10.Margin = new Padding(4, 0, 4, 0);
            label10.Name = "label10";
            label10.Size = new Size(101, 25);
            label10.TabIndex = 37;
            label10.Text = "Product Version:";
            // 
            // ManualRegister
            // 
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            ClientSize = new Size(635, 500);
            Controls.Add(label10);
            Controls.Add(StudioVersion);
            Controls.Add(label2);
            Controls.Add(ComputerName);
            Controls.Add(panel2);
            Controls.Add(label1);
            Controls.Add(closeDialog);
            Controls.Add(activateLicense);
            Controls.Add(confirmLicenseData);
            Controls.Add(label8);
            Controls.Add(firstMacAddress);
            Controls.Add(productID);
            Controls.Add(label7);
            Controls.Add(label6);
            Controls.Add(label4);
            Controls.Add(backgroundBox);
            Font = new Font("Arial", 9.75F, FontStyle.Bold);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Margin = new Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ManualRegister";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Manual Registration";
            ((ISupportInitialize)backgroundBox).EndInit();
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
