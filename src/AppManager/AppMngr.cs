/*
 * AppMngr is the central application object that builds and owns the app's services. The
 * constructor that takes a UI only stores that UI and the product. InitApp then opens the
 * LWDataManager data engine first, and builds the rest in order: performance log, settings cache,
 * text-to-speech, scripting engine, predictor, printing, themes, sound, designer and hot keys.
 * Each step is reported through OnProgress and the splash screen. The remaining members expose
 * those services, keep login and user values in the settings cache, edit hot keys, turn markup
 * text into spoken prompts, and check action scripts across several objects. Shutdown saves and
 * disposes the services, then closes the data engine last.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using PelteMex.Interfaces;
using PelteMex.Atom;
using PelteMex.AseAtom;
using PelteMex.AseActions;
using PelteMex.Core;
using PelteMex.Native;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex.AtlasTheme;
using PelteMex.AseCore.Base;

namespace PelteMex.AppManager
{
	public class AppMngr
    {
        /// <summary>
        /// Static, so it is shared by every AppMngr instance. InitApp holds it while the scripting
        /// engine, action store and action manager are built, so two instances initialising at once
        /// do not build them at the same time.
        /// </summary>
        static object myLockScriptingEngine = new object();

        private DesignManager _designManager;
        /// <summary>
        /// Created in InitApp only when it is not a console app, so it stays null in console mode.
        /// Shutdown disposes it and sets it back to null.
        /// </summary>
        private SoundManager _soundManager;
        private Predictor _predictor;
        /// <summary>
        /// Built in InitApp only for non-console apps. SetHotKey, RemoveHotKey and FindHotKey all
        /// work on this list.
        /// </summary>
        private HotKeyList _hotKeyList;
        private IAppManagerUI _appUI;            // Pointer to the application user interface (AtlasUI)
        /// <summary>
        /// Stays null if its constructor throws in InitApp. The get/set setting methods below reach
        /// it through the SettingsCache property.
        /// </summary>
        private SettingsCache _settingsCache;
        private PrintManager _printMngr;

        /// <summary>
        /// Built from the script engine's function table in CreateScriptingEngine. It is also
        /// handed out through CodeGen.
        /// </summary>
        private AseActionStore _actionStore;         // Repository for Ase actions
        private AseActionManager _actionMngr;        // Ase action manager (used by Action editors)
        private AseAtomEngine _scriptEngine;         // Scripting engine

        /// <summary>
        /// Keyed by each theme's UniqueID and filled in InitApp. GetTheme falls back to
        /// _defaultTheme when an ID is not found here.
        /// </summary>
        private Dictionary<Guid, Theme> _themes;
        /// <summary>
        /// Set to the first theme InitApp registers, the BmsDfltTheme instance.
        /// </summary>
        private Theme _defaultTheme;

        /// <summary>
        /// Both fields start with the constructor's product. Only this one changes when the Product
        /// setter runs.
        /// </summary>
        private ProductType _product;           // Current product (Xpress, AtlasPc, AtlasPro, S6, DXUtility etc)
        private ProductType _hostProduct;       // Host product (always a variant of Atlas or AtlasPlayer)

        /// <summary>
        /// Created after the data engine opens, because its logger writes to PerfEvent.log under
        /// LWDataManager.WinUserPath.
        /// </summary>
        private PerfEventMngr _perfEventMngr;   // performance monitor

        /// <summary>
        /// Gets the name of the file currently associated with this manager
        /// </summary>
        public string ProjectDisplayName { get; set; }

        /// <summary>
        /// Created only by the constructor that takes the UI and product.
        /// </summary>
        public NotificationQueue NotificationMngr;

        /// <summary>
        /// Returns the UI passed to the (appUI, product) constructor. The splash-screen constructor
        /// never assigns it.
        /// </summary>
        public IAppManagerUI AppUI
		{
			get
			{
				return _appUI;
			}
		}

        public SoundManager SoundManager
		{
			get
			{
				return _soundManager;
			}
		}

        public DesignManager DesignManager
		{
			get 
            {
                return _designManager;
            }
		}

        public Predictor Predictor
        {
            get
            {
                return _predictor;
            }
        }

        public Dictionary<Guid, Theme> Themes
        {
            get
            {
                return _themes;
            }
        }

        /// <summary>
        /// Gets the scripting engine associated with this manager
        /// </summary>
        public AseAtomEngine ScriptEngine
        {
            get
            {
                return _scriptEngine;
            }
        }

        public HotKeyList HotKeyList
        {
            get
            {
                return _hotKeyList;
            }
        }

        public AseActionManager ActionMngr
        {
            get
            {
                return _actionMngr;
            }
        }

        public SettingsCache SettingsCache
        {
            get
            {
                return _settingsCache;
            }
        }

        public PrintManager PrintMngr
        {
            get
            {
                return _printMngr;
            }
        }

        /// <summary>
        /// Returns the action store typed as the code generator, so CodeGen and the action store
        /// are the same object.
        /// </summary>
        public AseCodeGenerator.AseCodeGen CodeGen
        {
            get
            {
                return _actionStore;
            }
        }

        public Theme DefaultTheme
        {
            get 
            {
                return _defaultTheme;
            }
        }

		/// <summary>
		/// Read from the UI on every access, so it follows the UI's current DPI rather than a value
		/// cached here.
		/// </summary>
		public float DPI
		{
			get
			{
				return _appUI.DPI;
			}
		}

        /// <summary>
        /// Keeps the product the instance was built with, even after Product is changed.
        /// </summary>
        public ProductType HostProduct
        {
            get
            {
                return _hostProduct;
            }
        }
        /// <summary>
        /// Performance monitor
        /// </summary>
        public PerfEventMngr PerfEventMngr
        {
            get
            {
                return _perfEventMngr;
            }
        }

        #region "write in app methods - event handlers"

        //These event handlers are used for unit testing and are required to be here to overcome assembly restrictions
        public delegate void BmoEditActivityRequestEvent(long downloadActivityId, long downloadActivityUserId);

        /// <summary>
        /// A public delegate field rather than an event, so any code can assign or replace the
        /// single listener. FireBmoEditActivityRequestEvent invokes it.
        /// </summary>
        public BmoEditActivityRequestEvent BmoEditActivityRequestEventListener;

        public delegate void BmoPasswordResetLogin();

        public BmoPasswordResetLogin BmoPasswordResetLoginEventListener;

        //Write in app logic for bmo id
        public long? DownloadActivityUserID { get; private set; }

        //Write in app logic for edit activity 
        public long? DownloadActivityID { get; private set; }

        /// <summary>
        /// Does nothing when no listener has been assigned.
        /// </summary>
        public void FireBmoPasswordResetLogin()
        {
            if (BmoPasswordResetLoginEventListener != null)
            {
                BmoPasswordResetLoginEventListener();
            }
        }


        /// <summary>
        /// Both IDs are stored even when there is no listener or one of them is null. The listener
        /// is only called when both have values. For example, (5, null) stores 5 and null but
        /// raises nothing.
        /// </summary>
        public void FireBmoEditActivityRequestEvent(long? downloadActivityId, long? downloadActivityUserId)
        {
            DownloadActivityID = downloadActivityId;
            DownloadActivityUserID = downloadActivityUserId;

            if (BmoEditActivityRequestEventListener != null)
            {
                if (DownloadActivityID.HasValue && DownloadActivityUserID.HasValue)
                {
                    BmoEditActivityRequestEventListener(DownloadActivityID.Value, downloadActivityUserId.Value);
                }
            }
        }

        /// <summary>
        /// Resets both stored IDs so a later read sees no pending edit-activity request.
        /// </summary>
        public void ClearBmoEditActivityRequest()
        {
            DownloadActivityUserID = null;
            DownloadActivityID = null;
        }

        #endregion

        /// <summary>
        /// Changing the product also changes what IsOnDevice and IsOnDedicatedDevice report.
        /// </summary>
        public ProductType Product
        {
            get
            {
                return _product;
            }

            set
            {
                _product = value;
                // The UI is notified with the new product on every set, even if the value is
                // unchanged.
                _appUI.OnEnvironmentChanged(value);
            }
        }

        /// <summary>
        /// Gets the application path...  Use this method to get the curent
        /// location of your application.  Do not use the Environment.GetCurrentDirectory or
        /// Application.StartupPath.  The reason for this is the System hijacks History team's
        /// Utility to run tests and ends up setting the App domain.
        /// </summary>
        public string BasePath
        {
            get
            {
                // Only while a debugger is attached and the app domain is not named "LCLDomain"
                // does the path move two folders up from the base directory. For example, a base
                // of ...\proj\bin\Debug\ gives ...\proj\.
                if (Debugger.IsAttached && AppDomain.CurrentDomain.FriendlyName != "LCLDomain")
                {
                    // DirectoryInfo resolves the ".." segments, so FullName returns the normalised
                    // folder path.
                    DirectoryInfo directory = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"..\\..\\"));

                    return directory.FullName;
                }
                else
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
            }
        }

        /// <summary>
        /// Returns the stored install time in local time. On the first call, when nothing is stored
        /// yet, it records the current time and returns that instead.
        /// </summary>
        public DateTime GetInstallDate()
        {
            DateTime date;
            // This UTC form of DateTime.MinValue is the default string used when the "InstallDate"
            // setting is missing, and the sentinel checked below.
            var utc = DateTime.MinValue.ToUniversalTime();

            // Date this app was installed on the device
            utc = Convert.ToDateTime(SettingsCache.GetSetting("InstallDate", utc.ToString()));
            
            date = utc.ToLocalTime();

            // Either test identifies the unset sentinel. When it matches, the current time becomes
            // the install date.
            if (date == DateTime.MinValue || utc == DateTime.MinValue.ToUniversalTime())
            {
                date = DateTime.Now;

                utc = date.ToUniversalTime();
                // Stored in UTC and turned back into local time on each read.
                SettingsCache.SetSetting("InstallDate", utc.ToString());
            }

            return date;
        }

        public string GetServiceEndpointUrl()
        {
            // Missing settings fall back to an empty string. Convert.ToString turns the stored
            // object into text, and turns a null object into an empty string.
            return Convert.ToString(SettingsCache.GetSetting("ServiceEndpointURL", string.Empty));
        }

        public void SetServiceEndpointUrl(string serviceEndpoint)
        {
            // Stores the value as given under the fixed "ServiceEndpointURL" key. The access,
            // identity and refresh token pairs below use the same pattern with their own keys.
            SettingsCache.SetSetting("ServiceEndpointURL", serviceEndpoint);
        }

        public string GetAccessToken()
        {
            return Convert.ToString(SettingsCache.GetSetting("AccessToken", string.Empty));
        }

        public void SetAccessToken(string accessToken)
        {
            SettingsCache.SetSetting("AccessToken", accessToken);
        }

        public string GetIdentityToken()
        {
            return Convert.ToString(SettingsCache.GetSetting("IdentityToken", string.Empty));
        }

        public void SetIdentityToken(string identityToken)
        {
            SettingsCache.SetSetting("IdentityToken", identityToken);
        }

        public string GetRefreshToken()
        {
            return Convert.ToString(SettingsCache.GetSetting("RefreshToken", string.Empty));
        }

        public void SetRefreshToken(string refreshToken)
        {
            SettingsCache.SetSetting("RefreshToken", refreshToken);
        }

        public bool IsUserLoggedInToSSO()
        {
            // Counts as logged in whenever the stored access token is non-empty. The token itself
            // is not checked.
            return GetAccessToken() != string.Empty;
        }


        public long? GetBmoUserID()
        {
            // A missing, empty or whitespace-only value means no user ID, so the method returns
            // null.
            if (string.IsNullOrWhiteSpace(Convert.ToString(SettingsCache.GetSetting("BmoUserID", string.Empty))))
            {
                return null;
            }

            // The setting is read a second time and parsed with Convert.ToInt32. Stored text
            // outside the Int32 range raises OverflowException here instead of returning.
            return Convert.ToInt32(SettingsCache.GetSetting("BmoUserID", string.Empty));
        }

        public void SetBmoUserID(long? bmoUserID)
        {
            // A null ID is stored as an empty string, which GetBmoUserID reads back as null.
            SettingsCache.SetSetting("BmoUserID", bmoUserID.HasValue ? bmoUserID.ToString() : string.Empty);
        }

        public string GetFirstName()
        {
            return Convert.ToString(SettingsCache.GetSetting("FirstName", string.Empty));
        }

        public void SetFirstName(string firstName)
        {
            SettingsCache.SetSetting("FirstName", firstName);
        }


        public delegate void ProgressEventHandler(string message, string CorrelationID);

        /// <summary>
        /// InitApp also subscribes OnProgress to LWDataManager.ProgressHandler, so the data
        /// engine's progress messages reach this event too.
        /// </summary>
        public event ProgressEventHandler ProgressHandler;

        protected void OnProgress(string message, string CorrelationID)
        {
            if (ProgressHandler != null)
            {
                ProgressHandler(message, CorrelationID);
            }
        }

        /// <summary>
        /// Sent with every progress message and passed to LWDataManager.Open. Set it before calling
        /// InitApp for it to tag those messages.
        /// </summary>
        public string CorrelationId { get; set; }

        /// <summary>
        /// Only stores the UI and product. InitApp must run before the service properties stop
        /// returning null.
        /// </summary>
        public AppMngr(IAppManagerUI appUI, ProductType product)
        {
            NotificationMngr = new NotificationQueue();

            _product = _hostProduct = product;
            _appUI = appUI;
        }

        /// <summary>
        /// The order matters. The data engine opens first because the performance log path, the
        /// power-user flag and the speech settings all come from LWDataManager. Console apps skip
        /// text-to-speech, the sound manager and hot keys, so those stay null.
        /// </summary>
        public void InitApp(ISplashScreen splashScreen, out string recoveryMsg, bool IsConsoleApp)
        {
            OnProgress("Initialize App Manager...", CorrelationId);

            splashScreen.UpdateStatus("Initializing data engine");
            // Each call adds the handler again, so running InitApp twice forwards each data-engine
            // message twice.
            PelteMex.LWData.LWDataManager.ProgressHandler += OnProgress;
            // recoveryMsg is whatever Open reports. A failed open stops initialisation with a
            // general Exception before anything else is built.
            if (!LWDataManager.Open(this, BasePath, out recoveryMsg, CorrelationId))
            {
                throw new Exception("Could not initialize the data manager");
            }


            // Performance monitoring
            _perfEventMngr = new PerfEventMngr();
            _perfEventMngr.add_handler(new PelteMex.AppManager.PerfEventLogger(Path.Combine(LWDataManager.WinUserPath, "PerfEvent.log")));

            // A failure here is only written to the console. _settingsCache stays null and
            // initialisation continues.
            try
            {
                _settingsCache = new SettingsCache(this);
            }
            catch (Exception)
            {
                Console.WriteLine("There was an issue loading your cache settings...");
            }

            if (!IsConsoleApp)
            {
                OnProgress("Initializing TTS Engine...", CorrelationId);
                splashScreen.UpdateStatus("Initializing TTS Engine");
                InitializeTextToSpeech(_product);
            }

            OnProgress("Initializing Actions...", CorrelationId);
            splashScreen.UpdateStatus("Initializing Actions");
            lock (myLockScriptingEngine)
            {
                // The power-user flag from the data engine decides how the action manager is
                // built.
                CreateScriptingEngine(LWDataManager.IsPowerUser);
            }

            OnProgress("Initializing Prediction...", CorrelationId);
            splashScreen.UpdateStatus("Initializing Prediction");
            _predictor = new PelteMex.Atom.Predictor();

            OnProgress("Initializing Printing...", CorrelationId);
            splashScreen.UpdateStatus("Initializing Printing");
            _printMngr = new PrintManager(this);

            OnProgress("Initializing Themes...", CorrelationId);
            splashScreen.UpdateStatus("Initializing Themes");
            // The dictionary is replaced on each InitApp call. Add throws ArgumentException if two
            // themes share a UniqueID.
            _themes = new Dictionary<Guid, Theme>();

            OnProgress("Initializing  BmsDflt Theme...", CorrelationId);
            // The first theme registered becomes the fallback that GetTheme returns for unknown
            // IDs.
            Theme theme = new BmsDfltTheme(null);
            _themes.Add(theme.UniqueID, theme);
            _defaultTheme = theme;

            OnProgress("Initializing Primary Theme...", CorrelationId);
            theme = new BmsPrimaryTheme(null);
            _themes.Add(theme.UniqueID, theme);

            OnProgress("Initializing BlackAndWhite Theme...", CorrelationId);
            theme = new BmsBlackAndWhiteTheme(null);
            _themes.Add(theme.UniqueID, theme);

            OnProgress("Initializing HighContrast Theme...", CorrelationId);
            theme = new BmsHighcontrastTheme(null);
            _themes.Add(theme.UniqueID, theme);

            OnProgress("Initializing Windows Theme...", CorrelationId);
            theme = new WindowsTheme(null);
            _themes.Add(theme.UniqueID, theme);

            OnProgress("Initializing Vivid Theme...", CorrelationId);
            theme = new VividTheme(null);
            _themes.Add(theme.UniqueID, theme);

            OnProgress("Initializing SystemPages Theme...", CorrelationId);
            theme = new SystemPagesTheme(null);
            _themes.Add(theme.UniqueID, theme);

            OnProgress("Initializing Compass Theme...", CorrelationId);
            theme = new CompassTheme(null);
            _themes.Add(theme.UniqueID, theme);

            OnProgress("Initializing Flat Theme...", CorrelationId);
            theme = new FlatTheme(null);
            _themes.Add(theme.UniqueID, theme);

            if (!IsConsoleApp)
            {
                splashScreen.UpdateStatus("Initializing Sound Engine");
                string speechVoice = LWDataManager.Settings.GetString("SpeechVoice");
                // Speech volume is always 100 here. The speech rate defaults to 0 when the setting
                // is missing.
                int speechVolume = 100;
                int speechRate = LWDataManager.Settings.GetInteger("SpeechRate", 0);
                // Each audio-cue value falls back to the matching speech value. For example, with
                // no AudioCue_Rate stored and SpeechRate 3, cueRate is 3.
                string cueVoice = LWDataManager.Settings.GetString("AudioCue_Voice", speechVoice);
                int cueVolume = LWDataManager.Settings.GetInteger("AudioCue_Volume", speechVolume);
                int cueRate = LWDataManager.Settings.GetInteger("AudioCue_Rate", speechRate);

                _soundManager = new SoundManager(IntPtr.Zero, 
                                                 speechVoice, speechVolume, speechRate, 
                                                 cueVoice, cueVolume, cueRate);
            }

            // Only the progress and splash messages are skipped for AtlasPlayer. The design
            // manager is still created below for every product.
            if (Product != ProductType.AtlasPlayer)
            {
                OnProgress("Initializing Designer...", CorrelationId);
                splashScreen.UpdateStatus("Initializing Designer");
            }

            _designManager = new DesignManager(this);

            if (!IsConsoleApp)
            {
                // Ctrl+Insert and Shift+Insert are alternate keys for Copy and Paste, and
                // Shift+Delete for Cut. Several buttons therefore have two key combinations.
                _hotKeyList = new HotKeyList
                    {
                        {Keys.Z, Keys.Control, SysButton.Undo},
                        {Keys.Y, Keys.Control, SysButton.Redo},
                        {Keys.S, Keys.Control, SysButton.Save},
                        {Keys.C, Keys.Control, SysButton.Copy},
                        {Keys.Insert, Keys.Control, SysButton.Copy},
                        {Keys.X, Keys.Control, SysButton.Cut},
                        {Keys.Delete, Keys.Shift, SysButton.Cut},
                        {Keys.V, Keys.Control, SysButton.Paste},
                        {Keys.Insert, Keys.Shift, SysButton.Paste},
                        {Keys.Tab, Keys.Shift, SysButton.SelectPrevious},
                        {Keys.Tab, Keys.None, SysButton.SelectNext},
                        {Keys.A, Keys.Control, SysButton.SelectAll},
                        {Keys.D, Keys.Control, SysButton.DeselectAll},
                        {Keys.F5, Keys.None, SysButton.Dashboard},
                        {Keys.Add, Keys.Control, SysButton.ZoomIn},
                        {Keys.Oemplus, Keys.Control, SysButton.ZoomIn},
                        {Keys.Subtract, Keys.Control, SysButton.ZoomOut},
                        {Keys.OemMinus, Keys.Control, SysButton.ZoomOut},
                        {Keys.F7, Keys.Alt, SysButton.ProjectSetup},
                        {Keys.F5, Keys.None, SysButton.Run},
                        {Keys.F5, Keys.Control, SysButton.Preview}
                    };
            }

            OnProgress("Application Manager Initialization Complete...", CorrelationId);
        }

        public AppMngr(ISplashScreen splashScreen, out string recoveryMsg, bool IsConsoleApp)
        {
            // This constructor sets neither the UI nor the product, so Product keeps its default
            // value while InitApp runs.
            InitApp(splashScreen, out recoveryMsg, IsConsoleApp);
        }

        /// <summary>
        /// Creates an AppWindow for the application without associating it with a project.
        /// </summary>
        public AppWindow CreateAppWindow(string projFileName)
        {
            // Zero position and size, no border, not a top-level window, and no title.
            return new AppWindow(this,
                                 projFileName,
                                 0, 0, 0, 0,
                                 FormBorderStyle.None,
                                 false,
                                 null);
        }

        /// <summary>
        /// Creates an AppWindow that will have the specified project associated with it.
        /// </summary>
        public AppWindow CreateAppWindow(ProjectSys.MpsManager projMngr)
        {
            // Uses the same defaults as the file-name overload: no border, not top-level, no
            // title.
            return CreateAppWindow(projMngr, FormBorderStyle.None, false, null);
        }

        /// <summary>
        /// Creates an AppWindow that will have the specified project associated with it.
        /// </summary>
        public AppWindow CreateAppWindow(ProjectSys.MpsManager projMngr, FormBorderStyle borderStyle, bool topLevelWindow, string title)
        {
            return new AppWindow(this,
                                 projMngr,
                                 0, 0, 0, 0,
                                 borderStyle,
                                 topLevelWindow,
                                 title);
        }

        /// <summary>
        /// Unknown or unregistered IDs fall back to the default theme, so the result is never null
        /// once InitApp has run.
        /// </summary>
        public Theme GetTheme(Guid themeID)
        {
            Theme theme = null;

            // TryGetValue leaves theme null on a miss, which is what triggers the fallback below.
            _themes.TryGetValue(themeID, out theme);
            if (theme == null)
            {
                return _defaultTheme;
            }

            return theme;
        }

        /// <summary>
        /// Returns false only when the key combination is already taken and overwrite is false;
        /// hotKey then holds that existing entry. Otherwise the taken combination is removed, the
        /// button's current key is removed, and the new pair is added. Passing Keys.None clears the
        /// button's key instead. For example, Ctrl+S to Copy with overwrite removes Save's Ctrl+S,
        /// removes one of Copy's keys, and adds Ctrl+S for Copy.
        /// </summary>
        public bool SetHotKey(Keys keyCode, Keys modifiers, SysButton sysBtn, bool overwrite, out HotKey hotKey)
        {
            hotKey = _hotKeyList.Find(keyCode, modifiers);
            if (hotKey != null)
            {
                if (!overwrite)
                {
                    return false;
                }
                else
                {
                    _hotKeyList.Remove(hotKey);
                }
            }

            // remove hotkey associated with sysbtn
            hotKey = _hotKeyList.Find(sysBtn);
            if (hotKey != null)
            {
                _hotKeyList.Remove(hotKey);
            }

            // add hot key if keyCode is not None
            if (keyCode == Keys.None)
            {
                hotKey = null;
                return true;
            }

            // hotKey is replaced with the newly added entry so the caller gets it back.
            hotKey = _hotKeyList.Add(keyCode, modifiers, sysBtn);
            return true;
        }

        public bool RemoveHotKey(HotKey hotKey)
        {
            return _hotKeyList.Remove(hotKey);
        }

        public HotKey FindHotKey(SysButton btn)
        {
            return _hotKeyList.Find(btn);
        }

        /// <summary>
        /// True as soon as any open window's main window reports the page as open. Windows without
        /// a main window are skipped.
        /// </summary>
        public bool IsPageOpen(int pageID)
        {
            foreach (AppWindow appWindow in _appUI.OpenWindows)
            {
                if ((appWindow.MainWindow != null) && appWindow.MainWindow.IsPageOpen(pageID))
                {
                    return true;
                }
            }
            return false;
        }

        public void SpeakAudioCue(string text)
        {
            // Uses the sound manager, which is null in console mode.
            SoundManager.SpeakAudioCue(text);
        }

        public void SpeakText(ProjectSys.MpsMediaCacheManager mngr, string text)
        {
            // Speaks asynchronously and expands slots, with no bookmarks and no finished callback.
            ProcessAndSpeakText(mngr, text, true, true, null, null);
        }

        public void SpeakText(ProjectSys.MpsMediaCacheManager mngr, string text, SoundFinishedCallback finishedCallback)
        {
            ProcessAndSpeakText(mngr, text, true, true, null, finishedCallback);
        }

        public void ProcessAndSpeakText(ProjectSys.MpsMediaCacheManager mngr, string text, bool speakAsync, bool expandSlots)
        {
            ProcessAndSpeakText(mngr, text, speakAsync, expandSlots, null, null);
        }

        public void ProcessAndSpeakText(ProjectSys.MpsMediaCacheManager mngr, string text, bool speakAsync, bool expandSlots,
            TTSBookmarkInfo bookmarkInfo, SoundFinishedCallback finishedCallback)
        {
            // Null or empty text is not spoken, but the finished callback still runs so callers
            // waiting for completion carry on.
            if (!string.IsNullOrEmpty(text))
            {
                // Bookmarks are added to the prompt only when bookmark info is supplied.
                MyPromptBuilder pb = SplitTextForSpeech(mngr, text, (bookmarkInfo != null), expandSlots);
                SoundManager.Speak(pb, speakAsync, bookmarkInfo, finishedCallback);
            }
            else
            {
                if (finishedCallback != null)
                {
                    finishedCallback();
                }
            }
        }

        public bool PlaySound(ProjectSys.MpsMediaCacheManager mngr, string soundId)
        {
            // Queues the sound without a finished callback.
            return PlaySound(mngr, soundId, true, null);
        }

        public bool PlaySound(ProjectSys.MpsMediaCacheManager mngr, string soundId, bool queue, SoundFinishedCallback finishedCallback)
        {
            if (mngr != null)
            {
                // With a media cache manager, the sound ID is mapped to its embedded file name
                // before it is checked.
                soundId = mngr.GetEmbeddedFileName(soundId);
            }

            // An empty result counts as nothing to play. The callback still runs and the method
            // returns false.
            if (string.IsNullOrEmpty(soundId))
            {
                if (finishedCallback != null)
                {
                    finishedCallback();
                }

                return false;
            }
            else
            {
                return SoundManager.PlaySound(soundId, true, queue, finishedCallback);
            }
        }

        public void SetDebugger(IAseDebugger debugger)
        {
            // Forwards to the engine created in CreateScriptingEngine.
            _scriptEngine.SetDebugger(debugger);
        }

        /// <summary>
        /// Lists the action categories that have at least one overload with the RH flag, in
        /// CategoryLists order. The break leaves only the inner overload loop; the group loop keeps
        /// running.
        /// </summary>
        public List<string> GetExpressionCategories()
        {
            List<string> categories = new List<string>();

            foreach (KeyValuePair<string, List<AseActionGroup>> kv in _actionMngr.CategoryLists)
            {
                bool found = false;
                foreach (AseActionGroup group in kv.Value)
                {
                    List<AseActions.AseAction> clist = group.OverLoads;
                    if (clist != null)
                    {
                        foreach (AseActions.AseAction action in clist)
                        {
                            if ((action.Flags & AseActionCommon.ActionFlags.RH) != 0)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }

                if (found)
                {
                    categories.Add(kv.Key);
                }
            }

            return categories;
        }

        /// <summary>
        /// Returns the prototypes of the RH-flagged overloads in one category. An unknown category
        /// gives an empty list.
        /// </summary>
        public List<string> GetExpressionPrototypes(string category)
        {
            List<AseActionGroup> actionGroups;
            List<string> prototypes = new List<string>();

            if (_actionMngr.CategoryLists.TryGetValue(category, out actionGroups))
            {
                foreach (AseActionGroup group in actionGroups)
                {
                    List<AseActions.AseAction> clist = group.OverLoads;
                    if (clist != null)
                    {
                        foreach (AseActions.AseAction action in clist)
                        {
                            if ((action.Flags & AseActionCommon.ActionFlags.RH) != 0)
                            {
                                prototypes.Add(action.Prototype);
                            }
                        }
                    }
                }
            }

            return prototypes;
        }

        /// <summary>
        /// By calling this method, you can edit the IScriptEventOwner's ScriptEvent
        /// </summary>
        /// <param name="eventOwner">The object asscociated with the script</param>
        /// <param name="editEvent">The script event you want to edit</param>
        /// <returns>True if editing succeeded</returns>
        public bool EditActionScript(IScriptEventOwner eventOwner, ScriptEvent editEvent)
        {
            // A null owner or event fails without opening the editor.
            if ((eventOwner == null) || (editEvent == null))
            {
                return false;
            }
            List<IScriptEventOwner> eventOwnerList = new List<IScriptEventOwner>();
            eventOwnerList.Add(eventOwner);
            // A single owner skips CanEditActionScript and always tells the UI the scripts are not
            // different.
            return _appUI.EditActionScript(eventOwnerList, editEvent, false);
        }

        /// <summary>
        /// Runs the same-type and same-script checks first, then edits the default event chosen by
        /// GetDefaultActionScriptEvent, passing on whether the user accepted differing scripts.
        /// </summary>
        public bool EditActionScript(List<IScriptEventOwner> eventOwnerList)
        {
            bool isDifScripts;
            if (!CanEditActionScript(eventOwnerList, out isDifScripts))
            {
                return false;
            }

            ScriptEvent editEvent = GetDefaultActionScriptEvent(eventOwnerList);
            if (editEvent == null)
            {
                return false;
            }

            return _appUI.EditActionScript(eventOwnerList, editEvent, isDifScripts);

        }

        /// <summary>
        /// By calling this method, you can determine if the IScriptEventOwners ScriptEvents
        /// </summary>
        /// <param name="eventOwnerList">The objects asscociated with the script</param>
        /// <returns>true if matching types or they dont have a script event or they have the same script event as others</returns>
        public bool CanEditActionScript(List<IScriptEventOwner> eventOwnerList, out bool isDifScripts)
        {
            // A null or empty list is refused. A single owner is always allowed, even without a
            // default event.
            isDifScripts = false;
            if ((eventOwnerList == null) || (eventOwnerList.Count == 0))
            {
                return false;
            }

            if (eventOwnerList.Count == 1)
            {
                return true;
            }

            IScriptEventOwner eventOwner0 = eventOwnerList[0];
            Type type0 = eventOwner0.GetType();
            // The first owner's default event is the reference that every other owner's matching
            // event is compared against.
            ScriptEvent type0ScriptEvent = eventOwner0.Events.Default;
            if (type0ScriptEvent == null)
            {
                return false;
            }

            bool acceptAllDifs = false;

            for (int i = 1; i < eventOwnerList.Count; i++)
            {
                IScriptEventOwner eventOwner = eventOwnerList[i];
                // Null entries after the first are skipped.
                if (eventOwner != null)
                {
                    // Must all be of the same base type
                    if (eventOwner.GetType() != type0)
                    {
                        MessageBox.Show("You can only edit multiple objects of the same kind", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
                        return false;
                    }

                    // eventOwner has the same base type, check their script.
                    // If they are different, then advise the user and get perm to proceed or cancel the edit.
                    // If they are all the same, then there's no need to warn the user.
                    if (!acceptAllDifs)
                    {
                        // Looks up the other owner's event that matches the reference. A missing
                        // event or a different script (compared ignoring case) raises the warning
                        // once. For example, scripts A, A, b warn at the third owner, and OK
                        // returns true with isDifScripts set.
                        ScriptEvent eventScript = eventOwner.Events.GetEventLike(type0ScriptEvent);
                        if ((eventScript == null) || !string.Equals(type0ScriptEvent.Script, eventScript.Script, StringComparison.OrdinalIgnoreCase))
                        {
                            if (MessageBox.Show(
                            "One or more of the Actions of the objects you are editing are not the same.  By selecting OK, you will replace all the Actions with the result of your edits.",
                            "Warning",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.OK)
                            {
                                return false;
                            }
                            else
                            {
                                isDifScripts = true;
                                acceptAllDifs = true; // No need to warn user anymore, they accepted all differences...
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Get the default script event for a list of objects suitable for editing an action script in the UI
        /// </summary>
        public ScriptEvent GetDefaultActionScriptEvent(List<IScriptEventOwner> eventOwnerList)
        {
            // Picks the first owner whose default event has a non-empty script. If none has one,
            // it returns the first non-null default event, and null when no owner has a default
            // event.
            if ((eventOwnerList == null) || (eventOwnerList.Count <= 0))
            {
                return null;
            }

            // Find the first event that has a script
            ScriptEvent retEvent = null;
            foreach (IScriptEventOwner eventOwner in eventOwnerList)
            {
                ScriptEvent eventItem = eventOwner.Events.Default;
                if (eventItem != null)
                {
                    // An event with an empty or null script is only kept if nothing has been
                    // chosen yet.
                    bool found = (eventItem.Script != null) && (eventItem.Script.Length > 0);
                    // If we already have one and this one is empty do not replace
                    if ((retEvent == null) || found)
                    {
                        retEvent = eventItem;
                    }
                    if (found)
                    {
                        break;
                    }
                }
            }

            return retEvent;
        }

        public void ExitApplication(bool turnOffDevice)
        {
            // Does nothing unless shutdown is requested and the product is Xpress or Series6.
            if (turnOffDevice && IsOnDevice())
            {
                // Now shut down the hardware
                NativeMethods.DoExitWin(9);
            }
        }

        /// <summary>
        /// Design settings are saved and tool atoms disposed before the sound manager goes, and
        /// every save runs before LWDataManager.Close. Only the design, sound and performance
        /// managers are set to null, so a second call saves settings and actions again and closes
        /// the data engine again.
        /// </summary>
        public void Shutdown()
        {
            if (_designManager != null)
            {
                _designManager.SaveUserSettings();
                // The tools' own objects end with the program: a video's holds a media player.
                foreach (DesignTool tool in _designManager.ToolList)
                {
                    if (tool.Atom != null)
                        tool.Atom.Dispose();
                }
                _designManager = null;
            }
            
            if (_soundManager != null)
            {
                _soundManager.Dispose();
                _soundManager = null;
            }

            if (_settingsCache != null)
            {
                _settingsCache.SaveSettings();
            }

            // Save actions
            if (_actionMngr != null)
            {
                _actionMngr.SaveActions();
            }

            if (_perfEventMngr != null)
            {
                _perfEventMngr.Dispose();
                _perfEventMngr = null;
            }

            LWDataManager.Close();
        }

        public bool IsOnDedicatedDevice()
        {
            // Only Xpress counts here, while IsOnDevice also includes Series6.
            return (Product == ProductType.Xpress);
        }
        public T GetSystemDialog<T>(MainWindow mainWindow) where T : IAtomSystemDialog
        {
            // The UI supplies the dialog for the given main window.
            return _appUI.GetSystemDialog<T>(mainWindow);
        }
        #region Private Methods

        private bool IsOnDevice()
        {
            return (Product == ProductType.Xpress || Product == ProductType.Series6);
        }

        /// <summary>
        /// The engine must exist first because the action store is built from its function table,
        /// and the action manager wraps that store.
        /// </summary>
        private void CreateScriptingEngine(bool isPowerUser)
        {
            _scriptEngine = new AseAtomEngine(null);

            _actionStore = new AseActionStore(_scriptEngine.FunctionTable);

            _actionMngr = new AseActionManager(_actionStore, isPowerUser);
        }

        private void InitializeTextToSpeech(ProductType product)
        {
            TextToSpeech tts = TextToSpeech.Instance;

            // The text-to-speech engine is set up from the current language's path and ISO name.
            Language currentLanguage = CultureBoss.CurrentLanguage;
            tts.InitializeLanguageCulture(CultureBoss.GetLanguagePath(currentLanguage), currentLanguage.ISOName);
        }        

        /// <summary>
        /// Adds a bookmark named "highlight#" plus the index and returns the next index. For
        /// example, idx 2 adds "highlight#2" and returns 3.
        /// </summary>
        private int AppendBookmark(MyPromptBuilder pb, int idx)
        {
            pb.AppendBookmark("highlight#" + idx.ToString());
            return idx + 1;
        }

        /// <summary>
        /// Alternates between plain text and one markup tag until nothing is left. Plain text gets
        /// a bookmark before each word, and Sound, Button and Atom tags get one each. Style tags
        /// only change how the voice speaks. The expandSlots argument is accepted but this method
        /// does not use it.
        /// </summary>
        private MyPromptBuilder SplitTextForSpeech(ProjectSys.MpsMediaCacheManager mngr, string text, bool addBookmarks, bool expandSlots)
        {
            // Remove extraneous stuff
            text = text.Replace("\n", " ");

            MyPromptBuilder pb = new MyPromptBuilder();

            int markIdx = 0;
            do
            {
                // Consume any plain text
                string txt = TextMarkupTag.ConsumeUpToTag(TextMarkupTagType.AnyTag, true, ref text);
                if ((txt != null) && (txt.Length > 0))
                {
                    AddPlainTextToSpeech(pb, txt, addBookmarks, ref markIdx);
                }

                // If there's more text, it starts with a tag
                if (text != null)
                {
                    // The remaining text starts with a tag, and ParseOne removes it from the text.
                    TextMarkupTag tag = TextMarkupTag.ParseOne(ref text);
                    switch (tag.TagType)
                    {
                        case TextMarkupTagType.Sound:
                            if (addBookmarks)
                            {
                                markIdx = AppendBookmark(pb, markIdx);
                            }
                            string sid = tag.StringValue;
                            if (mngr != null)
                            {
                                // Sound tags are mapped to the embedded file name when a media
                                // cache manager is given.
                                sid = mngr.GetEmbeddedFileName(sid);
                            }
                            pb.AppendSound(sid);
                            break;
                        case TextMarkupTagType.Button:
                            if (addBookmarks)
                            {
                                markIdx = AppendBookmark(pb, markIdx);
                            }
                            // A button's label is spoken as plain text under one bookmark, without
                            // a bookmark per word.
                            AddPlainTextToSpeech(pb, tag.StringValue, false, ref markIdx);
                            break;
                        case TextMarkupTagType.Atom:
                            if (addBookmarks)
                            {
                                markIdx = AppendBookmark(pb, markIdx);
                            }
                            pb.AppendText(tag.StringValue);
                            break;
                        case TextMarkupTagType.Code:
                            string evalResult;
                            try
                            {
                                if (_appUI.CurrentWindow != null)
                                {
                                    // Code tags are evaluated by the current window's main window
                                    // and the result is spoken. With no current window the tag
                                    // adds nothing.
                                    evalResult = _appUI.CurrentWindow.MainWindow.EvaluateExpression(tag.CodeValue, null).ToString();
                                    if ((evalResult != null) && (evalResult.Length > 0))
                                    {
                                        AddPlainTextToSpeech(pb, evalResult, false, ref markIdx);
                                    }
                                }
                            }
                            catch
                            {
                                evalResult = null;
                            }
                            break;
                        case TextMarkupTagType.Silence:
                            // Silence uses the tag's integer value.
                            pb.AppendSilence(tag.IntValue);
                            break;
                        case TextMarkupTagType.Voice:
                            pb.AppendSpeechStyle(MyPromptItemType.Voice, tag.StringValue);
                            break;
                        case TextMarkupTagType.Volume:
                            pb.AppendSpeechStyle(MyPromptItemType.Volume, tag.IntValue);
                            break;
                        case TextMarkupTagType.Speed:
                            pb.AppendSpeechStyle(MyPromptItemType.Speed, tag.IntValue);
                            break;
                        case TextMarkupTagType.Pitch:
                            pb.AppendSpeechStyle(MyPromptItemType.Pitch, tag.IntValue);
                            break;
                        case TextMarkupTagType.Emph:
                            // Emph and Spell tags carry a bool, where true starts the style and
                            // false ends it.
                            pb.AppendSpeechStyle(tag.BoolValue ? MyPromptItemType.Emphasis : MyPromptItemType.EndEmphasis, 0);
                            break;
                        case TextMarkupTagType.Spell:
                            pb.AppendSpeechStyle(tag.BoolValue ? MyPromptItemType.Spell : MyPromptItemType.EndSpell, 0);
                            break;
                        case TextMarkupTagType.Context:
                            pb.AppendSpeechContext(tag.MPIContextValue);
                            break;
                        case TextMarkupTagType.EndContext:
                            pb.AppendSpeechStyle(MyPromptItemType.EndContext, 0);
                            break;
                        case TextMarkupTagType.EndPitch:
                            pb.AppendSpeechStyle(MyPromptItemType.EndPitch, 0);
                            break;
                        case TextMarkupTagType.EndSpeed:
                            pb.AppendSpeechStyle(MyPromptItemType.EndSpeed, 0);
                            break;
                        case TextMarkupTagType.EndVoice:
                            pb.AppendSpeechStyle(MyPromptItemType.EndVoice, 0);
                            break;
                        case TextMarkupTagType.EndVolume:
                            pb.AppendSpeechStyle(MyPromptItemType.EndVolume, 0);
                            break;
                        case TextMarkupTagType.SpeechEffect:
                            pb.AppendSpeechEffect(tag.StringValue);
                            break;
                    }
                }
            }
            while (text != null);

            return pb;
        }

        private void AddPlainTextToSpeech(MyPromptBuilder pb, string text, bool addBookmarks, ref int markIdx)
        {
            // Builds chunks that start at a word's first character and include the non-word
            // characters after it. Each chunk is appended before the next word begins, with a
            // bookmark ahead of each word. For example, "Hi, there" gives bookmark 0, "Hi, ",
            // bookmark 1, "there".
            bool inWord = false;
            string defPron = "";
            for (int ndx = 0; ndx < text.Length; ndx++)
            {
                if (LWDataManager.IsWordCharacter(text[ndx]))
                {
                    if (inWord)
                    {
                        defPron += text[ndx].ToString();
                    }
                    else
                    {
                        // Text before the first word, such as a leading space, is appended on its
                        // own before that word's bookmark.
                        if (defPron.Length > 0)
                        {
                            pb.AppendText(defPron);
                        }
                        if (addBookmarks)
                        {
                            markIdx = AppendBookmark(pb, markIdx);
                        }
                        defPron = text.Substring(ndx, 1);
                        inWord = true;
                    }
                }
                else
                {
                    inWord = false;
                    defPron += text[ndx].ToString();
                }
            }

            // Appends whatever is still pending once the loop ends, since no following word
            // triggered it.
            if (defPron.Length > 0)
            {
                pb.AppendText(defPron);
            }
        }
        #endregion            


        public void Clear()
        {
            // Only the display name is reset; every service stays as it is.
            ProjectDisplayName = null;
        }
    }
}
