/*
 * Binding converter that shows an element when the bound value is empty and collapses it
 * otherwise. Null, false, zero, an empty string or DateTime.MinValue give Visible; it mirrors
 * VisibilityConverter case by case and is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Quatetec.Toolkit
{
    public class InverseVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Visibility.Visible;

            // Each check matches the exact boxed type, so long, float or decimal values fall
            // through to NotSupportedException.
            if (value is Boolean)
            {
                if ((Boolean)value)
                    return Visibility.Collapsed;

                return Visibility.Visible;
            }

            if (value is int)
            {
                if ((int)value == 0)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

            if (value is double)
            {
                // The comparison to zero is exact: a tiny nonzero double such as 1e-9 still
                // collapses the element.
                if ((double)value == 0)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

            if (value is string)
            {
                if (String.IsNullOrEmpty((string)value))
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

            if (value is DateTime)
            {
                if ((DateTime)value == DateTime.MinValue)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

            throw new NotSupportedException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
