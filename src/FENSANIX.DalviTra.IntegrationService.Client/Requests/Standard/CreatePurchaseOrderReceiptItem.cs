/*
 * Carries one purchase order id as the PURCHID attribute of an item element, listed under
 * CreatePurchaseOrderReceiptNode.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  [Serializable]
  [SerializeAs(Name = "item")]
  [XmlRoot(ElementName = "item")]
  public sealed class CreatePurchaseOrderReceiptItem
  {
    [SerializeAs(Name = "PURCHID", Attribute = true)]
    [XmlAttribute(AttributeName = "PURCHID")]
    public string PurchId { get; set; }
  }
}
