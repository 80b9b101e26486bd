using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace PelteMex.WinControls
{
    /// <summary>
    /// A base class for a list or tree dropdowns.
    /// </summary>
    public class PropertyDropDown : UserControl
    {
        /// <summary>
        /// DropDown styles - a simple button that opens the dropdown or a combo box.
        /// </summary>
        public enum Style
        {
            // A button
            Button,

            // A combobox
            ComboBox,
        }

        protected enum ButtonState
        {
            Normal,

            Pressed,

            Hot
        }

        protected const int ButtonArrowWidth = 7;

        /// <summary>
        /// This is the gap between the content area and the arrow column in Button style.
        /// </summary>
        protected const int ButtonArrowMargin = 2;

        VisualStyleRenderer _visualStyleRenderer;

        // Rectangles 
        protected Rectangle _localRect;

        protected Rectangle _buttonRect;

        protected Rectangle _contentRect;

        // State
        protected ButtonState _state;

        public bool DroppedDown;

        // Property for changing the style
        protected Style _dropDownStyle;

        public Style DropDownStyle
        {
            get
            {
                return _dropDownStyle;
            }

            set
            {
                // Padding is set before CalcRects because the rectangles are derived from it.
                // Rectangles are recomputed here rather than waiting for a resize, because
                // changing the style need not change the size.
                _dropDownStyle = value;
                if (_dropDownStyle == Style.Button)
                    this.Padding = new Padding(4, 4, 4, 4);
                else if (_dropDownStyle == Style.ComboBox)
                    this.Padding = new Padding(1, 1, 1, 1);
                CalcRects();
            }
        }

        /// <summary>
        /// C'tor
        /// </summary>
        public PropertyDropDown()
        {
            // Double buffering avoids flicker, because every state change repaints the whole face.
            DoubleBuffered = true;
        }

        /// <summary>
        /// Size this control for the specified content size.
        /// </summary>
        public void SizeForContent(int width, int height)
        {
            // Add padding and borders, etc. to content rect
            width += Padding.Left + Padding.Right;
            height += Padding.Top + Padding.Bottom;

            if (_dropDownStyle == Style.Button)
            {
                // Add our custom button to the width
                Size = new Size(width + ButtonArrowWidth + ButtonArrowMargin, height);
            }
            else if (_dropDownStyle == Style.ComboBox)
            {
                // Add our custom button and some borders
                Size = new Size(width + height + 4, height + 4);
            }
        }

        /// <summary>
        /// Dropdown eventhandler to be overridden.
        /// </summary>
        protected virtual void OnShowDropdown(bool show, Point p)
        {
        }

        /// <summary>
        /// Show the dropdown
        /// </summary>
        protected void ShowDropdown(bool show)
        {
            DroppedDown = show;
            // The point is in client coordinates, directly below the bottom edge, which is where a
            // derived control can place its list or tree.
            OnShowDropdown(show, new Point(0, Height));
        }

        /// <summary>
        /// Return a rectangle that is the result of removing some whitespace from it's edges. 
        /// Better than Rectangle.Inflate which only accomodates constant top, left, right, and bottom.
        /// </summary>
        private Rectangle DeflateRect(Rectangle rect, Padding padding)
        {
            // Each edge takes its own amount, so Horizontal and Vertical are the sums of opposite
            // sides.
            rect.X += padding.Left;
            rect.Y += padding.Top;
            rect.Width -= padding.Horizontal;
            rect.Height -= padding.Vertical;
            return rect;
        }

        /// <summary>
        /// Calculate some rectangles.
        /// </summary>
        private void CalcRects()
        {
            _localRect = new Rectangle(0, 0, Width, Height);

            Rectangle remaining = ClientRectangle;
            // Padding must already match the current style, because every rectangle is measured
            // inside it.
            remaining = DeflateRect(remaining, Padding);

            int buttonWidth = 0;

            if (DropDownStyle == Style.Button)
            {
                // Define a button on the right
                buttonWidth = ButtonArrowWidth;

                _buttonRect = new Rectangle(
                    remaining.X + (remaining.Width - buttonWidth),
                    remaining.Y,
                    buttonWidth,
                    remaining.Height);

                // Everythin else is content space
                _contentRect = new Rectangle(
                    remaining.X,
                    remaining.Y,
                    remaining.Width - (buttonWidth + ButtonArrowMargin),
                    remaining.Height);
            }
            else if (DropDownStyle == Style.ComboBox)
            {
                // Define a button on the right
                buttonWidth = remaining.Height;

                _buttonRect = new Rectangle(
                    remaining.X + (remaining.Width - buttonWidth),
                    remaining.Y,
                    buttonWidth,
                    remaining.Height);

                // Everthing else is content space
                _contentRect = new Rectangle(
                    remaining.X + 2,
                    remaining.Y + 2,
                    remaining.Width - (buttonWidth + 4),
                    remaining.Height - 4);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Rectangles are refreshed before the base call so that Resize handlers and the next
            // paint see the new geometry.
            CalcRects();
            base.OnResize(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // first click closes a dropped down tree
            if (DroppedDown)
            {
                ShowDropdown(false);
                return;
            }

            if (_localRect.Contains(e.Location))
            {
                // Capturing the mouse makes the release arrive here even when the pointer leaves
                // the control, so the pressed look is always cleared.
                Capture = true;
                SetState(ButtonState.Pressed);
                Focus();
                ShowDropdown(true);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Capture is released even if the state was already reset, for example by MouseLeave
            // during the press.
            if (_state == ButtonState.Pressed || Capture)
            {
                Capture = false;
                SetState(ButtonState.Normal);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            SetState(ButtonState.Hot);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            SetState(ButtonState.Normal);
            base.OnMouseLeave(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (_dropDownStyle == Style.Button)
            {
                DrawButton(e.Graphics);
            }
            else if (_dropDownStyle == Style.ComboBox)
            {
                DrawComboBox(e.Graphics);
            }
        }

        private void SetState(ButtonState newState)
        {
            // Redraw happens only on a real change, so repeated mouse events cause no extra
            // paints.
            if (_state == newState)
                return;

            _state = newState;
            Invalidate();
        }

        /// <summary>
        /// Draw a simple button.
        /// </summary>
        private void DrawButton(Graphics g)
        {
            // Draw the button border and face
            if (Application.RenderWithVisualStyles)
            {
                // Themed button
                VisualStyleElement ve;

                if (_state == ButtonState.Pressed)
                {
                    ve = VisualStyleElement.Button.PushButton.Pressed;
                }
                else if (_state == ButtonState.Hot)
                {
                    ve = VisualStyleElement.Button.PushButton.Hot;
                }
                else
                {
                    ve = VisualStyleElement.Button.PushButton.Normal;
                }

                // One renderer serves both styles and all states; only its element is swapped
                // before drawing.
                if (_visualStyleRenderer == null)
                {
                    // first time
                    _visualStyleRenderer = new VisualStyleRenderer(ve);
                }
                else
                {
                    // Change the visual state of the same renderer for improved performance
                    _visualStyleRenderer.SetParameters(ve);
                }
                _visualStyleRenderer.DrawBackground(g, _localRect);
            }
            else
            {
                // Standard button
                System.Windows.Forms.ButtonState bs = _state == ButtonState.Pressed ?
                    System.Windows.Forms.ButtonState.Pushed : System.Windows.Forms.ButtonState.Normal;
                ControlPaint.DrawButton(g, _localRect, bs);
            }

            // Draw the button glyph
            int diameter = (_buttonRect.Height > _buttonRect.Width) ? _buttonRect.Width : _buttonRect.Height;
            int height = ((diameter * 2) / 3);

            int x = _buttonRect.X + (_buttonRect.Width - diameter) / 2;
            int y = _buttonRect.Y + (_buttonRect.Height - height) / 2;

            g.FillPolygon(Brushes.Black, new Point[] {
                new Point(x, y),
                new Point(x + diameter, y),
                new Point(x + (diameter / 2), y + height)});

            if (Focused)
            {
                Rectangle rect = _localRect;
                // The focus cue sits 2 pixels inside the button face so that it stays clear of the
                // border.
                rect.Inflate(-2, -2);
                ControlPaint.DrawFocusRectangle(g, rect);
            }
        }

        /// <summary>
        /// Draw a mimic of a combo box.
        /// </summary>
        private void DrawComboBox(Graphics g)
        {
            // Fake a combobox
            g.FillRectangle(SystemBrushes.Window, ClientRectangle);
            // One pixel is taken off the width and height because DrawRectangle covers one pixel
            // beyond the given size, and the right and bottom edges would otherwise be clipped.
            g.DrawRectangle(SystemPens.InactiveCaption, new Rectangle(0, 0, _localRect.Width - 1, _localRect.Height - 1));

            // Draw the custom button state
            if (Application.RenderWithVisualStyles)
            {
                // Themed button
                VisualStyleElement ve;

                if (_state == ButtonState.Hot)
                {
                    ve = VisualStyleElement.ComboBox.DropDownButton.Hot;
                }
                else if (_state == ButtonState.Pressed)
                {
                    ve = VisualStyleElement.ComboBox.DropDownButton.Pressed;
                }
                else
                {
                    ve = VisualStyleElement.ComboBox.DropDownButton.Normal;
                }

                if (_visualStyleRenderer == null)
                {
                    // first time
                    _visualStyleRenderer = new VisualStyleRenderer(ve);
                }
                else
                {
                    // Change the visual state of the same renderer for improved performance
                    _visualStyleRenderer.SetParameters(ve);
                }
                _visualStyleRenderer.DrawBackground(g, _buttonRect);
            }
            else
            {
                // Standard button
                System.Windows.Forms.ButtonState bs = _state == ButtonState.Pressed ?
                    System.Windows.Forms.ButtonState.Pushed : System.Windows.Forms.ButtonState.Normal;
                System.Windows.Forms.ControlPaint.DrawComboButton(g, _buttonRect, bs);
            }

            // Focus rectangle around content?
            if (Focused)
            {
                Rectangle rect = _contentRect;
                // The focus cue is grown 1 pixel so that it surrounds the content area without
                // covering it.
                rect.Inflate(1, 1);
                System.Windows.Forms.ControlPaint.DrawFocusRectangle(g, rect);
            }
        }
    }
}
