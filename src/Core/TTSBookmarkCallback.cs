namespace PelteMex.Core
{
	/// <summary>
	/// Called as speech starts, reaches each word or bookmark, and ends, so the speaker can
	/// highlight what is being said.
	/// </summary>
	public delegate void TTSBookmarkCallback(TTSBookmarkCallbackType type, string bookmark, TTSBookmarkInfo info);
}
