/*
 * Runs scripts through the test engine and checks the language itself: branches, loops and RANDOM,
 * operator rules, variable indexes and scopes, macros, the choice of action by argument type, and
 * how runtime and parse faults are reported. Run returns the script's RETURN value, or null when
 * the script fails, and the fault is added to the engine's Printed lines.
 */
using System.Collections.Generic;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Engine;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	public class ScriptLanguageTests
	{
		private readonly TestEngine _engine = new TestEngine();

		[Fact]
		public void RunsBranchesLoopsAndReturnsAValue()
		{
			object result = _engine.Run(
				"' sums 1..10, skipping 5, stopping past 8\r\n" +
				"total = 0\r\n" +
				"LOOP i FROM 1 TO 10\r\n" +
				"    IF i = 5\r\n" +
				"        CONTINUE\r\n" +
				"    ELSEIF i > 8\r\n" +
				"        BREAK\r\n" +
				"    ELSE\r\n" +
				"        total = total + i\r\n" +
				"    END\r\n" +
				"END\r\n" +
				"RETURN total");
			// i = 5 is skipped and i = 9 breaks, so total is 1 + 2 + 3 + 4 + 6 + 7 + 8 = 31,
			// returned as a double.
			Assert.Equal(1.0 + 2 + 3 + 4 + 6 + 7 + 8, result);
		}

		[Fact]
		public void LoopWhileStepAndNegativeStep()
		{
			// With STEP -3 from 10 the loop takes 10, 7, 4 and 1, and stops at -2, which is past
			// 0.
			Assert.Equal("10,7,4,1,", _engine.Run("s = \"\"\r\nLOOP i FROM 10 TO 0 STEP -3\r\ns = s + ToString(i) + \",\"\r\nEND\r\nRETURN s"));
			// n doubles through 1, 2, 4, 8 and 16, and the WHILE ends once n is 16.
			Assert.Equal(16.0, _engine.Run("n = 1\r\nLOOP WHILE n < 10\r\nn = n * 2\r\nEND\r\nRETURN n"));
			Assert.Equal(0.0, _engine.Run("n = 0\r\nLOOP i FROM 1 TO 0\r\nn = n + 1\r\nEND\r\nRETURN n"));
		}

		[Fact]
		public void RandomRunsExactlyOneOptionAndRandomNumberStaysFromOneToItsMaximum()
		{
			// The check is repeated because each run picks at random; every run must take exactly
			// one OPTION and give 1 or 10, never 11 or 0.
			for (int i = 0; i < 20; i++)
			{
				object result = _engine.Run("n = 0\r\nRANDOM\r\nOPTION\r\nn = n + 1\r\nOPTION\r\nn = n + 10\r\nEND\r\nRETURN n");
				Assert.Contains(result, new object[] { 1.0, 10.0 });
				Assert.InRange((double)_engine.Run("RETURN RandomNumber(2)"), 1.0, 2.0);
			}
		}

		[Fact]
		public void OperatorsFollowTheirValueRules()
		{
			Assert.Equal(7.0, _engine.Run("RETURN 1 + 2 * 3"));
			Assert.Equal(9.0, _engine.Run("RETURN (1 + 2) * 3"));
			Assert.Equal(-8.0, _engine.Run("RETURN -2 ^ 3"));
			// Adding a number to text joins them, and two texts are joined even when both look
			// like numbers.
			Assert.Equal("a1", _engine.Run("RETURN \"a\" + 1"));
			Assert.Equal("12", _engine.Run("RETURN \"1\" + \"2\""));
			// Text compares without case, and 2 and 2.0 are equal.
			Assert.Equal(true, _engine.Run("RETURN \"ABC\" = \"abc\" AND NOT 2 <> 2.0"));
			// The result is TRUE and not a division fault, so the 1/0 to the right of OR is not
			// evaluated once the left side is true.
			Assert.Equal(true, _engine.Run("RETURN 10 > 9 AND \"10\" >= 9 OR 1/0"));
			Assert.Equal(true, _engine.Run("RETURN yes = TRUE AND NULL = NULL"));
		}

		[Fact]
		public void VariablesIndexesAndScopes()
		{
			Assert.Equal(30.0, _engine.Run(
				"name = \"score\"\r\n" +
				"{name} = 10\r\n" +
				"list[3] = score * 2\r\n" +
				"RETURN list[3] + score"));
			_engine.SetVariable("t", new AseTableVar("x", "y"));
			Assert.Equal("b", _engine.Run(
				"t[2][\"y\"] = \"b\"\r\nRETURN t[2][2]"));
			// A LOCAL stays in the script; a plain assignment goes to the shared store.
			_engine.Run("LOCAL hidden = 1\r\nshown = 2");
			Assert.Null(_engine.GetVariable("hidden"));
			Assert.Equal(2.0, _engine.GetVariable("shown").Var.Value);
		}

		[Fact]
		public void MacrosTakeArgumentsAndGiveValues()
		{
			// The first line of a macro's text names its parameters and the rest is its body; Deep
			// takes none.
			_engine.Macros["Double"] = "x\nRETURN x * 2";
			_engine.Macros["Deep"] = "\nRETURN Depth()";
			Assert.Equal(42.0, _engine.Run("RETURN Double(Double(10.5))"));
			// The macro is found by a name that is built at run time and written in lower case.
			Assert.Equal(8.0, _engine.Run("name = \"dou\" + \"ble\"\r\nRETURN CallMacro(name, 4)"));
			// A macro runs one level below the script that calls it.
			Assert.Equal(1.0, new AseContext(_engine).Evaluate(null, _engine.Evaluator.EvaluateScript("x = Deep()\r\nRETURN x")));
		}

		[Fact]
		public void ActionsAreChosenByArgumentType()
		{
			Assert.Equal("number 3", _engine.Run("RETURN Describe(3)"));
			Assert.Equal("text x", _engine.Run("RETURN Describe(\"x\")"));
			Assert.Equal("a-b-c", _engine.Run("RETURN Join(\"-\", \"a\", \"b\", \"c\")"));
			Assert.Equal(5.0, _engine.Run("c = NewCounter()\r\nSetCount(c, 2)\r\nBump(c, 3)\r\nRETURN GetCount(c)"));
		}

		[Fact]
		public void RuntimeErrorsArePrintedAndStopTheScript()
		{
			TestActions.Said.Clear();
			Assert.Null(_engine.Run("Say(\"before\")\r\nx = 1 / 0\r\nSay(\"after\")"));
			Assert.Equal(new List<string> { "before" }, TestActions.Said);
			// A runtime message numbers lines from 1, while a parse fault's LastErrorLine counts
			// from 0.
			Assert.Contains(_engine.Printed, p => p.Contains("Division by zero") && p.Contains("line 2"));
			Assert.Null(_engine.Run("RETURN NoSuchAction(1)"));
			Assert.Contains(_engine.Printed, p => p.Contains("NoSuchAction"));
		}

		[Theory]
		[InlineData("s = \"abc\"\r\ns[1][2] = 1", "s is not a table")]
		[InlineData("n = 5\r\nn[2] = 1", "n is not a list")]
		[InlineData("l[1] = 1\r\nl[0] = 2", "count from 1")]
		[InlineData("t[1][\"y\"] = 1", "no column y")]
		[InlineData("LOOP i FROM 1 TO 3 STEP 0\r\nEND", "A LOOP cannot STEP by 0")]
		[InlineData("Say(þ)", "A parameter has not been filled in")]
		[InlineData("RETURN GetCount(\"x\")", "The values given do not suit GetCount")]
		[InlineData("RETURN Again()", "Macros call each other too deeply")]
		public void EachKindOfRuntimeFaultIsPrintedAndGivesNothing(string script, string fault)
		{
			// Again calls itself with no end until the depth limit stops it; t has only column x,
			// so setting column y fails.
			_engine.Macros["Again"] = "\nRETURN Again()";
			_engine.SetVariable("t", new AseTableVar("x"));
			Assert.Null(_engine.Run(script));
			Assert.Contains(_engine.Printed, p => p.Contains(fault));
		}

		[Theory]
		[InlineData("x = 1\r\ny = \"open", "A string has no closing quote", 1)]
		[InlineData("x = 1 # 2", "Unexpected character '#'", 0)]
		[InlineData("x = 1\r\nELSE", "ELSE has no IF before it", 1)]
		[InlineData("OPTION", "OPTION has no RANDOM before it", 0)]
		[InlineData("RANDOM\r\nx = 1\r\nEND", "RANDOM must be followed by OPTION", 1)]
		[InlineData("t[1][2][3] = 1", "A variable takes at most two indexes", 0)]
		[InlineData("Say(1", "')' was expected", 0)]
		public void EachKindOfFaultInTheTextRefusesTheScriptWithItsLine(string script, string fault, int line)
		{
			AseEvaluator strict = new AseEvaluator();
			Assert.Null(strict.EvaluateScript(script));
			Assert.Equal(fault, strict.LastError);
			// The unclosed quote on the second line reports 1, because LastErrorLine counts from
			// 0.
			Assert.Equal(line, strict.LastErrorLine);
		}

		[Fact]
		public void BadScriptsFailToParseButTheEditorKeepsTheirLines()
		{
			AseEvaluator strict = new AseEvaluator();
			Assert.Null(strict.EvaluateScript("IF x = 1\r\nSay(\"open\")"));
			Assert.Contains("END", strict.LastError);
			Assert.Null(strict.EvaluateScript("x = (1 +"));
			Assert.Null(strict.EvaluateScript("END"));

			// In single-line mode a line that cannot be parsed is kept as a comment holding its
			// text, and the IF without END still becomes an If node.
			AseEvaluator editor = new AseEvaluator { SingleLineMode = true };
			AstScriptBlock block = editor.EvaluateScript("IF x = 1\r\nx = (1 +");
			Assert.NotNull(block);
			Assert.Equal(AstType.If, block.Children.First.Type);
			Assert.Equal("x = (1 +", ((AstComment)block.Children.Last).Comment);
		}

		[Fact]
		public void ScriptsBuildQueryChangeAndSortXml()
		{
			object result = _engine.Run(
				"doc = XmlNodeFromString(\"<words><w n='2'>dog</w><w n='1'>cat</w><w>bird</w></words>\")\r\n" +
				"XmlSetValue(XmlGetNode(doc, \"w[@n=$var1]\", 2), \"wolf\")\r\n" +
				"XmlAddChild(doc, \"w\")\r\n" +
				"list = XmlGetNodes(doc, \"w\")\r\n" +
				"XmlSortNodeList(list, \"PlaceAtEnd\", \"@n\")\r\n" +
				"RETURN XmlGetValue(list[1]) + \",\" + XmlGetValue(list[2]) + \",\" + ToString(list[4] <> NULL)");
			Assert.Equal("cat,wolf,TRUE", result);
		}

		[Fact]
		public void SortingKeepsNodesThatShareAValue()
		{
			object result = _engine.Run(
				"doc = XmlNodeFromString(\"<words><w n='2'>dog</w><w n='1'>cat</w><w n='2'>emu</w></words>\")\r\n" +
				"list = XmlGetNodes(doc, \"w\")\r\n" +
				"XmlSortNodeList(list, \"Delete\", \"@n\")\r\n" +
				"RETURN XmlGetValue(list[1]) + \",\" + XmlGetValue(list[2]) + \",\" + XmlGetValue(list[3])");
			Assert.Equal("cat,dog,emu", result);
		}

		[Fact]
		public void ABadXPathIsPrintedAndGivesNothing()
		{
			Assert.Null(_engine.Run("doc = XmlNodeFromString(\"<a/>\")\r\nRETURN XmlGetNode(doc, \"[[\")"));
			Assert.Contains(_engine.Printed, p => p.StartsWith("XPath([[) Error"));
		}
	}
}
