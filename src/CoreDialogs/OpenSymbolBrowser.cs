using System;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;
using PelteMex.Atom;
using Charity;
using PelteMex.LWData;
using SearchResult = PelteMex.LWData.SearchResult;
using SearchResultType = PelteMex.LWData.SearchResultType;
using System.Drawing;
using PelteMex.Core;
using ProjectSys;
using System.IO;
using PelteMex.WinControls;
using PelteMex.Interfaces;

namespace PelteMex.CoreDialogs
{
    public class OpenSymbolBrowser : WindowsDialogFormWrapper, ISymbolPickerDialog
    {
        /// <summary>
        /// When null, the From File button stays hidden and no linked image is created. Init falls
        /// back to the seed reference's CacheManager when none is passed.
        /// </summary>
        private MpsMediaCacheManager _cacheMngr;
        private static string _currentImageFolder =
            Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        //application properties
        private SymbolReference _currentSymbolRef;
        private Language _prevLanguage1;
        private Language _prevLanguage2;
        public Symbol CurrentSymbol { get; set; }
        public Sense CurrentSense { get; set; }

        /// <summary>
        /// An explicit reference from a file pick or linked image wins. Otherwise a new reference
        /// is built from CurrentSymbol and CurrentSense on each read, so two reads give separate
        /// objects. With no symbol selected the result is null.
        /// </summary>
        public SymbolReference CurrentSymbolRef
        {
            get
            {
                if (_currentSymbolRef == null)
                {
                    if (CurrentSymbol != null)
                    {
                        return new SymbolReference(CurrentSymbol, CurrentSense, true);
                    }

                    return null;
                }

                return _currentSymbolRef;
            }
        }

        /// <summary>
        /// Only the cache manager and initialSearch reach the browser. The parameterless
        /// constructor builds no controls, so this call is what creates them; until then
        /// _browserCtrl is null.
        /// </summary>
        public void InitializeDialog(MpsMediaCacheManager cacheMngr, string title, string initialSearch, 
                                    bool bTouchToOpen, bool multiSelect, bool showNoneItem)
        {
            Init(cacheMngr, null, null);
            InitSearch(initialSearch);
        }
        
        /// <summary>
        /// Restores the languages saved in Init before the base class raises Closing, so the
        /// application's line settings return however the dialog is closed.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            CultureBoss.Line1Language = _prevLanguage1;
            CultureBoss.Line2Language = _prevLanguage2;
            base.OnClosing(e);
        }
        
        /// <summary>
        /// Leaves the form empty; InitializeDialog must run before the dialog is shown.
        /// </summary>
        public OpenSymbolBrowser()
        {
        }

        /// <summary>
        /// A null symbolRef gives a null seed symbol and sense, so the browser opens at Home.
        /// </summary>
        public OpenSymbolBrowser(MpsMediaCacheManager cacheMngr, SymbolReference symbolRef)
            : this(symbolRef == null ? null : symbolRef.GetSymbol(), symbolRef == null ? null : symbolRef.GetSense(),
            cacheMngr, symbolRef, null)
        {
        }

        public OpenSymbolBrowser(MpsMediaCacheManager cacheMngr, SymbolReference symbolRef, SelectSymbolBrowser browser)
            : this(symbolRef == null ? null : symbolRef.GetSymbol(), symbolRef == null ? null : symbolRef.GetSense(),
                cacheMngr, symbolRef, browser)
        {
        }

        public OpenSymbolBrowser(Symbol seedSymbol, Sense seedSense)
            : this(seedSymbol, seedSense, null, null, null)
        {
        }

        public OpenSymbolBrowser(MpsMediaCacheManager cacheMngr, string searchTerm)
        {
            Init(cacheMngr, null, null);
            InitSearch(searchTerm);
        }

        /// <summary>
        /// symbolRef is passed to Init only as a fallback source for the cache manager. It does not
        /// preset _currentSymbolRef, so CurrentSymbolRef stays null until the user selects
        /// something.
        /// </summary>
        protected OpenSymbolBrowser(Symbol seedSymbol, Sense seedSense, MpsMediaCacheManager cacheMngr, 
            SymbolReference symbolRef, SelectSymbolBrowser browser)
        {
            Init(cacheMngr, symbolRef, browser);

            if (seedSymbol == null && seedSense == null)
            {
                _browserCtrl.Home();
            }
            else
	        {
                Tag category = null;

                if(seedSense != null)
                {
                    // The seed sense's category tag picks the folder to open. A seed symbol with
                    // no sense, or a sense with no category tag, falls through to Home.
                    category = seedSense.GetTagFromTagClass(TagBoss.Instance.CategoryTagClass);
                }

                if(category != null)
                {
                    _browserCtrl.OpenFolder(category.TagCore);
                    // The folder must be open before selecting, because the item is looked up
                    // among that folder's items.
                    _browserCtrl.TrySelectItem(seedSymbol);
                }
                else
                {
                    _browserCtrl.Home();    
                }
	        }
        }

        /// <summary>
        /// A browser passed in by the caller is reused, but the settings below overwrite its own,
        /// for example MultiSelect and ShowNoneItem, and the two handlers are attached to it.
        /// </summary>
        private void InitializeDynamicComponents(SelectSymbolBrowser browser)
        {
            if (browser != null)
            {
                _browserCtrl = browser;
            }
            else
            {
                //create a variant of the Symbol Browser on the fly
                _browserCtrl = new SelectSymbolBrowser();
            }

            //
            // _browserCtrl
            //
            this.SuspendLayout();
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
            this._browserCtrl.SuppressNavOnLoad = true;
            this._browserCtrl.SelectAfterPopulate = true;
            this._browserCtrl.ShowNoneItem = true;
            // At 793 by 532 from the origin, the browser leaves a strip at the bottom for the
            // buttons placed at y 540 and 541.
            this._browserCtrl.Size = new System.Drawing.Size(793, 532);
            this._browserCtrl.SmallImageSize = new System.Drawing.Size(30, 30);
            this._browserCtrl.SplitterDistance = 249;
            this._browserCtrl.SuppressTags = false;
            this._browserCtrl.TabIndex = 0;
            this._browserCtrl.ToolBarDock = System.Windows.Forms.DockStyle.Top;
            this._browserCtrl.View = System.Windows.Forms.View.LargeIcon;
            this._browserCtrl.ItemSelectionChanged +=
                new DvListViewItemSelectionChangedEventHandler(browserCtrl_ItemSelectionChanged);
            this._browserCtrl.ItemDoubleClick += new System.EventHandler(_browserCtrl_ItemDoubleClick);

            this.Controls.Add(this._browserCtrl);
            // Child index 0 puts the browser at the front of the z-order among the form's
            // controls.
            this.Controls.SetChildIndex(this._browserCtrl, 0);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// An empty or null term goes straight to Home. A search that returns nothing, or only the
        /// blank symbol item (for example one item for which ItemIsBlankSymbol is true), also falls
        /// back to Home rather than showing an empty list.
        /// </summary>
        private void InitSearch(string searchTerm)
        {
            if (String.IsNullOrEmpty(searchTerm))
            {
                _browserCtrl.Home();
            }
            else
            {
                _browserCtrl.FocusListOnLoad = true;
                _browserCtrl.OpenSearch(searchTerm);

                if (_browserCtrl.LvItems.Count == 0 ||
                    (_browserCtrl.LvItems.Count == 1 && SelectSymbolBrowser.ItemIsBlankSymbol(_browserCtrl.LvItems[0])))
                {
                    _browserCtrl.Home();
                }

                //this also puts focus in the listview, so you can get keyboard focus with a scanner
                _browserCtrl.Focus();
            }
        }

        private void Init(MpsMediaCacheManager cacheMngr, SymbolReference symbolRef, SelectSymbolBrowser browser)
        {
            InitializeComponent();
            InitializeDynamicComponents(browser);

            _prevLanguage1 = CultureBoss.Line1Language;
            _prevLanguage2 = CultureBoss.Line2Language;
            CultureBoss.Line1Language = CultureBoss.SearchLanguage;
            
            _cacheMngr = cacheMngr;

            // An explicit cache manager takes priority over the one carried by the seed reference.
            if (_cacheMngr == null && symbolRef != null)
            {
                _cacheMngr = symbolRef.CacheManager; 
            }

            if (_cacheMngr != null)
            {
                _fromFileBtn.Visible = true;
            }
        }

        /// <summary>
        /// Select moves focus to the browser so keyboard input goes to the chosen item.
        /// </summary>
        public void SelectFirstNonBlank()
        {
            _browserCtrl.SelectFirstNonBlank();
            _browserCtrl.Select();
        }

        #region public

        public bool HasNoSymbols()
        {
            return _browserCtrl.HasNoSymbols();
        }

        public SymbolReference GetUniqueSymbolRef()
        {
            return _browserCtrl.GetUniqueSymbolRef();
        }

        #endregion

        #region private

        /// <summary>
        /// Cancelling the file selector or getting an empty name leaves the dialog open with its
        /// current selection. A chosen file becomes a file-based reference, and the dialog closes
        /// with OK.
        /// </summary>
        private void _fromFileBtn_Click(object sender, EventArgs e)
        {
            if (_cacheMngr == null)
            {
                return;
            }

            string fileSelectName = FileSelector.SelectFile(FileType.Image, _cacheMngr, true, null);
            if (!String.IsNullOrEmpty(fileSelectName))
            {
                _currentSymbolRef = new SymbolReference(fileSelectName, 0, _cacheMngr);
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// The explicit reference is cleared first so an earlier file or linked image reference
        /// cannot outrank the new selection. A null event, a tag that is not a SearchResult, or a
        /// result type other than Symbol or NoneItem disables OK. For NoneItem the result object
        /// may not be a Symbol, which leaves CurrentSymbol null.
        /// </summary>
        private void browserCtrl_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
        {
            SearchResult result = null;
            if (e != null)
            {
                result = e.Item.Tag as SearchResult;
            }
            _currentSymbolRef = null;
            if (result == null ||
                (result.ResultType != SearchResultType.Symbol && result.ResultType != SearchResultType.NoneItem)) 
            {
                _openBtn.Enabled = false;
                CurrentSymbol = null;
                CurrentSense = null;
            }
            else
            {
                _openBtn.Enabled = true;
                CurrentSymbol = result.ResultObject as Symbol;
                CurrentSense = result.ResultSense;
            }
        }
        
        /// <summary>
        /// Handles both list double clicks and OK clicks. With no reference it returns without
        /// closing. When reached from OK on a modal dialog, the button's own DialogResult has
        /// already been applied, so the dialog still closes with OK.
        /// </summary>
        private void _browserCtrl_ItemDoubleClick(object sender, EventArgs e)
        {
            if (CurrentSymbolRef == null)
            {
                return;
            }

            //close the dialog automatically on double click
            DialogResult = DialogResult.OK;
            int id;

            // A failed parse leaves id at 0. Only identifiers parsing to 1000000 or more, such as
            // "1000005", take the linked image path; "42" keeps the library reference.
            int.TryParse(CurrentSymbol.Identifier, out id);
            if(id >= 1000000 && _cacheMngr != null && CurrentSymbolRef != null)
            {
                // Renders the library bitmap at its native width and height, stores it as a linked
                // image in the cache, and later replaces the returned reference with one pointing
                // at that file.
                string fileName = _cacheMngr.CreateLinkedImage(
                    CurrentSymbolRef.GetLibraryBitmap(CurrentSymbolRef.GetNativeWidth(0),
                    CurrentSymbolRef.GetNativeHeight(0)), CurrentSymbolRef.Identifier);

                // When no file name comes back, the library-based reference is kept.
                if (!String.IsNullOrEmpty(fileName))
                {
                    _currentSymbolRef = new SymbolReference(fileName, 0, _cacheMngr);
                }
            }
            Close();
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container's components. Child controls are disposed by the
            // base form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._cancelBtn = new System.Windows.Forms.Button();
            this._openBtn = new System.Windows.Forms.Button();
            this._fromFileBtn = new System.Windows.Forms.Button();

            this.SuspendLayout();

            //
            // _cancelBtn
            //
            this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(705, 541);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 3;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            //
            // _openBtn
            //
            this._openBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._openBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._openBtn.Location = new System.Drawing.Point(624, 541);
            this._openBtn.Name = "_openBtn";
            this._openBtn.Size = new System.Drawing.Size(75, 23);
            this._openBtn.TabIndex = 2;
            this._openBtn.Text = "OK";
            this._openBtn.UseVisualStyleBackColor = true;
            this._openBtn.Click += new System.EventHandler(this._browserCtrl_ItemDoubleClick);
            //
            // _fromFileBtn
            //
            this._fromFileBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._fromFileBtn.Location = new System.Drawing.Point(10, 540);
            this._fromFileBtn.Name = "_fromFileBtn";
            this._fromFileBtn.Size = new System.Drawing.Size(100, 23);
            this._fromFileBtn.TabIndex = 1;
            this._fromFileBtn.Text = "From File...";
            this._fromFileBtn.UseVisualStyleBackColor = true;
            this._fromFileBtn.Visible = false;
            this._fromFileBtn.Click += new System.EventHandler(this._fromFileBtn_Click);
            //
            // OpenSymbol
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(792, 566);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._fromFileBtn);
            this.Controls.Add(this._openBtn);
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "OpenSymbol";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Open Symbol";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Button _cancelBtn;
        private Button _openBtn;
        /// <summary>
        /// Either the instance passed to a constructor or one created in
        /// InitializeDynamicComponents. It is built outside InitializeComponent so it can be
        /// injected.
        /// </summary>
        private SelectSymbolBrowser _browserCtrl;
        private Button _fromFileBtn;

        #endregion
    }
}
