namespace PelteMex.Atom
{
	/// <summary>
	/// Sounds a voice can make between words. A message window stores the chosen name in a
	/// speech-effect tag, and the speech engine plays the effect of that name.
	/// </summary>
	public enum SpeechEffect
	{
		Laugh,
		Giggle,
		Cough,
		Sigh,
		Sneeze,
		Yawn,
		Gasp,
		Sniff,
		Hum,
		Whistle,
		Cry
	}
}
