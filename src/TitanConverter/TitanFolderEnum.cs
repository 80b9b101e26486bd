namespace PelteMex.TitanConverter
{
	/// <summary>
	/// The folders of an installed Titan product that the converter looks in.
	/// </summary>
	public enum TitanFolderEnum
	{
		MyBoards,
		MessageFiles,
		SymbolFolder,
		MySymbols,
		Externals,
		BMP
	}
}
