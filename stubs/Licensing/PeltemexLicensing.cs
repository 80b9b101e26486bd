// Stand-in for the licensing web service and the SOAP proxy generated from it (the
// Peltemex.Evnelia.Licensing.PeltemexLicensingService namespace). The licence server can't be had, so
// this proxy never calls out and ALWAYS REFUSES: it registers nothing, makes no trial key, starts no
// session and knows no registrations. Only its clock answers. Called members only.
using System;

namespace Peltemex.Evnelia.Licensing.PeltemexLicensingService
{
    public enum LicensingType { Individual = 1, Group = 2, Semesterware = 3, Lab = 4 }

    public enum SessionInitiationError { NoError = 1, InvalidRegistrationID, MACsMismatch, SessionsInUse, CDKeyDisabled }

    public enum ProductRegistrationError { NoError = 1, RegistrationFailed }

    public enum CreateCDKeyError { NoError = 1, FailedToGenerateKey }

    public enum KeyGenerationSource { InSoftware = 1 }

    public class ProductRegistrationResponse
    {
        public bool IsSuccess { get; set; }
        public ProductRegistrationError ErrorMessage { get; set; }
        public LicensingType LicenseType { get; set; }
        public long RegistrationID { get; set; }
        public DateTime TerminationDate { get; set; }
        public string VerifyString { get; set; }
    }

    public class InitiateSessionResponse
    {
        public SessionInitiationError ErrorMessage { get; set; }
    }

    public class CreateCDKeyResponse
    {
        public CreateCDKeyError ErrorMessage { get; set; }
        public string CDKey { get; set; }
    }

    public class RegistrationInfo
    {
        public long Id { get; set; }
        public string ComputerName { get; set; }
    }

    public class PeltemexLicensing
    {
        public PeltemexLicensing(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Kept but never read: the generated proxy sends each call to this URL, while no method
        /// here makes any request.
        /// </summary>
        public string Url { get; set; }

        public ProductRegistrationResponse ProductRegistration(string secretCode, string cdKey, string productId, string macs,
            string firstName, string lastName, string organization, string email, string softwareVersion, string computerName)
        {
            return Refused();
        }

        public ProductRegistrationResponse ReleaseRegistration(string secretCode, string cdKey, long registrationId)
        {
            return Refused();
        }

        public InitiateSessionResponse StartSession(string secretCode, string cdKey, long registrationId, string macs, string softwareVersion)
        {
            // It holds no registrations, so every registration id is unknown to it.
            return new InitiateSessionResponse { ErrorMessage = SessionInitiationError.InvalidRegistrationID };
        }

        public ProductRegistrationResponse QuitSession(string secretCode, string cdKey, long registrationId)
        {
            return Refused();
        }

        public RegistrationInfo[] GetActiveRegistrationsByKey(string secretCode, string cdKey)
        {
            return new RegistrationInfo[0];
        }

        public RegistrationInfo[] GetRegistrationsByKey(string secretCode, string cdKey)
        {
            return new RegistrationInfo[0];
        }

        public DateTime GetServerDate()
        {
            // Gives the local machine's clock, not a date fetched from a server.
            return DateTime.Now;
        }

        public bool IsSoftwareUpdateAvailable(string secretCode, string cdKey, string softwareVersion)
        {
            return false;
        }

        public CreateCDKeyResponse CreateTrialCDKey(string secretCode, string macs, long productId, int resellerId, KeyGenerationSource source)
        {
            return new CreateCDKeyResponse { ErrorMessage = CreateCDKeyError.FailedToGenerateKey, CDKey = string.Empty };
        }

        private static ProductRegistrationResponse Refused()
        {
            return new ProductRegistrationResponse { IsSuccess = false, ErrorMessage = ProductRegistrationError.RegistrationFailed };
        }
    }
}
