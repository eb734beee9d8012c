/*
 * Turns a culture string into language and region parts. Underscores become dashes first, so
 * "en_US" and "en-US" give the same parts, and ToString returns the dash form.
 */
using System;

namespace DTCOTimer.Droid
{
    /// <summary>
    /// Splits a platform culture name such as "de-DE" (or "de_DE") into its language and locale
    /// parts.
    /// </summary>
    public class PlatformCulture
    {
        public string PlatformString { get; private set; }
        public string LanguageCode { get; private set; }
        public string LocaleCode { get; private set; }

        public PlatformCulture(string platformCultureString)
        {
            if (string.IsNullOrEmpty(platformCultureString))
            {
                throw new ArgumentException("Expected culture identifier", nameof(platformCultureString));
            }

            PlatformString = platformCultureString.Replace("_", "-");
            var dashIndex = PlatformString.IndexOf("-", StringComparison.Ordinal);
            // The test needs a dash after at least one character. "-US" therefore takes the else
            // branch and becomes the whole LanguageCode.
            if (dashIndex > 0)
            {
                // Only the first two parts are kept, so "zh-Hans-CN" gives LanguageCode "zh" and
                // LocaleCode "Hans".
                var parts = PlatformString.Split('-');
                LanguageCode = parts[0];
                LocaleCode = parts[1];
            }
            else
            {
                LanguageCode = PlatformString;
                // Without a region part LocaleCode is an empty string, not null.
                LocaleCode = "";
            }
        }

        public override string ToString()
        {
            return PlatformString;
        }
    }
}
