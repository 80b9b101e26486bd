using System;
using System.Diagnostics;

using PelteMex.Interfaces;

namespace PelteMex.AtlasCore.AppManager
{
    public class FakeSplashScreen : ISplashScreen
    {
        private string _version = string.Empty;
        private string _copyright = string.Empty;

        #region ISplashScreen Members

        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
                // Setting Version is the only member with a visible effect, since it writes the
                // new value to Trace.
                Trace.WriteLine(string.Format("FakeSplashScreen.Version (set) : {0}", _version));
            }
        }

        public string Copyright
        {
            get { return _copyright; }
            set { _copyright = value; }
        }
        public void UpdateStatus(string status) { }
        public void Show() { }
        public void Close() { }
        public void Dispose() { }
        #endregion
    }
}
