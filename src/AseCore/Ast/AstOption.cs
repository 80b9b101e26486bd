using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// OPTION: one of the choices of a RANDOM; its lines run up to the next OPTION or the END.
	/// </summary>
	public class AstOption : AstNode
	{
		public AstOption(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.Option; } }
		public override System.Drawing.Color Color { get { return KeywordColor; } }
	}
}
