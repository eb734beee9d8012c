// Stand-in for android.app.Activity and the activity manager's part in starting, stopping and
// finishing activities. Life-cycle calls run on the UI thread (UiThread) in Android's order:
// OnCreate, OnStart; OnStop when another activity covers it or the app goes to the background;
// OnStart again when it comes back; OnDestroy when it finishes. (OnResume, OnPause and OnRestart,
// which nothing here overrides, are left out.)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Util;

namespace Android.App
{
    public class Activity : Context
    {
        private enum State { New, Started, Stopped, Destroyed }

        private static readonly List<Activity> Started = new List<Activity>();
        private static bool _launched;
        private State _state = State.New;

        /// <summary>The activity in front, or null (UI thread only).</summary>
        public static Activity Current => Started.LastOrDefault(a => !a.IsFinishing);

        /// <summary>True once the launched app has no activity left (it was closed).</summary>
        public static bool IsAppClosed => _launched && Started.Count == 0;

        /// <summary>True while the activity in front is stopped (the app is in the background).</summary>
        public static bool IsInBackground => Current?._state == State.Stopped;

        public bool IsFinishing { get; private set; }

        public int ContentViewId { get; private set; }

        /// <summary>What the launcher does: starts the activity in a new task.</summary>
        public static void Launch(Type activityType)
        {
            // An installed app always has its files folder (.NET's Personal folder).
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            _launched = true;
            UiThread.Post(() => Create(activityType, null));
        }

        /// <summary>The Home button: the front activity is stopped.</summary>
        public static void MoveToBackground()
        {
            UiThread.Post(() => Current?.MoveTo(State.Stopped));
        }

        /// <summary>Coming back to the app: the front activity starts again.</summary>
        public static void MoveToForeground()
        {
            UiThread.Post(() => Current?.MoveTo(State.Started));
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void SetContentView(int layoutResID)
        {
            ContentViewId = layoutResID;
            Log.Debug("Activity", GetType().Name + " shows layout " + layoutResID);
        }

        public void RunOnUiThread(Action action) => UiThread.Run(action);

        public void StartActivity(Type type)
        {
            var from = this;
            UiThread.Post(() => Create(type, from));
        }

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            UiThread.Post(() =>
            {
                bool wasInFront = _state == State.Started;
                MoveTo(State.Destroyed);
                Started.Remove(this);
                var next = Current;
                if (wasInFront && next != null)
                {
                    next.MoveTo(State.Started);
                }
                else if (next == null)
                {
                    Log.Info("ActivityManager", "No activity left: " + GetType().Name + " was the last");
                }
            });
        }

        private static void Create(Type type, Activity from)
        {
            Log.Info("ActivityManager", "START " + type.FullName);
            var activity = (Activity)Activator.CreateInstance(type);
            Started.Add(activity);
            activity.OnCreate(null);
            activity.MoveTo(State.Started);
            if (from != null && !from.IsFinishing)
            {
                from.MoveTo(State.Stopped);
                if (from.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    from.Finish();
                }
            }
        }

        private void MoveTo(State target)
        {
            if (target == State.Started && (_state == State.New || _state == State.Stopped))
            {
                OnStart();
                _state = State.Started;
            }
            if (target != State.Started && _state == State.Started)
            {
                OnStop();
                _state = State.Stopped;
            }
            if (target == State.Destroyed && _state != State.Destroyed)
            {
                OnDestroy();
                _state = State.Destroyed;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>The application object; Context is the application context.</summary>
    public class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();
    }
}
