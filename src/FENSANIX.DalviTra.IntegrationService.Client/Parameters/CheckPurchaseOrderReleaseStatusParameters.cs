/*
 * Release-status check request made of a company plus a list of lines, sent to the route fixed in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CheckPurchaseOrderReleaseStatusParameters : AbstractParameters
    {
        public CheckPurchaseOrderReleaseStatusParameters()
        {
            ServiceMethodName = "FENSANIX.DalviTra.OdA.xamlx/Create";
        }

        [DataMember(Name = "company", Order = 0)]
        [Required]
        public string Company { get; set; }

        /// <summary>
        /// [Required] rejects only a null list; an empty list passes validation. Order 1 places
        /// "items" after "company".
        /// </summary>
        [DataMember(Name = "items", Order = 1)]
        [Required]
        public IList<CheckPurchaseOrderReleaseStatusLine> Items { get; set; }
    }
}
