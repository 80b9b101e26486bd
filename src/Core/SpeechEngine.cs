/*
 * Declares the abstract operations a speech engine provides and chooses between the Loquendo and
 * SAPI implementations for a voice. A voice counts as Loquendo when its vendor equals "Loquendo"
 * in any letter case. Every other voice, including one with a null vendor, maps to SAPI.
 * MakeEngineForVoice builds and initializes a new engine, while EngineFromVoice picks a matching
 * engine from an existing list.
 */
using System;
using System.Collections.Generic;


namespace PelteMex.Core
{
    abstract class SpeechEngine
    {
        public abstract bool Initialize(String voiceName);
        public abstract bool InitializeFromSoundThread();
        public abstract bool InitializeLanguage(String languagePath, String ISOName);

        public abstract void Speak(String text, bool speakAsync, TTSBookmarkInfo bookmarkInfo);
        public abstract void Speak(MyPromptBuilder toSpeak, bool speakAsync, TTSBookmarkInfo bookmarkInfo);

        public abstract void Pause();
        public abstract void Resume();
        public abstract void Halt();

        public abstract void SpeakAudioCue(String acue);

        public abstract bool IsSpeakingAudioCue();
        public abstract bool IsSpeaking();
        public abstract bool IsPaused();

        public abstract void SetRate(int rate);
        public abstract void SetVolume(int volume);
        internal abstract void SetVolumeNow(int volume);

        public abstract bool SetVoice(SAPIVoiceInfo info);

        public abstract void CloseEngine();


        public static SpeechEngine MakeEngineForVoice(SAPIVoiceInfo voice)
        {
            SpeechEngine engine = null;

            if (IsLoquendo(voice))
                engine = new LoquendoSpeechEngine();
            else
                engine = new SAPISpeechEngine();

            // A failed Initialize yields null rather than an unready engine, so callers must check
            // the result.
            if (engine == null || !engine.Initialize(voice.Name))
                return null;

            return engine;
        }

        private static bool IsLoquendo(SAPIVoiceInfo voice)
        {
            if (String.Equals(voice.Vendor, "Loquendo", StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }

        public static SpeechEngine EngineFromVoice(SAPIVoiceInfo voice, List<SpeechEngine> engines)
        {
            if (engines == null) {return null;}

            bool isSAPI = IsLoquendo(voice) == false;

            // Returns the first engine in list order whose class matches the voice's kind. Engines
            // of other subclasses are skipped, and no match gives null.
            foreach (SpeechEngine engine in engines)
            {
                if (engine is SAPISpeechEngine)
                {
                    if (isSAPI)
                        return engine;
                }
                else if (engine is LoquendoSpeechEngine)
                {
                    if (!isSAPI)
                        return engine;
                }
            }

            return null;
        }
    }
}
