namespace PelteMex.Core
{
	/// <summary>
	/// How a highlighted range of text is drawn. The settings lists show the values in this order
	/// and select by value.
	/// </summary>
	public enum TTSRangeHighlightType
	{
		None,
		Bold,
		Word,
		WordBackground,
		HighlightWithContrastColor,
		PartialWord,
		WholeChunk,
		NormalRange,
		TTSRange,
		DisplayCopy,
		Effect
	}
}
