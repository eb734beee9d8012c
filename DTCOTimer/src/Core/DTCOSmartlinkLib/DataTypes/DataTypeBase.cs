using System.Linq;

namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    /// <summary>
    /// Request bytes of a command (id, block counter, raw data) and, in the subclasses, the parsed
    /// result of its reply.
    /// </summary>
    public class DataTypeBase : ICmdDataType
    {
        public byte DataId { get; set; }
        public byte[] BlockCounter { get; set; }
        public byte[] RawData { get; set; }

        public virtual byte[] GetBytes()
        {
            return new[] { DataId }
                .Concat(BlockCounter ?? new byte[0])
                .Concat(RawData ?? new byte[0])
                .ToArray();
        }

        public virtual string CmdResult => string.Empty;
    }
}
