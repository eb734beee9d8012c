/*
 * Parses three configuration replies from the adapter into their DataType results. Each
 * ParseResponse first puts a fresh Result in place, then reads the bytes after Data[0], the
 * response byte. SLCmdBase calls it only for positive replies. A short or malformed reply is
 * logged and leaves Result at its defaults, and that Result is still handed on afterwards.
 */
using System;
using System.Text;

using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands
{
    public class SLCmdSerialNumber : SLCmdBase
    {
        public DataTypeSerialNumber Result { get; private set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            // This runs before the try, so Result is never null after a parse, even a failed one.
            this.Result = new DataTypeSerialNumber();

            try
            {
                var data = operationResult.SmartLinkMessage.Data;
                // All bytes after the response byte are read as ASCII, and spaces and NUL padding
                // are trimmed from both ends. Empty Data makes the count -1, which throws into the
                // catch and leaves SerialNumber null.
                this.Result.SerialNumber = Encoding.ASCII.GetString(data, 1, data.Length - 1).Trim(' ', '\0');
            }
            catch (Exception ex)
            {
                Utils
                    .Logger
                    .Instance
                    .Error(string.Format("Error occured when parsing response. Command: {0}. Description: {1}", this.Name, ex));
            }
        }
    }

    /// <summary>
    /// The version is four bytes, little-endian, as the firmware image header stores it.
    /// </summary>
    public class SLCmdFirmwareVersion : SLCmdBase
    {
        public DataTypeFirmwareVersion Result { get; private set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            this.Result = new DataTypeFirmwareVersion();

            try
            {
                // Bytes 1 to 4 form the integer in BitConverter's byte order. Fewer than five
                // bytes throws, and VersionInt stays 0.
                this.Result.VersionInt = BitConverter.ToInt32(operationResult.SmartLinkMessage.Data, 1);
            }
            catch (Exception ex)
            {
                Utils
                    .Logger
                    .Instance
                    .Error(string.Format("Error occured when parsing response. Command: {0}. Description: {1}", this.Name, ex));
            }
        }
    }

    /// <summary>
    /// The date is four bytes of Unix seconds, little-endian.
    /// </summary>
    public class SLCmdDateOfLastFirmwareUpdate : SLCmdBase
    {
        public DataTypeDateOfLastFirmwareUpdate Result { get; private set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            this.Result = new DataTypeDateOfLastFirmwareUpdate();

            try
            {
                // The value is read unsigned and widened to long, so no count of seconds turns
                // negative. LocalDateTime then shifts the UTC moment into the device's time zone.
                var seconds = BitConverter.ToUInt32(operationResult.SmartLinkMessage.Data, 1);
                this.Result.Date = DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
            }
            catch (Exception ex)
            {
                Utils
                    .Logger
                    .Instance
                    .Error(string.Format("Error occured when parsing response. Command: {0}. Description: {1}", this.Name, ex));
            }
        }
    }
}
