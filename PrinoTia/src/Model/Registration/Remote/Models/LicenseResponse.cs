using System;
using PrinoTia.Model.Registration.Remote.Enums;

namespace PrinoTia.Model.Registration.Remote.Models
{
    /// <summary>
    /// Answer of a licence activation or check. A RemainingRunTime of zero means the licence does
    /// not end.
    /// </summary>
    public class LicenseResponse
    {
        public LicenseStatus LicenseStatus { get; private set; }

        public TimeSpan RemainingRunTime { get; private set; }

        public string Message { get; private set; }

        public LicenseResponse(LicenseStatus licenseStatus)
        {
            LicenseStatus = licenseStatus;
        }

        public LicenseResponse(LicenseStatus licenseStatus, TimeSpan remainingRunTime, string message)
            : this(licenseStatus)
        {
            RemainingRunTime = remainingRunTime;
            Message = message;
        }

        public override string ToString()
        {
            return "LicenseStatus: " + LicenseStatus + " RemainingRunTime: " + RemainingRunTime + " Message: " + Message;
        }
    }
}
