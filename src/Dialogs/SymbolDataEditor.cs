/*
 * Builds a dialog for entering or reviewing a symbol's images, labels, category and generic tags,
 * part of speech and target library. Every constructor chains to the flag constructor, which
 * prepares the sorters and the part-of-speech combo and disables editing in read-only mode. The
 * others then fill the views from seed tags, a file, an in-memory image, given lists, or an
 * existing symbol and sense. Button handlers edit the views directly; each list item carries its
 * source in Tag (a TagCore or raw string for tags, an int frame index, Image or FileInfo for
 * images), and gray text marks items that cannot be removed. OK validates the views, then
 * SetInfoFromControls copies them into the lists the caller reads through the public properties.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Collections;
using Charity;
using PelteMex.LWData;
using PelteMex.Core;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
    public partial class SymbolDataEditor : Form
    {
        /// <summary>
        /// Symbol being shown; set only by the symbol-and-sense constructor, which reads it to load
        /// labels, tags, library and frames.
        /// </summary>
        private Symbol _symbol;
        /// <summary>
        /// When non-null, labels, tags and part of speech come from this sense alone instead of
        /// from all senses of _symbol.
        /// </summary>
        private Sense _sense;

        /// <summary>
        /// Result lists; at construction only the five-argument constructor fills them, otherwise
        /// SetInfoFromControls rebuilds them from the views.
        /// </summary>
        private List<TagCore> _categoryTagCoreList;
        private List<TagCore> _genericTagCoreList;
        private List<string> _labelList;
        /// <summary>
        /// Part of speech read back from the combo selection by SetInfoFromControls.
        /// </summary>
        private PartOfSpeech _pos;

        /// <summary>
        /// Library manager; assigned from the selected library combo item when SetInfoFromControls
        /// runs, or through the setter.
        /// </summary>
        private SymbolDataManager _symbolManager;
        /// <summary>
        /// Tags of the image items in view order, each an int frame index, an Image or a FileInfo;
        /// stays null until SetInfoFromControls finds at least one image.
        /// </summary>
        private List<object> _rawImageList;

        private List<string> _addedImagePathList;
        /// <summary>
        /// Frame indices of stored images the user deleted, relative to the starting frame used
        /// when they were loaded.
        /// </summary>
        private List<int> _removedImageIndexList;

        /// <summary>
        /// Sorters for the tag and category views; the label view has none.
        /// </summary>
        private ListViewColumnSorter _tagColumnSorter;
        private ListViewColumnSorter _categoryColumnSorter;
        /// <summary>
        /// True only after the label buttons actually add or remove a label; labels filled in by
        /// the constructors leave it false.
        /// </summary>
        private bool _changedLabels;

        public List<TagCore> GenericTagCoreList
        {
            get { return _genericTagCoreList; }
        }

        public List<TagCore> CategoryTagCoreList
        {
            get { return _categoryTagCoreList; }
        }

        public List<string> LabelList
        {
            get { return _labelList; }
        }

        public PartOfSpeech POS
        {
            get { return _pos; }
        }

        public SymbolDataManager SymbolManager
        {
            get { return _symbolManager; }
            set { _symbolManager = value; }
        }

        public List<string> AddedImagePathList
        {
            get { return _addedImagePathList; }
        }

        public List<int> RemovedImageIndexList
        {
            get { return _removedImageIndexList; }
        }

        /// <summary>
        /// Null unless SetInfoFromControls has run with at least one image in the view.
        /// </summary>
        public List<object> RawImageList
        {
            get { return _rawImageList; }
        }

        public bool ChangedLabels
        {
            get { return _changedLabels; }
        }


        /// <summary>
        /// Sets up the empty result lists, ascending sorting on the first column of the tag and
        /// category views, and the part-of-speech combo. Because that combo is Sorted, its indices
        /// follow display text, not enum order.
        /// </summary>
        public SymbolDataEditor(bool readOnly)
        {
            //
            // Required for Windows Form Designer support
            //

            InitializeComponent();

            _addedImagePathList = new List<string>();
            _removedImageIndexList = new List<int>();
            _categoryTagCoreList = new List<TagCore>();
            _genericTagCoreList = new List<TagCore>();
            _labelList = new List<string>();
            _changedLabels = false;

            //setup the listview sortings
            _categoryColumnSorter = new ListViewColumnSorter();
            _categoryColumnSorter.SortColumn = 0;
            _categoryColumnSorter.Order = SortOrder.Ascending;
            _categoryListView.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            _categoryListView.ListViewItemSorter = _categoryColumnSorter;

            _tagColumnSorter = new ListViewColumnSorter();
            _tagColumnSorter.SortColumn = 0;
            _tagColumnSorter.Order = SortOrder.Ascending;
            _tagListView.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
            _tagListView.ListViewItemSorter = _tagColumnSorter;

            _labelListView.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);

            // Each value is shown by its readable name and kept in the ControlItem, from which
            // SetInfoFromControls casts it back.
            foreach (PartOfSpeech pos in (PartOfSpeech[])Enum.GetValues(typeof(PartOfSpeech)))
            {
                if (pos != PartOfSpeech.Multiple && pos != PartOfSpeech.ActualWord)
                {
                    // All is offered only in read-only mode; the Multiple and ActualWord masks are never
                    // offered.
                    if (pos != PartOfSpeech.All || readOnly)
                    {
                        ControlItem posItem = new ControlItem(CultureBoss.GetReadablePartOfSpeech(pos), pos);
                        _posComboBox.Items.Add(posItem);
                    }
                }
            }

            // Read-only mode disables the image buttons and both combos but leaves the label, tag
            // and category buttons enabled, so their removal relies on the gray-item checks.
            if (readOnly)
            {
                _importImageButton.Enabled = false;
                _exportImageButton.Enabled = false;
                _deleteImageButton.Enabled = false;
                _posComboBox.Enabled = false;
                _libraryComboBox.Enabled = false;
            }

            // Overrides the 8-bit depth set in the designer; it runs before any thumbnail is
            // added.
            _symbolListView.LargeImageList.ColorDepth = ColorDepth.Depth24Bit;
        }

        /// <summary>
        /// Starts a new symbol from seed tags, with no symbol or sense behind it.
        /// </summary>
        public SymbolDataEditor(List<TagCore> seedTagCoreList)
            : this(false)
        {
            _symbol = null;
            _sense = null;

            foreach (TagCore seedTagCore in seedTagCoreList)
            {
                // TagClass instances are skipped; each remaining core goes to the category or tag
                // view by its class, and a core of neither class is dropped.
                if (!(seedTagCore is TagClass))
                {
                    ListViewItem item = new ListViewItem();
                    item.Text = seedTagCore.GetFullName();
                    item.Tag = seedTagCore;

                    if (seedTagCore.TagClass == TagBoss.Instance.CategoryTagClass)
                    {
                        _categoryListView.Items.Add(item);
                    }
                    else if (seedTagCore.TagClass == TagBoss.Instance.GenericTagClass)
                    {
                        _tagListView.Items.Add(item);
                    }
                }
            }

            // Noun is preselected when its readable name is in the combo; otherwise nothing is
            // selected.
            int iPartOfSpeech = _posComboBox.FindStringExact(CultureBoss.GetReadablePartOfSpeech(PartOfSpeech.Noun));

            if (iPartOfSpeech >= 0)
            {
                _posComboBox.SelectedIndex = iPartOfSpeech;
            }

            // With no libraries the constructor throws; otherwise index 0 picks the alphabetically
            // first library name, since the combo is Sorted, not the first manager in the list.
            List<SymbolDataManager> managerList = LWDataManager.LanguageManager.GetLibraryList(false);

            foreach (SymbolDataManager manager in managerList)
            {
                ControlItem managerItem = new ControlItem(manager.LibraryName, manager);
                _libraryComboBox.Items.Add(managerItem);
            }

            if (managerList.Count == 0)
            {
                throw new Exception("Unable to find any user libraries.");
            }
            else
            {
                _libraryComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// With an existing path the file becomes the image and the image buttons are disabled so
        /// it cannot be replaced; AddImage also adds the file name as a label, since the seed
        /// constructor adds none.
        /// </summary>
        public SymbolDataEditor(string imagePath, List<TagCore> seedTagCoreList)
            : this(seedTagCoreList)
        {
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                AddImage(imagePath);
                _importImageButton.Enabled = false;
                _exportImageButton.Enabled = false;
                _deleteImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Same image handling as the path-only constructor, after which the given labels take over
        /// the label view.
        /// </summary>
        public SymbolDataEditor(string imagePath, List<TagCore> seedTagCoreList,
            List<string> labelList)
            : this(seedTagCoreList)
        {
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                AddImage(imagePath);
                _importImageButton.Enabled = false;
                _exportImageButton.Enabled = false;
                _deleteImageButton.Enabled = false;
            }

            if (labelList != null && labelList.Count > 0)
            {
                // Clear drops the file-name label AddImage may have added, so for
                // "C:\pics\dog.png" with labels {"hound"} the view ends with only "hound". These
                // items have no Tag.
                _labelListView.Items.Clear();

                foreach (string label in labelList)
                {
                    _labelListView.Items.Add(label);
                }
            }
        }

        /// <summary>
        /// Labels go in before the image, and AddImage(Image) adds no label, so the view holds
        /// exactly the given labels; the image item's Tag is the Image passed in.
        /// </summary>
        public SymbolDataEditor(Image image, List<TagCore> seedTagCoreList,
            List<string> labelList)
            : this(seedTagCoreList)
        {
            if (labelList != null && labelList.Count > 0)
            {
                foreach (string label in labelList)
                {
                    _labelListView.Items.Add(label);
                }
            }

            if (image != null)
            {
                AddImage(image);
                _importImageButton.Enabled = false;
                _exportImageButton.Enabled = false;
                _deleteImageButton.Enabled = false;
            }
        }

        /// <summary>
        /// Chains to read-only mode, so All is in the combo and the image buttons stay disabled,
        /// but both combos are re-enabled below. Non-empty lists are kept as the result lists
        /// themselves; SetInfoFromControls later replaces them with new lists rather than changing
        /// them.
        /// </summary>
        public SymbolDataEditor(Image image, List<string> labelList,
                              List<TagCore> categoryTagCoreList,
                              List<TagCore> genericTagCoreList,
                              PartOfSpeech pos)
            : this(true)
        {
            if (labelList != null && labelList.Count > 0)
            {
                _labelList = labelList;
                foreach (string label in labelList)
                {
                    _labelListView.Items.Add(label);
                }
            }

            if (categoryTagCoreList != null && categoryTagCoreList.Count > 0)
            {
                _categoryTagCoreList = categoryTagCoreList;
                foreach (TagCore tagCore in categoryTagCoreList)
                {
                    // Items show the core's full name but carry its TagCore property as Tag, which
                    // SetInfoFromControls returns and the duplicate check compares by reference.
                    _categoryListView.Items.Add(tagCore.GetFullName()).Tag = tagCore.TagCore;
                }
            }

            if (genericTagCoreList != null && genericTagCoreList.Count > 0)
            {
                _genericTagCoreList = genericTagCoreList;
                foreach (TagCore tagCore in genericTagCoreList)
                {
                    _tagListView.Items.Add(tagCore.GetFullName()).Tag = tagCore.TagCore;
                }
            }

            _pos = pos;

            int iPartOfSpeech = _posComboBox.FindStringExact(CultureBoss.GetReadablePartOfSpeech(pos));

            if (iPartOfSpeech >= 0)
            {
                _posComboBox.SelectedIndex = iPartOfSpeech;
            }
            else
            {
                // Falls back to the alphabetically first entry when pos has no exact name in the
                // combo.
                _posComboBox.SelectedIndex = 0;
            }

            _posComboBox.Enabled = true;

            // Same library listing and exception as the seed constructor, with the combo
            // re-enabled afterwards.
            List<SymbolDataManager> managerList = LWDataManager.LanguageManager.GetLibraryList(false);

            foreach (SymbolDataManager manager in managerList)
            {
                ControlItem managerItem = new ControlItem(manager.LibraryName, manager);
                _libraryComboBox.Items.Add(managerItem);
            }

            if (managerList.Count == 0)
            {
                throw new Exception("Unable to find any user libraries.");
            }
            else
            {
                _libraryComboBox.SelectedIndex = 0;
            }
            _libraryComboBox.Enabled = true;

            if (image != null)
            {
                // Added last; the item's Tag is the Image, so it counts as neither an imported
                // path nor a stored frame.
                AddImage(image);
            }
        }

        /// <summary>
        /// Loads an existing symbol, or one sense of it, for viewing or editing. symbol must be
        /// non-null, as it is dereferenced below whether or not sense is given. Labels come from
        /// lexemes when the line-1 language has senses, else from the stored label list; tags, part
        /// of speech, library and image frames follow.
        /// </summary>
        public SymbolDataEditor(Symbol symbol, Sense sense, bool readOnly)
            : this(readOnly)
        {
            _symbol = symbol;
            _sense = sense;

            if (CultureBoss.Line1Language.HasSenses)
            {
                List<Lexeme> labelLexemeList = new List<Lexeme>();

                //check the sense, its senses (for substitutions),
                //then check the symbol, its senses, its senses (for substitutions)
                if (sense != null)
                {
                    if (_sense.LexemeCount > 0)
                    {
                        labelLexemeList.AddRange(sense.Lexemes);
                    }
                    else
                    {
                        // A sense without lexemes borrows them from the sense it links to by
                        // SymbolOf, when that sense has any.
                        Sense substitutionSense = _sense.GetLinkedToken(TagRelationEnum.SymbolOf) as Sense;

                        if (substitutionSense != null && substitutionSense.LexemeCount > 0)
                        {
                            labelLexemeList.AddRange(substitutionSense.Lexemes);
                        }
                    }
                }
                else
                {
                    // Without a sense, lexemes from every sense of the symbol are pooled, each
                    // sense using the same SymbolOf fallback.
                    if (symbol.SenseCount > 0)
                    {
                        foreach (Sense symbolSense in symbol.Senses)
                        {
                            if (symbolSense.LexemeCount > 0)
                            {
                                labelLexemeList.AddRange(symbolSense.Lexemes);
                            }
                            else
                            {
                                Sense substitutionSense = symbolSense.GetLinkedToken(TagRelationEnum.SymbolOf) as Sense;

                                if (substitutionSense != null && substitutionSense.LexemeCount > 0)
                                {
                                    labelLexemeList.AddRange(substitutionSense.Lexemes);
                                }
                            }
                        }   
                    }
                }

                // Lemmas are deduplicated by exact text, so two senses both having "run" give one
                // label; the first such lexeme becomes the item's Tag.
                foreach (Lexeme lexeme in labelLexemeList)
                {
                    bool lexemeFound = false;

                    foreach (ListViewItem item in _labelListView.Items)
                    {
                        if (item.Text == lexeme.Lemma)
                        {
                            lexemeFound = true;
                            break;
                        }
                    }

                    if (!lexemeFound)
                    {
                        ListViewItem newItem = _labelListView.Items.Add(lexeme.Lemma);
                        newItem.Tag = lexeme;

                        // Gray marks the item as read-only; the remove handlers refuse any
                        // selection that contains a gray item.
                        if (!lexeme.IsEditable)
                        {
                            newItem.ForeColor = Color.Gray;
                        }
                    }
                }
            }

            //If they didn't have Lexemes, look into the old LabelList database
            if (_labelListView.Items.Count == 0)
            {
                // Also reached when the language has senses but no lexeme was found.
                foreach (string label in symbol.GetLabelList(sense, CultureBoss.Line1Language.ISOName, false))
                {
                    _labelListView.Items.Add(label);
                }
            }

            // Categories and generic tags come from the sense, or merged across all the symbol's
            // senses; relation-derived tags are grayed so they cannot be removed.
            List<Tag> tagList;

            if (_sense != null)
            {
                tagList = _sense.GetTagListFromTagClass(TagBoss.Instance.CategoryTagClass);
            }
            else
            {
                tagList = Token.GetAmalgamatedTagList(symbol.Senses, TagBoss.Instance.CategoryTagClass);
            }

            foreach (Tag tag in tagList)
            {
                ListViewItem item = new ListViewItem();
                item.Text = tag.TagCore.GetFullName();
                item.Tag = tag.TagCore;
                _categoryListView.Items.Add(item);

                if (tag is RelationTag)
                {
                    item.ForeColor = Color.Gray;
                }
            }

            if (_sense != null)
            {
                tagList = _sense.GetTagListFromTagClass(TagBoss.Instance.GenericTagClass);
            }
            else
            {
                tagList = Token.GetAmalgamatedTagList(symbol.Senses, TagBoss.Instance.GenericTagClass);
            }

            foreach (Tag tag in tagList)
            {
                ListViewItem item = new ListViewItem();
                item.Text = tag.TagCore.GetFullName();
                item.Tag = tag.TagCore;
                _tagListView.Items.Add(item);

                if (tag is RelationTag)
                {
                    item.ForeColor = Color.Gray;
                }
            }

            // Taken from the default lexeme's parteme, falling back to the super sense when a
            // sense has none; stays Unknown if neither yields a lexeme.
            PartOfSpeech pos = PartOfSpeech.Unknown;

            if (_sense != null)
            {
                if (_sense.DefaultLexeme != null)
                {
                    pos = _sense.DefaultLexeme.ParentParteme.POS;
                }
                else
                {
                    Sense superSense = _sense.GetSuperSense();

                    if (superSense != null && superSense.DefaultLexeme != null)
                    {
                        pos = superSense.DefaultLexeme.ParentParteme.POS;
                    }
                }
            }
            else if (_symbol.SenseCount > 0)
            {
                // Across senses the values are ORed as flags: senses giving Noun and Noun stay
                // Noun, while Noun and Verb give Noun | Verb, which the lookup below matches only
                // if its readable name is an entry in the combo.
                foreach (Sense symbolSense in _symbol.Senses)
                {
                    Lexeme defaultLexeme = symbolSense.DefaultLexeme;

                    if (defaultLexeme == null)
                    {
                        Sense superSense = symbolSense.GetSuperSense();

                        if (superSense != null)
                        {
                            defaultLexeme = superSense.DefaultLexeme;
                        }
                    }

                    if (defaultLexeme != null)
                    {
                        if(pos == PartOfSpeech.Unknown)
                        {
                            pos = defaultLexeme.ParentParteme.POS;
                        }
                        else
                        {
                            pos |= defaultLexeme.ParentParteme.POS;
                        }
                    }
                }
            }

            int iPartOfSpeech = _posComboBox.FindStringExact(CultureBoss.GetReadablePartOfSpeech(pos));

            if (iPartOfSpeech >= 0)
            {
                _posComboBox.SelectedIndex = iPartOfSpeech;
            }
            else
            {
                // All is in the combo only when readOnly was true; otherwise nothing is selected
                // when this lookup fails.
                pos = PartOfSpeech.All;

                iPartOfSpeech = _posComboBox.FindStringExact(CultureBoss.GetReadablePartOfSpeech(pos));

                if (iPartOfSpeech >= 0)
                {
                    _posComboBox.SelectedIndex = iPartOfSpeech;
                }
            }

            // At most one library is listed: the first manager holding a record for the symbol ID,
            // else the first manager that is not read-only. If both loops find none, the combo
            // stays empty with no selection.
            List<SymbolDataManager> managerList = LWDataManager.LanguageManager.GetLibraryList(readOnly);

            //Don't worry about what the default language is here because you can't switch
            //between different libraries without leaving the dialog.
            foreach (SymbolDataManager manager in managerList)
            {
                if (manager.GetSymbolRecord(_symbol.ID.ToString()) != null)
                {
                    ControlItem managerItem = new ControlItem(manager.LibraryName, manager);
                    _libraryComboBox.Items.Add(managerItem);

                    //This has to be the current index to guarantee current lang mode's manager is in cache
                    _libraryComboBox.SelectedIndex = 0;
                    break;
                }
            }

            if (_libraryComboBox.Items.Count == 0)
            {
                foreach (SymbolDataManager manager in managerList)
                {
                    if (!manager.IsReadOnly)
                    {
                        ControlItem managerItem = new ControlItem(manager.LibraryName, manager);
                        _libraryComboBox.Items.Add(managerItem);

                        _libraryComboBox.SelectedIndex = 0;
                        break;
                    }
                }
            }

            // The library cannot be changed for an existing symbol in any mode.
            _libraryComboBox.Enabled = false;

            SymbolDataRecord record = LWDataManager.LanguageManager.GetSymbolRecord(_symbol);
            
            if (record != null)
            {
                // For example, a record with a mono image, UseMonoFlag set, MonoFrameCount 2 and
                // MonoFrameOffset 3 loads frames 3 and 4; without a mono image, FrameCount frames
                // load from 0.
                int frameCount = record.FrameCount;
                int startingFrame = 0;

                if (record.HasMonoImage)
                {
                    if (LWDataManager.LanguageManager.UseMonoFlag)
                    {
                        frameCount = record.MonoFrameCount;
                        startingFrame = record.MonoFrameOffset;
                    }
                    else
                    {
                        frameCount = record.ColorFrameCount;
                        startingFrame = 0;
                    }
                }

                for (int i = 0; i < frameCount; i++)
                {
                    Image originalImage = record.LoadImage(i + startingFrame);
                    Bitmap resizedImage = Common.ResizeImage(originalImage, 120, 120, ImgSizeFlags.ShrinkOnly |
                        ImgSizeFlags.PreservePixelDimensions, Brushes.White);

                    // The thumbnail is a separate bitmap, so the loaded frame can be disposed at
                    // once while the image list keeps the thumbnail.
                    originalImage.Dispose();

                    _symbolImageList.Images.Add(resizedImage);
                    // The image index and the Tag are both i, relative to startingFrame; the index
                    // matches the image list only because it is empty before this loop. Deleting
                    // the item later records i in RemovedImageIndexList.
                    _symbolListView.Items.Add("", i).Tag = i;
                }
            }
        }

        /// <summary>
        /// Copies the control contents into the public lists. The label and category lists are
        /// replaced only when their view has items; otherwise the value from construction stays.
        /// Both a part of speech and a library must be selected, since both selections are cast
        /// without a check.
        /// </summary>
        public void SetInfoFromControls()
        {
            // Labels are copied as text only; a Lexeme held in an item's Tag is not carried over.
            int iLabelCount = _labelListView.Items.Count;

            if (iLabelCount > 0)
            {
                _labelList = new List<string>(iLabelCount);

                for (int iLabel = 0; iLabel < iLabelCount; iLabel++)
                {
                    _labelList.Add(_labelListView.Items[iLabel].Text);
                }
            }

            int iCategoryCount = _categoryListView.Items.Count;

            if (iCategoryCount > 0)
            {
                _categoryTagCoreList = new List<TagCore>(iCategoryCount);

                for (int iCategory = 0; iCategory < iCategoryCount; iCategory++)
                {
                    // A category whose Tag is not a TagCore is added as a null entry.
                    _categoryTagCoreList.Add(_categoryListView.Items[iCategory].Tag as TagCore);
                }
            }

            int iTagCount = _tagListView.Items.Count;

            // Replaced even when empty, as generic tags are optional: all removed means none.
            _genericTagCoreList = new List<TagCore>(iTagCount);

            if (iTagCount > 0)
            {
                for (int iTag = 0; iTag < iTagCount; iTag++)
                {
                    // A string Tag comes from _addTagButton_Click when no existing generic tag
                    // matched the typed text.
                    if (_tagListView.Items[iTag].Tag is TagCore)
                    {
                        _genericTagCoreList.Add(_tagListView.Items[iTag].Tag as TagCore);
                    }
                    else
                    {
                        //construct the full tag name and pass it to the TagBoss to
                        //get the proper TagCore.
                        string tagFullName = string.Format(@"Generic:Custom\{0}",
                            _tagListView.Items[iTag].Text);

                        // For example, a typed tag "Beach" yields the name "Generic:Custom\Beach";
                        // the returned core is marked editable after being added.
                        TagCore customTagCore = TagBoss.Instance.CreateTagCore(tagFullName);

                        _genericTagCoreList.Add(customTagCore);

                        customTagCore.IsEditable = true;   
                    }
                }
            }

            ControlItem positem = (ControlItem)_posComboBox.SelectedItem;
            // The enum value stored in the ControlItem when the combo was filled; the library
            // below is read back the same way.
            _pos = (PartOfSpeech)positem.Tag;

            ControlItem item = (ControlItem)_libraryComboBox.SelectedItem;
            _symbolManager = (SymbolDataManager)item.Tag;

            // Image tags are copied in view order whatever their type, and only FileInfo tags also
            // add a path; the path list is appended to, not rebuilt, so each call adds the current
            // paths again.
            int iImageCount = _symbolListView.Items.Count;

            if (iImageCount > 0)
            {
                _rawImageList = new List<object>(iImageCount);
                
                for (int iImage = 0; iImage < iImageCount; iImage++)
                {
                    ListViewItem imageItem = _symbolListView.Items[iImage];

                    _rawImageList.Add(imageItem.Tag);

                    if (imageItem.Tag is FileInfo)
                    {
                        FileInfo imageInfo = (FileInfo)imageItem.Tag;

                        _addedImagePathList.Add(imageInfo.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in the order image, category, label, and the first empty view stops the save
        /// with its message; only then are the controls copied and the dialog closed with OK.
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            if (_symbolListView.Items.Count == 0)
            {
                MessageBox.Show("You cannot save this symbol without an image.  Add an image and try again.",
                    "Error", MessageBoxButtons.OK);

                return;
            }

            if (_categoryListView.Items.Count == 0)
            {
                MessageBox.Show("You cannot save this symbol without a category.  Add a category and try again.",
                    "Error", MessageBoxButtons.OK);
                return;
            }

            if (_labelListView.Items.Count == 0)
            {
                MessageBox.Show("You cannot save this symbol without a label.  Add a label and try again.",
                    "Error", MessageBoxButtons.OK);
                return;
            }

            SetInfoFromControls();

            // Setting DialogResult on a modal form already ends ShowDialog; Close is called as
            // well.
            DialogResult = DialogResult.OK;
            
            Close();
        }

        /// <summary>
        /// Checked cores from the chooser are added once each; the duplicate test compares Tag by
        /// reference, so a different object for the same tag would still be added.
        /// </summary>
        private void _addCategoryButton_Click(object sender, EventArgs e)
        {
            FolderChooser chooser = new FolderChooser(SearchType.Symbol);

            if (chooser.ShowDialog() == DialogResult.OK)
            {
                List<TagCore> tagCoreList = chooser.GetCheckedTagCoreList();

                foreach (TagCore tagCore in tagCoreList)
                {
                    if (!ListViewContainsTag(_categoryListView, tagCore))
                    {
                        string fullTagName = tagCore.GetFullName();

                        _categoryListView.Items.Add(fullTagName).Tag = tagCore;
                    }
                }
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive match on item text, returning the first hit or null; "Dog" and
        /// "dog" count as different.
        /// </summary>
        private ListViewItem GetListViewItemFromText(ListView listView, string text)
        {
            if (listView.Items.Count == 0)
            {
                return null;
            }

            foreach (ListViewItem itemText in listView.Items)
            {
                if (string.CompareOrdinal(itemText.Text, text) == 0)
                {
                    return itemText;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Compares Tag with the object by reference, since both are typed as object; returns the
        /// first hit or null.
        /// </summary>
        private ListViewItem GetListViewItemFromTag(ListView listView, object thing)
        {
            if (listView.Items.Count == 0)
            {
                return null;
            }

            foreach (ListViewItem itemText in listView.Items)
            {
                if (itemText.Tag == thing)
                {
                    return itemText;
                }
            }

            return null;
        }

        private bool ListViewContainsTag(ListView listView, object thing)
        {
            if (GetListViewItemFromTag(listView, thing) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Nothing is removed if any selected item is gray. Selected tags are copied first because
        /// removing items changes SelectedItems, which would upset a loop over it.
        /// </summary>
        private void _removeCategoryButton_Click(object sender, EventArgs e)
        {
            int iIndexCount = _categoryListView.SelectedItems.Count;

            if (iIndexCount == 0)
            {
                return;
            }

            if (IsAnySelectedItemReadOnly(_categoryListView))
            {
                MessageBox.Show("You cannot remove the default categories associated with " +
                    "a symbol from a commercial library.", "Read-Only Category", MessageBoxButtons.OK);

                return;
            }

            object[] thingList = new object[iIndexCount];

            for (int i = 0; i < iIndexCount; i++)
            {
                thingList[i] = _categoryListView.SelectedItems[i].Tag;
            }

            for (int i = 0; i < iIndexCount; i++)
            {
                // Each saved tag is looked up again by reference and the first item holding it is
                // removed.
                ListViewItem listViewItemText = GetListViewItemFromTag(_categoryListView, thingList[i]);

                if (listViewItemText != null)
                {
                    _categoryListView.Items.Remove(listViewItemText);
                }
            }
        }

        /// <summary>
        /// Adds one trimmed tag typed by the user, skipping blanks and exact text duplicates. The
        /// Tag is the existing generic descendant of that name when there is one, or the raw
        /// string, which SetInfoFromControls turns into a custom tag.
        /// </summary>
        private void _addTagButton_Click(object sender, EventArgs e)
        {
            TagRequestList requester = new TagRequestList();

            string text;

            if (requester.GetTagFromTagClass("Add New Tag", null,
                TagBoss.Instance.GenericTagClass, out text))
            {
                text = text.Trim();

                if (text.Length > 0)
                {
                    ListViewItem match = GetListViewItemFromText(_tagListView, text);

                    if (match == null)
                    {
                        ListViewItem item = _tagListView.Items.Add(text);

                        TagCore matchingTagCore = TagBoss.Instance.GenericTagClass.GetDescendant(text);

                        if (matchingTagCore != null)
                        {
                            item.Tag = matchingTagCore;
                        }
                        else
                        {
                            item.Tag = text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The gray fore color set by the constructors is the only read-only marker; items added
        /// through the buttons never get it.
        /// </summary>
        private bool IsItemReadOnly(ListViewItem item)
        {
            if (item.ForeColor == Color.Gray)
            {
                return true;
            }

            return false;
        }

        private bool IsAnySelectedItemReadOnly(ListView listView)
        {
            foreach (ListViewItem item in listView.SelectedItems)
            {
                if (IsItemReadOnly(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Like category removal, but the selection is saved and matched by text, so each pass
        /// removes the first item with that text.
        /// </summary>
        private void _removeTagButton_Click(object sender, EventArgs e)
        {
            int iIndexCount = _tagListView.SelectedItems.Count;

            if (iIndexCount == 0)
            {
                return;
            }

            if (IsAnySelectedItemReadOnly(_tagListView))
            {
                MessageBox.Show("You cannot remove the default tags associated with " +
                           "a symbol from a commercial library.", "Read-Only Tag", MessageBoxButtons.OK);

                return;
            }

            string[] textList = new string[iIndexCount];

            for (int i = 0; i < iIndexCount; i++)
            {
                textList[i] = _tagListView.SelectedItems[i].Text;
            }

            for (int i = 0; i < iIndexCount; i++)
            {
                ListViewItem listViewItemText = GetListViewItemFromText(_tagListView, textList[i]);

                if (listViewItemText != null)
                {
                    _tagListView.Items.Remove(listViewItemText);
                }
            }
        }

        /// <summary>
        /// Unlike tags, label text is not trimmed; only empty input and exact duplicates are
        /// rejected.
        /// </summary>
        private void _addLabelButton_Click(object sender, EventArgs e)
        {
            StringRequest request = new StringRequest();

            string text;

            if (request.GetText("Enter Label Name", "Label", "", out text))
            {
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                ListViewItem match = GetListViewItemFromText(_labelListView, text);

                if (match == null)
                {
                    _labelListView.Items.Add(text).Tag = text;
                    _changedLabels = true;
                }
            }
        }

        /// <summary>
        /// Same save-then-remove pattern as tags; _changedLabels is set only when an item is
        /// actually removed.
        /// </summary>
        private void _removeLabelButton_Click(object sender, EventArgs e)
        {
            int iIndexCount = _labelListView.SelectedItems.Count;

            if (iIndexCount == 0)
            {
                return;
            }

            if (IsAnySelectedItemReadOnly(_labelListView))
            {
                MessageBox.Show("You cannot remove the default labels associated with " +
                    "a symbol from a commercial library.", "Read-Only Label", MessageBoxButtons.OK);

                return;
            }

            string[] textList = new string[iIndexCount];

            for (int i = 0; i < iIndexCount; i++)
            {
                textList[i] = _labelListView.SelectedItems[i].Text;
            }

            for (int i = 0; i < iIndexCount; i++)
            {
                ListViewItem listViewItemText = GetListViewItemFromText(_labelListView, textList[i]);

                if (listViewItemText != null)
                {
                    _labelListView.Items.Remove(listViewItemText);
                    _changedLabels = true;
                }
            }
        }

        /// <summary>
        /// The item's image index is the thumbnail just added, Count - 1; the Tag keeps the full
        /// Image given, not the thumbnail.
        /// </summary>
        private void AddImage(Image image)
        {
            Bitmap newimage = Common.ResizeImage(image, 120, 120, ImgSizeFlags.ShrinkOnly |
                ImgSizeFlags.PreservePixelDimensions, Brushes.White);

            _symbolImageList.Images.Add(newimage);
            _symbolListView.Items.Add("", _symbolImageList.Images.Count - 1).Tag = image;
        }

        /// <summary>
        /// Turns a file into one or more thumbnails whose items carry a FileInfo for the path. If
        /// the label view is empty, the file name without extension becomes a label first, e.g.
        /// "C:\art\tree.png" adds "tree"; that label stays even if the image later fails to open.
        /// </summary>
        private void AddImage(string imagePath)
        {
            FileInfo info = new FileInfo(imagePath);
            // Lowercased so ".EMF" and ".emf" both take the metafile branch.
            string extension = info.Extension.ToLower();
            Bitmap newimage = null;

            if (_labelListView.Items.Count == 0)
            {
                string imageFileName = Path.GetFileNameWithoutExtension(info.Name);

                if (imageFileName != null && imageFileName.Length > 0)
                {
                    _labelListView.Items.Add(imageFileName).Tag = imageFileName;
                }
            }

            if (string.CompareOrdinal(extension, ".emf") == 0 || string.CompareOrdinal(extension, ".wmf") == 0)
            {
                // Metafiles are opened directly rather than through SafeOpenImageFile.
                Metafile metafile = new Metafile(info.FullName);

                newimage = Common.ResizeImage(metafile, 120, 120, ImgSizeFlags.ShrinkOnly |
                    ImgSizeFlags.PreservePixelDimensions, Brushes.White);

                metafile.Dispose();
            }
            else if (string.CompareOrdinal(extension, ".gif") == 0)
            {
                using (Image temp = Common.SafeOpenImageFile(info.FullName))
                {
                    if (temp == null)
                    {
                        return;
                    }

                    Bitmap original = new Bitmap(temp);
                    // Frames are read from the file itself, as SafeOpenImageFile keeps only the
                    // first one.
                    Image frames = Image.FromFile(info.FullName);
                    FrameDimension dimension = Utilities.GetFrameDimension(frames);
                    int iFrameCount = frames.GetFrameCount(dimension);

                    //Is the file a Bitmap with multiple frames?
                    if (iFrameCount > 1)
                    {
                        // Each frame gets its own thumbnail and item, tagged with a FileInfo on
                        // the path plus "@" and the frame index, e.g. "anim.gif@0" and
                        // "anim.gif@1"; the early return skips the shared add at the end.
                        for (int i = 0; i < iFrameCount; i++)
                        {
                            frames.SelectActiveFrame(dimension, i);
                            newimage = Common.ResizeImage(frames, 120, 120, ImgSizeFlags.ShrinkOnly |
                                ImgSizeFlags.PreservePixelDimensions, Brushes.White);

                            _symbolImageList.Images.Add(newimage);
                            ListViewItem item = _symbolListView.Items.Add("", _symbolImageList.Images.Count - 1);
                            info = new FileInfo(imagePath + "@" + i);
                            item.Tag = info;
                        }

                        original.Dispose();
                        frames.Dispose();

                        return;
                    }
                    else
                    {
                        // A single-frame GIF falls through to the shared add with the plain path.
                        newimage = Common.ResizeImage(original, 120, 120, ImgSizeFlags.ShrinkOnly |
                            ImgSizeFlags.PreservePixelDimensions, Brushes.White);

                        original.Dispose();
                        frames.Dispose();
                    }
                }
            }
            else
            {
                using (Image temp = Common.SafeOpenImageFile(info.FullName))
                {
                    if (temp == null)
                    {
                        // A file that cannot be opened adds no thumbnail and no item.
                        return;
                    }

                    Bitmap original = new Bitmap(temp);
                    newimage = Common.ResizeImage(original, 120, 120, ImgSizeFlags.ShrinkOnly |
                        ImgSizeFlags.PreservePixelDimensions, Brushes.White);

                    original.Dispose();
                }
            }

            // Every branch that reaches here has set newimage; the Tag is the FileInfo for the
            // path.
            _symbolImageList.Images.Add(newimage);
            _symbolListView.Items.Add("", _symbolImageList.Images.Count - 1).Tag = info;
        }

        private void _importImageButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog Dialog = new OpenFileDialog();

            Dialog.RestoreDirectory = true; //true to restore the current directory before closing, false otherwise.
            // Filter built for media file types.
            Dialog.Filter = FileExtensionManager.GetWinFileDlgFilter(FileType.Media);

            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                // AddImage may add several items here when the file is a multi-frame GIF.
                AddImage(Dialog.FileName);
            }
        }

        /// <summary>
        /// Exports only the first selected image and only when its Tag is a FileInfo; stored frames
        /// (int tags) and in-memory images (Image tags) are not written.
        /// </summary>
        private void _exportImageButton_Click(object sender, EventArgs e)
        {
            if (_symbolListView.SelectedIndices.Count == 0)
            {
                return;
            }

            SaveFileDialog Dialog = new SaveFileDialog();

            Dialog.RestoreDirectory = true; //true to restore the current directory before closing, false otherwise.
            Dialog.Filter = "Bitmap(*.bmp)|*.bmp";
            Dialog.OverwritePrompt = true;

            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                ListViewItem item = _symbolListView.Items[_symbolListView.SelectedIndices[0]];

                if (item.Tag is FileInfo)
                {
                    // The bitmap is reloaded from the file path rather than taken from the
                    // thumbnail.
                    Bitmap bitmap = new Bitmap(((FileInfo)item.Tag).FullName);

                    bitmap.Save(Dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Removes the first selected image item. A stored frame's int index is recorded for the
        /// caller; imported or in-memory images are just dropped. The thumbnail stays in the image
        /// list, so the image indices of the other items remain valid.
        /// </summary>
        private void _deleteImageButton_Click(object sender, EventArgs e)
        {
            if (_symbolListView.SelectedItems.Count == 0)
            {
                return;
            }

            ListViewItem item = _symbolListView.SelectedItems[0];

            if (item.Tag is int)
            {
                _removedImageIndexList.Add((int)item.Tag);
            }

            _symbolListView.Items.Remove(item);
        }

        private void _cancelButton_Click(object sender, EventArgs e)
        {
            // Matches the Cancel DialogResult the designer gives this button.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The label view has no sorter, so a header click changes nothing.
        /// </summary>
        private void _labelList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
        }

        /// <summary>
        /// Each view has one column, so repeated clicks on its header toggle between ascending and
        /// descending.
        /// </summary>
        private void _tagList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == _tagColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (_tagColumnSorter.Order == SortOrder.Ascending)
                {
                    _tagColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    _tagColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                _tagColumnSorter.SortColumn = e.Column;
                _tagColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            _tagListView.Sort();
        }

        /// <summary>
        /// Same toggle logic as the tag view, applied to the category sorter.
        /// </summary>
        private void _catList_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if clicked column is already the column that is being sorted.
            if (e.Column == _categoryColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (_categoryColumnSorter.Order == SortOrder.Ascending)
                {
                    _categoryColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    _categoryColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                _categoryColumnSorter.SortColumn = e.Column;
                _categoryColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            _categoryListView.Sort();
        }

        /// <summary>
        /// Comparer for ListView.ListViewItemSorter: compares the text of one column of two items
        /// and applies the sort order.
        /// </summary>
        private class ListViewColumnSorter : IComparer
        {
            private int ColumnToSort;
            private SortOrder OrderOfSort;
            /// <summary>
            /// Case-insensitive, so "apple" sorts before "Banana" in ascending order.
            /// </summary>
            private CaseInsensitiveComparer ObjectCompare;

            public ListViewColumnSorter()
            {
                // Initialize the column to '0'.
                ColumnToSort = 0;

                // Initialize the sort order to 'none'.
                OrderOfSort = SortOrder.None;

                // Initialize the CaseInsensitiveComparer object.
                ObjectCompare = new CaseInsensitiveComparer();
            }

            /// <summary>
            /// With SortByInt the texts are parsed as integers and subtracted, e.g. "10" against
            /// "9" gives 1, and text that is not an integer throws; otherwise a case-insensitive
            /// text comparison is used. The result is negated for Descending and is 0 for None,
            /// treating all items as equal.
            /// </summary>
            public int Compare(object x, object y)
            {
                int iResult;
                ListViewItem listViewX, listViewY;

                // Cast the objects to be compared to ListViewItem objects.
                listViewX = (ListViewItem)x;
                listViewY = (ListViewItem)y;

                if (SortByInt)
                {
                    iResult = (int.Parse(listViewX.SubItems[ColumnToSort].Text) -
                        int.Parse(listViewY.SubItems[ColumnToSort].Text));
                }
                else
                {
                    // Compare the two items.
                    iResult = ObjectCompare.Compare(listViewX.SubItems[ColumnToSort].Text,
                        listViewY.SubItems[ColumnToSort].Text);
                }

                // Calculate correct return value based on object comparison.
                if (OrderOfSort == SortOrder.Ascending)
                {
                    // Ascending sort is selected, return normal result of
                    // compare operation.
                    return iResult;
                }
                else if (OrderOfSort == SortOrder.Descending)
                {
                    // Descending sort is selected, return negated result of
                    // compare operation.
                    return (-iResult);
                }
                else
                {
                    // Return '0' to indicate they are equal.
                    return 0;
                }
            }

            /// <summary>
            /// Defaults to false; neither sorter here sets it, so both compare text.
            /// </summary>
            public bool SortByInt { get; set; }

            public int SortColumn 
            { 
                get
                {
                    return ColumnToSort;
                }
                set
                {
                    ColumnToSort = value;
                }
            }

            public SortOrder Order 
            { 
                get
                {
                    return OrderOfSort;
                }
                set
                {
                    OrderOfSort = value;
                }
            }
        }
    }
}
