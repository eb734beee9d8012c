using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace DTCOTimer.Tests
{
    /// <summary>
    /// The app as the README starts it: the launcher on the Android stand-in in its own process,
    /// with its own home folder, driven by the launcher's commands.
    /// </summary>
    public sealed class AppProcess : IDisposable
    {
        private readonly Process _process;

        public string Home { get; }
        public string LastScreen { get; private set; }

        public string Log => File.Exists(LogPath) ? File.ReadAllText(LogPath) : "";

        private string LogPath => Path.Combine(Home, "Documents", "logcat.txt");

        private AppProcess(string home, IDictionary<string, string> environment)
        {
            Home = home;
            var host = Path.Combine(AppContext.BaseDirectory, "DTCOTimer.AndroidHost.dll");
            var info = new ProcessStartInfo("dotnet", $"\"{host}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8
            };
            info.Environment["HOME"] = home;
            info.Environment["ANDROID_LOG"] = LogPath;
            foreach (var pair in environment ?? new Dictionary<string, string>())
            {
                info.Environment[pair.Key] = pair.Value;
            }

            _process = Process.Start(info);
            LastScreen = ReadScreen();
        }

        /// <summary>
        /// Starts the app; without a home folder it gets a new empty one.
        /// </summary>
        public static AppProcess Start(string home = null, IDictionary<string, string> environment = null)
        {
            home = home ?? Directory.CreateTempSubdirectory("dtcotimer-").FullName;
            return new AppProcess(home, environment);
        }

        /// <summary>
        /// Starts the app in a new home, accepts the licence and connects to SmartLink 1001 with its
        /// PIN, ending on the timer page.
        /// </summary>
        public static AppProcess Connected(IDictionary<string, string> environment = null)
        {
            var app = Start(null, environment);
            app.Run("tap 1");
            app.Run($"pick {app.Number("list")} 0");
            app.Run($"type {app.Number("entry")} 123456");
            app.WaitFor("button: START");
            return app;
        }

        /// <summary>
        /// Sends one command and returns the screen printed after it.
        /// </summary>
        public string Run(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
            return LastScreen = ReadScreen();
        }

        /// <summary>
        /// Shows the screen again, a second apart, until it holds the text.
        /// </summary>
        public string WaitFor(string text, int seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (!Run("show").Contains(text))
            {
                if (DateTime.UtcNow > until)
                {
                    throw new TimeoutException($"'{text}' not shown within {seconds} s. Screen:\n{LastScreen}");
                }
                Thread.Sleep(200);
            }
            return LastScreen;
        }

        /// <summary>
        /// The number of the first tappable thing on the screen whose line holds the text.
        /// </summary>
        public int Number(string text)
        {
            foreach (var line in LastScreen.Split('\n'))
            {
                var end = line.IndexOf(']');
                if (line.StartsWith("[") && end > 0 && line.Contains(text))
                {
                    return int.Parse(line.Substring(1, end - 1));
                }
            }
            throw new InvalidOperationException($"Nothing with '{text}' to tap. Screen:\n{LastScreen}");
        }

        public string Tap(string text) => Run($"tap {Number(text)}");

        private string ReadScreen()
        {
            var screen = new StringBuilder();
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null && line != "----")
            {
                screen.AppendLine(line);
            }
            return screen.ToString();
        }

        public void Dispose()
        {
            try
            {
                _process.StandardInput.WriteLine("quit");
                if (!_process.WaitForExit(5000))
                {
                    _process.Kill(true);
                }
            }
            catch (Exception)
            {
                // The process ended on its own.
            }
            _process.Dispose();
        }
    }
}
