using System;

namespace PelteMex.AseCore.Ast
{
	/// <summary>
	/// The root of a parsed script: its statements, the text they came from and a name for the
	/// debugger (a macro's prototype, an event's name).
	/// </summary>
	public class AstScriptBlock : AstBlock
	{
		public AstScriptBlock(string scriptText)
		{
			ScriptText = scriptText;
		}

		public override AstType Type { get { return AstType.ScriptBlock; } }

		public string ScriptText { get; set; }
		public string ScriptName { get; set; }
	}
}
