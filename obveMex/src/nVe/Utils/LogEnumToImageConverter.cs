/*
 * Maps a log level value to one of six bitmap images for display through a binding. The images are
 * assigned from outside through the properties, and Convert returns whichever one the level
 * selects, which is null if that property was never set. ConvertBack throws, so the binding can
 * only run one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using VWF;

namespace nVe.Utils
{
    public class LogEnumToImageConverter : IValueConverter
    {
        public BitmapImage BmpError { get; set; }
        public BitmapImage BmpWarn { get; set; }
        public BitmapImage BmpInfo { get; set; }
        public BitmapImage BmpNotice { get; set; }
        public BitmapImage BmpVerbose { get; set; }
        public BitmapImage BmpClear { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EnLogLevel level = (EnLogLevel)value;

            BitmapImage retImage;
            switch(level)
            {
                // These four levels share the error image; each remaining named level has its own.
                case EnLogLevel.edbglvlCRITICAL:
                case EnLogLevel.edbglvlERROR:
                case EnLogLevel.edbglvlFATAL:
                case EnLogLevel.edbglvlSEVERE:
                    retImage = BmpError;
                    break;
                case EnLogLevel.edbglvlNOTICE:
                    retImage = BmpNotice;
                    break;
                case EnLogLevel.edbglvlWARN:
                    retImage = BmpWarn;
                    break;
                case EnLogLevel.edbglvlINFO:
                    retImage = BmpInfo;
                    break;
                case EnLogLevel.edbglvlVERBOSE:
                    retImage = BmpVerbose;
                    break;
                // Any level not listed above, including values outside the named ones, gets the
                // clear image.
                default:
                    retImage = BmpClear;
                    break;
            }

            return retImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
