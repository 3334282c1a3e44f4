/*
 * One invoice header in a create-invoice batch, with an optional list of item rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CreateInvoiceEntity
    {
        /// <summary>
        /// DateTime is non-nullable, so [Required] cannot fail here, and an unset value goes out as
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        [Required]
        public DateTime AdapterDataAgg { get; set; }

        [DataMember]
        [Required]
        public string AdapterId { get; set; }

        /// <summary>
        /// This one is nullable, so [Required] does reject a missing date.
        /// </summary>
        [DataMember]
        [Required]
        public DateTime? InvoiceDate { get; set; }

        [DataMember]
        [Required]
        public string InvoiceId { get; set; }

        [DataMember]
        public IList<CreateInvoiceItem> Items { get; set; }

        [DataMember]
        [Required]
        public string LegalEntity { get; set; }
    }
}
