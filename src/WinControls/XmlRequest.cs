/*
 * Shows a modal dialog for editing a piece of XML over several lines and returns the text unless
 * the user cancels. The constructor lays out the text box and two buttons once, and GetXml fills
 * in the title and the starting text for each prompt, so one instance can be reused. The OK and
 * Cancel buttons close the dialog through their DialogResult values.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	/// <summary>
	/// Modal prompt for a piece of XML, typed over several lines; the counterpart of StringRequest
	/// for XML values.
	/// </summary>
	public class XmlRequest : Form
	{
		private TextBox _textBox;
		private Button _okButton;
		private Button _cancelButton;

		public XmlRequest()
		{
			_textBox = new TextBox();
			_textBox.Multiline = true;
			// Enter and Tab go into the text instead of to the form, so a user can indent XML
			// across lines.
			_textBox.AcceptsReturn = true;
			_textBox.AcceptsTab = true;
			_textBox.ScrollBars = ScrollBars.Both;
			_textBox.WordWrap = false;
			_textBox.Font = new Font(FontFamily.GenericMonospace, 9);
			// Anchoring on all four sides lets the box grow with the form while the buttons stay
			// at the bottom right.
			_textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_textBox.Location = new Point(10, 10);
			_textBox.Size = new Size(420, 240);

			_okButton = new Button();
			_okButton.Text = "OK";
			_okButton.DialogResult = DialogResult.OK;
			_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_okButton.Location = new Point(280, 260);
			_okButton.Size = new Size(70, 25);

			_cancelButton = new Button();
			_cancelButton.Text = "Cancel";
			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_cancelButton.Location = new Point(360, 260);
			_cancelButton.Size = new Size(70, 25);

			// Pixel layout is kept unscaled: the box spans x 10 to 430 and y 10 to 250 in a 440 by
			// 295 client area, with the buttons below at y 260.
			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(440, 295);
			Controls.Add(_textBox);
			Controls.Add(_okButton);
			Controls.Add(_cancelButton);
			// Escape closes the dialog as Cancel; with no AcceptButton set, Enter stays in the
			// text box.
			CancelButton = _cancelButton;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Returns false with a null text on Cancel; otherwise the entry with surrounding white
		/// space trimmed.
		/// </summary>
		public bool GetXml(string title, string xml, out string newXml)
		{
			Text = title;
			_textBox.Text = xml;
			_textBox.SelectAll();
			// Any result other than OK gives false, including closing through the title bar, which
			// reports Cancel.
			if (ShowDialog() != DialogResult.OK)
			{
				newXml = null;
				return false;
			}
			// The text is not parsed here, so any non-blank entry is returned.
			newXml = _textBox.Text.Trim();
			return true;
		}
	}
}
