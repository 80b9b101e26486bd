/*
 * A BREAK statement node; only its flow-control kind sets it apart from CONTINUE.
 */
using System;

namespace PelteMex.AseCore.Ast
{
	public class AstBreak : AstFlowControl
	{
		public AstBreak(AstFlag flags)
			: base(flags)
		{
		}

		public override AstFlowControlType FlowControlType { get { return AstFlowControlType.Break; } }
	}
}
