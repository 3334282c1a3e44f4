/*
 * Groups CheckPurchaseOrderReleaseStatusItem entries and a Company attribute under a
 * poreleasestatuscheck root element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  [Serializable]
  [SerializeAs(Name = "poreleasestatuscheck")]
  [XmlRoot(ElementName = "poreleasestatuscheck")]
  public sealed class CheckPurchaseOrderReleaseStatusNode
  {
    [SerializeAs(Name = "Company", Attribute = true)]
    [XmlAttribute(AttributeName = "Company")]
    public string Company { get; set; }

    /// <summary>
    /// SerializeAs has no Attribute flag here, so RestSharp treats this list as a child element
    /// named RemoveMe.
    /// </summary>
    [SerializeAs(Name = "RemoveMe")]
    [XmlAttribute(AttributeName = "RemoveMe")]
    public IList<CheckPurchaseOrderReleaseStatusItem> RemoveMe { get; set; }
  }
}
