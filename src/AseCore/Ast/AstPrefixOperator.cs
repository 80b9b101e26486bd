/*
 * Evaluates a unary minus or a logical NOT. Its single child is evaluated first.
 */
using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// -value or NOT value; the one child is the operand.
	/// </summary>
	public class AstPrefixOperator : AstOperator
	{
		public AstPrefixOperator(string op)
			: base(op)
		{
		}

		public override AstOperatorType OpType { get { return AstOperatorType.Prefix; } }
		public AstNode TargetNode { get { return Children.First; } }

		public override object Evaluate(IAstExecContext context)
		{
			// A node with no child evaluates as null, so "-" then throws and NOT gives
			// !IsTrue(null).
			object value = TargetNode == null ? null : TargetNode.Evaluate(context);
			if (Op == "-")
			{
				double? d = ToNumber(value);
				if (d == null)
					throw new AseScriptException("Only a number can be negated", this);
				return -d.Value;
			}
			// Every operator other than "-" is taken as NOT, whether it is "!" or the word form
			// "NOT ".
			return !IsTrue(value);
		}
	}
}
