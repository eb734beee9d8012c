/*
 * Parses two driver replies: the current activity and the card holder's names. Both skip Data[0],
 * the response byte, and Data[1] and Data[2], which IsResponse compares with the request's data id
 * on KLINE. The values therefore start at Data[3]. Errors are logged and leave the fresh Result at
 * its defaults.
 */
using System;
using System.Text;

using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands
{
    public class SLCmdDriver1WorkingState : SLCmdBase
    {
        public DataTypeDriverWorkingState Result { get; private set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            this.Result = new DataTypeDriverWorkingState();

            try
            {
                // Any byte casts to the enum without a check. An undefined value then shows as its
                // number in CmdResult, while a missing byte leaves Unknown.
                this.Result.DriverActivity = (SLDriverActivityEnum)operationResult.SmartLinkMessage.Data[3];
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
    /// The value is a code page byte and 35 bytes of surname, then a code page byte and 35 bytes
    /// of first names, space padded.
    /// </summary>
    public class SLCmdDriver1Name : SLCmdBase
    {
        private const int NAME_LENGTH = 35;

        public DataTypeDriverName Result { get; private set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            this.Result = new DataTypeDriverName();

            try
            {
                var data = operationResult.SmartLinkMessage.Data;
                // Data[3] is the surname's code page byte and is skipped. The text is always
                // decoded as Latin-1, whatever that byte holds.
                this.Result.Surname = Encoding.Latin1.GetString(data, 4, NAME_LENGTH).Trim(' ', '\0');
                // The offset is 5 + 35 = 40, because the surname fills 4 to 38 and the second code
                // page byte sits at 39. If Data has fewer than 75 bytes, Surname may already be
                // set while FirstNames stays empty.
                this.Result.FirstNames = Encoding.Latin1.GetString(data, 5 + NAME_LENGTH, NAME_LENGTH).Trim(' ', '\0');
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
