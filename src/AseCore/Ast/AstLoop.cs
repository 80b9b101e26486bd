using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A loop; its body follows it in the block up to the matching END.
	/// </summary>
	public abstract class AstLoop : AstNode
	{
		protected AstLoop(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.Loop; } }
		public override System.Drawing.Color Color { get { return KeywordColor; } }
		public override bool IsEndableBlock { get { return true; } }

		public abstract AstLoopType LoopType { get; }
		public AstNode ExecNode { get; set; }
	}
}
