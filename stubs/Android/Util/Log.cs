// Stand-in for android.util.Log and DisplayMetrics. Log appends each entry, as logcat shows it,
// to the file named by $ANDROID_LOG, else logcat.txt in the home folder; nothing goes to the screen.
using System;
using System.IO;
using System.Threading;

namespace Android.Util
{
    public static class Log
    {
        private static readonly object Lock = new object();

        public static string FilePath
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable("ANDROID_LOG");
                if (string.IsNullOrEmpty(path))
                {
                    var home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal,
                        System.Environment.SpecialFolderOption.Create);
                    path = Path.Combine(home, "logcat.txt");
                }
                return path;
            }
        }

        public static int Debug(string tag, string msg) => Write('D', tag, msg);

        public static int Info(string tag, string msg) => Write('I', tag, msg);

        public static int Warn(string tag, string msg) => Write('W', tag, msg);

        public static int Error(string tag, string msg) => Write('E', tag, msg);

        private static int Write(char priority, string tag, string msg)
        {
            var line = string.Format("{0:MM-dd HH:mm:ss.fff} {1,5} {2} {3}: {4}\n", DateTime.Now,
                Thread.CurrentThread.ManagedThreadId, priority, tag, msg);
            lock (Lock)
            {
                File.AppendAllText(FilePath, line);
            }
            return line.Length;
        }
    }

    public class DisplayMetrics
    {
        /// <summary>
        /// A new instance here starts at 1080 by 1920 and density 3, while Android's constructor
        /// leaves these at zero until they are set.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
    }
}
