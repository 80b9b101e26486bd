namespace PelteMex.CoreDialogs
{
	partial class DataColumnManager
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
			this._editButton = new System.Windows.Forms.Button();
			this._removeButton = new System.Windows.Forms.Button();
			this._addButton = new System.Windows.Forms.Button();
			this._moveDownButton = new System.Windows.Forms.Button();
			this._moveUpButton = new System.Windows.Forms.Button();
			this._itemList = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this._okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _editButton
			// 
			this._editButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._editButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this._editButton.Image = Resources.PropertiesHS;
			this._editButton.Location = new System.Drawing.Point(522, 60);
			this._editButton.Name = "_editButton";
			this._editButton.Size = new System.Drawing.Size(35, 25);
			this._editButton.TabIndex = 2;
			this._editButton.UseVisualStyleBackColor = true;
			this._editButton.Click += new System.EventHandler(this._editButton_Click);
			// 
			// _removeButton
			// 
			this._removeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._removeButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this._removeButton.Image = Resources.Delete_red;
			this._removeButton.Location = new System.Drawing.Point(522, 85);
			this._removeButton.Name = "_removeButton";
			this._removeButton.Size = new System.Drawing.Size(35, 25);
			this._removeButton.TabIndex = 3;
			this._removeButton.UseVisualStyleBackColor = true;
			this._removeButton.Click += new System.EventHandler(this._removeButton_Click);
			// 
			// _addButton
			// 
			this._addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._addButton.Image = Resources.Add;
			this._addButton.Location = new System.Drawing.Point(522, 35);
			this._addButton.Name = "_addButton";
			this._addButton.Size = new System.Drawing.Size(35, 25);
			this._addButton.TabIndex = 1;
			this._addButton.UseVisualStyleBackColor = true;
			this._addButton.Click += new System.EventHandler(this._addButton_Click);
			// 
			// _moveDownButton
			// 
			this._moveDownButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._moveDownButton.Image = Resources.MoveDown;
			this._moveDownButton.Location = new System.Drawing.Point(522, 150);
			this._moveDownButton.Name = "_moveDownButton";
			this._moveDownButton.Size = new System.Drawing.Size(35, 25);
			this._moveDownButton.TabIndex = 5;
			this._moveDownButton.UseVisualStyleBackColor = true;
			this._moveDownButton.Click += new System.EventHandler(this._moveDownButton_Click);
			// 
			// _moveUpButton
			// 
			this._moveUpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._moveUpButton.Image = Resources.MoveUp;
			this._moveUpButton.Location = new System.Drawing.Point(522, 125);
			this._moveUpButton.Name = "_moveUpButton";
			this._moveUpButton.Size = new System.Drawing.Size(35, 25);
			this._moveUpButton.TabIndex = 4;
			this._moveUpButton.UseVisualStyleBackColor = true;
			this._moveUpButton.Click += new System.EventHandler(this._moveUpButton_Click);
			// 
			// _itemList
			// 
			this._itemList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this._itemList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2,
				this.columnHeader3});
			this._itemList.FullRowSelect = true;
			this._itemList.GridLines = true;
			this._itemList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._itemList.HideSelection = false;
			this._itemList.Location = new System.Drawing.Point(10, 5);
			this._itemList.MultiSelect = false;
			this._itemList.Name = "_itemList";
			this._itemList.Size = new System.Drawing.Size(507, 257);
			this._itemList.TabIndex = 0;
			this._itemList.UseCompatibleStateImageBehavior = false;
			this._itemList.View = System.Windows.Forms.View.Details;
			this._itemList.DoubleClick += new System.EventHandler(this._itemList_DoubleClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 103;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			this.columnHeader2.Width = 95;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Description";
			this.columnHeader3.Width = 303;
			// 
			// _okButton
			// 
			this._okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._okButton.Location = new System.Drawing.Point(482, 277);
			this._okButton.Name = "_okButton";
			this._okButton.Size = new System.Drawing.Size(75, 25);
			this._okButton.TabIndex = 6;
			this._okButton.Text = "OK";
			this._okButton.UseVisualStyleBackColor = true;
			this._okButton.Click += new System.EventHandler(this._okButton_Click);
			// 
			// DataColumnManager
			// 
			this.AcceptButton = this._okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(564, 309);
			this.Controls.Add(this._okButton);
			this.Controls.Add(this._editButton);
			this.Controls.Add(this._removeButton);
			this.Controls.Add(this._addButton);
			this.Controls.Add(this._moveUpButton);
			this.Controls.Add(this._moveDownButton);
			this.Controls.Add(this._itemList);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DataColumnManager";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Column Manager";
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.Button _editButton;
		private System.Windows.Forms.Button _removeButton;
		private System.Windows.Forms.Button _addButton;
		private System.Windows.Forms.Button _moveDownButton;
		private System.Windows.Forms.Button _moveUpButton;
		private System.Windows.Forms.ListView _itemList;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button _okButton;
		private System.Windows.Forms.ColumnHeader columnHeader3;
	}
}
