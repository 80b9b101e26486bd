/*
 * Implements a symbol-library browser on top of SelectSymbolBrowser: it fills the right-click
 * menus according to what is selected and runs the commands behind them against the language data.
 * New symbols arrive through the menu, a file import or an image dropped on the result list; each
 * one passes through SymbolDataEditor and LWDataManager.LanguageManager.AddSymbol, and
 * FinishAddingSymbol then shows it. Edits to labels and tags are applied as differences by
 * UpdateLabels and UpdateTagCores, which drop what the dialog removed and add what is missing.
 * Paste reads the _copyList, _copy and _copyTagCore state kept by the base class and clears
 * _copyList when it is done.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Charity;
using DataManager;
using PelteMex.Interfaces;
using PelteMex.LWData;
using SearchResult = PelteMex.LWData.SearchResult;
using SearchResultType = PelteMex.LWData.SearchResultType;
using PelteMex.WinControls;
using PelteMex.Core;
using PelteMex.AppManager;
using PelteMex.CoreDialogs;
using Resources = PelteMex.DesignerCore.Properties.Resources;

namespace PelteMex.Dialogs
{
    public class SymbolBrowser : SelectSymbolBrowser
    {
        public SymbolBrowser() : this(null) { }
        /// <summary>
        /// Fixes the search mode to symbols and hooks the drag handlers onto the result list view,
        /// so images can be dropped to create symbols. The parameterless constructor passes a null
        /// AppMngr, which OpenSymbolInPaint checks through AppManager before it uses it.
        /// </summary>
        public SymbolBrowser(AppMngr appMngr) : base(appMngr)
        {
            SetSearchType(SearchType.Symbol);
            _searchResultList.ListView.DragEnter += OnDragEnter;
            _searchResultList.ListView.DragDrop += OnDragDrop;
            _searchResultList.ListView.DragOver += OnDragOver;
        }

        protected override void Dispose(bool disposing)
        {
            // Unhooks the same three handlers that the constructor attached before base disposal
            // runs, so the list view keeps no references to this browser.
            _searchResultList.ListView.DragEnter -= OnDragEnter;
            _searchResultList.ListView.DragDrop -= OnDragDrop;
            _searchResultList.ListView.DragOver -= OnDragOver;
            base.Dispose(disposing);
        }

        protected override string ObjectName()
        {
            return "Symbol";
        }

        protected override Control CreateTaskPanel()
        {
            return new BrowserTaskPanel();
        }

        /// <summary>
        /// Decides whether the Paste menu item appears. A single selected result that is not a Tag
        /// pastes into the current location, so it is accepted at once. In every other case the
        /// current tag core decides: none, or one whose class is the generic tag class, blocks
        /// pasting. Nothing can be pasted before something has been cut or copied.
        /// </summary>
        public bool CanPaste()
        {
            if (_copyList == null)
            {
                return false;
            }

            if (this.CurrentItems != null && this.CurrentItems.Length == 1 && this.CurrentItems[0].ResultType != SearchResultType.Tag)
            {
                return true;
            }

            TagCore modelTagCore = this.GetCurrentTagCore();
            if (modelTagCore == null)
            {
                return false;
            }

            if (modelTagCore.TagClass == TagBoss.Instance.GenericTagClass)
            {
                return false;
            }

            if (modelTagCore == TagBoss.Instance.CategoryTagClass)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the menu shown when nothing specific is targeted. Paste is offered only when
        /// CanPaste allows it, so the menu matches what Paste can actually do.
        /// </summary>
        protected override void AddStaticTasks(ContextMenuStrip menu)
        {
            menu.Items.Add("New Symbol...", Resources.NewDocumentHS, this.AddSymbol);
            menu.Items.Add("Import Symbol...", Resources.import16, this.ImportSymbol);
            if (CanPaste())
                menu.Items.Add("Paste", Resources.PasteHS, this.Paste);
            menu.Items.Add("Symbol Library Settings...", Resources.OptionsHS, this.SymbolOptions);
        }

        protected override void AddSingleFolderTasks(ContextMenuStrip menu)
        {
            // A folder gets Open plus the shared edit operations, but editTags is false, so tag
            // editing is never offered for folders.
            menu.Items.Add("Open", CoreDialogs.Resources.openHS, this.OpenFolder);
            TryAddEditOperations(menu, false);
        }

        protected override void AddSingleObjectTasks(ContextMenuStrip menu)
        {
            // Both flags require every selected result to pass, and both are false for an empty
            // selection.
            bool editable = IsEditable();
            bool deletable = IsDeletable();

            // Cut is only offered while browsing a plain category, that is, with no tag filter or
            // search active, because the cut is later undone by removing a tag from the source
            // location.
            if (deletable && InCategory())
            {
                menu.Items.Add("Cut", Resources.CutHS, this.Cut);
            }

            menu.Items.Add("Copy", Resources.CopyHS, this.Copy);

            if (editable)
            {
                menu.Items.Add("Edit", Resources.EditTableHS, this.EditSymbol);
            }

            if (deletable)
            {
                menu.Items.Add("Delete", Resources.DeleteHS, this.Delete);
            }

            // Assumes at least one current item; this menu is only built for a single object.
            if (HasMultipleLabels(CurrentItems[0]))
            {
                menu.Items.Add("Next Label", CoreDialogs.Resources.RightArrow2HS, this.NextLabel);
            }

            if (editable)
            {
                menu.Items.Add("Edit Tags...", Resources.EditInformationHS, this.EditTags);
            }

            // IsExternallyEditable is true for a single Symbol result, which opens the image
            // editor path in OpenSymbolInPaint.
            if (IsExternallyEditable()) {
                menu.Items.Add("Edit in Symbol Editor", Resources.SaveFormDesignHS, this.OpenSymbolInPaint);
            }
        }

        /// <summary>
        /// Opens EditTagsForm on the tags shared by all selected items, then applies the result as
        /// a difference to each item's sense. Tags that were shared before and are missing
        /// afterward are removed; returned tags that a sense lacks are added. Every changed sense
        /// is marked outdated.
        /// </summary>
        protected void EditTags(object sender, EventArgs e)
        {
            if (this.CurrentItems == null || this.CurrentItems.Length == 0)
            {
                return;
            }

            // Tags are edited only in symbol search mode. In other modes the command
            // does nothing.
            if (_searchResultList.ListView.SearchHelper.LocalSearchType == SearchType.Symbol)
            {
                // Only the tag cores common to the whole selection are shown and compared. A tag
                // held by one item alone is therefore never removed by this command.
                List<TagCore> tagCoreList = this.GetCommonTagCoreList(this.CurrentItems);
                EditTagsForm form = new EditTagsForm(tagCoreList);

                if (this.CurrentItems.Length > 1)
                {
                    form.Text = "Edit Shared Tags";
                }

                // The list refresh after the dialog runs even on Cancel, because it sits outside
                // this block.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    List<object> objList = form.ObjectList;
                    List<TagCore> genericTags = new List<TagCore>();
                    foreach (object o in objList)
                    {
                        // The form returns existing TagCore objects alongside plain strings typed
                        // by the user. Each string becomes a new tag under Generic:Custom; for
                        // example, "Pets" gives the name "Generic:Custom\Pets".
                        TagCore tagCore = o as TagCore;
                        if (tagCore == null)
                        {
                            string name = string.Format("Generic:Custom\\{0}", o as string);
                            tagCore = TagBoss.Instance.CreateTagCore(name);
                        }
                        genericTags.Add(tagCore);
                    }

                    foreach (SearchResult result in CurrentItems)
                    {
                        // A result can lack a sense; the symbol's default sense is then used, and
                        // a result with neither is skipped.
                        Sense sense = result.ResultSense;
                        if (sense == null && result.ResultSymbol != null)
                        {
                            sense = result.ResultSymbol.DefaultSense;
                        }

                        if (sense != null)
                        {
                            // Removals are collected first and applied after the loop, so the
                            // sense is not changed while its tags are being examined.
                            List<TagCore> removeResultList = new List<TagCore>();
                            foreach (TagCore removeTagCore in tagCoreList)
                            {
                                if (!genericTags.Contains(removeTagCore))
                                {
                                    // On a sense that is not editable, tags whose Tag object is a
                                    // RelationTag are kept; every other tag dropped in the dialog
                                    // is removed.
                                    if (sense.IsEditable || !(sense.GetTagFromTagCore(removeTagCore) is RelationTag))
                                    {
                                        removeResultList.Add(removeTagCore);
                                    }
                                }
                            }

                            foreach (TagCore tagCore in removeResultList)
                            {
                                sense.RemoveTagCore(tagCore);
                                // Both sides of the link are cleared: the sense drops the tag
                                // core, and the tag core drops its back-reference to the sense.
                                tagCore.RemoveReference(sense, tagCore);
                                sense.IsOutdated = true;
                            }

                            // add genericTags
                            foreach (TagCore tagCore in genericTags)
                            {
                                // HasTagCore stops a tag that the sense already holds from being
                                // added a second time.
                                if (!sense.HasTagCore(tagCore))
                                {
                                    sense.AddTag(tagCore);
                                    tagCore.AddReference(sense, tagCore, false);
                                    sense.IsOutdated = true;
                                }
                            }
                        }
                    }
                }

                // Re-runs the selection handler with null arguments so that row colors reflect the
                // new tags.
                _searchResultList_ItemSelectionChanged(null, null); // line colors may have changed.
            }
        }

        protected override void AddSingleTagTasks(ContextMenuStrip menu)
        {
            // A Tag result only offers Open, so tags selected alone get no cut, copy, delete or
            // edit entries.
            menu.Items.Add("Open", CoreDialogs.Resources.openHS, this.OpenFolder);
        }

        /// <summary>
        /// Shared by the folder and multiple-selection menus. Unlike AddSingleObjectTasks, Copy
        /// appears here only when every item is editable. editTags selects whether a tag-editing
        /// entry is added; its caption becomes "Edit Shared Tags..." when more than one item is
        /// selected, matching the caption that EditTags sets on its form.
        /// </summary>
        private void TryAddEditOperations(ContextMenuStrip menu, bool editTags)
        {
            bool editable = IsEditable();
            bool deletable = IsDeletable();

            if (deletable && InCategory())
            {
                menu.Items.Add("Cut", Resources.CutHS, this.Cut);
            }

            if (editable)
            {
                menu.Items.Add("Copy", Resources.CopyHS, this.Copy);
            }

            if (deletable)
            {
                menu.Items.Add("Delete", Resources.DeleteHS, this.Delete);
            }

            if (editable && editTags)
            {
                if (this.CurrentItems != null && this.CurrentItems.Length > 1)
                {
                    menu.Items.Add("Edit Shared Tags...", Resources.EditInformationHS, this.EditTags);
                }
                else
                {
                    menu.Items.Add("Edit Tags...", Resources.EditInformationHS, this.EditTags);
                }
            }
        }

        protected override void AddMultipleObjectAndFolderTasks(ContextMenuStrip menu)
        {
            TryAddEditOperations(menu, false);
        }

        protected override void AddMultipleObjectTasks(ContextMenuStrip menu)
        {
            TryAddEditOperations(menu, true);
        }

        protected override void AddMultipleFolderTasks(ContextMenuStrip menu)
        {
            TryAddEditOperations(menu, false);
        }

        protected override void AddNavigationTasks(ContextMenuStrip menu)
        {
            // Assumes CurrentItems holds at least one entry; folder links come from the first item
            // only, while tag links come from the whole selection.
            this.AddFoldersToMenu(this.CurrentItems[0]);
            this.AddTagsToMenu(this.CurrentItems);
        }

        public override bool LoadViewSetting(out View view)
        {
            // Load and save use the same key, "SymbolBrowserView", so the chosen list view style
            // is restored from what was last saved.
            return base.LoadViewSetting("SymbolBrowserView", out view);
        }

        protected override void SaveViewSetting(View view)
        {
            base.SaveViewSetting("SymbolBrowserView", view);
        }

        /// <summary>
        /// True only when the browser is neither showing a tag location nor a search location.
        /// </summary>
        private bool InCategory()
        {
            if (this.GetCurrentLocation(SearchEntryType.Tag) == null && this.GetCurrentLocation(SearchEntryType.Search) == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Symbol results follow the symbol's IsEditable flag, Vocabulary results follow their
        /// Parteme's, and Tag results follow the TagCore's. Folders, missing objects and any other
        /// type give false.
        /// </summary>
        private bool IsDeletable(SearchResult result)
        {
            if (result.ResultType == SearchResultType.Symbol)
            {
                if (result.ResultSymbol != null) return result.ResultSymbol.IsEditable;
            }
            else if (result.ResultType == SearchResultType.Vocabulary)
            {
                if (result.ResultParteme != null) return result.ResultParteme.IsEditable;
            }
            else if (result.ResultType == SearchResultType.Tag && result.ResultObject is TagCore) return (result.ResultObject as TagCore).IsEditable;
            return false;
        }

        /// <summary>
        /// Differs from IsDeletable in one case: a Symbol result is always editable, even when the
        /// symbol itself is not. EditSymbol copes with that by editing a separate sense instead of
        /// the original.
        /// </summary>
        private bool IsEditable(SearchResult result)
        {
            if (result.ResultType == SearchResultType.Symbol)
            {
                return true;
            }
            else if (result.ResultType == SearchResultType.Vocabulary)
            {
                if (result.ResultParteme != null) return result.ResultParteme.IsEditable;
            }
            else if (result.ResultType == SearchResultType.Tag && result.ResultObject is TagCore) return (result.ResultObject as TagCore).IsEditable;

            return false;
        }

        /// <summary>
        /// All-or-nothing: a single result that cannot be deleted disables Delete and Cut for the
        /// whole selection.
        /// </summary>
        private bool IsDeletable()
        {
            if (this.CurrentItems == null || this.CurrentItems.Length == 0) return false;

            foreach (SearchResult result in this.CurrentItems)
            {
                if (!IsDeletable(result)) return false;
            }

            return true;
        }

        private bool IsEditable()
        {
            if (this.CurrentItems == null || this.CurrentItems.Length == 0) return false;

            foreach (SearchResult result in this.CurrentItems)
            {
                if (!IsEditable(result)) return false;
            }

            return true;
        }

        /// <summary>
        /// Decided by the first result that is a Symbol or a Tag: a Symbol gives true, a Tag gives
        /// false. Results of any other type are skipped; if every result is skipped, the answer is
        /// true.
        /// </summary>
        private bool IsExternallyEditable()
        {
            if (this.CurrentItems == null || this.CurrentItems.Length == 0) return false;
            foreach (var result in this.CurrentItems) {
                // folders cannot be edited externally.
                if (result.ResultType == SearchResultType.Symbol) return true;
                if (result.ResultType == SearchResultType.Tag) return false;
            }
            return true;
        }

        private bool HasMultipleLabels(SearchResult result)
        {
            // Without a Line1Language there is no language to count labels in, so "Next Label" is
            // not offered.
            if (CultureBoss.Line1Language == null) return false;
            Symbol resultSymbol = result.ResultSymbol;
            // The label count is taken for the result's own sense, in the Line1Language ISO name.
            return resultSymbol != null && resultSymbol.HasMultipleLabels(result.ResultSense, CultureBoss.Line1Language.ISOName, true);
        }

        protected void OnDragEnter(object sender, DragEventArgs e)
        {
            // Dragging is accepted as a copy only when the data holds an image; anything else
            // shows the no-drop cursor. OnDragOver repeats the same check while the pointer moves.
            DataObjectHelper helper = new DataObjectHelper(e.Data);
            if (helper.HasImage())
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        protected void OnDragOver(object sender, DragEventArgs e)
        {
            DataObjectHelper helper = new DataObjectHelper(e.Data);
            if (helper.HasImage())
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Menu entry point: no path and no image, with the editor dialog shown so the user fills
        /// in everything.
        /// </summary>
        public void AddSymbol(object sender, EventArgs e)
        {
            AddSymbol(null, null, null, true);
        }

        /// <summary>
        /// Creates a symbol either from an image file path or from an in-memory image with one
        /// label. When useSymbolEditor is false the dialog is never shown; SetInfoFromControls
        /// copies the values it was built with into the lists that AddSymbol reads. The first seed
        /// tag core, which is the selected category when there is one, is kept to decide afterward
        /// where the new symbol is shown.
        /// </summary>
        public void AddSymbol(string imagePath, Image image, string label, bool useSymbolEditor)
        {
            List<TagCore> tagCoreList = GetSeedTagCoreList(true);

            TagCore seedTagCore = null;
            if (tagCoreList.Count > 0)
            {
                seedTagCore = tagCoreList[0];
            }

            SymbolDataEditor dlg = null;
            if (image != null)
            {
                // An in-memory image has no file name to supply a label, so the caller's label
                // becomes the only entry.
                List<string> labelList = new List<string>(1);
                labelList.Add(label);

                dlg = new SymbolDataEditor(image, tagCoreList, labelList);
            }
            else
            {
                dlg = new SymbolDataEditor(imagePath, tagCoreList);
            }

            if (useSymbolEditor)
            {
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Symbol symbol = LWDataManager.LanguageManager.AddSymbol(dlg.SymbolManager, dlg.LabelList, dlg.GenericTagCoreList, dlg.CategoryTagCoreList, dlg.RawImageList, dlg.POS);
                    FinishAddingSymbol(dlg, symbol, seedTagCore);
                }
            }
            else
            {
                dlg.SetInfoFromControls();
                Symbol symbol = LWDataManager.LanguageManager.AddSymbol(dlg.SymbolManager, dlg.LabelList, dlg.GenericTagCoreList, dlg.CategoryTagCoreList, dlg.RawImageList, dlg.POS);
                FinishAddingSymbol(dlg, symbol, seedTagCore);
            }
        }

        /// <summary>
        /// If the seed tag core ended up among the new symbol's category or generic tags, the
        /// symbol belongs to the list being viewed, so it is added to that list directly and
        /// selected. Otherwise the browser opens the first category chosen in the dialog and
        /// selects the symbol there. That path needs CategoryTagCoreList to hold at least one
        /// entry.
        /// </summary>
        private void FinishAddingSymbol(SymbolDataEditor dlg, Symbol symbol, TagCore seedTagCore)
        {
            bool want_category = false;
            if (seedTagCore != null)
            {
                if (dlg.CategoryTagCoreList.Count > 0 && dlg.CategoryTagCoreList.IndexOf(seedTagCore) >= 0)
                {
                    want_category = true;
                }
                else if (dlg.GenericTagCoreList.Count > 0 && dlg.GenericTagCoreList.IndexOf(seedTagCore) >= 0)
                {
                    want_category = true;
                }
            }

            if (want_category)
            {
                SearchResult result = new SearchResult(symbol, SearchResultType.Symbol);
                result.ResultSense = symbol.DefaultSense;
                // The first label becomes the display text of the new row.
                result.BestString = dlg.LabelList[0];
                this.AddItem(result, true, true);
                this.TrySelectItem(symbol, true);
            }
            else
            {
                this.OpenFolder(dlg.CategoryTagCoreList[0]);
                this.TrySelectItem(symbol, true);
            }
        }

        /// <summary>
        /// A dropped file is imported by path. Raw image data becomes a symbol labelled with the
        /// file name without its extension, or "New Symbol" when none is known. The editor dialog
        /// is never shown for drops.
        /// </summary>
        protected void OnDragDrop(object sender, DragEventArgs e)
        {
            bool useSymbolEditor = false;

            DataObjectHelper helper = new DataObjectHelper(e.Data);
            String pathname = helper.GetImageFilename();

            if (!string.IsNullOrEmpty(pathname))
            {
                AddSymbol(pathname, null, null, useSymbolEditor);
            }
            else
            {
                Image image = helper.GetImage();
                if (image != null)
                {
                    // Create a new symbol.

                    pathname = helper.GetImageFilename();
                    if (pathname == null || pathname.Length == 0)
                    {
                        pathname = "New Symbol";
                    }
                    else
                    {
                        // For example, "C:\pics\dog.png" yields the label "dog".
                        pathname = Path.GetFileNameWithoutExtension(pathname);
                    }

                    AddSymbol(null, image, pathname, useSymbolEditor);
                }
            }
        }

        /// <summary>
        /// Imports one image file chosen by the user. The filter is limited to image types, and the
        /// symbol is added without showing the editor dialog.
        /// </summary>
        public void ImportSymbol(object sender, EventArgs e)
        {
            bool use_symbol_editor = false;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.RestoreDirectory = true;
            dlg.Filter = FileExtensionManager.GetWinFileDlgFilter(FileType.Image);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                AddSymbol(dlg.FileName, null, null, use_symbol_editor);
            }
        }

        /// <summary>
        /// Collects the tag cores a new symbol should start with, based on the current selection. A
        /// selected Folder supplies a generic tag and a selected Tag supplies a category; otherwise
        /// the current location's tag core is used, sorted by whether its class is the category
        /// class. Category comes before generic in the list, so callers that take element 0 get the
        /// category when there is one.
        /// </summary>
        protected List<TagCore> GetSeedTagCoreList(bool forImport)
        {
            bool useCategory = true;
            bool useGeneric = true;

            List<TagCore> seedTagCoreList = new List<TagCore>();
            TagCore category = null;
            TagCore generic = null;
            if (this.CurrentItems != null && this.CurrentItems.Length == 1)
            {
                if (this.CurrentItems[0].ResultType == SearchResultType.Folder)
                {
                    generic = this.CurrentItems[0].ResultObject as TagCore;
                }
                else if (this.CurrentItems[0].ResultType == SearchResultType.Tag)
                {
                    category = this.CurrentItems[0].ResultObject as TagCore;
                }
                else
                {
                    TagCore tagCore = this.GetCurrentTagCore();
                    if (tagCore != null)
                    {
                        if (tagCore.TagClass == TagBoss.Instance.CategoryTagClass)
                        {
                            category = tagCore;
                        }
                        else
                        {
                            generic = tagCore;
                        }
                    }
                }
            }
            else
            {
                TagCore tagCore = this.GetCurrentTagCore();
                if (tagCore != null)
                {
                    if (tagCore.TagClass == TagBoss.Instance.CategoryTagClass)
                    {
                        category = tagCore;
                    }
                    else
                    {
                        generic = tagCore;
                    }
                }
            }

            // Because useCategory and useGeneric are both true, each found tag is added and its
            // variable is then cleared. With forImport set, both defaults are therefore always
            // considered as well. Example: browsing category X gives [X], then "Cat:Imported
            // Symbols" and "Generic:Custom" are appended if they exist and are not already
            // present.
            if (category != null)
            {
                seedTagCoreList.Add(category);
                if (useCategory)
                {
                    category = null;
                }
            }

            if (generic != null)
            {
                seedTagCoreList.Add(generic);
                if (useGeneric)
                {
                    generic = null;
                }
            }

            if (!forImport)
            {
                return seedTagCoreList;
            }

            // If like importing, use passed tag cores, if the tag core is
            // null, use the generic default tag cores.
            if (category == null)
            {
                // GetTagCore may return null when the named tag does not exist; that default is
                // then simply left out.
                category = TagBoss.Instance.GetTagCore("Cat:Imported Symbols");
                if (category != null && !seedTagCoreList.Contains(category))
                {
                    seedTagCoreList.Add(category);
                }
            }

            if (generic == null)
            {
                generic = TagBoss.Instance.GetTagCore("Generic:Custom");
                if (generic != null && !seedTagCoreList.Contains(generic))
                {
                    seedTagCoreList.Add(generic);
                }
            }

            return seedTagCoreList;
        }

        /// <summary>
        /// Reloads the browser only after the settings dialog is confirmed, because the settings
        /// may change which symbols are listed.
        /// </summary>
        public void SymbolOptions(object sender, EventArgs e)
        {
            SymbolLibrarySettings dlg = new SymbolLibrarySettings();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Edits the single selected symbol. A symbol and sense that are both editable, with the
        /// sense owned by this symbol alone, are edited in place. Anything else is cloned: changes
        /// go onto an editable sense of the symbol, which is created when none exists, so read-only
        /// library data is left alone.
        /// </summary>
        public void EditSymbol(object sender, EventArgs e)
        {
            // Hard-coded on purpose.
            bool alwaysEditMaster = true;

            if (this.CurrentItems == null || this.CurrentItems.Length != 1)
            {
                return;
            }

            Symbol symbol = this.CurrentItems[0].ResultSymbol;
            if (symbol == null)
            {
                return;
            }

            Sense sense = this.CurrentItems[0].ResultSense;

            bool editSense = false;
            bool clone = false;
            if (alwaysEditMaster)
            {
                // Requiring SymbolCount == 1 keeps an in-place edit from changing the labels of
                // other symbols that share this sense.
                if (symbol.IsEditable && sense != null && sense.IsEditable && sense.SymbolCount == 1)
                {
                    editSense = true;
                }
                else
                {
                    clone = true;
                    // In the clone case the dialog is opened without a sense; the target sense is
                    // picked only after the user confirms.
                    sense = null;
                }
            }
            else
            {
                if (sense == null)
                {
                    return;
                }

                if (sense.IsEditable)
                {
                    editSense = true;
                }
            }

            // The third argument is true exactly when the symbol itself is not editable.
            SymbolDataEditor dlg = new SymbolDataEditor(symbol, sense, !symbol.IsEditable);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                bool imageRemoved = false;
                bool posChanged = false;

                if (editSense)
                {
                    // Captured before any change, to compare its part of speech with the one
                    // chosen in the dialog.
                    Lexeme oldLexeme = sense.DefaultLexeme;

                    SymbolDataRecord symbolRecord = LWDataManager.LanguageManager.GetSymbolRecord(symbol);
                    if (symbolRecord == null)
                    {
                        // Without a record the edit is dropped, including the label and tag
                        // changes below.
                        return;
                    }

                    if (symbol.IsEditable)
                    {
                        symbolRecord.SymbolFolder.IsOutdated = true;
                    }

                    if (dlg.RemovedImageIndexList.Count > 0 || dlg.AddedImagePathList.Count > 0)
                    {
                        // sort the IndexList
                        dlg.RemovedImageIndexList.Sort();
                        // Sorted descending, so each removal by index leaves the lower indexes
                        // still valid. Example: [2, 0, 1] becomes [2, 1, 0].
                        dlg.RemovedImageIndexList.Reverse();

                        foreach (int imageIndex in dlg.RemovedImageIndexList)
                        {
                            symbolRecord.RemoveAltStream(imageIndex);
                        }

                        foreach (string imagePath in dlg.AddedImagePathList)
                        {
                            symbolRecord.SaveImage(imagePath, -1);
                        }

                        // After the reverse, the last entry is the smallest index; 0 there means
                        // image 0 was among those removed, and the whole browser is refreshed
                        // further down.
                        if (dlg.RemovedImageIndexList.Count > 0 && dlg.RemovedImageIndexList[dlg.RemovedImageIndexList.Count - 1] == 0)
                        {
                            imageRemoved = true;
                        }
                    }

                    // When the part of speech changes, every lexeme of the sense is removed.
                    // posChanged then forces UpdateLabels below to re-add each label as a new
                    // lexeme with the new part of speech.
                    if (oldLexeme != null && oldLexeme.ParentParteme.POS != dlg.POS)
                    {
                        posChanged = true;

                        // The lexemes are copied into a separate list first, so the loop does not
                        // enumerate sense.Lexemes while lexemes are being removed.
                        List<Lexeme> oldLexemes = new List<Lexeme>(sense.Lexemes);
                        foreach (Lexeme removeLexeme in oldLexemes)
                        {
                            LWDataManager.LanguageManager.CurrentLemmaBoss.RemoveLexeme(removeLexeme, true);
                        }
                    }
                }
                else if (clone)
                {
                    // Picks the first editable sense of the symbol; with none, a simple sense is
                    // created from the symbol's safety label and added to it.
                    sense = null;
                    if (symbol.SenseCount > 0)
                    {
                        foreach (Sense sense2 in symbol.Senses)
                        {
                            if (sense2.IsEditable)
                            {
                                sense = sense2;
                                break;
                            }
                        }
                    }

                    if (sense == null)
                    {
                        sense = LWDataManager.LanguageManager.AddSimpleSense(symbol.SafetyLabel);
                        symbol.AddSense(sense, true);
                    }
                }
                else if (sense == null)
                {
                    return;
                }

                // For a clone, all of the symbol's senses are passed, so a label or tag already
                // present on any sense is not added again to the editable one.
                if (dlg.ChangedLabels || posChanged)
                {
                    PartOfSpeech pos = dlg.POS;

                    // If the part of speech is unknown, use the current part
                    // of speech of the clone symbol.
                    if (pos == PartOfSpeech.Unknown)
                    {
                        // An Unknown part of speech from the dialog falls back to the part of
                        // speech of the symbol's default lexeme, when one exists.
                        if (clone && symbol.DefaultSense != null && symbol.DefaultSense.DefaultLexeme != null)
                        {
                            pos = symbol.DefaultSense.DefaultLexeme.ParentParteme.POS;
                        }
                    }

                    // Languages with senses keep labels as lexemes on a sense; other languages
                    // keep them directly on the symbol.
                    if (CultureBoss.Line1Language.HasSenses)
                    {
                        if (clone)
                        {
                            UpdateLabels(sense, symbol.Senses, dlg.LabelList, pos);
                        }
                        else
                        {
                            UpdateLabels(sense, null, dlg.LabelList, pos);
                        }
                    }
                    else
                    {
                        UpdateLabels(symbol, dlg.LabelList, pos);
                    }
                }

                if (clone)
                {
                    UpdateTagCores(sense, symbol.Senses, TagBoss.Instance.CategoryTagClass, dlg.CategoryTagCoreList);
                }
                else
                {
                    UpdateTagCores(sense, null, TagBoss.Instance.CategoryTagClass, dlg.CategoryTagCoreList);
                }

                if (clone)
                {
                    UpdateTagCores(sense, symbol.Senses, TagBoss.Instance.GenericTagClass, dlg.GenericTagCoreList);
                }
                else
                {
                    UpdateTagCores(sense, null, TagBoss.Instance.GenericTagClass, dlg.GenericTagCoreList);
                }

                // A clone sense that ends up with no lexemes and no tags carries nothing, so it is
                // detached from the symbol and from the global sense store.
                if (clone && sense != null && sense.IsEditable && sense.LexemeCount == 0 && sense.TagCount == 0)
                {
                    // Remove the sense if it contains no lexemes.
                    symbol.RemoveSense(sense, false);
                    LWDataManager.LanguageManager.GlobalSenseBoss.RemoveSense(sense);
                }

                if (imageRemoved)
                {
                    // Ugly but necessary to update the image.
                    this.Refresh();
                }
                else
                {
                    // The row text is updated only when its current text matches none of the new
                    // labels, compared without regard to case; it then shows the first new label.
                    if (dlg.ChangedLabels)
                    {
                        bool isPresent = false;
                        foreach (string label in dlg.LabelList)
                        {
                            if (String.Compare(label, this.CurrentItems[0].BestString, true) == 0)
                            {
                                isPresent = true;
                                break;
                            }
                        }

                        if (!isPresent && dlg.LabelList.Count > 0)
                        {
                            CurrentItems[0].BestString = dlg.LabelList[0];
                            // Assumes the list view still has the edited row selected as its first
                            // selected item.
                            _searchResultList.ListView.SelectedItems[0].Text = dlg.LabelList[0];
                        }
                    }

                    _searchResultList_ItemSelectionChanged(null, null); // line colors may have changed.
                }
            }
        }

        private bool UpdateLabels(Symbol symbol, List<string> newLabelList, PartOfSpeech pos)
        {
            string label = string.Join("@@@", newLabelList.ToArray());
            symbol.SetLabels(label, CultureBoss.Line1Language.ISOName);

            Tag tag = symbol.GetTagFromTagCore(CultureBoss.Line1Language.CompositeTagName);
            if (tag != null)
            {
                tag.IsOutdated = true;
            }

            if (CultureBoss.Line1Language == CultureBoss.SearchLanguage)
            {
                symbol.SetSearchLabels(CultureBoss.SearchLanguage.ISOName, false);
            }

            symbol.IsOutdated = true;
            return true;
        }

        /// <summary>
        /// Turns the sense's lexemes into the new label list. Lexemes whose lemma is not in the
        /// list are removed; each label not found as a lemma on any sense in allSenses is added to
        /// this sense as a new editable lexeme. Example: lexemes ["dog"] with labels ["dog",
        /// "hound"] adds "hound" and removes nothing. Returns whether anything changed.
        /// </summary>
        private bool UpdateLabels(Sense sense, Sense[] allSenses, List<string> newLabelList, PartOfSpeech pos)
        {
            bool changed = false;
            bool currentLabelMatches;

            // remove old lexemes
            if (sense.LexemeCount > 0)
            {
                List<Lexeme> removeList = new List<Lexeme>();
                foreach (Lexeme e1 in sense.Lexemes)
                {
                    // List.Contains uses case-sensitive string equality, so a lemma that differs
                    // only in case is removed and then re-added.
                    if (!newLabelList.Contains(e1.Lemma))
                    {
                        removeList.Add(e1);
                    }
                }

                foreach (Lexeme e1 in removeList)
                {
                    changed = true;
                    LWDataManager.LanguageManager.CurrentLemmaBoss.RemoveLexeme(e1, true);
                }
            }

            if (allSenses == null)
            {
                allSenses = new Sense[] { sense };
            }

            foreach (string label in newLabelList)
            {
                bool found = false;

                foreach (Sense tempSense in allSenses)
                {
                    if (tempSense.LexemeCount > 0)
                    {
                        foreach (Lexeme existLexeme in tempSense.Lexemes)
                        {
                            if (string.CompareOrdinal(existLexeme.Lemma, label) == 0)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }

                if (!found)
                {
                    changed = true;
                    Lexeme newLexeme = LWDataManager.LanguageManager.CurrentLemmaBoss.AddLexeme(label, pos);
                    newLexeme.IsEditable = true;
                    newLexeme.IsOutdated = true;

                    // A lexeme that is alone in its Parteme means the Parteme was just created, so
                    // it is marked editable and outdated and given the default user frequency.
                    if (newLexeme.ParentParteme.LexemeCount == 1)
                    {
                        newLexeme.ParentParteme.IsEditable = true;
                        newLexeme.ParentParteme.IsOutdated = true;
                        newLexeme.ParentParteme.Frequency = LemmaBoss.DefaultUserFrequency;
                    }

                    newLexeme.Frequency = LemmaBoss.DefaultUserFrequency;
                    sense.AddLexeme(newLexeme, true);
                }
            }

            // With nothing changed the sense is left untouched, so the safety label below is not
            // recomputed.
            if (!changed)
            {
                return false;
            }
            sense.IsOutdated = true;

            // The safety label is kept while it still equals one of the sense's lemmas, compared
            // ordinally; otherwise it becomes the default lexeme's lemma, or the first new label
            // when the sense has no lexemes.
            currentLabelMatches = false;
            if (sense.LexemeCount > 0)
            {
                foreach (Lexeme lexeme in sense.Lexemes)
                {
                    if (string.CompareOrdinal(lexeme.Lemma, sense.SafetyLabel) == 0)
                    {
                        currentLabelMatches = true;
                        break;
                    }
                }
            }

            if (!currentLabelMatches)
            {
                string oldLabel = null;
                if (sense.LexemeCount > 0)
                {
                    oldLabel = sense.DefaultLexeme.Lemma;
                }
                else if (newLabelList.Count > 0)
                {
                    oldLabel = newLabelList[0];
                }

                // If the sense has only one symbol and the current safety
                // label matches the current default symbol safety label,
                // then change the current default symbol safety label too.
                if (sense.SymbolCount == 1 && sense.DefaultSymbol.IsEditable && string.CompareOrdinal(sense.DefaultSymbol.SafetyLabel, sense.SafetyLabel) == 0)
                {
                    sense.DefaultSymbol.SafetyLabel = oldLabel;
                }

                sense.SafetyLabel = oldLabel;
            }

            return changed;
        }

        /// <summary>
        /// Brings the token's tags of one tag class in line with newTagCoreList. Tags of that class
        /// missing from the list are removed together with their back-references; list entries not
        /// found on any token in allTokens are added to this token. Tags of other classes are never
        /// touched. The token is marked outdated only when something changed.
        /// </summary>
        private bool UpdateTagCores(Token token, Token[] allTokens, TagClass tagClass, List<TagCore> newTagCoreList)
        {
            bool changed = false;

            // remove old tagCores
            List<Tag> oldTagList = token.GetTagListFromTagClass(tagClass);
            List<Tag> removeTagList = new List<Tag>();
            foreach (Tag tag1 in oldTagList)
            {
                if (!newTagCoreList.Contains(tag1.TagCore))
                {
                    removeTagList.Add(tag1);
                }
            }

            foreach (Tag removeTag in removeTagList)
            {
                token.RemoveExactTag(removeTag);
                removeTag.TagCore.RemoveReference(token, removeTag);
                changed = true;
            }

            // Add new tagcores if not present
            if (allTokens == null)
            {
                allTokens = new Token[] { token };
            }

            foreach (TagCore newTagCore in newTagCoreList)
            {
                bool found = false;

                foreach (Token tempToken in allTokens)
                {
                    if (tempToken.HasTagCore(newTagCore))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    token.AddTag(newTagCore);
                    newTagCore.AddReference(token, newTagCore, true);
                    changed = true;
                }
            }

            if (changed)
            {
                token.IsOutdated = true;
            }

            return changed;
        }

        protected override void DeleteItem(object obj)
        {
        }

        /// <summary>
        /// Sends the single selected symbol to the application's image editor. A null return means
        /// the edit was not completed and nothing else happens. After a completed edit the symbol
        /// is reselected where it now belongs.
        /// </summary>
        public void OpenSymbolInPaint(object sender, EventArgs e)
        {
            if (this.CurrentItems == null || this.CurrentItems.Length == 0 || this.CurrentItems.Length > 1 || this.AppManager == null) return;
            // Attempt to edit the Symbol. If its completed, un-highlight the selected Symbol and
            // select the sucessfully edited image.
            SymbolReference symbolReference = this.AppManager.AppUI.EditSymbolImage(new SymbolReference(this.CurrentItems[0].ResultSymbol), false);

            if (symbolReference != null)
            {
                // first try the seed tag core. Take the first.
                List<TagCore> seedTagCoreList = GetSeedTagCoreList(true);

                TagCore seedTagCore = null;
                if (seedTagCoreList.Count > 0)
                {
                    seedTagCore = seedTagCoreList[0];
                }

                Symbol symbol = symbolReference.GetSymbol();
                // Only the first sense is checked, so the symbol is expected to have at least one.
                Sense sense = symbol.GetSense(0);

                bool found = false;

                // Try to find the current seed tag core in sense
                if (seedTagCore != null && sense.GetTagListFromExactTag(seedTagCore).Count > 0)
                {
                    found = true;
                }

                if (found)
                {
                    // If found, just refresh us.
                    this.Refresh();
                    _searchResultList_ItemSelectionChanged(null, null);
                    this.TrySelectItem(symbol, true);
                }
                else
                {
                    // Otherwise, since the symbol may be in the editable library if it was in the currently viewed context,
                    // lets check what categories it has and navigate to the first result.
                    // I say may because if it was opened outside of the editable library and modified, it will have edit tags

                    List<Tag> tagList = sense.GetTagListFromTagType(TagTypeEnum.Category);
                    // Opens the first category tag whose core is marked as a category. If none
                    // qualifies, the view is left unchanged.
                    foreach (Tag tag in tagList)
                    {
                        if (tag.TagCore.IsCategory)
                        {
                            // navigate then escape
                            this.OpenFolder(tag.TagCore);
                            this.Refresh();
                            _searchResultList_ItemSelectionChanged(null, null);
                            this.TrySelectItem(symbol, true);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the target from the selection: with no selection or a single non-Tag result it
        /// is the current location's tag core, and with a single Tag result it is that tag. Several
        /// selected results, or an empty selection array, cancel the paste. The copy list is
        /// cleared afterward, so each cut or copy can be pasted only once.
        /// </summary>
        protected override void Paste(object sender, EventArgs e)
        {
            if (_copyList == null || _copyList.Count == 0)
            {
                return;
            }

            TagCore modelTagCore;
            if (this.CurrentItems == null)
            {
                modelTagCore = this.GetCurrentTagCore();
            }
            else if (this.CurrentItems.Length == 1)
            {
                if (this.CurrentItems[0].ResultType != SearchResultType.Tag)
                {
                    modelTagCore = this.GetCurrentTagCore();
                }
                else
                {
                    modelTagCore = this.CurrentItems[0].ResultObject as TagCore;
                }
            }
            else
            {
                return;
            }

            if (_copy)
            {
                PasteFromCopy(modelTagCore);
            }
            else
            {
                PasteFromCut(modelTagCore);
            }

            _copyList = null;
            this.Refresh();
        }

        /// <summary>
        /// Copying adds the target tag to each copied sense while keeping its existing tags; a
        /// copied Tag is duplicated under the target together with its children and references. A
        /// null target does nothing.
        /// </summary>
        protected void PasteFromCopy(TagCore targetTagCore)
        {
            if (targetTagCore == null)
            {
                return;
            }
            foreach (SearchResult result in _copyList)
            {
                if (result.ResultType == SearchResultType.Tag)
                {
                    TagCore tagCore = result.ResultObject as TagCore;
                    if (tagCore != null)
                    {
                        PasteTagCore(tagCore, targetTagCore, true);
                    }
                }
                else
                {
                    Sense resultSense = result.ResultSense;
                    // A sense that already has the target tag is skipped, which also skips the
                    // outdated marking below.
                    if (resultSense != null && !resultSense.HasTagCore(targetTagCore))
                    {
                        resultSense.AddTag(targetTagCore);
                        targetTagCore.AddReference(resultSense, targetTagCore, true);

                        // Only editable senses mark their symbol folder outdated; the symbol falls
                        // back to the sense's default symbol when the result has none.
                        if (resultSense.IsEditable)
                        {
                            Symbol resultSymbol = result.ResultSymbol;
                            if (resultSymbol == null)
                            {
                                resultSymbol = resultSense.DefaultSymbol;
                            }
                            SymbolDataRecord symbolRecord = LWDataManager.LanguageManager.GetSymbolRecord(resultSymbol);

                            if (symbolRecord != null)
                            {
                                symbolRecord.SymbolFolder.IsOutdated = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moving needs both the source tag core recorded at cut time and a target. A cut Tag
        /// leaves its first parent and is attached under the target. A cut sense loses the source
        /// tag and gains the target tag if it lacks it.
        /// </summary>
        protected void PasteFromCut(TagCore targetTagCore)
        {
            if (_copyTagCore == null || targetTagCore == null)
            {
                return;
            }
            foreach (SearchResult result in _copyList)
            {
                if (result.ResultType == SearchResultType.Tag)
                {
                    TagCore tagCore = result.ResultObject as TagCore;
                    if (tagCore != null && tagCore.ParentCount != 0)
                    {
                        // The tag core is detached from both sides: removed from the first
                        // parent's children, and that parent is removed from its own parent list.
                        tagCore.ParentList[0].RemoveTagCore(tagCore);
                        tagCore.ParentList.RemoveAt(0);
                        targetTagCore.AddTagCore(tagCore, null);
                    }
                }
                else
                {
                    Sense resultSense = result.ResultSense;
                    if (resultSense != null)
                    {
                        resultSense.RemoveTagCore(_copyTagCore);
                        _copyTagCore.RemoveReference(resultSense, _copyTagCore);

                        if (!resultSense.HasTagCore(targetTagCore))
                        {
                            resultSense.AddTag(targetTagCore);
                            targetTagCore.AddReference(resultSense, targetTagCore, false);
                        }

                        if (resultSense.IsEditable)
                        {
                            SymbolDataRecord symbolRecord = LWDataManager.LanguageManager.GetSymbolRecord(resultSense.DefaultSymbol);

                            if (symbolRecord != null)
                            {
                                symbolRecord.SymbolFolder.IsOutdated = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a fresh editable tag core under the target with the model's name and, when
        /// copyReferences is set, tags every sense that carries the model. It then repeats the same
        /// steps for each child, building the copy depth-first. With target composite name A and
        /// model full name B it tries "A\B", then "A\B 1", "A\B 2" and so on until the name is
        /// free.
        /// </summary>
        private void PasteTagCore(TagCore modelTagCore, TagCore targetTagCore, bool copyReferences)
        {
            string name = string.Format("{0}\\{1}", targetTagCore.GetCompositeName(), modelTagCore.FullName);
            int i = 1;
            while (TagBoss.Instance.GetTagCore(name) != null)
            {
                name = string.Format("{0}\\{1} {2}", targetTagCore.GetCompositeName(), modelTagCore.FullName, (i++).ToString());
            }

            TagCore tagCore = TagBoss.Instance.CreateTagCore(name);
            tagCore.IsEditable = true;

            if (copyReferences)
            {
                object[] objList = modelTagCore.GetTaggedObjectsOfType(TagReferenceType.Sense);
                if (objList != null && objList.Length > 0)
                {
                    // Every object returned for the Sense reference type is cast to Sense by this
                    // loop.
                    foreach (Sense resultSense in objList)
                    {
                        if (!resultSense.HasTagCore(tagCore))
                        {
                            resultSense.AddTag(tagCore);
                            tagCore.AddReference(resultSense, tagCore, true);

                            if (resultSense.IsEditable)
                            {
                                Symbol resultSymbol = resultSense.DefaultSymbol;
                                if (resultSymbol != null)
                                {
                                    SymbolDataRecord symbolRecord = LWDataManager.LanguageManager.GetSymbolRecord(resultSymbol);

                                    if (symbolRecord != null)
                                    {
                                        symbolRecord.SymbolFolder.IsOutdated = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (modelTagCore.HasChildren)
            {
                foreach (TagCore childTagCore in modelTagCore.ChildList)
                {
                    // Children are created under the new copy, not the original, so the whole
                    // subtree is duplicated under the target.
                    PasteTagCore(childTagCore, tagCore, copyReferences);
                }
            }
        }
    }
}
