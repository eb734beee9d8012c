/*
 * Builds the outcome of one SmartLink operation, either from a device message or from an error
 * value, with each setter changing this same instance and returning it so calls can be chained.
 * Factory sends the data interfaces to SetData and the ERROR interface to SetError.
 * SetSmartLinkCommand must be called before SetData for the response to be checked against its
 * command. The queue thread reads IsOk, IsNegativeResponse, IsMartianResponse and the three error
 * codes to choose between calling the command back, putting it back in the queue, or its error
 * handlers.
 */
using DTCOTimer.Core.DTCOSmartlinkLib.Commands;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;
using DTCOTimer.Core.Enums;
using DTCOTimer.Core.Extensions;
using DTCOTimer.Core.Utils;

namespace DTCOTimer.Core.DTCOSmartlinkLib
{
    public class SLOperationResult
    {
        /// <summary>
        /// The first data byte is compared with this value to detect a negative response.
        /// </summary>
        private readonly byte NEGATIVE = 0x7F;
        private SLCmdBase _cmd;

        public SLCmdBase SmartLinkCommand => _cmd;
        public SLErrorCodeEnum SmartLinkErrorCode { get; private set; }
        public BluetoothErrorEnum BluetoothErrorCode { get; private set; }
        public SLNegativeResponseEnum NegativeResponseCode { get; private set; }

        public bool IsOk { get; private set; }
        public bool IsNegativeResponse { get; private set; }
        public bool IsMartianResponse { get; private set; }
        public string Message { get; set; }
        public SmartLinkMessage SmartLinkMessage { get; set; }

        public SLOperationResult Factory(SmartLinkMessage message)
        {
            SmartLinkMessage = message;
            // An interface not listed here leaves IsOk false and sets no error code; only
            // SmartLinkMessage is stored.
            switch (message.SmartLinkInterface)
            {
                case SLInterfaceEnum.SESSION_HANDLING:
                case SLInterfaceEnum.CONFIGURATION:
                case SLInterfaceEnum.UPGRADE:
                case SLInterfaceEnum.KLINE:
                    SetData(message);
                    break;

                case SLInterfaceEnum.ERROR:
                    SetError(message);
                    break;
            }

            return this;
        }

        public SLOperationResult SetData(SmartLinkMessage message)
        {
            IsOk = true;
            Message = message.ToString();
            // A negative response keeps IsOk true but sets IsNegativeResponse, so the queue thread
            // skips its success branch and goes on to its error checks; the code comes from the
            // third data byte.
            if (message.Data[0] == NEGATIVE)
            {
                IsNegativeResponse = true;
                SetError((SLNegativeResponseEnum)message.Data[2]);
            }
            else if (_cmd != null)
            {
                // When a command is attached and the message is not its response, IsOk becomes
                // false and IsMartianResponse true, and the queue thread puts the command back at
                // the head of the queue.
                if (!_cmd.IsResponse(message))
                {
                    IsOk = false;
                    IsMartianResponse = true;
                    Logger.Instance.Info("The Martial Response!");
                }
            }

            return this;
        }

        public SLOperationResult SetData(string message)
        {
            IsOk = true;
            Message = message;

            return this;
        }

        public SLOperationResult SetError(SmartLinkMessage message)
        {
            // SmartLink error's code
            IsOk = false;
            // The error code is taken from the byte at index 6 of the raw packet.
            SmartLinkErrorCode = (SLErrorCodeEnum)message.Packet[6];
            Message = SmartLinkErrorCode.GetDescription();

            return this;
        }

        /// <summary>
        /// Only the code and message are set, and IsOk is left as it was, so after SetData it stays
        /// true.
        /// </summary>
        public SLOperationResult SetError(SLNegativeResponseEnum negativeResponse)
        {
            // SmartLink NegativeResponse code
            NegativeResponseCode = negativeResponse;
            Message = negativeResponse.GetLocalized();

            return this;
        }

        public SLOperationResult SetError(BluetoothErrorEnum bluetoothError)
        {
            // Bluetooth error's code
            BluetoothErrorCode = bluetoothError;
            // The code is stored first, and then SetError(string) sets IsOk to false and the
            // localized message.
            return SetError(bluetoothError.GetLocalized());
        }

        public SLOperationResult SetError(SLErrorCodeEnum smartLinkError)
        {
            SmartLinkErrorCode = smartLinkError;
            return SetError(smartLinkError.GetLocalized());
        }

        public SLOperationResult SetError(string message)
        {
            IsOk = false;
            Message = message;

            return this;
        }

        public SLOperationResult SetSmartLinkCommand(SLCmdBase smartLinkCmd)
        {
            _cmd = smartLinkCmd;

            return this;
        }

        public override string ToString()
        {
            // Falls back to a fixed text when no message was stored, for example for results built
            // only from a Bluetooth error.
            if (SmartLinkMessage != null)
            {
                return SmartLinkMessage.ToString();
            }

            return "SmartLinkMessage is empty.";
        }
    }
}
