namespace PelteMex.Core
{
	/// <summary>
	/// Reads the volume (0 to 100) that an AlternateVolumeHandler sets.
	/// </summary>
	public delegate int GetVolumeHandler();
}
