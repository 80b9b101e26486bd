/*
 * Enumerations for the script atom layer: audio lines, which answers to collect, atom kinds,
 * button styles and text content scopes. Every member has an explicit number.
 */
namespace PelteMex.AseAtom
{
	public enum ActionAudioLine
	{
		Microphone			= 0,
		MainVolume			= 1,
		BluetoothMicrophone	= 2,
		BluetoothHeadphone	= 3,
		Mp3Player			= 4
	}

	public enum AnswerCollectionType
	{
		All			= 0,
		Selected	= 1,
		Correct		= 2
	}

	public enum AseAtomType
	{
		/// <summary>
		/// Unknown is 0, so a default-initialized AseAtomType reads as Unknown.
		/// </summary>
		Unknown					= 0,
		Button					= 1,
		GroupBox				= 2,
		Label					= 3,
		Line					= 4,
		MessageWindow			= 5,
		Page					= 6,
		Popup					= 7,
		Symbol					= 8,
		TabControl				= 9,
		Video					= 10,
		VocabularyListBox		= 11,
		MultipleChoiceQuestion	= 12,
		Checkbox				= 13
	}

	public enum ButtonStyle
	{
		Standard		= 0,
		Hotspot			= 1,
		Freeform		= 2,
		FreeformHotspot	= 3
	}

	public enum ContentType
	{
		All			= 0,
		Selection	= 1,
		Word		= 2,
		Sentence	= 3,
		Paragraph	= 4
	}
}
