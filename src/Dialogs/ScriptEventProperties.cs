/*
 * Shows a small modal form with name and description boxes for one ScriptEvent, filled from that
 * event when it opens. Key presses in the name box are filtered through NameValidator. OK
 * validates the whole name before copying the trimmed name and the description into the event, so
 * callers read the event after ShowDialog returns OK. Cancel or Escape closes the form without
 * touching the event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Core;
using PelteMex.Atom;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Writes the name and description straight into the event passed in, and only on OK with a
	/// valid name.
	/// </summary>
	public class ScriptEventProperties : Form
	{
		/// <summary>
		/// The event that is edited in place. It is null when only the default constructor ran.
		/// </summary>
		private ScriptEvent _theEvent;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.TextBox _description;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox _name;
		private System.Windows.Forms.Label label1;

		public ScriptEventProperties()
		{
			InitializeComponent();
			// Typed characters the variable-name rules reject are dropped here. The whole name is
			// checked again on OK.
			_name.KeyPress += new KeyPressEventHandler(_name_KeyPress);
		}

		public ScriptEventProperties(ScriptEvent theEvent) :
			this()
		{
			_theEvent = theEvent;

			// A null name or description leaves its box empty.
			if (_theEvent.Name != null)
			{
				_name.Text = _theEvent.Name;
			}

			if (_theEvent.Description != null)
			{
				_description.Text = _theEvent.Description;
			}
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			// The trimmed copy is what gets stored.
			string name = _name.Text.Trim();
			
			string msg;
			// Validation is run on the untrimmed box text.
			if (!NameValidator.NameIsValid(NameValidator.Type.FuncOrVar, _name.Text, "Event", out msg))
			{
				MessageBox.Show(msg, "Error");
				// None keeps the dialog open. Otherwise the OK button's DialogResult would close
				// it.
				DialogResult = DialogResult.None;
				return;
			}

			// The name is stored trimmed.
			_theEvent.Name = name;
			_theEvent.Description = _description.Text;

			DialogResult = DialogResult.OK;
			Close();
		}

		private void _cancelButton_Click(object sender, EventArgs e)
		{
			// The Cancel button's DialogResult is Cancel, so callers see Cancel and the event is
			// left as it was.
			Close();
		}

		private void _name_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!NameValidator.KeyPressValid(NameValidator.Type.FuncOrVar, e.KeyChar))
			{
				// Setting Handled drops the character before it reaches the box.
				e.Handled = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// AcceptButton and CancelButton make Enter act as OK and Escape act as Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this._cancelButton = new System.Windows.Forms.Button();
			this._okButton = new System.Windows.Forms.Button();
			this._description = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this._name = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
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
			this.label2.TabIndex = 9;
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
			this.label1.TabIndex = 6;
			this.label1.Text = "Name:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ScriptEventProperties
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
			this.Name = "ScriptEventProperties";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Snippet Properties";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
