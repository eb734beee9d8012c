/*
 * Card types in a slot: NotChecked (-1) is kept apart from CardNotPresent (0).
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLTachoCardTypeEnum
    {
        NotChecked = -1,
        CardNotPresent = 0,
        DriverCard = 0x01,
        WorkshopCard = 0x02,
        ControlCard = 0x03,
        CompanyCard = 0x04
    }
}
