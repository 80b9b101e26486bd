/*
 * Plays speech through a SoundManager made with the first installed voice for both of its voices
 * and a zero window handle, checking callback order, the refusal of empty text and recovery after
 * pause and halt.
 */
using System.Collections.Generic;
using System.Threading;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	[Collection("Speech")]
	public class SoundManagerTests
	{
		static SoundManager NewSoundManager()
		{
			if (SynchronizationContext.Current == null)
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
			string voice = TextToSpeech.Instance.NthVoice(0);
			return new SoundManager(System.IntPtr.Zero, voice, 100, 5, voice, 100, 5);
		}

		[Fact]
		public void QueuedSpeechPlaysInTurnOnTheSoundThread()
		{
			SoundManager sounds = NewSoundManager();
			List<string> finished = new List<string>();
			try
			{
				Assert.True(sounds.Speak("one", true, null, () => { lock (finished) finished.Add("one"); }));
				Assert.True(sounds.Speak("two", false, null, () => { lock (finished) finished.Add("two"); }));

				// Both callbacks have run, in order, by the time the second Speak returns, as this
				// check follows with no wait.
				Assert.Equal(new[] { "one", "two" }, finished);
				Assert.False(sounds.IsPlaying());
				// An empty text is refused, and its callback still runs.
				Assert.False(sounds.Speak("", true, null, () => finished.Add("empty")));
				Assert.Equal("empty", finished[2]);
			}
			finally
			{
				sounds.Dispose();
			}
		}

		[Fact]
		public void SpeechAfterAPauseIsHaltedIsSpoken()
		{
			SoundManager sounds = NewSoundManager();
			try
			{
				bool said = false;
				Assert.True(sounds.Speak("one two three four five six seven eight nine ten eleven twelve", true, null, null));
				Assert.True(SpinWait.SpinUntil(sounds.IsPlaying, 5000));
				sounds.Pause();
				// After Pause then Halt, a new Speak must still start and finish within five
				// seconds.
				sounds.Halt();
				Assert.True(sounds.Speak("two", true, null, () => said = true));
				Assert.True(SpinWait.SpinUntil(() => said, 5000));
			}
			finally
			{
				sounds.Dispose();
			}
		}
	}
}
