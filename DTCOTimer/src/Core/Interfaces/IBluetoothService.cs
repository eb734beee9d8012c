using System.Collections.Generic;
using System.Threading.Tasks;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;

namespace DTCOTimer.Core.Interfaces
{
    /// <summary>
    /// Blue tooth service interface
    /// Defines interaction with bt services
    /// </summary>
    public interface IBluetoothService
    {
        /// <summary>
        /// Determines whether this instance is connected
        /// </summary>
        /// <value><c>true</c> if this instance is connected; otherwise, <c>false</c>.</value>
        bool IsConnected { get; }

        /// <summary>
        /// Determines whether this instance is busy
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        bool IsBusy { get; }

        /// <summary>
        /// Determines whether bluetooth on mobile device is enabled
        /// </summary>
        /// <returns><c>true</c>, if bluetooth is enabled, <c>false</c> otherwise.</returns>
        Task<bool> IsBluetoothEnabled();

        /// <summary>
        /// Connects to the smart link
        /// </summary>
        /// <returns>The to smart link.</returns>
        /// <param name="callback">Callback.</param>
        Task ConnectToSmartLink(ISLStateCallback callback);

        /// <summary>
        /// Executes the operation
        /// </summary>
        /// <returns>The operation.</returns>
        /// <param name="cmd">Cmd.</param>
        /// <param name="callback">Callback.</param>
        Task Process(SLCmdBase cmd, ISLOperationCallback callback);

        /// <summary>
        /// Disconnects from target device
        /// </summary>
        void Disconnect(ISLStateCallback callback);

        /// <summary>
        /// Get all paired bt devices
        /// </summary>
        /// <returns>The paired device list.</returns>
        Task<List<IBluetoothDevice>> GetPairedDevices(ISLStateCallback callback);

        /// <summary>
        /// Sets bluetooth device that should be used in all BT operations
        /// </summary>
        /// <param name="device">Device.</param>
        void SetBluetoothDevice(IBluetoothDevice device);
    }
}
