namespace PelteMex.Dialogs
{
    partial class SymbolDataEditor
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._symbolListView = new System.Windows.Forms.ListView();
            this._symbolImageList = new System.Windows.Forms.ImageList(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._exportImageButton = new System.Windows.Forms.Button();
            this._importImageButton = new System.Windows.Forms.Button();
            this._deleteImageButton = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._tagListView = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this._removeTagButton = new System.Windows.Forms.Button();
            this._addTagButton = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this._labelListView = new System.Windows.Forms.ListView();
            this.LabelHeader = new System.Windows.Forms.ColumnHeader();
            this._removeLabelButton = new System.Windows.Forms.Button();
            this._addLabelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this._posComboBox = new System.Windows.Forms.ComboBox();
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this._libraryComboBox = new System.Windows.Forms.ComboBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this._categoryListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this._removeCatButton = new System.Windows.Forms.Button();
            this._addCatButton = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // _symbolListView
            // 
            this._symbolListView.HideSelection = false;
            this._symbolListView.LargeImageList = this._symbolImageList;
            this._symbolListView.Location = new System.Drawing.Point(6, 19);
            this._symbolListView.MultiSelect = false;
            this._symbolListView.Name = "_symbolListView";
            this._symbolListView.Size = new System.Drawing.Size(646, 147);
            this._symbolListView.TabIndex = 0;
            this._symbolListView.UseCompatibleStateImageBehavior = false;
            // 
            // _symbolImageList
            // 
            this._symbolImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this._symbolImageList.ImageSize = new System.Drawing.Size(120, 120);
            this._symbolImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._exportImageButton);
            this.groupBox1.Controls.Add(this._importImageButton);
            this.groupBox1.Controls.Add(this._deleteImageButton);
            this.groupBox1.Controls.Add(this._symbolListView);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(739, 178);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Images";
            // 
            // _exportImageButton
            // 
            this._exportImageButton.Location = new System.Drawing.Point(658, 48);
            this._exportImageButton.Name = "_exportImageButton";
            this._exportImageButton.Size = new System.Drawing.Size(75, 23);
            this._exportImageButton.TabIndex = 2;
            this._exportImageButton.Text = "Export...";
            this._exportImageButton.UseVisualStyleBackColor = true;
            this._exportImageButton.Click += new System.EventHandler(this._exportImageButton_Click);
            // 
            // _importImageButton
            // 
            this._importImageButton.Location = new System.Drawing.Point(658, 19);
            this._importImageButton.Name = "_importImageButton";
            this._importImageButton.Size = new System.Drawing.Size(75, 23);
            this._importImageButton.TabIndex = 1;
            this._importImageButton.Text = "Import...";
            this._importImageButton.UseVisualStyleBackColor = true;
            this._importImageButton.Click += new System.EventHandler(this._importImageButton_Click);
            // 
            // _deleteImageButton
            // 
            this._deleteImageButton.Location = new System.Drawing.Point(658, 77);
            this._deleteImageButton.Name = "_deleteImageButton";
            this._deleteImageButton.Size = new System.Drawing.Size(75, 23);
            this._deleteImageButton.TabIndex = 4;
            this._deleteImageButton.Text = "Delete";
            this._deleteImageButton.UseVisualStyleBackColor = true;
            this._deleteImageButton.Click += new System.EventHandler(this._deleteImageButton_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._tagListView);
            this.groupBox2.Controls.Add(this._removeTagButton);
            this.groupBox2.Controls.Add(this._addTagButton);
            this.groupBox2.Location = new System.Drawing.Point(261, 234);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(242, 200);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Tags";
            // 
            // _tagListView
            // 
            this._tagListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this._tagListView.FullRowSelect = true;
            this._tagListView.HideSelection = false;
            this._tagListView.Location = new System.Drawing.Point(6, 21);
            this._tagListView.Name = "_tagListView";
            this._tagListView.Size = new System.Drawing.Size(161, 171);
            this._tagListView.TabIndex = 0;
            this._tagListView.UseCompatibleStateImageBehavior = false;
            this._tagListView.View = System.Windows.Forms.View.Details;
            this._tagListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._tagList_ColumnClick);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Tag";
            this.columnHeader2.Width = 175;
            // 
            // _removeTagButton
            // 
            this._removeTagButton.Location = new System.Drawing.Point(175, 50);
            this._removeTagButton.Name = "_removeTagButton";
            this._removeTagButton.Size = new System.Drawing.Size(59, 23);
            this._removeTagButton.TabIndex = 2;
            this._removeTagButton.Text = "Remove";
            this._removeTagButton.UseVisualStyleBackColor = true;
            this._removeTagButton.Click += new System.EventHandler(this._removeTagButton_Click);
            // 
            // _addTagButton
            // 
            this._addTagButton.Location = new System.Drawing.Point(175, 21);
            this._addTagButton.Name = "_addTagButton";
            this._addTagButton.Size = new System.Drawing.Size(59, 23);
            this._addTagButton.TabIndex = 1;
            this._addTagButton.Text = "Add...";
            this._addTagButton.UseVisualStyleBackColor = true;
            this._addTagButton.Click += new System.EventHandler(this._addTagButton_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this._labelListView);
            this.groupBox3.Controls.Add(this._removeLabelButton);
            this.groupBox3.Controls.Add(this._addLabelButton);
            this.groupBox3.Location = new System.Drawing.Point(12, 234);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(242, 200);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Labels";
            // 
            // _labelListView
            // 
            this._labelListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.LabelHeader});
            this._labelListView.FullRowSelect = true;
            this._labelListView.HideSelection = false;
            this._labelListView.Location = new System.Drawing.Point(6, 21);
            this._labelListView.Name = "_labelListView";
            this._labelListView.Size = new System.Drawing.Size(161, 171);
            this._labelListView.TabIndex = 0;
            this._labelListView.UseCompatibleStateImageBehavior = false;
            this._labelListView.View = System.Windows.Forms.View.Details;
            this._labelListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._labelList_ColumnClick);
            // 
            // LabelHeader
            // 
            this.LabelHeader.Text = "Label";
            this.LabelHeader.Width = 175;
            // 
            // _removeLabelButton
            // 
            this._removeLabelButton.Location = new System.Drawing.Point(175, 50);
            this._removeLabelButton.Name = "_removeLabelButton";
            this._removeLabelButton.Size = new System.Drawing.Size(59, 23);
            this._removeLabelButton.TabIndex = 2;
            this._removeLabelButton.Text = "Remove";
            this._removeLabelButton.UseVisualStyleBackColor = true;
            this._removeLabelButton.Click += new System.EventHandler(this._removeLabelButton_Click);
            // 
            // _addLabelButton
            // 
            this._addLabelButton.Location = new System.Drawing.Point(175, 21);
            this._addLabelButton.Name = "_addLabelButton";
            this._addLabelButton.Size = new System.Drawing.Size(59, 23);
            this._addLabelButton.TabIndex = 1;
            this._addLabelButton.Text = "Add...";
            this._addLabelButton.UseVisualStyleBackColor = true;
            this._addLabelButton.Click += new System.EventHandler(this._addLabelButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 206);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(78, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Part of Speech";
            // 
            // _posComboBox
            // 
            this._posComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._posComboBox.FormattingEnabled = true;
            this._posComboBox.Location = new System.Drawing.Point(101, 203);
            this._posComboBox.Name = "_posComboBox";
            this._posComboBox.Size = new System.Drawing.Size(153, 21);
            this._posComboBox.Sorted = true;
            this._posComboBox.TabIndex = 1;
            // 
            // _okButton
            // 
            this._okButton.Location = new System.Drawing.Point(596, 445);
            this._okButton.Name = "_okButton";
            this._okButton.Size = new System.Drawing.Size(75, 23);
            this._okButton.TabIndex = 6;
            this._okButton.Text = "OK";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Location = new System.Drawing.Point(677, 445);
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.Size = new System.Drawing.Size(75, 23);
            this._cancelButton.TabIndex = 7;
            this._cancelButton.Text = "Cancel";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(354, 206);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Symbol Library";
            // 
            // _libraryComboBox
            // 
            this._libraryComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._libraryComboBox.FormattingEnabled = true;
            this._libraryComboBox.Location = new System.Drawing.Point(435, 203);
            this._libraryComboBox.Name = "_libraryComboBox";
            this._libraryComboBox.Size = new System.Drawing.Size(229, 21);
            this._libraryComboBox.Sorted = true;
            this._libraryComboBox.TabIndex = 2;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this._categoryListView);
            this.groupBox4.Controls.Add(this._removeCatButton);
            this.groupBox4.Controls.Add(this._addCatButton);
            this.groupBox4.Location = new System.Drawing.Point(509, 234);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(242, 200);
            this.groupBox4.TabIndex = 5;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Categories";
            // 
            // _categoryListView
            // 
            this._categoryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this._categoryListView.FullRowSelect = true;
            this._categoryListView.HideSelection = false;
            this._categoryListView.Location = new System.Drawing.Point(6, 21);
            this._categoryListView.Name = "_categoryListView";
            this._categoryListView.Size = new System.Drawing.Size(161, 171);
            this._categoryListView.TabIndex = 0;
            this._categoryListView.UseCompatibleStateImageBehavior = false;
            this._categoryListView.View = System.Windows.Forms.View.Details;
            this._categoryListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this._catList_ColumnClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Category";
            this.columnHeader1.Width = 175;
            // 
            // _removeCatButton
            // 
            this._removeCatButton.Location = new System.Drawing.Point(175, 48);
            this._removeCatButton.Name = "_removeCatButton";
            this._removeCatButton.Size = new System.Drawing.Size(59, 23);
            this._removeCatButton.TabIndex = 2;
            this._removeCatButton.Text = "Remove";
            this._removeCatButton.UseVisualStyleBackColor = true;
            this._removeCatButton.Click += new System.EventHandler(this._removeCategoryButton_Click);
            // 
            // _addCatButton
            // 
            this._addCatButton.Location = new System.Drawing.Point(175, 19);
            this._addCatButton.Name = "_addCatButton";
            this._addCatButton.Size = new System.Drawing.Size(59, 23);
            this._addCatButton.TabIndex = 1;
            this._addCatButton.Text = "Add...";
            this._addCatButton.UseVisualStyleBackColor = true;
            this._addCatButton.Click += new System.EventHandler(this._addCategoryButton_Click);
            // 
            // SymbolDataEditor
            // 
            this.AcceptButton = this._okButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelButton;
            this.ClientSize = new System.Drawing.Size(760, 474);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this._libraryComboBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._cancelButton);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._posComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SymbolDataEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Symbol Editor";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ListView _symbolListView;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button _exportImageButton;
        private System.Windows.Forms.Button _importImageButton;
        private System.Windows.Forms.Button _deleteImageButton;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button _removeTagButton;
        private System.Windows.Forms.Button _addTagButton;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button _removeLabelButton;
        private System.Windows.Forms.Button _addLabelButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _posComboBox;
        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.ImageList _symbolImageList;
        private System.Windows.Forms.ListView _tagListView;
        private System.Windows.Forms.ListView _labelListView;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader LabelHeader;
        private System.Windows.Forms.ComboBox _libraryComboBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.ListView _categoryListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.Button _removeCatButton;
        private System.Windows.Forms.Button _addCatButton;
    }
}
