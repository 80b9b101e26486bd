namespace PelteMex.Core
{
	/// <summary>
	/// Receives a command line's verb and the arguments after it, at start-up or when another
	/// copy of the program forwards its command line.
	/// </summary>
	public delegate void AppVerbHandler(AppVerb verb, string[] args, bool isStartup);
}
