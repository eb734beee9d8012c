// Stand-in for android.os: Bundle (saved state; the stand-in never saves any) and Vibrator, which
// logs each vibration instead of shaking a phone.
using Android.Util;

namespace Android.OS
{
    public class Bundle
    {
    }

    public class Vibrator
    {
        internal static Vibrator Instance { get; } = new Vibrator();

        public void Vibrate(long milliseconds)
        {
            Log.Info("Vibrator", "Vibrator: vibrate " + milliseconds + " ms");
        }
    }
}
