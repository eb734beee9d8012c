/*
 * Holds a hardware number string. CmdResult returns it as is, null while unset.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeSystemSupplierECUHardwareNumber : DataTypeBase
    {
        public string Number { get; set; }

        public override string CmdResult => Number;
    }
}
