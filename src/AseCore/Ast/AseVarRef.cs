using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A variable found by name: the store it lives in, its name and what it holds.
	/// </summary>
	public class AseVarRef
	{
		public AseVarRef(IAseVariableStore store, string name, AseVariable var)
		{
			Store = store;
			Name = name;
			Var = var;
		}

		public IAseVariableStore Store { get; private set; }
		public string Name { get; private set; }
		public AseVariable Var { get; private set; }

		/// <summary>
		/// The value as text for display; empty when the variable holds nothing.
		/// </summary>
		public string VarString
		{
			get { return Var == null ? "" : Var.ToString(); }
		}
	}
}
