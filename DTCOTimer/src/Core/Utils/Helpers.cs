/*
 * Static conversions from strings to byte arrays, plus a filter that strips non-digits; the
 * methods share no state.
 */
using System;
using System.Text.RegularExpressions;

namespace DTCOTimer.Core.Utils
{
    public class Helpers
    {
        public static byte[] HexToByteArray(string hex)
        {
            int numberChars = hex.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
            {
                // Each pair of hex digits becomes one byte, e.g. "0A1F" gives {0x0A, 0x1F}; an odd
                // length throws once Substring reaches the last lone digit.
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        public static string KeepDigits(string value)
        {
            Regex rgx = new Regex("\\D");
            return rgx.Replace(value, "");
        }

        public static byte[] StringToByteArray(string digitsString)
        {
            byte[] bytes = new byte[digitsString.Length];
            for (int index = 0; index < digitsString.Length; index++)
            {
                bytes[index] = (byte)digitsString[index];
            }
            return bytes;
        }
    }
}
