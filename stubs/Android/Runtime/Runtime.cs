// Stand-in for Android.Runtime: the resource id fix-up the generated Resource class calls (the
// stand-in's ids need none), and Stream.IsDataAvailable, which asks a Bluetooth input stream
// whether reply bytes are waiting.
using System.IO;
using System.Threading;
using Android.Bluetooth;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    public static class StreamExtensions
    {
        /// <summary>
        /// True when bytes can be read without blocking; a closed or dropped Bluetooth stream throws
        /// Java.IO.IOException, as available() does. Yields briefly when nothing is there, since
        /// callers poll it in a loop.
        /// </summary>
        public static bool IsDataAvailable(this Stream stream)
        {
            bool available = stream is BluetoothSocket.SocketStream socketStream
                ? socketStream.Available > 0
                : stream.CanSeek && stream.Position < stream.Length;
            if (!available)
            {
                Thread.Sleep(1);
            }
            return available;
        }
    }
}
