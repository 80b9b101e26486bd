namespace PelteMex.TitanConverter
{
	/// <summary>
	/// How a legacy symbol's bytes are stored: a packed bitmap (info header, palette and pixels)
	/// or a Windows metafile.
	/// </summary>
	public enum SymbolHelperType
	{
		TitanBitmap,
		TitanWMF
	}
}
