/*
 * Exposes one shared IBluetoothService, fetched once through Xamarin.Forms DependencyService by
 * the static constructor.
 */
using DTCOTimer.Core.Interfaces;
using Xamarin.Forms;

namespace DTCOTimer.Core.Services
{
    public class BluetoothService
    {
        private static readonly IBluetoothService _inst;
        public static IBluetoothService Instance => _inst;

        static BluetoothService()
        {
            _inst = DependencyService.Get<IBluetoothService>();
        }
    }
}
