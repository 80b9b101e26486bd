using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// END: closes the nearest open IF, LOOP or RANDOM.
	/// </summary>
	public class AstEnd : AstNode
	{
		public AstEnd(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.End; } }
		public override System.Drawing.Color Color { get { return KeywordColor; } }
	}
}
