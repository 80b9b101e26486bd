/*
 * Checks class-based script actions for the parameters they declare and runs short scripts through
 * AseEvaluator and AseContext. EvaluateScript compiles the text into an AstScriptBlock, which a
 * new AseContext runs on one AseAtomEngine. The engine's debugger, a TestEngine, collects printed
 * messages. An action that fails makes Evaluate return null and leaves its message with the
 * debugger.
 */
using PelteMex.AseAction;
using PelteMex.AseAtom;
using PelteMex.AseCore.Ast;
using PelteMex.AseCore.Compiler;
using PelteMex.AseCore.Engine;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	public class ScriptActionTests
	{
		[Fact]
		public void ClassActionsDeclareTheirParameters()
		{
			class_edit_button edit = new class_edit_button();
			Assert.Equal(AseAtomType.Button, edit.GetAtomType());
			// Resource IDs are looked up by parameter index: 0 gives Obj_Buttons and 1 gives null,
			// while parameter 0 accepts screen objects and buttons.
			Assert.Equal("Obj_Buttons", edit.GetVocabNameResourceID(0));
			Assert.Null(edit.GetVocabNameResourceID(1));
			Assert.Equal(ItemType.ScreenObject | ItemType.Button, edit.Parameters[0].AllowedItems);

			// The login action has four parameters, the last of them named by Close_Gate_On_Login,
			// and no verbose string.
			PelteMex.AseAction.Actions.class_require_user_login login = new PelteMex.AseAction.Actions.class_require_user_login();
			Assert.Equal("Close_Gate_On_Login", login.GetVocabNameResourceID(3));
			Assert.Null(login.GetVerboseString());
			Assert.Equal(4, login.Parameters.Count);
		}

		[Fact]
		public void FontStylesComposeAndAValueWithoutAFontRefusesFontActions()
		{
			AseAtomEngine engine = new AseAtomEngine(null);
			TestEngine debugger = new TestEngine();
			// The debugger is attached before any script runs, so messages from the second
			// evaluation reach Printed.
			engine.SetDebugger(debugger);
			AseEvaluator evaluator = new AseEvaluator();
			// Bold set in NewFont stays, italic is cleared and underline added, giving "Arial, 12,
			// Bold, Underline". SetRate(s, 2.9) reads back as 2, and GetDoRate stays FALSE after
			// SetRate.
			AstScriptBlock script = evaluator.EvaluateScript(
				"f = NewFont(\"Arial\", 12, yes, yes)\r\nSetFontItalic(f, no)\r\nSetFontUnderline(f, yes)\r\n" +
				"s = NewSpeechStyle()\r\nSetRate(s, 2.9)\r\n" +
				"RETURN ToString(f) + \" \" + ToString(GetRate(s)) + \" \" + ToString(GetDoRate(s))");
			Assert.Equal("Arial, 12, Bold, Underline 2 FALSE", new AseContext(engine).Evaluate(null, script));

			// A colour has no font, so GetFontBold fails: Evaluate returns null and the debugger
			// has printed a message containing "has no font".
			Assert.Null(new AseContext(engine).Evaluate(null, evaluator.EvaluateScript("RETURN GetFontBold(NewColor(\"Red\"))")));
			Assert.Contains(debugger.Printed, p => p.Contains("has no font"));
		}
	}
}
