/*
 * One-way binding converter that renders a duration in seconds as clock text. ConvertBack throws
 * NotSupportedException, so it only suits bindings that never write back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace nVe.Utils
{
    /// <summary>
    /// DoubleToTimeStringConverter
    ///   Converts time, in double seconds, to a standard string, HH:MM:SS.mmm
    /// </summary>

    internal class DoubleToTimeStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value must be a boxed double; any other type, including null or a boxed int, makes
            // this cast throw.
            double time = (double)value;

            TimeSpan ts = TimeSpan.FromSeconds(time);
            string ret;

            // Zero and negative times show "--:--:--". Positive times, e.g. 3723.5, give
            // "01:02:03.500". From one day up the day count is prefixed, so 90061.25 gives
            // "001:01:01:01.250".
            if (time > 0)
            {
                if (ts.Days > 0)
                {
                    ret = string.Format(CultureInfo.InvariantCulture, "{4:D3}:{0:D2}:{1:D2}:{2:D2}.{3:D3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds, ts.Days);
                }
                else
                {
                    ret = string.Format(CultureInfo.InvariantCulture, "{0:D2}:{1:D2}:{2:D2}.{3:D3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
                }
            }
            else
            {
                ret = "--:--:--";
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
