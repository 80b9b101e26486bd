/*
 * Builds a settings page that loads symbol-library, presentation-order, maturity, colour and
 * language settings into its controls, and writes the user's changes back. OnLoadSettings fills
 * every list and combo box from LWDataManager and CultureBoss. The event handlers let the user
 * edit those values and call MarkDirty when something differs. OnSaveSettings reads the controls,
 * stores changed values through LWDataManager.Settings, and updates the live language manager and
 * CultureBoss. The family list's order, as changed by the Up and Down buttons or by drag and drop,
 * is the order that gets saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.LWData;
using PelteMex.CoreDialogs;
using Charity;
using System.ComponentModel;
using System.Drawing;

namespace PelteMex.Dialogs
{
    public class BasicSymbolSettings : AtlasSettingsControl
    {
        /// <summary>
        /// Stays false until the library list is first clicked, so check changes made while loading
        /// only recolour items and do not mark the page dirty.
        /// </summary>
        private bool _libraryListViewInUse;
        private IContainer components;
        protected Button _symBrowserBtn;
        protected Button _dictBrowswerBtn;
        private GroupBox groupBox1;
        private Button UncheckAllButton;
        private Button checkAllButton;
        private Button familyDownButton;
        private Button familyUpButton;
        private ListView familyListView;
        private ColumnHeader dummyColumnHeader;
        private Label label4;
        private Label label3;
        private Label label1;
        private ComboBox searchLanguageComboBox;
        private ComboBox language2ComboBox;
        private ComboBox language1ComboBox;
        /// <summary>
        /// Protected so subclasses can reach the library list. Each item's Tag holds the raw
        /// composite library name, and its Text holds the display form of that name.
        /// </summary>
        protected ListView libraryListView;
        private ComboBox ageComboBox;
        private ComboBox skinComboBox;
        private ComboBox genderComboBox;
        private ComboBox formComboBox;
        private ColumnHeader columnHeader2;
		private RadioButton useColorRadioButton;
		private RadioButton useMonoRadioButton;
        private Label label15;
        private Label label14;
        private Label label13;
        private Label label12;
        private Label label11;
        private GroupBox groupBox2;
        private ComboBox maturityFilterComboBox;
        private Label label2;
        protected Button importButton;

        public BasicSymbolSettings(AppMngr appMgr)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

			// The list has one headerless column, so setting it to the client width makes each
			// item's text use the full row.
			libraryListView.Columns[0].Width = libraryListView.ClientRectangle.Width;
            familyListView.Columns[0].Width = familyListView.ClientRectangle.Width;
			// The three extra buttons start hidden, and their click handlers below are empty
			// virtual methods that subclasses can override.
			_symBrowserBtn.Visible = false;
			_dictBrowswerBtn.Visible = false;
            importButton.Visible = false;
        }

        /// <summary>
        /// Fills the controls in order: libraries, families, maturity filter, the four order
        /// preferences, then languages and the colour mode. The preference combo boxes must be
        /// filled before SetPreference runs, because it searches their items.
        /// </summary>
        protected override void OnLoadSettings()
        {
            // Get the master list of library names
            var libraries = LWDataManager.LanguageManager.GetLibraryList(true);
            var dictLib = LWDataManager.LanguageManager.GetLibrarySettings();

            List<string> uniqueLibraryNames = new List<string>();
            // Several libraries can list the same composite name, so uniqueLibraryNames makes sure
            // each name gets only one list item.
            foreach (var lib in libraries)
            {
                foreach (var libName in lib.CompositeNameList)
                {
                    if (!uniqueLibraryNames.Contains(libName))
                    {
                        uniqueLibraryNames.Add(libName);
                        // Create a list view item for each library and add to the library list view.
                        var libView = new ListViewItem();
                        libView.Tag = libName;
                        // For example, "Library:Core\Extra" would be shown as "Core Extra", while
                        // the Tag keeps the raw name for saving.
                        libView.Text = libName.Replace("Library:", "").Replace(@"\", " ");
                        // A library that has no entry in the stored settings counts as enabled.
                        // Only an explicit false entry shows it unchecked and grey.
                        if (!dictLib.ContainsKey(libName) || dictLib[libName])
                        {
                            libView.Checked = true;
                            libView.ForeColor = Color.Black;
                        }
                        else
                        {
                            libView.Checked = false;
                            libView.ForeColor = Color.Gray;
                        }
                        libraryListView.Items.Add(libView);
                    }
                }
            }

			// Families are added in the order GetFamilyList returns them. That order is what the
			// user rearranges and what OnSaveSettings saves.
			foreach (String s in LWDataManager.LanguageManager.GetFamilyList(true))
			{
				var item = new ListViewItem();

				item.Tag = s;
				item.Text = s;

				familyListView.Items.Add(item);
			}

            // Maturity filter
            maturityFilterComboBox.Items.Add("Show all symbols");
            // The item positions matter: OnSaveSettings casts SelectedIndex straight to
            // MaturityFilterEnum, so index 0, 1 and 2 stand for those enum values.
            maturityFilterComboBox.Items.Add("Hide explicit symbols");
            maturityFilterComboBox.Items.Add("Hide symbols of mature words");
            maturityFilterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            // If no value has been stored, the third item ("Hide symbols of mature words") is
            // selected.
            int maturityFilter = LWDataManager.Settings.GetInteger("SymbolMaturityFilter", 2);
            maturityFilterComboBox.SelectedIndex = maturityFilter;
            
            // In each group, the first item has a null tag and means "no preference".
            // SetPreference uses index 0 as its fallback, and OnSaveSettings passes that null on.
            AddPreference(formComboBox,   "No Preference", null);
            AddPreference(formComboBox,   "Stick Figure",  "Form:Stick");
            AddPreference(formComboBox,   "Egghead",       "Form:Egghead");
            AddPreference(formComboBox,   "Person-Like",   "Form:Person");
            formComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            AddPreference(genderComboBox, "No Preference", null);
            AddPreference(genderComboBox, "Female",        "Gender:Female");
            AddPreference(genderComboBox, "Male",          "Gender:Male");
            AddPreference(genderComboBox, "Neutral",       "Gender:Neutral");
            genderComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            
            AddPreference(skinComboBox,   "No Preference", null);
            AddPreference(skinComboBox,   "Lighter Skin",  "Skin:Light");
            AddPreference(skinComboBox,   "Darker Skin",   "Skin:Dark");
            skinComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            
            AddPreference(ageComboBox,    "No Preference", null);
            AddPreference(ageComboBox,    "Child",         "Age:Child");
            AddPreference(ageComboBox,    "Adult",         "Age:Adult");
            ageComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            SetPreference(formComboBox,   "SymbolOrderForm");
            SetPreference(genderComboBox, "SymbolOrderGender");
            SetPreference(skinComboBox,   "SymbolOrderSkin");
            SetPreference(ageComboBox,    "SymbolOrderAge");
            
            List<Language> langList = CultureBoss.GetLanguageList();
			language1ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			language2ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			searchLanguageComboBox.DropDownStyle	= ComboBoxStyle.DropDownList;

			// "<Hidden>" is only added to the two line-language boxes, so the search language
			// cannot be set to hidden from this list.
			language1ComboBox.Items.Add("<Hidden>");
			language2ComboBox.Items.Add("<Hidden>");
			foreach (Language lang in langList)
			{
                // Languages flagged IsProblematic are left out of all three boxes.
                if (!lang.IsProblematic)
                {
                    language1ComboBox.Items.Add(lang.EnglishName);
                    language2ComboBox.Items.Add(lang.EnglishName);
                    searchLanguageComboBox.Items.Add(lang.EnglishName);
                }
			}

            // A null line language is shown as "<Hidden>". Because the boxes use DropDownList,
            // setting Text selects the matching item.
            language1ComboBox.Text = CultureBoss.Line1Language == null ? "<Hidden>" : CultureBoss.Line1Language.EnglishName;
            language2ComboBox.Text = CultureBoss.Line2Language == null ? "<Hidden>" : CultureBoss.Line2Language.EnglishName;


            searchLanguageComboBox.Text = CultureBoss.SearchLanguage.EnglishName;

            if (LWDataManager.LanguageManager.UseMonoFlag)
            {
                this.useMonoRadioButton.Checked = true;
            }
            else
            {
                this.useColorRadioButton.Checked = true;
            }
        }

        /// <summary>
        /// Adds a combo item whose tag is the TagCore for compositeName. A null or empty composite
        /// name gives a null tag instead of a lookup.
        /// </summary>
        void AddPreference(ComboBox comboBox, string name, string compositeName)
        {
            if (String.IsNullOrEmpty(compositeName))
            {
                comboBox.Items.Add(new ControlItem(name, null));
                return;
            }
            comboBox.Items.Add(new ControlItem(name, TagBoss.Instance.GetTagCore(compositeName)));
        }

        /// <summary>
        /// Reads the stored tag name for one preference and selects the combo item whose tag
        /// matches it under the == comparison. When nothing has been stored, the default
        /// "Whatever:X" ends in ":X", so the tag is null and the "No Preference" item at index 0
        /// matches. A stored name with no matching item also falls back to index 0.
        /// </summary>
        void SetPreference(ComboBox comboBox, string settingsName)
        {
            TagCore tag = null;
            string sTag = LWDataManager.Settings.GetString(settingsName, "Whatever:X");
            if (sTag.EndsWith(":X"))
            {
                tag = null;
            }
            else
            {
                tag = TagBoss.Instance.GetTagCore(sTag);
            }

            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if ((comboBox.Items[i] as ControlItem).Tag as TagCore == tag)
                {
                    comboBox.SelectedIndex = i;
                    return;
                }
            }

            comboBox.SelectedIndex = 0;
        }
        

        /// <summary>
        /// Reads the controls back, normalises the languages, writes only the settings that
        /// changed, and then always passes the library and order choices to UpdateLibrarySettings.
        /// </summary>
        protected override void OnSaveSettings()
        {
            Dictionary<string, bool> dictLib = new Dictionary<string, bool>();

            foreach (ListViewItem item in libraryListView.Items)
            {
                // The first entry wins if two items share a Tag. Load already gives one item per
                // name, so this only guards the Add call.
                if (!dictLib.ContainsKey(item.Tag as string))
                {
                    dictLib.Add(item.Tag as string, item.Checked);
                }
            }

			List<string> libFamilies = new List<string>();
			// Family names are collected in the list's current visual order, which the Up, Down
			// and drag handlers change.
			foreach (ListViewItem item in familyListView.Items)
			{
				libFamilies.Add(item.Text);
			}

			Language newLanguage1 = CultureBoss.GetLanguageFromEnglishLanguageName(language1ComboBox.Text);
			Language newLanguage2 = CultureBoss.GetLanguageFromEnglishLanguageName(language2ComboBox.Text);
            Language searchLanguage = CultureBoss.GetLanguageFromEnglishLanguageName(searchLanguageComboBox.Text);
			if ((newLanguage1 == null) && (newLanguage2 != null))
			{
				newLanguage1 = newLanguage2;
				newLanguage2 = null;
			}
            if (searchLanguage == null)
            {
                if (newLanguage1 == null)
                {
                    searchLanguage = CultureBoss.CurrentLanguage;
                }
                else
                {
                    searchLanguage = newLanguage1;
                }
            }

            // All three settings are written and UpdateLanguage is called when any one of them
            // differs. CultureBoss is updated before UpdateLanguage runs.
            if (newLanguage1 != CultureBoss.Line1Language ||
                newLanguage2 != CultureBoss.Line2Language ||
                searchLanguage != CultureBoss.SearchLanguage)
            {
                LWDataManager.Settings.SetString("Line1Language", newLanguage1 == null ? "None" : newLanguage1.EnglishName);
                LWDataManager.Settings.SetString("Line2Language", newLanguage2 == null ? "None" : newLanguage2.EnglishName);
                LWDataManager.Settings.SetString("SearchLanguage", searchLanguage.EnglishName);

                CultureBoss.Line1Language = newLanguage1;
                CultureBoss.Line2Language = newLanguage2;
                CultureBoss.SearchLanguage = searchLanguage;

                LWDataManager.LanguageManager.UpdateLanguage();
            }

            // The selected index is compared with the live filter's integer value. It is stored as
            // an integer, the same key that OnLoadSettings reads.
            if (maturityFilterComboBox.SelectedIndex != (int)LWDataManager.LanguageManager.MaturityFilter)
            {
                LWDataManager.LanguageManager.MaturityFilter = (MaturityFilterEnum)maturityFilterComboBox.SelectedIndex;
                LWDataManager.Settings.SetInteger("SymbolMaturityFilter", (int)(LWDataManager.LanguageManager.MaturityFilter));
            }

            if (useMonoRadioButton.Checked != LWDataManager.LanguageManager.UseMonoFlag)
            {
                LWDataManager.LanguageManager.UseMonoFlag = useMonoRadioButton.Checked;
                LWDataManager.Settings.SetBoolean("SymbolUseMono", LWDataManager.LanguageManager.UseMonoFlag);
            }

            // For each preference, the "No Preference" item passes a null TagCore.
            LWDataManager.LanguageManager.UpdateLibrarySettings(dictLib, libFamilies,
                (formComboBox.SelectedItem as ControlItem).Tag as TagCore,
                (genderComboBox.SelectedItem as ControlItem).Tag as TagCore,
                (skinComboBox.SelectedItem as ControlItem).Tag as TagCore,
                (ageComboBox.SelectedItem as ControlItem).Tag as TagCore);
        }

	    protected virtual void _symBrowserBtn_Click(object sender, EventArgs e){}
		protected virtual void _dictBrowswerBtn_Click(object sender, EventArgs e){}
        

		/// <summary>
		/// Moves the selected family up one place. Nothing happens if there is no selection or the
		/// item is already first. It removes the item and inserts it again one index higher, inside
		/// BeginUpdate/EndUpdate so the list does not redraw between the two steps.
		/// </summary>
		private void familyUpButton_Click(object sender, EventArgs e)
		{
			if (familyListView.SelectedIndices.Count == 0)
				return;
			int selectedIndex = familyListView.SelectedIndices[0];
			if (selectedIndex == 0)
				return;
			MarkDirty();
			familyListView.BeginUpdate();
			ListViewItem item = familyListView.Items[selectedIndex];
			familyListView.Items.RemoveAt(selectedIndex);
			familyListView.Items.Insert(selectedIndex - 1, item);
			familyListView.EndUpdate();
			this.Focus();
		}

		/// <summary>
		/// This mirrors the Up handler. It does nothing for the last item; otherwise it removes the
		/// item and reinserts it at selectedIndex + 1.
		/// </summary>
		private void familyDownButton_Click(object sender, EventArgs e)
		{
			if (familyListView.SelectedIndices.Count == 0)
				return;
			int selectedIndex = familyListView.SelectedIndices[0];
			if (selectedIndex == familyListView.Items.Count - 1)
				return;
			MarkDirty();
			familyListView.BeginUpdate();
			ListViewItem item = familyListView.Items[selectedIndex];
			familyListView.Items.RemoveAt(selectedIndex);
			familyListView.Items.Insert(selectedIndex + 1, item);
			familyListView.EndUpdate();
			this.Focus();

		}

		/// <summary>
		/// Once the user has clicked the list, checking an item that is not selected makes it the
		/// only selected row, and the page is marked dirty. Every check change, including those
		/// made while loading, sets the text black for checked items and grey for unchecked ones.
		/// </summary>
		private void libraryListView_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
            if (_libraryListViewInUse && (!e.Item.Selected))
            {
                foreach (ListViewItem item in libraryListView.Items)
                {
                    item.Selected = false;
                }
                e.Item.Selected = true;
            }

            if (_libraryListViewInUse)
            {
                MarkDirty();
            }

            if (e.Item.Checked)
            {
                e.Item.ForeColor = Color.Black;
            }
            else
            {
                e.Item.ForeColor = Color.Gray;
            }
		}

		/// <summary>
		/// Starts a move drag with the ListViewItem itself as the data. The DragEnter and DragOver
		/// handlers only allow a drop when that type is present.
		/// </summary>
		private void familyListView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			familyListView.DoDragDrop(e.Item, DragDropEffects.Move);
		}

		private void familyListView_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(ListViewItem)))
				e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
		}

		private void familyListView_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetData(typeof(ListViewItem))==null)
				e.Effect = DragDropEffects.None;
			else
				e.Effect = DragDropEffects.All;
		}

		/// <summary>
		/// Finds where to drop the item. The target row is the one under the cursor, or the last
		/// row if the cursor is below every item. If the cursor is in the lower half of that row,
		/// the item goes after it. Because removing the dragged item shifts later rows up, the
		/// target index is then reduced by one. For example, dropping item 1 on the lower half of
		/// item 3 gives 4, which becomes 3, so the item ends up just after the former item 3.
		/// </summary>
		private void familyListView_DragDrop(object sender, DragEventArgs e)
		{
			ListViewItem draggedItem = e.Data.GetData(typeof(ListViewItem)) as ListViewItem;
			if (draggedItem == null) return;

			//Find the item underneath the cursor:
			Point cp = familyListView.PointToClient(new Point(e.X, e.Y));
			ListViewItem dragToItem = this.familyListView.GetItemAt(cp.X, cp.Y);

			//If the cursor is not over an item, insert item at the end of list:
			if (dragToItem == null)
			{
				dragToItem = familyListView.Items[familyListView.Items.Count-1];
			}

			//Find the index of the nearest item:
			int dragToItemIndex = familyListView.Items.IndexOf(dragToItem);
			int dragIndex = familyListView.Items.IndexOf(draggedItem);

			//If we are in the bottom half of the nearest item, we will insert the dragged item after the nearest item:
			if (cp.Y > dragToItem.Bounds.Y + dragToItem.Bounds.Height / 2)
			{
				dragToItemIndex++;
			}

			// Dropping an item just before its own position would not change anything, so the
			// method stops without marking the page dirty.
			if (dragToItemIndex == dragIndex)
				return;

			//Removing the draggedItem from it's present location will change the index of the item below:
			if (dragToItemIndex >= dragIndex)
			{
				dragToItemIndex --;
			}

			MarkDirty();
			//Remove the draggedItem from it's present location:
			familyListView.Items.Remove(draggedItem);

			//Insert the draggedItem at the nearest item's index location:
			familyListView.Items.Insert(dragToItemIndex, draggedItem);
		}

		private void libraryListView_Click(object sender, EventArgs e)
		{
			_libraryListViewInUse = true;
        }

        /// <summary>
        /// Index stays -1 unless exactly one item is selected, which disables both buttons. For
        /// example, with three items and index 2 selected, Up is enabled and Down is disabled.
        /// </summary>
        private void familyListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            int index = -1;

            if (familyListView.SelectedIndices.Count == 1)
            {
                index = familyListView.SelectedIndices[0];
            }

            familyUpButton.Enabled = (index > 0);
            familyDownButton.Enabled = (index >= 0) && (index < familyListView.Items.Count - 1);
        }

        /// <summary>
        /// All items are checked first, and then every selection is cleared. This also clears any
        /// selection that ItemChecked made along the way.
        /// </summary>
        private void checkAllButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in libraryListView.Items)
            {
                item.Checked = true;
            }

            foreach (ListViewItem item in libraryListView.Items)
            {
                item.Selected = false; // Clear out the selected item.
            }

            MarkDirty();
        }

        private void UncheckAllButton_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in libraryListView.Items)
            {
                item.Checked = false;
            }

            foreach (ListViewItem item in libraryListView.Items)
            {
                item.Selected = false; // Clear out the selected item.
            }

            MarkDirty();
        }

        /// <summary>
        /// Choosing a real line-1 language also sets the search box to the same name. Choosing
        /// "&lt;Hidden&gt;" leaves the search box as it was.
        /// </summary>
        private void language1ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Language newLanguage = CultureBoss.GetLanguageFromEnglishLanguageName(language1ComboBox.Text);
            if (newLanguage != null)
            {
                searchLanguageComboBox.Text = language1ComboBox.Text;
            }

            if (newLanguage != CultureBoss.Line1Language)
            {
                MarkDirty();
            }
        }

        private void language2ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Language newLanguage = CultureBoss.GetLanguageFromEnglishLanguageName(language2ComboBox.Text);
            if (newLanguage != CultureBoss.Line2Language)
            {
                MarkDirty();
            }
        }

        private void searchLanguageComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Language newLanguage = CultureBoss.GetLanguageFromEnglishLanguageName(searchLanguageComboBox.Text);
            if (newLanguage != CultureBoss.SearchLanguage)
            {
                MarkDirty();
            }
        }

        private void preferenceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            MarkDirty();
        }

		/// <summary>
		/// Switching modes raises CheckedChanged on both radio buttons. Each one compares the mono
		/// button with the live flag, so the page is marked dirty only when the choice differs from
		/// the current setting.
		/// </summary>
		private void useColorRadioButton_CheckedChanged(object sender, EventArgs e)
		{
            if (useMonoRadioButton.Checked != LWDataManager.LanguageManager.UseMonoFlag)
            {
                MarkDirty();
            }
        }

		private void useMonoRadioButton_CheckedChanged(object sender, EventArgs e)
		{
            if (useMonoRadioButton.Checked != LWDataManager.LanguageManager.UseMonoFlag)
            {
                MarkDirty();
            }
        }

        private void maturityFilterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
			MarkDirty();
        }

        protected virtual void importButton_Click(object sender, EventArgs e)
        {
        }
        
        #region Component Designer generated code

        /// <summary>
        /// Disposes the components container when it has been created, then lets the base class
        /// dispose the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out the controls and connects every event handler used above. label3
		/// and language2ComboBox are created hidden, and the constructor later widens the
		/// zero-width family column.
		/// </summary>
		private void InitializeComponent()
		{
			this._symBrowserBtn = new System.Windows.Forms.Button();
			this._dictBrowswerBtn = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.libraryListView = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.UncheckAllButton = new System.Windows.Forms.Button();
			this.checkAllButton = new System.Windows.Forms.Button();
			this.useMonoRadioButton = new System.Windows.Forms.RadioButton();
			this.label15 = new System.Windows.Forms.Label();
			this.useColorRadioButton = new System.Windows.Forms.RadioButton();
			this.label14 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.ageComboBox = new System.Windows.Forms.ComboBox();
			this.skinComboBox = new System.Windows.Forms.ComboBox();
			this.genderComboBox = new System.Windows.Forms.ComboBox();
			this.formComboBox = new System.Windows.Forms.ComboBox();
			this.familyDownButton = new System.Windows.Forms.Button();
			this.familyUpButton = new System.Windows.Forms.Button();
			this.familyListView = new System.Windows.Forms.ListView();
			this.dummyColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.searchLanguageComboBox = new System.Windows.Forms.ComboBox();
			this.language2ComboBox = new System.Windows.Forms.ComboBox();
			this.language1ComboBox = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.maturityFilterComboBox = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
            this.importButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// _symBrowserBtn
			// 
			this._symBrowserBtn.Location = new System.Drawing.Point(289, 349);
			this._symBrowserBtn.Name = "_symBrowserBtn";
			this._symBrowserBtn.Size = new System.Drawing.Size(142, 23);
			this._symBrowserBtn.TabIndex = 8;
			this._symBrowserBtn.Text = "Symbol Manager";
			this._symBrowserBtn.UseVisualStyleBackColor = true;
			this._symBrowserBtn.Click += new System.EventHandler(this._symBrowserBtn_Click);
			// 
			// _dictBrowswerBtn
			// 
			this._dictBrowswerBtn.Location = new System.Drawing.Point(289, 378);
			this._dictBrowswerBtn.Name = "_dictBrowswerBtn";
			this._dictBrowswerBtn.Size = new System.Drawing.Size(142, 23);
			this._dictBrowswerBtn.TabIndex = 9;
			this._dictBrowswerBtn.Text = "Dictionary Manager";
			this._dictBrowswerBtn.UseVisualStyleBackColor = true;
			this._dictBrowswerBtn.Click += new System.EventHandler(this._dictBrowswerBtn_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.libraryListView);
			this.groupBox1.Controls.Add(this.UncheckAllButton);
			this.groupBox1.Controls.Add(this.checkAllButton);
			this.groupBox1.Location = new System.Drawing.Point(3, 3);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(203, 289);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Symbol Libraries";
			// 
			// libraryListView
			// 
			this.libraryListView.CheckBoxes = true;
			this.libraryListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
			this.libraryListView.FullRowSelect = true;
			this.libraryListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.libraryListView.Location = new System.Drawing.Point(6, 21);
			this.libraryListView.MultiSelect = false;
			this.libraryListView.Name = "libraryListView";
			this.libraryListView.ShowItemToolTips = true;
			this.libraryListView.Size = new System.Drawing.Size(189, 226);
			this.libraryListView.TabIndex = 0;
			this.libraryListView.UseCompatibleStateImageBehavior = false;
			this.libraryListView.View = System.Windows.Forms.View.Details;
			this.libraryListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.libraryListView_ItemChecked);
			this.libraryListView.Click += new System.EventHandler(this.libraryListView_Click);
			// 
			// UncheckAllButton
			// 
			this.UncheckAllButton.Location = new System.Drawing.Point(93, 256);
			this.UncheckAllButton.Name = "UncheckAllButton";
			this.UncheckAllButton.Size = new System.Drawing.Size(102, 23);
			this.UncheckAllButton.TabIndex = 2;
			this.UncheckAllButton.Text = "Uncheck All";
			this.UncheckAllButton.UseVisualStyleBackColor = true;
			this.UncheckAllButton.Click += new System.EventHandler(this.UncheckAllButton_Click);
			// 
			// checkAllButton
			// 
			this.checkAllButton.Location = new System.Drawing.Point(6, 256);
			this.checkAllButton.Name = "checkAllButton";
			this.checkAllButton.Size = new System.Drawing.Size(81, 23);
			this.checkAllButton.TabIndex = 1;
			this.checkAllButton.Text = "Check All";
			this.checkAllButton.UseVisualStyleBackColor = true;
			this.checkAllButton.Click += new System.EventHandler(this.checkAllButton_Click);
			// 
			// useMonoRadioButton
			// 
			this.useMonoRadioButton.AutoSize = true;
			this.useMonoRadioButton.Location = new System.Drawing.Point(289, 326);
			this.useMonoRadioButton.Name = "useMonoRadioButton";
			this.useMonoRadioButton.Size = new System.Drawing.Size(156, 17);
			this.useMonoRadioButton.TabIndex = 4;
			this.useMonoRadioButton.TabStop = true;
			this.useMonoRadioButton.Text = "Use Black && White Symbols";
			this.useMonoRadioButton.UseVisualStyleBackColor = true;
			this.useMonoRadioButton.CheckedChanged += new System.EventHandler(this.useMonoRadioButton_CheckedChanged);
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(11, 265);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(44, 13);
			this.label15.TabIndex = 35;
			this.label15.Text = "5.  Age:";
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// useColorRadioButton
			// 
			this.useColorRadioButton.AutoSize = true;
			this.useColorRadioButton.Location = new System.Drawing.Point(289, 303);
			this.useColorRadioButton.Name = "useColorRadioButton";
			this.useColorRadioButton.Size = new System.Drawing.Size(113, 17);
			this.useColorRadioButton.TabIndex = 3;
			this.useColorRadioButton.TabStop = true;
			this.useColorRadioButton.Text = "Use Color Symbols";
			this.useColorRadioButton.UseVisualStyleBackColor = true;
			this.useColorRadioButton.CheckedChanged += new System.EventHandler(this.useColorRadioButton_CheckedChanged);
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(11, 235);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(73, 13);
			this.label14.TabIndex = 34;
			this.label14.Text = "4.  Skin Color:";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(11, 205);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(60, 13);
			this.label13.TabIndex = 33;
			this.label13.Text = "3.  Gender:";
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(11, 175);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(48, 13);
			this.label12.TabIndex = 32;
			this.label12.Text = "2.  Form:";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(6, 21);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(85, 13);
			this.label11.TabIndex = 31;
			this.label11.Text = "1.  Symbol Style:";
			this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ageComboBox
			// 
			this.ageComboBox.FormattingEnabled = true;
			this.ageComboBox.Location = new System.Drawing.Point(120, 262);
			this.ageComboBox.Name = "ageComboBox";
			this.ageComboBox.Size = new System.Drawing.Size(121, 21);
			this.ageComboBox.TabIndex = 6;
			this.ageComboBox.SelectedIndexChanged += new System.EventHandler(this.preferenceComboBox_SelectedIndexChanged);
			// 
			// skinComboBox
			// 
			this.skinComboBox.FormattingEnabled = true;
			this.skinComboBox.Location = new System.Drawing.Point(120, 232);
			this.skinComboBox.Name = "skinComboBox";
			this.skinComboBox.Size = new System.Drawing.Size(121, 21);
			this.skinComboBox.TabIndex = 5;
			this.skinComboBox.SelectedIndexChanged += new System.EventHandler(this.preferenceComboBox_SelectedIndexChanged);
			// 
			// genderComboBox
			// 
			this.genderComboBox.FormattingEnabled = true;
			this.genderComboBox.Location = new System.Drawing.Point(120, 202);
			this.genderComboBox.Name = "genderComboBox";
			this.genderComboBox.Size = new System.Drawing.Size(121, 21);
			this.genderComboBox.TabIndex = 4;
			this.genderComboBox.SelectedIndexChanged += new System.EventHandler(this.preferenceComboBox_SelectedIndexChanged);
			// 
			// formComboBox
			// 
			this.formComboBox.FormattingEnabled = true;
			this.formComboBox.Location = new System.Drawing.Point(120, 172);
			this.formComboBox.Name = "formComboBox";
			this.formComboBox.Size = new System.Drawing.Size(121, 21);
			this.formComboBox.TabIndex = 3;
			this.formComboBox.SelectedIndexChanged += new System.EventHandler(this.preferenceComboBox_SelectedIndexChanged);
			// 
			// familyDownButton
			// 
			this.familyDownButton.Enabled = false;
			this.familyDownButton.Location = new System.Drawing.Point(183, 143);
			this.familyDownButton.Name = "familyDownButton";
			this.familyDownButton.Size = new System.Drawing.Size(57, 23);
			this.familyDownButton.TabIndex = 2;
			this.familyDownButton.Text = "Down";
			this.familyDownButton.UseVisualStyleBackColor = true;
			this.familyDownButton.Click += new System.EventHandler(this.familyDownButton_Click);
			// 
			// familyUpButton
			// 
			this.familyUpButton.Enabled = false;
			this.familyUpButton.Location = new System.Drawing.Point(120, 143);
			this.familyUpButton.Name = "familyUpButton";
			this.familyUpButton.Size = new System.Drawing.Size(57, 23);
			this.familyUpButton.TabIndex = 1;
			this.familyUpButton.Text = "Up";
			this.familyUpButton.UseVisualStyleBackColor = true;
			this.familyUpButton.Click += new System.EventHandler(this.familyUpButton_Click);
			// 
			// familyListView
			// 
			this.familyListView.AllowDrop = true;
			this.familyListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.dummyColumnHeader});
			this.familyListView.FullRowSelect = true;
			this.familyListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.familyListView.HideSelection = false;
			this.familyListView.Location = new System.Drawing.Point(119, 21);
			this.familyListView.MultiSelect = false;
			this.familyListView.Name = "familyListView";
			this.familyListView.Size = new System.Drawing.Size(121, 116);
			this.familyListView.TabIndex = 0;
			this.familyListView.UseCompatibleStateImageBehavior = false;
			this.familyListView.View = System.Windows.Forms.View.Details;
			this.familyListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.familyListView_DragDrop);
			this.familyListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.familyListView_ItemSelectionChanged);
			this.familyListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.familyListView_DragEnter);
			this.familyListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.familyListView_ItemDrag);
			this.familyListView.DragOver += new System.Windows.Forms.DragEventHandler(this.familyListView_DragOver);
			// 
			// dummyColumnHeader
			// 
			this.dummyColumnHeader.Width = 0;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(6, 387);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(125, 17);
			this.label4.TabIndex = 25;
			this.label4.Text = "Search Language:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(3, 413);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(125, 17);
			this.label3.TabIndex = 24;
			this.label3.Text = "Line 2 Language:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label3.Visible = false;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(3, 359);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(128, 17);
			this.label1.TabIndex = 23;
			this.label1.Text = "Label Language:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// searchLanguageComboBox
			// 
			this.searchLanguageComboBox.FormattingEnabled = true;
			this.searchLanguageComboBox.ItemHeight = 13;
			this.searchLanguageComboBox.Location = new System.Drawing.Point(134, 384);
			this.searchLanguageComboBox.MaxDropDownItems = 15;
			this.searchLanguageComboBox.Name = "searchLanguageComboBox";
			this.searchLanguageComboBox.Size = new System.Drawing.Size(134, 21);
			this.searchLanguageComboBox.TabIndex = 6;
			this.searchLanguageComboBox.SelectedIndexChanged += new System.EventHandler(this.searchLanguageComboBox_SelectedIndexChanged);
			// 
			// language2ComboBox
			// 
			this.language2ComboBox.FormattingEnabled = true;
			this.language2ComboBox.ItemHeight = 13;
			this.language2ComboBox.Location = new System.Drawing.Point(134, 411);
			this.language2ComboBox.MaxDropDownItems = 15;
			this.language2ComboBox.Name = "language2ComboBox";
			this.language2ComboBox.Size = new System.Drawing.Size(134, 21);
			this.language2ComboBox.TabIndex = 7;
			this.language2ComboBox.Visible = false;
			this.language2ComboBox.SelectedIndexChanged += new System.EventHandler(this.language2ComboBox_SelectedIndexChanged);
			// 
			// language1ComboBox
			// 
			this.language1ComboBox.FormattingEnabled = true;
			this.language1ComboBox.ItemHeight = 13;
			this.language1ComboBox.Location = new System.Drawing.Point(134, 355);
			this.language1ComboBox.MaxDropDownItems = 15;
			this.language1ComboBox.Name = "language1ComboBox";
			this.language1ComboBox.Size = new System.Drawing.Size(134, 21);
			this.language1ComboBox.TabIndex = 5;
			this.language1ComboBox.SelectedIndexChanged += new System.EventHandler(this.language1ComboBox_SelectedIndexChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.ageComboBox);
			this.groupBox2.Controls.Add(this.label15);
			this.groupBox2.Controls.Add(this.familyListView);
			this.groupBox2.Controls.Add(this.familyUpButton);
			this.groupBox2.Controls.Add(this.label14);
			this.groupBox2.Controls.Add(this.familyDownButton);
			this.groupBox2.Controls.Add(this.label13);
			this.groupBox2.Controls.Add(this.formComboBox);
			this.groupBox2.Controls.Add(this.label12);
			this.groupBox2.Controls.Add(this.label11);
			this.groupBox2.Controls.Add(this.genderComboBox);
			this.groupBox2.Controls.Add(this.skinComboBox);
			this.groupBox2.Location = new System.Drawing.Point(219, 3);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(253, 291);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Symbol Presentation Order";
			// 
			// maturityFilterComboBox
			// 
			this.maturityFilterComboBox.FormattingEnabled = true;
			this.maturityFilterComboBox.ItemHeight = 13;
			this.maturityFilterComboBox.Location = new System.Drawing.Point(9, 315);
			this.maturityFilterComboBox.MaxDropDownItems = 15;
			this.maturityFilterComboBox.Name = "maturityFilterComboBox";
			this.maturityFilterComboBox.Size = new System.Drawing.Size(259, 21);
			this.maturityFilterComboBox.TabIndex = 2;
			this.maturityFilterComboBox.SelectedIndexChanged += new System.EventHandler(this.maturityFilterComboBox_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 295);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(122, 13);
			this.label2.TabIndex = 29;
			this.label2.Text = "Mature Content Filtering:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
            // importButton
            // 
            this.importButton.Location = new System.Drawing.Point(289, 407);
            this.importButton.Name = "importButton";
            this.importButton.Size = new System.Drawing.Size(142, 23);
            this.importButton.TabIndex = 30;
            this.importButton.Text = "Import Evnelia Library";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
			// BasicSymbolSettings
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.importButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.maturityFilterComboBox);
			this.Controls.Add(this.useMonoRadioButton);
			this.Controls.Add(this.useColorRadioButton);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this._dictBrowswerBtn);
			this.Controls.Add(this.label3);
			this.Controls.Add(this._symBrowserBtn);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.searchLanguageComboBox);
			this.Controls.Add(this.language1ComboBox);
			this.Controls.Add(this.language2ComboBox);
			this.Name = "SymbolSettings";
			this.Size = new System.Drawing.Size(482, 464);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
