/*
 * Holds the license entries written to the license file; the constructor starts the list empty,
 * never null.
 */
using System.Collections.Generic;
using PrinoTia.Model.Models;

namespace PrinoTia.Model.Registration.Local.Models
{
    public class LocalLicenseData
    {
        public List<LicenseInformation> LicenseInformationList { get; set; }

        public LocalLicenseData()
        {
            LicenseInformationList = new List<LicenseInformation>();
        }
    }
}
