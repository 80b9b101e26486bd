using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// A comment line; its text is the node string.
	/// </summary>
	public class AstComment : AstNode
	{
		public AstComment(string comment, AstFlag flags)
			: base(flags)
		{
			_nodeString = comment;
		}

		public override AstType Type { get { return AstType.Comment; } }
		public override System.Drawing.Color Color { get { return CommentColor; } }

		public string Comment
		{
			get { return _nodeString; }
			set { _nodeString = value; }
		}
	}
}
