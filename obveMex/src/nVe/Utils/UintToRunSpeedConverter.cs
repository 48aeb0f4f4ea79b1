/*
 * Shows a hundredths-scaled unsigned value as a speed multiplier: 150 gives "1.50x". Formatting
 * uses the current thread culture, not the binding's.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace nVe.Utils
{
    class UintToRunSpeedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           uint uvalue = (uint)value;
           double dvalue = uvalue / 100.0;
           return String.Format("{0:0.00}x", dvalue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
