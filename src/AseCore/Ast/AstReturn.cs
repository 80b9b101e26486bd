using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// RETURN [value]: ends the script or macro; its one child, when present, is the value
	/// returned.
	/// </summary>
	public class AstReturn : AstFlowControl
	{
		public AstReturn(AstFlag flags)
			: base(flags)
		{
		}

		public override AstFlowControlType FlowControlType { get { return AstFlowControlType.Return; } }
		public AstNode ValueNode { get { return Children.First; } }
	}
}
