/*
 * SQLite row for app settings. A new object defaults to sound on, 10 yellow-timer seconds and an
 * empty language.
 */
using SQLite;

namespace DTCOTimer.Core.Data.Entities
{
    [Table("AppConfig")]
    public class AppConfigEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        
        public bool LicenceAccepted { get; set; }

        public bool IsSoundEnable { get; set; } = true;

        public int YellowTimerSeconds { get; set; } = 10;

        public string Language { get; set; } = "";
    }
}
