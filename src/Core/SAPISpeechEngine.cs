/*
 * Speaks plain text or a MyPromptBuilder through a SAPI SpVoice, always handing speech to SAPI
 * asynchronously. A prompt's items are first turned into SAPI XML. The voice's Word, EndStream and
 * Bookmark events become calls to the TTSBookmarkInfo callback given with the latest Speak; only
 * the Start call goes through the synchronization context captured in the constructor. A
 * synchronous Speak polls WaitUntilDone until the speech ends or Halt sets _forceHalt. Audio cues
 * are wrapped in two marker bookmarks so the engine knows while a cue plays. Initialize must run
 * before any other call, since the others use _spVoice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SpeechLib;
using System.Threading;

namespace PelteMex.Core
{
    /// <summary>
    /// Wraps a Comparison delegate as an IComparer. Two wrappers are equal, and hash alike, when
    /// their delegates are equal, meaning the same method on the same target.
    /// </summary>
    class ComparisonComparer<T> : IComparer<T>
    {
        Comparison<T> _comparison;

        public ComparisonComparer(Comparison<T> comparison)
        {
            _comparison = comparison;
        }

        public int Compare(T x, T y)
        {
            return _comparison(x, y);
        }

        public override bool Equals(System.Object obj)
        {
            return (obj is ComparisonComparer<T>) &&
                _comparison.Equals(((ComparisonComparer<T>)obj)._comparison);
        }

        public override int GetHashCode()
        {
            return _comparison.GetHashCode();
        }

    }

    class SAPISpeechEngine : SpeechEngine
    {
        // private fields
        SpVoice _spVoice;

        /// <summary>
        /// Halt reads this flag to resume a paused voice before the next speech.
        /// </summary>
        bool _paused; // make our own, since SAPI doesn't have this feature
        /// <summary>
        /// True between the EnterAudioCue and ExitAudioCue bookmarks written by SpeakAudioCue.
        /// </summary>
        bool _inAudioCue;

        /// <summary>
        /// Set by Halt and cleared when a synchronous Speak starts; AfterSpeech's polling loop
        /// reads it to stop waiting.
        /// </summary>
        bool _forceHalt;

        /// <summary>
        /// The callback target for events of the current speech. Each Speak replaces it, so events
        /// raised later go to whichever one was given last.
        /// </summary>
        TTSBookmarkInfo _bookmarkInfo;

        /// <summary>
        /// The cap applied by SetVolumeNow and by the volume tags of prompts.
        /// </summary>
        private const int MaxVolume = 99;

        /// <summary>
        /// BookmarkTask's threaded path uses Send on this context to run the Start callback on the
        /// thread that built the engine.
        /// </summary>
        private SynchronizationContext _syncContext;

        /// <summary>
        /// Set after the first COMException from SpeakRange, so that only the first one is handled.
        /// </summary>
        private bool _LoggedSpeakRangeSAPIError;

        // methods

        // constructor
        public SAPISpeechEngine()
        {
            _spVoice = null;

            _paused = false;
            _inAudioCue = false;

            _syncContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Makes the SAPI voice and listens to its events; fails when SAPI has no voice of that
        /// name.
        /// </summary>
        public override bool Initialize(string voiceName)
        {
            // The event handlers are attached before the voice check, so a false result still
            // leaves a working SpVoice and its handlers in place.
            _spVoice = new SpVoiceClass();
            _spVoice.Word += _spVoice_Word;
            _spVoice.EndStream += _spVoice_EndStream;
            _spVoice.Bookmark += _spVoice_Bookmark;
            return HasVoice(voiceName);
        }

        /// <summary>
        /// Drops what is queued, cuts off what is being spoken and stops listening to the voice.
        /// </summary>
        public override void CloseEngine()
        {
            if (_spVoice == null)
            {
                return;
            }

            // Speak with null text and the purge flag drops queued speech and cuts off what is
            // playing.
            _spVoice.Speak(null, SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
            _spVoice.Word -= _spVoice_Word;
            _spVoice.EndStream -= _spVoice_EndStream;
            _spVoice.Bookmark -= _spVoice_Bookmark;
            // Clearing the field makes a second CloseEngine return at the null check.
            _spVoice = null;
        }

        public override bool InitializeFromSoundThread()
        {
            // No need to do anything special in this case.
            return true;
        }
        public override bool InitializeLanguage(string languagePath, string ISOName)
        {
            // Our engine isn't language specific.
            return true;
        }

        /// <summary>
        /// Word and EndStream callbacks run directly on whatever thread SAPI raises its events on,
        /// not through _syncContext.
        /// </summary>
        void _spVoice_Word(int StreamNumber, object StreamPosition, int CharacterPosition, int Length)
        {
            BookmarkTask(TTSBookmarkCallbackType.Word, null, false);
        }

        void _spVoice_EndStream(int StreamNumber, object StreamPosition)
        {
            BookmarkTask(TTSBookmarkCallbackType.End, null, false);
        }

        void _spVoice_Bookmark(int StreamNumber, object StreamPosition, string bookmark, int BookmarkId)
        {
            // These names match the markers SpeakAudioCue writes around a cue; they are not passed
            // on to the callback.
            if (bookmark == "EnterAudioCue")
            {
                _inAudioCue = true;
            }
            else if (bookmark == "ExitAudioCue")
            {
                _inAudioCue = false;
                // The closing marker of a cue calls Halt, so the speech left after the cue is
                // purged once the cue finishes.
                Halt();
            }
            else
            {
                // Any other name comes from a prompt's Bookmark item and reaches the callback as a
                // Mark with that name.
                BookmarkTask(TTSBookmarkCallbackType.Mark, bookmark, false);
            }
        }

        /// <summary>
        /// Does nothing when no callback is set. With threaded, Send blocks until the delegate has
        /// run on the context's thread. The callback is checked again inside the delegate because
        /// _bookmarkInfo can be cleared or replaced before it runs.
        /// </summary>
        private void BookmarkTask(
            TTSBookmarkCallbackType type,
             string bookmark,
             bool threaded)
        {
            if (_bookmarkInfo != null && _bookmarkInfo.Callback != null)
            {
                if (threaded)
                {
                    _syncContext.Send
                     (delegate(object state)
                     {
                         if (_bookmarkInfo != null && _bookmarkInfo.Callback != null)
                         {
                             _bookmarkInfo.Callback(type, bookmark, _bookmarkInfo);
                         }
                     }, null);
                }
                else
                {
                    if (_bookmarkInfo != null && _bookmarkInfo.Callback != null)
                    {
                        _bookmarkInfo.Callback(type, bookmark, _bookmarkInfo);
                    }
                }
            }
        }

        // text to speech API

        public override void Speak(string text, bool speakAsync, TTSBookmarkInfo bookmarkInfo)
        {
            // Empty text returns before BeforeSpeech, so no Start callback is raised and the
            // previous _bookmarkInfo is kept.
            if (String.IsNullOrEmpty(text))
            {
                return;
            }

            BeforeSpeech(speakAsync, bookmarkInfo);

            // With SVSFIsNotXML, angle brackets in the text are read literally. A synchronous call
            // is made to wait by AfterSpeech's polling, not by a SAPI flag.
            _spVoice.Speak(text, SpeechVoiceSpeakFlags.SVSFlagsAsync
                                 | SpeechVoiceSpeakFlags.SVSFIsNotXML);

            AfterSpeech(speakAsync);
        }

        public override void Speak(MyPromptBuilder toSpeak, bool speakAsync, TTSBookmarkInfo bookmarkInfo)
        {
            // null means empty...
            if (toSpeak == null || toSpeak.Length == 0)
            {
                return;
            }

            BeforeSpeech(speakAsync, bookmarkInfo);

            // The whole prompt is sent, from item 0 to its last item.
            SpeakRange(toSpeak, 0, toSpeak.Length - 1);

            AfterSpeech(speakAsync);
        }

        private void BeforeSpeech(bool speakAsync, TTSBookmarkInfo bookmarkInfo)
        {
            // Only synchronous speech clears a Halt left over from before, since only it polls the
            // flag.
            if (!speakAsync)
            {
                _forceHalt = false;
            }

            _bookmarkInfo = bookmarkInfo;
            // Start is the only event sent through the synchronization context.
            BookmarkTask(TTSBookmarkCallbackType.Start, null, true);
        }

        private void AfterSpeech(bool speakAsync)
        {
            if (!speakAsync)
            {
                // Odd. We can't make the engine always use a sync context,
                // because some callers need it to be async. So we have to poll. :(
                while (_spVoice.WaitUntilDone(10) == false)
                {
                    if (_forceHalt)
                    {
                        _spVoice.Speak(null,
                            SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
                        break;
                    }
                }

                // For sync calls speech has finished or been purged here, so the callback is
                // released; async calls keep it for the Mark and End events raised later.
                _bookmarkInfo = null;
            }
        }

        /// <summary>
        /// The cue string goes inside SAPI XML unescaped, so it may carry its own tags. This call
        /// raises no Start callback and leaves _bookmarkInfo unchanged.
        /// </summary>
        public override void SpeakAudioCue(string acue)
        {
            string s = "<BOOKMARK mark='EnterAudioCue' />";
            s = s + acue;
            s = s + "<BOOKMARK mark='ExitAudioCue' />";

            _spVoice.Speak(s, SpeechVoiceSpeakFlags.SVSFlagsAsync |
                               SpeechVoiceSpeakFlags.SVSFIsXML);
        }

        public override bool IsSpeakingAudioCue()
        {
            // A purge before the ExitAudioCue bookmark leaves _inAudioCue true, so the voice must
            // also be speaking for this to report a cue.
            return _inAudioCue && IsSpeaking();
        }

        public override void Pause()
        {
            _spVoice.Pause();
            _paused = true;
        }

        public override void Resume()
        {
            _spVoice.Resume();
            _paused = false;
        }

        public override void Halt()
        {
            // Purges what is queued or speaking, async speech included, and lifts a pause that
            // would hold back the next speech.
            _spVoice.Speak(null, SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
            if (_paused)
            {
                _spVoice.Resume();
            }
            _forceHalt = true;
            _paused = false;
        }

        public override bool IsSpeaking()
        {
            return _spVoice.Status.RunningState == SpeechRunState.SRSEIsSpeaking;
        }

        public override bool IsPaused()
        {
            // SAPI doesn't have a way to query
            return _paused;
        }

        /// <summary>
        /// Keeps the rate inside SAPI's range of -10 to 10; for example, 15 becomes 10 and -12
        /// becomes -10.
        /// </summary>
        public override void SetRate(int rate)
        {
            if (rate < -10)
            {
                rate = -10;
            }
            else if (rate > 10)
            {
                rate = 10;
            }

            _spVoice.Rate = rate;
        }

        public override void SetVolume(int volume)
        {
            // The value goes to TextToSpeech.Instance rather than to the voice; SetVolumeNow is
            // the method here that writes it to the voice.
            TextToSpeech.Instance.SetVolumeFromEngine(volume);
        }

        internal override void SetVolumeNow(int volume)
        {
            // Clamps to 0 through MaxVolume; for example, 120 becomes 99 and -5 becomes 0.
            if (volume < 0)
            {
                volume = 0;
            }
            else if (volume > MaxVolume)
            {
                volume = MaxVolume;
            }
            _spVoice.Volume = volume;
        }

        public override bool SetVoice(SAPIVoiceInfo info)
        {
            // The token picks the voice, and a null output stream sends speech to the default
            // audio output.
            _spVoice.Voice = info.SAPItoken;
            _spVoice.AudioOutputStream = null; // my speakers

            return true;
        }

        /// <summary>
        /// Walks every installed voice token and compares its "name" attribute exactly, with case
        /// counting. ToSAPIString calls this for each Voice item as well.
        /// </summary>
        private bool HasVoice(string voice)
        {
            // Oddly, the GetVoices(string,string) overload
            // takes strings like "Name=Microsoft Mary", whereas
            // the voice element takes "name=Microsoft Mary".
            // So we just do it the old fashioned way.

            foreach (SpObjectToken token in _spVoice.GetVoices(string.Empty, string.Empty))
            {
                if (string.Equals(token.GetAttribute("name"), voice, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty conversion skips SAPI entirely. Exceptions from Speak do not reach the caller;
        /// the speech is simply not queued, and the first COMException sets
        /// _LoggedSpeakRangeSAPIError.
        /// </summary>
        private void SpeakRange(MyPromptBuilder prompt, int startIdx, int endIdx)
        {
            string sapiStr = ToSAPIString(prompt, startIdx, endIdx);
            if (sapiStr != null && sapiStr.Length > 0)
            {
                // we don't want to have to catch and wrap each combo of
                // sapi string / sapi voice, so we log the first error
                // event we see and squelch others
                try
                {
                    _spVoice.Speak(sapiStr,
                        SpeechVoiceSpeakFlags.SVSFlagsAsync |
                        SpeechVoiceSpeakFlags.SVSFIsXML);
                }
                catch (COMException x)
                {
                    if (!_LoggedSpeakRangeSAPIError)
                    {
                        x.ToString();

                        _LoggedSpeakRangeSAPIError = true;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Builds one SAPI XML string from items startIdx through endIdx, in order. The Assert is
        /// checked only in debug builds. For example, a Text item "Tom &amp; Jerry" followed by a
        /// Silence of 500 gives Tom &amp;amp; Jerry&lt;silence msec="500"/&gt;.
        /// </summary>
        private string ToSAPIString(MyPromptBuilder prompt, int startIdx, int endIdx)
        {
            System.Diagnostics.Debug.Assert(startIdx >= 0 && startIdx <= endIdx && endIdx < prompt.Length);

            string result = "";
            // An EndVoice writes </voice> only when its Voice tag was written. A Voice naming a
            // voice that is not installed is dropped together with its end, and the text between
            // them is spoken in the current voice.
            bool closeVoice = false;
            for (int i = startIdx; i <= endIdx; ++i)
            {
                MyPromptItem current = prompt[i];
                MyPromptItemType curType = current.ItemType;

                switch (curType)
                {
                    case MyPromptItemType.Text:
                        {
                            if (current.TextValue != null)
                            {
                                // Ampersands must be escaped before "<"; in the other order the
                                // "&" of "&lt;" would be escaped again and read aloud as "&lt;".
                                string textValue = current.TextValue.Replace("&", "&amp;");
                                textValue = textValue.Replace("<", "&lt;");
                                result += textValue;
                            }
                        }
                        break;
                    case MyPromptItemType.Phonemes:
                        {
                            if (current.TextValue != null)
                            {
                                string pronText = EncodePhonemes(current.TextValue);
                                if (pronText != null && pronText.Length > 0)
                                {
                                    result += pronText;
                                }
                            }
                        }
                        break;
                    case MyPromptItemType.Bookmark:
                        {
                            if (current.TextValue != null)
                            {
                                // The name is placed between single quotes unescaped; it comes
                                // back as the Mark name in _spVoice_Bookmark.
                                result += "<BOOKMARK mark='" + current.TextValue + "' />";
                            }
                        }
                        break;
                    case MyPromptItemType.Silence:
                        // IntValue is the pause length in milliseconds.
                        result += "<silence msec=\"" + current.IntValue + "\"/>";
                        break;
                    case MyPromptItemType.Voice:
                        if (HasVoice(current.TextValue))
                        {
                            result += "<voice required=\"Name=" + current.TextValue + "\">";
                            closeVoice = true;
                        }
                        break;
                    case MyPromptItemType.EndVoice:
                        if (closeVoice)
                        {
                            result += "</voice>";
                            closeVoice = false;
                        }
                        break;
                    case MyPromptItemType.Volume:
                        {
                            int volume = current.IntValue;
                            // Only the upper bound is applied here, unlike SetVolumeNow, which
                            // also clamps below 0.
                            if (volume > MaxVolume)
                            {
                                volume = MaxVolume;
                            }
                            result += "<volume level=\"" + volume + "\">";
                        }
                        break;
                    case MyPromptItemType.EndVolume:
                        // Note: SAPI has no explicit End tag; they recommend
                        // resetting the volume level as the end.
                        result += "<volume level=\"" + _spVoice.Volume + "\">";
                        break;
                    case MyPromptItemType.Speed:
                        // The item's value goes into the tag as it is; SetRate's -10 to 10 clamp
                        // is not applied to it.
                        result += "<rate speed=\"" + current.IntValue + "\">";
                        break;
                    case MyPromptItemType.EndSpeed:
                        result += "</rate>";
                        break;
                    case MyPromptItemType.Pitch:
                        result += "<pitch middle=\"" + current.IntValue + "\">";
                        break;
                    case MyPromptItemType.EndPitch:
                        result += "</pitch>";
                        break;
                    case MyPromptItemType.Emphasis:
                        result += "<emph>";
                        break;
                    case MyPromptItemType.EndEmphasis:
                        result += "</emph>";
                        break;
                    case MyPromptItemType.Spell:
                        result += "<spell>";
                        break;
                    case MyPromptItemType.EndSpell:
                        result += "</spell>";
                        break;
                    case MyPromptItemType.Context:
                        // TextValue becomes the context ID as it is.
                        result += "<context ID = \"" + current.TextValue + "\">";
                        break;
                    case MyPromptItemType.EndContext:
                        result += "</context>";
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Splits the phoneme string into symbols from TextToSpeech.Phonemes, each followed by a
        /// space, inside a pron tag. Splitting stops at the first spot no symbol matches, and the
        /// rest of the string is dropped. Empty input still gives a pron tag with no symbols.
        /// </summary>
        private string EncodePhonemes(string phonemes)
        {
            string result = "<pron sym=\"";
            string phoneme;
            while ((phoneme = EatPhoneme(ref phonemes)) != null)
            {
                result += phoneme + " ";
            }
            result += "\"/>";
            return result;
        }

        /// <summary>
        /// Returns the first symbol, in the list's order, that the remaining string starts with,
        /// and cuts it off the string. If the list held "e" before "eh", then "eh" would come out
        /// as "e" followed by whatever matches "h". Returns null on empty input or when no symbol
        /// matches.
        /// </summary>
        private string EatPhoneme(ref string phonemes)
        {
            if (phonemes == null || phonemes.Length == 0)
            {
                return null;
            }

            foreach (string sym in TextToSpeech.Phonemes)
            {
                if (phonemes.StartsWith(sym))
                {
                    phonemes = phonemes.Substring(sym.Length);
                    System.Diagnostics.Debug.Assert(sym != null && sym.Length > 0);
                    return sym;
                }
            }

            return null;
        }
    }
}
