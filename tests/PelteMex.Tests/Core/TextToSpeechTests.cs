using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	// The speech engine is one for the whole program, so its tests take turns.
	[Collection("Speech")]
	public class TextToSpeechTests
	{
		static TextToSpeech EnglishVoice()
		{
			// The engines send their start event through the context of the thread that made them.
			if (SynchronizationContext.Current == null)
				SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
			TextToSpeech tts = TextToSpeech.Instance;
			// Another test may have made the engines on a thread that has ended; made again here, as the
			// program makes them on its one window thread.
			tts.InitializeVoices();
			for (int i = 0; i < tts.NumVoices(); i++)
			{
				string name = tts.NthVoice(i);
				if (tts.CultureOfVoice(name).Name == "en-US")
				{
					Assert.True(tts.SetVoice(name));
					return tts;
				}
			}
			Assert.Fail("no American English voice");
			return null;
		}

		[Fact]
		public void SpeaksAPromptWithWordAndBookmarkEventsInOrder()
		{
			TextToSpeech tts = EnglishVoice();
			List<string> events = new List<string>();
			TTSBookmarkInfo info = new TTSBookmarkInfo(TTSHighlightType.Word, TTSRangeHighlightType.Bold, Color.Yellow,
				TTSRangeHighlightType.None, Color.Empty, (type, mark, i) => { lock (events) events.Add(type + ":" + mark); });
			MyPromptBuilder pb = new MyPromptBuilder();
			pb.AppendText("hello");
			pb.AppendBookmark("2");
			pb.AppendText("big <world>");

			tts.Speak(pb, false, info);

			Assert.Equal(new[] { "Start:", "Word:", "Mark:2", "Word:", "Word:", "End:" }, events);
			Assert.False(tts.IsSpeaking());
		}
	}
}
