#region Namespaces

using System;
using System.IO;
using System.Collections.Generic;

using PelteMex.AppManager;
using PelteMex.AtlasCore.AppManager;
using PelteMex.Interfaces;
using PelteMex.Prediction;
using ProjectSys;

using LemmaBoss = Charity.LemmaBoss;
using Parteme = Charity.Parteme;
using System.Diagnostics;

#endregion Namespaces

namespace PelteMex.LWData
{
    public static class LWDataManager
    {
        #region Public Symbol Categories

        public const string RootSymbolCategory = "1c0b77a6-4a57-480c-8d55-0ffcfe4096eb";
        public const string ImportedTagLabel = "Imported";

        public const string ImportedSymbolsCategoryLabel = "Imported Symbols";
        public const string ImportedSymbolsCategory = "2372d66c-b357-478f-92ae-08bcdfc5da45";

        #endregion
        #region Data Files

        const string settingsName = "Settings.Data";
        const string designSettingsName = "DesignSettings.Data";
        const string usageName = "Usage.Counts";
        const string imgCacheName = "ImageCache.Data";
        const string heritageRecordingsName = "Recordings.Data";
        const string heritageName = "Heritage.Data";
        const string heritageDefinitionsName = "Definitions.Data";
        const string _currentUserFileSig = "MeMeMe.Me";
        const string _badFileChars = "*|\\/:\"<>?";

        #endregion // Data Files

        #region Initializer Methods

        static System.IO.DirectoryInfo _defaultUserDirectory = null;

        static private object MyLock = new Object();

        /// <summary>
        /// Exposed to the shell for app path discovery before app data manager is initialized.
        /// </summary>
        public static ApplicationPathMngr ApplicationPathMngr { get; set; }

        /// <summary>
        /// Propagates the ApplicationPath property exposed by ApplicationPathMngr.
        /// </summary>
        public static string ApplicationPath
        {
            // Empty until a path manager is set, which Open does on first use.
            get
            {
                if (ApplicationPathMngr == null) { return string.Empty; }
                return ApplicationPathMngr.ApplicationPath;
            }
        }

        /// <summary>
        /// Current User Path
        /// XUAtlas initializes userPath to null and this setting doesn't
        /// matter because XUAtlasShell won't run until userManaement form
        /// exits.  At the point in which peltemexapp calls Open the user path
        /// will be set.  If I implemented some sort of accessing so that if
        /// LWData is asked to do things that require File access, it would
        /// have null filenames passed in, it would cause the current code
        /// to blow up.
        /// </summary>
        private static string userPath;

        /// <summary>
        /// UserPath property.
        /// </summary>
        public static string UserPath { get { return userPath; } }

        /// <summary>
        /// Return where we store user profiles.
        /// </summary>
        public static string WinUserPath
        {
            get
            {
                if (ApplicationPathMngr == null) { return string.Empty; }
                return ApplicationPathMngr.WinUserPath;
            }
        }

        private static string DefaultUserDirectoryPath
        {
            get
            {
                if (ApplicationPathMngr == null) { return string.Empty; }
                return ApplicationPathMngr.DefaultUserDirectoryPath;
            }
        }

        private static string _designUserPath;
        /// <summary>
        /// Return the app design folder.
        /// </summary>
        public static string DesignUserPath { get { return _designUserPath; } }

        /// <summary>
        /// Return the username of the current user.
        /// </summary>
        public static string CurrentUser { get { return _currentUser; } }

        public static IDictionaryBoss DictionaryManager { get { return heritageBoss; } }

        public static LanguageBoss LanguageManager { get { return languageBoss; } }

        public static LemmaBoss ActiveLemmaBoss { get { return LanguageManager.ActiveLemmaBoss; } }

        public static FontListCache FontListCache;

        public static UserSettings Settings { get { return settings; } set { settings = value; } }

        public static UserSettings DesignSettings { get { return designSettings; } }

        public static UsageCounts Usage { get { return usage; } }

        public static SpellChecker SpellCheck { get { return spellCheck; } }

        public static ImageCacheManager ImageCache { get { return imageCache; } }

        /// <summary>
        /// The prediction engine: lexicon and n-grams
        /// </summary>
        public static PredictBoss Predictor { get { return predictBoss; } }

        public static LanguageID CurrentLanguageID { get { return CultureBoss.CurrentLanguageID; } }

        static UserSettings settings;

        static UserSettings designSettings;

        static UsageCounts usage;

        static SpellChecker spellCheck;

        static ImageCacheManager imageCache;

        static PredictBoss predictBoss;

        static IDictionaryBoss heritageBoss;

        static LanguageBoss languageBoss;

        static string _currentUser;

        static int _privilegeLevel;

        /// <summary>
        /// Return the privilige level (currently 0 or 1) of the current user.
        /// </summary>
        public static int PrivilegeLevel { get { return _privilegeLevel; } }

        /// <summary>
        /// Return true if the current user is a power user (PrivilegeLevel > 0).
        /// </summary>
        public static bool IsPowerUser { get { return _privilegeLevel > 0; } }

        #endregion // Initializer Methods

        #region Progress Event

        public delegate void ProgressEventHandler(string message, string correlationId);
        public static event ProgressEventHandler ProgressHandler;
        public static void OnProgress(string message, string correlationId)
        {
            // Progress is raised only when a correlation id is given, so calls with an empty id
            // report nothing.
            if ((!string.IsNullOrEmpty(correlationId)) && (ProgressHandler != null))
            {
                ProgressHandler(message, correlationId);
            }
        }

        #endregion

        #region Multiple Users Support Methods

        /* How We Store MultipleUsers:
         * User Folder Path: C:\Program Files\PelteMex\XUAtlas4\User\
         *      (ApplicationPath + relative path "..\User").
         * A folder for each user in the _userPath folder: [in the above example]
         *      C:\Program Files\PelteMex\XUAtlas4\User\FirstSample.User
         *      C:\Program Files\PelteMex\XUAtlas4\User\SecondSample.User
         * For each user path, we will have a file called _currentUserFileSig
         * that indicates that that user's settings are the current settings.
         *      C:\Program Files\PelteMex\XUAtlas4\User\FirstSample.User\MeMeMe.Me
         * This file is like an icky little sticky -- it marks the current user.
         * AppData only opens the user folder which has that specific file.
         * To enable multiple users, we just rely on the presence or absence of
         * the user's "MeMeMe" file.
         * Additionally, the currently-running user is stored in local state for faster access,
         * so be sure to keep that up to date when editing the file system.
         */

        /*
         * Function: DiscoverCurrentUser
         * Opens first user available.
         * Returns the user path of the current user, or null if an error occurred.
         */

        static string UserNameToPath(string userName)
        {
	// UserNameToPath returns null only when WinUserPath is null; callers below test for that.
	if(WinUserPath == null)
	{
System.Console.WriteLine("_windUserPath was null...");
		return null;
	}
            return Path.Combine(WinUserPath, userName);
        }

        static public List<string> GetUsers()
        {
            string[] paths = Directory.GetDirectories(WinUserPath);

            List<string> userList = new List<string>();
            for (int u = 0; u < paths.Length; ++u)
            {
                string userName = Path.GetFileName(paths[u]);

                if (string.Equals("Default.User", userName, StringComparison.OrdinalIgnoreCase))
                    continue; //we never show the default users to the user, so ignore it here

                if (IsUserPath(paths[u]))
                    userList.Add(userName);
            }

            // Returns null, not an empty list, when no user folder exists; callers check for both.
            if (userList.Count == 0)
                return null;

            return userList;
        }

        static bool IsUserPath(string fullPath)
        {
            // The check is case-sensitive, unlike the Default.User test above, so "x.user" is not
            // taken as a user folder.
            return fullPath.EndsWith(".User");
        }

        static bool InitDesignFiles()
        {
            string srcPath = Path.Combine(ApplicationPath, "Design");
            return RecursiveFileCopy(srcPath, _designUserPath, false);
        }

        /// <summary>
        /// Find an initial user folder to load:
        /// If no users are created, copies the default user.
        /// If there is a current user folder, loads that.
        /// Otherwise, loads the first user folder available.
        /// </summary>
        static string DiscoverCurrentUser()
        {
            // Stays true unless First.User was just created. A new user is already a full copy of
            // Default.User, so the extra copy below is only needed for an existing user.
            bool addFileRequired = true;
            List<string> users = GetUsers();
            if ((users == null) || (users.Count == 0))
            {
                AddUser("First.User");

                addFileRequired = false;
                users = new List<string>(new string[] { "First.User" });
            }

            _currentUser = null;
            foreach (string user in users)
            {
                if (IsUserCurrent(user))
                {
                    _currentUser = user;
                    break;
                }
            }
            if (_currentUser == null)
            {   //couldn't find a user already marked as current, so get any user and set that one to current
                SetCurrentUser(users[0]);
            }

            string fullPaht = UserNameToPath(_currentUser);
            if (addFileRequired && !string.IsNullOrEmpty(fullPaht))
            {   //add sign file
                // The contents of Default.User dir contains startup prefs as well as the default vocabulary
                // thus it is an abuse of terminology to refer to the 'Default User'. Default.User is used
                // originally due to the User Manager presenting a pop-up state on start-up to basically every
                // user.  The Default user is photo-friendly, showing all the vocabulary the App is capable
                // of speaking.
                //
                // Therefore it is appropriate to be copying Default.User into the to be defaulted user folder.
                RecursiveFileCopy(_defaultUserDirectory.FullName, fullPaht, false);
            }

            return fullPaht;
        }

        static bool IsUserCurrent(string user)
        {
            string fullPath = UserNameToPath(user);
            if (fullPath == null) { return false; }

            fullPath = Path.Combine(fullPath, _currentUserFileSig);
            return File.Exists(fullPath);
        }

        static void CreateCurrentSigFile(string userName)
        {
            string fullPath = UserNameToPath(userName);
            fullPath = Path.Combine(fullPath, _currentUserFileSig);
            // Creates an empty marker file and closes it at once; only its presence matters.
            if (!File.Exists(fullPath))
                File.Create(fullPath).Close();
        }

        static public void EnsureCurrentSigFile(string userName)
        {
            if (!IsUserCurrent(userName))
                CreateCurrentSigFile(userName);
        }

        static void DeleteCurrentSigFile(string userName)
        {
            string fullPath = UserNameToPath(userName);
            fullPath = Path.Combine(fullPath, _currentUserFileSig);
            if (File.Exists(fullPath))
                File.Delete(fullPath);
        }

        static public bool AddUser(string userName)
        {
            if (UserExists(userName))
                return false;  //already exists

            // A plain file with the user's name also blocks creation, so a new user never
            // overwrites an existing path.
            string path = UserNameToPath(userName);
            if (path == null || Directory.Exists(path) || File.Exists(path))
                return false;

            string defaultFolder = _defaultUserDirectory.FullName;

            return RecursiveFileCopy(defaultFolder, path, false);
        }

        static public bool UserExists(string userName)
        {
            List<string> userList = GetUsers();
            if (userList == null)
                return false;

            return userList.Contains(userName);
        }

        static public bool DeleteUser(string userName)
        {
            if (!UserExists(userName))
                return false;  //not found

            // The current user's folder is held open by the loaded data files, so it is refused
            // here.
            if (userName == _currentUser)
                return false;  //can't delete current user

            string path = UserNameToPath(userName);

            return RecursiveFileDelete(path);
        }

        static public bool CopyUser(string srcName, string destName)
        {
            if (!UserExists(srcName) || UserExists(destName))
                return false;

            // The destination must not exist at all, so copying never merges into another folder.
            string srcPath = UserNameToPath(srcName);
            string destPath = UserNameToPath(destName);
            if (destPath == null || Directory.Exists(destPath) || File.Exists(destPath))
                return false;

            return RecursiveFileCopy(srcPath, destPath, false);
        }

        static public bool RenameUser(string userName, string newName)
        {
            if (!UserExists(userName) || UserExists(newName))
                return false;

            try
            {
                // The marker file moves with the folder, so a renamed current user stays current;
                // only the cached name needs updating.
                Directory.Move(UserNameToPath(userName), UserNameToPath(newName));
            }
            catch
            {
                return false;
            }

            if (_currentUser == userName)
                _currentUser = newName;

            return true;
        }

        static public bool SwitchToUser(AppMngr appMgr, string newUser, out string recoveryMessage)
        {
            recoveryMessage = null;

            if (newUser == _currentUser)
                return false;
            if (!UserExists(newUser))
                return false;

            // Data files are closed before the marker moves, so nothing is still open on the old
            // folder; Open then reloads everything from the new user folder.
            CloseDataFiles();
            SetCurrentUser(newUser);
            Open(appMgr, appMgr.BasePath, out recoveryMessage, string.Empty);

            return true;
        }
        #endregion // Multiple Users Support Methods

        #region File Management Methods

        /// <summary>
        /// Note: we might make this asynchronous.
        /// </summary>
        static bool RecursiveFileCopy(string sourceFolder, string destFolder, bool overwrite)
        {
            try
            {
                if (!Directory.Exists(destFolder))
                    Directory.CreateDirectory(destFolder);

                if (!Directory.Exists(sourceFolder))
                {
                    // I.E. UI-293
                    // I don't know what is missing but reinstalling works
                    // to fix it.  There is huge repetition of permission
                    // matrix for the PelteMex special folders - a privulege
                    // and entire framework unto itself.
                    //
                    // The exception is never seen but going ahead with all the
                    // bandwidth already installed simply yields and error that does not
                    // reveal the actual exception.  This is also the same behavior in
                    // 4.8 though.
                    //
                    // During install we do not install symbols as they are a big task
                    // most clients pre-buy their symbols, etc.

                    return false;
                }

                string[] files = Directory.GetFiles(sourceFolder);
                foreach (string file in files)
                {
                    string fname = Path.GetFileName(file);
                    string destFile = Path.Combine(destFolder, fname);
                    try
                    {
                        // With overwrite false, File.Copy throws for a file that already exists;
                        // the catch below makes that a silent skip.
                        File.Copy(file, destFile, overwrite);
                    }
                    catch
                    {
                        //don't freak out if one file fails...
                    }
                }

                string[] folders = Directory.GetDirectories(sourceFolder);
                foreach (string folder in folders)
                {
                    string name = Path.GetFileName(folder);
                    string dest = Path.Combine(destFolder, name);
                    RecursiveFileCopy(folder, dest, overwrite);
                }
            }
            catch                
            {
                //silently ignore this copy failiure
            }

            return true;
        }

        /// <summary>
        /// Note: we might make this asynchronous.
        /// </summary>
        static bool RecursiveFileDelete(string srcPath)
        {
            if (!Directory.Exists(srcPath))
                return false; //already doesn't exist

            try { Directory.Delete(srcPath, true); }  //true means recursive delete everything in the folder
            catch { return false; }

            return true;
        }
        #endregion // File Management Methods

        #region Initialization Methods

        /// <summary>
        /// Deletes the marker file from every listed user before writing the new one, so at most
        /// one user folder is marked current. Default.User is never listed, so a marker there is
        /// left alone. Returns false, without touching any marker, when the name is not a listed
        /// user.
        /// </summary>
        static bool SetCurrentUser(string userName)
        {
            if (WinUserPath == null)
                return false;

            List<string> userNameList = GetUsers();
            if ((userNameList == null) || !userNameList.Contains(userName))
                return false;

            foreach (string user in userNameList)
                DeleteCurrentSigFile(user);

            CreateCurrentSigFile(userName);
            _currentUser = userName;
            return true;
        }

        /// <summary>
        /// Open method generates the sorted action catalog.
        /// </summary>
        public static bool Open(AppMngr appMgr, string path, out string recoveryMessage, string correlationId)
        {
            if (ApplicationPathMngr == null)
            {
                ApplicationPathMngr = new ApplicationPathMngr();
                ApplicationPathMngr.InitPaths(path);
            }

            recoveryMessage = null;
            bool isAttached = false;

            // Determine if our process has the visual studio debugger attached.
            isAttached = Debugger.IsAttached;
            // Determine if we are running within the LCL application unit test
            // in which case we will determine our path distinctly from the
            // core application.
            var lclDomain = AppDomain.CurrentDomain.FriendlyName;
            // Inside this app domain the debugger path adjustment is switched off even when a
            // debugger is attached.
            if (string.Equals(lclDomain, "LCLDomain"))
                isAttached = false;

            // If we've loaded off of the build path, which is not good for
            // TFS development we need to do an up a level to get out of bin.
            // Note: This may be pointless since on the developers machine
            // they could possibly be running debug and have the directory 
            // already accurately mapped.  Regardless of the isAttached
            // if bin is already in the path, we are going to assume the debugger
            // is attached and its the wrong path.
            if (isAttached)
            {
                // Any path containing "bin" is moved up one level when a debugger is attached.
                if (path.Contains(@"bin"))
                    path = Path.GetFullPath(path + @"\..\");
            }

            OnProgress(@"App Manager Design Path..", correlationId);
            _designUserPath = Path.Combine(WinUserPath, "Design");

            OnProgress(@"App Manager Create Default.User Path", correlationId);
            _defaultUserDirectory = new DirectoryInfo(DefaultUserDirectoryPath);

            OnProgress(@"App Manager Create Default App Path...", correlationId);
            // A missing Default.User folder stops startup; users and recovery both copy from it.
            if (!_defaultUserDirectory.Exists)
                throw new Exception("Path " + _defaultUserDirectory.FullName + " not found!");

            // The default folder must itself end in ".User".
            if (!IsUserPath(_defaultUserDirectory.FullName))
                throw new Exception("Default User Path " + _defaultUserDirectory.FullName + " is not a valid user path!");

            try
            {
                OnProgress("Init Design Files", correlationId);
                InitDesignFiles();  //copy design files for admin-mode editting
            }
            catch (Exception e)
            {
                Console.WriteLine(@"Init Design Files:" + e);
            }

            try
            {
                OnProgress(@"App Manager Discover Current User.", correlationId);
                // Any exception here leaves userPath unchanged, and later loads combine file names
                // with it.
                userPath = DiscoverCurrentUser();
            }
            catch (Exception e)
            {
                Console.WriteLine(@"App Manager Discover Current User." + e);
            }

            // The only way the privilege level is raised; it is never lowered here, even on a
            // later Open.
            if (File.Exists(@"C:\poweruser.txt"))
                _privilegeLevel = 1;

            // Culture setup and settings loading run under the lock, in this order: app manager,
            // capabilities, initialize, settings file, then language settings, which override the
            // capabilities set earlier.
            lock (MyLock)
            {
                try
                {
                    OnProgress(@"App Manager Discover Culture Boss.", correlationId);
                    CultureBoss.AppManager = appMgr;
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"App Manager Discover Culture Boss:" + e);
                }

                try
                {
                    OnProgress(@"App Manager Discover Culture Boss Set Capabilities.", correlationId);
                    CultureBoss.SetCapabilities(ApplicationPath, userPath); //set DYNATalk capabilities
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"Discover Culture Boss:" + e);
                }

                try
                {
                    OnProgress(@"App Manager Discover Culture Boss Initialize", correlationId);
                    CultureBoss.Initialize(LanguageID.English);
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"Discover Culture Boss:" + e);
                }
                try
                {
                    OnProgress(@"App Manager Open Settings", correlationId);
                    // Only a false return closes everything and fails the open; an exception is
                    // logged and opening continues.
                    if (!OpenSettings(ref recoveryMessage)) { Close(); return false; }
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"App Manager Open Settings:" + e);
                }


                try
                {
                    OnProgress(@"App Manager - Load Settings", correlationId);
                    CultureBoss.LoadSettings(); //load settings for first language, override capabilities set earlier
                }
                catch (Exception e)
                {
                    Console.WriteLine(@"Load Settings:" + e);
                }
            }

            try
            {
                OnProgress(@"App Manager - Font List Cache", correlationId);
                FontListCache = new FontListCache();
            }
            catch (Exception e)
            {
                Console.WriteLine(@"FontListCache Exception:" + e);
            }

            try
            {
                OnProgress(@"App Manager - Open Core Data Files", correlationId);
                // Same rule: a false return fails the open, an exception is only logged.
                if (!OpenCoreDataFiles(ref recoveryMessage)) { Close(); return false; }
            }
            catch (Exception e)
            {
                Console.WriteLine(@"OpenCoreDataFiles Exception:" + e);
            }

            try
            {
                OnProgress(@"App Manager -Open Core Data Files", correlationId);
                // Usage counts are recovered like settings, but their result never stops the open.
                TryWithRecovery(usageName, new DataFileLoader(LoadUsage), ref recoveryMessage);
            }
            catch (Exception e)
            {
                Console.WriteLine(@"App Manager -Open Core Data Files:" + e);
            }

            OnProgress(@"Open Spell Checker", correlationId);
            spellCheck = new SpellChecker();

            OnProgress(@"Open Prediction Engine...", correlationId);
            predictBoss = new PredictBoss();
            predictBoss.InitializeBasicPrediction(CultureBoss.GetPredictionPath(null));

            OnProgress(@"Open Heritage Definition.", correlationId);
            string tmpDbPath = Path.Combine(ApplicationPath, heritageDefinitionsName);
            // Without the definitions file a dummy dictionary is used, so DictionaryManager is
            // never left null after Open reaches this point.
            if (File.Exists(tmpDbPath))
            {
                OnProgress(@"App Manager New Heritage Boss.", correlationId);
                heritageBoss = new HeritageBoss();

                OnProgress(@"App Manager Init Heritage Boss.", correlationId);
                heritageBoss.Initialize(tmpDbPath, Path.Combine(ApplicationPath, heritageRecordingsName));
            }
            else
            {
                heritageBoss = new DummyDictionary();
            }

            try
            {
                string LANGUAGE_EXT = ".library";
                
                // The Player product loads its language files from the .plibrary files
                // instead of the .library files.
                
                if (appMgr.Product == ProductType.AtlasPlayer)
                {
                    LANGUAGE_EXT = ".plibrary";
                    SymbolDataManager.UseLastFoundSymbolFolder = true;
                }
                
                OnProgress(@"App Manager New Language Boss.", correlationId);
                languageBoss = new LanguageBoss(LANGUAGE_EXT);
                OnProgress(@"App Manager Init. Language Boss.", correlationId);
                languageBoss.Initialize(ApplicationPath, userPath);
            }
            catch (Exception e)
            {
                Console.WriteLine(@"App Manager -Open Core Data Files:" + e);
            }


            return true;
        }

        delegate bool DataFileLoader();

        private static bool OpenSettings(ref string recoveryMsg)
        {
            if (!TryWithRecovery(settingsName, new DataFileLoader(LoadSettings), ref recoveryMsg))
                return false;

            // Design settings get no recovery: a false return or exception simply yields false.
            // Because OpenSettings passes that on, Open will Close everything and report failure.
            return TryWithoutRecovery(designSettingsName, new DataFileLoader(LoadDesignSettings), ref recoveryMsg);
        }

        private static bool OpenCoreDataFiles(ref string recoveryMsg)
        {
            if (!TryWithRecovery(imgCacheName, new DataFileLoader(LoadImageCache), ref recoveryMsg))
                return false;

            return true;
        }

        static bool LoadSettings()
        {
            // The previous instance is closed before reopening; on an exception the field is left
            // null and the exception rethrown so TryWithRecovery sees the failure.
            if (settings != null)
                settings.Close();

            try
            {
                settings = new UserSettings();
                return settings.Open(Path.Combine(userPath, settingsName));
            }
            catch
            {
                if (settings != null)
                    settings.Close();
                settings = null;
                throw;
            }
        }

        private static bool LoadDesignSettings()
        {
            if (designSettings != null)
                designSettings.Close();

            try
            {
                designSettings = new UserSettings();
                return designSettings.Open(Path.Combine(DesignUserPath, designSettingsName));
            }
            catch
            {
                if (designSettings != null)
                    designSettings.Close();
                designSettings = null;
                throw;
            }
        }

        static bool LoadImageCache()
        {
            return true;
        }

        static bool LoadUsage()
        {
            // Unlike the settings loaders, success here does not depend on a return value; only an
            // exception signals failure.
            if (usage != null)
                usage.Close();

            try
            {
                usage = new UsageCounts();
                usage.Open(Path.Combine(userPath, usageName));
                return true;
            }
            catch
            {
                if (usage != null)
                    usage.Close();
                usage = null;
                throw;
            }
        }

        /// <summary>
        /// Runs the loader once and, if it returns false or throws, names the file in the recovery
        /// message, replaces the file with the Default.User copy and runs the loader a second time.
        /// The second call has no try, so an exception from it reaches the caller, and the result
        /// of RecoverFile is not checked.
        /// </summary>
        static bool TryWithRecovery(string fileName, DataFileLoader fn, ref string recoveryMsg)
        {
            bool attemptToRecoverAndReloadTheFile = false;
            bool loadOK = true;
            try
            {
                if (!fn())
                {
                    attemptToRecoverAndReloadTheFile = true;
                }
            }
            catch
            {
                attemptToRecoverAndReloadTheFile = true;
            }


            if (attemptToRecoverAndReloadTheFile)
            {
                // Note the file that is going to be recovered
                AddFileToRecoveryMsg(ref recoveryMsg, fileName);

                // Attempt the copy over the corrupt file.
                RecoverFile(userPath, fileName);

                // We are going to reattempt to open the file and see if copying over the original
                // sorted out the issue.
                if (!fn())
                {
                    loadOK = false;
                }
            }

            return loadOK;
        }

        // It is logically reasonable to attempt to fix/recovery files that are not
        // a required part of the application launch.  However if these files still
        // fail to launch, its equally reasonable for the application to simply proceed.
        static bool TryWithoutRecovery(string fileName, DataFileLoader fn, ref string recoveryMsg)
        {
            bool loadOK = true;
            try
            {
                if (!fn())
                {
                    loadOK = false;
                }
            }
            catch
            {
                loadOK = false;
            }

            return loadOK;

        }

        const string _initialRecoveryMessage = "The following files were corrupt and repaired while loading.  You may want to restore from a previous backup.";
        static void AddFileToRecoveryMsg(ref string recoveryMsg, string fileName)
        {
            // The heading is added once, before the first file; each damaged file then adds its
            // own line.
            if (recoveryMsg == null)
                recoveryMsg = _initialRecoveryMessage;
            recoveryMsg += "\n" + fileName;
        }

        /// <summary>
        /// Wipes out current file (with a backup) and replaces it with copy from the default user.
        /// </summary>
        static bool RecoverFile(string path, string fileName)
        {
            //copy current file to a backup...
            string backupFileName = Path.Combine(path, fileName + ".bad");
            if (File.Exists(backupFileName))
                File.Delete(backupFileName);
            string badFile = Path.Combine(path, fileName);
            if (File.Exists(badFile))
            {
                File.Copy(badFile, backupFileName);

                //delete existing file...
                File.Delete(badFile);
            }

            //copy default file...
            string goodFile = Path.Combine(_defaultUserDirectory.FullName, fileName);
            if (!File.Exists(goodFile))
                return false;    //no recovery file!

            try
            {
                File.Copy(goodFile, badFile);
            }
            catch
            {
                return false;
            }

            return true;
        }

        #endregion // Initialization Methods

        #region Shutdown Methods

        public static void Close()
        {
            Close(false);
        }

        public static void CloseDataFiles()
        {
            Close(true);
        }

        /// <summary>
        /// Every open object is closed and its field set to null, so Close can be called twice. The
        /// prediction engine is only dropped, not closed.
        /// </summary>
        private static void Close(bool keepPageHistory)
        {
            // Get everything closed, finished flushed, and freed.
            if (settings != null)
            {
                settings.Close();
                settings = null;
            }

            if (designSettings != null)
            {
                designSettings.Close();
                designSettings = null;
            }

            if (usage != null)
            {
                usage.Close();
                usage = null;
            }

            if (heritageBoss != null)
            {
                heritageBoss.Close();
                heritageBoss = null;
            }

            if (languageBoss != null)
            {
                languageBoss.Close();
                languageBoss = null;
            }

            if (spellCheck != null)
            {
                spellCheck.Close();
                spellCheck = null;
            }

            if (imageCache != null)
            {
                imageCache.Close();
                imageCache = null;
            }

            if (predictBoss != null)
            {
                predictBoss = null;
            }
        }
        #endregion // Shutdown Methods

        #region Public Utility Methods

        /// <summary>
        /// Expects settings, usage and languages to be open; it is not checked here.
        /// </summary>
        static public void FlushAll()
        {
            settings.Flush();
            usage.Flush();
            languageBoss.Flush();
        }

        /// <summary>
        /// Return the path to the user folder designated by the pathName, and
        /// create a new folder if it doesn't exist.
        /// If the path couldn't be found or created, return null.
        /// </summary>
        public static string UserSubpath(string pathName)
        {
            // Returns null for a null name, a missing user folder, or a folder that cannot be
            // created for I/O or access reasons; an existing folder is returned as is.
            if (pathName == null || !Directory.Exists(UserPath))
                return null;

            string finalPath = Path.Combine(UserPath, pathName);
            if (!Directory.Exists(finalPath))
            {
                try
                {
                    if (Directory.CreateDirectory(finalPath) == null)
                        return null;
                }
                catch (IOException) { return null; }
                catch (UnauthorizedAccessException) { return null; }
            }

            return finalPath;
        }

        #endregion // Public Utility Methods

        #region Symbolate

        /// <summary>
        /// Return true if the word belongs to the kind of words chosen for symbolating.
        /// </summary>
        static bool WordMatchesSymbolateType(string word, SymbolateWordType wordsToSymbolate,
            List<string> wordList)
        {
            if (string.IsNullOrEmpty(word))
                return false;

            switch (wordsToSymbolate)
            {
                case SymbolateWordType.All:
                    // Every non-empty word matches; an empty word was already rejected above.
                    return true; // never false, so skip culture look up

                case SymbolateWordType.Nouns:
                    return WordMatchesPOS(word, PartOfSpeech.Noun);

                case SymbolateWordType.Verbs:
                    return WordMatchesPOS(word, PartOfSpeech.Verb);

                case SymbolateWordType.Adjectives:
                    return WordMatchesPOS(word, PartOfSpeech.Adjective);

                case SymbolateWordType.ContentWords:
                    return WordMatchesPOS(word, PartOfSpeech.Noun) || WordMatchesPOS(word, PartOfSpeech.Verb) || WordMatchesPOS(word, PartOfSpeech.Adjective);

                case SymbolateWordType.NonCommonWords:
                    // The common word list is fixed English text and does not follow the current
                    // language.
                    return !WordsOnList(word, CommonWordList());

                case SymbolateWordType.WordsOnList:
                    // A null list matches nothing here, so WordsNotOnList with a null list matches
                    // every word.
                    return WordsOnList(word, wordList);

                case SymbolateWordType.WordsNotOnList:
                    return !WordsOnList(word, wordList);
            }

            // Reached only for a type not handled by a case above.
            return false;
        }

        /// <summary>
        /// Return the culture-specific common words if persent in culture LWD,
        /// in this case we want the raw strings in this culture, not the formatted
        /// lexicon entries.
        /// </summary>
        private static List<string> CommonWordList()
        {
            // Built once and kept for the rest of the run; entries are stored in lower case so
            // they compare with the lower-cased word.
            if (_commonWordList == null)
                _commonWordList = BuildCommonWords();
            return _commonWordList;
        }

        private static List<string> _commonWordList = null;

        private static List<string> BuildCommonWords()
        {
            List<string> wordList = new List<string>();
            for (int i = 0; i < _commonWords.Length; i++)
                wordList.Add(_commonWords[i].ToLowerInvariant());

            return wordList;
        }

        static bool WordsOnList(string word, List<string> wordList)
        {
            if (wordList == null)
                return false;

            string lcWord = word.ToLowerInvariant();
            foreach (string entry in wordList)
            {
                // A direct case-insensitive hit returns before any inflected forms are looked up.
                if (lcWord == entry.ToLowerInvariant())
                    return true; //don't go to all the trouble of getting all different word forms
            }


            //Roughly: Make a list of all possible forms of the "word" param:
            List<string> formList = new List<string>();
            // When the lemma data knows no forms of the word, the word itself in lower case is
            // compared against the forms of the list entries.
            AddFormsFromWord(ref formList, word);
            if (formList.Count == 0)
                formList.Add(word.ToLowerInvariant());

            //Roughly: Make a list of all possible foms for all words on the Wordlist
            List<string> wordListForms = new List<string>();
            foreach (string entry in wordList)
                AddFormsFromWord(ref wordListForms, entry.ToLowerInvariant());

            //Return true if any of the forms of any of our words match 
            //any form of our comparison words:
            foreach (string form in formList)
            {
                string lcForm = form.ToLowerInvariant();
                foreach (string wordForm in wordListForms)
                {
                    if (lcForm == wordForm.ToLowerInvariant())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private static void AddFormsFromWord(ref List<string> formList, string word)
        {
            List<string> formListNonRef = ActiveLemmaBoss.GetAllInflectedForms(word);
            
            if (formListNonRef != null)
            {
                foreach (string item in formListNonRef)
                {
                    formList.Add(item.ToLowerInvariant());
                }
            }
        }

        /// <summary>
        /// A capitalized word is tried as written first, then in lower case.
        /// </summary>
        static bool WordMatchesPOS(string word, PartOfSpeech partOfSpeech)
        {
            // Compare root forms of the word agains the partOfSpeech
            if (WordMatchesPOSLiteral(word, partOfSpeech))
                return true;

            // If the word is capitalized compare the word against another
            // uncapitalized form as proper names may appear capitalized due
            // to their position in language.
            if (CultureBoss.IsCapitalized(word))
            {
                if (WordMatchesPOSLiteral(Uncapitalize(word), partOfSpeech))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Un-capitalize a word by downcasing it.
        /// </summary>
        /// <param name="word"></param>
        /// <returns></returns>
        private static string Uncapitalize(string word)
        {
            return word.ToLowerInvariant();
        }

        /// <summary>
        /// Iterate the root partemes looking for a match in partOfSpeech.
        /// </summary>
        /// <param name="word"></param>
        /// <param name="partOfSpeech"></param>
        /// <returns></returns>
        public static bool WordMatchesPOSLiteral(string word, PartOfSpeech partOfSpeech)
        {
            // Only root partemes are checked; any one with the given part of speech is enough.
            foreach (Parteme p in LanguageManager.ActiveLemmaBoss.GetRootPartemeList(word, false))
            {
                if (p.POS == partOfSpeech)
                    return true;
            }
            return false;
        }

        #endregion

        //used by TS and Internet to create symbol refs while browsing
        public static List<SymbolReference> GetSymbolRefListForSymbolate(string word, SymbolReference additionalSymbolRef, MpsMediaCacheManager mediaCacheManager)
        {
            List<SymbolReference> symbolRefList = GetBestSymbolRefList(word, mediaCacheManager);
            if (symbolRefList == null)
                symbolRefList = new List<SymbolReference>();

            if (additionalSymbolRef != null)
            {
                //check to see if theme symbol is already in the symbol list -- it can be if we supplement with search,
                //and in normal usage we don't want to include it multiple times...
                bool foundMatch = false;
                foreach (SymbolReference checkSymbolRef in symbolRefList)
                {
                    // Identifiers are compared case-insensitively, so a symbol differing only in
                    // case is not added twice.
                    if (string.Equals(
                        checkSymbolRef.Identifier,
                        additionalSymbolRef.Identifier,
                        StringComparison.OrdinalIgnoreCase))
                    {
                        foundMatch = true;
                        break;
                    }
                }
                if (!foundMatch)
                    symbolRefList.Add(additionalSymbolRef);
            }

            //we always add a blank symbolref, but we only add one...
            bool foundBlank = false;
            foreach (SymbolReference checkSymbolRef in symbolRefList)
            {
                if (checkSymbolRef.HasBlankSymbol)
                {
                    foundBlank = true;
                    break;
                }
            }
            if (!foundBlank)
                symbolRefList.Add(new SymbolReference());

            return symbolRefList;
        }

        //used by TS and Internet per-word symbolate, plus context menu for getting a specific symbol
        public static SymbolReference GetBestSymbolRef(string word, SymbolateWordType wordsToSymbolate, List<string> wordList,
            MpsMediaCacheManager mediaCacheManager)
        {
            //Trim just the ends, not the middle, so we catch things like "E.T." and "J.J. Abrams" which have a dot in the middle
            //NOTE: keep this list in sync with code in U6VocabBridge
            char[] badEndingChars = { ' ', '\n', '.', ',', '?', '!', '\r', '\t' };

            // Only the ends are trimmed, so "J.J. Abrams." becomes "J.J. Abrams".
            word = word.Trim(badEndingChars);

            if (word.Length == 0)
                return null;

            if (!WordMatchesSymbolateType(word, wordsToSymbolate, wordList))
                return null;

            return GetBestSymbolRef(word, mediaCacheManager);
        }

        //used by sentence dimmer only...
        public static SymbolReference GetBestSymbolRef(string word, MpsMediaCacheManager mediaCacheManager)
        {
            //words and compounds are both ok

            if (String.IsNullOrEmpty(word))
                return null;

            List<string> formList = null, formList2 = null;
            SymbolReference bestSymbolRef = GetBestSymbolRefFromPrefs(word, ref formList, mediaCacheManager);
            if (bestSymbolRef != null)
                return bestSymbolRef;

            //prefs didn't handle it...
            if (CultureBoss.IsCapitalized(word))
            {
                bestSymbolRef = GetBestSymbolRefFromPrefs(Uncapitalize(word), ref formList2, mediaCacheManager);

                if (bestSymbolRef != null)
                    return bestSymbolRef;
            }

            return LanguageManager.GetExactSymbolRef(word);
        }

        private static List<SymbolReference> GetBestSymbolRefList(string word, MpsMediaCacheManager mediaCacheManager)
        {
            if (String.IsNullOrEmpty(word))
                return null;

            List<string> formList = null, formList2 = null;
            List<SymbolReference> bestSymbolRefList = GetBestSymbolRefListFromPrefs(word, ref formList, mediaCacheManager);

            if ((bestSymbolRefList == null) || (bestSymbolRefList.Count == 0))
            {
                if (CultureBoss.IsCapitalized(word))
                    bestSymbolRefList = GetBestSymbolRefListFromPrefs(Uncapitalize(word), ref formList2, mediaCacheManager);
            }

            // An empty pref result is treated as no match. When prefs did match and
            // SupplementWithSearch is off, the pref list is returned as is; otherwise exact search
            // results are added.
            if ((bestSymbolRefList == null) || (bestSymbolRefList.Count == 0))
                bestSymbolRefList = new List<SymbolReference>();
            else if (!CultureBoss.EffectiveSearchLanguage.SymbolatePrefs.SupplementWithSearch)
                return bestSymbolRefList;


            //hmm...even if we didn't find any prefs to match, we STILL want to use preferred symbols from search if they exist!
            //the name of the flag above is bad -- pieces of it are missing

            //we don't take into account any forms, like plurals or conjugations, when looking up a non-default symbol...

            List<SymbolReference> searchSymbolRefList = LanguageManager.GetExactSymbolRefList(word);
            if ((searchSymbolRefList == null) || (searchSymbolRefList.Count == 0))
                return bestSymbolRefList;

            //The items in the search symbol list are "imported/preferred" symbols, so we want to
            //show those BEFORE the symbols that came from the word and theme prefs:
            foreach (SymbolReference symbolRef in searchSymbolRefList)
            {
                if (!bestSymbolRefList.Exists(
                    delegate(SymbolReference targetSymbolRef)
                    {
                        return SymbolReference.AreEquivalent(symbolRef, targetSymbolRef);
                    }))
                {
                    bestSymbolRefList.Add(symbolRef);
                }
            }

            return bestSymbolRefList;
        }

        //returns null if no report of symbol exists
        private static SymbolReference GetBestSymbolRefFromPrefs(string word, ref List<string> formList, MpsMediaCacheManager mediaCacheManager)
        {
            SymbolatePrefs prefs = CultureBoss.EffectiveSearchLanguage.SymbolatePrefs;

            //first just try the word literally:
            SymbolReference symbolRef = prefs.GetSymbolRefFromPrefs(word, mediaCacheManager);
            if (symbolRef != null)
                return symbolRef;

            //ok, no direct match, try the forms from our culture:
            if (formList == null) //first time we've asked
                formList = ActiveLemmaBoss.GetAllInflectedForms(word);
            if (formList == null)
                return null;

            foreach (string form in formList)
            {
                symbolRef = prefs.GetSymbolRefFromPrefs(form, mediaCacheManager);
                if (symbolRef != null)
                    return symbolRef;
            }
            return null; //ok, really, we couldn't find a preference
        }

        private static List<SymbolReference> GetBestSymbolRefListFromPrefs(string word, ref List<string> formList,
            MpsMediaCacheManager mediaCacheManager)
        {
            SymbolatePrefs prefs = CultureBoss.EffectiveSearchLanguage.SymbolatePrefs;

            //first just try the word literally:
            List<SymbolReference> symbolRefList = prefs.GetSymbolRefListFromPrefs(word, mediaCacheManager);
            // A non-null list, even an empty one, counts as a match and stops the search through
            // inflected forms.
            if (symbolRefList != null)
                return symbolRefList;   //may return an empty list...

            //ok, no direct match, try the forms from our culture:
            //formList is an optional param to avoid looking up the plurals twice in case we're doing a search
            //to supplement the symbolate pref...and we pass it back to be reused later in the post-process step...
            if (formList == null) //first time we've asked
                formList = ActiveLemmaBoss.GetAllInflectedForms(word);
            if (formList == null)
                return null;

            foreach (string form in formList)
            {
                symbolRefList = prefs.GetSymbolRefListFromPrefs(form, mediaCacheManager);
                if (symbolRefList != null)
                    return symbolRefList;
            }
            return null; //ok, really, we couldn't find a preference
        }

        #region Language Control

        /// <summary>
        /// Both the language data and the spell checker must be open; neither is checked here.
        /// </summary>
        public static void ChangeLanguage(LanguageID languageId)
        {
            CultureBoss.CurrentLanguageID = languageId;
            languageBoss.UpdateLanguage();
            spellCheck.UpdateLanguage();
        }

        #endregion // Language Control

        #region Language Specific Symbols and Punctuation

        //  The following symbols are intended to be culturalized in the reasonably near or long-term.
        //  Some need a language generalization such as negation (an English tag).  Punctuation might
        //  also be generalized as punctuation is not part of the worlds "canon" and could be new coin.

        /// <summary>
        /// Helper for the 2008 Text Scanner designed to assist in cleanup of the data to be scanned.
        ///
        /// SMapper is really awful implementation really.  It has the vocabulary scanner use Double quotes
        /// to identify text that should be ignored.  Meanwhile the writer uses Single Quotes in his standard text
        /// and that becomes generally problematic.
        ///
        /// It was too difficult to figure out how this method is called.  Helpers in VocabularyMsord understand that single-quotes
        /// represent an apostrophe.
        ///
        /// Apparently it should only apply to word-bound chars.  Which they are presumably anyway since it sits next to
        /// a word-bound letter and it is the first char in it's group of potential punctuation.  However to remedy this
        /// all that was done was to remove the single quote from the replacement list of punctuation - leaving it alone as a wordbound
        /// char.
        /// </summary>
        public static bool IsWordCharacter(char c)
        {
            // The apostrophe and hyphen count as part of a word, so "don't" and "well-known" stay
            // one word.
            return char.IsLetter(c) || char.IsDigit(c) || c == '\'' || c == '-';
        }

        /// <summary>
        /// Returns true if the character is a sentence terminator (only language agnostic literal punctuation).
        /// </summary>
        public static bool IsEndSentenceCharacter(char c)
        {
            return (c == '.' || c == '!' || c == '?');
        }

        /// <summary>
        /// Returns true if the character is mid sentence punctuation.
        /// Can result in a specific separation of words in sentences.
        /// </summary>
        public static bool IsMidSentenceCharacter(char c)
        {
            return (c == ',' || c == ';');
        }


        #endregion // Language Specific Symbols and Punctuation

        #region Utilities

        public static string CleanupFilename(string filename)
        {
            // Null and whitespace-only names both give an empty string.
            filename = (filename ?? "").Trim();
            if (filename == null || filename.Length == 0)
                return "";

            //Stop Deleting Drive Path
            //The current implementation wipes out the drive designator on the assumption that it is colon not in the
            //correct position - but is in a position that can be used as white space / path seperation char.  That it is
            //reasonably believed that if a colon isn't where it belongs to be then the intent is for it to not be there
            //and it's use will be supplanted to the risk area of the path.
            //
            //This method results in deleting the path seperator (in a Windows filesystem) and using the drive colon
            //Since blanket rejection of a drive designator is untenable - 

            if (filename.Length < 3 || filename[1] != ':')
                filename = filename.Replace(':', '_');
            else
                filename = filename.Substring(0, 2) + filename.Substring(2).Replace(':', '_');

            // Only the file name part is stripped of bad characters; the directory part keeps its
            // separators. "C:\dir\a?b.txt" becomes "C:\dir\a_b.txt".
            int sepIndex = filename.LastIndexOfAny(new char[] { '\\', '/', ':' });
            string tmpFile = filename.Substring(sepIndex + 1);
            string tmpPath = filename.Substring(0, sepIndex + 1);
            string string2 = tmpFile;
            for (int i = 0; i < _badFileChars.Length; i++)
                string2 = string2.Replace(_badFileChars[i], '_');


            filename = tmpPath + string2;

            return filename;
        }

        // This is used by SaveAs dialogs to protect themselves with an early warning.
        public static bool HasIllegalFileChars(string s)
        {
            // Uses the same set as CleanupFilename, including '\\', '/' and ':', so a full path
            // with a folder or drive is reported as illegal; pass only the file name.
            if (string.IsNullOrEmpty(s))
                return false;
            for (int i = 0; i < _badFileChars.Length; i++)
            {
                if (s.IndexOf(_badFileChars[i]) >= 0)
                    return true;
            }
            return false;
        }

        #endregion // Utilities

        private static string[] _commonWords = { "a", "about", "after", "again", "all", "always", "am",
   "an", "and", "any", "are", "around", "as", "ask", "at", "ate", "away", "be", "because", 
   "been", "before", "best", "better", "big", "black", "blue", "both", "bring", "brown", 
   "but", "buy", "by", "call", "came", "can", "carry", "clean", "cold", "come", "could", 
   "cut", "did", "do", "does", "done", "don\u0092t", "down", "draw", "drink", "eat", "eight", "every", "fall", "far", "fast", "find", "first", "five", "fly", "for", "found", 
   "four", "from", "full", "funny", "gave", "get", "give", "go", "goes", "going", "good", 
   "got", "green", "grow", "had", "has", "have", "he", "help", "her", "here", "him", "his", "hold", "hot", "how", "hurt", "I", "if", "in", "into", "is", "it", "its", "jump", "just", "keep", 
   "kind", "know", "laugh", "let", "light", "like", "little", "live", "long", "look", "made", 
   "make", "many", "may", "me", "much", "must", "my", "myself", "never", "new", "no", "not", "now", 
   "of", "off", "old", "on", "once", "one", "only", "open", "or", "our", "out", "over", "own", 
   "pick", "play", "please", "pretty", "pull", "put", "ran", "read", "red", "ride", "right", 
   "round", "run", "said", "saw", "say", "see", "seven", "shall", "she", "show", "sing", "sit", 
   "six", "sleep", "small", "so", "some", "soon", "start", "stop", "take", "tell", "ten", "thank", 
   "that", "the", "their", "them", "then", "there", "these", "they", "think", "this", "those", 
   "three", "to", "today", "together", "too", "try", "two", "under", "up", "upon", "us", "use", 
   "very", "walk", "want", "warm", "was", "wash", "we", "well", "went", "were", "what", "when", 
   "where", "which", "white", "who", "why", "will", "wish", "with", "work", "would", "write", 
   "yellow", "yes", "you", "your" };

    }

}
