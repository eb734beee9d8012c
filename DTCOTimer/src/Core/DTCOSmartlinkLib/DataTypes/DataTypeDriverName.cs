namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    /// <summary>
    /// The driver's names from the card; empty while no card has been read.
    /// </summary>
    public class DataTypeDriverName : DataTypeBase
    {
        public string Surname { get; set; } = string.Empty;
        public string FirstNames { get; set; } = string.Empty;

        public override string CmdResult => $"{Surname} {FirstNames}".Trim();
    }
}
