namespace PelteMex.Core
{
	/// <summary>
	/// The kind of message a later copy of the program sends to the first one over its pipe.
	/// </summary>
	public enum AppMessageType
	{
		ForwardCommandLine
	}
}
