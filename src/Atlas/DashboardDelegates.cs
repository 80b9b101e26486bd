/*
 * Declares the handler signatures for dashboard and project actions: most receive an activity id,
 * an activity object, or a project path with its display name, while the new and open project
 * events take no arguments.
 */
namespace PelteMex.Atlas
{
	public delegate void DownloadClickEvent(long activityId);

	public delegate void EditClickEvent(PelteMex.Services.Activity activity);

	public delegate void EditProjectEvent(string projectPath, string projectDisplayName);

	public delegate void FolderSelectedEvent(string folderName, long folderID);

	public delegate void MoveClickEvent(long activityId);

	public delegate void NewProjectEvent();

	public delegate void OpenProjectEvent();

	public delegate void PlayClickEvent(PelteMex.Services.Activity activity);

	public delegate void PlayProjectEvent(string projectPath, string projectDisplayName);

	public delegate void ResyncCheckEvent(long activityId);
}
