using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PelteMex.AseAtom;
using FontDescr = PelteMex.Atom.FontDescr;
using PelteMex.LWData;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Edits a font value's face, size and style; callers read the new font from Value after OK.
	/// The caller's font is left untouched.
	/// </summary>
	public class ScriptFontEditor : Form
	{
		private AseFont _value;
		private ComboBox _family;
		private ComboBox _size;
		private CheckBox _bold;
		private CheckBox _italic;
		private CheckBox _underline;

		public AseFont Value
		{
			get { return _value; }
		}

		public ScriptFontEditor(AseFont value)
		{
			InitializeComponent();
			// A null value starts from the default font, as a new font variable does.
			FontDescr descr = (value ?? new AseFont()).FontDescriptor;
			if (LWDataManager.FontListCache != null)
				_family.Items.AddRange(LWDataManager.FontListCache.FontNames.ToArray());
			_family.Text = descr.Name;
			if (LWDataManager.FontListCache != null)
				foreach (float size in LWDataManager.FontListCache.FontSizes)
					_size.Items.Add(size.ToString(CultureInfo.InvariantCulture));
			_size.Text = descr.PtSize.ToString(CultureInfo.InvariantCulture);
			_bold.Checked = (descr.Style & FontStyle.Bold) != 0;
			_italic.Checked = (descr.Style & FontStyle.Italic) != 0;
			_underline.Checked = (descr.Style & FontStyle.Underline) != 0;
			_value = new AseFont(new FontDescr(descr.Name, descr.PtSize, descr.Style));
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (DialogResult != DialogResult.OK)
				return;
			float size;
			if (!float.TryParse(_size.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out size) || size <= 0)
			{
				MessageBox.Show(this, "Enter a font size greater than 0.", "Error");
				e.Cancel = true;
				return;
			}
			FontStyle style = FontStyle.Regular;
			if (_bold.Checked)
				style |= FontStyle.Bold;
			if (_italic.Checked)
				style |= FontStyle.Italic;
			if (_underline.Checked)
				style |= FontStyle.Underline;
			_value = new AseFont(new FontDescr(_family.Text.Trim(), size, style));
		}

		private void InitializeComponent()
		{
			_family = new ComboBox();
			_family.Location = new Point(75, 15);
			_family.Size = new Size(180, 21);
			_size = new ComboBox();
			_size.Location = new Point(75, 45);
			_size.Size = new Size(80, 21);
			_bold = new CheckBox();
			_bold.Text = "Bold";
			_bold.Location = new Point(75, 75);
			_bold.Size = new Size(60, 20);
			_italic = new CheckBox();
			_italic.Text = "Italic";
			_italic.Location = new Point(135, 75);
			_italic.Size = new Size(60, 20);
			_underline = new CheckBox();
			_underline.Text = "Underline";
			_underline.Location = new Point(195, 75);
			_underline.Size = new Size(80, 20);
			Label familyLabel = new Label();
			familyLabel.Text = "Font:";
			familyLabel.TextAlign = ContentAlignment.MiddleRight;
			familyLabel.Location = new Point(10, 15);
			familyLabel.Size = new Size(60, 20);
			Label sizeLabel = new Label();
			sizeLabel.Text = "Size:";
			sizeLabel.TextAlign = ContentAlignment.MiddleRight;
			sizeLabel.Location = new Point(10, 45);
			sizeLabel.Size = new Size(60, 20);
			Button saveButton = new Button();
			saveButton.Text = "Save";
			saveButton.DialogResult = DialogResult.OK;
			saveButton.Location = new Point(120, 110);
			saveButton.Size = new Size(70, 25);
			Button cancelButton = new Button();
			cancelButton.Text = "Cancel";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(195, 110);
			cancelButton.Size = new Size(70, 25);
			Controls.AddRange(new Control[] { familyLabel, _family, sizeLabel, _size, _bold, _italic, _underline, saveButton, cancelButton });
			AcceptButton = saveButton;
			CancelButton = cancelButton;
			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(280, 148);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Edit Font Value";
		}
	}
}
