/*
 * Describes one purchase order line as a flat, serializable record. Ids and codes are strings,
 * amounts and dates are nullable values, and only Legacy and LineId are plain ints that always
 * hold a value.
 */
using System;
using System.Runtime.Serialization;

namespace FENSANIX.DalviTra.IntegrationService.Client.Parameters
{
    [Serializable]
    [DataContract]
    public sealed class CreatePurchaseOrderLine
    {
        [DataMember]
        public string AscesiBusinessNorm { get; set; }

        [DataMember]
        public string AscesiCompetence { get; set; }

        [DataMember]
        public string AscesiDominantItemId { get; set; }

        /// <summary>
        /// When ExchangeFormatHandler.Serialize writes this class, a set date goes out day first as
        /// dd/MM/yyyy HH:mm:ss and a null one is left out. The same holds for every DateTime? here.
        /// </summary>
        [DataMember]
        public DateTime? AscesiExpectedEndDate { get; set; }

        [DataMember]
        public DateTime? AscesiExpectedStartDate { get; set; }

        [DataMember]
        public string AscesiInventColorId { get; set; }

        /// <summary>
        /// The letters NES are upper-case here but not in InventNesNationalityId. Attribute names
        /// keep the property's exact case, so the two are written under differently cased names.
        /// </summary>
        [DataMember]
        public string AscesiInventNESNationalityId { get; set; }

        [DataMember]
        public string AscesiInventSeniorityId { get; set; }

        [DataMember]
        public string AscesiInventSizeId { get; set; }

        [DataMember]
        public string AscesiInventStyleId { get; set; }

        [DataMember]
        public string AscesiNotes { get; set; }

        [DataMember]
        public string AscesiVisitDescription { get; set; }

        [DataMember]
        public string AscesiVisitPk { get; set; }

        /// <summary>
        /// When Serialize writes a set decimal, it uses the it-IT culture, so 12.5 goes out as
        /// 12,5. The same applies to Denomination, LineDiscPerc, Quantity, TotalDiscPerc and
        /// UnitPrice.
        /// </summary>
        [DataMember]
        public decimal? Coefficient { get; set; }

        [DataMember]
        public string CostCenter { get; set; }

        [DataMember]
        public string Currency { get; set; }

        [DataMember]
        public DateTime? Date { get; set; }

        [DataMember]
        public decimal? Denomination { get; set; }

        [DataMember]
        public string ExtDescriptionLegacy { get; set; }

        [DataMember]
        public string InventColorId { get; set; }

        [DataMember]
        public string InventNesNationalityId { get; set; }

        [DataMember]
        public string InventSeniorityId { get; set; }

        [DataMember]
        public string InventSizeId { get; set; }

        [DataMember]
        public string InventStyleId { get; set; }

        [DataMember]
        public string LanguageId { get; set; }

        /// <summary>
        /// As a plain int, Legacy is never null, so a writer that drops nulls never skips it. An
        /// unset line sends 0 here, and the same is true of LineId.
        /// </summary>
        [DataMember]
        public int Legacy { get; set; }

        [DataMember]
        public string LegacyPurchId { get; set; }

        [DataMember]
        public string LegalEntity { get; set; }

        [DataMember]
        public decimal? LineDiscPerc { get; set; }

        [DataMember]
        public int LineId { get; set; }

        [DataMember]
        public string MaterialCategoryID { get; set; }

        [DataMember]
        public string PurchAgreementLineId { get; set; }

        [DataMember]
        public string PurchId { get; set; }

        [DataMember]
        public string PurchName { get; set; }

        [DataMember]
        public string PurchUnit { get; set; }

        [DataMember]
        public decimal? Quantity { get; set; }

        [DataMember]
        public string RequesterCode { get; set; }

        [DataMember]
        public string Resource { get; set; }

        [DataMember]
        public string SalId { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public decimal? TotalDiscPerc { get; set; }

        [DataMember]
        public decimal? UnitPrice { get; set; }

        [DataMember]
        public string VendAccount { get; set; }

        [DataMember]
        public string WorkCode { get; set; }
    }
}
