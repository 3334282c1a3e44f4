/*
 * Describes one line item of a purchase-order release-status check as a flat set of string values,
 * each written as an XML attribute of an item element. Every property carries a RestSharp
 * SerializeAs and a System.Xml.Serialization XmlAttribute with the same name, so either serializer
 * produces the same attribute names. A list of these items sits under
 * CheckPurchaseOrderReleaseStatusNode.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  /// <summary>
  /// Serializable marks the type for runtime serialization. The XmlRoot name item is used only when
  /// an instance is serialized as the document root, and SerializeAs gives RestSharp the same
  /// element name.
  /// </summary>
  [Serializable]
  [SerializeAs(Name = "item")]
  [XmlRoot(ElementName = "item")]
  public sealed class CheckPurchaseOrderReleaseStatusItem
  {
    /// <summary>
    /// Every value is a string, so nothing here parses or checks formats. A null value is left out
    /// of the XmlSerializer output rather than written as an empty attribute.
    /// </summary>
    [SerializeAs(Name = "agreementLineRecId", Attribute = true)]
    [XmlAttribute(AttributeName = "agreementLineRecId")]
    public string AgreementLineRecId { get; set; }

    [SerializeAs(Name = "companyId", Attribute = true)]
    [XmlAttribute(AttributeName = "companyId")]
    public string CompanyId { get; set; }

    [SerializeAs(Name = "costCenter", Attribute = true)]
    [XmlAttribute(AttributeName = "costCenter")]
    public string CostCenter { get; set; }

    [SerializeAs(Name = "currencyCode", Attribute = true)]
    [XmlAttribute(AttributeName = "currencyCode")]
    public string CurrencyCode { get; set; }

    [SerializeAs(Name = "description", Attribute = true)]
    [XmlAttribute(AttributeName = "description")]
    public string Description { get; set; }

    [SerializeAs(Name = "inventCategory", Attribute = true)]
    [XmlAttribute(AttributeName = "inventCategory")]
    public string InventCategory { get; set; }

    [SerializeAs(Name = "inventCountry", Attribute = true)]
    [XmlAttribute(AttributeName = "inventCountry")]
    public string InventCountry { get; set; }

    [SerializeAs(Name = "inventDetail", Attribute = true)]
    [XmlAttribute(AttributeName = "inventDetail")]
    public string InventDetail { get; set; }

    [SerializeAs(Name = "inventNESNationality", Attribute = true)]
    [XmlAttribute(AttributeName = "inventNESNationality")]
    public string InventNESNationality { get; set; }

    [SerializeAs(Name = "inventRole", Attribute = true)]
    [XmlAttribute(AttributeName = "inventRole")]
    public string InventRole { get; set; }

    [SerializeAs(Name = "itemId", Attribute = true)]
    [XmlAttribute(AttributeName = "itemId")]
    public string ItemId { get; set; }

    [SerializeAs(Name = "languageId", Attribute = true)]
    [XmlAttribute(AttributeName = "languageId")]
    public string LanguageId { get; set; }

    [SerializeAs(Name = "legacy", Attribute = true)]
    [XmlAttribute(AttributeName = "legacy")]
    public string Legacy { get; set; }

    /// <summary>
    /// XML attribute names are case-sensitive, so this one stays upper case as PURCHUNIT while its
    /// neighbours are camel case. Both attribute declarations must change together.
    /// </summary>
    [SerializeAs(Name = "PURCHUNIT", Attribute = true)]
    [XmlAttribute(AttributeName = "PURCHUNIT")]
    public string PurchUnit { get; set; }

    /// <summary>
    /// Quantity is carried as text, so the caller chooses the number format; for example, 2.5 and
    /// 2,5 are both passed through unchanged.
    /// </summary>
    [SerializeAs(Name = "quantity", Attribute = true)]
    [XmlAttribute(AttributeName = "quantity")]
    public string Quantity { get; set; }

    [SerializeAs(Name = "requester", Attribute = true)]
    [XmlAttribute(AttributeName = "requester")]
    public string Requester { get; set; }

    [SerializeAs(Name = "resource", Attribute = true)]
    [XmlAttribute(AttributeName = "resource")]
    public string Resource { get; set; }

    [SerializeAs(Name = "salId", Attribute = true)]
    [XmlAttribute(AttributeName = "salId")]
    public string SalId { get; set; }

    /// <summary>
    /// The service date is also a string. No date type or format is applied, and whatever text is
    /// set is written verbatim apart from XML escaping.
    /// </summary>
    [SerializeAs(Name = "serviceDate", Attribute = true)]
    [XmlAttribute(AttributeName = "serviceDate")]
    public string ServiceDate { get; set; }

    [SerializeAs(Name = "vendAccount", Attribute = true)]
    [XmlAttribute(AttributeName = "vendAccount")]
    public string VendAccount { get; set; }

    [SerializeAs(Name = "workCode", Attribute = true)]
    [XmlAttribute(AttributeName = "workCode")]
    public string WorkCode { get; set; }
  }
}
