using PelteMex.AppManager;

namespace PelteMex.Atlas
{
	/// <summary>
	/// The main window's strings (Atlas.AppStrings) by the names the dialogs read them under. Each
	/// stands at the AppString index of the same string; the one with no AppString comes after those.
	/// </summary>
	public enum Strings
	{
		RecentProjectsRegValue = AppString.RecentProjectsKey,
		DefaultProjectPath = AppString.UserProjectsDir,
		DefaultTemplatePath = AppString.UserTemplatesDir,
		RecentActivitiesRegValue = AppString.MAX_AppStrings,
		/// <summary>Counts the strings; stays last.</summary>
		MAX_Strings
	}
}
