/*
 * Manages a machine-bound software license through one static class. It works out the license
 * folder from a product SKU, reads and writes a one-line encrypted license file there, and calls a
 * licensing web service to register, open and close sessions, release a registration and get
 * server time. RunRegistrationLoop is the entry point: it sets the SKU, calls CheckIfLicensed,
 * shows dialogs depending on the result and, when allowed, calls DoSessionStart. Most methods
 * share the static fields ProductSkuid, LicenseFullPath, _lf and AllowedToRun, so ProductSkuid
 * must be set before any path is computed or any file is read or written. The service endpoint
 * comes from a dictionary filled once in the static constructor and keyed by the environment name
 * stored in the license file. The machine is identified by a CPU and volume serial based id plus
 * the hardware addresses of non-loopback, non-tunnel network adapters.
 */
using System;
using System.Management;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Configuration;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using Peltemex.Evnelia.Licensing.PeltemexLicensingService;
using Peltemex.Evnelia.Licensing.Dialog;
namespace Peltemex.Evnelia.Licensing.ClassLibrary.Common
{
    /// <summary>
    /// methods for handling the user interface code for registering and displaying license information
    /// </summary>
    public static class ProductRegistration
    {
        /// <summary>
        /// a struct used to house all the pertinent information for a license
        /// </summary>
        public struct LicenseFile
        {
            /// <summary>
            /// cd key used to license the software
            /// </summary>
            public string CdKey;

            /// <summary>
            /// is the license considered valid by all measures in the global function CheckIfLicensed
            /// </summary>
            public bool IsValid;


            /// <summary>
            /// determines if the license file exists and can be opened and parsed
            /// </summary>
            public bool Exists;

            /// <summary>
            /// is this a trial license or full install license file
            /// </summary>
            public LicensingType Type;

            /// <summary>
            /// the registration id
            /// </summary>
            public string RegistrationId;
            
            /// <summary>
            /// optional - error message is required to display an error message to user
            /// </summary>
            public string ErrorMsg;

            /// <summary>
            /// expiration date for license
            /// </summary>
            public DateTime TerminationDate;

            /// <summary>
            /// the macs that the license has been registered for
            /// </summary>
            public string Macs;


            /// <summary>
            /// Product SKU read from the first field of a 6 or 7 field license line; the old 5
            /// field layout sets it to "9". CheckIfLicensed marks the license invalid when it
            /// differs from ProductSkuid.
            /// </summary>
            public string ProductId;

            /// <summary>
            /// Key into LicensingEnvironments naming the service the license was registered
            /// against; it is empty for 5 and 6 field files, which makes GetLicensingInstance fall
            /// back to production.
            /// </summary>
            public string EnvironmentKey;
        }

        public enum RegistrationType
        {
            FullInstall = 1,
            Trial = 2,
        }

        /// <summary>
        /// PingLicenseServer only ever returns NoError.
        /// </summary>
        public enum PingResponseType
        {
            NoError = 1,
            CdKeyDisabled = 2,
            SessionTerminated = 3,
        }

        /// <summary>
        /// Passed as the first argument of every licensing service call in this class.
        /// </summary>
        private const string SecretCode = "YOUR_LICENSING_SECRET_CODE";
        /// <summary>
        /// Starts as the SKU 9 folder under the common application data directory.
        /// RunRegistrationLoop, RemoveLicenseFromServer and CheckIfLicensed recompute it from
        /// ProductSkuid, and every license file path is built by appending a backslash and a file
        /// name to it.
        /// </summary>
        public static string LicenseFullPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\CyviDex\Evnelia Studio";
        /// <summary>
        /// Every branch that sets paths sets this to the same folder as LicenseFullPath.
        /// </summary>
        public static string TermsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)+ @"\CyviDex\Evnelia Studio";
        /// <summary>
        /// Each key string is paired with the service client on the next line; the key is what
        /// CreateLicense writes into the license file's last field and what GetLicensingInstance
        /// looks up again.
        /// </summary>
        private static readonly string StageKey = "STAGE";
        private static readonly PeltemexLicensing StageLicensing = new PeltemexLicensing("https://stage.licensing-server.example/services/PeltemexLicensing.asmx");
        private static readonly string OCStageKey = "OCSTAGE";
        private static readonly PeltemexLicensing OCStageLicensing = new PeltemexLicensing("https://oc-stage.licensing-server.example/services/PeltemexLicensing.asmx");
        private static readonly string TestKey = "TEST";
        private static readonly PeltemexLicensing TestLicensing = new PeltemexLicensing("https://test.licensing-server.example/services/PeltemexLicensing.asmx");
        private static readonly string ProductionKey = "PRODUCTION";
        private static readonly PeltemexLicensing ProductionLicensing = new PeltemexLicensing("https://www.licensing-server.example/services/PeltemexLicensing.asmx");
        private static readonly string OCProductionKey = "OCPRODUCTION";
        private static readonly PeltemexLicensing OCProductionLicensing = new PeltemexLicensing("https://oc.licensing-server.example/services/PeltemexLicensing.asmx");

        //populated in the static constructor depending on which environment marker file exists
        private static Dictionary<string, PeltemexLicensing> LicensingEnvironments = new Dictionary<string, PeltemexLicensing>();

        /// <summary>
        /// Set only by RunRegistrationLoop and sent to the service on registration, session start
        /// and update checks, so those calls send an empty version if they run before the loop.
        /// </summary>
        private static string _softwareVersion = string.Empty;
        public static string SoftwareTitle = string.Empty;
        /// <summary>
        /// Defaults to "9" and is overwritten by RunRegistrationLoop, RemoveLicenseFromServer and
        /// CheckIfLicensed(string). It selects the folder, the file name (one shared name for SKUs
        /// 9 and 10, "&lt;sku&gt;.lic" for all others) and the product check in CheckIfLicensed.
        /// </summary>
        public static string ProductSkuid = "9";
        /// <summary>
        /// Last license read by CheckIfLicensed. GetLicensingInstance reads its validity and
        /// environment key, which is why most service methods refresh it first.
        /// </summary>
        private static LicenseFile _lf;

        /// <summary>
        /// Runs once before the class is first used. A marker file at the C drive root chooses
        /// which environments registration tries: the test marker wins over the stage marker, and
        /// with neither only the two production services are added. Each marker branch returns
        /// early, so only one set is ever added.
        /// </summary>
        static ProductRegistration()
        {
            // Gives LastCdKey an empty value so GetAllRegistrationsByCdKey sends an empty string
            // rather than null when nothing has set it.
            LastCdKey = string.Empty;
            // licensing environment settings go based off a marker file in the root of the C drive
            if (File.Exists(@"C:\BMStudio.TEST"))
            {
                LicensingEnvironments.Add(TestKey, TestLicensing);
                LicensingEnvironments.Add(ProductionKey, ProductionLicensing);
                return;
            }
            if (File.Exists(@"C:\BMStudio.STAGE"))
            {
                LicensingEnvironments.Add(StageKey, StageLicensing);
                LicensingEnvironments.Add(OCStageKey, OCStageLicensing);
                LicensingEnvironments.Add(ProductionKey, ProductionLicensing);
                return;
            }
            // default and what we usually have in here
            LicensingEnvironments.Add(ProductionKey, ProductionLicensing);
            LicensingEnvironments.Add(OCProductionKey, OCProductionLicensing);
        }

        /// <summary>
        /// used to get the version number of the software
        /// </summary>
        public static string SoftwareVersion
        {
            get { return _softwareVersion; }
        }


        /// <summary>
        /// used to determine if the software can be run
        /// </summary>
        public static bool AllowedToRun { get; private set; }

        /// <summary>
        /// normally set to false, if you are in a registration screen and want to restart the
        /// entire process, this flag tells the registration code to restart the process.
        /// </summary>
        public static bool RestartRegistrationProcress { get; set; }
        
        /// <summary>
        /// if online registration fails, we want to display the cd key in the screen that told then the registration failed.
        /// which is in a dfferent process, this will tell us the last cd key attempted.
        /// </summary>
        public static string LastCdKey { get; set; }

        /// <summary>
        /// The stored environment key is used only when _lf is both valid and present; otherwise
        /// the key stays empty, which is never a dictionary key, so production is returned. A
        /// stored key missing from the current dictionary, such as "TEST" on a machine without the
        /// test marker, also falls back to production.
        /// </summary>
        private static PeltemexLicensing GetLicensingInstance()
        {
            string instanceKey = string.Empty;
            if ((_lf.IsValid) && (_lf.Exists))
            {
                instanceKey = _lf.EnvironmentKey;
            }

            if (LicensingEnvironments.ContainsKey(instanceKey))
            {
                return LicensingEnvironments[instanceKey];
            }
            return ProductionLicensing;
        }

        /// <summary>
        /// remove license from registration server
        /// </summary>
        /// <returns>true if successful, false otherwise</returns>
        public static bool RemoveLicenseFromServer(int productId)
        {
            
            // Called first, so a malformed ProxyPort setting throws before any path or license
            // state changes.
            SetupWebServiceConnection();

            //set the license file path
            ProductSkuid = productId.ToString();
            // Same SKU-to-folder mapping as RunRegistrationLoop and CheckIfLicensed: SKUs 9 and 10
            // each have their own folder and every other SKU shares a third one.
            switch (ProductSkuid)
            {
                case "9":
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio";
                    } break;
                case "10":
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio Player";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio Player";
                    } break;
                default: // every other product
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Activity Center";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Activity Center";
                    }break;
            }
            

            // Refreshes _lf so GetLicensingInstance sends the release to the environment the
            // license was registered in; CheckIfLicensed recomputes the same folder from
            // ProductSkuid.
            _lf = CheckIfLicensed();
            bool returnValue = false;
            if ((_lf.IsValid) && (_lf.Exists))
            {

                // RegistrationId is stored as text and converted here; a non-numeric value throws
                // FormatException out to the caller, since this call has no try block.
                ProductRegistrationResponse pr = GetLicensingInstance().ReleaseRegistration(SecretCode,
                                                _lf.CdKey, Convert.ToInt64(_lf.RegistrationId));
                if (pr.IsSuccess)
                {
                    returnValue = true;
                }
            }

            // The local file is deleted only after the server confirms the release, so a failed
            // call leaves the license usable on this machine.
            if (returnValue)
            {
                RemoveLicense();
            }

            return returnValue;
        }

        /// <summary>
        /// remove the license file, effectively causing the next run of the software to perform registration
        /// </summary>
        public static void RemoveLicense()
        {
            // The file name chosen here must match the names used by CreateLicense and
            // CheckIfLicensed. File.Delete does not throw when the file is absent; other failures
            // such as denied access are swallowed and the file stays.
            try
            {
                if ((ProductSkuid == "9")||(ProductSkuid == "10"))
                {
                    File.Delete(LicenseFullPath + @"\Evnelia.lic");
                }
                else
                {
                    File.Delete(LicenseFullPath + @"\" + ProductSkuid + ".lic");
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
                //if we can't remove the license, there could be a permission issue
                //we'll just let the license be invalid.
            }
        }

        /// <summary>
        /// Reads the PID string from the installer key under HKLM for SKU 10 or 9; any other SKU, a
        /// missing key or a cast failure leaves the empty default. When the key exists but has no
        /// PID value, GetValue returns null and so does this method.
        /// </summary>
        public static string GetPidFromRegistry()
        {
            string returnValue = string.Empty;
            try
            {
                if (ProductSkuid == "10")
                {
                    RegistryKey pidKey 
                        = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviDex\Evnelia Studio Player\Installer");
                    if (pidKey != null)
                    {
                     
                        returnValue = (String)pidKey.GetValue("PID");
                    }
                }
                else if (ProductSkuid == "9")
                {
                    RegistryKey pidKey
                        = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviDex\Evnelia Studio\Installer");
                    if (pidKey != null)
                    {

                        returnValue = (String)pidKey.GetValue("PID");
                    }
                }
            }
            catch
            {
            }

            return returnValue;
        }

        /// <summary>
        /// create a license file
        /// Evnelia.lic on correct platform for Evnelia family (not activity center)
        /// skuid.lic for activity center (no external support)
        /// </summary>
        /// <param name="cdkey"></param>
        /// <param name="licenseType"></param>
        /// <param name="registrationId"></param>
        /// <param name="terminationDate"></param>
        /// <param name="macs"></param>
        /// <param name="environmentKey"></param>
        /// <returns></returns>
        public static bool CreateLicense(string cdkey, string licenseType, string registrationId, DateTime terminationDate, string macs, string environmentKey)
        {
            // Moves the expiry to the last second of its day so the license stays valid through
            // its final day; for example a date at 10:00 is stored as the same day at 23:59:59.
            terminationDate = new DateTime(terminationDate.Year, terminationDate.Month, terminationDate.Day, 23, 59, 59);
			CryptUtil crypto = new CryptUtil();
            // Set before the file is written, so it stays true even when the write fails and false
            // is returned.
            AllowedToRun = true;
            
            //delete file if it exists
            try
            {
                
                //set the license file path
                FileInfo fi;
                // Deleting first means a failed write below leaves no license file rather than the
                // old one. Errors here and in the directory step are swallowed so the write is
                // still attempted.
                if ((ProductSkuid == "9")||(ProductSkuid == "10"))
                {
                    //evnelia uses a single file
                    fi = new FileInfo(LicenseFullPath + @"\Evnelia.lic");
                }
                else
                {
                    // Activity Center
                     fi = new FileInfo(LicenseFullPath + @"\" + ProductSkuid + ".lic");
                }

				if (fi.Exists)
				{
					fi.Delete();
				}
            }
            catch
            {
            }

            //create the directory if it doesn't exist
            try
            {
                if (!Directory.Exists(LicenseFullPath))
                {
                    Directory.CreateDirectory(LicenseFullPath);
                }
            }
            catch 
            {
            }

            //create the file
            try
            {
                    
                TextWriter tw;
                //set the license file path
                if ((ProductSkuid == "9") || (ProductSkuid == "10"))
                {
                    //evnelia uses a single file
                    tw = new StreamWriter(LicenseFullPath + @"\Evnelia.lic");
                }
                else
                {
                    // Activity Center
                    tw = new StreamWriter(LicenseFullPath + @"\" + ProductSkuid + ".lic");
                }
                
                // The whole license is one encrypted line of seven '&' separated fields: SKU,
                // upper-cased key, license type name, registration id, expiry in ticks, semicolon
                // separated machine ids and environment key. CheckIfLicensed splits on '&' and
                // relies on this order and count, so no field may contain '&'.
                tw.WriteLine(crypto.EncryptSimple(ProductSkuid + "&" + cdkey.ToUpper() + "&" + licenseType + "&" + registrationId + "&" + terminationDate.Ticks.ToString() + "&" + macs + "&" + environmentKey));
                tw.Close();
                return true;
            }
            catch
            {
                // Any exception from opening or writing, such as a missing folder or denied
                // access, ends here with false.
                return false;
            }

        }

        /// <summary>
        /// tells the web service that the software has started
        /// </summary>
        /// <returns></returns>
        public static InitiateSessionResponse StartSession(LicenseFile lf)
        {
            // If the service call throws, this default response is returned and AllowedToRun is
            // set true, so an unreachable server never blocks the software; DoSessionStart then
            // branches on the default response's ErrorMessage.
            var returnValue = new InitiateSessionResponse();
            try
            {
                // Must be built the same way as at registration, because the service compares it
                // with the stored ids and can reply MACsMismatch.
                string macsForService = GetListOfMacsForService();
                returnValue = GetLicensingInstance().StartSession(SecretCode, lf.CdKey,
                    Convert.ToInt64(lf.RegistrationId), macsForService, _softwareVersion);

            }
            catch
            {
                AllowedToRun = true; //if we don't have access to online registration check, allow the software to run
            }
            return returnValue;
        }

        /// <summary>
        /// setup the connection between the software launcher and the web service.
        /// </summary>
        private static void SetupWebServiceConnection()
        {
            
            //this connnection info is in the config file
            string proxyIp = ConfigurationManager.AppSettings["ProxyIP"];
            // Convert.ToInt32 gives 0 when ProxyPort is absent and throws FormatException when it
            // is not a number, and that exception reaches the caller.
            int port = Convert.ToInt32(ConfigurationManager.AppSettings["ProxyPort"]);
            string serviceurl = ConfigurationManager.AppSettings["ServiceURL"];
        }


        /// <summary>
        /// runs the main logic loop for verifying a copy of the software is registered and has not exceeded it's termination date on the web server and concurrent sessions.
        /// </summary>
        /// <param name="softwareVersion">the version of the software</param>
        /// <param name="inSoftwareTitle">the title of the SW (must not contain a verion #)</param>
        /// <param name="productId">the productId</param>
        public static void RunRegistrationLoop(string softwareVersion, long productId, string inSoftwareTitle)
        {
            // Cleared first so the flag reflects only this pass; CheckIfLicensed below sets it
            // true for a readable license and false when none exists or parsing fails.
            AllowedToRun = false;
            SetupWebServiceConnection();
            // Stored before any service call so session start and update checks send this version.
            _softwareVersion = softwareVersion;
            //set the license file path
            ProductSkuid = productId.ToString();
            SoftwareTitle = inSoftwareTitle;
            switch (ProductSkuid)
            {
                case "9":
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio";
                    }
                    break;
                case "10":
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio Player";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio Player";
                    }
                    break;
                default: // every other product
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Activity Center";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Activity Center";
                    }
                    break;
            }

            
            

            // The result picks the dialog: no file shows terms and conditions; an unreadable,
            // wrong-machine or wrong-product license shows the invalid license dialog; a valid
            // license with a finite expiry near the server time shows the free trial reminder. A
            // license whose expiry is DateTime.MaxValue never reaches the reminder.
            _lf = CheckIfLicensed();

            if (!_lf.Exists) //no license file, prompt to create one
            {
                TermsConditions termsCondition = new TermsConditions();
                termsCondition.ShowDialog();
            }
            else if ((!_lf.IsValid) && (_lf.Exists)) //license file is corrupt to some degree or doesn't work on this machine
            {
                InvalidLicense invalidDialog = new InvalidLicense();
                invalidDialog.ShowDialog();
            }
            else if (_lf.TerminationDate != DateTime.MaxValue)
            {
                if ((_lf.IsValid) && (_lf.Exists)) //license file is fine but we need to if cd key is expired
                {
                    //if the termination date is X days away, then we should remind the user what it is
                    if (_lf.TerminationDate < GetServerTime().AddDays(30))
                    {
                        FreeTrial freeTrialDialog = new FreeTrial();
                        freeTrialDialog.ShowDialog();
                    }
                }
            }

            //if the flag is set to make us restart to the registration, set the flag and call ourselves recursively.
            if (RestartRegistrationProcress)
            {
                //reset flag to beginning
                RestartRegistrationProcress = false;
                // The recursive call reruns the whole check, including rereading the license file,
                // so a license written while the dialogs were open is picked up. The return keeps
                // this pass from also starting a session.
                AllowedToRun = false;

                //call it all over again
                RunRegistrationLoop(softwareVersion, productId, SoftwareTitle);
                return;
            }
            else if (!AllowedToRun)
            {
                // Reached when the flag is still false after the dialogs, for example with no
                // license file and nothing registered, or with an expired license; the return
                // skips the session start.
                var dlgCRegister = new CancelledRegistration();
                dlgCRegister.ShowDialog();
                return;
            }

            //check if the user allowed us to run 
            if ((_lf.IsValid) && (_lf.Exists))
            {
                // A session starts only for a license that exists, is valid and left AllowedToRun
                // true.
                DoSessionStart();
            }
        }

        private static void DoSessionStart()
        {
            // Rereads the license so the session uses any file written during the dialogs; this
            // also resets AllowedToRun according to the file before StartSession runs.
            _lf = CheckIfLicensed();
            //tell peltemex session is starting
            InitiateSessionResponse initResponse = StartSession(_lf);

            //process interesting messages
            if (AllowedToRun)
            {
                // Only NoError keeps the software running; every other reply, including unknown
                // values, shows a dialog and clears AllowedToRun. The switch is skipped when
                // AllowedToRun is already false, as with an expired license.
                switch (initResponse.ErrorMessage)
                {
                    case SessionInitiationError.NoError:
                        {
                            AllowedToRun = true;
                            RestartRegistrationProcress = false;
                            break;
                        }
                    case SessionInitiationError.InvalidRegistrationID:
                        {
                            var invalidDlg = new InvalidLicense();
                            invalidDlg.ShowDialog();
                            AllowedToRun = false;
                            break;
                        }
                    case SessionInitiationError.MACsMismatch:
                        {
                            var invalidDlg = new InvalidLicense();
                            invalidDlg.ShowDialog();
                            AllowedToRun = false;
                            break;
                        }
                    case SessionInitiationError.SessionsInUse:
                        {
                            
                            // Shown when the key's concurrent sessions are all in use;
                            // TerminateSessionInUse is the method here that ends one of those
                            // sessions.
                            var exceedDlg = new ExceedConcurrentSessions();
                            exceedDlg.ShowDialog();
                            AllowedToRun = false;
                            break;
                        }
                    case SessionInitiationError.CDKeyDisabled:
                        {
                            AllowedToRun = false;
                            RestartRegistrationProcress = false;
                            var invalidDlg = new InvalidLicense();
                            invalidDlg.ShowDialog();
                            break;
                        }
                    default:
                        {
                            AllowedToRun = false;
                            RestartRegistrationProcress = false;
                            var invalidDlg = new InvalidLicense();
                            invalidDlg.ShowDialog();
                            break;
                        }

                }
            }
        }

        /// <summary>
        /// return a license structure if one exists on the machine
        /// </summary>
        public static LicenseFile CheckIfLicensed()
        {
            
            // The result starts as valid and present and is only downgraded: a missing or
            // unreadable file clears Exists, and a bad field count, a machine mismatch or a SKU
            // mismatch clears IsValid. An expired date only clears AllowedToRun and sets ErrorMsg,
            // leaving IsValid true.
            var crypto = new CryptUtil();
            var lf = new LicenseFile {IsValid = true, Exists = true};
            
            TextReader tr = null;

            // It is cleared again below when the file is missing, unreadable or expired.
            AllowedToRun = true; //initially set this to true, so that we don't prompt the user this session in case they close the license server settings dialog

            //set the license file path
            switch (ProductSkuid)
            {
                // Recomputed here so that callers that only set ProductSkuid, such as
                // CheckIfLicensed(string), read from the right folder.
                case "9":
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio";
                    }
                    break;
                case "10":
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio Player";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Studio Player";
                    }
                    break;
                default: // every other product
                    {
                        LicenseFullPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Activity Center";
                        TermsPath =
                            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                            @"\CyviDex\Evnelia Activity Center";
                    }
                    break;
            }
                
            // Either file name is enough to enter this block, but only the name matching the SKU
            // is opened below. If only the other name exists, opening throws and the catch treats
            // it as no license and calls RemoveLicense.
            if ((File.Exists(LicenseFullPath + @"\Evnelia.lic")) ||
                (File.Exists(LicenseFullPath + @"\" + ProductSkuid + ".lic")))
            {
                try
                {

                    //set the license file path
                    if ((ProductSkuid == "9")||(ProductSkuid=="10"))
                    {
                        //evnelia uses a single file
                        tr = new StreamReader(LicenseFullPath + @"\Evnelia.lic");
                    }
                    else
                    {
                        // Activity Center
                        tr = new StreamReader(LicenseFullPath + @"\" + ProductSkuid + ".lic");
                    }
                    // Only the first line of the file is read and decrypted.
                    string line = tr.ReadLine();
                    string[] sLines = crypto.DecryptSimple(line).Split(new[] { '&' });

                    // Three layouts are accepted by field count: 7 is the current layout written
                    // by CreateLicense, 6 lacks the environment key and 5 also lacks the SKU. Any
                    // other count keeps Exists true but marks the license invalid.
                    if ((sLines.Length == 7) || (sLines.Length == 6) || (sLines.Length == 5))
                    {
                        lf.Exists = true;
                        lf.EnvironmentKey = string.Empty;
                        //product id
                        //cd key
                        //license type
                        //registration id
                        //termination date
                        //mac address
                        //environment
                        if (sLines.Length == 7)
                        {
                            lf.ProductId = sLines[0];
                            lf.CdKey = sLines[1];
                            // Enum.Parse ignores case but throws on an unknown type name, and
                            // Convert.ToInt64 throws on a non-numeric tick count; either sends the
                            // file to the catch, where it is deleted.
                            lf.Type = (LicensingType)Enum.Parse(typeof(LicensingType), sLines[2], true);
                            lf.RegistrationId = sLines[3];
                            lf.TerminationDate = new DateTime(Convert.ToInt64(sLines[4]));
                            lf.Macs = sLines[5];
                            lf.IsValid = true;
                            lf.EnvironmentKey = sLines[6];
                        }
                        // version without environment
                        else if (sLines.Length == 6)
                        {
                            lf.ProductId = sLines[0];
                            lf.CdKey = sLines[1];
                            lf.Type = (LicensingType)Enum.Parse(typeof(LicensingType), sLines[2], true);
                            lf.RegistrationId = sLines[3];
                            lf.TerminationDate = new DateTime(Convert.ToInt64(sLines[4]));
                            lf.Macs = sLines[5];
                            lf.IsValid = true;
                            lf.EnvironmentKey = string.Empty;
                        }
                        // old version without productId
                        else if (sLines.Length == 5)
                        {
                            // The 5 field layout carries no SKU and is treated as SKU 9, so under
                            // any other SKU it fails the product check below.
                            lf.ProductId = "9"; //hardcoded
                            lf.CdKey = sLines[0];
                            lf.Type = (LicensingType)Enum.Parse(typeof(LicensingType), sLines[1], true);
                            lf.RegistrationId = sLines[2];
                            lf.TerminationDate = new DateTime(Convert.ToInt64(sLines[3]));
                            lf.Macs = sLines[4];
                            lf.IsValid = true;
                            lf.EnvironmentKey = string.Empty;
                        }
                        
                        //
                        //test for valid license
                        //
                        var macs = GetListOfMacs();

                        //if there is at least one match, than we can proceed
                        if (!CompareMacsAtLeastOneMatches(lf.Macs, macs))
                        {
                            lf.ErrorMsg = "Your license is invalid For this machine!";
                            lf.IsValid = false;

                        }

                        //test 2: if valid, and exists.... We still might not be allowed to run if our termination date is expired.
                        if ((lf.IsValid) && (lf.Exists))
                        {
                            AllowedToRun = true;
                        }
                        
                        //test 3 if termination date past, not valid
                        if (lf.TerminationDate != DateTime.MaxValue)
                        {
                            // When the server is unreachable GetServerTime returns the local
                            // clock, so this comparison then depends on the machine's own time.
                            if (lf.TerminationDate < GetServerTime())
                            {
                                lf.ErrorMsg = "Your license has expired!";
                                AllowedToRun = false;
                            }
                        }

                        //test 4 if license product ID doesn't match, not valid
                        if (ProductSkuid != lf.ProductId)
                        {
                            // Example: a 7 field file whose first field is "10", read while
                            // ProductSkuid is "9", is marked invalid, because both SKUs use the
                            // same file name.
                            lf.IsValid = false;
                        }
                    }
                    else
                    {
                        // can't parse license
                        lf.IsValid = false;
                        lf.Exists = true;
                    }

                    tr.Close(); //make sure this is always called
                }
                catch
                {
                    // old license file can't be parsed so need to remove license and force new registration attempt
                    if (tr != null)
                    {
                        tr.Close(); //make sure this is always called
                    }
                    // Any read or parse failure is treated as no license: Exists is cleared and
                    // the file is deleted, so the next run goes through registration again.
                    lf.Exists = false;
                    RemoveLicense();
                    AllowedToRun = false;
                }
            }
            else
            {
                // Neither file name exists, so RunRegistrationLoop will show the terms and
                // conditions dialog.
                lf.Exists = false;
                AllowedToRun = false;
            }

            return lf;

        }

        /// <summary>
        /// return a license structure if one exists on the machine
        /// </summary>
        public static LicenseFile CheckIfLicensed(string productId)
        {
//set the license file path
            ProductSkuid = productId;
            // Setting ProductSkuid first makes the shared overload compute the folder and file
            // name for that product; the new value stays in effect for all later calls.
            return CheckIfLicensed();
        }

        /// <summary>
        /// returns true if there is at least one match between the two arrays of strings
        /// </summary>
        /// <param name="macs1Str"></param>
        /// <param name="macs2"></param>
        /// <returns></returns>
        private static bool CompareMacsAtLeastOneMatches(string macs1Str, IEnumerable<string> macs2)
        {
            // Splits the stored string on ';' and tests every pair; for example "A;B" against
            // current ids {"C","B"} matches on B. The loops run to the end even after a match. An
            // empty stored string yields one empty entry, which matches only an empty current id.
            bool atLeastOneMatch = false;
            string[] macs1 = macs1Str.Split(new[] { ';' });
            var macs1List = new List<string>(macs1.Length);
            macs1List.AddRange(macs1);
            foreach (var mac1 in macs1List)
            {
                foreach (var mac2 in macs2)
                {
                    if (mac1 == mac2)
                    {
                        atLeastOneMatch = true;
                    }
                }
            }

            return atLeastOneMatch;
        }

        /// <summary>
        /// Register a copy of the product online
        /// </summary>
        /// <param name="cdKey"></param>
        /// <param name="computerName"></param>
        /// <param name="firstname"></param>
        /// <param name="lastname"></param>
        /// <param name="email"></param>
        /// <param name="organization"></param>
        /// <returns></returns>
        public static ProductRegistrationResponse RegisterOnline(string cdKey, string computerName, string firstname, string lastname, string email, string organization)
        {
            // Returns null when there is no machine id, when every environment threw, or when
            // anything else throws. Otherwise it returns the last response tried, with IsSuccess
            // forced to false when its verification string does not match.
            ProductRegistrationResponse pr = null;
            try
            {
                string macsForService = GetListOfMacsForService();
                bool isValid = true;
                // The key is normalized before it is sent and stored; for example "ab-cd 12"
                // becomes "ABCD12".
                cdKey = cdKey.ToUpper();
                cdKey = cdKey.Replace("-", "");
                cdKey = cdKey.Replace(" ", "");
                // An empty string means neither a machine id nor any adapter address was found;
                // registration is then skipped and null is returned, because pr was never set.
                if (macsForService == string.Empty)
                {
                    isValid = false;
                }

                //it is valid, so proceed to registration process.
                if (isValid)
                {
                    //what environment register key were we able to register in
                    string environmentName = string.Empty;

                    // Tries each environment in the dictionary's enumeration order and stops at
                    // the first successful response, leaving environmentName set to that key. A
                    // failure or exception clears the name and moves on, so after the loop pr may
                    // hold a failed response from the last environment.
                    foreach (var kvp in LicensingEnvironments)
                    {
                        try
                        {
                            pr = null;
                            environmentName = kvp.Key;
                            pr = kvp.Value.ProductRegistration(SecretCode, cdKey,
                                 ProductSkuid, macsForService, firstname, lastname, organization, email,
                                 _softwareVersion, computerName);
                            if (pr != null)
                            {
                                if (pr.IsSuccess)
                                {
                                    break;
                                }
                            }
                            environmentName = string.Empty;
                        }
                        catch (Exception)
                        {
                            pr = null;
                            environmentName = string.Empty;
                        }

                    }

                    // verify the registration response
                    if (pr != null && pr.IsSuccess)
                    {
                        var crypto = new CryptUtil();
                        string licenseType = string.Empty;

                        // Maps the license type to the two-digit code used in the verification
                        // text; any other type leaves an empty code, which still goes into the
                        // text.
                        switch (pr.LicenseType)
                        {
                            case LicensingType.Individual:
                                licenseType = "01";
                                break;
                            case LicensingType.Group:
                                licenseType = "02";
                                break;
                            case LicensingType.Semesterware:
                                licenseType = "03";
                                break;
                            case LicensingType.Lab:
                                licenseType = "04";
                                break;
                        }

                        // Rebuilds the text the service is expected to have encrypted: key, type
                        // code, registration id, machine ids and expiry as MMDDYYYY, joined by
                        // underscores. For example month 3 and day 5 give "0305" followed by the
                        // four-digit year.
                        string decryptedString = crypto.EncryptSimpleToHex(cdKey + "_" + licenseType + "_" +
                            pr.RegistrationID + "_" + macsForService + "_" + pr.TerminationDate.Month.ToString("D2") + 
                            pr.TerminationDate.Day.ToString("D2") + pr.TerminationDate.Year.ToString("D4"));


                        //was a success, but lets make sure the string is ok.
                        if (pr.VerifyString == decryptedString)
                        {
                            // The environment that accepted the registration is stored in the
                            // license so later session calls go to the same service.
                            CreateLicense(cdKey, pr.LicenseType.ToString(), pr.RegistrationID.ToString(), pr.TerminationDate, macsForService, environmentName);
                            AllowedToRun = true;
                        }
                        else
                        {
                            // A response whose verification text differs is reported to the caller
                            // as a failed registration, and no license file is written.
                            pr.IsSuccess = false;
                            pr.ErrorMessage = ProductRegistrationError.RegistrationFailed;
                        }
                    }
                }
            }
            catch (Exception)
            {
                pr = null;
            }

            return pr;
        }

        /// <summary>
        /// Generate a new trial CD Key
        /// </summary>
        /// <returns></returns>
        public static CreateCDKeyResponse GenerateTrialCdKey()
        {
            // Trial keys always come from the production service, whatever environments the static
            // constructor added. On any exception this default response reports
            // FailedToGenerateKey with an empty key instead of throwing.
            var returnValue = new CreateCDKeyResponse();
            try
            {
                //go to the production server to generate the new cd key
                returnValue =
                    ProductionLicensing.CreateTrialCDKey(SecretCode, GetListOfMacsForService(),
                                                            Convert.ToInt64(ProductSkuid), 0,
                                                            KeyGenerationSource.InSoftware);
            }
            catch (Exception exc)
            {
                exc.ToString();
                returnValue.ErrorMessage = CreateCDKeyError.FailedToGenerateKey;
                returnValue.CDKey = string.Empty;
            }

            return returnValue;
        }

        /// <summary>
        /// gets a list of all macs. ignores loopback and tunnel macs
        /// </summary>
        /// <returns></returns>
        public static List<string> GetListOfMacs()
        {
            //prepopulate size of items to reduce resize on add as much as possible
            var returnValue = new List<string>(NetworkInterface.GetAllNetworkInterfaces().Length);

            try
            {
                // The machine id goes first. If computing it throws, it is left out; if the CPU id
                // is too short, it is added as an empty string.
                returnValue.Add(GetMachineUniqueId());
            }
            catch (Exception)
            {


            }

            // Uses the same filter as GetListOfMacsForService: loopback and tunnel adapters and
            // adapters with no hardware address are skipped. PhysicalAddress.ToString gives hex
            // digits with no separators, the same form stored in the license file, so entries
            // compare as plain strings.
            returnValue.AddRange(NetworkInterface.GetAllNetworkInterfaces().Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && nic.NetworkInterfaceType != NetworkInterfaceType.Tunnel).Where(nic => nic.GetPhysicalAddress().ToString() != string.Empty).Select(nic => nic.GetPhysicalAddress().ToString()));
            return returnValue;
        }

        /// <summary>
        /// gets a list of all macs for the web service which require a string instead of an array of stings
        /// </summary>
        /// <returns></returns>
        public static string GetListOfMacsForService()
        {

            var returnValue = string.Empty;

            try
            {
                // Builds the same ids as GetListOfMacs but joined by ';'; for example an id X and
                // two adapters give "X;<addr1>;<addr2>". When the id is empty or could not be
                // computed, the first address starts the string with no leading separator.
                returnValue = GetMachineUniqueId();
            }
            catch (Exception)
            {


            }

            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {   //ignore tunnels
                    if (nic.NetworkInterfaceType != NetworkInterfaceType.Tunnel) 
                    {
                        string mac = nic.GetPhysicalAddress().ToString();
                        if (mac != string.Empty)
                        {
                            if (returnValue != string.Empty)
                            {
                                returnValue += ";" + mac;
                            }
                            else
                            {
                                returnValue = mac;
                            }

                        }
                    }
                }
            }

            return returnValue;
        }
        
        /// <summary>
        /// Returns the local culture if that file is found. If file not found, return empty string.
        /// </summary>
        public static string GetLocalCulture()
        {
            // Reads the first line of ProdID.txt in the license folder, expected as two comma
            // separated parts with the culture second; for example "KEY, en-US" gives "en-US" once
            // spaces are removed. A missing file or read error gives an empty string, as does a
            // line with other than two parts.
            string localCulture = string.Empty;
            try
            {
                string filePath = LicenseFullPath + @"\ProdID.txt";
                TextReader tr = new StreamReader(filePath);
                string line = tr.ReadLine(); // read line used to be crypted - file is no longer crypted
                // format should be OldLicensingKey,Language
                string[] lineParts = new string[0];
                if (line != null)
                {
                    line = line.Replace(" ", ""); // should strip away whitespace, but just being extra careful
                    lineParts = line.Split(',');
                }
                if (lineParts.Length == 2)
                {
                    localCulture = lineParts[1];
                }
                tr.Close();
            }
            catch
            {
                return string.Empty;
            }

            return localCulture;
        }

        public static string GetMachineUniqueId()
        {
        	// Builds an id from the first ready drive's volume serial and the first processor's
        	// id. Exceptions from the WMI volume query are not caught here; GetListOfMacs and
        	// GetListOfMacsForService catch them and leave the id out.
        	string driveFound = string.Empty;
			
        if (driveFound == string.Empty)
		{
			DriveInfo[] rootDrives = DriveInfo.GetDrives();
			foreach (DriveInfo compDrive in rootDrives.Where(compDrive => compDrive.IsReady))
			{
				// Only the first ready drive in DriveInfo.GetDrives order is used.
				driveFound = compDrive.RootDirectory.ToString();
				break;
			}
		}
		if (driveFound.EndsWith(":\\")) 
		{
			// Trims the trailing ":\" so "C:\" becomes "C", because GetVolumeSerial adds the colon
			// back when it forms the WMI device id.
			driveFound = driveFound.Substring(0, driveFound.Length-2);
		}
		string volumnSerialNumberHex = GetVolumeSerial(driveFound);
		string cpuidHex = GetCpuid();
		
		string returnResult = string.Empty;
		
		// the cpuidHex needs at least 13 characters for the algorithem to work correctly.
		if(cpuidHex != null && cpuidHex.Length >= 13)
        {
		// Arranges parts of the CPU id around the volume serial: everything from index 13 on, four
		// characters from index 1, the serial, then four characters from index 4. For a
		// 16-character CPU id that is characters 13 to 15, 1 to 4, the serial, then 4 to 7; with
		// exactly 13 characters the first part is empty.
		returnResult = cpuidHex.Substring(13) + cpuidHex.Substring(1,4) + volumnSerialNumberHex + cpuidHex.Substring(4,4);
        }
        // if invalid string, will return a blank string.
		return returnResult;
    }

        private static string GetVolumeSerial(string drive)
        {
            // Queries Win32_LogicalDisk for a device id such as "C:" and returns its
            // VolumeSerialNumber as text. A missing device or a null property throws to the
            // caller.
            var disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + drive + @":""");
            disk.Get();
            String volumeSerial = disk["VolumeSerialNumber"].ToString();
            disk.Dispose();
            return volumeSerial;
        }

        private static string GetCpuid()
        {
            var cpuid = ""; //Cpu id  
            try
            {
                // Takes the ProcessorId of the first Win32_Processor instance. Any failure,
                // including a null property, gives an empty string, which makes GetMachineUniqueId
                // return empty.
                ManagementClass mc = new ManagementClass("win32_processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (cpuid == "")
                    {
                        //Get only the first CPU's ID  
                        cpuid = mo.Properties["processorID"].Value.ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {
                cpuid = string.Empty;
            }
            return cpuid;

        }

        /// <summary>
        /// generates a registration vertification string from the text 
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string GenerateLicenseVerification(string text)
        {
            // Uses the same EncryptSimpleToHex as the check in RegisterOnline, so its output is
            // comparable with a service VerifyString built from the same text.
            var crypto = new CryptUtil();
            return crypto.EncryptSimpleToHex(text);
        }

        /// <summary>
        /// inform peltemex session is terminating
        /// </summary>
        public static void EndSession()
        {
            // Rereads the license so the session is closed with the stored key and registration id
            // in the matching environment; any failure, including a missing license, is ignored.
            _lf = CheckIfLicensed();
            try
            {
                GetLicensingInstance().QuitSession(SecretCode, _lf.CdKey, Convert.ToInt64(_lf.RegistrationId));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Allow an existing in-use copy of the software to be terminated.
        /// </summary>
        /// <returns></returns>
        public static void TerminateSessionInUse()
        {
            // Ends the first active session reported for the license's key; GetInUseOn refreshes
            // _lf before QuitSession reads it. A null or empty array makes the indexing throw,
            // which is caught, and then no dialog is shown.
            bool terminated = false;
            RegistrationInfo[] inLicenseSessions = null;
            try
            {
                inLicenseSessions = GetInUseOn();
                if (GetLicensingInstance().QuitSession(SecretCode, _lf.CdKey, inLicenseSessions[0].Id).IsSuccess)
                {
                    terminated = true;
                }

            }
            catch
            {
                terminated = false;
            }




            if (terminated)
            {
                // On success the dialog names the computer whose session was ended.
                var errorDlg = new Error(string.Format("The session on computer {0} has been terminated.  Re-launch the software.", inLicenseSessions[0].ComputerName));
                errorDlg.ShowDialog();
            }
            else
            {
                if (inLicenseSessions != null && inLicenseSessions.Length > 0)
                {
                    var errorDlg = new Error(string.Format("Error communicating with server.  The session could not be terminated on computer {0} has been terminated. The software will now close.", inLicenseSessions[0].ComputerName));
                    errorDlg.ShowDialog();
                }
            }
        }


        /// <summary>
        /// check if online and remote service is up and running
        /// </summary>
        /// <returns>ping response type</returns>
        public static PingResponseType PingLicenseServer()
        {
            //future support
            return PingResponseType.NoError;
        }

        /// <summary>
        /// Gets the active registrations for the current cd key.
        /// </summary>
        /// <returns></returns>
        public static RegistrationInfo[] GetInUseOn()
        {

            // Refreshes _lf so both the key and the environment come from the current license
            // file; returns null if the call fails.
            _lf = CheckIfLicensed();
            RegistrationInfo[] returnValue = null;

            try
            {
                returnValue = GetLicensingInstance().GetActiveRegistrationsByKey(SecretCode, _lf.CdKey);
            }
            catch
            {

            }

            return returnValue;
        }

        /// <summary>
        /// Gets all the registrations for the given cd key.
        /// </summary>
        public static RegistrationInfo[] GetAllRegistrationsByCdKey()
        {
            RegistrationInfo[] returnValue = null;

            try
            {
                // Uses LastCdKey rather than the license file, so it works for a key that was just
                // entered and not yet saved, while the environment still comes from the last _lf
                // read.
                returnValue = GetLicensingInstance().GetRegistrationsByKey(SecretCode, LastCdKey);
            }
            catch
            {

            }

            return returnValue;
        }

        /// <summary>
        /// Throws if not online
        /// </summary>
        public static void IsOnlineNoCatch()
        {
            
            // Unlike IsOnline, this lets any exception from the settings read or the server call
            // reach the caller.
            SetupWebServiceConnection();
            GetLicensingInstance().GetServerDate();
        }

        /// <summary>
        /// Return true if online
        /// </summary>
        /// <returns></returns>
        public static bool IsOnline()
        {
            try
            {
                // Success of the server date call is the only test of being online; the date
                // itself is discarded.
                GetLicensingInstance().GetServerDate();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the server's time. Used for checking the termination dates
        /// </summary>
        /// <returns></returns>
        public static DateTime GetServerTime()
        {
            try
            {
                // Falls back to the local clock on any failure, so expiry checks still run
                // offline.
                return GetLicensingInstance().GetServerDate();
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Checks if software update is available.
        /// </summary>
        /// <returns></returns>
        public static bool IsSoftwareUpdate()
        {
            // Rereads the license, then asks the service whether a newer version than
            // _softwareVersion exists for its key; any failure reports no update.
            _lf = CheckIfLicensed();
            try
            {
                return GetLicensingInstance().IsSoftwareUpdateAvailable(SecretCode, _lf.CdKey, _softwareVersion);
            }
            catch
            {
                return false; //could be an exception
            }
        }
    }
}
