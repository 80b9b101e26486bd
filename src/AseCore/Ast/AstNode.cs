using System;
using System.Drawing;
using PelteMex.Core;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A node of a parsed script. A script block holds its statements as children, one statement a
	/// line, in source order (IF, the lines it guards, ELSE, ..., END stand side by side); each
	/// statement holds its parameters (conditions, targets, arguments) as its own children. A plain
	/// AstNode, of type None, is an empty parameter slot still to be filled in.
	/// </summary>
	public class AstNode : TreeListNode<AstNode>
	{
		public static Color DefaultColor = Color.Black;
		public static Color DelimiterColor = Color.DimGray;
		public static Color KeywordColor = Color.Blue;
		public static Color OperatorColor = Color.DarkRed;
		public static Color LiteralColor = Color.DarkMagenta;
		public static Color VariableColor = Color.DarkGreen;
		public static Color FunctionColor = Color.Navy;
		public static Color CommentColor = Color.Green;

		protected AstFlag _flags;
		protected string _nodeString;

		public AstNode()
		{
		}

		public AstNode(AstFlag flags)
		{
			_flags = flags;
		}

		public virtual AstType Type { get { return AstType.None; } }

		public AstFlag Flags
		{
			get { return _flags; }
			set { _flags = value; }
		}

		public bool HasFlag(AstFlag flag)
		{
			return (_flags & flag) != 0;
		}

		public virtual Color Color { get { return DefaultColor; } }

		/// <summary>
		/// The node's own text: a function's or variable's name, a literal's text, an operator, a
		/// comment.
		/// </summary>
		public virtual string NodeString
		{
			get { return _nodeString; }
			set { _nodeString = value; }
		}

		/// <summary>
		/// True for statements that open a block closed by END (IF, LOOP, RANDOM).
		/// </summary>
		public virtual bool IsEndableBlock { get { return false; } }

		/// <summary>
		/// Zero-based source line of the statement the node belongs to.
		/// </summary>
		public int LineNumber { get; set; }

		/// <summary>
		/// The script block the node stands in, or null.
		/// </summary>
		public AstScriptBlock ScriptNode
		{
			get
			{
				for (AstNode node = this; node != null; node = node.Parent)
				{
					AstScriptBlock block = node as AstScriptBlock;
					if (block != null)
						return block;
				}
				return null;
			}
		}

		/// <summary>
		/// The child at idx, or null when there are fewer children.
		/// </summary>
		protected AstNode ChildAt(int idx)
		{
			AstNode child = Children.First;
			for (int i = 0; i < idx && child != null; i++)
				child = child.Next;
			return child;
		}

		/// <summary>
		/// Block links set when a script is parsed: for IF, ELSEIF, ELSE, OPTION and RANDOM the next
		/// branch (ELSEIF, ELSE, OPTION or END); for a block's statements that open or end it, its
		/// END and its first statement.
		/// </summary>
		internal AstNode LinkNext;
		internal AstNode LinkEnd;
		internal AstNode LinkStart;

		/// <summary>
		/// Sets the line number of this node and all nodes below it.
		/// </summary>
		internal void SetLineNumber(int lineNumber)
		{
			LineNumber = lineNumber;
			for (AstNode child = Children.First; child != null; child = child.Next)
				child.SetLineNumber(lineNumber);
		}

		/// <summary>
		/// Works out the value of an expression node. An empty slot, or a statement, has no value.
		/// </summary>
		public virtual object Evaluate(IAstExecContext context)
		{
			if (Type == AstType.None)
				throw new AseScriptException("A parameter has not been filled in", this);
			throw new AseScriptException("A statement cannot be used as a value", this);
		}
	}
}
