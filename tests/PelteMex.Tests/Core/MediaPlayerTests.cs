/*
 * Tests MediaPlayer playback, duration, video rectangle and ranged files, using silent wave files
 * that Wave builds in memory. Durations are checked in units of 100 ns, which follow from the byte
 * count: 8000 bytes make one second.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using PelteMex.Core;
using Xunit;

namespace PelteMex.Tests.Core
{
	public class MediaPlayerTests
	{
		/// <summary>
		/// A wave file of silence, 8-bit mono at 8000 Hz, so 8000 bytes last one second.
		/// </summary>
		internal static byte[] Wave(int bytes)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter w = new BinaryWriter(stream);
			// The RIFF size is 36 + data: 4 bytes for "WAVE", 24 for the fmt chunk and 8 for the
			// data chunk header.
			w.Write("RIFF".ToCharArray()); w.Write(36 + bytes); w.Write("WAVEfmt ".ToCharArray());
			// The fmt chunk holds: length 16, PCM format 1, one channel, 8000 Hz, 8000 bytes per
			// second, a block align of 1 and 8 bits per sample.
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
			w.Write("data".ToCharArray()); w.Write(bytes); w.Write(new byte[bytes]);
			return stream.ToArray();
		}

		[Fact]
		public void PlaysAFileToItsEndAndReportsCompletion()
		{
			string file = Path.GetTempFileName();
			// 2400 bytes at 8000 bytes per second last 0.3 s.
			File.WriteAllBytes(file, Wave(2400));
			using (MediaPlayer player = new AltasMediaPlayer(IntPtr.Zero, new Rectangle(0, 0, 10, 10)))
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				player.ItemCompleted += (p, item) => done.Set();
				MediaPlayer.PlayListItem song = player.Items.Add(file);

				Assert.True(song.Play());
				// 0.3 s × 10,000,000 gives 3,000,000 units of 100 ns.
				Assert.Equal(3000000L, song.GetDuration());
				Assert.Equal(MediaPlayer.PlayerState.Running, song.GetState());
				Assert.True(done.WaitOne(3000));
				// At the end of the list the player rewinds, stops and hides the video, the last
				// step clearing its rectangle.
				for (int i = 0; i < 300 && player.GetVideoPosition() != Rectangle.Empty; i++)
					Thread.Sleep(10);
				Assert.Equal(MediaPlayer.PlayerState.Stopped, song.GetState());
				Assert.False(player.VideoVisible);
			}
			File.Delete(file);
		}

		[Fact]
		public void TheVideoRectangleReadsBackAsItWasSet()
		{
			using (MediaPlayer player = new MediaPlayer(IntPtr.Zero, new Rectangle(10, 20, 300, 200)))
				Assert.Equal(new Rectangle(10, 20, 300, 200), player.GetVideoPosition());
		}

		[Fact]
		public void OpensAFileEmbeddedInAnotherByItsRange()
		{
			string file = Path.GetTempFileName();
			byte[] wave = Wave(800);
			// The wave sits at offset 100 inside a larger file, with padding before it.
			byte[] container = new byte[100 + wave.Length];
			Array.Copy(wave, 0, container, 100, wave.Length);
			File.WriteAllBytes(file, container);
			using (MediaPlayer player = new MediaPlayer(IntPtr.Zero, Rectangle.Empty))
			{
				// The "[offset,length,ext]" prefix before the path selects the byte range, and the
				// extension gives the type of the content.
				MediaPlayer.PlayListItem item = player.Items.Add("[100," + wave.Length + ",.wav]" + file);
				Assert.True(item.Preload());
				// 800 bytes are 0.1 s, which is 1,000,000 units of 100 ns.
				Assert.Equal(1000000L, item.GetDuration());

				Assert.False(player.Items.Add("[1,2]" + file + ".missing").Preload());
				// A missing file makes Preload fail and leaves -1 as the last error code.
				Assert.Equal(-1, player.LastErrorCode);
			}
			File.Delete(file);
		}
	}
}
