using System;
using System.Collections.Generic;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Base;

namespace PelteMex.AseCore.Engine
{
	/// <summary>
	/// The script engine: the functions scripts may call, the macros they may call, the debugger
	/// watching them, and a store of variables for scripts that run with no other (and to fall
	/// back on).
	/// </summary>
	public class AseEngine : IAseVariableStore
	{
		private FunctionTable _functionTable = new FunctionTable();
		private Dictionary<string, AseVariable> _variables = new Dictionary<string, AseVariable>(StringComparer.OrdinalIgnoreCase);
		private IAseDebugger _debugger;
		private Random _random = new Random();

		public AseEngine(IAseMacroStore macroStore)
		{
			MacroStore = macroStore;
		}

		public FunctionTable FunctionTable { get { return _functionTable; } }
		public IAseMacroStore MacroStore { get; set; }
		public IAseDebugger Debugger { get { return _debugger; } }
		public Random Random { get { return _random; } }

		public void SetDebugger(IAseDebugger debugger)
		{
			_debugger = debugger;
		}

		/// <summary>
		/// Adds the engine's own value types and the functions every script can use.
		/// </summary>
		protected void AddBuiltIns()
		{
			_functionTable.Add(typeof(AseSizePosType), true, new AseTypeInfo("SizePosition"));
			_functionTable.Add(typeof(AsePosition), true, new AseTypeInfo("Position"));
			_functionTable.Add(typeof(AseSize), true, new AseTypeInfo("Size"));
			_functionTable.Add(typeof(AseRectangle), true, new AseTypeInfo("Rectangle"));
			_functionTable.Add(typeof(AseColor), true, new AseTypeInfo("Color"));
			_functionTable.Add(typeof(AseDateTime), true, new AseTypeInfo("DateTime"));
			_functionTable.Add(typeof(AseXmlNode), true, new AseTypeInfo("XmlNode"));
			_functionTable.Add(typeof(AseMathActions), true, null);
			_functionTable.Add(typeof(AseStringActions), true, null);
			_functionTable.Add(typeof(AseVariableActions), true, null);
		}

		#region IAseVariableStore

		public AseVarRef GetVariable(string varName)
		{
			AseVariable var;
			return varName != null && _variables.TryGetValue(varName, out var) ? new AseVarRef(this, varName, var) : null;
		}

		public IAseVariableStore SetVariable(string varName, AseVariable var)
		{
			_variables[varName] = var;
			return this;
		}

		public IEnumerable<AseVarRef> GetVariablesEnumerator()
		{
			foreach (KeyValuePair<string, AseVariable> pair in _variables)
				yield return new AseVarRef(this, pair.Key, pair.Value);
		}

		#endregion
	}
}
