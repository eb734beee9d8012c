/*
 * Maps Xamarin.Forms text alignments to Android gravity flags. Horizontally, Start becomes Left
 * and End becomes Right; vertically, Start becomes Top and End becomes Bottom.
 */
using Android.Views;
using Xamarin.Forms;
using static Xamarin.Forms.TextAlignment;
namespace DTCOTimer.Droid.Core.Extensions
{
    public static class EnumExtensions
    {
        public static GravityFlags HAlignToGravity(this TextAlignment hAlign)
        {
            switch (hAlign)
            {
                case Start: return GravityFlags.Left;
                case Center: return GravityFlags.Center;
                case End: return GravityFlags.Right;
            }
            // Any value outside the three cases, such as one cast from an integer, falls back to
            // centred.
            return GravityFlags.Center;
        }

        public static GravityFlags VAlignToGravity(this TextAlignment vAlign)
        {
            switch (vAlign)
            {
                case Center: return GravityFlags.Center;
                case End: return GravityFlags.Bottom;
                case Start: return GravityFlags.Top;
            }
            return GravityFlags.Center;
        }
    }
}
