/*
 * Collects a new page's name and one creation source, then returns them as a NewPageData after
 * Create or a double-click. The left list holds fixed entries and template categories. Each
 * entry's Tag is a pane object or a template folder, and all panes share one content panel.
 * Selecting an entry calls SelectContent, which shows the new pane, hides the old one, and loads
 * the new pane once. Each pane pushes its current choice into the shared preview panel through
 * InternalOnTemplateChanged. CreateContent asks the active pane to validate, checks the name, then
 * fills the reused _resultData. The orientation radios write a setting in the host's settings
 * cache that BlankContent reads back when it sizes a blank page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ProjectSys;
using DataManager;
using PelteMex.AppManager;
using PelteMex.Core;
using PelteMex.Atlas;
using PelteMex.CoreDialogs;
using PelteMex.LWData;
using PelteMex.WinControls;
using Resources = PelteMex.CoreDialogs.Resources;

namespace PelteMex.Dialogs
{
    /// <summary>
    /// Modal dialog that collects a page name plus one creation source, and returns them through
    /// Result after the Create button or a double-click.
    /// </summary>
    public class NewPage : Form
    {
        /// <summary>
        /// Host object that supplies the cursor, the settings cache holding the orientation
        /// default, the template cache, and the app manager handed to the child browsers.
        /// </summary>
        private PelteMex.Atlas.Atlas _atlas;
        /// <summary>
        /// The pane now shown, or null before the first selection. Only SelectContent assigns it,
        /// and both Result and CreateContent depend on it.
        /// </summary>
        private Content _curContent;
        /// <summary>
        /// Kept apart from the list tags because category items carry folder tags, not Content
        /// tags, and all of them resolve to this single pane. It is also the pane OnClosed calls
        /// Dispose on.
        /// </summary>
        private NewPage.TemplateContent _templateContent;
        
        private ListView _viewList;
        private Button cancelButton;
        private Button createButton;
        private Panel contentPanel;
        /// <summary>
        /// One-image list that BlankContent uses as its large-icon list. Every item there is added
        /// with image index 0.
        /// </summary>
        private ImageList blankImageList;
        private System.ComponentModel.IContainer components;
        private Panel panel1;
        private Label _templateNameLbl;
        /// <summary>
        /// Image drawn by _previewBox_Paint. It is changed only through SetPreviewImage.
        /// </summary>
        private Image _previewImg;
        private Label _tagsTitle;
        private Label _descLbl;
        private Label _descTitle;
        private Label _authorLbl;
        private Label _authorTitle;
        private Label _tagsLbl;
        private Button button1;
        private Button _headerBtn;
        private ColumnHeader columnHeader1;
        private Panel _previewBox;
        private Label label5;
        private Label label3;
        private TextBox _pageName;
        /// <summary>
        /// Created once in the constructor and reused across attempts. CreateContent clears and
        /// refills it, and Result returns this same instance.
        /// </summary>
        private NewPageData _resultData; 
        private ToolTip _toolTip;
        private Label _sampleLbl;
        private RadioButton _landscapeRadioBtn;
        private RadioButton _portraitRadioBtn;
        private Label _accessLbl;

        /// <summary>
        /// Null until some source pane has been selected. Otherwise it holds the data filled in by
        /// the last successful CreateContent.
        /// </summary>
        public NewPageData Result
        {
            get
            {
                if (_curContent == null)
                    return null;

                return _resultData;
            }
        }


        /// <summary>
        /// Leaves _atlas, _resultData and every control unset, because InitializeComponent is not
        /// called here.
        /// </summary>
        private NewPage()
        {
        }

        /// <summary>
        /// The wait cursor covers TemplateContent construction, which blocks until the template
        /// cache has finished loading.
        /// </summary>
        public NewPage(PelteMex.Atlas.Atlas atlas, string pageName, bool fromTemplate)
        {
            _atlas = atlas;
            _atlas.Cursor = Cursors.WaitCursor;

            _resultData = new NewPageData();
            
            // Must run before any control field is used below, since it creates the list, the
            // content panel, the labels and the radios.
            InitializeComponent();

            // Layout stays suspended while the groups and items are added, so the list is laid out
            // once.
            SuspendLayout();

            // This is the caller's suggested name. The user may edit it, and CreateContent
            // validates whatever text is in the box.
            _pageName.Text = pageName;

            ListViewGroup allActivitiesGroup = new ListViewGroup("All Pages", HorizontalAlignment.Left);
            // The header text and Name differ. Name is the key in the Groups collection, while the
            // header text is what the user sees.
            allActivitiesGroup.Name = "All Activities";
            _viewList.Groups.Add(allActivitiesGroup);

            ListViewGroup activityTypeGroup = new ListViewGroup("Activity Type", HorizontalAlignment.Left);
            activityTypeGroup.Name = "Activity Type";
            _viewList.Groups.Add(activityTypeGroup);

            ListViewGroup instructionalAreaGroup = new ListViewGroup("Instructional Area", HorizontalAlignment.Left);
            instructionalAreaGroup.Name = "Instructional Area";
            _viewList.Groups.Add(instructionalAreaGroup);
            
            ListViewGroup otherGroup = new ListViewGroup("Other", HorizontalAlignment.Left);
            otherGroup.Name = "Other";
            _viewList.Groups.Add(otherGroup);

            // The pane's own list stays empty until Load runs on its first selection.
            BlankContent blankCont = new NewPage.BlankContent(contentPanel, "Blank", this, atlas);
            blankCont.ItemDoubleClick += new EventHandler(cont_ItemDoubleClick);
            // Items.Add returns the new item so its group and Tag can be set.
            // createList_ItemSelectionChanged uses the Tag to find this pane.
            ListViewItem blankItem = _viewList.Items.Add(blankCont.Name);
            blankItem.Group = allActivitiesGroup;
            blankItem.Tag = blankCont;

            // This sets the radio from the stored setting. Its CheckedChanged handler then writes
            // the same value back, so the round trip leaves the setting unchanged.
            if (_atlas.AppMngr.SettingsCache.PageOrientationDefault.Equals("Portrait"))
            {
                _portraitRadioBtn.Checked = true;
            }
            else
            {
                // InitializeComponent already checks Landscape, so this assignment raises no
                // CheckedChanged and the stored value is not rewritten.
                _landscapeRadioBtn.Checked = true; 
            }

            // No file prompt appears here. FromFileContent asks for a file only when its pane is
            // shown.
            FromFileContent fileCont = new NewPage.FromFileContent(contentPanel, "From File...", this, atlas);
            fileCont.ItemDoubleClick += new EventHandler(cont_ItemDoubleClick);
            ListViewItem fileItem = _viewList.Items.Add(fileCont.Name);
            fileItem.Tag = fileCont;
            fileItem.Group = otherGroup;

            PageContent pageCont = new NewPage.PageContent(contentPanel, "Like Page", this, atlas);
            pageCont.ItemDoubleClick += new EventHandler(cont_ItemDoubleClick);
            ListViewItem pageItem = _viewList.Items.Add(pageCont.Name);
            pageItem.Tag = pageCont;
            pageItem.Group = otherGroup;

            // The name "View" is never added to the list. This pane's list entries come from
            // AddCategories.
            _templateContent = new NewPage.TemplateContent(contentPanel, "View", this, atlas);
            _templateContent.ItemDoubleClick += new EventHandler(cont_ItemDoubleClick);
            // Categories are appended after the fixed items, so Blank is always the first entry in
            // the list.
            ListViewItem templateItem = _templateContent.AddCategories(_viewList, allActivitiesGroup, activityTypeGroup, instructionalAreaGroup);      
            
            // Selecting an item raises ItemSelectionChanged, which shows and loads the matching
            // pane. The dialog therefore opens with a pane already active.
            if (fromTemplate && templateItem != null)
            {
                // AddCategories returns the all-projects folder item, so opening from a template
                // starts with every template listed.
                templateItem.Selected = true;            
            }
            else
            {
                blankItem.Selected = true;
            }

            // Passing false ends the suspension without forcing an immediate layout pass.
            ResumeLayout(false);

            _atlas.Cursor = Cursors.Default;
        }

        /// <summary>
        /// An empty path clears the preview and disables Create. A path is wrapped in a record with
        /// its file name as the friendly name, e.g. "C:\x\Chart.mps" shows as "Chart".
        /// </summary>
        public void InternalOnTemplateChanged(string template)
        {
            if (string.IsNullOrEmpty(template))
            {
                // The cast selects the ProjectCacheRecord overload. A bare null would be ambiguous
                // between the two one-argument overloads.
                InternalOnTemplateChanged((ProjectCacheRecord)null);
            }
            else
            {
                // The property list is left null, so the three-argument overload opens the file to
                // read the properties and the thumbnail.
                ProjectCacheRecord mpsPage = new ProjectCacheRecord(template,
                    Path.GetFileNameWithoutExtension(template), null);
                InternalOnTemplateChanged(mpsPage);
            }
        }

        public void InternalOnTemplateChanged(ProjectCacheRecord record)
        {
            // No thumbnail is supplied. The file is therefore opened for the thumbnail and
            // properties whenever the name is an existing file.
            InternalOnTemplateChanged(record, null);                
        }

        /// <summary>
        /// A null record hides every preview field and disables Create. The file is opened only
        /// when the thumbnail or the properties were not supplied.
        /// </summary>
        public void InternalOnTemplateChanged(ProjectCacheRecord record, Image thumb)
        {
            // Starts false, so a null record hides the sample label.
            bool isSample = false;
            bool suppress = false;

            if (record != null)
            {
                Image img = thumb;
                isSample = record.IsSample;

                if ((thumb == null) || (record.PropertyList == null))
                {
                    // Recent files, template records and chosen files carry real paths here. Blank
                    // sizes and Like Page records have a null Name and skip this block.
                    if (!string.IsNullOrEmpty(record.Name) && File.Exists(record.Name))
                    {
                        // Opened read-only. If Open fails, img keeps the supplied thumb, which may
                        // be null, and PropertyList keeps its old value.
                        MpsManager mngr = new MpsManager();

                        if (mngr.Open(record.Name, FileAccess.Read))
                        {
                            // The cloned properties are stored on the record, so a later call with
                            // the same record does not reopen the file for them.
                            if (record.PropertyList == null)
                            {
                                 record.PropertyList = mngr.RootProject.Properties.Clone();
                             }

                            if (thumb == null)
                            {
                                img = mngr.RootProject.LoadThumbnail();
                            }
                            // The thumbnail and cloned properties were read before this point and
                            // are used after the manager is closed.
                            mngr.Close();
                        }
                    }                    
                }

                // A record whose name is not an existing file gets no image here, which clears the
                // preview. Blank page sizes take this path.
                SetPreviewImage(img);

                // For a string path this is the file name without extension. For records built in
                // the panes it is the item text or the page name.
                _templateNameLbl.Text = record.FriendlyName;

                if (record.PropertyList != null)
                {
                    _authorLbl.Text = record.PropertyList[ContentPropertyList.Type.Author];
                    _descLbl.Text = record.PropertyList[ContentPropertyList.Type.Description];
                    _tagsLbl.Text = record.PropertyList[ContentPropertyList.Type.Tags];

                    // An empty or missing value leaves suppress false. TryParse also yields false
                    // for any text that is not a boolean.
                    if (!string.IsNullOrEmpty(record.PropertyList[ContentPropertyList.Type.SuppressPage]))
                    {
                        bool.TryParse(record.PropertyList[ContentPropertyList.Type.SuppressPage], out suppress);
                    }
                }
                else
                {
                    _authorLbl.Text = "";
                    _descLbl.Text = "";
                    _tagsLbl.Text = "";
                }
            }

            // The Create button follows the record too. A double-click does not check the button
            // and goes through CreateContent regardless.
            bool enable = (record != null);
            createButton.Enabled = enable;
            _templateNameLbl.Visible = enable;
            _authorTitle.Visible = enable;
            _authorLbl.Visible = enable;
            _descLbl.Visible = enable;
            _descTitle.Visible = enable;
            _tagsLbl.Visible = enable;
            _tagsTitle.Visible = enable;
            _previewBox.Visible = enable;
            // The sample label depends only on the record's flag, so it stays hidden when the
            // record is null.
            _sampleLbl.Visible = isSample;
        }

        private void createList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Changing the selection also raises an event for the item being deselected. Only the
            // newly selected item is acted on.
            if (!e.IsSelected)
                return;

            Content cont = null;

            // Item tags are either Content panes or category folders. Every category shares the
            // single template pane and only changes its search root.
            if (e.Item.Tag is Content)
            {
                cont = e.Item.Tag as Content;
            }
            else
            {
                // This runs before SelectContent, so the browser is re-rooted even when the
                // template pane is already current, a case where SelectContent returns early.
                _templateContent.OnCategoryChanged(e.Item.Tag);
                cont = _templateContent;                         
            }

            // The header shows the clicked item's text, such as a category name, not the pane's
            // Name.
            _headerBtn.Text = e.Item.Text;
            SelectContent(cont);
        }

        /// <summary>
        /// Order matters. ValidateResult may show the custom-size dialog, and the user can cancel
        /// it before the name is checked. The name is validated before any result data is written.
        /// </summary>
        private void CreateContent()
        {
            if (_curContent == null)
                return;

            // BlankContent returns false when the selection is not exactly one item or the
            // custom-size dialog is cancelled. The other panes use the base version, which returns
            // true.
            if (!_curContent.ValidateResult())
                return;

            string reason; 
            // On failure, reason holds the message shown to the user, and the dialog stays open so
            // the name can be edited.
            if(!NameValidator.NameIsValid(NameValidator.Type.Object, _pageName.Text, "Page", out reason))
            {
                MessageBox.Show(reason, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Clearing first prevents a Size or LikePage left by an earlier attempt from surviving
            // into this result.
            _resultData.Clear();
            // The Boolean from SetResultData is not checked here. A pane that sets nothing leaves
            // only PageName filled in the result.
            _curContent.SetResultData(_resultData);
            _resultData.PageName = _pageName.Text;
            // Setting DialogResult closes a modally shown form.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The new pane is shown before the old one is hidden. Show also refreshes the preview. On
        /// first selection Show runs before Load, so a pane's first preview update sees an
        /// unpopulated list.
        /// </summary>
        private void SelectContent(Content cont)
        {
            // Reselecting the current pane does nothing, so Show and Load do not rerun. Category
            // changes are applied before this call.
            if (cont == _curContent)
                return;

            if (cont != null)
                cont.Show(true);

            if (_curContent != null)
                _curContent.Show(false);

            _curContent = cont;

            // Load is guarded by each pane's _loaded flag, so this populates a pane only on its
            // first activation.
            if (_curContent != null)
                _curContent.Load();
        }

        /// <summary>
        /// A null image disposes the current preview. A non-null image replaces the reference
        /// without disposing the previous one.
        /// </summary>
        private void SetPreviewImage(Image img)
        {
            if ((img == null) && (_previewImg != null))
            {
                _previewImg.Dispose();
                _previewImg = null;
                _previewBox.Invalidate();
                return;
            }

            _previewImg = img;
            _previewBox.Invalidate();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Content does not derive from Component, so the template pane is not released with
            // the form's components container and is handled here.
            _templateContent.Dispose();

            base.OnClosed(e);
        }

        private void _previewBox_Paint(object sender, PaintEventArgs e)
        {
            // The padding values are the frame image's border widths. The second padding leaves 6
            // pixels right and bottom for the drop shadow.
            WinControl.DrawFramedImage(e.Graphics, new WinControl.ImgFrame(Resources.PageFrame, new Padding(6, 6, 6, 6), new Padding(1, 1, 6, 6)), _previewImg, _previewBox.ClientRectangle, HorizontalJust.Center, VerticalJust.Top);
        }

        private void cont_ItemDoubleClick(object sender, EventArgs e)
        {
            CreateContent();
        }

        private void createButton_Click(object sender, EventArgs e)
        {
            CreateContent();
        }

        private void _descLbl_TextChanged(object sender, EventArgs e)
        {
            // The description label uses AutoEllipsis, so the tooltip carries the full text when
            // the label cuts it short.
            _toolTip.SetToolTip(_descLbl, _descLbl.Text);
        }

        /// <summary>
        /// Unchecking one radio also raises CheckedChanged. Only the button becoming checked writes
        /// the setting.
        /// </summary>
        private void _portraitRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Checked)
            {
                _atlas.AppMngr.SettingsCache.PageOrientationDefault = "Portrait";
            }
        }

        private void _landscapeRadioBtn_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Checked)
            {
                _atlas.AppMngr.SettingsCache.PageOrientationDefault = "Landscape";
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is the container for the image list and the tooltip, so both are disposed
            // with it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and positions every control and wires the handlers for list selection, Create,
        /// preview painting, description text and the radios. The radios start hidden with
        /// Landscape checked. Cancel is the form's CancelButton, so Escape or a click closes with
        /// DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewPage));
            this._viewList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.cancelButton = new System.Windows.Forms.Button();
            this.createButton = new System.Windows.Forms.Button();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.blankImageList = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this._accessLbl = new System.Windows.Forms.Label();
            this._sampleLbl = new System.Windows.Forms.Label();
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
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this._pageName = new System.Windows.Forms.TextBox();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._landscapeRadioBtn = new System.Windows.Forms.RadioButton();
            this._portraitRadioBtn = new System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _viewList
            // 
            this._viewList.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left);
            this._viewList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this._viewList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._viewList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this._viewList.HideSelection = false;
            this._viewList.Location = new System.Drawing.Point(12, 42);
            this._viewList.MultiSelect = false;
            this._viewList.Name = "_viewList";
            this._viewList.Size = new System.Drawing.Size(228, 493);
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
            this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(871, 627);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // createButton
            // 
            this.createButton.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.createButton.Location = new System.Drawing.Point(790, 627);
            this.createButton.Name = "createButton";
            this.createButton.Size = new System.Drawing.Size(75, 25);
            this.createButton.TabIndex = 4;
            this.createButton.Text = "Create";
            this.createButton.UseVisualStyleBackColor = true;
            this.createButton.Click += new System.EventHandler(this.createButton_Click);
            // 
            // contentPanel
            // 
            this.contentPanel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right);
            this.contentPanel.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.contentPanel.Location = new System.Drawing.Point(246, 42);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(461, 493);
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
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this._accessLbl);
            this.panel1.Controls.Add(this._sampleLbl);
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
            this.panel1.Size = new System.Drawing.Size(233, 530);
            this.panel1.TabIndex = 2;
            // 
            // _accessLbl
            // 
            this._accessLbl.ForeColor = System.Drawing.Color.Red;
            this._accessLbl.Location = new System.Drawing.Point(9, 471);
            this._accessLbl.Name = "_accessLbl";
            this._accessLbl.Size = new System.Drawing.Size(213, 30);
            this._accessLbl.TabIndex = 27;
            this._accessLbl.Text = "This template is only accessible using a mouse or touchscreen.";
            this._accessLbl.Visible = false;
            // 
            // _sampleLbl
            // 
            this._sampleLbl.AutoSize = true;
            this._sampleLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._sampleLbl.ForeColor = System.Drawing.Color.ForestGreen;
            this._sampleLbl.Location = new System.Drawing.Point(44, 245);
            this._sampleLbl.Name = "_sampleLbl";
            this._sampleLbl.Size = new System.Drawing.Size(148, 20);
            this._sampleLbl.TabIndex = 13;
            this._sampleLbl.Text = "Template Sample";
            // 
            // _previewBox
            // 
            this._previewBox.Location = new System.Drawing.Point(10, 269);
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
            this._templateNameLbl.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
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
            this._headerBtn.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._headerBtn.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this._headerBtn.Enabled = false;
            this._headerBtn.FlatAppearance.BorderColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this._headerBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._headerBtn.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._headerBtn.ForeColor = System.Drawing.Color.Navy;
            this._headerBtn.Location = new System.Drawing.Point(246, 5);
            this._headerBtn.Name = "_headerBtn";
            this._headerBtn.Size = new System.Drawing.Size(461, 35);
            this._headerBtn.TabIndex = 19;
            this._headerBtn.Text = "Blank and Recent";
            this._headerBtn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._headerBtn.UseVisualStyleBackColor = false;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label5.Location = new System.Drawing.Point(8, 614);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(938, 2);
            this.label5.TabIndex = 28;
            // 
            // label3
            // 
            this.label3.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(221, 573);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(38, 13);
            this.label3.TabIndex = 27;
            this.label3.Text = "Name:";
            // 
            // _pageName
            // 
            this._pageName.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._pageName.Location = new System.Drawing.Point(265, 570);
            this._pageName.Name = "_pageName";
            this._pageName.Size = new System.Drawing.Size(442, 20);
            this._pageName.TabIndex = 3;
            // 
            // _toolTip
            // 
            this._toolTip.AutoPopDelay = 50000;
            this._toolTip.InitialDelay = 500;
            this._toolTip.ReshowDelay = 10;
            this._toolTip.ShowAlways = true;
            // 
            // _landscapeRadioBtn
            // 
            this._landscapeRadioBtn.AutoSize = true;
            this._landscapeRadioBtn.Checked = true;
            this._landscapeRadioBtn.Location = new System.Drawing.Point(790, 573);
            this._landscapeRadioBtn.Name = "_landscapeRadioBtn";
            this._landscapeRadioBtn.Size = new System.Drawing.Size(78, 17);
            this._landscapeRadioBtn.TabIndex = 29;
            this._landscapeRadioBtn.TabStop = true;
            this._landscapeRadioBtn.Text = "Landscape";
            this._landscapeRadioBtn.UseVisualStyleBackColor = true;
            this._landscapeRadioBtn.Visible = false;
            this._landscapeRadioBtn.CheckedChanged += new System.EventHandler(this._landscapeRadioBtn_CheckedChanged);
            // 
            // _portraitRadioBtn
            // 
            this._portraitRadioBtn.AutoSize = true;
            this._portraitRadioBtn.Location = new System.Drawing.Point(874, 573);
            this._portraitRadioBtn.Name = "_portraitRadioBtn";
            this._portraitRadioBtn.Size = new System.Drawing.Size(58, 17);
            this._portraitRadioBtn.TabIndex = 30;
            this._portraitRadioBtn.TabStop = true;
            this._portraitRadioBtn.Text = "Portrait";
            this._portraitRadioBtn.UseVisualStyleBackColor = true;
            this._portraitRadioBtn.Visible = false;
            this._portraitRadioBtn.CheckedChanged += new System.EventHandler(this._portraitRadioBtn_CheckedChanged);
            // 
            // NewPage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(958, 664);
            this.Controls.Add(this._portraitRadioBtn);
            this.Controls.Add(this._landscapeRadioBtn);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this._pageName);
            this.Controls.Add(this._headerBtn);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this._viewList);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.createButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "NewPage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "New Page";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Base for each source pane. Show toggles visibility, Load populates once, ValidateResult
        /// may prompt the user, and SetResultData returns false when there is nothing to create
        /// from.
        /// </summary>
        private class Content
        {
            /// <summary>
            /// Subclasses raise it through OnItemDoubleClick. NewPage subscribes
            /// cont_ItemDoubleClick, so a double-click in any pane attempts creation.
            /// </summary>
            public event EventHandler ItemDoubleClick;

            protected string _name;              
            public string Name
            {
                get { return _name; }
            }

            /// <summary>
            /// Load sets this before OnLoad runs, so a Load call made during OnLoad returns early.
            /// </summary>
            protected bool _loaded;
            protected PelteMex.Atlas.Atlas _atlas;
            /// <summary>
            /// Lets the nested panes reach the dialog's private controls, such as the radios and
            /// blankImageList, and call InternalOnTemplateChanged.
            /// </summary>
            protected NewPage _owner;

            public Content(string name, NewPage owner, PelteMex.Atlas.Atlas atlas)
            {
                _atlas = atlas;
                _owner = owner;
                _name = name;
            }

            /// <summary>
            /// Guarded so population happens only on the first selection of a pane, however often
            /// it is reselected.
            /// </summary>
            public void Load()
            {
                if (_loaded)
                    return;

                _loaded = true;
                OnLoad();
            }

            /// <summary>
            /// The base does nothing. All four panes override it to toggle their control and
            /// refresh the preview.
            /// </summary>
            public virtual void Show(bool show)
            {         
            }

            public virtual void Dispose()
            {         
            }

            public virtual bool ValidateResult()
            {
                return true;
            }

            public virtual bool SetResultData(NewPageData data)
            {
                return false;
            }

            protected virtual void OnLoad()
            {
            }

            protected void OnItemDoubleClick(object sender, EventArgs e)
            {
                // Null when nothing has subscribed. The constructor of NewPage subscribes all four
                // panes.
                if (ItemDoubleClick != null)
                {
                    ItemDoubleClick(sender, e);
                }
            }
        }

        /// <summary>
        /// Pane that lists recent files (string path tags) and blank page sizes (PageSize tags),
        /// including a custom entry.
        /// </summary>
        private class BlankContent : Content
        {
            /// <summary>
            /// Large-icon list docked into the shared content panel. It stays hidden until
            /// Show(true).
            /// </summary>
            private ListView _list;
            /// <summary>
            /// Null until OnLoad runs. After that it is the Custom item's current tag, replaced
            /// with the user's size each time page setup is accepted.
            /// </summary>
            private PageSize _customSize;
            private ListViewGroup _blankGroup;
            private ListViewGroup _recentGroup;
            
            /// <summary>
            /// The panel is the dialog's shared content panel. Every pane adds its control there
            /// and relies on Visible so that only one pane shows.
            /// </summary>
            public BlankContent(Panel panel, string name, NewPage owner, PelteMex.Atlas.Atlas atlas)
                : base(name, owner, atlas)
            {
                _list = new ListView();
                _list.Dock = DockStyle.Fill;
                _list.HideSelection = false;
                _list.LargeImageList = _owner.blankImageList;
                _list.ShowItemToolTips = true;
                _list.Visible = false;
                _list.Location = new System.Drawing.Point(0, 0);
                _list.View = System.Windows.Forms.View.LargeIcon;
                _list.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(_list_ItemSelectionChanged);
                _list.DoubleClick += new EventHandler(_list_DoubleClick);

                _blankGroup = new ListViewGroup("Blank", HorizontalAlignment.Left);
                _list.Groups.Add(_blankGroup);

                _recentGroup = new ListViewGroup("Recent Pages", HorizontalAlignment.Left);
                _list.Groups.Add(_recentGroup);

                panel.Controls.Add(_list);
            }

            /// <summary>
            /// The orientation radios are visible only while this pane is shown.
            /// </summary>
            public override void Show(bool show)
            {
                _list.Visible = show;
                _owner._portraitRadioBtn.Visible = show;
                _owner._landscapeRadioBtn.Visible = show;

                // Refreshes the preview from the current selection. Before OnLoad the list is
                // empty and SetResultData returns false, so the preview is cleared.
                if(show)
                    OnTemplateChange();
            }

            public override bool ValidateResult()
            {
                // _list keeps ListView's default MultiSelect. Ctrl-selecting two items, or
                // selecting none, therefore makes this false and blocks creation.
                if (_list.SelectedItems.Count != 1)
                    return false;

                PageSize size = _list.SelectedItems[0].Tag as PageSize;

                // Recent-file items have string tags, so they need no size validation.
                if (size == null)
                    return true;

                // Choosing Custom opens the page setup dialog. Cancelling it aborts creation. The
                // chosen size replaces the item's tag in points, so SetResultData reads the new
                // size.
                if (size == _customSize)
                {
                    PageSetupDlg dlg = new PageSetupDlg(_atlas.AppMngr);

                    if (dlg.ShowDialog() != DialogResult.OK)
                        return false;

                    // Store the new size.
                    // Always use points as the measurement.
                    SizeF sz = dlg.GetPageSize(UnitType.Points);

                    // Rebuilt as a new object with the chosen size, so the placeholder object is
                    // no longer the item's tag.
                    _customSize = new PageSize("Custom", "Custom page size", sz.Width, sz.Height,
                                                    false, UnitType.Points);
                    _list.SelectedItems[0].Tag = _customSize;
                }

                return true;
            }

            public override bool SetResultData(NewPageData data)
            {
                if (_list.SelectedItems.Count != 1)
                    return false;

                ListViewItem item = _list.SelectedItems[0];

                if (item == null)
                    return false;

                if (item.Tag is PageSize)
                {
                    PageSize size = item.Tag as PageSize;

                    if (size == null)
                        return false;

                    // Default sizes are treated as landscape and flipped when the stored default
                    // is Portrait.
                    if (size != _customSize && _atlas.AppMngr.SettingsCache.PageOrientationDefault.Equals("Portrait"))
                    {
                        // Assigned back to size, so the GetSize call below reads the flipped
                        // dimensions.
                        size = size.FlipOrientation();
                    }



                    // Points are rounded to whole units, e.g. 612.4 x 791.6 becomes 612 x 792.
                    SizeF sz = size.GetSize(UnitType.Points);
                    data.Size = Size.Round(sz);

                    // This compares descriptions because _customSize is replaced by
                    // ValidateResult. The custom size already carries its own orientation, so the
                    // radios are hidden for it.
                    if(_customSize.Description == size.Description)
                    {
                        // OnTemplateChange calls SetResultData on every selection change, so this
                        // toggles the radios as the user moves between Custom and the other sizes.
                        _owner._landscapeRadioBtn.Hide();
                        _owner._portraitRadioBtn.Hide();
                    }
                    else
                    {
                        _owner._landscapeRadioBtn.Show();
                        _owner._portraitRadioBtn.Show(); 
                    }

                }
                else if (item.Tag is string)
                {
                    // Recent-file path. Size is not set on this branch, and the source file
                    // supplies the page.
                    data.LikePage = item.Tag as string;
                }
                else
                {
                    return false;
                }

                return true;
            }
 
            /// <summary>
            /// Recent files are added before sizes. Items[0] is therefore the newest recent file
            /// when one exists, and otherwise the first default size.
            /// </summary>
            protected override void OnLoad()
            {
                // Built with the host's recent-project limit and file filter string, then loaded
                // before it is enumerated.
                AtlasRecentFileList recentMps = new AtlasRecentFileList(_atlas.MaxRecentProjects, _atlas.AppStrings[(int)StringID.MpsFileFilter], _atlas.AppMngr);
                recentMps.Load();

                foreach(string mps in recentMps)
                {                 
                    ListViewItem item = _list.Items.Add(Path.GetFileName(mps), 0);
                    item.ToolTipText = mps;
                    item.Group = _recentGroup;
                    item.Tag = mps; 
                }

                foreach (PageSize size in PageSize.DefaultPageSizes)
                {
                    ListViewItem item = _list.Items.Add(size.Name, 0);
                    item.ToolTipText = size.Description;
                    item.Group = _blankGroup;
                    item.Tag = size; 
                }

                // The zero size is a placeholder. ValidateResult asks for the real size before it
                // is used.
                _customSize = new PageSize("Custom", "Custom page size", 0, 0,
                                false, UnitType.Points);
                ListViewItem customItem = _list.Items.Add(_customSize.Name, 0); 
                customItem.ToolTipText = _customSize.Description;
                customItem.Group = _blankGroup;
                customItem.Tag = _customSize;

                // Items[0] always exists because the Custom item is added unconditionally.
                // Selecting it raises _list_ItemSelectionChanged, which refreshes the preview.
                _list.Items[0].Selected = true;
            }

            /// <summary>
            /// A recent file previews from disk. A size gets a record with a null path, so only its
            /// name is shown. Anything else clears the preview and disables Create.
            /// </summary>
            private void OnTemplateChange()
            {
                // Scratch data used only for the preview. The dialog's _resultData is written only
                // by CreateContent.
                NewPageData data = new NewPageData(); 

                if (SetResultData(data))
                {
                    if (!string.IsNullOrEmpty(data.LikePage))
                    {
                        // A recent file goes through the string overload, which opens the file for
                        // its thumbnail and properties.
                        _owner.InternalOnTemplateChanged(data.LikePage);
                    }
                    else
                    {
                        ProjectCacheRecord template = new ProjectCacheRecord(null, _list.SelectedItems[0].Text, null);
                        _owner.InternalOnTemplateChanged(template);
                        // Returns early so the clearing call below does not undo the preview just
                        // set.
                        return;
                    }
                }

                // Reached when SetResultData fails, such as when the selection is not exactly one
                // item.
                _owner.InternalOnTemplateChanged((ProjectCacheRecord)null); 
            }

            private void _list_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
            {
                // Runs for deselection events as well as selections. Whenever the selection count
                // is not exactly one, the preview is cleared.
                OnTemplateChange(); 
            }


            private void _list_DoubleClick(object sender, EventArgs e)
            {
                // Forwards to NewPage, which creates from the current selection.
                OnItemDoubleClick(sender, e);
            }
        }

        /// <summary>
        /// Pane hosting a project browser over the host's shared template cache. Category items in
        /// the dialog's list re-root the cache search, and the browser's current item serves as
        /// both the preview and the result.
        /// </summary>
        private class TemplateContent : Content
        {
            /// <summary>
            /// MultiSelect is off, so the first current item is the selection. Results other than
            /// cache records count as no selection.
            /// </summary>
            public ProjectCacheRecord CurrentTemplate
            {
                get
                {
                    SearchResult[] srs = _templateBrowser.CurrentItems;

                    if ((srs == null) || (srs.Length == 0))
                        return null;

                    // A result object that is not a ProjectCacheRecord becomes null here.
                    ProjectCacheRecord template = srs[0].ResultObject as ProjectCacheRecord;

                    if (template == null)
                        return null;

                    return template;
                }
            }

            private ProjectBrowser _templateBrowser;
            /// <summary>
            /// Shared with the host rather than owned by this pane. SetSearchRoot on it changes
            /// what the browser lists.
            /// </summary>
            private TemplateCache _pageTemplateCache;

            public TemplateContent(Panel panel, string name, NewPage owner, PelteMex.Atlas.Atlas atlas) : base(name, owner, atlas)
            {
                // The panel is the shared content panel, and the browser is added to it hidden,
                // like the other panes.
                _pageTemplateCache = _atlas.TemplateCache;
                // This blocks until the cache has loaded. The null search root resets any category
                // left from an earlier use of the shared cache.
                _pageTemplateCache.WaitForLoad();
                _pageTemplateCache.SetSearchRoot(null);

                // Browser restricted to the page project file type.
                _templateBrowser = new ProjectBrowser(ProjectFileType.MpsPage);
                _templateBrowser.Dock = DockStyle.Fill;
                _templateBrowser.Location = new System.Drawing.Point(0, 0);
                _templateBrowser.MultiSelect = false;
                _templateBrowser.HideTaskPanel = true;
                _templateBrowser.ShowTaskButton = false;
                _templateBrowser.Visible = false;
                _templateBrowser.SuppressNavOnLoad = true;
                _templateBrowser.SelectAfterPopulate = true;
                _templateBrowser.ItemSelectionChanged += new DvListViewItemSelectionChangedEventHandler(_pageBrowser_ItemSelectionChanged);
                _templateBrowser.ItemDoubleClick += new EventHandler(_pageBrowser_ItemDoubleClick);
                _templateBrowser.AppManager = _atlas.AppMngr;

                panel.Controls.Add(_templateBrowser);
            }

            /// <summary>
            /// Only subfolders of the two named top-level folders become categories. The
            /// all-projects folder is added last.
            /// </summary>
            public ListViewItem AddCategories(ListView list, ListViewGroup AllActivitiesGroup, ListViewGroup ActivityTypeGroup, ListViewGroup InstructionalAreaGroup)
            {
                if (list == null)
                    return null;

                ListViewItem select = null;

                // Only top-level folders are scanned. Their direct subfolders become list items,
                // each with its folder as Tag.
                foreach (DataFolder folder in _pageTemplateCache.RootFolder.FolderCollection)
                {
                    // Names are compared exactly. Any other top-level folder contributes no items.
                    if (folder.Name == "By Activity Type")
                    {
                        foreach (DataFolder cat in folder.FolderCollection)
                        {
                            ListViewItem it = list.Items.Add(cat.Name);
                            it.Tag = cat;
                            it.Group = ActivityTypeGroup;
                        }
                    }
                    else if (folder.Name == "By Instructional Area")
                    {
                        foreach (DataFolder cat in folder.FolderCollection)
                        {
                            ListViewItem it = list.Items.Add(cat.Name);
                            it.Tag = cat;
                            it.Group = InstructionalAreaGroup;
                        }
                    }     
                }

                // Added even when no category folders exist, so the returned item is non-null
                // whenever list is non-null.
                ListViewItem item = list.Items.Add(_pageTemplateCache.AllProjectsFolder.Name);
                item.Tag = _pageTemplateCache.AllProjectsFolder;
                item.Group = AllActivitiesGroup;
                select = item;

                return select; 
            }


            /// <summary>
            /// Tags that are not folders leave the current root unchanged.
            /// </summary>
            public void OnCategoryChanged(object data)
            {
                if (data == null)
                    return;

                DataFolder activeRoot = data as DataFolder;

                if (activeRoot == null)
                    return;

                SetActiveRoot(activeRoot);
            }

            public override void Show(bool show)
            {
                _templateBrowser.Visible = show;

                // The preview shows the browser's current item, or is cleared when the browser has
                // none.
                if (show)
                    _owner.InternalOnTemplateChanged(CurrentTemplate);
            }

            public override bool SetResultData(NewPageData data)
            {
                ProjectCacheRecord template = CurrentTemplate;

                if (template != null)
                {
                    // LikePage receives the template's Name, which the preview code opens as a
                    // file path.
                    data.LikePage = template.Name;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// History is cleared so back navigation cannot return to another category. Home
            /// repopulates the browser from the new root.
            /// </summary>
            private void SetActiveRoot(DataFolder activeRoot)
            {
                _pageTemplateCache.SetSearchRoot(activeRoot);
                _templateBrowser.ClearHistory();
                _templateBrowser.Home();
            }

            private void _pageBrowser_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
            {
                // Fires on every browser selection change, so the preview follows the highlighted
                // template.
                _owner.InternalOnTemplateChanged(CurrentTemplate);
            }

            private void _pageBrowser_ItemDoubleClick(object sender, EventArgs e)
            {
                OnItemDoubleClick(sender, e);
            }
        }

        private class FromFileContent : Content
        {
            /// <summary>
            /// The file-picking pane. Its FileName is the only state this class reads.
            /// </summary>
            private ExistingContentPane _filePane;

            public FromFileContent(Panel panel, string name, NewPage owner, PelteMex.Atlas.Atlas atlas) : base(name, owner, atlas)
            {
                // Created hidden and docked into the shared content panel. FileChanged keeps the
                // preview in step with the chosen file.
                _filePane = new ExistingContentPane(atlas);
                _filePane.Dock = DockStyle.Fill;
                _filePane.Location = new System.Drawing.Point(0, 0);
                _filePane.Visible = false;
                _filePane.FileChanged += new EventHandler(_filePane_FileChanged);
                
                panel.Controls.Add(_filePane);
            }

            /// <summary>
            /// The file prompt is shown each time this pane is shown.
            /// </summary>
            public override void Show(bool show)
            {
                _filePane.Visible = show;

                if (show)
                    _filePane.GetFile();
            }

            public override bool SetResultData(NewPageData data)
            {
                // An empty name means no file has been chosen, so there is no result to give.
                if (!string.IsNullOrEmpty(_filePane.FileName))
                {
                    data.LikePage = _filePane.FileName;
                    return true;
                }

                return false;
            }

            private void _filePane_FileChanged(object sender, EventArgs e)
            {
                // The string overload clears the preview for an empty name. Otherwise it reads the
                // file for the thumbnail and properties.
                _owner.InternalOnTemplateChanged(_filePane.FileName); 
            }
        }

        /// <summary>
        /// Pane listing existing pages through a page browser. Unlike the other panes, its result
        /// identifies the source page by record id.
        /// </summary>
        private class PageContent : Content
        {
            private PageBrowser _pageBrowser;

            /// <summary>
            /// The thumbnail and a clone of the properties are taken from the page, so the preview
            /// need not open a file.
            /// </summary>
            public ProjectCacheRecord GetCurrentTemplate(out Image thumb)
            {
                // Set first because an out parameter must be assigned on every return path,
                // including the two early null returns.
                thumb = null;
                SearchResult[] srs = _pageBrowser.CurrentItems;

                if ((srs == null) || (srs.Length == 0))
                    return null;

                MpsPage page = srs[0].ResultObject as MpsPage;

                if (page == null)
                    return null;

                thumb = page.LoadThumbnail(); 
                // The null path keeps InternalOnTemplateChanged from opening a file. The supplied
                // properties and thumbnail fill the preview from memory.
                return new ProjectCacheRecord(null, page.Name, page.Properties.Clone());
            }

            public PageContent(Panel panel, string name, NewPage owner, PelteMex.Atlas.Atlas atlas) : base(name, owner, atlas)
            {
                // Created hidden and docked into the shared content panel, with single selection
                // so CurrentItems[0] is the chosen page.
                _pageBrowser = new PageBrowser();
                _pageBrowser.Dock = DockStyle.Fill;
                _pageBrowser.Location = new System.Drawing.Point(0, 0);
                _pageBrowser.MultiSelect = false;
                _pageBrowser.HideTaskPanel = true;
                _pageBrowser.Visible = false;
                _pageBrowser.SelectAfterPopulate = true;
                _pageBrowser.ItemSelectionChanged += new PelteMex.WinControls.DvListViewItemSelectionChangedEventHandler(_pageBrowser_ItemSelectionChanged);
                _pageBrowser.ItemDoubleClick += new EventHandler(_pageBrowser_ItemDoubleClick);
                _pageBrowser.AppManager = atlas.AppMngr;

                panel.Controls.Add(_pageBrowser);
            }

            public override void Show(bool show)
            {
                _pageBrowser.Visible = show;

                if (show)
                {
                    Image thumb;
                    ProjectCacheRecord template = GetCurrentTemplate(out thumb);
                    // Passing the thumbnail and a record with properties means the three-argument
                    // overload skips file access.
                    _owner.InternalOnTemplateChanged(template, thumb); 
                }
            } 

            public override bool SetResultData(NewPageData data)
            {
                // Reads the same CurrentItems as GetCurrentTemplate, so the result is the page
                // shown in the preview.
                SearchResult[] selectedItems = _pageBrowser.CurrentItems;

                if (selectedItems == null)
                    return false;

                // LikePage carries the record id as text here, not a file path. Size is left empty
                // because the source page supplies it.
                MpsPage srcPage = (MpsPage)(selectedItems[0].ResultObject);

                data.Size = Size.Empty;
                // The id is sent as text, so a record id of 42 becomes "42".
                data.LikePage = srcPage.RecordID.ToString();
                return true;
            }

            private void _pageBrowser_ItemSelectionChanged(object sender, PelteMex.WinControls.DvListViewItemSelectionChangedEventArgs e)
            {
                Image thumb;
                ProjectCacheRecord template = GetCurrentTemplate(out thumb);
                // Same preview path as Show, run on each browser selection change.
                _owner.InternalOnTemplateChanged(template, thumb); 
            }

            private void _pageBrowser_ItemDoubleClick(object sender, EventArgs e)
            {
                // Forwards to NewPage, which creates from the selected page.
                OnItemDoubleClick(sender, e);
            }
        }
    }
}
