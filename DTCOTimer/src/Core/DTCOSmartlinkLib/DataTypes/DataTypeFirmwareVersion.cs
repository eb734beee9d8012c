/*
 * Holds the parsed version integer. CmdResult is its decimal text, "0" before parsing.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeFirmwareVersion : DataTypeBase
    {
        public int VersionInt { get; set; }

        public override string CmdResult => VersionInt.ToString();
    }
}
