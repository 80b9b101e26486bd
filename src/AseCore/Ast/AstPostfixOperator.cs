using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// An operator written after its operand; the one child is the operand.
	/// </summary>
	public class AstPostfixOperator : AstOperator
	{
		public AstPostfixOperator(string op)
			: base(op)
		{
		}

		public override AstOperatorType OpType { get { return AstOperatorType.Postfix; } }
		public AstNode TargetNode { get { return Children.First; } }
	}
}
