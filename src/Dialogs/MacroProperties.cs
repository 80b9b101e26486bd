/*
 * Lets the user edit a macro's name, description and parameters on a private list, and writes them
 * back through MpsMacro.Set only when OK passes name validation. FillParams rebuilds the list box
 * from that list after every add, edit or remove and decides which buttons can be used. EditParam
 * runs the per-parameter dialog and turns away duplicate names. Cancel calls nothing, so the macro
 * is left as it was.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AseCore.Base;
using PelteMex.Core;
using ProjectSys;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// Dialog that edits a macro's name, description and parameter list; each parameter is edited
	/// in MacroParamProperties. The macro is changed only on OK.
	/// </summary>
	public class MacroProperties : Form
	{
		private MpsMacro _macro;
		private List<AseParamInfo> _params;

		private Label _nameLabel;
		private TextBox _name;
		private Label _descriptionLabel;
		private TextBox _description;
		private Label _paramsLabel;
		private ListBox _paramList;
		private Button _addParamButton;
		private Button _editParamButton;
		private Button _removeParamButton;
		private Button _okButton;
		private Button _cancelButton;

		public MacroProperties(MpsMacro macro)
		{
			InitializeComponent();
			_macro = macro;
			_name.Text = macro.Name ?? "";
			_description.Text = macro.Description ?? "";
			// Copies the parameter array into a list, so adds and removals stay local until OK. A
			// null Params gives an empty list.
			_params = new List<AseParamInfo>(macro.Params ?? new AseParamInfo[0]);
			FillParams(0);
		}

		private void FillParams(int selIndex)
		{
			_paramList.Items.Clear();
			foreach (AseParamInfo param in _params)
				_paramList.Items.Add(param.Name);
			// Clamps the wanted selection to the last row. Removing the last of three parameters
			// asks for row 2 and gets row 1. With no rows, Count - 1 is -1, so nothing is selected
			// and Edit and Remove are disabled.
			_paramList.SelectedIndex = Math.Min(selIndex, _paramList.Items.Count - 1);
			_editParamButton.Enabled = _removeParamButton.Enabled = _paramList.SelectedIndex >= 0;
		}

		/// <summary>
		/// Shows the parameter dialog; a parameter name already used by another parameter is
		/// refused. Returns null on cancel.
		/// </summary>
		private AseParamInfo EditParam(AseParamInfo param)
		{
			using (MacroParamProperties dlg = new MacroParamProperties(param == null ? null : param.Name, param == null ? null : param.Description))
			{
				// After each duplicate-name error the dialog is shown again, so the user can
				// change the name or cancel.
				while (dlg.ShowDialog(this) == DialogResult.OK)
				{
					AseParamInfo same = _params.Find(p => string.Equals(p.Name, dlg.Name, StringComparison.OrdinalIgnoreCase));
					// The name match ignores case. A match with the parameter being edited (the
					// same object) is allowed, so that parameter can keep its own name.
					if (same == null || same == param)
						return new AseParamInfo(null, null, dlg.Name, dlg.Description, false);
					MessageBox.Show("The macro already has a parameter named " + dlg.Name + ".", "Error");
				}
			}
			return null;
		}

		private void _addParamButton_Click(object sender, EventArgs e)
		{
			AseParamInfo param = EditParam(null);
			if (param != null)
			{
				_params.Add(param);
				FillParams(_params.Count - 1);
			}
		}

		private void _editParamButton_Click(object sender, EventArgs e)
		{
			// Edit and Remove are enabled only while a row is selected, so sel is a valid index
			// here and in the Remove handler.
			int sel = _paramList.SelectedIndex;
			AseParamInfo param = EditParam(_params[sel]);
			if (param != null)
			{
				_params[sel] = param;
				FillParams(sel);
			}
		}

		private void _removeParamButton_Click(object sender, EventArgs e)
		{
			int sel = _paramList.SelectedIndex;
			_params.RemoveAt(sel);
			FillParams(sel);
		}

		private void _paramList_SelectedIndexChanged(object sender, EventArgs e)
		{
			_editParamButton.Enabled = _removeParamButton.Enabled = _paramList.SelectedIndex >= 0;
		}

		private void _okButton_Click(object sender, EventArgs e)
		{
			string name = _name.Text.Trim();
			string errorMessage;
			if (!NameValidator.NameIsValid(NameValidator.Type.FuncOrVar, name, "Macro", out errorMessage))
			{
				MessageBox.Show(errorMessage, "Error");
				// Setting DialogResult to None stops the close that the OK button's own
				// DialogResult would cause, so the dialog stays open for correction.
				DialogResult = DialogResult.None;
				return;
			}
			_macro.Set(name, _description.Text, _params.ToArray());
		}

		private void _name_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Marking the key as handled drops any character the validator refuses before it
			// reaches the text box.
			if (!NameValidator.KeyPressValid(NameValidator.Type.FuncOrVar, e.KeyChar))
				e.Handled = true;
		}

		private void InitializeComponent()
		{
			_nameLabel = new Label();
			_name = new TextBox();
			_descriptionLabel = new Label();
			_description = new TextBox();
			_paramsLabel = new Label();
			_paramList = new ListBox();
			_addParamButton = new Button();
			_editParamButton = new Button();
			_removeParamButton = new Button();
			_okButton = new Button();
			_cancelButton = new Button();
			SuspendLayout();
			_name.Name = "_name";
			_description.Name = "_description";
			_paramList.Name = "_paramList";
			_addParamButton.Name = "_addParamButton";
			_editParamButton.Name = "_editParamButton";
			_removeParamButton.Name = "_removeParamButton";
			_okButton.Name = "_okButton";
			_cancelButton.Name = "_cancelButton";

			_nameLabel.Text = "Name:";
			_nameLabel.Location = new Point(12, 15);
			_nameLabel.Size = new Size(80, 20);
			_name.Location = new Point(95, 12);
			_name.Size = new Size(270, 20);
			_name.KeyPress += new KeyPressEventHandler(_name_KeyPress);

			_descriptionLabel.Text = "Description:";
			_descriptionLabel.Location = new Point(12, 43);
			_descriptionLabel.Size = new Size(80, 20);
			_description.Location = new Point(95, 40);
			_description.Size = new Size(270, 50);
			_description.Multiline = true;

			_paramsLabel.Text = "Parameters:";
			_paramsLabel.Location = new Point(12, 100);
			_paramsLabel.Size = new Size(80, 20);
			_paramList.Location = new Point(95, 98);
			_paramList.Size = new Size(184, 95);
			_paramList.SelectedIndexChanged += new EventHandler(_paramList_SelectedIndexChanged);

			Button[] side = { _addParamButton, _editParamButton, _removeParamButton };
			string[] names = { "&Add...", "&Edit...", "&Remove" };
			EventHandler[] clicks = { _addParamButton_Click, _editParamButton_Click, _removeParamButton_Click };
			for (int i = 0; i < side.Length; i++)
			{
				side[i].Text = names[i];
				side[i].Location = new Point(290, 98 + i * 30);
				side[i].Size = new Size(75, 23);
				side[i].Click += clicks[i];
				Controls.Add(side[i]);
			}

			_okButton.Text = "OK";
			_okButton.DialogResult = DialogResult.OK;
			_okButton.Location = new Point(209, 208);
			_okButton.Size = new Size(75, 23);
			_okButton.Click += new EventHandler(_okButton_Click);

			_cancelButton.Text = "Cancel";
			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Location = new Point(290, 208);
			_cancelButton.Size = new Size(75, 23);

			AcceptButton = _okButton;
			CancelButton = _cancelButton;
			ClientSize = new Size(377, 243);
			Controls.AddRange(new Control[] { _nameLabel, _name, _descriptionLabel, _description, _paramsLabel, _paramList, _okButton, _cancelButton });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Macro Properties";
			ResumeLayout(false);
		}
	}
}
