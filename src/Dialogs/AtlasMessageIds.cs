using PelteMex.AppManager;

namespace PelteMex.Dialogs
{
	/// <summary>Indexes into the host's strings (IAppManagerUI.AppStrings) for the main window's messages and paths.</summary>
	public static class AtlasMessageIds
	{
		public const int PathClassicContentFiles = (int)AppString.DefaultSharedDataDir;
	}
}
