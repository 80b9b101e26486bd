using System;
using System.Xml;
using System.Xml.XPath;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// What a script variable holds: one value (AseSingleVar), a list (AseListVar) or a table
	/// (AseTableVar). Saved as a "var", "list" or "table" element.
	/// </summary>
	public abstract class AseVariable
	{
		/// <summary>
		/// The value; a list or a table is its own value.
		/// </summary>
		public abstract object Value { get; set; }

		public abstract AseVariable Clone();

		/// <summary>
		/// Reads the variable from its element.
		/// </summary>
		public abstract bool Load(XPathNavigator node);

		/// <summary>
		/// Writes the variable as one element.
		/// </summary>
		public abstract void Save(XmlWriter writer);

		public override string ToString()
		{
			return AstOperator.ToText(Value);
		}

		/// <summary>
		/// A value as a variable: a list or table stays itself, anything else is held by a new
		/// AseSingleVar.
		/// </summary>
		public static AseVariable FromValue(object value)
		{
			AseVariable var = value as AseVariable;
			return var ?? new AseSingleVar(value);
		}

		/// <summary>
		/// Reads whichever kind of variable the element is; null for an unknown element.
		/// </summary>
		public static AseVariable LoadElement(XPathNavigator node)
		{
			AseVariable var = null;
			if (string.Equals(node.Name, "var", StringComparison.OrdinalIgnoreCase))
				var = new AseSingleVar();
			else if (string.Equals(node.Name, "list", StringComparison.OrdinalIgnoreCase))
				var = new AseListVar();
			else if (string.Equals(node.Name, "table", StringComparison.OrdinalIgnoreCase))
				var = new AseTableVar();
			if (var != null && !var.Load(node))
				return null;
			return var;
		}
	}
}
