using System;
using System.Globalization;

using Xamarin.Forms;

namespace DTCOTimer.Core.Converters
{
    public class CardAvailabilityToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is bool boolValue)
            {
                return (boolValue ? "CardON.png" : "CardOFF.png");
            }

            return "CardOFF.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
