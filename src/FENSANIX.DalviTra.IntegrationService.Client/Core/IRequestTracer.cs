using System.Net;

namespace FENSANIX.DalviTra.IntegrationService.Client.Core
{
    /// <summary>
    ///     Keeps what was sent to and received from the Integration Service.
    /// </summary>
    public interface IRequestTracer
    {
        string RawRequest { get; set; }

        string RawResponse { get; set; }

        /// <summary>
        /// HTTP status of the exchange held in RawRequest and RawResponse.
        /// </summary>
        HttpStatusCode ResponseStatusCode { get; set; }
    }
}
