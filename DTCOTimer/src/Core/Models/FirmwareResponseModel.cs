namespace DTCOTimer.Core.Models
{
    /// <summary>
    /// The firmware service's answer: the newest version and the address to download it from.
    /// </summary>
    public class FirmwareResponseModel
    {
        public int Key { get; set; }

        public string Path { get; set; }
    }
}
