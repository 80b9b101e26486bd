/*
 * Edits a font in a dialog. The constructor fills the face and size lists from
 * LWDataManager.FontListCache when it is set, and loads the fields from the given font or a
 * default one. On OK, OnFormClosing parses the size with the invariant culture, cancels the close
 * if that fails or gives 0 or less, and builds a fresh AseFont into Value from the face, size and
 * style boxes.
 */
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
			// Shown in the invariant culture so that it parses back the same way on OK.
			_size.Text = descr.PtSize.ToString(CultureInfo.InvariantCulture);
			_bold.Checked = (descr.Style & FontStyle.Bold) != 0;
			_italic.Checked = (descr.Style & FontStyle.Italic) != 0;
			_underline.Checked = (descr.Style & FontStyle.Underline) != 0;
			// Value holds this copy until OK, so after Cancel it is the starting font, not null.
			_value = new AseFont(new FontDescr(descr.Name, descr.PtSize, descr.Style));
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (DialogResult != DialogResult.OK)
				return;
			float size;
			// For example "10.5" gives 10.5, while "10,5" fails and "0" is refused.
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

		/// <summary>Places a control made for this form, with its text.</summary>
		private static T Place<T>(T control, string text, int x, int y, int width, int height) where T : Control
		{
			control.Text = text;
			control.Location = new Point(x, y);
			control.Size = new Size(width, height);
			return control;
		}

		private void InitializeComponent()
		{
			_family = Place(new ComboBox(), "", 75, 15, 180, 21);
			_size = Place(new ComboBox(), "", 75, 45, 80, 21);
			_bold = Place(new CheckBox(), "Bold", 75, 75, 60, 20);
			_italic = Place(new CheckBox(), "Italic", 135, 75, 60, 20);
			_underline = Place(new CheckBox(), "Underline", 195, 75, 80, 20);
			Label familyLabel = Place(new Label() { TextAlign = ContentAlignment.MiddleRight }, "Font:", 10, 15, 60, 20);
			Label sizeLabel = Place(new Label() { TextAlign = ContentAlignment.MiddleRight }, "Size:", 10, 45, 60, 20);
			Button saveButton = Place(new Button() { DialogResult = DialogResult.OK }, "Save", 120, 110, 70, 25);
			Button cancelButton = Place(new Button() { DialogResult = DialogResult.Cancel }, "Cancel", 195, 110, 70, 25);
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
