/*
 * Runs a modal dialog where the user picks a starting point (a blank item, a file, or a template
 * from a category) and names the result. On success it leaves the source and destination paths in
 * Result and sets DialogResult to OK. The left list holds items whose Tag is either a Content pane
 * or a DataFolder. Choosing one goes through createList_ItemSelectionChanged to SelectContent,
 * which swaps which pane is visible inside contentPanel. Each pane reports its current template
 * back through InternalOnTemplateChanged, which fills the details panel and enables Create. The
 * Create button, a double-click and the Enter key all run CreateContent, which reads the shared
 * _curContent and _projType.
 */
using DataManager;
using PelteMex.Atlas;
using PelteMex.Core;
using PelteMex.CoreDialogs;
using PelteMex.LWData;
using PelteMex.WinControls;
using Resources = PelteMex.CoreDialogs.Resources;
using ProjectSys;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PelteMex.Dialogs
{
	public partial class NewProject : Form
	{
		const int PAPER_OFFSET = 4;

		/// <summary>
		/// Shared application object that supplies strings, the template cache, recent-file
		/// settings and the cursor.
		/// </summary>
		private Atlas.Atlas _atlas;

		/// <summary>
		/// Pane currently shown in contentPanel; it is null until SelectContent first runs, and
		/// CreateContent does nothing while it is null.
		/// </summary>
		private Content _curContent;
		/// <summary>
		/// Kept apart from the list items because every DataFolder category item reuses this one
		/// pane; OnClosed disposes it.
		/// </summary>
		private CategorizedTemplateContent _templateContent;

		/// <summary>
		/// Thumbnail drawn by _previewBox_Paint; only SetPreviewImage replaces it.
		/// </summary>
		private Image _previewImg;
		/// <summary>
		/// Project or Template as chosen by the radio buttons; CreateContent and DefaultPath read
		/// it to pick the extension and default folder.
		/// </summary>
		private ProjectFileType _projType;

		private RecentFileList _recentTemplates;
		/// <summary>
		/// Set to true on every edit of the name box; while it is true, CreateContent asks before
		/// replacing an existing destination file.
		/// </summary>
		private bool _checkOverwrite;

		/// <summary>
		/// Stays null unless CreateContent passes every check, so Result is only meaningful after
		/// the dialog returns OK.
		/// </summary>
		private NewProjectData _newTemplateData = null;
		/// <summary>
		/// In activity mode the name box is shown, the Project/Template choice is hidden, and
		/// CreateContent uses the typed name as it stands.
		/// </summary>
		private bool _isActivity;
		public NewProjectData Result { get { return _newTemplateData; } }

		/// <summary>
		/// Private, so the dialog can only be built with an Atlas through the public constructor.
		/// </summary>
		private NewProject()
		{
		}

		/// <summary>
		/// Maps the dialog's type to the FileType that FileExtensionManager expects; any value
		/// other than Project or Template becomes CategorizedTemplate.
		/// </summary>
		static public FileType GetFileType(ProjectFileType projType)
		{
			if (projType == ProjectFileType.Project) return FileType.Project;
			if (projType == ProjectFileType.Template) return FileType.Template;
			return FileType.CategorizedTemplate;
		}

		/// <summary>
		/// Shows a wait cursor while building, since the template pane below blocks in WaitForLoad
		/// until the cache is ready.
		/// </summary>
		public NewProject(Atlas.Atlas atlas, bool fromTemplate, bool isActivity, string seedName)
		{
			_atlas = atlas;
			_atlas.Cursor = Cursors.WaitCursor;

			_projType = ProjectFileType.Project;
			_isActivity = isActivity;

			string recentFilesRegName;
			if (_projType == ProjectFileType.Project || _projType == ProjectFileType.Template)
				recentFilesRegName = atlas.AppStrings[(int)Atlas.Strings.RecentProjectsRegValue];
			else
				recentFilesRegName = atlas.AppStrings[(int)Atlas.Strings.RecentActivitiesRegValue];

			// The recent list is loaded and handed to the template cache before
			// CategorizedTemplateContent is built, so the cache's recent folder already holds
			// these files when AddCategories lists it.
			_recentTemplates = new AtlasRecentFileList(atlas.MaxRecentProjects, recentFilesRegName, atlas.AppMngr);
			_recentTemplates.Load();
			atlas.TemplateCache.AddRecentProjects(_recentTemplates);

			// Must run before any control field is touched, because it creates every control.
			InitializeComponent();
			this.SuspendLayout();

			// The Project/Template choice applies only to projects, and the name box only to
			// activities.
			_asProjectBtn.Visible = !_isActivity;
			_asTemplateBtn.Visible = !_isActivity;
			_createAsLbl.Visible = !_isActivity;

			_locationTB.Visible = _isActivity;
			_fileNameLbl.Visible = _isActivity;

			Text = _isActivity ? "New Activity" : "New Project";

			// A seed name fills the name box in advance, which raises TextChanged and so enables
			// Create.
			if (!string.IsNullOrEmpty(seedName))
				_locationTB.Text = seedName;

            // Four fixed groups; the Blank, Recent and All items go in the first, From File goes
            // in Other, and AddCategories fills the two middle groups.
            var allActivitiesGroup = new ListViewGroup("All Activities", HorizontalAlignment.Left);
            allActivitiesGroup.Name = "All Activities";
            _viewList.Groups.Add(allActivitiesGroup);

            var activityTypeGroup = new ListViewGroup("Activity Type", HorizontalAlignment.Left);
            activityTypeGroup.Name = "Activity Type";
            _viewList.Groups.Add(activityTypeGroup);

            var instructionalAreaGroup = new ListViewGroup("Instructional Area", HorizontalAlignment.Left);
            instructionalAreaGroup.Name = "Instructional Area";
            _viewList.Groups.Add(instructionalAreaGroup);

            var otherGroup = new ListViewGroup("Other", HorizontalAlignment.Left);
            otherGroup.Name = "Other";
            _viewList.Groups.Add(otherGroup);

			// Each pane adds its own control to contentPanel; its list item carries the pane in
			// Tag so a selection can find it.
			BlankContent cont = new BlankContent(contentPanel, "Blank", this, atlas);
			cont.ItemDoubleClick += new EventHandler(cont_ItemDoubleClick);
			ListViewItem listItem = _viewList.Items.Add(cont.Name);
			listItem.Tag = cont;
			listItem.Group = allActivitiesGroup;

			FromFileContent fromFileContent = new FromFileContent(contentPanel, "From File...", this, atlas);
			fromFileContent.ItemDoubleClick += new EventHandler(cont_ItemDoubleClick);
			ListViewItem fromFileItem = _viewList.Items.Add(fromFileContent.Name);
			fromFileItem.Tag = fromFileContent;
			fromFileItem.Group = otherGroup;

			// This pane gets no list item of its own: AddCategories adds one item per DataFolder,
			// and selecting any of them brings this pane into view.
			_templateContent = new CategorizedTemplateContent(contentPanel, "View", this, atlas);
			_templateContent.ItemDoubleClick += new EventHandler(cont_ItemDoubleClick);

			_templateContent.AddCategories(_viewList, allActivitiesGroup, activityTypeGroup, instructionalAreaGroup);

			// Marks the Blank item as the starting choice.
			listItem.Selected = true;

			this.ResumeLayout(false);
			_atlas.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Wraps a path in a cache record whose friendly name is the file name without its
		/// extension, e.g. "Lessons\Quiz.abc" shows as "Quiz"; a null or empty path clears the
		/// details and disables Create.
		/// </summary>
		public void InternalOnTemplateChanged(string template)
		{
			if (string.IsNullOrEmpty(template))
			{
				InternalOnTemplateChanged(null as ProjectCacheRecord);
			}
			else
			{
				ProjectCacheRecord record = new ProjectCacheRecord(template, Path.GetFileNameWithoutExtension(template), null);
				InternalOnTemplateChanged(record);
			}
		}

		/// <summary>
		/// Swaps the extension for the sample extension, e.g. "Lessons\Quiz.abc" with sample
		/// extension ".xyz" gives "Lessons\Quiz.xyz"; it returns null when either part is missing.
		/// </summary>
		private string GetSampleFileName(string templateFileName)
		{
			if (string.IsNullOrEmpty(templateFileName))
				return null;

			string sampleExtension = FileExtensionManager.GetDefaultExtension(FileType.CategorizedTemplateSample);
			if (string.IsNullOrEmpty(sampleExtension))
				return null;

			return Path.ChangeExtension(templateFileName, sampleExtension);
		}

		private string GetSampleFileName(ProjectCacheRecord record)
		{
			return GetSampleFileName(record.Name);
		}

		private bool HasSampleFile(ProjectCacheRecord record)
		{
			string filename = GetSampleFileName(record);
			if (string.IsNullOrEmpty(filename))
				return false;
			return File.Exists(filename);
		}

		/// <summary>
		/// Fills the details panel from a record, reading properties and the thumbnail from the
		/// file when it exists.
		/// </summary>
		public void InternalOnTemplateChanged(ProjectCacheRecord record)
		{
			// Any record, even one without a file such as Blank, enables Create; only null
			// disables it.
			bool createBtnEnable = record != null;
			bool hasSample = false;
			bool accessWarning = false;

			if (record != null)
			{
				// A record with no path or a missing file gets no thumbnail and no sample flag.
				if (!string.IsNullOrEmpty(record.Name) && File.Exists(record.Name))
				{
					hasSample = record.IsSample;

					MpsManager manager = new MpsManager();
					if (manager.Open(record.Name, FileAccess.Read))
					{
						// Properties are read only once per record and cached on it, but the
						// thumbnail is reloaded on every call.
						if (record.PropertyList == null)
							record.PropertyList = manager.RootProject.Properties.Clone();

						SetPreviewImage(manager.RootProject.LoadThumbnail());

						// The file is opened read-only and closed right after, so nothing stays
						// locked while the dialog is open.
						manager.Close();
					}
				}
				else
				{
					SetPreviewImage(null);
				}

				_templateNameLbl.Text = record.FriendlyName;

				// Without cached properties, the text fields are cleared so a previous template's
				// text does not show.
				if (record.PropertyList != null)
				{
					_authorLbl.Text = record.PropertyList[ContentPropertyList.Type.Author];
					_descLbl.Text = record.PropertyList[ContentPropertyList.Type.Description];
					_tagsLbl.Text = record.PropertyList[ContentPropertyList.Type.Keywords];

				    string accessRequirementStr = record.PropertyList[ContentPropertyList.Type.AccessNeed];
				    if(!string.IsNullOrEmpty(accessRequirementStr))
                        bool.TryParse(accessRequirementStr, out accessWarning);					 
				}
				else
				{
					_authorLbl.Text = "";
					_descLbl.Text = "";
					_tagsLbl.Text = "";
				}
			}

			// With a null record the labels keep their old text but are hidden below.
			createButton.Enabled = createBtnEnable;

			_templateNameLbl.Visible = createBtnEnable;
			_authorTitle.Visible = createBtnEnable;
			_authorLbl.Visible = createBtnEnable;
			_descLbl.Visible = createBtnEnable;
			_descTitle.Visible = createBtnEnable;
			_tagsLbl.Visible = createBtnEnable;
			_tagsTitle.Visible = createBtnEnable;
			_previewBox.Visible = createBtnEnable;

			// The sample label is shown only for a record that exists on disk and is flagged as a
			// sample.
			_sampleLbl.Visible = hasSample;
		}

		/// <summary>
		/// Any type other than Project uses the template folder.
		/// </summary>
		private string DefaultPath()
		{
			if (_projType == ProjectFileType.Project)
				return _atlas.AppStrings[(int)Atlas.Strings.DefaultProjectPath];
			return _atlas.AppStrings[(int)Atlas.Strings.DefaultTemplatePath];
		}

		/// <summary>
		/// Every early return sets DialogResult to None so the form stays open for the user to
		/// correct the input.
		/// </summary>
		private void CreateContent(bool useSample)
		{
			// A pane can refuse silently; BlankContent refuses unless exactly one item is
			// selected.
			if (_curContent == null || !_curContent.ValidateResult())
				return;

			string filename = _locationTB.Text;

			if (string.IsNullOrEmpty(filename))
			{
				string entryType = "file name";
				if (_isActivity)
					entryType = "name";
				MessageBox.Show(this, "You must enter a " + entryType + ".", "Error");
				DialogResult = DialogResult.None;
				_locationTB.Focus();
				return;
			}

			string errorMsg = null;
			string destFilename = null;

			// Projects get a forced extension and default folder, e.g. "Quiz" with default ".abc"
			// becomes "<DefaultPath>\Quiz.abc", while "Quiz.txt" becomes "Quiz.txt.abc".
			if (!_isActivity)
			{
				string ext = Path.GetExtension(filename);
				string appropriateExt = FileExtensionManager.GetDefaultExtension(GetFileType(_projType));
				if (string.IsNullOrEmpty(ext) || !String.Equals(ext, appropriateExt, StringComparison.OrdinalIgnoreCase))
					filename += appropriateExt;

				if (string.IsNullOrEmpty(Path.GetDirectoryName(filename)))
					filename = Path.Combine(DefaultPath(), filename);

				if (!NameValidator.NameIsValid(NameValidator.Type.Path, filename, "Location", out errorMsg))
				{
					MessageBox.Show(errorMsg, "Error");
					DialogResult = DialogResult.None;
					return;
				}

				// A full path is needed both for the existence check and for comparing against the
				// open project.
				destFilename = Path.GetFullPath(filename);
				if (_checkOverwrite && File.Exists(destFilename))
				{
					if (MessageBox.Show(destFilename + " already exists.\n  Do you want to replace it?", "Error", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
					{
						DialogResult = DialogResult.None;
						return;
					}
				}
			}
			else
			{
				// Activities skip extension, folder and overwrite handling; the name is passed
				// through as typed.
				destFilename = filename;
			}

			// The Blank item has no file, so the source can be null; then the source checks are
			// skipped and Result carries a null SrcFilename.
			string srcFilename = useSample ? GetSampleFileName(_curContent.Filename) : _curContent.Filename;
			if (!string.IsNullOrEmpty(srcFilename))
			{
				if (!NameValidator.NameIsValid(NameValidator.Type.Path, srcFilename, "Template", out errorMsg))
				{
					MessageBox.Show(errorMsg, "Error");
					DialogResult = DialogResult.None;
					return;
				}

				if (!File.Exists(srcFilename))
				{
					MessageBox.Show(srcFilename + " cannot be found.  Please choose another template", "Error");
					DialogResult = DialogResult.None;
					return;
				}

				// The comparison is an exact string match of the two full paths.
				if (!_isActivity && !string.IsNullOrEmpty(_atlas.CurrentProject) &&
					Object.Equals(Path.GetFullPath(_atlas.CurrentProject), destFilename))
				{
					MessageBox.Show(destFilename + " is currently open.  Please close the project before copying over it", "Error");
					DialogResult = DialogResult.None;
					return;
				}

				// Only a real source file is recorded as recent.
				_recentTemplates.Add(srcFilename, true);
			}

			// Result is built only after all checks pass, so a cancelled or failed attempt leaves
			// it unchanged.
			_newTemplateData = new NewProjectData();
			_newTemplateData.SrcFilename = srcFilename;
			_newTemplateData.DestFilename = destFilename;
			_newTemplateData.Type = _projType;

			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Reselecting the current pane does nothing. The new pane is shown before the old one is
		/// hidden, and its Show(true) pushes its template into the details panel.
		/// </summary>
		private void SelectContent(Content cont)
		{
			if (cont == _curContent)
				return;

			if (cont != null)
				cont.Show(true);
			if (_curContent != null)
				_curContent.Show(false);

			// Load runs after Show and only once per pane, so a pane's first Show may see it still
			// empty; BlankContent fills its list in OnLoad.
			_curContent = cont;
			if (_curContent != null)
				_curContent.Load();
		}

		/// <summary>
		/// A null image disposes the current thumbnail and clears it; any other image becomes the
		/// thumbnail. Both cases repaint the preview.
		/// </summary>
		private void SetPreviewImage(Image img)
		{
			if (img == null && _previewImg != null)
			{
				_previewImg.Dispose();
				_previewImg = null;
				_previewBox.Invalidate();
				return;
			}

			_previewImg = img;
			_previewBox.Invalidate();
		}

		private string GetUniqueFileName(string path)
		{
			string folder = Path.GetDirectoryName(path);
			string fileName = Path.GetFileNameWithoutExtension(path);
			string extension = Path.GetExtension(path);

			const int MAX_ATTEMPTS = 20;
			for (int attemp = 1; attemp < MAX_ATTEMPTS; ++attemp)
			{
				if (!File.Exists(path))
					return path;

				path = Path.Combine(folder, fileName + attemp + extension);
			}

			//we should never get here, but, if we do, return null
			return null;
		}

		/// <summary>
		/// The content chosen in the constructor is shown again once the lists have handles: Mono's
		/// list view reports no selected items before then, so Create would stay disabled.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// _curContent is assumed to be set by this point.
			_curContent.Show(true);
		}

		protected override void OnClosed(EventArgs e)
		{
			_templateContent.Dispose();
			base.OnClosed(e);
		}

		private void _asProjectBtn_CheckedChanged(object sender, EventArgs e)
		{
			_projType = ProjectFileType.Project;
		}

		private void _asTemplateBtn_CheckedChanged(object sender, EventArgs e)
		{
			_projType = ProjectFileType.Template;
		}

		/// <summary>
		/// Deselection events, raised for the item losing the selection, are ignored so only the
		/// new item is handled.
		/// </summary>
		private void createList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (!e.IsSelected) return;
			Content cont = null;
			// A Content tag selects that pane. Any other tag (a DataFolder from AddCategories)
			// re-roots the shared template pane at that folder.
			if (e.Item.Tag is Content)
			{
				cont = e.Item.Tag as Content;
			}
			else
			{
				_templateContent.OnCategoryChanged(e.Item.Tag);
				cont = _templateContent;
			}

			_headerBtn.Text = e.Item.Text;

            SelectContent(cont);
		}

		private void _browseBtn_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.Filter = FileExtensionManager.GetWinFileDlgFilter(GetFileType(_projType));
			saveFileDialog.OverwritePrompt = true;
			saveFileDialog.InitialDirectory = DefaultPath();

			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				_locationTB.Text = saveFileDialog.FileName;
				_checkOverwrite = false;
			}
		}

		/// <summary>
		/// Draws the thumbnail inside the page-frame image, centred horizontally and aligned to the
		/// top of the box.
		/// </summary>
		private void _previewBox_Paint(object sender, PaintEventArgs e)
		{
			WinControl.DrawFramedImage(e.Graphics, new WinControl.ImgFrame(Resources.PageFrame, new Padding(6, 6, 6, 6), new Padding(1, 1, 6, 6)), _previewImg, _previewBox.ClientRectangle, HorizontalJust.Center, VerticalJust.Top);
		}

		/// <summary>
		/// Raised by every pane, so a double-click acts like pressing Create.
		/// </summary>
		private void cont_ItemDoubleClick(object sender, EventArgs e)
		{
			CreateContent(false); //double-clikc selection should never use the sample template
		}

		private void createButton_Click(object sender, EventArgs e)
		{
			CreateContent(false); //button selection should never use the sample template
		}

		/// <summary>
		/// Typing re-enables Create by text alone, overriding the template-based state until the
		/// next template change.
		/// </summary>
		private void _locationTB_TextChanged(object sender, EventArgs e)
		{
			createButton.Enabled = !string.IsNullOrEmpty(_locationTB.Text);
			_checkOverwrite = true;
		}

		private void _fileNameTB_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!NameValidator.KeyPressValid(NameValidator.Type.File, e.KeyChar))
				e.Handled = true;
		}

		/// <summary>
		/// Disallowed path characters are dropped. Enter is swallowed and runs Create instead of
		/// reaching the text box.
		/// </summary>
		private void _locationTB_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (!NameValidator.KeyPressValid(NameValidator.Type.Path, e.KeyChar))
				e.Handled = true;
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				CreateContent(false); //return selection should never use the sample template
			}
		}

		/// <summary>
		/// The description label cuts long text with an ellipsis, so the tooltip shows the full
		/// text.
		/// </summary>
		private void _descLbl_TextChanged(object sender, EventArgs e)
		{
			_toolTip.SetToolTip(_descLbl, _descLbl.Text);
		}

		#region Templates

		/// <summary>
		/// Base for the right-hand panes: a one-time lazy Load, a Show toggle, the selected file
		/// (none by default), a validity check (always valid by default) and a double-click event
		/// that the dialog listens to.
		/// </summary>
		class Content
		{
			protected string _name;
			protected bool _loaded;
			protected Atlas.Atlas _atlas;
			protected NewProject _owner;

			public string Name { get { return _name; } }
			public virtual string Filename { get { return null; } }

			public Content(string name, NewProject owner, Atlas.Atlas atlas)
			{
				_atlas = atlas;
				_owner = owner;
				_name = name;
			}

			/// <summary>
			/// The _loaded flag makes OnLoad run at most once, however often the pane is selected.
			/// </summary>
			public void Load()
			{
				if (_loaded)
				{
					return;
				}
				_loaded = true;
				OnLoad();
			}

			public virtual void Show(bool show)
			{
			}

			public virtual void Dispose()
			{
			}

			public event EventHandler ItemDoubleClick;

			public virtual bool ValidateResult()
			{
				return true;
			}

			protected virtual void OnLoad()
			{
			}

			/// <summary>
			/// Raises the event only when a handler is attached, because raising an event with no
			/// handlers would throw.
			/// </summary>
			protected void OnItemDoubleClick(object sender, EventArgs e)
			{
				if (ItemDoubleClick != null)
					ItemDoubleClick(sender, e);
			}
		}

		/// <summary>
		/// A large-icon list holding one "Blank" item with no file behind it.
		/// </summary>
		class BlankContent : Content
		{
			private ListView _list;
			private ListViewGroup _blankGroup;
			private ListViewGroup _recentGroup;

			/// <summary>
			/// Gives the file only when exactly one item is selected; the Blank item has no Tag, so
			/// the result is null.
			/// </summary>
			public override string Filename
			{
				get
				{
					if(_list.SelectedItems.Count != 1)
						return null;
					return _list.SelectedItems[0].Tag as string;
				}
			}

			public BlankContent(Panel panel, string name, NewProject owner, Atlas.Atlas atlas)
				: base(name, owner, atlas)
			{
				_list = new ListView();
				_list.Dock = DockStyle.Fill;
				_list.HideSelection = false;
				// Shares the dialog's image list; the Blank item uses image 0.
				_list.LargeImageList = _owner.blankImageList;
				_list.Visible = false;
				_list.Location = new System.Drawing.Point(0, 0);
				_list.View = View.LargeIcon;
				_list.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(_list_ItemSelectionChanged);
				_list.DoubleClick += new EventHandler(_list_DoubleClick);

				_blankGroup = new ListViewGroup("Blank", HorizontalAlignment.Left);
				_list.Groups.Add(_blankGroup);

				panel.Controls.Add(_list);
			}

			public override bool ValidateResult()
			{
				if (_list.SelectedItems.Count != 1)
					return false;

				return true;
			}

			/// <summary>
			/// Showing the pane refreshes the details, because another pane may have changed them
			/// while this one was hidden.
			/// </summary>
			public override void Show(bool show)
			{
				_list.Visible = show;
				if (show)
					OnTemplateChange();
			}

			/// <summary>
			/// Adds and selects the single Blank item, so ValidateResult passes without a click.
			/// </summary>
			protected override void OnLoad()
			{
				ListViewItem item = _list.Items.Add("Blank", 0);
				item.Group = _blankGroup;
				item.Selected = true;
			}

            /// <summary>
            /// A selected item with no file becomes a record that has only a friendly name, so the
            /// details show "Blank" and Create is enabled. With nothing selected, the null path
            /// clears the details.
            /// </summary>
            private void OnTemplateChange()
			{
				if (String.IsNullOrEmpty(Filename) && _list.SelectedItems.Count > 0)
				{
					ProjectCacheRecord record = new ProjectCacheRecord(null, _list.SelectedItems[0].Text, null);
					_owner.InternalOnTemplateChanged(record);
				}
				else
				{
					_owner.InternalOnTemplateChanged(Filename);
				}
			}

			private void _list_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
			{
				OnTemplateChange();
			}

			private void _list_DoubleClick(object sender, EventArgs e)
			{
				OnItemDoubleClick(sender, e);
			}
		}
        
		/// <summary>
		/// One ProjectBrowser serves every category; choosing a category changes the cache's search
		/// root rather than building a new browser.
		/// </summary>
		class CategorizedTemplateContent : Content
			{
				private ProjectBrowser _templateBrowser;
				private ProjectCache _templateCache;

				public override string Filename
				{
					get { ProjectCacheRecord record = CurrentTemplate; return record != null ? record.Name : null; }
				}

				/// <summary>
				/// Uses the first current result, since the browser is single-select; it returns
				/// null when nothing is selected or the result has no record.
				/// </summary>
				private ProjectCacheRecord CurrentTemplate
				{
					get
					{
						SearchResult[] results = _templateBrowser.CurrentItems;
						if (results == null || results.Length == 0)
							return null; //nothing currently selected				
						ProjectCacheRecord record = results[0].ResultObject as ProjectCacheRecord;
						if (record == null)
							return null; //no record for this item (e.g. missing file)

						return record;
					}
				}

				/// <summary>
				/// Blocks until the template cache has loaded, then adds the blank project and
				/// clears the search root until a category is chosen.
				/// </summary>
				public CategorizedTemplateContent(Panel panel, string name, NewProject owner, Atlas.Atlas atlas)
					: base(name, owner, atlas)
				{
					ProjectFileType projType = ProjectFileType.Template;

					_templateCache = _atlas.TemplateCache;
					_templateCache.WaitForLoad();

					_templateCache.AddBlankProject();

					_templateCache.SetSearchRoot(null);

					_templateBrowser = new ProjectBrowser(projType);
					_templateBrowser.Dock = DockStyle.Fill;
					_templateBrowser.Location = new System.Drawing.Point(0, 0);
					_templateBrowser.MultiSelect = false;
					_templateBrowser.HideTaskPanel = true;
					_templateBrowser.SuppressNavOnLoad = true;
					_templateBrowser.ShowTaskButton = false;
					_templateBrowser.Visible = false;
					_templateBrowser.SelectAfterPopulate = true;
					_templateBrowser.ItemSelectionChanged += new DvListViewItemSelectionChangedEventHandler(_pageBrowser_ItemSelectionChanged);
					_templateBrowser.ItemDoubleClick += new EventHandler(_pageBrowser_ItemDoubleClick);
					_templateBrowser.AppManager = _atlas.AppMngr;
					panel.Controls.Add(_templateBrowser);
				}

				/// <summary>
				/// Only the two known top-level folders are expanded, each child folder becoming
				/// one item tagged with that folder; other top-level folders are ignored. Recent
				/// and All are always added to the first group.
				/// </summary>
				public ListViewItem AddCategories(ListView list, ListViewGroup AllActivitiesGroup, ListViewGroup ActivityTypeGroup, ListViewGroup InstructionalAreaGroup)
				{
					if (null == list)
						return null;

					ListViewItem keepSelectedProject = null;

					foreach (DataFolder parentFolder in _templateCache.RootFolder.FolderCollection)
					{
						if (parentFolder.Name == "By Activity Type")
						{
							foreach (DataFolder childFolder in parentFolder.FolderCollection)
							{
								ListViewItem item = list.Items.Add(childFolder.Name);
								item.Tag = childFolder;
                                item.Group = ActivityTypeGroup;
							}
						}
						else if (parentFolder.Name == "By Instructional Area")
						{
							foreach (DataFolder childFolder in parentFolder.FolderCollection)
							{
								ListViewItem item = list.Items.Add(childFolder.Name);
								item.Tag = childFolder;
                                item.Group = InstructionalAreaGroup;
							}
						}
					}

					ListViewItem recentTpl = list.Items.Add(_templateCache.RecentProjectsFolder.Name);
					recentTpl.Tag = _templateCache.RecentProjectsFolder;
	                recentTpl.Group = AllActivitiesGroup;

					ListViewItem allTpl = list.Items.Add(_templateCache.AllProjectsFolder.Name);
					allTpl.Tag = _templateCache.AllProjectsFolder;
	                allTpl.Group = AllActivitiesGroup;

					return keepSelectedProject;
				}

				/// <summary>
				/// Ignores anything that is not a DataFolder, so a non-folder tag leaves the
				/// current root in place.
				/// </summary>
				public void OnCategoryChanged(object data)
				{
					if (null == data)
						return;
					DataFolder folder = data as DataFolder;
					if (folder == null)
						return;

					SetActiveRoot(folder);
				}

				/// <summary>
				/// Showing the pane reports its selected template, or null to disable Create when
				/// nothing is selected.
				/// </summary>
				public override void Show(bool show)
				{
					_templateBrowser.Visible = show;
					if (show)
						_owner.InternalOnTemplateChanged(CurrentTemplate);
				}

				/// <summary>
				/// Narrows the cache search to the folder, then clears the browser history and goes
				/// Home so the view restarts at that folder.
				/// </summary>
				private void SetActiveRoot(DataFolder activeRoot)
				{
					_templateCache.SetSearchRoot(activeRoot);
					_templateBrowser.ClearHistory();
					_templateBrowser.Home();
				}

				/// <summary>
				/// Every selection change in the browser refreshes the dialog's details and the
				/// Create state.
				/// </summary>
				private void _pageBrowser_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
				{
					_owner.InternalOnTemplateChanged(CurrentTemplate);
				}

				private void _pageBrowser_ItemDoubleClick(object sender, EventArgs e)
				{
					OnItemDoubleClick(sender, e);
				}
			}

		/// <summary>
		/// Wraps a file-picking pane; its chosen file becomes the source for Create.
		/// </summary>
		class FromFileContent : Content
		{
			private ExistingContentPane _filePane;

			public override string Filename
			{
				get { return _filePane.FileName; }
			}

			public FromFileContent(Panel panel, string name, NewProject owner, Atlas.Atlas atlas)
				: base(name, owner, atlas)
			{
				_filePane = new ExistingContentPane(atlas);
				_filePane.Dock = DockStyle.Fill;
				_filePane.Location = new System.Drawing.Point(0, 0);
				_filePane.Visible = false;
				_filePane.FileChanged += new EventHandler(_filePane_FileChanged);

				panel.Controls.Add(_filePane);
			}

			/// <summary>
			/// GetFile is called on every Show, not only the first.
			/// </summary>
			public override void Show(bool show)
			{
				_filePane.Visible = show;
				if (show)
					_filePane.GetFile();
			}

			private void _filePane_FileChanged(object sender, EventArgs e)
			{
				// The new file name goes through the string overload, so a cleared name disables
				// Create.
				_owner.InternalOnTemplateChanged(_filePane.FileName);
			}
		}

		#endregion
	}
}
