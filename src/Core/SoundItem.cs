/*
 * Defines the playable unit that the sound queue works with, plus its text-to-speech variant. Play
 * runs the item to completion and then invokes the finished callback on the same thread. PlayNow
 * is the immediate path: a synchronous play fires the callback at once, while an asynchronous one
 * leaves it to the subclass to call DonePlayNow later. TTSSoundItem speaks either a plain string
 * or a prompt builder through the shared TextToSpeech instance. For prompt builders it detaches
 * the external volume handlers for the duration of the prompt.
 */
namespace PelteMex.Core
{
    public abstract class SoundItem
	{
        public bool IsAudioCue { get; set; }
        /// <summary>
        /// Subclasses set _playingAsyc. The sound manager stops tracking an unqueued item once this
        /// reads false.
        /// </summary>
        public bool PlayingAsync { get { return _playingAsyc; } }

        public SoundItem() : this(false, null, null)
		{
		}

        public SoundItem(bool isAudioCue, TTSBookmarkInfo bookmarkInfo, SoundFinishedCallback finishedCallback)
		{
            IsAudioCue = isAudioCue;
            _bookmarkInfo = bookmarkInfo;
			_finishedCallback = finishedCallback;
		}

        public void SetCallback(SoundFinishedCallback finishedCallback)
        {
            _finishedCallback = finishedCallback;
        }

		public void Play()
		{
			DoPlay();
			// Runs after DoPlay returns, on the thread that called Play.
			if (_finishedCallback != null)
			{
				_finishedCallback();
            }
		}
		public void PlayNow(bool isAsync)
		{
			DoPlayNow(isAsync);
			// For an asynchronous play the subclass owns completion and must call DonePlayNow
			// itself.
			if (!isAsync)
			{
				DonePlayNow();
            }
		}

		protected void DonePlayNow()
		{
			if (_finishedCallback != null)
			{
				_finishedCallback();
			}
		}

		#region Abstract methods

		protected abstract void DoPlay();

        protected abstract void DoPlayNow(bool isAsync);

        public abstract void Halt();

		public abstract void Pause();

		public abstract void Resume();

        public abstract void Dispose();

		#endregion

        #region Protected data members
        protected bool _playingAsyc = false;

        protected TTSBookmarkInfo _bookmarkInfo;

		protected SoundFinishedCallback _finishedCallback;
		#endregion
	}

	public class TTSSoundItem : SoundItem
	{
        /// <summary>
        /// Each public constructor supplies exactly one of text or prompt builder. DoPlay checks
        /// text first.
        /// </summary>
        public TTSSoundItem(string text, bool isAudCue) : this(null, text, isAudCue, null, null)
		{
		}
        public TTSSoundItem(string text, bool isAudCue, TTSBookmarkInfo bookmarkInfo, SoundFinishedCallback finishedCallback) : this(null, text, isAudCue, bookmarkInfo, finishedCallback)
		{
		}
        public TTSSoundItem(MyPromptBuilder pb, bool isAudCue) : this(pb, null, isAudCue, null, null)
		{
		}
        public TTSSoundItem(MyPromptBuilder pb, bool isAudCue, TTSBookmarkInfo bookmarkInfo, SoundFinishedCallback finishedCallback) : this(pb, null, isAudCue, bookmarkInfo, finishedCallback)
        {
        }
        private TTSSoundItem(MyPromptBuilder pb, string text, bool isAudCue, TTSBookmarkInfo bookmarkInfo, SoundFinishedCallback finishedCallback) : base(isAudCue, bookmarkInfo, finishedCallback)
		{
			_text = text;
			_promptBuilder = pb;
		}

        protected override void DoPlayNow(bool isAsync)
        {
            // Immediate play produces no speech for this type. TTS items are spoken through Play
            // on the queue's thread.
            return;
        }

        protected override void DoPlay()
        {
            // Exceptions from speaking are caught here, so Play still goes on to invoke the
            // finished callback.
            try
            {
                if (_text != null)
                {
                    TextToSpeech.Instance.Speak(_text, false, _bookmarkInfo);
                }
                else if (_promptBuilder != null)
                {
                    // Paired with RestoreVolumeHandling in the finally below.
                    BypassVolumeHandling();
                    try
                    {
                        TextToSpeech.Instance.Speak(_promptBuilder, false, _bookmarkInfo);
                    }
                    finally
                    {
                        RestoreVolumeHandling();
                    }
                }
            }
            catch
            {
            }
		}

        /// <summary>
        /// These hold the captured handlers and the saved external level between bypass and
        /// restore. Restore clears the handlers afterward.
        /// </summary>
        AlternateVolumeHandler _setHandler;
        GetVolumeHandler _getHandler;
        int _saveVolume;

        void BypassVolumeHandling()
        {
            // Captures the external handlers and detaches them, so the engine's volume is no
            // longer routed through them during the prompt.
            TextToSpeech.Instance.GetVolumeHandlers(out _setHandler, out _getHandler);
            TextToSpeech.Instance.SetVolumeHandlers(null, null);

            if (_getHandler != null && _setHandler != null)
            {
                _saveVolume = _getHandler();
                // Example: an external level of 40 is saved and raised to 100; restore sets it
                // back to 40.
                _setHandler(100);

                // Re-applies the engine's own volume now that no handler is attached.
                TextToSpeech.Instance.SetVolume(TextToSpeech.Instance.GetVolume());
            }
        }

        /// <summary>
        /// Restores the saved external level and handlers; skipped when none were captured. It
        /// also runs when Speak throws.
        /// </summary>
        void RestoreVolumeHandling()
        {
            if (_setHandler != null)
            {
                _setHandler(_saveVolume);

                TextToSpeech.Instance.SetVolume(100);
                TextToSpeech.Instance.SetVolumeHandlers(_setHandler, _getHandler);
                _getHandler = null;
                _setHandler = null;
            }
        }

        public override void Halt()
        {
            TextToSpeech.Instance.Halt();
        }

        public override void Pause()
        {
            TextToSpeech.Instance.Pause();
        }

        public override void Resume()
        {
            TextToSpeech.Instance.Resume();
        }

        public override void Dispose()
        {
        }

        private string _text;
        private MyPromptBuilder _promptBuilder;
    }
}
