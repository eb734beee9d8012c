using System;
using System.Reflection;
using DTCOTimer.Core.Attributes;
using DTCOTimer.Localization;

namespace DTCOTimer.Core.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's EnumDescription Text, else its name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return GetAttribute(value)?.Text ?? value.ToString();
        }

        /// <summary>
        /// The string of the member's LocalizedKey, else the string whose key is the member's name,
        /// else its Text, else its name.
        /// </summary>
        public static string GetLocalized(this Enum value)
        {
            var attribute = GetAttribute(value);
            string text = null;

            if (!string.IsNullOrEmpty(attribute?.LocalizedKey))
            {
                text = AppLocalization.ResourceManager.GetString(attribute.LocalizedKey, AppLocalization.Culture);
            }

            if (string.IsNullOrEmpty(text))
            {
                text = AppLocalization.ResourceManager.GetString(value.ToString(), AppLocalization.Culture);
            }

            return string.IsNullOrEmpty(text) ? value.GetDescription() : text;
        }

        private static EnumDescriptionAttribute GetAttribute(Enum value)
        {
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<EnumDescriptionAttribute>();
        }
    }
}
