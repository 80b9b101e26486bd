using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A list variable: elements counted from 1, each an AseVariable, and the type of value the
	/// list is meant to hold. Saved as &lt;list type="..."&gt; with one element a member.
	/// </summary>
	public class AseListVar : AseVariable
	{
		protected List<AseVariable> _items = new List<AseVariable>();
		private AseValueType _valueType = AseValueType.Unknown;

		public AseListVar()
		{
		}

		public AseListVar(IEnumerable<string> values)
		{
			if (values != null)
				foreach (string value in values)
					_items.Add(new AseSingleVar(value));
		}

		public AseValueType ValueType
		{
			get { return _valueType; }
			set { _valueType = value; }
		}

		public int Count { get { return _items.Count; } }

		public override object Value
		{
			get { return this; }
			set { throw new InvalidOperationException("A list takes its values one element at a time"); }
		}

		/// <summary>
		/// The value at idx (from 1); null outside the list.
		/// </summary>
		public object GetElement(int idx)
		{
			if (idx < 1 || idx > _items.Count || _items[idx - 1] == null)
				return null;
			return _items[idx - 1].Value;
		}

		/// <summary>
		/// Sets the value at idx (from 1), growing the list with empty elements to reach it. A list
		/// or table value is stored as the element itself.
		/// </summary>
		public void SetElement(int idx, object value)
		{
			if (idx < 1)
				throw new ArgumentOutOfRangeException("idx", "List elements count from 1");
			while (_items.Count < idx)
				_items.Add(new AseSingleVar());
			_items[idx - 1] = FromValue(value);
		}

		public void Add(object value)
		{
			_items.Add(FromValue(value));
		}

		public void Clear()
		{
			_items.Clear();
		}

		public IEnumerable<AseVariable> EnumItems()
		{
			return _items;
		}

		public void SetValues(AseVariable[] values)
		{
			_items = new List<AseVariable>(values);
		}

		public override AseVariable Clone()
		{
			AseListVar list = (AseListVar)MemberwiseClone();
			list._items = new List<AseVariable>(_items.Count);
			foreach (AseVariable item in _items)
				list._items.Add(item == null ? null : item.Clone());
			return list;
		}

		public override bool Load(XPathNavigator node)
		{
			_items.Clear();
			string type = node.GetAttribute("type", string.Empty);
			if (type.Length > 0)
			{
				try { _valueType = (AseValueType)Enum.Parse(typeof(AseValueType), type, true); }
				catch (ArgumentException) { }
			}
			return LoadItems(node, _items);
		}

		internal static bool LoadItems(XPathNavigator node, List<AseVariable> items)
		{
			XPathNodeIterator iter = node.SelectChildren(XPathNodeType.Element);
			while (iter.MoveNext())
			{
				AseVariable item = LoadElement(iter.Current);
				if (item == null)
					return false;
				items.Add(item);
			}
			return true;
		}

		public override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("list");
			writer.WriteAttributeString("type", _valueType.ToString());
			SaveItems(writer);
			writer.WriteEndElement();
		}

		protected void SaveItems(XmlWriter writer)
		{
			foreach (AseVariable item in _items)
				(item ?? new AseSingleVar()).Save(writer);
		}

		public override string ToString()
		{
			List<string> texts = new List<string>(_items.Count);
			foreach (AseVariable item in _items)
				texts.Add(item == null ? "" : item.ToString());
			return string.Join(", ", texts.ToArray());
		}
	}
}
