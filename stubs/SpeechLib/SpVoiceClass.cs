// Stand-in for SpeechLib, the COM interop of the Windows speech API (SAPI) that src/Core's
// SAPISpeechEngine, SAPIVoiceInfo and TextToSpeech use; there is no COM and no SAPI here. This
// voice does the real speaking through Debian's espeak-ng (see ESpeak.cs): its voices, rate and
// volume, plain text or SAPI's XML (bookmarks, silences, voice, rate, pitch, emphasis and
// spelling; other tags are read as their text). Texts are spoken one after another on a thread
// of the voice's own; word, bookmark and end-of-stream events come at the times the speech
// reaches them, on the thread that made the voice when it runs a message loop, as SAPI's do.
// The sound itself goes to no device: this machine has none.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SpeechLib
{
	public class SpVoiceClass : SpVoice, ISpeechVoiceStatus
	{
		private class Utterance
		{
			public int Stream;
			public string Text;
			public bool IsSsml;
		}

		public event SpVoiceWordHandler Word;
		public event SpVoiceBookmarkHandler Bookmark;
		public event SpVoiceEndStreamHandler EndStream;

		private static List<SpObjectToken> _tokens;

		private readonly object _lock = new object();
		private readonly Queue<Utterance> _queue = new Queue<Utterance>();
		private readonly Queue<Action> _events = new Queue<Action>();
		private readonly object _deliverLock = new object();
		private int _undelivered;
		private readonly SynchronizationContext _context;
		private readonly Thread _owner;
		private readonly Stopwatch _clock = new Stopwatch();
		private Thread _worker;
		private bool _speaking;
		private bool _paused;
		private int _purged;
		private int _lastStream;

		public SpVoiceClass()
		{
			_context = SynchronizationContext.Current;
			_owner = Thread.CurrentThread;
			Volume = 100;
			foreach (SpObjectToken token in Tokens())
			{
				Voice = token;
				break;
			}
		}

		/// <summary>
		/// From -10 to 10; 0 is 175 words a minute, and each 10 steps doubles or halves it.
		/// </summary>
		public int Rate { get; set; }

		/// <summary>
		/// From 0 to 100.
		/// </summary>
		public int Volume { get; set; }

		public SpObjectToken Voice { get; set; }

		/// <summary>
		/// Null for the sound device.
		/// </summary>
		public object AudioOutputStream { get; set; }

		public ISpeechVoiceStatus Status
		{
			get { return this; }
		}

		public SpeechRunState RunningState
		{
			get
			{
				lock (_lock)
					return _speaking || _queue.Count > 0 ? SpeechRunState.SRSEIsSpeaking : SpeechRunState.SRSEDone;
			}
		}

		/// <summary>
		/// Every voice espeak-ng has; the attributes asked for are not used to filter.
		/// </summary>
		public ISpeechObjectTokens GetVoices(string requiredAttributes, string optionalAttributes)
		{
			return new SpObjectTokens(Tokens());
		}

		/// <summary>
		/// Queues the text and returns its stream number, waiting until it has been spoken unless
		/// SVSFlagsAsync is given. SVSFPurgeBeforeSpeak first drops what is queued and cuts off
		/// what is being spoken; a null text then speaks nothing and is not waited on.
		/// </summary>
		public int Speak(string text, SpeechVoiceSpeakFlags flags)
		{
			Utterance utterance = null;
			lock (_lock)
			{
				if ((flags & SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak) != 0)
				{
					_queue.Clear();
					_purged++;
					Monitor.PulseAll(_lock);
				}
				if (text != null)
				{
					bool isXml = (flags & SpeechVoiceSpeakFlags.SVSFIsXML) != 0
						|| ((flags & SpeechVoiceSpeakFlags.SVSFIsNotXML) == 0 && text.TrimStart().StartsWith("<"));
					utterance = new Utterance();
					utterance.Stream = ++_lastStream;
					utterance.Text = isXml ? ToSsml(text) : text;
					utterance.IsSsml = isXml;
					_queue.Enqueue(utterance);
					if (_worker == null)
					{
						_worker = new Thread(Work);
						_worker.IsBackground = true;
						_worker.Start();
					}
					Monitor.PulseAll(_lock);
				}
			}
			if (utterance != null && (flags & SpeechVoiceSpeakFlags.SVSFlagsAsync) == 0)
				WaitUntilDone(Timeout.Infinite);
			return utterance == null ? 0 : utterance.Stream;
		}

		/// <summary>
		/// Waits until everything queued has been spoken, or for the given milliseconds. On the
		/// thread that made the voice, the events are delivered meanwhile.
		/// </summary>
		public bool WaitUntilDone(int msTimeout)
		{
			Stopwatch waited = Stopwatch.StartNew();
			while (true)
			{
				if (Thread.CurrentThread == _owner)
					DeliverEvents();
				lock (_lock)
				{
					if (!_speaking && _queue.Count == 0 && _undelivered == 0)
						return true;
					int left = msTimeout == Timeout.Infinite ? 10 : (int)Math.Min(10, msTimeout - waited.ElapsedMilliseconds);
					if (left <= 0)
						return false;
					Monitor.Wait(_lock, left);
				}
			}
		}

		public void Pause()
		{
			lock (_lock)
			{
				_paused = true;
				_clock.Stop();
			}
		}

		public void Resume()
		{
			lock (_lock)
			{
				_paused = false;
				if (_speaking)
					_clock.Start();
				Monitor.PulseAll(_lock);
			}
		}

		private static List<SpObjectToken> Tokens()
		{
			if (_tokens == null)
			{
				List<SpObjectToken> tokens = new List<SpObjectToken>();
				foreach (ESpeak.Voice voice in ESpeak.ListVoices())
					tokens.Add(new SpObjectToken(voice));
				_tokens = tokens;
			}
			return _tokens;
		}

		private void Work()
		{
			while (true)
			{
				Utterance utterance;
				int purged;
				lock (_lock)
				{
					while (_queue.Count == 0)
						Monitor.Wait(_lock);
					utterance = _queue.Dequeue();
					_speaking = true;
					purged = _purged;
				}

				List<ESpeak.Event> events = new List<ESpeak.Event>();
				int wordsPerMinute = (int)Math.Round(175 * Math.Pow(2, Math.Max(-10, Math.Min(10, Rate)) / 10.0));
				long samples = ESpeak.Synthesize(utterance.Text, utterance.IsSsml,
					Voice == null ? null : Voice.Identifier, wordsPerMinute, Math.Max(0, Math.Min(100, Volume)), events);
				int sampleRate = ESpeak.SampleRate;
				long lengthMs = sampleRate == 0 ? 0 : samples * 1000 / sampleRate;

				lock (_lock)
				{
					_clock.Reset();
					if (!_paused)
						_clock.Start();
				}
				bool cut = false;
				foreach (ESpeak.Event ev in events)
				{
					if (!WaitFor(ev.AudioMs, purged))
					{
						cut = true;
						break;
					}
					int stream = utterance.Stream;
					object position = (long)ev.AudioMs * sampleRate / 1000 * 2;
					if (ev.IsWord)
					{
						int character = ev.TextPosition - 1;
						int length = ev.Length;
						Raise(() => { if (Word != null) Word(stream, position, character, length); });
					}
					else
					{
						string name = ev.Name;
						int id;
						int.TryParse(name, NumberStyles.Integer, CultureInfo.InvariantCulture, out id);
						Raise(() => { if (Bookmark != null) Bookmark(stream, position, name, id); });
					}
				}
				if (!cut)
					cut = !WaitFor(lengthMs, purged);
				if (!cut)
				{
					int stream = utterance.Stream;
					object end = samples * 2;
					Raise(() => { if (EndStream != null) EndStream(stream, end); });
				}
				WaitForEvents();
				lock (_lock)
				{
					_speaking = false;
					_clock.Reset();
					Monitor.PulseAll(_lock);
				}
			}
		}

		/// <summary>
		/// Waits until the speech has played up to the given time; false when it was cut off.
		/// </summary>
		private bool WaitFor(long ms, int purged)
		{
			lock (_lock)
			{
				while (_purged == purged && (_paused || _clock.ElapsedMilliseconds < ms))
					Monitor.Wait(_lock, _paused ? Timeout.Infinite : (int)Math.Max(1, ms - _clock.ElapsedMilliseconds));
				return _purged == purged;
			}
		}

		/// <summary>
		/// Events go to the thread that made the voice when it has a message loop, else they are
		/// raised here.
		/// </summary>
		private void Raise(Action raise)
		{
			if (_context == null)
			{
				raise();
				return;
			}
			lock (_lock)
			{
				_events.Enqueue(raise);
				_undelivered++;
			}
			_context.Post(delegate { DeliverEvents(); }, null);
		}

		/// <summary>
		/// Raises the queued events in order; one thread at a time does so.
		/// </summary>
		private void DeliverEvents()
		{
			while (Monitor.TryEnter(_deliverLock))
			{
				try
				{
					while (true)
					{
						Action raise;
						lock (_lock)
						{
							if (_events.Count == 0)
								break;
							raise = _events.Dequeue();
						}
						try
						{
							raise();
						}
						finally
						{
							lock (_lock)
							{
								_undelivered--;
								Monitor.PulseAll(_lock);
							}
						}
					}
				}
				finally
				{
					Monitor.Exit(_deliverLock);
				}
				lock (_lock)
				{
					if (_events.Count == 0)
						return;
				}
			}
		}

		/// <summary>
		/// Lets the thread that made the voice take the events before the speech counts as done,
		/// for two seconds at most.
		/// </summary>
		private void WaitForEvents()
		{
			Stopwatch waited = Stopwatch.StartNew();
			lock (_lock)
			{
				while (_undelivered > 0 && waited.ElapsedMilliseconds < 2000)
					Monitor.Wait(_lock, 10);
				_undelivered -= _events.Count;
				_events.Clear();
			}
		}

		private static readonly Regex Tag = new Regex(@"<(/?)\s*(\w+)([^>]*?)(/?)>", RegexOptions.Compiled);
		private static readonly Regex Attribute = new Regex(@"(\w+)\s*=\s*(?:""([^""]*)""|'([^']*)')", RegexOptions.Compiled);

		/// <summary>
		/// Turns SAPI's XML into the SSML espeak-ng reads; text and entities stay as they are.
		/// </summary>
		internal static string ToSsml(string sapiXml)
		{
			StringBuilder ssml = new StringBuilder("<speak>");
			Stack<string> open = new Stack<string>();
			int last = 0;
			foreach (Match m in Tag.Matches(sapiXml))
			{
				ssml.Append(sapiXml, last, m.Index - last);
				last = m.Index + m.Length;
				bool closing = m.Groups[1].Value.Length > 0;
				bool empty = m.Groups[4].Value.Length > 0;
				string name = m.Groups[2].Value.ToLowerInvariant();
				Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (Match a in Attribute.Matches(m.Groups[3].Value))
					attributes[a.Groups[1].Value] = a.Groups[2].Success ? a.Groups[2].Value : a.Groups[3].Value;

				string element = null, start = null;
				int number;
				switch (name)
				{
					case "bookmark":
						if (attributes.ContainsKey("mark"))
							ssml.Append("<mark name=\"").Append(attributes["mark"]).Append("\"/>");
						continue;
					case "silence":
						if (attributes.ContainsKey("msec"))
							ssml.Append("<break time=\"").Append(attributes["msec"]).Append("ms\"/>");
						continue;
					case "voice":
						string required;
						element = "voice";
						attributes.TryGetValue("required", out required);
						start = required != null && required.StartsWith("Name=", StringComparison.OrdinalIgnoreCase)
							? "<voice name=\"" + required.Substring(5) + "\">" : "<voice>";
						break;
					case "rate":
						element = "prosody";
						int.TryParse(attributes.ContainsKey("speed") ? attributes["speed"] : "0", out number);
						start = "<prosody rate=\"" + (int)Math.Round(100 * Math.Pow(2, number / 10.0)) + "%\">";
						break;
					case "pitch":
						element = "prosody";
						int.TryParse(attributes.ContainsKey("middle") ? attributes["middle"] : "0", out number);
						start = "<prosody pitch=\"" + (number >= 0 ? "+" : "") + number * 5 + "%\">";
						break;
					case "emph":
						element = "emphasis";
						start = "<emphasis>";
						break;
					case "spell":
						element = "say-as";
						start = "<say-as interpret-as=\"characters\">";
						break;
					default:
						continue;
				}
				if (closing)
				{
					if (open.Count > 0 && open.Peek() == element)
						ssml.Append("</").Append(open.Pop()).Append(">");
				}
				else if (!empty)
				{
					ssml.Append(start);
					open.Push(element);
				}
			}
			ssml.Append(sapiXml, last, sapiXml.Length - last);
			while (open.Count > 0)
				ssml.Append("</").Append(open.Pop()).Append(">");
			return ssml.Append("</speak>").ToString();
		}
	}
}
