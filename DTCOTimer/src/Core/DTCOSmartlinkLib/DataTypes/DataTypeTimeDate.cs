/*
 * Holds separate clock fields. CmdResult joins them as day.month.year hours:minutes:seconds,
 * padding all but the year to two digits (Hours 7 gives "07"), and leaves out both local offsets.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeTimeDate : DataTypeBase
    {
        public int Seconds { get; set; }
        public int Minutes { get; set; }
        public int Hours { get; set; }
        public int Month { get; set; }
        public int Day { get; set; }
        public int Year { get; set; }
        public int LocalMinuteOffset { get; set; }
        public int LocalHourOffset { get; set; }

        public override string CmdResult => $"{Day:00}.{Month:00}.{Year} {Hours:00}:{Minutes:00}:{Seconds:00}";
    }
}
