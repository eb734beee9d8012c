/*
 * Connection states from Disconnected (0) through Connecting and Connected to InProcess (3).
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLConnectionStateEnum
    {
        Disconnected,
        Connecting,
        Connected,
        InProcess
    }
}
