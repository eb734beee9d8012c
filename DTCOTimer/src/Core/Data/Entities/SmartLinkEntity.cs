/*
 * SQLite row for a paired SmartLink. The repository looks rows up by Name, and Id 0 marks an
 * unsaved row.
 */
using System;

using SQLite;

namespace DTCOTimer.Core.Data.Entities
{
    [Table("Smartlinks")]
    public class SmartLinkEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }

        public string Pin { get; set; }

        public DateTime CreatedOn { get; set; }

        public string FirmwareVersion { get; set; }

        public string DTCOVersion { get; set; }
    }
}
