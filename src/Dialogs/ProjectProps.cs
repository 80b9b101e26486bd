/*
 * Edits a project's descriptive and behavioural properties in a modal two-tab dialog. After
 * construction a caller must run InitializeDialog, which chooses the category cache and title,
 * takes a working property list (a clone of the project's list or a new one) and copies its values
 * into the controls. On OK the name and tags are validated, control values are written back into
 * that working list, and the project is saved only when requested. Otherwise the caller reads
 * Properties, ShouldUpdateThumb and ThumbPath. The thumbnail's pending state lives entirely in the
 * Undo button's Enabled flag and the picture box's ImageLocation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;

using PelteMex.Core;
using PelteMex.Atlas;
using PelteMex.LWData;

using DataManager;
using ProjectSys;

namespace PelteMex.Dialogs
{
    public partial class ProjectProps : Form
    {
        /// <summary>
        /// Pairs the text stored in the ContentType property with a display name. ToString returns
        /// the display name, so the combo box shows the name while OK reads Value.
        /// </summary>
        private class ContentTypeOption
        {
            private string          _value  = null;
            private string          _name   = null;
            public  string          Value   { get { return _value;  } set { _value  = value; } }
            public  string          Name    { get { return _name;   } set { _name   = value; } }
            public  ContentTypeOption( string value, string name ) { _value = value; _name = name; }
            public override string  ToString()                      { return _name; }
        }

        /// <summary>
        /// Working property list filled by InitializeDialog and rewritten by OK. It reaches the
        /// project only through SaveChanges or through a caller reading Properties.
        /// </summary>
        private ContentPropertyList _projectPropList    = null;
        private MpsProject          _project            = null;
        private Atlas.Atlas           _atlas              = null;

        /// <summary>
        /// When true, OK also stamps DateCreated, AppName and DocType.
        /// </summary>
        private bool                _isNewProj          = false;
        /// <summary>
        /// When true, OK ends by calling SaveChanges. Otherwise persisting the result is left to
        /// the caller.
        /// </summary>
        private bool                _saveOnOK           = false;
        
        private ProjectFileType     _fileType           = ProjectFileType.PageSetFormat;
        private Image               _defaultThumb       = null;

        /// <summary>
        /// Chosen by SetFileType and handed to every category editor. It stays null for a file type
        /// outside the three handled cases.
        /// </summary>
        private ProjectCache        _projectCache       = null;

        /// <summary>
        /// The first entry's empty value stands for "not set" and is the fallback selection when
        /// the stored content type matches no other Value.
        /// </summary>
        private ContentTypeOption[] _contentTypeOptions = {
            new ContentTypeOption( "", "<Not Set>" ),
            new ContentTypeOption( "Print", "Print" ),
            new ContentTypeOption( "Onscreen", "Onscreen" )
        };

        public ContentPropertyList  Properties          { get { return _projectPropList; } }
        /// <summary>
        /// True after Change, or after Default when the project has a thumbnail of its own, so
        /// callers know the thumbnail must be saved or cleared.
        /// </summary>
        public bool                 ShouldUpdateThumb   { get { return _undoThumbBtn.Enabled; } }
        /// <summary>
        /// Null after Default or Undo and a file path after Change. This lets a caller tell a new
        /// image from a reset.
        /// </summary>
        public string               ThumbPath           { get { return _thumbnailBox.ImageLocation; } }
        public string               ProjectName         { get { return _projNameTB.Text; } }
        
        /// <summary>
        /// InitializeDialog must follow before the dialog is shown, because OK and the category
        /// buttons read _atlas, _projectPropList and _projectCache.
        /// </summary>
        public ProjectProps()
        {
            InitializeComponent();
        }

        public void InitializeDialog(Atlas.Atlas atlas, ProjectFileType fileType, MpsProject project, bool isNewProj, bool saveOnOK, Image defaultThumb)
        {
            _atlas          = atlas;
            _isNewProj      = isNewProj;
            _project        = project;
            _saveOnOK       = saveOnOK;
            _defaultThumb   = defaultThumb;

            // Runs after _atlas is assigned, because SetFileType reads the caches from it.
            SetFileType( fileType );

            // For an existing project the name is locked and edits go to the cloned list. They are
            // put back on the project only in SaveChanges.
            if ( _project != null )
            {
                _projNameTB.Text            = _project.Name;
                _projNameTB.Enabled         = false;        // cant change project name
                _thumbnailBox.Image         = _project.LoadThumbnail();
                _projectPropList            = _project.Properties.Clone();
            }
            else
            {
                _projectPropList            = new ContentPropertyList();
                _thumbnailBox.Image         = defaultThumb;
            }

            // Undo starts disabled so ShouldUpdateThumb is false until the user picks or resets a
            // thumbnail.
            _undoThumbBtn.Enabled           = false;

            _authorTB.Text                  = _projectPropList[ContentPropertyList.Type.Author];
            _descriptionTB.Text             = _projectPropList[ContentPropertyList.Type.Description];
            _tagsTB.Text                    = _projectPropList[ContentPropertyList.Type.Tags];
            _versionTB.Text                 = _projectPropList[ContentPropertyList.Type.Version];

            PopulateCatList( _projectPropList );

            // The handler ignores its arguments and only sets Edit and Remove from the current
            // selection, so nulls are passed to disable them for the empty starting selection.
            catList_ItemSelectionChanged( this, null );   
            
            _fromVerTB.Text                 = _projectPropList[ContentPropertyList.Type.CreatedFromVersion];
            _fromFileTB.Text                = _projectPropList[ContentPropertyList.Type.CreatedFromFile];

            // Advanced tab

            foreach ( object actionWhen in Enum.GetValues( typeof( ProjectOpenAction ) ) )
            {
                // The enum values themselves are the items, so SelectedItem can be cast back to
                // the enum, and ToString gives the text that OK stores.
                _openActionList.Items.Add( actionWhen );
            }

            foreach ( object actionLocation in Enum.GetValues( typeof( ProjectOpenActionWhen ) ) )
            {
                _whenActionList.Items.Add( actionLocation );
            }

            // The stored text is turned back into an enum value, with ShowInLibrary, or Never for
            // the second list, passed as the default.
            _openActionList.SelectedItem    = TextConverter.Enum( typeof( ProjectOpenAction ), _projectPropList[ContentPropertyList.Type.ProjectOpenType], ProjectOpenAction.ShowInLibrary );
            _whenActionList.SelectedItem    = TextConverter.Enum( typeof( ProjectOpenActionWhen ), _projectPropList[ContentPropertyList.Type.ProjectOpenWhen], ProjectOpenActionWhen.Never );

            _pageName.Text                  = _projectPropList[ContentPropertyList.Type.CustomPage];

            // The match is case-sensitive and falls back to index 0. Stored "Print" selects index
            // 1, while "print", null or an unknown value leaves "<Not Set>" selected.
            int selectedIdx = 0;
            foreach( ContentTypeOption option in _contentTypeOptions )
            {
                int idx = _contentTypeCombo.Items.Add( option );
                if ( string.Compare( option.Value, _projectPropList[ContentPropertyList.Type.ContentType], false ) == 0 )
                {
                    selectedIdx = idx;
                }
            }

            _contentTypeCombo.SelectedIndex = selectedIdx;

            _nonAccessible.Checked          = TextConverter.Bool( _projectPropList[ContentPropertyList.Type.NonAccessible], false );
            _hasScore.Checked               = TextConverter.Bool( _projectPropList[ContentPropertyList.Type.HasScore], false );
            _hasCompletion.Checked          = TextConverter.Bool( _projectPropList[ContentPropertyList.Type.HasCompletion], false );
            _hasPerfEvents.Checked          = TextConverter.Bool( _projectPropList[ContentPropertyList.Type.HasPerfEvents], false );
            // EmbedSymbols defaults to true to agree with the designer's checked state, and every
            // other flag defaults to false.
            _embedSymbols.Checked           = TextConverter.Bool( _projectPropList[ContentPropertyList.Type.EmbedSymbols], true );
            _smallThumbs.Checked            = TextConverter.Bool( _projectPropList[ContentPropertyList.Type.SmallPageThumbnails], false );
            _helpText.Text                  = _projectPropList[ContentPropertyList.Type.HelpText];

            // Called after the open action is selected, so the page box starts enabled only for a
            // stored Custom action.
            EnablePageName();
        }

        #region advanced tab

        /// <summary>
        /// Needs an item selected in _openActionList, since the cast reads SelectedItem. The page
        /// name applies only to the Custom action.
        /// </summary>
        private void EnablePageName()
        {
            bool enablePage =   (ProjectOpenAction)_openActionList.SelectedItem == ProjectOpenAction.Custom;
            _pageNameLabel.Enabled  = enablePage;
            _pageName.Enabled       = enablePage;
        }

        private void _openActionList_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnablePageName();
        }

        #endregion advanced tab

        #region dialog buttons

        /// <summary>
        /// Setting DialogResult to None after a failed check keeps the dialog open even though the
        /// OK button carries DialogResult.OK. The name is checked first and the tags second. The
        /// working list is changed only after both checks pass.
        /// </summary>
        private void _okBtn_Click(object sender, EventArgs e)
        {
            if ( string.IsNullOrEmpty( _projNameTB.Text ) )
            {
                MessageBox.Show( "You must enter a name.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                DialogResult = DialogResult.None;
                return;
            }

            string errMsg = null;

            // Empty tags skip validation, so an empty tag list is always accepted.
            if (    !string.IsNullOrEmpty( _tagsTB.Text ) &&
                    !NameValidator.NameIsValid( NameValidator.Type.TagList, _tagsTB.Text, "Tags", out errMsg ) )
            {
                MessageBox.Show( errMsg, "Error" );
                DialogResult = DialogResult.None;
                return;
            }

            if ( _isNewProj )
            {
                // Creation stamps are written only for new projects. AppName and DocType both take
                // the atlas product's text.
                _projectPropList[ContentPropertyList.Type.DateCreated]  = DateTime.Now.ToString();
                _projectPropList[ContentPropertyList.Type.AppName]      = _atlas.Product.ToString();
                _projectPropList[ContentPropertyList.Type.DocType]      = _atlas.Product.ToString();
            }

            _projectPropList[ContentPropertyList.Type.Author]           = _authorTB.Text;
            _projectPropList[ContentPropertyList.Type.Description]      = _descriptionTB.Text;
            _projectPropList[ContentPropertyList.Type.Version]          = _versionTB.Text;
            _projectPropList[ContentPropertyList.Type.Tags]             = _tagsTB.Text;

            // Modification stamps are refreshed on every accepted OK, even when no field changed.
            _projectPropList[ContentPropertyList.Type.DateModified]     = DateTime.Now.ToString();
            _projectPropList[ContentPropertyList.Type.ModifiedBy]       = WindowsIdentity.GetCurrent().Name;
            _projectPropList[ContentPropertyList.Type.ModifiedWithApp]  = _atlas.Product.ToString();

            // bool.ToString stores "True" or "False", which InitializeDialog reads back through
            // TextConverter.Bool.
            _projectPropList[ContentPropertyList.Type.HasScore]             = _hasScore.Checked.ToString();
            _projectPropList[ContentPropertyList.Type.HasCompletion]        = _hasCompletion.Checked.ToString();
            _projectPropList[ContentPropertyList.Type.HasPerfEvents]        = _hasPerfEvents.Checked.ToString();
            _projectPropList[ContentPropertyList.Type.NonAccessible]        = _nonAccessible.Checked.ToString();
            _projectPropList[ContentPropertyList.Type.EmbedSymbols]         = _embedSymbols.Checked.ToString();
            _projectPropList[ContentPropertyList.Type.SmallPageThumbnails]  = _smallThumbs.Checked.ToString();

            SetFromCatList( _projectPropList );

            // The ContentType property is left unchanged when no option is selected.
            ContentTypeOption option = _contentTypeCombo.SelectedItem as ContentTypeOption;
            if ( option != null )
            {
                _projectPropList[ContentPropertyList.Type.ContentType]          = option.Value;
            }

            _projectPropList[ContentPropertyList.Type.HelpText]         = _helpText.Text;

            // Stored as enum names, matching the values InitializeDialog reads back.
            _projectPropList[ContentPropertyList.Type.ProjectOpenType]  = _openActionList.SelectedItem.ToString();
            _projectPropList[ContentPropertyList.Type.ProjectOpenWhen]  = _whenActionList.SelectedItem.ToString();
            _projectPropList[ContentPropertyList.Type.CustomPage]       = _pageName.Text;

            // SaveChanges does nothing for a null project, so for a new project the caller must
            // persist Properties.
            if (_saveOnOK)
            {
                SaveChanges();
            }
        }

        #endregion dialog buttons

        #region catergory stuff

        /// <summary>
        /// Opens an empty category editor. If the chosen pair already exists (case-insensitively),
        /// the existing row is selected instead of adding a duplicate.
        /// </summary>
        private void _addButton_Click(object sender, EventArgs e)
        {
            ProjectCategoryEditor catEditor = new ProjectCategoryEditor();
            catEditor.Initialize( null, null, _projectCache, "Add New Category" );
            if ( catEditor.ShowDialog() != DialogResult.OK )
            {
                return;
            }

            _catList.SelectedItems.Clear();

            int existingIdx = 0;
            if ( DoesCategoryEntryExist( catEditor.Category, catEditor.SubCategory, out existingIdx ) )
            {
                _catList.Items[existingIdx].Selected = true;
                _catList.Focus();
                return;
            }

            _catList.SelectedItems.Clear();

            // Category goes in the item text and subcategory in subitem 1. DoesCategoryEntryExist
            // and SetFromCatList both index rows in that two-column shape.
            ListViewItem item = _catList.Items.Add( catEditor.Category );
            item.SubItems.Add( catEditor.SubCategory );
            item.Selected = true;
            _catList.Focus();
        }

        /// <summary>
        /// Works on the first selected row; the button is enabled only for exactly one.
        /// </summary>
        private void _editButton_Click(object sender, EventArgs e)
        {
            if ( _catList.SelectedItems.Count <= 0 )
            {
                return;
            }

            ListViewItem curItem = _catList.SelectedItems[0];

            ProjectCategoryEditor catEditor = new ProjectCategoryEditor();
            catEditor.Initialize( curItem.SubItems[0].Text, curItem.SubItems[1].Text, _projectCache, "Edit Category" );
            if ( catEditor.ShowDialog() != DialogResult.OK )
            {
                return;
            }

            int idx = 0;
            // If the edited pair matches the row itself nothing changes. If it matches another
            // row, the current row is removed so the two merge into the existing one.
            if ( DoesCategoryEntryExist( catEditor.Category, catEditor.SubCategory, out idx ) )
            {
                _catList.Focus();
                if ( idx == curItem.Index )
                {
                    return;
                }

                curItem.Remove();
                return;
            }

            curItem.Text                = catEditor.Category;
            curItem.SubItems[1].Text    = catEditor.SubCategory;
            _catList.Focus();
        }

        private void _removeButton_Click(object sender, EventArgs e)
        {
            int count = _catList.SelectedItems.Count;
            if ( count > 0 )
            {
                // A plural prompt counts the rows, for example "Remove 3 categories?". Only Yes
                // removes; No and Cancel both keep the rows.
                string msg = ( count > 1 ) ? "Remove " + count + " categories?" :
                                             "Remove category?";

                if ( MessageBox.Show( msg, "Verify Remove", MessageBoxButtons.YesNoCancel ) == DialogResult.Yes )
                {
                    foreach ( ListViewItem item in _catList.SelectedItems )
                    {
                        item.Remove();
                    }
                }
            }

            _catList.Focus();
        }

        private void catList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // Edit needs exactly one selected row, and Remove needs one or more.
            _editButton.Enabled     = ( _catList.SelectedItems.Count == 1 ) ? true : false;
            _removeButton.Enabled   = ( _catList.SelectedItems.Count > 0 ) ? true : false;
        }

        #endregion category stuff

        #region thumbnail stuff

        /// <summary>
        /// Clears the path so ThumbPath becomes null. For a project, Undo is enabled only if it has
        /// its own thumbnail, so saving will clear it. A new project just shows the default image
        /// with nothing to undo. With neither a project nor a default image, the shown image is
        /// left as it was.
        /// </summary>
        private void _defaultThumbBtn_Click(object sender, EventArgs e)
        {
            _thumbnailBox.ImageLocation = null;

            if ( _project != null )
            {
                _thumbnailBox.Image = _project.LoadFallbackThumbnail();
                _undoThumbBtn.Enabled = _project.HasThumbnail();
            }
            else if ( _defaultThumb != null )
            {
                _thumbnailBox.Image = _defaultThumb;
                _undoThumbBtn.Enabled = false;
            }
        }

        private void _changeThumbBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.RestoreDirectory    = true;
            // The filter lists picture file types from FileExtensionManager.
            fileDlg.Filter              = FileExtensionManager.GetWinFileDlgFilter( FileType.Picture );
            fileDlg.Multiselect         = false;

            if ( fileDlg.ShowDialog() == DialogResult.OK )
            {
                // Setting ImageLocation makes the PictureBox load the chosen file. Enabling Undo
                // marks the thumbnail for SaveChanges and ShouldUpdateThumb.
                _thumbnailBox.ImageLocation = fileDlg.FileName;
                _undoThumbBtn.Enabled = true;
            }
        }

        /// <summary>
        /// Restores the image shown at start and clears the path. Disabling Undo drops any pending
        /// thumbnail update.
        /// </summary>
        private void _undoThumbBtn_Click(object sender, EventArgs e)
        {
            _thumbnailBox.ImageLocation = null;

            if ( _project != null )
            {
                _thumbnailBox.Image = _project.LoadThumbnail();
            }
            else if ( _defaultThumb != null )
            {
                _thumbnailBox.Image = _defaultThumb;
            }

            _undoThumbBtn.Enabled = false;
        }

        #endregion thumbnail stuff

        #region events

        private void _tagsTB_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marking the key handled keeps a character that NameValidator rejects for tag lists
            // out of the box.
            if ( !NameValidator.KeyPressValid( NameValidator.Type.TagList, e.KeyChar ) )
            {
                e.Handled = true;
            }
        }

        #endregion events

        #region helpers

        /// <summary>
        /// Compares case-insensitively and reports the first matching row in idx, with idx 0 when
        /// there is no match. An empty subcategory matches only rows whose subcategory is empty.
        /// ("math", "") matches a "Math" row with no subcategory but not "Math"/"Algebra". An empty
        /// category never matches.
        /// </summary>
        private bool DoesCategoryEntryExist(string category, string subCategory, out int idx)
        {
            idx = 0;
            if ( string.IsNullOrEmpty( category ) )
            {
                return false;
            }

            for ( int i = 0; i < _catList.Items.Count; i++)
            {
                ListViewItem.ListViewSubItem cat    = _catList.Items[i].SubItems[0];
                ListViewItem.ListViewSubItem subCat = _catList.Items[i].SubItems[1];

                if ( string.Compare( category, cat.Text, true ) == 0 )
                {
                    if ( string.IsNullOrEmpty( subCategory ) )
                    {
                        if ( string.IsNullOrEmpty( subCat.Text ) )
                        {
                            idx = i;
                            return true;
                        }
                    }
                    else if ( string.Compare( subCategory, subCat.Text, true ) == 0 )
                    {
                        idx = i;
                        return true;
                    }
                }
            }

            return false;
        }

        private void SetFromCatList(ContentPropertyList propList)
        {
            if ( _catList.Items.Count <= 0 )
            {
                // With no rows the Categories property is set to an empty string rather than an
                // empty array.
                propList[ContentPropertyList.Type.Categories] = "";
                return;
            }

            string[] categories = new string[_catList.Items.Count];

            for ( int i = 0; i < _catList.Items.Count; i++ )
            {
                string mainCat = _catList.Items[i].Text;
                if ( string.IsNullOrEmpty( mainCat ) )
                {
                    // The array keeps one slot per row, so a row with an empty main category
                    // leaves a null entry.
                    continue;
                }

                string subCat = _catList.Items[i].SubItems[1].Text;
                if ( string.IsNullOrEmpty( subCat ) )
                {
                    categories[i] = mainCat;
                }
                else
                {
                    // Joins with the platform separator. "Math" and "Algebra" become
                    // "Math\Algebra" on Windows, the form PopulateCatList splits.
                    categories[i] = System.IO.Path.Combine( mainCat, subCat );
                }
            }

            propList.SetCategories( categories );
        }

        /// <summary>
        /// Splits each stored category at its first separator. "Math\Algebra\Basics" gives main
        /// "Math" and subcategory "Algebra\Basics", and "Math" or "Math\" gives an empty
        /// subcategory. A leading separator gives no split, so the whole string becomes the main
        /// category.
        /// </summary>
        private void PopulateCatList( ContentPropertyList propList )
        {
            _catList.Items.Clear();

            if ( propList == null )
            {
                return;
            }

            string[] categories = _projectPropList.GetCategories();
            if ( ( categories == null ) || ( categories.Length == 0 ) )
            {
                return;
            }

            // BeginUpdate and EndUpdate batch the row additions into one redraw. The early returns
            // above happen before BeginUpdate, so they need no EndUpdate.
            _catList.BeginUpdate();

            foreach ( string category in categories )
            {
                string mainCat = null;

                int idx = category.IndexOf( System.IO.Path.DirectorySeparatorChar, 0 );
                if ( idx > 0 )
                {
                    mainCat = category.Substring( 0, idx );
                }
                else
                {
                    mainCat = category;
                }

                if ( string.IsNullOrEmpty( mainCat ) )
                {
                    continue;
                }

                ListViewItem item = _catList.Items.Add( mainCat );

                // A subitem is always added, so every row has index 1 for the other category
                // methods to read. Here the length test keeps subCat non-empty.
                if ( category.Length > ( mainCat.Length + 1 ) )
                {
                    string subCat = category.Substring( mainCat.Length + 1 );
                    if ( !string.IsNullOrEmpty( subCat ) )
                    {
                        item.SubItems.Add( subCat );
                    }
                }
                else
                {
                    item.SubItems.Add( "" );
                }
            }

            _catList.EndUpdate();
        }

        /// <summary>
        /// Gadgets use the gadget cache and lose the Advanced tab. Projects and templates use the
        /// template cache, and only plain projects hide the Not Accessible box. An unhandled type
        /// keeps the designer title "Properties".
        /// </summary>
        private void SetFileType(ProjectFileType fileType)
        {
            _fileType       = fileType;

            string titleStr = null;

            switch(fileType)
            {
                case ProjectFileType.GadgetFormat:
                    _projectCache = _atlas.GadgetCache;
                    tabControl1.TabPages.Remove( _advTab );
                    titleStr = "Gadget";
                    break;

                case ProjectFileType.PageSetFormat:
                    _projectCache   = _atlas.TemplateCache;
                    _nonAccessible.Visible  = false;
                    titleStr        = "Project";
                    break;

                case ProjectFileType.PageSetTemplateFormat:
                    _projectCache   = _atlas.TemplateCache;
                    titleStr        = "Project Template";
                    break;
            }

            if ( string.IsNullOrEmpty( titleStr ) )
            {
                return;
            }

            this.Text = titleStr + " Properties";

        }

        /// <summary>
        /// A null project saves nothing. When Undo is enabled, a path means a new image file to
        /// save, while no path means Default was chosen and the project's own thumbnail is cleared.
        /// Properties are assigned before Save so the save writes the edited list.
        /// </summary>
        private void SaveChanges()
        {
            if ( _project == null )
            {
                return;
            }

            if ( _undoThumbBtn.Enabled )
            {
                string path = _thumbnailBox.ImageLocation;
                if ( !string.IsNullOrEmpty( path ) )
                {
                    _project.SaveThumbnail( path );
                }
                else
                {
                    _project.ClearThumbnail();
                }
            }

            _project.Properties = _projectPropList;
            _project.Save();
        }

        #endregion helpers

    }
}
