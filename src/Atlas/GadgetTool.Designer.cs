namespace PelteMex.Atlas
{
    partial class GadgetTool
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GadgetTool));
            this._moreLbl = new System.Windows.Forms.Label();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this._searchBtn = new System.Windows.Forms.Button();
            this._homeBtn = new System.Windows.Forms.Button();
            this._backBtn = new System.Windows.Forms.Button();
            this._moreBtn = new System.Windows.Forms.Button();
            this._searchTB = new global::PelteMex.WinControls.BgImageTextBox();
            this._searchResultList = new WinGadgetToolListView();
            this.SuspendLayout();
            // 
            // _moreLbl
            // 
            this._moreLbl.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._moreLbl.AutoSize = true;
            this._moreLbl.Location = new System.Drawing.Point(142, 446);
            this._moreLbl.Name = "_moreLbl";
            this._moreLbl.Size = new System.Drawing.Size(31, 13);
            this._moreLbl.TabIndex = 13;
            this._moreLbl.Text = "More";
            // 
            // columnHeader1
            // 
            this.columnHeader1.Width = 48;
            // 
            // _searchBtn
            // 
            this._searchBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._searchBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._searchBtn.Image = global::PelteMex.CoreDialogs.Resources.Search;
            this._searchBtn.Location = new System.Drawing.Point(169, -1);
            this._searchBtn.Name = "_searchBtn";
            this._searchBtn.Size = new System.Drawing.Size(25, 25);
            this._searchBtn.TabIndex = 1;
            this._searchBtn.UseVisualStyleBackColor = true;
            this._searchBtn.Click += new System.EventHandler(this._searchBtn_Click);
            // 
            // _homeBtn
            // 
            this._homeBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._homeBtn.Image = ((System.Drawing.Image)(resources.GetObject("_homeBtn.Image")));
            this._homeBtn.Location = new System.Drawing.Point(25, -1);
            this._homeBtn.Name = "_homeBtn";
            this._homeBtn.Size = new System.Drawing.Size(25, 25);
            this._homeBtn.TabIndex = 5;
            this._homeBtn.UseVisualStyleBackColor = true;
            this._homeBtn.Click += new System.EventHandler(this._topBtn_Click);
            // 
            // _backBtn
            // 
            this._backBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._backBtn.Image = ((System.Drawing.Image)(resources.GetObject("_backBtn.Image")));
            this._backBtn.Location = new System.Drawing.Point(0, -1);
            this._backBtn.Name = "_backBtn";
            this._backBtn.Size = new System.Drawing.Size(25, 25);
            this._backBtn.TabIndex = 4;
            this._backBtn.UseVisualStyleBackColor = true;
            this._backBtn.Click += new System.EventHandler(this._backBtn_Click);
            // 
            // _moreBtn
            // 
            this._moreBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._moreBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this._moreBtn.Image = ((System.Drawing.Image)(resources.GetObject("_moreBtn.Image")));
            this._moreBtn.Location = new System.Drawing.Point(175, 442);
            this._moreBtn.Name = "_moreBtn";
            this._moreBtn.Size = new System.Drawing.Size(20, 20);
            this._moreBtn.TabIndex = 3;
            this._moreBtn.UseVisualStyleBackColor = true;
            this._moreBtn.Click += new System.EventHandler(this._moreBtn_Click);
            // 
            // _searchTB
            // 
            this._searchTB.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this._searchTB.Location = new System.Drawing.Point(52, 2);
            this._searchTB.Name = "_searchTB";
            this._searchTB.Size = new System.Drawing.Size(116, 20);
            this._searchTB.TabIndex = 0;
            this._searchTB.KeyDown += new System.Windows.Forms.KeyEventHandler(this._searchBox_KeyDown);
            // 
            // _searchResultList
            // 
            this._searchResultList.AllowDrop = true;
            this._searchResultList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this._searchResultList.Location = new System.Drawing.Point(0, 28);
            this._searchResultList.Name = "_searchResultList";
            this._searchResultList.ScrollPosition = new System.Drawing.Point(0, 0);
            this._searchResultList.ScrollSize = new System.Drawing.Size(17, 17);
            this._searchResultList.Size = new System.Drawing.Size(195, 414);
            this._searchResultList.TabIndex = 2;
            // 
            // GadgetTool
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this._searchBtn);
            this.Controls.Add(this._searchTB);
            this.Controls.Add(this._homeBtn);
            this.Controls.Add(this._backBtn);
            this.Controls.Add(this._searchResultList);
            this.Controls.Add(this._moreBtn);
            this.Controls.Add(this._moreLbl);
            this.Name = "GadgetTool";
            this.Size = new System.Drawing.Size(195, 462);
            this.Load += new System.EventHandler(this.BrowserCtrl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button _backBtn;
        private System.Windows.Forms.Button _homeBtn;
        private global::PelteMex.WinControls.BgImageTextBox _searchTB;
        private System.Windows.Forms.Label _moreLbl;
        private System.Windows.Forms.Button _moreBtn;
        private System.Windows.Forms.Button _searchBtn;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private WinGadgetToolListView _searchResultList;
    }
}
