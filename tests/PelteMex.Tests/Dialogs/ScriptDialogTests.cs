/*
 * Drives two script dialogs that open other dialogs modally. In the macro test, a timer polling
 * Application.OpenForms fills the nested parameter dialog. In the event test, a DialogDriver
 * answers each dialog by form type name. Together they check that edits reach the model only on OK
 * and that a rename to a taken name is refused with a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelteMex.Dialogs;
using PelteMex.Tests.Licensing;
using ProjectSys;
using Xunit;
using static PelteMex.Tests.Dialogs.SettingsTests;
using ScriptEvent = PelteMex.Atom.ScriptEvent;

namespace PelteMex.Tests.Dialogs
{
	public class ScriptDialogTests
	{
		[Fact]
		public void MacroPropertiesRenameTheMacroAndAddAParameterOnOk()
		{
			MpsMacro macro = new MpsMacro("Greet", "says hello", "", new[] { "who" });
			using (MacroProperties dialog = new MacroProperties(macro))
			{
				dialog.Shown += (s, e) =>
				{
					// The padding spaces are trimmed on OK, so the name is saved as Welcome.
					Child<TextBox>(dialog, "_name").Text = " Welcome ";
					Child<TextBox>(dialog, "_description").Text = "greets a visitor";

					// The parameter dialog is modal: a timer fills it in once it is open.
					Timer timer = new Timer { Interval = 50 };
					timer.Tick += (t, a) =>
					{
						MacroParamProperties param = Application.OpenForms.OfType<MacroParamProperties>().FirstOrDefault();
						if (param == null || !param.Visible)
							return;
						timer.Stop();
						Child<TextBox>(param, "_name").Text = "when";
						Child<Button>(param, "_okButton").PerformClick();
					};
					timer.Start();
					// PerformClick returns only after the parameter dialog closes, so the list
					// already holds the new parameter when it is counted.
					Child<Button>(dialog, "_addParamButton").PerformClick();
					Assert.Equal(2, Child<ListBox>(dialog, "_paramList").Items.Count);
					Assert.Equal("says hello", macro.Description);   // nothing changes before OK

					Child<Button>(dialog, "_okButton").PerformClick();
				};
				Assert.Equal(DialogResult.OK, dialog.ShowDialog());
			}
			Assert.Equal("Welcome", macro.Name);
			Assert.Equal("greets a visitor", macro.Description);
			Assert.Equal(new[] { "who", "when" }, macro.Params.Select(p => p.Name));
		}

		[Fact]
		public void TheEventManagerRenamesAnEventToAFreeNameAndRefusesATakenOne()
		{
			List<ScriptEvent> events = new List<ScriptEvent> { new ScriptEvent("Alpha", ""), new ScriptEvent("Beta", "") };
			// Shared with the properties handler, which types whatever name the loop set last.
			string name = null;
			var actions = new Dictionary<string, Action<Form>>
			{
				["ScriptEventManager"] = manager =>
				{
					foreach (string rename in new[] { "Gamma", "Beta" })
					{
						name = rename;
						// The first item is selected each time: Alpha on the first pass, then
						// Gamma after the first rename.
						Child<ListView>(manager, "_itemList").Items[0].Selected = true;
						Child<Button>(manager, "_editButton").PerformClick();
					}
					manager.Close();
				},
				["ScriptEventProperties"] = properties => { Child<TextBox>(properties, "_name").Text = name; Child<Button>(properties, "_okButton").PerformClick(); }
			};
			using (DialogDriver driver = new DialogDriver(actions))
			using (ScriptEventManager manager = new ScriptEventManager(null, new List<PelteMex.Atom.IScriptEventOwner>(), events))
			{
				manager.ShowDialog();
				// Only the taken name brings the error message.
				Assert.Equal(new[] { "ScriptEventManager", "ScriptEventProperties", "ScriptEventProperties", "MessageBoxForm" }, driver.Seen);
			}
			// The refused rename to Beta leaves the first event named Gamma.
			Assert.Equal(new[] { "Gamma", "Beta" }, events.Select(e => e.Name));
		}
	}
}
