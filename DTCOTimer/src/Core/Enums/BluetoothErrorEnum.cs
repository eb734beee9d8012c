/*
 * Bluetooth and session errors numbered implicitly from NO_ERROR (0) upward, each with display
 * text. Seven of the ten also carry a LocalizedKey.
 */
using DTCOTimer.Core.Attributes;

namespace DTCOTimer.Core.Enums
{
    public enum BluetoothErrorEnum
    {
        [EnumDescription(Text = "No error")]
        NO_ERROR,
        [EnumDescription(Text = "SmartLink device not found", LocalizedKey = "SmartLinkNotFound")]
        BLUETOOTH_DEVICE_NOT_FOUND,
        [EnumDescription(Text = "Bluetooth not enable", LocalizedKey = "BluetoothNotEnabled")]
        BLUETOOTH_NOT_ENABLE,
        /// <summary>
        /// GENERAL_ERROR is 3 because values are implicit; adding a member above it shifts every
        /// later number, for example BLUETOOTH_NOT_CONNECTED from 4.
        /// </summary>
        [EnumDescription(Text = "General error", LocalizedKey = "InternalError")]
        GENERAL_ERROR,

        [EnumDescription(Text = "Bluetooth not connected", LocalizedKey = "BluetoothNotConnected")]
        BLUETOOTH_NOT_CONNECTED,
        [EnumDescription(Text = "Session not open", LocalizedKey = "SessionNotOpen")]
        SESSION_NOT_OPEN,
        /// <summary>
        /// Along with NO_ERROR and COMMAND_REPLY_WRONG_CHECKSUM, this member has no LocalizedKey.
        /// </summary>
        [EnumDescription(Text = "Bluetooth device not SmartLink")]
        BLUETOOTH_DEVICE_NOT_SMARTLINK,
        [EnumDescription(Text = "Bluetooth connection lost", LocalizedKey = "BluetoothConnectionLost")]
        BLUETOOTH_CONNECTION_LOST,
        [EnumDescription(Text = "Bluetooth connection failed", LocalizedKey = "BluetoothConnectionFailed")]
        BLUETOOTH_CONNECTION_FAILED,
        [EnumDescription(Text = "Command reply wrong checksum")]
        COMMAND_REPLY_WRONG_CHECKSUM
    }
}
