namespace PelteMex.Core
{
	/// <summary>
	/// The kind of a MyPromptItem. Each style that opens has an End that closes it.
	/// </summary>
	public enum MyPromptItemType
	{
		Text,
		Phonemes,
		Bookmark,
		Silence,
		SoundFile,
		SpeechEffect,
		Voice,
		EndVoice,
		Volume,
		EndVolume,
		Speed,
		EndSpeed,
		Pitch,
		EndPitch,
		Emphasis,
		EndEmphasis,
		Spell,
		EndSpell,
		Context,
		EndContext
	}
}
