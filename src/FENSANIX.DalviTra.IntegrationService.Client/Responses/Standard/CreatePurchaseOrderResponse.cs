using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Responses.Standard
{
    /// <summary>
    ///     Response Envelope using the xml schemas as defined in the WSDL file
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContractAttribute]
    public sealed class CreatePurchaseOrderResponse : AbstractSendDataResponse
    {
        /// <summary>
        /// With no XmlRoot, XmlSerializer expects the root element to be named
        /// CreatePurchaseOrderResponse. Result stays null when the element is absent.
        /// </summary>
        [XmlElement(ElementName = "Result")]
        [SerializeAs(Name = "Result")]
        public string Result { get; set; }

        public override string GetResult()
        {
            return Result;
        }
    }
}
