/*
 * Maps an AccountType to an application glyph resource: Email maps to "IconEmailGlyph" and every
 * other value to "IconPhoneGlyph".
 */
using HackCheck.Model;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace HackCheck.View.Converters
{
    public class AccountTypeToGlyphConverter : IValueConverter
    {
        private FrameworkElement _fe;
        /// <summary>
        /// Created lazily and used only as the object for the design-mode query.
        /// </summary>
        private FrameworkElement Fe => _fe ?? (_fe = new FrameworkElement());

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In the designer no resource lookup runs and null is returned.
            if (DesignerProperties.GetIsInDesignMode(Fe))
                return null;

            try
            {
                // The unboxing cast throws for null or for a value that is not an AccountType, and
                // FindResource throws for a missing key; both cases go to the catch, which logs
                // and returns null.
                var glyphKey = (AccountType)value == AccountType.Email ? "IconEmailGlyph" : "IconPhoneGlyph";

                return Application.Current.FindResource(glyphKey);
            }
            catch (Exception ex)
            {
                MinoDor.AbstractApplication.Log?.Error("Error while getting style for AlarmButton", ex);
                return null;
            }
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
