using System;
using System.Linq;
using DTCOTimer.Core.DTCOSmartlinkLib.Enums;

namespace DTCOTimer.Core.DTCOSmartlinkLib
{
    /// <summary>
    /// One frame from the adapter: [0] 0x5A, [1] interface, [2] session token, [3] length high,
    /// [4] length low, then the data and a closing XOR byte.
    /// </summary>
    public class SmartLinkMessage
    {
        public byte[] Packet { get; }
        public SLInterfaceEnum SmartLinkInterface { get; }
        public byte SessionToken { get; }
        public byte[] Data { get; }

        public SmartLinkMessage(byte[] packet)
        {
            Packet = packet;
            SmartLinkInterface = (SLInterfaceEnum)packet[1];
            SessionToken = packet[2];
            // The data may be cut short when fewer bytes arrived than the length says.
            var length = Math.Min((packet[3] << 8) | packet[4], Math.Max(packet.Length - 5, 0));
            Data = packet.Skip(5).Take(length).ToArray();
        }

        public override string ToString()
        {
            return BitConverter.ToString(Packet);
        }
    }
}
