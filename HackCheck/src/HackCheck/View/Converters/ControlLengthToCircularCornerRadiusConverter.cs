/*
 * Turns a length into a CornerRadius of half that length, so a border whose height is that length
 * gets fully round ends; a CornerRadiusPosition parameter of Left or Right rounds only that end.
 */
using HackCheck.Model;
using System;
using System.Windows.Data;

namespace HackCheck.View.Converters
{
    [ValueConversion(typeof(double), typeof(System.Windows.CornerRadius))]
    public class ControlLengthToCircularCornerRadiusConverter : IValueConverter
    {
        /// <summary>
        /// The value has to be a boxed double; an int or null throws on the unboxing cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A parameter written as a plain string in XAML is not a CornerRadiusPosition, so it
            // goes to the else branch and all four corners are rounded.
            if (parameter is CornerRadiusPosition position)
            {
                switch (position)
                {
                    case CornerRadiusPosition.Left:
                        // CornerRadius takes top-left, top-right, bottom-right, bottom-left in
                        // that order, so only the left corners are rounded; for example, 30 gives
                        // (15,0,0,15).
                        return new System.Windows.CornerRadius((double)value / 2.0, 0, 0, (double)value / 2.0);

                    case CornerRadiusPosition.Right:
                        // Rounds only the two right corners: 30 gives (0,15,15,0).
                        return new System.Windows.CornerRadius(0, (double)value / 2.0, (double)value / 2.0, 0);

                    default:
                        return new System.Windows.CornerRadius((double)value / 2.0);
                }
            }
            else
                return new System.Windows.CornerRadius((double)value / 2.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
