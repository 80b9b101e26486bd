/*
 * Serializes speech and sound playback onto one dedicated STA worker thread. Callers add items
 * under lock(this); Enqueue inserts at the front and DequeueToCurrent takes from the back, so
 * items play in arrival order. The worker waits on the monitor with a timeout, plays each item
 * with the lock released, and signals _queueEmptyEvent whenever the queue is empty, which is what
 * synchronous callers wait on. Audio cues rank lowest: they are dropped when speech is queued or
 * something else is playing, and new speech or queued sounds halt them. Sounds played with queue
 * set to false skip the worker and are tracked in _unqueuedSounds.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Threading;

namespace PelteMex.Core
{
    public class SoundManager
	{
        /// <summary>
        /// Settings are stored before the worker starts because SoundThreadFn reads them at once
        /// through SetupTTS. The empty event stays unsignalled until the worker first finds the
        /// queue empty.
        /// </summary>
        public SoundManager(IntPtr hWnd, string ttsVoice, int ttsVolume, int ttsRate, string audioCueVoice, int audioCueVolume, int audioCueRate)
        {
            InitTTSSettings(ttsVoice, ttsVolume, ttsRate, audioCueVoice, audioCueVolume, audioCueRate);
			_hWindow = hWnd;
            _soundQueue = new List<SoundItem>();
            _unqueuedSounds = new List<SoundItem>();
			_currentItem = null;
			_queueEmptyEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
			_doAbort = false;
            _isPaused = false;
			_worker = new Thread(new ThreadStart(this.SoundThreadFn));
			_worker.SetApartmentState(ApartmentState.STA);
			_worker.Start();
	    }

        /// <summary>
        /// The callback fires even though the request is rejected, so anyone waiting on it is
        /// released.
        /// </summary>
        private bool ReturnError(SoundFinishedCallback finishedCallback)
        {
            if (finishedCallback != null)
            {
                finishedCallback();
            }
            return false;
        }
        public bool Speak(string text, bool isAsync)
        {
            return Speak(text, isAsync, null, null);
        }
        public bool Speak(string text, bool isAsync, TTSBookmarkInfo bookmarkInfo, SoundFinishedCallback finishedCallback)
        {
            if (string.IsNullOrEmpty(text))
            {
                return ReturnError(finishedCallback);
            }
			lock(this)
			{
				// Halt also disposes and clears every queued item, so new speech during a cue
				// discards anything else waiting.
				if (IsPlayingAudioCue())
				{
					Halt();
					_currentItem = null; // needed or we'll dequeue an audio cue
				}

                if (IsPaused())
                {
                    Resume();
                }

                TTSSoundItem item = new TTSSoundItem(text, false, bookmarkInfo, finishedCallback);
                Enqueue(item);
			}

			// give thread a chance to pick it up and set the done event if that was the item we added
			// VERY IMPORTANT...  need to be releasing the lock for this!
			Thread.Sleep(0);

            if (!isAsync)
            {
                // Enqueue reset the event under the lock, so this wait cannot return on an earlier
                // signal. It returns only when the whole queue has drained, not just this item.
                _queueEmptyEvent.WaitOne();
            }
            return true;
        }

        public bool Speak(MyPromptBuilder pb, bool isAsync)
        {
            return Speak(pb, isAsync, null, null);
        }
        public bool Speak(MyPromptBuilder pb, bool isAsync, TTSBookmarkInfo bookmarkInfo, SoundFinishedCallback finishedCallback)
        {
            if (pb == null || pb.Length == 0)
            {
                return ReturnError(finishedCallback);
            }
			lock(this)
			{
				if (IsPlayingAudioCue())
				{
					Halt();
					_currentItem = null; // needed or we'll dequeue an audio cue
				}
				ClearAllAudioCues();	// if you're trying to talk, we don't want to play any nagging audio cues!
				if (IsPaused())
                {
                    Resume();
                }
                // Splits the prompt into speech and sound-file items. It returns false only for an
                // empty prompt, which is already excluded above.
                if (!EnqueuePromptBuilder(pb, isAsync, bookmarkInfo, finishedCallback))
                {
                    return false;
                }
			}

            if (!isAsync)
            {
                _queueEmptyEvent.WaitOne();
            }
            return true;
        }

		public void  SpeakAudioCue(string text)
		{
            SpeakAudioCue(text, null);
		}

        public void WaitForAudioCue()
        {
            // Waits only if a cue is playing now, and then until the whole queue is empty.
            if (IsPlayingAudioCue())
            {
                _queueEmptyEvent.WaitOne();
            }
        }

        public void SpeakAudioCue(string text, SoundFinishedCallback finishedCallback)
        {
            // A cue is dropped if any non-cue item is queued. A playing cue is replaced, and its
            // Halt also clears the queue. A cue is dropped if anything else is playing or paused,
            // and is enqueued otherwise. A dropped cue never calls finishedCallback.
            lock (this)
            {
                if (IsSpeechQueued())
                {
                    return;
                }
                if (IsPlayingAudioCue())
                {
                    Halt();
                }
                else if (IsPlaying() || IsPaused())
                {
                    return;
                }
                TTSSoundItem item = new TTSSoundItem(text, true, null, finishedCallback);
                Enqueue(item);
            }
        }

		public bool PlaySound(string fileName, bool isAsync)
		{
            return PlaySomeSound(fileName, null, isAsync, true, null);
		}

        public bool PlaySound(string fileName, bool isAsync, bool queue, SoundFinishedCallback finishedCallback)
        {
            return PlaySomeSound(fileName, null, isAsync, queue, finishedCallback);
        }

        public bool PlaySound(byte[] buffer, bool isAsync)
        {
            return PlaySomeSound(null, buffer, isAsync, true, null);
        }

        public bool PlaySound(byte[] buffer, bool isAsync, bool queue, SoundFinishedCallback finishedCallback)
        {
            return PlaySomeSound(null, buffer, isAsync, queue, finishedCallback);
        }

        public bool PlaySomeSound(string fileName, byte[] buffer, bool isAsync)
        {
            return PlaySomeSound(fileName, buffer, isAsync, true, null);
        }
        public bool PlaySomeSound(string fileName, byte[] buffer, bool isAsync, bool queue, SoundFinishedCallback finishedCallback)
		{
            if (fileName == null && buffer == null)
            {
                return ReturnError(finishedCallback);
            }
			lock(this)
			{
				// Only queued sounds interrupt a cue or resume playback. Immediate sounds leave
				// the queue state alone.
				if (queue && IsPlayingAudioCue())
				{
					Halt();
				}
                if (queue && IsPaused())
                {
                    Resume();
                }
                SoundItem soundItem;
                // When both are given, fileName is used and buffer is ignored.
                if (fileName != null)
                {
                    soundItem = new SoundFileSoundItem(fileName, _hWindow, finishedCallback);
                }
                else
                {
                    soundItem = new SoundBufferSoundItem(buffer, finishedCallback);
                }
                if (queue)
				{
                    Enqueue(soundItem);
				}
				else
				{
					// Immediate sounds play on the caller's thread while the lock is held, so a
					// synchronous one blocks other callers until it ends. The list exists so
					// HaltAllSounds can reach them.
					_unqueuedSounds.Add(soundItem);
                    soundItem.PlayNow(isAsync);
				}
			}

            // Only queued sounds can be waited for, because the empty event does not cover
            // immediate ones.
            if (queue && !isAsync)
            {
                _queueEmptyEvent.WaitOne();
            }
			return true;
		}

		private void unqueuedSoundHouseKeeping()
		{
			lock(this)
			{
				// Items are collected first and removed afterward, since the list cannot change
				// while it is being enumerated.
				List<SoundItem> doomedList = new List<SoundItem>();
				foreach (SoundItem item in _unqueuedSounds)
				{
					if (!item.PlayingAsync)
					{
						doomedList.Add(item);
					}
				}
				foreach (SoundItem item in doomedList)
				{
					_unqueuedSounds.Remove(item);
				}
			}
		}

        /// <summary>
        /// Stops the current item, disposes everything queued, and clears the pause flag.
        /// _currentItem stays set until the worker's Play call returns.
        /// </summary>
        public void Halt()
        {
			lock(this)
			{
				if (_currentItem != null)
				{
					_currentItem.Halt();
				}
			
				ClearQueue();
                _isPaused = false;
			}
		}

	    public void HaltAllSounds()
	    {
            lock (this)
            {
                // Housekeeping runs first, so only items still playing asynchronously get halted.
                unqueuedSoundHouseKeeping();
                foreach (SoundItem item in _unqueuedSounds)
                {
                    item.Halt();
                }
				Halt();
			}
	    }

		public void Pause()
		{
			lock(this)
			{
				if (_currentItem != null)
				{
					_currentItem.Pause();
					// Pause is recorded only when something is current; with nothing playing the
					// call has no effect.
					_isPaused = true;
				}
			}
		}

		public void Resume()
		{
			lock(this)
			{
				if (_currentItem != null && _isPaused)
				{
					_currentItem.Resume();
					_isPaused = false;
				}
			}
		}

		public bool IsPlaying()
		{
			lock(this)
			{
				// A paused item still occupies _currentItem but does not count as playing.
				if (_isPaused)
				{
					return false;
				}
				return _currentItem != null;
			}
		}

		public bool IsPlayingAudioCue()
		{
			lock(this)
			{
				// IsPlaying returning true guarantees _currentItem is non-null here. Monitor locks
				// are reentrant, so the nested lock inside IsPlaying is allowed.
				return IsPlaying() && _currentItem.IsAudioCue;
			}
		}

        public bool IsPaused()
        {
            // Read without the lock, so the value can change right after it is returned.
            return _isPaused;
        }

        public void Dispose()
		{
			lock(this)
			{
				// Halting the current item makes the worker's Play return, and Pulse wakes the
				// worker if it is waiting. Either way it then sees _doAbort and leaves its loop.
				_doAbort = true;
                HaltAllSounds();
				Monitor.Pulse(this);
			}

			// wait while the thread dies
			while(_doAbort)
			{
				// Spins until the worker clears _doAbort as its last step.
				Thread.Sleep(10);
			}
		}

		public void SoundThreadFn()
		{
			// Engines are initialized on this thread and both profiles are applied once, cue
			// profile first, which leaves the speech profile active.
			TextToSpeech.Instance.InitializeEnginesFromSoundThread();
			SetupTTS(true);
			SetupTTS(false);
            SoundItem item = null;
			Monitor.Enter(this);
            try
            {
                while (true)
                {
                    // The queue is checked again on every pass, so items added while another one
                    // played are picked up without needing a pulse. The 30-second timeout also
                    // forces a fresh check.
                    if (IsQueueClear())
                    {
                        // Releases synchronous callers waiting for the queue to drain.
                        _queueEmptyEvent.Set();
                        unqueuedSoundHouseKeeping();
                        Monitor.Wait(this, 30 * 1000);	// this releases the lock...
                    }
                    if (_doAbort)
                    {
                        break;	// lock will get released...
                    }

                    // If the wait timed out with the queue still empty, this returns null and the
                    // loop waits again.
                    item = DequeueToCurrent();
                    if (item != null)
                    {
                        _currentItem = item;
                        if (item is TTSSoundItem)
                        {
                            // Switches between the cue and speech voice, rate and volume before
                            // each spoken item.
                            SetupTTS(_currentItem.IsAudioCue);
                        }
                        Monitor.Exit(this);		// make sure we don't hold lock during sound playing...
                        item.Play();
                        Monitor.Enter(this);
                        // After abort, _currentItem is left set and the loop exits; the empty
                        // event is signalled once the loop has ended.
                        if (_doAbort)
                        {
                            break;	// lock will get released...
                        }
                        _currentItem = null;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
			// Signalled even on abort so that no synchronous caller stays blocked. Clearing
			// _doAbort afterward lets Dispose return.
			_queueEmptyEvent.Set();
			_doAbort = false;
		}

		private void SetupTTS(bool isAudioCue)
		{
			string voice;
			int volume;
			int rate;
			if (isAudioCue)
			{
				voice = _audioCueVoice;
				volume = _audioCueVolume;
				rate = _audioCueRate;
			}
			else
			{
				voice = _ttsVoice;
				volume = _ttsVolume;
				rate = _ttsRate;
			}
			if (TextToSpeech.Instance.CurrentVoice() != voice)	// this can be very time consuming, so only do if needed...
			{
				if (voice == null || !TextToSpeech.Instance.SetVoice(voice))
				{
					// the configured voice is unavailable: fall back to Kate, then Susan, then any voice of the current culture
					bool foundVoice = false;
					// Cultures are compared by IETF tag; for example, a voice tagged en-US matches
					// only when the current culture is also en-US.
					for (int i = 0; i < TextToSpeech.Instance.NumVoices(); ++i)	// slower than if we look for the individual voice combinations...
					{
						var name = TextToSpeech.Instance.NthVoice(i);
						if (name.Contains("Kate") && TextToSpeech.Instance.CultureOfVoice(name).IetfLanguageTag == CultureInfo.CurrentCulture.IetfLanguageTag)
						{
							if (TextToSpeech.Instance.SetVoice(name))
							{
								foundVoice = true;
								break;
							}
						}
					}
					if (!foundVoice)	// don't worry about synthesized Susan if we found Kate to use...
					{
						for (int i = 0; i < TextToSpeech.Instance.NumVoices(); ++i)	// slower than if we look for the individual voice combinations...
						{
							var name = TextToSpeech.Instance.NthVoice(i);
							if (name.Contains("Susan") && TextToSpeech.Instance.CultureOfVoice(name).IetfLanguageTag == CultureInfo.CurrentCulture.IetfLanguageTag)
							{
								if (TextToSpeech.Instance.SetVoice(name))
								{
									foundVoice = true;
									break;
								}
							}
						}
					}
					if (!foundVoice)
					{
						// grab the last voice that fits the current culture
						for (int i = TextToSpeech.Instance.NumVoices() - 1; i >= 0; --i)	// slower than if we look for the individual voice combinations...
						{
							// The loop walks backward, so the highest-indexed matching voice is
							// tried first. If none matches or every SetVoice fails, the previous
							// voice stays.
							var name = TextToSpeech.Instance.NthVoice(i);
							if (TextToSpeech.Instance.CultureOfVoice(name).IetfLanguageTag == CultureInfo.CurrentCulture.IetfLanguageTag)
							{
								if (TextToSpeech.Instance.SetVoice(name))
								{
									break;
								}
							}
						}
					}
				}
			}
			if (TextToSpeech.Instance.CurrentRate() != rate)	// i think the rate can change behind the scenes, also, so check that it's still correct...
			{
				TextToSpeech.Instance.SetRate(rate);
			}
			if (TextToSpeech.Instance.CurrentVolume() != volume)	// volume almost certainly won't change behind the scenes, but no harm...
			{
				TextToSpeech.Instance.SetVolume(volume);
			}
		}

        private void InitTTSSettings(string ttsVoice, int ttsVolume, int ttsRate, string audioCueVoice, int audioCueVolume, int audioCueRate)
        {
            _ttsVoice = ttsVoice;
            _ttsVolume = ttsVolume;
            _ttsRate = ttsRate;
            _audioCueVoice = audioCueVoice;
            _audioCueVolume = audioCueVolume;
            _audioCueRate = audioCueRate;
        }

        // poor man's singleton, but since we need access to the Sound manager for these, let ourselves be bound a bit tighter...
        public void SetAllTTSSettings(string ttsVoice, int ttsVolume, int ttsRate, string audioCueVoice, int audioCueVolume, int audioCueRate)
        {
            // Applies both profiles on the calling thread rather than the worker, leaving the
            // speech profile active. The worker re-applies the matching profile before each TTS
            // item.
            InitTTSSettings(ttsVoice, ttsVolume, ttsRate, audioCueVoice, audioCueVolume, audioCueRate);
            SetupTTS(true);
            SetupTTS(false);
        }
 
        #region Properties
		/// <summary>
		/// These setters only store the value. It takes effect the next time SetupTTS runs, which
		/// the worker does before each TTS item.
		/// </summary>
		public string TTSVoice 
        { 
            get
            {
                return _ttsVoice;
            }
            set
            {
                _ttsVoice = value;
            }
        }

        public int TTSRate
        { 
            get
            {
                return _ttsRate;
            }
            set
            {
                _ttsRate = value;
            }
        }
		public int TTSVolume
        { 
            get
            {
                return _ttsVolume;
            }
            set
            {
                _ttsVolume = value;
            }
        }

		public string AudioCueVoice 
        { 
            get
            {
                return _audioCueVoice;
            }
            set
            {
                _audioCueVoice = value;
            }
        }
        public int AudioCueRate
        { 
            get
            {
                return _audioCueRate;
            }
            set
            {
                _audioCueRate = value;
            }
        }
        public int AudioCueVolume
        { 
            get
            {
                return _audioCueVolume;
            }
            set
            {
                _audioCueVolume = value;
            }
        }
        #endregion

 		#region Helper functions:  queue management

        // should be wrapped by lock(this) in client code!
		private void Enqueue(SoundItem item)
		{
			lock(this)
			{
				// Inserting at the front and taking from the back makes the queue first-in
				// first-out: enqueuing A then B gives [B, A], and A plays first.
				_soundQueue.Insert(0, item);
                // Reset inside the lock so that a synchronous caller's wait also covers this item.
                _queueEmptyEvent.Reset();
                // Wakes the worker if it is waiting in SoundThreadFn.
                Monitor.Pulse(this);
            }
		}

		private SoundItem DequeueToCurrent()
		{
			lock(this)
			{
				if (_soundQueue.Count == 0)
				{
                    return null;
				}
                int ndx = _soundQueue.Count - 1;
				SoundItem item = _soundQueue[ndx];
				_soundQueue.Remove(item);
				// Marked current under the lock, so IsPlaying reports busy as soon as the item
				// leaves the queue.
				_currentItem = item;    // make sure they know we're busy!
				return item;
			}
		}

		private void ClearQueue()
		{
			lock(this)
			{
				foreach(SoundItem item in _soundQueue)
				{
					// Queued items are disposed here. The current item is only halted, by the
					// caller.
					item.Dispose();
				}
                _soundQueue.Clear();
			}
		}

		private bool IsQueueClear()
		{
			lock(this)
			{
				return _soundQueue.Count == 0;
			}
		}

        // just in case we're switching from audio cue display to something else entirely...
        private void ClearAllAudioCues()
        {
            lock (this)
            {
                int ndx = 0;
                while (ndx < _soundQueue.Count)
                {
                    if (_soundQueue[ndx].IsAudioCue)
                    {
                        // The index does not advance after a removal, so the item that slides into
                        // ndx is checked too.
                        _soundQueue.RemoveAt(ndx);
                    }
                    else
                    {
                        ++ndx;
                    }
                }
            }
        }

        private bool EnqueuePromptBuilder(MyPromptBuilder pb, bool isAsync, TTSBookmarkInfo bookmarkInfo, SoundFinishedCallback finishedCallback)
		{
			if (pb == null || pb.Length == 0)
			{
				return false;
			}

			int ndx;
			int lastNdx = 0;
			SoundItem soundItemForCallback = null;
			// Splits the prompt at each sound-file entry. Example: a length-5 prompt with a sound
			// file at index 2 enqueues speech for items 0 through 1, the file at 2, then speech
			// for 3 through 4, in that order.
			while ((ndx = pb.FindItemOfType(lastNdx, MyPromptItemType.SoundFile)) >= 0)
			{
				if (ndx > lastNdx)
				{
					TTSSoundItem item1 = new TTSSoundItem(new MyPromptBuilder(pb, lastNdx, ndx - 1), false, bookmarkInfo, null);
					soundItemForCallback = item1;
					Enqueue(item1);
				}

				// Sound-file entries carry their path in TextValue.
				var item = new SoundFileSoundItem(pb[ndx].TextValue, _hWindow, null);
				Enqueue(item);
                soundItemForCallback = item;
				lastNdx = ndx + 1;
			}
			if (lastNdx < pb.Length)
			{
				MyPromptBuilder pb1;
				if (lastNdx == 0)
				{
					// With no sound files the original builder is reused whole.
					pb1 = pb;
				}
				else
				{
					pb1 = new MyPromptBuilder(pb, lastNdx, pb.Length - 1);
				}
				TTSSoundItem item = new TTSSoundItem(pb1, false, bookmarkInfo, null);
				Enqueue(item);
                soundItemForCallback = item;
            }
            if (soundItemForCallback != null)
            {
                // Only the last enqueued item gets the callback, so it fires once, after the whole
                // prompt has played.
                soundItemForCallback.SetCallback(finishedCallback);
            }
            return true;
		}

        // either TTS item or AudioCue
        private bool IsSpeechQueued()
        {
            lock (this)
            {
				foreach (SoundItem item in _soundQueue)
				{
					// Any queued non-cue item counts, including sound-file items.
					if (!item.IsAudioCue)
					{
						return true;
					}
				}
				return false;
            }
        }

		#endregion

		#region Private data members

        private IntPtr _hWindow;
		private List<SoundItem> _soundQueue;
		/// <summary>
		/// Immediately played sounds are kept here until housekeeping sees they are no longer
		/// playing asynchronously.
		/// </summary>
		private List<SoundItem> _unqueuedSounds;
		/// <summary>
		/// Null when idle. DequeueToCurrent sets it, and the worker clears it after Play returns,
		/// except on abort.
		/// </summary>
		private SoundItem _currentItem = null;
		/// <summary>
		/// Manual-reset: it stays signalled while the queue is empty and is reset by each Enqueue,
		/// and all synchronous waiters are released together.
		/// </summary>
		private EventWaitHandle _queueEmptyEvent;
		private Thread _worker = null;
		private bool _doAbort = false;
        private bool _isPaused;	// pause only affects adding new things to the queue and haults/resumes what is currently playing; doesn't affect|skip queued items...

        private string _ttsVoice;
		private int _ttsVolume;
		private int _ttsRate;

		private string _audioCueVoice;
		private int _audioCueVolume;
		private int _audioCueRate;

		#endregion

	}

}
