/*
 * Purchase-order receipt request, sent to the receipt service route set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CreatePurchaseOrderReceiptParameters : AbstractParameters
    {
        public CreatePurchaseOrderReceiptParameters()
        {
            ServiceMethodName = "FENSANIX.DalviTra.PoReceipt.xamlx/Create";
        }

        [DataMember(Name = "company", Order = 0)]
        [Required]
        public string Company { get; set; }

        /// <summary>
        /// The Order values, not the declaration order, fix the wire sequence: company, salId,
        /// receiptDate, then items.
        /// </summary>
        [DataMember(Name = "items", Order = 3)]
        [Required]
        public IList<CreatePurchaseOrderReceiptLine> Items { get; set; }

        /// <summary>
        /// ReceiptDate is non-nullable, so [Required] never fails, and an unset date is sent as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "receiptDate", Order = 2)]
        [Required]
        public DateTime ReceiptDate { get; set; }

        [DataMember(Name = "salId", Order = 1)]
        [Required]
        public string SalId { get; set; }
    }
}
