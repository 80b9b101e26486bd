using System;

using System.Drawing;

using DirectX.Capture;


namespace PelteMex.Core
{
	/// <summary>
	/// Pairs the recorder with a MediaPlayer that plays the recorder's file.
	/// </summary>
	public class AudioRecorderPlayer : IDisposable
	{
		public delegate void AudioRecorderPlayerEventHandler();
		public event AudioRecorderPlayerEventHandler PlayCompleted;
		private MediaPlayer				_player;
		private AudioInputRecorder		_audioRecorder;

		#region Constructor
		public AudioRecorderPlayer(IntPtr hWndClip)
		{
			_audioRecorder = new AudioInputRecorder();
			_player = new MediaPlayer(hWndClip, new Rectangle());
			_player.ItemCompleted += new MediaPlayer.MediaPlayerEventHandler(_player_ItemCompleted);
		}
		#endregion

		public bool Play()
		{
			// When no item is loaded, the current recording is added; Play returns false if that
			// add yields null.
			MediaPlayer.PlayListItem playItem = _player.Current;

			if (playItem == null)
				playItem = _player.Items.Add(_audioRecorder.AudioFile);
			if (playItem == null)
				return false;

			return playItem.Play();
		}


		#region Properties

		/// <summary>
		/// Whether this object is currently recording.
		/// Use Record() and Stop() to control audio recording.
		/// </summary>
		public bool IsRecording
		{
			get { return _audioRecorder.IsRecording; }
		}

		public bool Record(DirectX.Capture.Filter filter)
		{
			// Clearing the items makes the next Play load the new recording rather than an old
			// item.
			_player.Items.Clear();
			return _audioRecorder.Start(filter);
		}

		/// <summary>
		/// Ends recording and resets playback position to the start of the clip.
		/// </summary>
		public void Stop()
		{
			if (IsRecording)
			{
				_audioRecorder.Stop();
			}

			if (_player.Current != null)
			{
				// Stop, rewind to 0 and pause leave the item loaded at its start.
				_player.Current.Stop();
				_player.Current.SetPosition(0);
				_player.Current.Pause();
			}
		}

		/// <summary>
		/// Returns the full path to the current audio file.
		/// </summary>
		public string AudioFile
		{
			get { return _audioRecorder.AudioFile; }
		}

		#endregion

		#region Event Handlers

		private void _player_ItemCompleted(MediaPlayer player, MediaPlayer.PlayListItem item)
		{
			if (PlayCompleted != null)
			{
				PlayCompleted();
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			if (_audioRecorder != null)
			{
				_audioRecorder.Dispose();
				_audioRecorder = null;
			}

			if (_player != null)
			{
				_player.Dispose();
				_player = null;
			}
		}

		#endregion
	}
}
