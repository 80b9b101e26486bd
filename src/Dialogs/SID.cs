using PelteMex.AppManager;

namespace PelteMex.Dialogs
{
	/// <summary>Host strings (IAppManagerUI.AppStrings) the script editor's pickers read, by their AppString index.</summary>
	public enum SID
	{
		SelectMediaTitle = AppString.MediaDirTitle,
		CategoryVideo = AppString.VideosDirTitle,
	}
}
