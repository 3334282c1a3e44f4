/*
 * Describes a purchase-order receipt, with company, receipt date and SALID as string attributes
 * and the receipted orders as a CreatePurchaseOrderReceiptItem list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests.Standard
{
  [Serializable]
  [SerializeAs(Name = "PoReceipt")]
  [XmlRoot(ElementName = "PoReceipt")]
  public sealed class CreatePurchaseOrderReceiptNode
  {
    [SerializeAs(Name = "COMPANY", Attribute = true)]
    [XmlAttribute(AttributeName = "COMPANY")]
    public string Company { get; set; }

    /// <summary>
    /// ReceiptDate is plain text in the caller's format.
    /// </summary>
    [SerializeAs(Name = "RECEIPTDATE", Attribute = true)]
    [XmlAttribute(AttributeName = "RECEIPTDATE")]
    public string ReceiptDate { get; set; }

    /// <summary>
    /// SerializeAs lacks the Attribute flag, so RestSharp treats this list as a RemoveMe child
    /// element.
    /// </summary>
    [SerializeAs(Name = "RemoveMe")]
    [XmlAttribute(AttributeName = "RemoveMe")]
    public IList<CreatePurchaseOrderReceiptItem> RemoveMe { get; set; }

    [SerializeAs(Name = "SALID", Attribute = true)]
    [XmlAttribute(AttributeName = "SALID")]
    public string SalId { get; set; }
  }
}
