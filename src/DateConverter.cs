/*
 * Binding converter that turns a DateTime into a relative English phrase such as "3 mins ago" or
 * "2 weeks ago"; conversion runs one way only.
 */
using System;
using System.Windows.Data;

namespace Quatetec.Toolkit
{
    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            // A non-null value that is not a DateTime throws on this cast.
            return GetPrettyDate((DateTime)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static string GetPrettyDate(DateTime d)
        {
            DateTime now = DateTime.UtcNow;
            // Ten hours are added to the current UTC time before subtracting, so d is measured
            // against UTC+10 clock time; a d taken at another offset shifts every result.
            TimeSpan s = now.AddHours(10).Subtract(d);
            int dayDiff = (int)s.TotalDays;

            // Dates ahead of that reference return null rather than a phrase.
            if (dayDiff < 0)
                return null;

            if (dayDiff == 0)
            {
                int secDiff = (int)s.TotalSeconds;

                if (secDiff < 0)
                    return null;

                if (secDiff < 60)
                    return "just now";
                
                if (secDiff < 120)
                    return "1 min ago";

                if (secDiff < 60 * 60)
                    return string.Format("{0} mins ago", Math.Floor(secDiff/60.0));
                
                if (secDiff < 2 * 60 * 60)
                    return "1 hr ago";
                
                if (secDiff < 24 * 60 * 60)
                    return string.Format("{0} hrs ago", Math.Floor(secDiff/(60*60.0)));
            }

            if (dayDiff == 1)
                return "yesterday";

            if (dayDiff < 7)
                return string.Format("{0} days ago", dayDiff);

            // Example: dayDiff 10 gives Ceiling(10/7.0) = 2, so "2 weeks ago"; dayDiff 7 gives "1
            // weeks ago".
            if (dayDiff < 31)
                return string.Format("{0} weeks ago", Math.Ceiling(dayDiff/7.0));

            // Example: dayDiff 45 gives Ceiling(45/30.0) = 2, so "2 months ago".
            if (dayDiff < 334)
                return string.Format("{0} months ago", Math.Ceiling(dayDiff/30.0));

            if (dayDiff < 365 * 2)
                return "1 year ago";

            return string.Format("{0} years ago", Math.Ceiling(dayDiff/365.0));
        }
    }
}
