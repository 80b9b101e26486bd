using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AseCore.Ast;
using PelteMex.Core;
using ProjectSys;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Edits one drop list (enum): its name and its values, each with the text shown for it. The
	/// enum given is changed only on OK; the caller adds a new one to its project.
	/// </summary>
	public class ScriptNewEnumEditor : Form
	{
		private MpsProject _project;
		private AseEnum _enum;
		private TextBox _name;
		private DataGridView _values;

		public ScriptNewEnumEditor(MpsProject project, AseEnum aseEnum)
		{
			_project = project;
			_enum = aseEnum;
			InitializeComponent();
			_name.Text = aseEnum.Name;
			foreach (AseEnumLocalizedValuePair pair in aseEnum)
				_values.Rows.Add(pair.ValueText, pair.LocalizedText);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (DialogResult != DialogResult.OK)
				return;
			_values.EndEdit();
			string name = _name.Text.Trim();
			string msg;
			if (!NameValidator.NameIsValid(NameValidator.Type.FuncOrVar, name, "Drop List", out msg))
			{
				MessageBox.Show(this, msg, "Error");
				e.Cancel = true;
				return;
			}
			// Another drop list of that name, here or above, would hide this one or be hidden.
			AseEnum other = (_project != null) ? _project.GetEnum(name) : null;
			if (other != null && other != _enum)
			{
				MessageBox.Show(this, "A drop list named '" + name + "' already exists.", "Error");
				e.Cancel = true;
				return;
			}
			_enum.Name = name;
			_enum.Clear();
			// Rows without a value are skipped; a value without text shows the value itself.
			foreach (DataGridViewRow row in _values.Rows)
			{
				string value = row.Cells[0].Value as string;
				if (string.IsNullOrEmpty(value))
					continue;
				string text = row.Cells[1].Value as string;
				_enum.Add(value, string.IsNullOrEmpty(text) ? null : text);
			}
		}

		private void InitializeComponent()
		{
			Label nameLabel = new Label();
			nameLabel.Text = "Name:";
			nameLabel.TextAlign = ContentAlignment.MiddleRight;
			nameLabel.Location = new Point(10, 15);
			nameLabel.Size = new Size(50, 20);
			_name = new TextBox();
			_name.Location = new Point(65, 15);
			_name.Size = new Size(265, 20);
			_values = new DataGridView();
			_values.Location = new Point(10, 45);
			_values.Size = new Size(320, 200);
			_values.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_values.Columns.Add("Value", "Value");
			_values.Columns.Add("Text", "Text");
			_values.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			_values.RowHeadersVisible = false;
			Button okButton = new Button();
			okButton.Text = "OK";
			okButton.DialogResult = DialogResult.OK;
			okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			okButton.Location = new Point(180, 255);
			okButton.Size = new Size(70, 25);
			Button cancelButton = new Button();
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			cancelButton.Location = new Point(260, 255);
			cancelButton.Size = new Size(70, 25);
			Controls.AddRange(new Control[] { nameLabel, _name, _values, okButton, cancelButton });
			CancelButton = cancelButton;
			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(340, 290);
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Drop List";
		}
	}
}
