/*
 * Holds the card type read from a slot. CmdResult is the enum's name, NotChecked until something
 * is set.
 */
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;

namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeTachoCardSlot : DataTypeBase
    {
        public SLTachoCardTypeEnum CardType { get; set; } = SLTachoCardTypeEnum.NotChecked;

        public override string CmdResult => CardType.ToString();
    }
}
