using PelteMex.AtlasCore;
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Web;
using System.Xml.Serialization;

namespace PelteMex.AtlasCore.AppManager
{
    /// <summary>
    /// This is a helper class that will help us deal with our path information for our various locations.
    /// Note: There was a preference setting which was an Environment vairable set during installation that 
    /// throughout Evnelia Studio we were inconsistent in using this preference setting. 
    /// This class is to encapsulate what we have concluded to be the proper way to solve the path issues we 
    /// are facing our options are.
    /// </summary>
    public class ApplicationPathMngr
    {
        private string appPath;
        public string ApplicationPath
        {
            get
            {
                return appPath;
            }
        }

        private string _defaultUserDirectoryPath;
        public string DefaultUserDirectoryPath
        {
            get
            {
                return _defaultUserDirectoryPath;
            }
        }

        private string _winUserPath;
        public string WinUserPath
        {
            get
            {
                return _winUserPath;
            }
        }

        /// <summary>
        /// Stays null until InitPaths runs, and so do the three public paths.
        /// </summary>
        private string _basePath;

        /// <summary>
        /// Setup the path data members for our paths. This should be called from Main() to ensure that AtlasCore.BasePath is set correctly.
        /// </summary>
        public void InitPaths(string basePath)
        {
            _basePath = basePath;
            string msPath = Path.Combine("CyviDex", "Evnelia Studio");

            bool debuggerAttached = System.Diagnostics.Debugger.IsAttached;

            // Inside the "LCLDomain" app domain the debugger flag is forced off, so unit tests
            // always resolve the installed locations even when run under a debugger.
            if (System.AppDomain.CurrentDomain.FriendlyName == "LCLDomain") // unit test
            {
                debuggerAttached = false;
            }

            // Under a debugger, a base path containing "bin" is taken as the build output folder,
            // and its parent becomes the base. For example, a base of "C:\src\app\bin" becomes
            // "C:\src\app\".
            if (debuggerAttached && basePath.Contains("bin"))
            {
                _basePath = Path.GetFullPath(basePath + @"\..\");
            }

            // Every path below is built from the adjusted base path, not the original basePath
            // argument.
            string base_path = _basePath;
            if (debuggerAttached)
            {
                appPath = Path.Combine(base_path, "SharedData");
            }
            else
            {
                // Shared data sits under the machine-wide common application data folder, while
                // per-user data sits under the roaming folder of the current user.
                appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), msPath);
            }

            if (debuggerAttached)
            {
                _winUserPath = Path.Combine(base_path, "Users");
            }
            else
            {
                _winUserPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), msPath);
            }

            // Under a debugger all three paths are siblings under one base folder, so SharedData,
            // Users and Default.User must sit beside each other there.
            if (debuggerAttached)
            {
                _defaultUserDirectoryPath = Path.Combine(base_path, "Default.User");
            }
            else
            {
                _defaultUserDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine(msPath, "Default.User"));
            }
        }
    }
}
