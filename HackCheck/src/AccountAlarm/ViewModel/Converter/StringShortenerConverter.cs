using System;
using System.Globalization;
using System.Windows.Data;

namespace AccountAlarm.ViewModel.Converter
{
    /// <summary>
    /// Class StringShortenerConverter.
    /// </summary>
    public class StringShortenerConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or a null parameter yields an empty string.
            if (value == null || parameter == null)
            {
                return "";
            }

            string valueStr = (string)value;
            // The parameter is the maximum length, parsed from its text; it has to be numeric and,
            // for shortening, at least 3.
            int length = int.Parse(parameter.ToString());

            if (string.IsNullOrWhiteSpace(valueStr) || valueStr.Length <= length)
            {
                return value;
            }

            // The ellipsis counts toward the limit: "abcdefghij" with length 8 becomes "abcde...",
            // eight characters in all.
            return valueStr.Substring(0, length-3) +"...";
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the value unchanged; a double is unboxed and boxed again with the same
            // value.
            if (value is double)
            {
                return (double)value;
            }

            return value;
        }
    }
}
