/*
 * Adds nothing, so DataTypeBase's GetBytes and empty CmdResult apply unchanged.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeResetSmartLink : DataTypeBase
    {
    }
}
