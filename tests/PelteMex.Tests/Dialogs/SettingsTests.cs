/*
 * Holds the Child and OpenData helpers that the other dialog tests import. It also checks the
 * designer settings window and the mouse pause panel against LWDataManager.Settings. The mouse
 * pause test saves twice. The first save has the switch chosen, so the slider is disabled and its
 * new value is not stored. The second has pause chosen, so the value is stored.
 */
using System.Linq;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.DesignerCore.Dialogs;
using PelteMex.Dialogs;
using PelteMex.Interfaces;
using PelteMex.LWData;
using PelteMex.Tests.Language;
using PelteMex.WinControls;
using Xunit;

namespace PelteMex.Tests.Dialogs
{
	[Collection("Started program")]
	public class SettingsTests
	{
		internal static T Child<T>(Control parent, string name) where T : Control
		{
			// Searches all descendants. Single fails if the name matches no control or more than
			// one, and the cast fails on a control of another type.
			return (T)parent.Controls.Find(name, true).Single();
		}

		internal static void OpenData()
		{
			// The tests call this first; it only asserts that LanguageData.Folder is set.
			Assert.NotNull(LanguageData.Folder);
		}

		[Fact]
		public void DesignerSettingsOpenAtTheAskedPanelAmongAllPanels()
		{
			OpenData();
			using (AtlasSettings settings = new AtlasSettings(StartedProgram.AppMngr, BasicAtlasSettings.AtlasSettingsControlType.DataManagement))
			{
				DvControlTree tree = Child<DvControlTree>(settings, "_atlasSettingsTree");
				Assert.Equal(new[] { "Interface", "Access Method", "Text To Speech", "Data Management" },
					tree.Tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(BasicAtlasSettings.AtlasSettingsControlType.DataManagement, tree.ActivePanel);
				// Distinct is needed because a panel can appear more than once in ControlPanels;
				// only one SymbolSettings instance exists among them.
				Assert.Single(tree.ControlPanels.OfType<SymbolSettings>().Distinct());
				foreach (Control panel in tree.ControlPanels.Distinct())
					panel.Dispose();   // only the shown panel belongs to the form
			}
		}

		[Fact]
		public void MousePausePanelKeepsTheHoldTimeOnlyForPauseSelection()
		{
			OpenData();
			LWDataManager.Settings.SetInteger("MousePauseSelectType", (int)MousePauseSelectType.Pause);
			LWDataManager.Settings.SetInteger("MousePauseHoldTime", 1500);

			using (MousePauseSettings panel = new MousePauseSettings())
			{
				panel.LoadSettings();
				Assert.Equal(1500, Child<TrackBar>(panel, "_holdSlider").Value);
				Child<TrackBar>(panel, "_holdSlider").Value = 3000;
				Child<DvComboBox>(panel, "_selWithCombo").SelectedIndex = 1;   // "Switch"
				Assert.False(Child<TrackBar>(panel, "_holdSlider").Enabled);
				panel.SaveSettings();
			}
			Assert.Equal((int)MousePauseSelectType.ExternalSwitch, LWDataManager.Settings.GetInteger("MousePauseSelectType", -1));
			// Still 1500: the 3000 set while Switch was chosen is not saved.
			Assert.Equal(1500, LWDataManager.Settings.GetInteger("MousePauseHoldTime", -1));

			using (MousePauseSettings panel = new MousePauseSettings())
			{
				panel.LoadSettings();
				Child<DvComboBox>(panel, "_selWithCombo").SelectedIndex = 0;   // "Pause"
				Child<TrackBar>(panel, "_holdSlider").Value = 2500;
				panel.SaveSettings();
			}
			Assert.Equal((int)MousePauseSelectType.Pause, LWDataManager.Settings.GetInteger("MousePauseSelectType", -1));
			// With Pause chosen, the slider's 2500 is saved.
			Assert.Equal(2500, LWDataManager.Settings.GetInteger("MousePauseHoldTime", -1));
		}
	}
}
