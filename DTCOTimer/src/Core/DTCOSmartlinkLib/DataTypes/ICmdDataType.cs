/*
 * Contract for command data that turns into bytes and exposes a result string.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public interface ICmdDataType
    {
        byte[] GetBytes();

        string CmdResult { get; }
    }
}
