namespace PelteMex.Dialogs
{
    partial class ProjectProps
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectProps));
            this._cancelBtn = new System.Windows.Forms.Button();
            this._okBtn = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this._generalTab = new System.Windows.Forms.TabPage();
            this._propertiesGroup = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this._tagsTB = new System.Windows.Forms.TextBox();
            this._projNameTB = new System.Windows.Forms.TextBox();
            this._authorLbl = new System.Windows.Forms.Label();
            this._authorTB = new System.Windows.Forms.TextBox();
            this._descriptionLbl = new System.Windows.Forms.Label();
            this._descriptionTB = new System.Windows.Forms.TextBox();
            this._versionLbl = new System.Windows.Forms.Label();
            this._versionTB = new System.Windows.Forms.TextBox();
            this._projNameLbl = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this._catList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this._editButton = new System.Windows.Forms.Button();
            this._removeButton = new System.Windows.Forms.Button();
            this._addButton = new System.Windows.Forms.Button();
            this._thumbnailLbl = new System.Windows.Forms.Label();
            this._thumbnailBox = new System.Windows.Forms.PictureBox();
            this._undoThumbBtn = new System.Windows.Forms.Button();
            this._changeThumbBtn = new System.Windows.Forms.Button();
            this._defaultThumbBtn = new System.Windows.Forms.Button();
            this._advTab = new System.Windows.Forms.TabPage();
            this._embedSymbols = new System.Windows.Forms.CheckBox();
            this._contentTypeCombo = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this._hasPerfEvents = new System.Windows.Forms.CheckBox();
            this._hasScore = new System.Windows.Forms.CheckBox();
            this._hasCompletion = new System.Windows.Forms.CheckBox();
            this._nonAccessible = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this._helpText = new System.Windows.Forms.TextBox();
            this._pageName = new System.Windows.Forms.TextBox();
            this._pageNameLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this._whenActionList = new System.Windows.Forms.ComboBox();
            this._openActionList = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._fromVerTB = new System.Windows.Forms.TextBox();
            this._fromVerLbl = new System.Windows.Forms.Label();
            this._fromFileTB = new System.Windows.Forms.TextBox();
            this._fromFileLbl = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this._smallThumbs = new System.Windows.Forms.CheckBox();
            this.tabControl1.SuspendLayout();
            this._generalTab.SuspendLayout();
            this._propertiesGroup.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._thumbnailBox)).BeginInit();
            this._advTab.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(661, 464);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 2;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _okBtn
            // 
            this._okBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._okBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._okBtn.Location = new System.Drawing.Point(580, 464);
            this._okBtn.Name = "_okBtn";
            this._okBtn.Size = new System.Drawing.Size(75, 23);
            this._okBtn.TabIndex = 1;
            this._okBtn.Text = "OK";
            this._okBtn.UseVisualStyleBackColor = true;
            this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this._generalTab);
            this.tabControl1.Controls.Add(this._advTab);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(724, 438);
            this.tabControl1.TabIndex = 0;
            // 
            // _generalTab
            // 
            this._generalTab.Controls.Add(this._propertiesGroup);
            this._generalTab.Controls.Add(this.groupBox2);
            this._generalTab.Controls.Add(this._thumbnailLbl);
            this._generalTab.Controls.Add(this._thumbnailBox);
            this._generalTab.Controls.Add(this._undoThumbBtn);
            this._generalTab.Controls.Add(this._changeThumbBtn);
            this._generalTab.Controls.Add(this._defaultThumbBtn);
            this._generalTab.Location = new System.Drawing.Point(4, 22);
            this._generalTab.Name = "_generalTab";
            this._generalTab.Padding = new System.Windows.Forms.Padding(3);
            this._generalTab.Size = new System.Drawing.Size(716, 412);
            this._generalTab.TabIndex = 0;
            this._generalTab.Text = "General";
            this._generalTab.UseVisualStyleBackColor = true;
            // 
            // _propertiesGroup
            // 
            this._propertiesGroup.Controls.Add(this.label1);
            this._propertiesGroup.Controls.Add(this._tagsTB);
            this._propertiesGroup.Controls.Add(this._projNameTB);
            this._propertiesGroup.Controls.Add(this._authorLbl);
            this._propertiesGroup.Controls.Add(this._authorTB);
            this._propertiesGroup.Controls.Add(this._descriptionLbl);
            this._propertiesGroup.Controls.Add(this._descriptionTB);
            this._propertiesGroup.Controls.Add(this._versionLbl);
            this._propertiesGroup.Controls.Add(this._versionTB);
            this._propertiesGroup.Controls.Add(this._projNameLbl);
            this._propertiesGroup.Location = new System.Drawing.Point(6, 6);
            this._propertiesGroup.Name = "_propertiesGroup";
            this._propertiesGroup.Size = new System.Drawing.Size(416, 217);
            this._propertiesGroup.TabIndex = 0;
            this._propertiesGroup.TabStop = false;
            this._propertiesGroup.Text = "Properties";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(51, 165);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(34, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "Tags:";
            // 
            // _tagsTB
            // 
            this._tagsTB.Location = new System.Drawing.Point(91, 158);
            this._tagsTB.Name = "_tagsTB";
            this._tagsTB.Size = new System.Drawing.Size(302, 20);
            this._tagsTB.TabIndex = 3;
            // 
            // _projNameTB
            // 
            this._projNameTB.Location = new System.Drawing.Point(91, 19);
            this._projNameTB.Name = "_projNameTB";
            this._projNameTB.Size = new System.Drawing.Size(302, 20);
            this._projNameTB.TabIndex = 0;
            // 
            // _authorLbl
            // 
            this._authorLbl.AutoSize = true;
            this._authorLbl.Location = new System.Drawing.Point(44, 48);
            this._authorLbl.Name = "_authorLbl";
            this._authorLbl.Size = new System.Drawing.Size(41, 13);
            this._authorLbl.TabIndex = 7;
            this._authorLbl.Text = "Author:";
            // 
            // _authorTB
            // 
            this._authorTB.Location = new System.Drawing.Point(91, 45);
            this._authorTB.Name = "_authorTB";
            this._authorTB.Size = new System.Drawing.Size(302, 20);
            this._authorTB.TabIndex = 1;
            // 
            // _descriptionLbl
            // 
            this._descriptionLbl.AutoSize = true;
            this._descriptionLbl.Location = new System.Drawing.Point(22, 74);
            this._descriptionLbl.Name = "_descriptionLbl";
            this._descriptionLbl.Size = new System.Drawing.Size(63, 13);
            this._descriptionLbl.TabIndex = 8;
            this._descriptionLbl.Text = "Description:\r";
            // 
            // _descriptionTB
            // 
            this._descriptionTB.Location = new System.Drawing.Point(91, 71);
            this._descriptionTB.Multiline = true;
            this._descriptionTB.Name = "_descriptionTB";
            this._descriptionTB.Size = new System.Drawing.Size(302, 81);
            this._descriptionTB.TabIndex = 2;
            // 
            // _versionLbl
            // 
            this._versionLbl.AutoSize = true;
            this._versionLbl.Location = new System.Drawing.Point(40, 191);
            this._versionLbl.Name = "_versionLbl";
            this._versionLbl.Size = new System.Drawing.Size(45, 13);
            this._versionLbl.TabIndex = 9;
            this._versionLbl.Text = "Version:";
            // 
            // _versionTB
            // 
            this._versionTB.Location = new System.Drawing.Point(91, 184);
            this._versionTB.Name = "_versionTB";
            this._versionTB.Size = new System.Drawing.Size(128, 20);
            this._versionTB.TabIndex = 4;
            // 
            // _projNameLbl
            // 
            this._projNameLbl.AutoSize = true;
            this._projNameLbl.Location = new System.Drawing.Point(47, 22);
            this._projNameLbl.Name = "_projNameLbl";
            this._projNameLbl.Size = new System.Drawing.Size(38, 13);
            this._projNameLbl.TabIndex = 6;
            this._projNameLbl.Text = "Name:";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this._catList);
            this.groupBox2.Controls.Add(this._editButton);
            this.groupBox2.Controls.Add(this._removeButton);
            this.groupBox2.Controls.Add(this._addButton);
            this.groupBox2.Location = new System.Drawing.Point(6, 229);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(416, 167);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Templates";
            // 
            // _catList
            // 
            this._catList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this._catList.Location = new System.Drawing.Point(11, 26);
            this._catList.Name = "_catList";
            this._catList.Size = new System.Drawing.Size(357, 126);
            this._catList.TabIndex = 0;
            this._catList.UseCompatibleStateImageBehavior = false;
            this._catList.View = System.Windows.Forms.View.Details;
            this._catList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.catList_ItemSelectionChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Category";
            this.columnHeader1.Width = 121;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Sub Category";
            this.columnHeader2.Width = 227;
            // 
            // _editButton
            // 
            this._editButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._editButton.Image = ((System.Drawing.Image)(resources.GetObject("_editButton.Image")));
            this._editButton.Location = new System.Drawing.Point(374, 77);
            this._editButton.Name = "_editButton";
            this._editButton.Size = new System.Drawing.Size(35, 25);
            this._editButton.TabIndex = 2;
            this._editButton.UseVisualStyleBackColor = true;
            this._editButton.Click += new System.EventHandler(this._editButton_Click);
            // 
            // _removeButton
            // 
            this._removeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._removeButton.Image = ((System.Drawing.Image)(resources.GetObject("_removeButton.Image")));
            this._removeButton.Location = new System.Drawing.Point(374, 102);
            this._removeButton.Name = "_removeButton";
            this._removeButton.Size = new System.Drawing.Size(35, 25);
            this._removeButton.TabIndex = 3;
            this._removeButton.UseVisualStyleBackColor = true;
            this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
            // 
            // _addButton
            // 
            this._addButton.Image = ((System.Drawing.Image)(resources.GetObject("_addButton.Image")));
            this._addButton.Location = new System.Drawing.Point(374, 52);
            this._addButton.Name = "_addButton";
            this._addButton.Size = new System.Drawing.Size(35, 25);
            this._addButton.TabIndex = 1;
            this._addButton.UseVisualStyleBackColor = true;
            this._addButton.Click += new System.EventHandler(this._addButton_Click);
            // 
            // _thumbnailLbl
            // 
            this._thumbnailLbl.AutoSize = true;
            this._thumbnailLbl.Location = new System.Drawing.Point(429, 6);
            this._thumbnailLbl.Name = "_thumbnailLbl";
            this._thumbnailLbl.Size = new System.Drawing.Size(56, 13);
            this._thumbnailLbl.TabIndex = 25;
            this._thumbnailLbl.Text = "Thumbnail";
            // 
            // _thumbnailBox
            // 
            this._thumbnailBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._thumbnailBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._thumbnailBox.Location = new System.Drawing.Point(432, 21);
            this._thumbnailBox.Name = "_thumbnailBox";
            this._thumbnailBox.Size = new System.Drawing.Size(268, 202);
            this._thumbnailBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this._thumbnailBox.TabIndex = 26;
            this._thumbnailBox.TabStop = false;
            // 
            // _undoThumbBtn
            // 
            this._undoThumbBtn.Location = new System.Drawing.Point(464, 229);
            this._undoThumbBtn.Name = "_undoThumbBtn";
            this._undoThumbBtn.Size = new System.Drawing.Size(75, 23);
            this._undoThumbBtn.TabIndex = 1;
            this._undoThumbBtn.Text = "Undo";
            this._undoThumbBtn.UseVisualStyleBackColor = true;
            this._undoThumbBtn.Click += new System.EventHandler(this._undoThumbBtn_Click);
            // 
            // _changeThumbBtn
            // 
            this._changeThumbBtn.Location = new System.Drawing.Point(626, 229);
            this._changeThumbBtn.Name = "_changeThumbBtn";
            this._changeThumbBtn.Size = new System.Drawing.Size(75, 23);
            this._changeThumbBtn.TabIndex = 3;
            this._changeThumbBtn.Text = "Change...";
            this._changeThumbBtn.UseVisualStyleBackColor = true;
            this._changeThumbBtn.Click += new System.EventHandler(this._changeThumbBtn_Click);
            // 
            // _defaultThumbBtn
            // 
            this._defaultThumbBtn.Location = new System.Drawing.Point(545, 229);
            this._defaultThumbBtn.Name = "_defaultThumbBtn";
            this._defaultThumbBtn.Size = new System.Drawing.Size(75, 23);
            this._defaultThumbBtn.TabIndex = 2;
            this._defaultThumbBtn.Text = "Default";
            this._defaultThumbBtn.UseVisualStyleBackColor = true;
            this._defaultThumbBtn.Click += new System.EventHandler(this._defaultThumbBtn_Click);
            // 
            // _advTab
            // 
            this._advTab.Controls.Add(this._smallThumbs);
            this._advTab.Controls.Add(this._embedSymbols);
            this._advTab.Controls.Add(this._contentTypeCombo);
            this._advTab.Controls.Add(this.label2);
            this._advTab.Controls.Add(this._hasPerfEvents);
            this._advTab.Controls.Add(this._hasScore);
            this._advTab.Controls.Add(this._hasCompletion);
            this._advTab.Controls.Add(this._nonAccessible);
            this._advTab.Controls.Add(this.label7);
            this._advTab.Controls.Add(this._helpText);
            this._advTab.Controls.Add(this._pageName);
            this._advTab.Controls.Add(this._pageNameLabel);
            this._advTab.Controls.Add(this.label5);
            this._advTab.Controls.Add(this.label6);
            this._advTab.Controls.Add(this._whenActionList);
            this._advTab.Controls.Add(this._openActionList);
            this._advTab.Controls.Add(this.groupBox1);
            this._advTab.Location = new System.Drawing.Point(4, 22);
            this._advTab.Name = "_advTab";
            this._advTab.Padding = new System.Windows.Forms.Padding(3);
            this._advTab.Size = new System.Drawing.Size(716, 412);
            this._advTab.TabIndex = 1;
            this._advTab.Text = "Advanced";
            this._advTab.UseVisualStyleBackColor = true;
            // 
            // _embedSymbols
            // 
            this._embedSymbols.AutoSize = true;
            this._embedSymbols.Checked = true;
            this._embedSymbols.CheckState = System.Windows.Forms.CheckState.Checked;
            this._embedSymbols.Location = new System.Drawing.Point(495, 130);
            this._embedSymbols.Name = "_embedSymbols";
            this._embedSymbols.Size = new System.Drawing.Size(101, 17);
            this._embedSymbols.TabIndex = 37;
            this._embedSymbols.Text = "Embed Symbols";
            this._embedSymbols.UseVisualStyleBackColor = true;
            // 
            // _contentTypeCombo
            // 
            this._contentTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._contentTypeCombo.FormattingEnabled = true;
            this._contentTypeCombo.Location = new System.Drawing.Point(82, 130);
            this._contentTypeCombo.Name = "_contentTypeCombo";
            this._contentTypeCombo.Size = new System.Drawing.Size(144, 21);
            this._contentTypeCombo.TabIndex = 36;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 134);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 35;
            this.label2.Text = "Content Type:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _hasPerfEvents
            // 
            this._hasPerfEvents.AutoSize = true;
            this._hasPerfEvents.Location = new System.Drawing.Point(375, 130);
            this._hasPerfEvents.Name = "_hasPerfEvents";
            this._hasPerfEvents.Size = new System.Drawing.Size(103, 17);
            this._hasPerfEvents.TabIndex = 34;
            this._hasPerfEvents.Text = "Has Perf Events";
            this._hasPerfEvents.UseVisualStyleBackColor = true;
            // 
            // _hasScore
            // 
            this._hasScore.AutoSize = true;
            this._hasScore.Location = new System.Drawing.Point(265, 150);
            this._hasScore.Name = "_hasScore";
            this._hasScore.Size = new System.Drawing.Size(76, 17);
            this._hasScore.TabIndex = 34;
            this._hasScore.Text = "Has Score";
            this._hasScore.UseVisualStyleBackColor = true;
            // 
            // _hasCompletion
            // 
            this._hasCompletion.AutoSize = true;
            this._hasCompletion.Location = new System.Drawing.Point(265, 130);
            this._hasCompletion.Name = "_hasCompletion";
            this._hasCompletion.Size = new System.Drawing.Size(100, 17);
            this._hasCompletion.TabIndex = 34;
            this._hasCompletion.Text = "Has Completion";
            this._hasCompletion.UseVisualStyleBackColor = true;
            // 
            // _nonAccessible
            // 
            this._nonAccessible.AutoSize = true;
            this._nonAccessible.Location = new System.Drawing.Point(375, 150);
            this._nonAccessible.Name = "_nonAccessible";
            this._nonAccessible.Size = new System.Drawing.Size(97, 17);
            this._nonAccessible.TabIndex = 34;
            this._nonAccessible.Text = "Not Accessible";
            this._nonAccessible.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 170);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(53, 13);
            this.label7.TabIndex = 33;
            this.label7.Text = "Help Text";
            // 
            // _helpText
            // 
            this._helpText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._helpText.Location = new System.Drawing.Point(9, 186);
            this._helpText.Multiline = true;
            this._helpText.Name = "_helpText";
            this._helpText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this._helpText.Size = new System.Drawing.Size(700, 220);
            this._helpText.TabIndex = 5;
            // 
            // _pageName
            // 
            this._pageName.Location = new System.Drawing.Point(476, 87);
            this._pageName.Name = "_pageName";
            this._pageName.Size = new System.Drawing.Size(230, 20);
            this._pageName.TabIndex = 4;
            // 
            // _pageNameLabel
            // 
            this._pageNameLabel.Location = new System.Drawing.Point(436, 87);
            this._pageNameLabel.Name = "_pageNameLabel";
            this._pageNameLabel.Size = new System.Drawing.Size(40, 20);
            this._pageNameLabel.TabIndex = 30;
            this._pageNameLabel.Text = "Page:";
            this._pageNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(31, 87);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(45, 20);
            this.label5.TabIndex = 29;
            this.label5.Text = "When:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(231, 87);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(30, 20);
            this.label6.TabIndex = 31;
            this.label6.Text = "Do:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _whenActionList
            // 
            this._whenActionList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._whenActionList.FormattingEnabled = true;
            this._whenActionList.Location = new System.Drawing.Point(82, 87);
            this._whenActionList.Name = "_whenActionList";
            this._whenActionList.Size = new System.Drawing.Size(144, 21);
            this._whenActionList.TabIndex = 2;
            // 
            // _openActionList
            // 
            this._openActionList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._openActionList.FormattingEnabled = true;
            this._openActionList.Location = new System.Drawing.Point(266, 87);
            this._openActionList.Name = "_openActionList";
            this._openActionList.Size = new System.Drawing.Size(160, 21);
            this._openActionList.TabIndex = 3;
            this._openActionList.SelectedIndexChanged += new System.EventHandler(this._openActionList_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this._fromVerTB);
            this.groupBox1.Controls.Add(this._fromVerLbl);
            this.groupBox1.Controls.Add(this._fromFileTB);
            this.groupBox1.Controls.Add(this._fromFileLbl);
            this.groupBox1.Location = new System.Drawing.Point(6, 15);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(701, 60);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Created From";
            // 
            // _fromVerTB
            // 
            this._fromVerTB.Location = new System.Drawing.Point(391, 27);
            this._fromVerTB.Name = "_fromVerTB";
            this._fromVerTB.ReadOnly = true;
            this._fromVerTB.Size = new System.Drawing.Size(125, 20);
            this._fromVerTB.TabIndex = 3;
            // 
            // _fromVerLbl
            // 
            this._fromVerLbl.AutoSize = true;
            this._fromVerLbl.Location = new System.Drawing.Point(340, 30);
            this._fromVerLbl.Name = "_fromVerLbl";
            this._fromVerLbl.Size = new System.Drawing.Size(45, 13);
            this._fromVerLbl.TabIndex = 2;
            this._fromVerLbl.Text = "Version:";
            // 
            // _fromFileTB
            // 
            this._fromFileTB.Location = new System.Drawing.Point(66, 27);
            this._fromFileTB.Name = "_fromFileTB";
            this._fromFileTB.ReadOnly = true;
            this._fromFileTB.Size = new System.Drawing.Size(254, 20);
            this._fromFileTB.TabIndex = 0;
            // 
            // _fromFileLbl
            // 
            this._fromFileLbl.AutoSize = true;
            this._fromFileLbl.Location = new System.Drawing.Point(6, 30);
            this._fromFileLbl.Name = "_fromFileLbl";
            this._fromFileLbl.Size = new System.Drawing.Size(54, 13);
            this._fromFileLbl.TabIndex = 0;
            this._fromFileLbl.Text = "Template:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 23);
            this.label3.TabIndex = 0;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(100, 20);
            this.textBox1.TabIndex = 0;
            // 
            // _smallThumbs
            // 
            this._smallThumbs.AutoSize = true;
            this._smallThumbs.Location = new System.Drawing.Point(495, 153);
            this._smallThumbs.Name = "_smallThumbs";
            this._smallThumbs.Size = new System.Drawing.Size(136, 17);
            this._smallThumbs.TabIndex = 38;
            this._smallThumbs.Text = "Small Page Thumbnails";
            this._smallThumbs.UseVisualStyleBackColor = true;
            // 
            // ProjectProps
            // 
            this.AcceptButton = this._okBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(744, 493);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this._okBtn);
            this.Controls.Add(this._cancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProjectProps";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Properties";
            this.tabControl1.ResumeLayout(false);
            this._generalTab.ResumeLayout(false);
            this._generalTab.PerformLayout();
            this._propertiesGroup.ResumeLayout(false);
            this._propertiesGroup.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._thumbnailBox)).EndInit();
            this._advTab.ResumeLayout(false);
            this._advTab.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button _cancelBtn;
        private System.Windows.Forms.Button _okBtn;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage _generalTab;
        private System.Windows.Forms.GroupBox _propertiesGroup;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox _tagsTB;
        private System.Windows.Forms.TextBox _projNameTB;
        private System.Windows.Forms.Label _authorLbl;
        private System.Windows.Forms.TextBox _authorTB;
        private System.Windows.Forms.Label _descriptionLbl;
        private System.Windows.Forms.TextBox _descriptionTB;
        private System.Windows.Forms.Label _versionLbl;
        private System.Windows.Forms.TextBox _versionTB;
        private System.Windows.Forms.Label _projNameLbl;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ListView _catList;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button _editButton;
        private System.Windows.Forms.Button _removeButton;
        private System.Windows.Forms.Button _addButton;
        private System.Windows.Forms.Label _thumbnailLbl;
        private System.Windows.Forms.PictureBox _thumbnailBox;
        private System.Windows.Forms.Button _undoThumbBtn;
        private System.Windows.Forms.Button _changeThumbBtn;
        private System.Windows.Forms.Button _defaultThumbBtn;
        private System.Windows.Forms.TabPage _advTab;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox _pageName;
        private System.Windows.Forms.Label _pageNameLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox _whenActionList;
        private System.Windows.Forms.ComboBox _openActionList;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox _helpText;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.TextBox _fromVerTB;
        private System.Windows.Forms.Label _fromVerLbl;
        private System.Windows.Forms.TextBox _fromFileTB;
        private System.Windows.Forms.Label _fromFileLbl;
        private System.Windows.Forms.ComboBox _contentTypeCombo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox _nonAccessible;
        private System.Windows.Forms.CheckBox _hasPerfEvents;
        private System.Windows.Forms.CheckBox _hasScore;
        private System.Windows.Forms.CheckBox _hasCompletion;
        private System.Windows.Forms.CheckBox _embedSymbols;
        private System.Windows.Forms.CheckBox _smallThumbs;
    }
}
