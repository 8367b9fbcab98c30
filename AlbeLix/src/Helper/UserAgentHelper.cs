/*
 * Turns AppInformation and the running system's version string into one culture-independent header
 * value.
 */
using AlbeLix.Models;
using System;
using System.Globalization;

namespace AlbeLix.Helper
{
    public static class UserAgentHelper
    {
        /// <summary>
        /// The value of the x-abs-useragent header: program, version, id, purpose, promo tag and system.
        /// </summary>
        public static string CreateUserAgentHeaderValue(AppInformation appInformation)
        {
            // The invariant culture keeps a dot in the version, and {1:0.00} pads it to two
            // decimals. AppName "HackCheck", Version 1.0, AppId 42, Purpose Website and PromoTag
            // "hackcheck" give "HackCheck/1.00 (42; website; hackcheck; ", then the OS string and
            // ")".
            return string.Format(CultureInfo.InvariantCulture, "{0}/{1:0.00} ({2}; {3}; {4}; {5})",
                                 appInformation.AppName,
                                 appInformation.Version,
                                 appInformation.AppId,
                                 appInformation.Purpose.ToString().ToLowerInvariant(),
                                 appInformation.PromoTag,
                                 Environment.OSVersion.VersionString);
        }
    }
}
