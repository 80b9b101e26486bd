namespace PelteMex.AseAtom
{
	/// <summary>
	/// What ReadAndHighlight marks as it reads: the words, or the words and their symbols.
	/// </summary>
	public enum ReadHighlightMode
	{
		HighlightWord			= 0,
		HighlightWordAndSymbol	= 1
	}
}
