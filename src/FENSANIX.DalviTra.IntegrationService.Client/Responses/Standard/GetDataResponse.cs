using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Responses.Standard
{
    /// <summary>
    ///     Response Envelope using the xml schemas as defined in the WSDL file
    /// </summary>
    [XmlRoot(ElementName = "GetDataResponse")]
    [SerializeAs(Name = "GetDataResponse")]
    [Serializable]
    public sealed class GetDataResponse : IIntegrationResponse
    {
        /// <summary>
        /// The payload sits in the lower-case response element. XML names are case-sensitive, so
        /// Response would not match.
        /// </summary>
        [XmlElement(ElementName = "response")]
        [SerializeAs(Name = "response")]
        public string Response { get; set; }

        public string GetResult()
        {
            return Response;
        }
    }
}
