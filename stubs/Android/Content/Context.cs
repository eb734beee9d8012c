// Stand-in for android.content: Context (receivers, broadcasts, system services, resources),
// Intent, IntentFilter, BroadcastReceiver, ActivityFlags, and android.content.pm's ConfigChanges
// and ScreenOrientation. Broadcasts reach every registered receiver whose filter has the action,
// on the UI thread, as Android delivers them on the main thread.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Net;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    /// <summary>
    /// Keeps one static receiver list shared by every context. SendBroadcast posts an OnReceive
    /// call to the UI thread for each receiver whose filter has the action, rather than calling the
    /// receiver directly.
    /// </summary>
    public class Context
    {
        public const string ConnectivityService = "connectivity";
        public const string VibratorService = "vibrator";

        private static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> Receivers =
            new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        public Android.Content.Res.Resources Resources => Android.Content.Res.Resources.System;

        /// <summary>
        /// This always returns null, unlike Android, which returns the last sticky broadcast that
        /// matches the filter.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers)
            {
                Receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            }
            return null;
        }

        public void SendBroadcast(Intent intent)
        {
            Log.Debug("ActivityManager", "Broadcast " + intent.Action);
            lock (Receivers)
            {
                foreach (var pair in Receivers)
                {
                    if (pair.Value.HasAction(intent.Action))
                    {
                        var receiver = pair.Key;
                        UiThread.Post(() => receiver.OnReceive(this, intent));
                    }
                }
            }
        }

        /// <summary>Starts a system activity: the stand-in has none, so it only logs the request.</summary>
        public void StartActivity(Intent intent)
        {
            Log.Info("ActivityManager", "START system activity " + intent.Action + " flags " + intent.Flags);
        }

        public object GetSystemService(string name)
        {
            switch (name)
            {
                case ConnectivityService:
                    return ConnectivityManager.Instance;
                case VibratorService:
                    return Vibrator.Instance;
            }
            return null;
        }
    }

    public class Intent
    {
        public Intent(string action)
        {
            Action = action;
        }

        public string Action { get; }

        public ActivityFlags Flags { get; private set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent PutExtra(string name, object value)
        {
            _extras[name] = value;
            return this;
        }

        public object GetParcelableExtra(string name) => _extras.TryGetValue(name, out var value) ? value : null;
    }

    public class IntentFilter
    {
        private readonly List<string> _actions = new List<string>();

        public void AddAction(string action)
        {
            _actions.Add(action);
        }

        public bool HasAction(string action)
        {
            return _actions.Contains(action);
        }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public static Resources System { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}
