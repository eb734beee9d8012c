/*
 * Implements the app's platform-service interface on Android. It opens the SQLite database in the
 * personal folder, works out the current .NET culture from the device locale, sets the thread
 * culture, checks connectivity, plays bundled sounds and vibrates. GetCurrentCultureInfo tries the
 * full locale, then a language-only fallback, then English, logging each failure through the
 * shared logger. Both playback methods share one MediaPlayer field, so starting one sound releases
 * whichever player was running.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Java.Util;
using SQLite;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Core.Utils;
using Application = Android.App.Application;
using Console = System.Console;
using Environment = System.Environment;
using Vibrator = Android.OS.Vibrator;
using DTCOTimer.Core.Enums;
using Android.Media;

namespace DTCOTimer.Droid.Core.Utils
{
    /// <summary>
    /// App tool
    /// </summary>
    /// <inheritdoc />
    public class AppToolDroid : IAppTool
    {
        readonly LoggerDroid _log;
        /// <summary>
        /// Holds the one live player; it is kept in a field so the next play call can release it.
        /// </summary>
        MediaPlayer _mediaPlayer;
        public AppToolDroid()
        {
            _log = new LoggerDroid();
        }
    
    
        
        
        public SQLiteConnection DbConnection()
        {
            // Each call opens a new connection to the same database file in the app's private
            // Personal folder.
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return new SQLiteConnection(Path.Combine(folder, Variables.DATABASE_FILE_NAME));
        }

        public CultureInfo GetCurrentCultureInfo()
        {
            var netLanguage = "en";
            
            var androidLanguage = Java.Util.Locale.Default;

            // Java locales use underscores, so a default of en_US becomes en-US, the form
            // CultureInfo accepts; the mapping step returns its input unchanged.
            netLanguage = AndroidToDotNetLanguage(androidLanguage.ToString().Replace("_", "-"));
            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException cex)
            {
                _log.Error($"{cex}");
                // The second attempt uses only the language code that PlatformCulture exposes for
                // the tag.
                try
                {
                    //Fallback
                    ci = new CultureInfo(ToDotNetFallbackLanguage(new PlatformCulture(netLanguage)));
                }
                catch (CultureNotFoundException cex2)
                {
                    _log.Error(cex2.Message);
                    //lastly fallback to en if all else fails. 
                    ci = new CultureInfo("en");
                }
            }
            return ci;
        }

        private string ToDotNetFallbackLanguage(PlatformCulture platformCulture)
        {
            return platformCulture.LanguageCode;
        }

        private string AndroidToDotNetLanguage(string androidLanguage)
        {
            return androidLanguage;
        }

        public void SetLocale(CultureInfo ci)
        {
            // Only the calling thread is changed; other threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public event EventHandler NetworkStatusChanged;

        public bool IsNetworkAvailable()
        {
            var connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            // False when there is no active network, and also when one exists but is not
            // connected.
            return (activeConnection != null) && (activeConnection.IsConnected);
        }

        public NetworkStatusEnum NetworkAvailability()
        {
            var connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Context.ConnectivityService);
            var activeConnection = connectivityManager.ActiveNetworkInfo;
            // http://developer.android.com/reference/android/net/ConnectivityManager.html
            if ((activeConnection != null) && activeConnection.IsConnected)
            {
                // Wi-Fi is checked first; every other connected type, roaming or not, is reported
                // as carrier data.
                if (activeConnection.Type == ConnectivityType.Wifi)
                {
                    return NetworkStatusEnum.AvailableViaWiFiNetwork;
                }

                if (activeConnection.IsRoaming)
                {
                    return NetworkStatusEnum.AvailableViaCarrierDataNetwork;
                }
                return NetworkStatusEnum.AvailableViaCarrierDataNetwork;
            }
            return NetworkStatusEnum.NotAvailable;
        }

        public void PlayBackgroundMusic(string filename)
        {
            // The filename argument is not used; the bundled resource is always played. An
            // earlier player is stopped and released first.
            _mediaPlayer?.Release();
            _mediaPlayer = MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.diag_music);
            _mediaPlayer.Start();
        }

        public void PlaySound(string filename)
        {
            // An earlier player is released before _mediaPlayer is replaced.
            _mediaPlayer?.Release();
            _mediaPlayer = MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.sound_11025_01);
            _mediaPlayer.Start();
        }

        public void Vibrate()
        {
            var vibrator = Application.Context.GetSystemService(Context.VibratorService) as Vibrator;
            // The duration is 400 ms; if the service is not a Vibrator, the as-cast gives null and
            // nothing happens.
            vibrator?.Vibrate(400);
        }

        public void ScreenActive(bool isActive)
        {
        }

        public string GetLicenceHtml()
        {
            // Returns the base URL of the app's bundled asset folder rather than HTML content.
            return "file:///android_asset/";

        }
    }
}
