/*
 * Parses a hardware-number reply by decoding the message data from index 3 onward as UTF-8 and
 * trimming spaces.
 */
using System;
using System.Text;

using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;

using Xamarin.Forms;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands
{
    public class SLCmdSystemSupplierECUHardwareNumber : SLCmdBase
    {
        public DataTypeSystemSupplierECUHardwareNumber Result { get; set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            // Result is replaced before parsing. Callers therefore get a non-null object even when
            // parsing fails and Number stays unset.
            this.Result = new DataTypeSystemSupplierECUHardwareNumber();

            byte[] bytes = null;

            try
            {
                // A reply under three bytes gives a negative array size. The exception is caught
                // and logged.
                bytes = new byte[operationResult.SmartLinkMessage.Data.Length - 3];
                Array.Copy(operationResult.SmartLinkMessage.Data, 3, bytes, 0, bytes.Length);

                this.Result.Number = Encoding.UTF8.GetString(bytes, 0, bytes.Length).Trim(' ');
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
