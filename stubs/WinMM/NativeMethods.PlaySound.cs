// Stand-in for winmm's PlaySound, which is not there under Mono: a sound device that plays a wave
// file held in memory by the clock (its length read from the header, as stubs/CLI's player does), and
// sends the sound nowhere. The call returns when the sound ends (no caller asks for SND_ASYNC), or when
// another sound or a null sound with SND_PURGE stops it; SND_NOSTOP refuses while a sound plays.
using System;
using System.IO;
using System.Threading;

namespace PelteMex.Native
{
	public static partial class NativeMethods
	{
		private static readonly object _soundLock = new object();
		private static int _soundPlaying, _soundsPlayed;

		/// <summary>
		/// With SND_MEMORY the sound is a whole wave file held in memory; null with SND_PURGE
		/// stops the sound playing.
		/// </summary>
		public static bool PlaySound(byte[] sound, IntPtr hModule, SoundFlags flags)
		{
			lock (_soundLock)
			{
				if (sound == null)
				{
					_soundPlaying = 0;
					Monitor.PulseAll(_soundLock);
					return (flags & SoundFlags.SND_PURGE) != 0;
				}
				if (_soundPlaying != 0 && (flags & SoundFlags.SND_NOSTOP) != 0)
					return false;

				long ticks;
				using (MemoryStream stream = new MemoryStream(sound))
					ticks = CLI.NativeMethods.WaveDuration(stream, 0);
				if (ticks <= 0)
					return false;

				int playing = _soundPlaying = ++_soundsPlayed;
				Monitor.PulseAll(_soundLock);
				DateTime end = DateTime.UtcNow.AddTicks(ticks);
				while (_soundPlaying == playing && DateTime.UtcNow < end)
					Monitor.Wait(_soundLock, end - DateTime.UtcNow);
				if (_soundPlaying == playing)
					_soundPlaying = 0;
				return true;
			}
		}
	}
}
