/*
 * Binding converter that collapses an element when the bound value is empty and shows it
 * otherwise. Null, false, a zero int or double, an empty string or DateTime.MinValue give
 * Collapsed; any other value of those types gives Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Quatetec.Toolkit
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;

            if (value is Boolean)
            {
                if ((Boolean)value)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

            if (value is int)
            {
                if ((int)value == 0)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }

            if (value is double)
            {
                // NaN is not equal to zero, so a NaN double makes the element Visible.
                if ((double)value == 0)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }

            if (value is string)
            {
                if (String.IsNullOrEmpty((string)value))
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }

            if (value is DateTime)
            {
                if ((DateTime)value == DateTime.MinValue)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }

            // Any other type, including enums or long values, throws rather than guessing a
            // visibility.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only source-to-target binding is supported; a two-way binding that pushes a value back
        /// throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
