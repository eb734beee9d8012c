/*
 * Drives one Bluetooth RFCOMM link to a paired device whose name contains "smartlink". A caller
 * lists paired devices, picks one with SetBluetoothDevice, connects with ConnectToSmartLink, then
 * sends commands through Process and gets each parsed reply through an operation callback.
 * Link-level events go to the state callback stored by the latest GetPairedDevices,
 * ConnectToSmartLink or Disconnect call, and Process also uses that callback for its Bluetooth-off
 * and not-connected errors. One request runs at a time, guarded by IsBusy, and each reply is read
 * until its header's length shows it is whole. System Bluetooth broadcasts are also received, so
 * an ACL disconnect of the chosen device drops the socket.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.IO;
using Java.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DTCOTimer.Core.Interfaces;
using DTCOTimer.Core.Enums;
using System.Threading.Tasks;
using DTCOTimer.Core.DTCOSmartlinkLib;
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.Utils;

namespace DTCOTimer.Droid.Core.BluetoothLib
{
    public class BluetoothServiceDroid : BroadcastReceiver, IBluetoothService
    {
        private BluetoothAdapter _btAdapter;
        /// <summary>
        /// Null until the first connect attempt, and null again after Disconnect or an ACL
        /// disconnect of the chosen device; IsConnected reads it.
        /// </summary>
        private BluetoothSocket _btSocket;

        /// <summary>
        /// Set only by SetBluetoothDevice and cleared by Disconnect; ConnectToSmartLink refuses to
        /// run while it is null.
        /// </summary>
        private BluetoothDeviceDroid _theDevice;

        private ISLOperationCallback _operationResultCallback;
        private ISLStateCallback _stateCallback;

        /// <summary>
        /// The command from the latest Process(SLCmdBase) call, handed to the result factory so the
        /// reply is parsed for it; a raw-bytes Process call leaves the previous value in place.
        /// </summary>
        private SLCmdBase _cmd;

        /// <summary>
        /// Holds the last whole reply, trimmed to its received length.
        /// </summary>
        private byte[] _buffer;

        public bool IsConnected => _btSocket != null && _btSocket.IsConnected;
        public bool IsBusy { get; private set; } = false;

        /// <summary>
        /// Registers this instance on the application context for adapter state, connection state
        /// and ACL connect and disconnect broadcasts, so OnReceive runs for them.
        /// </summary>
        public BluetoothServiceDroid()
        {
            this._btAdapter = BluetoothAdapter.DefaultAdapter;

            IntentFilter filter = new IntentFilter();
            filter.AddAction(BluetoothAdapter.ActionStateChanged);
            filter.AddAction(BluetoothAdapter.ActionConnectionStateChanged);
            filter.AddAction(BluetoothDevice.ActionAclConnected);
            filter.AddAction(BluetoothDevice.ActionAclDisconnected);
            Android.App.Application.Context.RegisterReceiver(this, filter);
        }

        /// <summary>
        /// When Bluetooth is off, starts the system enable request and then returns the adapter
        /// state read right after, so the result does not wait for the user's answer.
        /// </summary>
        public async Task<bool> IsBluetoothEnabled()
        {
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                IntentEnableBluetooth();
            }

            return await Task.FromResult(BluetoothAdapter.DefaultAdapter.IsEnabled);
        }

        /// <summary>
        /// Returns null rather than an empty list when Bluetooth is off, after reporting
        /// BLUETOOTH_NOT_ENABLE to the callback; otherwise it returns one wrapper per bonded device
        /// that passes GetPairedSmartLinks, which may be none.
        /// </summary>
        public async Task<List<IBluetoothDevice>> GetPairedDevices(ISLStateCallback callback)
        {
            _stateCallback = callback;
            if (await IsBluetoothEnabled() == false)
            {
                _stateCallback?.OnSmartLinkConnecting(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_NOT_ENABLE));
                return null;
            }

            var btDevices = GetPairedSmartLinks();
            List<IBluetoothDevice> result = new List<IBluetoothDevice>();

            foreach (var device in btDevices)
            {
                result.Add(new BluetoothDeviceDroid(device));
            }

            return result;
        }

        public async Task ConnectToSmartLink(ISLStateCallback callback)
        {
            _stateCallback = callback;
            if (await IsBluetoothEnabled() == false)
            {
                _stateCallback?.OnSmartLinkConnecting(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_NOT_ENABLE));
                return;
            }

            if (_theDevice == null)
            {
                _stateCallback?.OnSmartLinkConnecting(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_DEVICE_NOT_FOUND));
                return;
            }

            // Up to three attempts, 300 ms apart. Success is not reported, and the failure error
            // is sent only after the third attempt, which is still followed by a final 300 ms
            // delay, so a full failure takes about 900 ms plus the three connect times.
            for (int i = 0; i < 3; i++)
            {
                if (await CreateSocket())
                    break;

                if (i == 2)
                    _stateCallback?.OnSmartLinkConnecting(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_CONNECTION_FAILED));

                await Task.Delay(300);
            }
        }


        /// <summary>
        /// Any earlier socket is closed and disposed first, so a retry never leaves two sockets
        /// open; the new one targets the device's first UUID. Exceptions are logged and turned into
        /// false so the retry loop can go on.
        /// </summary>
        private async Task<bool> CreateSocket()
        {
            try
            {
                if (_btSocket != null)
                {
                   if (_btSocket.IsConnected)
                    {
                        _btSocket.Close();                     
                    }
                    _btSocket.Dispose();
                    _btSocket = null;
                }

                _btSocket = ((BluetoothDevice)_theDevice.Native).CreateRfcommSocketToServiceRecord(UUID.FromString(_theDevice.GetUuid()));
                await _btSocket.ConnectAsync();
            }
            catch (Java.IO.IOException ioException)
            {
                Logger.Instance.Error($"Connect To Remote Device: {ioException}");
                return false;
            }
            catch (Exception generalException)
            {
                Logger.Instance.Error($"Connect To Remote Device: {generalException}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in order: Bluetooth enabled, then connected, then busy. The first two report
        /// through the state callback and only the busy case through the operation callback. IsBusy
        /// is cleared before the result callback on both the normal and the exception path, so the
        /// callback may start the next request.
        /// </summary>
        public async Task Process(byte[] bytes, ISLOperationCallback callback)
        {
            _operationResultCallback = callback;
            if (await IsBluetoothEnabled() == false)
            {
                _stateCallback?.OnSmartLinkConnecting(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_NOT_ENABLE));
                return;
            }

            if (!IsConnected)
            {
                _stateCallback?.OnSmartLinkDisconnected(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_NOT_CONNECTED));
                return;
            }

            // A second call while one is running gets SMARTLINK_BUSY rather than waiting its turn.
            if (IsBusy)
            {
                _operationResultCallback?.OnSmartLinkOperationResult(new SLOperationResult().SetError(DTCOTimer.Core.DTCOSmartlinkLib.Enums.SLErrorCodeEnum.SMARTLINK_BUSY));
                return;
            }

            SLOperationResult result = null;

            IsBusy = true;

            try
            {
                if (await WriteBytesToStream(bytes))
                {
                    result = await ReadBytesFromStream();
                }
                else
                {
                    // A failed write is reported as a lost connection and no read is tried.
                    result = new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_CONNECTION_LOST);
                }

                IsBusy = false;

                _operationResultCallback?.OnSmartLinkOperationResult(result);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"BTM ERROR: {ex}");

                IsBusy = false;
                _operationResultCallback?.OnSmartLinkOperationResult(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_CONNECTION_LOST));
            }
        }

        /// <summary>
        /// Records the command first so ReadBytesFromStream can build a result for it, then sends
        /// its encoded bytes.
        /// </summary>
        public async Task Process(SLCmdBase cmd, ISLOperationCallback callback)
        {
            this._cmd = cmd;
            await Process(cmd.GetData(), callback);
        }

        /// <summary>
        /// Closes both streams and the socket, forgets the chosen device and clears IsBusy, then
        /// reports a data result rather than an error, which tells a user disconnect apart from a
        /// lost link. A later connect needs SetBluetoothDevice again.
        /// </summary>
        public void Disconnect(ISLStateCallback callback)
        {
            this._stateCallback = callback;
            if (_btSocket != null)
            {
                _btSocket.InputStream.Close();
                _btSocket.OutputStream.Close();
                _btSocket.Close();
                _btSocket = null;
            }

            _theDevice = null;
            IsBusy = false;

            _stateCallback?.OnSmartLinkDisconnected(new SLOperationResult().SetData("Disconnected by user"));
        }

        public void SetBluetoothDevice(IBluetoothDevice device)
        {
            // The as cast leaves _theDevice null for any IBluetoothDevice that is not a
            // BluetoothDeviceDroid, and ConnectToSmartLink then reports
            // BLUETOOTH_DEVICE_NOT_FOUND.
            _theDevice = device as BluetoothDeviceDroid;
        }

        private List<BluetoothDevice> GetPairedSmartLinks()
        {
            // The name match ignores case, and devices with no name are skipped.
            return _btAdapter.BondedDevices.Where(x => x.Name != null && x.Name.ToLower().Contains("smartlink")).ToList();
        }

        private void IntentEnableBluetooth()
        {
            Intent intent = new Intent(BluetoothAdapter.ActionRequestEnable);
            // NewTask is required because the activity is started from the application context
            // rather than from an Activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        public override void OnReceive(Context context, Intent intent)
        {
            string action = intent.Action;

            // The first three actions are registered but do nothing here.
            switch(action)
            {
                case (BluetoothAdapter.ActionStateChanged):
                {
                    break;
                }
                case BluetoothAdapter.ActionConnectionStateChanged:
                {
                    break;
                }
                case BluetoothDevice.ActionAclConnected:
                    {
                        break;
                    }
                // Only an ACL disconnect of the chosen adapter acts; the socket is dropped and the
                // state callback hears BLUETOOTH_NOT_CONNECTED.
                case BluetoothDevice.ActionAclDisconnected:
                    {
                        var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
                        if (device?.Address != _theDevice?.Address)
                            break;

                        if (_btSocket != null)
                        {
                            if (_btSocket.IsConnected)
                            {
                                _btSocket.Close();
                            }
                            _btSocket.Dispose();
                            _btSocket = null;
                        }

                        _stateCallback?.OnSmartLinkDisconnected(new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_NOT_CONNECTED));
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns false on any exception after logging it; Process then reports
        /// BLUETOOTH_CONNECTION_LOST.
        /// </summary>
        private async Task<bool> WriteBytesToStream(byte[] buffer)
        {
            try
            {
                // The stream is the socket's own and is not closed here: closing it would close
                // the socket.
                Stream outputStream = _btSocket.OutputStream;
                await outputStream.WriteAsync(buffer, 0, buffer.Length);
            }
            catch (Exception ex)
            {
                Logger.Instance.Error($"ERROR Occured when writing to output stream. Description: {ex}");
                return false;
            }

            return true;
        }

        private async Task<SLOperationResult> ReadBytesFromStream()
        {
            int downloadedLength = 0;
            int responseLength;

            int responseExpectedLength = 0;
            var currBuffer = new byte[256];

            try
            {
                // The stream is the socket's own and is not closed here, so later replies can be
                // read.
                Stream inputStream = _btSocket.InputStream;
                // Polls in a tight loop with no delay until data is available, appending each read
                // after the bytes already held.
                while (true)
                {
                    //Wait for receiving the data. Steams.CanRead should be set only after activated. 
                    if (inputStream.CanRead == false || !inputStream.IsDataAvailable())
                        continue;

                    responseLength = await inputStream.ReadAsync(currBuffer, downloadedLength, currBuffer.Length - downloadedLength);
                    // Nothing read means the stream has ended or the buffer is full: no whole
                    // reply can come.
                    if (responseLength <= 0)
                        throw new Java.IO.IOException("No whole reply received");
                    downloadedLength += responseLength;

                    if (downloadedLength < 5)
                        continue;

                    // The expected payload length is the sum of header bytes 3 and 4, and a reply
                    // is whole once six more bytes than that have arrived. Example: bytes 3 and 4
                    // of 0 and 20 give 20, so reading stops at 26 bytes or more; at most 256 bytes
                    // fit in the fixed buffer.
                    responseExpectedLength = currBuffer[3] + currBuffer[4];
                    if (downloadedLength >= responseExpectedLength + 6)
                        break;
                }

                // Copies only the received bytes, so SmartLinkMessage sees the exact reply length.
                _buffer = new byte[downloadedLength];
                Array.Copy(currBuffer, _buffer, downloadedLength);

                SmartLinkMessage msg = new SmartLinkMessage(_buffer);

                return new SLOperationResult().SetSmartLinkCommand(_cmd).Factory(msg);
            }
            catch (Exception ex)
            {
                // Any failure, including an incomplete reply, becomes BLUETOOTH_CONNECTION_LOST.
                Logger.Instance.Error($"ERROR Occured when reading from input stream. Description: {ex}");
                return new SLOperationResult().SetError(BluetoothErrorEnum.BLUETOOTH_CONNECTION_LOST);
            }
        }
    }
}
