/*
 * Driver activities are numbered 0 to 3, with Unknown set apart at 250.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.Enums
{
    public enum SLDriverActivityEnum
    {
        Rest,
        Availability,
        Work,
        Driving,
        Unknown = 250
    }
}
