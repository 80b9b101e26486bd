/*
 * Attaches a ScriptConsole as the debugger of a new engine and prints through EngineFuncs.DbPrint.
 * It checks that text printed before Show is dropped rather than kept for later.
 */
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.AseAtom;
using PelteMex.AseCore.Engine;
using PelteMex.Dialogs;
using PelteMex.Interfaces;
using TextBox = System.Windows.Forms.TextBox;
using Xunit;

namespace PelteMex.Tests.Dialogs
{
	[Collection("Started program")]
	public class ScriptConsoleTests
	{
		[Fact]
		public void ConsolePrintsWhatScriptsPrintOnlyWhileItIsShown()
		{
			AseAtomEngine engine = new AseAtomEngine(null);
			using (ScriptConsole console = new ScriptConsole(StartedProgram.AppMngr))
			{
				engine.SetDebugger(console);
				TextBox output = SettingsTests.Child<TextBox>(console, "_outputText");

				EngineFuncs.DbPrint(new AseContext(engine), "while hidden");
				// Nothing is shown while the console is hidden, and the later DoesNotContain check
				// shows the text was not queued either.
				Assert.Equal("", output.Text);

				console.Show();
				EngineFuncs.DbPrint(new AseContext(engine), "hello");
				Assert.Contains("hello", output.Text);
				Assert.DoesNotContain("while hidden", output.Text);
			}
		}
	}
}
