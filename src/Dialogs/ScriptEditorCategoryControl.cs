/*
 * Draws a clickable category header row. It shows text on the left, a ">" marker at the right, and
 * a gradient background when the row is active or under the mouse. The mouse overrides move a
 * private state between Normal, Hover and Down through SetState, and that state is only repainted
 * when it actually changes. OnPaint combines this state with Active to choose the fill and the
 * text color. A press and release that both happen inside the control raise the class's own Click
 * event. Colors come from the current visual-style theme when one is in use, and from fixed
 * fallbacks otherwise.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.Dialogs
{
    public class ScriptEditorCategoryControl : UserControl
    {
        public ScriptEditorCategoryControl()
        {
            // User painting with double buffering lets OnPaint draw the whole control off-screen,
            // so the gradient and text repaint without flicker; UpdateStyles applies the new style
            // bits.
            this.SuspendLayout();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            this.ResumeLayout(false);

            _active = false;
            _mouseDown = false;
            _state = ControlState.Normal;

            TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            TextIndent = 10;

            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular);
            // Under a theme, normal text color comes from the explorer bar group head, while the
            // fill and hot/active text colors come from the group background element.
            if (Application.RenderWithVisualStyles)
            {
                System.Windows.Forms.VisualStyles.VisualStyleRenderer vsr = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.ExplorerBar.NormalGroupHead.Normal);
                TextColor = vsr.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.TextColor);

                vsr.SetParameters(System.Windows.Forms.VisualStyles.VisualStyleElement.ExplorerBar.NormalGroupBackground.Normal);
                ActiveGradientStart = vsr.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.GradientColor2);
                // Start and end are the same color, so the horizontal gradient in OnPaint becomes
                // a solid fill.
                ActiveGradientEnd = ActiveGradientStart;
                HotTextColor = vsr.GetColor(System.Windows.Forms.VisualStyles.ColorProperty.GradientColor1);
                ActiveTextColor = HotTextColor;
            }
            else
            {
                TextColor = System.Drawing.Color.DarkBlue;
                HotTextColor = System.Drawing.Color.White;
                ActiveTextColor = System.Drawing.Color.Yellow;
                ActiveGradientStart = System.Drawing.SystemColors.InactiveCaption;
                ActiveGradientEnd = System.Drawing.SystemColors.GradientInactiveCaption;
            }
            this.Cursor = Cursors.Hand;
            // OnPaint uses Padding.All as the gap to the right of the arrow, which stays 5 only
            // while all four sides are equal as set here.
            this.Padding = new Padding(5);
            this.BackColor = Color.Transparent;
        }
        public const int CONTROL_HEIGHT = 20;

        /// <summary>
        /// Changed only through SetState, so every change causes exactly one repaint request.
        /// </summary>
        private ControlState _state;
        /// <summary>
        /// Set when a press begins inside the client area; OnMouseUp raises Click only while it is
        /// set and clears it in every case.
        /// </summary>
        private bool _mouseDown;
        private ToolTip _toolTip;
        private bool _active;

        /// <summary>
        /// Raised from OnMouseUp after a press and release that both fall inside the client area.
        /// </summary>
        public event EventHandler Click;

        //*************************************************************************
        // Public Properties
        //*************************************************************************
        public ContentAlignment TextAlign
        {
            get;
            set;
        }

        public Color TextColor
        {
            get;
            set;
        }

        public Color HotTextColor
        {
            get;
            set;
        }

        public Color ActiveTextColor
        {
            get;
            set;
        }

        public Color ActiveGradientStart
        {
            get;
            set;
        }

        public Color ActiveGradientEnd
        {
            get;
            set;
        }

        public int TextIndent
        {
            get;
            set;
        }

        /// <summary>
        /// Marks the selected category; setting the current value again skips the repaint, and
        /// Active takes precedence over hover when OnPaint picks colors.
        /// </summary>
        public bool Active
        {
            get
            {
                return _active;
            }
            set
            {
                if (_active != value)
                {
                    _active = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The ToolTip is created on the first set; reading before any set returns an empty string
        /// and creates nothing.
        /// </summary>
        public string ToolTipText
        {
            get
            {
                if (_toolTip == null)
                {
                    return "";
                }
                return _toolTip.GetToolTip(this);
            }
            set
            {
                if (_toolTip == null)
                {
                    _toolTip = new ToolTip();
                    _toolTip.ShowAlways = true;
                }
                _toolTip.Active = true;
                _toolTip.SetToolTip(this, value);
            }
        }

        //*************************************************************************
        // Event Overrides
        //*************************************************************************
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Capture keeps mouse messages coming to this control if the pointer is dragged
            // outside while the button is held.
            if (this.ClientRectangle.Contains(e.Location))
            {
                SetState(ControlState.Down);
                this.Capture = true;
                _mouseDown = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // While a press is held, dragging out shows Hover and dragging back in shows Down,
            // indicating whether a release would click.
            if (this.Capture && _mouseDown)
            {
                if (this.ClientRectangle.Contains(e.Location))
                {
                    SetState(ControlState.Down);
                }
                else
                {
                    SetState(ControlState.Hover);
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A release outside leaves whatever state the drag set, but capture and the press flag
            // are reset either way.
            if (this.ClientRectangle.Contains(e.Location) && _mouseDown)
            {
                SetState(ControlState.Hover);

                if (Click != null)
                {
                    Click(this, EventArgs.Empty);
                }
            }
            this.Capture = false;
            _mouseDown = false;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // During a captured press the state is left alone, so OnMouseMove keeps driving it
            // until the button is released.
            if (!this.Capture)
            {
                SetState(ControlState.Normal);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            SetState(ControlState.Hover);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // The background is filled only when active, hovered or pressed; otherwise the
            // transparent back color shows through.
            if (Active ||
                _state == ControlState.Hover ||
                _state == ControlState.Down)
            {
                System.Drawing.Drawing2D.LinearGradientBrush br = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle,
                    ActiveGradientStart,
                    ActiveGradientEnd,
                    System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                e.Graphics.FillRectangle(br, this.ClientRectangle);
            }

            // The arrow width is measured on each paint so both rectangles follow the current
            // font.
            string arrow = ">";
            int arrowWidth = TextRenderer.MeasureText(e.Graphics, arrow, Font,
                new Size(1000, 1000),
                TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding).Width;

            // Example: a 200-pixel-wide control with TextIndent 10, arrow width 6 and Padding.All
            // 5 gives text at X 10 with width 179, and the arrow at X 189 with width 6, leaving 5
            // pixels at the right edge.
            Rectangle textRect = this.ClientRectangle;
            textRect.X += TextIndent;
            textRect.Width -= (TextIndent + arrowWidth + Padding.All);

            Rectangle arrowRect = this.ClientRectangle;
            arrowRect.X = arrowRect.Right - arrowWidth - Padding.All;
            arrowRect.Width = arrowWidth;

            // Precedence is Active first, then Hover or Down, then the plain TextColor.
            Color color = TextColor;
            if (Active)
            {
                color = ActiveTextColor;
            }
            else if (_state == ControlState.Hover ||
                _state == ControlState.Down)
            {
                color = HotTextColor;
            }

            // EndEllipsis shortens long captions so they stop before the arrow, NoPrefix draws
            // ampersands literally, and the alignment bits are derived from TextAlign.
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
            flags |= Common.TextAlignToTextFormat(TextAlign);

            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, textRect, color, flags);
            TextRenderer.DrawText(e.Graphics, arrow, this.Font, arrowRect, color,
                TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

        }

        /// <summary>
        /// Comparing first avoids invalidating on repeated mouse events that keep the same state.
        /// </summary>
        private void SetState(ControlState state)
        {
            if (_state != state)
            {
                _state = state;
                Invalidate();
            }
        }
    }
}
