/*
 * Generic envelope pairing one payload of type T with an optional correlation Guid.
 */
using System;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Azure
{
    public sealed class SendDataOperation<T>
    {
        public T Data { get; set; }

        public Guid? CorrelationID { get; set; }
    }
}
