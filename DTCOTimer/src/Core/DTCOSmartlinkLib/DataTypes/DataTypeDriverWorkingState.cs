/*
 * Holds the parsed driver activity. CmdResult is the enum's name, Unknown until a parse sets it.
 */
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;

namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeDriverWorkingState : DataTypeBase
    {
        public SLDriverActivityEnum DriverActivity { get; set; } = SLDriverActivityEnum.Unknown;

        public override string CmdResult => DriverActivity.ToString();
    }
}
