/*
 * Binding converter that negates a bool. Any non-bool value, null included, becomes false, and
 * converting back throws, so it suits one-way bindings only.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace DTCOTimer.Core.Converters
{
    public class BoolInverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue)
            {
                return !boolValue;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
