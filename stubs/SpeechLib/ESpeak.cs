// Part of the SpeechLib stand-in (see SpVoiceClass.cs): the calls into Debian's espeak-ng
// library (package espeak-ng, libespeak-ng.so.1), which does the real speaking. The library is
// used in its synchronous mode: it hands back the samples with the word and mark events and
// their times, and SpVoiceClass plays them out by the clock.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SpeechLib
{
	internal static class ESpeak
	{
		private const string Library = "libespeak-ng.so.1";
		private const int OutputSynchronous = 2;
		private const int InitializeDontExit = 0x8000;
		private const int PositionCharacter = 1;
		private const int CharsUtf8 = 1;
		private const int Ssml = 0x10;
		private const int ParameterRate = 1;
		private const int ParameterVolume = 2;
		private const int EventWord = 1;
		private const int EventMark = 3;

		public class Event
		{
			public bool IsWord;
			public int TextPosition;
			public int Length;
			public int AudioMs;
			public string Name;
		}

		public class Voice
		{
			public string Name;
			public string Language;
			public string Identifier;
			public int Gender;
			public int Age;
		}

		private delegate int SynthCallback(IntPtr wav, int samples, IntPtr events);

		[DllImport(Library)]
		private static extern int espeak_Initialize(int output, int bufferLength, string path, int options);
		[DllImport(Library)]
		private static extern void espeak_SetSynthCallback(SynthCallback callback);
		[DllImport(Library)]
		private static extern int espeak_Synth(byte[] text, UIntPtr size, uint position, int positionType,
			uint endPosition, uint flags, IntPtr uniqueIdentifier, IntPtr userData);
		[DllImport(Library)]
		private static extern int espeak_SetParameter(int parameter, int value, int relative);
		[DllImport(Library)]
		private static extern int espeak_SetVoiceByName(byte[] name);
		[DllImport(Library)]
		private static extern IntPtr espeak_ListVoices(IntPtr voiceSpec);

		private static readonly object _lock = new object();
		private static readonly SynthCallback _callback = OnSynth;
		private static int _sampleRate = -1;
		private static List<Event> _events;
		private static long _samples;

		/// <summary>
		/// Samples a second, or 0 when the library can't be had.
		/// </summary>
		public static int SampleRate
		{
			get
			{
				lock (_lock)
				{
					if (_sampleRate < 0)
					{
						try
						{
							_sampleRate = Math.Max(0, espeak_Initialize(OutputSynchronous, 0, null, InitializeDontExit));
							if (_sampleRate > 0)
								espeak_SetSynthCallback(_callback);
						}
						catch (DllNotFoundException)
						{
							_sampleRate = 0;
						}
						catch (EntryPointNotFoundException)
						{
							_sampleRate = 0;
						}
					}
					return _sampleRate;
				}
			}
		}

		public static List<Voice> ListVoices()
		{
			List<Voice> voices = new List<Voice>();
			if (SampleRate == 0)
				return voices;
			lock (_lock)
			{
				IntPtr list = espeak_ListVoices(IntPtr.Zero);
				for (int i = 0; list != IntPtr.Zero; i++)
				{
					IntPtr v = Marshal.ReadIntPtr(list, i * IntPtr.Size);
					if (v == IntPtr.Zero)
						break;
					int p = IntPtr.Size;
					Voice voice = new Voice();
					voice.Name = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(v, 0));
					// the languages are a priority byte, then the name, for each language
					voice.Language = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(v, p) + 1);
					voice.Identifier = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(v, 2 * p));
					voice.Gender = Marshal.ReadByte(v, 3 * p);
					voice.Age = Marshal.ReadByte(v, 3 * p + 1);
					voices.Add(voice);
				}
			}
			return voices;
		}

		/// <summary>
		/// Speaks the text (SSML when ssml is true) in the voice at the rate (words a minute) and
		/// volume (0 to 100), returning the number of samples; the events come in order of time.
		/// </summary>
		public static long Synthesize(string text, bool ssml, string voice, int wordsPerMinute, int volume, List<Event> events)
		{
			if (SampleRate == 0)
				return 0;
			lock (_lock)
			{
				if (voice != null)
					espeak_SetVoiceByName(Utf8(voice));
				espeak_SetParameter(ParameterRate, wordsPerMinute, 0);
				espeak_SetParameter(ParameterVolume, volume, 0);
				_events = events;
				_samples = 0;
				byte[] bytes = Utf8(text);
				espeak_Synth(bytes, (UIntPtr)bytes.Length, 0, PositionCharacter, 0,
					(uint)(CharsUtf8 | (ssml ? Ssml : 0)), IntPtr.Zero, IntPtr.Zero);
				_events = null;
				return _samples;
			}
		}

		private static int OnSynth(IntPtr wav, int samples, IntPtr events)
		{
			_samples += samples;
			int size = 24 + 2 * IntPtr.Size;
			for (IntPtr e = events; e != IntPtr.Zero && Marshal.ReadInt32(e, 0) != 0; e += size)
			{
				int type = Marshal.ReadInt32(e, 0);
				if (type != EventWord && type != EventMark)
					continue;
				Event ev = new Event();
				ev.IsWord = type == EventWord;
				ev.TextPosition = Marshal.ReadInt32(e, 8);
				ev.Length = Marshal.ReadInt32(e, 12);
				ev.AudioMs = Marshal.ReadInt32(e, 16);
				if (!ev.IsWord)
					ev.Name = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(e, 24 + IntPtr.Size));
				_events.Add(ev);
			}
			return 0;
		}

		private static byte[] Utf8(string s)
		{
			return Encoding.UTF8.GetBytes(s + "\0");
		}
	}
}
