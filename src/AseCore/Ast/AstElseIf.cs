using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// ELSEIF condition: a further branch of the IF before it; it does not open a block of its own.
	/// </summary>
	public class AstElseIf : AstIf
	{
		public AstElseIf(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.ElseIf; } }
		public override bool IsEndableBlock { get { return false; } }
	}
}
