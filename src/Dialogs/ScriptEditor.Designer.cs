namespace PelteMex.Dialogs
{
    partial class ScriptEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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
            if (_codeWinHost != null)
            {
                _codeWinHost.WinControl.KeyDown -= _codeWinHost_KeyDown;
                _codeWinHost.WinControl.KeyPress -= _codeWinHost_KeyPress;
                _codeWinHost.ContextMenu -= CodeWin_ContextMenu;
                _codeWinHost.ModifiedChanged -= CodeWin_ModifiedChanged;
                _codeWinHost.WinControl.Dispose();
                _codeWinHost = null;
            }
            if (_searchResultMenu != null)
            {
                _searchResultMenu.Closed -= menu_Closed;
                _searchResultMenu.ItemSelected -= searchResultMenu_ItemSelected;
                _searchResultMenu.IconClicked -= searchResultMenu_IconClicked;
                _searchResultMenu.Close();
                _searchResultMenu.Dispose();
                _searchResultMenu = null;
            }
            if (_actionMenu != null)
            {
                _actionMenu.Closed -= menu_Closed;
                _actionMenu.ItemSelected -= actionMenu_ItemSelected;
                _actionMenu.IconClicked -= actionMenu_IconClicked;
                _actionMenu.Close();
                _actionMenu.Dispose();
                _actionMenu = null;
            }

            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptEditor));
            this._saveBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._eventTitle = new System.Windows.Forms.Label();
            this._splitter = new PelteMex.Dialogs.ScriptSplitContainer();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this._searchText = new PelteMex.Dialogs.ToolStripScriptEditorTextBox();
            this._searchButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this._favoritesButton = new System.Windows.Forms.ToolStripDropDownButton();
            this._macrosButton = new System.Windows.Forms.ToolStripDropDownButton();
            this._snippetsButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this._sharedVars = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this._cutButton = new System.Windows.Forms.ToolStripButton();
            this._copyButton = new System.Windows.Forms.ToolStripButton();
            this._pasteButton = new System.Windows.Forms.ToolStripButton();
            this._deleteButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._moveUpButton = new System.Windows.Forms.ToolStripButton();
            this._moveDownButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._optionsButton = new System.Windows.Forms.ToolStripButton();
            this._splitter.Panel2.SuspendLayout();
            this._splitter.SuspendLayout();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            this._saveBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._saveBtn.Location = new System.Drawing.Point(556, 591);
            this._saveBtn.Name = "_saveBtn";
            this._saveBtn.Size = new System.Drawing.Size(80, 23);
            this._saveBtn.TabIndex = 9;
            this._saveBtn.TabStop = false;
            this._saveBtn.Text = "Save";
            this._saveBtn.UseVisualStyleBackColor = true;
            this._saveBtn.Click += new System.EventHandler(this._saveBtn_Click);
            this._cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelBtn.Location = new System.Drawing.Point(641, 591);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(80, 23);
            this._cancelBtn.TabIndex = 10;
            this._cancelBtn.TabStop = false;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            this._cancelBtn.Click += new System.EventHandler(this._cancelBtn_Click);
            this._eventTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._eventTitle.Location = new System.Drawing.Point(205, 591);
            this._eventTitle.Name = "_eventTitle";
            this._eventTitle.Size = new System.Drawing.Size(344, 23);
            this._eventTitle.TabIndex = 16;
            this._eventTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._splitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._splitter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._splitter.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this._splitter.Location = new System.Drawing.Point(0, 0);
            this._splitter.Name = "_splitter";
            // 
            // _splitter.Panel1
            // 
            this._splitter.Panel1.AutoScroll = true;
            this._splitter.Panel1.BackColor = System.Drawing.Color.Transparent;
            this._splitter.Panel1.Margin = new System.Windows.Forms.Padding(5);
            this._splitter.Panel1.Padding = new System.Windows.Forms.Padding(5);
            this._splitter.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel1_Paint);
            this._splitter.Panel1MinSize = 120;
            // 
            // _splitter.Panel2
            // 
            this._splitter.Panel2.BackColor = System.Drawing.SystemColors.Control;
            this._splitter.Panel2.Controls.Add(this._toolStrip);
            this._splitter.Size = new System.Drawing.Size(727, 585);
            this._splitter.SplitterDistance = 198;
            this._splitter.TabIndex = 15;
            this._splitter.TabStop = false;
            this._splitter.VisibleChanged += new System.EventHandler(this._splitter_VisibleChanged);
            this._splitter.VScrollAdded += new System.EventHandler(this._splitter_VScrollAdded);
            this._splitter.VScrollRemoved += new System.EventHandler(this._splitter_VScrollRemoved);
            this._splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this._splitter_SplitterMoved);
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this._searchText,
            this._searchButton,
            this.toolStripSeparator3,
            this._favoritesButton,
            this._macrosButton,
            this._snippetsButton,
            this.toolStripSeparator6,
            this._sharedVars,
            this.toolStripSeparator4,
            this._cutButton,
            this._copyButton,
            this._pasteButton,
            this._deleteButton,
            this.toolStripSeparator2,
            this._moveUpButton,
            this._moveDownButton,
            this.toolStripSeparator1,
            this._optionsButton});
            this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this._toolStrip.Location = new System.Drawing.Point(0, 0);
            this._toolStrip.Name = "_toolStrip";
            this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._toolStrip.Size = new System.Drawing.Size(523, 48);
            this._toolStrip.TabIndex = 13;
            this._toolStrip.Text = "toolStrip1";
            this._toolStrip.SizeChanged += new System.EventHandler(this._toolStrip_SizeChanged);
            this.toolStripLabel1.AutoSize = false;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(50, 22);
            this.toolStripLabel1.Text = "Search";
            this.toolStripLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this._searchText.AutoSize = false;
            this._searchText.Margin = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this._searchText.Name = "_searchText";
            this._searchText.SelectionLength = 0;
            this._searchText.SelectionStart = 0;
            this._searchText.Size = new System.Drawing.Size(150, 21);
            this._searchText.Leave += new System.EventHandler(this._searchText_Leave);
            this._searchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this._searchText_KeyDown);
            this._searchText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._searchText_KeyPress);
            this._searchText.TextChanged += new System.EventHandler(this._searchText_TextChanged);
            this._searchButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._searchButton.Image = global::PelteMex.CoreDialogs.Resources.Search;
            this._searchButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._searchButton.Name = "_searchButton";
            this._searchButton.Size = new System.Drawing.Size(23, 20);
            this._searchButton.ToolTipText = "Open Search List (Ctrl+F)";
            this._searchButton.Click += new System.EventHandler(this._searchButton_Click);
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 23);
            this._favoritesButton.Image = global::PelteMex.DesignerCore.Properties.Resources.Favorites16;
            this._favoritesButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._favoritesButton.Name = "_favoritesButton";
            this._favoritesButton.Size = new System.Drawing.Size(81, 20);
            this._favoritesButton.Text = "Favorites";
            this._favoritesButton.ToolTipText = "Insert Favorite";
            this._favoritesButton.DropDownOpening += new System.EventHandler(this._favoritesButton_DropDownOpening);
            this._favoritesButton.DropDownClosed += new System.EventHandler(this._favoritesButton_DropDownClosed);
            this._macrosButton.Image = global::PelteMex.DesignerCore.Properties.Resources.Macro24;
            this._macrosButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._macrosButton.Name = "_macrosButton";
            this._macrosButton.Size = new System.Drawing.Size(70, 20);
            this._macrosButton.Text = "Macros";
            this._macrosButton.ToolTipText = "Insert Macro (Ctrl+M)";
            this._macrosButton.DropDownOpening += new System.EventHandler(this._macrosButton_DropDownOpening);
            this._snippetsButton.Image = global::PelteMex.DesignerCore.Properties.Resources.Snippet16;
            this._snippetsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._snippetsButton.Name = "_snippetsButton";
            this._snippetsButton.Size = new System.Drawing.Size(77, 20);
            this._snippetsButton.Text = "Snippets";
            this._snippetsButton.ToolTipText = "Insert Snippet (Ctrl+T)";
            this._snippetsButton.DropDownOpening += new System.EventHandler(this._snippetsButton_DropDownOpening);
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 23);
            this._sharedVars.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._sharedVars.Image = global::PelteMex.CoreDialogs.Resources.variable;
            this._sharedVars.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._sharedVars.Name = "_sharedVars";
            this._sharedVars.Size = new System.Drawing.Size(23, 20);
            this._sharedVars.Text = "toolStripButton1";
            this._sharedVars.ToolTipText = "Edit Shared Variables";
            this._sharedVars.Click += new System.EventHandler(this._sharedVars_Click);
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 23);
            this._cutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._cutButton.Image = ((System.Drawing.Image)(resources.GetObject("_cutButton.Image")));
            this._cutButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._cutButton.Name = "_cutButton";
            this._cutButton.Size = new System.Drawing.Size(23, 20);
            this._cutButton.Text = "toolStripButton4";
            this._cutButton.ToolTipText = "Cut selected lines (Ctrl+X)";
            this._cutButton.Click += new System.EventHandler(this._cutButton_Click);
            this._copyButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._copyButton.Image = ((System.Drawing.Image)(resources.GetObject("_copyButton.Image")));
            this._copyButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._copyButton.Name = "_copyButton";
            this._copyButton.Size = new System.Drawing.Size(23, 20);
            this._copyButton.Text = "toolStripButton3";
            this._copyButton.ToolTipText = "Copy selected lines (Ctrl+C)";
            this._copyButton.Click += new System.EventHandler(this._copyButton_Click);
            this._pasteButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._pasteButton.Image = ((System.Drawing.Image)(resources.GetObject("_pasteButton.Image")));
            this._pasteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._pasteButton.Name = "_pasteButton";
            this._pasteButton.Size = new System.Drawing.Size(23, 20);
            this._pasteButton.Text = "toolStripButton5";
            this._pasteButton.ToolTipText = "Paste selected lines (Ctrl+V)";
            this._pasteButton.Click += new System.EventHandler(this._pasteButton_Click);
            this._deleteButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._deleteButton.Image = ((System.Drawing.Image)(resources.GetObject("_deleteButton.Image")));
            this._deleteButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._deleteButton.Name = "_deleteButton";
            this._deleteButton.Size = new System.Drawing.Size(23, 20);
            this._deleteButton.Text = "toolStripButton6";
            this._deleteButton.ToolTipText = "Delete selected lines (Del)";
            this._deleteButton.Click += new System.EventHandler(this._deleteBtn_Click);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 23);
            this._moveUpButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._moveUpButton.Image = global::PelteMex.CoreDialogs.Resources.MoveUp;
            this._moveUpButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._moveUpButton.Name = "_moveUpButton";
            this._moveUpButton.Size = new System.Drawing.Size(23, 20);
            this._moveUpButton.Text = "toolStripButton1";
            this._moveUpButton.ToolTipText = "Move selected lines Up (Ctrl+Up)";
            this._moveUpButton.Click += new System.EventHandler(this._upBtn_Click);
            this._moveDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._moveDownButton.Image = global::PelteMex.CoreDialogs.Resources.MoveDown;
            this._moveDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._moveDownButton.Name = "_moveDownButton";
            this._moveDownButton.Size = new System.Drawing.Size(23, 20);
            this._moveDownButton.Text = "toolStripButton2";
            this._moveDownButton.ToolTipText = "Move selected lines Down (Ctrl+Down)";
            this._moveDownButton.Click += new System.EventHandler(this._downBtn_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 23);
            this._optionsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._optionsButton.Image = global::PelteMex.DesignerCore.Properties.Resources.OptionsHS;
            this._optionsButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._optionsButton.Name = "_optionsButton";
            this._optionsButton.Size = new System.Drawing.Size(23, 20);
            this._optionsButton.Text = "toolStripButton1";
            this._optionsButton.ToolTipText = "Options";
            this._optionsButton.Click += new System.EventHandler(this._optionsBtn_Click);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(727, 620);
            this.Controls.Add(this._eventTitle);
            this.Controls.Add(this._splitter);
            this.Controls.Add(this._saveBtn);
            this.Controls.Add(this._cancelBtn);
            this.Name = "ScriptEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ScriptEditor";
            this._splitter.Panel2.ResumeLayout(false);
            this._splitter.Panel2.PerformLayout();
            this._splitter.ResumeLayout(false);
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
        private System.Windows.Forms.Button _saveBtn;
        private System.Windows.Forms.Button _cancelBtn;
        private ScriptSplitContainer _splitter;
        private System.Windows.Forms.Label _eventTitle;
        private System.Windows.Forms.ToolStrip _toolStrip;
        private System.Windows.Forms.ToolStripButton _moveUpButton;
        private System.Windows.Forms.ToolStripButton _moveDownButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _copyButton;
        private System.Windows.Forms.ToolStripButton _cutButton;
        private System.Windows.Forms.ToolStripButton _pasteButton;
        private System.Windows.Forms.ToolStripButton _deleteButton;
        private System.Windows.Forms.ToolStripButton _optionsButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripDropDownButton _snippetsButton;
        private System.Windows.Forms.ToolStripDropDownButton _macrosButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton _sharedVars;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private ToolStripScriptEditorTextBox _searchText;
        private System.Windows.Forms.ToolStripButton _searchButton;
        private System.Windows.Forms.ToolStripDropDownButton _favoritesButton;
    }
}
