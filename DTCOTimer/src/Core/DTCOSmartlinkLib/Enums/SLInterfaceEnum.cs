/*
 * Device interfaces as consecutive values from KLINE (0) to ERROR (5).
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLInterfaceEnum
    {
        KLINE,
        DOWNLOAD,
        CONFIGURATION,
        UPGRADE,
        SESSION_HANDLING,
        ERROR,

     }
}
