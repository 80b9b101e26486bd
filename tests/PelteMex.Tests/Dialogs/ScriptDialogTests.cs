using System.Linq;
using System.Windows.Forms;
using PelteMex.Dialogs;
using ProjectSys;
using Xunit;
using static PelteMex.Tests.Dialogs.SettingsTests;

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
	}
}
