/*
 * Modal dialog that asks which custom symbol library to import into. The combo box lists the names
 * from GetLibraryList(false) and also accepts a typed new name, with the given default pre-filled.
 * OK accepts the name only if it passes the file-name check and then closes with DialogResult.OK;
 * Cancel closes through the button's own DialogResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;
using PelteMex.LWData;

namespace PelteMex.Dialogs
{
	public class SymbolLibraryChooser : Form
	{
        private IContainer components;
        private ComboBox libraryComboBox;
        private Label instructionLabel;
        private Button cancelButton;
        private Button okButton;

		/// <summary>
		/// Reads the combo box text, so a typed name counts as well as one picked from the list.
		/// </summary>
		public string LibraryName { get { return libraryComboBox.Text; } }

		public SymbolLibraryChooser(string defaultLibraryName)
		{
			InitializeComponent();

            instructionLabel.Text = "Choose the custom library to which the symbols should be imported\r\nor specify a new custom library name...";

            bool sawDefaultLibrary = false;
			foreach (SymbolDataManager curSym in LWDataManager.LanguageManager.GetLibraryList(false))
			{
				libraryComboBox.Items.Add(curSym.LibraryName);

				// Case-insensitive, so a default that differs only in case from an existing
				// library is not added again.
				if (string.Compare(curSym.LibraryName, defaultLibraryName, true) == 0)
				{
					sawDefaultLibrary = true;
				}
			}

			// Ensures the default name also appears in the drop-down list.
			if (!sawDefaultLibrary)
			{
				libraryComboBox.Items.Add(defaultLibraryName);
			}

			libraryComboBox.Text = defaultLibraryName;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
            // On an invalid name the message is shown and the dialog stays open for correction.
            if (!NameValidator.NameIsValid(NameValidator.Type.File, LibraryName))
            {
                // make sure name has valid characters
                MessageBox.Show("A library name cannot contain any of the following characters: \\ / : * ? \" < > |.  Please correct the library name and try again.", "Invalid Library Name", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
		}


        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit Dispose, not from the finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.libraryComboBox = new System.Windows.Forms.ComboBox();
            this.instructionLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // libraryComboBox
            // 
            this.libraryComboBox.FormattingEnabled = true;
            this.libraryComboBox.Location = new System.Drawing.Point(15, 53);
            this.libraryComboBox.Name = "libraryComboBox";
            this.libraryComboBox.Size = new System.Drawing.Size(213, 21);
            this.libraryComboBox.TabIndex = 0;
            // 
            // instructionLabel
            // 
            this.instructionLabel.AutoSize = true;
            this.instructionLabel.Location = new System.Drawing.Point(12, 12);
            this.instructionLabel.Name = "instructionLabel";
            this.instructionLabel.Size = new System.Drawing.Size(94, 13);
            this.instructionLabel.TabIndex = 1;
            this.instructionLabel.Text = "Instructions here...";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(329, 97);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(248, 97);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // SymbolLibraryChooser
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(416, 132);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.instructionLabel);
            this.Controls.Add(this.libraryComboBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SymbolLibraryChooser";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Symbol Library Chooser";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
	}
}
