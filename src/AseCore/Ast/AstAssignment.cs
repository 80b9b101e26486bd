using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// target = value: its children are the target (a variable) and the value expression. The
	/// scope (LOCAL, GLOBAL or neither) is the target variable's ExplicitScope.
	/// </summary>
	public class AstAssignment : AstNode
	{
		public AstAssignment(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.Assignment; } }
		public override System.Drawing.Color Color { get { return KeywordColor; } }

		public AstNode TargetNode { get { return ChildAt(0); } }
		public AstNode ExpressionNode { get { return ChildAt(1); } }
	}
}
