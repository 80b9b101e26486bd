namespace PelteMex.Dialogs
{
	partial class NewProject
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewProject));
			this._viewList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.cancelButton = new System.Windows.Forms.Button();
			this.createButton = new System.Windows.Forms.Button();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.blankImageList = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this._accessLbl = new System.Windows.Forms.Label();
			this._sampleLbl = new System.Windows.Forms.Label();
			this._asTemplateBtn = new System.Windows.Forms.RadioButton();
			this._asProjectBtn = new System.Windows.Forms.RadioButton();
			this._createAsLbl = new System.Windows.Forms.Label();
			this._previewBox = new System.Windows.Forms.Panel();
			this._tagsLbl = new System.Windows.Forms.Label();
			this._tagsTitle = new System.Windows.Forms.Label();
			this._descLbl = new System.Windows.Forms.Label();
			this._descTitle = new System.Windows.Forms.Label();
			this._authorLbl = new System.Windows.Forms.Label();
			this._authorTitle = new System.Windows.Forms.Label();
			this._templateNameLbl = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this._headerBtn = new System.Windows.Forms.Button();
			this._locationTB = new System.Windows.Forms.TextBox();
			this._fileNameLbl = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// _viewList
			// 
			this._viewList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)));
			this._viewList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeader1});
			this._viewList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._viewList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._viewList.HideSelection = false;
			this._viewList.Location = new System.Drawing.Point(12, 42);
			this._viewList.MultiSelect = false;
			this._viewList.Name = "_viewList";
			this._viewList.Size = new System.Drawing.Size(228, 492);
			this._viewList.TabIndex = 0;
			this._viewList.UseCompatibleStateImageBehavior = false;
			this._viewList.View = System.Windows.Forms.View.Details;
			this._viewList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.createList_ItemSelectionChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 300;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(871, 625);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 6;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// createButton
			// 
			this.createButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.createButton.Location = new System.Drawing.Point(743, 625);
			this.createButton.Name = "createButton";
			this.createButton.Size = new System.Drawing.Size(122, 25);
			this.createButton.TabIndex = 4;
			this.createButton.Text = "Create";
			this.createButton.UseVisualStyleBackColor = true;
			this.createButton.Click += new System.EventHandler(this.createButton_Click);
			// 
			// contentPanel
			// 
			this.contentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.contentPanel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.contentPanel.Location = new System.Drawing.Point(246, 42);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(461, 492);
			this.contentPanel.TabIndex = 1;
			// 
			// blankImageList
			// 
			this.blankImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("blankImageList.ImageStream")));
			this.blankImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.blankImageList.Images.SetKeyName(0, "Document.png");
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.SystemColors.Window;
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this._accessLbl);
			this.panel1.Controls.Add(this._sampleLbl);
			this.panel1.Controls.Add(this._asTemplateBtn);
			this.panel1.Controls.Add(this._asProjectBtn);
			this.panel1.Controls.Add(this._createAsLbl);
			this.panel1.Controls.Add(this._previewBox);
			this.panel1.Controls.Add(this._tagsLbl);
			this.panel1.Controls.Add(this._tagsTitle);
			this.panel1.Controls.Add(this._descLbl);
			this.panel1.Controls.Add(this._descTitle);
			this.panel1.Controls.Add(this._authorLbl);
			this.panel1.Controls.Add(this._authorTitle);
			this.panel1.Controls.Add(this._templateNameLbl);
			this.panel1.Location = new System.Drawing.Point(713, 5);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(233, 529);
			this.panel1.TabIndex = 2;
			// 
			// _accessLbl
			// 
			this._accessLbl.ForeColor = System.Drawing.Color.Red;
			this._accessLbl.Location = new System.Drawing.Point(9, 470);
			this._accessLbl.Name = "_accessLbl";
			this._accessLbl.Size = new System.Drawing.Size(213, 32);
			this._accessLbl.TabIndex = 26;
			this._accessLbl.Text = "This template is only accessible using a mouse or touchscreen";
			this._accessLbl.Visible = false;
			// 
			// _sampleLbl
			// 
			this._sampleLbl.AutoSize = true;
			this._sampleLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._sampleLbl.ForeColor = System.Drawing.Color.ForestGreen;
			this._sampleLbl.Location = new System.Drawing.Point(40, 244);
			this._sampleLbl.Name = "_sampleLbl";
			this._sampleLbl.Size = new System.Drawing.Size(148, 20);
			this._sampleLbl.TabIndex = 12;
			this._sampleLbl.Text = "Template Sample";
			// 
			// _asTemplateBtn
			// 
			this._asTemplateBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._asTemplateBtn.AutoSize = true;
			this._asTemplateBtn.Location = new System.Drawing.Point(135, 505);
			this._asTemplateBtn.Name = "_asTemplateBtn";
			this._asTemplateBtn.Size = new System.Drawing.Size(69, 17);
			this._asTemplateBtn.TabIndex = 1;
			this._asTemplateBtn.Text = "Template";
			this._asTemplateBtn.UseVisualStyleBackColor = true;
			this._asTemplateBtn.CheckedChanged += new System.EventHandler(this._asTemplateBtn_CheckedChanged);
			// 
			// _asProjectBtn
			// 
			this._asProjectBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._asProjectBtn.AutoSize = true;
			this._asProjectBtn.Checked = true;
			this._asProjectBtn.Location = new System.Drawing.Point(70, 505);
			this._asProjectBtn.Name = "_asProjectBtn";
			this._asProjectBtn.Size = new System.Drawing.Size(58, 17);
			this._asProjectBtn.TabIndex = 0;
			this._asProjectBtn.TabStop = true;
			this._asProjectBtn.Text = "Project";
			this._asProjectBtn.UseVisualStyleBackColor = true;
			this._asProjectBtn.CheckedChanged += new System.EventHandler(this._asProjectBtn_CheckedChanged);
			// 
			// _createAsLbl
			// 
			this._createAsLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._createAsLbl.AutoSize = true;
			this._createAsLbl.Location = new System.Drawing.Point(10, 505);
			this._createAsLbl.Name = "_createAsLbl";
			this._createAsLbl.Size = new System.Drawing.Size(55, 13);
			this._createAsLbl.TabIndex = 11;
			this._createAsLbl.Text = "Create as:";
			// 
			// _previewBox
			// 
			this._previewBox.Location = new System.Drawing.Point(10, 268);
			this._previewBox.Name = "_previewBox";
			this._previewBox.Size = new System.Drawing.Size(210, 200);
			this._previewBox.TabIndex = 10;
			this._previewBox.Paint += new System.Windows.Forms.PaintEventHandler(this._previewBox_Paint);
			// 
			// _tagsLbl
			// 
			this._tagsLbl.ForeColor = System.Drawing.Color.Navy;
			this._tagsLbl.Location = new System.Drawing.Point(73, 195);
			this._tagsLbl.Name = "_tagsLbl";
			this._tagsLbl.Size = new System.Drawing.Size(117, 53);
			this._tagsLbl.TabIndex = 9;
			this._tagsLbl.Text = "This is the description of the template.";
			// 
			// _tagsTitle
			// 
			this._tagsTitle.AutoSize = true;
			this._tagsTitle.ForeColor = System.Drawing.SystemColors.GrayText;
			this._tagsTitle.Location = new System.Drawing.Point(26, 195);
			this._tagsTitle.Name = "_tagsTitle";
			this._tagsTitle.Size = new System.Drawing.Size(34, 13);
			this._tagsTitle.TabIndex = 5;
			this._tagsTitle.Text = "Tags:";
			// 
			// _descLbl
			// 
			this._descLbl.AutoEllipsis = true;
			this._descLbl.ForeColor = System.Drawing.Color.Navy;
			this._descLbl.Location = new System.Drawing.Point(73, 107);
			this._descLbl.Name = "_descLbl";
			this._descLbl.Size = new System.Drawing.Size(155, 89);
			this._descLbl.TabIndex = 4;
			this._descLbl.Text = "This is the description of the template.";
			this._descLbl.TextChanged += new System.EventHandler(this._descLbl_TextChanged);
			// 
			// _descTitle
			// 
			this._descTitle.AutoSize = true;
			this._descTitle.ForeColor = System.Drawing.SystemColors.GrayText;
			this._descTitle.Location = new System.Drawing.Point(4, 107);
			this._descTitle.Name = "_descTitle";
			this._descTitle.Size = new System.Drawing.Size(63, 13);
			this._descTitle.TabIndex = 3;
			this._descTitle.Text = "Description:";
			// 
			// _authorLbl
			// 
			this._authorLbl.AutoSize = true;
			this._authorLbl.ForeColor = System.Drawing.Color.Navy;
			this._authorLbl.Location = new System.Drawing.Point(73, 85);
			this._authorLbl.Name = "_authorLbl";
			this._authorLbl.Size = new System.Drawing.Size(117, 13);
			this._authorLbl.TabIndex = 2;
			this._authorLbl.Text = "PelteMex Technologies";
			// 
			// _authorTitle
			// 
			this._authorTitle.AutoSize = true;
			this._authorTitle.ForeColor = System.Drawing.SystemColors.GrayText;
			this._authorTitle.Location = new System.Drawing.Point(26, 85);
			this._authorTitle.Name = "_authorTitle";
			this._authorTitle.Size = new System.Drawing.Size(41, 13);
			this._authorTitle.TabIndex = 1;
			this._authorTitle.Text = "Author:";
			// 
			// _templateNameLbl
			// 
			this._templateNameLbl.AutoEllipsis = true;
			this._templateNameLbl.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._templateNameLbl.ForeColor = System.Drawing.Color.Navy;
			this._templateNameLbl.Location = new System.Drawing.Point(3, 1);
			this._templateNameLbl.Name = "_templateNameLbl";
			this._templateNameLbl.Size = new System.Drawing.Size(225, 80);
			this._templateNameLbl.TabIndex = 0;
			this._templateNameLbl.Text = "Template Name";
			this._templateNameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.button1.Enabled = false;
			this.button1.FlatAppearance.BorderColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.button1.ForeColor = System.Drawing.Color.Navy;
			this.button1.Location = new System.Drawing.Point(12, 5);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(228, 35);
			this.button1.TabIndex = 0;
			this.button1.Text = "Templates";
			this.button1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.button1.UseVisualStyleBackColor = false;
			// 
			// _headerBtn
			// 
			this._headerBtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this._headerBtn.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this._headerBtn.Enabled = false;
			this._headerBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this._headerBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._headerBtn.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._headerBtn.ForeColor = System.Drawing.Color.Navy;
			this._headerBtn.Location = new System.Drawing.Point(246, 5);
			this._headerBtn.Name = "_headerBtn";
			this._headerBtn.Size = new System.Drawing.Size(461, 35);
			this._headerBtn.TabIndex = 19;
			this._headerBtn.Text = "Blank and Recent";
			this._headerBtn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this._headerBtn.UseVisualStyleBackColor = false;
			// 
			// _locationTB
			// 
			this._locationTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this._locationTB.Location = new System.Drawing.Point(260, 568);
			this._locationTB.Name = "_locationTB";
			this._locationTB.Size = new System.Drawing.Size(686, 20);
			this._locationTB.TabIndex = 2;
			this._locationTB.TextChanged += new System.EventHandler(this._locationTB_TextChanged);
			this._locationTB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._locationTB_KeyPress);
			// 
			// _fileNameLbl
			// 
			this._fileNameLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._fileNameLbl.AutoSize = true;
			this._fileNameLbl.Location = new System.Drawing.Point(216, 571);
			this._fileNameLbl.Name = "_fileNameLbl";
			this._fileNameLbl.Size = new System.Drawing.Size(38, 13);
			this._fileNameLbl.TabIndex = 24;
			this._fileNameLbl.Text = "Name:";
			// 
			// label5
			// 
			this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label5.Location = new System.Drawing.Point(8, 612);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(938, 2);
			this.label5.TabIndex = 25;
			// 
			// _toolTip
			// 
			this._toolTip.AutoPopDelay = 50000;
			this._toolTip.InitialDelay = 500;
			this._toolTip.ReshowDelay = 10;
			this._toolTip.ShowAlways = true;
			// 
			// NewProject
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(958, 664);
			this.Controls.Add(this.label5);
			this.Controls.Add(this._fileNameLbl);
			this.Controls.Add(this._locationTB);
			this.Controls.Add(this._headerBtn);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this._viewList);
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.createButton);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(600, 400);
			this.Name = "NewProject";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New Project";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ListView _viewList;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button createButton;
		private System.Windows.Forms.Panel contentPanel;
		private System.Windows.Forms.ImageList blankImageList;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button _headerBtn;
		private System.Windows.Forms.Label _templateNameLbl;
		private System.Windows.Forms.Label _tagsTitle;
		private System.Windows.Forms.Label _descLbl;
		private System.Windows.Forms.Label _descTitle;
		private System.Windows.Forms.Label _authorLbl;
		private System.Windows.Forms.Label _authorTitle;
		private System.Windows.Forms.TextBox _locationTB;
		private System.Windows.Forms.Label _fileNameLbl;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label _tagsLbl;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Panel _previewBox;
		private System.Windows.Forms.Label _createAsLbl;
		private System.Windows.Forms.RadioButton _asTemplateBtn;
		private System.Windows.Forms.RadioButton _asProjectBtn;
		private System.Windows.Forms.ToolTip _toolTip;
		private System.Windows.Forms.Label _sampleLbl;
		private System.Windows.Forms.Label _accessLbl;
	}
}
