/*
 * Holds the trimmed serial text. CmdResult stays null until a parse succeeds.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeSerialNumber : DataTypeBase
    {
        public string SerialNumber { get; set; }

        public override string CmdResult => SerialNumber;
    }
}
