/*
 * Picks a split-button content style from two bound values: a List of BreachViewModel and a bool
 * flag. A false flag gives the plain style; an empty list, or one where every entry has
 * IgnoreBreach set, gives the green style; any other list gives the red style. Lookup or cast
 * errors are logged and return null.
 */
using HackCheck.ViewModel.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace HackCheck.View.Converters
{
    public class AlarmContentButtonStyleConverter : AccountsAffectedBaseConverter, IMultiValueConverter
    {
        private FrameworkElement _fe;
        private FrameworkElement Fe => _fe ?? (_fe = new FrameworkElement());

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (DesignerProperties.GetIsInDesignMode(Fe))
                return null;

            // Bindings that have not resolved yet arrive as DependencyProperty.UnsetValue, and
            // returning null then keeps the casts below from running.
            if (values.Length != 2 || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
                return null;

            try
            {
                var breaches = (List<BreachViewModel>)values[0];
                var hasBreach = (bool)values[1];
                // Evaluated before the flag is checked, so a null list throws here and the
                // converter returns null even when the flag is false. All is true for an empty
                // list; for example, two breaches with one not ignored give red.
                var allBreachesIgnored = breaches.All(x => x.IgnoreBreach);

                if (!hasBreach)
                    return Application.Current.FindResource("SplitButtonContentButtonStyle");

                else if ((breaches.Count == 0) || allBreachesIgnored)
                    return Application.Current.FindResource("GreenSplitButtonContentButtonStyle");

                else
                    return Application.Current.FindResource("RedSplitButtonContentButtonStyle");
            }
            catch (Exception e)
            {
                MinoDor.AbstractApplication.Log?.Error("Error while getting style for AlarmContentButton", e);
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
