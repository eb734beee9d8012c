/*
 * Launcher activity that shows the splash layout, waits half a second, then starts MainActivity;
 * NoHistory keeps it off the back stack, so Back from MainActivity does not return here.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using static Android.Views.View;

namespace DTCOTimer.Droid
{
    [Activity(
        Label = "DTCO Timer", 
        Icon = "@drawable/AppIconDark", 
        Theme = "@style/Theme.Splash", 
        MainLauncher = true, 
        NoHistory = true, 
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, 
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        public SplashActivity() { }

        /// <summary>
        /// Declared async void because the OnCreate override cannot return a Task; the await frees
        /// the UI thread during the 500 ms delay.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.SplashScreen);
            await Task.Delay(500);
            RunOnUiThread(() => StartActivity(typeof(MainActivity)));
        }
    }
}
