/*
 * Runs a modal dialog for editing a label and an ordered list of symbol references shown as icons,
 * where the first item counts as the default. InitializeDialog fills the list through
 * AddSymbolRef. The add, import and make-default buttons all insert through AddSymbolRef, which
 * stores each reference in its item's Tag and keeps that item's icon index in step with
 * _symImageList. Pressing OK, double-clicking or pressing Enter copies the label, the selected
 * reference and every item's reference, in list order, into the public properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Charity;
using PelteMex.AtlasCore.Atom;
using PelteMex.Atom;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using GroupBox = System.Windows.Forms.GroupBox;
using TextBox = System.Windows.Forms.TextBox;
using PelteMex.Core;
using PelteMex.CoreDialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;
using ProjectSys;
namespace PelteMex.Dialogs
{
    public class SymbolateBtnEditor : WindowsDialogFormWrapper, ISymbolateBtnEditor, IAtomSystemDialog, IAtom, IDisposable
    {
        private IContainer components;

        private Button _cancelBtn;

        private Button _okBtn;

        /// <summary>
        /// Each item's Tag holds its SymbolReference, and its position is the order returned on OK.
        /// </summary>
        private ListView _symbolList;

        private Button _addSymBtn;

        private Button _makeDefBtn;

        private Button _delSymBtn;

        private GroupBox groupBox1;

        private TextBox _labelBox;

        private Label _labelLabel;

        private Button _importSymBtn;

        /// <summary>
        /// Image 0 is the placeholder added in InitializeDialog, and each later image is a symbol
        /// bitmap appended by AddSymbolRef.
        /// </summary>
        private ImageList _symImageList;

        /// <summary>
        /// CurLabel, CurSymbolRefList and CurSymbolRef are set only by _okBtn_Click, so callers
        /// should read them after an OK result.
        /// </summary>
        public string CurLabel { get; set; }

        public List<SymbolReference> CurSymbolRefList { get; set; }

        public SymbolReference CurSymbolRef { get; set; }

        public SymbolateBtnEditor()
        {
            InitializeComponent();
        }

        public SymbolateBtnEditor(List<SymbolReference> symbolRefList, string label) : this()
        {
            InitializeDialog(symbolRefList, label);
        }

        /// <summary>
        /// Call this once, before the dialog is shown, because every call adds another placeholder
        /// image. A null label shows as an empty box. Selecting item 0 raises ItemSelectionChanged,
        /// so the button states are set before the user acts.
        /// </summary>
        public void InitializeDialog(List<SymbolReference> symbolRefList, string label)
        {
            _labelBox.Text = ((label == null) ? "" : label);
            // The placeholder goes in first so that it gets image index 0, which AddSymbolRef uses
            // for invalid references.
            _symImageList.Images.Add(Res.None72);
            foreach (SymbolReference symbolRef in symbolRefList)
            {
                AddSymbolRef(symbolRef, -1);
            }

            if (_symbolList.Items.Count > 0)
            {
                _symbolList.Items[0].Selected = true;
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            _symbolList.Focus();
        }

        private void _addSymBtn_Click(object sender, EventArgs e)
        {
            string text = _labelBox.Text;
            // The current label text is passed to the symbol picker, and a null reference from the
            // picker becomes an empty reference shown with the placeholder.
            OpenSymbol openSymbol = new OpenSymbol(null, text);
            if (openSymbol.ShowDialog() == DialogResult.OK)
            {
                SymbolReference symbolRef = openSymbol.CurrentSymbolRef;
                if (symbolRef == null)
                {
                    symbolRef = new SymbolReference();
                }

                AddSymbolRef(symbolRef, -1);
            }

            _symbolList.Focus();
        }

        private void _makeDefBtn_Click(object sender, EventArgs e)
        {
            // Moves the selected reference to the front. The delete handler removes the selected
            // item, AddSymbolRef reinserts the same reference at index 0, and the update bracket
            // suppresses repainting in between.
            SymbolReference symbolReference = CurrentSymbolRef();
            if (symbolReference != null)
            {
                _symbolList.BeginUpdate();
                _delSymBtn_Click(null, null);
                AddSymbolRef(symbolReference, 0);
                _symbolList.Items[0].Selected = true;
                _symbolList.EndUpdate();
                _symbolList.RedrawItems(0, _symbolList.Items.Count - 1, invalidateOnly: true);
            }

            _symbolList.Focus();
        }

        /// <summary>
        /// An item counts as blank only when it has a Tag whose reference fails
        /// SymbolReference.IsValid. Blank items are kept by delete and disable the delete button.
        /// </summary>
        private bool IsBlankItem(ListViewItem item)
        {
            if (item == null || item.Tag == null || SymbolReference.IsValid((SymbolReference)item.Tag))
            {
                return false;
            }

            return true;
        }

        private void _delSymBtn_Click(object sender, EventArgs e)
        {
            // The count is taken once because each removal shrinks SelectedItems, so the loop
            // always looks at index 0.
            int count = _symbolList.SelectedItems.Count;
            for (int i = 0; i < count; i++)
            {
                ListViewItem listViewItem = _symbolList.SelectedItems[0];
                if (!IsBlankItem(listViewItem))
                {
                    _symbolList.Items.Remove(listViewItem);
                }
            }

            _symbolList.Invalidate();
            _symbolList.Focus();
        }

        private void _importSymBtn_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = FileExtensionManager.GetWinFileDlgFilter(FileType.ImageFile);
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // With num at zero, the else branch fills the editor's data with
                // SetInfoFromControls and adds the symbol without showing the editor.
                int num = 0;
                List<string> list = new List<string>();
                // The image file's name without its extension, for example "cat" from "cat.png",
                // is followed by any non-empty label text to form the candidate labels.
                list.Add(Path.GetFileNameWithoutExtension(openFileDialog.FileName));
                if (!string.IsNullOrEmpty(_labelBox.Text))
                {
                    list.Add(_labelBox.Text);
                }
                List<TagCore> list2 = new List<TagCore>();
                // Each tag is added only if TagBoss finds it, so a missing tag just shortens the
                // list.
                TagCore tagCore = TagBoss.Instance.GetTagCore("Cat:Imported Symbols");
                if (tagCore != null)
                {
                    list2.Add(tagCore);
                }

                TagCore tagCore2 = TagBoss.Instance.GetTagCore("Generic:Custom");
                if (tagCore2 != null)
                {
                    list2.Add(tagCore2);
                }

                SymbolDataEditor symbolDataEditor = new SymbolDataEditor(openFileDialog.FileName, list2, list);
                Symbol symbol = null;
                if (num != 0)
                {
                    if (symbolDataEditor.ShowDialog() == DialogResult.OK)
                    {
                        symbol = LWDataManager.LanguageManager.AddSymbol(symbolDataEditor.SymbolManager, symbolDataEditor.LabelList, symbolDataEditor.GenericTagCoreList, symbolDataEditor.CategoryTagCoreList, symbolDataEditor.RawImageList, symbolDataEditor.POS);
                    }
                }
                else
                {
                    symbolDataEditor.SetInfoFromControls();
                    symbol = LWDataManager.LanguageManager.AddSymbol(symbolDataEditor.SymbolManager, symbolDataEditor.LabelList, symbolDataEditor.GenericTagCoreList, symbolDataEditor.CategoryTagCoreList, symbolDataEditor.RawImageList, symbolDataEditor.POS);
                }
                // If no symbol was created, the method returns before the list is refocused.
                if (symbol == null)
                {
                    return;
                }

                SymbolReference symbolRef = new SymbolReference(symbol);
                AddSymbolRef(symbolRef, -1);
            }

            _symbolList.Focus();
        }

        private void _symbolList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // MultiSelect is false, so in practice at most one item is selected. Delete is enabled
            // for a selected non-blank item, and make default is enabled for a selected item not
            // already at index 0.
            _delSymBtn.Enabled = _symbolList.SelectedItems.Count > 1 || (_symbolList.SelectedItems.Count == 1 && !IsBlankItem(_symbolList.SelectedItems[0]));
            _makeDefBtn.Enabled = _symbolList.SelectedItems.Count == 1 && _symbolList.SelectedIndices[0] != 0;
        }

        private void _okBtn_Click(object sender, EventArgs e)
        {
            CurLabel = _labelBox.Text;
            // A blank item can still be selected and returned as CurSymbolRef.
            if (_symbolList.SelectedItems.Count < 1)
            {
                CurSymbolRef = null;
            }
            else
            {
                CurSymbolRef = CurrentSymbolRef();
            }

            CurSymbolRefList = new List<SymbolReference>();
            // Every item's Tag is set by AddSymbolRef, so blank references are also copied into
            // CurSymbolRefList.
            for (int i = 0; i < _symbolList.Items.Count; i++)
            {
                ListViewItem item = _symbolList.Items[i];
                SymbolReference symbolReference = SymbolRefFromItem(item);
                if (symbolReference != null)
                {
                    CurSymbolRefList.Add(symbolReference);
                }
            }

            base.DialogResult = DialogResult.OK;
            Close();
        }

        private void _cancelBtn_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// An idx below zero appends the item, and zero or more inserts it at that index. An
        /// invalid reference is replaced by an empty one using image 0. A valid one is drawn at
        /// 120×120 and appended, so with two valid references the images are 1 and 2. A null bitmap
        /// gives index -1, which shows no icon.
        /// </summary>
        private void AddSymbolRef(SymbolReference symbolRef, int idx)
        {
            ListViewItem listViewItem;
            int num;
            if (!SymbolReference.IsValid(symbolRef))
            {
                symbolRef = new SymbolReference();
                num = 0;
            }
            else
            {
                Bitmap bitmap = symbolRef.GetLibraryBitmap(120, 120, Brushes.White);
                if (bitmap == null)
                {
                    num = -1;
                }
                else
                {
                    _symImageList.Images.Add(bitmap);
                    num = _symImageList.Images.Count - 1;
                }
            }

            if (idx < 0)
            {
                listViewItem = _symbolList.Items.Add("", num);
            }
            else
            {
                listViewItem = new ListViewItem("", num);
                _symbolList.Items.Insert(idx, listViewItem);
                // Switching Alignment away and back makes the list view lay out its icons again so
                // the inserted item appears in its new position.
                _symbolList.Alignment = ListViewAlignment.Default;
                _symbolList.Alignment = ListViewAlignment.Top;
            }

            listViewItem.Tag = symbolRef;
            _symbolList.Invalidate();
        }

        /// <summary>
        /// Only the first selected item is used, and null means nothing is selected.
        /// </summary>
        private SymbolReference CurrentSymbolRef()
        {
            if (_symbolList.SelectedItems.Count == 0)
            {
                return null;
            }

            return SymbolRefFromItem(_symbolList.SelectedItems[0]);
        }

        private SymbolReference SymbolRefFromItem(ListViewItem listViewItem)
        {
            return (SymbolReference)listViewItem.Tag;
        }

        private void _symbolList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            _okBtn_Click(sender, e);
        }

        private void _symbolList_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the list confirms the dialog. The event arguments are not used by the OK
            // handler, so null is passed.
            if (e.KeyChar == '\r')
            {
                _okBtn_Click(sender, null);
            }
        }

        /// <summary>
        /// Key value 13 is Enter, which confirms from the label box just as it does from the list.
        /// </summary>
        private void _labelBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyValue == 13)
            {
                _okBtn_Click(sender, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. Bitmaps requested at 120×120 are stored by _symImageList at its
        /// 72×72 image size, and the Cancel button's DialogResult with CancelButton lets Esc close
        /// the dialog as Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._cancelBtn = new System.Windows.Forms.Button();
            this._okBtn = new System.Windows.Forms.Button();
            this._symbolList = new System.Windows.Forms.ListView();
            this._symImageList = new System.Windows.Forms.ImageList(this.components);
            this._addSymBtn = new System.Windows.Forms.Button();
            this._makeDefBtn = new System.Windows.Forms.Button();
            this._delSymBtn = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._labelBox = new System.Windows.Forms.TextBox();
            this._labelLabel = new System.Windows.Forms.Label();
            this._importSymBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _cancelBtn
            // 
            this._cancelBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelBtn.Location = new System.Drawing.Point(553, 198);
            this._cancelBtn.Name = "_cancelBtn";
            this._cancelBtn.Size = new System.Drawing.Size(75, 23);
            this._cancelBtn.TabIndex = 7;
            this._cancelBtn.Text = "Cancel";
            this._cancelBtn.UseVisualStyleBackColor = true;
            this._cancelBtn.Click += new System.EventHandler(this._cancelBtn_Click);
            // 
            // _okBtn
            // 
            this._okBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this._okBtn.Location = new System.Drawing.Point(472, 198);
            this._okBtn.Name = "_okBtn";
            this._okBtn.Size = new System.Drawing.Size(75, 23);
            this._okBtn.TabIndex = 6;
            this._okBtn.Text = "OK";
            this._okBtn.UseVisualStyleBackColor = true;
            this._okBtn.Click += new System.EventHandler(this._okBtn_Click);
            // 
            // _symbolList
            // 
            this._symbolList.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this._symbolList.HideSelection = false;
            this._symbolList.LargeImageList = this._symImageList;
            this._symbolList.Location = new System.Drawing.Point(7, 21);
            this._symbolList.MultiSelect = false;
            this._symbolList.Name = "_symbolList";
            this._symbolList.Size = new System.Drawing.Size(492, 124);
            this._symbolList.TabIndex = 0;
            this._symbolList.UseCompatibleStateImageBehavior = false;
            this._symbolList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._symbolList_MouseDoubleClick);
            this._symbolList.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this._symbolList_ItemSelectionChanged);
            this._symbolList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._symbolList_KeyPress);
            // 
            // _symImageList
            // 
            this._symImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this._symImageList.ImageSize = new System.Drawing.Size(72, 72);
            this._symImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // _addSymBtn
            // 
            this._addSymBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this._addSymBtn.Location = new System.Drawing.Point(519, 25);
            this._addSymBtn.Name = "_addSymBtn";
            this._addSymBtn.Size = new System.Drawing.Size(109, 27);
            this._addSymBtn.TabIndex = 1;
            this._addSymBtn.Text = "Add New Symbol";
            this._addSymBtn.UseVisualStyleBackColor = true;
            this._addSymBtn.Click += new System.EventHandler(this._addSymBtn_Click);
            // 
            // _makeDefBtn
            // 
            this._makeDefBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this._makeDefBtn.Location = new System.Drawing.Point(519, 56);
            this._makeDefBtn.Name = "_makeDefBtn";
            this._makeDefBtn.Size = new System.Drawing.Size(109, 27);
            this._makeDefBtn.TabIndex = 2;
            this._makeDefBtn.Text = "Make Default";
            this._makeDefBtn.UseVisualStyleBackColor = true;
            this._makeDefBtn.Click += new System.EventHandler(this._makeDefBtn_Click);
            // 
            // _delSymBtn
            // 
            this._delSymBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this._delSymBtn.Location = new System.Drawing.Point(519, 87);
            this._delSymBtn.Name = "_delSymBtn";
            this._delSymBtn.Size = new System.Drawing.Size(109, 27);
            this._delSymBtn.TabIndex = 3;
            this._delSymBtn.Text = "Remove Symbol";
            this._delSymBtn.UseVisualStyleBackColor = true;
            this._delSymBtn.Click += new System.EventHandler(this._delSymBtn_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.groupBox1.Controls.Add(this._symbolList);
            this.groupBox1.Location = new System.Drawing.Point(8, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(505, 156);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Symbols";
            // 
            // _labelBox
            // 
            this._labelBox.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._labelBox.Location = new System.Drawing.Point(71, 179);
            this._labelBox.Name = "_labelBox";
            this._labelBox.Size = new System.Drawing.Size(251, 20);
            this._labelBox.TabIndex = 5;
            this._labelBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this._labelBox_PreviewKeyDown);
            // 
            // _labelLabel
            // 
            this._labelLabel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this._labelLabel.AutoSize = true;
            this._labelLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._labelLabel.Location = new System.Drawing.Point(16, 180);
            this._labelLabel.Name = "_labelLabel";
            this._labelLabel.Size = new System.Drawing.Size(42, 16);
            this._labelLabel.TabIndex = 16;
            this._labelLabel.Text = "Label";
            // 
            // _importSymBtn
            // 
            this._importSymBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this._importSymBtn.Location = new System.Drawing.Point(519, 118);
            this._importSymBtn.Name = "_importSymBtn";
            this._importSymBtn.Size = new System.Drawing.Size(109, 27);
            this._importSymBtn.TabIndex = 4;
            this._importSymBtn.Text = "Import Symbol";
            this._importSymBtn.UseVisualStyleBackColor = true;
            this._importSymBtn.Click += new System.EventHandler(this._importSymBtn_Click);
            // 
            // SymbolateBtnEditor
            // 
            this.AcceptButton = this._okBtn;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this._cancelBtn;
            this.ClientSize = new System.Drawing.Size(635, 227);
            this.Controls.Add(this._importSymBtn);
            this.Controls.Add(this._labelLabel);
            this.Controls.Add(this._labelBox);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._delSymBtn);
            this.Controls.Add(this._makeDefBtn);
            this.Controls.Add(this._addSymBtn);
            this.Controls.Add(this._cancelBtn);
            this.Controls.Add(this._okBtn);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SymbolateBtnEditor";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Symbolate Candidates";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
