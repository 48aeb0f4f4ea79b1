/*
 * Formats a bound count of seconds as a display time string for one-way binding, since ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace nVe.Utils
{
    class DoubleToTimeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast needs a boxed double, so any other type throws.
            double dvalue = (double)value;
            TimeSpan ts = TimeSpan.FromSeconds(dvalue);
            string result;
            // Zero or negative seconds show the placeholder instead of a time.
            if (dvalue > 0.0)
            {
                if (ts.Days > 0)
                {
                     // Days lead with three digits: 90061.5 seconds gives 001:01:01:01.500.
                     result = string.Format(CultureInfo.InvariantCulture, "{4:D3}:{0:D2}:{1:D2}:{2:D2}.{3:D3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds, ts.Days);
                }
                else
                {
                    result = string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}:{2:D2}.{3:D3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                }
            }
            else
            {
                result = "--:--:--";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
