// Stand-in for android.bluetooth: the adapter, paired devices and RFCOMM sockets. The paired
// devices are the SmartLink stand-ins of the device file ($SMARTLINK_DEVICES, else devices.json
// beside the program); a socket hands each whole request frame to its device and makes the reply
// readable. Switching a device or the adapter off drops its links and broadcasts ACL_DISCONNECTED
// with the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Util;
using Java.Util;
using SmartLinkStandIn;

namespace Android.Bluetooth
{
    /// <summary>
    /// Builds one BluetoothDevice for each loaded SmartLink the first time DefaultAdapter is read.
    /// Each device keeps a list of its connected sockets, so switching the device or the adapter
    /// off can close them all at once. A socket buffers the bytes written to it into frames, passes
    /// each frame to the device's Handle method and queues the answer so Read can return it.
    /// </summary>
    public class BluetoothAdapter
    {
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ActionConnectionStateChanged = "android.bluetooth.adapter.action.CONNECTION_STATE_CHANGED";
        public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";

        private static readonly Lazy<BluetoothAdapter> Default = new Lazy<BluetoothAdapter>(() => new BluetoothAdapter());

        private BluetoothAdapter()
        {
            var path = System.Environment.GetEnvironmentVariable("SMARTLINK_DEVICES");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppContext.BaseDirectory, "devices.json");
            }
            PairedDevices = SmartLinkDevice.Load(path).Select(d => new BluetoothDevice(this, d)).ToList();
        }

        public static BluetoothAdapter DefaultAdapter => Default.Value;

        public bool IsEnabled { get; private set; } = true;

        public ICollection<BluetoothDevice> BondedDevices => IsEnabled ? PairedDevices.ToList() : new List<BluetoothDevice>();

        /// <summary>All paired devices, also while the adapter is off (for the host).</summary>
        public IReadOnlyList<BluetoothDevice> PairedDevices { get; }

        public bool Enable() => Switch(true);

        public bool Disable() => Switch(false);

        /// <summary>
        /// The state changes at once and the broadcast carries no extras, unlike Android, which
        /// switches the adapter on or off asynchronously and puts EXTRA_STATE in
        /// ACTION_STATE_CHANGED.
        /// </summary>
        private bool Switch(bool on)
        {
            if (IsEnabled != on)
            {
                IsEnabled = on;
                Log.Info("BluetoothAdapter", "Bluetooth " + (on ? "on" : "off"));
                if (!on)
                {
                    PairedDevices.ToList().ForEach(d => d.DropLinks());
                }
                Application.Context.SendBroadcast(new Intent(ActionStateChanged));
            }
            return true;
        }
    }

    public class BluetoothDevice
    {
        public const string ActionAclConnected = "android.bluetooth.device.action.ACL_CONNECTED";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

        /// <summary>The Serial Port Profile, the service a SmartLink offers.</summary>
        private static readonly UUID Spp = UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");

        private readonly BluetoothAdapter _adapter;
        private readonly List<BluetoothSocket> _sockets = new List<BluetoothSocket>();

        internal BluetoothDevice(BluetoothAdapter adapter, SmartLinkDevice device)
        {
            _adapter = adapter;
            StandIn = device;
        }

        public string Name => StandIn.Name;

        public string Address => StandIn.Address;

        /// <summary>The SmartLink stand-in behind this device, whose state the host changes.</summary>
        public SmartLinkDevice StandIn { get; }

        internal bool IsReachable => _adapter.IsEnabled && StandIn.IsOn;

        /// <summary>
        /// This always returns the SPP UUID alone, unlike Android, which returns the UUIDs that
        /// service discovery found on the device.
        /// </summary>
        public UUID[] GetUuids() => new[] { Spp };

        public BluetoothSocket CreateRfcommSocketToServiceRecord(UUID uuid) => new BluetoothSocket(this, uuid);

        /// <summary>Switches the device on or off; off drops its open links.</summary>
        public void SetOn(bool on)
        {
            StandIn.IsOn = on;
            Log.Info("BluetoothDevice", Name + " switched " + (on ? "on" : "off"));
            if (!on)
            {
                DropLinks();
            }
        }

        internal void DropLinks()
        {
            List<BluetoothSocket> dropped;
            lock (_sockets)
            {
                dropped = _sockets.ToList();
                _sockets.Clear();
            }
            dropped.ForEach(s => s.Close());
            if (dropped.Count > 0)
            {
                Application.Context.SendBroadcast(new Intent(ActionAclDisconnected).PutExtra(ExtraDevice, this));
            }
        }

        internal void Track(BluetoothSocket socket, bool open)
        {
            lock (_sockets)
            {
                if (open)
                {
                    _sockets.Add(socket);
                }
                else
                {
                    _sockets.Remove(socket);
                }
            }
        }
    }

    public class BluetoothSocket : IDisposable
    {
        private readonly BluetoothDevice _device;
        private readonly UUID _uuid;
        private readonly object _lock = new object();
        private readonly List<byte> _request = new List<byte>();
        private readonly Queue<byte> _reply = new Queue<byte>();
        private bool _connected;
        private bool _closed;

        internal BluetoothSocket(BluetoothDevice device, UUID uuid)
        {
            _device = device;
            _uuid = uuid;
        }

        public bool IsConnected
        {
            get
            {
                lock (_lock)
                {
                    return _connected && !_closed;
                }
            }
        }

        /// <summary>A new wrapper on each access; as on Android, closing it closes the socket.</summary>
        public Stream InputStream => new SocketStream(this, true);

        public Stream OutputStream => new SocketStream(this, false);

        public async Task ConnectAsync()
        {
            // Paging the device and opening the channel takes a moment.
            await Task.Delay(100);
            lock (_lock)
            {
                if (_closed || !_device.IsReachable || !_device.GetUuids().Contains(_uuid))
                {
                    throw new Java.IO.IOException("read failed, socket might closed or timeout, read ret: -1");
                }
                _connected = true;
            }
            _device.Track(this, true);
            Log.Info("BluetoothSocket", "connected to " + _device.Name);
            // No ExtraDevice is put in this intent, unlike Android's ACL_CONNECTED, which names
            // the device.
            Application.Context.SendBroadcast(new Intent(BluetoothDevice.ActionAclConnected));
        }

        public void Close()
        {
            lock (_lock)
            {
                if (_closed)
                {
                    return;
                }
                _closed = true;
                _request.Clear();
                _reply.Clear();
            }
            _device.Track(this, false);
            Log.Info("BluetoothSocket", "link to " + _device.Name + " closed");
        }

        public void Dispose() => Close();

        /// <summary>Bytes readable now; throws Java.IO.IOException when the link is down.</summary>
        private int Available()
        {
            lock (_lock)
            {
                if (!_connected || _closed || !_device.IsReachable)
                {
                    throw new Java.IO.IOException(_connected ? "socket closed" : "socket not connected");
                }
                return _reply.Count;
            }
        }

        private int Read(byte[] buffer, int offset, int count)
        {
            while (Available() == 0)
            {
                Thread.Sleep(1);
            }
            lock (_lock)
            {
                int n = 0;
                while (n < count && _reply.Count > 0)
                {
                    buffer[offset + n++] = _reply.Dequeue();
                }
                return n;
            }
        }

        /// <summary>Collects whole frames (length in bytes 3-4, frame = length + 6) for the device.</summary>
        private void Write(byte[] buffer, int offset, int count)
        {
            Available();
            lock (_lock)
            {
                _request.AddRange(new ArraySegment<byte>(buffer, offset, count));
                int size;
                // Unlike a real socket, written bytes reach the device only as whole frames: if
                // bytes 3 and 4 are 0x00 and 0x02, the frame is 2 + 6 = 8 bytes, so a first write
                // of 5 bytes only waits in the buffer.
                while (_request.Count >= 5 && _request.Count >= (size = ((_request[3] << 8) | _request[4]) + 6))
                {
                    byte[] frame = _request.GetRange(0, size).ToArray();
                    _request.RemoveRange(0, size);
                    foreach (var b in _device.StandIn.Handle(frame) ?? new byte[0])
                    {
                        _reply.Enqueue(b);
                    }
                }
            }
        }

        public class SocketStream : Stream
        {
            private readonly BluetoothSocket _socket;
            private readonly bool _input;

            internal SocketStream(BluetoothSocket socket, bool input)
            {
                _socket = socket;
                _input = input;
            }

            /// <summary>Reply bytes waiting; throws Java.IO.IOException when the link is down.</summary>
            public int Available => _socket.Available();

            public override bool CanRead => _input;
            public override bool CanWrite => !_input;
            public override bool CanSeek => false;
            public override long Length => throw new NotSupportedException();

            public override long Position
            {
                get => throw new NotSupportedException();
                set => throw new NotSupportedException();
            }

            public override int Read(byte[] buffer, int offset, int count) => _socket.Read(buffer, offset, count);

            public override void Write(byte[] buffer, int offset, int count) => _socket.Write(buffer, offset, count);

            public override void Flush()
            {
            }

            protected override void Dispose(bool disposing)
            {
                _socket.Close();
                base.Dispose(disposing);
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
