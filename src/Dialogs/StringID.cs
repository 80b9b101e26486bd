using PelteMex.AppManager;

namespace PelteMex.Dialogs
{
	/// <summary>Host strings (IAppManagerUI.AppStrings) by their AppString index.</summary>
	public enum StringID
	{
		MpsFileFilter = AppString.RecentPageTemplatesKey,
	}
}
