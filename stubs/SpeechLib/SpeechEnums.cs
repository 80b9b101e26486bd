// Part of the SpeechLib stand-in (see SpVoiceClass.cs): the flags of SpVoice.Speak and the state
// SpVoice.Status reports.
using System;

namespace SpeechLib
{
	[Flags]
	public enum SpeechVoiceSpeakFlags
	{
		SVSFlagsAsync = 0x01,
		SVSFPurgeBeforeSpeak = 0x02,
		SVSFIsXML = 0x04,
		SVSFIsNotXML = 0x08
	}

	public enum SpeechRunState
	{
		SRSEDone = 1,
		SRSEIsSpeaking = 2
	}
}
