using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AseCore.Engine;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Edits the numbers of a copy of a position, size or rectangle value, one labelled field each;
	/// callers read the copy from Value after OK, as with ScriptDateTimeEditor.
	/// </summary>
	public abstract class ScriptSizePosEditor : Form
	{
		protected AseSizePosType _value;
		private NumericUpDown[] _fields;
		private Button _saveButton;
		private Button _cancelButton;

		protected ScriptSizePosEditor(string title, AseSizePosType value, params string[] names)
		{
			_value = value;
			_fields = new NumericUpDown[names.Length];
			double[] numbers = GetNumbers();
			int y = 15;
			for (int i = 0; i < names.Length; i++, y += 30)
			{
				Label label = new Label();
				label.Text = names[i] + ":";
				label.TextAlign = ContentAlignment.MiddleRight;
				label.Location = new Point(10, y);
				label.Size = new Size(60, 20);
				NumericUpDown field = new NumericUpDown();
				field.DecimalPlaces = 2;
				field.Minimum = -1000000;
				field.Maximum = 1000000;
				field.Location = new Point(75, y);
				field.Size = new Size(150, 20);
				field.Value = (decimal)Math.Max(-1000000, Math.Min(1000000, numbers[i]));
				field.TabIndex = i;
				_fields[i] = field;
				Controls.Add(label);
				Controls.Add(field);
			}

			_saveButton = new Button();
			_saveButton.Text = "Save";
			_saveButton.DialogResult = DialogResult.OK;
			_saveButton.Location = new Point(85, y + 10);
			_saveButton.Size = new Size(70, 25);
			_saveButton.TabIndex = names.Length;
			_cancelButton = new Button();
			_cancelButton.Text = "Cancel";
			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Location = new Point(160, y + 10);
			_cancelButton.Size = new Size(70, 25);
			_cancelButton.TabIndex = names.Length + 1;
			Controls.Add(_saveButton);
			Controls.Add(_cancelButton);

			AcceptButton = _saveButton;
			CancelButton = _cancelButton;
			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(242, y + 45);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = title;
		}

		/// <summary>
		/// The value's numbers, in the order of the field names.
		/// </summary>
		protected abstract double[] GetNumbers();

		protected abstract void SetNumbers(double[] numbers);

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			// Only Save writes the fields back, so a cancelled edit leaves the copy as it was.
			if (DialogResult != DialogResult.OK)
				return;
			double[] numbers = new double[_fields.Length];
			for (int i = 0; i < _fields.Length; i++)
				numbers[i] = (double)_fields[i].Value;
			SetNumbers(numbers);
		}
	}
}
