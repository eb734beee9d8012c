/*
 * Attribute carrying a display text and a localization key.
 */
using System;

namespace DTCOTimer.Core.Attributes
{
    public class EnumDescriptionAttribute : Attribute
    {
        public string Text { get; set; }

        public string LocalizedKey { get; set; }
    }
}
