using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests
{
    /// <summary>
    ///     Request Envelope using the xml schemas as defined in the WSDL file
    /// </summary>
    [XmlRoot(ElementName = "PurchaseOrder")]
    [SerializeAs(Name = "PurchaseOrder")]
    [Serializable]
    public sealed class CreatePurchaseOrderNode
    {
        [XmlAttribute(AttributeName = "Company")]
        [SerializeAs(Name = "Company", Attribute = true)]
        public string Company { get; set; }

        /// <summary>
        /// XmlElement on the array writes each line as its own item element directly under
        /// PurchaseOrder, with no wrapping element.
        /// </summary>
        [XmlElement(ElementName = "item")]
        [SerializeAs(Name = "RemoveMe")]
        public CreatePurchaseOrderItem[] RemoveMe { get; set; }
    }
}
