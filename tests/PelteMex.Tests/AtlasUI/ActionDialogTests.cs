using System.Drawing;
using System.Windows.Forms;
using PelteMex.AseAtom;
using PelteMex.AseCodeGenerator;
using PelteMex.AseCore.Engine;
using PelteMex.Atom;
using PelteMex.CoreDialogs;
using PelteMex.Dialogs;
using PelteMex.Tests.Atom;
using PelteMex.Tests.CoreDialogs;
using ProjectSys;
using Xunit;

namespace PelteMex.Tests.AtlasUI
{
	/// <summary>
	/// The system dialogs that script actions and the on-page code window open: the key editor of
	/// the insert key action and the sound recorder of the record sound action.
	/// </summary>
	[Collection("Started program")]
	public class ActionDialogTests
	{
		private static Control Find(Form form, string name)
		{
			return form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void TheInsertKeyActionsKeysAreChosenInTheKeyEditor()
		{
			StartedAtlas atlas = new StartedAtlas();
			AseCodeGen codeGen = new AseCodeGen(((AseEngine)atlas.AppMngr.ScriptEngine).FunctionTable);
			using (AtomCodeWinHost host = new AtomCodeWinHost(atlas.NewMainWindow(ApplicationMode.Design), codeGen))
			{
				host.CodeWin.AutoEditParam = false;
				host.CodeWin.SetEditCode("InsertKey(\"None:a\")");
				string shown = null;
				Modal.WhenShown<KeyboardKeyEditor>(editor =>
				{
					shown = Find(editor, "letterTB").Text;
					Find(editor, "letterTB").Text = "~";
					((CheckBox)Find(editor, "shiftCB")).Checked = true;
					Find(editor, "letterTB").Text = "\"";
					Modal.Click(editor, "_okBtn");
				});
				host.CodeWin.EditLine();
				Assert.Equal("a", shown);
				Assert.Equal("InsertKey(\"None:~~~~,Shift:~\"\")", host.CodeWin.Items.GenCode(codeGen).Trim());
			}
		}

		[Fact]
		public void ASoundRecordedBesideTheButtonStopsAfterItsSecondsAndIsKeptUnderItsName()
		{
			using (AtomApp app = new AtomApp())
			{
				PelteMex.Atom.Button record = new PelteMex.Atom.Button(app.Main, new Rectangle(40, 30, 80, 40), (Bitmap)null, "Record", SmartSymLayout.LabelOnlyCenter, null);
				// one second, 10 right of and 20 below the button's top left, with no stop button
				record.Events.Add(new ScriptEvent(ScriptEventType.Selected, "RecordSound(\"hello\", 1, 10, 20, \"Left\", \"Top\", TRUE)"));
				app.NewPage(app.Window.ProjectManager.RootProject, "Home", record);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				record = Assert.IsType<PelteMex.Atom.Button>(app.Main.PageOpen("Home").Children[0]);
				Point expected = app.Window.PointToScreen(record.ScreenRect.Location);
				expected.Offset(10, 20);

				Point shownAt = Point.Empty;
				bool stopShown = true;
				RecordAudioDlg dialog = null;
				Modal.WhenShown<RecordAudioDlg>(dlg =>
				{
					dialog = dlg;
					shownAt = dlg.Location;
					stopShown = Find(dlg, "_stopBtn").Visible;
					((CheckBox)Find(dlg, "_saveCheck")).Checked = false;
					Modal.Click(dlg, "_recordBtn");
					// OK is offered once the recording has stopped by itself
					Timer wait = new Timer() { Interval = 100 };
					wait.Tick += delegate
					{
						if (!Find(dlg, "_okBtn").Enabled)
							return;
						wait.Dispose();
						Modal.Click(dlg, "_okBtn");
					};
					wait.Start();
				});
				app.Click(record);

				Assert.Equal(expected, shownAt);
				Assert.False(stopShown);
				// a wave header and about a second of 16-bit samples at 22050 Hz
				Assert.InRange(new System.IO.FileInfo(dialog.AudioFileName).Length, 44 + 2 * 22050, 44 + 2 * 22050 * 3);
				string at;
				Assert.Equal(1, app.Main.MediaManager.GetRecordByRefName("SOUND:hello", out at).GetNumReferences());
				System.IO.File.Delete(dialog.AudioFileName);
			}
		}
	}
}
