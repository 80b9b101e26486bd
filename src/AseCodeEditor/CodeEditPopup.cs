/*
 * Overlays a highlighted box on a code chunk's bounding box, redraws the chunk inside it, and can
 * show a picker button beside it. Show positions the overlay, adds the button to the parent on
 * first use outside simple mode, and sets a tooltip from a parameter chunk's description. Clicking
 * the button or calling OnSelect raises ButtonClicked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AseCodeGenerator;


namespace PelteMex.AseCodeEditor
{
    public class CodeEditPopup : UserControl
    {
        /// <summary>
        /// Side length in pixels of the square picker button.
        /// </summary>
        protected static int ButtonSize = 32;

        protected CodeChunk _chunk;
        protected Button _button;
        protected ToolTip _toolTip;

        public delegate void ButtonClickedEventHandler();
        public event ButtonClickedEventHandler ButtonClicked;

        public CodeEditPopup()
        {
            Visible = false;
            BorderStyle = BorderStyle.None;

            _button = new Button();
            _button.Image = global::PelteMex.AtlasCore.AseCodeEditor.Resources.Picker;
            _button.TextAlign = ContentAlignment.MiddleCenter;
            _button.Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Italic);
            _button.Cursor = Cursors.Hand;
            _button.Click += new EventHandler(_button_Click);

            _toolTip = new ToolTip();
            _toolTip.ShowAlways = true;
        }

        public void OnSelect()
        {
            if (ButtonClicked != null)
            {
                ButtonClicked();
            }
        }

        private void _button_Click(object sender, EventArgs e)
        {
            OnSelect();
        }

        /// <summary>
        /// Also hides the tooltip and the button; the button lives in the parent, not in this
        /// control.
        /// </summary>
        public new void Hide()
        {
            _toolTip.Hide(this);
            _button.Hide();
            base.Hide();
        }
        public void HideButton()
        {
            _button.Hide();
        }

        /// <summary>
        /// A null chunk only hides the overlay. The button sits right of the box and is aligned to
        /// its bottom, so a box ending at x 200 and y 120 puts the button at (200, 88). Before the
        /// first non-simple call the overlay needs a parent, because the button is added to it.
        /// </summary>
        public void Show(CodeChunk chunk, Point offset, bool simpleMode)
        {
            if (chunk == null)
            {
                Visible = false;
                return;
            }
            _chunk = chunk;
            Rectangle bounds = new Rectangle(_chunk.BoundingBox.X + offset.X, _chunk.BoundingBox.Y + offset.Y, _chunk.BoundingBox.Width, _chunk.BoundingBox.Height);
            Bounds = bounds;
            Visible = true;

            if (simpleMode)
            {
                Cursor = Cursors.Hand;
            }
            else
            {
                Cursor = Cursors.Hand;
                if (_button.Parent == null)
                {
                    Parent.Controls.Add(_button);
                }
                _button.Bounds = new Rectangle(bounds.Right, bounds.Bottom - ButtonSize, ButtonSize, ButtonSize);
                _button.Visible = true;
            }

            // Set tool tip for parameter chunk
            CodeParamChunk paramChunk = chunk as CodeParamChunk;
            if (paramChunk != null && paramChunk.Param != null && paramChunk.Param.Description != null)
            {
                _toolTip.Active = true;
                _toolTip.SetToolTip(this, paramChunk.Param.Description);
            }
            else
                _toolTip.Active = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Uses the control's size at origin 0, one pixel smaller each way, so the outline's
            // right and bottom edges stay inside the control. A transparent color skips the fill
            // or the outline.
            Rectangle rect = Bounds;
            rect.X = 0;
            rect.Y = 0;
            rect.Width--;
            rect.Height--;
            if (CodeWin.ParamHighLightBgColor != Color.Transparent)
            {
                e.Graphics.FillRectangle(new SolidBrush(CodeWin.ParamHighLightBgColor), rect);
            }
            if (CodeWin.ParamHighLightFgColor != Color.Transparent)
            {
                e.Graphics.DrawRectangle(new Pen(CodeWin.ParamHighLightFgColor), rect);
            }

            if (_chunk != null)
            {
                // Shifts the drawing by minus the chunk's bounding box origin, so the chunk lands
                // at the control's top left.
                _chunk.Draw(e.Graphics, new Point(-_chunk.BoundingBox.X, -_chunk.BoundingBox.Y), Font, false);
            }
        }
    }
}
