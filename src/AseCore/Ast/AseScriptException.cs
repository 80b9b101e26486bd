using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A script error found while parsing or running: the message and the node (so the line) it
	/// happened at.
	/// </summary>
	public class AseScriptException : Exception
	{
		public AseScriptException(string message, AstNode node)
			: base(message)
		{
			Node = node;
		}

		public AseScriptException(string message, int lineNumber)
			: base(message)
		{
			LineNumber = lineNumber;
		}

		public AstNode Node { get; private set; }

		private int _lineNumber = -1;
		public int LineNumber
		{
			get { return Node != null ? Node.LineNumber : _lineNumber; }
			private set { _lineNumber = value; }
		}
	}
}
