/*
 * Provides one process-wide text-to-speech front end over installed SAPI voices, created lazily by
 * Instance under a lock. Construction runs an optional bundling step found through the registry,
 * then InitializeVoices enumerates the voices, attaches each one to a SpeechEngine and selects the
 * first voice. Speak, Pause, SetRate, SetVolume and the other calls are forwarded to the current
 * engine chosen by SetVoice, and do nothing when none is set. Voice name, rate, volume and pause
 * state are cached here so they survive engine switches and can be read without asking the engine.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SpeechLib;
using System.IO;
using System.Globalization;
using System.Reflection;
using Microsoft.Win32;


namespace PelteMex.Core
{
    public sealed class TextToSpeech
    {
        /// <summary>
        /// Volatile so the unlocked null check in Instance reads the latest published reference,
        /// while _syncRoot serializes the creation itself.
        /// </summary>
        private static volatile TextToSpeech _instance;
        private static object _syncRoot = new Object();

        /// <summary>
        /// Holds only enabled voices for which an engine was found or made, in SAPI enumeration
        /// order; NthVoice indexes into it.
        /// </summary>
        private List<SAPIVoiceInfo> _voices;
        /// <summary>
        /// Holds each engine made during InitializeVoices; a voice that EngineFromVoice matches to
        /// an engine already here adds nothing.
        /// </summary>
        private List<SpeechEngine> _engines;
        /// <summary>
        /// Engine of the last voice SetVoice accepted, null until then; every forwarding method
        /// checks it before use.
        /// </summary>
        private SpeechEngine _curEngine;

        private string _curVoiceName;
        /// <summary>
        /// Rate and volume last applied, kept so SetVoice can copy them onto a different engine;
        /// InitializeVoices resets them to 0 and 100.
        /// </summary>
        private int _curRate;
        private int _curVolume;
        /// <summary>
        /// Optional host delegates; when _volumeHandler is set, SetVolumeFromEngine calls it
        /// instead of the engine.
        /// </summary>
        private AlternateVolumeHandler _volumeHandler;
        private GetVolumeHandler _getVolumeHandler;

        /// <summary>
        /// Records Pause, Resume and Halt calls, whether or not an engine existed to receive them.
        /// </summary>
        private bool _paused;

        public static string[] Phonemes = { "aa", "ae", "ah", "ao", "aw", "ax", "ay", "b", "ch", "dh", "d",
		                            "eh", "er", "ey", "f", "g", "h", "ih", "iy", "jh", "k", "l", "m", "ng", "n",
		                            "ow", "oy", "p", "r", "sh", "s", "th", "t", "uh", "uw", "v", "w", "y", "zh", "z",
                                    "-", " ", "_", "1", "2", ".", "?", "!", "," }; 
        
        public static TextToSpeech Instance
        {
            get 
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        // Note: this another check (double-checked locking) is needed because we could
                        // have gone from multiple threads into the above 'if' and one thread
                        // could have created the instance while other was waiting for the lock
                        if (_instance == null) 
                        {
                            _instance = new TextToSpeech();
                            // Voices are loaded while the lock is still held, so only the first
                            // caller triggers SAPI enumeration.
                            _instance.InitializeVoices();
                        }
                    }
                }
    
                return _instance;
            }
        }

        /// <summary>
        /// Only the optional bundling step runs here; voices are loaded by InitializeVoices, which
        /// Instance calls right after.
        /// </summary>
        private TextToSpeech()
        {
            _volumeHandler = null;

            //########### special code to get the Acapela engines to fire up
            string KeyArabic =
            "ACAPELA_BUNDLE_KEY_PLACEHOLDER";

            // Looks up the CLSID of one voice token enumerator; if the key or value is missing
            // GetValue returns null and the whole bundling step is skipped.
            string _AcapelaMultimediaPeltemexDLL = (string) Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Speech\\Voices\\TokenEnums\\Acapela Multimedia for Peltemex", "CLSID", null);
            if (_AcapelaMultimediaPeltemexDLL != null)
            {
                // The default value under InprocServer32 gives the registered DLL path, whose
                // directory is searched for TTSBundlingNet.dll.
                string PeltemexComponentFile = (string)Registry.GetValue("HKEY_CLASSES_ROOT\\CLSID\\" + _AcapelaMultimediaPeltemexDLL + "\\InprocServer32", null, null);
                if (PeltemexComponentFile != null)
                {
                    FileInfo PeltemexConfigDirectory = new FileInfo(PeltemexComponentFile);
                    FileInfo PeltemexConfigInfo = new FileInfo(Path.Combine(PeltemexConfigDirectory.Directory.FullName,"TTSBundlingNet.dll"));
                    if (PeltemexConfigInfo.Exists)
                    {
                      // The assembly and its static type are reached by reflection, so no
                      // compile-time reference is needed; GetType with throwOnError false returns
                      // null when the type is absent.
                      System.Reflection.Assembly PeltemexConfig = Assembly.LoadFrom(PeltemexConfigInfo.FullName);
                      System.Type TTSBundlingNet = PeltemexConfig.GetType("Acapela.TTSBundlingNet", false);
                      if (TTSBundlingNet!=null)
                      {
                          // Acapela doesn't allow relative paths, so we have to spoof with a directory change.
                          string CurrentDirectory = Directory.GetCurrentDirectory();
                          Directory.SetCurrentDirectory(PeltemexConfigInfo.DirectoryName);
                          bool BundleTest = (bool)TTSBundlingNet.InvokeMember("IsBundled",
                              BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public
                              , null, //binder
                              null, //target
                              new string[] { }); //params

                          // The static Bundle method receives the key string as its only argument,
                          // bound by name through InvokeMember.
                          TTSBundlingNet.InvokeMember("Bundle",
                              BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public
                              , null, //binder
                              null, //target
                              new string[] { KeyArabic });

                          BundleTest = (bool)TTSBundlingNet.InvokeMember("IsBundled",
                              BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public
                              , null, //binder
                              null, //target
                              new string[] { }); //params

                          // Puts back the working directory saved before the switch, since the
                          // working directory is shared by the whole process.
                          Directory.SetCurrentDirectory(CurrentDirectory);
                      }
                    }
                }
            }
        }

        /// <summary>
        /// Can be called again: it builds new lists and resets voice, rate, volume and pause state
        /// instead of adding to the old ones.
        /// </summary>
        public void InitializeVoices()
        {
            _voices = new List<SAPIVoiceInfo>();
            _engines = new List<SpeechEngine>();

            // A temporary SpVoice is used only to enumerate the installed voice tokens.
            SpeechLib.SpVoice voice = new SpeechLib.SpVoiceClass();

            ISpeechObjectTokens ts = voice.GetVoices(null, null);
            foreach (SpeechLib.SpObjectToken o in ts)
            {
                SAPIVoiceInfo v = new SAPIVoiceInfo(o);
                // Disabled voices are skipped and never reach either list.
                if (v.IsEnabled)
                {
                    bool createdEngine = true;

                    // An engine already in _engines is reused when EngineFromVoice returns one;
                    // otherwise MakeEngineForVoice is tried, and the voice is kept only if one of
                    // the two yields an engine.
                    SpeechEngine engine = SpeechEngine.EngineFromVoice(v, _engines);
                    if (engine == null)
                    {
                        engine = SpeechEngine.MakeEngineForVoice(v);

                        if (engine == null)
                        {
                            createdEngine = false;
                        }
                        else
                        {
                            _engines.Add(engine);
                        }
                    }

                    if (createdEngine)
                        _voices.Add(v);
                }
            }

            _paused = false;
            _curVoiceName = null;
            _curEngine = null;
            _curRate = 0;
            _curVolume = 100;

            // With no usable voices _curEngine stays null, so every speech call becomes a no-op.
            if (_voices != null
                && _voices.Count > 0)
            {
                // Because _curEngine was just cleared, SetVoice treats this engine as new and
                // pushes rate 0 and volume 100 onto it.
                SetVoice(_voices[0].Name);
            }
        }

        /// <summary>
        /// Reaches every loaded engine, including ones not currently selected.
        /// </summary>
        public void InitializeEnginesFromSoundThread()
        {
            foreach (SpeechEngine engine in _engines)
            {
                engine.InitializeFromSoundThread();
            }
        }

        /// <summary>
        /// Passes the language path and ISO name to every loaded engine, not only the current one.
        /// </summary>
        public void InitializeLanguageCulture(string languagePath, string ISOName)
        {
            foreach (SpeechEngine engine in _engines)
            {
                engine.InitializeLanguage(languagePath, ISOName);
            }
        }

        public void SetVolumeHandlers(AlternateVolumeHandler setHandler, GetVolumeHandler getHandler)
        {
            _volumeHandler = setHandler;
            _getVolumeHandler = getHandler;
        }
        
        public void GetVolumeHandlers(out AlternateVolumeHandler setHandler, out GetVolumeHandler getHandler)
        {
            setHandler = _volumeHandler;
            getHandler = _getVolumeHandler;
        }

        /// <summary>
        /// Speech requests are dropped silently when no voice has been set.
        /// </summary>
        public void Speak(string text, bool speakAsync, TTSBookmarkInfo bookmarkInfo)
        {
            if (_curEngine != null)
            {
                _curEngine.Speak(text, speakAsync, bookmarkInfo);
            }
        }

        public void Speak(MyPromptBuilder toSpeak, bool speakAsync, TTSBookmarkInfo bookmarkInfo)
        {
            if (_curEngine != null)
            {
                _curEngine.Speak(toSpeak, speakAsync, bookmarkInfo);
            }
        }

        public void SpeakAudioCue(string acue)
        {
            if (_curEngine != null)
            {
                _curEngine.SpeakAudioCue(acue);
            }
        }

        public bool IsSpeakingAudioCue()
        {
            if (_curEngine != null)
                return _curEngine.IsSpeakingAudioCue();
            else
                return false;
        }

        /// <summary>
        /// The flag is set even with no engine, so IsPaused reports the calls made here rather than
        /// the engine's state.
        /// </summary>
        public void Pause()
        {
            if (_curEngine != null)
            {
                _curEngine.Pause();
            }

            _paused = true;
        }

        public void Resume()
        {
            if (_curEngine != null)
            {
                _curEngine.Resume();
            }

            _paused = false;
        }

        /// <summary>
        /// Halt also clears the pause flag, so a halted engine is not reported as paused.
        /// </summary>
        public void Halt()
        {
            if (_curEngine != null)
            {
                _curEngine.Halt();
            }

            _paused = false;
        }

        public bool IsSpeaking()
        {
            if (_curEngine == null)
                return false;

            return _curEngine.IsSpeaking();
        }

        public bool IsPaused()
        {
            return _paused;
        }

        //note that the voice may not match the engine - engine only lets voices be
        //changed when no other voice is being used. 
        public string CurrentVoice()
        {
            return _curVoiceName;
        }

        public int CurrentRate()
        {
            return _curRate;
        }

        public int CurrentVolume()
        {
            return _curVolume;
        }

        //It's important that this function return voices in
        //the list in the same order for the same index. 
        public string NthVoice(int nth)
        {
            // Out-of-range indexes return null instead of throwing; an index keeps its voice until
            // InitializeVoices rebuilds the list.
            if (nth >= 0 && nth < _voices.Count)
            {
                return _voices[nth].Name;
            }

            return null;
        }

        public int NumVoices()
        {
            return _voices.Count;
        }

        /// <summary>
        /// Without a current engine the call is ignored and the cached rate stays as it was, so a
        /// later SetVoice still applies the old value.
        /// </summary>
        public void SetRate(int rate)
        {
            if (_curEngine != null)
            {
                _curEngine.SetRate(rate);
                _curRate = rate;
            }
        }

        public void SetVolume(int volume)
        {
            if (_curEngine != null)
            {
                _curEngine.SetVolume(volume);
                _curVolume = volume;
            }
        }

        public int GetVolume()
        {
            return _curVolume;
        }

        /// <summary>
        /// Unlike SetVolume this leaves _curVolume unchanged; it calls the host handler when one is
        /// set, otherwise the current engine's SetVolumeNow.
        /// </summary>
        internal void SetVolumeFromEngine(Int32 volume)
        {
            if (_volumeHandler != null)
            {
                _volumeHandler(volume);
            }
            else
            {
                if (_curEngine != null)
                {
                    _curEngine.SetVolumeNow(volume);
                }
            }
        }

        /// <summary>
        /// Returns false and leaves the current voice and engine unchanged when the name is
        /// unknown, no engine matches, or the engine rejects the voice.
        /// </summary>
        public bool SetVoice(string voiceName)
        {
            SAPIVoiceInfo v = VoiceFromName(voiceName);
            if (v == null)
            {
                return false;
            }

            SpeechEngine engine = SpeechEngine.EngineFromVoice(v, _engines);
            if (engine != null)
            {
                if (engine.SetVoice(v))
                {
                    // For example, with rate 3 set while engine A was current, picking a voice
                    // served by engine B calls B.SetRate(3) and B.SetVolume with the cached
                    // volume; picking another voice on A skips the copy.
                    if (engine != _curEngine)
                    {
                        //If this engine wasn't the current one, copy rate and volume to it.
                        engine.SetRate(_curRate);
                        engine.SetVolume(_curVolume);
                    }

                    // Save this engine as the current engine
                    _curEngine = engine;
                    _curVoiceName = voiceName;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Linear search with exact, case-sensitive comparison; if names repeat, the first match
        /// wins.
        /// </summary>
        private SAPIVoiceInfo VoiceFromName(string voiceName)
        {
            foreach (SAPIVoiceInfo v in _voices)
            {
                if (v.Name == voiceName)
                {
                    return v;
                }
            }

            return null;
        }

        public CultureInfo CultureOfVoice(string voiceName)
        {
            SAPIVoiceInfo v = VoiceFromName(voiceName);
            if (v == null)
            {
                return null;
            }
            else
            {
                //return the first culture
                return v.Cultures[0];
            }
        }

        /// <summary>
        /// Unknown names give NotSet here, as the neighbouring lookups give null, instead of
        /// throwing.
        /// </summary>
        public VoiceAge AgeOfVoice(string voiceName)
        {
            SAPIVoiceInfo v = VoiceFromName(voiceName);
            if (v == null)
            {
                return VoiceAge.NotSet;
            }
            else
            {
                return v.Age;
            }
        }

        public VoiceGender GenderOfVoice(string voiceName)
        {
            SAPIVoiceInfo v = VoiceFromName(voiceName);
            if (v == null)
            {
                return VoiceGender.NotSet;
            }
            else
            {
                return v.Gender;
            }
        }

        public string DescriptionOfVoice(string voiceName)
        {
            SAPIVoiceInfo v = VoiceFromName(voiceName);
            if (v == null)
            {
                return null;
            }
            else
            {
                return v.Description;
            }
        }
        
        /// <summary>
        /// Closes every loaded engine; the lists and the current engine are left as they are.
        /// </summary>
        public void CloseEngines()
        {
            foreach (SpeechEngine engine in _engines)
                engine.CloseEngine();
        }
    }
}
