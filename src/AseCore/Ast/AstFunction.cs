using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A call name(arguments): the name is the node string and the arguments are the children.
	/// It stands as a statement of its own or as a value inside an expression.
	/// </summary>
	public class AstFunction : AstNode
	{
		public AstFunction(string name)
		{
			_nodeString = name;
		}

		public AstFunction(string name, AstFlag flags)
			: base(flags)
		{
			_nodeString = name;
		}

		public override AstType Type { get { return AstType.Function; } }
		public override System.Drawing.Color Color { get { return FunctionColor; } }

		/// <summary>
		/// Each argument is pushed in order, then the context runs the function on them.
		/// </summary>
		public override object Evaluate(IAstExecContext context)
		{
			for (AstNode arg = Children.First; arg != null; arg = arg.Next)
				context.PushParam(this, arg);

			object value;
			if (context.ExecuteFunction(this, out value) == AstExecResult.Error)
				throw new AseScriptException(string.Format("Function {0} could not be run", NodeString), this);
			return value;
		}
	}
}
