/*
 * Provides WinForms pieces for a designer: a browser control with a fixed search type, a task
 * panel that turns a context menu into a list of clickable rows, a separator control used by that
 * panel, a small dialog for choosing a sound source, a text and tag list item, a file-open helper
 * and a list type editor dialog. In the task panel, AddControls stores the menu and rebuilds the
 * rows. Rows are laid out top to bottom inside an inner scrolling panel. Each link keeps its menu
 * item, so clicking the link performs that item's click. The file helper remembers the last folder
 * for each file type in the design settings.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

using PelteMex.AseCore.Ast;
using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Native;
using ProjectSys;

////////////////////////////////////////////////////////////////////////////

namespace PelteMex.CoreDialogs
{
    /// <summary>
    /// Sets the search type through SetSearchType, both at construction and through the write-only
    /// property.
    /// </summary>
    public class BrowserCtrl : BrowserCtrlBase
    {
        public SearchType SearchType
        {
            set { SetSearchType(value); }
        }

        public BrowserCtrl(SearchType type) 
        {
            SetSearchType(type);
        }

        // BrowserCtrlBase override...
        public override TagManager FolderManager
        {
            // Reports no folder manager to the base class; the getter always returns null.
            get { return null; }
        }
    }
    ////////////////////////////////////////////////////////////////////////////
    public class BrowserTaskPanel : UserControl
    {
        private System.ComponentModel.IContainer components;
        private Font _titleFont;
        private string _title;
        public string Title
        {
            // Invalidates so the header is repainted with the new text.
            set { _title = value; Invalidate(); }
            get { return _title; }
        }

        protected ContextMenuStrip _menu;
        /// <summary>
        /// Set only while the constructor runs; EnableDrawing returns at once while it is true.
        /// </summary>
        private bool _inInit;
        /// <summary>
        /// Tracks whether WM_SETREDRAW last enabled or disabled drawing, so repeated calls with the
        /// same value do nothing.
        /// </summary>
        private bool _drawingEnabled = true;

        /// <summary>
        /// Holds the generated rows and scrolls them. Its top edge, 25 in the designer, sets the
        /// header height that OnPaint draws.
        /// </summary>
        protected System.Windows.Forms.Panel _controlPanel;

        public BrowserTaskPanel()
        {
            _inInit = true;
            InitializeComponent();

            // To reduce flicker during paint
            SetStyle(ControlStyles.UserPaint | 
                ControlStyles.ResizeRedraw | 
                ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.OptimizedDoubleBuffer, true);

            UpdateStyles();

            _titleFont = new Font("Arial", 12, FontStyle.Bold | FontStyle.Italic);
            _title = "Tasks";
            _inInit = false;
        }

        ////////////////////////////////////////////////////////////////////////////
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);

            // The title font is created in the constructor and owned here. Setting it to null
            // means a second Dispose call does not dispose it again.
            if (_titleFont != null)
            {
                _titleFont.Dispose();
                _titleFont = null;
            }
        }

        ////////////////////////////////////////////////////////////////////////////
        protected override void OnPaint(PaintEventArgs e)
        {
            // The header height is the Y position of the first child, which is _controlPanel, the
            // only control InitializeComponent adds.
            int titleHeight = Controls[0].Location.Y;
            int width = ClientRectangle.Width;
            Rectangle rect = new Rectangle(0, 0, width, titleHeight);
            // The header is shaded horizontally from white at the left to BackColor at the right.
            LinearGradientBrush brush = new LinearGradientBrush(rect, Color.White, BackColor, LinearGradientMode.Horizontal);

            e.Graphics.FillRectangle(brush, rect);

            // Draws a dark blue line and then a light gray line directly above the inner panel;
            // with a header of 25 these fall on rows 23 and 24.
            int y = titleHeight - 2;
            e.Graphics.DrawLine(System.Drawing.Pens.DarkBlue, 0, y, width, y);
            y += 1;
            e.Graphics.DrawLine(System.Drawing.Pens.LightGray, 0, y, width, y);
            // Centers the title vertically with integer division; for a font height of 19 and a
            // header of 25, the text starts at y 3.
            e.Graphics.DrawString(_title, _titleFont, new SolidBrush(Color.DarkBlue), 
                new PointF(0, (titleHeight - _titleFont.Height) / 2)); 

            // Clips later painting to the area below the header, so base painting cannot draw over
            // it.
            e.Graphics.SetClip(new Rectangle(0, titleHeight, ClientRectangle.Width, ClientRectangle.Height - titleHeight));

            base.OnPaint(e);
        }

        /// <summary>
        /// A separator item becomes a full-width TaskSeparator at the given point. A drop-down item
        /// becomes a 16x16 icon with a LinkLabel 20 px to its right. Any other item type adds
        /// nothing and reports a height of 0.
        /// </summary>
        private void AddTaskListItem(ToolStripItem toolItem, int nX, int nY, out int itemHeight)
        {
            itemHeight = 0;

            if (toolItem is ToolStripSeparator)
            {
                TaskSeparator taskSeparator = new TaskSeparator(toolItem.Text);

                taskSeparator.AutoSize = true;
                taskSeparator.Location = new Point(nX, nY);
                taskSeparator.Width = Width;

                _controlPanel.Controls.Add(taskSeparator);
                itemHeight = taskSeparator.Size.Height;
            }
            else if (toolItem is ToolStripDropDownItem)
            {
                ToolStripDropDownItem dropDownItem = (ToolStripDropDownItem)toolItem;

                PictureBox pictureBox = new PictureBox();
                pictureBox.Location = new Point(nX, nY);
                pictureBox.Size = new Size(16, 16);
                pictureBox.Image = dropDownItem.Image;
                nX += 20;

                LinkLabel linkLabel = new LinkLabel();
                linkLabel.Location = new Point(nX, nY);
                linkLabel.AutoSize = true;
                linkLabel.Text = dropDownItem.Text;
                // The link keeps its menu item so LinkClicked can run it later.
                linkLabel.Links[0].Tag = dropDownItem;

                linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkClicked);

                _controlPanel.Controls.Add(pictureBox);
                _controlPanel.Controls.Add(linkLabel);
                // The row height comes from the link label alone; the 16 px icon is not counted.
                itemHeight += linkLabel.Size.Height;
            }
        }

        /// <summary>
        /// Returns the previous state so a caller can restore it afterwards.
        /// </summary>
        private bool EnableDrawing(bool enable)
        {
	        bool bPrev = _drawingEnabled;

            // Don't touch _drawingEnabled during object construction or if it is unchanged
	        if( _inInit || enable == _drawingEnabled)
		        return bPrev;	

	        _drawingEnabled = enable;

	        if (_drawingEnabled)
	        {
		        // Turns redraw back on, then refreshes once to show every change made meanwhile,
		        // then resumes layout without forcing a layout pass.
		        NativeMethods.SendMessage(this.Handle, NativeMethods.WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
                this.Refresh();
		        this.ResumeLayout(false);
	        }
	        else
	        {
		        // Suspends layout before stopping redraw; the enable branch resumes layout in the
		        // opposite order.
		        this.SuspendLayout();
		        NativeMethods.SendMessage(this.Handle, NativeMethods.WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
	        }

	        return bPrev;
        }
	
	////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Rebuilds the task links from the items of the given menu.
	/// </summary>
	public void AddControls(ContextMenuStrip menu)
	{
		if(menu == null)
			return;

		// Drawing is held off while the panel is cleared and filled again, then set back to
		// whatever state it had before.
		bool bOld = EnableDrawing(false);

		_menu = menu;
		_controlPanel.Controls.Clear();

        OnAddControls();

		EnableDrawing(bOld);
	}

        /// <summary>
        /// Hook for subclasses to place their own controls above the menu rows. It returns true
        /// when it added something and gives that height through itemHeight. The base version adds
        /// nothing.
        /// </summary>
        protected virtual bool OnPreAddControls(int x, int y, out int itemHeight)
        {
            itemHeight = 0;
            return false;
        }

        protected virtual void OnAddControls()
        {
            int nY = 0;

            int nSuperIndentX = 10;
            int nIndentX = 20;
            int paragraphSpacer = 10;
            int nItemHeight = 0;

            // The hook's height is written straight into nY, and nItemHeight is still 0 here. A
            // hook returning 30 therefore puts the first row at 40. When the hook returns false,
            // nY keeps whatever it wrote, which is 0 in the base class.
            if (OnPreAddControls(0, nY, out nY))
                nY += nItemHeight + paragraphSpacer;

            // Separators are indented 10 px and other items 20 px. Every separator except the
            // first row gets an extra 10 px gap above it. Each row is followed by a 10 px gap. For
            // example, a separator 20 px high at y 0 puts the next link at y 30.
            for (int i = 0; i < _menu.Items.Count; i++)
            {
                int nOffsetX = 0;

                if (_menu.Items[i] is ToolStripSeparator)
                {
                    nOffsetX = nSuperIndentX;
                    if(i != 0)
                        nY += paragraphSpacer;
                }
                else
                    nOffsetX = nIndentX;

                nItemHeight = 0;
                AddTaskListItem(_menu.Items[i], nOffsetX, nY, out nItemHeight);

                nY += nItemHeight + paragraphSpacer;
            }
        }

        /// <summary>
        /// Runs the menu item stored in the clicked link. Links without a drop-down item tag are
        /// ignored.
        /// </summary>
        protected virtual void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ToolStripDropDownItem dropDownItem = e.Link.Tag as ToolStripDropDownItem;

            if(dropDownItem == null)
                return;

            dropDownItem.PerformClick();
        }

        private void InitializeComponent()
        {
            this._controlPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // _controlPanel
            // 
            this._controlPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this._controlPanel.AutoScroll = true;
            this._controlPanel.Location = new System.Drawing.Point(0, 25);
            this._controlPanel.Name = "_controlPanel";
            this._controlPanel.Size = new System.Drawing.Size(200, 275);
            this._controlPanel.TabIndex = 0;
            // 
            // BrowserTaskPanel
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.LightSteelBlue;
            this.Controls.Add(this._controlPanel);
            this.MinimumSize = new System.Drawing.Size(100, 75);
            this.Name = "BrowserTaskPanel";
            this.Size = new System.Drawing.Size(200, 300);
            this.ResumeLayout(false);
        }
    }

    ////////////////////////////////////////////////////////////////////////////
    public class TaskSeparator : Control
    {
        private Font _titleFont;
        private string _title;
        private Color _titleColor = Color.DarkBlue;

        /// <summary>
        /// Measures its height from the title and its own font, plus 2 px. This happens in the
        /// constructor because no paint has run yet. The right anchor makes the width follow the
        /// parent.
        /// </summary>
        public TaskSeparator(string title)
        {
            SetStyle(ControlStyles.UserPaint | 
                ControlStyles.ResizeRedraw | 
                ControlStyles.AllPaintingInWmPaint | 
                ControlStyles.OptimizedDoubleBuffer, true);

            UpdateStyles();

            Anchor = AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
            Dock = DockStyle.None;

            _title = title;
            _titleFont = new Font("Arial", 11, FontStyle.Bold | FontStyle.Italic);

            // Figure out Height
            Graphics g = CreateGraphics();
            SizeF size = g.MeasureString(_title, _titleFont);
            Height = (int)size.Height + 2;

            g.Dispose();
        }

        ////////////////////////////////////////////////////////////////////////////
        protected override void OnMove(EventArgs e)
        {
            base.OnMove (e);
        }

        ////////////////////////////////////////////////////////////////////////////
        protected override void OnPaintBackground(PaintEventArgs g)
        {
        }

        ////////////////////////////////////////////////////////////////////////////
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);

            // Clear out all previous drawing, in the parent's colour, which BackColor takes on.
            // Under Mono the separator paints once before it has a parent (CreateGraphics in the
            // constructor shows its window).
            e.Graphics.FillRectangle(new SolidBrush(BackColor), 0, 0, Width, Height);

            SizeF size = e.Graphics.MeasureString(_title, _titleFont);
            e.Graphics.DrawString(_title, _titleFont, new SolidBrush(_titleColor), 1, 1);

            // The rule starts 3 px after the text and ends 5 px before the right edge, at half of
            // text height plus 3. For text 80x18 in a 200 px control, that is x 83 to 195 at y 10.
            int x0 = (int)size.Width + 3;
            int x1 = Width - 5;
            int y = ((int)size.Height + 3) / 2;
            e.Graphics.DrawLine(new Pen(_titleColor), x0, y, x1, y);
        }
    }

    public class ChooseSoundDlg : Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Defaults to true; if the dialog is closed without pressing a button, it stays true.
        /// </summary>
        private bool _fromFile = true;
        private System.Windows.Forms.Button _recBtn;
        private System.Windows.Forms.Button _browseBtn;

        public bool FromFile
        {
            get { return _fromFile; }
        }

        public ChooseSoundDlg()
        {
            InitializeComponent();
        }

        private void _browseBtn_Click(object sender, EventArgs e)
        {
            // Both buttons return OK and close the dialog; only FromFile tells them apart.
            _fromFile  = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void _recBtn_Click(object sender, EventArgs e)
        {
            _fromFile  = false;
            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this._recBtn = new System.Windows.Forms.Button();
            this._browseBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _recBtn
            // 
            this._recBtn.Location = new System.Drawing.Point(94, 12);
            this._recBtn.Name = "_recBtn";
            this._recBtn.Size = new System.Drawing.Size(75, 23);
            this._recBtn.TabIndex = 1;
            this._recBtn.Text = "Record...";
            this._recBtn.UseVisualStyleBackColor = true;
            this._recBtn.Click += new System.EventHandler(this._recBtn_Click);
            // 
            // _browseBtn
            // 
            this._browseBtn.Location = new System.Drawing.Point(13, 12);
            this._browseBtn.Name = "_browseBtn";
            this._browseBtn.Size = new System.Drawing.Size(75, 23);
            this._browseBtn.TabIndex = 0;
            this._browseBtn.Text = "Browse...";
            this._browseBtn.UseVisualStyleBackColor = true;
            this._browseBtn.Click += new System.EventHandler(this._browseBtn_Click);
            // 
            // ChooseSoundDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(183, 48);
            this.Controls.Add(this._browseBtn);
            this.Controls.Add(this._recBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseSoundDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose Sound";
            this.ResumeLayout(false);
        }
        #endregion
    }

    ////////////////////////////////////////////////////////////////////////////

    public class ControlItem
    {
        public ControlItem(string text, object tag)
        {
            Text = text;
            Tag = tag;
        }

        /// <summary>
        /// Unboxes Tag as an int, so Tag must hold a boxed int. A null or other type throws.
        /// </summary>
        public int Value
        {
            get { return (int)Tag; }
        }

        /// <summary>
        /// List and combo controls show Text through ToString.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }

        public string Text { get; set; }
        public object Tag { get; set; }
    }

    ////////////////////////////////////////////////////////////////////////////

    public abstract class FileSelector
    {
        /// <summary>
        /// Offers no all-files filter and starts in the personal folder unless a folder was stored
        /// earlier.
        /// </summary>
        public static string SelectFile(FileType fileType, MpsMediaCacheManager mediaManager)
        {
            return SelectFile(fileType, mediaManager, false, null);
        }

        public static string SelectFile(FileType fileType, MpsMediaCacheManager mediaManager, bool includeAllFiles, string defaultPath)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();

            // The settings key is the file type's enum name with "Path" appended, so each file
            // type remembers its own folder.
            string pathKey = fileType.ToString() + "Path";

            fileDlg.RestoreDirectory = true;
            fileDlg.CheckFileExists  = true;
            fileDlg.Multiselect      = false;
            fileDlg.Filter           = FileExtensionManager.GetWinFileDlgFilter(fileType, includeAllFiles);

            if (string.IsNullOrEmpty(defaultPath))
                defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // A stored folder takes precedence; the default is used only when none is stored.
            fileDlg.InitialDirectory = LWDataManager.DesignSettings.GetString(pathKey, defaultPath);

            if (fileDlg.ShowDialog() == DialogResult.OK)
            {
                string filename;

                // With a media manager the result is its embedded link. Without one, each
                // backslash is doubled, so C:\a\b.wav becomes C:\\a\\b.wav.
                if (mediaManager != null)
                    filename = mediaManager.CreateEmbeddedLink(fileDlg.FileName);
                else
                    filename = fileDlg.FileName.Replace("\\", "\\\\");

                // Remember this path for next time
                string curPath = Path.GetDirectoryName(Path.GetFullPath(fileDlg.FileName));
                // Stores the chosen file's folder with forward slashes for the next call.
                LWDataManager.DesignSettings.SetString(pathKey, curPath.Replace("\\", "/"));

                return filename;
            }

            // Returns null when the dialog is cancelled.
            return null;
        }
    }

    ////////////////////////////////////////////////////////////////////////////

    public class ListTypeEditor : Form
    {
        private MpsProject _project;

        private AseVarConstraint _constraint;
        private AseValueType _valType;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelBtn;
        private ScriptValueTypeComboBox _typeList;
        private ScriptVariableConstraintEditor _constraintEditor;
        private System.Windows.Forms.Label _warningLabel;

        public AseValueType Type
        {
            // Changes only when OK is pressed and the constraint passes validation.
            get { return _valType; }
        }

        /// <summary>
        /// Starts with Text as the type and has no project or constraint.
        /// </summary>
        public ListTypeEditor()
        {
            InitializeComponent();
            _typeList.AddTypeItems(AseValueType.Text);
        }

        public ListTypeEditor(MpsProject project, AseValueType valType, AseVarConstraint constraint)
        {
            InitializeComponent();

            _project = project;
            _valType = valType;
            _constraint = constraint;

            // An Unknown type falls back to Text and leaves the type list open for choice. A known
            // type is fixed by disabling the list.
            if (_valType == AseValueType.Unknown)
                _valType = AseValueType.Text;
            else
                _typeList.Enabled = false;

            _typeList.AddTypeItems(_valType);
            
            SetConstraint();
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult to None keeps the form open, even though the OK button itself
            // carries DialogResult.OK.
            if (!_constraintEditor.ValidateConstraint())
            {
                DialogResult = DialogResult.None;
                return;
            }

            _valType = _typeList.GetCurType();
            // Writes the edited values into the constraint object given to the constructor, which
            // the caller still holds.
            _constraintEditor.GetConstraint(_constraint);
        }

        private void _typeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetConstraint();
            // After a type change, the editor is rebuilt for the new type and its values are
            // copied into _constraint straight away.
            _constraintEditor.GetConstraint(_constraint);
        }

        private void SetConstraint()
        {
            AseValueType selType = _typeList.GetCurType();

            // The form is then resized to keep the original gap below the buttons. With a height
            // of 250 and the OK button top at 219, the gap is 31, so an editor bottom of 205 gives
            // 205 + 10 + 31 = 246.
            _constraintEditor.SetConstraint(_project, selType, _constraint);

            // Resize form to fit
            ClientSize = new Size(ClientSize.Width,
                _constraintEditor.Bottom + 10 + (ClientSize.Height - _okButton.Top));
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label2 = new System.Windows.Forms.Label();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._typeList = new PelteMex.CoreDialogs.ScriptValueTypeComboBox();
            this._constraintEditor = new PelteMex.CoreDialogs.ScriptVariableConstraintEditor();
            this._warningLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(9, 19);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 20);
            this.label2.TabIndex = 11;
            this.label2.Text = "Type:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _okButton
            // 
            this._okButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okButton.Location = new System.Drawing.Point(193, 219);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 25);
            this._okButton.TabIndex = 1;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(268, 219);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 25);
            this._cancelBtn.TabIndex = 2;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _typeList
            // 
            this._typeList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._typeList.FormattingEnabled = true;
            this._typeList.Location = new System.Drawing.Point(55, 20);
            this._typeList.Name = "_typeList";
            this._typeList.SelectedItemValue = null;
            this._typeList.Size = new System.Drawing.Size(290, 21);
            this._typeList.Sorted = true;
            this._typeList.TabIndex = 0;
            this._typeList.SelectedIndexChanged += new System.EventHandler(this._typeList_SelectedIndexChanged);
            // 
            // _constraintEditor
            // 
            this._constraintEditor.Location = new System.Drawing.Point(55, 55);
            this._constraintEditor.Name = "_constraintEditor";
            this._constraintEditor.Size = new System.Drawing.Size(290, 150);
            this._constraintEditor.TabIndex = 12;
            // 
            // _warningLabel
            // 
            this._warningLabel.ForeColor = System.Drawing.Color.Red;
            this._warningLabel.Location = new System.Drawing.Point(55, 0);
            this._warningLabel.Name = "_warningLabel";
            this._warningLabel.Size = new System.Drawing.Size(290, 20);
            this._warningLabel.TabIndex = 11;
            this._warningLabel.Text = "* Changing the type will erase the data in this list";
            this._warningLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._warningLabel.Visible = false;
            // 
            // ListTypeEditor
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(352, 250);
            this.Controls.Add(this._constraintEditor);
            this.Controls.Add(this._typeList);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._warningLabel);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ListTypeEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "List Type";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
