/*
 * Queues two utterances on a SoundManager built with the first installed voice, and checks that
 * their callbacks ran in order and that empty text is refused. The Speech collection keeps tests
 * that use speech from running at the same time.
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
		[Fact]
		public void QueuedSpeechPlaysInTurnOnTheSoundThread()
		{
			if (SynchronizationContext.Current == null)
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
			string voice = TextToSpeech.Instance.NthVoice(0);
			SoundManager sounds = new SoundManager(System.IntPtr.Zero, voice, 100, 5, voice, 100, 5);
			List<string> finished = new List<string>();
			try
			{
				Assert.True(sounds.Speak("one", true, null, () => { lock (finished) finished.Add("one"); }));
				Assert.True(sounds.Speak("two", false, null, () => { lock (finished) finished.Add("two"); }));

				// The order is asserted straight after the calls with no wait, so both callbacks
				// have already run by then, in queue order.
				Assert.Equal(new[] { "one", "two" }, finished);
				Assert.False(sounds.IsPlaying());
				// An empty text is refused, and its callback still runs.
				Assert.False(sounds.Speak("", true, null, () => finished.Add("empty")));
				Assert.Equal("empty", finished[2]);
			}
			finally
			{
				// Disposed in finally so that a failed assertion does not leave the sound thread
				// running.
				sounds.Dispose();
			}
		}
	}
}
