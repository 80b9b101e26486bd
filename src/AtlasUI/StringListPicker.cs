/*
 * Shows a titled list of strings and lets the user pick one or more of them. The constructor
 * builds the layout, and then one InitializeDialog overload fills the list, preselects any
 * matching items and attaches the list and button handlers. Each selection change rebuilds the
 * first selected text and the full selected list, which callers read after OK or Cancel closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelteMex.Atom;
using PelteMex.WinControls;
using PelteMex.Interfaces;

namespace PelteMex.AtlasUI
{
    public partial class StringListPicker: SystemDialogPopupWrapper, IStringListPickerDialog
    {
        public StringListPicker(MainWindow mainWindow, bool display) : base(mainWindow)
        {
            Initialize(display);
        }

        private string _selectedItem=null;
        public string CurrentValue
        {
            get
            {
                return _selectedItem;
            }
        }

        private List<string> _allSelected = null;
        public List<string> AllCurrent
        {
            get
            {
                return _allSelected;
            }
        }


        /// <summary>
        /// Used only when InitializeDialog builds the font, so SetListFontSize must be called
        /// before it to have any effect.
        /// </summary>
        private int _fontSize = 12;

        public void SetListFontSize(int ptSz)
        {
            _fontSize = ptSz;
        }

        /// <summary>
        /// Must run before any selection is read or changed, because ResetCurrent clears the list
        /// created here.
        /// </summary>
        public void InitializeDialog(string title, List<string> items, bool allowMultiple)
        {
            _selectedItem = null;
            _allSelected = new List<string>();
            
            _stringList.ListView.View = View.Details;
            _stringList.ListView.MultiSelect = allowMultiple;
            _stringList.ListView.HeaderStyle = ColumnHeaderStyle.None;
            // Adds one unlabeled column 1000 wide, with the header hidden, so each string shows as
            // a single row.
            _stringList.ListView.Columns.Add("", 1000);
            _stringList.ListView.ScrollableColumns = false;

            _stringList.RemoveCapabilities(Capability.HasVertScroll | Capability.HasHorzScroll | Capability.HasSelectedFeedback);
            _stringList.ListView.Font = new System.Drawing.Font("Arial", _fontSize, System.Drawing.FontStyle.Bold);           
            foreach(string s in items)
            {
                _stringList.Items.Add(s);
            }

		    _titleLabel.SetText(title);

            _stringList.ListView.ItemSelectionChanged += new DvListViewItemSelectionChangedEventHandler(_stringList_ItemSelectionChanged);
            _okBtn.OnButtonSelect += new PelteMex.Atom.Button.OnButtonSelectHandler(_okBtn_OnButtonSelect);
            _cancelBtn.OnButtonSelect += new PelteMex.Atom.Button.OnButtonSelectHandler(_cancelBtn_OnButtonSelect);
        }

        public void InitializeDialog(string title, List<string> items, List<string> initVals)
        {
            InitializeDialog(title, items, true);

            // Items are matched by exact text. With items a, b, c and initial values c, x, only c
            // is selected, and x is ignored.
            SelectThese(initVals);
        }

        public void InitializeDialog(string title, List<string> items, string current, bool allowMultiple)
        {
            InitializeDialog(title, items, allowMultiple);

            // A null or empty current value leaves nothing selected.
            if (current != null && current.Length > 0)
            {
                List<string> init = new List<string>(1);
                init.Add(current);

                SelectThese(init);
            }
        }

        private void SelectThese(List<string> initVals)
        {
            if (initVals != null && initVals.Count > 0)
            {
                foreach (DvListViewItem aItem in _stringList.Items)
                {
                    if (initVals.Contains(aItem.Text))
                    {
                        aItem.Selected = true;
                        aItem.EnsureVisible();
                    }
                }
            }

            // Runs even when nothing was preselected, so CurrentValue and AllCurrent always match
            // the list.
            ResetCurrent();
        }

        private void ResetCurrent()
        {
            AllCurrent.Clear();

            if (_stringList.SelectedItems.Count == 0)
            {
                _selectedItem = null;
                return;
            }

            // CurrentValue is the text of the first item in the list's selected collection, even
            // when several are selected.
            _selectedItem = _stringList.ListView.SelectedItems[0].Text;

            foreach (DvListViewItem aItem in _stringList.ListView.SelectedItems)
            {
                AllCurrent.Add(aItem.Text);
            }
            
        }

        private void _stringList_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
        {
            ResetCurrent();
        }

        private void _cancelBtn_OnButtonSelect(object sender, MouseEventArgs args)
        {
            this.Close();
        }

        private void _okBtn_OnButtonSelect(object sender, MouseEventArgs args)
        {
            // Cancel closes without a return value, but OK passes DialogReturn.Ok so the caller
            // can tell the two apart.
            Close(DialogReturn.Ok);
        }
    }
}
