/*
 * Holds one invoice line as string XML attributes of an item element, nested as a list under
 * CreateInvoiceParentNode. Most attributes come in families that repeat one base name with the
 * suffixes DCONTRATTO, DCONV, DOA and DR; the rest are an ADG group and the invoice keys. Each
 * property pairs a RestSharp SerializeAs with an XmlAttribute of identical name, so the two
 * serializers agree. No value is parsed or checked, and dates and numbers pass through as
 * caller-formatted text.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  /// <summary>
  /// The XmlRoot name item applies only when this type is serialized as the document root. As a
  /// list entry, its element name comes from the containing property's mapping.
  /// </summary>
  [Serializable]
  [SerializeAs(Name = "item")]
  [XmlRoot(ElementName = "item")]
  public sealed class CreateInvoiceChildNode
  {
    /// <summary>
    /// This is the CIGCODE family: one attribute per suffix, each set independently. A null value
    /// is omitted by XmlSerializer rather than written empty.
    /// </summary>
    [SerializeAs(Name = "CIGCODEDCONTRATTO", Attribute = true)]
    [XmlAttribute(AttributeName = "CIGCODEDCONTRATTO")]
    public string CigCodeDContratto { get; set; }

    [SerializeAs(Name = "CIGCODEDCONV", Attribute = true)]
    [XmlAttribute(AttributeName = "CIGCODEDCONV")]
    public string CigCodeDConv { get; set; }

    [SerializeAs(Name = "CIGCODEDOA", Attribute = true)]
    [XmlAttribute(AttributeName = "CIGCODEDOA")]
    public string CigCodeDOA { get; set; }

    [SerializeAs(Name = "CIGCODEDR", Attribute = true)]
    [XmlAttribute(AttributeName = "CIGCODEDR")]
    public string CigCodeDR { get; set; }

    /// <summary>
    /// CONTRACTCODE repeats the four suffixes of CIGCODE. The properties are independent, so
    /// nothing enforces that a family is filled in completely.
    /// </summary>
    [SerializeAs(Name = "CONTRACTCODEDCONTRATTO", Attribute = true)]
    [XmlAttribute(AttributeName = "CONTRACTCODEDCONTRATTO")]
    public string ContractCodeDContratto { get; set; }

    [SerializeAs(Name = "CONTRACTCODEDCONV", Attribute = true)]
    [XmlAttribute(AttributeName = "CONTRACTCODEDCONV")]
    public string ContractCodeDConv { get; set; }

    [SerializeAs(Name = "CONTRACTCODEDOA", Attribute = true)]
    [XmlAttribute(AttributeName = "CONTRACTCODEDOA")]
    public string ContractCodeDOA { get; set; }

    [SerializeAs(Name = "CONTRACTCODEDR", Attribute = true)]
    [XmlAttribute(AttributeName = "CONTRACTCODEDR")]
    public string ContractCodeDR { get; set; }

    /// <summary>
    /// CUPCODE follows the same four-suffix pattern.
    /// </summary>
    [SerializeAs(Name = "CUPCODEDCONTRATTO", Attribute = true)]
    [XmlAttribute(AttributeName = "CUPCODEDCONTRATTO")]
    public string CupCodeDContratto { get; set; }

    [SerializeAs(Name = "CUPCODEDCONV", Attribute = true)]
    [XmlAttribute(AttributeName = "CUPCODEDCONV")]
    public string CupCodeDConv { get; set; }

    [SerializeAs(Name = "CUPCODEDOA", Attribute = true)]
    [XmlAttribute(AttributeName = "CUPCODEDOA")]
    public string CupCodeDOA { get; set; }

    [SerializeAs(Name = "CUPCODEDR", Attribute = true)]
    [XmlAttribute(AttributeName = "CUPCODEDR")]
    public string CupCodeDR { get; set; }

    /// <summary>
    /// DATATYPEADG opens the ADG group, which continues further down with RIFDATEADG, RIFNUMADG and
    /// RIFTEXTADG in alphabetical order.
    /// </summary>
    [SerializeAs(Name = "DATATYPEADG", Attribute = true)]
    [XmlAttribute(AttributeName = "DATATYPEADG")]
    public string DataTypeADG { get; set; }

    /// <summary>
    /// Dates are plain strings. No date type or format is applied, so the text set here is sent in
    /// whatever format the caller picked.
    /// </summary>
    [SerializeAs(Name = "DATEDCONTRATTO", Attribute = true)]
    [XmlAttribute(AttributeName = "DATEDCONTRATTO")]
    public string DateDContratto { get; set; }

    [SerializeAs(Name = "DATEDCONV", Attribute = true)]
    [XmlAttribute(AttributeName = "DATEDCONV")]
    public string DateDConv { get; set; }

    [SerializeAs(Name = "DATEDOA", Attribute = true)]
    [XmlAttribute(AttributeName = "DATEDOA")]
    public string DateDOA { get; set; }

    [SerializeAs(Name = "DATEDR", Attribute = true)]
    [XmlAttribute(AttributeName = "DATEDR")]
    public string DateDR { get; set; }

    /// <summary>
    /// DATICONTRATTO has only the DCONTRATTO suffix, unlike the four-suffix families around it.
    /// </summary>
    [SerializeAs(Name = "DATICONTRATTODCONTRATTO", Attribute = true)]
    [XmlAttribute(AttributeName = "DATICONTRATTODCONTRATTO")]
    public string DatiContrattoDContratto { get; set; }

    [SerializeAs(Name = "IDDOCUMENTDCONTRATTO", Attribute = true)]
    [XmlAttribute(AttributeName = "IDDOCUMENTDCONTRATTO")]
    public string IdDocumentDContratto { get; set; }

    [SerializeAs(Name = "IDDOCUMENTDCONV", Attribute = true)]
    [XmlAttribute(AttributeName = "IDDOCUMENTDCONV")]
    public string IdDocumentDConv { get; set; }

    [SerializeAs(Name = "IDDOCUMENTDOA", Attribute = true)]
    [XmlAttribute(AttributeName = "IDDOCUMENTDOA")]
    public string IdDocumentDOA { get; set; }

    [SerializeAs(Name = "IDDOCUMENTDR", Attribute = true)]
    [XmlAttribute(AttributeName = "IDDOCUMENTDR")]
    public string IdDocumentDR { get; set; }

    /// <summary>
    /// INVOICEDATE, INVOICEID and LEGALENTITY also appear as attributes on CreateInvoiceParentNode.
    /// Each line repeats them, and nothing here checks that a line's values match its parent's.
    /// </summary>
    [SerializeAs(Name = "INVOICEDATE", Attribute = true)]
    [XmlAttribute(AttributeName = "INVOICEDATE")]
    public string InvoiceDate { get; set; }

    [SerializeAs(Name = "INVOICEID", Attribute = true)]
    [XmlAttribute(AttributeName = "INVOICEID")]
    public string InvoiceId { get; set; }

    /// <summary>
    /// INVOICERIFNUMLINE is a single attribute, separate from the RIFNUMLINE family below.
    /// </summary>
    [SerializeAs(Name = "INVOICERIFNUMLINE", Attribute = true)]
    [XmlAttribute(AttributeName = "INVOICERIFNUMLINE")]
    public string InvoiceRifNumLine { get; set; }

    [SerializeAs(Name = "ITEMIDDCONTRATTO", Attribute = true)]
    [XmlAttribute(AttributeName = "ITEMIDDCONTRATTO")]
    public string ItemIdDContratto { get; set; }

    [SerializeAs(Name = "ITEMIDDCONV", Attribute = true)]
    [XmlAttribute(AttributeName = "ITEMIDDCONV")]
    public string ItemIdDConv { get; set; }

    /// <summary>
    /// This attribute name has three D's before OA, unlike the DOA suffix in the other families.
    /// XML names match exactly, so it must stay spelled as shown in both declarations.
    /// </summary>
    [SerializeAs(Name = "ITEMIDDDOA", Attribute = true)]
    [XmlAttribute(AttributeName = "ITEMIDDDOA")]
    public string ItemIdDDOA { get; set; }

    [SerializeAs(Name = "ITEMIDDR", Attribute = true)]
    [XmlAttribute(AttributeName = "ITEMIDDR")]
    public string ItemIdDR { get; set; }

    [SerializeAs(Name = "LEGALENTITY", Attribute = true)]
    [XmlAttribute(AttributeName = "LEGALENTITY")]
    public string LegalEntity { get; set; }

    [SerializeAs(Name = "RIFDATEADG", Attribute = true)]
    [XmlAttribute(AttributeName = "RIFDATEADG")]
    public string RifDateADG { get; set; }

    [SerializeAs(Name = "RIFNUMADG", Attribute = true)]
    [XmlAttribute(AttributeName = "RIFNUMADG")]
    public string RifNumADG { get; set; }

    /// <summary>
    /// RIFNUMLINE has the DCONV, DOA and DR suffixes but no DCONTRATTO one.
    /// </summary>
    [SerializeAs(Name = "RIFNUMLINEDCONV", Attribute = true)]
    [XmlAttribute(AttributeName = "RIFNUMLINEDCONV")]
    public string RifNumLineDConv { get; set; }

    [SerializeAs(Name = "RIFNUMLINEDOA", Attribute = true)]
    [XmlAttribute(AttributeName = "RIFNUMLINEDOA")]
    public string RifNumLineDOA { get; set; }

    [SerializeAs(Name = "RIFNUMLINEDR", Attribute = true)]
    [XmlAttribute(AttributeName = "RIFNUMLINEDR")]
    public string RifNumLineDR { get; set; }

    [SerializeAs(Name = "RIFTEXTADG", Attribute = true)]
    [XmlAttribute(AttributeName = "RIFTEXTADG")]
    public string RifTextADG { get; set; }
  }
}
