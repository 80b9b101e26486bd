/*
 * Wraps the base atom's serialized form in a versioned atomClosed element. Save writes the wrapper
 * with a version attribute and lets the base class write inside it. Load scans the child elements
 * and hands each one whose name matches the base element name, compared without regard to case, to
 * the base loader.
 */
using System;
using System.Xml;
using System.Xml.XPath;


namespace PelteMex
{
	namespace Atom
	{
		public abstract class AtomClosed : Atom
		{
			private readonly string _currentVersion = "1.0";

			public static string XmlNode_Object = "atomClosed";
			
			public AtomClosed(MainWindow mainWindow)
				: base(mainWindow)
			{
			}

			public override string XmlNode_ObjectProp
			{
				get { return XmlNode_Object; }
			}

			/// <summary>
			/// Always returns true, even when no child matches; the version attribute is not read
			/// here.
			/// </summary>
			public override bool Load(XPathNavigator node, bool bDisplay)
			{
				XPathNodeIterator iterator = node.SelectChildren(XPathNodeType.Element);

				while(iterator.MoveNext())
				{
					if(String.Equals(iterator.Current.Name, base.XmlNode_ObjectProp, StringComparison.OrdinalIgnoreCase))
					{
						// this is the leaf node
						base.Load(iterator.Current, bDisplay);
					}
				}

				return true;
			}

			public override void Save(XmlWriter outputWriter)
			{
				outputWriter.WriteStartElement(XmlNode_Object);
				outputWriter.WriteAttributeString("version", _currentVersion);

				base.Save(outputWriter);

				outputWriter.WriteEndElement();
			}
		}
	}
}
