/*
 * Parses a time and date reply from fixed positions in the message data. Each field is a single
 * byte: some are shifted, some are offset, and others are taken as they are.
 */
using System;

using Xamarin.Forms;
using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands
{
    public class SLCmdTimeDate : SLCmdBase
    {
        public DataTypeTimeDate Result { get; set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            this.Result = new DataTypeTimeDate();

            try
            {
                // The low two bits are dropped, so a byte of 80 gives 20 seconds.
                this.Result.Seconds = Convert.ToInt32(operationResult.SmartLinkMessage.Data[3]) >> 2;
                this.Result.Minutes = Convert.ToInt32(operationResult.SmartLinkMessage.Data[4]); 
                this.Result.Hours = Convert.ToInt32(operationResult.SmartLinkMessage.Data[5]);
                this.Result.Month = Convert.ToInt32(operationResult.SmartLinkMessage.Data[6]); 
                // For example 20 >> 2 is 5, and adding one gives day 6.
                this.Result.Day = (Convert.ToInt32(operationResult.SmartLinkMessage.Data[7]) >> 2) + 1;
                // A byte of 39 gives year 2024.
                this.Result.Year = (1985 + Convert.ToInt32(operationResult.SmartLinkMessage.Data[8]));
                // Both offsets are stored relative to 125, so a byte of 155 gives +30 and a byte
                // of 125 gives 0.
                this.Result.LocalMinuteOffset = Convert.ToInt32(operationResult.SmartLinkMessage.Data[9]) - 125;
                this.Result.LocalHourOffset = Convert.ToInt32(operationResult.SmartLinkMessage.Data[10]) - 125;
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
