/*
 * Maps a can-close request for both RestSharp's serializer and XmlSerializer. A canclosepo element
 * with a Company attribute holds one item element per purchase order, and each item has a PURCHID
 * attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  [Serializable]
  [SerializeAs(Name = "item")]
  [XmlRoot(ElementName = "item")]
  public sealed class CanClosePurchaseOrderItem
  {
    [SerializeAs(Name = "PURCHID", Attribute = true)]
    [XmlAttribute(AttributeName = "PURCHID")]
    public string PurchID { get; set; }
  }

  [Serializable]
  [SerializeAs(Name = "canclosepo")]
  [XmlRoot(ElementName = "canclosepo")]
  public sealed class CanClosePurchaseOrderNode
  {
    [SerializeAs(Name = "Company", Attribute = true)]
    [XmlAttribute(AttributeName = "Company")]
    public string Company { get; set; }

    /// <summary>
    /// XmlElement rather than XmlArray makes XmlSerializer write each entry as an item element
    /// directly under canclosepo, with no wrapper element.
    /// </summary>
    [SerializeAs(Name = "RemoveMe")]
    [XmlElement(ElementName = "item")]
    public CanClosePurchaseOrderItem[] RemoveMe { get; set; }
  }

  [Serializable]
  [SerializeAs(Name = "Create")]
  [XmlRoot(ElementName = "Create")]
  public sealed class CanClosePurchaseOrderRequest
  {
    [SerializeAs(Name = "Entity")]
    [XmlElement(ElementName = "Entity")]
    public string Entity { get; set; }
  }
}
