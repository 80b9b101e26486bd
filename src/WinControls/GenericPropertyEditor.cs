/*
 * Lays out a label beside or above one child editor control and reports the size it needs.
 * SetControl places the child. GetControlSize measures the label text and picks a side-by-side row
 * or a wrapped two-line layout, and SetControlSize applies that layout with a given label width.
 * Both sizing calls clamp the width to MaximumWidth and do nothing when AllowResize is false, and
 * clicking the label or host moves focus to the child.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Core;

namespace PelteMex.WinControls
{
    public class GenericPropertyEditor : UserControl
    {
        public const int MaximumWidth = 300;
        public const int MinimumComboWidth = 30;
        public const int MinimumDropWidth = 110;
        public const int MinimumWrapWidth = 150;

        public const int LabelWidth = 85;
        public const int ControlMargin = 5;

        #region Fields

        protected Label _label;
        protected Control _child;
        public bool Wrapped = false;

        public bool AllowResize = true;

        #endregion

        /// <summary>
        /// Gives a combo box a drop-down at least MinimumDropWidth wide: an 80-wide combo gets a
        /// 110-wide list and a 150-wide combo a 150-wide one; other controls are left alone.
        /// </summary>
        public static void CheckComboDropWidth(Control control)
        {
            if (control is ComboBox)
            {
                ComboBox combo = control as ComboBox;
                if (combo.Width < MinimumDropWidth)
                {
                    combo.DropDownWidth = GenericPropertyEditor.MinimumDropWidth;
                }
                else
                {
                    combo.DropDownWidth = combo.Width;
                }
            }
        }

        #region Constructors/Destructors

        private GenericPropertyEditor()
            :
            base()
        {
        }

        /// <summary>
        /// Starts with only the label, LabelWidth wide and the full height; SetControl must be
        /// called before the sizing methods, which read _child.
        /// </summary>
        public GenericPropertyEditor(Size size)
            :
            base()
        {
            InitializeComponent();

            Size = size;

            _label = new Label();
            _label.TextAlign = ContentAlignment.MiddleRight;
            _label.AutoEllipsis = true;
            _label.Location = new Point();
            _label.Size = new Size(LabelWidth, size.Height);
            _label.Click += _label_Click;

            Controls.Add(_label);
        }

        public void SetControl(Control control, string label)
        {
            _label.Text = label;

            _child = control;
            // The child sits one margin right of the 85-wide label, at x = 90, and takes the
            // remaining width, so a 185-wide host leaves it 95 wide.
            _child.Location = new Point(_label.Width + ControlMargin, 0);
            _child.Width = Width - (_label.Width + ControlMargin);

            Controls.Add(_child);
        }

        public Size GetControlSize(int availableWidth, out int labelWidth)
        {
            // When resizing is off, labelWidth stays 0 and the current Size is returned unchanged.
            labelWidth = 0;
            if (!AllowResize)
                return Size;

            // don't allow it to stretch
            if (availableWidth > MaximumWidth)
            {
                availableWidth = MaximumWidth;
            }

            Size retVal = Size.Empty;

            // At 150 or less, the label wraps above the child, so both take the full width and
            // their heights add up.
            if (availableWidth <= MinimumWrapWidth)
            {
                labelWidth = availableWidth;
                retVal.Width = availableWidth;
                retVal.Height = _label.Height + _child.Height;
            }
            else
            {
                const int wiggle = 2;

                // Side by side, the label gets its measured text width plus 2 pixels on each side,
                // capped at half the width. At 400 available (clamped to 300), a 60-pixel text
                // needs 64 and a 200-pixel text is cut to 150; the height is a single label row.
                int halfWidth = availableWidth / 2;

                // compute label width
                Size out_Size = TextRenderer.MeasureText(_label.Text, _label.Font);
                out_Size.Width += 2*wiggle;

                if (out_Size.Width > halfWidth)
                {
                    out_Size.Width = halfWidth;
                }

                labelWidth = out_Size.Width;
                retVal.Height = _label.Height;
                retVal.Width = availableWidth;
            }
            
            return retVal;
        }

        public void SetControlSize(int maxLabelWidth, int availableWidth)
        {
            if (!AllowResize)
                return;

            // don't allow it to stretch
            if (availableWidth > MaximumWidth)
            {
                availableWidth = MaximumWidth;
            }

            // Wrapped layout: a left-aligned label across the top and the child beneath it, at
            // least MinimumComboWidth wide even if less space is given.
            if (availableWidth <= MinimumWrapWidth)
            {
                _label.TextAlign = ContentAlignment.MiddleLeft;
                _label.Bounds = new Rectangle(0, 0, availableWidth, _label.Height);
                if (availableWidth < MinimumComboWidth)
                {
                    availableWidth = MinimumComboWidth;
                }

                _child.Bounds = new Rectangle(0, _label.Height, availableWidth, _child.Height);
            }
            else
            {
                _label.TextAlign = ContentAlignment.MiddleRight;
                _label.Bounds = new Rectangle(0, 0, maxLabelWidth, _label.Height);

                // The child gets what remains after the label and two margins, at least
                // MinimumComboWidth; 300 available with a 90-wide label leaves 200, placed at x =
                // 95.
                availableWidth -= _label.Width + (2 * ControlMargin);

                if (availableWidth < MinimumComboWidth)
                {
                    availableWidth = MinimumComboWidth;
                }
                
                _child.Bounds = new Rectangle(_label.Right + ControlMargin, 0, availableWidth, _child.Height);
            }

            // Runs after the child's final width is set, because the drop-down width follows it;
            // the host then takes the union of both bounds, 295 wide in that example.
            CheckComboDropWidth(_child);

            // set our size
            Size = Rectangle.Union(_label.Bounds, _child.Bounds).Size;
        }

        protected override void OnClick(EventArgs e)
        {
            if (_child != null)
            {
                _child.Focus();
            }
        }

        void _label_Click(object sender, EventArgs e)
        {
            if (_child != null)
            {
                _child.Focus();
            }
        }
        #endregion

        #region Control Misc

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
