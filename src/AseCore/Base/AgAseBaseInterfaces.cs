/*
 * Declares the hooks the script engine uses for debugging and for lookups. A debugger prints,
 * decides per node whether to execute, and hears context changes. Stores find functions by name
 * and parameter count, and find macros by name.
 */
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Engine;

#pragma warning disable 1591	// documentation warnings disabled for this file

namespace PelteMex.AseCore.Base
{
	public interface IAseDebugger
	{
		void			DebugPrint(string str);
		bool			ShouldExecute(AseContext context, AstNode currentNode);
		void			NotifyContextChanged(DebuggerContextChangeType notifyType, AseContext context);
		void			BreakScriptExecution();
	}

	public enum DebuggerContextChangeType
	{
		ContextAdded,
		ContextRemoved,
		ContextPaused,
		ContextUnpaused,
		ProjectContextDetached,
		/// <summary>
		/// Added and Removed are aliases of ContextAdded and ContextRemoved and share their values,
		/// 0 and 1.
		/// </summary>
		Added = ContextAdded,
		Removed = ContextRemoved
	}

	public interface IAseFunctionInfoStore
	{
		/// <summary>
		/// The lookup keys on both name and parameter count.
		/// </summary>
		AseFunctionInfo		FindFunction(string funcName, int numParams);
		void				EnumFunctions(AseFunctionEnumDelegate callback);
	}

	public delegate void				AseFunctionEnumDelegate(AseFunctionInfo info);	// called to enumerate functions in a store

	public interface IAseMacroStore
	{
		bool			GetMacro(string name, out AstNode execNode, out AseParamInfo[] paramArray);
	}

#pragma warning restore 1591
}
