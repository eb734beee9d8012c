/*
 * Binding converter that picks the card-on icon for true and the card-off icon for every other
 * value. ConvertBack throws, so it only fits one-way bindings.
 */
using System;
using System.Globalization;

using DTCOTimer.Core.Utils;

using Xamarin.Forms;

namespace DTCOTimer.Core.Converters
{
    public class CardAvailabilityToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is bool boolValue)
            {
                return boolValue ? Variables.ICON_CARD_ON : Variables.ICON_CARD_OFF;
            }

            // Null and non-bool values show the card as off.
            return Variables.ICON_CARD_OFF;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
