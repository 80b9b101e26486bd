/*
 * Hosts a text box in a tool strip and forwards its key and mouse-wheel events to the host's
 * public KeyDown and MouseWheel delegate fields, with the host as the sender. Escape, Return and
 * Tab are caught as command keys, reported through KeyDown, and marked handled, so the text box
 * takes no default action for them, such as Tab moving focus.
 */
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
	public class ToolStripScriptEditorTextBox : ToolStripControlHost
	{
		protected class ScriptEditorTextBox : TextBox
		{
			/// <summary>
			/// A public delegate field rather than an event, so any caller can replace or clear it
			/// by assignment.
			/// </summary>
			public KeyEventHandler KeyDown;
        
			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				if(
					keyData == Keys.Escape ||
					keyData == Keys.Return ||
					keyData == Keys.Tab)
				{
					if(KeyDown != null)
						KeyDown(this, new KeyEventArgs(keyData));

					// Returning true marks the key as handled, so no further processing of it
					// takes place.
					return true;
				}
				else
					return base.ProcessCmdKey (ref msg, keyData);
			}

			/// <summary>
			/// The base handler is not called, so KeyDown is the only place key presses are
			/// reported.
			/// </summary>
			protected override void OnKeyDown(KeyEventArgs e)
			{
				if(KeyDown != null)
					KeyDown(this, e);		
			}
		}

		protected ScriptEditorTextBox _textBox;

		public KeyEventHandler KeyDown;
        public MouseEventHandler MouseWheel;

        public string Text
		{
			get{return _textBox.Text;}
			set{_textBox.Text = value;}
		}

		public int SelectionStart
		{
			get{return _textBox.SelectionStart;}
			set{_textBox.SelectionStart = value;}
		}

		public int SelectionLength
		{
			get{return _textBox.SelectionLength;}
			set{_textBox.SelectionLength = value;}
		}

		public ToolStripScriptEditorTextBox()
			: base(new ScriptEditorTextBox())
		{
			// The host does not size itself to the text box.
			AutoSize = false;
			// Control is the text box that was passed to the base constructor.
			_textBox = Control as ScriptEditorTextBox;
			_textBox.KeyDown += new KeyEventHandler(_textBox_KeyDown);
            _textBox.MouseWheel += new MouseEventHandler(_textBox_MouseWheel);
        }

        /// <summary>
        /// Adds the character to the end of the text, and the final step puts the caret after it.
        /// For example, with "ab" curIdx is 2, the text becomes "abc", and the caret is set to 4.
        /// </summary>
        public void AppendChar(char c)
        {
            int curIdx = _textBox.Text.Length;
            _textBox.SelectionStart = curIdx + 1;
            _textBox.SelectionLength = 0;
            _textBox.Text +=  c.ToString();
            _textBox.SelectionStart = curIdx + 2;
        }

        void _textBox_MouseWheel(object sender, MouseEventArgs e)
        {
            if (MouseWheel != null)
                MouseWheel(this, e);
        }

        void _textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if(KeyDown != null)
				KeyDown(this, e);
		}
	}
}
