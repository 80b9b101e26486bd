namespace PelteMex.Core
{
	/// <summary>
	/// What a TTSBookmarkCallback reports: Mark carries the bookmark's name, the others none.
	/// </summary>
	public enum TTSBookmarkCallbackType
	{
		Start,
		Word,
		Mark,
		End
	}
}
