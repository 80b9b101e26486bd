namespace PelteMex.TitanConverter
{
	/// <summary>
	/// Action flag bits by what they do to the converted action: the text actions take the
	/// button's label and keep its space, reading highlights words only, speaking a file picks
	/// a random line, a board change keeps the message display, and writing text clears the
	/// file first.
	/// </summary>
	public static class ActionFlags
	{
		public const int SpeakWord = TitanAction.UseLabelBit;
		public const int GlueToNext = TitanAction.UseLabelBit;
		public const int DoNotBackspace = TitanAction.AppendSpaceBit;
		public const int HighlightWordOnly = TitanAction.ReadTextOnly;
		public const int SpeakRandomLine = TitanAction.UseRandom;
		public const int DoNotClearMessageDisplay = TitanAction.MaintainMessageDisplay;
		public const int DoNotOverwriteExistingFiles = TitanAction.UseClearFileBit;
	}
}
