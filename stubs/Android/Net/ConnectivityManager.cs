// Stand-in for android.net.ConnectivityManager and NetworkInfo: the stand-in phone is always on
// a connected Wi-Fi network.
namespace Android.Net
{
    public class ConnectivityManager
    {
        internal static ConnectivityManager Instance { get; } = new ConnectivityManager();

        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }

    public class NetworkInfo
    {
        public bool IsConnected => true;

        public bool IsRoaming => false;

        public ConnectivityType Type => ConnectivityType.Wifi;
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }
}
