using System;
using System.Xml.Serialization;
using RestSharp.Serializers;

namespace FENSANIX.DalviTra.IntegrationService.Client.Requests {
    /// <summary>
    ///   Questa classe rappresenta il DTO per la richiesta del servizio "SendData", relativa ai Punch,
    ///   richiesta anch'essa chiamata "SendData".
    /// </summary>
    [Serializable]
    [SerializeAs(Name = "SendData")]
    [XmlRoot("SendData")]
    public sealed class SendPunchDataRequest {
        /// <summary>
        /// The payload is a plain string in an Entity element. The output has the same root and
        /// shape as SendTrayDataRequest.
        /// </summary>
        [XmlElement("Entity")]
        [SerializeAs(Name = "Entity")]
        public string Entity { get; set; }
    }
}
