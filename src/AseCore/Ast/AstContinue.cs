/*
 * A CONTINUE statement node; only its flow-control kind sets it apart from BREAK.
 */
using System;

namespace PelteMex.AseCore.Ast
{
	public class AstContinue : AstFlowControl
	{
		public AstContinue(AstFlag flags)
			: base(flags)
		{
		}

		public override AstFlowControlType FlowControlType { get { return AstFlowControlType.Continue; } }
	}
}
