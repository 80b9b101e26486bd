namespace PelteMex.Core
{
	/// <summary>
	/// Called once a queued sound or spoken text has finished playing.
	/// </summary>
	public delegate void SoundFinishedCallback();
}
