using System;
using System.Collections.Generic;
using System.Net;
using FENSANIX.DalviTra.IntegrationService.Client.Core;

namespace FENSANIX.DalviTra.IntegrationService.Client.Results
{
    /// <summary>
    ///     The rows read from the Integration Service, as typed items.
    /// </summary>
    public class GetDataResult<TItem> : IRequestTracer
    {
        public TimeSpan ElapsedTime { get; set; }

        /// <summary>
        /// When paged, this is a lazy Union chain over the pages. Each enumeration re-runs it, and
        /// items that compare equal appear only once.
        /// </summary>
        public IEnumerable<TItem> Items { get; set; }

        public string RawRequest { get; set; }

        public string RawResponse { get; set; }

        public HttpStatusCode ResponseStatusCode { get; set; }
    }

    /// <summary>
    ///     The rows read from the Integration Service, each a dictionary of attribute values.
    /// </summary>
    public sealed class GetDataResult : GetDataResult<IDictionary<string, string>>
    {
    }
}
