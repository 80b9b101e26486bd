using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using PelteMex.LWData;
using ProjectSys;
using PelteMex.Themes;
using PelteMex.Core;
using PelteMex.WinControls;

namespace PelteMex.Atom
{
	/// <summary>
	/// Summary description for Hotspot.
	/// </summary>
	/*! <category>PelteMex.Atom</category> <namespace>PelteMex.Atom</namespace> <classtype>AtlasNoDesc</classtype> */
	public class Hotspot : Button
	{
		private readonly string _currentVersion = "1.0";
		public static string XmlNode_Object = "Hotspot";

		public override string XmlNode_ObjectProp => XmlNode_Object;

		public override string FriendlyObjectName => "Hot Spot";

		public static int INTERLEAVE_LINE_WIDTH = 1; // width in pixels of each alternating color in the border (8 pixels is a good number to start with)
		// animated border properties
		public static Color INTERLEAVE_COLOR1 = Color.White;
		public static Color INTERLEAVE_COLOR2 = Color.Black;

		public override IEnumerator GetPropertyEnumerator()
		{
			yield return new PropertyPaneProperty("Disabled", PropertyDescId.DisabledStr);
			yield return new PropertyPaneProperty("Name", PropertyDescId.NameStr);
			yield return new PropertyPaneProperty("Events", PropertyDescId.EventStr);
			yield return new PropertyPaneProperty("AudioCue", PropertyDescId.None);
		}

		public Hotspot(MainWindow mainWindow) : base(mainWindow, new Rectangle(), PelteMex.Themes.ShapeType.Rectangle, Color.Transparent, Color.Transparent, 0)
		{
			// set new capabilities
			Capabilities =
				Capability.Selectable | Capability.Editable | 
				Capability.Modifiable | Capability.Movable |
				Capability.Saveable | Capability.Sizable;
		}

		public Hotspot(MainWindow mainWindow, XPathNavigator node, bool bDisplay) : base(mainWindow,node,bDisplay)
		{
			// add capabilities to be movable and sizable
			Capabilities =
				Capability.Selectable | Capability.Editable | 
				Capability.Modifiable | Capability.Movable |
				Capability.Saveable | Capability.Sizable;
		}

		protected override void OnDraw(AtomDC dc)
		{
			// At run time a hotspot draws nothing, so it stays invisible but can still be clicked.
			if(Mode == ApplicationMode.Use)
				return;

			// draw animated border
			ThemeHelper.DrawInterleaveBorder(dc.Graphics,LocalRect,INTERLEAVE_LINE_WIDTH,INTERLEAVE_COLOR1,INTERLEAVE_COLOR2);
		}
		// Load from a file
		public override bool Load(XPathNavigator node, bool bDisplay)
		{
			// get the file format version number
			string version = node.GetAttribute("version", string.Empty);
			
			XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);
			// Only "button" child elements are passed to the base loader, compared without regard
			// to case. The version attribute is read but not checked, and other children are
			// skipped.
			while(iterator.MoveNext()) 
			{			
				if(string.Equals(iterator.Current.Name, "button", StringComparison.OrdinalIgnoreCase))
				{
					base.Load(iterator.Current, bDisplay);
				}
			}

			return true;
		}

		// Save to a file
		public override void Save(XmlWriter outputWriter)
		{
			//! Save XmlNode_Object as node name
			outputWriter.WriteStartElement("Hotspot");

			// The version is written before base.Save so it stays an attribute of the Hotspot
			// element, ahead of any child elements.
			outputWriter.WriteAttributeString("version", _currentVersion);

			//! Call base.Save()
			base.Save(outputWriter);

			outputWriter.WriteEndElement();
		}
		
		protected override void CopyOrClone(Atom sourceAtom, bool isCopy, bool fullCopy)
		{
			Hotspot source = sourceAtom as Hotspot;
			// A source that is not a Hotspot is ignored completely, so the base state is not
			// copied either.
			if(source == null)
				return;

			base.CopyOrClone(sourceAtom,isCopy,fullCopy);
		}
	}
}
