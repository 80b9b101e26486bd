/*
 * A list-backed combo box that adds index-based string and tag operations over the list view it
 * inherits from ListViewComboBox, plus its own property-pane list and XML wrapper. Items live in
 * that list view, and the index returned by AddString is what the other accessors take. Save wraps
 * the base output in a "ComboBox" element carrying a version and a name. Load finds the base
 * element among the children and passes it to the base loader. Every constructor ends by applying
 * a bold 12-point Arial font.
 */
using System;
using System.Collections;
using System.Drawing;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.WinControls;
using System.Xml.XPath;
using System.Xml;

namespace PelteMex.Atom
{
	public class ComboBox : ListViewComboBox
	{
		/// <summary>
		/// Element name written by Save; XmlNode_ObjectProp returns it so that code working through
		/// the base type sees this type's name.
		/// </summary>
		public static string XmlNode_Object = "ComboBox";
		private readonly string _currentVersion = "1.0";
		
		/// <summary>
		/// Entries listed in the property pane, in this order, each paired with the numeric id
		/// passed to PropertyPaneProperty.
		/// </summary>
		private PropertyPaneProperty[] _properties = {
														 new PropertyPaneProperty("SubClassId", 5),
														 new PropertyPaneProperty("Hidden", 14),
														 new PropertyPaneProperty("Disabled", 15),
														 new PropertyPaneProperty("Locked", 20),
														 new PropertyPaneProperty("Scannable", 59),
														 new PropertyPaneProperty("Name", 16),
														 new PropertyPaneProperty("Events", 17),
														 new PropertyPaneProperty("AudioCue", 1000),
														 new PropertyPaneProperty("Style", 1000),
														 new PropertyPaneProperty("ListHeight", 1000),
														 new PropertyPaneProperty("HorizontalAlignment", 57),
														 new PropertyPaneProperty("VerticalAlignment", 58),
													 };

		public override string XmlNode_ObjectProp => XmlNode_Object;

		public override string FriendlyObjectName => "Combo Box";
		
		DvListView ListView => _listView.ListView;

		public override IEnumerator GetPropertyEnumerator()
		{
			return _properties.GetEnumerator();
		}

		public ComboBox(MainWindow mainWindow)
			: this(mainWindow, new Rectangle(), DropDownStyle.DropList)
		{
		}

		public ComboBox(MainWindow mainWindow, Rectangle r)
			: this(mainWindow, r, DropDownStyle.DropList)
		{
		}

		public ComboBox(MainWindow mainWindow, Rectangle r, DropDownStyle style)
			: base(mainWindow, r, style)
		{
			SetFont(new FontDescr("Arial", 12, FontStyle.Bold));
		}

		/// <summary>
		/// The font is set after Load, so it replaces any font that Load set.
		/// </summary>
		public ComboBox(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : base(mainWindow)
		{
			Load(node, bDisplay);
			SetFont(new FontDescr("Arial", 12, FontStyle.Bold));
		}

		public int AddString(String text)
		{
			var item = _listView.ListView.Items.Add(text);
			return _listView.ListView.Items.IndexOf(item);
		}

		/// <summary>
		/// Returns -1 when Add gives back no item; otherwise it stores the tag and finds the item's
		/// position with IndexOf.
		/// </summary>
		public int AddString(string text, object data)
		{
			var item = _listView.ListView.Items.Add(text);
            if (item == null)
            {
                return -1;
            }
			item.Tag = data;
			return _listView.ListView.Items.IndexOf(item);
		}

		/// <summary>
		/// idx must be a valid item index, because no range check is made here.
		/// </summary>
		public void DeleteString(int idx)
		{
			_listView.ListView.Items.RemoveAt(idx);
		}

		public DvListView.ListViewItemCollection Items => _listView.ListView.Items;
		public int Count => _listView.ListView.Items.Count;
		public int CurrentSelection
		{
			get
			{
				// MultiSelect is turned off in the base constructor, so the first selected index
				// is the selection, and -1 means that nothing is selected.
				if (_listView.ListView.SelectedIndices.Count > 0)
				{
					return _listView.ListView.SelectedIndices[0];
				}
				return -1;
			}
		}

		public void SetCurSel(int idx)
		{
			// Sets only this item's Selected flag and does not clear other items itself.
			_listView.ListView.Items[idx].Selected = true;
		}

		public string GetText(int idx)
		{
			return _listView.ListView.Items[idx].Text;
		}

		public int FindItem(string text)
		{
			DvListViewItem item = _listView.ListView.FindItemWithText(text);
		    // A text that matches no item maps to -1, the same "none" value that CurrentSelection
		    // uses.
		    return item == null ? -1 : item.Index;
		}

		public void ResetContent()
		{
			_listView.ListView.Items.Clear();
			// Clears the edit box text as well as the items.
			ClearEditBox();
		}

		public void SetItemData(int idx, object data)
		{
			_listView.ListView.Items[idx].Tag = data;
		}

		public object GetItemData(int idx)
		{
			return _listView.ListView.Items[idx].Tag;
		}

		/// <summary>
		/// Reads the child element named by ListViewComboBox's XmlNode_ObjectProp, matched ignoring
		/// case, through the base loader. It returns true whether or not such an element was found.
		/// </summary>
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			string version = node.GetAttribute("version", String.Empty);
			XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
			while (iter.MoveNext())
			{
				if (String.Equals(iter.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
				{
					base.Load(iter.Current, bDisplay);
				}
			}

			return true;
		}

		public override void Save(XmlWriter outputWriter)
		{
			// The output nests a ListViewComboBox element, written by base.Save, inside the
			// ComboBox element, and this is the element that Load looks for.
			outputWriter.WriteStartElement(XmlNode_Object);
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, Name);

			base.Save(outputWriter);

			outputWriter.WriteEndElement();
		}

		/// <summary>
		/// The formatting and speech flags are ignored; the result is the selected item's text, or
		/// null when nothing is selected.
		/// </summary>
		public override string GetText(GetTextType type, bool includeFormatting, bool includeCode, bool includeSpeech)
		{
			if (CurrentSelection < 0)
			{
				return null;
			}

			return GetText(CurrentSelection);
		}

		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// The whole copy is skipped unless the source is a ComboBox.
			if (!(sourceAtom is ComboBox))
			{
				return;
			}

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);
		}
	}
}
