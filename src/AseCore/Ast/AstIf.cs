using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// IF condition. Its one child is the condition. The lines it guards follow it in the block
	/// up to the matching ELSEIF, ELSE or END; TrueNode and FalseNode are set only for a tree
	/// built with the branches hung below the IF.
	/// </summary>
	public class AstIf : AstNode
	{
		public AstIf(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.If; } }
		public override System.Drawing.Color Color { get { return KeywordColor; } }
		public override bool IsEndableBlock { get { return true; } }

		public AstNode ExpressionNode { get { return Children.First; } }
		public AstNode TrueNode { get; set; }
		public AstNode FalseNode { get; set; }
	}
}
