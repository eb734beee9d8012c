/*
 * Parses a software-number reply into dotted digits. The UTF-8 text after the first three data
 * bytes is read as an integer, and a dot is placed between its digits.
 */
using System;
using System.Linq;
using System.Text;

using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;

using Xamarin.Forms;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands
{
    public class SLCmdSystemSupplierECUSoftwareNumber : SLCmdBase
    {
        public DataTypeSystemSupplierECUSoftwareNumber Result { get; set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            // Created before the try block, so a parse failure leaves Number unset but Result
            // non-null.
            this.Result = new DataTypeSystemSupplierECUSoftwareNumber();

            byte[] bytes = null;

            try
            {
                bytes = new byte[operationResult.SmartLinkMessage.Data.Length - 3];
                Array.Copy(operationResult.SmartLinkMessage.Data, 3, bytes, 0, bytes.Length);

                // Parsing as an integer drops leading zeros, so "0123" becomes "123". Non-numeric
                // text throws and is logged.
                string value = Convert.ToInt32(Encoding.UTF8.GetString(bytes, 0, bytes.Length)).ToString();

                StringBuilder sb = new StringBuilder();

                for(int i = 0; i < value.Length; i++)
                {
                    sb.Append(value[i].ToString() + ".");
                }

                // For example "123" builds "1.2.3." and the trailing dot is trimmed to give
                // "1.2.3".
                this.Result.Number = sb.ToString().TrimEnd('.');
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
