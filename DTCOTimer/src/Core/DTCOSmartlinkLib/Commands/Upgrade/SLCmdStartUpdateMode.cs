/*
 * Start-update command. Parsing only creates an empty result, and the reply bytes are ignored.
 */
using DTCOTimer.Core.DTCOSmartlinkLib.DataTypes;

using Xamarin.Forms;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands.Upgrade
{
    public class SLCmdStartUpdateMode : SLCmdBase
    {
        public DataTypeStartUpdateMode Result { get; set; }

        public override void ParseResponse(SLOperationResult operationResult)
        {
            this.Result = new DataTypeStartUpdateMode();
        }
    }
}
