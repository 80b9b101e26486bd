using System;
using System.Globalization;
using PelteMex.AseCore.Engine;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// An operator; the node string is the operator as written (+, -, *, /, %, ^, =, &lt;&gt;, &lt;,
	/// &gt;, &lt;=, &gt;=, AND, OR, NOT). Also holds the value rules the operators share.
	/// </summary>
	public abstract class AstOperator : AstNode
	{
		protected AstOperator(string op)
		{
			_nodeString = op;
		}

		public override AstType Type { get { return AstType.Operator; } }
		public override System.Drawing.Color Color { get { return OperatorColor; } }

		public abstract AstOperatorType OpType { get; }

		/// <summary>
		/// The operator text in upper case without spaces, for matching.
		/// </summary>
		protected string Op { get { return (_nodeString ?? "").Trim().ToUpperInvariant(); } }

		/// <summary>
		/// Truth of a value: false for null, false, 0, an empty string and "false"/"no"; true
		/// otherwise.
		/// </summary>
		public static bool IsTrue(object value)
		{
			if (value == null)
				return false;
			if (value is bool)
				return (bool)value;
			if (value is string)
			{
				string s = ((string)value).Trim();
				return s.Length > 0 && !s.Equals("false", StringComparison.OrdinalIgnoreCase) &&
					!s.Equals("no", StringComparison.OrdinalIgnoreCase) && s != "0";
			}
			if (value is IConvertible)
			{
				try { return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0; }
				catch (Exception) { return true; }
			}
			return true;
		}

		/// <summary>
		/// A value as a number; null when it is not one. Strings holding a number count.
		/// </summary>
		public static double? ToNumber(object value)
		{
			if (value == null || value is bool)
				return null;
			if (value is string)
			{
				double d;
				if (double.TryParse(((string)value).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return d;
				return null;
			}
			if (value is IConvertible && !(value is char) && !(value is DateTime))
			{
				try { return Convert.ToDouble(value, CultureInfo.InvariantCulture); }
				catch (Exception) { return null; }
			}
			return null;
		}

		/// <summary>
		/// A value as script text: numbers without trailing zeros, booleans as TRUE/FALSE.
		/// </summary>
		public static string ToText(object value)
		{
			if (value == null)
				return "";
			if (value is double || value is float || value is decimal)
				return Convert.ToDouble(value).ToString(CultureInfo.InvariantCulture);
			if (value is bool)
				return (bool)value ? "TRUE" : "FALSE";
			return value.ToString();
		}
	}
}
