using System;
using System.IO;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Droid.Core.BluetoothLib;
using DTCOTimer.Droid.Core.DTCOSmartLinkLib;
using DTCOTimer.Droid.Core.Utils;
using Xamarin.Forms;
using Xunit;

namespace DTCOTimer.Tests
{
    /// <summary>
    /// Starts the Android stand-in's Forms platform in this process once, with the app's logger,
    /// Bluetooth service and workers, for tests that call the shared code directly. They share one
    /// collection, so they never run side by side.
    /// </summary>
    [CollectionDefinition(Name)]
    public class Platform
    {
        public const string Name = "Platform";
        private static readonly object _lock = new object();

        public static void Init()
        {
            lock (_lock)
            {
                if (Forms.IsInitialized)
                {
                    return;
                }

                Environment.SetEnvironmentVariable("ANDROID_LOG", Path.Combine(Path.GetTempPath(), $"dtcotimer-tests-{Environment.ProcessId}.log"));
                Forms.Init(Android.App.Application.Context, null);
                DependencyService.Register<ILogger, LoggerDroid>();
                DependencyService.Register<IBluetoothService, BluetoothServiceDroid>();
                DependencyService.Register<ICmdQueueThread, CmdQueueThreadDroid>();
                DependencyService.Register<IWatchDogThread, WatchDogThreadDroid>();
            }
        }

        /// <summary>
        /// Also makes the app itself, with its resources and database in a new home folder.
        /// </summary>
        public static void InitApp()
        {
            Init();
            lock (_lock)
            {
                if (Application.Current != null)
                {
                    return;
                }

                Environment.SetEnvironmentVariable("HOME", Directory.CreateTempSubdirectory("dtcotimer-").FullName);
                DependencyService.Register<IAppTool, AppToolDroid>();
                new App();
            }
        }
    }
}
