using PelteMex.AppManager;
using PelteMex.DesignerCore.Dialogs;
using PelteMex.WinControls;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// The designer's settings dialog: the interface, message window, sound and button panels, the
	/// access method and speech panels of BasicAtlasSettings, then symbol data management and
	/// prediction.
	/// </summary>
	public class AtlasSettings : BasicAtlasSettings
	{
		public AtlasSettings(AppMngr appMgr, AtlasSettingsControlType type) : base(appMgr, type)
		{
		}

		protected override void AddPanels(DvControlTree.DvControlTreeNode parentNode)
		{
			// As in the base dialog, one panel backs both a top node and its "General" child.
			InterfaceSettings interfaceSettings = new InterfaceSettings();
			DvControlTree.DvControlTreeNode interface1 = _atlasSettingsTree.AddPanel(parentNode, "Interface", AtlasSettingsControlType.Interface, interfaceSettings);
			_atlasSettingsTree.AddPanel(interface1, "General", AtlasSettingsControlType.InterfaceGeneral, interfaceSettings);
			_atlasSettingsTree.AddPanel(interface1, "Message Window", AtlasSettingsControlType.MessageWindow, new MessageWindowSettings());
			_atlasSettingsTree.AddPanel(interface1, "Sound", AtlasSettingsControlType.Sound, new SoundSettings());
			_atlasSettingsTree.AddPanel(interface1, "Buttons", AtlasSettingsControlType.Button, new ButtonSettings());

			base.AddPanels(parentNode);

			// The base constructor sets AppManager before it builds the tree.
			SymbolSettings symbolSettings = new SymbolSettings(AppManager);
			DvControlTree.DvControlTreeNode data1 = _atlasSettingsTree.AddPanel(parentNode, "Data Management", AtlasSettingsControlType.DataManagement, symbolSettings);
			_atlasSettingsTree.AddPanel(data1, "General", AtlasSettingsControlType.DataManagementGeneral, symbolSettings);
			_atlasSettingsTree.AddPanel(data1, "Prediction", AtlasSettingsControlType.Prediction, new PredictionSettings());
		}
	}
}
