namespace PelteMex.TitanConverter
{
	/// <summary>
	/// Action flag bits shared by the text actions.
	/// </summary>
	public static class TitanActionFlag
	{
		/// <summary>
		/// The action takes its text from the button's label instead of its own data.
		/// </summary>
		public const int TextFromButtonLabel = TitanAction.UseLabelBit;
	}
}
