/*
 * Scrollable panel that shows accumulated lines of text in one auto-sized label. AddLine, Clear
 * and the Text setter change the line list, and ResetLabel rebuilds the label from it. The rebuild
 * joins the lines with CRLF, reapplies font and color, and sets AutoScrollMinSize to the label's
 * size so scrollbars appear once the text outgrows the panel. Double-clicks on the label are
 * raised again as the panel's own.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
    class TextScroller : ScrollableControl
    {
        private List<string> lines;
        private Label _label;

        /// <summary>
        /// Applied to the label only on the next rebuild; setting it alone does not recolor
        /// existing text.
        /// </summary>
        public Color TextColor { get; set; }
        public override Font Font
        {
            get { return base.Font; }
            set
            {
                base.Font = value;
                ResetLabel();
            }
        }

        public TextScroller(int x, int y, int wd, int hgt)
        {
            // Null first so the Font assignment below reaches ResetLabel before the label exists
            // and returns early.
            _label = null;
            lines = new List<string>();
            this.BackColor = Color.White;
            TextColor = Color.Black;
            this.Font = new Font("Arial", 12);
            this.Location = new Point(x, y);
            this.AutoScroll = true;
            this.Width = wd;
            this.Height = hgt;
            _label = new Label();
            _label.AutoSize = true;
            _label.Location = new Point(0, 0);
            _label.MouseDoubleClick += _label_MouseDoubleClick;
            // Mnemonics are off so an '&' in a line shows literally.
            _label.UseMnemonic = false;
            this.Controls.Add(_label);
            ResetLabel();
        }

        private void _label_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.OnMouseDoubleClick(e);
        }

        private void ResetLabel()
        {
            if (_label == null)
                return;
            _label.Font = this.Font;
            _label.ForeColor = TextColor;
            // Every call rebuilds the whole text, e.g. lines "a" and "b" give "a\r\nb", so each
            // added line costs time in proportion to the total.
            _label.Text = "";
            bool first = true;
            foreach(string s in lines)
            {
                if (first)
                    first = false;
                else
                    _label.Text += "\r\n";
                _label.Text += s;
            }
            // Uses the label's auto-sized dimensions after the new text, so the scroll range
            // tracks the text extent.
            this.AutoScrollMinSize = new Size(_label.Width, _label.Height);
        }

        public void AddLine(string line)
        {
            lines.Add(line);
            ResetLabel();
            this.Invalidate();
        }

        public void Clear()
        {
            lines.Clear();
            ResetLabel();
            this.Invalidate();
        }

        /// <summary>
        /// Setting Text appends a line rather than replacing the content; reading it returns all
        /// lines joined.
        /// </summary>
        public override string Text
        {
            get
            {
                return _label.Text;
            }
            set
            {
                AddLine(value);
            }
        }

    }
}
