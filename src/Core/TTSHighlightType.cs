namespace PelteMex.Core
{
	/// <summary>
	/// What is highlighted while text is spoken. The settings list shows the values in this
	/// order and selects by value.
	/// </summary>
	public enum TTSHighlightType
	{
		None,
		Word,
		Sentence,
		TwoLevelWord,
		SymbolateButton
	}
}
