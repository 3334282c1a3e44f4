/*
 * Represents one invoice header, with date, id and legal entity as attributes and its lines as a
 * list of CreateInvoiceChildNode.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  [Serializable]
  [SerializeAs(Name = "Invoice")]
  [XmlRoot("Invoice")]
  public sealed class CreateInvoiceParentNode
  {
    [SerializeAs(Name = "INVOICEDATE", Attribute = true)]
    [XmlAttribute(AttributeName = "INVOICEDATE")]
    public string InvoiceDate { get; set; }

    [SerializeAs(Name = "INVOICEID", Attribute = true)]
    [XmlAttribute(AttributeName = "INVOICEID")]
    public string InvoiceId { get; set; }

    [SerializeAs(Name = "LEGALENTITY", Attribute = true)]
    [XmlAttribute(AttributeName = "LEGALENTITY")]
    public string LegalEntity { get; set; }

    /// <summary>
    /// Without XmlArray, XmlSerializer names the wrapper after the property, RemoveMe, and writes
    /// item children. There is no SerializeAs, so RestSharp also uses the property name.
    /// </summary>
    [XmlArrayItem("item")]
    public List<CreateInvoiceChildNode> RemoveMe { get; set; }
  }
}
