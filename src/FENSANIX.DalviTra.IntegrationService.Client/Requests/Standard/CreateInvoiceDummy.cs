/*
 * Top-level wrapper whose RemoveMe list holds CreateInvoiceParentNode invoices, which
 * XmlSerializer writes inside a RemoveMe array element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  [Serializable]
  [SerializeAs(Name = "RemoveMe")]
  [XmlRoot(ElementName = "RemoveMe")]
  public sealed class CreateInvoiceDummy
  {
    [SerializeAs(Name = "RemoveMe")]
    [XmlArray(ElementName = "RemoveMe")]
    public IList<CreateInvoiceParentNode> RemoveMe { get; set; }
  }
}
