// Stand-in for the DirectX.Capture library's AudioCapture, which records from a DirectShow audio
// input device into a file. There is no DirectShow and no microphone here, so the one device it
// offers is a silent microphone: a capture writes a wave file (16-bit mono, 22050 Hz) of silence
// as long as the capture ran, so the recording can be played, saved and timed like a real one.
using System;
using System.Diagnostics;
using System.IO;

namespace DirectX.Capture
{
	public class AudioCapture : IDisposable
	{
		private const int SampleRate = 22050;

		private static FilterCollection _audioInputDevices;

		private readonly Filter _filter;
		private string _file;
		private Stopwatch _clock;

		public AudioCapture(Filter filter)
		{
			if (filter == null)
				throw new ArgumentNullException("filter");
			_filter = filter;
		}

		public static FilterCollection AudioInputDevices
		{
			get
			{
				if (_audioInputDevices == null)
					RefreshAudioDevices();
				return _audioInputDevices;
			}
		}

		public static void RefreshAudioDevices()
		{
			_audioInputDevices = new FilterCollection(new[] { new Filter("Microphone (silent stand-in)", "@stand-in:silent-microphone") });
		}

		/// <summary>
		/// Starts recording into the file, which is made anew at once.
		/// </summary>
		public void BeginCapture(string file)
		{
			if (_clock != null)
				throw new InvalidOperationException("Already capturing from " + _filter.Name);
			File.WriteAllBytes(file, WaveFile(0));
			_file = file;
			_clock = Stopwatch.StartNew();
		}

		/// <summary>
		/// Ends the recording and writes it out; does nothing when none is running.
		/// </summary>
		public void EndCapture()
		{
			if (_clock == null)
				return;
			int samples = (int)(_clock.Elapsed.TotalSeconds * SampleRate);
			_clock = null;
			File.WriteAllBytes(_file, WaveFile(samples));
		}

		public void Dispose()
		{
			_clock = null;
		}

		private static byte[] WaveFile(int samples)
		{
			int dataLength = samples * 2;
			using (MemoryStream stream = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(stream))
			{
				w.Write(new[] { 'R', 'I', 'F', 'F' });
				w.Write(36 + dataLength);
				w.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
				w.Write(16);
				w.Write((short)1);
				w.Write((short)1);
				w.Write(SampleRate);
				w.Write(SampleRate * 2);
				w.Write((short)2);
				w.Write((short)16);
				w.Write(new[] { 'd', 'a', 't', 'a' });
				w.Write(dataLength);
				w.Write(new byte[dataLength]);
				w.Flush();
				return stream.ToArray();
			}
		}
	}
}
