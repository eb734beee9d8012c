/*
 * Holds a software number string. CmdResult returns it unchanged, null until assigned.
 */
namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeSystemSupplierECUSoftwareNumber : DataTypeBase
    {
        public string Number { get; set; }

        public override string CmdResult => Number;
    }
}
