/*
 * Carries one page's outgoing items, its raw request and response text, the status code and the
 * returned items as settable properties, and implements IRequestTracer.
 */
using FENSANIX.DalviTra.IntegrationService.Client.Core;
using FENSANIX.DalviTra.IntegrationService.Client.Results;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace FENSANIX.DalviTra.IntegrationService.Client
{
    public sealed class PageEventArgs : IRequestTracer
    {
        /// <summary>
        /// Plain auto-properties: nothing here keeps the counts in step with PageItems or
        /// ResponseItems, so whoever fills this sets each one separately.
        /// </summary>
        public int PageItemCount { get; set; }
        public IList PageItems { get; set; }
        public int PageNumber { get; set; }
        public string RawRequest { get; set; }
        public string RawResponse { get; set; }
        public int ResponseItemCount { get; set; }
        public IList<SendDataItem> ResponseItems { get; set; }
        public HttpStatusCode ResponseStatusCode { get; set; }
    }
}
