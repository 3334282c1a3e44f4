/*
 * Batch of data operations sharing one optional user id; Operations starts as null until it is
 * assigned.
 */
using System;
using System.Collections.Generic;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Azure
{
    public sealed class SendDataRequest<T>
    {
        public List<SendDataOperation<T>> Operations { get; set; }
        public Guid? UserId { get; set; }
    }
}
