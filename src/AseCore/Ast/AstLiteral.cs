using System;
using System.Globalization;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A constant: a string, a number, TRUE/YES, FALSE/NO or NULL. The node string keeps the text
	/// as written (a string without its quotes and escapes).
	/// </summary>
	public class AstLiteral : AstNode
	{
		private AstLiteralType _literalType;

		public AstLiteral(AstLiteralType literalType, string text)
		{
			_literalType = literalType;
			_nodeString = text;
		}

		public override AstType Type { get { return AstType.Literal; } }
		public override System.Drawing.Color Color { get { return LiteralColor; } }

		public AstLiteralType LiteralType { get { return _literalType; } }

		/// <summary>
		/// Numbers are doubles, read with the invariant culture.
		/// </summary>
		public object Value
		{
			get
			{
				switch (_literalType)
				{
					case AstLiteralType.True: return true;
					case AstLiteralType.False: return false;
					case AstLiteralType.String: return _nodeString ?? "";
					case AstLiteralType.Number: return double.Parse(_nodeString, NumberStyles.Float, CultureInfo.InvariantCulture);
					default: return null;
				}
			}
		}

		public override object Evaluate(IAstExecContext context)
		{
			return Value;
		}
	}
}
