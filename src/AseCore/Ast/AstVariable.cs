using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A variable: a plain name, or {expression} whose value names the variable, followed by up to
	/// two indexes ([row] of a list, [row][column] of a table; both count from 1, and a table's
	/// column may also be given by its name). The name node and the indexes are its children.
	/// </summary>
	public class AstVariable : AstNode
	{
		private AstVariableType _varType;
		private AstNode _nameNode;
		private AstNode _firstIndexNode;
		private AstNode _secondIndexNode;

		public AstVariable(string name)
		{
			_varType = AstVariableType.Regular;
			_nodeString = name;
		}

		public AstVariable(AstNode nameNode)
		{
			_varType = AstVariableType.Dynamic;
			_nameNode = Children.Add(nameNode);
		}

		public override AstType Type { get { return AstType.Variable; } }
		public override System.Drawing.Color Color { get { return VariableColor; } }

		public AstVariableType VarType { get { return _varType; } }
		public string Name { get { return _nodeString; } }
		public AstNode NameNode { get { return _nameNode; } }
		public AstNode FirstIndexNode { get { return _firstIndexNode; } }
		public AstNode SecondIndexNode { get { return _secondIndexNode; } }

		/// <summary>
		/// The scope written before the variable (LOCAL, GLOBAL), or Default when none was.
		/// </summary>
		public AstVariableScope ExplicitScope { get; set; }

		/// <summary>
		/// Adds the next index; a third one is refused.
		/// </summary>
		public bool AddIndex(AstNode indexNode)
		{
			if (_firstIndexNode == null)
				_firstIndexNode = Children.Add(indexNode);
			else if (_secondIndexNode == null)
				_secondIndexNode = Children.Add(indexNode);
			else
				return false;
			return true;
		}

		/// <summary>
		/// The name the variable has when the script runs.
		/// </summary>
		public string GetName(IAstExecContext context)
		{
			if (_varType == AstVariableType.Regular)
				return _nodeString;
			string name = AstOperator.ToText(_nameNode == null ? null : _nameNode.Evaluate(context)).Trim();
			if (name.Length == 0)
				throw new AseScriptException("A variable name expression gave no name", this);
			return name;
		}

		/// <summary>
		/// The reference the name resolves to in the variable's scope, or null.
		/// </summary>
		public AseVarRef Resolve(IAstExecContext context)
		{
			string name = GetName(context);
			switch (ExplicitScope)
			{
				case AstVariableScope.Local: return context.GetLocal(name);
				case AstVariableScope.Global: return context.GetGlobal(name);
				default: return context.GetVariable(name);
			}
		}

		/// <summary>
		/// An undefined variable reads as null. A list or table reads as itself, so it can be
		/// handed to actions whole.
		/// </summary>
		public override object Evaluate(IAstExecContext context)
		{
			AseVarRef varRef = Resolve(context);
			AseVariable var = varRef == null ? null : varRef.Var;
			if (_firstIndexNode == null)
				return var == null ? null : var.Value;
			if (var == null)
				throw new AseScriptException(string.Format("Variable {0} is not a list or a table", GetName(context)), this);

			object first = _firstIndexNode.Evaluate(context);
			AseTableVar table = var as AseTableVar;
			if (table != null)
			{
				int row = ToIndex(first);
				if (_secondIndexNode == null)
					return table.GetRow(row);
				object col = _secondIndexNode.Evaluate(context);
				if (col is string && AstOperator.ToNumber(col) == null)
					return table.GetElement(row, (string)col);
				return table.GetElement(row, ToIndex(col));
			}
			AseListVar list = var as AseListVar;
			if (list != null && _secondIndexNode == null)
				return list.GetElement(ToIndex(first));
			throw new AseScriptException(string.Format("Variable {0} cannot be indexed so", GetName(context)), this);
		}

		/// <summary>
		/// An index value as a whole number.
		/// </summary>
		public int ToIndex(object value)
		{
			double? d = AstOperator.ToNumber(value);
			if (d == null)
				throw new AseScriptException("An index must be a number", this);
			return (int)Math.Round(d.Value);
		}
	}
}
