using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// RANDOM: runs one of the OPTION blocks that follow it, picked at random, up to the matching
	/// END.
	/// </summary>
	public class AstRandom : AstNode
	{
		public AstRandom(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.Random; } }
		public override System.Drawing.Color Color { get { return KeywordColor; } }
		public override bool IsEndableBlock { get { return true; } }
	}
}
