/*
 * Shows a fixed-size modal prompt with a read-only title, a message box and three buttons in a
 * right-to-left flow panel, and reports the user's choice back to the caller. The constructor
 * builds the controls, applies the requested size, then moves focus to the button panel. Each
 * click handler sets DialogResult before closing. A caller should read DialogResult first and rely
 * on DownloadEditResponse only when it is OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.DesignerCore.Dashboard
{
    /// <summary>
    /// Shows three choices. Edit or Download closes it with OK and sets DownloadEditResponse.
    /// Cancel leaves DownloadEditResponse unset.
    /// </summary>
    public class OnlineNewerMessageDialog : ModalFormBase
    {
        #region Public Properties

        /// <summary>
        /// Gets the button that user choses to download, edit or cancel;
        /// </summary>
        public DownloadEditResponse DownloadEditResponse;
        #endregion Public Properties

        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.Button editButton;
        protected System.Windows.Forms.Button cancelButton;
        public System.Windows.Forms.TextBox titleTextBox;
        private System.Windows.Forms.FlowLayoutPanel buttonFlowLayoutPanel;
        private System.Windows.Forms.RichTextBox messageTextBox;
        public System.Windows.Forms.Button downloadBtn;

        #region Private Methods
        /// <summary>
        /// Uses the default size. Here 778 by 263 is the outer Width and Height, which replaces the
        /// 772 by 391 client size set in InitializeComponent.
        /// </summary>
        public OnlineNewerMessageDialog() : this(778, 263)
        {
        }

        /// <summary>
        /// Constructor that takes width and height of the dialog
        /// </summary>
        /// <param name="width">The width of the dialog</param>
        /// <param name="height">The height of the dialog</param>
        public OnlineNewerMessageDialog(int? width, int? height)
        {
            // Initialize the visible components
            InitializeComponent();
            // Runs after InitializeComponent so the controls already exist.
            SetAllContolsFont();

            // Set after InitializeComponent, so these override the designer's ClientSize. A null
            // argument falls back to the default.
            this.Width = width ?? 778;
            this.Height = height ?? 263;

            // keep editButton from getting autofocused
            this.buttonFlowLayoutPanel.Select();                       
        }

        /// <summary>
        /// On cancel button, closes the form
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // This matches the Cancel result the designer already gives this button. The caller
            // sees Cancel, and DownloadEditResponse keeps whatever value it had.
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// On edit button, closes the form.
        /// </summary>
        private void editButton_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.Cancel. The button applies that before
            // raising Click, so the OK set here is what the caller sees.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            // Set before Close, so the value is already in place when the dialog returns to the
            // caller.
            this.DownloadEditResponse = DownloadEditResponse.Edit;
            this.Close();
        }

        /// <summary>
        /// Same pattern as editButton_Click, with Download as the response.
        /// </summary>
        private void downloadBtn_Click(object sender, EventArgs e)
        {
            // Same ordering as editButton_Click: OK replaces the designer's Cancel.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.DownloadEditResponse = DownloadEditResponse.Download;
            this.Close();

        }
        #endregion Private Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components may be null, so it is disposed only when present and only on the managed
            // disposing path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs in every case, so the base form's own cleanup always happens.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The panel flows right to left, so cancelButton, added first, sits at the right edge and
        /// downloadBtn at the left.
        /// </summary>
        private void InitializeComponent()
        {
            this.editButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.buttonFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.downloadBtn = new System.Windows.Forms.Button();
            this.messageTextBox = new System.Windows.Forms.RichTextBox();
            this.buttonFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // editButton
            // 
            this.editButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.editButton.BackColor = System.Drawing.Color.Black;
            this.editButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.editButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.editButton.ForeColor = System.Drawing.Color.White;
            this.editButton.Location = new System.Drawing.Point(156, 3);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(144, 42);
            this.editButton.TabIndex = 8;
            this.editButton.Text = "Edit Anyways";
            this.editButton.UseVisualStyleBackColor = false;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cancelButton.BackColor = System.Drawing.Color.White;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.cancelButton.Location = new System.Drawing.Point(306, 3);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(90, 42);
            this.cancelButton.TabIndex = 11;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = false;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // titleTextBox
            // 
            this.titleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.titleTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.titleTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.titleTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this.titleTextBox.ForeColor = System.Drawing.Color.Black;
            this.titleTextBox.Location = new System.Drawing.Point(33, 24);
            this.titleTextBox.Multiline = true;
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.ReadOnly = true;
            this.titleTextBox.Size = new System.Drawing.Size(701, 30);
            this.titleTextBox.TabIndex = 15;
            this.titleTextBox.Text = "Online Activity is Newer Than Your Local Copy";
            // 
            // buttonFlowLayoutPanel
            // 
            this.buttonFlowLayoutPanel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.buttonFlowLayoutPanel.Controls.Add(this.cancelButton);
            this.buttonFlowLayoutPanel.Controls.Add(this.editButton);
            this.buttonFlowLayoutPanel.Controls.Add(this.downloadBtn);
            this.buttonFlowLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.buttonFlowLayoutPanel.Location = new System.Drawing.Point(348, 323);
            this.buttonFlowLayoutPanel.Name = "buttonFlowLayoutPanel";
            this.buttonFlowLayoutPanel.Size = new System.Drawing.Size(399, 50);
            this.buttonFlowLayoutPanel.TabIndex = 16;
            this.buttonFlowLayoutPanel.WrapContents = false;
            // 
            // downloadBtn
            // 
            this.downloadBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.downloadBtn.BackColor = System.Drawing.Color.Black;
            this.downloadBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.downloadBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.downloadBtn.ForeColor = System.Drawing.Color.White;
            this.downloadBtn.Location = new System.Drawing.Point(6, 3);
            this.downloadBtn.Name = "downloadBtn";
            this.downloadBtn.Size = new System.Drawing.Size(144, 42);
            this.downloadBtn.TabIndex = 12;
            this.downloadBtn.Text = "Download Now";
            this.downloadBtn.UseVisualStyleBackColor = false;
            this.downloadBtn.Click += new System.EventHandler(this.downloadBtn_Click);
            // 
            // messageTextBox
            // 
            this.messageTextBox.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.messageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.messageTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.messageTextBox.Location = new System.Drawing.Point(33, 80);
            this.messageTextBox.Name = "messageTextBox";
            this.messageTextBox.Size = new System.Drawing.Size(711, 210);
            this.messageTextBox.TabIndex = 17;
            this.messageTextBox.Text = "The online activity is newer than the local copy of the activity. Editing the local copy will overwrite the newer online copy.";
            // 
            // OnlineNewerMessageDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(772, 391);
            this.ControlBox = false;
            this.Controls.Add(this.messageTextBox);
            this.Controls.Add(this.buttonFlowLayoutPanel);
            this.Controls.Add(this.titleTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "OnlineNewerMessageDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.buttonFlowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
