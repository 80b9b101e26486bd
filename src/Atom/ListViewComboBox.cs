/*
 * A drop-down whose dropped part is a single-column list view, kept hidden until it drops. The
 * constructor configures the list for one selection with no header, removes its editing, modifying
 * and saving capabilities, and subscribes to its selection changes. New selections are passed to
 * the base DropDown through HandleSelectionChange, while SelectText works the other way by
 * selecting a matching item and scrolling to it. Save writes a "ListViewComboBox" element around
 * the base output, and Load looks for the base element among the children.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using PelteMex.Core;
using PelteMex.Themes;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
    public class ListViewComboBox : DropDown
    {
        public static string XmlNode_Object = "ListViewComboBox";

        private readonly string _currentVersion = "1.0";
        /// <summary>
        /// Protected so that ComboBox can reach the items directly.
        /// </summary>
        protected DropDownListView _listView;

        
        public override string XmlNode_ObjectProp => XmlNode_Object;

        

        public ListViewComboBox(MainWindow mainWindow)
            : this(mainWindow, new Rectangle(), DropDownStyle.DropList)
        {
        }

        public ListViewComboBox(MainWindow mainWindow, Rectangle r)
            : this(mainWindow, r, DropDownStyle.DropList)
        {
        }

        public ListViewComboBox(MainWindow mainWindow, Rectangle r, DropDownStyle style)
            : base(mainWindow, r, style)
        {
            // Passing this control as owner makes the list's screen-model entry include this
            // drop-down.
            _listView = new DropDownListView(mainWindow, this);
            _listView.Visible = false;
            _listView.ListView.View = View.Details;
            _listView.ListView.MultiSelect = false;
            _listView.ListView.HeaderStyle = ColumnHeaderStyle.None;
            // A single column with an empty title and a width of 1000; with the header hidden, it
            // shows as a plain list.
            _listView.ListView.Columns.Add("", 1000);
            _listView.ListView.ScrollableColumns = false;
            // These capabilities are removed from the inner list only; this control's Save writes
            // its persisted state.
            _listView.RemoveCapabilities(Capability.Editable | Capability.Modifiable | Capability.Saveable);
            _listView.ListView.MinLineHeight = 45;
            ChildAtom = _listView;
            _listView.ListView.ItemSelectionChanged += new DvListViewItemSelectionChangedEventHandler(ListItemChanged);
        }

        public override void SetFont(FontDescr fdescr)
        {
            base.SetFont(fdescr);
            // Keeps the list's font in step with the font set on the control.
            _listView.ListView.Font = SystemFontManager.GetFont(fdescr.Name, fdescr.PtSize, fdescr.Style);
        }

        protected override void SelectText(string text)
        {
            DvListViewItem item = _listView.ListView.FindItemWithText(text);
            // When no item has this text, the selection stays unchanged.
            if (item != null)
            {
                item.Selected = true;
                item.EnsureVisible();
            }
        }

        private void ListItemChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
        {
            // Deselection events are ignored; only a newly selected item is passed on, with its
            // text and index.
            if (e.IsSelected)
            {
                HandleSelectionChange(e.Item.Text, e.ItemIndex);
            }
        }

        public DvListView ListView => _listView.ListView;


        public override bool Load(XPathNavigator node, bool bDisplay)
        {
            string version = node.GetAttribute("version", String.Empty);
            XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
            while (iter.MoveNext())
            {
                // Matching ignores case, and the method returns true even if no matching element
                // is found.
                if (String.Equals(iter.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
                {
                    base.Load(iter.Current, bDisplay);
                }
            }

            return true;
        }

        public override void Save(XmlWriter outputWriter)
        {
            outputWriter.WriteStartElement(XmlNode_Object);
            outputWriter.WriteAttributeString("version", _currentVersion);
            outputWriter.WriteAttributeString(XmlNode_Name, Name);

            base.Save(outputWriter);

            outputWriter.WriteEndElement();
        }

        protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
        {
            // The copy is skipped unless the source is a ListViewComboBox.
            if (!(sourceAtom is ListViewComboBox))
            {
                return;
            }

            base.CopyOrClone(sourceAtom, isCopy, fullCopy);
        }
    }
}
