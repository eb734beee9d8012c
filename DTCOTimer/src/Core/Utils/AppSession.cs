using System.Collections.Concurrent;

namespace DTCOTimer.Core.Utils
{
    /// <summary>
    /// Values kept in memory for the life of the process, by key.
    /// </summary>
    public static class AppSession
    {
        private static readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public static void Set(string key, object value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// Null when nothing is kept under the key.
        /// </summary>
        public static object Get(string key)
        {
            return _values.TryGetValue(key, out var value) ? value : null;
        }
    }
}
