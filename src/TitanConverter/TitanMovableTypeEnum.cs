namespace PelteMex.TitanConverter
{
	/// <summary>
	/// The part of a button's actions that runs for a drag and drop event, chosen by the
	/// system variable its conditions test; None for the actions outside those conditions.
	/// </summary>
	public enum TitanMovableTypeEnum
	{
		None,
		Movable,
		Target,
		Source,
		LostMovable
	}
}
