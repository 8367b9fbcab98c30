using AlbeLix.Models;
using System;

namespace AlbeLix.Helper
{
    /// <summary>
    /// Argument checks that throw the matching ArgumentException.
    /// </summary>
    public static class Guard
    {
        public static void ThrowIfNull(object value, string name = null)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        public static void ThrowIfNullOrWhitespace(string value, string name = null)
        {
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentNullException(name);
        }

        /// <summary>
        /// Throws for zero (an id that was never set) and for negative values.
        /// </summary>
        public static void ThrowIfZeroOrLess(int value, string name = null)
        {
            if (value <= 0)
                throw new ArgumentOutOfRangeException(name, value, "The value must be greater than zero.");
        }

        /// <summary>
        /// Throws when the program's identity is missing its id or name.
        /// </summary>
        public static void ValidateAppInformation(AppInformation appInformation)
        {
            ThrowIfNull(appInformation, nameof(appInformation));
            ThrowIfZeroOrLess(appInformation.AppId, nameof(appInformation.AppId));
            ThrowIfNullOrWhitespace(appInformation.AppName, nameof(appInformation.AppName));
        }
    }
}
