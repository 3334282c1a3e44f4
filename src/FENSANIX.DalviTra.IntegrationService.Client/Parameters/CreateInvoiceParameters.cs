/*
 * Create-invoice request holding a batch of invoice headers, sent to the invoice service route
 * fixed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CreateInvoiceParameters : AbstractParameters
    {
        public CreateInvoiceParameters()
        {
            ServiceMethodName = "FENSANIX.DalviTra.Invoice.xamlx/Create";
        }

        /// <summary>
        /// With no DataMember Name, the wire name is Entities; [Required] rejects only null.
        /// </summary>
        [DataMember]
        [Required]
        public IList<CreateInvoiceEntity> Entities { get; set; }
    }
}
