/*
 * Lets the user pick a page in a modal dialog. A page browser fills the window. Each selection
 * change either stores the chosen page's record ID and enables Open, or stores -1 and disables
 * Open. Open and a double-click both close the dialog with OK, and Cancel closes it with Cancel.
 * Callers read PageID after the dialog closes. Only the AppMngr constructor gives the browser an
 * app manager.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DataManager;
using PelteMex.AppManager;
using PelteMex.LWData;
using PelteMex.WinControls;
using ProjectSys;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Dialog for selecting a page to open.
    /// </summary>
    public class OpenPage : Form
    {
        /// <summary>
        /// Gets the selected page ID. -1 if a page is not selected
        /// (for example, the user pressed cancel).
        /// </summary>
        public int PageID { get { return _curPageID; } }
        /// <summary>
        /// Written only by the selection handler. The Open and double-click paths return whatever
        /// value it holds when they run.
        /// </summary>
        private int _curPageID; // -1 if nothing is selected.

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button _openBtn;
        private System.Windows.Forms.Button _cancelBtn;
        private PageBrowser _browserCtrl;

        #region Construction
        public OpenPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls and event hookups exist before
        /// the browser's manager is assigned.
        /// </summary>
        public OpenPage(AppMngr appMngr)
            : this()
        {
            // Must follow InitializeComponent, which sets AppManager to null.
            _browserCtrl.AppManager = appMngr;
        }
        #endregion

        #region Utility Functions
        #region Event handling
        void browserCtrl_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
        {
            // Each list item carries its search result in Tag, and the page, if any, is read from
            // that result.
            SearchResult sr = e.Item.Tag as SearchResult;
            // A missing tag or a non-page result disables Open and clears the chosen ID.
            if(sr == null || sr.ResultType != SearchResultType.Page)
            {
                _openBtn.Enabled = false;
                _curPageID = -1;
                return;
            }

            // Open stays enabled even when the result object is not an MpsPage, so OK can return
            // with PageID set to -1.
            MpsPage objPage = sr.ResultObject as MpsPage;
            // A page result whose object is not an MpsPage stores -1.
            _curPageID = objPage == null ? -1 : objPage.RecordID;
            _openBtn.Enabled = true;
        }
        #endregion
        #region Event handling
        /// <summary>
        /// Accepts as Open would. PageID holds whatever the last selection change stored.
        /// </summary>
        private void _browserCtrl_ItemDoubleClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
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
            this._openBtn = new System.Windows.Forms.Button();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._browserCtrl = new PageBrowser();
            this.SuspendLayout();
            // 
            // _openBtn
            // 
            this._openBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._openBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._openBtn.Location = new System.Drawing.Point(624, 538);
            this._openBtn.Name = "_openBtn";
            this._openBtn.Size = new System.Drawing.Size(75, 23);
            this._openBtn.TabIndex = 1;
            this._openBtn.Text = "Open";
            this._openBtn.UseVisualStyleBackColor = true;
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(705, 538);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 2;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            // 
            // _browserCtrl
            // 
            this._browserCtrl.AllowDrop = true;
            this._browserCtrl.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this._browserCtrl.AppManager = null;
            this._browserCtrl.BackColor = System.Drawing.SystemColors.Control;
            this._browserCtrl.HideTaskPanel = true;
            this._browserCtrl.IsSelectable = true;
            this._browserCtrl.LargeImageSize = new System.Drawing.Size(72, 72);
            this._browserCtrl.Location = new System.Drawing.Point(0, 0);
            this._browserCtrl.MultiSelect = false;
            this._browserCtrl.Name = "_browserCtrl";
            this._browserCtrl.SuppressNavOnLoad = false;
            this._browserCtrl.SelectAfterPopulate = true;
            this._browserCtrl.ShowNoneItem = false;
            this._browserCtrl.Size = new System.Drawing.Size(793, 532);
            this._browserCtrl.SmallImageSize = new System.Drawing.Size(30, 30);
            this._browserCtrl.SplitterDistance = 249;
            this._browserCtrl.SuppressTags = false;
            this._browserCtrl.TabIndex = 0;
            this._browserCtrl.ToolBarDock = System.Windows.Forms.DockStyle.Top;
            this._browserCtrl.View = System.Windows.Forms.View.LargeIcon;
            this._browserCtrl.ItemSelectionChanged += new DvListViewItemSelectionChangedEventHandler(this.browserCtrl_ItemSelectionChanged);
            this._browserCtrl.ItemDoubleClick += new System.EventHandler(this._browserCtrl_ItemDoubleClick);
            // 
            // OpenPage
            // 
            this.AcceptButton = this._openBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.Controls.Add(this._browserCtrl);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._openBtn);
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "OpenPage";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Open Page";
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
    
}
