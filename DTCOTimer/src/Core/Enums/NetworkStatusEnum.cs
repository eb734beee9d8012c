/*
 * Network availability via WiFi (0), via carrier data (1), or NotAvailable (2).
 */
namespace DTCOTimer.Core.Enums
{
    public enum NetworkStatusEnum
    {
        AvailableViaWiFiNetwork,
        AvailableViaCarrierDataNetwork,
        NotAvailable
    }
}
