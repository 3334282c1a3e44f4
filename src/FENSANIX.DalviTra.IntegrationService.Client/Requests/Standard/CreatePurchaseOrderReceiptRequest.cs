/*
 * Root Create element with one string Entity child, using the same root and child names as
 * CheckPurchaseOrderReleaseStatusRequest.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  [Serializable]
  [SerializeAs(Name = "Create")]
  [XmlRoot(ElementName = "Create")]
  public sealed class CreatePurchaseOrderReceiptRequest
  {
    [SerializeAs(Name = "Entity")]
    [XmlElement(ElementName = "Entity")]
    public string Entity { get; set; }
  }
}
