/*
 * Dialog that asks for a macro parameter's name and an optional description, prefilled from the
 * constructor arguments. The name box drops keys that NameValidator rejects as they are typed. OK
 * accepts only a name that NameValidator approves, then stores the trimmed name and the
 * description in the public fields. Cancel leaves those fields as the constructor set them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// MacroParamProperties allows users to enter the name and description of an 
	/// imported or pasted macro.
	/// </summary>
	public class MacroParamProperties : System.Windows.Forms.Form
	{
		/// <summary>
		/// New name
		/// </summary>
		public string Name;

		/// <summary>
		/// New Description
		/// </summary>
		public string Description;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox _description;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox _name;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _okButton;

		#region Constructor and cleanup

		/// <summary>
		/// Constructor for class MacroParamProperties
		/// </summary>
		public MacroParamProperties()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Hooked after InitializeComponent, because _name exists only once that has run.
			_name.KeyPress += new System.Windows.Forms.KeyPressEventHandler(_name_KeyPress);
		}

		/// <summary>
		/// Set of name / description to be passed in as parameter.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="description"></param>
		public MacroParamProperties(string name, string description) : this()
		{
			// The public Name field hides Control.Name, so the this.Name assignment in
			// InitializeComponent sets this field to the designer name; this line overwrites it,
			// even with null.
			Name = name;
			Description = description;

			if (Name != null)
			{
				_name.Text = Name;
			}
			if (Description != null)
			{
				_description.Text = Description;
			}
		}

		/// <summary>
		/// OK button clicked, check for valid macro name
		/// </summary>
		private void _okButton_Click(object sender, System.EventArgs e)
		{
			string ErrorMessage = null;
			//NameValidator used to make sure that the macro name is valid
			if (!PelteMex.Core.NameValidator.NameIsValid(PelteMex.Core.NameValidator.Type.FuncOrVar, _name.Text, "Macro Parameter", out ErrorMessage))
			{
				MessageBox.Show(ErrorMessage, "Error");
				// The OK button's DialogResult is OK, which would close the form; setting None
				// keeps the dialog open so the name can be corrected.
				this.DialogResult = DialogResult.None;
				return;
			}

			// Validation runs on the raw text, but the stored name is trimmed.
			this.Name = _name.Text.Trim();
			this.Description = _description.Text;

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// The cancel button has been clicked, so close the dialog
		/// </summary>
		private void _cancelButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Cleanup
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		#endregion

		#region key press event

		/// <summary>
		/// Limit the keypress that is valid to be entered in the textbox.
		/// </summary>
		private void _name_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Setting Handled to true discards the character, so it never reaches the box.
			if (!PelteMex.Core.NameValidator.KeyPressValid(PelteMex.Core.NameValidator.Type.FuncOrVar, e.KeyChar))
				e.Handled = true;
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Tab order runs name, description, OK, Cancel, and AcceptButton and CancelButton let
		/// Enter trigger OK and Escape trigger Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this._description = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this._name = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _description
			// 
			this._description.Location = new System.Drawing.Point(80, 50);
			this._description.Name = "_description";
			this._description.Size = new System.Drawing.Size(335, 20);
			this._description.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(10, 50);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(70, 35);
			this.label2.TabIndex = 3;
			this.label2.Text = "Description: (optional)";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _name
			// 
			this._name.Location = new System.Drawing.Point(80, 15);
			this._name.Name = "_name";
			this._name.Size = new System.Drawing.Size(335, 20);
			this._name.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(10, 15);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(70, 25);
			this.label1.TabIndex = 2;
			this.label1.Text = "Name:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// _cancelButton
			// 
			this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._cancelButton.Location = new System.Drawing.Point(340, 90);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new System.Drawing.Size(75, 25);
			this._cancelButton.TabIndex = 3;
			this._cancelButton.Text = "Cancel";
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// _okButton
			// 
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Location = new System.Drawing.Point(260, 90);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(75, 25);
			this._okButton.TabIndex = 2;
			this._okButton.Text = "OK";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// MacroParamProperties
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CancelButton = this._cancelButton;
			this.ClientSize = new System.Drawing.Size(424, 124);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._description);
			this.Controls.Add(this.label2);
			this.Controls.Add(this._name);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MacroParamProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Macro Parameter Properties";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
