using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Mime;
using System.Windows;
using System.Windows.Data;
using AccountAlarm.Common.Model;


namespace AccountAlarm.ViewModel.Converter
{
    /// <summary>
    /// Class AccountsAffectedButtonConverter.
    /// </summary>
    /// <seealso cref="AccountAlarm.ViewModel.Converter.AccountsAffectedBaseConverter" />
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    public class AccountsAffectedButtonConverter : AccountsAffectedBaseConverter, IValueConverter
    {
        /// <summary>
        /// Gets the fe.
        /// </summary>
        /// <value>
        /// The fe.
        /// </value>
        private FrameworkElement _fe;

        /// <summary>
        /// Gets the fe.
        /// </summary>
        /// <value>
        /// The fe.
        /// </value>
        private FrameworkElement Fe
        {
            // Created on first use and kept, needed only as the argument to the design-mode check.
            get { return _fe ?? (_fe = new FrameworkElement()); }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // In the designer no style is returned, so no application resources are looked up.
            if (DesignerProperties.GetIsInDesignMode(Fe))
            {
                return null;
            }

            object resource = new object();

            if (value is MailCheckModel)
            {
                var model = (MailCheckModel)value;
                List<HaveIBeenPwnedModel> ignoredList = model.Breaches.FindAll(x => x.IgnoreEntry);
                // Until an account's download is done it gets the ignore style, whatever its
                // breaches are.
                if (!model.DownloadDone)
                {
                    resource = Application.Current.FindResource("AlarmIgnoreButtonStyle");
                    return resource;
                }

                // Alarm when at least one breach is not ignored, ignore style when all are
                // ignored, no-alarm style when there are none; 3 breaches with 1 ignored give
                // AlarmButtonStyle.
                if (model.Breaches.Count > 0 && ignoredList.Count != model.Breaches.Count)
                {
                    resource = Application.Current.FindResource("AlarmButtonStyle");
                }
                else if(model.Breaches.Count > 0 && ignoredList.Count == model.Breaches.Count)
                {
                    resource = Application.Current.FindResource("AlarmIgnoreButtonStyle");
                }
                else
                {
                    resource = Application.Current.FindResource("NoAlarmButtonStyle");
                }
            }
            else if (IsAffected())
            {
                resource = Application.Current.FindResource("AlarmButtonStylePopUp");
            }
            else
            {
                resource = Application.Current.FindResource("NoAlarmButtonStylePopUp");
            }

            return resource;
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
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
