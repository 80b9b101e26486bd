using System.Windows.Forms;

namespace PelteMex.DesignerCore.Dashboard
{
    /// <summary>
    /// The dashboard's search field: a borderless text box beside the search glyph. Focus and key
    /// events are read from TextBox; Enter and Leave fire on the whole control.
    /// </summary>
    public class SearchTextBox : UserControl
    {
        public TextBox TextBox { get; }

        public SearchTextBox()
        {
            TextBox = new TextBox { BorderStyle = BorderStyle.None, Dock = DockStyle.Fill };
            PictureBox glyph = new PictureBox { Image = Resources.search, SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Left, Width = 24 };
            Controls.Add(TextBox);
            Controls.Add(glyph);
        }
    }
}
