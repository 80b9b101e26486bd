/*
 * Holds one script value and reads and writes it as a single var element. The Value setter turns
 * every whole number into a double, so Save only ever has to write the number form. A script-type
 * value (AseType) takes its class name and text from its own Save and is rebuilt through
 * AseType.CreateByClassName when loaded. Clone copies such a value so two variables never share
 * one.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using PelteMex.AseCore.Engine;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A variable holding one value: text, a number (double), a boolean, null or a script type
	/// (AseType). Saved as &lt;var type="..." value="..."/&gt;, a script type as &lt;var
	/// class="..." value="..."/&gt; with the text its Save gives.
	/// </summary>
	public class AseSingleVar : AseVariable
	{
		private object _value;

		public AseSingleVar()
		{
		}

		public AseSingleVar(object value)
		{
			Value = value;
		}

		/// <summary>
		/// Whole numbers of any .NET type are kept as doubles, the script's one number type.
		/// </summary>
		public override object Value
		{
			get { return _value; }
			set
			{
				// Only these types are converted; a double passes through as it is. For example,
				// an int 3 becomes 3.0, so Save writes type="number".
				if (value is int || value is long || value is short || value is byte || value is float || value is decimal || value is uint)
					value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				_value = value;
			}
		}

		public override AseVariable Clone()
		{
			AseType type = _value as AseType;
			// Only an AseType is cloned; strings, doubles and bools are kept as they are.
			return new AseSingleVar(type != null ? type.Clone() : _value);
		}

		public override bool Load(XPathNavigator node)
		{
			string type = node.GetAttribute("type", string.Empty);
			string className = node.GetAttribute("class", string.Empty);
			string valStr = node.GetAttribute("value", string.Empty);
			// Cleared first, so a load that fails on a bad number leaves the variable null.
			_value = null;
			// A class attribute takes precedence over any type attribute.
			if (className.Length > 0)
			{
				AseType aseType = AseType.CreateByClassName(className);
				if (aseType == null || !aseType.Load(node, valStr))
					return false;
				_value = aseType;
				return true;
			}
			switch (type)
			{
				case "number":
					double d;
					if (!double.TryParse(valStr, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
						return false;
					_value = d;
					break;
				case "bool":
					// Any text other than "true", in any case, reads as false.
					_value = string.Equals(valStr, "true", StringComparison.OrdinalIgnoreCase);
					break;
				case "null":
					break;
				// "string" and any unknown type keep the raw attribute text.
				default:
					_value = valStr;
					break;
			}
			return true;
		}

		public override void Save(XmlWriter writer)
		{
			AseType aseType = _value as AseType;
			string className = null, valStr = null;
			if (aseType != null)
			{
				className = aseType.GetType().Name;
				// The type's Save gives the value text and may change the class name that is
				// written.
				aseType.Save(writer, out valStr, ref className);
			}
			writer.WriteStartElement("var");
			if (aseType != null)
			{
				writer.WriteAttributeString("class", className);
				writer.WriteAttributeString("value", valStr ?? "");
			}
			else if (_value == null)
				writer.WriteAttributeString("type", "null");
			else if (_value is bool)
			{
				writer.WriteAttributeString("type", "bool");
				writer.WriteAttributeString("value", (bool)_value ? "true" : "false");
			}
			else if (_value is double)
			{
				writer.WriteAttributeString("type", "number");
				// "R" gives text that double.TryParse in Load reads back to the same double.
				writer.WriteAttributeString("value", ((double)_value).ToString("R", CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteAttributeString("type", "string");
				// Any other value is saved by its ToString and loads back as a string.
				writer.WriteAttributeString("value", _value.ToString());
			}
			writer.WriteEndElement();
		}
	}
}
