/*
 * Request parameters asking whether one purchase order can be closed, identified by company and
 * purchase id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CanClosePurchaseOrderParameters : AbstractParameters
    {
        public CanClosePurchaseOrderParameters()
        {
            // Every instance is addressed to this service route, which is fixed here in the
            // constructor.
            ServiceMethodName = "FENSANIX.DalviTra.OdA.xamlx/Create";
        }

        [DataMember(Name = "company", Order = 0)]
        [Required]
        public string Company { get; set; }

        [DataMember(Name = "purchID", Order = 1)]
        [Required]
        public string PurchID { get; set; }
    }
}
