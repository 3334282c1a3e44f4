/*
 * One line of a release-status check request, carrying the details of a single purchase line as
 * plain data members with no validation attributes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CheckPurchaseOrderReleaseStatusLine
    {
        /// <summary>
        /// These members set no Name or Order, so their wire names are the property names. Nullable
        /// members such as this one can be left null.
        /// </summary>
        [DataMember]
        public long? AgreementLineRecId { get; set; }

        [DataMember]
        public string CompanyId { get; set; }

        [DataMember]
        public string CostCenter { get; set; }

        [DataMember]
        public string CurrencyCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string InventCategory { get; set; }

        [DataMember]
        public string InventCountry { get; set; }

        [DataMember]
        public string InventDetail { get; set; }

        [DataMember]
        public string InventNESNationality { get; set; }

        [DataMember]
        public string InventRole { get; set; }

        [DataMember]
        public string ItemId { get; set; }

        [DataMember]
        public string LanguageId { get; set; }

        /// <summary>
        /// Legacy is a non-nullable int, so a line that never sets it still sends 0.
        /// </summary>
        [DataMember]
        public int Legacy { get; set; }

        [DataMember]
        public string PurchUnit { get; set; }

        /// <summary>
        /// Quantity and ServiceDate are nullable, so they can be sent as null when unknown.
        /// </summary>
        [DataMember]
        public decimal? Quantity { get; set; }

        [DataMember]
        public string Requester { get; set; }

        [DataMember]
        public string Resource { get; set; }

        [DataMember]
        public string SalId { get; set; }

        [DataMember]
        public DateTime? ServiceDate { get; set; }

        [DataMember]
        public string VendAccount { get; set; }

        [DataMember]
        public string WorkCode { get; set; }
    }
}
