/*
 * Describes one table column and reads and writes it as a col element with an optional cnst child
 * for its constraint. Name, description, value type and width are saved. DisplayIndex is neither
 * saved nor loaded, so it is -1 after loading unless set afterwards. The copy constructor also
 * copies the constraint, so two columns never share one.
 */
using System;
using System.Xml;
using System.Xml.XPath;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A table column: name, description, value type and constraint, and its width and position
	/// in the table editor's grid.
	/// </summary>
	public class AseTableColumn
	{
		public AseTableColumn()
		{
			ValueType = AseValueType.None;
			Constraint = new AseVarConstraint();
			Width = 100;
			// -1 until a position is set.
			DisplayIndex = -1;
		}

		public AseTableColumn(string name, string description, AseValueType valueType, AseVarConstraint constraint, int width)
		{
			Name = name;
			Description = description;
			ValueType = valueType;
			// Copies the constraint, or makes an empty one for null, so that later edits to one
			// column do not reach another.
			Constraint = constraint == null ? new AseVarConstraint() : new AseVarConstraint(constraint);
			Width = width;
			DisplayIndex = -1;
		}

		/// <summary>
		/// Copies every property, DisplayIndex included.
		/// </summary>
		public AseTableColumn(AseTableColumn col)
			: this(col.Name, col.Description, col.ValueType, col.Constraint, col.Width)
		{
			DisplayIndex = col.DisplayIndex;
		}

		public string Name { get; set; }
		public string Description { get; set; }
		public AseValueType ValueType { get; set; }
		public AseVarConstraint Constraint { get; set; }
		public int Width { get; set; }
		public int DisplayIndex { get; set; }

		internal void Save(XmlWriter writer)
		{
			writer.WriteStartElement("col");
			writer.WriteAttributeString("name", Name ?? "");
			writer.WriteAttributeString("desc", Description ?? "");
			// Written as the enum name; Load reads it back without regard to case.
			writer.WriteAttributeString("type", ValueType.ToString());
			writer.WriteAttributeString("width", Width.ToString());
			if (Constraint != null)
				Constraint.Save(writer);
			writer.WriteEndElement();
		}

		internal void Load(XPathNavigator node)
		{
			Name = node.GetAttribute("name", string.Empty);
			Description = node.GetAttribute("desc", string.Empty);
			// A missing or unknown type becomes Text here, not the None that the default
			// constructor uses.
			try { ValueType = (AseValueType)Enum.Parse(typeof(AseValueType), node.GetAttribute("type", string.Empty), true); }
			catch (ArgumentException) { ValueType = AseValueType.Text; }
			int width;
			// Width stays as it was when the attribute is missing or not a whole number.
			if (int.TryParse(node.GetAttribute("width", string.Empty), out width))
				Width = width;
			XPathNavigator cnst = node.SelectSingleNode("cnst");
			// Loads into the existing Constraint object rather than making a new one.
			if (cnst != null)
				Constraint.Load(cnst);
		}
	}
}
