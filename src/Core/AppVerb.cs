namespace PelteMex.Core
{
	/// <summary>
	/// What a command line asks the program to do; the second argument names it (any case).
	/// Error marks a verb that could not be read.
	/// </summary>
	public enum AppVerb
	{
		Open,
		Online,
		Play,
		Error
	}
}
