/*
 * Common base for BREAK, CONTINUE and RETURN nodes. All of them report the FlowControl node type
 * and the keyword colour.
 */
using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// BREAK, CONTINUE or RETURN.
	/// </summary>
	public abstract class AstFlowControl : AstNode
	{
		protected AstFlowControl(AstFlag flags)
			: base(flags)
		{
		}

		public override AstType Type { get { return AstType.FlowControl; } }
		public override System.Drawing.Color Color { get { return KeywordColor; } }

		/// <summary>
		/// Each subclass reports which of the three statements it is.
		/// </summary>
		public abstract AstFlowControlType FlowControlType { get; }
	}
}
