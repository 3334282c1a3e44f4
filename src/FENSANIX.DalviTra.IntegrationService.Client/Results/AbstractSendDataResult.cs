using System;
using System.Collections.Generic;
using System.Net;
using FENSANIX.DalviTra.IntegrationService.Client.Core;

namespace FENSANIX.DalviTra.IntegrationService.Client.Results
{
    /// <summary>
    ///     What the Integration Service did with a sent item: created or updated it.
    /// </summary>
    public enum SendDataOperation
    {
        /// <summary>
        /// None stands for an empty operation attribute. Other values are matched by name, ignoring
        /// case, so the service must send C or U.
        /// </summary>
        None,
        C,
        U
    }

    /// <summary>
    ///     Outcome of a sent item or of a whole send: ok, ko or with warnings (partly ok).
    /// </summary>
    public enum SendDataStatus
    {
        /// <summary>
        /// None means the status attribute was empty. SendDataInternal folds any page that is not
        /// Ok into Wr, never into Ko.
        /// </summary>
        None,
        Ok,
        Ko,
        Wr
    }

    /// <summary>
    ///     Outcome of one sent item.
    /// </summary>
    public abstract class AbstractSendDataItem
    {
        public string DynamicsId { get; set; }

        public string LegacyId { get; set; }

        public string Message { get; set; }

        public SendDataOperation Operation { get; set; }

        public SendDataStatus Status { get; set; }
    }

    /// <summary>
    ///     Outcome of a send, with one item for each sent item.
    /// </summary>
    public abstract class AbstractSendDataResult<TItem> : IRequestTracer
        where TItem : AbstractSendDataItem
    {
        public TimeSpan ElapsedTime { get; set; }

        public IList<TItem> Items { get; set; }

        public string OverallMessage { get; set; }

        public SendDataStatus OverallStatus { get; set; }

        public string RawRequest { get; set; }

        public string RawResponse { get; set; }

        public HttpStatusCode ResponseStatusCode { get; set; }
    }
}
