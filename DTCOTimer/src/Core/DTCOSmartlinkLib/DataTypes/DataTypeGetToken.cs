namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    /// <summary>
    /// The session token the adapter gave; later commands carry it.
    /// </summary>
    public class DataTypeGetToken : DataTypeBase
    {
        public byte Token { get; set; }

        public override string CmdResult => Token.ToString();
    }
}
