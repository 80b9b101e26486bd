/*
 * Provides a collapsible panel: a header strip with a drop button and title sits above a content
 * control that is shown or hidden. Clicking anywhere in the header toggles Dropped, which shrinks
 * the panel to header height or restores the saved content height, then raises DropChanged.
 * CalcRects lays out the header, button and content bounds from the renderer that SetupStyles
 * picks, so SetupStyles must run before InitControls, and CalcRects must rerun after text,
 * alignment, size or dropped-state changes. All drawing happens in OnPaintBackground, using
 * Explorer Bar theme parts when available and otherwise system colors with hand-drawn chevrons.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;


namespace PelteMex.WinControls
{
    public class DvControlDropper : Panel
    {
        /// <summary>
        /// Content area under the header. It paints a themed group background, or a window-colored
        /// fill with a border on three sides, and forwards its mouse-downs to the owning dropper.
        /// </summary>
        protected class DvDropControl : UserControl
        {
            protected DvControlDropper _owner;
            VisualStyleRenderer _renderer;
            private System.ComponentModel.IContainer components = null;

            int _topMargin = 10;

            protected DvDropControl()
            {
                // This call is required by the Windows.Forms Designer.
                InitializeComponent();
                SetupStyles();

                // The top padding comes from the virtual TopMargin, so a derived control can
                // change the gap under the header; the sides and bottom stay at 4.
                Padding = new Padding(4, TopMargin, 4, 4);
            }

            public DvDropControl(DvControlDropper owner)
                : this()
            {
                _owner = owner;

                // Without visual styles the standard border is removed, because OnPaintBackground
                // draws its own outline instead.
                if (!Application.RenderWithVisualStyles)
                    BorderStyle = BorderStyle.None;
            }

            protected virtual int TopMargin
            {
                get { return _topMargin; }
            }

            protected override void OnSystemColorsChanged(EventArgs e)
            {
                base.OnSystemColorsChanged(e);
                // Theme availability can change along with system colors, so the renderer is
                // chosen again here.
                SetupStyles();
            }

            void SetupStyles()
            {
                // A null renderer selects the classic painting path in OnPaintBackground.
                if (Application.RenderWithVisualStyles &&
                    VisualStyleRenderer.IsElementDefined(VisualStyleElement.ExplorerBar.NormalGroupBackground.Normal))
                {
                    _renderer = new VisualStyleRenderer(VisualStyleElement.ExplorerBar.NormalGroupBackground.Normal);
                }
                else
                    _renderer = null;
            }

            protected override void OnPaintBackground(PaintEventArgs e)
            {
                if (_renderer != null)
                {
                    _renderer.DrawBackground(e.Graphics, ClientRectangle);
                }
                else
				{
					Rectangle r = ClientRectangle;
					e.Graphics.FillRectangle(SystemBrushes.Window, r);
					// Draws the left, bottom and right edges only, leaving the top open toward the
					// header; the -1 keeps the lines inside the client area.
					e.Graphics.DrawLines(SystemPens.Control, new Point[] { new Point(r.X, r.Y),
						new Point(r.X, r.Bottom - 1), new Point(r.Right - 1, r.Bottom - 1), new Point(r.Right - 1, r.Y) } );
				}	
            }

            /// <summary>
            /// Intentionally empty, because the whole appearance is drawn in OnPaintBackground.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);

                // InitControls adds this control to the dropper's Controls, so Parent is the
                // dropper and the point ends up in the dropper's client coordinates, e.g. a click
                // at (5,5) in content starting at Y=23 becomes (5,28).
                Point p = PointToScreen(e.Location);
                p = Parent.PointToClient(p);
                _owner.OnDropControlClicked(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));

            }

            /// <summary>
            /// Clean up any resources being used.
            /// </summary>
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

            private void InitializeComponent()
            {
                // 
                // DvDropControl
                // 
                this.SuspendLayout();
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
                this.UpdateStyles();
                this.ResumeLayout(false);
            }
        }

        const int    TEXT_BORDER_WIDTH = 5;

        const int    DROP_BUTTON_MINIMUM_DIM = 24;
        /// <summary>
        /// Classic-mode side of the square drop button; it is centred in the 23-pixel classic
        /// header with (23-16)/2 = 3 pixels above it.
        /// </summary>
        const int    DROP_BUTTON_CLASSIC_MINIMUM_DIM = 16;

        const int    DROP_CONTROL_MINIMUM_HEIGHT = 10;
        const int    DROP_CONTROL_CLASSIC_MIN_HEIGHT = 23;

        // Adorners
        private Image   _image;
        private Icon    _icon;

        private Rectangle _headerRect;
        private Rectangle _dropButtonRect;
        
        /// <summary>
        /// Content height saved on collapse and restored on expand. The initial -1 is never read,
        /// because the panel starts expanded and the first change of Dropped collapses it, which
        /// stores a real height.
        /// </summary>
        private int _cachedHeight;

        private DvDropControl _dropControl;
        private bool _dropped;
        /// <summary>
        /// Header hover and press state that selects the button image, the title color and the
        /// cursor.
        /// </summary>
        private Core.ControlState _state;

        /// <summary>
        /// Guards OnSizeChanged against re-entry: CalcRects sets Size while collapsed, which would
        /// raise SizeChanged again.
        /// </summary>
        private bool _inResize;

        private ToolTip                     _toolTip;

        /// <summary>
        /// These defaults are overwritten by SetupStyles in the constructor.
        /// </summary>
        Color _titleColor = SystemColors.Highlight;
        Color _activeTitleColor = SystemColors.HotTrack;

        private DvControlDropperHeaderAlignment _alignment;

        /// <summary>
        /// The renderer is shared by layout and painting and switched with SetParameters, so every
        /// use first sets the element it needs.
        /// </summary>
        VisualStyleRenderer                 _renderer;

        private System.ComponentModel.IContainer components;

        public event EventHandler DropChanged;

        public DvControlDropper()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            SetupStyles();
            InitControls();
        }

        public DvControlDropper(IContainer container)
            : this()
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
        }

        public bool VisualStylesAvailable
        {
            get
            {
                // The themed path needs all four Explorer Bar parts; if any one is missing,
                // everything falls back to classic drawing.
                return Application.RenderWithVisualStyles &&
                    VisualStyleRenderer.IsElementDefined(VisualStyleElement.ExplorerBar.NormalGroupHead.Normal) &&
                    VisualStyleRenderer.IsElementDefined(VisualStyleElement.ExplorerBar.NormalGroupCollapse.Normal) &&
                    VisualStyleRenderer.IsElementDefined(VisualStyleElement.ExplorerBar.NormalGroupExpand.Normal) &&
                    VisualStyleRenderer.IsElementDefined(VisualStyleElement.ExplorerBar.NormalGroupBackground.Normal);
            }
        }

        public UserControl ControlPanel
        {
            // Callers place their own child controls inside this panel.
            get { return _dropControl; }
        }

        [Browsable(true)]
        public new string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                CalcRects();
                Invalidate();
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        public String ToolTipText
        {
            get
            {
                // Reports an empty string when no tooltip exists, rather than null.
                return _toolTip == null ? "" : _toolTip.GetToolTip(this);
            }
            set
            {
                // A null or empty value disposes the tooltip entirely; a non-empty value creates
                // one lazily, with ShowAlways so it appears even when the form is inactive.
                if (string.IsNullOrEmpty(value))
                {
                    if (_toolTip != null)
                    {
                        _toolTip.Dispose();
                        _toolTip = null;
                    }
                }
                else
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
        }

        [Category("Appearance")]
        [Browsable(true)]
        public Image Image
        {
            get { return _image; }
            set 
            {
                _image = value; 
                // Image and Icon are mutually exclusive: a non-null Image clears Icon, while
                // setting null leaves Icon as it was.
                _icon = value != null ? null : _icon;
                Invalidate(); 
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        public Icon Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                // Mirrors the Image setter: a non-null Icon clears Image.
                _image = value != null ? null : _image;
                Invalidate(); 
            }
        }

        [Browsable(false)]
        public bool Dropped
        {
            get { return _dropped; }
            set 
            {
                if (value != _dropped)
                {
                    _dropped = value;
                    // CalcRects runs first, with the new state. On collapse it shrinks Size to the
                    // header, but leaves the content bounds alone, so _dropControl.Height is still
                    // the old content height when it is cached. For example, with a 23-pixel
                    // header and 100 of content, collapsing stores 100 and sets Height to 23;
                    // expanding sets Height back to 123.
                    CalcRects();
                    if (!_dropped)
                    {
                        _cachedHeight = _dropControl.Height;
                        Height = _headerRect.Height;
                        _dropControl.Visible = false;
                    }
                    else
                    {
                        _dropControl.Height = _cachedHeight;
                        _dropControl.Visible = true;
                        Height = _cachedHeight + _headerRect.Height;
                    }

                    Invalidate();
                }
            }
        }

        [Category("Appearance")]
        [Browsable(true)]
        public DvControlDropperHeaderAlignment HeaderAlignment
        {
            get { return _alignment; }
            set
            {
                if (_alignment != value)
                {
                    _alignment = value;
                    CalcRects();
                }
            }
        }

        public int HeaderHeight
        {
            get { return _headerRect.Height; }
        }

        /// <summary>
        /// The panel's width is kept and its height becomes the requested content height plus the
        /// header. Calls made while a resize is already in progress are ignored.
        /// </summary>
        public void ResizeControlPanel(Size controlPanelNewSize)
        {
            if (!_inResize)
                Size = new Size(Width, controlPanelNewSize.Height + _headerRect.Height);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Also swallows size events raised by the Size assignment inside CalcRects, and by
            // ResizeControlPanel calls made from SizeChanged handlers.
            if (_inResize)
                return;

            _inResize = true;
            base.OnSizeChanged(e);
            CalcRects();
            _inResize = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (_headerRect.Contains(e.Location))
            {
                SetState(Core.ControlState.Depressed);
				// Capturing the mouse makes the mouse-up reach this control even when it is
				// released outside the header.
				Capture = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // While the button is held, moving out of the header shows Hot instead of Depressed,
            // which signals that releasing there will not toggle.
            if (_headerRect.Contains(e.Location))
                SetState(Capture ? Core.ControlState.Depressed : Core.ControlState.Hot);
            else
                SetState(Capture ? Core.ControlState.Hot : Core.ControlState.Normal);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            Capture = false;

            // The toggle happens only when the release occurs inside the header; releasing
            // elsewhere cancels the press and resets the state to Normal.
            if (_headerRect.Contains(e.Location))
            {
                SetState(Core.ControlState.Hot);
                Dropped = !Dropped;

                OnDropped(_dropped);
            }
            else
                SetState(Core.ControlState.Normal);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // While captured, the state is left to OnMouseMove and OnMouseUp.
            if (!Capture)
                SetState(Core.ControlState.Normal);
        }

        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
            SetupStyles();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The base call paints BackColor, which InitializeComponent sets to Transparent; the
            // header and button are drawn over it.
            base.OnPaintBackground(e);

            DrawCollapsibleGroup(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
        }

        void SetupStyles()
        {
            if (VisualStylesAvailable)
            {
                _renderer = new VisualStyleRenderer(VisualStyleElement.ExplorerBar.NormalGroupHead.Normal);
                // In themed mode the title color comes from the theme, and the active color
                // matches it; classic mode uses ControlText for both.
                _titleColor = _renderer.GetColor(ColorProperty.TextColor);
                _activeTitleColor = _titleColor;
            }
            else
            {
                _renderer = null;
                _titleColor = SystemColors.ControlText;
                _activeTitleColor = SystemColors.ControlText;
            }
        }

        void InitControls()
        {
            Padding = new Padding(4);

            // The content control comes from a virtual factory so that subclasses can supply a
            // derived content type; the panel starts expanded.
            _dropControl = CreateDropControl();
            Controls.Add(_dropControl);

            _dropped = true;
            _state = Core.ControlState.Normal;
            _cachedHeight = -1;

            CalcRects();
        }

        protected virtual DvDropControl CreateDropControl()
        {
            return new DvDropControl(this);
        }

        /// <summary>
        /// Subclass hook that receives mouse-downs on the content area, already converted to the
        /// dropper's coordinates.
        /// </summary>
        protected virtual void OnDropControlClicked(MouseEventArgs e)
        {
            //  Do nothing
        }

        protected void OnDropped(bool isDropped)
        {
            // The isDropped argument is not forwarded; handlers get empty EventArgs and must read
            // Dropped for the new state.
            if (DropChanged != null)
                DropChanged(this, new EventArgs());
        }

        void SetState(Core.ControlState which)
        {
            // State changes are the only trigger: Hot and Depressed show a hand cursor, and only
            // the header area is repainted.
            if (_state != which)
            {
                _state = which;
                if (_state != Core.ControlState.Normal)
                    Cursor = System.Windows.Forms.Cursors.Hand;
                else
                    Cursor = System.Windows.Forms.Cursors.Arrow;

                Invalidate(_headerRect);
            }
        }

        Size GetTextSize()
        {
            ///
            ///  Set text size for GroupBox
            ///

            Font font = Font;
            SizeF  size1;
            // The text is measured as a single line within the current control size and then
            // rounded to the nearest pixel, e.g. 37.6 becomes 38.
            size1 = TextRenderer.MeasureText(Text, font, Size, TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);
            int iHeight = (int)(size1.Height + 0.5f);
            return new Size((int)(size1.Width + 0.5f), iHeight);
        }

        private void CalcRects()
        {
            Size textSize = GetTextSize();
            Rectangle clientRect = ClientRectangle;
            int buttonPart = -1;
            int headerHeight = 0;
            int borderWidth = 0;

            // In themed mode the header height equals the collapse glyph's minimum width, so the
            // square button fills the header with zero vertical offset; classic mode uses a
            // 16-pixel button in a 23-pixel header, inset 5 from the edge.
            if (_renderer != null)
            {
                using (Graphics g = CreateGraphics())
                {
                    _renderer.SetParameters(VisualStyleElement.ExplorerBar.NormalGroupCollapse.Normal);
                    buttonPart = _renderer.GetPartSize(g, ThemeSizeType.Minimum).Width;
                }
                headerHeight = buttonPart;
            }
            else
            {
                buttonPart = DROP_BUTTON_CLASSIC_MINIMUM_DIM;
                headerHeight = DROP_CONTROL_CLASSIC_MIN_HEIGHT;
                borderWidth = TEXT_BORDER_WIDTH;
            }

            if (_alignment == DvControlDropperHeaderAlignment.Left)
            {
                _headerRect = new Rectangle(clientRect.X, clientRect.Y, clientRect.Width, headerHeight);
                _dropButtonRect = new Rectangle(clientRect.X + borderWidth, clientRect.Y + (headerHeight - buttonPart) / 2,
                    buttonPart, buttonPart);
            }
            else
            {
                _headerRect = new Rectangle(clientRect.X, clientRect.Y, clientRect.Width, headerHeight);
                // With right alignment the button's left edge is Right minus the button and the
                // border, e.g. 200 - (16 + 5) = 179 in classic mode.
                _dropButtonRect = new Rectangle(clientRect.Right - (buttonPart + borderWidth),
                    clientRect.Y + (headerHeight - buttonPart) / 2, buttonPart, buttonPart);
            }

            // When expanded, the content fills the area below the header. When collapsed, the
            // control shrinks to the union of the header and the button, which is the header
            // itself because the button lies inside it.
            if (_dropped)
                _dropControl.Bounds = new Rectangle(0, headerHeight, clientRect.Width, clientRect.Height - headerHeight);
            else
                Size = Rectangle.Union(_headerRect, _dropButtonRect).Size;
        }

        void DrawCollapsibleGroupButton(Graphics g)
        {
            if (_renderer != null)
            {
                VisualStyleElement which = null;
                // When expanded the button shows the collapse glyph, and when collapsed it shows
                // the expand glyph, each in the variant matching the current state.
                if (_dropped)
                {
                    switch (_state)
                    {
                        case Core.ControlState.Normal:
                            which = VisualStyleElement.ExplorerBar.NormalGroupCollapse.Normal;
                            break;
                        case Core.ControlState.Depressed:
                            which = VisualStyleElement.ExplorerBar.NormalGroupCollapse.Pressed;
                            break;
                        case Core.ControlState.Hot:
                            which = VisualStyleElement.ExplorerBar.NormalGroupCollapse.Hot;
                            break;
                    }
                }
                else
                {
                    switch (_state)
                    {
                        case Core.ControlState.Normal:
                            which = VisualStyleElement.ExplorerBar.NormalGroupExpand.Normal;
                            break;
                        case Core.ControlState.Depressed:
                            which = VisualStyleElement.ExplorerBar.NormalGroupExpand.Pressed;
                            break;
                        case Core.ControlState.Hot:
                            which = VisualStyleElement.ExplorerBar.NormalGroupExpand.Hot;
                            break;
                    }
                }

                _renderer.SetParameters(which);
                _renderer.DrawBackground(g, _dropButtonRect);
            }
            else
            {
                if (_state == Core.ControlState.Hot || _state == Core.ControlState.Depressed)
                    ControlPaint.DrawBorder3D(g, _dropButtonRect, Border3DStyle.RaisedInner);

                // The classic chevrons are 7 pixels wide, with x starting 4 left of the button's
                // centre and y 1 above it; for a button at Y=3 with height 16, y = 3 + 8 - 1 = 10.
                int x = _dropButtonRect.X + _dropButtonRect.Width / 2 - 4;
                int y = _dropButtonRect.Y + _dropButtonRect.Height / 2 - 1;

                // ControlText is the right color for drawing the glyph no matters what the 
                // system colors are
                Pen glyphPen = new Pen(SystemColors.ControlText, 1);

                // When expanded, the code draws two upward chevrons with peaks at y-3 and y+1;
                // when collapsed, it draws two downward ones with tips at y and y+4.
                if (_dropped)
                {
                    g.DrawLines(glyphPen, new Point[] {
                        new Point(x, y), new Point(x+3, y-3), new Point(x+6, y)
                    });

                    g.DrawLines(glyphPen, new Point[] {
                        new Point(x, y + 4), new Point(x+3, y+1), new Point(x+6, y+4)
                    });
                }
                else
                {
                    g.DrawLines(glyphPen, new Point[] {
                        new Point(x, y - 3), new Point(x+3, y), new Point(x+6, y-3)
                    });
                    g.DrawLines(glyphPen, new Point[] {
                        new Point(x, y + 1), new Point(x+3, y+4), new Point(x+6, y+1)
                    });
                }
            }
        }

        void DrawCollapsibleGroupText(PaintEventArgs e)
        {
            Rectangle textRect = _headerRect;

            // With left alignment the text starts one button-width in; with right alignment it is
            // inset by the border and stops before the button.
            if (_alignment == DvControlDropperHeaderAlignment.Left)
            {
                textRect.X += _dropButtonRect.Width;
                textRect.Width -= _dropButtonRect.Width;
            }
            else
            {
                textRect.X += TEXT_BORDER_WIDTH;
                textRect.Width -= (TEXT_BORDER_WIDTH + _dropButtonRect.Width);
            }

            // Any state other than Normal uses the active color; EndEllipsis cuts text that does
            // not fit the header.
            Color color = _state == Core.ControlState.Normal ? _titleColor : _activeTitleColor;
            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix
                | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;

            TextRenderer.DrawText(e.Graphics, Text, Font, textRect, color, flags);
        }

        void DrawCollapsibleGroup(PaintEventArgs e)
        {
            // Paint GroupBox Behind
            e.Graphics.FillRectangle(new SolidBrush(Parent.BackColor), 0, 0, Width, Height);

            if (_renderer != null)
            {
                _renderer.SetParameters(VisualStyleElement.ExplorerBar.NormalGroupHead.Normal);
                _renderer.DrawBackground(e.Graphics, _headerRect);
            }
            else
                e.Graphics.FillRectangle(SystemBrushes.Control, _headerRect);

            DrawCollapsibleGroupButton(e.Graphics);
            DrawCollapsibleGroupText(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }

                // Disposes the tooltip created lazily by ToolTipText.
                if (_toolTip != null)
                {
                    _toolTip.Dispose();
                    _toolTip = null;
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            // DvControlDropper
            this.SuspendLayout();
            this.BackColor = Color.Transparent;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            this.ResumeLayout(false);
        }
    }
}
