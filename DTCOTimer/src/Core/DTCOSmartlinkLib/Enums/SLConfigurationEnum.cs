/*
 * Configuration items: DateOfLastFirmwareUpdate is set to 3, so value 2 is skipped.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLConfigurationEnum
    {
        SerialNumber,
        FirmwareVersion,
        DateOfLastFirmwareUpdate = 3
    }
}
