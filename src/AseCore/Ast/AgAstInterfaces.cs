/*
 * Defines how the script AST engine reaches variables and runtime services. A variable store gets
 * and sets variables by name. An execution context passes parameters between nodes, runs
 * functions, compares values and keeps global and local scopes separate.
 */
using System;

namespace PelteMex.AseCore.Ast
{
	public interface IAseVariableStore
	{
		AseVarRef		GetVariable(string varName);

		IAseVariableStore SetVariable(string varName, AseVariable var);
		System.Collections.Generic.IEnumerable<AseVarRef> GetVariablesEnumerator();
	}

	public interface IAstExecContext
	{
		Random			Random						{ get; }

		bool			PushParam(AstNode execNode, AstNode valueNode);
		object			PopParam(AstNode execNode);
		AstExecResult	ExecuteFunction(AstFunction funcNode, out object rtrnValue);

		AseVarRef		GetVariable(string varName);
		AseVarRef		GetGlobal(string varName);
		AseVarRef		GetLocal(string varName);
		IAseVariableStore
						SetGlobal(string varName, AseVariable var);
		IAseVariableStore
						SetLocal(string varName, AseVariable var);

		int				Compare(object a, object b);
	}
}
