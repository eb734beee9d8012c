using System;

namespace DTCOTimer.Core.Interfaces
{
    /// <summary>
    /// Blue tooth device interface
    /// Provide elementary information about device in cross platform way
    /// </summary>
    public interface IBluetoothDevice : IEquatable<IBluetoothDevice>
    {
        /// <summary>
        /// Returns visible name of device
        /// </summary>
        /// <value>Name of BT device.</value>
        string Name { get; }

        /// <summary>
        /// Return BT address (BDAddr) of device
        /// </summary>
        /// <value>The address.</value>
        string Address { get; }

        /// <summary>
        /// Return BT uuid of device
        /// </summary>
        /// <returns>The uuid.</returns>
        string GetUuid();

        /// <summary>
        /// Gets the native representation of device.
        /// !!!! Not to be used in shared code             !!!!
        /// It is in place only because currently there is no other way to work properly with 
        /// method GetBluetoothDevice() in platform specific projects
        /// </summary>
        /// <value>The native.</value>
        object Native { get; }
    }
}
