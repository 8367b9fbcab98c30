using System;

namespace PrinoTia.Model.Models
{
    public class LicenseInformation
    {
        /// <summary>
        /// The license string that was returned by the license server
        /// </summary>
        public string License { get; set; }
        
        /// <summary>
        /// The promotag for the product
        /// </summary>
        public string PromoTag { get; set; }

        /// <summary>
        /// The activation string that was returned by the license server
        /// </summary>
        public string Activation { get; set; }
        
        /// <summary>
        /// The last time that the license server has been contacted
        /// </summary>
        public DateTime LastOnlineCheck { get; set; }

        /// <summary>
        /// Valid until
        /// </summary>
        public DateTime? ValidUntil { get; set; }

        public LicenseInformation()
        {
        }

        /// <summary>
        /// ValidUntil is computed from the current UTC time, so each construction sets a fresh
        /// expiry.
        /// </summary>
        public LicenseInformation(string promoTag, string license, string activation, TimeSpan remainingRuntime)
        {
            this.PromoTag = promoTag;
            this.License = license;
            this.Activation = activation;

            this.UpdateValidUntil(remainingRuntime);
        }

        /// <summary>
        /// A zero span clears ValidUntil. Any other span counts from now in UTC, so a negative span
        /// gives a time already past. For example, seven days gives now plus seven days.
        /// </summary>
        public void UpdateValidUntil(TimeSpan timeSpan)
        {
            if (timeSpan == TimeSpan.Zero)
            {
                this.ValidUntil = null;
            }
            else
            {
                this.ValidUntil = DateTime.UtcNow.Add(timeSpan);
            }           
        }

        /// <summary>
        /// PromoTag, License and Activation are compared without regard to case. LastOnlineCheck
        /// and ValidUntil are ignored. List.Remove uses this comparison in
        /// LocalRegistrationService.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is LicenseInformation data)) return false;

            var licenseEquals = data.License.ToLower().Equals(this.License.ToLower());
            var promotagEquals = data.PromoTag.ToLower().Equals(this.PromoTag.ToLower());
            var activationEquals = data.Activation.ToLower().Equals(this.Activation.ToLower());

            return promotagEquals && licenseEquals && activationEquals;
        }

        public override int GetHashCode()
        {
            // Null fields are skipped, so they add nothing to the hash.
            var hash = 13;
            if (this.License != null)
                hash = hash * 7 + this.License.GetHashCode();
            if (this.PromoTag != null)
                hash = hash * 7 + this.PromoTag.GetHashCode();
            if (this.Activation != null)
                hash = hash * 7 + this.Activation.GetHashCode();
            return hash;
        }
    }
}
