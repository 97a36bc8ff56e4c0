/*
 * A WPF value converter that turns a relative image path string into a BitmapImage for display;
 * converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Intel.NORLAVEX.PowerBoss.Converter
{
    public class ImageToSourceConverter : IValueConverter
    {
        public ImageToSourceConverter()
        {
        }
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            string myImageUri = value as string;
            // UriKind.Relative requires a relative path such as "Images/a.png"; an absolute path
            // such as a drive path makes the Uri constructor throw.
            System.Uri myUri = new Uri(myImageUri, UriKind.Relative);
            return new BitmapImage(myUri);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
