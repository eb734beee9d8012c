/*
 * Wraps an Android BluetoothDevice, copying its name and address at construction, so equality
 * compares those two strings and ToString shows the name. The native object stays reachable
 * through Native, which the service uses to open sockets.
 */
using Android.Bluetooth;
using System;
using DTCOTimer.Core.Interfaces;

namespace DTCOTimer.Droid.Core.BluetoothLib
{
    public class BluetoothDeviceDroid : IBluetoothDevice, IEquatable<IBluetoothDevice>
    {
        private BluetoothDevice _nativeDevice;

        public string Name { get; private set; }
        public string Address { get; set; }

        public object Native => _nativeDevice;

        public BluetoothDeviceDroid(BluetoothDevice device)
        {
            _nativeDevice = device;
            this.Name = this._nativeDevice.Name;
            this.Address = this._nativeDevice.Address;
        }

        public bool Equals(IBluetoothDevice other)
        {
            return Name.Equals(other.Name) && Address.Equals(other.Address);
        }

        public override string ToString()
        {
            return Name;
        }

        public string GetUuid()
        {
            // Takes only the first entry of the UUID array the device reports; the service opens
            // its RFCOMM socket with this value.
            return _nativeDevice.GetUuids()[0].ToString();
        }
    }
}
