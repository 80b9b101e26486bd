namespace PelteMex.TitanConverter
{
	/// <summary>
	/// How scanning pauses on a button; any stored value other than None is a pause.
	/// </summary>
	public enum TitanStopScanType
	{
		None = 0
	}
}
