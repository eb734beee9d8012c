/*
 * Starts the Xamarin.Forms app on Android in a single portrait activity. OnCreate runs the base
 * setup and Forms.Init, binds each shared service interface to its Android class in
 * DependencyService, and only then loads App. ConfigurationChanges lists orientation and screen
 * size, so those changes do not recreate the activity. The assembly-level ExportRenderer has
 * ViewRendererDroid draw every ViewTimer control.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using DTCOTimer.Controls;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Droid.Core.BluetoothLib;
using DTCOTimer.Droid.Core.DTCOSmartLinkLib;
using DTCOTimer.Droid.Core.GraphTimer.Renderers;
using DTCOTimer.Droid.Core.Utils;
using Xamarin.Forms;

[assembly: ExportRenderer(typeof(ViewTimer), typeof(ViewRendererDroid))]

namespace DTCOTimer.Droid
{
    /// <summary>
    /// Hosts the Forms application; SplashActivity starts it. The platform classes are registered
    /// before the App is created, because its constructor already reads the database and culture.
    /// </summary>
    [Activity(
        Label = "DTCO Timer",
        Icon = "@drawable/AppIconDark",
        Theme = "@style/MainTheme",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Forms.Init needs this activity and the saved state, and it must run before
            // LoadApplication builds any Forms page.
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // Each interface is mapped to exactly one Android class. DependencyService.Get then
            // returns a shared instance of it, which is what WatchDogThread's static constructor
            // picks up.
            DependencyService.Register<IBluetoothService, BluetoothServiceDroid>();
            DependencyService.Register<IAppTool, AppToolDroid>();
            DependencyService.Register<ILogger, LoggerDroid>();
            DependencyService.Register<ICmdQueueThread, CmdQueueThreadDroid>();
            DependencyService.Register<IWatchDogThread, WatchDogThreadDroid>();

            LoadApplication(new App());
        }
    }
}
