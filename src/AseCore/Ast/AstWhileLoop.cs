using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// LOOP WHILE condition: the body runs again as long as its one child, the condition, holds.
	/// </summary>
	public class AstWhileLoop : AstLoop
	{
		public AstWhileLoop(AstFlag flags)
			: base(flags)
		{
		}

		public override AstLoopType LoopType { get { return AstLoopType.While; } }
		public AstNode ExpressionNode { get { return Children.First; } }
	}
}
