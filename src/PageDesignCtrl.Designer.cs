using System.ComponentModel;
using System.Windows.Forms;

namespace PelteMex
{
    using PelteMex.WinControls;
    
    using System.Drawing;
  
    partial class PageDesignCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private Ruler _hRuler;
        private Ruler _vRuler;
        private SplitContainer _tabSplitter;
        private HScrollBar _hScrollBar;
        private VScrollBar _vScrollBar;
        private DvTabControl _pageTabCtrl;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _tabSplitter = new System.Windows.Forms.SplitContainer();
            _pageTabCtrl = new DvTabControl();
            _hScrollBar = new System.Windows.Forms.HScrollBar();
            _vScrollBar = new System.Windows.Forms.VScrollBar();
            _vRuler = new Ruler();
            _hRuler = new Ruler();
            _tabSplitter.Panel1.SuspendLayout();
            _tabSplitter.Panel2.SuspendLayout();
            _tabSplitter.SuspendLayout();
            SuspendLayout();
            // 
            // _tabSplitter
            // 
            _tabSplitter.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            _tabSplitter.BackColor = System.Drawing.SystemColors.ControlDark;
            _tabSplitter.Location = new Point(20, 515);
            _tabSplitter.Name = "_tabSplitter";
            // 
            // _tabSplitter.Panel1
            // 
            _tabSplitter.Panel1.BackColor = SystemColors.Control;
            _tabSplitter.Panel1.Controls.Add(_pageTabCtrl);
            // 
            // _tabSplitter.Panel2
            // 
            _tabSplitter.Panel2.BackColor = SystemColors.Control;
            _tabSplitter.Panel2.Controls.Add(_hScrollBar);
            _tabSplitter.Size = new Size( 703, 18);
            _tabSplitter.SplitterDistance = 388;
            _tabSplitter.TabIndex = 2;
            // 
            // _pageTabCtrl
            // 
            _pageTabCtrl.ButtonWidth = 20;
            _pageTabCtrl.CloseButtonRightMargin = 8;
            _pageTabCtrl.CloseButtonSize = 13;
            _pageTabCtrl.Dock = DockStyle.Fill;
            _pageTabCtrl.FirstTabOffset = 3;
            _pageTabCtrl.Location = new Point(0, 0);
            _pageTabCtrl.MaxTabWidth = 120;
            _pageTabCtrl.MinTabWidth = 120;
            _pageTabCtrl.MouseCapture = null;
            _pageTabCtrl.Name = "_pageTabCtrl";
            _pageTabCtrl.ScrollPosition = new Point(0, 0);
            _pageTabCtrl.SelectedIndex = -1;
            _pageTabCtrl.SelectedTab = null;
            _pageTabCtrl.SeparatorHeight = 0;
            _pageTabCtrl.ShowNewTabBtn = false;
            _pageTabCtrl.ShowTabListBtn = false;
            _pageTabCtrl.Size = new Size(388, 18);
            _pageTabCtrl.SmoothScroll = true;
            _pageTabCtrl.TabFont = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            _pageTabCtrl.TabIndex = 0;
            _pageTabCtrl.TabOverlap = 4;
            _pageTabCtrl.TabsOnBottom = true;
            // 
            // _hScrollBar
            // 
            _hScrollBar.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            _hScrollBar.LargeChange = 50;
            _hScrollBar.Location = new Point(1, 1);
            _hScrollBar.Name = "_hScrollBar";
            _hScrollBar.Size = new Size(310, 16);
            _hScrollBar.SmallChange = 20;
            _hScrollBar.TabIndex = 0;
            _hScrollBar.ValueChanged += new System.EventHandler(_hScrollBar_ValueChanged);
            _hScrollBar.Scroll += new ScrollEventHandler(ScrollBar_Scroll);
            // 
            // _vScrollBar
            // 
            _vScrollBar.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Right)));
            _vScrollBar.LargeChange = 50;
            _vScrollBar.Location = new Point(727, 20);
            _vScrollBar.Name = "_vScrollBar";
            _vScrollBar.Size = new Size(16, 495);
            _vScrollBar.SmallChange = 20;
            _vScrollBar.TabIndex = 0;
            _vScrollBar.ValueChanged += new System.EventHandler(_vScrollBar_ValueChanged);
            _vScrollBar.Scroll += new ScrollEventHandler(ScrollBar_Scroll);
            // 
            // _vRuler
            // 
            _vRuler.Anchor = AnchorStyles.Left;
            _vRuler.BackColor = Color.LemonChiffon;
            _vRuler.BackGradientColor = Color.PaleGoldenrod;
            _vRuler.Dpi = 96F;
            _vRuler.ForeColor = Color.Black;
            _vRuler.MouseTrackColor = Color.Maroon;
            _vRuler.Location = new Point(0, 57);
            _vRuler.MouseTrackingOn = true;
            _vRuler.Name = "_vRuler";
            _vRuler.Orientation = RulerOrientation.Vertical;
            _vRuler.ScaleMode = PelteMex.Core.UnitType.Millimeters;
            _vRuler.Size = new Size(20, 412);
            _vRuler.StartValue = 0;
            _vRuler.TabIndex = 1;
            _vRuler.ZoomFactor = 1F;
            // 
            // _hRuler
            // 
            _hRuler.Anchor = System.Windows.Forms.AnchorStyles.Top;
            _hRuler.BackColor = Color.LemonChiffon;
            _hRuler.BackGradientColor = Color.PaleGoldenrod;
            _hRuler.Dpi = 96F;
            _hRuler.ForeColor = Color.Black;
            _hRuler.MouseTrackColor = Color.Maroon;
            _hRuler.Location = new Point(47, 0);
            _hRuler.MouseTrackingOn = true;
            _hRuler.Name = "_hRuler";
            _hRuler.Orientation = RulerOrientation.Horizontal;
            _hRuler.ScaleMode = PelteMex.Core.UnitType.Millimeters;
            _hRuler.Size = new Size(652, 20);
            _hRuler.StartValue = 0;
            _hRuler.TabIndex = 0;
            _hRuler.ZoomFactor = 1F;

            AutoScaleMode = AutoScaleMode.None;
            BackColor = SystemColors.Control;
            ClientSize = new Size(743, 533);
            Controls.Add(_vScrollBar);
            Controls.Add(_tabSplitter);
            Controls.Add(_vRuler);
            Controls.Add(_hRuler);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.None;
            Name = "PageDesignCtrl";
            _tabSplitter.Panel1.ResumeLayout(false);
            _tabSplitter.Panel2.ResumeLayout(false);
            _tabSplitter.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion
    }
}
