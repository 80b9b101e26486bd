using System.Windows.Forms;
using PelteMex.Dialogs;

namespace PelteMex.Atlas
{
	/// <summary>The settings: access method, touch, voice, highlight, interface, prediction and the rest.</summary>
	public partial class Atlas
	{
		partial void ShowProjectSetup(bool running)
		{
			using (AtlasSettings dlg = new AtlasSettings(_appMngr, BasicAtlasSettings.AtlasSettingsControlType.All))
				dlg.ShowDialog(this);
		}
	}
}
