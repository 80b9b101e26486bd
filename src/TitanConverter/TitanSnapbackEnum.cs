namespace PelteMex.TitanConverter
{
	/// <summary>
	/// Whether a board's movable buttons go back to where they started when dropped outside a
	/// target; NotApplicable on a board with no movable buttons.
	/// </summary>
	public enum TitanSnapbackEnum
	{
		NotApplicable,
		SnapbackOn,
		SnapbackOff
	}
}
