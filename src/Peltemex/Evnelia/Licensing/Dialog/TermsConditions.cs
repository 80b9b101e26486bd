/*
 * Runs the two-step registration wizard in one form. Two panels sit at the same spot under the
 * header and swap visibility: the terms panel first, then the register panel once the terms are
 * accepted. There are three routes to a license: a typed product ID, a generated trial key, or
 * manual registration. The first two end in FinishRegistration, and the form closes once a license
 * is in place or the user declines or cancels. LastCdKey carries the product ID between runs: it
 * prefills the field and is updated before each online attempt.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.ControlLibrary.Common;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;
using Peltemex.Evnelia.Licensing.PeltemexLicensingService;
using Peltemex.Evnelia.Licensing.Properties;

namespace Peltemex.Evnelia.Licensing.Dialog
{
    /// <summary>
    /// The registration wizard, shown when there is no license: step 1 shows the terms and
    /// conditions (TermsConditions.rtf in ProductRegistration.TermsPath); once they are accepted,
    /// step 2 registers a product ID online, starts a free trial, or hands over to manual
    /// registration when the server can't be reached. Closing it without a license leaves
    /// ProductRegistration.AllowedToRun false.
    /// </summary>
    public class TermsConditions : Form
    {
        /// <summary>
        /// Kept as a field so acceptTerms_Click can move the header to the next step.
        /// </summary>
        private readonly GeneralDialogHeader header;

        public TermsConditions()
        {
            InitializeComponent();
            this.TopMost = true;
            header = new GeneralDialogHeader(GeneralDialogHeader.RegistrationWizardStep.Welcome, GeneralDialogHeader.HeaderType.RegistrationWizard, string.Empty);
            this.Controls.Add(header);
            string termsFile = ProductRegistration.TermsPath + @"\TermsConditions.rtf";
            // Without the file the terms box stays empty, but I Accept still works.
            if (File.Exists(termsFile))
            {
                termsText.LoadFile(termsFile);
            }
            productID.Text = ProductRegistration.LastCdKey;
        }

        private void acceptTerms_Click(object sender, EventArgs e)
        {
            termsPanel.Visible = false;
            registerPanel.Visible = true;
            header.CurrentRegistrationWizardStep = GeneralDialogHeader.RegistrationWizardStep.Register;
            // Refresh repaints the header so the new step shows at once.
            header.Refresh();
        }

        private void closeDialog_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void register_Click(object sender, EventArgs e)
        {
            // The key is stored even if registration then fails, so the next wizard opens with it
            // already filled in.
            ProductRegistration.LastCdKey = productID.Text;
            FinishRegistration(ProductRegistration.RegisterOnline(productID.Text, Environment.MachineName, firstName.Text,
                lastName.Text, email.Text, organization.Text), false);
        }

        private void startTrial_Click(object sender, EventArgs e)
        {
            CreateCDKeyResponse trialKey = ProductRegistration.GenerateTrialCdKey();
            // A trial key needs both NoError and a non-empty CDKey. Otherwise the error is shown
            // and the user stays on the register panel.
            if (trialKey.ErrorMessage != CreateCDKeyError.NoError || string.IsNullOrEmpty(trialKey.CDKey))
            {
                ShowError("No trial key could be created (" + trialKey.ErrorMessage + ").");
                return;
            }
            ProductRegistration.LastCdKey = trialKey.CDKey;
            // The trial key is registered just like a typed one. Passing trial as true picks the
            // trial success dialog.
            FinishRegistration(ProductRegistration.RegisterOnline(trialKey.CDKey, Environment.MachineName, firstName.Text,
                lastName.Text, email.Text, organization.Text), true);
        }

        /// <summary>
        /// RegisterOnline answers null when the server can't be reached or the computer has no
        /// network address: registration then goes on by hand.
        /// </summary>
        private void FinishRegistration(ProductRegistrationResponse response, bool trial)
        {
            if (response == null)
            {
                // Falls through to manual registration using the same handler the Register
                // Manually button uses.
                manualRegister_Click(this, EventArgs.Empty);
                return;
            }
            // A refusal keeps the wizard open on the register panel so the product ID can be
            // corrected.
            if (!response.IsSuccess)
            {
                ShowError("The registration server did not register this copy (" + response.ErrorMessage + "). Please check the product ID.");
                return;
            }
            // The wizard is hidden, not closed, while the modal success dialog shows; it is closed
            // only after that dialog returns.
            this.Visible = false;
            using (Form finished = trial ? (Form)new TrialSuccessfulRegistration() : new SuccessfulRegistration())
            {
                finished.ShowDialog();
            }
            this.Close();
        }

        private void manualRegister_Click(object sender, EventArgs e)
        {
            using (ManualRegister manual = new ManualRegister())
            {
                manual.ShowDialog();
            }
            // A manual license that was written allows the software to run.
            if (ProductRegistration.AllowedToRun)
            {
                this.Close();
            }
        }

        private static void ShowError(string message)
        {
            using (Error error = new Error(message))
            {
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Adds one label-and-textbox row to the register panel at the given top. The 110-wide
        /// label at x=14 sits 3 pixels lower than the field, and the field starts at x=124 just to
        /// its right.
        /// </summary>
        private TextBox AddField(string caption, int top)
        {
            Label label = new Label();
            label.Font = new Font("Arial", 9F);
            label.Location = new Point(14, top + 3);
            label.Size = new Size(110, 21);
            label.Text = caption;
            TextBox field = new TextBox();
            field.Font = new Font("Arial", 9F);
            field.Location = new Point(124, top);
            field.Size = new Size(282, 21);
            registerPanel.Controls.Add(label);
            registerPanel.Controls.Add(field);
            return field;
        }

        /// <summary>
        /// Every button lands at y=294 in its panel. With a width of 140, the lefts used here (14,
        /// 164, 314, 464) leave 10-pixel gaps between buttons.
        /// </summary>
        private static Button AddButton(Control parent, string name, string text, int left, EventHandler click)
        {
            Button button = new Button();
            button.Font = new Font("Arial", 9F);
            button.Location = new Point(left, 294);
            button.Name = name;
            button.Size = new Size(140, 43);
            button.Text = text;
            button.UseVisualStyleBackColor = true;
            button.Click += click;
            parent.Controls.Add(button);
            return button;
        }

        private void InitializeComponent()
        {
            this.termsPanel = new System.Windows.Forms.Panel();
            this.registerPanel = new System.Windows.Forms.Panel();
            this.termsText = new System.Windows.Forms.RichTextBox();
            this.termsTitle = new System.Windows.Forms.Label();
            this.registerTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // termsPanel
            // 
            this.termsPanel.BackgroundImage = Resources.content_background;
            this.termsPanel.Location = new System.Drawing.Point(0, 125);
            this.termsPanel.Name = "termsPanel";
            this.termsPanel.Size = new System.Drawing.Size(634, 375);
            this.termsPanel.Controls.Add(this.termsTitle);
            this.termsPanel.Controls.Add(this.termsText);
            AddButton(this.termsPanel, "acceptTerms", "I Accept", 304, this.acceptTerms_Click);
            AddButton(this.termsPanel, "declineTerms", "Decline", 464, this.closeDialog_Click);
            // 
            // termsTitle
            // 
            this.termsTitle.AutoSize = true;
            this.termsTitle.BackColor = System.Drawing.Color.White;
            this.termsTitle.Font = new System.Drawing.Font("Arial", 16F);
            this.termsTitle.Location = new System.Drawing.Point(12, 14);
            this.termsTitle.Text = "Terms and Conditions";
            // 
            // termsText
            // 
            this.termsText.Font = new System.Drawing.Font("Arial", 9F);
            this.termsText.Location = new System.Drawing.Point(14, 52);
            this.termsText.Name = "termsText";
            this.termsText.ReadOnly = true;
            this.termsText.Size = new System.Drawing.Size(590, 230);
            // 
            // registerPanel
            // 
            this.registerPanel.BackgroundImage = Resources.content_background;
            this.registerPanel.Location = new System.Drawing.Point(0, 125);
            this.registerPanel.Name = "registerPanel";
            this.registerPanel.Size = new System.Drawing.Size(634, 375);
            this.registerPanel.Visible = false;
            this.registerPanel.Controls.Add(this.registerTitle);
            this.productID = AddField("* Product ID:", 60);
            this.productID.Name = "productID";
            this.firstName = AddField("First Name:", 92);
            this.lastName = AddField("Last Name:", 124);
            this.email = AddField("E-mail:", 156);
            this.organization = AddField("Organization:", 188);
            AddButton(this.registerPanel, "register", "Register", 14, this.register_Click);
            AddButton(this.registerPanel, "startTrial", "Free Trial", 164, this.startTrial_Click);
            AddButton(this.registerPanel, "manualRegister", "Register Manually", 314, this.manualRegister_Click);
            AddButton(this.registerPanel, "cancelRegister", "Cancel", 464, this.closeDialog_Click);
            // 
            // registerTitle
            // 
            this.registerTitle.AutoSize = true;
            this.registerTitle.BackColor = System.Drawing.Color.White;
            this.registerTitle.Font = new System.Drawing.Font("Arial", 16F);
            this.registerTitle.Location = new System.Drawing.Point(12, 14);
            this.registerTitle.Text = "Register";
            // 
            // TermsConditions
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(634, 500);
            this.Controls.Add(this.registerPanel);
            this.Controls.Add(this.termsPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TermsConditions";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Registration";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel termsPanel;
        private System.Windows.Forms.Panel registerPanel;
        private System.Windows.Forms.RichTextBox termsText;
        private System.Windows.Forms.Label termsTitle;
        private System.Windows.Forms.Label registerTitle;
        private System.Windows.Forms.TextBox productID;
        private System.Windows.Forms.TextBox firstName;
        private System.Windows.Forms.TextBox lastName;
        private System.Windows.Forms.TextBox email;
        private System.Windows.Forms.TextBox organization;
    }
}
