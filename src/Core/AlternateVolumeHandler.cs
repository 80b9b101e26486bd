namespace PelteMex.Core
{
	/// <summary>
	/// Sets the speech volume (0 to 100) somewhere other than the speech engine, such as a device's
	/// own mixer.
	/// </summary>
	public delegate void AlternateVolumeHandler(int volume);
}
