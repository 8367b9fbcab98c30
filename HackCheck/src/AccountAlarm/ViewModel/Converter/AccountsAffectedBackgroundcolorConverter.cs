using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace AccountAlarm.ViewModel.Converter
{
    /// <summary>
    /// Class AccountsAffectedBackgroundcolorConverter.
    /// </summary>
    /// <seealso cref="AccountAlarm.ViewModel.Converter.AccountsAffectedBaseConverter" />
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class AccountsAffectedBackgroundcolorConverter : AccountsAffectedBaseConverter, IValueConverter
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
            // The bound value is not read; the colour depends only on the base converter's
            // IsAffected: RedBackground when affected, otherwise GreenBackground.
            object returnObject = Application.Current.FindResource("GreenBackground");
            if (IsAffected())
            {
                returnObject = Application.Current.FindResource("RedBackground");
            }

            return returnObject;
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
        /// <exception cref="NotImplementedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; converting back always throws.
            throw new NotImplementedException();
        }
    }
}
