using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests
{
    /// <summary>
    ///     Request Envelope using the xml schemas as defined in the WSDL file
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "Create")]
    [SerializeAs(Name = "Create")]
    public sealed class CreatePurchaseOrderRequest
    {
        /// <summary>
        /// Keep both element names identical so XmlSerializer and RestSharp emit the same Entity
        /// element under Create.
        /// </summary>
        [XmlElement(ElementName = "Entity")]
        [SerializeAs(Name = "Entity")]
        public string Entity { get; set; }
    }
}
