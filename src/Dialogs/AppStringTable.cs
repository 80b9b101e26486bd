using PelteMex.AppManager;

namespace PelteMex.Dialogs
{
	/// <summary>Indexes into the host's strings (IAppManagerUI.AppStrings) the dialogs read.</summary>
	public static class AppStringTable
	{
		public const int UsersProjectFolder = (int)AppString.UserProjectsDir;
		public const int VideoSelectionFileDialogTitle = (int)AppString.VideosDirTitle;
	}
}
