using System;

using DirectX.Capture;

namespace PelteMex.Core
{
	/// <summary>
	/// Records to one temp path chosen once per instance; each recording overwrites the last.
	/// </summary>
	public class AudioInputRecorder : IDisposable
	{
		private AudioCapture	_audioCapture;
		private bool			_recording;
		private string			_tempFile;

		/// <summary>
		/// Begins recording audio from the selected device to a temp file.
		/// Returns false if the filter doesn't support audio capture and/or the temp file
		/// to hold the recording cannot be deleted.
		/// </summary>
		public bool Start(Filter filter)
		{
			// Any earlier capture is disposed before a new one is made.
			if (_audioCapture != null)
			{
				_audioCapture.Dispose();
			}

			if (string.IsNullOrEmpty(_tempFile))
			{
				// Create temp file and change its extension to wma
				string filename = System.IO.Path.GetTempFileName();

                _tempFile = System.IO.Path.ChangeExtension(filename, "wma");
			}

			// An older recording is deleted first; if it can't be deleted, Start returns false.
			if (System.IO.File.Exists(_tempFile))
			{
				try { System.IO.File.Delete(_tempFile); }
				catch (Exception) { return false; }
			}

			_audioCapture = new DirectX.Capture.AudioCapture(filter);

			// On failure Start returns false and IsRecording is unchanged.
			try { _audioCapture.BeginCapture(_tempFile); }
			catch (Exception) { return false; }

			_recording = true;

			return true;
		}

		/// <summary>
		/// Stops recording audio from any device. Use the AudioFile property after calling Stop
		/// to get the full path to the audio file.
		/// </summary>
		public void Stop()
		{
			if (!_recording)
				return;

			_audioCapture.EndCapture();
			_recording = false;
		}

		/// <summary>
		/// The full path to the most recent recording.
		/// </summary>
		public string AudioFile
		{
			get { return _tempFile; }
		}

		/// <summary>
		/// Whether recording is currently in progress. Use Start() and Stop() to control recording,
		/// and this property to determine whether recording is happening.
		/// </summary>
		public bool IsRecording
		{
			get { return _recording; }
		}

		/// <summary>
		/// This static method finds the last audio input device whose name contains "Microphone".
		/// </summary>
		public static Filter GetDefaultFilter(FilterCollection filters)
		{
			Filter result = null;

			foreach (Filter filter in filters)
			{
				if (string.IsNullOrEmpty(filter.Name))
					continue;

				// Note - could do better GUID comparison here.
				if (filter.Name.Contains("Microphone"))
				{
					result = filter;
				}
			}

			return result;
		}

		#region IDisposable Members
		public void Dispose()
		{
			if (_audioCapture != null)
			{
				// EndCapture is called even when no recording is in progress.
				_audioCapture.EndCapture();
				_audioCapture.Dispose();
				_audioCapture = null;
			}
		}

		#endregion

	}
}
