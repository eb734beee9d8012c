// Stand-in for the android.widget namespace: BluetoothServiceDroid imports it but uses none of its
// types, so the namespace only has to exist.
namespace Android.Widget
{
    internal static class NamespaceMarker
    {
    }
}
