/*
 * Maps readable data items, such as card slots, driver names, working states, time and date, and
 * ECU numbers, to their explicit identifiers.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLCmdRDBIDictionaryEnum
    {
        TachoCardSlot1 = 0xF930,
        TachoCardSlot2 = 0xF933,
        /// <summary>
        /// The values are not in declaration order: 0xF931 falls between the two card slots.
        /// </summary>
        Driver1Name = 0xF931,
        Driver2Name = 0xF932,
        Driver1WorkingState = 0xF903,
        Driver2WorkingState = 0xF904,
        TimeDate = 0xF90B,
        SystemSupplierECUHardwareNumber = 0xF192,
        SystemSupplierECUSoftwareNumber = 0xF194
    }
}
