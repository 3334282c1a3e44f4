/*
 * Carries the message, an optional inner exception, the raw request and response texts, the HTTP
 * status code and the elapsed time of a call. Each is set once by the constructor and is read-only
 * afterwards. Because it derives from IntegrationServiceException, handlers of that base type
 * catch it too.
 */
using System;
using System.Net;

namespace FENSANIX.DalviTra.IntegrationService.Client.Exceptions
{
    /// <summary>
    ///     The Integration Service could not be reached or answered with an error.
    /// </summary>
    public sealed class ServiceErrorException : IntegrationServiceException
    {
        /// <summary>
        /// Passes a null inner exception to the full constructor.
        /// </summary>
        public ServiceErrorException(string message, string rawRequest, string rawResponse, HttpStatusCode responseStatusCode, TimeSpan elapsedTime)
            : this(message, null, rawRequest, rawResponse, responseStatusCode, elapsedTime)
        {
        }

        public ServiceErrorException(string message, Exception innerException, string rawRequest, string rawResponse, HttpStatusCode responseStatusCode, TimeSpan elapsedTime)
            : base(message, innerException)
        {
            RawRequest = rawRequest;
            RawResponse = rawResponse;
            ResponseStatusCode = responseStatusCode;
            ElapsedTime = elapsedTime;
        }

        public TimeSpan ElapsedTime { get; }

        public string RawRequest { get; }

        public string RawResponse { get; }

        public HttpStatusCode ResponseStatusCode { get; }
    }
}
