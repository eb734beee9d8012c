/*
 * Upgrade steps numbered 0 to 2: start update mode, transfer blocks, reset.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLUpgradeEnum
    {
        StartUpdateMode,
        TransferBlocks,
        ResetSmartLink
    }
}
