// Part of the SpeechLib stand-in (see SpVoiceClass.cs): the voice as its callers see it, and the
// events it raises while speaking.
namespace SpeechLib
{
	public delegate void SpVoiceWordHandler(int StreamNumber, object StreamPosition, int CharacterPosition, int Length);
	public delegate void SpVoiceBookmarkHandler(int StreamNumber, object StreamPosition, string Bookmark, int BookmarkId);
	public delegate void SpVoiceEndStreamHandler(int StreamNumber, object StreamPosition);

	public interface ISpeechVoiceStatus
	{
		SpeechRunState RunningState { get; }
	}

	public interface SpVoice
	{
		event SpVoiceWordHandler Word;
		event SpVoiceBookmarkHandler Bookmark;
		event SpVoiceEndStreamHandler EndStream;

		int Rate { get; set; }
		int Volume { get; set; }
		SpObjectToken Voice { get; set; }
		object AudioOutputStream { get; set; }
		ISpeechVoiceStatus Status { get; }

		ISpeechObjectTokens GetVoices(string requiredAttributes, string optionalAttributes);
		int Speak(string text, SpeechVoiceSpeakFlags flags);
		bool WaitUntilDone(int msTimeout);
		void Pause();
		void Resume();
	}
}
