/*
 * Reports usage to a remote master service using credentials and ids read from application
 * settings. All state is static, so every instance shares one login session. The constructor logs
 * in only when tracking is on and no session exists, and every other method does nothing while the
 * session id is null. The intended sequence is construction, then StartActivityUsageTracking to
 * obtain a stat id, then CheckIn and SendPerformanceEventToServer calls, and finally
 * EndActivityUsageTracking to log out. Service errors are caught and discarded, so a failed call
 * leaves the static state as it was.
 */
using PelteMex.AtlasCore;
using System;
using System.Configuration;
using System.Windows.Forms;

namespace PelteMex.AppManager
{
    public class PerfEventServerManager : IPerfEventHandler
    {
        private static long _institutionMemberPerformanceStatId = 0;
        private static string _loginSessionId = null;
        private static long _studentId = 0;
        private static string _username = null;
        private static string _password = null;
        private static long _institutionId = 0;
        private static long _fileId = 0;
        private static long _fileSetId = 0;
        private static string _deviceType = null;
        private static bool _isActivityTrackingOn;

        public PerfEventServerManager()
        {
            // A missing setting converts to false. Any value other than true or false throws
            // FormatException, and this line is outside the try.
            _isActivityTrackingOn = Convert.ToBoolean(ConfigurationManager.AppSettings["EvneliaOnline_IsActivityTrackingOn"]);
            if (_loginSessionId == null && _isActivityTrackingOn)
            {
                _username = ConfigurationManager.AppSettings["EvneliaOnline_StudentUsername"];
                _password = ConfigurationManager.AppSettings["EvneliaOnline_StudentPassword"];
                // Missing id settings convert to 0.
                _institutionId = Convert.ToInt64(ConfigurationManager.AppSettings["EvneliaOnline_InstitutionId"]);
                _studentId = Convert.ToInt64(ConfigurationManager.AppSettings["EvneliaOnline_StudentId"]);
                _fileId = Convert.ToInt64(ConfigurationManager.AppSettings["EvneliaOnline_FileId"]);
                _fileSetId = Convert.ToInt64(ConfigurationManager.AppSettings["EvneliaOnline_FileSetId"]);
                _deviceType = ConfigurationManager.AppSettings["EvneliaOnline_DeviceType"];
                try
                {
                    using (AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv _service = new AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv())
                    {
                        AtlasCore.EvneliaMasterSrv.LoginResponse _loginResponse = _service.InstitutionMemberLogin(_username, _password, _institutionId, _deviceType, string.Empty);
                        // If the login throws, the session id stays null, so the next construction
                        // tries to log in again.
                        _loginSessionId = _loginResponse.SessionID;
                        // A configured student id wins. Only when it is 0 or missing does the id
                        // returned by the login take its place.
                        if (_studentId == 0)
                        { _studentId = _loginResponse.ID; }
                    }
                }
                catch (Exception)
                { }
            }
        }
        public void StartActivityUsageTracking()
        {
            if (_loginSessionId != null)
            {
                try
                {
                    using (AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv _service = new AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv())
                    {
                        // The stat id is kept for CheckIn and for sending events. If this call
                        // fails, the stat id keeps its earlier value, which starts at 0.
                        _institutionMemberPerformanceStatId = _service.StartActivity(_loginSessionId, _studentId, _fileId).InstitutionMemberPerformanceStatId;
                    }
                }
                catch (Exception)
                { }
            }
        }

        public void CheckIn()
        {
            if (_loginSessionId != null)
            {
                try
                {
                    using (AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv _service = new AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv())
                    {
                        _service.CheckIn(_loginSessionId);
                        // Activity time is updated only once StartActivityUsageTracking has
                        // obtained a stat id.
                        if (_institutionMemberPerformanceStatId != 0)
                        { _service.UpdateActivityTime(_loginSessionId, _institutionMemberPerformanceStatId); }
                    }
                }
                catch (Exception)
                { }
            }
        }

        public void EndActivityUsageTracking()
        {
            if (_loginSessionId != null)
            {
                try
                {
                    using (AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv _service = new AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv())
                    {
                        _service.LogOut(_loginSessionId);
                        // The reset happens only after LogOut returns. If LogOut throws, the
                        // session remains and later calls keep using it.
                        _institutionMemberPerformanceStatId = 0;
                        _loginSessionId = null;
                    }
                }
                catch (Exception)
                { }
            }
        }
        public void SendPerformanceEventToServer(string eventXml)
        {
            if (_loginSessionId != null)
            {
                try
                {
                    using (AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv _service = new AtlasCore.EvneliaMasterSrv.EvneliaMasterSrv())
                    {
                        AtlasCore.EvneliaMasterSrv.ProcessEvneliaPerformanceEventsResponse _processResponse = _service.ProcessPerformanceEvents(_loginSessionId, _fileId, _fileSetId, _institutionMemberPerformanceStatId, eventXml, _studentId);
                        // A nonzero error code shows a modal message box, which blocks the caller
                        // until the user closes it.
                        if (_processResponse.ErrorDetails.ErrorCode != 0)
                        {
                            MessageBox.Show(_processResponse.ErrorDetails.ErrorDescription);
                        }
                    }
                }
                catch (Exception)
                { }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
