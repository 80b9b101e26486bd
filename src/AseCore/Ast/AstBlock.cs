using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A list of statements, held as children in source order.
	/// </summary>
	public class AstBlock : AstNode
	{
		public AstBlock()
		{
		}

		public AstBlock(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.Block; } }
	}
}
