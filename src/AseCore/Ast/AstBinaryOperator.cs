/*
 * Evaluates a two-operand script expression once both child nodes exist, evaluating the left side
 * first. AND and OR finish early, while comparisons and + accept any values. The remaining
 * operators need both sides converted to numbers. Every failure is raised as an AseScriptException
 * tied to this node, so it carries its line.
 */
using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// left op right. + adds numbers and joins anything else as text; = and &lt;&gt; compare, as do
	/// &lt; &gt; &lt;= &gt;=, through the context's ordering (numbers by value, text without regard
	/// to case); AND and OR look at the right side only when they need it.
	/// </summary>
	public class AstBinaryOperator : AstOperator
	{
		public AstBinaryOperator(string op)
			: base(op)
		{
		}

		public override AstOperatorType OpType { get { return AstOperatorType.Binary; } }
		public AstNode LhNode { get { return Children.First; } }
		public AstNode RhNode { get { return Children.First == null ? null : Children.First.Next; } }

		public override object Evaluate(IAstExecContext context)
		{
			if (LhNode == null || RhNode == null)
				throw new AseScriptException("The operator " + NodeString + " needs a value on each side", this);
			string op = Op;
			object lh = LhNode.Evaluate(context);
			// When the left side is false, AND never evaluates the right node, and any side
			// effects there don't run; OR skips it when the left is true.
			if (op == "AND" || op == "&&")
				return IsTrue(lh) && IsTrue(RhNode.Evaluate(context));
			if (op == "OR" || op == "||")
				return IsTrue(lh) || IsTrue(RhNode.Evaluate(context));

			object rh = RhNode.Evaluate(context);
			switch (op)
			{
				case "=":
				case "==":
					return AreEqual(context, lh, rh);
				case "<>":
				case "!=":
					return !AreEqual(context, lh, rh);
				case "<":
					return context.Compare(lh, rh) < 0;
				case ">":
					return context.Compare(lh, rh) > 0;
				case "<=":
					return context.Compare(lh, rh) <= 0;
				case ">=":
					return context.Compare(lh, rh) >= 0;
				case "+":
					{
						double? a = ToNumber(lh), b = ToNumber(rh);
						// Two strings are always joined, even if both read as numbers: "2" + "3"
						// gives "23". A number and a convertible string add as numbers.
						if (a != null && b != null && !(lh is string && rh is string))
							return a.Value + b.Value;
						return ToText(lh) + ToText(rh);
					}
			}

			// Only operators matched by neither switch reach here. For an unknown operator with
			// non-numeric sides, the "needs numbers" error comes first.
			double? x = ToNumber(lh), y = ToNumber(rh);
			if (x == null || y == null)
				throw new AseScriptException("The operator " + NodeString + " needs numbers", this);
			switch (op)
			{
				case "-": return x.Value - y.Value;
				case "*": return x.Value * y.Value;
				case "/":
					// Checking for zero here raises a script error instead of letting the double
					// division yield infinity or NaN.
					if (y.Value == 0)
						throw new AseScriptException("Division by zero", this);
					return x.Value / y.Value;
				case "%":
					if (y.Value == 0)
						throw new AseScriptException("Division by zero", this);
					return x.Value % y.Value;
				case "^": return Math.Pow(x.Value, y.Value);
			}
			throw new AseScriptException("Unknown operator " + NodeString, this);
		}

		private static bool AreEqual(IAstExecContext context, object lh, object rh)
		{
			// A null equals only another null. Only = and <> skip context.Compare for null; the
			// ordering operators still pass nulls to it.
			if (lh == null || rh == null)
				return lh == null && rh == null;
			return context.Compare(lh, rh) == 0;
		}
	}
}
