/*
 * Receipt line naming one purchase order by PurchId; [Required] rejects null, empty and
 * whitespace-only ids.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CreatePurchaseOrderReceiptLine
    {
        [DataMember]
        [Required]
        public string PurchId { get; set; }
    }
}
