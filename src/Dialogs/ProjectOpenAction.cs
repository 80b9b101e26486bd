namespace PelteMex.Dialogs
{
	/// <summary>
	/// What a project shows when it is opened; the project properties store the name.
	/// Custom opens the page named in the project's CustomPage property.
	/// </summary>
	public enum ProjectOpenAction
	{
		ShowInLibrary,
		Custom
	}
}
