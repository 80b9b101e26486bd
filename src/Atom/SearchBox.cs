/*
 * A design-time atom that wraps a SlotResultList child showing vocabulary search results for one
 * slot, exposes the list's settings as its own properties and saves them as XML. When the user
 * selects a result, the box may speak it, insert it into the message window, or both. It then
 * clears the selection and raises its own Selected script event, so it behaves like a button. A
 * search starts when the box is activated outside design mode or when the application moves from
 * design to use mode. The child list fills the box's local rectangle, which is recomputed after
 * size changes, loading and copying.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Xml;
using System.Windows.Forms;

using PelteMex.Core;
using PelteMex.Interfaces;
using PelteMex.WinControls;
using PelteMex.LWData;


using TextConverter=PelteMex.Core.TextConverter;


namespace PelteMex.Atom
{
	/// <summary>
	/// Atom that hosts one SlotResultList and relays its selections as a Selected script event.
	/// </summary>
	public class SearchBox : AtomOpen
	{
		#region Properties
		public override ScriptEventType SupportedEventTypes
		{
			get
			{
				// Adds Selected to the inherited event types so scripts can attach to a result
				// being chosen.
				return base.SupportedEventTypes | ScriptEventType.Selected;
			}
		}

		public override ScriptEventType DefaultEventType
		{
			get 
			{ 
				return ScriptEventType.Selected;
			}
		}

		public override string FriendlyObjectName 
		{ 
			get 
			{ 
				return "Vocabulary List Box";
			}
		}

		public override void OnTransformChanged(AtomTransformType type)
		{
			base.OnTransformChanged(type);
			// Only a change that includes the Size flag re-fits the child list; other transform
			// changes leave its bounds as they were.
			if ((type & AtomTransformType.Size) != 0)
			{
				CalcRects();
			}
		}

		/// <summary>
		/// Sort, ShowSymbols, VocabularyList and MaxResults keep no state of their own: they read
		/// and write the child list directly, so _list must exist when they are used.
		/// </summary>
		public SlotSortType Sort
		{
			get
			{
				return _list.Sort;
			}
			set
			{
				_list.Sort = value;
			}
		}

		public bool ShowSymbols
		{
			get
			{
				return _list.ShowSymbols;
			}
			set
			{
				_list.ShowSymbols = value;
			}
		}

		/// <summary>
		/// When true, choosing a result speaks its text before the Selected event is raised.
		/// </summary>
		public bool SpeakingText
		{
			get;
			set;
		}

		public bool InsertText
		{
			get;
			set;
		}

		public string VocabularyList
		{
			get
			{
				return _list.Slot;
			}
			set
			{
				_list.Slot = value;
			}
		}

		/// <summary>
		/// Writes go through the list's setter, which clamps to 1..5000, so setting 0 reads back as
		/// 1.
		/// </summary>
		public int MaxResults
		{
			get
			{
				return _list.MaxResults;
			}
			set
			{
				_list.MaxResults = value;
			}
		}
		#endregion

		#region Rendering
		/// <summary>
		/// Created in the constructor and owned by this atom; it is disposed and set to null in
		/// Dispose.
		/// </summary>
		private SlotResultList _list;

		public static string XmlNode_Object = "SearchBox";

		public override string XmlNode_ObjectProp
		{
			get { return XmlNode_Object; }
		}
		#endregion

		#region Populator Override
		public override void RecurAddingDesignModeAtoms(ref List<Atom> atoms)
		{
			// No children currently
			atoms.Add(this);
		}

		public override System.Collections.IEnumerator GetPropertyEnumerator()
		{
			return _properties.GetEnumerator();
		}

		/// <summary>
		/// Entries shown in the property pane with their display groups; GetPropertyEnumerator
		/// returns them in this order.
		/// </summary>
		private PropertyPaneProperty[] _properties = new PropertyPaneProperty[] 
		{
			new PropertyPaneProperty("Hidden", DisplayGroup.Basic),
			new PropertyPaneProperty("Disabled", DisplayGroup.State),
			new PropertyPaneProperty("Locked", DisplayGroup.Security),
			new PropertyPaneProperty("Name", DisplayGroup.Identity),
			new PropertyPaneProperty("Events", DisplayGroup.Actions),
			new PropertyPaneProperty("VocabularyList", DisplayGroup.TextControl),
			new PropertyPaneProperty("Sort", DisplayGroup.Hidden),
			new PropertyPaneProperty("MaxResults", DisplayGroup.Hidden),
			new PropertyPaneProperty("ShowSymbols", DisplayGroup.Hidden),
			new PropertyPaneProperty("SpeakText", DisplayGroup.Hidden),
			new PropertyPaneProperty("InsertText", DisplayGroup.Hidden)
		};
		#endregion

		public SearchBox(MainWindow mainWindow) : base(mainWindow)
		{
			Capabilities = Capability.Editable | Capability.Modifiable | Capability.Movable | Capability.Saveable | Capability.Focusable | Capability.Sizable;

			_list = new SlotResultList(MainWindow);
			_list.Visible = true;
			// This subscription is what routes list selections into speaking, inserting and the
			// Selected event.
			_list.ItemSelectionChanged += _list_ItemSelectionChanged;
			AddChild(_list);
		}
		#region Events

		public void DoSearch()
		{
			_list.StartSearch();
		}

		private void _list_ItemSelectionChanged(object sender, DvListViewItemSelectionChangedEventArgs e)
		{
			// Deselections return at once, so if the Clear call further down raises events, it
			// triggers nothing more here.
			if (!e.IsSelected)
			{
				return;
			}

			// Speaking and inserting both read the current selection, so they must run before it
			// is cleared.
			if (SpeakingText)
			{
				SpeakSelected();
			}

			if (InsertText)
			{
				InsertSelected();
			}

			// Clearing the selection means choosing the same result again counts as a new
			// selection rather than no change.
			_list.SelectedItems.Clear();
			
			_mainWindow.DiscoverTextFocus();
			
			// Pass the Selected event on to the parent. This allows
			// this atom to function similar to a button.
			HandleEvent(ScriptEventType.Selected);
		}
		#endregion
		#region Event Handling and Drawing Overidables

		protected override void OnDraw(AtomDC dc)
		{

		}

		#region Load and Save overrides

		private readonly string _currentVersion = "1.0";

		/// <summary>
		/// Reads each child element by case-insensitive name, in any order. Unknown elements are
		/// skipped, and the base atom's own element is handed to base.Load. Elements that are
		/// absent leave the current values unchanged.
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
					continue;
				}

				if (String.Equals(iter.Current.Name, "sorting", StringComparison.OrdinalIgnoreCase))
				{
					// AsIs is passed as the fallback value for the sorting attribute.
					Sort = (SlotSortType)TextConverter.Enum(typeof(SlotSortType),
														iter.Current.GetAttribute(XmlAttr_Value, String.Empty),
														SlotSortType.AsIs);
					continue;
				}

				if (String.Equals(iter.Current.Name, "showSymbols", StringComparison.OrdinalIgnoreCase))
				{
					// XmlConvert.ToBoolean accepts true, false, 1 or 0 and throws FormatException
					// otherwise, including when the attribute is missing and GetAttribute returns
					// an empty string.
					ShowSymbols = XmlConvert.ToBoolean(
						iter.Current.GetAttribute(XmlAttr_Value, String.Empty));
					continue;
				}

				if (String.Equals(iter.Current.Name, "speakText", StringComparison.OrdinalIgnoreCase))
				{
					SpeakingText = XmlConvert.ToBoolean(
						iter.Current.GetAttribute(XmlAttr_Value, String.Empty));
					continue;
				}

				if (String.Equals(iter.Current.Name, "insertText", StringComparison.OrdinalIgnoreCase))
				{
					InsertText = XmlConvert.ToBoolean(
						iter.Current.GetAttribute(XmlAttr_Value, String.Empty));
					continue;
				}

				if (String.Equals(iter.Current.Name, "slot", StringComparison.OrdinalIgnoreCase))
				{
					VocabularyList = iter.Current.GetAttribute(XmlAttr_Value, String.Empty);
					continue;
				}

				if (String.Equals(iter.Current.Name, "maxResults", StringComparison.OrdinalIgnoreCase))
				{
					// 0 is passed as the fallback, and the list's clamp turns any value below 1
					// into 1.
					MaxResults = TextConverter.Int(
						iter.Current.GetAttribute(XmlAttr_Value, String.Empty),
						0);
					continue;
				}
			}
			// Fits the child to the loaded bounds only after every element, including the base
			// atom's, has been read.
			CalcRects();

			return true;
		}

		/// <summary>
		/// Writes one SearchBox element holding version and name attributes, then one child element
		/// per setting with a value attribute, then the base atom's data, so Load can find each
		/// part by name. Booleans are written with XmlConvert so they read back through
		/// XmlConvert.ToBoolean.
		/// </summary>
		public override void Save(XmlWriter outputWriter)
		{
			outputWriter.WriteStartElement(XmlNode_Object);
			outputWriter.WriteAttributeString("version", _currentVersion);
			outputWriter.WriteAttributeString(XmlNode_Name, this.Name);

			outputWriter.WriteStartElement("sorting");
			outputWriter.WriteAttributeString(XmlAttr_Value, Sort.ToString());
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("showSymbols");
			outputWriter.WriteAttributeString(XmlAttr_Value, XmlConvert.ToString(ShowSymbols));
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("speakText");
			outputWriter.WriteAttributeString(XmlAttr_Value, XmlConvert.ToString(SpeakingText));
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("insertText");
			outputWriter.WriteAttributeString(XmlAttr_Value, XmlConvert.ToString(InsertText));
			outputWriter.WriteEndElement();
			
			outputWriter.WriteStartElement("slot");
			outputWriter.WriteAttributeString(XmlAttr_Value, VocabularyList);
			outputWriter.WriteEndElement();

			outputWriter.WriteStartElement("maxResults");
			outputWriter.WriteAttributeString(XmlAttr_Value, MaxResults.ToString());
			outputWriter.WriteEndElement();

			base.Save(outputWriter);
			outputWriter.WriteEndElement();
		}
		#endregion

		public override void OnActivate(bool bActivate)
		{
			// Activation outside design mode starts a fresh search, which resets the list's
			// history to its configured slot.
			if (bActivate && Mode != ApplicationMode.Design)
			{
				DoSearch();
			}
		}

		public override void OnModeChanged(ApplicationMode oldMode, ApplicationMode newMode)
		{
			// Only the design-to-use transition starts a search, and it runs before the base
			// handler sees the mode change.
			if (oldMode == ApplicationMode.Design && newMode == ApplicationMode.Use)
			{
				DoSearch();
			}
			base.OnModeChanged(oldMode, newMode);
		}

		public override void DiscoverExportDependencies(IExportDiscovery exportDiscovery)
		{
			// Registers the list's slot as an export dependency; this is skipped once the list has
			// been disposed.
			if (_list != null)
			{
				exportDiscovery.AddSlot(_list.Slot);
			}
			base.DiscoverExportDependencies(exportDiscovery);
		}

		#endregion
		public void Refresh()
		{
			_list.Refresh();
		}

		#region Private Helper methods
		private void CalcRects()
		{
			_list.BoundingBox = LocalRect;
		}

		/// <summary>
		/// Acts only when exactly one item is selected and its Tag is a SearchResult with a
		/// non-empty BestString.
		/// </summary>
		private void SpeakSelected()
		{
			if (_list.SelectedItems == null || _list.SelectedItems.Count != 1)
			{
				return;
			}

			SearchResult result = _list.SelectedItems[0].Tag as SearchResult;
			if (result == null)
			{
				return;
			}

			if (result.BestString != null && result.BestString.Length > 0)
			{
				_mainWindow.AppMngr.ProcessAndSpeakText(null, result.BestString, true, false);
			}
		}

		/// <summary>
		/// Uses the same single-selection rule as SpeakSelected. A symbol reference is built only
		/// when the result forces a symbol and the main window accepts symbol insertion for this
		/// text. Otherwise null is passed, with symbolRef == null as the fourth argument. The
		/// resolved text and its modifier string are then inserted together.
		/// </summary>
		private void InsertSelected()
		{
			if (_list.SelectedItems == null || _list.SelectedItems.Count != 1)
			{
				return;
			}

			SearchResult result = _list.SelectedItems[0].Tag as SearchResult;
			if (result == null)
			{
				return;
			}

			string resultString = result.BestString;
			if (resultString != null && resultString.Length > 0)
			{
				string modifierString;
				SymbolReference symbolRef;

				if (result.ForceSymbol != null && _mainWindow.DoSymbolButtonTextInsertion(true, resultString))
				{
					symbolRef = new SymbolReference(result.ForceSymbol, result.ResultSense, true);
				}
				else
				{
					symbolRef = null;
				}

				resultString = MessageWindow.ResolveEmbeddedSlots(_mainWindow, resultString, symbolRef, symbolRef == null, out modifierString);
				_mainWindow.InsertMsgWndText(resultString, modifierString);
			}
		}
		#endregion

		#region IDisposable
		private bool _disposed = false;
		/// <summary>
		/// Base disposal runs first. The flag ensures the list is disposed only once, even if
		/// Dispose is called again.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (!_disposed)
			{
				if (disposing)
				{
					if (_list != null)
					{
						_list.Dispose();
						_list = null;
					}
				}
				_disposed = true;
			}
		}
		#endregion

		#region AtomSerializer object overideables
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			// A source of another type is ignored entirely, including the base copy. Settings are
			// copied after the base, then the child list is re-fitted.
			SearchBox sourceObj = sourceAtom as SearchBox;
			if (sourceObj == null)
				return;

			base.CopyOrClone(sourceAtom, isCopy, fullCopy);

			Sort = sourceObj.Sort;
			MaxResults = sourceObj.MaxResults;
			ShowSymbols = sourceObj.ShowSymbols;
			SpeakingText = sourceObj.SpeakingText;
			InsertText = sourceObj.InsertText;
			VocabularyList = sourceObj.VocabularyList;

			CalcRects();
		}
		#endregion
	}
}
