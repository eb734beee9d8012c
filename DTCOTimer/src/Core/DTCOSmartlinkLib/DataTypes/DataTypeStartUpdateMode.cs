using System.Linq;

namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    /// <summary>
    /// Starts an upgrade: id, number of blocks (two bytes, high first), then the image header's
    /// timestamp, version and CRC as the image stores them.
    /// </summary>
    public class DataTypeStartUpdateMode : DataTypeBase
    {
        public int NumberOfBlocks { get; set; }
        public byte[] Timestamp { get; set; }
        public byte[] UpgradeFileVersion { get; set; }
        public byte[] CRCOfFile { get; set; }

        public override byte[] GetBytes()
        {
            return new[] { DataId, (byte)(NumberOfBlocks >> 8), (byte)NumberOfBlocks }
                .Concat(Timestamp ?? new byte[4])
                .Concat(UpgradeFileVersion ?? new byte[4])
                .Concat(CRCOfFile ?? new byte[4])
                .ToArray();
        }
    }
}
