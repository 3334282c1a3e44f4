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
    public sealed class SendTrayDataResponse : AbstractSendDataResponse
    {
        [XmlElement(ElementName = "output")]
        [SerializeAs(Name = "output")]
        public string Output { get; set; }

        /// <summary>
        /// Returns the output element unchanged. ExtractSendDataResult reads it in the exchange
        /// format and logs, rather than throws, when it does not match.
        /// </summary>
        public override string GetResult()
        {
            return Output;
        }
    }
}
