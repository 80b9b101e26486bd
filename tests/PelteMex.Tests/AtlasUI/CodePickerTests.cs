using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PelteMex.AseAtom;
using PelteMex.AseCodeGenerator;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.Tests.Atom;
using Xunit;

namespace PelteMex.Tests.AtlasUI
{
	/// <summary>
	/// The pickers that the on-page code window drops down where a parameter is edited.
	/// </summary>
	[Collection("Started program")]
	public class CodePickerTests
	{
		/// <summary>
		/// Once a control of type T (or one inside it) holds the keyboard focus, as a drop-down's list
		/// does when it opens, answers it as a user would. Mono's window system keeps the focus.
		/// </summary>
		private static void WhenFocused<T>(Action<T> answer) where T : Control
		{
			MethodInfo getFocus = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("GetFocus", BindingFlags.Static | BindingFlags.NonPublic);
			Timer timer = new Timer() { Interval = 50 };
			timer.Tick += delegate
			{
				Control focused = Control.FromHandle((IntPtr)getFocus.Invoke(null, null));
				while (focused != null && !(focused is T))
					focused = focused.Parent;
				if (focused == null || !focused.Visible)
					return;
				timer.Dispose();
				answer((T)focused);
			};
			timer.Start();
		}

		[Fact]
		public void TheObjectPickerListsThePagesObjectsAndTheCodeWindowNamesTheOneChosen()
		{
			using (AtomApp app = new AtomApp())
			{
				MessageWindow notes = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 10, 200, 100), Name = "notes" };
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", notes);
				AseCodeGen codeGen = new AseCodeGen(((AseEngine)app.AppMngr.ScriptEngine).FunctionTable);
				using (AtomCodeWinHost host = new AtomCodeWinHost(app.Main, codeGen))
				{
					host.CodeWin.AutoEditParam = false;
					host.CodeWin.SetEditCode("SetSpellMode(\"x\", \"None\")");
					Application.DoEvents();
					string listed = null;
					WhenFocused<ListView>(list =>
					{
						listed = list.Items[0].Group.Header + " " + list.Items[0].Text;
						list.Items[0].Selected = true;
						typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list, new object[] { new KeyEventArgs(Keys.Return) });
					});
					host.CodeWin.EditLine();
					Assert.Equal("Page: Home notes", listed);
					Assert.Equal("SetSpellMode(\"notes\", \"None\")", host.CodeWin.Items.GenCode(codeGen).Trim());
				}
			}
		}

		[Fact]
		public void TextTypedWithQuotesForASpokenTextStaysOneStringInTheCode()
		{
			using (AtomApp app = new AtomApp())
			{
				AseCodeGen codeGen = new AseCodeGen(((AseEngine)app.AppMngr.ScriptEngine).FunctionTable);
				using (AtomCodeWinHost host = new AtomCodeWinHost(app.Main, codeGen))
				{
					host.CodeWin.AutoEditParam = false;
					host.CodeWin.SetEditCode("SpeakText(\"hi\")");
					Application.DoEvents();
					// in Design the picker shows in a form of its own
					PelteMex.Tests.CoreDialogs.Modal.WhenShown<SysPopupHost>(form =>
					{
						IStringPicker picker = (IStringPicker)form.MainWindow.Children[0];
						((PelteMex.Atom.TextBox)StartedAtlas.Child(picker, "textBox")).SetText("say \"hi\"", true, SymbolateType.OnTop);
						StartedAtlas.Press(picker, "okBtn");
					});
					host.CodeWin.EditLine();
					Assert.Equal("SpeakText(\"say ~\"hi~\"\")", host.CodeWin.Items.GenCode(codeGen).Trim());
				}
			}
		}
	}
}
