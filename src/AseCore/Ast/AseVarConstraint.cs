using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// Limits on what a variable may hold, used by the editors: a number range (shown as a field
	/// or as a list of the numbers), or the values of a named enum. Saved as &lt;cnst&gt;.
	/// </summary>
	public class AseVarConstraint
	{
		public AseVarConstraint()
		{
			Type = AseVarConstraintType.None;
		}

		public AseVarConstraint(AseVarConstraint other)
		{
			Copy(other);
		}

		public AseVarConstraintType Type { get; set; }
		public int MinValue { get; set; }
		public int MaxValue { get; set; }
		public string EnumName { get; set; }

		public void Copy(AseVarConstraint other)
		{
			if (other == null)
			{
				Type = AseVarConstraintType.None;
				MinValue = MaxValue = 0;
				EnumName = null;
				return;
			}
			Type = other.Type;
			MinValue = other.MinValue;
			MaxValue = other.MaxValue;
			EnumName = other.EnumName;
		}

		public void Load(XPathNavigator node)
		{
			try { Type = (AseVarConstraintType)Enum.Parse(typeof(AseVarConstraintType), node.GetAttribute("type", string.Empty), true); }
			catch (ArgumentException) { Type = AseVarConstraintType.None; }
			int value;
			if (int.TryParse(node.GetAttribute("min", string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				MinValue = value;
			if (int.TryParse(node.GetAttribute("max", string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				MaxValue = value;
			string enumName = node.GetAttribute("enum", string.Empty);
			EnumName = enumName.Length > 0 ? enumName : null;
		}

		/// <summary>
		/// A constraint of type None writes nothing.
		/// </summary>
		public void Save(XmlWriter writer)
		{
			if (Type == AseVarConstraintType.None)
				return;
			writer.WriteStartElement("cnst");
			writer.WriteAttributeString("type", Type.ToString());
			writer.WriteAttributeString("min", MinValue.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("max", MaxValue.ToString(CultureInfo.InvariantCulture));
			if (!string.IsNullOrEmpty(EnumName))
				writer.WriteAttributeString("enum", EnumName);
			writer.WriteEndElement();
		}
	}
}
