namespace PelteMex.TitanConverter
{
	// Identifies an item within a package as a directory or a board
	// file
	enum PackageTypeEnum
	{
		/// <summary>
		/// Explicit values, with Unknown at 2.
		/// </summary>
		Boards = 0,
		Folder = 1,
		Unknown = 2
	}

	/// <summary>
	/// Used on atlas with media actions to determine which media
	/// table should be used.
	/// </summary>
	public enum AtlasMediaEnum
	{
		/// <summary>
		/// Selects the media table used by media actions.
		/// </summary>
		Sound = 0,
		Movie = 1,
		Text = 2
	}
}
