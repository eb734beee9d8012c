/*
 * Holds the parsed update date. CmdResult shows only day.month.year, with no time.
 */
using System;

namespace DTCOTimer.Core.DTCOSmartlinkLib.DataTypes
{
    public class DataTypeDateOfLastFirmwareUpdate : DataTypeBase
    {
        public DateTime Date { get; set; }

        public override string CmdResult => Date.ToString("dd.MM.yyyy");
    }
}
