/*
 * Reset command. Its reply carries nothing to read, and parsing only creates an empty result.
 */
using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;

using Xamarin.Forms;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands.Upgrade
{
    public class SLCmdResetSmartLink : SLCmdBase
    {
        public DataTypeResetSmartLink Result { get; set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            this.Result = new DataTypeResetSmartLink();
        }
    }
}
