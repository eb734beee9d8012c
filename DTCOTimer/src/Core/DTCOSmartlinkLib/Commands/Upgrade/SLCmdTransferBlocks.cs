/*
 * Transfer-block command with no members beyond its base class.
 */
using Xamarin.Forms;

namespace DTCOTimer.Core.DTCOSmartlinkLib.Commands.Upgrade
{
    public class SLCmdTransferBlocks : SLCmdBase
    {
       
    }
}
