namespace PelteMex.WinControls.ListEditor
{
    partial class ListEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._tsMoveSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._tsSortSeparator = new System.Windows.Forms.ToolStripSeparator();
            this._itemList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this._tsAddBtn = new System.Windows.Forms.ToolStripButton();
            this._tsEditBtn = new System.Windows.Forms.ToolStripButton();
            this._tsDeleteBtn = new System.Windows.Forms.ToolStripButton();
            this._tsMoveUpBtn = new System.Windows.Forms.ToolStripButton();
            this._tsMoveDownBtn = new System.Windows.Forms.ToolStripButton();
            this._tsSortBtn = new System.Windows.Forms.ToolStripButton();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStrip
            // 
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._tsAddBtn,
            this._tsEditBtn,
            this._tsDeleteBtn,
            this._tsMoveSeparator,
            this._tsMoveUpBtn,
            this._tsMoveDownBtn,
            this._tsSortSeparator,
            this._tsSortBtn});
            this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this._toolStrip.Location = new System.Drawing.Point(0, 0);
            this._toolStrip.Name = "_toolStrip";
            this._toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._toolStrip.Size = new System.Drawing.Size(536, 25);
            this._toolStrip.TabIndex = 23;
            // 
            // _tsMoveSeparator
            // 
            this._tsMoveSeparator.Name = "_tsMoveSeparator";
            this._tsMoveSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // _tsSortSeparator
            // 
            this._tsSortSeparator.Name = "_tsSortSeparator";
            this._tsSortSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // _itemList
            // 
            this._itemList.AllowDrop = true;
            this._itemList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._itemList.FullRowSelect = true;
            this._itemList.GridLines = true;
            this._itemList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this._itemList.HideSelection = false;
            this._itemList.LabelEdit = true;
            this._itemList.Location = new System.Drawing.Point(0, 25);
            this._itemList.Name = "_itemList";
            this._itemList.Size = new System.Drawing.Size(535, 405);
            this._itemList.TabIndex = 22;
            this._itemList.UseCompatibleStateImageBehavior = false;
            this._itemList.View = System.Windows.Forms.View.Details;
            this._itemList.SelectedIndexChanged += new System.EventHandler(this._itemList_SelectedIndexChanged);
            this._itemList.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this._itemList_AfterLabelEdit);
            this._itemList.Layout += new System.Windows.Forms.LayoutEventHandler(this._itemList_Layout);
            this._itemList.DoubleClick += new System.EventHandler(this._itemList_DoubleClick);
            this._itemList.DragDrop += new System.Windows.Forms.DragEventHandler(this._itemList_DragDrop);
            this._itemList.DragEnter += new System.Windows.Forms.DragEventHandler(this._itemList_DragEnter);
            this._itemList.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this._itemList_ItemDrag);
            this._itemList.DragOver += new System.Windows.Forms.DragEventHandler(this._itemList_DragOver);
            // 
            // _tsAddBtn
            // 
            this._tsAddBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._tsAddBtn.Image = global::PelteMex.WinControls.ListEditor.Resource.Add;
            this._tsAddBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsAddBtn.Name = "_tsAddBtn";
            this._tsAddBtn.Size = new System.Drawing.Size(23, 22);
            this._tsAddBtn.ToolTipText = "Add Row";
            this._tsAddBtn.Click += new System.EventHandler(this._tsAddBtn_Click);
            // 
            // _tsEditBtn
            // 
            this._tsEditBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._tsEditBtn.Image = global::PelteMex.WinControls.ListEditor.Resource.PropertiesHS;
            this._tsEditBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsEditBtn.Name = "_tsEditBtn";
            this._tsEditBtn.Size = new System.Drawing.Size(23, 22);
            this._tsEditBtn.Text = "Edit Row";
            this._tsEditBtn.Click += new System.EventHandler(this._tsEditBtn_Click);
            // 
            // _tsDeleteBtn
            // 
            this._tsDeleteBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._tsDeleteBtn.Image = global::PelteMex.WinControls.ListEditor.Resource.Delete_red;
            this._tsDeleteBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsDeleteBtn.Name = "_tsDeleteBtn";
            this._tsDeleteBtn.Size = new System.Drawing.Size(23, 22);
            this._tsDeleteBtn.ToolTipText = "Delete Row";
            this._tsDeleteBtn.Click += new System.EventHandler(this._tsDeleteBtn_Click);
            // 
            // _tsMoveUpBtn
            // 
            this._tsMoveUpBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._tsMoveUpBtn.Image = global::PelteMex.WinControls.ListEditor.Resource.MoveUp;
            this._tsMoveUpBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsMoveUpBtn.Name = "_tsMoveUpBtn";
            this._tsMoveUpBtn.Size = new System.Drawing.Size(23, 22);
            this._tsMoveUpBtn.ToolTipText = "Move Row Up";
            this._tsMoveUpBtn.Click += new System.EventHandler(this._tsMoveUpBtn_Click);
            // 
            // _tsMoveDownBtn
            // 
            this._tsMoveDownBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._tsMoveDownBtn.Image = global::PelteMex.WinControls.ListEditor.Resource.MoveDown;
            this._tsMoveDownBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsMoveDownBtn.Name = "_tsMoveDownBtn";
            this._tsMoveDownBtn.Size = new System.Drawing.Size(23, 22);
            this._tsMoveDownBtn.ToolTipText = "Move Row Down";
            this._tsMoveDownBtn.Click += new System.EventHandler(this._tsMoveDownBtn_Click);
            // 
            // _tsSortBtn
            // 
            this._tsSortBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._tsSortBtn.Image = global::PelteMex.WinControls.ListEditor.Resource.SortHS;
            this._tsSortBtn.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsSortBtn.Name = "_tsSortBtn";
            this._tsSortBtn.Size = new System.Drawing.Size(23, 22);
            this._tsSortBtn.ToolTipText = "Sort Rows";
            this._tsSortBtn.Click += new System.EventHandler(this._tsSortBtn_Click);
            // 
            // ListEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._toolStrip);
            this.Controls.Add(this._itemList);
            this.Name = "ListEditor";
            this.Size = new System.Drawing.Size(536, 431);
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip _toolStrip;
        private System.Windows.Forms.ToolStripButton _tsAddBtn;
        private System.Windows.Forms.ToolStripButton _tsDeleteBtn;
        private System.Windows.Forms.ToolStripSeparator _tsMoveSeparator;
        private System.Windows.Forms.ToolStripButton _tsMoveUpBtn;
        private System.Windows.Forms.ToolStripButton _tsMoveDownBtn;
        private System.Windows.Forms.ToolStripSeparator _tsSortSeparator;
        private System.Windows.Forms.ToolStripButton _tsSortBtn;
        private System.Windows.Forms.ListView _itemList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ToolStripButton _tsEditBtn;
    }
}
