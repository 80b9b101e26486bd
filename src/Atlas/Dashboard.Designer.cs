namespace PelteMex.Atlas
{
  partial class Dashboard
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Button recentButton;
    private System.Windows.Forms.Button newButton;
    private System.Windows.Forms.Button openButton;
    private System.Windows.Forms.Button localActivitiesButton;
    private System.Windows.Forms.Button onlineActivitiesButton;
    private System.Windows.Forms.Button sortButton;
    private System.Windows.Forms.FlowLayoutPanel activityFlowPanel;
    private System.Windows.Forms.Panel menuPanel;
    private System.Windows.Forms.TableLayoutPanel displayPanel;
    private System.Windows.Forms.FlowLayoutPanel folderFlowPanel;
    private System.Windows.Forms.Label activitiesLabel;
    private System.Windows.Forms.Label folderLabel;
    private System.Windows.Forms.TableLayoutPanel activityModeTablePanel;
    private System.Windows.Forms.Button allActivitiesButton;
    private System.Windows.Forms.TableLayoutPanel searchTablePanel;
    private System.Windows.Forms.TableLayoutPanel folderInfoTableLayoutPanel;
    private System.Windows.Forms.Button backButton;
    private System.Windows.Forms.Label folderInfoLabel;
    private System.Windows.Forms.PictureBox spinnerPictureBox;
    private DesignerCore.Dashboard.SearchTextBox search;
    private System.Windows.Forms.Label noActivitiesLabel;
    private System.Windows.Forms.TableLayoutPanel offlineStatusMessagePanel;
    private System.Windows.Forms.Label offlineMessage;
    private System.Windows.Forms.Button btnNextPage;
    private System.Windows.Forms.Button btnPrevPage;
    private System.Windows.Forms.Label lblPageTotal;
    private System.Windows.Forms.Label lblPageRange;
    private System.Windows.Forms.Label lblPageOf;
    private System.Windows.Forms.Label lblPageShowing;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.Button refreshButton;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Dashboard));
      this.newButton = new System.Windows.Forms.Button();
      this.openButton = new System.Windows.Forms.Button();
      this.recentButton = new System.Windows.Forms.Button();
      this.activityFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.menuPanel = new System.Windows.Forms.Panel();
      this.spinnerPictureBox = new System.Windows.Forms.PictureBox();
      this.localActivitiesButton = new System.Windows.Forms.Button();
      this.onlineActivitiesButton = new System.Windows.Forms.Button();
      this.lblPageTotal = new System.Windows.Forms.Label();
      this.lblPageRange = new System.Windows.Forms.Label();
      this.btnNextPage = new System.Windows.Forms.Button();
      this.btnPrevPage = new System.Windows.Forms.Button();
      this.displayPanel = new System.Windows.Forms.TableLayoutPanel();
      this.folderFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
      this.folderLabel = new System.Windows.Forms.Label();
      this.folderInfoTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.folderInfoLabel = new System.Windows.Forms.Label();
      this.backButton = new System.Windows.Forms.Button();
      this.noActivitiesLabel = new System.Windows.Forms.Label();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.activitiesLabel = new System.Windows.Forms.Label();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this.lblPageOf = new System.Windows.Forms.Label();
      this.lblPageShowing = new System.Windows.Forms.Label();
      this.refreshButton = new System.Windows.Forms.Button();
      this.activityModeTablePanel = new System.Windows.Forms.TableLayoutPanel();
      this.allActivitiesButton = new System.Windows.Forms.Button();
      this.searchTablePanel = new System.Windows.Forms.TableLayoutPanel();
      this.search = new DesignerCore.Dashboard.SearchTextBox();
      this.sortButton = new System.Windows.Forms.Button();
      this.offlineStatusMessagePanel = new System.Windows.Forms.TableLayoutPanel();
      this.offlineMessage = new System.Windows.Forms.Label();
      this.menuPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.spinnerPictureBox)).BeginInit();
      this.displayPanel.SuspendLayout();
      this.folderInfoTableLayoutPanel.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.flowLayoutPanel1.SuspendLayout();
      this.activityModeTablePanel.SuspendLayout();
      this.searchTablePanel.SuspendLayout();
      this.offlineStatusMessagePanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // newButton
      // 
      this.newButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.newButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.newButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.newButton.Location = new System.Drawing.Point(11, 243);
      this.newButton.Name = "newButton";
      this.newButton.Size = new System.Drawing.Size(109, 30);
      this.newButton.TabIndex = 1;
      this.newButton.Text = "New...";
      this.newButton.UseVisualStyleBackColor = true;
      this.newButton.Click += new System.EventHandler(this.newButton_Click);
      // 
      // openButton
      // 
      this.openButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.openButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.openButton.Location = new System.Drawing.Point(11, 288);
      this.openButton.Name = "openButton";
      this.openButton.Size = new System.Drawing.Size(109, 30);
      this.openButton.TabIndex = 2;
      this.openButton.Text = "Open...";
      this.openButton.UseVisualStyleBackColor = true;
      this.openButton.Click += new System.EventHandler(this.openButton_Click);
      // 
      // recentButton
      // 
      this.recentButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.recentButton.BackColor = System.Drawing.Color.Transparent;
      this.recentButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.recentButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.recentButton.ForeColor = System.Drawing.Color.Black;
      this.recentButton.Location = new System.Drawing.Point(528, 3);
      this.recentButton.Name = "recentButton";
      this.recentButton.Size = new System.Drawing.Size(96, 30);
      this.recentButton.TabIndex = 0;
      this.recentButton.Text = "Recent";
      this.recentButton.UseVisualStyleBackColor = false;
      this.recentButton.Click += new System.EventHandler(this.recentButton_Click);
      // 
      // activityFlowPanel
      // 
      this.activityFlowPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.activityFlowPanel.AutoScroll = true;
      this.activityFlowPanel.Location = new System.Drawing.Point(3, 335);
      this.activityFlowPanel.Name = "activityFlowPanel";
      this.activityFlowPanel.Size = new System.Drawing.Size(1248, 293);
      this.activityFlowPanel.TabIndex = 6;
      // 
      // menuPanel
      // 
      this.menuPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.menuPanel.BackColor = System.Drawing.Color.Snow;
      this.menuPanel.Controls.Add(this.spinnerPictureBox);
      this.menuPanel.Controls.Add(this.localActivitiesButton);
      this.menuPanel.Controls.Add(this.onlineActivitiesButton);
      this.menuPanel.Controls.Add(this.newButton);
      this.menuPanel.Controls.Add(this.openButton);
      this.menuPanel.Location = new System.Drawing.Point(1, 2);
      this.menuPanel.Name = "menuPanel";
      this.menuPanel.Size = new System.Drawing.Size(134, 741);
      this.menuPanel.TabIndex = 7;
      // 
      // spinnerPictureBox
      // 
      this.spinnerPictureBox.Location = new System.Drawing.Point(33, 128);
      this.spinnerPictureBox.Name = "spinnerPictureBox";
      this.spinnerPictureBox.Size = new System.Drawing.Size(74, 68);
      this.spinnerPictureBox.TabIndex = 5;
      this.spinnerPictureBox.TabStop = false;
      this.spinnerPictureBox.Visible = false;
      // 
      // localActivitiesButton
      // 
      this.localActivitiesButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.localActivitiesButton.FlatAppearance.BorderSize = 0;
      this.localActivitiesButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.localActivitiesButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.localActivitiesButton.ForeColor = System.Drawing.SystemColors.ControlText;
      this.localActivitiesButton.Location = new System.Drawing.Point(11, 10);
      this.localActivitiesButton.Name = "localActivitiesButton";
      this.localActivitiesButton.Size = new System.Drawing.Size(120, 90);
      this.localActivitiesButton.TabIndex = 3;
      this.localActivitiesButton.UseVisualStyleBackColor = true;
      this.localActivitiesButton.Click += new System.EventHandler(this.localActivitiesButton_Click);
      // 
      // onlineActivitiesButton
      // 
      this.onlineActivitiesButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.onlineActivitiesButton.FlatAppearance.BorderSize = 0;
      this.onlineActivitiesButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.onlineActivitiesButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.onlineActivitiesButton.ForeColor = System.Drawing.SystemColors.ControlText;
      this.onlineActivitiesButton.Location = new System.Drawing.Point(11, 128);
      this.onlineActivitiesButton.Name = "onlineActivitiesButton";
      this.onlineActivitiesButton.Size = new System.Drawing.Size(120, 90);
      this.onlineActivitiesButton.TabIndex = 4;
      this.onlineActivitiesButton.UseVisualStyleBackColor = true;
      this.onlineActivitiesButton.Click += new System.EventHandler(this.onlineActivitiesButton_Click);
      // 
      // lblPageTotal
      // 
      this.lblPageTotal.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPageTotal.AutoSize = true;
      this.lblPageTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblPageTotal.Location = new System.Drawing.Point(555, 5);
      this.lblPageTotal.Name = "lblPageTotal";
      this.lblPageTotal.Size = new System.Drawing.Size(16, 16);
      this.lblPageTotal.TabIndex = 10;
      this.lblPageTotal.Text = "0";
      this.lblPageTotal.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lblPageRange
      // 
      this.lblPageRange.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPageRange.AutoSize = true;
      this.lblPageRange.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblPageRange.Location = new System.Drawing.Point(514, 5);
      this.lblPageRange.Name = "lblPageRange";
      this.lblPageRange.Size = new System.Drawing.Size(16, 16);
      this.lblPageRange.TabIndex = 14;
      this.lblPageRange.Text = "0";
      this.lblPageRange.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // btnNextPage
      // 
      this.btnNextPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.btnNextPage.FlatAppearance.BorderSize = 0;
      this.btnNextPage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnNextPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnNextPage.ForeColor = System.Drawing.Color.ForestGreen;
      this.btnNextPage.Location = new System.Drawing.Point(574, 0);
      this.btnNextPage.Margin = new System.Windows.Forms.Padding(0);
      this.btnNextPage.Name = "btnNextPage";
      this.btnNextPage.Size = new System.Drawing.Size(20, 21);
      this.btnNextPage.TabIndex = 7;
      this.btnNextPage.Text = ">";
      this.btnNextPage.UseVisualStyleBackColor = true;
      this.btnNextPage.Click += new System.EventHandler(this.nextPage_Click);
      // 
      // btnPrevPage
      // 
      this.btnPrevPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.btnPrevPage.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
      this.btnPrevPage.FlatAppearance.BorderSize = 0;
      this.btnPrevPage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnPrevPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnPrevPage.ForeColor = System.Drawing.Color.ForestGreen;
      this.btnPrevPage.Location = new System.Drawing.Point(426, 0);
      this.btnPrevPage.Margin = new System.Windows.Forms.Padding(0);
      this.btnPrevPage.Name = "btnPrevPage";
      this.btnPrevPage.Size = new System.Drawing.Size(20, 21);
      this.btnPrevPage.TabIndex = 6;
      this.btnPrevPage.Text = "<";
      this.btnPrevPage.UseVisualStyleBackColor = true;
      this.btnPrevPage.Click += new System.EventHandler(this.prevPage_Click);
      // 
      // displayPanel
      // 
      this.displayPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.displayPanel.ColumnCount = 1;
      this.displayPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.displayPanel.Controls.Add(this.folderFlowPanel, 0, 3);
      this.displayPanel.Controls.Add(this.folderLabel, 0, 2);
      this.displayPanel.Controls.Add(this.folderInfoTableLayoutPanel, 0, 1);
      this.displayPanel.Controls.Add(this.activityFlowPanel, 0, 5);
      this.displayPanel.Controls.Add(this.noActivitiesLabel, 0, 0);
      this.displayPanel.Controls.Add(this.tableLayoutPanel1, 0, 4);
      this.displayPanel.Location = new System.Drawing.Point(154, 180);
      this.displayPanel.Name = "displayPanel";
      this.displayPanel.RowCount = 6;
      this.displayPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
      this.displayPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
      this.displayPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this.displayPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 175F));
      this.displayPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
      this.displayPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.displayPanel.Size = new System.Drawing.Size(1254, 631);
      this.displayPanel.TabIndex = 8;
      // 
      // folderFlowPanel
      // 
      this.folderFlowPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.folderFlowPanel.AutoScroll = true;
      this.folderFlowPanel.Location = new System.Drawing.Point(3, 128);
      this.folderFlowPanel.Name = "folderFlowPanel";
      this.folderFlowPanel.Size = new System.Drawing.Size(1248, 169);
      this.folderFlowPanel.TabIndex = 7;
      // 
      // folderLabel
      // 
      this.folderLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.folderLabel.AutoSize = true;
      this.folderLabel.BackColor = System.Drawing.Color.Transparent;
      this.folderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.folderLabel.ForeColor = System.Drawing.Color.Black;
      this.folderLabel.Location = new System.Drawing.Point(3, 102);
      this.folderLabel.Name = "folderLabel";
      this.folderLabel.Size = new System.Drawing.Size(54, 16);
      this.folderLabel.TabIndex = 8;
      this.folderLabel.Text = "Folders";
      this.folderLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // folderInfoTableLayoutPanel
      // 
      this.folderInfoTableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.folderInfoTableLayoutPanel.ColumnCount = 2;
      this.folderInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
      this.folderInfoTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.folderInfoTableLayoutPanel.Controls.Add(this.folderInfoLabel, 1, 0);
      this.folderInfoTableLayoutPanel.Controls.Add(this.backButton, 0, 0);
      this.folderInfoTableLayoutPanel.Location = new System.Drawing.Point(3, 63);
      this.folderInfoTableLayoutPanel.Name = "folderInfoTableLayoutPanel";
      this.folderInfoTableLayoutPanel.RowCount = 1;
      this.folderInfoTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.folderInfoTableLayoutPanel.Size = new System.Drawing.Size(1248, 29);
      this.folderInfoTableLayoutPanel.TabIndex = 10;
      // 
      // folderInfoLabel
      // 
      this.folderInfoLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.folderInfoLabel.AutoSize = true;
      this.folderInfoLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.folderInfoLabel.Location = new System.Drawing.Point(90, 6);
      this.folderInfoLabel.Margin = new System.Windows.Forms.Padding(0);
      this.folderInfoLabel.Name = "folderInfoLabel";
      this.folderInfoLabel.Size = new System.Drawing.Size(71, 16);
      this.folderInfoLabel.TabIndex = 1;
      this.folderInfoLabel.Text = "Folder Info";
      this.folderInfoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // backButton
      // 
      this.backButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.backButton.AutoSize = true;
      this.backButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.backButton.BackColor = System.Drawing.Color.Transparent;
      this.backButton.FlatAppearance.BorderSize = 0;
      this.backButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.backButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.backButton.Location = new System.Drawing.Point(0, 0);
      this.backButton.Margin = new System.Windows.Forms.Padding(0);
      this.backButton.Name = "backButton";
      this.backButton.Size = new System.Drawing.Size(90, 26);
      this.backButton.TabIndex = 0;
      this.backButton.Text = "Go Back |";
      this.backButton.UseVisualStyleBackColor = false;
      this.backButton.Click += new System.EventHandler(this.backButton_Click);
      // 
      // noActivitiesLabel
      // 
      this.noActivitiesLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.noActivitiesLabel.AutoSize = true;
      this.noActivitiesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.noActivitiesLabel.Location = new System.Drawing.Point(3, 0);
      this.noActivitiesLabel.Name = "noActivitiesLabel";
      this.noActivitiesLabel.Size = new System.Drawing.Size(1248, 60);
      this.noActivitiesLabel.TabIndex = 11;
      this.noActivitiesLabel.Text = "There are no recent activities to show. Create some new activities or view All Ac" +
          "tivities to get started.";
      this.noActivitiesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel1.ColumnCount = 2;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.Controls.Add(this.activitiesLabel, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 0);
      this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 303);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 1;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(1248, 26);
      this.tableLayoutPanel1.TabIndex = 12;
      // 
      // activitiesLabel
      // 
      this.activitiesLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.activitiesLabel.AutoSize = true;
      this.activitiesLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.activitiesLabel.ForeColor = System.Drawing.Color.Black;
      this.activitiesLabel.Location = new System.Drawing.Point(3, 5);
      this.activitiesLabel.Name = "activitiesLabel";
      this.activitiesLabel.Size = new System.Drawing.Size(61, 16);
      this.activitiesLabel.TabIndex = 9;
      this.activitiesLabel.Text = "Activities";
      this.activitiesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // flowLayoutPanel1
      // 
      this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.flowLayoutPanel1.Controls.Add(this.btnNextPage);
      this.flowLayoutPanel1.Controls.Add(this.lblPageTotal);
      this.flowLayoutPanel1.Controls.Add(this.lblPageOf);
      this.flowLayoutPanel1.Controls.Add(this.lblPageRange);
      this.flowLayoutPanel1.Controls.Add(this.lblPageShowing);
      this.flowLayoutPanel1.Controls.Add(this.btnPrevPage);
      this.flowLayoutPanel1.Controls.Add(this.refreshButton);
      this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
      this.flowLayoutPanel1.Location = new System.Drawing.Point(624, 0);
      this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 0, 30, 0);
      this.flowLayoutPanel1.Size = new System.Drawing.Size(624, 26);
      this.flowLayoutPanel1.TabIndex = 10;
      // 
      // lblPageOf
      // 
      this.lblPageOf.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPageOf.AutoSize = true;
      this.lblPageOf.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblPageOf.Location = new System.Drawing.Point(533, 5);
      this.lblPageOf.Margin = new System.Windows.Forms.Padding(0);
      this.lblPageOf.Name = "lblPageOf";
      this.lblPageOf.Size = new System.Drawing.Size(19, 16);
      this.lblPageOf.TabIndex = 16;
      this.lblPageOf.Text = "of";
      this.lblPageOf.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lblPageShowing
      // 
      this.lblPageShowing.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.lblPageShowing.AutoSize = true;
      this.lblPageShowing.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblPageShowing.Location = new System.Drawing.Point(449, 5);
      this.lblPageShowing.Name = "lblPageShowing";
      this.lblPageShowing.Size = new System.Drawing.Size(59, 16);
      this.lblPageShowing.TabIndex = 15;
      this.lblPageShowing.Text = "Showing";
      this.lblPageShowing.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // refreshButton
      // 
      this.refreshButton.Anchor = System.Windows.Forms.AnchorStyles.None;
      this.refreshButton.AutoSize = true;
      this.refreshButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.refreshButton.BackColor = System.Drawing.Color.Transparent;
      this.refreshButton.FlatAppearance.BorderSize = 0;
      this.refreshButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.refreshButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.refreshButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.refreshButton.Location = new System.Drawing.Point(354, 0);
      this.refreshButton.Margin = new System.Windows.Forms.Padding(0);
      this.refreshButton.Name = "refreshButton";
      this.refreshButton.Size = new System.Drawing.Size(72, 26);
      this.refreshButton.TabIndex = 17;
      this.refreshButton.Text = "Refresh";
      this.refreshButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.refreshButton.UseVisualStyleBackColor = false;
      this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
      // 
      // activityModeTablePanel
      // 
      this.activityModeTablePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.activityModeTablePanel.ColumnCount = 2;
      this.activityModeTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.activityModeTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.activityModeTablePanel.Controls.Add(this.allActivitiesButton, 1, 0);
      this.activityModeTablePanel.Controls.Add(this.recentButton, 0, 0);
      this.activityModeTablePanel.Location = new System.Drawing.Point(154, 110);
      this.activityModeTablePanel.Name = "activityModeTablePanel";
      this.activityModeTablePanel.RowCount = 1;
      this.activityModeTablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.activityModeTablePanel.Size = new System.Drawing.Size(1254, 36);
      this.activityModeTablePanel.TabIndex = 9;
      // 
      // allActivitiesButton
      // 
      this.allActivitiesButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
      this.allActivitiesButton.BackColor = System.Drawing.Color.Transparent;
      this.allActivitiesButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.allActivitiesButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.allActivitiesButton.ForeColor = System.Drawing.Color.Black;
      this.allActivitiesButton.Location = new System.Drawing.Point(630, 3);
      this.allActivitiesButton.Name = "allActivitiesButton";
      this.allActivitiesButton.Size = new System.Drawing.Size(111, 30);
      this.allActivitiesButton.TabIndex = 1;
      this.allActivitiesButton.Text = "All Activities";
      this.allActivitiesButton.UseVisualStyleBackColor = false;
      this.allActivitiesButton.Click += new System.EventHandler(this.allActivitiesButton_Click);
      // 
      // searchTablePanel
      // 
      this.searchTablePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.searchTablePanel.ColumnCount = 5;
      this.searchTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 41F));
      this.searchTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.searchTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 487F));
      this.searchTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.searchTablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 42F));
      this.searchTablePanel.Controls.Add(this.search, 2, 0);
      this.searchTablePanel.Controls.Add(this.sortButton, 4, 0);
      this.searchTablePanel.Location = new System.Drawing.Point(154, 75);
      this.searchTablePanel.Name = "searchTablePanel";
      this.searchTablePanel.RowCount = 1;
      this.searchTablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.searchTablePanel.Size = new System.Drawing.Size(1254, 32);
      this.searchTablePanel.TabIndex = 10;
      // 
      // search
      // 
      this.search.BackColor = System.Drawing.Color.White;
      this.search.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.search.Location = new System.Drawing.Point(386, 3);
      this.search.Name = "search";
      this.search.Size = new System.Drawing.Size(481, 26);
      this.search.TabIndex = 11;
      this.search.Enter += new System.EventHandler(this.searchTextBox_Enter);
      this.search.Leave += new System.EventHandler(this.searchTextBox_Leave);
      // 
      // sortButton
      // 
      this.sortButton.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.sortButton.BackColor = System.Drawing.Color.Transparent;
      this.sortButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("sortButton.BackgroundImage")));
      this.sortButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
      this.sortButton.FlatAppearance.BorderSize = 0;
      this.sortButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.sortButton.ForeColor = System.Drawing.SystemColors.ControlText;
      this.sortButton.Location = new System.Drawing.Point(1215, 3);
      this.sortButton.Name = "sortButton";
      this.sortButton.Size = new System.Drawing.Size(36, 26);
      this.sortButton.TabIndex = 5;
      this.sortButton.UseVisualStyleBackColor = false;
      this.sortButton.Click += new System.EventHandler(this.sortButton_Click);
      // 
      // offlineStatusMessagePanel
      // 
      this.offlineStatusMessagePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.offlineStatusMessagePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.offlineStatusMessagePanel.BackColor = System.Drawing.Color.Gold;
      this.offlineStatusMessagePanel.ColumnCount = 3;
      this.offlineStatusMessagePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.offlineStatusMessagePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 900F));
      this.offlineStatusMessagePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.offlineStatusMessagePanel.Controls.Add(this.offlineMessage, 1, 0);
      this.offlineStatusMessagePanel.Location = new System.Drawing.Point(135, 0);
      this.offlineStatusMessagePanel.Margin = new System.Windows.Forms.Padding(0);
      this.offlineStatusMessagePanel.Name = "offlineStatusMessagePanel";
      this.offlineStatusMessagePanel.RowCount = 1;
      this.offlineStatusMessagePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.offlineStatusMessagePanel.Size = new System.Drawing.Size(1273, 64);
      this.offlineStatusMessagePanel.TabIndex = 11;
      this.offlineStatusMessagePanel.Visible = false;
      // 
      // offlineMessage
      // 
      this.offlineMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.offlineMessage.AutoSize = true;
      this.offlineMessage.BackColor = System.Drawing.Color.Gold;
      this.offlineMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.offlineMessage.ForeColor = System.Drawing.Color.Black;
      this.offlineMessage.Location = new System.Drawing.Point(189, 0);
      this.offlineMessage.Name = "offlineMessage";
      this.offlineMessage.Size = new System.Drawing.Size(894, 64);
      this.offlineMessage.TabIndex = 0;
      this.offlineMessage.Text = "No Internet connection. You can only view and edit your Evnelia Online activiti" +
          "es that have been previously downloaded.";
      this.offlineMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // Dashboard
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.WhiteSmoke;
      this.ClientSize = new System.Drawing.Size(1407, 748);
      this.Controls.Add(this.offlineStatusMessagePanel);
      this.Controls.Add(this.searchTablePanel);
      this.Controls.Add(this.activityModeTablePanel);
      this.Controls.Add(this.displayPanel);
      this.Controls.Add(this.menuPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "Dashboard";
      this.Text = "Studio 1.5 Console";
      this.Load += new System.EventHandler(this.Dashboard_Load);
      this.Resize += new System.EventHandler(this.Dashboard_Resize);
      this.menuPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.spinnerPictureBox)).EndInit();
      this.displayPanel.ResumeLayout(false);
      this.displayPanel.PerformLayout();
      this.folderInfoTableLayoutPanel.ResumeLayout(false);
      this.folderInfoTableLayoutPanel.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.flowLayoutPanel1.ResumeLayout(false);
      this.flowLayoutPanel1.PerformLayout();
      this.activityModeTablePanel.ResumeLayout(false);
      this.searchTablePanel.ResumeLayout(false);
      this.offlineStatusMessagePanel.ResumeLayout(false);
      this.offlineStatusMessagePanel.PerformLayout();
      this.ResumeLayout(false);

    }
  }
}
