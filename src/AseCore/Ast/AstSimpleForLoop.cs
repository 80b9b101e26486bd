using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// LOOP variable FROM minimum TO maximum [STEP step]: its children are the variable, the
	/// minimum, the maximum and, when given, the step.
	/// </summary>
	public class AstSimpleForLoop : AstLoop
	{
		public AstSimpleForLoop(AstFlag flags)
			: base(flags)
		{
		}

		public override AstLoopType LoopType { get { return AstLoopType.SimpleFor; } }

		public AstNode VarNode { get { return ChildAt(0); } }
		public AstNode MinNode { get { return ChildAt(1); } }
		public AstNode MaxNode { get { return ChildAt(2); } }
		public AstNode StepNode { get { return ChildAt(3); } }
	}
}
