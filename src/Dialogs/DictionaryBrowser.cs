/*
 * Builds the context menus and handlers of a vocabulary browser, where users add, edit, review and
 * delete dictionary words. Each handler reads the base class's CurrentItems selection. For add and
 * edit, it opens a VocabularyEditor and compares the editor's ModelParteme with the stored word.
 * Changes are pushed through LWDataManager and its lemma, sense and tag bosses, then Refresh
 * redraws the list. The main shared state is the current selection plus the global data managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Charity;
using PelteMex.CoreDialogs;
using PelteMex.LWData;
using SearchResultType = PelteMex.LWData.SearchResultType;
using PelteMex.Interfaces;
using PelteMex.DesignerCore.Properties;

namespace PelteMex.Dialogs
{
    public class DictionaryBrowser : BrowserCtrlBase
    {

		#region BaseClass overridden members

        /// <summary>
        /// Always returns null, so this browser has no folder manager of its own.
        /// </summary>
        public override TagManager FolderManager
        {
            get { return null; }
        }
        public DictionaryBrowser()
        {
            // Fixes the search type before any search runs, so the browser lists vocabulary.
            SetSearchType(SearchType.Vocabulary);
        }

        protected override string ObjectName()
        {
            return "Dictionary Word";
        }

        protected override void AddStaticTasks(ContextMenuStrip menu)
        {
            menu.Items.Add("New Word", PelteMex.CoreDialogs.Resources.NewDocumentHS, new EventHandler(AddWord));
            // New Category is offered only at the top level, when neither a folder nor a tag is
            // the current location.
            if (GetCurrentLocation(SearchEntryType.Folder) == null && GetCurrentLocation(SearchEntryType.Tag) == null)
            {
                menu.Items.Add("New Category", PelteMex.CoreDialogs.Resources.Catagory16, new EventHandler(this.NewCategory));
            }
        }

        protected override void AddSingleObjectTasks(ContextMenuStrip menu)
        {
            // Word tasks apply only when exactly one item is selected and that item is a Parteme.
            if (CurrentItems == null || CurrentItems.Length != 1)
            {
                return;
            }
            Parteme parteme = CurrentItems[0].ResultObject as Parteme;
            if (parteme == null)
            {
                return;
            }
            // Editable words get Edit and Delete. Read-only words get Review, which opens the same
            // editor through EditWord and offers no delete.
            if (parteme.IsEditable)
            {
                menu.Items.Add("Edit", PelteMex.DesignerCore.Properties.Resources.EditTableHS, new EventHandler(this.EditWord));
                menu.Items.Add("Delete", PelteMex.DesignerCore.Properties.Resources.DeleteHS, new EventHandler(this.DeleteWord));
            }
            else
            {
                menu.Items.Add("Review", PelteMex.DesignerCore.Properties.Resources.EditTableHS, new EventHandler(this.EditWord));
            }
            TryAddEditOperations(menu, true);
        }

        protected override void AddSingleFolderTasks(ContextMenuStrip menu)
        {
            menu.Items.Add("Open", PelteMex.CoreDialogs.Resources.openHS, new EventHandler(this.OpenFolder));
            TryAddEditOperations(menu, false);
        }

        protected override void AddSingleTagTasks(ContextMenuStrip menu)
        {
            menu.Items.Add("Open", PelteMex.CoreDialogs.Resources.openHS, new EventHandler(this.OpenFolder));
        }

        protected override void AddMultipleObjectTasks(ContextMenuStrip menu)
        {
            TryAddEditOperations(menu, true);
        }

        protected override void AddMultipleFolderTasks(ContextMenuStrip menu)
        {
            TryAddEditOperations(menu, false);
        }

        protected override void AddMultipleObjectAndFolderTasks(ContextMenuStrip menu)
        {
            TryAddEditOperations(menu, false);
        }

        protected override void AddNavigationTasks(ContextMenuStrip menu)
        {
            // Folders come from the first selected item only, while tags are gathered from the
            // whole selection.
            this.AddFoldersToMenu(CurrentItems[0]);
            this.AddTagsToMenu(CurrentItems);
        }

        public override bool LoadViewSetting(out View view)
        {
            // The key must match the one used in SaveViewSetting so that a saved view is read
            // back.
            return LoadViewSetting("DictBrowserView", out view);
        }
        protected override void SaveViewSetting(View view)
        {
            SaveViewSetting("DictBrowserView", view);
        }


        #endregion

        #region Events

        private void TryAddEditOperations(ContextMenuStrip menu, bool editTags)
        {
            return;
        }

        private void AddWord(object sender, EventArgs e)
        {
            // Seeds the new word with tags from the current selection; passing true also appends
            // Generic:Custom when that tag exists.
            List<TagCore> list = GetSeedTagCoreList(true);

            VocabularyEditor dlg = new VocabularyEditor(list);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // A word counts as a duplicate when a parteme with the same lemma and part of
                // speech exists, and then nothing is added. For example, an existing verb 'run'
                // blocks another verb 'run' but not a noun 'run'.
                if (LWDataManager.ActiveLemmaBoss.GetExactParteme(dlg.ModelParteme.Lemma, dlg.ModelParteme.POS) != null)
                {
                    MessageBox.Show(string.Format("The word '{0}' already exists in the dictionary", dlg.ModelParteme.Lemma));
                    return;
                }
                LWDataManager.LanguageManager.AddParteme(dlg.ModelParteme);
                Refresh();
            }
        }


        /// <summary>
        /// Picks at most one category and one leaf tag, with the category placed first. A selected
        /// tag becomes the leaf and a selected folder the category. A selected word, or anything
        /// other than a single selection, falls back to GetCurrentTagCore, sorted by whether its
        /// tag class is the category class.
        /// </summary>
        protected List<TagCore> GetSeedTagCoreList(bool forImport)
        {
            // Always true here, so the leaf is cleared once added and the import step below runs
            // whatever leaf was selected.
            bool onlinyOneLeaf = true;
            List<TagCore> list = new List<TagCore>();
            TagCore category = null;
            TagCore leaf = null;
            // Is one item selected?
            if (CurrentItems != null && CurrentItems.Length == 1)
            {
                // Yes.
                if (CurrentItems[0].ResultType == SearchResultType.Tag)
                {
                    leaf = CurrentItems[0].ResultObject as TagCore;
                }
                else if (CurrentItems[0].ResultType == SearchResultType.Folder)
                {
                    category = CurrentItems[0].ResultObject as TagCore;
                }
                else
                {
                    // Is selected item one and only folder match?
                    TagCore item = GetCurrentTagCore();
                    if (item != null)
                    {
                        // Yes.
                        if (item.TagClass == TagBoss.Instance.CategoryTagClass)
                        {
                            category = item;
                        }
                        else
                        {
                            leaf = item;
                        }
                    }
                }
            }
            else
            {
                // No.  Is one and only folder match?
                TagCore item = GetCurrentTagCore();
                if (item != null)
                {
                    // Yes.
                    if (item.TagClass == TagBoss.Instance.CategoryTagClass)
                    {
                        category = item;
                    }
                    else
                    {
                        leaf = item;
                    }
                }
            }
            if (category != null)
            {
                list.Add(category);
            }
            if (leaf != null)
            {
                list.Add(leaf);
                if (onlinyOneLeaf)
                {
                    leaf = null;
                }
            }
            if (forImport)
            {
                if (leaf == null)
                {
                    // With forImport, Generic:Custom is appended unless it is not found or is
                    // already listed. For example, a selected folder Animals yields [Animals,
                    // Generic:Custom].
                    leaf = TagBoss.Instance.GetTagCore("Generic:Custom");
                    if (leaf != null && list.Contains(leaf) == false)
                    {
                        list.Add(leaf);
                    }
                }
            }
            return list;
        }
        void DeleteWord(object sender, EventArgs e)
        {
            if (CurrentItems == null || CurrentItems.Length != 1)
            {
                return;
            }
            Parteme parteme = CurrentItems[0].ResultObject as Parteme;
            if (parteme == null)
            {
                return;
            }
            if (parteme.IsEditable == false)
            {
                return;
            }
            // Any answer other than Yes, including Cancel, stops the deletion.
            if (MessageBox.Show("Are you sure you want to delete the selected word?",
                    "Delete Word", MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
            {
                return;
            }
            // If any lexeme's default sense is linked to a symbol, the whole deletion is refused
            // before anything is removed.
            if (parteme.LexemeCount > 0)
            {
                bool inUse = false;
                foreach (Lexeme lexeme in parteme.Lexemes)
                {
                    Sense sense = lexeme.DefaultSense;
                    if (sense != null && sense.SymbolCount > 0)
                    {
                        inUse = true;
                        break;
                    }
                }
                if (inUse)
                {
                    MessageBox.Show("This word is associated with a symbol.  To delete the word, you must use the Symbol Browser.",
                        "Cannot Delete Word", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            if (parteme.LexemeCount > 0)
            {
                // Iterates a copy, so the loop does not depend on parteme.Lexemes staying the same
                // while lexemes are removed.
                foreach (Lexeme lexeme in new List<Lexeme>(parteme.Lexemes))
                {
                    Sense sense = lexeme.DefaultSense;
                    if (sense != null)
                    {
                        sense.RemoveLexeme(lexeme);
                        // A sense left with no lexemes and no symbols is dropped: its tag
                        // references are released first, then it is removed from the global sense
                        // boss.
                        if (sense.LexemeCount == 0 && sense.SymbolCount == 0)
                        {
                            if (sense.TagCount > 0)
                            {
                                foreach (Tag tag in sense.Tags)
                                {
                                    tag.TagCore.RemoveReference(sense, tag);
                                }
                            }
                            LWDataManager.LanguageManager.GlobalSenseBoss.RemoveSense(sense);
                        }
                        LWDataManager.LanguageManager.CurrentLemmaBoss.RemoveLexeme(lexeme, false);
                    }
                }
            }
            else
            {
                // A word without lexemes is removed as a whole parteme.
                LWDataManager.LanguageManager.CurrentLemmaBoss.RemoveParteme(parteme);
            }
            Refresh();
        }
        void EditWord(object sender, EventArgs e)
        {
            if (CurrentItems == null || CurrentItems.Length != 1)
            {
                return;
            }
            Parteme parteme = CurrentItems[0].ResultObject as Parteme;
            if (parteme == null)
            {
                return;
            }
            // The editor works on its own ModelParteme, and the stored parteme changes only below,
            // after OK.
            VocabularyEditor dlg = new VocabularyEditor(parteme);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Parteme modelParteme = dlg.ModelParteme;
                // Only editable words get their symbol folder marked outdated and their POS
                // changed. Frequency, tags and irregulars are applied in either case.
                if (parteme.IsEditable)
                {
                    Symbol symbol = parteme.DefaultSymbol;
                    SymbolDataRecord symbolStore = null;
                    if (symbol != null && symbol.IsEditable)
                    {
                        symbolStore = LWDataManager.LanguageManager.GetSymbolRecord(symbol);
                    }
                    if (symbolStore != null)
                    {
                        symbolStore.SymbolFolder.IsOutdated = true;
                    }
                    if (parteme.POS != modelParteme.POS)
                    {
                        parteme.POS = modelParteme.POS;
                    }
                }
                UpdateFrequency(parteme, modelParteme);
                UpdateTags(parteme.DefaultLexemeSense, modelParteme);
                UpdateIrregulars(parteme, modelParteme);
                Refresh();
            }
        }


        /// <summary>
        /// Copies the frequency and marks the word outdated only when it differs, returning whether
        /// a change was made.
        /// </summary>
        bool UpdateFrequency(Parteme parteme, Parteme modelParteme)
        {
            if (parteme.Frequency == modelParteme.Frequency)
            {
                return false;
            }
            parteme.Frequency = modelParteme.Frequency;
            parteme.IsOutdated = true;
            return true;
        }
        /// <summary>
        /// Treats the irregular list as changed when the counts differ or any entry differs by
        /// position in inflected word or inflection type. For example, [ran/Past] against
        /// [ran/Past] returns false, while adding a second entry replaces the whole list.
        /// </summary>
        bool UpdateIrregulars(Parteme parteme, Parteme modelParteme)
        {
            // Compare the counts first to determine changes
            if (parteme.IrregularCount == modelParteme.IrregularCount)
            {
                // Only continue if there is a difference
                bool same = true;
                if (parteme.IrregularCount > 0)
                {
                    for (int i = 0; i < parteme.IrregularCount; i++)
                    {
                        // If any of the irregular values don't match,
                        // the entire list was modified.
                        if (parteme.Irregulars[i].InflectedWord != modelParteme.Irregulars[i].InflectedWord
                            || parteme.Irregulars[i].InflectionType != modelParteme.Irregulars[i].InflectionType)
                        {
                            same = false;
                            break;
                        }
                    }
                }
                if (same)
                {
                    return false;
                }
            }
            // Unindex old irregulars
            if (parteme.IrregularCount > 0)
            {
                // Old forms are unindexed before the list is replaced, since afterwards only the
                // new list is reachable through the parteme.
                foreach (Irregular irreg in parteme.Irregulars)
                {
                    LWDataManager.LanguageManager.CurrentLemmaBoss.UnindexWord(irreg.InflectedWord, parteme);
                }
            }
            // Update irregulars
            parteme.Irregulars = modelParteme.Irregulars;
            // Index new irregulars
            if (parteme.IrregularCount > 0)
            {
                // Each new inflected form is indexed so that a lookup by that form finds this
                // parteme.
                foreach (Irregular irreg in parteme.Irregulars)
                {
                    LWDataManager.LanguageManager.CurrentLemmaBoss.IndexWord(irreg.InflectedWord, parteme);
                }
            }
            parteme.IsOutdated = true;
            return true;
        }


        /// <summary>
        /// Removes category and generic tags that the model lacks, and adds any model tag the token
        /// lacks, whatever its class. Tags of other classes are never removed here. Returns false
        /// for a null token, e.g. when DefaultLexemeSense is null.
        /// </summary>
        bool UpdateTags(Token token, Token modelToken)
        {
            if (token == null)
            {
                return false;
            }
            bool outdated = false;

            List<Tag> oldTags = token.GetTagListFromTagClass(TagBoss.Instance.CategoryTagClass);
            oldTags.AddRange(token.GetTagListFromTagClass(TagBoss.Instance.GenericTagClass));
            // Removals are gathered first and applied only after the scan of oldTags ends.
            List<Tag> removeTags = new List<Tag>();
            foreach(Tag oldTag in oldTags)
            {
                if (modelToken.HasTagCore(oldTag.TagCore) == false)
                {
                    removeTags.Add(oldTag);
                }
            }
            foreach (Tag oldTag in removeTags)
            {
                token.RemoveExactTag(oldTag);
                // Each change updates both the token and the tag core's reference list so that the
                // two stay in step.
                oldTag.TagCore.RemoveReference(token, oldTag);
                outdated = true;
            }
            if (modelToken.HasTags)
            {
                foreach(Tag modelTag in modelToken.Tags)
                {
                    if (token.HasTagCore(modelTag.TagCore) == false)
                    {
                        token.AddTag(modelTag.TagCore);
                        modelTag.TagCore.AddReference(token, modelTag, true);
                        outdated = true;
                    }
                }
            }
            if (outdated)
            {
                // The token is flagged only when at least one tag was added or removed.
                token.IsOutdated = true;
            }
            return outdated;
        }


        #endregion

    }
}
