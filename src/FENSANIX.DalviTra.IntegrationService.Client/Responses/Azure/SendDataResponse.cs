/*
 * Holds one sent record's outcome: its correlation id, error text, record id, and whether it was
 * created.
 */
using System;

namespace FENSANIX.DalviTra.IntegrationService.Client.Responses.Azure
{
    [Serializable]
    public sealed class SendDataResponse
    {
        public string CorrelationId { get; set; }

        public string Error { get; set; }

        public Guid? Id { get; set; }

        public bool RecordCreated { get; set; }
    }
}
