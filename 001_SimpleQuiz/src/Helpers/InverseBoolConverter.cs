using System;
using Xamarin.Forms;

namespace SimpleQuiz.Helpers
{
    /// <summary>
    /// Convert and ConvertBack need a non-null bool, since anything else fails the cast; both
    /// invert it.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool) value;
        }
    }
}
