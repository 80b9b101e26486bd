/*
 * Tests the ways of picking a button other than a plain click. Each test builds a page, switches
 * the window's input method, and raises mouse or key events straight on the window. It then reads
 * the script variables that the buttons' Highlighted and Selected scripts write, so it can tell
 * what was lit and what was picked without looking at pixels. Timing settings are written before
 * the input method is chosen. Each test sets the input method back to Null at the end, so later
 * tests in the Started program collection start with plain clicks.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.LWData;
using Xunit;
using Button = PelteMex.Atom.Button;

namespace PelteMex.Tests.Atom
{
	/// <summary>
	/// The ways of picking a button other than a plain click: touch enter, touch exit and scanning.
	/// </summary>
	[Collection("Started program")]
	public class AccessTests
	{
		/// <summary>
		/// Builds a Home page with Yes at the left and No at the right, each setting picked when
		/// selected. It closes all pages, enters use mode, then opens Home and returns it. Children
		/// keep the order passed to NewPage, so Children[0] is Yes and Children[1] is No.
		/// </summary>
		private static Page TwoButtons(AtomApp app)
		{
			Button yes = new Button(app.Main, new Rectangle(10, 10, 100, 60), (Bitmap)null, "Yes", SmartSymLayout.LabelOnlyCenter, null);
			yes.Events.Add(new ScriptEvent(ScriptEventType.Selected, "picked = \"yes\""));
			Button no = new Button(app.Main, new Rectangle(200, 10, 100, 60), (Bitmap)null, "No", SmartSymLayout.LabelOnlyCenter, null);
			no.Events.Add(new ScriptEvent(ScriptEventType.Selected, "picked = \"no\""));
			app.NewPage(app.Window.ProjectManager.RootProject, "Home", yes, no);
			app.Main.PageCloseAll(false, false);
			app.Window.Mode = ApplicationMode.Use;
			return app.Main.PageOpen("Home");
		}

		private static MouseEventArgs At(PelteMex.Atom.Atom atom)
		{
			// ScreenRect is read rather than the bounding box because the raised events need
			// window coordinates.
			Rectangle r = atom.ScreenRect;
			// Aims at the atom's centre. A screen rectangle at 10,10 sized 100 by 60 gives a left
			// press at 60,40.
			return new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
		}

		[Fact]
		public void TouchExitHighlightsTheButtonUnderTheFingerAsItMoves()
		{
			using (AtomApp app = new AtomApp())
			{
				Page page = TwoButtons(app);
				// These scripts are added to the opened page's children, so they take effect
				// without another save.
				page.Children[0].Events.Add(new ScriptEvent(ScriptEventType.Highlighted, "lit = \"yes\""));
				page.Children[1].Events.Add(new ScriptEvent(ScriptEventType.Highlighted, "lit = \"no\""));
				app.Window.InputType = InputMethodType.TouchExit;
				Assert.Equal(InputMethodType.TouchExit, app.Window.InputType);

				// Pressing on No lights it. Moving onto Yes then moves the light, but picked stays
				// null because no mouse up is ever raised.
				app.Raise("OnMouseDown", At(page.Children[1]));
				// Runs the scripts the event started before lit is read.
				app.RunScripts();
				Assert.Equal("no", app.Var("lit"));
				app.Raise("OnMouseMove", At(page.Children[0]));
				app.RunScripts();
				Assert.Equal("yes", app.Var("lit"));
				Assert.Null(app.Var("picked"));
				// Puts the input method back so the tests after this one get plain clicks.
				app.Window.InputType = InputMethodType.Null;
			}
		}
	
		[Fact]
		public void KeysOfAnOnPageKeyboardTypeIntoTheMessageWindowWithShift()
		{
			using (AtomApp app = new AtomApp())
			{
				MessageWindow mw = new MessageWindow(app.Main) { BoundingBox = new Rectangle(10, 100, 380, 100) };
				Button a = new Button(app.Main, new Rectangle(10, 10, 60, 60), (Bitmap)null, "a", SmartSymLayout.LabelOnlyCenter, null);
				// the key as the key editor writes it: a tilde, with Shift a quote
				string keys = SystemKeyboardManager.EncodeModifierKeys(new List<KeyModifierMapping> { new KeyModifierMapping(ModifierKeys.None, "~"), new KeyModifierMapping(ModifierKeys.Shift, "\"") });
				// The encoded key string is placed inside the script's quoted string literal, so
				// it must hold no unescaped quote of its own.
				a.Events.Add(new ScriptEvent(ScriptEventType.Selected, "InsertKey(\"" + keys + "\")"));
				Button shift = new Button(app.Main, new Rectangle(100, 10, 60, 60), (Bitmap)null, "Shift", SmartSymLayout.LabelOnlyCenter, null);
				shift.Events.Add(new ScriptEvent(ScriptEventType.Selected, "ToggleKeyModifier(\"Shift\")"));
				app.NewPage(app.Window.ProjectManager.RootProject, "Keys", mw, a, shift);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				Page page = app.Main.PageOpen("Keys");
				mw = Assert.IsType<MessageWindow>(page.Children[0]);

				mw.InsertText("x");	// the first letter of a message is capitalised
				// Clicks go a, Shift, a, a. The first a types a tilde, Shift makes the next a type
				// a quote, and the last a types a tilde again, so Shift lasts for one key only.
				// With the capital X this gives X~"~.
				app.Click(page.Children[1]);
				app.Click(page.Children[2]);
				app.Click(page.Children[1]);
				app.Click(page.Children[1]);
				Assert.Equal("X~\"~", mw.GetText(GetTextType.Plain, false, false, false));
			}
		}

		[Fact]
		public void TheKeyboardsOkKeyPressedWithNoKeyboardOpenLetsTheScriptGoOn()
		{
			using (AtomApp app = new AtomApp())
			{
				Button ok = new Button(app.Main, new Rectangle(10, 10, 100, 60), (Bitmap)null, "OK", SmartSymLayout.LabelOnlyCenter, null);
				// The script's second line runs only if OKAndCloseSystemKeyboard returns normally
				// when no keyboard is open.
				ok.Events.Add(new ScriptEvent(ScriptEventType.Selected, "OKAndCloseSystemKeyboard(false)\r\npicked = \"ok\""));
				app.NewPage(app.Window.ProjectManager.RootProject, "Keys", ok);
				app.Main.PageCloseAll(false, false);
				app.Window.Mode = ApplicationMode.Use;
				app.Click(app.Main.PageOpen("Keys").Children[0]);
				Assert.Equal("ok", app.Var("picked"));
			}
		}

		[Fact]
		public void AutoscanMovesOnByItselfAndTheSwitchKeyPicks()
		{
			using (AtomApp app = new AtomApp())
			{
				// The scan speed is written before scanning is chosen.
				LWDataManager.Settings.SetInteger(InputMethodScanning.SETTING_SPEED, 200);
				Page page = TwoButtons(app);
				page.Children[0].Events.Add(new ScriptEvent(ScriptEventType.Highlighted, "lit = \"yes\""));
				page.Children[1].Events.Add(new ScriptEvent(ScriptEventType.Highlighted, "lit = \"no\""));
				app.Window.InputType = InputMethodType.Scanning;

				// Waiting for No and then Yes to light shows the scan moves on by itself. The
				// waits end with Yes lit.
				Shell.ShellWindow.WaitFor(() => "no".Equals(app.Var("lit")));
				Shell.ShellWindow.WaitFor(() => "yes".Equals(app.Var("lit")));
				// A Left arrow down and up acts as the switch, and it picks the button lit at that
				// moment, which is Yes.
				app.Raise("OnKeyDown", new KeyEventArgs(Keys.Left));
				app.Raise("OnKeyUp", new KeyEventArgs(Keys.Left));
				app.RunScripts();
				Assert.Equal("yes", app.Var("picked"));
				app.Window.InputType = InputMethodType.Null;
			}
		}

		[Fact]
		public void MousePausePicksTheButtonThePointerRestsOn()
		{
			using (AtomApp app = new AtomApp())
			{
				// The hold time is written before the mouse pause method is chosen.
				LWDataManager.Settings.SetInteger(InputMethodMousePause.SETTING_HOLDTIME, 300);
				Page page = TwoButtons(app);
				app.Window.InputType = InputMethodType.MousePause;
				app.RunScripts();
				MouseEventArgs over = At(page.Children[1]);
				// Two moves one pixel apart leave the pointer at rest on No's centre with no
				// button held. WaitFor then lets the hold time pass until No's Selected script
				// sets picked.
				app.Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, over.X - 1, over.Y, 0));
				app.Raise("OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, over.X, over.Y, 0));
				Shell.ShellWindow.WaitFor(() => "no".Equals(app.Var("picked")));
				app.Window.InputType = InputMethodType.Null;
			}
		}
	}
}
