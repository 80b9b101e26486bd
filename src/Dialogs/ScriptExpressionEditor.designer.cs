namespace PelteMex.Dialogs
{
	partial class ScriptExpressionEditor
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._okButton = new System.Windows.Forms.Button();
			this._cancelButton = new System.Windows.Forms.Button();
			this._helpButton = new System.Windows.Forms.Button();
			this._tabControl = new System.Windows.Forms.TabControl();
			this._functionTabPage = new System.Windows.Forms.TabPage();
			this._functionTabSplitter = new System.Windows.Forms.SplitContainer();
			this._functionCategoryList = new System.Windows.Forms.ListBox();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this._functionList = new System.Windows.Forms.ListBox();
			this.richTextBoxActionInfo = new PelteMex.Dialogs.FullRichtextBox();
			this._operatorTabPage = new System.Windows.Forms.TabPage();
			this._operatorList = new System.Windows.Forms.ListView();
			this._functionButton = new System.Windows.Forms.CheckBox();
			this._textBox = new PelteMex.Dialogs.CodeTextBox();
			this._tabControl.SuspendLayout();
			this._functionTabPage.SuspendLayout();
			this._functionTabSplitter.Panel1.SuspendLayout();
			this._functionTabSplitter.Panel2.SuspendLayout();
			this._functionTabSplitter.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this._operatorTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// _okButton
			// 
			this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._okButton.Image = global::PelteMex.DesignerCore.Properties.Resources.ok16;
			this._okButton.Location = new System.Drawing.Point(400, 25);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(25, 25);
			this._okButton.TabIndex = 1;
			this._okButton.TabStop = false;
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// _cancelButton
			// 
			this._cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._cancelButton.Image = global::PelteMex.DesignerCore.Properties.Resources.Cancel16;
			this._cancelButton.Location = new System.Drawing.Point(425, 25);
			this._cancelButton.Name = "_cancelButton";
			this._cancelButton.Size = new System.Drawing.Size(25, 25);
			this._cancelButton.TabIndex = 2;
			this._cancelButton.TabStop = false;
			this._cancelButton.UseVisualStyleBackColor = true;
			this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
			// 
			// _helpButton
			// 
			this._helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._helpButton.Image = global::PelteMex.CoreDialogs.Resources.Help16;
			this._helpButton.Location = new System.Drawing.Point(475, 25);
			this._helpButton.Name = "_helpButton";
			this._helpButton.Size = new System.Drawing.Size(25, 25);
			this._helpButton.TabIndex = 4;
			this._helpButton.TabStop = false;
			this._helpButton.UseVisualStyleBackColor = true;
			this._helpButton.Click += new System.EventHandler(this._helpButton_Click);
			// 
			// _tabControl
			// 
			this._tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._tabControl.Controls.Add(this._functionTabPage);
			this._tabControl.Controls.Add(this._operatorTabPage);
			this._tabControl.Location = new System.Drawing.Point(5, 55);
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			this._tabControl.Size = new System.Drawing.Size(490, 255);
			this._tabControl.TabIndex = 5;
			this._tabControl.TabStop = false;
			this._tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this._tabControl_Selected);
			// 
			// _functionTabPage
			// 
			this._functionTabPage.Controls.Add(this._functionTabSplitter);
			this._functionTabPage.Location = new System.Drawing.Point(4, 22);
			this._functionTabPage.Name = "_functionTabPage";
			this._functionTabPage.Padding = new System.Windows.Forms.Padding(3);
			this._functionTabPage.Size = new System.Drawing.Size(482, 229);
			this._functionTabPage.TabIndex = 0;
			this._functionTabPage.Text = "Functions";
			this._functionTabPage.UseVisualStyleBackColor = true;
			// 
			// _functionTabSplitter
			// 
			this._functionTabSplitter.Dock = System.Windows.Forms.DockStyle.Fill;
			this._functionTabSplitter.Location = new System.Drawing.Point(3, 3);
			this._functionTabSplitter.Name = "_functionTabSplitter";
			// 
			// _functionTabSplitter.Panel1
			// 
			this._functionTabSplitter.Panel1.Controls.Add(this._functionCategoryList);
			// 
			// _functionTabSplitter.Panel2
			// 
			this._functionTabSplitter.Panel2.Controls.Add(this.splitContainer1);
			this._functionTabSplitter.Size = new System.Drawing.Size(476, 223);
			this._functionTabSplitter.SplitterDistance = 143;
			this._functionTabSplitter.TabIndex = 0;
			// 
			// _functionCategoryList
			// 
			this._functionCategoryList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._functionCategoryList.FormattingEnabled = true;
			this._functionCategoryList.Location = new System.Drawing.Point(0, 0);
			this._functionCategoryList.Name = "_functionCategoryList";
			this._functionCategoryList.Size = new System.Drawing.Size(143, 212);
			this._functionCategoryList.Sorted = true;
			this._functionCategoryList.TabIndex = 0;
			this._functionCategoryList.SelectedIndexChanged += new System.EventHandler(this._functionCategoryList_SelectedIndexChanged);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this._functionList);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.richTextBoxActionInfo);
			this.splitContainer1.Size = new System.Drawing.Size(329, 223);
			this.splitContainer1.SplitterDistance = 120;
			this.splitContainer1.TabIndex = 0;
			// 
			// _functionList
			// 
			this._functionList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._functionList.FormattingEnabled = true;
			this._functionList.IntegralHeight = false;
			this._functionList.Location = new System.Drawing.Point(0, 0);
			this._functionList.Name = "_functionList";
			this._functionList.Size = new System.Drawing.Size(329, 120);
			this._functionList.Sorted = true;
			this._functionList.TabIndex = 2;
			this._functionList.SelectedIndexChanged += new System.EventHandler(this._functionList_SelectedIndexChanged);
			this._functionList.DoubleClick += new System.EventHandler(this._functionList_DoubleClick);
			// 
			// richTextBoxActionInfo
			// 
			this.richTextBoxActionInfo.BackColor = System.Drawing.Color.White;
			this.richTextBoxActionInfo.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.richTextBoxActionInfo.DetectUrls = false;
			this.richTextBoxActionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBoxActionInfo.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.richTextBoxActionInfo.Location = new System.Drawing.Point(0, 0);
			this.richTextBoxActionInfo.Name = "richTextBoxActionInfo";
			this.richTextBoxActionInfo.ReadOnly = true;
			this.richTextBoxActionInfo.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
			this.richTextBoxActionInfo.ShortcutsEnabled = false;
			this.richTextBoxActionInfo.Size = new System.Drawing.Size(329, 99);
			this.richTextBoxActionInfo.TabIndex = 3;
			this.richTextBoxActionInfo.TabStop = false;
			this.richTextBoxActionInfo.Text = "";
			this.richTextBoxActionInfo.Enter += new System.EventHandler(this.richTextBoxActionInfo_Enter);
			// 
			// _operatorTabPage
			// 
			this._operatorTabPage.Controls.Add(this._operatorList);
			this._operatorTabPage.Location = new System.Drawing.Point(4, 22);
			this._operatorTabPage.Name = "_operatorTabPage";
			this._operatorTabPage.Padding = new System.Windows.Forms.Padding(3);
			this._operatorTabPage.Size = new System.Drawing.Size(482, 229);
			this._operatorTabPage.TabIndex = 1;
			this._operatorTabPage.Text = "Operators";
			this._operatorTabPage.UseVisualStyleBackColor = true;
			// 
			// _operatorList
			// 
			this._operatorList.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this._operatorList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._operatorList.FullRowSelect = true;
			this._operatorList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._operatorList.Location = new System.Drawing.Point(3, 3);
			this._operatorList.MultiSelect = false;
			this._operatorList.Name = "_operatorList";
			this._operatorList.Size = new System.Drawing.Size(476, 223);
			this._operatorList.TabIndex = 0;
			this._operatorList.UseCompatibleStateImageBehavior = false;
			this._operatorList.DoubleClick += new System.EventHandler(this._operatorList_DoubleClick);
			// 
			// _functionButton
			// 
			this._functionButton.Appearance = System.Windows.Forms.Appearance.Button;
			this._functionButton.Image = global::PelteMex.DesignerCore.Properties.Resources.FunctionHS;
			this._functionButton.Location = new System.Drawing.Point(450, 25);
			this._functionButton.Name = "_functionButton";
			this._functionButton.Size = new System.Drawing.Size(25, 25);
			this._functionButton.TabIndex = 3;
			this._functionButton.TabStop = false;
			this._functionButton.UseVisualStyleBackColor = true;
			this._functionButton.Click += new System.EventHandler(this._functionButton_Click);
			// 
			// _textBox
			// 
			this._textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._textBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._textBox.Location = new System.Drawing.Point(5, 25);
			this._textBox.MinimumSize = new System.Drawing.Size(4, 25);
			this._textBox.Name = "_textBox";
			this._textBox.Size = new System.Drawing.Size(395, 23);
			this._textBox.TabIndex = 0;
			// 
			// ScriptExpressionEditor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this._functionButton);
			this.Controls.Add(this._tabControl);
			this.Controls.Add(this._helpButton);
			this.Controls.Add(this._cancelButton);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._textBox);
			this.Name = "ScriptExpressionEditor";
			this.Size = new System.Drawing.Size(501, 321);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ScriptExpressionEditor_Paint);
			this._tabControl.ResumeLayout(false);
			this._functionTabPage.ResumeLayout(false);
			this._functionTabSplitter.Panel1.ResumeLayout(false);
			this._functionTabSplitter.Panel2.ResumeLayout(false);
			this._functionTabSplitter.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this._operatorTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private CodeTextBox _textBox;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.Button _cancelButton;
		private System.Windows.Forms.Button _helpButton;
		private System.Windows.Forms.TabControl _tabControl;
		private System.Windows.Forms.TabPage _functionTabPage;
		private System.Windows.Forms.TabPage _operatorTabPage;
		private System.Windows.Forms.SplitContainer _functionTabSplitter;
		private System.Windows.Forms.ListBox _functionCategoryList;
		private System.Windows.Forms.CheckBox _functionButton;
		private System.Windows.Forms.ListView _operatorList;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.ListBox _functionList;
		private FullRichtextBox richTextBoxActionInfo;
	}
}
