/*
 * Records about 300 ms from the default audio input device, stops, checks that a .wma file with
 * content was written, then plays it back and waits up to 3 s for PlayCompleted; it needs a
 * working microphone.
 */
using System;
using System.IO;
using System.Threading;
using DirectX.Capture;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	public class AudioRecorderPlayerTests
	{
		[Fact]
		public void RecordsFromTheMicrophoneAndPlaysTheRecordingBack()
		{
			AudioCapture.RefreshAudioDevices();
			Filter microphone = AudioInputRecorder.GetDefaultFilter(AudioCapture.AudioInputDevices);
			Assert.NotNull(microphone);
			using (AudioRecorderPlayer recorder = new AudioRecorderPlayer(IntPtr.Zero))
			using (ManualResetEvent played = new ManualResetEvent(false))
			{
				// The event only signals, so that the test thread can block on WaitOne until
				// playback ends.
				recorder.PlayCompleted += () => played.Set();

				Assert.True(recorder.Record(microphone));
				Assert.True(recorder.IsRecording);
				Thread.Sleep(300);
				recorder.Stop();

				Assert.False(recorder.IsRecording);
				Assert.EndsWith(".wma", recorder.AudioFile);
				Assert.True(new FileInfo(recorder.AudioFile).Length > 44);
				Assert.True(recorder.Play());
				Assert.True(played.WaitOne(3000));
				// the player finishes its end-of-media steps before it is disposed
				Thread.Sleep(200);
			}
		}
	}
}
