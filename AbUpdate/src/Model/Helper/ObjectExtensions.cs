using System;

namespace AbUpdate.Model.Helper
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Throws an ArgumentNullException named paramName when value is null.
        /// </summary>
        public static void ThrowIfNull(this object value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException(paramName);
        }
    }
}
