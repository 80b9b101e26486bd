using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// ELSE: the last branch of an IF.
	/// </summary>
	public class AstElse : AstNode
	{
		public AstElse(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.Else; } }
		public override System.Drawing.Color Color { get { return KeywordColor; } }

		public AstNode ExecNode { get; set; }
	}
}
