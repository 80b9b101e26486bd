/*
 * A modal dialog that edits one dictionary word: its lemma text, part of speech, frequency,
 * category and tag list, and irregular word forms. The constructor fills the part-of-speech combo
 * and resolves the token into a parteme and an optional lexeme. InitializeInterface then loads
 * either blank defaults or that parteme's data. UpdateVariantInfo and ResetVariantInfo rebuild
 * _variantList, whose entries line up by index with _variantComboBox's items, and the key and
 * selection handlers read and write those entries through GetCurrentVariant. On OK the dialog
 * validates the word, builds a new Parteme from the controls into ModelParteme and closes with
 * DialogResult.OK; the loaded parteme itself is not assigned to here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Charity;
using PelteMex.CoreDialogs;
using PelteMex.DesignerCore.Properties;
using Resources = PelteMex.DesignerCore.Properties.Resources;
using PelteMex.LWData;
using PelteMex.Interfaces;
using Atom = PelteMex.AtlasCore.Atom;

namespace PelteMex.Dialogs
{
  public class VocabularyEditor : Form
  {
    /// <summary>
    /// The entry being edited; null means the dialog is creating a new word.
    /// </summary>
    Parteme _parteme;
    /// <summary>
    /// Set only when the token was a Lexeme; it narrows the frequency and the loaded tags to that
    /// one lexeme instead of all of the parteme's lexemes.
    /// </summary>
    Lexeme _lexeme;
    /// <summary>
    /// Stays null until OK passes validation, so callers should read it only after a
    /// DialogResult.OK.
    /// </summary>
    Parteme _modelParteme;
    public Parteme ModelParteme
    {
      get { return _modelParteme; }
    }
    
    /// <summary>
    /// Item i of _variantComboBox displays entry i of this list. It is null when the part of speech
    /// is not inflectable or the word contains a space.
    /// </summary>
    List<Irregular> _variantList;

    public VocabularyEditor(List<TagCore> seedTagCoreList)
      : this(null, seedTagCoreList)
    {
    }

    public VocabularyEditor(Token token)
      : this(token, null)
    {
    }

    /// <summary>
    /// A token that is neither a Parteme nor a Lexeme leaves both fields null, so the dialog
    /// behaves as if creating a new word.
    /// </summary>
    public VocabularyEditor(Token token, List<TagCore> seedTagCoreList)
      : base()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Image index 0 marks categories and index 1 marks tags; the item-adding code below relies
      // on this order.
      _tagListView.SmallImageList = new ImageList();
      _tagListView.SmallImageList.ColorDepth = ColorDepth.Depth32Bit;
      _tagListView.SmallImageList.ImageSize = new Size(20, 20);
      _tagListView.SmallImageList.Images.Add(Resources.Catagory32);
      _tagListView.SmallImageList.Images.Add(Resources.Tag32);
      
      _tagListView.Columns[0].Width = _tagListView.ClientRectangle.Width - 25;
      
      // add the parts of speech
      foreach (int number in (int[])Enum.GetValues(typeof(PartOfSpeech)))
      {
        PartOfSpeech pos = (PartOfSpeech)number;
        // These values are not offered as choices for a single word.
        if (pos == PartOfSpeech.Multiple || pos == PartOfSpeech.ActualWord || pos == PartOfSpeech.All)
          continue; 

        ControlItem ci = new ControlItem(CultureBoss.GetReadablePartOfSpeech(pos), pos);
        _posComboBox.Items.Add(ci); 
      }

      if (token != null)
      {
        if (token is Parteme)
        {
          _lexeme = null;
          _parteme = (Parteme)token;
        }
        else if (token is Lexeme)
        {
          _lexeme = (Lexeme)token;
          _parteme = _lexeme.ParentParteme;
        }
      }

      // This must run after the combo is filled, because it selects the part of speech by matching
      // its readable text.
      InitializeInterface(seedTagCoreList);
    }

    void InitializeInterface(List<TagCore> seedTagCoreList)
    {
      // this is a new lemma
      if (_parteme == null)
      {
        _wordTextBox.Text = "";
        _tagListView.Items.Clear();

        // FindStringExact returns -1 when the text is absent, so the dialog falls back to index 0.
        // Because the combo is Sorted, that is the alphabetically first name, not the first enum
        // value. Setting SelectedIndex also fires _posComboBox_SelectedIndexChanged, which runs
        // UpdateVariantInfo(null) before the final call at the end of this method.
        int index = _posComboBox.FindStringExact(CultureBoss.GetReadablePartOfSpeech(PartOfSpeech.Unknown));
        _posComboBox.SelectedIndex = index < 0 ? 0 : index;
        _freqencyUpDown.Value = LemmaBoss.DefaultUserFrequency;

        _variantList = null;

        if (seedTagCoreList != null && seedTagCoreList.Count > 0)
        {
          foreach (TagCore tagCore in seedTagCoreList)
          {
            // Tag classes themselves are skipped; only tags within a class become list items.
            if (tagCore is TagClass)
              continue;

            string name = tagCore.GetFullName();
            ListViewItem lvi = _tagListView.Items.Add(tagCore.GetFullName());
            lvi.Tag = tagCore;

            // Seeds from the category class get the category icon, and all others get the tag
            // icon.
            if (tagCore.TagClass == TagBoss.Instance.CategoryTagClass)
              lvi.ImageIndex = 0;
            else
              lvi.ImageIndex = 1;
          }
        }
      }

      // we are editing an existing parteme
      else
      {
        _wordTextBox.Text = _parteme.Lemma;

        int index = _posComboBox.FindStringExact(CultureBoss.GetReadablePartOfSpeech(_parteme.POS));
        _posComboBox.SelectedIndex = index < 0 ? 0 : index;

        // The maximum is raised before Value is assigned because NumericUpDown throws when Value
        // exceeds Maximum (default 100). New words keep the default range.
        _freqencyUpDown.Maximum = new decimal(int.MaxValue);

        if (_lexeme != null)
          _freqencyUpDown.Value = _lexeme.Frequency;
        else
          _freqencyUpDown.Value = _parteme.Frequency;

        // With a lexeme only its tags are shown; otherwise the tags of every lexeme's default
        // sense are merged.
        List<Lexeme> lexemes = new List<Lexeme>();
        if (_lexeme != null)
        {
          lexemes.Add(_lexeme);
        }
        else if (_parteme.LexemeCount > 0)
        {
          lexemes.AddRange(_parteme.Lexemes);
        }
        
        if (lexemes.Count > 0)
        {
          List<Tag> tagList = null;
          List<Tag> category = new List<Tag>();
          List<Tag> tag = new List<Tag>();

          // Duplicates are detected by TagCore reference and the first occurrence wins. For
          // example, if lexeme A carries a RelationTag for a core and lexeme B carries a plain tag
          // for the same core, only A's tag is kept and it is shown gray.
          foreach (Lexeme lexeme in lexemes)
          {
            // use default senses
            Sense sense = lexeme.DefaultSense;
            if (sense == null)
              continue;

            // Categories and generic tags are gathered separately so that all categories appear in
            // the list before any tags.
            tagList = sense.GetTagListFromTagClass(TagBoss.Instance.CategoryTagClass);
            if (tagList.Count > 0)
            {
              foreach (Tag oneTag in tagList)
              {
                // if the tag is already in the list make sure not to add it again
                bool tagAlreadyExistsInList = false;
                foreach (Tag existingTag in category)
                {
                  if (existingTag.TagCore == oneTag.TagCore)
                  {
                    tagAlreadyExistsInList = true;
                    break;
                  }
                }

                if (tagAlreadyExistsInList == false)
                  category.Add(oneTag);
              }
            }

            tagList = sense.GetTagListFromTagClass(TagBoss.Instance.GenericTagClass);
            if (tagList.Count > 0)
            {
              foreach (Tag oneTag in tagList)
              {
                // if the tag is already in the list make sure not to add it again
                bool tagAlreadyExistsInList = false;
                foreach (Tag existingTag in tag)
                {
                  if (existingTag.TagCore == oneTag.TagCore)
                  {
                    tagAlreadyExistsInList = true;
                    break;
                  }
                }

                if (tagAlreadyExistsInList == false)
                  tag.Add(oneTag);
              }
            }
          }

          foreach (Tag oneTag in category)
          {
            string tagText = oneTag.TagCore.GetFullName();
            ListViewItem lvi = _tagListView.Items.Add(tagText);
            lvi.Tag = oneTag.TagCore;
            lvi.ImageIndex = 0;

            // Gray text is the read-only marker that IsItemReadOnly checks when removing items.
            if (oneTag is RelationTag)
              lvi.ForeColor = Color.Gray;
          }

          foreach (Tag oneTag in tag)
          {
            string tagText = oneTag.TagCore.GetFullName();
            ListViewItem lvi = _tagListView.Items.Add(tagText);
            lvi.Tag = oneTag.TagCore;
            lvi.ImageIndex = 1;

            if (oneTag is RelationTag)
              lvi.ForeColor = Color.Gray;
          }
        }

        // Handle read-only editing
        if (_parteme.IsEditable == false)
        {
          _freqencyUpDown.Enabled = false;
          _wordTextBox.Enabled = false;
          _posComboBox.Enabled = false;
          _removeTagButton.Enabled = false;
          _addTagButton.Enabled = false;
          _addCategoryButton.Enabled = false;
          _wordFormTextBox.Enabled = false;
          Text = "Dictionary Word Editor (Read-Only Mode)";
        }
          
      }

      UpdateVariantInfo(_parteme);
    }

    // this method updates the variant combo box and 
    // also the _variantList for all variants and irregulars liste on the parteme.
    void UpdateVariantInfo(Parteme parteme)
    {
      // Inflection-type codes are looked up here for display names; a code with no resource string
      // is shown as-is.
      System.Resources.ResourceManager resManager = PelteMex.AtlasCore.Atom.Res.ResourceManager;
      // This assumes the part-of-speech combo has a selected item, which the constructor always
      // sets.
      PartOfSpeech pos = (PartOfSpeech)((ControlItem)_posComboBox.SelectedItem).Tag;

      _variantComboBox.BeginUpdate();
      _variantComboBox.Items.Clear();

      // Multi-word entries get no word forms, so _variantList is set to null.
      if (CultureBoss.IsPartOfSpeechInflectable(pos) && _wordTextBox.Text.Contains(" ") == false)
      {
        _variantComboBox.Enabled = true;
        // For an existing read-only parteme the form box stays disabled even when variants are
        // listed.
        _wordFormTextBox.Enabled = _parteme == null || _parteme.IsEditable;
        _wordFormTextBox.Text = "";

        // create a new list of variants
        _variantList = new List<Irregular>();

        // A variant is offered only if the inflector knows an inflection from the part of speech's
        // base variant to it. Two variant codes are excluded by name.
        string baseVariant = CultureBoss.BaseVariantOf(pos);
        foreach (string variant in CultureBoss.AllVariants())
        {
          if (variant == "NNV" || variant == "NNSV")
            continue;

          if (LWDataManager.ActiveLemmaBoss.Inflector.FindInflection(baseVariant, variant, true) != null)
            _variantList.Add(new Irregular(variant, "unknown"));
        }

        foreach (Irregular irregular in _variantList)
        {
          string resValue = resManager.GetString(irregular.InflectionType, CultureInfo.CurrentCulture);
          if (resValue == null)
            resValue = irregular.InflectionType;

          _variantComboBox.Items.Add(resValue);
        }

        // Forms are filled before SelectedIndex is set, because the selection handler copies the
        // selected entry's InflectedWord into the text box. Indexing entry 0 relies on at least
        // one variant having been found.
        ResetVariantInfo(parteme);
        _variantComboBox.SelectedIndex = 0;
        _wordFormTextBox.Text = _variantList[0].InflectedWord;
      }
      else
      {
        _variantList = null;
        _variantComboBox.Enabled = false;
        _wordFormTextBox.Enabled = false;
        _wordFormTextBox.Text = "";
      }

      _variantComboBox.EndUpdate();
    }

    // this method resets all variants in the _variantList.
    void ResetVariantInfo(Parteme parteme)
    {
      // Each entry takes the irregular stored on the given parteme if one exists; otherwise it is
      // regenerated from the current word text. Passing null therefore recomputes every form and
      // replaces any edited or stored ones.
      if (_variantList == null || _variantList.Count == 0)
        return;

      // Like UpdateVariantInfo, this requires a selected part of speech.
      string baseVariant = CultureBoss.BaseVariantOf((PartOfSpeech)((ControlItem)_posComboBox.SelectedItem).Tag);
        
      foreach (Irregular irregular in _variantList)
      {
        if (parteme != null)
        {
          Irregular irr = parteme.GetIrregular(irregular.InflectionType);
          if (irr != null)
          {
            irregular.InflectedWord = irr.InflectedWord;
            continue;
          }
        }

        Inflection inflection = LWDataManager.ActiveLemmaBoss.Inflector.GetInflection(baseVariant, irregular.InflectionType);
        if (inflection != null)
          irregular.InflectedWord = LWDataManager.ActiveLemmaBoss.Inflector.InflectRoot(_wordTextBox.Text, inflection);
        else
          irregular.InflectedWord = "unknown";
      }
    }

    /// <summary>
    /// Clears the form box whenever there is no valid selection, so callers need not clear it
    /// themselves.
    /// </summary>
    Irregular GetCurrentVariant()
    {
      if (_variantComboBox.SelectedIndex == -1)
      { 
        _wordFormTextBox.Text = "";
        return null;
      }

      if (_variantList == null || _variantList.Count <= _variantComboBox.SelectedIndex)
      {
        _wordFormTextBox.Text = "";
        return null;
      }

      return _variantList[_variantComboBox.SelectedIndex];
    }

    void _addCategoryButton_Click(object sender, EventArgs e)
    {
      // Categories come from a FolderChooser dialog; only checked entries are added, each with the
      // category icon.
      FolderChooser form = new FolderChooser(SearchType.Vocabulary);
      if (form.ShowDialog() == DialogResult.OK)
      {
        foreach (TagCore tagCore in form.GetCheckedTagCoreList())
        {
          // protect against duplicates
          if (ListViewContainsTag(_tagListView, tagCore))
            continue;

          // The name is resolved for the current language, with the default language passed as the
          // second argument.
          string name = tagCore.GetFullName(CultureBoss.CurrentLanguage.ISOName, CultureBoss.DefaultLanguage.ISOName);
          ListViewItem item = _tagListView.Items.Add(name);
          item.Tag = tagCore;
          item.ImageIndex = 0;
        }
      }
    }

    // checks whether an item in the list view carries the given tag object
    bool ListViewContainsTag(ListView listView, object thing)
    {
      if (listView.Items.Count == 0)
        return false;

      foreach (ListViewItem item in listView.Items)
      {
        if (item.Tag == thing)
          return true;
      }

      return false;
    }

    // finds the list view item with the given text
    ListViewItem GetListViewItemFromText(ListView listView, string text)
    {
      if (listView.Items.Count == 0)
        return null;

      foreach (ListViewItem item in listView.Items)
      {
        if (string.CompareOrdinal(item.Text, text) == 0) // need to be culture insensitive
          return item;
      }

      return null;
    }

    /// <summary>
    /// The trimmed tag name is matched against the generic tag class. A catalog hit stores its
    /// TagCore, while a miss stores the plain string, which the OK handler turns into a custom tag
    /// core.
    /// </summary>
    void _addTagButton_Click(object sender, EventArgs e)
    {
      TagRequestList trl = new TagRequestList();
      string tagName;
      if (trl.GetTagFromTagClass("Add New Tag", null, TagBoss.Instance.GenericTagClass, out tagName) == false)
        return;

      tagName = tagName.Trim();
      if (tagName.Length == 0)
        return;


      // the tag is already in the list
      if (GetListViewItemFromText(_tagListView, tagName) != null)
        return;

      // see if the tag has an existing tag core from the catalog, otherwise
      // we need to create a new tag core and mark it as a custom tag
      ListViewItem newItem = _tagListView.Items.Add(tagName);
      newItem.ImageIndex = 1;

      // A name already in the list by text is rejected above, before this lookup runs.
      TagCore descendant = TagBoss.Instance.GenericTagClass.GetDescendant(tagName);
      if (descendant != null)
        newItem.Tag = descendant;
      else
        newItem.Tag = tagName;
    }

    /// <summary>
    /// This deduplicates by exact item text and always stores the plain string. At OK the tag
    /// therefore becomes a custom core even if a catalog tag of the same name exists.
    /// </summary>
    public void AddTag(string tagName)
    {
      for (int i = 0; i < _tagListView.Items.Count; i++)
      {
        if (tagName.Equals(_tagListView.Items[i].Text, StringComparison.Ordinal))
          return;
      }

      ListViewItem lvi = _tagListView.Items.Add(tagName);
      lvi.Tag = tagName;
      lvi.ImageIndex = 1;
    }

    void _removeTagButton_Click(object sender, EventArgs e)
    {
      int selectedCount = _tagListView.SelectedItems.Count;
      if (selectedCount == 0)
        return;

      ListViewItem item = _tagListView.SelectedItems[0];
      if (IsItemReadOnly(item))
      {
        MessageBox.Show("You cannot remove the default categories or tags associated with a stock vocabulary item.",
          "Read-Only Category", MessageBoxButtons.OK);
        return;
      }

      // The texts are copied first because removing items changes SelectedItems during the loop.
      string[] itemTextArray = new string[selectedCount];
      for (int i = 0; i < selectedCount; i++)
        itemTextArray[i] = _tagListView.SelectedItems[i].Text;

      for (int count = 0; count < selectedCount; count++)
      {
        // Each item is found again by its text, starting from index 0.
        ListViewItem itemToRemove = _tagListView.FindItemWithText(itemTextArray[count], false, 0, false);
        _tagListView.Items.Remove(itemToRemove);
      }
    }

    /// <summary>
    /// An item is read-only exactly when it was drawn gray, which happens only for relation tags
    /// loaded from an existing lexeme.
    /// </summary>
    bool IsItemReadOnly(ListViewItem item)
    {
      if (item.ForeColor == Color.Gray)
        return true;

      return false;
    }

    /// <summary>
    /// A word is rejected if it is empty, or if another parteme with the same exact word and part
    /// of speech exists. A match that is the parteme being edited is allowed.
    /// </summary>
    void _okButton_Click(object sender, EventArgs e)
    {
      if (_wordTextBox.Text == null || _wordTextBox.Text.Length == 0)
      {
        MessageBox.Show("You cannot save without specifying a word.  Add a word and try again.",
          "Invalid Word", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      PartOfSpeech pos = (PartOfSpeech)((ControlItem)_posComboBox.SelectedItem).Tag;
      Parteme checkParteme = LWDataManager.LanguageManager.CurrentLemmaBoss.GetExactParteme(_wordTextBox.Text, pos);
      if (checkParteme != null && checkParteme != _parteme)
      {
        MessageBox.Show("This word already exists with the same part of speech.  Please change the word or part of speech and try again.",
          "Invalid Word", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      List<TagCore> tagList = new List<TagCore>();
      foreach (ListViewItem tagItem in _tagListView.Items)
      {
        // String items become new cores under a custom path and are marked editable; for example,
        // "Foo" becomes "Generic:Custom\Foo".
        if (tagItem.Tag is TagCore)
          tagList.Add(tagItem.Tag as TagCore);
        else
        {
          string genericTagName = String.Format("Generic:Custom\\{0}", tagItem.Text);
          TagCore tc = TagBoss.Instance.CreateTagCore(genericTagName);
          tagList.Add(tc);
          tc.IsEditable = true;
        }
      }

      List<Irregular> variantList = new List<Irregular>();
      if (_variantList != null && _variantList.Count > 0)
      {
        string baseVariant = CultureBoss.BaseVariantOf(pos);

        // Only forms that differ from the inflector's regular output are stored. For example, if
        // the regular form is "walked" and the box still holds "walked", nothing is stored; if it
        // holds "walkt", that entry is kept.
        foreach (Irregular irregular in _variantList)
        {
          Inflection inflection = LWDataManager.ActiveLemmaBoss.Inflector.GetInflection(baseVariant, irregular.InflectionType);
          string testWord;
          if (inflection != null)
            testWord = LWDataManager.ActiveLemmaBoss.Inflector.InflectRoot(_wordTextBox.Text, inflection);
          else
            testWord = "unknown";

          if (irregular.InflectedWord != testWord)
          {
            // A differing entry is kept if the user's form is non-empty and not disallowed, or if
            // the regular form is non-empty. A cleared form whose regular form is "walked" is
            // therefore stored as "NONE".
            if (((irregular.InflectedWord != null && irregular.InflectedWord.Length > 0 && !irregular.IsDisallowed) ||
              (testWord != null && testWord.Length > 0)))
            {
              // no word?  = NONE
              if (irregular.InflectedWord == null || irregular.InflectedWord.Length == 0)
                irregular.InflectedWord = "NONE";

              variantList.Add(irregular);
            }
          }
        }
      }

      // A fresh Parteme carries the results; empty tag and irregular lists become null arrays
      // rather than empty ones.
      _modelParteme = new Parteme(0);
      _modelParteme.SafetyLabel = _wordTextBox.Text;
      _modelParteme.Frequency = (int)_freqencyUpDown.Value;
      _modelParteme.POS = pos;
      _modelParteme.Irregulars = variantList.Count > 0 ? variantList.ToArray() : null;
      _modelParteme.Tags = tagList.Count > 0 ? tagList.ToArray() : null;

      // The result is set before Close, so the caller sees OK.
      DialogResult = DialogResult.OK;
      Close();
    }

    void _variantComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      Irregular irregular = GetCurrentVariant();
      if (irregular == null)
        return;

      _wordFormTextBox.Text = irregular.InflectedWord;
    }

    /// <summary>
    /// Passing null means stored irregulars are not reloaded after a part-of-speech change, and the
    /// forms are regenerated from the word.
    /// </summary>
    void _posComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      UpdateVariantInfo(null);
    }

    /// <summary>
    /// Every key release writes the box's text into the selected variant, so edits are kept per
    /// variant while switching the combo.
    /// </summary>
    void _wordFormTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      Irregular irregular = GetCurrentVariant();
      if (irregular == null)
        return;

      irregular.InflectedWord = _wordFormTextBox.Text;
    }

    /// <summary>
    /// Each key release in the word box regenerates all forms from the new text, then shows the
    /// selected one.
    /// </summary>
    void _wordTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      ResetVariantInfo(null);

      Irregular irregular = GetCurrentVariant();
      if (irregular == null)
      {
        _wordFormTextBox.Text = "";
        return;
      }

      _wordFormTextBox.Text = irregular.InflectedWord;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
        
    private System.ComponentModel.IContainer components = null;

    #region Windows Form Designer generated code
    
    /// <summary>
    /// The event handlers are wired here, so setting the combos' SelectedIndex later in the
    /// constructor already fires them.
    /// </summary>
    private void InitializeComponent()
    {
      this.wordFormsGroupBox = new System.Windows.Forms.GroupBox();
      this._tagListView = new System.Windows.Forms.ListView();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this._addTagButton = new System.Windows.Forms.Button();
      this._removeTagButton = new System.Windows.Forms.Button();
      this._addCategoryButton = new System.Windows.Forms.Button();
      this._wordTextBox = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this._cancelButton = new System.Windows.Forms.Button();
      this._okButton = new System.Windows.Forms.Button();
      this._posComboBox = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this._freqencyUpDown = new System.Windows.Forms.NumericUpDown();
      this.label3 = new System.Windows.Forms.Label();
      this._wordFormsGroupBox = new System.Windows.Forms.GroupBox();
      this._wordFormTextBox = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this._variantComboBox = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.wordFormsGroupBox.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this._freqencyUpDown)).BeginInit();
      this._wordFormsGroupBox.SuspendLayout();
      this.SuspendLayout();
      //
      // wordFormsGroupBox
      //
      this.wordFormsGroupBox.Controls.Add(this._tagListView);
      this.wordFormsGroupBox.Controls.Add(this._addTagButton);
      this.wordFormsGroupBox.Controls.Add(this._removeTagButton);
      this.wordFormsGroupBox.Controls.Add(this._addCategoryButton);
      this.wordFormsGroupBox.Location = new System.Drawing.Point(12, 124);
      this.wordFormsGroupBox.Name = "wordFormsGroupBox";
      this.wordFormsGroupBox.Size = new System.Drawing.Size(336, 171);
      this.wordFormsGroupBox.TabIndex = 3;
      this.wordFormsGroupBox.TabStop = false;
      this.wordFormsGroupBox.Text = "Categories And Tags";
      //
      // _tagListView
      //
      this._tagListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
      this._tagListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
      this._tagListView.Location = new System.Drawing.Point(8, 19);
      this._tagListView.Name = "_tagListView";
      this._tagListView.Size = new System.Drawing.Size(220, 146);
      this._tagListView.TabIndex = 0;
      this._tagListView.UseCompatibleStateImageBehavior = false;
      this._tagListView.View = System.Windows.Forms.View.Details;
      //
      // columnHeader1
      //
      this.columnHeader1.Width = 300;
      //
      // _addTagButton
      //
      this._addTagButton.Location = new System.Drawing.Point(234, 48);
      this._addTagButton.Name = "_addTagButton";
      this._addTagButton.Size = new System.Drawing.Size(94, 23);
      this._addTagButton.TabIndex = 2;
      this._addTagButton.Text = "Add Tag...";
      this._addTagButton.UseVisualStyleBackColor = true;
      this._addTagButton.Click += new System.EventHandler(this._addTagButton_Click);
      //
      // _removeTagButton
      //
      this._removeTagButton.Location = new System.Drawing.Point(234, 77);
      this._removeTagButton.Name = "_removeTagButton";
      this._removeTagButton.Size = new System.Drawing.Size(94, 23);
      this._removeTagButton.TabIndex = 3;
      this._removeTagButton.Text = "Remove";
      this._removeTagButton.UseVisualStyleBackColor = true;
      this._removeTagButton.Click += new System.EventHandler(this._removeTagButton_Click);
      //
      // _addCategoryButton
      //
      this._addCategoryButton.Location = new System.Drawing.Point(234, 19);
      this._addCategoryButton.Name = "_addCategoryButton";
      this._addCategoryButton.Size = new System.Drawing.Size(94, 23);
      this._addCategoryButton.TabIndex = 1;
      this._addCategoryButton.Text = "Add Category...";
      this._addCategoryButton.UseVisualStyleBackColor = true;
      this._addCategoryButton.Click += new System.EventHandler(this._addCategoryButton_Click);
      //
      // _wordTextBox
      //
      this._wordTextBox.Location = new System.Drawing.Point(101, 12);
      this._wordTextBox.Name = "_wordTextBox";
      this._wordTextBox.Size = new System.Drawing.Size(200, 20);
      this._wordTextBox.TabIndex = 0;
      this._wordTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this._wordTextBox_KeyUp);
      //
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(62, 15);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(33, 13);
      this.label1.TabIndex = 13;
      this.label1.Text = "Word";
      //
      // _cancelButton
      //
      this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this._cancelButton.Location = new System.Drawing.Point(274, 394);
      this._cancelButton.Name = "_cancelButton";
      this._cancelButton.Size = new System.Drawing.Size(75, 23);
      this._cancelButton.TabIndex = 6;
      this._cancelButton.Text = "Cancel";
      this._cancelButton.UseVisualStyleBackColor = true;
      //
      // _okButton
      //
      this._okButton.Location = new System.Drawing.Point(196, 394);
      this._okButton.Name = "_okButton";
      this._okButton.Size = new System.Drawing.Size(75, 23);
      this._okButton.TabIndex = 5;
      this._okButton.Text = "OK";
      this._okButton.UseVisualStyleBackColor = true;
      this._okButton.Click += new System.EventHandler(this._okButton_Click);
      //
      // _posComboBox
      //
      this._posComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._posComboBox.FormattingEnabled = true;
      this._posComboBox.Location = new System.Drawing.Point(101, 44);
      this._posComboBox.Name = "_posComboBox";
      this._posComboBox.Size = new System.Drawing.Size(200, 21);
      this._posComboBox.Sorted = true;
      this._posComboBox.TabIndex = 1;
      this._posComboBox.SelectedIndexChanged += new System.EventHandler(this._posComboBox_SelectedIndexChanged);
      //
      // label2
      //
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(17, 48);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(78, 13);
      this.label2.TabIndex = 20;
      this.label2.Text = "Part of Speech";
      //
      // _freqencyUpDown
      //
      this._freqencyUpDown.Location = new System.Drawing.Point(101, 78);
      this._freqencyUpDown.Name = "_freqencyUpDown";
      this._freqencyUpDown.Size = new System.Drawing.Size(63, 20);
      this._freqencyUpDown.TabIndex = 2;
      //
      // label3
      //
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(39, 80);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(57, 13);
      this.label3.TabIndex = 22;
      this.label3.Text = "Frequency";
      //
      // _wordFormsGroupBox
      //
      this._wordFormsGroupBox.Controls.Add(this._wordFormTextBox);
      this._wordFormsGroupBox.Controls.Add(this.label5);
      this._wordFormsGroupBox.Controls.Add(this._variantComboBox);
      this._wordFormsGroupBox.Controls.Add(this.label4);
      this._wordFormsGroupBox.Location = new System.Drawing.Point(12, 301);
      this._wordFormsGroupBox.Name = "_wordFormsGroupBox";
      this._wordFormsGroupBox.Size = new System.Drawing.Size(336, 87);
      this._wordFormsGroupBox.TabIndex = 4;
      this._wordFormsGroupBox.TabStop = false;
      this._wordFormsGroupBox.Text = "Word Forms";
      //
      // _wordFormTextBox
      //
      this._wordFormTextBox.Location = new System.Drawing.Point(128, 53);
      this._wordFormTextBox.Name = "_wordFormTextBox";
      this._wordFormTextBox.Size = new System.Drawing.Size(200, 20);
      this._wordFormTextBox.TabIndex = 1;
      this._wordFormTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this._wordFormTextBox_KeyUp);
      //
      // label5
      //
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(63, 56);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(59, 13);
      this.label5.TabIndex = 25;
      this.label5.Text = "Word Form";
      this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      //
      // _variantComboBox
      //
      this._variantComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this._variantComboBox.FormattingEnabled = true;
      this._variantComboBox.Location = new System.Drawing.Point(128, 19);
      this._variantComboBox.Name = "_variantComboBox";
      this._variantComboBox.Size = new System.Drawing.Size(200, 21);
      this._variantComboBox.TabIndex = 0;
      this._variantComboBox.SelectedIndexChanged += new System.EventHandler(this._variantComboBox_SelectedIndexChanged);
      //
      // label4
      //
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(44, 23);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(79, 13);
      this.label4.TabIndex = 25;
      this.label4.Text = "Type of Variant";
      this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      //
      // VocabularyEditor
      //
      this.AcceptButton = this._okButton;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.CancelButton = this._cancelButton;
      this.ClientSize = new System.Drawing.Size(361, 429);
      this.Controls.Add(this._wordFormsGroupBox);
      this.Controls.Add(this.label3);
      this.Controls.Add(this._freqencyUpDown);
      this.Controls.Add(this._posComboBox);
      this.Controls.Add(this.label2);
      this.Controls.Add(this._cancelButton);
      this.Controls.Add(this._okButton);
      this.Controls.Add(this.wordFormsGroupBox);
      this.Controls.Add(this._wordTextBox);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "VocabularyEditor";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Dictionary Word Editor";
      this.wordFormsGroupBox.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this._freqencyUpDown)).EndInit();
      this._wordFormsGroupBox.ResumeLayout(false);
      this._wordFormsGroupBox.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    #region Dialog Fields
    
    /// <summary>
    /// The group box named wordFormsGroupBox holds the tag list and its buttons, while
    /// _wordFormsGroupBox holds the variant combo and the word-form box.
    /// </summary>
    GroupBox wordFormsGroupBox;
    Button _removeTagButton;
    Button _addCategoryButton;
    TextBox _wordTextBox;
    Label label1;
    Button _cancelButton;
    Button _okButton;
    ComboBox _posComboBox;
    Label label2;
    Button _addTagButton;
    ListView _tagListView;
    ColumnHeader columnHeader1;
    NumericUpDown _freqencyUpDown;
    Label label3;
    GroupBox _wordFormsGroupBox;
    TextBox _wordFormTextBox;
    Label label5;
    ComboBox _variantComboBox;
    Label label4;

    #endregion


  }
}
