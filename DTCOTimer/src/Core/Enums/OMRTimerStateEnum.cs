/*
 * Five timer states numbered 0 to 4, running from StopBefore through Drive to StopAfter.
 */
namespace DTCOTimer.Core.Enums
{
    public enum OMRTimerStateEnum
    {
        StopBefore,
        PrepareToDrive,
        Drive,
        PrepareToStop,
        StopAfter
    }
}
