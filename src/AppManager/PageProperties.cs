/*
 * A dialog that lets the user pick a project folder in a page browser and type a page name, then
 * checks that choice before it lets the dialog close with OK. Init builds the controls and fills
 * in the title and the name box. The browser's selection and double-click events keep the Save
 * button's caption and the name box in step with the selection. The save handler keeps the dialog
 * open by setting DialogResult to None when a folder is selected, the name is empty, the folder
 * cannot be resolved, the user refuses an overwrite or the name fails validation. After an OK
 * close the caller reads PageName, OverWrite, OverPageID and ProjectID.
 */
using System;
using System.Windows.Forms;
using DataManager;
using PelteMex.LWData;
using ProjectSys;
using PelteMex.Core;
using PelteMex.Atom;

using PelteMex.Dialogs;

namespace PelteMex.AppManager
{
	/// <summary>
	/// Summary description for Page Properties.
	/// </summary>
	public class PageProperties : Form
	{
		/// <summary>
		/// Used by PageExists to look up the project behind the chosen folder.
		/// </summary>
		private MpsContext _projContext;
		/// <summary>
		/// Set to true when the user answers Yes to overwriting an existing page.
		/// </summary>
		private bool _overWrite;
		private Page _page;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button saveButton;
		private System.Windows.Forms.Label label1;
		private PelteMex.Dialogs.PageBrowser _browserCtrl;
		protected System.Windows.Forms.TextBox pageName;
		
		public string PageName
		{
			get {return pageName.Text;}
		}

		public bool OverWrite
		{
			get {return _overWrite;}
		}

		public int OverPageID
		{
			get {return _overwriteID;}
		}

		public int ProjectID
		{
			get {return _projectID;}
		}

		/// <summary>
		/// -1 means not set. _projectID is filled in only when a save gets through every check, and
		/// _overwriteID only when an overwrite is accepted.
		/// </summary>
		private int _projectID = -1, _overwriteID = -1;
		
		public PageProperties (ProjectSys.MpsContext context, Page page, string title, string dfltPageName)
		{
			Init (context, page, title, dfltPageName);
		}

		/// <summary>
		/// For subclasses, which must call Init themselves before the form is used.
		/// </summary>
		protected PageProperties()
		{}

		/// <summary>
		/// Layout is suspended around InitializeComponent so the title and name are set before any
		/// layout pass. An existing page's name wins over dfltPageName, and a null or empty title
		/// falls back to "Page Properties".
		/// </summary>
		protected void Init (ProjectSys.MpsContext context, Page page, string title, string dfltPageName)
		{
			this.SuspendLayout();

			InitializeComponent();

			if (title != null && title.Length > 0)
				this.Text = title;
			else
				this.Text = "Page Properties";

			if (page != null)
				pageName.Text = page.Name;
			else if (dfltPageName != null)
				pageName.Text = dfltPageName;

			_projContext = context;
			_page = page;

			this.ResumeLayout (false);
		}

		/// <summary>
		/// The Save button's DialogResult is OK, so the click closes the dialog unless this handler
		/// sets DialogResult to None; every early return does that.
		/// </summary>
		private void saveButton_Click(object sender, System.EventArgs e)
		{
			PelteMex.LWData.SearchResult[] results = _browserCtrl.CurrentItems;
			if (results != null && results[0].ResultType == PelteMex.LWData.SearchResultType.Folder)
			{
				//If a folder is selected, the saveButton should be "Open"
				//this means it will never be saved, just open the folder
				_browserCtrl.OpenFolder (results[0]);

				//Cancel this event so it doesn't close the dialog
				this.DialogResult = DialogResult.None;
				return;
			}

			//Check for an empty name
			if (pageName.Text.Length <= 0)
			{
				MessageBox.Show(this, "Enter a page name.", "Error");
				DialogResult = DialogResult.None;
				return;
			}

			// GetCurrentLocation fills parentFolder through ref. Anything that is not a DataFolder
			// keeps the dialog open without showing a message.
			object parentFolder = null;
			_browserCtrl.GetCurrentLocation(SearchEntryType.Project, ref parentFolder);
			DataFolder dataFolder = parentFolder as DataFolder;
			if (dataFolder == null)
			{
				DialogResult = DialogResult.None;
				return;
			}

			// PageExists returns true for any record with this name. It sets a non-negative id for
			// an existing page that can be overwritten, and -1 for some other kind of item that
			// blocks the name.
			int overwritePageID = -1;
			if (PageExists(pageName.Text, dataFolder.RecordID, ref overwritePageID))
			{
				//Check the PageID
				if (overwritePageID < 0)
				{
					MessageBox.Show (this, "Another item with the name '" + pageName.Text + "' already exists, please try again.", "Error");
					DialogResult = DialogResult.None;
					return;
				}
				else
				{
					// Only Yes goes on; No and Cancel both keep the dialog open.
					if (MessageBox.Show ("The page name '" + pageName.Text + "' already exists, overwrite?", "Page Name Conflict", MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
					{
						DialogResult = DialogResult.None;
						return;
					}

					_overWrite = true;
					_overwriteID = overwritePageID;
				}
			}
			
			//Check for illegal chars
			string invalidCharacterString;
			if (! NameValidator.NameIsValid (NameValidator.Type.Device, pageName.Text, "Page", out invalidCharacterString))
			{
				MessageBox.Show (this, invalidCharacterString + "  Please try again.", "Error");
				DialogResult = DialogResult.None;
				return;
			}

			// The folder's record id also serves as the project id, as in the PageExists call
			// above.
			_projectID = dataFolder.RecordID;
		}

		/// <summary>
		/// Returns true when the project holds a record named pageName and sets pageID to its
		/// record id if that record is an MpsPage, or to -1 otherwise. If the project is not found
		/// it returns false and leaves pageID as it was.
		/// </summary>
		private bool PageExists (string pageName, int projectID, ref int pageID)
		{
			MpsProject project = _projContext.GetProject (projectID);
			if (project == null) //shouldn't ever happen
			{
				return false;
			}

			DataRecord record = project.GetRecord (pageName);
			if (record == null)
			{
				pageID = -1;
				return false;
			}
			else if (record is ProjectSys.MpsPage)
				pageID = record.RecordID;
			else
				pageID = -1;

			return true;
		}

		/// <summary>
		/// Keeps the button caption in line with what a save click will do: Open when a folder is
		/// selected, Save otherwise. Selecting a SymbolSet item also copies its BestString into the
		/// name box.
		/// </summary>
		private void browserCtrl_ItemSelectionChanged(object sender, PelteMex.WinControls.DvListViewItemSelectionChangedEventArgs e)
		{
			if (!e.IsSelected)
			{
				saveButton.Text = "Save";
				return;
			}

			SearchResult switem = e.Item.Tag as SearchResult;
			if (switem == null)
				return;

			if (switem.ResultType == SearchResultType.SymbolSet)
			{
				pageName.Text = switem.BestString;
				saveButton.Text = "Save";
			}
			else if (switem.ResultType == SearchResultType.Folder)
			{
				saveButton.Text = "Open";
			}
		}

		private void _browserCtrl_SearchChanged(PelteMex.LWData.SearchEntry entry)
		{
			saveButton.Text = "Save";
		}

		/// <summary>
		/// Double-clicking a single SymbolSet item works like pressing Save. DialogResult is set to
		/// OK first, so the handler's checks can reset it to None and cancel the close.
		/// </summary>
		private void _browserCtrl_ItemDoubleClick(object sender, EventArgs e)
		{
			PelteMex.LWData.SearchResult[] results = _browserCtrl.CurrentItems;
			if (results == null || results.Length != 1)
				return;

			if (results[0].ResultType == SearchResultType.SymbolSet)
			{
				this.DialogResult = DialogResult.OK;
				saveButton_Click(this, new EventArgs());
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cancelButton = new System.Windows.Forms.Button();
			this.saveButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.pageName = new System.Windows.Forms.TextBox();
			this._browserCtrl = new PelteMex.Dialogs.PageBrowser();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(579, 438);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 25);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// saveButton
			// 
			this.saveButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.saveButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.saveButton.Location = new System.Drawing.Point(498, 438);
			this.saveButton.Name = "saveButton";
			this.saveButton.Size = new System.Drawing.Size(75, 25);
			this.saveButton.TabIndex = 2;
			this.saveButton.Text = "Save";
			this.saveButton.UseVisualStyleBackColor = true;
			this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
			// 
			// label1
			// 
			this.label1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.label1.Location = new System.Drawing.Point(301, 408);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 17);
			this.label1.TabIndex = 27;
			this.label1.Text = "Page Name:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// pageName
			// 
			this.pageName.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right);
			this.pageName.Location = new System.Drawing.Point(405, 404);
			this.pageName.Name = "pageName";
			this.pageName.Size = new System.Drawing.Size(249, 20);
			this.pageName.TabIndex = 1;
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
			this._browserCtrl.MultiSelect = true;
			this._browserCtrl.Name = "_browserCtrl";
			this._browserCtrl.SuppressNavOnLoad = false;
			this._browserCtrl.SelectAfterPopulate = false;
			this._browserCtrl.ShowNoneItem = false;
			this._browserCtrl.Size = new System.Drawing.Size(662, 395);
			this._browserCtrl.SmallImageSize = new System.Drawing.Size(30, 30);
			this._browserCtrl.SplitterDistance = 249;
			this._browserCtrl.SuppressTags = true;
			this._browserCtrl.TabIndex = 0;
			this._browserCtrl.ToolBarDock = System.Windows.Forms.DockStyle.Top;
			this._browserCtrl.View = System.Windows.Forms.View.LargeIcon;
			this._browserCtrl.SearchChanged += new PelteMex.CoreDialogs.BrowserCtrlBase.SearchChangedHandler(this._browserCtrl_SearchChanged);
			this._browserCtrl.ItemSelectionChanged += new PelteMex.WinControls.DvListViewItemSelectionChangedEventHandler(this.browserCtrl_ItemSelectionChanged);
			this._browserCtrl.ItemDoubleClick += new System.EventHandler(this._browserCtrl_ItemDoubleClick);
			// 
			// PageProperties
			// 
			this.AcceptButton = this.saveButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(661, 475);
			this.Controls.Add(this._browserCtrl);
			this.Controls.Add(this.pageName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.saveButton);
			this.MinimumSize = new System.Drawing.Size(600, 400);
			this.Name = "PageProperties";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Save Page";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}

	public class SavePage : PageProperties
	{
		/// <summary>
		/// Makes sure the name box gets focus only on the first paint, once the form is on screen.
		/// </summary>
		private bool _firstPaint;

		/// <summary>
		/// Uses the parameterless base constructor, so Init runs here with no default name. The
		/// name box is still filled from page when one is given.
		/// </summary>
		public SavePage (ProjectSys.MpsContext context, Page page, bool saveAs) 
		{
			string title;
			if (saveAs)
				title = "Save Page As";
			else
				title = "Save Page";

			Init (context, page, title, null);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (!_firstPaint)
			{
				_firstPaint = true;
				pageName.Focus();
			}

			base.OnPaint (e);
		}
	}
}
