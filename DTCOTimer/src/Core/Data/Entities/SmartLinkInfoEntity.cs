/*
 * SQLite row of device details. SLId holds the Id of a SmartLinkEntity row, which is how the
 * repository links the two.
 */
using SQLite;

namespace DTCOTimer.Core.Data.Entities
{
    [Table("SmartlinkInfo")]
    public class SmartLinkInfoEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int SLId { get; set; }

        public string SLFirmwareVersion { get; set; }

        public string SLLastUpdate { get; set; }

        public string SLSerialNumber { get; set; }

        public string DTCOHWNumber { get; set; }

        public string DTCOSWNumber { get; set; }
    }
}
