/*
 * Root Create element with one string Entities child. XmlSerializer writes any markup put in it as
 * escaped text.
 */
using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  [Serializable]
  [SerializeAs(Name = "Create")]
  [XmlRoot(ElementName = "Create")]
  public sealed class CreateInvoiceRequest
  {
    [SerializeAs(Name = "Entities")]
    [XmlElement(ElementName = "Entities")]
    public string Entities { get; set; }
  }
}
