/*
 * Refit HTTP client contract for firmware queries and downloads; Refit builds the implementation
 * from these attributes.
 */
using Refit;
using System.Net.Http;
using System.Threading.Tasks;

namespace DTCOTimer.Core.Interfaces
{
    public interface IFWRestService
    {
        /// <summary>
        /// Refit fills request_param into the query string and returns the body as a raw string.
        /// </summary>
        [Get("/fleetservices/Mobility/account?CR300A_Request={request_param}")]
        [Headers("Accept: application/json")]
        Task<string> GetFirmwareInfo(string request_param);

        /// <summary>
        /// Returns the HttpContent unread, so callers consume the binary body themselves.
        /// </summary>
        [Get("/firmware.bin?f=1")]
        Task<HttpContent> DownloadFirmwareFile();
    }
}
