/*
 * Checks that the code generator turns a parsed script back into indented lines and text. The
 * script is parsed in the editor's single-line mode, each line gets a depth, and the joined text
 * must equal the source. The þ marker for an unfilled parameter appears in the text only when it
 * is asked for.
 */
using PelteMex.AseCodeGenerator;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Compiler;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	public class ScriptCodeGenTests
	{
		private const string Script =
			"' greet\r\n" +
			"IF {\"na\" + \"me\"}[1] = \"a ~\"b~\"\"\r\n" +
			"    LOCAL n = -(1 + 2) * 3\r\n" +
			"ELSE\r\n" +
			"    RANDOM\r\n" +
			"        OPTION\r\n" +
			"            Say(þ, \"x\")\r\n" +
			"        OPTION\r\n" +
			"            RETURN NOT yes\r\n" +
			"    END\r\n" +
			"END\r\n" +
			"LOOP i FROM 1 TO 3 STEP 2\r\n" +
			"    BREAK\r\n" +
			"END\r\n" +
			"GLOBAL g = 1\r\n";

		[Fact]
		public void RendersAScriptBackToTheSameTextAndLines()
		{
			AseEvaluator evaluator = new AseEvaluator { SingleLineMode = true };
			AseCodeGen codeGen = new AseCodeGen(new TestEngine().FunctionTable);
			var lines = codeGen.GenCodeLines(evaluator.EvaluateScript(Script));
			Assert.Equal(15, lines.Count);
			// One depth per line: IF and ELSE at 0, LOCAL and RANDOM at 1, each OPTION at 2 and
			// its body at 3, then LOOP at 0 and BREAK at 1.
			Assert.Equal(new[] { 0, 0, 1, 0, 1, 2, 3, 2, 3, 1, 0, 0, 1, 0, 0 }, lines.ConvertAll(l => l.IndentCount).ToArray());
			Assert.Equal(Script.Replace("\r\n", System.Environment.NewLine), codeGen.GenCodeText(lines));
		}

		[Fact]
		public void AnEmptySlotIsMarkedOnlyWhenAsked()
		{
			AseCodeGen codeGen = new AseCodeGen(new TestEngine().FunctionTable);
			AstNode call = new AseEvaluator().EvaluateExpression("Say(þ)");
			Assert.Equal("Say(þ)", codeGen.GenCodeText(call, true));
			Assert.Equal("Say()", codeGen.GenCodeText(call, false));
		}
	}
}
