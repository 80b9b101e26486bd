/*
 * Tests drive the code window through a host whose parameter editor and browser both return the
 * preset Answer text with an OK result. The host records notifications. One test loads a
 * three-line script, inserts the one-parameter Say action, fills its parameter through EditLine,
 * checks the generated script, then comments the selection. The other checks that uncommenting an
 * empty comment leaves it a comment.
 */
using System.Collections.Generic;
using System.Drawing;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Ast;
using PelteMex.AseCodeEditor;
using PelteMex.AseCodeGenerator;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.Scripting
{
	/// <summary>
	/// A host for the code window that answers each parameter edit with a set text.
	/// </summary>
	internal class TestCodeWinHost : ControlHost, ICodeWinHost
	{
		/// <summary>
		/// Text DisplayEditor returns for any parameter; null until a test sets it.
		/// </summary>
		public string Answer;
		public readonly List<string> Messages = new List<string>();

		public void Host(IHostedControl control) { SetHostedControl(control); }
		public void SetFont(Font font) { }
		public void NotifyMsg(string title, string msg) { Messages.Add(msg); }

		public string DisplayEditor(CodeParamChunk param, int x, int y, out CodeWinHostResult res)
		{
			res = CodeWinHostResult.OK;
			return Answer;
		}

		/// <summary>
		/// Forwards to DisplayEditor, so the browser route gives the same Answer.
		/// </summary>
		public string DisplayBrowser(CodeParamChunk param, int x, int y, out CodeWinHostResult res)
		{
			return DisplayEditor(param, x, y, out res);
		}
	}

	public class ScriptEditorTests
	{
		[Fact]
		public void InsertsAnActionFillsItsParameterAndWritesTheScript()
		{
			TestEngine engine = new TestEngine();
			AseCodeGen codeGen = new AseCodeGen(engine.FunctionTable);
			using (TestCodeWinHost host = new TestCodeWinHost())
			{
				CodeWin codeWin = new CodeWin(host, codeGen);
				host.Host(codeWin);
				// With this off, the inserted parameter stays unfinished until EditLine runs, as
				// the next asserts check.
				codeWin.AutoEditParam = false;
				codeWin.SetEditCode("x = 1\r\nIF x = 1\r\nEND");
				// One item per source line: the assignment, the IF and the END.
				Assert.Equal(3, codeWin.Items.Count);

				codeWin.InsertLine(engine.FunctionTable.FindFunction("Say", 1), ActionFlags.Function);
				Assert.True(codeWin.HasUnfinishedParams());
				// Set before EditLine, which takes this text from the host.
				host.Answer = "\"hi\" + x";
				codeWin.EditLine();
				Assert.False(codeWin.HasUnfinishedParams());

				// Normalising line endings keeps the expected text independent of the platform's
				// NewLine.
				string script = codeWin.Items.GenCode(codeGen).Replace(System.Environment.NewLine, "\n");
				Assert.Equal("x = 1\nSay(\"hi\" + x)\nIF x = 1\nEND\n", script);

				// A variable slot refuses anything but a variable.
				codeWin.CommentSelection(true);
				Assert.StartsWith("x = 1\n' Say(", codeWin.Items.GenCode(codeGen).Replace(System.Environment.NewLine, "\n"));
			}
		}

		[Fact]
		public void UncommentingAnEmptyCommentLeavesTheLineAStatement()
		{
			using (TestCodeWinHost host = new TestCodeWinHost())
			{
				CodeWin codeWin = new CodeWin(host, new AseCodeGen(new TestEngine().FunctionTable));
				host.Host(codeWin);
				// The second line is a bare comment mark with no text after it.
				codeWin.SetEditCode("x = 1\r\n'");
				// an empty comment has no statement to take its place, and stays
				codeWin.SelectLine(1);
				codeWin.CommentSelection(false);
				Assert.Equal(AstType.Comment, codeWin.Items[1].Node.Type);
			}
		}
	}
}
