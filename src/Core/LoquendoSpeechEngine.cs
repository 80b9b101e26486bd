using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;
using Microsoft.Win32;

namespace PelteMex.Core
{
    class LoquendoSpeechEngine : SpeechEngine
    {
        //********************  This section holds all the low level interface referenced
        //					  in the code below.  If a switch to a new DTTS is made, the
        //                    rest of the file should be unchanged.

        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsNewReader(out IntPtr phReader, IntPtr hSession);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsNewLanguage(out IntPtr phLanguage, IntPtr hSession, String language);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsNewLexicon(out IntPtr phLexicon, IntPtr hSession, String filePath);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsSetLexicon(IntPtr phReader, IntPtr hLexicon, uint index);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsSetLanguage(IntPtr phReader, IntPtr hLanguage);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsLoadPersona(IntPtr hReader, String voice, String lang, String style);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsSetAudio(IntPtr hReader, String destName, String devName, uint SampleRate, int encoding, int sampleType, IntPtr pUser);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsDeleteSession(IntPtr hSession);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsRead(IntPtr hReader, String input, byte bAsync, byte bFromFile, IntPtr promptId);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsWaitForEndOfSpeech(IntPtr hReader, uint msecs, out byte isStopped);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsSetParam(IntPtr hReader, String name, String value);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsPause(IntPtr hSession);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsResume(IntPtr hSession);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsStop(IntPtr hSession);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsSetCallback(IntPtr hReader, LoqEventCallback callBkFn, IntPtr pUser, int cbType);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsGetSpeed(IntPtr hReader, out int speed);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsSetSpeed(IntPtr hReader, int speed);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsGetVolume(IntPtr hReader, out int vol);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsSetVolume(IntPtr hReader, int vol);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsGetPitch(IntPtr hReader, out int vol);
        [DllImport("LoqTTS7.dll", CharSet = CharSet.Ansi)]
        public static extern int ttsSetPitch(IntPtr hReader, int vol);

        private const int _loqFnCallbackType = 0;   // From Loquendo documentation

        #region Instance Variables & Constructor

        private static IntPtr _hReader = IntPtr.Zero;
        private static bool _isInitialized = false;
        private LoqEventCallback _loqCallback = null;
        private static bool _paused; // initialized in ctor
        private static TTSBookmarkInfo _bookmarkInfo = null;
        private static bool _gotSpeakingEnded; // initialized in ctor
        private static bool _speaking; // initialized in ctor
        private string _currentVoice; // curr Loq voice, null at startup
        private int _currentVolume;  // loq$'s idea of curr vol
        private int _currentRate;   // loq$'s idea of curr rate
        private static bool _inAudioCue; // initialized in ctor
        private bool _pendingHalt;  // halt has been pending & speech engine currently speaking
        private static int _prevMarkNumber;
        private static char[] _loquendoEndOfSentenceChars = new char[] { '.', '?', '!', ':', ';' };

        /// <summary>
        /// These marker values mean "nothing pending". -20 cannot come from ConvertSpeedValue,
        /// whose output is 0..100, and -1 cannot come from SetVolume, whose output is clamped to
        /// 0..100.
        /// </summary>
        private const string BadVoiceValue = null;
        private const int BadVolumeValue = -1;
        private const int BadRateValue = -20;

        // When "pending values" equal the corresponding "bad" value, the 
        // setting must be handled.
        // In most cases that setting is out-of-date, but there are a few examples
        // really set the setting.  (Those settings - such as Halt, SetRate, SetVolume -
        // can happen over and over, and so they must "save up" the latest incoming setting for 
        // when it's appropriate to handle that setting.)
        private string _pendingVoice;
        private int _pendingVolume;
        private int _pendingRate;

        // The loqCallback is driven in another thread, and tt calls back 
        // saying, "OK, we're at the mark.  Fire the BookmarkCallback from that thread".
        // BookmarkCallback needs to fire from main thread.  So we keep a 
        // SynchronizationContext that we can use to bounce the callback back to the mainthread.
        private static SynchronizationContext _syncContext;

        public LoquendoSpeechEngine()
        {
            // Captured on the constructing thread, so the engine must be created on the thread
            // that should receive bookmark callbacks.
            _syncContext = SynchronizationContext.Current;
            _paused = false;
            _speaking = false;
            _currentVoice = null;
            _pendingVoice = null;
            _currentRate = 0;
            _pendingRate = BadRateValue;
            _currentVolume = 100;
            _pendingVolume = BadVolumeValue;
            _inAudioCue = false;

            // _isInitialized is never set in the code shown, so every construction can run this
            // block and append the directory to PATH again.
            if (!_isInitialized)
            {

                // Build up PATH
                string strPath = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);
                // The key is read from the 64- or 32-bit registry view that matches the process
                // bitness.
                RegistryKey Loq7EngineRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Loquendo\\LTTS7\\Engine");
                if (Loq7EngineRegKey != null)
                {
                    string strDataPath = Loq7EngineRegKey.GetValue("DataPath") as string;
                    if (strDataPath != null)
                    {

                        FileInfo fiLQTTS7 = new FileInfo(Path.Combine(strDataPath, "bin\\LoqTTS7.dll"));
                        if (fiLQTTS7.Exists)
                        {
                            // The engine DLL's folder is appended to this process's PATH so that
                            // the DllImport of LoqTTS7.dll can find it at first call. If the
                            // registry key, the DataPath value or the file is missing, PATH is
                            // left as it was.
                            strPath = strPath + ";" + fiLQTTS7.DirectoryName;
                            Environment.SetEnvironmentVariable("PATH", strPath, EnvironmentVariableTarget.Process);
                        }
                    }
                }

            }
        }
        #endregion Instance Variables & Constructor

        #region Methods implemented from SpeechEngine class

        public override bool Initialize(string voiceName)
        {
            _currentVoice = voiceName;

            return true;
        }

        public override bool InitializeFromSoundThread()
        {
            _hReader = IntPtr.Zero;

            try
            {
                // The delegate is kept in a field so the garbage collector cannot reclaim it while
                // native code still holds the callback pointer.
                _loqCallback = new LoqEventCallback(LoquendoEventHandler);

                //	Create a single reader
                //		* Create an English language element  (NOTE: Loquendo also allows for 
                //										   alternate dialects (or "language locales").
                //                                         We don't have the luxury.)
                //		* Associate English language and initial voice with the reader
                //		* Set audio up to go to the Default Audio Device		
                //		* Set attributes for English language pre/post processing
                //      * Add callback reference
                //		* Set reasonable default volume
                IntPtr hEnUS;
                // The calls short-circuit in order: the reader must exist before language,
                // persona, audio, params and callback can be attached. The first non-zero result
                // stops the chain and Close is called.
                if ( 0 != ttsNewReader(out _hReader, IntPtr.Zero) ||
                    0 != ttsNewLanguage(out hEnUS, IntPtr.Zero, "englishUS") ||
                    0 != ttsSetLanguage(_hReader, hEnUS) ||
                    0 != ttsLoadPersona(_hReader, _currentVoice, null, null) ||
                    0 != ttsSetAudio(_hReader, "LTTS7AudioBoard", null, 32000, 0, 2, IntPtr.Zero) ||
                    0 != ttsSetParam(_hReader, "TextFormat", "Autodetect") ||
                    0 != ttsSetVolume(_hReader, 100) ||
                    0 != ttsSetCallback(_hReader, _loqCallback, IntPtr.Zero, _loqFnCallbackType))
                {
                    Close();
                    return false;
                }

                // SpeakAudioCue uses bookmarks, and so does the rest of the system.
                // This uses a Loq undocumented semi-backdoor.  It makes it so that the exact moment we get
                // your bookmark (as it passes the speaker) like other DTTSs.
                // (Otherwise Loq will not give your book mark until all cues are done.)

                // "Peltemex" is "aaaaaaaaQDrYKXTIpBTlhXFd" in Loquendo hex
                // "***" is 2A2A2A in hex
                // "IGNORE"  is 49474E4F5245 in hex
                // So, AAAAAAAAQDrYKXTIpBTlhXFd2A2A2A49474E4F5245 is "show loq the bookmark in the text immediately
                // don't wait for the audio to pass the speaker, and then ignore this bookmark"
                const int wait = 0;
                const int fromFile = 0;
                // This priming read runs before the lexicon loads. Its return code is ignored, so
                // a failure here does not fail initialization.
                ttsRead(_hReader, "Peltemex aaaaaaaaQDrYKXTIpBTlhXFd***IGNORE***", wait, fromFile, IntPtr.Zero);
                LoadLexFile();
                return true;

            }
            catch (System.DllNotFoundException)
            {
                return false;
            }
        }
        public override bool InitializeLanguage(string languagePath, string ISOName)
        {
            _languagePath = languagePath;
            return true;
        }
        string _languagePath;
        static string _exceptionFile = "Exceptions.lex";
        private void LoadLexFile()
        {
            // The lexicon loads only if InitializeLanguage was called before
            // InitializeFromSoundThread.
            if (String.IsNullOrEmpty(_languagePath))
                return;
            string filePath = Path.Combine(_languagePath, _exceptionFile);
            if (!File.Exists(filePath))
                return; // no lex file

            IntPtr hLexicon = IntPtr.Zero;
            // A lexicon failure is ignored; speech runs without the exception list.
            if (ttsNewLexicon(out hLexicon, IntPtr.Zero, filePath) == 0)
                ttsSetLexicon(_hReader, hLexicon, 0 /*index*/);

        }   // end of LoadLexFile()


        public override void Speak(string text, bool speakAsync, TTSBookmarkInfo bookmarkInfo)
        {
            // Empty text returns before BeforeSpeaking, so pending settings stay queued and no
            // bookmarks fire.
            if (String.IsNullOrEmpty(text))
            {
                return;
            }

            BeforeSpeaking(this, speakAsync, bookmarkInfo);

            BookmarkCallback(TTSBookmarkCallbackType.Start, null);

            // Always read asynchronously from a string; synchronous behaviour comes from the wait
            // loop in AfterSpeaking.
            ttsRead(_hReader, text, 1, 0, IntPtr.Zero);

            AfterSpeaking(speakAsync);
        }

        public override void Speak(MyPromptBuilder toSpeak, bool speakAsync, TTSBookmarkInfo bookmarkInfo)
        {

            BeforeSpeaking(this, speakAsync, bookmarkInfo);

            // Convert our internal structure into a string Loq can handle.
            // Loq Speech Markup:   http://download.loquendo.com/SDK/Manual/7.6/Product/loq_speech_markup_language.pdf
            string str = ToLoquendoString(toSpeak);
            // A prompt that produces no text still ran BeforeSpeaking, so the speaking flag must
            // be reset here; no Start or End bookmark is raised.
            if (String.IsNullOrEmpty(str))
            {
                CancelSpeaking(speakAsync);
                return;
            }

            BookmarkCallback(TTSBookmarkCallbackType.Start, null);
            ttsRead(_hReader, str, 1, 0, IntPtr.Zero);

            AfterSpeaking(speakAsync);
        }

        public override void SpeakAudioCue(string acue)
        {
            // dpi style audio cue
            string toSpeak = "\\book=EnterAudioCue " +
                             acue +
                             " \\book=ExitAudioCue ";

            // Always synchronous with no bookmark info, so the caller blocks until the cue ends
            // and earlier bookmark info is replaced by null.
            Speak(toSpeak, false, null);
        }

        public override bool IsSpeakingAudioCue()
        {
            // True only while the audio cue's enter bookmark has been seen and speech is still
            // flagged as running.
            return (_inAudioCue && IsSpeaking());
        }

        public override void Pause()
        {
            // see doc for ttsPause & ttsResume
            // in practice, never ever really pause not sure what is Right Thing
        }

        public override void Resume()
        {
            // see doc for ttsPause & ttsResume
            // in practice, never ever really pause not sure what is Right Thing
        }

        public override void Halt()
        {
            _paused = false;
            // Stop any running read now, so async speech is halted too. The flag also lets the
            // AfterSpeaking loop stop synchronous speech.
            ttsStop(_hReader);
            _pendingHalt = true;
            // AfterSpeaking will see pending halt is true, and do "ttsStop", and set pendingHalt false
        }

        public override bool IsSpeaking()
        {
            return _speaking;
        }

        public override bool IsPaused()
        {
            return _paused;
        }

        public override void SetRate(int rate)
        {
            // The rate is stored already converted; it is applied on the next Speak, not
            // immediately.
            _pendingRate = ConvertSpeedValue(rate);
        }

        /// <summary>
        /// Convert -10 to 10 to 0 to 100 for PelteMex's TTS engines.
        /// </summary>
        int ConvertSpeedValue(int rate)
        {
            if (rate < -10)
                rate = -10;
            else if (rate > 10)
                rate = 10;

            // Maps the clamped range -10..10 onto 0..100 in steps of 5. For example, -10 becomes
            // 0, 0 becomes 50, and 4 becomes 70.
            rate = rate + 10;
            rate = rate * 5;

            return rate;
        }

        int ConvertPitchValue(int pitch)
        {
            if (pitch < -10)
                pitch = -10;
            else if (pitch > 10)
                pitch = 10;

            // Same mapping as the speed conversion: -10..10 becomes 0..100, so 0 becomes 50.
            pitch = pitch + 10;
            pitch = pitch * 5;

            return pitch;
        }

        public override void SetVolume(int volume)
        {
            if (volume < 0)
                volume = 0;
            else if (volume > 100)
                volume = 100;

            // Held until the next Speak. SetVolumeNow bypasses this and leaves _currentVolume
            // unchanged.
            _pendingVolume = volume;
        }

        internal override void SetVolumeNow(int volume)
        {
            ttsSetVolume(_hReader, volume);
        }

        public override bool SetVoice(SAPIVoiceInfo info)
        {
            _pendingVoice = info.Name;
            return true;
        }
        #endregion Methods implemented from SpeechEngine class

        #region implementation

        /// <summary>
        /// This is called back from the Loquendo library via a function pointer we registered earlier, LoquendoEventHandler.
        /// This function is setup to call when we've reached a bookmark in voicing. 
        /// (It might also be called for other events, typically errors).
        /// </summary>
        public static void LoquendoEventHandler(UInt32 promptId, int nReason, IntPtr lData, IntPtr pUser)
        {
            switch (nReason)
            {
                case 1: // end of speech
                    _gotSpeakingEnded = true;
                    break;

                case 7: // bookmark reached
                    {
                        string userStr = Marshal.PtrToStringAnsi(lData);
                        // The audio-cue bookmarks set by SpeakAudioCue are handled here and never
                        // passed on to BookmarkCallback.
                        if (userStr == "EnterAudioCue")
                        {
                            _inAudioCue = true;
                            break;
                        }

                        if (userStr == "ExitAudioCue")
                        {
                            _inAudioCue = false;
                            _paused = false;
                            // Reaching the exit marker stops the reader, so nothing queued after
                            // the cue text keeps playing.
                            ttsStop(_hReader);
                            break;
                        }

                        // Bookmarks without '#' skip the repeat check and are always reported.
                        int markStart = userStr.IndexOf("#");
                        if (-1 < markStart)
                        {
                            // Only a bookmark whose number equals the one just before it is
                            // dropped. Example: marks #2, #2, #3 give callbacks for #2 and #3
                            // only.
                            int prevMarkIndex = _prevMarkNumber;
                            string indexStr = userStr.Substring(markStart + 1);
                            // Everything after the first '#' must parse as an Int32, or
                            // Int32.Parse throws from inside the native callback.
                            int index = Int32.Parse(indexStr);
                            _prevMarkNumber = index;
                            if (index == prevMarkIndex)
                            {
                                // probably from SpeakAudioCue.  We want to ignore repeats, because we've alrey
                                // signaled to start reading this bookmark.
                                break;
                            }
                        }


                        // Bookmark loq ttsRead
                        BookmarkCallback(TTSBookmarkCallbackType.Mark, userStr);
                        // Loq writer wants to give us bookmark 2 = "hello world", but quickly then wants to 
                        // give us a rest after "hello world".  This gives us a bookmark of "\pause=300" but 
                        // that mark will have "world".  We're sending the 2 before its time, and then the thread 
                        // "".  Causes highlight to not move or to jump forward and then back, and the bookmark will 
                        // have both the 2 and the 3.  Sleeping here prevents this from happening.
                        Thread.Sleep(10);
                    }
                    break;
            }
        }  // End LoquendoEventHandler

        static void BookmarkCallback(TTSBookmarkCallbackType type, string bookmark)
        {
            // This goes up, and if a bookmark callback is setup, it bubbles back down to the bits that want to know about bookmarks.
            if (_bookmarkInfo != null && _bookmarkInfo.Callback != null)
            {
                // store away in temp, to test even in case event is removed
                TTSBookmarkInfo info = _bookmarkInfo;
                // Send blocks this engine thread until the main thread has run the callback, so
                // bookmark order is kept. _syncContext is whatever was current when the engine was
                // built; if that was null, this line throws.
                _syncContext.Send(delegate { info.Callback(type, bookmark, info); }, null);
            }
        } // end bookmarkCallback

        static void BeforeSpeaking(LoquendoSpeechEngine engine, bool speakAsync, TTSBookmarkInfo bookmarkInfo)
        {
            // Synchronous speech drops any halt requested before it began. Async speech keeps it,
            // so AfterSpeaking still clears it.
            if (!speakAsync)				// don't take pend halt from before
                engine._pendingHalt = false;

            // Pending rate, volume and voice are applied before the read, so each utterance starts
            // with the latest requested settings.
            engine.HandlePendingSettings();

            // Both flags are static and shared by every instance; _gotSpeakingEnded must be
            // cleared before ttsRead or the wait loop would exit at once.
            _speaking = true;
            _gotSpeakingEnded = false;

            // Reset to -1 so the first numbered bookmark of the new utterance is never taken for a
            // repeat; bookmark numbers parsed from the text are assumed to be non-negative.
            _prevMarkNumber = -1; // See comment in LoquendoEventHandler
            _bookmarkInfo = bookmarkInfo;
        }

        void CancelSpeaking(bool speakAsync)
        {
            _speaking = false;
        }

        void AfterSpeaking(bool speakAsync)
        {
            // You might think we could call ttsWaitForEndOfSpeech.  But all it does is say:
            // "hey, tell me when things are done", and later Windows/COM/botched_UI signals
            // the background thread (that plays the audio) = "hey, my buffer just processed:
            // are you done?" - "gimme more data".
            // That confused library says "oh, yes you said you were done, but my poor DSound
            // buffer just didn't play through so now I'm gonna say I'm still playing, and 
            // the slow uncertainy guys/girls are gonna go make it so ttsWaitForEndOfSpeech is 
            // then signalled later, and thus say we're not done until my DSoundBuffer plays.
            // It's either that or worthless documentation.
            // So %^*# you Loq, we're stamping the end reason event ourselves, and you can
            // go @#&^#@% %^%%% yourself.

            if (!speakAsync)
            {
                // Synchronous speech spins here until the event handler sets _gotSpeakingEnded on
                // the end-of-speech event. A zero timeout means each ttsWaitForEndOfSpeech call
                // only polls, so the loop is also where a Halt that arrives mid-speech gets turned
                // into a ttsStop.
                while (!_gotSpeakingEnded)
                {
                    // Halt stops the read and raises the flag, and the stop is issued again from
                    // this thread. Clearing the flag right away makes later passes of the loop keep
                    // polling instead of calling ttsStop again.
                    if (_pendingHalt)
                    {
                        ttsStop(_hReader);
                        _pendingHalt = false;
                    }

                    byte isStopped;
                    ttsWaitForEndOfSpeech(_hReader, 0, out isStopped);
                }
            }
            // The End bookmark is raised on both paths. For async speech it fires as soon as
            // ttsRead has been issued, not when the audio finishes.
            BookmarkCallback(TTSBookmarkCallbackType.End, null);

            // Clearing the flag here keeps a Halt that arrived during this utterance from stopping
            // the next one.
            _pendingHalt = false;
            _speaking = false;
        }

        /// <summary>
        /// Since TTS can take a while to respond to TTS change requests, 
        /// we "bubble up" those calls until we make a new speak call.
        /// Then we always make the speak call with the freshest TTS settings.
        /// BeforeSpeaking == the last chance to "handle" any pending TTS settings.
        /// </summary>
        void HandlePendingSettings()
        {
            // Each setting is applied at most once per speak. The pending value is reset to its
            // marker whether or not it differed from the current value.
            if (_pendingRate != BadRateValue)
            {
                if (_pendingRate != _currentRate)
                {
                    ttsSetSpeed(_hReader, _pendingRate);
                    _currentRate = _pendingRate;
                }
                _pendingRate = BadRateValue;
            }

            if (_pendingVolume != BadVolumeValue)
            {
                if (_pendingVolume != _currentVolume)
                {
                    // Setting the mixer sets both the process and the system.
                    // Adjusting just the process/system leaves the system mixer out-of-sync and can cause TTSs
                    // to disappear off the mixer UI.
                    TextToSpeech.Instance.SetVolumeFromEngine(_pendingVolume);
                    _currentVolume = _pendingVolume;
                }
                _pendingVolume = BadVolumeValue;
            }
            if (_pendingVoice != BadVoiceValue)
            {
                if (_pendingVoice != _currentVoice)
                {
                    // _currentVoice changes only when the persona loads. On failure the pending
                    // voice is still discarded, so it is not retried.
                    int ret = ttsLoadPersona(_hReader, _pendingVoice, null, null);
                    if (0 == ret)
                    {
                        _currentVoice = _pendingVoice;
                    }
                }

                // Null is BadVoiceValue, so this marks no voice as pending.
                _pendingVoice = null;
            }
        }

        // Converts our TTSLogicalCues into strings Loquendo can read.
        // If you want to change how a particular string in a cue, or just the TTS in general, 
        // messing with this file, but especially this function, is the answer.
        // (The downloadable Loq guide has a "List of All English USA Contexts".  This is different then what a SAPI5 TTSs use.
        // for \number=, uses the Loq list.)
        // Loq Speech Markup:   http://download.loquendo.com/SDK/Manual/7.6/Product/loq_speech_markup_language.pdf 
        private string ToLoquendoString(MyPromptBuilder prompt)
        {
            string ret = "";
            bool doEmphasis = false;
            bool doSpell = false;

            // Emphasis and spell are modes carried across items. They only change how later Text
            // items are split, and they reset for each prompt.
            for (int i = 0; i < prompt.Length; i++)
            {
                MyPromptItem item = prompt[i];
                switch (item.ItemType)
                {
                    case MyPromptItemType.Text:
                        if (item.TextValue == null)
                            break;
                        ret += ToLoqTextChunk(item.TextValue, doEmphasis, doSpell);
                        break;
                    case MyPromptItemType.Phonemes:
                        if (item.TextValue == null)
                            break;
                        string encoded = EncodePhonemes(item.TextValue);
                        if (encoded == null || encoded.Length <= 0)
                            break;
                        ret += encoded;
                        break;
                    case MyPromptItemType.Bookmark:
                        if (item.TextValue == null)
                            break;
                        // Each markup tag ends with a space so that it is separated from the
                        // following text.
                        ret += "\\book=" + item.TextValue + " ";
                        break;
                    case MyPromptItemType.Silence:
                        ret += "\\pause=" + item.IntValue + " ";
                        break;
                    case MyPromptItemType.Voice:
                        ret += "\\voice=" + item.TextValue + " ";
                        break;
                    case MyPromptItemType.EndVoice:
                        // The End items restore the engine-level voice and volume recorded here.
                        // Speed and pitch ends emit the bare tag with no value.
                        ret += "\\voice=" + _currentVoice + " ";
                        break;
                    case MyPromptItemType.Volume:
                        ret += "\\volume=" + item.IntValue + " ";
                        break;
                    case MyPromptItemType.EndVolume:
                        ret += "\\volume=" + _currentVolume + " ";
                        break;
                    case MyPromptItemType.Speed:
                        ret += "\\speed=" + ConvertSpeedValue(item.IntValue) + " ";
                        break;
                    case MyPromptItemType.EndSpeed:
                        ret += "\\speed ";
                        break;
                    case MyPromptItemType.Pitch:
                        ret += "\\pitch=" + ConvertPitchValue(item.IntValue) + " ";
                        break;
                    case MyPromptItemType.EndPitch:
                        ret += "\\pitch ";
                        break;
                    case MyPromptItemType.Emphasis:
                        doEmphasis = true;
                        break;
                    case MyPromptItemType.EndEmphasis:
                        doEmphasis = false;
                        break;
                    case MyPromptItemType.Spell:
                        doSpell = true;
                        break;
                    case MyPromptItemType.EndSpell:
                        doSpell = false;
                        break;
                    case MyPromptItemType.Context:
                        // Unknown context names add nothing to the string.
                        ret += MapContext(item.TextValue);
                        break;
                    case MyPromptItemType.SoundFile:
                        ret += "\\audio(play=" + item.TextValue + ") ";
                        break;
                    case MyPromptItemType.SpeechEffect:
                        ret += "\\item=" + item.TextValue + " ";
                        break;
                    default:
                        // ignore all others
                        break;
                }
            }
            return ret;

        }  // end ToLoquendoString()

        private string MapContext(string cntxt)
        {
            //Here is a list of these formats...It is the list described in section 14.1 on page 329 
            //of the document. I was pulling them off of code we wrote. 
            //so "Date" will read 2012 10 30 as October 30, 2012

            //date_mdy	,  Month mm/dd/yyyy , October 30, 2012
            //date_dmy	,  Day dd/mm/yyyy , October 30, 2012
            //date_ymd	,  Year yyyy-mm-dd , October 30, 2012
            //date_ym	,  Year yyyy-mm , October 2012
            //date_my	,  Month mm-yyyy , October 2012
            //date_dm	,  Day dd/mm, October 30
            //date_md	,  Month mm/dd , October 30
            //date_year	,  Year  yyyy , 2012

            //time - 6:00 pm and 18:00 hundred hours
            //number_cardinal - one thousand, etc
            //number_digit - 1, 5, 437, etc
            //Phone_Number - telephone numbers

            switch (cntxt)
            {
                case "date_mdy":
                case "date_dmy":
                case "date_ymd":
                case "date_ym":
                case "date_my":
                case "date_dm":
                case "date_md":
                case "date_year":
                    return "\\number=date ";
                case "time":
                    return "\\number=time ";
                case "number_cardinal":
                    return "\\number=cardinal ";
                case "number_digit":
                    return "\\number=code ";
                case "Phone_Number":
                    return "\\number=telephone ";
                default:
                    return "";
            }
        }

        private string ToLoqTextChunk(string text, bool doEmphasis, bool doSpell)
        {
            if (!doEmphasis && !doSpell)
            {
                // Newlines are removed, not replaced, so words on either side of a line break run
                // together unless spaces are already there.
                return text.Replace("\n", "");
            }

            bool doneWord = false;
            string ret = "";
            // NOTE: \stress and \spell are "stateless".  They only apply to the next word.
            // So we need to notice word-space-word transitions and word-punct-word transitions
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (IsWordChar(ch))
                {
                    if (!doneWord)
                    {
                        if (doEmphasis) ret += "\\stress=yes ";
                        if (doSpell) ret += "\\spell=yes ";
                    }
                    doneWord = true;
                }
                else
                {
                    doneWord = false;
                }
                ret += ch;
            }
            return ret.Replace("\n", "");	// loq doesn't like new lines, just kills Loq's reading
        }  // end ToLoqTextChunk()

        // Keep in sync with similar function in MSSpeech.cs.
        private bool IsWordChar(char ch)
        {
            // Anything not whitespace or punctuation counts as part of a word, including digits
            // and symbols.
            if (char.IsWhiteSpace(ch) || char.IsPunctuation(ch))    // can this really be how we tell if a word terminates?
            {
                return false;
            }
            return true;
        }

        // Loq's way to do this is to change into their SAMPA, taking "smart" similarities between 
        // SAPI and SAMPA, but in some cases that can't be done, so not 1-1. The SAPI equivs
        // are commented in a lot of cases. one complication is that Loq documentation makes it
        // seem like they want phonemes to separated by whitespace of something, even though
        // all the examples in their guide show no separation of any kind: eg \SAMPA=T@ 

        /// <summary>
        /// Tricky tricky tricky.
        /// </summary>
        private string EncodePhonemes(String phonemes)
        {
            // The result always has the wrapper, even when no phoneme is recognised, so the empty
            // check in ToLoquendoString never skips it.
            string ret = "\\SAMPA=;(";
            // unbelievable, it works, not sure if will always work, trying to turn phonemes like "t@l" into "T@l".
            for (String eaten = EatPhoneme(ref phonemes);
                 eaten != null;
                 eaten = EatPhoneme(ref phonemes))
            {
                ret += eaten;
            }
            ret += ") ";
            return ret;
        }
        private String EatPhoneme(ref String phonemes)
        {
            if (phonemes == null || phonemes.Length == 0)
            {
                return null;
            }

            // The first entry in TextToSpeech.Phonemes that is a prefix wins, so longer symbols
            // such as "ch" must come before "c" in that list or they will be split.
            foreach (String phone in TextToSpeech.Phonemes)
            {
                if (phonemes.StartsWith(phone))
                {
                    phonemes = phonemes.Substring(phone.Length);
                    return TranslatePhoneme(phone);
                }
            }
            // An unknown prefix ends the conversion, and the rest of the string is silently
            // dropped.
            return null;
        }

        private String TranslatePhoneme(String phone)
        {
            switch (phone)
            {
                case "-": return "."; // 45		. // same a period
                case "!": return "."; // 33		! // excited 
                case "&": return " "; // 38		& // long short sound
                case ",": return " "; // 44 		, // long pause
                case ".": return "."; // 46		. // favorite, long sound, slightly up
                case "?": return "."; // 63		? // interrogative
                case "_": return " "; // 95 		_ // short short sound
                case "1": return "\""; // 49 		1 // 1st syllable accent > "
                case "2": return "%"; // 50 		2 // 2nd syllable unused accent > %
                case "aa": return "O:"; // [aa] a in father			cot		> O:
                case "ae": return "{"; // [ae] ah					cat		> {
                case "ah": return "V"; // [ah] u in up(Br accent)		cut		> V
                case "ao": return "O:"; // [ao] aw					caught	> O:
                case "aw": return "aU"; // [aw] ow					cow		> aU (should this be a-U ?) like "aI" maybe should be "a-I"?
                case "ax": return "@"; // [ax] e in over, a in about schwa neutral vowel	the		> @
                case "ay": return "aI"; // [ay] ieye in i			buy		> aI (should this be a-I ?)
                case "b": return "b"; // [b] b	
                case "ch": return "tS"; // [ch] ch	
                case "d": return "d"; // [d] d	
                case "dh": return "D"; // [dh] th in these	
                case "eh": return "E"; // [eh] eh					Bet		> E
                case "er": return "3`"; // [er] air					bird	> 3` // not sure this is the right r
                case "ey": return "eI"; // [ey] ae			pay
                case "f": return "f"; // [f] f	
                case "g": return "g"; // [g] g	
                case "h": return "h"; // [h] h	
                case "ih": return "I"; // [ih] i					Bit		> I
                case "iy": return "i"; // [iy] ee			bee
                case "jh": return "dZ"; // [jh] jh	
                case "k": return "k"; // [k] k
                case "l": return "l"; // [l] l
                case "m": return "m"; // [m] m
                case "n": return "n"; // [n] n
                case "ng": return "N"; // [ng] ng
                case "ow": return "oU"; // [ow] oh			go		> oU (o@?)
                case "oy": return "OI"; // [oy] oi					boy		> OI
                case "p": return "p"; // [p] p
                case "r": return "r"; // [r] r
                case "s": return "s"; // [s] s
                case "sh": return "S"; // [sh] sh
                case "t": return "t"; // [t] t
                case "th": return "T"; // [th]
                case "uh": return "U"; // [uh] oo					book	> U (U means oo right?)
                case "uw": return "u"; // [uw] ooh			loot
                case "v": return "v"; // [v] v
                case "w": return "w"; // [w] w
                case "y": return "j"; // [y] y	
                case "z": return "z"; // [z] z					rods	> zUh, since i looked
                case "zh": return "Z"; // [zh]
                // Symbols that are in the phoneme list but not in this switch add nothing.
                default: return "";
            }   // end switch

        }   // end of TranslatePhoneme()

        void Close()
        {
            if (_hReader != IntPtr.Zero)
            {
                // The handle is cleared before the session is deleted. Both calls use the default
                // session handle, matching how the reader was created.
                _hReader = IntPtr.Zero;
                ttsDeleteSession(IntPtr.Zero);
            }
        }//end Close()
        

        public override void CloseEngine()
        {
            ttsDeleteSession(IntPtr.Zero);
        }

        #endregion implementation
    }   
}
