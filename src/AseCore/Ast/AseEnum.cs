using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A named list of values that a project's variables may be limited to. Saved as &lt;enum
	/// name="..."&gt; with an &lt;item value="..." text="..."/&gt; a value.
	/// </summary>
	public class AseEnum : IEnumerable<AseEnumLocalizedValuePair>
	{
		private List<AseEnumLocalizedValuePair> _values = new List<AseEnumLocalizedValuePair>();

		public string Name { get; set; }

		public int Count { get { return _values.Count; } }

		public AseEnumLocalizedValuePair this[int idx] { get { return _values[idx]; } }

		/// <summary>
		/// Adds a value; with no display text the value is shown as it is.
		/// </summary>
		public void Add(string valueText, string localizedText)
		{
			_values.Add(new AseEnumLocalizedValuePair(valueText, localizedText ?? valueText));
		}

		public void Clear()
		{
			_values.Clear();
		}

		public bool Load(XPathNavigator node)
		{
			Name = node.GetAttribute("name", string.Empty);
			if (string.IsNullOrEmpty(Name))
				return false;
			_values.Clear();
			XPathNodeIterator iter = node.SelectChildren("item", string.Empty);
			while (iter.MoveNext())
			{
				string text = iter.Current.GetAttribute("text", string.Empty);
				Add(iter.Current.GetAttribute("value", string.Empty), text.Length > 0 ? text : null);
			}
			return true;
		}

		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement("enum");
			writer.WriteAttributeString("name", Name ?? "");
			foreach (AseEnumLocalizedValuePair pair in _values)
			{
				writer.WriteStartElement("item");
				writer.WriteAttributeString("value", pair.ValueText ?? "");
				writer.WriteAttributeString("text", pair.LocalizedText ?? "");
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		public IEnumerator<AseEnumLocalizedValuePair> GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
