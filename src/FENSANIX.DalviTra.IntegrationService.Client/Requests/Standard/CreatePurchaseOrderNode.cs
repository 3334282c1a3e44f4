/*
 * Describes a purchase order as XML: a PurchaseOrder element with a Company attribute and a list
 * of item elements, each holding one order line as text attributes. Every member carries two
 * matching name mappings, one for XmlSerializer and one for RestSharp's serializer, so both write
 * the same names, and a rename must change both strings together. All values are strings, so the
 * caller does any number or date formatting before filling them in. Nothing in these types
 * validates or converts a value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
    /// <summary>
    /// When XmlSerializer writes a line under PurchaseOrder, the element name comes from the
    /// XmlElement on the parent's array, which is also item. This XmlRoot only applies when a line
    /// is serialized on its own.
    /// </summary>
    [Serializable]
    [XmlRoot("item")]
    [SerializeAs(Name = "item")]
    public sealed class CreatePurchaseOrderItem
    {
        /// <summary>
        /// The wire name is fixed by the two attribute strings, not by the property name. Renaming
        /// Coefficient in C# leaves the XML unchanged, while editing one string changes the output
        /// for that serializer only.
        /// </summary>
        [XmlAttribute("Coefficient")]
        [SerializeAs(Name = "Coefficient", Attribute = true)]
        public string Coefficient { get; set; }
        [XmlAttribute("CostCenter")]
        [SerializeAs(Name = "CostCenter", Attribute = true)]
        public string CostCenter { get; set; }
        [XmlAttribute("Currency")]
        [SerializeAs(Name = "Currency", Attribute = true)]
        public string Currency { get; set; }
        /// <summary>
        /// Date is plain text, so its layout is whatever the caller supplies; nothing here turns a
        /// DateTime into a particular format.
        /// </summary>
        [XmlAttribute("Date")]
        [SerializeAs(Name = "Date", Attribute = true)]
        public string Date { get; set; }
        [XmlAttribute("Denomination")]
        [SerializeAs(Name = "Denomination", Attribute = true)]
        public string Denomination { get; set; }
        [XmlAttribute("ExtDescriptionLegacy")]
        [SerializeAs(Name = "ExtDescriptionLegacy", Attribute = true)]
        public string ExtDescriptionLegacy { get; set; }
        /// <summary>
        /// The wire name is upper case (INVENTCOLORID) while the property is mixed case. XML names
        /// are case-sensitive, so the string must keep this exact casing.
        /// </summary>
        [XmlAttribute("INVENTCOLORID")]
        [SerializeAs(Name = "INVENTCOLORID", Attribute = true)]
        public string InventColorId { get; set; }
        [XmlAttribute("INVENTNESNATIONALITYID")]
        [SerializeAs(Name = "INVENTNESNATIONALITYID", Attribute = true)]
        public string InventNesNationalityId { get; set; }
        [XmlAttribute("INVENTSENIORITYID")]
        [SerializeAs(Name = "INVENTSENIORITYID", Attribute = true)]
        public string InventSeniorityId { get; set; }
        [XmlAttribute("INVENTSIZEID")]
        [SerializeAs(Name = "INVENTSIZEID", Attribute = true)]
        public string InventSizeId { get; set; }
        [XmlAttribute("INVENTSTYLEID")]
        [SerializeAs(Name = "INVENTSTYLEID", Attribute = true)]
        public string InventStyleId { get; set; }
        [XmlAttribute("LanguageId")]
        [SerializeAs(Name = "LanguageId", Attribute = true)]
        public string LanguageId { get; set; }
        [XmlAttribute("Legacy")]
        [SerializeAs(Name = "Legacy", Attribute = true)]
        public string Legacy { get; set; }
        [XmlAttribute("LegacyPurchId")]
        [SerializeAs(Name = "LegacyPurchId", Attribute = true)]
        public string LegacyPurchId { get; set; }
        [XmlAttribute("LegalEntity")]
        [SerializeAs(Name = "LegalEntity", Attribute = true)]
        public string LegalEntity { get; set; }
        /// <summary>
        /// XmlSerializer leaves out an attribute whose value is null, but an empty string writes
        /// LineDiscPerc="". The two cases reach the receiver differently.
        /// </summary>
        [XmlAttribute("LineDiscPerc")]
        [SerializeAs(Name = "LineDiscPerc", Attribute = true)]
        public string LineDiscPerc { get; set; }
        [XmlAttribute("LineId")]
        [SerializeAs(Name = "LineId", Attribute = true)]
        public string LineId { get; set; }
        [XmlAttribute("MaterialCategoryID")]
        [SerializeAs(Name = "MaterialCategoryID", Attribute = true)]
        public string MaterialCategoryID { get; set; }
        [XmlAttribute("PurchAgreementLineID")]
        [SerializeAs(Name = "PurchAgreementLineID", Attribute = true)]
        public string PurchAgreementLineID { get; set; }
        [XmlAttribute("PurchId")]
        [SerializeAs(Name = "PurchId", Attribute = true)]
        public string PurchId { get; set; }
        [XmlAttribute("PurchName")]
        [SerializeAs(Name = "PurchName", Attribute = true)]
        public string PurchName { get; set; }
        [XmlAttribute("PURCHUNIT")]
        [SerializeAs(Name = "PURCHUNIT", Attribute = true)]
        public string PurchUnit { get; set; }
        /// <summary>
        /// Quantity and UnitPrice go out as the caller's text, so a culture-formatted value such as
        /// "1,5" reaches the XML as-is rather than as 1.5.
        /// </summary>
        [XmlAttribute("Quantity")]
        [SerializeAs(Name = "Quantity", Attribute = true)]
        public string Quantity { get; set; }
        [XmlAttribute("RequesterCode")]
        [SerializeAs(Name = "RequesterCode", Attribute = true)]
        public string RequesterCode { get; set; }
        [XmlAttribute("Resource")]
        [SerializeAs(Name = "Resource", Attribute = true)]
        public string Resource { get; set; }
        [XmlAttribute("SALID")]
        [SerializeAs(Name = "SALID", Attribute = true)]
        public string SalId { get; set; }
        [XmlAttribute("TotalDiscPerc")]
        [SerializeAs(Name = "TotalDiscPerc", Attribute = true)]
        public string TotalDiscPerc { get; set; }
        [XmlAttribute("UnitPrice")]
        [SerializeAs(Name = "UnitPrice", Attribute = true)]
        public string UnitPrice { get; set; }
        [XmlAttribute("VendAccount")]
        [SerializeAs(Name = "VendAccount", Attribute = true)]
        public string VendAccount { get; set; }
        [XmlAttribute("WorkCode")]
        [SerializeAs(Name = "WorkCode", Attribute = true)]
        public string WorkCode { get; set; }
        /// <summary>
        /// The ASCESI-prefixed attributes are a second set beside the INVENT* ones. For example,
        /// INVENTCOLORID and ASCESIINVENTCOLORID are separate attributes, and nothing here copies
        /// one into the other.
        /// </summary>
        [XmlAttribute("ASCESIBUSINESSNORM")]
        [SerializeAs(Name = "ASCESIBUSINESSNORM", Attribute = true)]
        public string AscesiBusinessNorm { get; set; }
        [XmlAttribute("ASCESICOMPETENCE")]
        [SerializeAs(Name = "ASCESICOMPETENCE", Attribute = true)]
        public string AscesiCompetence { get; set; }
        [XmlAttribute("ASCESIDOMINANTITEMID")]
        [SerializeAs(Name = "ASCESIDOMINANTITEMID", Attribute = true)]
        public string AscesiDominantItemId { get; set; }
        /// <summary>
        /// The expected start and end dates are independent strings; no check keeps the end after
        /// the start.
        /// </summary>
        [XmlAttribute("ASCESIEXPECTEDENDDATE")]
        [SerializeAs(Name = "ASCESIEXPECTEDENDDATE", Attribute = true)]
        public string AscesiExpectedEndDate { get; set; }
        [XmlAttribute("ASCESIEXPECTEDSTARTDATE")]
        [SerializeAs(Name = "ASCESIEXPECTEDSTARTDATE", Attribute = true)]
        public string AscesiExpectedStartDate { get; set; }
        [XmlAttribute("ASCESIINVENTCOLORID")]
        [SerializeAs(Name = "ASCESIINVENTCOLORID", Attribute = true)]
        public string AscesiInventColorId { get; set; }
        [XmlAttribute("ASCESIINVENTNESNATIONALITYID")]
        [SerializeAs(Name = "ASCESIINVENTNESNATIONALITYID", Attribute = true)]
        public string AscesiInventNESNationalityId { get; set; }
        [XmlAttribute("ASCESIINVENTSENIORITYID")]
        [SerializeAs(Name = "ASCESIINVENTSENIORITYID", Attribute = true)]
        public string AscesiInventSeniorityId { get; set; }
        [XmlAttribute("ASCESIINVENTSIZEID")]
        [SerializeAs(Name = "ASCESIINVENTSIZEID", Attribute = true)]
        public string AscesiInventSizeId { get; set; }
        [XmlAttribute("ASCESIINVENTSTYLEID")]
        [SerializeAs(Name = "ASCESIINVENTSTYLEID", Attribute = true)]
        public string AscesiInventStyleId { get; set; }
        [XmlAttribute("ASCESINOTES")]
        [SerializeAs(Name = "ASCESINOTES", Attribute = true)]
        public string AscesiNotes { get; set; }
        [XmlAttribute("ASCESIVISITDESCRIPTION")]
        [SerializeAs(Name = "ASCESIVISITDESCRIPTION", Attribute = true)]
        public string AscesiVisitDescription { get; set; }
        [XmlAttribute("ASCESIVISITPK")]
        [SerializeAs(Name = "ASCESIVISITPK", Attribute = true)]
        public string AscesiVisitPk { get; set; }
    }

    /// <summary>
    /// Root of the order payload: Company sits on the root as an attribute, and the lines follow as
    /// child elements.
    /// </summary>
    [Serializable]
    [XmlRoot("PurchaseOrder")]
    [SerializeAs(Name = "PurchaseOrder")]
    public sealed class CreatePurchaseOrderNode
    {
        [XmlAttribute("Company")]
        [SerializeAs(Name = "Company", Attribute = true)]
        public string Company { get; set; }
        /// <summary>
        /// With XmlSerializer, XmlElement on an array writes each line as a sibling item element
        /// directly under PurchaseOrder, with no wrapper, and a null or empty array writes no
        /// items. RestSharp takes the name RemoveMe from SerializeAs for this member instead.
        /// </summary>
        [XmlElement("item")]
        [SerializeAs(Name = "RemoveMe")]
        public CreatePurchaseOrderItem[] RemoveMe { get; set; }
    }
}
