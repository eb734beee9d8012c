using System;
using System.Linq;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands
{
    /// <summary>
    /// A request to the adapter: builds its frame, knows its reply, parses it and hands the result
    /// on to OperationCallback.
    /// </summary>
    public abstract class SLCmdBase : ISLOperationCallback
    {
        private const byte FRAME_START = 0x5A;
        private const byte POSITIVE_RESPONSE = 0x40;

        private byte[] _data = new byte[0];

        /// <summary>
        /// The class name without "SLCmd", as SmartLink.GetCommand finds it.
        /// </summary>
        public string Name => GetType().Name.Replace("SLCmd", "");

        public byte SessionToken { get; set; }
        public SLInterfaceEnum SmartLinkInterface { get; set; }
        public ISLOperationCallback OperationCallback { get; set; }
        public ISLStateCallback StateCallback { get; set; }

        /// <summary>
        /// The request data is the id followed by the data.
        /// </summary>
        public void SetData(byte id, byte[] data)
        {
            _data = new[] { id }.Concat(data ?? new byte[0]).ToArray();
        }

        public void SetData(byte[] data)
        {
            _data = data ?? new byte[0];
        }

        /// <summary>
        /// The whole frame: start byte, interface, token, 16-bit length, data and XOR of all before.
        /// </summary>
        public byte[] GetData()
        {
            var frame = new byte[_data.Length + 6];
            frame[0] = FRAME_START;
            frame[1] = (byte)SmartLinkInterface;
            frame[2] = SessionToken;
            frame[3] = (byte)(_data.Length >> 8);
            frame[4] = (byte)_data.Length;
            Array.Copy(_data, 0, frame, 5, _data.Length);
            frame[frame.Length - 1] = frame.Take(frame.Length - 1).Aggregate((byte)0, (x, b) => (byte)(x ^ b));
            return frame;
        }

        /// <summary>
        /// A reply answers this command when it comes on the same interface with the request's
        /// first byte plus 0x40 and, for KLINE reads, the same data id.
        /// </summary>
        public virtual bool IsResponse(SmartLinkMessage message)
        {
            if (message.SmartLinkInterface != SmartLinkInterface || message.Data.Length == 0 || _data.Length == 0)
            {
                return false;
            }

            if (message.Data[0] != (byte)(_data[0] + POSITIVE_RESPONSE))
            {
                return false;
            }

            return SmartLinkInterface != SLInterfaceEnum.KLINE
                || (message.Data.Length >= 3 && message.Data[1] == _data[1] && message.Data[2] == _data[2]);
        }

        public virtual void ParseResponse(SLOperationResult operationResult)
        {
        }

        public void OnSmartLinkOperationResult(SLOperationResult operationResult)
        {
            // Bluetooth errors are made without a command; the result then names this one.
            if (operationResult.SmartLinkCommand == null)
            {
                operationResult.SetSmartLinkCommand(this);
            }

            if (operationResult.IsOk && !operationResult.IsNegativeResponse)
            {
                ParseResponse(operationResult);
            }

            HandOn(operationResult);
        }

        protected virtual void HandOn(SLOperationResult operationResult)
        {
            OperationCallback?.OnSmartLinkOperationResult(operationResult);
        }
    }
}
