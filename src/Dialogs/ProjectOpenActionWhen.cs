namespace PelteMex.Dialogs
{
	/// <summary>
	/// When a project's open action runs; the project properties store the name.
	/// </summary>
	public enum ProjectOpenActionWhen
	{
		Never,
		Always
	}
}
